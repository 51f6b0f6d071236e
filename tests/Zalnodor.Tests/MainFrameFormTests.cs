using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;
using Zalnodor.Controls;

namespace Zalnodor.Tests
{
    [Collection("WinForms")]
    public class MainFrameFormTests
    {
        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        static object Call(object o, string name, params object[] args)
        {
            foreach (MethodInfo m in o.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                if (m.Name == name && m.GetParameters().Length == args.Length && (args.Length == 0 || m.GetParameters()[0].ParameterType == args[0].GetType())) { return m.Invoke(o, args); }
            }
            throw new MissingMethodException(name);
        }

        /// <summary>
        /// Builds the window as Program does, on a new user's home, answers the first-run question and any
        /// message box No, runs the job and closes the window.
        /// </summary>
        static Task WithWindow(Action<MainFrameForm, string> job) => Ui.Run(() =>
        {
            string home = Path.Combine(Path.GetTempPath(), "zal-home-" + Guid.NewGuid().ToString("N"));
            string oldData = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            string oldConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(home, "data"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, "config"));
            var answer = new Timer { Interval = 100 };
            answer.Tick += (s, e) =>
            {
                foreach (Form f in new System.Collections.ArrayList(Application.OpenForms))
                {
                    if (f is ConfirmStartupFileImportForm || f.GetType().Name == "MessageBoxForm") { f.DialogResult = DialogResult.No; }
                }
            };
            answer.Start();
            try
            {
                var form = new MainFrameForm();
                form.Show();
                var tree = Field<IxdavoLibraryTargetTreeView>(form, "libraryTargetTreeView");
                Assert.True(Ui.PumpUntil(() => tree.Nodes.Count > 0, 10000));
                job(form, home);
                form.Close();
                Ui.PumpUntil(() => form.IsDisposed, 5000);
            }
            finally
            {
                answer.Stop();
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldData);
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfig);
                try { Directory.Delete(home, true); } catch (IOException) { }
            }
        });

        [Fact]
        public Task WindowOpensOnANewEmptyLibraryAndClosingSavesTheSettings() => WithWindow((form, home) =>
        {
            var tree = Field<IxdavoLibraryTargetTreeView>(form, "libraryTargetTreeView");
            Assert.Equal("Library", tree.Nodes[0].Text);
            Assert.True(File.Exists(Field<string>(form, "_localAppDataPath")));
            form.Close();
            Assert.True(Directory.GetFiles(Path.Combine(home, "config"), "UserSetting.xml", SearchOption.AllDirectories).Length == 1);
        });

        [Fact]
        public Task ImportedSongIsListedAndPlays() => WithWindow((form, home) =>
        {
            string wav = Path.Combine(home, "song.wav");
            int data = 8000 * 2 * 3;
            using (var w = new BinaryWriter(File.Create(wav)))
            {
                w.Write("RIFF".ToCharArray()); w.Write(36 + data); w.Write("WAVEfmt ".ToCharArray());
                w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
                w.Write("data".ToCharArray()); w.Write(data); w.Write(new byte[data]);
            }
            Assert.Equal(1, (int)Call(form, "FileImportExecute", wav, false));
            var grid = Field<Zalnodor.AppControls.AppFileListBrowsePanel>(form, "filelist").DataGridView;
            Assert.True(Ui.PumpUntil(() => grid.Rows.Count == 1));

            Call(form, "PlaybackStartByIndex", 0);
            var player = Field<Zalnodor.Music.Player.MusicPlayer>(form, "_musicPlayer");
            Assert.Equal(Zalnodor.Music.Player.PlayState.Playing, player.PlayState);
            Call(form, "PlaybackProcedure");
            Assert.Equal(Zalnodor.Music.Player.PlayState.Paused, player.PlayState);
        });
    }
}
