using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Zalnodor.Controls
{
    /// <summary>
    /// 全体をオーナー描画するツリー。選択ノードとマウスの下のノードをグラデーションで塗り、
    /// +/- を画像で、アイコンをノードの画像または IconImageList の番号で描く。
    /// </summary>
    public class IxdavoBasicTreeView : TreeView
    {
        private const int IconSize = 16;
        private const int IconMargin = 3;

        private Color _hotStart = Color.White, _hotEnd = Color.White;
        private Color _activeStart = SystemColors.Highlight, _activeEnd = SystemColors.Highlight;
        private Color _deactiveStart = SystemColors.InactiveCaption, _deactiveEnd = SystemColors.InactiveCaption;
        private LinearGradientMode _hotMode = LinearGradientMode.Horizontal;
        private LinearGradientMode _activeMode = LinearGradientMode.Horizontal;
        private LinearGradientMode _deactiveMode = LinearGradientMode.Horizontal;
        private IxdavoImgaeList _iconImageList;
        private Image _imageMinus, _imagePlus;
        private bool _useDragImage = false;
        private TreeNode _hotNode = null;

        public IxdavoBasicTreeView()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.DrawMode = TreeViewDrawMode.OwnerDrawAll;
            // アイコン分の場所をツリー側に確保させる（描画は DrawNode で行う）
            ImageList space = new ImageList();
            space.ImageSize = new Size(IconSize, IconSize);
            space.Images.Add(new Bitmap(IconSize, IconSize));
            this.ImageList = space;
        }

        #region プロパティ

        public Color HotColorStart { get { return _hotStart; } set { _hotStart = value; } }
        public Color HotColorEnd { get { return _hotEnd; } set { _hotEnd = value; } }
        public LinearGradientMode HotGradMode { get { return _hotMode; } set { _hotMode = value; } }
        public Color SelectionActiveColorStart { get { return _activeStart; } set { _activeStart = value; } }
        public Color SelectionActiveColorEnd { get { return _activeEnd; } set { _activeEnd = value; } }
        public LinearGradientMode SelectionActiveGradMode { get { return _activeMode; } set { _activeMode = value; } }
        public Color SelectionDeactiveColorStart { get { return _deactiveStart; } set { _deactiveStart = value; } }
        public Color SelectionDeactiveColorEnd { get { return _deactiveEnd; } set { _deactiveEnd = value; } }
        public LinearGradientMode SelectionDeactiveGradMode { get { return _deactiveMode; } set { _deactiveMode = value; } }

        /// <summary>ノードの IconIndex が指すアイコン一覧</summary>
        public IxdavoImgaeList IconImageList
        {
            get { return _iconImageList; }
            set { _iconImageList = value; Invalidate(); }
        }

        public Image ImageMinus { get { return _imageMinus; } set { _imageMinus = value; Invalidate(); } }
        public Image ImagePlus { get { return _imagePlus; } set { _imagePlus = value; Invalidate(); } }

        /// <summary>ドラッグ中にドラッグイメージを表示するか</summary>
        [DefaultValue(false)]
        public bool UseDragImage
        {
            get { return _useDragImage; }
            set { _useDragImage = value; }
        }

        #endregion

        /// <summary>ノードのアイコン（ノード自身の画像、なければ IconImageList の番号）</summary>
        protected Image GetNodeIcon(TreeNode node)
        {
            Image image = null;
            int index = -1;
            IxdavoBasicTreeNode basic = node as IxdavoBasicTreeNode;
            IxdavoBasicTreeViewNodeTag tag = node.Tag as IxdavoBasicTreeViewNodeTag;
            if (basic != null)
            {
                image = basic.IconImage;
                index = basic.IconIndex;
            }
            if (image == null && tag != null)
            {
                image = tag.IconImage;
                if (index < 0)
                {
                    index = tag.IconIndex;
                }
            }
            if (image == null && _iconImageList != null && index >= 0 && index < _iconImageList.Items.Count)
            {
                image = _iconImageList.Items[index].IconImage;
            }
            return image;
        }

        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            TreeNode node = e.Node;
            Rectangle bounds = node.Bounds;
            if (bounds.IsEmpty)
            {
                return;
            }
            Graphics g = e.Graphics;
            Rectangle row = new Rectangle(0, bounds.Top, ClientSize.Width, bounds.Height);
            bool selected = (node == SelectedNode);
            bool focused = Focused;

            using (Brush back = new SolidBrush(BackColor))
            {
                g.FillRectangle(back, row);
            }
            if (selected)
            {
                FillGradient(g, row, focused ? _activeStart : _deactiveStart, focused ? _activeEnd : _deactiveEnd, focused ? _activeMode : _deactiveMode);
            }
            else if (node == _hotNode)
            {
                FillGradient(g, row, _hotStart, _hotEnd, _hotMode);
            }

            // アイコン（ImageList が確保した場所）
            int iconLeft = bounds.Left - IconSize - IconMargin;
            Image icon = GetNodeIcon(node);
            if (icon != null)
            {
                g.DrawImage(icon, iconLeft, bounds.Top + (bounds.Height - IconSize) / 2, IconSize, IconSize);
            }

            // +/-（アイコンの左、インデント1つ分の場所）
            if (node.Nodes.Count > 0)
            {
                Image glyph = node.IsExpanded ? _imageMinus : _imagePlus;
                int glyphCenter = iconLeft - Indent / 2;
                if (glyph != null)
                {
                    g.DrawImage(glyph, glyphCenter - glyph.Width / 2, bounds.Top + (bounds.Height - glyph.Height) / 2, glyph.Width, glyph.Height);
                }
                else
                {
                    Rectangle box = new Rectangle(glyphCenter - 4, bounds.Top + bounds.Height / 2 - 4, 8, 8);
                    g.DrawRectangle(SystemPens.ControlDark, box);
                    g.DrawLine(SystemPens.ControlText, box.Left + 2, box.Top + 4, box.Right - 2, box.Top + 4);
                    if (!node.IsExpanded)
                    {
                        g.DrawLine(SystemPens.ControlText, box.Left + 4, box.Top + 2, box.Left + 4, box.Bottom - 2);
                    }
                }
            }

            Color textColor = (selected && focused) ? SystemColors.HighlightText : (node.ForeColor.IsEmpty ? ForeColor : node.ForeColor);
            Rectangle textRect = new Rectangle(bounds.Left, bounds.Top, Math.Max(bounds.Width, ClientSize.Width - bounds.Left), bounds.Height);
            TextRenderer.DrawText(g, node.Text, node.NodeFont ?? Font, textRect, textColor,
                TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
            base.OnDrawNode(e);
        }

        private static void FillGradient(Graphics g, Rectangle rect, Color start, Color end, LinearGradientMode mode)
        {
            if (rect.Width <= 0 || rect.Height <= 0)
            {
                return;
            }
            using (LinearGradientBrush br = new LinearGradientBrush(rect, start, end, mode))
            {
                g.FillRectangle(br, rect);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            TreeNode hot = GetNodeAt(e.Location);
            if (hot != _hotNode)
            {
                _hotNode = hot;
                Invalidate();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (_hotNode != null)
            {
                _hotNode = null;
                Invalidate();
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }
    }
}
