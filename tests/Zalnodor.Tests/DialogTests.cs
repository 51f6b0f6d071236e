/*
 * Drives WinForms dialogs without a user against a new master database file. Each test adds songs,
 * opens a dialog through ShowAndPressOk, changes its controls through reflection and calls the OK
 * handler. It then checks what the database, the settings store or the returned objects hold. The
 * constructor creates and opens the database and Dispose closes and deletes it, so every test
 * starts from an empty library, and all form work runs inside Ui.Run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;
using Zalnodor.Common;
using Zalnodor.Controls;
using Zalnodor.DataManager;
using Zalnodor.Music.Database;
using Zalnodor.Music.File;
using Zalnodor.Music.Types;

namespace Zalnodor.Tests
{
    public class DialogTests : IDisposable
    {
        /// <summary>
        /// A GUID in the file name gives each test instance its own database file.
        /// </summary>
        private readonly string _path = Path.Combine(Path.GetTempPath(), "zalnodor_dlg_" + Guid.NewGuid().ToString("N") + ".db");
        private readonly IMasterDatabase2 _db;

        public DialogTests()
        {
            DatabaseUpdater.CreateDatabase(_path);
            _db = DatabaseObjectBuilder.CreateMasterDBObject2();
            _db.OpenDatabase(_path);
        }

        public void Dispose()
        {
            _db.CloseDatabase();
            File.Delete(_path);
        }

        /// <summary>
        /// Adds a song to library 0 with a fixed album, genre, folder and sizes, and returns the
        /// song ID the database reports. The callback passed always answers true.
        /// </summary>
        private string AddSong(string name, string artist, string year, int rating)
        {
            var info = new SongInfo
            {
                SONG_NAME = name, ARTIST_NAME = artist, ALBUM_NAME = "Album", GENRE_NAME = "Pop", YEAR = year,
                FILE_DIR = new ManagedFilePath("0000ABCD\\music\\"), FILE_NAME = name + ".mp3",
                FILE_EXT = "mp3", ENC_TYPE = "mp3", DURATION = 200, FILE_SIZE = 4000, USER_RATING = rating,
            };
            return _db.AddSong_NoEvent(0, info, (o, n) => true);
        }

        /// <summary>
        /// Reads a field by name, walking up the base types because GetField does not return
        /// private fields declared on a base class. A name found on no type ends in an exception
        /// once the walk passes the root type.
        /// </summary>
        private static T Field<T>(object form, string name)
        {
            FieldInfo field = null;
            for (Type type = form.GetType(); field == null; type = type.BaseType)
                field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            return (T)field.GetValue(form);
        }

        /// <summary>
        /// ダイアログを表示して (OnLoad を通し) OK ボタンのハンドラを呼びます。
        /// </summary>
        private static DialogResult ShowAndPressOk(Form form, Action<Form> edit)
        {
            // Show is modeless, so control comes straight back and edit sees the values that
            // loading put into the controls.
            form.Show();
            edit(form);
            MethodInfo ok = null;
            for (Type type = form.GetType(); ok == null; type = type.BaseType)
                ok = type.GetMethod("buttonOk_Click", BindingFlags.Instance | BindingFlags.NonPublic);
            // The handler is called directly instead of through a click, and the form's
            // DialogResult afterwards tells whether the handler accepted the input.
            ok.Invoke(form, new object[] { form, EventArgs.Empty });
            DialogResult result = form.DialogResult;
            // The result is read before Dispose, which releases the form so the next dialog starts
            // fresh.
            form.Dispose();
            return result;
        }

        [Fact]
        public Task SmartPlaylistRuleIsStoredAsXmlAndSelectsTheMatchingSongs()
        {
            return Ui.Run(() =>
            {
                string old = AddSong("Old", "Anna", "1999", 5);
                string mid = AddSong("Mid", "Bert", "2008", 2);
                string latest = AddSong("Latest", "Anna", "2012", 4);
                AddSong("Other", "Carl", "2010", 1);

                // Both rules must hold, at most 2 songs are kept and they are sorted by year in
                // reverse. The artist value is given in lower case, so excluding the fourth song
                // also checks that the comparison ignores case.
                var prop = new SmartPlaylistProperty { AndMatch = true, UseRules = true, ExceedLimit = true,
                    LimitType = SmartPlaylistLimitType.Songs, LimitValue = 2, SortOrder = SmartPlaylistSortOrderType.YEAR, SortOrderReverce = true };
                prop.Rules.Add(new SmartPlaylistRuleRecord { Target = SmartPlaylistTarget.YEAR, Operator = SmartPlaylistOperatorType.Bigger, Value = "2000" });
                prop.Rules.Add(new SmartPlaylistRuleRecord { Target = SmartPlaylistTarget.ARTIST_NAME, Operator = SmartPlaylistOperatorType.NotEqual, Value = "carl" });

                // 画面で開いて OK しても条件は変わらない
                SmartPlaylistProperty stored = SmartPlaylistFunction.FromString(SmartPlaylistFunction.ToString(prop));
                // Opened in property mode with a name set, and the empty edit action leaves every
                // control as it was loaded.
                Assert.Equal(DialogResult.OK, ShowAndPressOk(new SmartPlaylistForm(AutoplaylistEditMode.Propery, stored) { PlaylistName = "Recent" }, f => { }));
                SmartPlaylistProperty read = SmartPlaylistFunction.FromString(SmartPlaylistFunction.ToString(stored));

                var rows = _db.GetTable("T_SONG_MASTER").Rows.Cast<System.Data.DataRow>();
                // Old (1999) fails the year rule and Other is excluded by artist, which leaves Mid
                // (2008) and Latest (2012). Sorting by year in reverse puts Latest first.
                Assert.Equal(new[] { latest, mid }, SmartPlaylistFunction.SelectSongs(read, rows).Select(r => (string)r["SONG_ID"]));
                // ライブラリのスマートプレイリストとして (属性 2002/1) 開くと同じ曲が並ぶ
                _db.AddNewPlaylist(0, "Recent", PlaylistContentsKind.Song);
                // The playlist is created with no members, so the two songs the view lists can
                // only come from the stored rule.
                _db.SetPlaylistAtt(0, _db.GetPlaylistID(0, "Recent"), 2002, 1, new[] { 1 }, new[] { SmartPlaylistFunction.ToString(read) });
                using (var view = _db.CreateCustomFilteredView(0, "Recent", null, null))
                    Assert.Equal(new[] { latest, mid }, view.Cast<System.Data.DataRowView>().Select(r => (string)r["SONG_ID"]));

                // いずれかに一致 + 制限なし
                read.AndMatch = false;
                read.ExceedLimit = false;
                read.Rules[0].Value = "2011";
                read.Rules[1].Operator = SmartPlaylistOperatorType.Equal;
                read.Rules[1].Value = "anna";
                // With any-match, a year above 2011 picks Latest and the artist shared by Old and
                // Latest picks both. With no limit and the reverse year sort, this gives Latest,
                // then Old.
                Assert.Equal(new[] { latest, old }, SmartPlaylistFunction.SelectSongs(read, rows).Select(r => (string)r["SONG_ID"]));

                // A boolean attribute that is neither true nor false must make FromString throw
                // FormatException.
                Assert.Throws<FormatException>(() => SmartPlaylistFunction.FromString("<SmartPlaylist AndMatch=\"maybe\" />"));
            });
        }

        [Fact]
        public Task PropertyDialogWritesEditedTagsForOneAndForSeveralSongs()
        {
            return Ui.Run(() =>
            {
                string a = AddSong("A", "Anna", "2001", 1);
                string b = AddSong("B", "Bert", "2002", 2);
                var grid = new IxdavoDataGridView();

                // In the single-song dialog, box 1 shows the artist, and boxes 0 and 4 hold the
                // title and the album track; the text 7 must come back as the number 7.
                Assert.Equal(DialogResult.OK, ShowAndPressOk(new PropertySettingForm(_db, grid, new[] { a }), f =>
                {
                    var boxes = Field<TextBox[]>(f, "_textBoxes");
                    Assert.Equal("Anna", boxes[1].Text);
                    boxes[0].Text = "A2";
                    boxes[4].Text = "7";
                }));
                ISongInfo one = _db.FindSongByID(0, a);
                Assert.Equal("A2", one.SONG_NAME);
                Assert.Equal(7, one.ALBUM_TRACK);
                // A field that was not edited keeps its value.
                Assert.Equal("Anna", one.ARTIST_NAME);

                // 複数曲: 値を変えた項目だけをすべての曲に書く
                ShowAndPressOk(new MultiPropertySettingForm(_db, grid, new[] { a, b }), f =>
                {
                    var boxes = Field<TextBox[]>(f, "_textBoxes");
                    // With several songs open, the title box is disabled, and only the album box,
                    // box 2, is changed.
                    Assert.False(boxes[0].Enabled);
                    boxes[2].Text = "Best of";
                });
                foreach (string id in new[] { a, b })
                    Assert.Equal("Best of", _db.FindSongByID(0, id).ALBUM_NAME);
                // Fields left unchanged in the multi-song dialog keep each song's own value: the
                // title edited earlier and the second song's artist.
                Assert.Equal("A2", _db.FindSongByID(0, a).SONG_NAME);
                Assert.Equal("Bert", _db.FindSongByID(0, b).ARTIST_NAME);
            });
        }

        [Fact]
        public Task OptionsDialogSavesItsSettingsAndHandsOnTheWatchFolders()
        {
            return Ui.Run(() =>
            {
                string home = Path.Combine(Path.GetTempPath(), "zal-options-" + Guid.NewGuid().ToString("N"));
                // Pointing XDG_CONFIG_HOME at a new temp folder keeps the saved settings out of
                // the real user configuration; the finally block restores the old value and
                // removes the folder.
                string oldHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
                try
                {
                    var setting = new UserSettingAccesser();
                    object sender = null;
                    IList<string> folders = null;
                    // The fourth argument is the update-library handler, which records the sender
                    // and the watch folders carried in the event arguments.
                    var form = new OptionSettingForm(_db, setting, null, (s, e) =>
                    {
                        sender = s;
                        folders = ((OptionSettingForm.UpdateLibraryEventArgs)e).WatchFolders;
                    });
                    Assert.Equal(DialogResult.OK, ShowAndPressOk(form, f =>
                    {
                        Field<CheckBox>(f, "checkBoxWMA").Checked = false;
                        Field<CheckBox>(f, "checkBoxBackgroundAnalysis").Checked = false;
                        Field<CheckedListBox>(f, "listDisplayItems").SetItemChecked(0, false);
                        Field<CheckedListBox>(f, "listLookupReplace").SetItemChecked(1, false);
                        Field<ComboBox>(f, "comboBoxSameName").SelectedItem = "Always overwrite";
                        Field<ComboBox>(f, "comboBoxNotTransfer").SelectedItem = "Continue";
                        Field<ListBox>(f, "listBoxWatchFolders").Items.Add("/music");
                        // Calling the update-library handler before OK passes on the list box
                        // contents as they stand at that moment.
                        f.GetType().GetMethod("buttonUpdateLibrary_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(f, new object[] { f, EventArgs.Empty });
                    }));
                    Assert.Same(form, sender);
                    Assert.Equal(new[] { "/music" }, folders);

                    // Saving and then reading through a new accessor checks what reached the
                    // store, not the in-memory object.
                    setting.Save();
                    var loaded = new UserSettingAccesser();
                    // Unchecking the WMA box must clear only that flag from the full mask.
                    Assert.Equal(FileMask.All & ~FileMask.WMA, loaded.LoadFileSettingFileMask());
                    Assert.Equal(0, loaded.LoadBackgroundAnalysisSetting());
                    Assert.False(loaded.Items[0].visible);
                    Assert.Equal(0xFDu, loaded.LoadLookupSongSettingInfo().MaskFlag);
                    // 同期 (MainFrameForm.Synchronization.cs) は保存した番号を列挙値として読む
                    Assert.Equal((int)TrnasSettingSameName.AlwaysOverwrite, loaded.SameNameSetting);
                    Assert.Equal((int)TrnasSettingNotTrnas.Continue, loaded.NotTransferSetting);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldHome);
                    // Guarded because the folder exists only if something was written to it.
                    if (Directory.Exists(home)) { Directory.Delete(home, true); }
                }
            });
        }

        [Fact]
        public Task TargetWizardGivesTheSettingsTheRegistrationReads()
        {
            return Ui.Run(() =>
            {
                TargetSettingInfo info = null;
                TargetInitWizardForm form;
                Assert.Equal(DialogResult.OK, ShowAndPressOk(form = new TargetInitWizardForm("1234ABCD", "Car", "7.5 GB", "3.2 GB"), f =>
                {
                    // The surrounding spaces check that the wizard trims the name.
                    Field<TextBox>(f, "textBoxName").Text = " My car ";
                    Field<CheckBox>(f, "checkBoxAVI").Checked = false;
                }));
                info = form.TargetSettingInfo;
                Assert.Equal("My car", info.targetName);
                Assert.NotNull(info.targetIcon);
                // The expected mask also lacks FLAC, which the test never touches, so that box
                // starts unchecked or is not offered.
                Assert.Equal(FileMask.All & ~FileMask.AVI & ~FileMask.FLAC, info.mediaFormatMask);
                // 起動時の DeleteUnavailableTarget が残す機種
                Assert.Contains(ModelBrowseForm.GetSOLBETORModels(ModelBrowseForm.DeviceType.USB | ModelBrowseForm.DeviceType.CD),
                    m => m.ModelName == info.modelName && m.ModelType == info.modelType);
            });
        }
    }
}
