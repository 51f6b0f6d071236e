/*
 * Checks how ManagedPathContext turns real file paths into stored managed paths and back. It uses
 * folders named like drive letters under a temporary folder that the ZALNODOR_DRIVES variable
 * points at. Each test builds its context with Create only after the constructor has set that
 * variable and made E: with a Music folder, so the context starts from the drives present at that
 * moment. Refresh is then used to look at the drives again after one is removed.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using Zalnodor.Music.File;

namespace Zalnodor.Tests
{
    /// <summary>
    /// ドライブの代わり: ZALNODOR_DRIVES のフォルダの中の "E:" フォルダがリムーバブルドライブ E: です。
    /// </summary>
    public class ManagedPathContextTests : IDisposable
    {
        /// <summary>
        /// A new GUID per test instance keeps each instance's drive folders apart.
        /// </summary>
        readonly string _drives = Path.Combine(Path.GetTempPath(), "zalnodor-drives-" + Guid.NewGuid().ToString("N"));
        readonly string _driveE;

        public ManagedPathContextTests()
        {
            _driveE = Path.Combine(_drives, "E:");
            Directory.CreateDirectory(Path.Combine(_driveE, "Music"));
            // Must be set before ManagedPathContext.Create runs in a test, since the drive folders
            // are located through this variable.
            Environment.SetEnvironmentVariable("ZALNODOR_DRIVES", _drives);
        }

        public void Dispose()
        {
            Directory.Delete(_drives, true);
        }

        [Fact]
        public void StoredPathResolvesOnlyWhileItsDriveIsPresent()
        {
            string song = Path.Combine(_driveE, "Music", "a.mp3");
            File.WriteAllText(song, "");
            ManagedPathContext ctx = ManagedPathContext.Create();
            // The managed path is turned into a string and then back into a ManagedFilePath, which
            // is the form in which it is stored.
            string stored = ctx.GetManagedPath(song).ToString();

            Assert.Equal(song, ctx.GetRealPath(new ManagedFilePath(stored)));

            // 抜いたドライブ: GetRealPath は空、GetRealPath2 は保存用の形式
            Directory.Delete(_driveE, true);
            // Refresh makes the context look at the drives again after E: has been deleted.
            ctx.Refresh();
            Assert.Equal(string.Empty, ctx.GetRealPath(new ManagedFilePath(stored)));
            Assert.Equal(stored, ctx.GetRealPath2(new ManagedFilePath(stored)));

            // ライブラリの曲(ローカルディスク、IMPORT_FOLDER + FILE_NAME)
            string folder = Path.GetTempPath().TrimEnd('/') + "/";
            // A local folder gets a non-zero volume serial. Adding a file name to its string form
            // yields a stored song path that resolves under the same folder, e.g. folder +
            // "b.mp3".
            ManagedFilePath importFolder = ctx.GetManagedPath(folder);
            Assert.NotEqual(0u, importFolder.VolumeSerial);
            Assert.Equal(folder + "b.mp3", ctx.GetRealPath(new ManagedFilePath(importFolder + "b.mp3")));
        }

        [Fact]
        public void RegisteredTargetFoldersResolveToDirectories()
        {
            ManagedPathContext ctx = ManagedPathContext.Create();
            IManagedFilePath targetFolder = ctx.GetManagedPathForRemovableTarget("E:");
            IManagedFilePath songFolder = new ManagedFilePath(targetFolder + "Music/");

            Assert.Equal(_driveE + "/", ctx.GetRealPath(targetFolder));
            Assert.True(Directory.Exists(ctx.GetRealPath(songFolder)));
            // The letter E: and the folder's full path name the same drive, while an unknown
            // letter such as Q: yields serial 0.
            Assert.Equal(targetFolder.VolumeSerial, ctx.GetManagedPathForRemovableTarget(_driveE).VolumeSerial);
            Assert.Equal(0u, ctx.GetManagedPathForRemovableTarget("Q:").VolumeSerial);
        }

        [Fact]
        public void RemovableDrivesAreListedAndUsableForTarget()
        {
            // F: must exist before Create so that both drives are listed, in letter order.
            Directory.CreateDirectory(Path.Combine(_drives, "F:"));
            ManagedPathContext ctx = ManagedPathContext.Create();

            string[] letters = ctx.GetTargetDrives().Select(d => d.RootDirectory.Name.Substring(0, 2)).ToArray();
            Assert.Equal(new[] { "E:", "F:" }, letters);
            Assert.True(ctx.CanUseForTarget('E'));
            Assert.False(ctx.CanUseForTarget('Q'));
            Assert.Equal(ctx.GetManagedPathForRemovableTarget("F:").VolumeSerial, ctx.GetLetterSerialMap()['F']);
        }
    }
}
