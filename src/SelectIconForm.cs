/*
 * Lets the user pick an icon, either from the icon selector or from an image file. The choice is
 * kept in _selectedImage, which starts as the current icon and is replaced by each selection event
 * or successful file load. Callers read it through SelectedImage after the dialog closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zalnodor.Controls;

namespace Zalnodor
{
    /// <summary>
    /// ターゲットのアイコンを選ぶダイアログ。OK で閉じると SelectedImage が選んだアイコンです。
    /// </summary>
    public class SelectIconForm : IxdavoForm
    {
        private IxdavoIconSelector iconSelector;
        private Button buttonFile;
        private Button buttonOk;
        private Button buttonCancel;

        private Image _selectedImage;

        /// <param name="currentImage">今のアイコン (はじめの選択)</param>
        /// <param name="useFileIcon">画像ファイルからも選べるようにするか</param>
        public SelectIconForm(Image currentImage, bool useFileIcon)
        {
            InitializeComponent();
            this.Text = Application.ProductName;
            // If the user presses OK without picking anything, SelectedImage returns the current
            // icon, which may be null.
            _selectedImage = currentImage;
            buttonFile.Visible = useFileIcon;

            Image[] icons = new Image[] { CommonImageResource.TargetIcon_SD1, CommonImageResource.unknown_device };
            if (currentImage != null)
            {
                // The current icon is put first so it sits beside the two built-in icons instead
                // of replacing either of them.
                icons = new Image[] { currentImage, icons[0], icons[1] };
            }
            iconSelector.IconImageTable = icons;
            iconSelector.OnSelectedIconChanged += new SelectedIconChangedEventHandler(iconSelector_OnSelectedIconChanged);
        }

        /// <summary>
        /// 選んだアイコン
        /// </summary>
        public Image SelectedImage
        {
            get { return _selectedImage; }
        }

        private void iconSelector_OnSelectedIconChanged(object sender, SelectedIconChangedEventArgs e)
        {
            _selectedImage = e.SelectedImage;
        }

        private void buttonFile_Click(object sender, EventArgs e)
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
                    using (Image image = Image.FromFile(dialog.FileName))
                    {
                        // Scaled to the built-in icon's size so file icons match the others;
                        // making a copy also lets the loaded file be released.
                        _selectedImage = new Bitmap(image, CommonImageResource.TargetIcon_SD1.Size);
                    }
                    // A successful load closes the dialog at once with OK. A failed load keeps the
                    // dialog open and leaves the previous choice.
                    this.DialogResult = DialogResult.OK;
                }
                catch (Exception)
                {
                    MessageBox.Show(this, Properties.Resources.String_MsgBox_NotSupportedFile, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void InitializeComponent()
        {
            this.iconSelector = new IxdavoIconSelector();
            this.buttonFile = new Button();
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();

            this.iconSelector.Location = new Point(16, 16);
            this.iconSelector.Size = new Size(256, 160);
            this.buttonFile.Location = new Point(16, 188);
            this.buttonFile.Size = new Size(96, 24);
            this.buttonFile.Text = "From file...";
            this.buttonFile.Click += new EventHandler(this.buttonFile_Click);
            this.buttonOk.DialogResult = DialogResult.OK;
            this.buttonOk.Location = new Point(116, 188);
            this.buttonOk.Text = "OK";
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(197, 188);
            this.buttonCancel.Text = "Cancel";

            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(288, 224);
            this.Controls.Add(this.iconSelector);
            this.Controls.Add(this.buttonFile);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectIconForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
