using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Zalnodor.Controls
{
    /// <summary>
    /// 選択行をグラデーションで描き、列ヘッダを枠線とソート画像で描く DataGridView。
    /// </summary>
    public class IxdavoBasicDataGridView : DataGridView
    {
        private Color _activeStart = SystemColors.Highlight, _activeEnd = SystemColors.Highlight;
        private Color _deactiveStart = SystemColors.InactiveCaption, _deactiveEnd = SystemColors.InactiveCaption;
        private LinearGradientMode _activeMode = LinearGradientMode.Horizontal;
        private LinearGradientMode _deactiveMode = LinearGradientMode.Horizontal;
        private Color _columnGridColor = SystemColors.ControlDark;
        private Image _sortAscending, _sortDescending;
        private bool _hideSelection = false;

        public Color SelectionActiveColorStart { get { return _activeStart; } set { _activeStart = value; } }
        public Color SelectionActiveColorEnd { get { return _activeEnd; } set { _activeEnd = value; } }
        public LinearGradientMode SelectionActiveGradMode { get { return _activeMode; } set { _activeMode = value; } }
        public Color SelectionDeactiveColorStart { get { return _deactiveStart; } set { _deactiveStart = value; } }
        public Color SelectionDeactiveColorEnd { get { return _deactiveEnd; } set { _deactiveEnd = value; } }
        public LinearGradientMode SelectionDeactiveGradMode { get { return _deactiveMode; } set { _deactiveMode = value; } }

        /// <summary>列ヘッダの枠線の色</summary>
        public Color ColumnGridColor { get { return _columnGridColor; } set { _columnGridColor = value; } }
        public Image SortImageAscending { get { return _sortAscending; } set { _sortAscending = value; } }
        public Image SortImageDescending { get { return _sortDescending; } set { _sortDescending = value; } }

        /// <summary>フォーカスがないとき選択行を強調しない</summary>
        [DefaultValue(false)]
        public bool HideSelection
        {
            get { return _hideSelection; }
            set { _hideSelection = value; Invalidate(); }
        }

        protected override void OnGotFocus(System.EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(System.EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        /// <summary>
        /// The width of the visible columns. Mono's Columns.GetColumnsWidth always answers 0, which
        /// leaves the selection gradient with no width.
        /// </summary>
        internal static int GetVisibleColumnsWidth(DataGridView grid)
        {
            int width = 0;
            foreach (DataGridViewColumn column in grid.Columns)
            {
                if (column.Visible)
                {
                    width += column.Width;
                }
            }
            return width;
        }

        protected override void OnRowPrePaint(DataGridViewRowPrePaintEventArgs e)
        {
            e.PaintParts &= ~DataGridViewPaintParts.Focus;
            if (e.RowIndex >= 0 && Rows[e.RowIndex].Selected)
            {
                e.PaintParts &= ~(DataGridViewPaintParts.Background | DataGridViewPaintParts.SelectionBackground);
                Rectangle rect = new Rectangle(e.RowBounds.Left + 1, e.RowBounds.Top,
                    GetVisibleColumnsWidth(this) - HorizontalScrollingOffset, e.RowBounds.Height);
                if (rect.Width > 0 && rect.Height > 0)
                {
                    if (Focused)
                    {
                        using (LinearGradientBrush br = new LinearGradientBrush(rect, _activeStart, _activeEnd, _activeMode))
                        {
                            e.Graphics.FillRectangle(br, rect);
                        }
                    }
                    else if (_hideSelection)
                    {
                        using (Brush br = new SolidBrush(DefaultCellStyle.BackColor))
                        {
                            e.Graphics.FillRectangle(br, rect);
                        }
                    }
                    else
                    {
                        using (LinearGradientBrush br = new LinearGradientBrush(rect, _deactiveStart, _deactiveEnd, _deactiveMode))
                        {
                            e.Graphics.FillRectangle(br, rect);
                        }
                    }
                }
            }
            base.OnRowPrePaint(e);
        }

        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            base.OnCellPainting(e);
            if (e.Handled || e.ColumnIndex < 0)
            {
                return;
            }
            if (e.RowIndex < 0)
            {
                // 列ヘッダ：背景、文字、ソート画像、枠
                e.Handled = true;
                Image arrow = null;
                switch (Columns[e.ColumnIndex].HeaderCell.SortGlyphDirection)
                {
                    case SortOrder.Ascending: arrow = _sortAscending; break;
                    case SortOrder.Descending: arrow = _sortDescending; break;
                }
                using (Brush back = new SolidBrush(e.CellStyle.BackColor))
                {
                    e.Graphics.FillRectangle(back, e.CellBounds);
                }
                int arrowWidth = (arrow != null) ? arrow.Width : 0;
                Rectangle textRect = new Rectangle(e.CellBounds.X + 6, e.CellBounds.Y, e.CellBounds.Width - 10 - arrowWidth, e.CellBounds.Height - 1);
                TextRenderer.DrawText(e.Graphics, (e.Value ?? string.Empty).ToString(), e.CellStyle.Font, textRect, e.CellStyle.ForeColor,
                    TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping);
                if (arrow != null)
                {
                    e.Graphics.DrawImage(arrow, e.CellBounds.Right - 3 - arrow.Width, e.CellBounds.Top + (e.CellBounds.Height - arrow.Height) / 2, arrow.Width, arrow.Height);
                }
                using (Pen pen = new Pen(_columnGridColor))
                {
                    e.Graphics.DrawRectangle(pen, e.CellBounds.X, e.CellBounds.Y, e.CellBounds.Width - 1, e.CellBounds.Height - 2);
                }
            }
            else if (Rows[e.RowIndex].Selected)
            {
                // 選択行はグラデーションを残すため背景を描かない。文字と画像のセルだけ中身も自前で描く
                e.Handled = true;
                bool own = e.FormattedValue is string || e.FormattedValue is Image;
                DataGridViewPaintParts parts = DataGridViewPaintParts.All & ~(DataGridViewPaintParts.Background | DataGridViewPaintParts.SelectionBackground | DataGridViewPaintParts.Focus);
                if (own)
                {
                    parts &= ~DataGridViewPaintParts.ContentForeground;
                }
                e.Paint(e.CellBounds, parts);
                if (!own)
                {
                    return;
                }
                if (e.FormattedValue is Image)
                {
                    Image image = (Image)e.FormattedValue;
                    e.Graphics.DrawImage(image, e.CellBounds.X + (e.CellBounds.Width - image.Width) / 2, e.CellBounds.Y + (e.CellBounds.Height - image.Height) / 2, image.Width, image.Height);
                }
                else if (e.FormattedValue != null)
                {
                    Color fore = Focused ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor;
                    TextRenderer.DrawText(e.Graphics, e.FormattedValue.ToString(), e.CellStyle.Font, e.CellBounds, fore,
                        TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping);
                }
            }
        }
    }
}
