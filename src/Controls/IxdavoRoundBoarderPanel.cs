/*
 * Draws a panel whose background is a polygon filled with its own BackColor and outlined by a
 * one-pixel pen. In the RoundRect style each corner is cut diagonally by 2 pixels. All drawing
 * happens in OnPaintBackground: the base class first paints behind the control using the
 * transparent base back color, then the polygon from getBevelPath is filled and, unless the style
 * is None, outlined in BorderColor. The three properties keep their values in private fields. A
 * setter asks for a repaint only when the window handle exists, the control is not disposed and it
 * is visible.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Windows.Forms.VisualStyles;
using System.ComponentModel;

namespace Zalnodor.Controls
{
    /// <summary>
    /// 角を落とした境界線と背景を描画するパネル。
    /// </summary>
    [System.ComponentModel.Designer("System.Windows.Forms.Design.ParentControlDesigner, System.Design", typeof(System.ComponentModel.Design.IDesigner))]
    public class IxdavoRoundBoarderPanel : System.Windows.Forms.Control
    {
        #region 列挙体

        /// <summary>
        /// 境界線種別。
        /// </summary>
        public enum BorderRoundStyle
        {
            /// <summary>
            /// 境界線を描きません。
            /// </summary>
            None,

            /// <summary>
            /// 直線で境界線を描きます。
            /// </summary>
            Rect,

            /// <summary>
            /// 角を丸くした直線で境界線を描きます。
            /// </summary>
            RoundRect
        }

        #endregion


        #region フィールド

        /// <summary>
        /// 境界線スタイル。
        /// </summary>
        private BorderRoundStyle _BoarderStyle = BorderRoundStyle.RoundRect;

        /// <summary>
        /// 境界線の色。
        /// </summary>
        private Color _BorderColor = Color.Black;

        /// <summary>
        /// 背景色。
        /// </summary>
        private Color _backColor = Color.White;

        #endregion


        #region コンストラクタ

        public IxdavoRoundBoarderPanel()
        {
            // Without this style, setting the base back color to Color.Transparent below throws,
            // so this call must come first.
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);

            // Double buffering, with all painting done in WM_PAINT, avoids flicker from separate
            // erase and paint steps. ResizeRedraw repaints the whole control on resize, because
            // the outline depends on the size.
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.ResizeRedraw, true);

            // The base color stays Transparent so that base.OnPaintBackground shows what lies
            // behind the cut corners. The public BackColor below hides this property and only sets
            // the fill color.
            base.BackColor = Color.Transparent;
        }

        #endregion


        #region プロパティ

        /// <summary>
        /// 境界線種別。
        /// </summary>
        [DefaultValue(typeof(BorderRoundStyle), "RoundRect")]
        public BorderRoundStyle BorderStyle
        {
            get { return this._BoarderStyle; }
            set
            {
                // The repaint is requested only when the style actually changes.
                if (this._BoarderStyle != value)
                {
                    this._BoarderStyle = value;

                    // Before the handle exists, or while hidden, no invalidate is needed, because
                    // the next paint reads the field anyway.
                    if (this.IsHandleCreated && !this.IsDisposed && this.Visible)
                        this.Invalidate();
                }
            }
        }

        /// <summary>
        /// 境界線の色。
        /// </summary>
        [DefaultValue(typeof(Color), "Black")]
        public Color BorderColor
        {
            get { return this._BorderColor; }
            set
            {
                // Unlike BorderStyle, this setter requests a repaint even when the color is
                // unchanged.
                this._BorderColor = value;

                if (this.IsHandleCreated && !this.IsDisposed && this.Visible)
                    this.Invalidate();
            }
        }

        /// <summary>
        /// 背景色。
        /// </summary>
        public new Color BackColor
        {
            // This hides Control.BackColor: the value only feeds the polygon fill, and
            // base.BackColor keeps the Transparent value set in the constructor.
            get { return this._backColor; }
            set
            {
                this._backColor = value;

                if (this.IsHandleCreated && !this.IsDisposed && this.Visible)
                    this.Invalidate();
            }
        }

        #endregion


        #region private実装

        /// <summary>
        /// Returns the outline of rect as nine points, going clockwise from the top edge, with
        /// every corner cut by bevel pixels and the last point repeating the first. For rect
        /// (1,1,98,48) and bevel 2 the points are (3,1), (97,1), (99,3), (99,47), (97,49), (3,49),
        /// (1,47), (1,3), (3,1). With bevel 0 each corner appears twice, which gives a plain
        /// rectangle.
        /// </summary>
        private static Point[] getBevelPath(Rectangle rect, int bevel)
        {
            return new Point[]
            {
                new Point(rect.X + bevel, rect.Y),
                new Point(rect.X + rect.Width - bevel, rect.Y),
                new Point(rect.X + rect.Width, rect.Y + bevel),
                new Point(rect.X + rect.Width, rect.Y + rect.Height - bevel),
                new Point(rect.X + rect.Width - bevel, rect.Y + rect.Height),
                new Point(rect.X + bevel, rect.Y + rect.Height),
                new Point(rect.X, rect.Y + rect.Height - bevel),
                new Point(rect.X, rect.Y + bevel),
                new Point(rect.X + bevel, rect.Y)
            };
        }

        #endregion


        /// <summary>
        /// The shape is painted as part of the background, so child controls and OnPaint draw on
        /// top of it.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);

            Brush b = null;
            Pen p = null;

            try
            {
                b = new SolidBrush(this.BackColor);
                p = new Pen(this.BorderColor);

                e.Graphics.SmoothingMode = SmoothingMode.HighQuality;

                Rectangle rect = this.ClientRectangle;

                // Shrinks the area by one pixel on each side so the outline's right and bottom
                // edges, drawn at X+Width and Y+Height, land on the last visible pixel. A 100x50
                // client area gives (1,1,98,48), whose right edge is at 99.
                rect.Inflate(-1, -1);
                // Only RoundRect cuts the corners; Rect and None both use bevel 0.
                Point[] pts = getBevelPath(rect, this._BoarderStyle == BorderRoundStyle.RoundRect ? 2 : 0);

                e.Graphics.FillPolygon(b, pts);
                // The None style still fills the polygon; it only skips the outline.
                if (this._BoarderStyle != BorderRoundStyle.None)
                    e.Graphics.DrawPolygon(p, pts);

            }
            finally
            {
                // The finally block releases the GDI brush and pen even when drawing throws.
                if (b != null)
                {
                    b.Dispose();
                    b = null;
                }

                if (p != null)
                {
                    p.Dispose();
                    p = null;
                }
            }
        }

    }
}
