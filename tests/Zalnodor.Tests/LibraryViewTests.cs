/*
 * Drives a real MainFrameForm through the MainFrameFormTests helpers, reaching private members and
 * handlers by name and pumping messages until the grid shows the expected rows. The tests cover
 * category and video-genre nodes, dragging a category node onto a target, editing a smart
 * playlist, keeping selections in the artist and album lists, and the status bar totals. They
 * share the WinForms collection, so xUnit does not run them in parallel with other tests in that
 * collection.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;
using Zalnodor.AppControls;
using Zalnodor.DataManager;
using Zalnodor.Music.Database;
using Zalnodor.Utility;
using static Zalnodor.Tests.MainFrameFormTests;

namespace Zalnodor.Tests
{
    /// <summary>The library tree's category nodes, an edited smart playlist and the status bar totals.</summary>
    [Collection("WinForms")]
    public class LibraryViewTests
    {
        /// <summary>Stores the song's analysed category (1001/0, analysed) as the background analysis does.</summary>
        static void Analysed(MainFrameForm form, string song, int category)
        {
            IMasterDatabase2 db = Field<IMasterDatabase2>(form, "_dbMaster");
            DataRow row = db.GetTable("T_SONG_MASTER").Select("SONG_NAME = '" + song + "'")[0];
            // Only the category and the 2 in the fourth slot are set; the string values are passed
            // as null.
            db.SetSongAtt((string)row["SONG_ID"], 1001, 0, new[] { category, 0, 0, 2, 0 }, null);
        }

        /// <summary>The background analysis would store its own category for the imported songs.</summary>
        static void NoBackgroundAnalysis(string home) => new UserSettingAccesser().SaveBackgroundAnalysisSetting(0);

        /// <summary>
        /// The names are sorted ordinally, so the result does not depend on how the grid sorts
        /// them.
        /// </summary>
        static string[] Listed(MainFrameForm form)
        {
            var names = new string[Grid(form).Rows.Count];
            for (int i = 0; i < names.Length; i++) { names[i] = (string)Grid(form).Rows[i].Cells["SONG_NAME"].Value; }
            Array.Sort(names, StringComparer.Ordinal);
            return names;
        }

        [Fact]
        public Task CategoryNodesListTheSongsOfTheirCategoryOrGroup() => WithWindow((form, home) =>
        {
            // With the stored categories 8, 9 and 12, the Urban group node lists drift and urban,
            // its Urban child lists urban only, and Soft lists nothing.
            Import(form, home, "drift", "urban", "power");
            Analysed(form, "drift", 8);
            Analysed(form, "urban", 9);
            Analysed(form, "power", 12);
            Select(form, "Library\\All songs\\Urban");
            Assert.Equal(new[] { "drift", "urban" }, Listed(form));
            Select(form, "Library\\All songs\\Urban\\Urban");
            Assert.Equal(new[] { "urban" }, Listed(form));
            Select(form, "Library\\All songs\\Powerful\\Powerful");
            Assert.Equal(new[] { "power" }, Listed(form));
            Select(form, "Library\\All songs\\Soft");
            Assert.Empty(Listed(form));
        }, NoBackgroundAnalysis);

        /// <summary>Three seconds of an AVI with one empty video stream whose RIFF INFO gives the title and the genre.</summary>
        static string Avi(string home, string name, string genre)
        {
            // Writes a four-character ID, a 32-bit little-endian length and the body, then a pad
            // byte for an odd length that the length does not count; for example, a 5-byte body
            // gives 14 bytes.
            Func<string, byte[], byte[]> chunk = (id, body) =>
            {
                var m = new MemoryStream();
                var w = new BinaryWriter(m);
                w.Write(id.ToCharArray()); w.Write(body.Length); w.Write(body);
                if (body.Length % 2 == 1) { w.Write((byte)0); }
                return m.ToArray();
            };
            // The four-byte type comes first in the body; "AVI " becomes the RIFF file chunk, and
            // any other type becomes a LIST.
            Func<string, byte[][], byte[]> list = (type, chunks) =>
            {
                var m = new MemoryStream();
                m.Write(Encoding.ASCII.GetBytes(type), 0, 4);
                foreach (byte[] c in chunks) { m.Write(c, 0, c.Length); }
                return chunk(type == "AVI " ? "RIFF" : "LIST", m.ToArray());
            };
            Func<object[], byte[]> fields = values =>
            {
                var m = new MemoryStream();
                var w = new BinaryWriter(m);
                // Strings become raw characters, shorts 2 bytes and anything else a cast to int of
                // 4 bytes, so a value of another type throws.
                foreach (object v in values) { if (v is string) { w.Write(((string)v).ToCharArray()); } else if (v is short) { w.Write((short)v); } else { w.Write((int)v); } }
                return m.ToArray();
            };
            // avih: 100 ms a frame, 30 frames, 1 stream, 16x16; strh: a video stream of 30 frames at 10 a second; strf: 24-bit BITMAPINFOHEADER
            byte[] avih = fields(new object[] { 100000, 0, 0, 0, 30, 0, 1, 0, 16, 16, 0, 0, 0, 0 });
            byte[] strh = fields(new object[] { "vids", 0, 0, (short)0, (short)0, 0, 1, 10, 0, 30, 0, 0, 0, (short)0, (short)0, (short)16, (short)16 });
            // Three ints, two shorts and six ints make 40 bytes, which matches the header size
            // written first.
            byte[] strf = fields(new object[] { 40, 16, 16, (short)1, (short)24, 0, 0, 0, 0, 0, 0 });
            byte[] file = list("AVI ", new[]
            {
                list("hdrl", new[] { chunk("avih", avih), list("strl", new[] { chunk("strh", strh), chunk("strf", strf) }) }),
                list("INFO", new[] { chunk("INAM", Encoding.ASCII.GetBytes(name + "\0")), chunk("IGNR", Encoding.ASCII.GetBytes(genre + "\0")) }),
                list("movi", new byte[0][]),
            });
            string path = Path.Combine(home, name + ".avi");
            File.WriteAllBytes(path, file);
            return path;
        }

        [Fact]
        public Task VideoCategoryNodesListTheVideosOfThatGenre() => WithWindow((form, home) =>
        {
            // Both files are imported in one call, and the returned count is 2.
            Assert.Equal(2, (int)Call(form, "FileImportExecute", new[] { Avi(home, "drama", "Drama"), Avi(home, "movie", "Movie") }, false));
            Select(form, "Library\\All videos");
            // The grid fills asynchronously, so the messages are pumped until both videos are
            // shown.
            Assert.True(Ui.PumpUntil(() => Grid(form).Rows.Count == 2));
            Select(form, "Library\\All videos\\Drama");
            Assert.Equal(new[] { "drama" }, Listed(form));
            Select(form, "Library\\All videos\\Music");
            Assert.Empty(Listed(form));
        });

        [Fact]
        public Task CategoryNodeDraggedOntoATargetBecomesAPlaylistOfItsSongs() => WithWindow((form, home) =>
        {
            Import(form, home, "drift", "urban");
            Analysed(form, "drift", 8);
            Analysed(form, "urban", 9);
            Select(form, "Library\\All songs\\Urban\\Urban");
            var tree = Tree(form);
            // Builds the same drag data an ItemDrag of the selected category node would produce.
            var data = (DataObject)Call(form, "CreateDragDataForTreeView", new ItemDragEventArgs(MouseButtons.Left, tree.SelectedNode));
            TreeNode stickSongs = Node(tree.Nodes, "Stick\\All songs");
            stickSongs.EnsureVisible();
            // The node is made visible first, so its Bounds lie on screen; the drop point is
            // converted to screen coordinates, which is what DragEventArgs carries.
            Point at = tree.PointToScreen(new Point(stickSongs.Bounds.X + 2, stickSongs.Bounds.Y + 2));
            Call(form, "LibraryTargetTreeView_DragDrop", tree, new DragEventArgs(data, 0, at.X, at.Y, DragDropEffects.Copy, DragDropEffects.Copy));

            // The drop creates a playlist under Stick named after the category node.
            Assert.NotNull(Node(tree.Nodes, "Stick\\Urban"));
            Select(form, "Stick\\Urban");
            Assert.True(Ui.PumpUntil(() => Grid(form).Rows.Count == 1));
            Assert.Equal(new[] { "urban" }, Listed(form));
        }, home => { NoBackgroundAnalysis(home); RegisteredStick(home); });

        [Fact]
        public Task EditedSmartPlaylistWithoutLiveUpdateHoldsTheSongsOfItsNewRules() => WithWindow((form, home) =>
        {
            Import(form, home, "alpha", "beta");
            Select(form, "Stick");
            Click(form, "mainMenu_FileMenu_AutoPlaylist_Click");
            Select(form, "Stick\\Smart");
            Assert.True(Ui.PumpUntil(() => Grid(form).Rows.Count == 2));

            Tree(form).Focus();
            Click(form, "LibraryTargetContextMenu_Property_Click");
            Assert.True(Ui.PumpUntil(() => Grid(form).Rows.Count == 1));
            IMasterDatabase2 db = Field<IMasterDatabase2>(form, "_dbMaster");
            // The stored playlist, not just the grid, holds the single song.
            Assert.Single(db.ReadPlaylistSong(((Controls.IxdavoLibraryTargetTreeNode)Tree(form).SelectedNode).TargetID, "Smart"));
        }, RegisteredStick, f =>
        {
            // The first SmartPlaylistForm still shows the default name and creates "Smart"; a
            // later one is the property edit.
            if (f is SmartPlaylistForm && Field<TextBox>(f, "textBoxName").Text == Properties.Resources.String_NewPlaylistName)
            {
                Field<TextBox>(f, "textBoxName").Text = "Smart";
                Field<Button>(f, "buttonOk").PerformClick();
            }
            else if (f is SmartPlaylistForm)
            {
                // the edited rule: at most one song
                Field<CheckBox>(f, "checkBoxLimit").Checked = true;
                // Limits the playlist to one song; the dialog's other settings stay as they were.
                Field<NumericUpDown>(f, "numericLimitValue").Value = 1;
                Field<Button>(f, "buttonOk").PerformClick();
            }
            else { f.DialogResult = DialogResult.No; }
        });

        [Fact]
        public Task ArtistsAndAlbumsThatDifferOnlyInCaseStaySelectedWhenAnImportRefreshesTheLists() => WithWindow((form, home) =>
        {
            // Artist and album names that differ only in case, one pair for each imported WAV.
            string[] names = { "abc", "ABC" };
            for (int i = 0; i < names.Length; i++)
            {
                string wav = Wav(home, "song" + i);
                // TagLib writes the tags into the file before it is imported.
                using (var f = TagLib.File.Create(wav)) { f.Tag.Performers = new[] { names[i] }; f.Tag.Album = names[i]; f.Save(); }
                Assert.Equal(1, (int)Call(form, "FileImportExecute", wav, false));
            }
            var panel = Field<AppFileListBrowsePanel>(form, "filelist");
            Assert.True(Ui.PumpUntil(() => panel.ArtistListBox.Items.Count == 3 && panel.AlbumListBox.Items.Count == 3));
            foreach (ListBox list in new ListBox[] { panel.ArtistListBox, panel.AlbumListBox })
            {
                list.SelectedIndex = 1;
                // Index 1 is selected, then index 2 is added, leaving two items selected in each
                // list.
                list.SetSelected(2, true);
                Application.DoEvents();
            }

            // Importing another song refreshes both lists, and the selections must still hold both
            // case variants.
            Assert.Equal(1, (int)Call(form, "FileImportExecute", Wav(home, "other"), false));
            foreach (ListBox list in new ListBox[] { panel.ArtistListBox, panel.AlbumListBox })
            {
                Assert.Equal(names, list.SelectedItems.Cast<Controls.IxdavoMultiSelectableListBoxItemData>().Select(item => item.Text));
            }
            // Only the two songs of the selected artists and albums are listed; "other" is not.
            Assert.Equal(2, Grid(form).Rows.Count);
        });

        [Fact]
        public Task StatusBarTotalsAreThoseOfTheSongsTheSearchShows() => WithWindow((form, home) =>
        {
            Import(form, home, "alpha", "beta");
            // Setting the search text filters the grid to alpha.
            Field<AppSearchPanel>(form, "searchPanel").SearchText.Text = "alp";
            Assert.True(Ui.PumpUntil(() => Grid(form).Rows.Count == 1));
            // Expects one song, alpha's file size as MemorySizeUtility displays it, and three
            // seconds of play time.
            string expected = string.Format("1 {0} / {1} / 0:03", Properties.Resources.String_Songs,
                MemorySizeUtility.ToDisplayString(new FileInfo(Path.Combine(home, "alpha.wav")).Length));
            // the window writes the totals when the message queue is idle
            Call(form, "Application_Idle", form, EventArgs.Empty);
            // The totals must count only the one song the search shows.
            Assert.Equal(expected, Field<AppFileListBrowsePanel>(form, "filelist").StatusLabel.Text);
        });
    }
}
