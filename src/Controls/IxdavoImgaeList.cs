using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace Zalnodor.Controls
{
    /// <summary>
    /// 名前付きアイコン画像の一覧（フォームのコンポーネントとして持つ）
    /// </summary>
    public class IxdavoImgaeList : Component
    {
        private List<IxdavoImgaeListItem> _items = new List<IxdavoImgaeListItem>();

        public IxdavoImgaeList()
        {
        }

        public IxdavoImgaeList(IContainer container)
        {
            container.Add(this);
        }

        [Browsable(false)]
        public List<IxdavoImgaeListItem> Items
        {
            get { return _items; }
            set { _items = value ?? new List<IxdavoImgaeListItem>(); }
        }
    }

    /// <summary>
    /// IxdavoImgaeList の項目
    /// </summary>
    public class IxdavoImgaeListItem
    {
        private string _name;
        private Image _iconImage;

        public IxdavoImgaeListItem(string name, Image iconImage)
        {
            _name = name;
            _iconImage = iconImage;
        }

        public string Name
        {
            get { return _name; }
        }

        public Image IconImage
        {
            get { return _iconImage; }
        }
    }
}
