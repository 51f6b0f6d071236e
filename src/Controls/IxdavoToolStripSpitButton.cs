using System.Drawing;
using System.Windows.Forms;

namespace Zalnodor.Controls
{
    /// <summary>
    /// 状態ごとのボタン画像を持つ ToolStripSplitButton。画像は IxdavoToolStripRenderer が描く。
    /// </summary>
    public class IxdavoToolStripSpitButton : ToolStripSplitButton
    {
        private Image _normal, _pressed, _hover, _inactive;

        public Image NormalButtonImage { get { return _normal; } set { _normal = value; } }
        public Image PressedButtonImage { get { return _pressed; } set { _pressed = value; } }
        public Image HoverButtonImage { get { return _hover; } set { _hover = value; } }
        public Image InactiveButtonImage { get { return _inactive; } set { _inactive = value; } }
    }
}
