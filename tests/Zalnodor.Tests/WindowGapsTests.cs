/*
 * Runs the main window through four paths: a double click on a song whose file is gone, FLAC
 * unticked in the options before a library update, the startup scan of watched folders, and a
 * playlist copied from one registered target to another. Each test calls the window's handlers by
 * name and fills in the options dialog through its answer callback; every other dialog except the
 * import form is answered No.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;
using Zalnodor.Controls;
using Zalnodor.Music.Database;
using static Zalnodor.Tests.MainFrameFormTests;

namespace Zalnodor.Tests
{
    [Collection("WinForms")]
    public class WindowGapsTests
    {
        /// <summary>
        /// The folder named "watched" beside the folder that ZALNODOR_DRIVES names; the tests
        /// create it as home\watched, beside home's drives folder.
        /// </summary>
        static string Watched => Path.Combine(Path.GetDirectoryName(Environment.GetEnvironmentVariable("ZALNODOR_DRIVES")), "watched");

        [Fact]
        public Task DoubleClickOnASongWhoseFileIsGoneMarksItNotFound() => WithWindow((form, home) =>
        {
            // The setup callback saves 0 for background analysis before the window opens, so only
            // the double click below checks the file.
            Import(form, home, "gone");
            // Deleting the file after import leaves its row pointing at nothing.
            File.Delete(Path.Combine(home, "gone.wav"));
            Grid(form).Focus();
            Grid(form).Rows[0].Selected = true;
            // Cell (1, 0) is column 1 of the first row, which was selected above as a user would
            // select it.
            Call(form, "fileListDataGridView_CellDoubleClick", Grid(form), new DataGridViewCellEventArgs(1, 0));
            Grid(form).Refresh();
            Application.DoEvents();
            // Refresh and DoEvents let the grid repaint, after which the row's status cell reads
            // NotFound.
            Assert.Equal((int)IxdavoDataGridView.PlayStatus.NotFound, Convert.ToInt32(Grid(form).Rows[0].Cells["PLAY_STATUS_IMAGE"].Value));
        }, home => new DataManager.UserSettingAccesser().SaveBackgroundAnalysisSetting(0));

        [Fact]
        public Task UntickedFlacIsLeftOutOfTheLibraryUpdate() => WithWindow((form, home) =>
        {
            Directory.CreateDirectory(Path.Combine(home, "watched"));
            Wav(Path.Combine(home, "watched"), "kept");
            // STREAMINFO only: 8 kHz mono 16 bit, 8000 samples
            using (var w = new BinaryWriter(File.Create(Path.Combine(home, "watched", "left.flac"))))
            {
                w.Write("fLaC".ToCharArray()); w.Write(new byte[] { 0x80, 0, 0, 34, 0x10, 0, 0x10, 0, 0, 0, 0, 0, 0, 0 });
                // Packed as in a FLAC STREAMINFO block: 8000 in the sample-rate bits starting at
                // bit 44, 15 as bits per sample less one, and 8000 as the total sample count in
                // the low bits.
                ulong v = (8000UL << 44) | (15UL << 36) | 8000UL;
                // Written most significant byte first.
                for (int i = 7; i >= 0; i--) w.Write((byte)(v >> (i * 8)));
                w.Write(new byte[16]);
            }
            Click(form, "mainMenu_ToolMenu_OptionSetting_Click");
            // The library update runs after the options are saved, so both the watched folder and
            // the unticked FLAC apply.
            Click(form, "mainMenu_ToolMenu_UpdateLibrary_Click");
            var songs = Field<IMasterDatabase2>(form, "_dbMaster").GetTable("T_SONG_MASTER").Rows;
            // Only the WAV was added; the FLAC file was skipped.
            Assert.Equal("kept", ((System.Data.DataRow)Assert.Single(songs))["SONG_NAME"]);
        }, answer: f =>
        {
            if (f is OptionSettingForm)
            {
                Field<CheckBox>(f, "checkBoxFLAC").Checked = false;
                Field<ListBox>(f, "listBoxWatchFolders").Items.Add(Watched);
                Field<Button>(f, "buttonOk").PerformClick();
            }
            else if (!(f is MusicFileImportForm)) { f.DialogResult = DialogResult.No; }
        });

        [Fact]
        public Task StartupScanSwitchedOnInOptionsScansTheWatchedFolder() => WithWindow((form, home) =>
        {
            Directory.CreateDirectory(Path.Combine(home, "watched"));
            Wav(Path.Combine(home, "watched"), "watched");
            Click(form, "mainMenu_ToolMenu_OptionSetting_Click");
            // The check the window makes when it is shown at start
            Call(form, "PostMessageForUpdateLibrary");
            // The update is posted, so messages are pumped for up to 10 s until the watched song
            // appears.
            Assert.True(Ui.PumpUntil(() => Grid(form).Rows.Count == 1, 10000));
        }, answer: f =>
        {
            if (f is OptionSettingForm)
            {
                // Startup watching is switched on, with the watched folder listed.
                Field<CheckBox>(f, "checkBoxStartupFolderWatching").Checked = true;
                Field<ListBox>(f, "listBoxWatchFolders").Items.Add(Watched);
                Field<Button>(f, "buttonOk").PerformClick();
            }
            else if (!(f is MusicFileImportForm)) { f.DialogResult = DialogResult.No; }
        });

        [Fact]
        public Task PlaylistCopiedAndPastedOntoAnotherTarget() => WithWindow((form, home) =>
        {
            Import(form, home, "song");
            // song is the ID of the single imported song.
            string playlist = Properties.Resources.String_NewPlaylistName, song = (string)Grid(form).Rows[0].Cells["SONG_ID"].Value;
            Select(form, "Stick");
            Click(form, "mainMenu_FileMenu_NewPlaylist_Click");
            var node = (IxdavoLibraryTargetTreeNode)Node(Tree(form).Nodes, "Stick\\" + playlist);
            // The playlist is filled directly through the database with that song.
            Field<IMasterDatabase2>(form, "_dbMaster").AddPlaylistSongs(node.TargetID, playlist, 0, new[] { song }, null);
            Select(form, "Stick\\" + playlist);
            // Copy and Paste are run with the tree focused, as when the user works in the tree.
            Tree(form).Focus();
            Click(form, "mainMenu_EditMenu_Copy_Click");
            Select(form, "Car");
            Tree(form).Focus();
            // IsPasteMenuAvialable is non-public and is read by reflection; it must be true once a
            // playlist has been copied and another target selected.
            Assert.True((bool)form.GetType().GetProperty("IsPasteMenuAvialable", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(form));
            Click(form, "mainMenu_EditMenu_Paste_Click");
            Select(form, "Car\\" + playlist);
            // Car's copy of the playlist shows the one song.
            Assert.True(Ui.PumpUntil(() => Grid(form).Rows.Count == 1));
        }, home => { RegisteredStick(home); RegisteredStick(home, "Car", "F:"); });
    }
}
