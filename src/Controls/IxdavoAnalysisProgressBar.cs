/*
 * Draws a custom horizontal progress bar: a frame built from left, middle and right images, a
 * filled bar of a set color inside that frame, and a centered caption with a drop shadow. OnResize
 * computes the frame rectangle and stores it in _progressBarEdgeRect. OnPaint then hands that
 * rectangle to DrawEdgeImage and DrawProgressBar before DrawTextString paints the caption on top.
 * Setting ProgressValue clamps it to ProgressMaximumValue, stores a whole-number percentage and
 * repaints. The fill width is recomputed from the value-to-maximum ratio on every paint.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace Zalnodor.Controls
{

    public class IxdavoAnalysisProgressBar : Control
    {
        public IxdavoAnalysisProgressBar()
            : base()
        {
            // Sets the anchor (top, left, right) and a 100 by 11 minimum size before the paint
            // styles below are applied.
            InitializeComponent();

            // Double buffering, user painting and all-in-WM_PAINT together make OnPaint the only
            // drawing path and avoid flicker. ResizeRedraw repaints the whole control on every
            // size change, so the tiled frame and the bar width follow the new width.
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }

        #region バインドプロパティ

        #region Fileds

        private System.ComponentModel.IContainer components;

        #region  Progress Bar 枠 Image

        /// <summary>Progress Bar 左側Image</summary>
        private System.Drawing.Image _edgeLeftImage = null;
        /// <summary>Progress Bar 中央Image</summary>
        private System.Drawing.Image _edgeMidImage = null;
        /// <summary>Progress Bar 右側Image</summary>
        private System.Drawing.Image _edgeRightImage = null;

        #endregion

        #region Progress Bar

        /// <summary>プログレスバー値</summary>
        private long _progressValue = 0;

        /// <summary>Progress Barの枠部分</summary>
        private Rectangle _progressBarEdgeRect = Rectangle.Empty;

        /// <summary>Progress Barの背景</summary>
        private Color _progressBarColor = Color.FromArgb(27, 91, 157);

        /// <summary>Progress Bar 最大値</summary>
        private long _progressMaximumValue = 100L;

        /// <summary>Progress Bar 高さ</summary>
        private int _progressBarHight = 3;

        /// <summary>Progress バー描画X基点</summary>
        private int _drawStartPointX = 2;

        /// <summary>Progress バー表示(進捗状況)ための変数</summary>
        private int _percentageValue = 0;

        /// <summary>Progress バー表示文字列</summary>
        private string _displayText = string.Empty;

        #endregion
        #endregion 

        #region Properties
        #region Designerプロパティ
        #region プログレスバー枠イメージ
        /// <summary>Progress Bar枠の左側画像を取得または設定します。</summary>

        [Category("プログレスバー枠イメージ"), Description("プログレスバー枠の左側イメージを指定します。")]
        public System.Drawing.Image EdgeLeftImage
        {
            get
            {
                return this._edgeLeftImage;
            }
            set
            {
                // Unlike the color and size setters, the image setters do not call Invalidate. The
                // frame rectangle's height only picks up a new EdgeLeftImage at the next OnResize.
                this._edgeLeftImage = value;
            }
        }

        /// <summary>Progress Bar枠の中央画像を取得または設定します。</summary>
        [Category("プログレスバー枠イメージ"), Description("プログレスバー枠の中央イメージを指定します。")]
        public System.Drawing.Image EdgeMidImage
        {
            get
            {
                return this._edgeMidImage;
            }
            set
            {
                this._edgeMidImage = value;
            }
        }

        /// <summary>Progress Barの枠画像を取得または設定します。</summary>
        [Category("プログレスバー枠イメージ"), Description("プログレスバー枠の右側イメージを指定します。")]
        public System.Drawing.Image EdgeRightImage
        {
            get
            {
                return this._edgeRightImage;
            }
            set
            {
                this._edgeRightImage = value;
            }
        }
        #endregion
        #region プログレスバー表示

        /// <summary>プログレスバーの色を取得または設定します。</summary>
        [Category("プログレスバー表示"), Description("プログレスバーの色を指定します。")]
        public System.Drawing.Color ProgressBarColor
        {
            get
            {
                return this._progressBarColor;
            }
            set
            {
                this._progressBarColor = value;
                this.Invalidate();
            }
        }

        /// <summary>Progress Barに表示する進捗状況を取得または設定します。</summary>
        [Category("プログレスバー表示"), Description("進捗値を指定します。")]
        public long ProgressValue
        {
            get
            {
                return this._progressValue;
            }
            set
            {
                // The value is clamped only from above, so anything past the maximum is stored as
                // the maximum. Zero or negative values are kept as they are and leave the bar
                // unfilled in DrawProgressBar.
                if (this.ProgressMaximumValue < value)
                {
                    this._progressValue = this.ProgressMaximumValue;
                }
                else
                {
                    this._progressValue = value;
                }
                //パーセンテージを計算して内部に保存
                double parcentageValue = this.GetParcentageValue();
                // The ratio becomes a truncated whole percent: value 50 of maximum 200 gives 0.25
                // and so 25, while value 300 is first clamped to 200 and gives 100. This stored
                // percentage is for callers only, since painting recomputes the ratio itself.
                this.PercentageValue = (int)(parcentageValue * 100);
                this.Invalidate();
            }
        }

        /// <summary>Progress Barの進捗の最大値を取得または設定します。</summary>
        [Category("プログレスバー表示"), Description("進捗値を指定します。")]
        public long ProgressMaximumValue
        {
            get
            {
                return this._progressMaximumValue;
            }
            set
            {
                // Changing the maximum repaints, so the fill follows the new ratio at once. The
                // stored ProgressValue and PercentageValue stay as they were until ProgressValue
                // is next set.
                this._progressMaximumValue = value;
                this.Invalidate();
            }
        }

        /// <summary> オーディオステータスProgressBarの高さ</summary>
        [Category("プログレスバー表示"), Description("プログレスバーの高さを指定します。")]
        public int ProgressBarHight
        {
            get
            {
                return this._progressBarHight;
            }
            set
            {
                this._progressBarHight = value;
                this.Invalidate();
            }
        }

        /// <summary> オーディオステータスProgressBarの表示幅開始X座標</summary>
        [Category("プログレスバー表示"), Description("プログレスバーの描画開始位置を指定します。")]
        public int ProgressBarDrawStartPointX
        {
            get
            {
                return this._drawStartPointX;
            }
            set
            {
                this._drawStartPointX = value;
                this.Invalidate();
            }
        }

        /// <summary>進捗状況のパーセント値を取得または設定します。</summary>
        [Category("プログレスバー表示"), Description("進捗状況のパーセント値を取得、設定します。")]
        public int PercentageValue
        {
            get
            {
                return this._percentageValue;
            }
            set
            {
                // Capped at 100 from above only. A value set directly is not checked against
                // ProgressValue, and nothing is repainted.
                if (value > 100)
                {
                    this._percentageValue = 100;
                }
                else
                {
                    this._percentageValue = value;
                }
            }
        }

        /// <summary>進捗状況の表示文字列を取得または設定します。</summary>
        [Category("プログレスバー表示"), Description("進捗状況の表示文字列を取得設定します。")]
        public string DisplayText
        {
            get
            {
                return this._displayText;
            }
            set
            {
                this._displayText = value;
            }
        }
        #endregion
        #endregion

        #endregion
        #endregion

        #region Privateメソッド

        /// <summary>
        /// 描画処理　左から
        /// </summary>
        /// <param name="pe">描画イベント引数</param>
        protected override void OnPaint(PaintEventArgs pe)
        {
            // The order matters: the frame is drawn first, then the bar over it, then the caption
            // on top of both.
            this.DrawEdgeImage(pe.Graphics, this._progressBarEdgeRect);
            this.DrawProgressBar(pe.Graphics, this._progressBarEdgeRect);
            this.DrawTextString(pe.Graphics);
        }

        /// <summary>
        /// 描画変更時にProgressBar領域の計算処理
        /// </summary>
        /// <param name="e">イベント引数</param>
        protected override void OnResize(EventArgs e)
        {
            // The frame height follows the left edge image, so the bar is centered within that
            // image rather than within the whole control. Without that image the control's Bounds
            // are used instead.
            if (this.EdgeLeftImage != null)
            {
                this._progressBarEdgeRect = new Rectangle(0, 0, this.Width, this.EdgeLeftImage.Height);
            }
            else
            {
                this._progressBarEdgeRect = this.Bounds;
            }

            base.OnResize(e);
        }

        /// <summary>
        /// Progress Bar枠を描く
        /// 左右はイメージの幅で確定させて、枠の範囲に収まるように真ん中を描く
        /// </summary>
        /// <param name="g">描画領域</param>
        /// <param name="drawRect">描画サイズ</param>
        private void DrawEdgeImage(Graphics g, Rectangle drawRect)
        {
            // An edge width stays 0 when its image is missing, so the middle strip then reaches
            // the control's left edge or its right end.
            int edgeWidthLeft = 0;
            int edgeWidthRight = 0;

            //左のイメージを描く
            if (this.EdgeLeftImage != null)
            {
                edgeWidthLeft = this.EdgeLeftImage.Width;
                int edgeHeightLeft = this.EdgeLeftImage.Height;
                Rectangle drawRectLeft = new Rectangle(0, 0, edgeWidthLeft, edgeHeightLeft);

                g.DrawImage(this.EdgeLeftImage, drawRectLeft);
            }

            //右のイメージを描く
            if (this.EdgeRightImage != null)
            {
                edgeWidthRight = this.EdgeRightImage.Width;
                int edgeHeightRight = this.EdgeRightImage.Height;
                // The right image is anchored to the right end of the frame rectangle, so its
                // position follows the control width.
                Rectangle drawRectRight = new Rectangle(drawRect.Width - edgeWidthRight, 0, edgeWidthRight, edgeHeightRight);

                g.DrawImage(this.EdgeRightImage, drawRectRight);
            }

            //中央を左右のイメージの間を描く
            if (this.EdgeMidImage != null)
            {
                Rectangle drawRectMid = Rectangle.Empty;

                int edgeWidthMid = this.EdgeMidImage.Width;
                int edgeHeightMid = this.EdgeMidImage.Height;
                // The middle image is tiled across the gap between the two edges. Example: frame
                // width 200, edges 6 and 6 and tile width 10 leave a gap of 188; 18 whole tiles
                // cover x 6 to 186, and the leftover 8 pixels are drawn below.
                int width = drawRect.Width - edgeWidthLeft - edgeWidthRight;

                int countMid = width / edgeWidthMid;
                //ループ中央部分で描く
                for (int i = 0; i < countMid; i++)
                {
                    drawRectMid = new Rectangle(edgeWidthLeft + i * edgeWidthMid, 0, edgeWidthMid, edgeHeightMid);
                    g.DrawImage(this.EdgeMidImage, drawRectMid);
                }
                //ループ部分で描けなかったものにつじつまを合わせて描く
                int addWidth = width % edgeWidthMid;
                // Only the leftmost addWidth pixels of the tile are copied, placed right after the
                // last whole tile. The strip therefore ends exactly where the right edge begins:
                // in the example, 186 + 8 = 194 = 200 - 6.
                Rectangle drawImageAreaRest = new Rectangle(0, 0, addWidth, edgeHeightMid);
                Rectangle drawRectRetsMid = new Rectangle(drawRectMid.Right, 0, addWidth, edgeHeightMid);
                g.DrawImage(this.EdgeMidImage, drawRectRetsMid, drawImageAreaRest, GraphicsUnit.Pixel);
            }
        }

        /// <summary>
        /// プログレスバーを描く
        /// </summary>
        /// <param name="g">描画領域</param>
        /// <param name="edgeRect">描画サイズ</param>
        private void DrawProgressBar(Graphics g, Rectangle edgeRect)
        {
            // Nothing is drawn for zero or negative progress. Example: frame height 11 and bar
            // height 3 give a top of 5 - 1 = 4. A width of 200 with start X 2 leaves 196 pixels,
            // so 25 percent fills 49 pixels starting at x 2. Subtracting the start X twice keeps
            // the same inset on the right.
            if (this.ProgressValue > 0)
            {
                //枠の縦の中心 - プログレスバーの大きさの半分すると上の余白になる
                int pos_Y = (edgeRect.Height / 2) - (this.ProgressBarHight / 2);
                //プログレスバーの幅
                int width = edgeRect.Width - (this.ProgressBarDrawStartPointX * 2);

                //プログレスバー上の値をプログレスバーの幅に合わせて変更した座標
                int add_x = (int)(width * this.GetParcentageValue());

                //上の余白とプログレスバーの大きさから四角を作る
                Rectangle progBarRect = new Rectangle(this.ProgressBarDrawStartPointX, pos_Y, add_x, ProgressBarHight);

                //塗りつぶし
                using (System.Drawing.Brush gradientColorBrush = new SolidBrush(this.ProgressBarColor))
                {
                    // The brush is disposed right after the fill, and the bar is a flat solid
                    // color.
                    g.FillRectangle(gradientColorBrush, progBarRect);
                }
            }
        }

        /// <summary>
        /// 描画処理
        /// </summary>
        /// <param name="g">描画サーフェイス</param>
        private void DrawTextString(Graphics g)
        {
            // 文字列とフォントと色と位置を指定して文字列を描画

            if (this.DisplayText != string.Empty && this.DisplayText != null)
            {
                //描画する文字列の長さの測定
                SizeF strSize = g.MeasureString(this.DisplayText, this.Font);
                //描画位置
                float textX = 0f;
                float textY = 0f;

                // The caption is centered in the client area from its measured size in the
                // control's Font, so it sits over the frame and the bar.
                textX = this.ClientRectangle.X + ((this.ClientRectangle.Width - strSize.Width) / 2);
                textY = this.ClientRectangle.Y + ((this.ClientRectangle.Height - strSize.Height) / 2);

                // The shadow is semi-transparent black (alpha 100), offset one pixel right and
                // down. It is drawn before the WhiteSmoke text so the text stays on top.
                using (Brush shadowBrush = new SolidBrush(System.Drawing.Color.FromArgb(100, System.Drawing.Color.Black)))
                {
                    //影
                    g.DrawString(this.DisplayText, this.Font, shadowBrush, textX + 1f, textY + 1f);
                    //文字
                    g.DrawString(this.DisplayText, this.Font, Brushes.WhiteSmoke, textX, textY);
                }
            }
        }
        #endregion

        #region Publicメソッド

        /// <summary>
        /// 計算式(percentProgress)
        /// 進捗値 / 最大値 = 0.xx 
        /// </summary>
        private double GetParcentageValue()
        {
            // Returns the raw ratio of value to maximum, for example 50 / 200 = 0.25. Both the
            // ProgressValue setter and DrawProgressBar rely on it.
            return (double)this.ProgressValue / (double)this.ProgressMaximumValue;
        }

        #endregion
        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit Dispose; the base Control then releases
            // its own resources.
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
            this.SuspendLayout();
            // 
            // IxdavoAnalysisProgressBar
            // 
            this.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            this.MinimumSize = new System.Drawing.Size(100, 11);
            this.ResumeLayout(false);

        }
        #endregion

    }
}
