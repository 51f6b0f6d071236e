/*
 * A menu item that, after the normal menu item paint, draws StarCount copies of StarImage in a
 * row. Changing either property invalidates the item so the row is redrawn.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zalnodor.Controls
{
    /// <summary>
    /// お気に入り★イメージを描画するToolStripMenuItem
    /// </summary>
    public class IxdavoToolStripFavariteMenuItem : ToolStripMenuItem
    {
        private Image _starImage = null;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Defaults to one star.
        /// </summary>
        private int _starCount = 1;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public IxdavoToolStripFavariteMenuItem()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ★の描画
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Base painting runs first, so the stars are drawn over the standard item background
            // and text.
            base.OnPaint(e);

            if (this.StarImage != null)
            {
                // The image is centered vertically by halving with shifts: item height 22 and
                // image height 16 give y = 11 - 8 = 3. The first star always starts at a fixed x
                // of 35.
                int y = (this.Height >> 1) - (this.StarImage.Height >> 1);
                Rectangle drawRect = new Rectangle(35, y, this.StarImage.Width, this.StarImage.Height);
                for (int i = 0; i < this.StarCount; i++)
                {
                    e.Graphics.DrawImage(this.StarImage, drawRect);
                    // Each further star sits one pixel to the right of the previous one. A
                    // StarCount of 0 or less draws none.
                    drawRect.X += this.StarImage.Width + 1;
                }
           
            }
        }

        #region public プロパティ

        #region Designer プロパティ

        /// <summary>
        /// ★イメージを取得/設定するプロパティ
        /// </summary>
        [Category("イメージ設定")]
        [Description("お気に入り★イメージを指定します。")]
        public Image StarImage
        {
            get { return _starImage; }
            set
            {
                _starImage = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// ★の描画数を取得/設定する
        /// </summary>
        [Category("イメージ設定")]
        [Description("お気に入り★イメージ数を取得/設定します。")]
        public int StarCount
        {
            get { return _starCount; }
            set
            {
                _starCount = value;
                this.Invalidate();
            }
        }

        #endregion

        #endregion

        #region コンポーネント デザイナで生成されたコード

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// このメソッドの内容をコード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        #endregion
    }
}
