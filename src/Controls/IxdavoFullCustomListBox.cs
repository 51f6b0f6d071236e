/*
 * Implements a list control that paints every row itself, all rows at one fixed height. Each entry
 * is wrapped in a ListItem whose Selected flag is the single source of selection; the Items,
 * SelectedIndices and SelectedItems facades reach into the owner's private fields. Every selection
 * change ends in updateSelectedIndices, which rebuilds the cached ascending index set. Outside a
 * BeginUpdate/EndUpdate batch it also compares that set with the last reported one, repaints rows
 * that changed and raises SelectedIndexChanged. Painting shifts row rectangles by the scroll
 * offset and either raises DrawItem or draws the text itself. Scroll positions snap to row
 * boundaries.
 */
namespace Zalnodor.Controls
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Collections.Generic;

	using Zalnodor.Utility;

	/// <summary>
	/// 完全カスタム描画ＯｗｎｅｒＤｒａｗリストビュー
	/// 表示項目は固定サイズ
	/// 初期化してからItems.AddRange等で使用する
	/// </summary>
    public class IxdavoFullCustomListBox : UserControl
    {
        /// <summary>
        /// Row height in pixels, shared by layout, hit testing and scrolling. Several methods
        /// divide by it, so it must stay positive.
        /// </summary>
        private int _itemHeight = 24;
        /// <summary>
        /// End of the current keyboard or Shift-click range; it starts at 0 and can hold -1 after a
        /// click on empty space.
        /// </summary>
        private int _lastClick;
        /// <summary>
        /// Anchor of a Shift range, reset by plain clicks, Ctrl clicks and plain arrow moves.
        /// </summary>
        private int _startClick;
        /// <summary>
        /// Depth of BeginUpdate nesting. While it is above zero, updateSelectedIndices refreshes
        /// the cache but skips change detection, repaint and the event.
        /// </summary>
        private int nUpdateNestCount;
        private ItemList _items = new ItemList();

        /// <summary>
        /// The field initializers have already built the three facades, but each needs SetOwner
        /// before any member is used, or it dereferences a null owner.
        /// </summary>
        public IxdavoFullCustomListBox()
        {
            _itemCollectionApi.SetOwner(this);
            _selectedIndexCollectionApi.SetOwner(this);
            _selectedItemCollectionApi.SetOwner(this);
            BorderStyle = BorderStyle.FixedSingle;
            this.BackColor = Color.White;
            // Double buffering with user paint, and no separate background erase, keeps rows from
            // flickering when they are repainted.
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);

            this.AutoScroll = false;
            this.VScroll = true;
        }

        public event DrawItemEventHandler DrawItem;
        public event EventHandler SelectedIndexChanged;
        public event ItemDragEventHandler ItemDrag;

        private void updateScrollRange()
        {
            // The virtual content height is rows times height; for example 10 items at 24 px give
            // a 240 px scrollable area.
            AutoScrollMinSize = new Size(0, _itemHeight * _items.Count);

            VerticalScroll.SmallChange = _itemHeight;
            // Integer division rounds the page step down to whole rows: a 100 px client at 24 px
            // gives 100/24 = 4 rows, so LargeChange is 96.
            VerticalScroll.LargeChange = ClientRectangle.Height / _itemHeight * _itemHeight;
        }

        /// <summary>
        /// Cache of selected indices in ascending order, read by SelectedIndices and SelectedIndex;
        /// it is rebuilt from the ListItem flags, never edited directly.
        /// </summary>
        SetList<int> _selectedIndices = new SetList<int>();
        private void updateSelectedIndices(SetList<int> selectedIndices)
        {
            // The set is filled in ascending index order, which SelectedIndex relies on to return
            // the lowest selected index.
            selectedIndices.Clear();
            for(int i = 0 ; i < _items.Count ; i++) {
                var item = _items[i];
                if(item.Selected) selectedIndices.Add(i);
            }
        }
        /// <summary>
        /// Snapshot of the selection last reported through SelectedIndexChanged. It is compared
        /// with the fresh cache to find which rows changed.
        /// </summary>
        SetList<int> _selectedIndices_Last = new SetList<int>();
        private void updateSelectedIndices()
        {
            // The cache is refreshed even inside a batch, so Contains and Count stay correct
            // during it. The snapshot stays behind, so the outermost EndUpdate sees the whole
            // batch's difference at once.
            updateSelectedIndices(_selectedIndices);
            if(0 < nUpdateNestCount)
                return;

            // When the counts differ, the sets surely differ, so one full repaint replaces the
            // per-row comparison.
            if(_selectedIndices.Count != _selectedIndices_Last.Count) {
                _selectedIndices_Last.CopyFrom(_selectedIndices);
                OnSelectedIndexChanged(EventArgs.Empty);
                this.Invalidate();
                return;
            }

            // With equal counts the sets can still differ, for example {1,2} against {2,3}; each
            // index is checked and only rows that flipped are repainted.
            bool bChance = false;
            for(int i = 0 ; i < _items.Count ; i++) {
                if(_selectedIndices.Contains(i) != _selectedIndices_Last.Contains(i)) {
                    bChance = true;
                    Rectangle rect = GetItemRectangle(i);
                    worldInvalidate(rect);
                }
            }

            if(bChance) {
                _selectedIndices_Last.CopyFrom(_selectedIndices);
                OnSelectedIndexChanged(EventArgs.Empty);
            }
        }

        private void refreshItem(int index)
        {
            Rectangle rect = GetItemRectangle(index);
            worldInvalidate(rect);
        }

		/// <summary>
		/// GetItemRectangle returns rectangles in content coordinates. AutoScrollPosition is zero
		/// or negative, so row 5 at Y=120 with a position of (0,-96) lands at Y=24 on screen. Rows
		/// wholly outside the client area are not invalidated.
		/// </summary>
		private void worldInvalidate(Rectangle rect)
        {
            /* ここでの座標は全体に対しての座標系として表示する為、
             * スクロール位置座標を使用してオフセットを付与する。
             * this.ClientRectangleには現在表示されているピクセルが内包されている為、
             * その範囲内かどうかで判定する。
             */
            rect.Offset(AutoScrollPosition);
            Rectangle clientRectangle = ClientRectangle;
            if (!clientRectangle.Contains(rect)
             && !ClientRectangle.IntersectsWith(rect))
                    return;
            this.Invalidate(rect);
        }

        #region API
        // アイテム
        private ItemCollection _itemCollectionApi = new ItemCollection();
        private SelectedIndexCollection _selectedIndexCollectionApi = new SelectedIndexCollection();
        private SelectedItemCollection _selectedItemCollectionApi = new SelectedItemCollection();
        public int ItemHeight
        {
            // The getter has no side effects; the setter below has.
            get { return _itemHeight; }
            set
            {
                // The value must be positive, because updateScrollRange divides by it right away.
                // Refresh repaints at once rather than waiting for the next paint cycle.
                _itemHeight = value;
                updateScrollRange();
                this.Refresh();
            }
        }
        public IItemCollection Items
        {
            get { return _itemCollectionApi; }
        }
        public ISelectedIndexCollection SelectedIndices
        {
            get { return _selectedIndexCollectionApi; }
        }
        public ISelectedItemCollection SelectedItems
        {
            get { return _selectedItemCollectionApi; }
        }

        public int SelectedIndex
        {
            get
            {
                // This is the lowest selected index, because the cache is ascending; -1 when
                // nothing is selected.
                if (0 < SelectedIndices.Count)
                    return SelectedIndices[0];
                return -1;
            }
            set
            {
                // Clearing and adding run in one batch, so a change raises at most one
                // SelectedIndexChanged. An out-of-range value just clears the selection.
                BeginUpdate();
                try
                {
                    SelectedIndices.Clear();
                    if (0 <= value && value < Items.Count)
                        SelectedIndices.Add(value);
                }
                finally
                {
                    EndUpdate();
                }
            }
        }

        public void BeginUpdate()
        {
            nUpdateNestCount++;
        }
        public void EndUpdate()
        {
            // Only the outermost EndUpdate, where the count falls below 1, runs change detection
            // and raises the event.
            if ((--nUpdateNestCount) < 1)
                updateSelectedIndices();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="index"></param>
        /// <param name="bSelected"></param>
        public void SetSelected(int index, bool bSelected)
        {
            // Nothing happens when the flag already matches. Outside a batch,
            // updateSelectedIndices repaints and raises the event, and the row is invalidated
            // again either way.
            ListItem item = _items[index];
            if (item.Selected != bSelected)
            {
                item.Selected = bSelected;
                Rectangle rect = GetItemRectangle(index);
                updateSelectedIndices();
                worldInvalidate(rect);
            }
        }

        /// <summary>
        /// 指定した項目の矩形領域を返す。
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public Rectangle GetItemRectangle(int index)
        {
            // An out-of-range index throws here, so every caller that computes a rectangle
            // inherits this check.
            if (index < 0 || _items.Count <= index)
                throw new IndexOutOfRangeException();

            // The row takes the client area's X and full width; only Y and Height depend on the
            // index. Index 3 at 24 px gives Y=72, Height=24.
            Rectangle rect = this.ClientRectangle;
            rect.Y = _itemHeight * index;
            rect.Height = _itemHeight;
            return rect;
        }

        /// <summary>
        /// 指定した項目の再描画
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public void InvalidateItem(params int[] index)
        {
            // Indices are handled in order, and the first invalid one throws before later rows are
            // invalidated.
            foreach (int idx in index)
            {
                Rectangle rect = GetItemRectangle(idx);
                worldInvalidate(rect);
            }
        }

        /// <summary>
        /// 指定したポイントにある項目のインデックスを返す
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public int IndexFromPoint(Point pt)
        {
            // Subtracting the negative scroll offset turns a client point into content
            // coordinates: with a position of (0,-96), client Y=30 becomes 126, and 126/24 gives
            // row 5.
            pt.X -= AutoScrollPosition.X;
            pt.Y -= AutoScrollPosition.Y;

            // Points left of the control, at or past its width, or below the last row give -1, as
            // does any point when the list is empty.
            if (pt.X < 0 || Width <= pt.X || pt.Y < 0 || _itemHeight * _items.Count <= pt.Y)
                return -1;
            return pt.Y / _itemHeight;
        }

        public int IndexFromPoint(int x, int y) { return IndexFromPoint(new Point(x, y)); }

        public int TopIndex
        {
            get
            {
                // An empty list has no top row.
                if (_items.Count < 1)
                    return -1;
                // Rounding up counts only rows whose top edge is visible: a 30 px offset at 24 px
                // gives ceil(1.25) = 2.
                return (int)Math.Ceiling((-AutoScrollPosition.Y) / (double)_itemHeight);
            }
            set
            {
                // The target offset is capped at the content height minus the client height, so
                // the last page is not scrolled past. AutoScrollPosition takes positive values and
                // reports negative ones.
                int nMaxDelta = AutoScrollMinSize.Height - ClientRectangle.Height;
                AutoScrollPosition = new Point(0, Math.Min(value * _itemHeight, nMaxDelta));
            }
        }



        /// <summary>
        /// shift 付加クリック時に最も最後に選択した項目を返します。
        /// 項目が存在しない場合は -1 を返します。
        /// </summary>
        public int LastIndex
        {
            get
            {
                // A stored index can outlive a shrinking list; stale values read as -1.
                if (_lastClick < 0 || _items.Count <= _lastClick)
                    return -1;
                return _lastClick;
            }
        }
        /// <summary>
        /// shift 付加クリック時の前についたの項目を返します。
        /// 項目が存在しない場合は -1 を返します。
        /// </summary>
        public int StartIndex
        {
            get
            {
                // The same staleness rule as LastIndex applies to the anchor.
                if (_startClick < 0 || _items.Count <= _startClick)
                    return -1;
                return _startClick;
            }
        }
        #endregion

        #region DataSource
        private DataView _dataSource;
        /// <summary>
        /// バインドするデータソース。
        /// ListChangedEventHandlerを参照しデータの更新を反映する。
        /// 反映させたくない場合は、ListChangedEventHandlerを削除する。
        /// </summary>
        public DataView DataSource
        {
            get { return _dataSource; }
            set
            {
                // Reassigning the same view does nothing, so its rows are not reloaded.
                if (_dataSource == value)
                    return;

                BeginUpdate();
                try
                {
                    // The old view's handler is detached first, so changes in a replaced view no
                    // longer rebuild this list.
                    if (_dataSource != null)
                        _dataSource.ListChanged -= _dataSource_ListChanged;

                    // Clearing drops every ListItem, so any current selection is lost; the batch
                    // reports that once in EndUpdate.
                    Items.Clear();

                    _dataSource = value;
                    if (_dataSource != null)
                    {
                        _dataSource.ListChanged += _dataSource_ListChanged;
                        // Each row is stored as its DataRowView. Default painting shows that
                        // object's ToString, so custom text needs a DrawItem handler.
                        foreach (DataRowView row in _dataSource)
                            Items.Add(row);
                    }
                }
                finally
                {
                    EndUpdate();
                    Invalidate();
                }
            }
        }

        private void _dataSource_ListChanged(object sender, ListChangedEventArgs e)
        {
            // Listed change kinds rebuild the whole list from the view. Other kinds, such as
            // schema changes, are ignored.
            switch (e.ListChangedType)
            {
                case ListChangedType.Reset:
                case ListChangedType.ItemAdded:
                case ListChangedType.ItemDeleted:
                case ListChangedType.ItemMoved:
                case ListChangedType.ItemChanged:
                    // The rebuild makes fresh ListItem wrappers, so selection does not survive any
                    // data change; EndUpdate then reports the loss.
                    BeginUpdate();
                    try
                    {
                        Items.Clear();
                        foreach (DataRowView row in _dataSource)
                            Items.Add(row);
                    }
                    finally
                    {
                        EndUpdate();
                        Invalidate();
                    }
                    break;
            }
        }
        #endregion

        #region Event (Paint,...)
        /// <summary>
        /// 再描画があると呼ばれる。
        /// 再描画イベントハンドラ用のデリゲートが呼ばれる。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Disabled takes precedence: a disabled control never gets Focus in its state, even
            // while focused.
            DrawItemState state = System.Windows.Forms.DrawItemState.Default;
            if (!Enabled)
                state |= System.Windows.Forms.DrawItemState.Disabled;
            else if (this.Focused)
                state |= System.Windows.Forms.DrawItemState.Focus;
            Brush textBrush = null;  // テキスト描画ブラシ
            Brush backBrush = null;  // 背景描画ブラシ
            // Unselected rows are filled with this state colour and their text is drawn in
            // BackColor; selected rows swap the two brushes.
            if ((state & DrawItemState.Disabled) != 0)
            {
                backBrush = new SolidBrush(Color.Silver);
                textBrush = new SolidBrush(BackColor);
            }
            else if ((state & System.Windows.Forms.DrawItemState.Focus) == 0)
            {
                // フォーカス無し
                backBrush = new SolidBrush(Color.FromArgb(50, 50, 128));
                textBrush = new SolidBrush(BackColor);
            }
            else
            {
                // フォーカスあり
                backBrush = new SolidBrush(ForeColor);
                textBrush = new SolidBrush(BackColor);
            }

            System.Drawing.Drawing2D.GraphicsState gsPrev = e.Graphics.Save();
            Point pos = getAdjustScrollPos();
            // After this transform, rows can be drawn at their content coordinates, and ClipBounds
            // is reported in the same coordinates, so the visibility test below compares like with
            // like.
            e.Graphics.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
            try
            {
                for (int idx = 0; idx < _items.Count; idx++)
                {
                    Rectangle rect = GetItemRectangle(idx);
                    ListItem item = _items[idx];
                    Object itemObj = item.Item;
                    /* 描画領域外の項目は再描画の対象外とする。　*/
                    if (!e.Graphics.ClipBounds.Contains(rect)
                     && !e.Graphics.ClipBounds.IntersectsWith(rect))
                        continue;

                    // A DrawItem handler takes over the whole row, background included; it gets
                    // this control's Font and the Selected flag added to the shared state.
                    if (DrawItem != null)
                    {
                        DrawItemState itemState = state;
                        if (item.Selected)
                            itemState |= DrawItemState.Selected;
                        DrawItem(this, new DrawItemEventArgs(e.Graphics, Font, rect, idx, itemState));
                    }
                    else
                    {
                        Brush txtBrush = textBrush;
                        Brush bkBrush = backBrush;
                        if (item.Selected)
                        {
                            txtBrush = backBrush;
                            bkBrush = textBrush;
                        }
                        e.Graphics.FillRectangle(bkBrush, rect);
                        e.Graphics.DrawString(itemObj.ToString(), this.Font, txtBrush, rect);
                    }
                }
            }
            finally
            {
                // The graphics state is restored before the brushes, which this method created and
                // so must dispose.
                e.Graphics.Restore(gsPrev);

                if (backBrush != null) { backBrush.Dispose(); backBrush = null; }
                if (textBrush != null) { textBrush.Dispose(); textBrush = null; }
            }
        }

        bool _bMouseDrag = false;
        /// <summary>
        /// Ctrl clicks are not handled here; OnClick toggles them after the button is released.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            _bMouseDrag = false;
            try
            {
                int nIndex = -1;
                // All changes made by one press run in one batch and raise at most one
                // SelectedIndexChanged.
                BeginUpdate();
                try
                {
                    nIndex = IndexFromPoint(new Point(e.X, e.Y));

                    if ((ModifierKeys & Keys.Control) == 0)
                    {
                        if ((ModifierKeys & Keys.Shift) != 0)
                        {
                            if (0 <= nIndex)
                            {
                                // With no valid anchor, the nearest selected row above the clicked
                                // one becomes the anchor, or row 0 if there is none.
                                if (_startClick < 0 || _items.Count <= _startClick)
                                {
                                    _startClick = 0;
                                    for (int i = nIndex - 1; 0 <= i; i--)
                                    {
                                        if (_selectedIndexCollectionApi.Contains(i))
                                        {
                                            _startClick = i;
                                            break;
                                        }
                                    }
                                }
                                _selectedIndexCollectionApi.Clear();
                                // Min and Max make the range work in both directions: anchor 5
                                // with a click on 2 selects 2, 3, 4 and 5.
                                for (int i = Math.Min(_startClick, nIndex); i <= Math.Max(_startClick, nIndex); i++)
                                {
                                    if (!_selectedIndexCollectionApi.Contains(i))
                                        _selectedIndexCollectionApi.Add(i);
                                }
                            }
                            // This runs even when the click hit no row, leaving -1.
                            _lastClick = nIndex;
                        }
                        else
                        {
                            // A press on an already selected row leaves a multi-row selection
                            // intact, so it can be dragged; OnClick collapses it if the button is
                            // released without a drag. A press on empty space gives -1, which is
                            // never contained, so the selection is cleared.
                            if (!_selectedIndexCollectionApi.Contains(nIndex))
                            {
                                _selectedIndexCollectionApi.Clear();
                                if (0 <= nIndex)
                                    _selectedIndexCollectionApi.Add(nIndex);
                                _lastClick = nIndex;
                                _startClick = nIndex;
                            }
                        }
                    }
                }
                finally
                {
                    EndUpdate();
                }
            }
            finally
            {
                base.OnMouseDown(e);
            }
        }

        protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // While the left button is held and something is selected, ItemDrag is raised on each
            // move event, not just once.
            if (e.Button == MouseButtons.Left)
            {
                if (_selectedIndices.Count < 1 || ItemDrag == null)
                    return;
                var evtArgs = new ItemDragEventArgs(e.Button);
                ItemDrag(this, evtArgs);
            }
        }

        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseUp(e);
        }

        protected override void OnClick(EventArgs e)
        {
            try
            {
                // Once the mouse has been treated as dragging, the release does not also act as a
                // click.
                if (_bMouseDrag)
                    return;
                if (!this.Focused)
                    this.Focus();

                int nIndex = -1;
                BeginUpdate();
                try
                {
                    Point pt = new Point(MousePosition.X, MousePosition.Y);
                    pt = new Point(pt.X, MousePosition.Y);
                    // OnClick gets no coordinates, so the cursor's screen position is read and
                    // converted to client coordinates.
                    pt = this.PointToClient(pt);
                    nIndex = IndexFromPoint(pt);

                    // A Ctrl click toggles the clicked row and resets both the anchor and the end
                    // to it, -1 included.
                    if ((ModifierKeys & Keys.Control) != 0)
                    {
                        if (0 <= nIndex)
                        {
                            if (_selectedIndexCollectionApi.Contains(nIndex))
                                _selectedIndexCollectionApi.Remove(nIndex);
                            else
                                _selectedIndexCollectionApi.Add(nIndex);
                        }
                        _lastClick = nIndex;
                        _startClick = nIndex;
                    }
                    else if ((ModifierKeys & System.Windows.Forms.Keys.Shift) == 0 && _selectedIndexCollectionApi.Contains(nIndex))
                    {
                        _selectedIndexCollectionApi.Clear();
                        if (0 <= nIndex)
                            _selectedIndexCollectionApi.Add(nIndex);
                        _lastClick = nIndex;
                        _startClick = nIndex;
                    }
                }
                finally
                {
                    EndUpdate();
                    // Snapping runs after the batch, so a click never leaves a row cut off at the
                    // top.
                    adjustScrollPosToItemHeight();
                }
            }
            finally
            {
                base.OnClick(e);
            }
        }

        protected override void OnMouseDoubleClick(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
        }

        /// <summary>
        /// Subclasses can override this to react before or instead of event subscribers.
        /// </summary>
        protected virtual void OnSelectedIndexChanged(EventArgs e)
        {
            if (SelectedIndexChanged != null)
                SelectedIndexChanged(this, e);
        }


        /// <summary>
        /// move 移動量。+は下方向。
        /// </summary>
        /// <param name="move"></param>
        /// <param name="bShift"></param>
        protected void cursorControl(int move, bool bShift)
        {
            // An empty list ignores the navigation keys.
            if (_items.Count < 1)
                return;

            // The new end is clamped to the list: end 3 with a move of -5 gives max(0,
            // min(Count-1, -2)) = 0. Being already at an edge makes the move a no-op.
            int nLastClick = Math.Max(0, Math.Min(_items.Count - 1, _lastClick + move));
            if (_lastClick == nLastClick)
                return;

            if (nLastClick < 0 || _items.Count <= nLastClick)
                return;

            BeginUpdate();
            _selectedIndexCollectionApi.Clear();
            if (bShift)
            {
                // A stale anchor falls back to row 0, so Shift+Down from end 2 with anchor 2
                // selects rows 2 and 3.
                int start = Math.Max(StartIndex, 0);
                for (int i = Math.Min(start, nLastClick); i <= Math.Max(start, nLastClick); i++)
                    _selectedIndexCollectionApi.Add(i);
            }
            else
            {
                _selectedIndexCollectionApi.Add(nLastClick);
            }

            // This counts fully visible rows. At 100 px and 24 px that is 4, so moving to row 4
            // with TopIndex 0 sets TopIndex to 4 + 1 - 4 = 1.
            int nDispItemCount = ClientRectangle.Height / _itemHeight;
            if (nLastClick < TopIndex)
            {
                TopIndex = nLastClick;
            }
            else if (TopIndex + nDispItemCount <= nLastClick)
            {
                TopIndex = nLastClick + 1 - nDispItemCount;
            }

            // The batch ends before the anchor and end are updated, so handlers of
            // SelectedIndexChanged still see the old LastIndex.
            EndUpdate();
            if (!bShift)
            {
                _startClick = nLastClick;
            }
            _lastClick = nLastClick;
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Up:
                    cursorControl(-1, e.Shift);
                    e.SuppressKeyPress = false;
                    break;
                case Keys.Down:
                    cursorControl(1, e.Shift);
                    e.SuppressKeyPress = false;
                    break;
                case Keys.Prior:
                    // Page keys move by whole visible rows, since LargeChange was already rounded
                    // to row multiples.
                    cursorControl(-VerticalScroll.LargeChange / _itemHeight, e.Shift);
                    e.SuppressKeyPress = false;
                    break;
                case Keys.Next:
                    cursorControl(VerticalScroll.LargeChange / _itemHeight, e.Shift);
                    e.SuppressKeyPress = false;
                    break;
                case Keys.A:
                    if (e.Control)
                    {
                        // Setting the flags directly skips per-row work; the single EndUpdate
                        // rebuilds the cache and repaints everything if the count changed.
                        BeginUpdate();
                        foreach (ListItem item in _items)
                            item.Selected = true;
                        EndUpdate();
                    }
                    break;
                default:
                    // Only keys not handled above reach base.OnKeyDown, so KeyDown subscribers
                    // never see the arrow, page or A keys.
                    base.OnKeyDown(e); break;
            }
        }


        protected override bool ProcessDialogKey(System.Windows.Forms.Keys keyData)
        {
            // Returning false for Up and Down keeps the dialog from using them for focus movement,
            // so they reach OnKeyDown; other keys keep default processing.
            switch (keyData & System.Windows.Forms.Keys.KeyCode)
            {
                case System.Windows.Forms.Keys.Up:
                case System.Windows.Forms.Keys.Down:
                    return false;
            }
            return base.ProcessDialogKey(keyData);
        }


        /// <summary>
        /// フォーカスを得たら再描画。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // Row colours depend on the Focus state, so every row must be repainted.
            this.Invalidate();
        }
        /// <summary>
        /// フォーカスを失ったら再描画。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            this.Invalidate();
        }

        /// <summary>
        /// リサイズしたらスクロール領域を更新。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // LargeChange depends on the client height, so it is recomputed together with the
            // content size.
            updateScrollRange();
        }

        int _topIndex = 0;
        /// <summary>
        /// The snapped offset is assigned as positive numbers, as AutoScrollPosition expects, and
        /// only when it differs, so unneeded scroll updates are skipped.
        /// </summary>
        protected virtual void adjustScrollPosToItemHeight()
        {
            Point pt = getAdjustScrollPos();
            if (pt.Y != AutoScrollPosition.Y)
                AutoScrollPosition = new Point(-pt.X, -pt.Y);
            _topIndex = (int)Math.Ceiling((double)(-pt.Y) / _itemHeight);
        }

        protected virtual Point getAdjustScrollPos()
        {
            // cp is the scroll offset as a positive pixel count.
            int cp = -AutoScrollPosition.Y;
            // Snapping is skipped near the bottom, where the remaining content fits in the client
            // area, so the last row stays aligned to the bottom edge.
            if (ClientRectangle.Height < AutoScrollMinSize.Height - cp && cp % _itemHeight != 0)
                cp = (int)(Math.Round(cp/(double)_itemHeight)) * _itemHeight;
            return new Point(0, -cp);
        }

        protected override void OnScroll(ScrollEventArgs se)
        {
            base.OnScroll(se);
            // While the thumb is being dragged, the content follows freely; the snap happens on
            // the other scroll events, such as the thumb's release.
            if (se.Type != ScrollEventType.ThumbTrack)
                adjustScrollPosToItemHeight();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            // The base call scrolls by the wheel delta first, and the result is then snapped to a
            // row boundary.
            adjustScrollPosToItemHeight();
        }

        #endregion

        #region Collections
        /// <summary>
        /// Every member works on the owner's _items, so Items is a live view rather than a copy.
        /// </summary>
        private class ItemCollection : IItemCollection, IItemCollectionBase<object>, IBasicList<object>, IEnumerable<object>
        {
            private IxdavoFullCustomListBox _owner;
            public void SetOwner(IxdavoFullCustomListBox owner)
            {
                _owner = owner;
            }

            public void AddRange(IEnumerable<object> items)
            {
                foreach (object value in items)
                {
                    // The index is read before Add, so after the Add it is the new row's valid
                    // index, which GetItemRectangle requires.
                    int index = _owner._items.Count;
                    _owner._items.Add(new ListItem(value));
                    Rectangle rect = _owner.GetItemRectangle(index);
                    _owner.worldInvalidate(rect);
                }
                // Scroll range and selection cache are updated once per call, not per element.
                _owner.updateScrollRange();
                _owner.updateSelectedIndices();
            }

            public int IndexOf(object value)
            {
                return _owner._items.IndexOf(value);
            }

            public void Insert(int index, object value)
            {
                _owner._items.Insert(index, new ListItem(value));
                _owner.updateScrollRange();
                Rectangle rect = _owner.GetItemRectangle(index);
                // Rows from the insert point to the end shift down, so that whole span is
                // repainted. Selected flags move with their items, and updateSelectedIndices
                // recomputes their new indices.
                rect.Height = _owner._itemHeight * (_owner._items.Count - index);
                _owner.worldInvalidate(rect);
                _owner.updateSelectedIndices();
            }

            public void RemoveAt(int index)
            {
                // The rectangle is taken before removal, because after it the last index would no
                // longer be valid for GetItemRectangle; it covers every row position that shifts
                // up.
                Rectangle rect = _owner.GetItemRectangle(index);
                rect.Height = _owner._itemHeight * (_owner._items.Count - index);
                _owner._items.RemoveAt(index);
                _owner.updateScrollRange();
                _owner.worldInvalidate(rect);
                _owner.updateSelectedIndices();
            }

            public void Add(object value)
            {
                AddRange(new object[] { value });
            }

            public void Clear()
            {
                _owner._items.Clear();
                _owner.updateScrollRange();
                _owner.Invalidate();
                _owner.updateSelectedIndices();
            }

            public bool Contains(object value)
            {
                return 0 <= _owner._items.IndexOf(value);
            }

            public int Count
            {
                get { return _owner._items.Count; }
            }

            public void Remove(object value)
            {
                // A value not in the list gives -1, and RemoveAt then throws
                // IndexOutOfRangeException from GetItemRectangle.
                int index = IndexOf(value);
                RemoveAt(index);
            }

            public object this[int index]
            {
                // The caller gets the stored object, not its ListItem wrapper.
                get { return _owner._items[index].Item; }
            }

            public IEnumerator<object> GetEnumerator()
            {
                foreach (ListItem item in _owner._items)
                    yield return item.Item;
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        /// <summary>
        /// Writes go through the ListItem flags, and reads come from the owner's cache, which stays
        /// current even inside a batch.
        /// </summary>
        private class SelectedIndexCollection : ISelectedIndexCollection, IBasicList<int>, IEnumerable<int>
        {
            private IxdavoFullCustomListBox _owner;
            public void SetOwner(IxdavoFullCustomListBox owner)
            {
                _owner = owner;
            }

            public void Add(int value)
            {
                _owner.SetSelected(value, true);
            }

            public void Clear()
            {
                // Each flag is cleared and its row invalidated directly; one cache update at the
                // end raises at most one event.
                for (int i = 0; i < _owner._items.Count; i++)
                {
                    ListItem item = _owner._items[i];
                    if (item.Selected)
                    {
                        item.Selected = false;
                        Rectangle rect = _owner.GetItemRectangle(i);
                        _owner.worldInvalidate(rect);
                    }
                }
                _owner.updateSelectedIndices();
            }

            public bool Contains(int value)
            {
                return _owner._selectedIndices.Contains(value);
            }

            public int Count
            {
                get { return _owner._selectedIndices.Count; }
            }

            public void Remove(int value)
            {
                ListItem item = _owner._items[value];
                if (item.Selected)
                {
                    item.Selected = false;
                    Rectangle rect = _owner.GetItemRectangle(value);
                    _owner.worldInvalidate(rect);
                }
                _owner.updateSelectedIndices();
            }

            public int this[int index]
            {
                // The indexer gives the nth selected index in ascending order, not a row number.
                get { return _owner._selectedIndices[index]; }
            }

            public IEnumerator<int> GetEnumerator()
            {
                return _owner._selectedIndices.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return _owner._selectedIndices.GetEnumerator();
            }
        }

        /// <summary>
        /// Each member translates objects to indices through Items.IndexOf and delegates to
        /// SelectedIndices; an object not in the list maps to -1, which Contains reports as false.
        /// </summary>
        private class SelectedItemCollection : ISelectedItemCollection, IBasicList<object>, IEnumerable<object>
        {
            private IxdavoFullCustomListBox _owner;
            public void SetOwner(IxdavoFullCustomListBox owner)
            {
                _owner = owner;
            }

            public void Add(object value)
            {
                _owner.SelectedIndices.Add(_owner.Items.IndexOf(value));
            }

            public void Clear()
            {
                _owner.SelectedIndices.Clear();
            }

            public bool Contains(object value)
            {
                return _owner.SelectedIndices.Contains(_owner.Items.IndexOf(value));
            }

            public int Count
            {
                get { return _owner.SelectedIndices.Count; }
            }

            public void Remove(object value)
            {
                _owner.SelectedIndices.Remove(_owner.Items.IndexOf(value));
            }

            public object this[int index]
            {
                // The nth selected object follows the ascending order of the selected indices.
                get { return _owner.Items[_owner.SelectedIndices[index]]; }
            }

            public IEnumerator<object> GetEnumerator()
            {
                foreach (int idx in _owner.SelectedIndices)
                    yield return _owner.Items[idx];
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        /// <summary>
        /// The selection flag lives on the wrapper, so it follows its object through inserts and
        /// removals.
        /// </summary>
        private class ListItem
        {
            public bool Selected;
            public readonly object Item;
            public ListItem(object value)
            {
                Item = value;
            }
        }

        private class ItemList : SetList<ListItem>
        {
            /// <summary>
            /// Maps each stored object to its wrapper, so IndexOf can find objects given by
            /// callers. Keys use the object's Equals and GetHashCode; a null object throws. Adding
            /// an equal object twice keeps only the newer wrapper in the map.
            /// </summary>
            private Dictionary<object, ListItem> _obj2item = new Dictionary<object, ListItem>();

            public override void Add(ListItem item)
            {
                _obj2item[item.Item] = item;
                base.Add(item);
            }

            public override void Clear()
            {
                _obj2item.Clear();
                base.Clear();
            }

            public override bool Remove(ListItem item)
            {
                // With duplicates, removing one wrapper also drops the map entry the other shared.
                _obj2item.Remove(item.Item);
                return base.Remove(item);
            }

            public override void RemoveAt(int index)
            {
                _obj2item.Remove(this[index].Item);
                base.RemoveAt(index);
            }

            public override void Insert(int index, ListItem item)
            {
                _obj2item[item.Item] = item;
                base.Insert(index, item);
            }

            public int IndexOf(object item)
            {
                // Objects with no entry report -1 without searching the list.
                if (_obj2item.ContainsKey(item))
                    return base.IndexOf(_obj2item[item]);
                return -1;
            }
        }
        #endregion
    }
}
