using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Xunit;
using static Zalnodor.Tests.MainFrameFormTests;

namespace Zalnodor.Tests
{
    [Collection("WinForms")]
    public class UsbTargetTests
    {
        /// <summary>
        /// The space a USB target has used is its capacity less the drive's free space; a target that is not
        /// taken for a USB one counts its capacity and its songs, and a sync of over 1 MB is refused as too big.
        /// </summary>
        [Fact]
        public Task SyncOfSongsOverOneMegabyteToTheRegisteredStickIsNotRefused() => WithWindow((form, home) =>
        {
            Assert.Equal(1, (int)Call(form, "FileImportExecute", Wav(home, "long", 100), false));
            Assert.True(Ui.PumpUntil(() => Grid(form).Rows.Count == 1));
            SyncTheFirstSongToTheStick(form);
            var syncing = form.GetType().GetProperty("IsSynchronousProcessing", BindingFlags.Instance | BindingFlags.NonPublic);
            Assert.True(Ui.PumpUntil(() => !(bool)syncing.GetValue(form), 10000));
            Assert.True(File.Exists(Path.Combine(home, "drives", "E:", "00", "long.wav")));
        }, RegisteredStick);
    }
}
