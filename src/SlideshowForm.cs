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
    /// アルバム・プレイリストのスライドショーの画像を順に表示するダイアログ
    /// </summary>
    public class SlideshowForm : IxdavoForm
    {
        private readonly IList<IPictureContents> _pictures;
        private int _index = -1;

        private PictureBox pictureBox;
        private Label labelPosition;
        private Button buttonPrevious;
        private Button buttonNext;
        private Button buttonClose;
        private Timer timer;

        /// <summary>
        /// アルバムのスライドショー
        /// </summary>
        public static DialogResult ShowDialog(IWin32Window owner, string albumName, MasterDBObject3 db)
        {
            using (SlideshowForm form = new SlideshowForm(albumName, db.ReadPictureList(0, albumName)))
            {
                return form.ShowDialog(owner);
            }
        }

        /// <summary>
        /// ターゲットのプレイリストのスライドショー
        /// </summary>
        public static DialogResult ShowDialog(IWin32Window owner, uint targetId, string playlistName, MasterDBObject3 db)
        {
            using (SlideshowForm form = new SlideshowForm(playlistName, db.ReadPictureList(targetId, playlistName)))
            {
                return form.ShowDialog(owner);
            }
        }

        private SlideshowForm(string title, IList<IPictureContents> pictures)
        {
            InitializeComponent();
            this.Text = title;
            _pictures = pictures;
            buttonPrevious.Enabled = buttonNext.Enabled = pictures.Count > 1;
            showPicture(0);
            timer.Enabled = pictures.Count > 1;
        }

        private void showPicture(int index)
        {
            if (_pictures.Count == 0)
            {
                labelPosition.Text = "0 / 0";
                return;
            }
            _index = (index + _pictures.Count) % _pictures.Count;
            Image old = pictureBox.Image;
            pictureBox.Image = _pictures[_index].CreateBitmap();
            if (old != null)
            {
                old.Dispose();
            }
            labelPosition.Text = string.Format("{0} / {1}", _index + 1, _pictures.Count);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                timer.Dispose();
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
            this.buttonClose.DialogResult = DialogResult.Cancel;
            this.buttonClose.Location = new Point(253, 336);
            this.buttonClose.Text = "Close";
            this.timer.Interval = 3000;
            this.timer.Tick += delegate(object sender, EventArgs e) { showPicture(_index + 1); };

            this.CancelButton = this.buttonClose;
            this.ClientSize = new Size(336, 368);
            this.Controls.AddRange(new Control[] { this.pictureBox, this.labelPosition, this.buttonPrevious, this.buttonNext, this.buttonClose });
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
