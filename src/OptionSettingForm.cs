/*
 * Shows the options dialog. OnLoad fills the controls from UserSettingAccesser, the master
 * database's watch folders, application settings and the song list's current column state. The OK
 * handler writes everything back and sets DialogResult.OK; Cancel writes nothing through that
 * handler. Two buttons act at once, whatever the dialog's result: "Update library" calls the
 * caller's handler with the folders shown, and "Delete looked-up information" clears database rows
 * inside a transaction and sets IsDeleteArtistAlbumInfo. In video mode the analysis and lookup
 * settings are hidden and left unsaved. The lookup names and the lookup bit masks are two arrays
 * matched by index.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Zalnodor.Controls;
using Zalnodor.DataManager;
using Zalnodor.Lasso;
using Zalnodor.Music.Database;

namespace Zalnodor
{
    /// <summary>
    /// オプション設定ダイアログ (転送、曲リストの表示項目、監視フォルダ、対象ファイルの種類、
    /// バックグラウンド解析、楽曲検索)。OK で閉じると設定を保存します。
    /// </summary>
    public class OptionSettingForm : IxdavoForm
    {
        /// <summary>
        /// 監視フォルダを指定したライブラリ更新の引数
        /// </summary>
        public class UpdateLibraryEventArgs : EventArgs
        {
            private readonly IList<string> _watchFolders;

            /// <summary>
            /// Stores the list reference without copying it. getWatchFolders builds a new list for
            /// each call, so later edits in the dialog do not change it.
            /// </summary>
            public UpdateLibraryEventArgs(IList<string> watchFolders)
            {
                _watchFolders = watchFolders;
            }

            public IList<string> WatchFolders
            {
                get { return _watchFolders; }
            }
        }

        /// <summary>
        /// 楽曲検索で置き換える項目
        /// </summary>
        private static readonly string[] _lookupReplaceItems = new string[] {
            "Title", "Artist", "Album", "Genre", "Track", "Year", "Publisher", "Composer" };

        /// <summary>
        /// _lookupReplaceItems の各項目の LookupSongSettingInfo.MaskFlag のビット
        /// </summary>
        private static readonly uint[] _lookupReplaceBits = new uint[] {
            LassoPropertyReplaceSettingsChecker.SongName, LassoPropertyReplaceSettingsChecker.ArtistName,
            LassoPropertyReplaceSettingsChecker.AlbumName, LassoPropertyReplaceSettingsChecker.GenreName,
            LassoPropertyReplaceSettingsChecker.AlbumTrack, LassoPropertyReplaceSettingsChecker.Year,
            LassoPropertyReplaceSettingsChecker.Publisher, LassoPropertyReplaceSettingsChecker.ComposerName };

        private readonly IMasterDatabase2 _dbMaster;
        private readonly UserSettingAccesser _setting;
        private readonly IxdavoDataGridView _dataGridView;
        private readonly EventHandler _updateLibraryHandler;
        /// <summary>
        /// Set only after the delete transaction commits, and not reset by Cancel.
        /// </summary>
        private bool _isDeleteArtistAlbumInfo;
        /// <summary>
        /// When true, buttonOk skips saving background analysis and lookup settings, whose controls
        /// are hidden or removed.
        /// </summary>
        private bool _videoBrowseMode;

        private TabControl tabControl;
        private TabPage tabPageGeneral;
        private TabPage tabPageDisplay;
        private TabPage tabPageLibrary;
        private TabPage tabPageLookup;
        private ComboBox comboBoxSameName;
        private ComboBox comboBoxNotTransfer;
        private CheckBox checkBoxBackgroundAnalysis;
        private CheckedListBox listDisplayItems;
        private ListBox listBoxWatchFolders;
        private Button buttonAddFolder;
        private Button buttonRemoveFolder;
        private Button buttonUpdateLibrary;
        private CheckBox checkBoxStartupFolderWatching;
        private CheckBox checkBoxMP3;
        private CheckBox checkBoxWMA;
        private CheckBox checkBoxWAV;
        private CheckBox checkBoxM4A;
        private CheckBox checkBoxFLAC;
        private CheckBox checkBoxMP4;
        private CheckBox checkBoxWMV;
        private CheckBox checkBoxAVI;
        private CheckedListBox listLookupReplace;
        private TextBox textBoxLookupLanguage;
        private Button buttonDeleteArtistAlbumInfo;
        private Button buttonOk;
        private Button buttonCancel;

        /// <param name="dbMaster">マスターDB</param>
        /// <param name="setting">ユーザー設定</param>
        /// <param name="dataGridView">曲リスト (今の列の表示状態を表示項目に取り込みます)</param>
        /// <param name="updateLibraryHandler">[ライブラリの更新] で呼ぶハンドラ (sender はこのダイアログ)</param>
        public OptionSettingForm(IMasterDatabase2 dbMaster, UserSettingAccesser setting, IxdavoDataGridView dataGridView, EventHandler updateLibraryHandler)
        {
            // InitializeComponent must run first because it creates every control field. The
            // settings objects are only read later, in OnLoad.
            InitializeComponent();
            this.Text = Application.ProductName;
            _dbMaster = dbMaster;
            _setting = setting;
            _dataGridView = dataGridView;
            _updateLibraryHandler = updateLibraryHandler;
        }

        /// <summary>
        /// 楽曲検索で得たアーティスト・アルバムの情報を削除したか (OK でなくても)
        /// </summary>
        public bool IsDeleteArtistAlbumInfo
        {
            get { return _isDeleteArtistAlbumInfo; }
        }

        /// <summary>
        /// ビデオ表示中: 楽曲だけの設定 (解析、楽曲検索) を隠します。
        /// </summary>
        public void SetupVideoBrowseMode()
        {
            // Calling this before the dialog is shown keeps the Lookup tab from appearing at all.
            _videoBrowseMode = true;
            checkBoxBackgroundAnalysis.Visible = false;
            tabControl.TabPages.Remove(tabPageLookup);
        }

        protected override void OnLoad(EventArgs e)
        {
            // Clamps the stored index into the item range so SelectedIndex cannot throw. For
            // example, with 4 items, 7 becomes 3 and -1 becomes 0.
            comboBoxSameName.SelectedIndex = Math.Max(0, Math.Min(comboBoxSameName.Items.Count - 1, _setting.SameNameSetting));
            comboBoxNotTransfer.SelectedIndex = Math.Max(0, Math.Min(comboBoxNotTransfer.Items.Count - 1, _setting.NotTransferSetting));
            checkBoxBackgroundAnalysis.Checked = _setting.LoadBackgroundAnalysisSetting() != 0;

            // 曲リストの今の列の表示状態を取り込む
            foreach (DisplayItemInfo info in _setting.Items)
            {
                // Copies each column's visibility and width into the setting items themselves.
                // These writes happen during load, so they stand even if the dialog is cancelled.
                if (_dataGridView != null && _dataGridView.Columns.Contains(info.columnName))
                {
                    DataGridViewColumn column = _dataGridView.Columns[info.columnName];
                    info.visible = column.Visible;
                    info.width = column.Width;
                }
                // List entries are added in _setting.Items order, and buttonOk relies on entry i
                // matching _setting.Items[i].
                listDisplayItems.Items.Add(info.columnHeaderText, info.visible);
            }

            foreach (string folder in _dbMaster.ReadWatchFolders())
            {
                listBoxWatchFolders.Items.Add(folder);
            }
            checkBoxStartupFolderWatching.Checked = Properties.Settings.Default.EnableStartupFolderWatching;

            UserSettingEnableFileType fileType = _setting.LoadFileSettingInfo();
            checkBoxMP3.Checked = fileType.EnableMP3;
            checkBoxWMA.Checked = fileType.EnableWMA;
            checkBoxWAV.Checked = fileType.EnableWAV;
            checkBoxM4A.Checked = fileType.EnabelM4A;
            checkBoxFLAC.Checked = fileType.EnableFLAC;
            checkBoxMP4.Checked = fileType.EnableMP4;
            checkBoxWMV.Checked = fileType.EnableWMV;
            checkBoxAVI.Checked = fileType.EnableAVI;

            LookupSongSettingInfo lookup = _setting.LoadLookupSongSettingInfo();
            // Entry i is checked when its bit in _lookupReplaceBits is set in MaskFlag. For
            // example, a mask holding only ArtistName checks "Artist" alone.
            for (int i = 0; i < _lookupReplaceItems.Length; i++)
            {
                listLookupReplace.Items.Add(_lookupReplaceItems[i], (lookup.MaskFlag & _lookupReplaceBits[i]) != 0);
            }
            textBoxLookupLanguage.Text = lookup.Language;

            // The base OnLoad is called after the controls are filled, so Load event handlers see
            // the loaded values.
            base.OnLoad(e);
        }

        /// <summary>
        /// Copies the list box entries into a new list each time, so callers get a snapshot that
        /// later edits do not alter.
        /// </summary>
        private IList<string> getWatchFolders()
        {
            List<string> folders = new List<string>();
            foreach (string folder in listBoxWatchFolders.Items)
            {
                folders.Add(folder);
            }
            return folders;
        }

        private void buttonAddFolder_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = Properties.Resources.String_FolderOpenDlalogDiscription;
                // A folder already in the list is not added again; the match is an exact,
                // case-sensitive string comparison.
                if (dialog.ShowDialog(this) == DialogResult.OK && !listBoxWatchFolders.Items.Contains(dialog.SelectedPath))
                {
                    listBoxWatchFolders.Items.Add(dialog.SelectedPath);
                }
            }
        }

        private void buttonRemoveFolder_Click(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, and then nothing is removed.
            if (listBoxWatchFolders.SelectedIndex >= 0)
            {
                listBoxWatchFolders.Items.RemoveAt(listBoxWatchFolders.SelectedIndex);
            }
        }

        private void buttonUpdateLibrary_Click(object sender, EventArgs e)
        {
            if (_updateLibraryHandler != null)
            {
                // Passes the folders as currently shown, including unsaved edits. The database
                // copy of the folders only changes in buttonOk.
                _updateLibraryHandler(this, new UpdateLibraryEventArgs(getWatchFolders()));
            }
        }

        /// <summary>
        /// 楽曲検索で得たアーティスト・アルバムの情報 (情報テーブル 1004/1, 1004/2) を削除します。
        /// </summary>
        private void buttonDeleteArtistAlbumInfo_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(this, Properties.Resources.String_Confirm_Execute, this.Text, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
            {
                return;
            }
            int attId = (int)MusicDatabaseTags.AttributeType.EX_INFO_TYPE;
            // Collects every info-table row with the EX_INFO_TYPE attribute before any row is
            // changed.
            List<DataRow> rows = new List<DataRow>(_dbMaster.GetInfoTable().Select(string.Format("ATT_ID={0}", attId)));
            using (IDbTransaction transaction = _dbMaster.BeginTrans())
            {
                foreach (DataRow row in rows)
                {
                    // Writes null values for each row's sub ID and key. If a call throws, Commit
                    // is skipped and the flag below stays false.
                    _dbMaster.SetInfoTableValue(attId, (int)row["ATT_SUB_ID"], (string)row["KEY"], null, null);
                }
                transaction.Commit();
            }
            _isDeleteArtistAlbumInfo = true;
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // The combo box index itself is stored, so the item order set in InitializeComponent
            // defines the meaning of each stored value.
            _setting.SameNameSetting = comboBoxSameName.SelectedIndex;
            _setting.NotTransferSetting = comboBoxNotTransfer.SelectedIndex;
            // Assumes listDisplayItems still holds one entry per setting item in the same order,
            // as OnLoad added them.
            for (int i = 0; i < _setting.Items.Count; i++)
            {
                _setting.Items[i].visible = listDisplayItems.GetItemChecked(i);
            }

            // Loads the current file-type settings first, so any field this dialog does not show
            // is saved unchanged.
            UserSettingEnableFileType fileType = _setting.LoadFileSettingInfo();
            fileType.EnableMP3 = checkBoxMP3.Checked;
            fileType.EnableWMA = checkBoxWMA.Checked;
            fileType.EnableWAV = checkBoxWAV.Checked;
            fileType.EnabelM4A = checkBoxM4A.Checked;
            fileType.EnableFLAC = checkBoxFLAC.Checked;
            fileType.EnableMP4 = checkBoxMP4.Checked;
            fileType.EnableWMV = checkBoxWMV.Checked;
            fileType.EnableAVI = checkBoxAVI.Checked;
            _setting.SaveFileSettingInfo(fileType);
            _dbMaster.WriteWatchFolders(getWatchFolders());
            Properties.Settings.Default.EnableStartupFolderWatching = checkBoxStartupFolderWatching.Checked;
            // Persists the application settings, including the startup-scan flag.
            Properties.Settings.Default.Save();

            if (!_videoBrowseMode)
            {
                _setting.SaveBackgroundAnalysisSetting(checkBoxBackgroundAnalysis.Checked ? 1 : 0);

                // Builds the mask from the checked entries. For example, checking Title and Year
                // gives SongName | Year.
                uint mask = 0;
                for (int i = 0; i < _lookupReplaceItems.Length; i++)
                {
                    if (listLookupReplace.GetItemChecked(i))
                    {
                        mask |= _lookupReplaceBits[i];
                    }
                }
                // Stores the language text with surrounding whitespace trimmed.
                _setting.SaveLookupSongSettingInfo(new LookupSongSettingInfo(mask, textBoxLookupLanguage.Text.Trim()));
            }
            // Setting DialogResult closes a modal dialog with OK, because buttonOk itself has no
            // DialogResult assigned.
            this.DialogResult = DialogResult.OK;
        }

        private static CheckBox newCheckBox(Control parent, string text, int x, int y)
        {
            CheckBox checkBox = new CheckBox();
            checkBox.AutoSize = true;
            checkBox.Location = new Point(x, y);
            checkBox.Text = text;
            parent.Controls.Add(checkBox);
            return checkBox;
        }

        private static Label newLabel(Control parent, string text, int x, int y)
        {
            Label label = new Label();
            label.AutoSize = true;
            label.Location = new Point(x, y);
            label.Text = text;
            parent.Controls.Add(label);
            return label;
        }

        /// <summary>
        /// A null click handler adds nothing; the Cancel button relies on its DialogResult instead.
        /// </summary>
        private static Button newButton(Control parent, string text, int x, int y, EventHandler click)
        {
            Button button = new Button();
            button.AutoSize = true;
            button.Location = new Point(x, y);
            button.Text = text;
            button.Click += click;
            parent.Controls.Add(button);
            return button;
        }

        /// <summary>
        /// The combo box item order matches the stored setting indexes. Enter triggers the OK
        /// button through AcceptButton, and Esc closes with Cancel through CancelButton.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl = new TabControl();
            this.tabPageGeneral = new TabPage("General");
            this.tabPageDisplay = new TabPage("Display");
            this.tabPageLibrary = new TabPage("Library");
            this.tabPageLookup = new TabPage("Lookup");
            this.SuspendLayout();

            // 転送・解析
            newLabel(this.tabPageGeneral, "Same file on the target", 12, 16);
            this.comboBoxSameName = new ComboBox();
            this.comboBoxSameName.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxSameName.Items.AddRange(new object[] { "Ask", "Always overwrite", "Overwrite if newer", "Do not overwrite" });
            this.comboBoxSameName.Location = new Point(180, 12);
            this.comboBoxSameName.Width = 200;
            this.tabPageGeneral.Controls.Add(this.comboBoxSameName);
            newLabel(this.tabPageGeneral, "File that cannot be transferred", 12, 48);
            this.comboBoxNotTransfer = new ComboBox();
            this.comboBoxNotTransfer.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxNotTransfer.Items.AddRange(new object[] { "Ask", "Continue" });
            this.comboBoxNotTransfer.Location = new Point(180, 44);
            this.comboBoxNotTransfer.Width = 200;
            this.tabPageGeneral.Controls.Add(this.comboBoxNotTransfer);
            this.checkBoxBackgroundAnalysis = newCheckBox(this.tabPageGeneral, "Analyse songs in the background", 12, 80);

            // 表示項目
            this.listDisplayItems = new CheckedListBox();
            this.listDisplayItems.CheckOnClick = true;
            this.listDisplayItems.Dock = DockStyle.Fill;
            this.tabPageDisplay.Controls.Add(this.listDisplayItems);

            // 監視フォルダ・対象ファイル
            newLabel(this.tabPageLibrary, "Watched folders", 12, 8);
            this.listBoxWatchFolders = new ListBox();
            this.listBoxWatchFolders.Location = new Point(12, 28);
            this.listBoxWatchFolders.Size = new Size(300, 120);
            this.tabPageLibrary.Controls.Add(this.listBoxWatchFolders);
            this.buttonAddFolder = newButton(this.tabPageLibrary, "Add...", 320, 28, new EventHandler(this.buttonAddFolder_Click));
            this.buttonRemoveFolder = newButton(this.tabPageLibrary, "Remove", 320, 60, new EventHandler(this.buttonRemoveFolder_Click));
            this.buttonUpdateLibrary = newButton(this.tabPageLibrary, "Update library", 320, 124, new EventHandler(this.buttonUpdateLibrary_Click));
            newLabel(this.tabPageLibrary, "File types", 12, 160);
            this.checkBoxMP3 = newCheckBox(this.tabPageLibrary, "MP3", 12, 180);
            this.checkBoxWMA = newCheckBox(this.tabPageLibrary, "WMA", 76, 180);
            this.checkBoxWAV = newCheckBox(this.tabPageLibrary, "WAV", 140, 180);
            this.checkBoxM4A = newCheckBox(this.tabPageLibrary, "M4A", 204, 180);
            this.checkBoxFLAC = newCheckBox(this.tabPageLibrary, "FLAC", 268, 180);
            this.checkBoxMP4 = newCheckBox(this.tabPageLibrary, "MP4", 12, 204);
            this.checkBoxWMV = newCheckBox(this.tabPageLibrary, "WMV", 76, 204);
            this.checkBoxAVI = newCheckBox(this.tabPageLibrary, "AVI", 140, 204);
            this.checkBoxStartupFolderWatching = newCheckBox(this.tabPageLibrary, "Scan the watched folders at start", 12, 228);

            // 楽曲検索
            newLabel(this.tabPageLookup, "Replace with looked-up information", 12, 8);
            this.listLookupReplace = new CheckedListBox();
            this.listLookupReplace.CheckOnClick = true;
            this.listLookupReplace.Location = new Point(12, 28);
            this.listLookupReplace.Size = new Size(200, 130);
            this.tabPageLookup.Controls.Add(this.listLookupReplace);
            newLabel(this.tabPageLookup, "Language", 12, 172);
            this.textBoxLookupLanguage = new TextBox();
            this.textBoxLookupLanguage.Location = new Point(96, 168);
            this.textBoxLookupLanguage.Width = 116;
            this.tabPageLookup.Controls.Add(this.textBoxLookupLanguage);
            this.buttonDeleteArtistAlbumInfo = newButton(this.tabPageLookup, "Delete looked-up artist and album information", 12, 200,
                new EventHandler(this.buttonDeleteArtistAlbumInfo_Click));

            this.tabControl.Location = new Point(8, 8);
            this.tabControl.Size = new Size(456, 268);
            this.tabControl.TabPages.AddRange(new TabPage[] { this.tabPageGeneral, this.tabPageDisplay, this.tabPageLibrary, this.tabPageLookup });
            this.buttonOk = newButton(this, "OK", 308, 284, new EventHandler(this.buttonOk_Click));
            this.buttonOk.AutoSize = false;
            this.buttonCancel = newButton(this, "Cancel", 389, 284, null);
            this.buttonCancel.AutoSize = false;
            this.buttonCancel.DialogResult = DialogResult.Cancel;

            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(472, 320);
            this.Controls.Add(this.tabControl);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionSettingForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
