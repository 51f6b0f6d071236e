/*
 * Shows a combo box whose entries each carry a display text, a bound value and an optional image
 * drawn left of the text. Callers queue entries with AddItem, then call SetDataSource to bind the
 * queued list. OnDrawItem reads that same list by row index, so the bound rows and itemInfoList
 * must stay in step. ClearItem unbinds and empties both before a new round of AddItem calls.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace Zalnodor.Controls
{
  public partial class IxdavoIconComboBox : ComboBox
  {
    /// <summary>
    /// コンボボックスのItemに紐付ける情報
    /// </summary>
    public class IconComboBoxItemInfo
    {
      /// <summary>
      /// 表示名
      /// </summary>
      private string _displayText;

      /// <summary>
      /// 紐付ける値
      /// </summary>
      private object _value;

      /// <summary>
      /// アイコン画像
      /// </summary>
      private Image _icon;

      /// <summary>
      /// Holds one entry whose fields are fixed at construction; icon may be null, and then only
      /// the text is drawn.
      /// </summary>
      public IconComboBoxItemInfo(string displayText, object value, Image icon)
      {
        _displayText = displayText;
        _value = value;
        _icon = icon;
      }

      #region publicプロパティ

      public string DisplayText { get { return _displayText; } }
      public object Value { get { return _value; } }
      public Image Icon { get { return _icon; } }

      #endregion
    }

    /// <summary>
    /// Serves both as the bound DataSource and as the per-row lookup in OnDrawItem; entries added
    /// by AddItem show up once SetDataSource binds the list again.
    /// </summary>
    private List<IconComboBoxItemInfo> itemInfoList = new List<IconComboBoxItemInfo>();

    /// <summary>
    /// コンストラクタです。
    /// </summary>
    public IxdavoIconComboBox()
    {
      this.InitializeComponent();
    }

    /// <summary>
    /// 描画されていない部分の描画依頼
    /// </summary>
    /// <param name="e"></param>
    protected override void OnDrawItem(DrawItemEventArgs e)
    {
      base.OnDrawItem(e);

      // Index is -1 when there is no item to draw, so there is nothing to look up in itemInfoList.
      if (e.Index < 0)
        return;

      e.DrawBackground();

      // The icon box is square with side ItemHeight - 2; for ItemHeight 18 it is 16, and the text
      // rectangle starts at X + 18.
      int iconWidth = this.ItemHeight - 2;

      System.Drawing.Brush brush = null;
      if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
        brush = new SolidBrush(Color.White);
      else
        brush = new SolidBrush(this.ForeColor);

      IconComboBoxItemInfo itemInfo = itemInfoList[e.Index];

      System.Drawing.StringFormat format = new System.Drawing.StringFormat();
      format.Alignment = StringAlignment.Near;
      format.LineAlignment = StringAlignment.Center;
      System.Drawing.Rectangle rect = new System.Drawing.Rectangle(e.Bounds.X + iconWidth + 2, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);
      e.Graphics.DrawString(itemInfo.DisplayText, this.Font, brush, rect, format);

      if (itemInfo.Icon != null)
      {
        System.Drawing.Rectangle drawRect = Rectangle.Empty;
        // A non-square icon is scaled so its longer side fits iconWidth and is centred on the
        // other axis: for ItemHeight 18 and a 32x16 image, resize is 0.5, the height becomes 8 and
        // padding is 8, so it lands at Y + 5 with size 14x6. A square icon fills 14x14 at (X + 1,
        // Y + 1).
        if (itemInfo.Icon.Width != itemInfo.Icon.Height)
        {
          int padding = iconWidth / 2;
          if (itemInfo.Icon.Width > itemInfo.Icon.Height)
          {
            // X軸の方が大きい場合
            float resize = (float)iconWidth / (float)itemInfo.Icon.Width;
            int drawIconHeight = (int)(itemInfo.Icon.Height * resize);
            drawRect = new Rectangle(e.Bounds.X + 1,
                  e.Bounds.Y + 1 + padding - drawIconHeight / 2,
                  iconWidth - 2, drawIconHeight - 2);
          }
          else
          {
            // Y軸の方が大きい場合
            float resize = (float)iconWidth / (float)itemInfo.Icon.Height;
            int drawIconWidth = (int)(itemInfo.Icon.Width * resize);
            drawRect = new Rectangle(e.Bounds.X + 1 + padding - drawIconWidth / 2,
                  e.Bounds.Y + 1, drawIconWidth - 2, iconWidth - 2);
          }
        }
        else
        {
          drawRect = new Rectangle(e.Bounds.X + 1, e.Bounds.Y + 1,
                iconWidth - 2, iconWidth - 2);
        }
        e.Graphics.DrawImage(itemInfo.Icon, drawRect);
      }

      brush.Dispose();

      e.DrawFocusRectangle();
    }

    /// <summary>
    /// 項目を追加する
    /// </summary>
    /// <param name="displayText"></param>
    /// <param name="value"></param>
    /// <param name="icon"></param>
    public void AddItem(string displayText, object value, Image icon)
    {
      IconComboBoxItemInfo itemInfo = new IconComboBoxItemInfo(displayText, value, icon);
      itemInfoList.Add(itemInfo);
    }

    /// <summary>
    /// 項目をクリアする
    /// </summary>
    public void ClearItem()
    {
      // DataSource is cleared first because the Items collection cannot be changed while the
      // control is data-bound.
      this.DataSource = null;
      this.Items.Clear();
      this.itemInfoList.Clear();
    }

    /// <summary>
    /// 項目を設定する
    /// </summary>
    public void SetDataSource()
    {
      // The members are set before DataSource so that bound rows show DisplayText and report Value
      // as the selected value.
      this.DisplayMember = "DisplayText";
      this.ValueMember = "Value";
      this.DataSource = this.itemInfoList;
    }
  }
}
