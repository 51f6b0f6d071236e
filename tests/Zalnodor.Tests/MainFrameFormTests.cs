/*
 * Drives the program's main window end to end inside a message loop. It calls the window's private
 * handlers, fields and properties by reflection, then checks the song list, the tree, the player
 * and the library database. Every test goes through WithWindow, which points the XDG data and
 * config folders and the drive folder at a fresh temporary home, lets a prepare step seed that
 * home, builds the window, answers modal dialogs from a 100 ms timer and collects exceptions that
 * reach the message loop. RegisteredStick and RegisteredCd write a library database for the window
 * to open as an earlier run's, and Import, Select and Click act on the window the way its controls
 * would. After each job the window is closed, the environment variables are restored and the home
 * is deleted.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;
using Zalnodor.AppControls;
using Zalnodor.DataManager;
using Zalnodor.Controls;
using Zalnodor.Music.Database;
using Zalnodor.Music.File;
using Zalnodor.Music.Types;
using Timer = System.Windows.Forms.Timer;

namespace Zalnodor.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time. That matters here because WithWindow
    /// changes process-wide environment variables and Application events.
    /// </summary>
    [Collection("WinForms")]
    public class MainFrameFormTests
    {
        /// <summary>
        /// Looks up an instance field by name on the object's runtime type, private ones included.
        /// A private field declared only on a base class is not found, and a field that is not
        /// found makes GetValue fail with a NullReferenceException.
        /// </summary>
        internal static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        internal static object Call(object o, string name, params object[] args)
        {
            // Only non-public instance methods of the runtime type are searched, so a public
            // handler cannot be reached this way.
            foreach (MethodInfo m in o.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                // A method matches on its name and parameter count and, when there are arguments,
                // on whether its first parameter accepts the first argument. Later parameters are
                // not checked, so the first listed method that passes wins. A string first
                // argument skips a method whose first parameter is string[], and a null first
                // argument never matches because IsInstanceOfType(null) is false.
                if (m.Name == name && m.GetParameters().Length == args.Length && (args.Length == 0 || m.GetParameters()[0].ParameterType.IsInstanceOfType(args[0]))) { return m.Invoke(o, args); }
            }
            // Reached when no method passed: a wrong name, a different argument count or a first
            // argument of a type the method does not take.
            throw new MissingMethodException(name);
        }

        /// <summary>Runs a menu or button handler of the window as its control would.</summary>
        internal static void Click(MainFrameForm form, string handler)
        {
            // The handler gets the window itself as sender and EventArgs.Empty as its event data,
            // not the menu item or button that would normally raise it.
            Call(form, handler, form, EventArgs.Empty);
        }

        /// <summary>
        /// The song list is the DataGridView of the browse panel held in the window's filelist
        /// field; the row and cell checks below read this grid.
        /// </summary>
        internal static DataGridView Grid(MainFrameForm form) => Field<AppFileListBrowsePanel>(form, "filelist").DataGridView;

        internal static IxdavoLibraryTargetTreeView Tree(MainFrameForm form) => Field<IxdavoLibraryTargetTreeView>(form, "libraryTargetTreeView");

        /// <summary>
        /// Depth-first search that checks each node before its children and returns the first node
        /// whose FullPath equals path, or null. FullPath joins the texts of the node and its
        /// ancestors with the tree's path separator, which the tests write as a backslash, as in
        /// "Library\All songs".
        /// </summary>
        internal static TreeNode Node(TreeNodeCollection nodes, string path)
        {
            foreach (TreeNode n in nodes)
            {
                if (n.FullPath == path) { return n; }
                TreeNode found = Node(n.Nodes, path);
                if (found != null) { return found; }
            }
            return null;
        }

        internal static void Select(MainFrameForm form, string path)
        {
            // When no node has that path, SelectedNode is set to null, which clears the selection
            // instead of failing here.
            Tree(form).SelectedNode = Node(Tree(form).Nodes, path);
            // Handles the messages the new selection posted, so the window has reacted to it
            // before the caller inspects the list.
            Application.DoEvents();
        }

        /// <summary>Three (or the given) seconds of silent 16-bit mono WAV.</summary>
        internal static string Wav(string home, string name, int seconds = 3)
        {
            // The file gets the canonical 44-byte RIFF WAVE header. Its 16-byte fmt chunk declares
            // PCM format 1, one channel, 8000 samples per second, 16000 bytes per second and
            // 2-byte frames of 16 bits.
            string wav = Path.Combine(home, name + ".wav");
            // Each second holds 8000 frames of 2 bytes, so the default 3 seconds give 48000 data
            // bytes and 60 seconds give 960000.
            int data = 8000 * 2 * seconds;
            using (var w = new BinaryWriter(File.Create(wav)))
            {
                // The RIFF size counts all bytes after its own field: 36 bytes of header plus the
                // data, so 3 seconds give 36 + 48000 = 48036. Each char of the tags is written as
                // a single byte, since they are ASCII.
                w.Write("RIFF".ToCharArray()); w.Write(36 + data); w.Write("WAVEfmt ".ToCharArray());
                w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
                // The samples are all zero bytes, which is silence in signed 16-bit PCM.
                w.Write("data".ToCharArray()); w.Write(data); w.Write(new byte[data]);
            }
            return wav;
        }

        internal static void Import(MainFrameForm form, string home, params string[] names)
        {
            foreach (string name in names)
            {
                // Each file is imported by its own call, and each call must report exactly one
                // imported song.
                Assert.Equal(1, (int)Call(form, "FileImportExecute", Wav(home, name), false));
            }
            // The wait expects the list to hold exactly these songs. That holds on a fresh home
            // only if the names are distinct and the caller imported nothing before.
            Assert.True(Ui.PumpUntil(() => Grid(form).Rows.Count == names.Length));
        }

        /// <summary>Puts the first listed song in a playlist of the target "Stick" and starts its sync.</summary>
        internal static void SyncTheFirstSongToTheStick(MainFrameForm form)
        {
            // The library database object the window itself uses, so changes made here are seen by
            // the window.
            var db = Field<IMasterDatabase2>(form, "_dbMaster");
            // Single throws unless exactly one registered target is named "Stick", so a test using
            // this helper needs RegisteredStick as its prepare step.
            uint stick = db.TargetDevices.Values.Single(d => d.TargetName == "Stick").TargetID;
            db.AddNewPlaylist(stick, "PL", PlaylistContentsKind.Song);
            // The song added to the playlist is the first list row's SONG_ID; it goes in at
            // position 0.
            db.AddPlaylistSongs(stick, "PL", 0, new[] { (string)Grid(form).Rows[0].Cells["SONG_ID"].Value }, null);
            // The Stick node is selected before the sync button is clicked, the same order a user
            // would follow.
            Select(form, "Stick");
            Click(form, "SyncButton_Click");
        }

        /// <summary>The library of a previous run that registered the folder cd as the CD target "CD" with the given ID and model type.</summary>
        internal static void RegisteredCd(string home, uint id, string modelType)
        {
            // The target's root folder home/cd and its zalnodor.dap subfolder are created before
            // the device refers to them.
            Directory.CreateDirectory(Path.Combine(home, "cd", "zalnodor.dap"));
            // On Unix, LocalApplicationData follows XDG_DATA_HOME, which WithWindow has already
            // pointed at home/data, so the database lands inside the test's home. The backslashes
            // are turned into forward slashes so the path also works where the separator is '/'.
            string dbPath = (Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\DALVITRO_ZALNODOR_Corporation\\KMEVX2\\zalnodor.db").Replace('\\', '/');
            Directory.CreateDirectory(Path.GetDirectoryName(dbPath));
            // The schema is created first. The device is then written through a separate database
            // object that is closed again, so the window later opens the file as an existing
            // library.
            DatabaseUpdater.CreateDatabase(dbPath);
            IMasterDatabase2 db = DatabaseObjectBuilder.CreateMasterDBObject2();
            db.OpenDatabase(dbPath);
            ManagedPathContext ctx = ManagedPathContext.Create();
            using (Bitmap icon = new Bitmap(16, 16))
            {
                // The root ends in a directory separator, and the data folder path is built from
                // it as root + "zalnodor.dap" + separator.
                string root = Path.Combine(home, "cd") + Path.DirectorySeparatorChar;
                ITargetDevice dev = new StandardCDRDevice(id, "CD", 700, ctx.GetManagedPath(root), ctx.GetManagedPath(root + "zalnodor.dap" + Path.DirectorySeparatorChar),
                    ctx.GetManagedPath(root), ctx.GetManagedPath(root), PictureContents.FromImage(icon), FileMask.All);
                // default(TargetExtendInfo) leaves every member at its default; only the model
                // type and name are filled in before they are attached to the device. The model
                // type may be null, as in the CD deletion test.
                TargetExtendInfo ext = default(TargetExtendInfo);
                ext.ModelType = modelType;
                ext.ModelName = "KME-VX2";
                TargetExtendInfo.SetTargetExtendInfo(dev, ext);
                db.AddDevice(dev);
            }
            db.CloseDatabase();
        }

        /// <summary>
        /// The library of a previous run that registered the drive E: as the target "Stick" (or the given drive).
        /// </summary>
        internal static void RegisteredStick(string home) => RegisteredStick(home, "Stick", "E:");

        internal static void RegisteredStick(string home, string name, string drive)
        {
            // The drive appears as a folder named after the drive, such as "E:", under home/drives
            // (the folder ZALNODOR_DRIVES points to), with its own zalnodor.dap subfolder.
            Directory.CreateDirectory(Path.Combine(home, "drives", drive, "zalnodor.dap"));
            string dbPath = (Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\DALVITRO_ZALNODOR_Corporation\\KMEVX2\\zalnodor.db").Replace('\\', '/');
            Directory.CreateDirectory(Path.GetDirectoryName(dbPath));
            // The database is created only when it is absent, so a second registration in the same
            // home adds its target to the existing library.
            if (!File.Exists(dbPath)) { DatabaseUpdater.CreateDatabase(dbPath); }
            IMasterDatabase2 db = DatabaseObjectBuilder.CreateMasterDBObject2();
            db.OpenDatabase(dbPath);
            using (Bitmap icon = new Bitmap(16, 16))
            {
                // The device's path comes from the drive name through the removable-target path of
                // the context, not from a folder path as in RegisteredCd.
                ITargetDevice dev = StandardTargetDevice.CreateUSBDevice(name, ManagedPathContext.Create().GetManagedPathForRemovableTarget(drive), 64, PictureContents.FromImage(icon), FileMask.All);
                TargetExtendInfo ext = default(TargetExtendInfo);
                ext.ModelType = "11JJN";
                ext.ModelName = "Model 11JJN";
                TargetExtendInfo.SetTargetExtendInfo(dev, ext);
                db.AddDevice(dev);
            }
            db.CloseDatabase();
        }

        /// <summary>
        /// Builds the window as Program does, on a new user's home, runs the job and closes the window.
        /// Each dialog the window opens goes to <paramref name="answer"/>; by default it is answered No.
        /// An exception that reaches the message loop fails the test.
        /// </summary>
        internal static Task WithWindow(Action<MainFrameForm, string> job, Action<string> prepare = null, Action<Form> answer = null) => Ui.Run(() =>
        {
            // Each call gets its own home under the temp folder, named by a fresh GUID, so
            // settings, library and drive folders start empty.
            string home = Path.Combine(Path.GetTempPath(), "zal-home-" + Guid.NewGuid().ToString("N"));
            // Each variable is mapped to a subfolder of home, for example XDG_DATA_HOME to
            // home/data; Path.Combine adds the home below.
            var variables = new Dictionary<string, string> { { "XDG_DATA_HOME", "data" }, { "XDG_CONFIG_HOME", "config" }, { "ZALNODOR_DRIVES", "drives" } };
            var old = new Dictionary<string, string>();
            foreach (var v in variables)
            {
                // The earlier value is kept, possibly null, so finally can restore it; setting a
                // variable to null removes it.
                old[v.Key] = Environment.GetEnvironmentVariable(v.Key);
                Environment.SetEnvironmentVariable(v.Key, Path.Combine(home, v.Value));
            }
            // Lookups go to this machine, where nothing answers on that port, unless the test started a lookup server
            old["ZALNODOR_LASSO_SERVER"] = Environment.GetEnvironmentVariable("ZALNODOR_LASSO_SERVER");
            Environment.SetEnvironmentVariable("ZALNODOR_LASSO_SERVER", old["ZALNODOR_LASSO_SERVER"] ?? "http://127.0.0.1:9");
            // Collects exceptions that Application.ThreadException reports from the UI thread,
            // plus timeouts of dialogs that stayed open.
            var errors = new List<Exception>();
            ThreadExceptionEventHandler onError = (s, e) => errors.Add(e.Exception);
            Application.ThreadException += onError;
            var answered = new Dictionary<Form, DateTime>();
            var timer = new Timer { Interval = 100 };
            // A Windows Forms timer ticks on the UI thread whenever messages are handled,
            // including inside a dialog's own modal loop. So a dialog is answered while ShowDialog
            // is still waiting on it.
            timer.Tick += (s, e) =>
            {
                // The open forms are copied first because an answer closes forms, which would
                // change Application.OpenForms during the loop.
                foreach (Form f in new System.Collections.ArrayList(Application.OpenForms))
                {
                    // The main window, the splash screen and non-modal forms are never answered;
                    // only dialogs shown modally are.
                    if (f is MainFrameForm || f is SplashScreenForm || !f.Modal) { continue; }
                    // A dialog is answered only once; later ticks only check how long it has
                    // stayed open since.
                    if (answered.TryGetValue(f, out DateTime at))
                    {
                        // A dialog that its answer left open would hold the test, and the whole run, for good
                        if (DateTime.Now - at > TimeSpan.FromSeconds(60))
                        {
                            errors.Add(new TimeoutException(f.GetType().Name + " \"" + f.Text + "\" stayed open after its answer"));
                            // With DateTime.MaxValue as its time, Now - at is negative, so the
                            // same dialog is reported only once.
                            answered[f] = DateTime.MaxValue;
                            f.DialogResult = DialogResult.Cancel;
                        }
                        continue;
                    }
                    answered[f] = DateTime.Now;
                    // ConfirmStartupFileImportForm always gets No, even with a custom answer. A
                    // dialog that the answer leaves untouched must close by itself within 60
                    // seconds.
                    if (answer != null && !(f is ConfirmStartupFileImportForm)) { answer(f); } else { f.DialogResult = DialogResult.No; }
                }
            };
            // The timer starts before prepare and before the window is built, so a dialog shown
            // during startup is answered too.
            timer.Start();
            try
            {
                // prepare runs after the variables point into home and before the window exists,
                // so whatever it writes is in place when the window first reads its settings and
                // library.
                prepare?.Invoke(home);
                // The drive stand-in looks for drive folders once a second; it sees this test's before the window
                // opens, so no drive arrives while the window closes its library
                if (Directory.Exists(Path.Combine(home, "drives"))) { Thread.Sleep(1100); }
                var form = new MainFrameForm();
                form.Show();
                // The job starts only once the tree has at least one node, waiting up to 10
                // seconds.
                Assert.True(Ui.PumpUntil(() => Tree(form).Nodes.Count > 0, 10000));
                try { job(form, home); }
                catch (Exception e) when (errors.Count > 0) { errors.Insert(0, e); throw new AggregateException(errors); }
                form.Close();
                // Closing must finish, with the window disposed, within 5 seconds.
                Assert.True(Ui.PumpUntil(() => form.IsDisposed, 5000), "the window did not close");
                // The program ends with its window; here the next test's window follows in the same process
                Application.Idle -= (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), form, "Application_Idle");
                // Any recorded exception or dialog timeout fails the test here, one message per
                // line.
                Assert.True(errors.Count == 0, string.Join("\n", errors));
            }
            finally
            {
                // Stopped first, so no dialog answer runs once the variables are restored.
                timer.Stop();
                Application.ThreadException -= onError;
                // Also restores ZALNODOR_LASSO_SERVER, which old holds as well.
                foreach (var v in old) { Environment.SetEnvironmentVariable(v.Key, v.Value); }
                // Only an IOException from the deletion is ignored, for example a file that is
                // still held open, so that a leftover folder does not hide the test's own result.
                try { Directory.Delete(home, true); } catch (IOException) { }
            }
        });

        /// <summary>
        /// A message box is recognized by its runtime type name alone.
        /// </summary>
        internal static bool IsMessageBox(Form f) => f.GetType().Name == "MessageBoxForm";

        /// <summary>
        /// On an empty home the first tree node is Library. Closing from inside the job writes the
        /// settings, and exactly one UserSetting.xml must then exist anywhere under home/config.
        /// </summary>
        [Fact]
        public Task WindowOpensOnANewEmptyLibraryAndClosingSavesTheSettings() => WithWindow((form, home) =>
        {
            Assert.Equal("Library", Tree(form).Nodes[0].Text);
            // The window's _localAppDataPath field holds a file path that must already exist once
            // the window is open.
            Assert.True(File.Exists(Field<string>(form, "_localAppDataPath")));
            form.Close();
            Assert.True(Directory.GetFiles(Path.Combine(home, "config"), "UserSetting.xml", SearchOption.AllDirectories).Length == 1);
        });

        /// <summary>
        /// prepare writes a user-dirs.dirs file in the XDG format naming home/music as the music
        /// folder and puts one WAV named "scanned" there. The answer leaves MusicFileImportForm
        /// alone to do its work and answers every other dialog No.
        /// </summary>
        [Fact]
        public Task FirstStartScanOfTheMusicFolderImportsItsSongs() => WithWindow((form, home) =>
        {
            // What the first-start question posts when it is answered Yes
            Zalnodor.Win32.Win32API.PostMessage(form.Handle, Zalnodor.Win32.Win32API.WM.WM_KMM_UPDATELIBRARY, 1, 0);
            // Allows up to 10 seconds for the scan to list exactly one song, the scanned one.
            Assert.True(Ui.PumpUntil(() => Grid(form).Rows.Count == 1 && "scanned".Equals(Grid(form).Rows[0].Cells["SONG_NAME"].Value), 10000));
        }, home =>
        {
            Directory.CreateDirectory(Path.Combine(home, "config"));
            File.WriteAllText(Path.Combine(home, "config", "user-dirs.dirs"), "XDG_MUSIC_DIR=\"" + Path.Combine(home, "music") + "\"\n");
            Directory.CreateDirectory(Path.Combine(home, "music"));
            Wav(Path.Combine(home, "music"), "scanned");
        }, f => { if (!(f is MusicFileImportForm)) { f.DialogResult = DialogResult.No; } });

        /// <summary>
        /// The file dialog is given home/song.wav. The answer does not receive the home, so it
        /// rebuilds it as the parent folder of ZALNODOR_DRIVES. MusicFileImportForm is left open to
        /// finish the import.
        /// </summary>
        [Fact]
        public Task FileMenuImportsTheChosenFileWhichIsListedAndPlays() => WithWindow((form, home) =>
        {
            Wav(home, "song");
            Click(form, "mainMenu_FileMenu_FileImport_Click");
            Assert.True(Ui.PumpUntil(() => Grid(form).Rows.Count == 1));
            Assert.True(Grid(form).Columns["SONG_NAME"].Visible);
            Assert.Equal("song", Grid(form).Rows[0].Cells["SONG_NAME"].Value);
            Grid(form).Rows[0].Selected = true;
            Application.DoEvents();

            // Index 0 starts the first song playing; PlaybackProcedure called while it plays
            // pauses it.
            Call(form, "PlaybackStartByIndex", 0);
            var player = Field<Zalnodor.Music.Player.MusicPlayer>(form, "_musicPlayer");
            Assert.Equal(Zalnodor.Music.Player.PlayState.Playing, player.PlayState);
            Call(form, "PlaybackProcedure");
            Assert.Equal(Zalnodor.Music.Player.PlayState.Paused, player.PlayState);
        }, answer: f =>
        {
            if (f.GetType().Name == "DialogForm") { OpenInFileDialog(f, Path.Combine(Path.GetDirectoryName(Environment.GetEnvironmentVariable("ZALNODOR_DRIVES")), "song.wav")); }
            else if (!(f is MusicFileImportForm)) { f.DialogResult = DialogResult.No; }
        });

        [Fact]
        public Task PlayMenuMovesBetweenSongsSkipsIntrosAndSetsTheVolume() => WithWindow((form, home) =>
        {
            // Alpha and beta are listed in that order, so Next from alpha reaches beta and Previou
            // returns to alpha.
            Import(form, home, "alpha", "beta");
            Grid(form).Focus();
            Grid(form).Rows[0].Selected = true;
            var player = Field<Zalnodor.Music.Player.MusicPlayer>(form, "_musicPlayer");
            // Reads the playing path from the window's non-public PlayerPanelInfo property; a null
            // FilePath becomes "" so that EndsWith can always be called.
            Func<string> playing = () => ((PlayerPanelInfo)form.GetType().GetProperty("PlayerPanelInfo", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form)).FilePath ?? "";
            Click(form, "mainMenu_PlayMenu_Play_Click");
            Assert.Equal(Zalnodor.Music.Player.PlayState.Playing, player.PlayState);
            Assert.EndsWith("alpha.wav", playing());
            // Next and Previou are checked with a wait; Play and IntroSkipPlay are checked right
            // after their clicks.
            Click(form, "mainMenu_PlayMenu_Next_Click");
            Assert.True(Ui.PumpUntil(() => playing().EndsWith("beta.wav")));
            Click(form, "mainMenu_PlayMenu_Previou_Click");
            Assert.True(Ui.PumpUntil(() => playing().EndsWith("alpha.wav")));
            Click(form, "mainMenu_PlayMenu_IntroSkipPlay_Click");
            Assert.Equal(Zalnodor.Music.Player.PlayState.ZapPlaying, player.PlayState);

            // Volume down must lower the player's volume by exactly 5 from whatever value it
            // starts at.
            int volume = player.Volume;
            Click(form, "mainMenu_PlayMenu_VolumeDown_Click");
            Assert.Equal(volume - 5, player.Volume);
            Click(form, "mainMenu_PlayMenu_VolumeMute_Click");
            Assert.True(player.VolumeMute);
        });

        /// <summary>
        /// The dropped file is a WAV in the home folder, and the drop lands on the first tree node,
        /// Library.
        /// </summary>
        [Fact]
        public Task FilesDroppedOnTheTreeAreImported() => WithWindow((form, home) =>
        {
            string wav = Wav(home, "dropped");
            var tree = Tree(form);
            // DragEventArgs carries screen coordinates, so the point 2 pixels inside the first
            // node's bounds is converted from tree coordinates to screen coordinates.
            Point at = tree.PointToScreen(new Point(tree.Nodes[0].Bounds.X + 2, tree.Nodes[0].Bounds.Y + 2));
            var data = new DataObject(DataFormats.FileDrop, new[] { wav });
            // The handler is called directly, with the tree as sender and Copy as both the allowed
            // and the chosen effect.
            Call(form, "LibraryTargetTreeView_DragDrop", tree, new DragEventArgs(data, 0, at.X, at.Y, DragDropEffects.Copy, DragDropEffects.Copy));
            Assert.True(Ui.PumpUntil(() => Grid(form).Rows.Count == 1 && "dropped".Equals(Grid(form).Rows[0].Cells["SONG_NAME"].Value)));
        });

        /// <summary>
        /// Play is clicked first because the dropped image goes to the song that is playing.
        /// </summary>
        [Fact]
        public Task ImageDroppedOnThePlayersAlbumArtBecomesThePlayingSongsArt() => WithWindow((form, home) =>
        {
            Import(form, home, "song");
            Grid(form).Rows[0].Selected = true;
            Click(form, "mainMenu_PlayMenu_Play_Click");
            string png = Path.Combine(home, "art.png");
            // A blank 40 by 40 PNG serves as the art; the bitmap is disposed once the file is
            // saved.
            using (Bitmap art = new Bitmap(40, 40)) { art.Save(png, System.Drawing.Imaging.ImageFormat.Png); }
            var data = new DataObject(DataFormats.FileDrop, new[] { png });
            Call(form, "playerPanel_AlbumArt_DragDrop", form, new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
            // Waits until the first song row's PICT_ID no longer reads as the empty string.
            Assert.True(Ui.PumpUntil(() => "" != Field<IMasterDatabase2>(form, "_dbMaster").GetTable("T_SONG_MASTER").Rows[0]["PICT_ID"] as string));
        });

        [Fact]
        public Task ClimaxMarkerMovedOnTheTimeBarIsStoredAndUndone() => WithWindow((form, home) =>
        {
            Import(form, home, "song");
            Grid(form).Rows[0].Selected = true;
            Click(form, "mainMenu_PlayMenu_Play_Click");
            var db = Field<IMasterDatabase2>(form, "_dbMaster");
            // The user's climax rows are picked from the song attribute table by the ATT_ID and
            // ATT_SUB_ID given here.
            Func<System.Data.DataRow[]> userClimax = () => db.GetSongAttTable().Select("ATT_ID = 1001 AND ATT_SUB_ID = 1");
            // A start event and an end event, both at time 2, must leave exactly one such row with
            // INT_VALUE3 of 2. Undo then removes it.
            Call(form, "playerPanel_TimeBar_OnChangedClimaxTime", form, new ChangedClimaxTimeEventArgs(ClimaxTimeChangedAction.Start, 2));
            Call(form, "playerPanel_TimeBar_OnChangedClimaxTime", form, new ChangedClimaxTimeEventArgs(ClimaxTimeChangedAction.End, 2));
            Assert.Equal(2, Convert.ToInt32(Assert.Single(userClimax())["INT_VALUE3"]));
            Click(form, "contextMenu_ClimaxTime_Undo_Click");
            Assert.Empty(userClimax());
        });

        /// <summary>
        /// The imported WAV is listed under all songs but not under all videos. A left double click
        /// on the tree then starts it playing.
        /// </summary>
        [Fact]
        public Task TreeSelectionFiltersTheSongListAndDoubleClickPlaysIt() => WithWindow((form, home) =>
        {
            Import(form, home, "song");
            Select(form, "Library\\All videos");
            Assert.True(Ui.PumpUntil(() => Grid(form).Rows.Count == 0));
            Select(form, "Library\\All songs");
            Assert.True(Ui.PumpUntil(() => Grid(form).Rows.Count == 1));
            // The tree's double-click handler is called directly: left button, 2 clicks, at point
            // 0,0.
            Call(form, "libraryTargetTreeView_MouseDoubleClick", Tree(form), new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
            Assert.Equal(Zalnodor.Music.Player.PlayState.Playing, Field<Zalnodor.Music.Player.MusicPlayer>(form, "_musicPlayer").PlayState);
        });

        [Fact]
        public Task SearchTextFiltersTheSongList() => WithWindow((form, home) =>
        {
            Import(form, home, "alpha", "beta");
            // Typing "alp" leaves only alpha; clearing the text brings both songs back.
            Field<AppSearchPanel>(form, "searchPanel").SearchText.Text = "alp";
            Assert.True(Ui.PumpUntil(() => Grid(form).Rows.Count == 1));
            Field<AppSearchPanel>(form, "searchPanel").SearchText.Text = "";
            Assert.True(Ui.PumpUntil(() => Grid(form).Rows.Count == 2));
        });

        /// <summary>
        /// The songs are imported in reverse name order. OnColumnHeaderMouseClick is protected on
        /// DataGridView, so it is invoked by reflection, and row index -1 marks the header. The
        /// first click puts alpha first, and the same click again puts beta first.
        /// </summary>
        [Fact]
        public Task ColumnHeaderClickSortsTheListAndClickedAgainReversesIt() => WithWindow((form, home) =>
        {
            Import(form, home, "beta", "alpha");
            var header = typeof(DataGridView).GetMethod("OnColumnHeaderMouseClick", BindingFlags.Instance | BindingFlags.NonPublic);
            var click = new DataGridViewCellMouseEventArgs(Grid(form).Columns["SONG_NAME"].Index, -1, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            header.Invoke(Grid(form), new object[] { click });
            Assert.Equal("alpha", Grid(form).Rows[0].Cells["SONG_NAME"].Value);
            header.Invoke(Grid(form), new object[] { click });
            Assert.Equal("beta", Grid(form).Rows[0].Cells["SONG_NAME"].Value);
        });

        [Fact]
        public Task ColumnMenuShowsAHiddenColumnFromTheLastHeader() => WithWindow((form, home) =>
        {
            Import(form, home, "song");
            // The window is widened to 2400 pixels so the GENRE_NAME header is on screen;
            // GetCellDisplayRectangle returns an empty rectangle for a column that is not
            // displayed.
            form.Width = 2400;
            Application.DoEvents();
            DataGridView grid = Grid(form);
            Rectangle header = grid.GetCellDisplayRectangle(grid.Columns["GENRE_NAME"].Index, -1, false);
            // The context menu's click point is set by hand, in screen coordinates 5 pixels inside
            // the genre header, as if the menu had been opened there. Clicking its Publisher item
            // must then show the PUBLISHER column.
            form.GetType().GetField("_displayItemContextMenuClickPoint", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(form, grid.PointToScreen(new Point(header.X + 5, header.Y + 5)));
            Field<ToolStripMenuItem>(form, "contextMenuDisplayItem_Publisher").PerformClick();
            Assert.True(grid.Columns["PUBLISHER"].Visible);
        });

        /// <summary>
        /// A new playlist under Stick takes the resource's default name. The song is copied with
        /// the list focused and pasted with the tree focused on that playlist, then Stick is
        /// synced.
        /// </summary>
        [Fact]
        public Task NewPlaylistTakesPastedSongsAndSyncWritesThemToTheTarget() => WithWindow((form, home) =>
        {
            Import(form, home, "song");
            Select(form, "Stick");
            Click(form, "mainMenu_FileMenu_NewPlaylist_Click");
            Assert.NotNull(Node(Tree(form).Nodes, "Stick\\" + Properties.Resources.String_NewPlaylistName));

            Select(form, "Library\\All songs");
            Grid(form).Focus();
            Grid(form).Rows[0].Selected = true;
            Click(form, "mainMenu_EditMenu_Copy_Click");
            Select(form, "Stick\\" + Properties.Resources.String_NewPlaylistName);
            Tree(form).Focus();
            Click(form, "mainMenu_EditMenu_Paste_Click");
            Assert.True(Ui.PumpUntil(() => Grid(form).Rows.Count == 1));

            Select(form, "Stick");
            Click(form, "SyncButton_Click");
            string drive = Path.Combine(home, "drives", "E:");
            var syncing = form.GetType().GetProperty("IsSynchronousProcessing", BindingFlags.Instance | BindingFlags.NonPublic);
            // Syncing is over once the window's non-public IsSynchronousProcessing property reads
            // false, within 10 seconds.
            Assert.True(Ui.PumpUntil(() => !(bool)syncing.GetValue(form), 10000));
            // The synced song must land in folder "00" of the drive folder, and music.dap in the
            // drive's zalnodor.dap folder.
            Assert.True(File.Exists(Path.Combine(drive, "00", "song.wav")) && File.Exists(Path.Combine(drive, "zalnodor.dap", "music.dap")));
        }, RegisteredStick);

        /// <summary>
        /// The song is a FLAC file built by PlayerTests.MakeFlac, imported as one song before the
        /// sync starts.
        /// </summary>
        [Fact]
        public Task ClosingTheWindowDuringASyncAbortsItAndTheWindowStillPlays() => WithWindow((form, home) =>
        {
            // a FLAC song is played by the streaming player, which a dispose would end
            Assert.Equal(1, (int)Call(form, "FileImportExecute", PlayerTests.MakeFlac(home, "song.flac", 3), false));
            Assert.True(Ui.PumpUntil(() => Grid(form).Rows.Count == 1));
            SyncTheFirstSongToTheStick(form);
            form.Close();
            // The close request does not dispose the window while the sync runs. The sync must
            // then end within 10 seconds, and Play must still start the song.
            Assert.False(form.IsDisposed);
            var syncing = form.GetType().GetProperty("IsSynchronousProcessing", BindingFlags.Instance | BindingFlags.NonPublic);
            Assert.True(Ui.PumpUntil(() => !(bool)syncing.GetValue(form), 10000));

            Select(form, "Library\\All songs");
            Grid(form).Rows[0].Selected = true;
            Click(form, "mainMenu_PlayMenu_Play_Click");
            Assert.Equal(Zalnodor.Music.Player.PlayState.Playing, Field<Zalnodor.Music.Player.MusicPlayer>(form, "_musicPlayer").PlayState);
        }, RegisteredStick);

        /// <summary>
        /// prepare saves a background analysis setting of 0 before the window reads its settings.
        /// The song's _ANA_F cell must not be 2 at first and must reach 2 within 15 seconds of the
        /// request.
        /// </summary>
        [Fact]
        public Task AnalysisRequestedFromTheSongListAnalysesTheSong() => WithWindow((form, home) =>
        {
            Import(form, home, "song");
            Grid(form).Focus();
            Grid(form).Rows[0].Selected = true;
            Assert.NotEqual(2L, Convert.ToInt64(Grid(form).Rows[0].Cells["_ANA_F"].Value));
            Click(form, "fileListContext_AnalyzeRequest_Click");
            Assert.True(Ui.PumpUntil(() => Convert.ToInt64(Grid(form).Rows[0].Cells["_ANA_F"].Value) == 2L, 15000));
        }, home => new UserSettingAccesser().SaveBackgroundAnalysisSetting(0));

        [Fact]
        public Task ClickOnTheAnalysisProgressBarPausesAndResumesTheAnalysis() => WithWindow((form, home) =>
        {
            // Call sends 0 and 2 to UpdateAnalysisProgressBar, choosing the method whose first
            // parameter takes an int.
            Call(form, "UpdateAnalysisProgressBar", 0, 2);
            var bar = Field<AppFileListBrowsePanel>(form, "filelist").AnalysisProgressBar;
            // OnMouseClick is protected on Control, so the bar is clicked at point 5,5 through
            // reflection. Each click flips the analysis module's _suspend field: first to true,
            // then back to false.
            var click = typeof(Control).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic);
            object module = Field<object>(form, "_backgroundAnalyzeModule");
            click.Invoke(bar, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
            Assert.True(Field<bool>(module, "_suspend"));
            click.Invoke(bar, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
            Assert.False(Field<bool>(module, "_suspend"));
        });

        /// <summary>
        /// The rating item for 3 must store 3 in USER_RATING of the first song row.
        /// </summary>
        [Fact]
        public Task RatingMenuRatesTheSelectedSong() => WithWindow((form, home) =>
        {
            Import(form, home, "song");
            Grid(form).Focus();
            Grid(form).Rows[0].Selected = true;
            Field<ToolStripMenuItem>(form, "fileListContext_Favarite_3").PerformClick();
            Assert.Equal(3L, Convert.ToInt64(Field<IMasterDatabase2>(form, "_dbMaster").GetTable("T_SONG_MASTER").Rows[0]["USER_RATING"]));
        });

        /// <summary>
        /// The answer types "Renamed" into the property form's first text box and presses OK. Both
        /// the list cell and the database row must then carry the new name.
        /// </summary>
        [Fact]
        public Task PropertyDialogRetitlesTheSelectedSong() => WithWindow((form, home) =>
        {
            Import(form, home, "song");
            Grid(form).Focus();
            Grid(form).Rows[0].Selected = true;
            Click(form, "mainMenu_EditMenu_Property_Click");
            Assert.True(Ui.PumpUntil(() => "Renamed".Equals(Grid(form).Rows[0].Cells["SONG_NAME"].Value)));
            Assert.Equal("Renamed", Field<IMasterDatabase2>(form, "_dbMaster").GetTable("T_SONG_MASTER").Rows[0]["SONG_NAME"]);
        }, answer: f =>
        {
            if (f is PropertySettingForm)
            {
                Field<TextBox[]>(f, "_textBoxes")[0].Text = "Renamed";
                Field<Button>(f, "buttonOk").PerformClick();
            }
            else { f.DialogResult = DialogResult.No; }
        });

        /// <summary>
        /// The label edit handler is called directly with "Road". The node is renamed in place, and
        /// its TargetID gives the target for the database checks. Every dialog is answered Yes, so
        /// the delete question is accepted.
        /// </summary>
        [Fact]
        public Task TreeRenamesAndDeletesAPlaylist() => WithWindow((form, home) =>
        {
            Select(form, "Stick");
            Click(form, "mainMenu_FileMenu_NewPlaylist_Click");
            var node = Node(Tree(form).Nodes, "Stick\\" + Properties.Resources.String_NewPlaylistName);
            Tree(form).SelectedNode = node;
            Call(form, "LibraryTargetTreeView_AfterLabelEdit", Tree(form), new NodeLabelEditEventArgs(node, "Road"));
            var db = Field<IMasterDatabase2>(form, "_dbMaster");
            uint target = ((IxdavoLibraryTargetTreeNode)node).TargetID;
            Assert.Equal("Stick\\Road", node.FullPath);
            Assert.False(string.IsNullOrEmpty(db.GetPlaylistID(target, "Road")));

            Tree(form).Focus();
            Click(form, "mainMenu_EditMenu_Delete_Click");
            Assert.Null(Node(Tree(form).Nodes, "Stick\\Road"));
            Assert.True(string.IsNullOrEmpty(db.GetPlaylistID(target, "Road")));
        }, RegisteredStick, f => f.DialogResult = DialogResult.Yes);

        /// <summary>
        /// Chooses the file in the file dialog Mono's Windows Forms shows: the dialog's file name is the file and the
        /// dialog ends with OK, which it takes as its Open button's (not a close, which it takes as Cancel). The Open
        /// button is not pressed: it takes a folder selected in the dialog's file list over the typed name, and that
        /// list is filled from a worker thread, so what it does depends on timing.
        /// </summary>
        internal static void OpenInFileDialog(Form dialog, string path)
        {
            // The FileDialog behind the dialog form is read from its non-public owner field, and
            // the chosen path is set as its FileName.
            var fileDialog = (FileDialog)dialog.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
            fileDialog.FileName = path;
            typeof(FileDialog).GetField("disable_form_closed_event", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(fileDialog, true);
            dialog.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// The M3U file holds the #EXTM3U header and one absolute path, beta.wav. The new playlist
        /// on Stick is named "road" after the file and lists only beta.
        /// </summary>
        [Fact]
        public Task PlaylistImportedFromAnM3uFileOnTheTarget() => WithWindow((form, home) =>
        {
            Import(form, home, "alpha", "beta");
            File.WriteAllLines(Path.Combine(home, "road.m3u"), new[] { "#EXTM3U", Path.Combine(home, "beta.wav") });
            Select(form, "Stick");
            Click(form, "mainMenu_FileMenu_ImportPlaylist_Click");
            Assert.NotNull(Node(Tree(form).Nodes, "Stick\\road"));
            Select(form, "Stick\\road");
            Assert.True(Ui.PumpUntil(() => Grid(form).Rows.Count == 1 && "beta".Equals(Grid(form).Rows[0].Cells["SONG_NAME"].Value)));
        }, RegisteredStick, f =>
        {
            if (f.GetType().Name == "DialogForm") { OpenInFileDialog(f, Path.Combine(Path.GetDirectoryName(Environment.GetEnvironmentVariable("ZALNODOR_DRIVES")), "road.m3u")); }
            else { f.DialogResult = DialogResult.No; }
        });

        /// <summary>
        /// The answer names the smart playlist "Smart" and presses OK, leaving its other settings
        /// as the form shows them. With those settings, the playlist must list both songs.
        /// </summary>
        [Fact]
        public Task SmartPlaylistOnTheTargetSelectsSongsByItsRule() => WithWindow((form, home) =>
        {
            Import(form, home, "alpha", "beta");
            Select(form, "Stick");
            Click(form, "mainMenu_FileMenu_AutoPlaylist_Click");
            Select(form, "Stick\\Smart");
            Assert.True(Ui.PumpUntil(() => Grid(form).Rows.Count == 2));
        }, RegisteredStick, f =>
        {
            if (f is SmartPlaylistForm)
            {
                Field<TextBox>(f, "textBoxName").Text = "Smart";
                Field<Button>(f, "buttonOk").PerformClick();
            }
            else { f.DialogResult = DialogResult.No; }
        });

        /// <summary>
        /// 81 copies of a 60-second song last 4860 seconds, more than the 80 minutes of 4800
        /// seconds. The cross-fade attribute is written with 1 as its first value, and after the
        /// sync is confirmed with Yes its INT_VALUE1 must read 0.
        /// </summary>
        [Fact]
        public Task SyncToAFadingTargetConfirmedWithYesTurnsFadingOffForAPlaylistOverEightyMinutes() => WithWindow((form, home) =>
        {
            // a target ID above 2^31 is stored as a negative number
            const uint cd = 0x80000001;
            // A 60-second WAV, which holds 960000 data bytes.
            Assert.Equal(1, (int)Call(form, "FileImportExecute", Wav(home, "minute", 60), false));
            Assert.True(Ui.PumpUntil(() => Grid(form).Rows.Count == 1));
            var db = Field<IMasterDatabase2>(form, "_dbMaster");
            db.AddNewPlaylist(cd, "PL", PlaylistContentsKind.Song);
            db.AddPlaylistSongs(cd, "PL", 0, Enumerable.Repeat((string)Grid(form).Rows[0].Cells["SONG_ID"].Value, 81).ToArray(), null);
            string pl = db.GetPlaylistID(cd, "PL");
            db.SetPlaylistAtt(cd, pl, PlaylistAttTableColumnName.CrossFade.ATT_ID, PlaylistAttTableColumnName.CrossFade.ATT_SUB_ID, new[] { 1, 10, 128, 0, 0 }, new string[5]);
            Select(form, "CD");
            Click(form, "SyncButton_Click");
            var syncing = form.GetType().GetProperty("IsSynchronousProcessing", BindingFlags.Instance | BindingFlags.NonPublic);
            Assert.True(Ui.PumpUntil(() => !(bool)syncing.GetValue(form), 10000));
            Assert.Equal(0, db.GetPlaylistTableInfo(cd, pl, PlaylistAttTableColumnName.CrossFade.ATT_ID, PlaylistAttTableColumnName.CrossFade.ATT_SUB_ID).INT_VALUE1);
        }, home => RegisteredCd(home, 0x80000001, "09"), f => f.DialogResult = f is ConfirmSyncContinueForm ? DialogResult.Yes : DialogResult.No);

        /// <summary>
        /// The CD target is registered with ID 1 and no model type. A one-song playlist on it is
        /// synced, which must write exactly one song.wav under home/cd.
        /// </summary>
        [Fact]
        public Task DeletingACdTargetWithItsDataDeletesTheSyncedSongs() => WithWindow((form, home) =>
        {
            Import(form, home, "song");
            var db = Field<IMasterDatabase2>(form, "_dbMaster");
            db.AddNewPlaylist(1, "PL", PlaylistContentsKind.Song);
            db.AddPlaylistSongs(1, "PL", 0, new[] { (string)Grid(form).Rows[0].Cells["SONG_ID"].Value }, null);
            Select(form, "CD");
            Click(form, "SyncButton_Click");
            var syncing = form.GetType().GetProperty("IsSynchronousProcessing", BindingFlags.Instance | BindingFlags.NonPublic);
            Assert.True(Ui.PumpUntil(() => !(bool)syncing.GetValue(form), 10000));
            string[] written = Directory.GetFiles(Path.Combine(home, "cd"), "song.wav", SearchOption.AllDirectories);
            Assert.Single(written);

            Tree(form).Focus();
            // With the tree focused on CD, Delete removes the target. DeleteCdFolderForm is
            // answered Yes and WaitModalForm is left to close by itself; the node and the written
            // file must both be gone.
            Click(form, "mainMenu_EditMenu_Delete_Click");
            Assert.Null(Node(Tree(form).Nodes, "CD"));
            Assert.False(File.Exists(written[0]));
        }, home => RegisteredCd(home, 1, null), f =>
        {
            if (f is DeleteCdFolderForm) { f.DialogResult = DialogResult.Yes; }
            else if (!(f is WaitModalForm)) { f.DialogResult = DialogResult.No; }
        });

        [Fact]
        public Task TargetPanelRenamesTheTargetAndChangesItsIcon() => WithWindow((form, home) =>
        {
            Select(form, "Stick");
            // The name is typed with spaces around it, and the node is then found as "Car", so the
            // stored name has none.
            Field<SyncPanel>(form, "panelTargetInfo").textBoxTargetNameValue.Text = " Car ";
            Click(form, "ButtonChangeIcon_Click");
            Click(form, "ButtonUpdateTargetInfo_Click");
            Assert.NotNull(Node(Tree(form).Nodes, "Car"));
            var db = Field<IMasterDatabase2>(form, "_dbMaster");
            // ReadDevices reloads the targets from the database before the check, so TargetDevices
            // reflects what was stored.
            db.ReadDevices();
            ITargetDevice car = Assert.Single(db.TargetDevices.Values, d => d.TargetName == "Car");
            // The chosen icon must be the 32-pixel one, not the 16-pixel icon the target was
            // registered with.
            using (Image icon = car.Icon.CreateBitmap()) { Assert.Equal(32, icon.Width); }
        }, RegisteredStick, f =>
        {
            if (f is SelectIconForm)
            {
                // the 16-pixel icon the target was registered with comes first, then the 32-pixel stock icons
                Field<ListBox>(f, "iconSelector").SelectedIndex = 1;
                Field<Button>(f, "buttonOk").PerformClick();
            }
            else { f.DialogResult = DialogResult.Yes; }
        });

        /// <summary>
        /// ClearSelection runs first so that only row 0, alpha, is selected. The message box gets
        /// Yes, one song must remain in both the list and the database, and both WAV files must
        /// still be on disk.
        /// </summary>
        [Fact]
        public Task DeleteRemovesTheSelectedSongFromTheLibrary() => WithWindow((form, home) =>
        {
            Import(form, home, "alpha", "beta");
            Grid(form).Focus();
            Grid(form).ClearSelection();
            Grid(form).Rows[0].Selected = true;
            Click(form, "mainMenu_EditMenu_Delete_Click");
            Assert.True(Ui.PumpUntil(() => Grid(form).Rows.Count == 1));
            Assert.Equal(1, Field<IMasterDatabase2>(form, "_dbMaster").GetTable("T_SONG_MASTER").Rows.Count);
            Assert.True(File.Exists(Path.Combine(home, "alpha.wav")) && File.Exists(Path.Combine(home, "beta.wav")));
        }, answer: f => f.DialogResult = IsMessageBox(f) ? DialogResult.Yes : DialogResult.No);

        /// <summary>
        /// Alpha's file is deleted before the cleanup, so only beta should remain. The message box
        /// gets Yes, ProgressForm is left to close itself, and the list gets up to 10 seconds.
        /// </summary>
        [Fact]
        public Task CleanupRemovesSongsWhoseFilesAreGone() => WithWindow((form, home) =>
        {
            Import(form, home, "alpha", "beta");
            File.Delete(Path.Combine(home, "alpha.wav"));
            Click(form, "mainMenu_FileMenu_CleanupDatabase_Click");
            Assert.True(Ui.PumpUntil(() => Grid(form).Rows.Count == 1 && "beta".Equals(Grid(form).Rows[0].Cells["SONG_NAME"].Value), 10000));
            Assert.Equal(1, Field<IMasterDatabase2>(form, "_dbMaster").GetTable("T_SONG_MASTER").Rows.Count);
        }, answer: f =>
        {
            if (IsMessageBox(f)) { f.DialogResult = DialogResult.Yes; }
            else if (!(f is ProgressForm)) { f.DialogResult = DialogResult.No; }
        });

        /// <summary>
        /// Imports 101 songs, one more than a hundred, in one call. The first argument is a
        /// string[] here, and Call only takes a method whose first parameter accepts it.
        /// </summary>
        [Fact]
        public Task DeletingMoreThanAHundredSongsRunsBehindTheWaitForm() => WithWindow((form, home) =>
        {
            var files = new List<string>();
            for (int i = 0; i < 101; i++) { files.Add(Wav(home, "song" + i)); }
            Assert.Equal(101, (int)Call(form, "FileImportExecute", files.ToArray(), false));
            Assert.True(Ui.PumpUntil(() => Grid(form).Rows.Count == 101, 10000));
            Grid(form).Focus();
            // All 101 rows are selected before Delete; the message box gets Yes, and the list and
            // the song table must both be empty within 10 seconds.
            Grid(form).SelectAll();
            Click(form, "mainMenu_EditMenu_Delete_Click");
            Assert.True(Ui.PumpUntil(() => Grid(form).Rows.Count == 0, 10000));
            Assert.Equal(0, Field<IMasterDatabase2>(form, "_dbMaster").GetTable("T_SONG_MASTER").Rows.Count);
        }, answer: f => f.DialogResult = IsMessageBox(f) ? DialogResult.Yes : DialogResult.No);

        /// <summary>
        /// The answer unchecks M4A, adds home/watched to the watched folders and presses OK.
        /// Afterwards the file mask must lack the M4A bit and the settings XML must say EnableM4A
        /// false.
        /// </summary>
        [Fact]
        public Task OptionsAreSavedOnOkAndTheLibraryUpdatesFromTheWatchedFolder() => WithWindow((form, home) =>
        {
            Directory.CreateDirectory(Path.Combine(home, "watched"));
            Wav(Path.Combine(home, "watched"), "watched");
            Click(form, "mainMenu_ToolMenu_OptionSetting_Click");
            Assert.Equal(FileMask.None, Field<UserSettingAccesser>(form, "_userSettingAccesser").LoadFileSettingFileMask() & FileMask.M4A);
            Assert.Contains("<EnableM4A>false</EnableM4A>", File.ReadAllText(Directory.GetFiles(Path.Combine(home, "config"), "UserSetting.xml", SearchOption.AllDirectories)[0]));

            // Updating the library must then import the one WAV from the watched folder within 10
            // seconds, with MusicFileImportForm left open to do its work.
            Click(form, "mainMenu_ToolMenu_UpdateLibrary_Click");
            Assert.True(Ui.PumpUntil(() => Grid(form).Rows.Count == 1 && "watched".Equals(Grid(form).Rows[0].Cells["SONG_NAME"].Value), 10000));
        }, answer: f =>
        {
            if (f is OptionSettingForm)
            {
                Field<CheckBox>(f, "checkBoxM4A").Checked = false;
                Field<ListBox>(f, "listBoxWatchFolders").Items.Add(Path.Combine(Path.GetDirectoryName(Environment.GetEnvironmentVariable("ZALNODOR_DRIVES")), "watched"));
                Field<Button>(f, "buttonOk").PerformClick();
            }
            else if (!(f is MusicFileImportForm)) { f.DialogResult = DialogResult.No; }
        });
    }
}
