/*
 * Lets the user edit tag fields, rating and album art for one or more songs, then writes them to
 * the master database in a single UpdateSongs call when OK is pressed. The static _fields table
 * drives the form. InitializeComponent builds a change check box, label and text box for each row,
 * OnLoad fills the boxes from the first song, and buttonOk_Click turns each checked row into a
 * mask bit. Editing a box ticks its check box, so only touched fields are written, whether one
 * song or many is being edited. The row order in _fields must match the fixed indexes used by the
 * properties, the value arrays and the lookup columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Zalnodor.Controls;
using Zalnodor.Music.Database;
using Zalnodor.Music.Types;

namespace Zalnodor
{
    /// <summary>
    /// 曲のプロパティ (タグ) 設定ダイアログ。OK で閉じると編集した項目をマスターDBに書きます。
    /// </summary>
    public class PropertySettingForm : IxdavoForm
    {
        /// <summary>
        /// 編集項目 (表示名, 入力補完の種類, 書き換えるカラム, 複数曲でも編集できるか)
        /// </summary>
        private static readonly object[,] _fields = {
            { "Title", AutoCompleteDataType.SongName, UpdateSongsMask.SONG_NAME, false },
            { "Artist", AutoCompleteDataType.AritstName, UpdateSongsMask.ARTIST_NAME, true },
            { "Album", AutoCompleteDataType.AlbumName, UpdateSongsMask.ALBUM_NAME, true },
            { "Genre", AutoCompleteDataType.GenreName, UpdateSongsMask.GENRE_NAME, true },
            { "Track", AutoCompleteDataType.TrackNo, UpdateSongsMask.ALBUM_TRACK, false },
            { "Year", AutoCompleteDataType.Year, UpdateSongsMask.YEAR, true },
            { "Publisher", AutoCompleteDataType.Publisher, UpdateSongsMask.PUBLISHER, true },
            { "Composer", AutoCompleteDataType.ComposerName, UpdateSongsMask.COMPOSER_NAME, true },
        };

        private readonly IMasterDatabase2 _dbMaster;
        /// <summary>
        /// Copied from the grid when the dialog is built, so later changes to the grid's target do
        /// not affect which records are read and updated.
        /// </summary>
        private readonly uint _targetId;
        private readonly IList<string> _songIds;
        private readonly bool _multi;
        /// <summary>
        /// Both arrays have one entry per _fields row and are filled in InitializeComponent; index
        /// i of each array and row i of _fields describe the same field.
        /// </summary>
        private readonly TextBox[] _textBoxes = new TextBox[_fields.GetLength(0)];
        private readonly CheckBox[] _changeBoxes = new CheckBox[_fields.GetLength(0)];

        private NumericUpDown numericRating;
        private CheckBox checkBoxRating;
        private PictureBox pictureBoxAlbumArt;
        private CheckBox checkBoxAlbumArt;
        private Button buttonAlbumArt;
        private Button buttonClearAlbumArt;
        private Button buttonLookupInfo;
        private Button buttonExInfo;
        private Button buttonWebSearch;
        private ContextMenuStrip contextMenuWebSearch;
        public ToolStripMenuItem contextMenuWebSearch_Artist;
        public ToolStripMenuItem contextMenuWebSearch_Album;
        private Button buttonOk;
        private Button buttonCancel;

        /// <summary>
        /// 入力補完の候補を求めるイベント
        /// </summary>
        public event PropertyAutoCompleteDataRequestEventHandler AutoCompleteDataRequested;

        /// <param name="dbMaster">マスターDB</param>
        /// <param name="dataGridView">曲リスト (表示中のターゲット)</param>
        /// <param name="songIds">編集する曲。null なら曲リストで選んでいる曲</param>
        public PropertySettingForm(IMasterDatabase2 dbMaster, IxdavoDataGridView dataGridView, IList<string> songIds)
            : this(dbMaster, dataGridView, songIds, false)
        {
        }

        protected PropertySettingForm(IMasterDatabase2 dbMaster, IxdavoDataGridView dataGridView, IList<string> songIds, bool multi)
        {
            _dbMaster = dbMaster;
            _targetId = dataGridView.NowTargetID;
            // Falls back first to the grid's selection and then to an empty list, so _songIds is
            // never null and the Count checks elsewhere are enough.
            _songIds = songIds ?? dataGridView.GetSelectedRowList() ?? new List<string>();
            _multi = multi;
            // InitializeComponent reads _multi to show or hide controls, so _multi must be
            // assigned before this call.
            InitializeComponent();
            this.Text = Application.ProductName;
        }

        /// <summary>
        /// 楽曲検索の情報を書き換えたか (キャンセルで閉じても)
        /// </summary>
        public bool IsLassoInfoEdited { get; private set; }

        /// <summary>
        /// Web 検索するアーティスト名
        /// </summary>
        public string SelectedArtsitName
        {
            // Index 1 is the Artist row of _fields, so reordering that table changes what this
            // returns.
            get { return _textBoxes[1].Text; }
        }

        /// <summary>
        /// Web 検索するアルバム名
        /// </summary>
        public string SelectedAlbumName
        {
            get { return _textBoxes[2].Text; }
        }

        /// <summary>
        /// ビデオ表示中: 楽曲検索の情報は使わない
        /// </summary>
        public void SetupVideoBrowseMode()
        {
            buttonLookupInfo.Visible = false;
            buttonExInfo.Visible = false;
        }

        protected override void OnLoad(EventArgs e)
        {
            // Asks the handler once for each enabled box. In multi-song mode Title and Track are
            // disabled (their fourth column is false), so they get no candidates. A null list
            // leaves the box without completion.
            for (int i = 0; i < _textBoxes.Length; i++)
            {
                if (AutoCompleteDataRequested != null && _textBoxes[i].Enabled)
                {
                    PropertyAutoCompleteDataRequestArgs args = new PropertyAutoCompleteDataRequestArgs((AutoCompleteDataType)_fields[i, 1]);
                    AutoCompleteDataRequested(this, args);
                    if (args.AutoCompleteDataList != null)
                    {
                        _textBoxes[i].AutoCompleteCustomSource.AddRange(args.AutoCompleteDataList.ToArray());
                        _textBoxes[i].AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                        _textBoxes[i].AutoCompleteSource = AutoCompleteSource.CustomSource;
                    }
                }
            }

            // 先頭の曲の値を出す (複数曲では値を変えた項目だけ書き換える)
            ISongInfo info = _songIds.Count > 0 ? _dbMaster.FindSongByID(_targetId, _songIds[0]) : null;
            if (info != null)
            {
                string[] values = { info.SONG_NAME, info.ARTIST_NAME, info.ALBUM_NAME, info.GENRE_NAME,
                                    info.ALBUM_TRACK.ToString(), info.YEAR, info.PUBLISHER, info.COMPOSER_NAME };
                for (int i = 0; i < _textBoxes.Length; i++)
                {
                    _textBoxes[i].Text = values[i];
                }
                // Clamped to the 0–5 range of numericRating so that assigning Value cannot throw;
                // a stored 7 shows as 5 and -1 as 0.
                numericRating.Value = Math.Max(0, Math.Min(5, info.USER_RATING));
                pictureBoxAlbumArt.Image = info.PICT_ID != null ? info.PICT_ID.CreateBitmap() : null;
            }
            // Filling the boxes above fired TextChanged and ValueChanged, which tick the change
            // boxes. Clearing them here, after the filling, means a plain OK writes nothing until
            // the user edits something.
            for (int i = 0; i < _changeBoxes.Length; i++)
            {
                _changeBoxes[i].Checked = false;
            }
            checkBoxRating.Checked = false;
            checkBoxAlbumArt.Checked = false;
            base.OnLoad(e);
        }

        private void buttonAlbumArt_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Title = Properties.Resources.String_Property_ImportImageDialogTitle;
                dialog.Filter = Properties.Resources.String_Property_ImportImageFilter;
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                try
                {
                    // The loaded image is copied into a new Bitmap and then disposed, so the
                    // picture box does not keep the chosen file open.
                    using (Image image = Image.FromFile(dialog.FileName))
                    {
                        pictureBoxAlbumArt.Image = new Bitmap(image);
                    }
                    // Album art is marked for writing only when loading succeeded; on failure the
                    // previous picture and check state stay as they were.
                    checkBoxAlbumArt.Checked = true;
                }
                catch (Exception)
                {
                    MessageBox.Show(this, Properties.Resources.String_MsgBox_NotSupportedFile, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// 楽曲検索で得た曲名・アーティスト名・アルバム名を入れます。
        /// </summary>
        private void buttonLookupInfo_Click(object sender, EventArgs e)
        {
            DataRow row = _songIds.Count > 0 ? _dbMaster.GetTable("T_SONG_MASTER").Rows.Find(_songIds[0]) : null;
            if (row == null)
            {
                return;
            }
            string[] columns = { "_AMG_INF_TRK_NAM", "_AMG_INF_ART_NAM", "_AMG_INF_ALB_NAM" };
            for (int i = 0; i < columns.Length; i++)
            {
                // Null and DBNull cells become null through the as-cast and are skipped, as are
                // empty strings. Columns 0–2 line up with the Title, Artist and Album boxes, and
                // setting Text ticks the matching change box.
                string value = row[columns[i]] as string;
                if (!string.IsNullOrEmpty(value) && _textBoxes[i].Enabled)
                {
                    _textBoxes[i].Text = value;
                }
            }
        }

        /// <summary>
        /// 楽曲検索のアーティスト・アルバムを曲に割り当てます (すぐに書くので、キャンセルで閉じても変わっています)。
        /// </summary>
        private void buttonExInfo_Click(object sender, EventArgs e)
        {
            using (EditExInfoForm form = new EditExInfoForm())
            {
                // The other dialog writes on its own. A returned OK is recorded so the caller can
                // tell from IsLassoInfoEdited that data changed, even if this dialog is then
                // cancelled.
                if (form.ShowDialog(_dbMaster, _songIds) == DialogResult.OK)
                {
                    IsLassoInfoEdited = true;
                }
            }
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // Every field is filled, but only those whose bits end up in mask are written.
            SongInfo values = new SongInfo();
            values.SONG_NAME = _textBoxes[0].Text;
            values.ARTIST_NAME = _textBoxes[1].Text;
            values.ALBUM_NAME = _textBoxes[2].Text;
            values.GENRE_NAME = _textBoxes[3].Text;
            int track;
            // Text that is not a whole number leaves track at 0; for example "A1" is written as
            // track 0 when Track is checked.
            int.TryParse(_textBoxes[4].Text, out track);
            values.ALBUM_TRACK = track;
            values.YEAR = _textBoxes[5].Text;
            values.PUBLISHER = _textBoxes[6].Text;
            values.COMPOSER_NAME = _textBoxes[7].Text;
            // Under Mono, Value does not follow typed text reliably (typed "04" leaves it at 0), so the
            // text is read and kept within the box's range, as Value does once it validates the text.
            decimal rating;
            // For example, typed "04" gives 4 and "9" gives 5. If the text does not parse, Value
            // is used instead.
            values.USER_RATING = decimal.TryParse(numericRating.Text, out rating)
                ? (int)Math.Max(numericRating.Minimum, Math.Min(numericRating.Maximum, rating)) : (int)numericRating.Value;
            values.PICT_ID = pictureBoxAlbumArt.Image != null ? PictureContents.FromImage(pictureBoxAlbumArt.Image) : null;

            UpdateSongsMask mask = UpdateSongsMask.None;
            // Editing only Artist and Year, for example, gives ARTIST_NAME | YEAR.
            for (int i = 0; i < _changeBoxes.Length; i++)
            {
                if (_changeBoxes[i].Checked)
                {
                    mask |= (UpdateSongsMask)_fields[i, 2];
                }
            }
            if (checkBoxRating.Checked) mask |= UpdateSongsMask.USER_RATING;
            if (checkBoxAlbumArt.Checked) mask |= UpdateSongsMask.PICT_ID;

            // When nothing is checked or there are no songs, the database is not touched, but the
            // dialog still closes with OK.
            if (mask != UpdateSongsMask.None && _songIds.Count > 0)
            {
                _dbMaster.UpdateSongs(_targetId, _songIds, mask, values);
            }
            // buttonOk has no preset DialogResult, so setting it here is what closes the dialog.
            // If UpdateSongs throws, this line is skipped and the dialog stays open.
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Lays rows 28 pixels apart from y = 16, so the eight field rows end with y = 240. Rating
        /// adds 32 and album art 108, which puts the buttons at y = 380 and makes the client height
        /// 452. In multi mode the change boxes replace the labels in the same spot; in single mode
        /// they are hidden but still ticked by TextChanged.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            int y = 16;
            for (int i = 0; i < _textBoxes.Length; i++)
            {
                CheckBox change = new CheckBox();
                change.AutoSize = true;
                change.Location = new Point(16, y + 2);
                change.Text = (string)_fields[i, 0];
                change.Visible = _multi;
                Label label = new Label();
                label.AutoSize = true;
                label.Location = new Point(16, y + 3);
                label.Text = (string)_fields[i, 0];
                label.Visible = !_multi;
                TextBox textBox = new TextBox();
                textBox.Enabled = !_multi || (bool)_fields[i, 3];
                textBox.Location = new Point(112, y);
                textBox.Size = new Size(240, 20);
                // 値を変えた項目を書き換える
                textBox.TextChanged += delegate(object sender, EventArgs e) { change.Checked = true; };
                this.Controls.Add(change);
                this.Controls.Add(label);
                this.Controls.Add(textBox);
                _changeBoxes[i] = change;
                _textBoxes[i] = textBox;
                y += 28;
            }

            this.checkBoxRating = new CheckBox();
            this.checkBoxRating.AutoSize = true;
            this.checkBoxRating.Location = new Point(16, y + 2);
            this.checkBoxRating.Text = "Rating";
            this.numericRating = new NumericUpDown();
            this.numericRating.Location = new Point(112, y);
            this.numericRating.Maximum = 5;
            this.numericRating.Width = 48;
            this.numericRating.ValueChanged += delegate(object sender, EventArgs e) { checkBoxRating.Checked = true; };
            y += 32;
            this.checkBoxAlbumArt = new CheckBox();
            this.checkBoxAlbumArt.AutoSize = true;
            this.checkBoxAlbumArt.Location = new Point(16, y + 2);
            this.checkBoxAlbumArt.Text = "Album art";
            this.pictureBoxAlbumArt = new PictureBox();
            this.pictureBoxAlbumArt.BorderStyle = BorderStyle.FixedSingle;
            this.pictureBoxAlbumArt.Location = new Point(112, y);
            this.pictureBoxAlbumArt.Size = new Size(96, 96);
            this.pictureBoxAlbumArt.SizeMode = PictureBoxSizeMode.Zoom;
            this.buttonAlbumArt = new Button();
            this.buttonAlbumArt.Location = new Point(216, y);
            this.buttonAlbumArt.Text = "Change...";
            this.buttonAlbumArt.Click += new EventHandler(this.buttonAlbumArt_Click);
            this.buttonClearAlbumArt = new Button();
            this.buttonClearAlbumArt.Location = new Point(216, y + 30);
            this.buttonClearAlbumArt.Text = "Clear";
            this.buttonClearAlbumArt.Click += delegate(object sender, EventArgs e)
            {
                pictureBoxAlbumArt.Image = null;
                checkBoxAlbumArt.Checked = true;
            };
            y += 108;

            this.buttonLookupInfo = new Button();
            this.buttonLookupInfo.AutoSize = true;
            this.buttonLookupInfo.Location = new Point(16, y);
            this.buttonLookupInfo.Text = "Looked-up info";
            this.buttonLookupInfo.Visible = !_multi;
            this.buttonLookupInfo.Click += new EventHandler(this.buttonLookupInfo_Click);
            this.buttonExInfo = new Button();
            this.buttonExInfo.AutoSize = true;
            this.buttonExInfo.Location = new Point(16, y + 36);
            this.buttonExInfo.Text = "Artist/album info...";
            this.buttonExInfo.Click += new EventHandler(this.buttonExInfo_Click);
            this.contextMenuWebSearch_Artist = new ToolStripMenuItem(Properties.Resources.String_WebSearchArtist);
            this.contextMenuWebSearch_Album = new ToolStripMenuItem(Properties.Resources.String_WebSearchAlbum);
            this.contextMenuWebSearch = new ContextMenuStrip();
            this.contextMenuWebSearch.Items.AddRange(new ToolStripItem[] { this.contextMenuWebSearch_Artist, this.contextMenuWebSearch_Album });
            this.buttonWebSearch = new Button();
            this.buttonWebSearch.AutoSize = true;
            this.buttonWebSearch.Location = new Point(128, y);
            this.buttonWebSearch.Text = "Web search";
            this.buttonWebSearch.Visible = !_multi;
            this.buttonWebSearch.Click += delegate(object sender, EventArgs e)
            {
                contextMenuWebSearch.Show(buttonWebSearch, new Point(0, buttonWebSearch.Height));
            };
            this.buttonOk = new Button();
            this.buttonOk.Location = new Point(196, y + 36);
            this.buttonOk.Text = "OK";
            this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
            this.buttonCancel = new Button();
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(277, y + 36);
            this.buttonCancel.Text = "Cancel";

            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(368, y + 72);
            this.Controls.AddRange(new Control[] {
                this.checkBoxRating, this.numericRating, this.checkBoxAlbumArt, this.pictureBoxAlbumArt, this.buttonAlbumArt,
                this.buttonClearAlbumArt, this.buttonLookupInfo, this.buttonExInfo, this.buttonWebSearch, this.buttonOk, this.buttonCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = _multi ? "MultiPropertySettingForm" : "PropertySettingForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

    /// <summary>
    /// 複数曲のプロパティ設定ダイアログ。チェックした (値を変えた) 項目だけを選んだ曲すべてに書きます。
    /// </summary>
    public class MultiPropertySettingForm : PropertySettingForm
    {
        /// <summary>
        /// Passing true shows change check boxes instead of labels, disables Title and Track, and
        /// hides the lookup and web search buttons.
        /// </summary>
        public MultiPropertySettingForm(IMasterDatabase2 dbMaster, IxdavoDataGridView dataGridView, IList<string> songIds)
            : base(dbMaster, dataGridView, songIds, true)
        {
        }
    }
}
