/*
 * Shows a borderless, always-on-top window centered on screen with a logo and three stacked labels
 * whose text comes from the constructor's arguments.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Zalnodor
{
    /// <summary>
    /// 起動中に表示するスプラッシュ画面 (製品名・バージョン・著作権表示)
    /// </summary>
    public class SplashScreenForm : Form
    {
        private PictureBox pictureBoxLogo;
        private Label labelProduct;
        private Label labelVersion;
        private Label labelCopyright;

        public SplashScreenForm(string productName, string version, string copyright)
        {
            // This must run before the label assignments, because it creates the labels that the
            // next lines fill.
            InitializeComponent();
            labelProduct.Text = productName;
            labelVersion.Text = "Version " + version;
            labelCopyright.Text = copyright;
        }

        private void InitializeComponent()
        {
            this.pictureBoxLogo = new PictureBox();
            this.labelProduct = new Label();
            this.labelVersion = new Label();
            this.labelCopyright = new Label();
            this.SuspendLayout();

            this.pictureBoxLogo.Image = CommonImageResource.zalnodor_rogo;
            this.pictureBoxLogo.Location = new Point(16, 16);
            this.pictureBoxLogo.SizeMode = PictureBoxSizeMode.AutoSize;
            this.labelProduct.AutoSize = true;
            this.labelProduct.Font = new Font(this.Font, FontStyle.Bold);
            this.labelProduct.Location = new Point(16, 120);
            this.labelVersion.AutoSize = true;
            this.labelVersion.Location = new Point(16, 144);
            this.labelCopyright.AutoSize = true;
            this.labelCopyright.Location = new Point(16, 168);

            this.BackColor = Color.White;
            this.ClientSize = new Size(360, 200);
            this.Controls.Add(this.pictureBoxLogo);
            this.Controls.Add(this.labelProduct);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.labelCopyright);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "SplashScreenForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
