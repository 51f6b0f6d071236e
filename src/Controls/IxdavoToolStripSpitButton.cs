using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zalnodor.Controls
{
    /// <summary>
    /// 状態ごとのボタン画像を持つ ToolStripSplitButton。画像は IxdavoToolStripRenderer が描く。
    /// </summary>
    public class IxdavoToolStripSpitButton : ToolStripSplitButton
    {
        /// <summary>
        /// 通常ボタンに表示させる画像
        /// </summary>
        private Image _buttonNormalImage = null;
        /// <summary>
        /// 押下ボタンに表示させる画像
        /// </summary>
        private Image _buttonPressedImage = null;
        /// <summary>
        /// Hoverボタンに表示させる画像
        /// </summary>
        private Image _buttonHoverImage = null;
        /// <summary>
        /// 非選択状態ボタンに表示させる画像
        /// </summary>
        private Image _buttonInactiveImage = null;

        /// <summary>
        /// 通常ボタンに表示させる画像を取得/設定します。
        /// </summary>
        [Category("ボタンイメージ設定")]
        [Description("通常ボタンイメージを指定します。")]
        public Image NormalButtonImage
        {
            get { return _buttonNormalImage; }
            set
            {
                _buttonNormalImage = value;
            }
        }

        /// <summary>
        /// 押下ボタンに表示させる画像を取得/設定します。
        /// </summary>
        [Category("ボタンイメージ設定")]
        [Description("押下ボタンイメージを指定します。")]
        public Image PressedButtonImage
        {
            get { return _buttonPressedImage; }
            set
            {
                _buttonPressedImage = value;
            }
        }

        /// <summary>
        /// Hoverボタンに表示させる画像を取得/設定します。
        /// </summary>
        [Category("ボタンイメージ設定")]
        [Description("Hoverボタンイメージを指定します。")]
        public Image HoverButtonImage
        {
            get { return _buttonHoverImage; }
            set
            {
                _buttonHoverImage = value;
            }
        }

        /// <summary>
        /// 非選択状態ボタンに表示させる画像を取得/設定します。
        /// </summary>
        [Category("ボタンイメージ設定")]
        [Description("Inactiveボタンイメージを指定します。")]
        public Image InactiveButtonImage
        {
            get { return _buttonInactiveImage; }
            set
            {
                _buttonInactiveImage = value;
            }
        }
    }
}
