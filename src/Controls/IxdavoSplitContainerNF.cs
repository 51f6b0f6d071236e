using System.ComponentModel;
using System.Windows.Forms;

namespace Zalnodor.Controls
{
    /// <summary>
    /// フォーカスを取らない（分割線にフォーカス枠を描かない）SplitContainer。
    /// DrawBackground が false のときは背景を描かない。
    /// </summary>
    public class IxdavoSplitContainerNF : SplitContainer
    {
        private bool _drawBackground = true;

        public IxdavoSplitContainerNF()
        {
            SetStyle(ControlStyles.Selectable, false);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        }

        [DefaultValue(true)]
        public bool DrawBackground
        {
            get { return _drawBackground; }
            set { _drawBackground = value; Invalidate(); }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (_drawBackground)
            {
                base.OnPaintBackground(e);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // 分割線のドラッグ後にフォーカスを残さない
            if (Parent != null)
            {
                Parent.Focus();
            }
        }
    }
}
