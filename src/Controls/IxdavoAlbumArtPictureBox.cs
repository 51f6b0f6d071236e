using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Zalnodor.Music.Types;

namespace Zalnodor.Controls
{
    /// <summary>
    /// アルバムアート（ジャケット画像）表示。ファイル選択ダイアログまたは画像ファイルの
    /// ドロップで画像を差し替え、AlbumArtChange を通知する。画像がないときは背景画像を表示する。
    /// </summary>
    public class IxdavoAlbumArtPictureBox : PictureBox
    {
        public delegate void AlbumArtChangeEventHandler(object sender, EventArgs e);

        /// <summary>利用者の操作で画像が変わったときに発生する</summary>
        public event AlbumArtChangeEventHandler AlbumArtChange;

        private string _caption;
        private bool _isAlbumArtChanged = false;

        public IxdavoAlbumArtPictureBox()
        {
            this.SizeMode = PictureBoxSizeMode.Zoom;
            this.BackgroundImageLayout = ImageLayout.Zoom;
        }

        /// <summary>表示するアルバムアート（設定しても AlbumArtChange は発生しない）</summary>
        [DefaultValue(null)]
        public Image AlbumArt
        {
            get { return this.Image; }
            set { this.Image = value; }
        }

        [DefaultValue(null)]
        public string Caption
        {
            get { return _caption; }
            set { _caption = value; }
        }

        /// <summary>利用者の操作で画像が変更されたか</summary>
        [DefaultValue(false)]
        public bool IsAlbumArtChanged
        {
            get { return _isAlbumArtChanged; }
            set { _isAlbumArtChanged = value; }
        }

        /// <summary>
        /// 画像を差し替えて変更を通知する。null で画像を消す。
        /// </summary>
        public void SetAlbumArt(Image image)
        {
            this.Image = image;
            _isAlbumArtChanged = true;
            if (AlbumArtChange != null)
            {
                AlbumArtChange(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 画像ファイルを選んで差し替える。読めないファイルは errorMsg を表示する。
        /// </summary>
        public void OpenAlbumArtFileDialog(string title, string filter, string errorMsg)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Title = title;
                dlg.Filter = filter;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    LoadAlbumArt(dlg.FileName, errorMsg);
                }
            }
        }

        /// <summary>
        /// ドラッグされたものが画像ファイル1つなら Copy を返す。
        /// </summary>
        public DragDropEffects AlbumArtDragEnter(DragEventArgs e)
        {
            return (GetDropFile(e) != null) ? DragDropEffects.Copy : DragDropEffects.None;
        }

        /// <summary>
        /// ドロップされた画像ファイルで差し替える。
        /// </summary>
        public void AlbumArtDragDrop(DragEventArgs e, string errorMsg)
        {
            string file = GetDropFile(e);
            if (file != null)
            {
                LoadAlbumArt(file, errorMsg);
            }
        }

        private static string GetDropFile(DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                return null;
            }
            string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (files == null || files.Length != 1 || !File.Exists(files[0]))
            {
                return null;
            }
            return files[0];
        }

        private void LoadAlbumArt(string file, string errorMsg)
        {
            Image image;
            try
            {
                // ファイルはメモリに読み込むのでロックしない
                image = PictureContents.FromFile(file).CreateBitmap();
            }
            catch (Exception)
            {
                image = null;
            }
            if (image == null)
            {
                MessageBox.Show(errorMsg, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            SetAlbumArt(image);
        }
    }
}
