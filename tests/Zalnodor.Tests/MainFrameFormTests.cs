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
    }
}
