/*
 * Holds shared painting code: PaintBevelPanel fills a rectangle with the system control colour,
 * then draws nested one-pixel rings, raised ones outside and sunken ones inside.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Zalnodor.Common
{
    /// <summary>
    /// コントロール描画の共通処理
    /// </summary>
    public static class ControlPaintFunctions
    {
        /// <summary>
        /// 立体枠付きパネルの背景を描画します。
        /// </summary>
        /// <param name="rect">描画範囲</param>
        /// <param name="g">描画先</param>
        /// <param name="outerWidth">外側（浮き出し）の枠の幅</param>
        /// <param name="innerWidth">内側（くぼみ）の枠の幅</param>
        public static void PaintBevelPanel(Rectangle rect, Graphics g, int outerWidth, int innerWidth)
        {
            // An empty or negative-sized rectangle paints nothing at all.
            if (rect.Width <= 0 || rect.Height <= 0)
            {
                return;
            }
            using (Brush back = new SolidBrush(SystemColors.Control))
            {
                g.FillRectangle(back, rect);
            }
            // Rectangle is a struct, so shrinking r leaves rect unchanged.
            Rectangle r = rect;
            // Each pass draws one ring and shrinks r by one pixel on every side, and both loops
            // stop early once the width or height is 1 or less. For a 200x88 rectangle with both
            // widths 1, the raised ring is drawn at 200x88 and the sunken one at (1,1) with size
            // 198x86.
            for (int i = 0; i < outerWidth && r.Width > 1 && r.Height > 1; i++)
            {
                ControlPaint.DrawBorder3D(g, r, Border3DStyle.RaisedInner);
                r.Inflate(-1, -1);
            }
            for (int i = 0; i < innerWidth && r.Width > 1 && r.Height > 1; i++)
            {
                ControlPaint.DrawBorder3D(g, r, Border3DStyle.SunkenOuter);
                r.Inflate(-1, -1);
            }
        }
    }
}
