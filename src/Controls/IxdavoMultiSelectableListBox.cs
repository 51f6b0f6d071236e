/*
 * Shows an owner-drawn multi-select list in which row 0 is a special "all" entry that cannot be
 * selected together with other rows. OnSelectedIndexChanged enforces this: an empty selection
 * falls back to row 0, and a mix that includes row 0 collapses to one side. Internal selection
 * changes set _preventSelectedIndexChanedEvent, so ValidSelectedIndexChanged fires only for
 * settled, user-visible changes. The mouse handlers arm a drag when the press lands well inside an
 * already-selected row, and raise ItemDrag once the pointer leaves the system drag rectangle.
 * Drawing uses gradient highlights that differ by focus, and an optional per-state icon supplied
 * by a caller delegate.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Zalnodor.Controls
{
	public partial class IxdavoMultiSelectableListBox : ListBox
	{
    /// <summary>
    /// When false, ValidSelectedIndexChanged is not raised, but the selection rules in
    /// OnSelectedIndexChanged still run.
    /// </summary>
    bool _allowSelectedEventNotify = true;

    #region イベント
    public delegate void IxdavoListBoxItemDrag(object sender, IxdavoListBoxDragEventArgs e);
    public event IxdavoListBoxItemDrag ItemDrag;
    public event EventHandler ValidSelectedIndexChanged;
    #endregion イベント

    #region デリゲート
    /// <summary>
    /// Called while drawing, with the row's State as its argument; a null result simply draws no
    /// icon.
    /// </summary>
    public delegate Image GetIconImageDelegate(int iconIndex);
    public GetIconImageDelegate getIconImageMethod;
    #endregion
		private System.ComponentModel.IContainer components;

		public IxdavoMultiSelectableListBox()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

    /// <summary>
    /// Stores the text that ClearItems puts in row 0, the state GetState returns for unknown names,
    /// and the icon callback. Call it before ClearItems so row 0 gets its text.
    /// </summary>
    public void Initialize(string allSelection, int allSelectionState, GetIconImageDelegate getIconImageDelegate)
    {
      _allSelectionString = allSelection;
      _allSelectionState = allSelectionState;
      getIconImageMethod = getIconImageDelegate;
    }


    #region プロパティ
    public bool AllowSelectedEventNotify
    {
      get { return _allowSelectedEventNotify; }
      set { _allowSelectedEventNotify = value; }
    }
    #endregion

    #region 公開メソッド
    /// <summary>
    /// Appends a row and returns its index. Every row must be an
    /// IxdavoMultiSelectableListBoxItemData, because lookup and drawing cast each item to that
    /// type.
    /// </summary>
    public int AddItem(string text, int state)
    {
      IxdavoMultiSelectableListBoxItemData listData = new IxdavoMultiSelectableListBoxItemData(text, state);

      return Items.Add(listData);
    }


    /// <summary>アイテムの状態を更新した結果を通知します。
    /// ・アイテムが見つかり状態を変更した場合：true
    /// ・それ以外の場合：false
    /// </summary>
    public bool SetState(string text, int state)
    {
      // Only the changed row's rectangle is invalidated. The result is false both when no row
      // matches and when the state is already equal.
      IxdavoMultiSelectableListBoxItemData itemData;
      int index = GetItemData(text, out itemData);

      if ((itemData != null) && (itemData.State != state))
      {
        itemData.State = state;

        Rectangle drawRect = this.GetItemRectangle(index);

        this.Invalidate(drawRect);

        return true;
      }

      return false;
    }

    public int GetState(string text, int state)
    {
      IxdavoMultiSelectableListBoxItemData itemData;
      int index = GetItemData(text, out itemData);
      if (index > -1)
      {
        return itemData.State;
      }

      // Names with no matching row report the fallback state given to Initialize.
      return _allSelectionState;
    }

    public bool ContainsText(string text)
    {
      IxdavoMultiSelectableListBoxItemData itemData;
      GetItemData(text, out itemData);

      if (itemData != null)
      {
        return true;
      }
      return false;
    }

    public bool AllowContextMenu
    {
      get
      {
        // The context menu is refused only when the sole selected row is the "all" row 0.
        if ((this.SelectedIndices.Count == 1) && (this.SelectedIndices[0] == 0))
        {
          return false;
        }
        return true;
      }
    }

    #endregion 公開メソッド

    #region 非公開メソッド

    /// <summary>アイテム名（大文字小文字を区別しない）でアイテムを検索する処理です。
    /// ・見つかった場合：そのインデックス
    /// ・見つからなかった場合：-1
    /// </summary>
    private int GetItemData(string text, out IxdavoMultiSelectableListBoxItemData itemData)
    {
      // 絶対に見つからないはずの値で初期化
      int retIndex = -1;

      // A linear scan comparing lower-cased texts that returns the first match. For example,
      // looking up "ABC" finds a row named "abc" and sets itemData to it; with no match itemData
      // stays null and the result is -1.
      int length = this.Items.Count;
      IxdavoMultiSelectableListBoxItemData tmpData = null;
      itemData = tmpData;

      for (int i = 0; i < length; i++)
      {
        tmpData = (IxdavoMultiSelectableListBoxItemData)Items[i];

        if (tmpData.Text.ToLower() == text.ToLower())
        {
          itemData = tmpData;
          return i;
        }
      }

      return retIndex;
    }
    #endregion 非公開メソッド

    protected override void OnDrawItem(DrawItemEventArgs e)
    {
      // This bounds check skips draw requests for indexes that no longer exist.
      if ((e.Index >= 0) && (e.Index < Items.Count))
      {
        Brush brush;
        Color foreColor = Color.Black;

        if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
        {
          if (this.Focused == true)
          {
            brush = new LinearGradientBrush(e.Bounds, SelectionActiveColorStart, 
              SelectionActiveColorEnd, SelectionActiveGradMode);
            foreColor = Color.White;
          }
          else
          {
            brush = new LinearGradientBrush(e.Bounds, SelectionDeactiveColorStart, 
              SelectionDeactiveColorEnd, SelectionDeactiveGradMode);
          }
        }
        else
        {
          // An unselected row uses the same start and end colour, so the fill is effectively solid
          // BackColor.
          brush = new LinearGradientBrush(e.Bounds, BackColor, BackColor, LinearGradientMode.Horizontal);
          if (Enabled.Equals(false))
          {
            foreColor = Color.Gray;
          }
        }

        e.Graphics.FillRectangle(brush, e.Bounds);
        brush.Dispose();

        IxdavoMultiSelectableListBoxItemData listData;
        listData = (IxdavoMultiSelectableListBoxItemData)Items[e.Index];
        string text = listData.Text;

        #region 最後の改行を取って文字列を描画する。文字幅を取得する。
        // Every CR and LF is removed, not only a trailing one, so the text stays on one line.
        string drawText = text.Replace("\r", "").Replace("\n", "");

        SizeF size = e.Graphics.MeasureString(drawText, this.Font);

        // The text rectangle is the measured width plus 100, but never narrower than the control.
        // For example, 57.8 becomes 157, and with Width 200 it becomes 200.
        int drawTextWidth = (int)size.Width + 100;

        if (drawTextWidth < this.Width)
        {
          drawTextWidth = this.Width;
        }

        // DrawStartX leaves room for the icon: 20 when images are drawn and 6 when they are not.
        Rectangle rect = new Rectangle(DrawStartX + e.Bounds.Left, e.Bounds.Top, drawTextWidth, e.Bounds.Height);
        TextRenderer.DrawText(e.Graphics, drawText, this.Font, rect, foreColor,
          TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping);
        #endregion

        #region アイテムイメージ描画
        // Drawメソッドの引数になるImageの位置取得
        if (DrawItemImage && getIconImageMethod != null)
        {
          Image image = getIconImageMethod(listData.State);
          if (image != null)
          {
            // The icon is a square 4 px shorter than the row, centred vertically. For a 16 px row
            // the side is 12, padding is 6 and centerY is 8, so it sits at Top + 2, Left + 1.
            int imageDrawingLenth = e.Bounds.Height - 4;
            int padding = imageDrawingLenth >> 1;
            int centerY = e.Bounds.Height >> 1;
            Rectangle r = new Rectangle(
              e.Bounds.Left + 1,
              e.Bounds.Top + centerY - padding,
              imageDrawingLenth,
              imageDrawingLenth);
            e.Graphics.DrawImage(image, r);
          }
        }
        #endregion アイテムイメージ描画
      }
    }

    protected override void OnSelectedIndexChanged(EventArgs e)
    {
      base.OnSelectedIndexChanged(e);

      // The caller's suppression flag is saved and restored around each internal SetSelected call.
      // Those calls re-enter this method, and the nested runs must neither notify nor clear the
      // outer suppression.
      bool preview = _preventSelectedIndexChanedEvent;

      try
      {
        if (SelectedIndices.Count == 0)
        {
          _preventSelectedIndexChanedEvent = true;

          // An empty selection always falls back to the "all" row.
          SetSelected(0, true);

          _preventSelectedIndexChanedEvent = preview;
        }

        if (SelectedIndices.Count == 1)
        {
          // _lastSelectOne remembers which single row was chosen last, to decide below which side
          // of a mixed selection to keep.
          _lastSelectOne = this.SelectedIndex;
        }

        // Row 0 selected together with other rows is resolved by history. If the "all" row was the
        // last single choice, it is dropped: {0} plus a Ctrl-click on 3 becomes {3}. Otherwise
        // everything is cleared, and the nested call's empty-selection branch reselects row 0:
        // {2,3} plus row 0 becomes {0}.
        if (SelectedIndices.Count > 1 && SelectedIndices.Contains(0))
        {
          _preventSelectedIndexChanedEvent = true;

          if (_lastSelectOne == 0)
          {
            SetSelected(0, false);
            // After row 0 is deselected, SelectedIndex is the lowest remaining selected index.
            SetSelected(this.SelectedIndex, true);
            _lastSelectOne = this.SelectedIndex;
          }
          else
          {
            SelectedIndices.Clear();
          }

          _preventSelectedIndexChanedEvent = preview;
        }

        // ValidSelectedIndexChanged is raised only when this call is not itself an internal
        // adjustment and notification is allowed.
        if (_preventSelectedIndexChanedEvent == false &&
           _allowSelectedEventNotify == true)
        {
          if (ValidSelectedIndexChanged != null)
          {
            ValidSelectedIndexChanged(this, e);
          }
        }
      }
      catch (IndexOutOfRangeException)
      {
        //IndexOutOfRangeは発生することもあるので、最初のアイテムを再選択する
        SetSelected(0, true);
      }
    }

    protected override void OnDoubleClick(EventArgs e)
    {
      //ダブルクリックで全選択状態になるのを防ぐ。
      if (((ModifierKeys & Keys.Shift) != Keys.Shift) && ((ModifierKeys & Keys.Control) != Keys.Control))
      {
        base.OnDoubleClick(e);
      }
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      // _mouseButtonLeftDown lets OnMouseUp detect a right-button release while the left button
      // was pressed.
      if (e.Button == MouseButtons.Left)
      {
        _mouseButtonLeftDown = true;
        // マウスダウンポイントのアイテムが選択中のアイテム、かつ同じ場所である場合、
        // アイテムの選択状態を変更してドラッグ操作への準備状態に入る。
        int index = IndexFromPoint(e.Location);

        if (SelectedIndices.Contains(index))
        {
          // A drag is armed only when the press is on an already-selected row and the points 3 px
          // above and below hit the same row, so presses near a row border are ignored.
          // Ctrl-clicks never arm one, because they toggle the selection instead.
          if (index == IndexFromPoint(e.Location.X, e.Location.Y + 3))
          {
            if (index == IndexFromPoint(e.Location.X, e.Location.Y - 3))
            {
              if ((ModifierKeys & Keys.Control) != Keys.Control)
              {
                _mouseDownPoint = e.Location;
              }
            }
          }
        }
      }
      else if (e.Button == MouseButtons.Right)
      {
        int index = IndexFromPoint(e.Location);

        if (index >= 0)
        {
          if (!this.Focused)
          {
            this.Focus();
          }

          // Right-clicking an unselected row makes it the only selection, so the context menu acts
          // on that row.
          if (!SelectedIndices.Contains(index))
          {
            BeginUpdate();

            _preventSelectedIndexChanedEvent = true;

            // 右クリックされたアイテムを追加する
            SelectedIndices.Add(index);
            
            // 余計なアイテムが選択されているときは削除する。
            for (int i = 0; i < SelectedIndices.Count; i++)
            {
              // After a removal the next index shifts into position i, so i is decremented to
              // examine it.
              int selectedIndex = SelectedIndices[i];
              if (selectedIndex != index)
              {
                SelectedIndices.Remove(selectedIndex);
                i--;
              }
            }

            _preventSelectedIndexChanedEvent = false;

            // Selection changes made inside the loop were suppressed, so exactly one change is
            // raised here for the final single-row selection.
            EndUpdate();

            // 選択変更イベントを再発生させる。
            OnSelectedIndexChanged(EventArgs.Empty);
          }
        }

        // ポイントの初期化は行っておくこと
        _mouseDownPoint = Point.Empty;
      }
      else
      {
        // ポイントの初期化は行っておくこと
        _mouseDownPoint = Point.Empty;
      }

      // 基底クラスの処理が必要（ボタンクリックの通知など）
      base.OnMouseDown(e);
    }

    public bool IsBeginDragRegion(Point mouseDownPoint, Point mouseCurrentPosition)
    {
      bool isBeginDrag = false;

      // This builds a DragSize rectangle centred on the press point and returns true once the
      // pointer is outside it. With DragSize 4x4 and a press at (50,30), the rectangle spans x 48
      // to 51, so (52,30) starts a drag.
      Rectangle rect = new Rectangle(
          mouseDownPoint.X - SystemInformation.DragSize.Width / 2,
          mouseDownPoint.Y - SystemInformation.DragSize.Height / 2,
          SystemInformation.DragSize.Width,
          SystemInformation.DragSize.Height);

      if (!rect.Contains(mouseCurrentPosition))
      {
        isBeginDrag = true;
      }

      return isBeginDrag;
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      // Point.Empty marks "no drag armed"; it is reset after notifying so that ItemDrag fires once
      // per press.
      if (e.Button == MouseButtons.Left && _mouseDownPoint != Point.Empty && IsBeginDragRegion(_mouseDownPoint, e.Location))
      {
        // ドラッグ対象アイテムを選択状態にする
        OnSelectedIndexChanged(new System.EventArgs());

        // ドラッグ対象アイテムを通知
        ItemDragEventNotify();

        // ポイントの初期化
        _mouseDownPoint = Point.Empty;
      }

      // 基底クラスの処理が必要
      base.OnMouseMove(e);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      _mouseDownPoint = Point.Empty;

      if (e.Button == MouseButtons.Right && _mouseButtonLeftDown)
      {
        // A right-button release while the left button is down raises the selection logic again.
        OnSelectedIndexChanged(new System.EventArgs());
      }

      _mouseButtonLeftDown = false;

      base.OnMouseUp(e);
    }

    protected override void OnGotFocus(EventArgs e)
    {
      // Selected rows are drawn with the active or inactive gradient and text colour depending on
      // Focused, so a focus change needs a full repaint.
      Refresh();
      base.OnGotFocus(e);
    }

    protected override void OnLostFocus(EventArgs e)
    {
      Refresh();
      base.OnLostFocus(e);
    }

    /// <summary>
    /// ドラッグ対象が更新される際に通知する
    /// </summary>
    private void ItemDragEventNotify()
    {
      if (ItemDrag != null)
      {
        // 選択アイテムを取得する
        IxdavoMultiSelectableListBoxItemData listData = (IxdavoMultiSelectableListBoxItemData)SelectedItem;

        // ドラッグアイテム名を参照
        string itemName = listData.Text;

        // ドラッグ対象が合計の場合はTrue
        bool single = (SelectedIndex == 0) ? true : false;

        // 通知する
        IxdavoListBoxDragEventArgs e = new IxdavoListBoxDragEventArgs(itemName, single);
        ItemDrag(this, e);
      }
    }

    public void ClearItems()
    {
      // Rebuilding the list resets it to just the "all" row, added with state 0, selected, with no
      // ValidSelectedIndexChanged notification.
      _preventSelectedIndexChanedEvent = true;

      Items.Clear();

      AddItem(_allSelectionString, 0);

      SelectedIndices.Clear();

      SelectedIndices.Add(0);

      _preventSelectedIndexChanedEvent = false;
    }

    private string _allSelectionString;

    private bool _preventSelectedIndexChanedEvent;
    private bool _mouseButtonLeftDown;
    private int _lastSelectOne;

    private int _allSelectionState;

    public void SelectAll()
    {
      // This applies unless row 0 is already the only selection; SelectedIndex is -1 when nothing
      // is selected. The clear is silent, and the final SetSelected goes through
      // OnSelectedIndexChanged normally.
      if (this.SelectedIndices.Count > 1 || this.SelectedIndex != 0)
      {
        _preventSelectedIndexChanedEvent = true;
        this.SelectedIndices.Clear();
        _preventSelectedIndexChanedEvent = false;
        this.SetSelected(0, true);
      }
    }

    [Category("項目表示")]
    [Description("X方向の表示開始位置を取得します。")]
    public int DrawStartX
    {
      get { return _drawStartX; }
    }

    [Category("項目表示")]
    [Description("各アイテムのイメージを描画します。")]
    public bool DrawItemImage
    {
      get { return _drawItemImage; }
      set
      {
        // Switching the icon column also moves the text start, through DrawStartX.
        _drawItemImage = value;
        if (_drawItemImage)
        {
          _drawStartX = 20;
        }
        else
        {
          _drawStartX = 6;
        }
        this.Invalidate();
      }
    }

    public string AllSelectionString
    {
      get { return _allSelectionString; }
      set
      {
        // Renames row 0 in place when it exists; a later ClearItems also uses the new text.
        _allSelectionString = value;
        if (0 < this.Items.Count)
        {
          IxdavoMultiSelectableListBoxItemData item = this.Items[0] as IxdavoMultiSelectableListBoxItemData;
          if (item != null)
          {
            item.Text = _allSelectionString;
          }
        }
      }
    }

    [Category("グラデーション表示")]
    [Description("ハイライト表示（非アクティブ）で使用するグラデーションの開始色を指定します。")]
    public Color SelectionDeactiveColorStart
    {
      get { return _selectionDeactiveColorStart; }
      set
      {
        _selectionDeactiveColorStart = value;
        this.Invalidate();
      }
    }

    [Category("グラデーション表示")]
    [Description("ハイライト表示（非アクティブ）で使用するグラデーションの終了色を指定します。")]
    public Color SelectionDeactiveColorEnd
    {
      get { return _selectionDeactiveColorEnd; }
      set
      {
        _selectionDeactiveColorEnd = value;
        this.Invalidate();
      }
    }

    [Category("グラデーション表示")]
    [Description("ハイライト表示（非アクティブ）で使用するグラデーションの方向を指定します。")]
    public LinearGradientMode SelectionDeactiveGradMode
    {
      get { return _selectionDeactiveGradientMode; }
      set
      {
        _selectionDeactiveGradientMode = value;
        this.Invalidate();
      }
    }

    [Category("グラデーション表示")]
    [Description("ハイライト表示（アクティブ）で使用するグラデーションの開始色を指定します。")]
    public Color SelectionActiveColorStart
    {
      get { return _selectionActiveColorStart; }
      set
      {
        _selectionActiveColorStart = value;
        this.Invalidate();
      }
    }

    [Category("グラデーション表示")]
    [Description("ハイライト表示（アクティブ）で使用するグラデーションの終了色を指定します。")]
    public Color SelectionActiveColorEnd
    {
      get { return _selectionActiveColorEnd; }
      set
      {
        _selectionActiveColorEnd = value;
        this.Invalidate();
      }
    }

    [Category("グラデーション表示")]
    [Description("ハイライト表示（アクティブ）で使用するグラデーションの方向を指定します。")]
    public LinearGradientMode SelectionActiveGradMode
    {
      get { return _selectionActiveGradientMode; }
      set
      {
        _selectionActiveGradientMode = value;
        this.Invalidate();
      }
    }

    /// <summary>
    /// These overrides expose only the getter and are hidden from the designer and IntelliSense.
    /// The values are meant to come from InitializeComponent, which still writes them through the
    /// base setters.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override SelectionMode SelectionMode
    {
      get
      {
        return base.SelectionMode;
      }
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override System.Windows.Forms.DrawMode DrawMode
    {
      get
      {
        return base.DrawMode;
      }
    }

    Point _mouseDownPoint = Point.Empty;

    private int _drawStartX = 20;
    private bool _drawItemImage = true;
    private LinearGradientMode _selectionDeactiveGradientMode;
    private LinearGradientMode _selectionActiveGradientMode;
    private Color _selectionDeactiveColorStart = Color.LightGray;
    private Color _selectionDeactiveColorEnd = Color.WhiteSmoke;
    private Color _selectionActiveColorStart = Color.FromArgb(89, 120, 150);
    private Color _selectionActiveColorEnd = Color.FromArgb(161, 186, 224);

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// アイテムの高さ
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override int ItemHeight
    {
      get
      {
        return base.ItemHeight;
      }
    }

    /// <summary>
    /// 背景色
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override Color BackColor
    {
      get
      {
        return base.BackColor;
      }
    }
	}
}
