/*
 * Shows a stored picture list one image at a time and advances every three seconds while more than
 * one picture exists. The user can add, remove and reorder pictures, all in memory. Every change
 * goes through showPicture, which wraps the index, updates button states and disposes the previous
 * bitmap. Any edit stops the timer for the rest of the session. Only OK writes the edited list
 * back with WritePictureList; Cancel discards it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Zalnodor.Controls;
using Zalnodor.Music.Database;
using Zalnodor.Music.Types;

namespace Zalnodor
{
    /// <summary>
    /// アルバム・プレイリストのスライドショーの画像を順に表示し、画像を足す・外す・並べ替えるダイアログ。
    /// OK で閉じると画像の一覧を DB に書きます。
    /// </summary>
    public class SlideshowForm : IxdavoForm
    {
        private readonly IList<IPictureContents> _pictures;
        private readonly MasterDBObject3 _db;
        private readonly uint _targetId;
        private readonly string _name;
        /// <summary>
        /// Stays -1 until a picture is shown. It keeps its last value when the list becomes empty,
        /// but the buttons that use it are disabled then.
        /// </summary>
        private int _index = -1;

        private PictureBox pictureBox;
        private Label labelPosition;
        private Button buttonPrevious;
        private Button buttonNext;
        private Button buttonAdd;
        private Button buttonRemove;
        private Button buttonEarlier;
        private Button buttonLater;
        private Button buttonOk;
        private Button buttonClose;
        private Timer timer;

        /// <summary>
        /// アルバムのスライドショー
        /// </summary>
        public static DialogResult ShowDialog(IWin32Window owner, string albumName, MasterDBObject3 db)
        {
            // Album lists are read and written with target 0.
            using (SlideshowForm form = new SlideshowForm(db, 0, albumName))
            {
                return form.ShowDialog(owner);
            }
        }

        /// <summary>
        /// ターゲットのプレイリストのスライドショー
        /// </summary>
        public static DialogResult ShowDialog(IWin32Window owner, uint targetId, string playlistName, MasterDBObject3 db)
        {
            using (SlideshowForm form = new SlideshowForm(db, targetId, playlistName))
            {
                return form.ShowDialog(owner);
            }
        }

        private SlideshowForm(MasterDBObject3 db, uint targetId, string name)
        {
            InitializeComponent();
            this.Text = name;
            _db = db;
            _targetId = targetId;
            _name = name;
            _pictures = db.ReadPictureList(targetId, name);
            showPicture(0);
            timer.Enabled = _pictures.Count > 1;
        }

        private void showPicture(int index)
        {
            buttonPrevious.Enabled = buttonNext.Enabled = buttonEarlier.Enabled = buttonLater.Enabled = _pictures.Count > 1;
            buttonRemove.Enabled = _pictures.Count > 0;
            // Each shown bitmap is created by CreateBitmap, so this form disposes it before
            // replacing it.
            Image old = pictureBox.Image;
            pictureBox.Image = null;
            if (old != null)
            {
                old.Dispose();
            }
            if (_pictures.Count == 0)
            {
                labelPosition.Text = "0 / 0";
                return;
            }
            // Callers pass at most one step outside the list, and that step wraps: with 4
            // pictures, -1 becomes 3 and 4 becomes 0.
            _index = (index + _pictures.Count) % _pictures.Count;
            pictureBox.Image = _pictures[_index].CreateBitmap();
            labelPosition.Text = string.Format("{0} / {1}", _index + 1, _pictures.Count);
        }

        /// <summary>
        /// 画像ファイルを選んで最後に足します。読めないファイルは足しません。
        /// 画像の一覧を変えると、表示は自動では進まなくなります。
        /// </summary>
        private void buttonAdd_Click(object sender, EventArgs e)
        {
            // The timer stays stopped even if the file dialog is cancelled.
            timer.Stop();
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Title = Properties.Resources.String_Property_ImportImageDialogTitle;
                dialog.Filter = Properties.Resources.String_Property_ImportImageFilter;
                dialog.Multiselect = true;
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                foreach (string file in dialog.FileNames)
                {
                    PictureContents picture;
                    try
                    {
                        // ファイルはメモリに読み込み、画像として読めるかを確かめる
                        picture = PictureContents.FromFile(file);
                        // Decoding a bitmap at the picture box size proves the data is an image
                        // before it is added; the test bitmap is then discarded.
                        picture.CreateBitmap(pictureBox.Size).Dispose();
                    }
                    catch (Exception)
                    {
                        MessageBox.Show(this, Properties.Resources.String_MsgBox_NotSupportedFile, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        continue;
                    }
                    _pictures.Add(picture);
                }
                // Shows the last picture, which is a newly added one if any file loaded.
                showPicture(_pictures.Count - 1);
            }
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {
            timer.Stop();
            _pictures.RemoveAt(_index);
            // The next picture moves into the removed slot. Removing the last of 3 pictures at
            // index 2 leaves _index at 2, which wraps to 0.
            showPicture(_index);
        }

        /// <summary>
        /// 表示中の画像を offset だけ前 (負) か後 (正) に動かします。端を越えると反対の端に回ります。
        /// </summary>
        private void movePicture(int offset)
        {
            timer.Stop();
            // For example, with 3 pictures, moving index 0 earlier gives (0 - 1 + 3) % 3 = 2, so
            // the first picture goes to the end.
            int to = (_index + offset + _pictures.Count) % _pictures.Count;
            IPictureContents picture = _pictures[_index];
            _pictures.RemoveAt(_index);
            _pictures.Insert(to, picture);
            showPicture(to);
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // buttonOk's preset DialogResult closes the dialog after this write.
            _db.WritePictureList(_targetId, _name, _pictures);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                timer.Dispose();
                // Disposes the bitmap still on screen; earlier bitmaps were already disposed by
                // showPicture.
                if (pictureBox.Image != null)
                {
                    pictureBox.Image.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pictureBox = new PictureBox();
            this.labelPosition = new Label();
            this.buttonPrevious = new Button();
            this.buttonNext = new Button();
            this.buttonAdd = new Button();
            this.buttonRemove = new Button();
            this.buttonEarlier = new Button();
            this.buttonLater = new Button();
            this.buttonOk = new Button();
            this.buttonClose = new Button();
            this.timer = new Timer();
            this.SuspendLayout();

            this.pictureBox.BackColor = Color.Black;
            this.pictureBox.Location = new Point(8, 8);
            this.pictureBox.Size = new Size(320, 320);
            this.pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            this.labelPosition.AutoSize = true;
            this.labelPosition.Location = new Point(8, 342);
            this.buttonPrevious.Location = new Point(88, 336);
            this.buttonPrevious.Size = new Size(40, 24);
            this.buttonPrevious.Text = "<";
            this.buttonPrevious.Click += delegate(object sender, EventArgs e) { showPicture(_index - 1); };
            this.buttonNext.Location = new Point(132, 336);
            this.buttonNext.Size = new Size(40, 24);
            this.buttonNext.Text = ">";
            this.buttonNext.Click += delegate(object sender, EventArgs e) { showPicture(_index + 1); };
            this.buttonAdd.Location = new Point(176, 336);
            this.buttonAdd.Text = "Add...";
            this.buttonAdd.Click += new EventHandler(this.buttonAdd_Click);
            this.buttonRemove.Location = new Point(253, 336);
            this.buttonRemove.Text = "Remove";
            this.buttonRemove.Click += new EventHandler(this.buttonRemove_Click);
            this.buttonEarlier.Location = new Point(8, 366);
            this.buttonEarlier.Text = "Earlier";
            this.buttonEarlier.Click += delegate(object sender, EventArgs e) { movePicture(-1); };
            this.buttonLater.Location = new Point(87, 366);
            this.buttonLater.Text = "Later";
            this.buttonLater.Click += delegate(object sender, EventArgs e) { movePicture(1); };
            this.buttonOk.DialogResult = DialogResult.OK;
            this.buttonOk.Location = new Point(176, 366);
            this.buttonOk.Text = "OK";
            this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
            this.buttonClose.DialogResult = DialogResult.Cancel;
            this.buttonClose.Location = new Point(253, 366);
            this.buttonClose.Text = "Cancel";
            this.timer.Interval = 3000;
            this.timer.Tick += delegate(object sender, EventArgs e) { showPicture(_index + 1); };

            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonClose;
            this.ClientSize = new Size(336, 398);
            this.Controls.AddRange(new Control[] { this.pictureBox, this.labelPosition, this.buttonPrevious, this.buttonNext,
                this.buttonAdd, this.buttonRemove, this.buttonEarlier, this.buttonLater, this.buttonOk, this.buttonClose });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SlideshowForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
