/*
 * Drives the album and playlist slide-show dialogs through the main window and checks what they
 * store. Each test queues picture files made by Picture, opens a dialog from a menu handler, and
 * lets the answer callback press the dialog's buttons while its modal loop runs; each file dialog
 * the slide-show dialog opens takes the next queued path. The first test reads the stored list
 * back from the master database. The second syncs to a registered stick and parses music.dap with
 * SlideShows to find which picture list each album and playlist record points at. Pictures are
 * matched by the upper-case hex MD5 of their bytes that Id returns.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;
using Zalnodor.Controls;
using Zalnodor.Music.Database;
using Zalnodor.Music.Database.DAP.DapBuilder;
using Zalnodor.Music.Types;
using static Zalnodor.Tests.MainFrameFormTests;

namespace Zalnodor.Tests
{
    /// <summary>
    /// xUnit never runs two classes of one collection at the same time, so these tests do not share
    /// the window's UI thread with any other test.
    /// </summary>
    [Collection("WinForms")]
    public class SlideshowTests
    {
        /// <summary>A picture file of the given colour; its ID in the library is the MD5 of its bytes.</summary>
        static string Picture(string home, string name, Color color, ImageFormat format)
        {
            string path = Path.Combine(home, name);
            using (var bitmap = new Bitmap(64, 48))
            {
                // Clearing fills the whole 64×48 bitmap, so pictures of different colours or
                // formats end up with different bytes and therefore different IDs.
                using (Graphics g = Graphics.FromImage(bitmap)) { g.Clear(color); }
                bitmap.Save(path, format);
            }
            return path;
        }

        /// <summary>
        /// BitConverter writes the bytes as upper-case pairs joined by dashes, such as "0A-1B-…";
        /// dropping the dashes leaves the 32-character ID that the synced "_sld.bmp" names also
        /// use.
        /// </summary>
        static string Id(string path) => BitConverter.ToString(MD5.Create().ComputeHash(File.ReadAllBytes(path))).Replace("-", string.Empty);

        /// <summary>
        /// Answers the dialogs of the window: the slideshow dialog gets <paramref name="edit"/> once its own loop runs
        /// (so the file dialogs it opens are answered here too), each file dialog the next of <paramref name="files"/>.
        /// </summary>
        static Action<Form> Answer(Queue<string> files, Action<SlideshowForm> edit) => f =>
        {
            if (f is SlideshowForm) { f.BeginInvoke((Action)(() => edit((SlideshowForm)f))); }
            else if (f.GetType().Name == "DialogForm") { OpenInFileDialog(f, files.Dequeue()); }
            else if (!(f is WaitModalForm)) { f.DialogResult = DialogResult.No; }
        };

        /// <summary>
        /// PerformClick raises the button's Click event as a user's click would, so the dialog's
        /// own handlers do the work.
        /// </summary>
        static void Press(Form f, string button) => Field<Button>(f, button).PerformClick();

        /// <summary>Songs of the album "Sunrise" in the library.</summary>
        static void ImportAlbum(MainFrameForm form, string home, params string[] names)
        {
            foreach (string name in names)
            {
                string wav = Wav(home, name);
                // Tagging the album before import puts every song under the one album "Sunrise".
                using (var f = TagLib.File.Create(wav)) { f.Tag.Album = "Sunrise"; f.Save(); }
                // FileImportExecute must report exactly one imported song per file.
                Assert.Equal(1, (int)Call(form, "FileImportExecute", wav, false));
            }
            // Messages are pumped for up to five seconds until the grid shows one row per name.
            Assert.True(Ui.PumpUntil(() => Grid(form).Rows.Count == names.Length));
            ListBox albums = Field<AppControls.AppFileListBrowsePanel>(form, "filelist").AlbumListBox;
            // Selecting the album gives the slide-show menu handlers an album to act on; if
            // "Sunrise" is not listed, FindIndex gives -1 and the selection is cleared.
            albums.SelectedIndex = albums.Items.Cast<object>().ToList().FindIndex(i => ((IxdavoMultiSelectableListBoxItemData)i).Text == "Sunrise");
        }

        [Fact]
        public Task PicturesChosenForAnAlbumAreStoredInTheirOrderAndShownAgain()
        {
            // files feeds the file dialogs in order; shown records the position label each time
            // the slide-show dialog opens.
            var files = new Queue<string>();
            var shown = new List<string>();
            return WithWindow((form, home) =>
            {
                ImportAlbum(form, home, "dawn");
                string red = Picture(home, "red.png", Color.Red, ImageFormat.Png), blue = Picture(home, "blue.jpg", Color.Blue, ImageFormat.Jpeg),
                    green = Picture(home, "green.png", Color.Green, ImageFormat.Png);
                foreach (string file in new[] { red, blue, green }) { files.Enqueue(file); }
                // The first click builds and saves the list; the second reopens the dialog to
                // check that the list was reloaded.
                Click(form, "contextMenu_ArtistAlbum_SlideShow_Click");
                Click(form, "contextMenu_ArtistAlbum_SlideShow_Click");
                // Both openings show "1 / 2": once after the edit, and again when the dialog is
                // reopened with the two stored pictures.
                Assert.Equal(new[] { "1 / 2", "1 / 2" }, shown);
                // The stored order is green then blue, because the removal pressed during the
                // second opening was dropped by Close.
                Assert.Equal(new[] { Id(green), Id(blue) }, Field<IMasterDatabase2>(form, "_dbMaster").ReadPictureList(0, "Sunrise").Select(p => p.UniqueID));
            }, answer: Answer(files, f =>
            {
                // shown is still empty only during the first opening.
                if (shown.Count == 0)
                {
                    // red, blue, green; green goes before blue, red is taken out: OK stores green, blue
                    Press(f, "buttonAdd"); Press(f, "buttonAdd"); Press(f, "buttonAdd");
                    Press(f, "buttonEarlier");
                    // Previous moves from green, now second, to red at the front, so Remove takes
                    // out red and the label reads 1 / 2.
                    Press(f, "buttonPrevious"); Press(f, "buttonRemove");
                    shown.Add(Field<Label>(f, "labelPosition").Text);
                    Press(f, "buttonOk");
                }
                else
                {
                    // shown again when reopened; a change that is cancelled is not stored
                    shown.Add(Field<Label>(f, "labelPosition").Text);
                    Press(f, "buttonRemove");
                    Press(f, "buttonClose");
                }
            }));
        }

        /// <summary>Picture paths of each slide-show list in music.dap, by the number the album and playlist records hold.</summary>
        static List<string[]> SlideShows(DapFileReader dap)
        {
            // Starts from the extensible-playlist pointer field of TOC part 27; the U32 there
            // locates the header array, and the U16 six bytes further on gives the number of
            // headers.
            long toc = dap.Toc(27) + (int)Marshal.OffsetOf(typeof(EXTEND_BROWS_TOC), "ExtensiblePlaylist_Pointer");
            var lists = new List<string[]>();
            for (int h = 0; h < dap.U16(toc + 6); h++)
            {
                // Headers are 32 bytes each, and only those whose type is SlideShow are read.
                long head = dap.U32(toc) + 32 * h;
                if (dap.U16(head) != (ushort)DapExtensiblePlaylistType.SlideShow) { continue; }
                // The U16 at +10 of each header counts its 16-byte entries, which start at the U32
                // held at +4.
                for (int i = 0; i < dap.U16(head + 10); i++)
                {
                    long entry = dap.U32(head + 4) + 16 * i;
                    // An entry's U16 at +10 counts its pictures, and its U32 at +12 is an offset
                    // into the index table at the header's +20; each 2-byte index found there is
                    // turned into an art path.
                    lists.Add(Enumerable.Range(0, dap.U16(entry + 10)).Select(j => dap.AlbumArtPath(dap.U16(dap.U32(head + 20) + dap.U32(entry + 12) + 2 * j))).ToArray());
                }
            }
            // Lists are numbered in the order they are read, across all headers; that position is
            // the number the album and playlist records carry.
            return lists;
        }

        [Fact]
        public Task SyncWritesTheSlideshowsChosenForAnAlbumAndATargetPlaylist()
        {
            var files = new Queue<string>();
            return WithWindow((form, home) =>
            {
                ImportAlbum(form, home, "dawn", "dusk");
                // Song IDs are taken in grid order and added to the playlist later.
                List<string> songs = Grid(form).Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["SONG_ID"].Value).ToList();
                string red = Picture(home, "red.png", Color.Red, ImageFormat.Png), blue = Picture(home, "blue.jpg", Color.Blue, ImageFormat.Jpeg);
                // The album dialog takes red and blue; the playlist dialog takes the second blue.
                foreach (string file in new[] { red, blue, blue }) { files.Enqueue(file); }
                Click(form, "contextMenu_ArtistAlbum_SlideShow_Click");

                var db = Field<IMasterDatabase2>(form, "_dbMaster");
                ITargetDevice stick = db.TargetDevices.Values.Single();
                // the registration sets album art on for this model
                TargetExtendInfo ext = TargetExtendInfo.GetTargetExtendInfo(stick);
                ext.EnableAlbumArt = true;
                TargetExtendInfo.SetTargetExtendInfo(stick, ext);
                Select(form, "Stick");
                Click(form, "mainMenu_FileMenu_NewPlaylist_Click");
                string playlist = Properties.Resources.String_NewPlaylistName;
                // The new playlist is filled directly through the database with both songs.
                db.AddPlaylistSongs(stick.TargetID, playlist, 0, songs, null);
                Select(form, "Stick\\" + playlist);
                Click(form, "libraryTargetContextMenu_SlidShow_Click");

                Select(form, "Stick");
                Click(form, "SyncButton_Click");
                var syncing = form.GetType().GetProperty("IsSynchronousProcessing", BindingFlags.Instance | BindingFlags.NonPublic);
                // The sync runs while the UI is pumped; the non-public IsSynchronousProcessing
                // property is read by reflection until it turns false, waiting at most 10 s.
                Assert.True(Ui.PumpUntil(() => !(bool)syncing.GetValue(form), 10000));

                string dapFolder = Path.Combine(home, "drives", "E:", "zalnodor.dap");
                // Each slide picture is written as a bitmap under art/00, named by the MD5 of its
                // source file.
                string sld(string picture) => "art/00/" + Id(picture) + "_sld.bmp";
                foreach (string picture in new[] { red, blue }) { Assert.True(File.Exists(Path.Combine(dapFolder, sld(picture))), sld(picture)); }
                var dap = new DapFileReader(Path.Combine(dapFolder, "music.dap"));
                List<string[]> slideShows = SlideShows(dap);
                // album 0 is the empty name; the playlist's record has the list it shows
                Assert.Equal(new[] { sld(red), sld(blue) }, slideShows[dap.U16(dap.Toc(15) + 16 * 1 + 8)]);
                Assert.Equal(playlist, dap.Playlist(0));
                // The U16 at +8 of the first playlist record points at the list that holds only
                // blue.
                Assert.Equal(new[] { sld(blue) }, slideShows[dap.U16(dap.Toc(20) + 8)]);
            }, RegisteredStick, Answer(files, f =>
            {
                // The album dialog is titled with the album's name; any other dialog reaching this
                // point is the playlist's.
                if (f.Text == "Sunrise") { Press(f, "buttonAdd"); Press(f, "buttonAdd"); }
                else { Press(f, "buttonAdd"); }
                Press(f, "buttonOk");
            }));
        }
    }
}
