using System.Drawing;
using System.Windows.Forms;

namespace Zalnodor.Controls
{
    /// <summary>
    /// IxdavoBasicTreeView が描画するノード。アイコンはツリーの IconImageList の番号か、
    /// ノード自身が持つ画像のどちらか。
    /// </summary>
    public class IxdavoBasicTreeNode : TreeNode
    {
        private int _iconIndex = -1;
        private Image _iconImage = null;

        public IxdavoBasicTreeNode(int iconIndex)
        {
            _iconIndex = iconIndex;
        }

        public IxdavoBasicTreeNode(Image iconImage)
        {
            _iconImage = iconImage;
        }

        /// <summary>IconImageList の番号（負の値はアイコンなし）</summary>
        public int IconIndex
        {
            get { return _iconIndex; }
            set { _iconIndex = value; }
        }

        /// <summary>ノード自身のアイコン。設定されていれば IconIndex より優先する。</summary>
        public Image IconImage
        {
            get { return _iconImage; }
            set { _iconImage = value; }
        }
    }

    /// <summary>
    /// ノードの Tag に載せるアイコン情報
    /// </summary>
    public class IxdavoBasicTreeViewNodeTag
    {
        private int _iconIndex = -1;
        private Image _iconImage = null;

        public IxdavoBasicTreeViewNodeTag()
        {
        }

        public IxdavoBasicTreeViewNodeTag(int iconIndex)
        {
            _iconIndex = iconIndex;
        }

        public IxdavoBasicTreeViewNodeTag(Image iconImage)
        {
            _iconImage = iconImage;
        }

        public int IconIndex
        {
            get { return _iconIndex; }
            set { _iconIndex = value; }
        }

        public Image IconImage
        {
            get { return _iconImage; }
        }
    }
}
