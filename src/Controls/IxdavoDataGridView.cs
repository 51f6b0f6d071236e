/*
 * Extends the WinForms DataGridView into a song list that paints its own selection gradient,
 * column headers and status icons, lets a playlist be reordered by dragging rows, accepts file
 * drops and keeps row selection across sorting and filtering. Bound values become images and
 * display strings in OnCellFormatting and are drawn by the RowPrePaint and CellPainting handlers
 * wired up in InitializeComponent. A drag moves from OnMouseDown through OnMouseMove, OnDragOver
 * and OnDragDrop through the fields _rowOver, _dropRowIndex and _dropLineRowIndex, and timerScroll
 * scrolls while the drop target sits on an edge row. Selection is tracked by song ID and list ID
 * keys: row state changes are gathered, merged on SelectionChanged and restored after Sort through
 * the song-ID-to-row dictionary, while a counted lock pauses the tracking as the grid rearranges
 * rows. Playback and analysis state live in fields and are matched to rows by song, list and
 * target ID to choose each row's icon.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Data;
using Zalnodor.Music.Types;
using Zalnodor.Utility;
using Zalnodor.Music.Database;

namespace Zalnodor.Controls
{
    /// <summary>
    /// 
    /// DataGridView拡張クラス。
    /// 以下の機能を追加します
    ///     １．選択行のハイライトグラデーション描写。ＡＰＩに対応。
    ///     ２．プレイリストonのドラッグアンドドロップの対応。
    ///     ３．ルーレーティングスター機能。
    ///     ４．検索結果の表示。
    /// </summary>
    public partial class IxdavoDataGridView : DataGridView
    {
        #region イベント

        /// <summary>
        /// カラムソート後に発生するイベント通知用デリゲートです。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void ColumnSortedEventHandler(object sender, EventArgs e);

        /// <summary>
        /// カラムソート後イベント通知イベントハンドラです。
        /// </summary>
        [Description("カラムソート後にイベント通知します。"), Category("アクション")]
        public event ColumnSortedEventHandler OnColumnSorted;

        /// <summary>
        /// エンターキーダウン通知用デリゲートです。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void EnterKeyDownEventHandler(object sender, EventArgs e);
        /// <summary>
        /// エンターキー入力イベントハンドラです。
        /// </summary>
        public event EnterKeyDownEventHandler OnEnterKeyDown;

        /// <summary>
        /// 再生状態カラムヘッダクリック時に発生するイベントです。
        /// </summary>
        public event EventHandler PlayStateColumnHeaderClick;

        /// <summary>
        /// 楽曲カテゴリイメージ取得用デリゲートです。
        /// </summary>
        /// <param name="categoryID">カテゴリID</param>
        public delegate Image GetSongCategotyImageMethod(int categoryID);

        /// <summary>
        /// 楽曲カテゴリイメージ取得メソッドです。
        /// </summary>
        public GetSongCategotyImageMethod GetSongCategotyImage;

        #endregion

        #region カラムソート

        /// <summary>
        /// Column last sorted by the Sort override and read back by GetSortedColumn; an early
        /// return in Sort for a column without a DataPropertyName leaves it unchanged.
        /// </summary>
        private DataGridViewColumn _sortedColumn;           // ソート対象カラム
        /// <summary>
        /// Order of the last sort; after a sort on PLAY_STATUS_IMAGE it is None, because that sort
        /// returns the view to its source order.
        /// </summary>
        private SortOrder _sortOrder = SortOrder.None;      // ソート順

        /// <summary>
        /// グリッドのソート対象カラムを設定または取得します。
        /// </summary>
        public DataGridViewColumn SortedColumn
        {
            get
            {
                return _sortedColumn;
            }
            set
            {
                _sortedColumn = value;
            }
        }

        /// <summary>
        /// グリッドのソート順を設定または取得します。
        /// </summary>
        public SortOrder SortOrder
        {
            get
            {
                return _sortOrder;
            }
            set
            {
                _sortOrder = value;
            }
        }

        /// <summary>
        /// 指定した列のもとデータを並べ替え、指定した方向に表示を更新します。
        /// （ソートの実処理を書いています）
        /// </summary>
        /// <param name="dataGridViewColumn">ソート対象カラム</param>
        /// <param name="direction">ソート順</param>
        public override void Sort(DataGridViewColumn dataGridViewColumn, ListSortDirection direction)
        {
            // Locking first keeps the selection changes caused by reordering the DataView out of
            // the recorded user selection; every exit path below has to call
            // UnlockRowSelectionChangingState so the lock count stays balanced.
            LockRowSelectionChangingState();

            // DataView の場合
            DataView dataView = this.DataSource as DataView;
            // With no DataSource the sort is skipped, but the row dictionary is still rebuilt and
            // the saved selection restored further down.
            if (this.DataSource != null)
            {
                // DataTable の場合
                DataTable dataTable = this.DataSource as DataTable;
                if (dataView != null || dataTable != null)
                {
                    // A DataTable source is sorted through its DefaultView, so both source kinds
                    // end with a Sort expression set on a DataView.
                    dataView = dataView ?? dataTable.DefaultView;

                    // ソートするカラムデータ名を取得する
                    string sortColummName = dataGridViewColumn.DataPropertyName;
                    // A column with no DataPropertyName cannot appear in a sort expression, so the
                    // method leaves without sorting or raising OnColumnSorted; it unlocks here
                    // because the unlock at the end is not reached.
                    if (string.IsNullOrEmpty(sortColummName))
                    {
                        UnlockRowSelectionChangingState();
                        return;
                    }

                    //--- ソート対象の列に対してソートします・

                    if (direction == ListSortDirection.Descending)
                    {
                        // Only the clicked column takes the chosen direction; the tie-breaker
                        // columns appended below stay ascending. A descending ARTIST_NAME sort,
                        // for example, becomes "ARTIST_NAME DESC, ALBUM_NAME, ALBUM_TRACK".
                        sortColummName += " DESC";
                    }

                    // The branches test the column Name but sort on its DataPropertyName, so each
                    // case works even where the bound field is named differently from the column.
                    if (dataGridViewColumn.Name == "ARTIST_NAME")
                    {
                        dataView.Sort = String.Format("{0}, ALBUM_NAME, ALBUM_TRACK", sortColummName);
                    }
                    else if (dataGridViewColumn.Name == "ALBUM_NAME")
                    {
                        dataView.Sort = String.Format("{0}, ALBUM_TRACK, ARTIST_NAME", sortColummName);
                    }
                    else if (dataGridViewColumn.Name == "ALBUM_TRACK")
                    {
                        dataView.Sort = String.Format("{0}, ARTIST_NAME, ALBUM_NAME", sortColummName);
                    }
                    else if (dataGridViewColumn.Name == "ANALYZE_STATUS_IMAGE")
                    {
                        // The analysis column applies the chosen direction to both its bound field
                        // and _SOM_X before the fixed tie-breakers.
                        string descendigOrder = String.Empty;
                        if (direction == ListSortDirection.Descending)
                        {
                            descendigOrder = " DESC";
                        }
                        // With the column added by AddMusicSommelierAnalyzeStatusColumn and
                        // descending order this builds "_SOM_STAT DESC, [_SOM_X] DESC, CREATED,
                        // ARTIST_NAME, ALBUM_NAME, ALBUM_TRACK".
                        dataView.Sort = String.Format("{0}, [_SOM_X]{1}, CREATED, ARTIST_NAME, ALBUM_NAME, ALBUM_TRACK", sortColummName, descendigOrder);
                    }
                    else if (dataGridViewColumn.Name == "PLAY_STATUS_IMAGE")
                    {
                        // An empty Sort expression returns the view to the source row order
                        // instead of ordering by play state.
                        dataView.Sort = "";
                    }
                    else if (dataGridViewColumn.Name == "IMPORT_FOLDER")
                    {
                        // The folder column gives FILE_NAME the same direction as the folder, so
                        // files inside one folder follow the chosen order as well.
                        string fileNameDescOrderString = String.Empty;
                        if (direction == ListSortDirection.Descending)
                        {
                            fileNameDescOrderString = " DESC";
                        }
                        // With a bound field named IMPORT_FOLDER and descending order this builds
                        // "IMPORT_FOLDER DESC, FILE_NAME DESC, ARTIST_NAME, ALBUM_NAME,
                        // ALBUM_TRACK".
                        dataView.Sort = String.Format("{0}, {1}, ARTIST_NAME, ALBUM_NAME, ALBUM_TRACK", sortColummName, "FILE_NAME" + fileNameDescOrderString);
                    }
                    else
                    {
                        // Any other column falls back to artist, album and track as ascending
                        // tie-breakers after the clicked column.
                        dataView.Sort = String.Format("{0}, ARTIST_NAME, ALBUM_NAME, ALBUM_TRACK", sortColummName);
                    }

                    // The column is recorded even for the play-state case, so GetSortedColumn
                    // reports it with order code 0.
                    SortedColumn = dataGridViewColumn;
                    if (dataGridViewColumn.Name == "PLAY_STATUS_IMAGE")
                    {
                        // The play-state column is marked sorted with no order, matching the
                        // unsorted view set above.
                        SortOrder = SortOrder.None;
                    }
                    else
                    {
                        SortOrder = direction == ListSortDirection.Ascending ? SortOrder.Ascending : SortOrder.Descending;
                    }
                }
            }
            // Rows have moved, so the song-ID-to-row map must be rebuilt before the selection
            // restore and searchRow look rows up by song ID.
            UpdateRowIndexDictionary();
            // Listeners are told after the row map is current but before the saved selection is
            // put back.
            if (OnColumnSorted != null)
            {
                OnColumnSorted(this, EventArgs.Empty);
            }

            // このクリアは残さないとバグります。
            ClearSelection();

            // Reselects the held rows at their new positions while still locked, so these
            // programmatic selections are not fed back into the held-selection list.
            RollbackRowSelectionChangingState();
            // Releases the lock taken at the start of the method.
            UnlockRowSelectionChangingState();
        }

        #endregion

        #region プレイリスト自動表示時に使われるドラッグドロップ可能かを定義するプロパティ


        /// <summary>
        /// 表示行が絞られているなら **true** を返します。
        /// </summary>
        private bool IsRowsFilterd
        {
            get
            {
                // The view counts as narrowed when not every artist and album is selected or when
                // a search text is active.
                bool isSelectedAllAtristAndAlbbum = this.IsSelectedAllAtristAndAlbbum;

                // A narrowed view refuses reorder drops and drop-position lookups, since
                // GetMouseOverRowIndex and IsAcceptedDragDropForPlaylistNumberChange both check
                // this property.
                if (isSelectedAllAtristAndAlbbum.Equals(false) || this.IsSerchText.Equals(true))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        #endregion

        #region ファイル変数

        /// <summary>
        /// Where a left press landed on an already selected row; Point.Empty means no drag is
        /// pending. OnMouseMove starts the drag from it, and it is cleared when a drag starts or
        /// the button is released.
        /// </summary>
        private Point mouseDownPoint = Point.Empty;
        /// <summary>
        /// Set to the hovered row by OnDragOver and timerScroll_Tick; every other handler that
        /// touches it resets it to -1.
        /// </summary>
        private int _rowOver = -1;		// ドラッグ中のマウスオーバー位置を保持(-1で未選択)（ドラッグ中の、グリッド上でのMouseOverを意味し通常は無視する）

        /// <summary>
        /// Insertion position from GetMouseOverRowIndex: the hovered row, or the next index when
        /// the pointer is in the lower half of the row. DropRowIndex exposes it to DragDrop
        /// handlers.
        /// </summary>
        private int _dropRowIndex = -1;		// ドロップ位置を保持(-1で未選択)
        /// <summary>
        /// Name given to the column added by AddStarImageColumn; star-column lookups, cell
        /// formatting and header click redirection all match on it.
        /// </summary>
        private string StarImageColumnName = "FAVARIT_STAR_IMAGE";

        // ドロップラインが引かれた行インデックスです。
        private int _dropLineRowIndex = -1;

        /// <summary>
        /// true when the recorded drop line lies on the top edge of _dropLineRowIndex, false when
        /// it lies on the bottom edge.
        /// </summary>
        private bool _dropLineUpPos;
        /// <summary>
        /// Set on the first Return key down and cleared on key up or on a focus change, so holding
        /// Return raises OnEnterKeyDown only once.
        /// </summary>
        private bool _enterKeyDown;

        #endregion

        #region プレイリスト表示制御フラグ

        /// <summary>
        /// Backing value of IsPlaylist; forced to false when IsAutoPlaylist was true at the time it
        /// was assigned.
        /// </summary>
        private bool _isPlaylist;
        private DISPLAY_MODE _displayMode;
        /// <summary>
        /// Read by IsPlaylist's setter and IsSortAvailable; changing it alone does not recompute
        /// IsPlaylist.
        /// </summary>
        private bool _isAutoPlaylist;

        #endregion

        #region 列文字列描写色用


        /// <summary>
        /// Default gradient colours for a selected row: the two deactive colours apply when the
        /// grid lacks focus, the two active ones when it has focus.
        /// </summary>
        private Color _selectionDeactiveColorStart = Color.LightGray;
        private Color _selectionDeactiveColorEnd = Color.WhiteSmoke;
        private Color _selectionActiveColorStart = Color.FromArgb(39, 0, 61);
        private Color _selectionActiveColorEnd = Color.FromArgb(146, 138, 253);
        /// <summary>
        /// Outline colour drawn around each header cell by the CellPainting handler.
        /// </summary>
        private Color _columnGridColor = Color.FromArgb(58, 58, 58);

        /// <summary>
        /// Both gradient modes start at the enum's default value, LinearGradientMode.Horizontal,
        /// until set through the properties.
        /// </summary>
        private LinearGradientMode _selectionDeactiveGradientMode;
        private LinearGradientMode _selectionActiveGradientMode;

        #endregion

        #region ソート時のイメージ

        /// <summary>
        /// Arrow images drawn in sorted headers by GetDrawColumnInfo; a null image means no arrow
        /// is drawn for that direction.
        /// </summary>
        private Image _sortImageAscending;
        private Image _sortImageDescending;
        /// <summary>
        /// Image drawn in each filled slot of the rating stars; DrawStar draws nothing while it is
        /// null.
        /// </summary>
        private Image _startImage;

        #endregion

        #region 検索・アクセスするデータセット

        /// <summary>
        /// Cached view of the song attribute table sorted by SONG_ID, built on first use by
        /// _getSongAttForFind and reused afterwards.
        /// </summary>
        protected DataView _view_T_SONGATT;

        /// <summary>
        /// Used by OnCellFormatting to turn IMPORT_FOLDER plus FILE_NAME into the displayed path;
        /// while null the folder column shows its bound value.
        /// </summary>
        private Zalnodor.Music.File.ManagedPathContext _managedPathContext;

        #endregion

        #region ドラック＆ドロップ、プレイリスト表示制御フラグ


        /// <summary>
        /// Pending per-row selection changes keyed "songId_listId", filled by OnRowStateChanged and
        /// merged into _holdRowSelectionStateList on the next SelectionChanged, then emptied.
        /// </summary>
        private Dictionary<string, bool> _rowSelectionChangingStateList = new Dictionary<string, bool>();
        /// <summary>
        /// Keys of the rows that should be selected; it survives sorting and is applied by
        /// RollbackRowSelectionChangingState.
        /// </summary>
        private HoldRowSelectionStateList _holdRowSelectionStateList = new HoldRowSelectionStateList();
        /// <summary>
        /// While true, selection and current-cell changes are not recorded; it stays true until
        /// _lockRowSelectionChangingStateCount falls back to zero.
        /// </summary>
        private bool _lockRowSelectionChangingState;
        private int _lockRowSelectionChangingStateCount;
        /// <summary>
        /// Target and playlist the held selection belongs to; ResetRowSelectionChagingState clears
        /// both lists when either changes.
        /// </summary>
        private uint _rowSelectionTargetId;
        private string _rowSelectionPlaylistId = string.Empty;
        /// <summary>
        /// The current cell is saved by song ID, list ID and column name instead of by index, so
        /// RollbackCurrentCell can find it after rows move; empty and -1 mean nothing is saved.
        /// </summary>
        private string _currentCellSongId = string.Empty;
        private int _currentCellListId = -1;
        private string _currentCellColumnName = string.Empty;
        /// <summary>
        /// Row whose play icon shows _playbackStatus instead of its bound value; -1 when no row is
        /// marked.
        /// </summary>
        private int _playStatusRowIndex = -1;


        #endregion


        #region 現在（取得中・解析中）情報


        /// <summary>
        /// Song being analysed and its percentage; a null SongId means none. That song's rows show
        /// a progress bar instead of the status icon.
        /// </summary>
        private AnalyzingSongInfo _analyzingSongInfo;
        /// <summary>
        /// Source of the song attribute table read by _getSongAttForFind; it must be assigned
        /// through MasterDataBase before analysis status is looked up.
        /// </summary>
        private IMasterDatabase2 _dbMaster;
        /// <summary>
        /// Status applied to _playStatusRowIndex by OnCellFormatting; Min is the reset value.
        /// </summary>
        private PlayStatus _playbackStatus = PlayStatus.Min;

        /// <summary>
        /// Maps each song ID to the first row index that holds it in the current view order;
        /// rebuilt by UpdateRowIndexDictionary and null until first set.
        /// </summary>
        private Dictionary<string, int> _rowIndexDictionary;

        #endregion

        #region ラストウィナブルターゲットID

        /// <summary>
        /// ラストウィナブルターゲットID <br />
        /// カレント情報系のDataGridViewを使用するときの補償情報として使われる。<br />
        /// </summary>
        private uint _nowDisplaylingTargetId;

        /// <summary>
        ///  ラストウィナブルターゲットIDを取得・設定します。
        /// </summary>
        public uint NowTargetID
        {
            get
            {
                return _nowDisplaylingTargetId;
            }
            set
            {
                // searchRow and GetRowIndexBySongId answer -1 for any other target ID, and
                // OnMouseMove puts this value into the drag data, so it has to match the rows
                // currently bound.
                _nowDisplaylingTargetId = value;
            }
        }

        #endregion


        #region 再生状態イメージフィールド

        private System.Drawing.Image _playStateIconPlay;
        private System.Drawing.Image _playStateIconPause;
        private System.Drawing.Image _playStateIconDefault;
        private System.Drawing.Image _playStateIconLooupWait;
        private System.Drawing.Image _playStateIconGeneratingFingerprint;
        private System.Drawing.Image _playStateIconLookup;
        private System.Drawing.Image _playStateIconNotFound;
        private System.Drawing.Image _analyzeStateIconNotYet;
        private System.Drawing.Image _analyzeStateIconAnalyzed;
        private System.Drawing.Image _analyzeStateIconFailure;
        private System.Drawing.Image _analyzeStateIconSemiAnalyzed;
        private System.Drawing.Image _playStateIconCantPlay;

        /// <summary>
        /// 1x1 bitmap created on first need by OnCellFormatting and reused for header and
        /// out-of-range cells of the image columns.
        /// </summary>
        Bitmap bmpDummy = null;

        #endregion



        #region : コンストラクタ :

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public IxdavoDataGridView()
        {
            // このコールはデザイナで必要です。 
            InitializeComponent();

            // 追加の初期化処理はここで行います。
            this.ResetAnalyzingSongInfo();
        }

        #endregion

        #region : OnXXX :

        #region OnMouseDown


        /// <summary>
        /// マウスダウンイベントをハンドルします。 
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Every press starts with no pending drag and no drop position, clearing whatever an
            // earlier drag left behind.
            mouseDownPoint = Point.Empty;
            _dropRowIndex = -1;
            _rowOver = -1;
            // Only the left button can begin a drag; the right button only takes focus.
            if (e.Button.Equals(MouseButtons.Left))
            {
                DataGridView.HitTestInfo hitTestInfo;
                hitTestInfo = this.HitTest(e.X, e.Y);
                // A left press on a cell of a row that is already selected is held back instead of
                // reaching the base grid, so a multi-row selection is not collapsed to the clicked
                // row before it can be dragged.
                if (hitTestInfo.Type.Equals(DataGridViewHitTestType.Cell)
                    && (this.SelectedRows.Count > 0)
                    && this.Rows[hitTestInfo.RowIndex].Selected)
                {
                    // Recording the point marks the drag as pending; OnMouseMove compares later
                    // positions against it.
                    mouseDownPoint = new Point(e.X, e.Y);
                    // Returning skips base.OnMouseDown; OnMouseUp replays it if the press ends
                    // without a drag.
                    return;
                }
            }
            else if (e.Button.Equals(MouseButtons.Right))
            {
                // A right click takes focus first, so selected rows are painted with the active
                // gradient colours.
                this.Focus();
            }
            // All other presses get the grid's normal handling.
            base.OnMouseDown(e);
        }

        #endregion

        #region OnMouseMove


        /// <summary>
        /// マウスムーブイベントをハンドルします。 
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // A drag can only begin after OnMouseDown recorded a left press on a selected row.
            if (mouseDownPoint != Point.Empty)
            {
                //// もしドラック、左マウスボタンで
                Rectangle dragRect = new Rectangle(mouseDownPoint.X - SystemInformation.DragSize.Width / 2,
                                             mouseDownPoint.Y - SystemInformation.DragSize.Height / 2,
                                             SystemInformation.DragSize.Width,
                                             SystemInformation.DragSize.Height);

                DataObject dataObject;
                string[] dragSongIds;
                uint dragTargetId;


                // The system drag rectangle is centred on the press point, and the drag starts
                // only once the pointer leaves it; with a 4x4 drag size and a press at (100, 50)
                // the rectangle starts at (98, 48).
                if (!(dragRect.Contains(e.X, e.Y)))
                {
                    if (this.SelectedRows.Count > 0)
                    {
                        dataObject = new DataObject();
                        // Song IDs are taken in row order and stored with the current target ID
                        // under the program's own drag formats, which the drop checks in this
                        // class look for.
                        dragSongIds = GetSelectedRows();
                        dataObject.SetData(DragDropDataFormats.SongID, dragSongIds);
                        dragTargetId = NowTargetID;
                        dataObject.SetData(DragDropDataFormats.TargetId, dragTargetId);
                        // DoDragDrop returns only when the drop completes or is cancelled, so the
                        // resets below run after the drag is over.
                        this.DoDragDrop(dataObject, DragDropEffects.Copy);
                    }
                    _rowOver = -1;
                    // Removes any insertion line still drawn on screen once the drag has ended.
                    EraseDropLine();
                    // Clearing the point stops further moves from starting a second drag before
                    // the next press.
                    mouseDownPoint = Point.Empty;
                }
            }
            // The base grid still sees every move.
            base.OnMouseMove(e);
        }

        #endregion

        #region OnMouseUp


        /// <summary>
        /// マウスアップイベントをハンドルします。 
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Releasing the left button stops the auto-scroll timer that OnDragOver may have
            // started.
            if (e.Button.Equals(MouseButtons.Left))
            {
                this.timerScroll.Stop();

                // A recorded point here means the press was held back in OnMouseDown and no drag
                // started.
                if (mouseDownPoint != Point.Empty)
                {
                    DataGridView.HitTestInfo hitTestInfo;

                    hitTestInfo = this.HitTest(e.X, e.Y);
                    // Only a release over a cell replays the press; releasing elsewhere leaves the
                    // selection as it was.
                    if (hitTestInfo.Type.Equals(DataGridViewHitTestType.Cell))
                    {
                        mouseDownPoint = Point.Empty;
                        _rowOver = -1;

                        // Replaying base.OnMouseDown with the release event lets the click select
                        // rows the way an ordinary press would have.
                        base.OnMouseDown(e);
                    }
                }
            }
            // Cleared in every case so the next move cannot start a drag without a new press.
            mouseDownPoint = Point.Empty;
            _rowOver = -1;
            base.OnMouseUp(e);
        }

        #endregion

        #region OnDragDrop


        /// <summary>
        /// ドラックアンドドロップイベント通知を行います。 
        /// </summary>
        /// <param name="drgevent">DragEventArgs</param>
        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            // ファイルエクスプローラからのドロップでない場合のみこの処理を実行する。
            if (this.IsPlaylist == true)
            {
                // Only non-file drops are measured here; this branch runs only while IsPlaylist is
                // true, which DisplayMode sets only for TARGET_PLAYLIST.
                if (this.IsAcceptedDragDropFromExplore(drgevent) == false)
                {
                    // ドロップされた場所の、MouseOver行インデックスとドロップ行の
                    // インデックスを取得
                    int overIndex;
                    int dropIndex;
                    // Converts the drop's screen coordinates into the hovered row and drop
                    // position; nothing is stored when no row is found or the view is narrowed.
                    if (this.GetMouseOverRowIndex(drgevent.X, drgevent.Y, out overIndex, out dropIndex))
                    {

                        // Drop行インデックスのみ更新し、反映はOnMouseUp()にて行う
                        _dropRowIndex = dropIndex;
                    }
                    // OnMouseDown()の_rowOverの初期化処理を行う（_rowOverをOnMouseUp()にて初期化した場合、MouseDrag
                    // 中の表示の更新ができなくなるため、ここで初期化）
                    _rowOver = -1;

                    // 挿入ラインを消去
                    this.EraseDropLine();
                }
            }
            // The base handler raises DragDrop, where handlers can read the position just stored
            // through DropRowIndex.
            base.OnDragDrop(drgevent);
        }


        #endregion

        #region OnDragOver


        /// <summary>
        /// ドラックオーバーイベントをハンドルします。
        /// </summary>
        /// <param name="drgevent">DragEventArgs</param>
        protected override void OnDragOver(DragEventArgs drgevent)
        {
            // The effect starts as None, so a drag not accepted by one of the branches below shows
            // the no-drop cursor.
            drgevent.Effect = DragDropEffects.None;

            // File drops are decided by display mode alone and never draw an insertion line.
            if (IsDragDropFrimExplore(drgevent))
            {
                if (IsAcceptedDragDropFromExplore(drgevent) == true)
                {
                    drgevent.Effect = DragDropEffects.Copy;
                }
            }
            else if (IsAcceptedDragDropForPlaylistNumberChange(drgevent) == true)
            {
                // ドロップされた場所の、MouseOver行インデックスを取得
                int overIndex;
                int dropIndex;
                // found is false when the view is narrowed or the pointer is not over a row.
                bool found = GetMouseOverRowIndex(drgevent.X, drgevent.Y, out overIndex, out dropIndex);
                // The insertion line and drop position are tracked only in a playlist view.
                if (this.IsPlaylist == true)
                {
                    if (found)
                    {
                        // The line is redrawn only when the drop position changes, because a
                        // reversible line drawn twice at the same place cancels itself out.
                        if (_dropRowIndex.Equals(dropIndex) == false)
                        {
                            // 新しい行にマウスオーバーした

                            // 今回Drag中のマウスオーバー行の状態を保持
                            _rowOver = overIndex;

                            // 以下挿入ライン表示処理
                            _dropRowIndex = dropIndex;


                            // 今回Drag中のドロップ行の状態を保持し、挿入ラインを引く

                            // マウス座標をグリッドのクライアント座標に変換
                            Point clientPoint = this.PointToClient(new Point(drgevent.X, drgevent.Y));
                            // マウスオーバー行を取得
                            DataGridView.HitTestInfo hitTestInfo = this.HitTest(clientPoint.X, clientPoint.Y);
                            // マウスオーバー行の矩形領域座標を取得
                            Rectangle mouseOverRowRect = this.GetCellDisplayRectangle(hitTestInfo.ColumnIndex, hitTestInfo.RowIndex, false);

                            // 既に挿入ラインが引かれていたら消す
                            this.EraseDropLine();

                            // グリッドの垂直スクロールバー
                            ScrollBar verticalScrollBr = this.VerticalScrollBar;
                            // The line stops short of the vertical scroll bar when one is showing
                            // (Maximum above 1), so it is not drawn across the bar.
                            int width = 0;
                            // スクロールバーが表示されているときだけ、VerticalScrollBarの幅を使用
                            if (verticalScrollBr.Maximum > 1)
                            {
                                width = SystemInformation.VerticalScrollBarWidth;
                            }

                            Point beginPoint = Point.Empty;
                            Point endPoint = Point.Empty;
                            // When the drop index equals the hovered row the pointer is in the
                            // row's upper half, so the line goes on its top edge; otherwise the
                            // drop index is the next row and the line goes on the hovered row's
                            // bottom edge. Hovering row 5 gives drop index 5 and a line on the top
                            // of row 5, or drop index 6 and a line on the bottom of row 5.
                            if (this._dropRowIndex == hitTestInfo.RowIndex)
                            {
                                // マウスオーバー行（１行上に挿入するため）
                                // ドロップ座標はグリッドのクライアント座標からスクリーン座標に変換
                                beginPoint = this.PointToScreen(new Point(0, mouseOverRowRect.Top));
                                endPoint = this.PointToScreen(new Point(Right - width, mouseOverRowRect.Top));

                                // Records the row and edge so EraseDropLine can redraw exactly
                                // this line later.
                                this.SetDropLinePosition(hitTestInfo.RowIndex, true);
                            }
                            else
                            {
                                // マウスオーバー行のひとつ下（末尾行を含む）
                                // ドロップ座標はグリッドのクライアント座標からスクリーン座標に変換
                                beginPoint = this.PointToScreen(new Point(0, mouseOverRowRect.Bottom));
                                endPoint = this.PointToScreen(new Point(Right - width, mouseOverRowRect.Bottom));

                                this.SetDropLinePosition(hitTestInfo.RowIndex, false);
                            }
                            // スクリーン上に黒線を引く
                            ControlPaint.DrawReversibleLine(beginPoint, endPoint, Color.Black);
                        }
                        // Copy stays the effect while the pointer is over a row, even when the
                        // drop position has not changed.
                        drgevent.Effect = DragDropEffects.Copy;
                    }
                    else
                    {
                        // ドラックアンドドロップが不可なら、挿入ラインを消す
                        _dropRowIndex = -1;
                        // Without a valid row the line is removed so no stale insertion point
                        // stays on screen.
                        EraseDropLine();
                    }
                }
                if (this.IsPlaylist == true)
                {
                    // Hovering the drop position on the first or last displayed row starts the
                    // auto-scroll timer; timerScroll_Tick scrolls one row per tick and stops the
                    // timer itself.
                    int firstDisplayedRowIndex = this.Rows.GetFirstRow(DataGridViewElementStates.Displayed);
                    if (firstDisplayedRowIndex.Equals(_dropRowIndex))
                    {
                        this.timerScroll.Start();
                    }

                    if (this.Rows.GetLastRow(DataGridViewElementStates.Displayed).Equals(_dropRowIndex))
                    {
                        this.timerScroll.Start();
                    }
                }
            }
            // The base handler raises DragOver after the effect has been chosen here.
            base.OnDragOver(drgevent);
        }

        #endregion

        #region SetDropLinePosition

        /// <summary>
        /// ドロップする場所にインサートラインを表示する。
        /// This method is called by Drag Over.
        /// 
        /// </summary>
        /// <param name="dropRowIndex"></param>
        /// <param name="dropLineUp">true の場合は行の上端、false の場合は行の下端にドロップラインを引く。</param>
        private void SetDropLinePosition(int dropRowIndex, bool dropLineUp)
        {
            // Only one line is tracked at a time; callers erase before calling, so a call while a
            // line is still recorded keeps the old position.
            if (_dropLineRowIndex != -1)
            {
                return;
            }
            // Stores the row and edge of the line just drawn in OnDragOver.
            _dropLineRowIndex = dropRowIndex;
            _dropLineUpPos = dropLineUp;
        }
        #endregion

        #region EraseDropLine
        /// <summary>
        /// 直近でドロップが試行された行にドロップラインを消す
        /// </summary>
        private void EraseDropLine()
        {
            // -1 means no line is currently drawn.
            if (_dropLineRowIndex != -1)
            {
                // ドラッグ中に行が削除されると、行数に対して添え字（行位置）が大きくなることがあるため、
                // 行数を確認してから消去する。
                if (this.Rows.Count > _dropLineRowIndex)
                {
                    // The scroll-bar width is computed the same way as in OnDragOver, so the
                    // redrawn line ends at the same x.
                    ScrollBar verticalScrollBr = this.VerticalScrollBar;
                    int width = 0;
                    if (verticalScrollBr.Maximum > 1)
                    {
                        width = SystemInformation.VerticalScrollBarWidth;
                    }

                    Point beginPoint = Point.Empty;
                    Point endPoint = Point.Empty;


                    // Every cell in a row shares the row's top and bottom, so the play-status
                    // column's rectangle gives the right y; this expects that column to exist.
                    int cellIndexByName = this.Columns["PLAY_STATUS_IMAGE"].Index;
                    Rectangle dropRect = this.GetCellDisplayRectangle(cellIndexByName, _dropLineRowIndex, false);


                    // The edge recorded by SetDropLinePosition decides whether the top or bottom
                    // of the row is redrawn.
                    if (_dropLineUpPos)
                    {
                        //ドロップ座標はグリッドのクライアント座標からスクリーン座標に変換
                        beginPoint = this.PointToScreen(new Point(0, dropRect.Top));
                        endPoint = this.PointToScreen(new Point(Right - width, dropRect.Top));
                    }
                    else
                    {
                        //ドロップ座標はグリッドのクライアント座標からスクリーン座標に変換
                        beginPoint = this.PointToScreen(new Point(0, dropRect.Bottom));
                        endPoint = this.PointToScreen(new Point(Right - width, dropRect.Bottom));
                    }
                    // Drawing the reversible line again at the same coordinates erases it.
                    ControlPaint.DrawReversibleLine(beginPoint, endPoint, Color.Black);
                    // Marks that no line is drawn now.
                    _dropLineRowIndex = -1;
                }
                else
                {
                    // When the row no longer exists its line cannot be located again, so only the
                    // record is dropped.
                    _dropLineRowIndex = -1;
                }
            }
        }

        #endregion

        #region OnDragLeave


        /// <summary>
        /// ドラックリーブイベントをハンドルします。
        /// </summary>
        /// <param name="e">EventArgs</param>
        protected override void OnDragLeave(EventArgs e)
        {
            // Drag中のマウスオーバー行を消去
            this._rowOver = -1;

            // 挿入点を消し、ドロップしないようにする
            this._dropRowIndex = -1;

            // 挿入ラインを消す
            EraseDropLine();

            // The base handler raises DragLeave after the drag state has been reset.
            base.OnDragLeave(e);
        }

        #endregion

        #region OnKeyDown


        /// <summary>
        /// キーダウンイベントをハンドルします。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Return is consumed here and never reaches the base grid, so it does not move the
            // current cell; it raises OnEnterKeyDown instead.
            if (e.KeyCode == Keys.Return)
            {
                // Repeated key-down messages from holding Return are ignored until OnKeyUp clears
                // the flag.
                if (!_enterKeyDown)
                {
                    this.EnterKeyEventNotify();
                    _enterKeyDown = true;
                }
            }
            else
            {
                // Every other key keeps the grid's normal keyboard handling.
                base.OnKeyDown(e);
            }
        }
        #endregion

        #region OnKeyUp


        /// <summary>
        /// キーアップイベントをハンドルします。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Releasing Return re-arms the notification for the next press.
            if (e.KeyCode == Keys.Return)
            {
                _enterKeyDown = false;
            }
            base.OnKeyUp(e);
        }

        #endregion

        #region OnScroll


        /// <summary>
        /// スクロールイベントをハンドルします。
        /// 横スクロール時は選択行を再描画します。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnScroll(ScrollEventArgs e)
        {
            // The selection gradient's width depends on HorizontalScrollingOffset in the row
            // prepaint handler, so selected rows are repainted after a horizontal scroll.
            if (e.ScrollOrientation.Equals(ScrollOrientation.HorizontalScroll))
            {
                foreach (DataGridViewRow row in this.SelectedRows)
                {
                    if (row.Selected)
                    {
                        InvalidateRow(row.Index);
                    }
                }
            }
            base.OnScroll(e);
        }

        #endregion

        #endregion

        #region : Private Method :

        #region GetMouseOverRowIndex


        /// <summary>
        /// マウスオーバー位置の行の情報を取得します。
        /// </summary>
        /// <param name="mouseX">マウスＸ座標</param>
        /// <param name="mouseY">マウスＹ座標</param>
        /// <param name="overIdex">(OUT)マウスオーバー行</param>
        /// <param name="dropIndex">(OUT)ドロップ行</param>
        /// <returns>取得成功</returns>
        private bool GetMouseOverRowIndex(int mouseX, int mouseY, out int overIdex, out int dropIndex)
        {
            // Both out values start at -1 and the result at false, which is what callers see when
            // no row is found.
            bool result = false;

            overIdex = -1;
            dropIndex = -1;

            // マウス位置のRowIndexを取得（画面上の位置からクライアント座標に変換）
            Point clientPoint;
            DataGridView.HitTestInfo hitTestInfo;
            // Nothing is reported while IsRowsFilterd is true.
            if (this.IsRowsFilterd.Equals(false))
            {
                // The drag event's coordinates are screen positions and must become client
                // positions before hit testing.
                clientPoint = this.PointToClient(new Point(mouseX, mouseY));

                // マウスオーバー行のRowIndexを取得可能かどうかにより分岐
                hitTestInfo = this.HitTest(clientPoint.X, clientPoint.Y);
                // A row index of -1 means the point is not over a row, such as over the header or
                // the empty area below the rows.
                if (hitTestInfo.RowIndex.Equals(-1) == false)
                {
                    int rowHeight = Rows[hitTestInfo.RowIndex].Height;
                    // The row is split at half its height: a row with RowY 42 and height 21 gives
                    // threshold 52, so pointer y 53 or more drops below it (row + 1) and y up to
                    // 52 drops at the row itself.
                    int thresholdY = hitTestInfo.RowY + rowHeight / 2;

                    if (clientPoint.Y > thresholdY)
                    {
                        overIdex = hitTestInfo.RowIndex;
                        dropIndex = hitTestInfo.RowIndex + 1;
                    }
                    else
                    {
                        overIdex = hitTestInfo.RowIndex;
                        dropIndex = hitTestInfo.RowIndex;
                    }
                    result = true;
                }
            }
            return result;
        }
        #endregion

        #region SortEnabled


        /// <summary>
        /// ソート可否を切り替えます。
        /// </summary>
        /// <param name="enabled">ソート可否</param>
        private void SortEnabled(bool enabled)
        {
            // Sorting is switched for every column at once; IsPlaylist calls this so the manual
            // order of a playlist cannot be re-sorted from the headers.
            DataGridViewColumnSortMode sortMode;
            if (enabled)
            {
                sortMode = DataGridViewColumnSortMode.Automatic;
            }
            else
            {
                sortMode = DataGridViewColumnSortMode.NotSortable;
            }
            // This overwrites every column's sort mode, including one set to Programmatic or
            // NotSortable when the column was added.
            foreach (DataGridViewColumn column in this.Columns)
            {
                column.SortMode = sortMode;
            }
        }

        #endregion

        #region IsPlaylist


        /// <summary>
        /// プレイリスト表示中かどうかを取得・設定します。
        /// 自動プレイリストの場合は常に false となります。
        /// </summary>
        private bool IsPlaylist
        {
            get
            {
                return _isPlaylist;
            }
            set
            {
                // IsAutoPlaylist is read only when this property is assigned, so it must already
                // be set when DisplayMode assigns IsPlaylist.
                if (IsAutoPlaylist)
                {
                    _isPlaylist = false;
                }
                else
                {
                    _isPlaylist = value;
                }
                // A playlist view disables sorting and any other view enables it.
                SortEnabled(!_isPlaylist);
            }
        }

        #endregion

        #region timerScroll_Tick


        /// <summary>
        /// スクロールタイマーループ処理を行います。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timerScroll_Tick(object sender, EventArgs e)
        {
            // The variable is reused below to hold the last displayed row.
            int firstDisplayedRowIndex = 0;

            Point clientPoint;
            DataGridView.HitTestInfo hitTestInfo;

            // A timer tick has no mouse arguments, so the cursor position is read directly.
            clientPoint = this.PointToClient(new Point(Cursor.Position.X, Cursor.Position.Y));
            hitTestInfo = this.HitTest(clientPoint.X, clientPoint.Y);
            // Over the column header the grid scrolls up one row per tick and makes the newly
            // revealed first row the drop target.
            if (hitTestInfo.Type.Equals(DataGridViewHitTestType.ColumnHeader))
            {
                firstDisplayedRowIndex = this.Rows.GetFirstRow(DataGridViewElementStates.Displayed);
                if (firstDisplayedRowIndex > 0)
                {
                    firstDisplayedRowIndex--;
                    // With row 10 first on screen, row 9 becomes the first scrolling row and the
                    // drop target.
                    this.FirstDisplayedScrollingRowIndex = firstDisplayedRowIndex;
                    _dropRowIndex = firstDisplayedRowIndex;
                    _rowOver = firstDisplayedRowIndex;
                    this.Invalidate();
                    return;
                }
                // At the top row there is nothing left to reveal, so the timer stops.
                this.timerScroll.Stop();
                this.Invalidate();
                return;
            }
            // Here the variable holds the last displayed row.
            firstDisplayedRowIndex = this.Rows.GetLastRow(DataGridViewElementStates.Displayed);
            // Scrolling down continues only while the drop target is still the last displayed row;
            // once the pointer moves elsewhere the timer stops.
            if (this._dropRowIndex.Equals(firstDisplayedRowIndex))
            {
                if (firstDisplayedRowIndex < this.Rows.Count)
                {
                    // The reversible line is erased before scrolling moves the pixels under it.
                    this.EraseDropLine();
                    // Scrolls down by one row, then makes the new first scrolling row the drop
                    // target and hovered row.
                    this.FirstDisplayedScrollingRowIndex = this.FirstDisplayedScrollingRowIndex + 1;
                    this._dropRowIndex = this.FirstDisplayedScrollingRowIndex;
                    this._rowOver = this._dropRowIndex;
                    // When the last displayed row is already the grid's last row there is nothing
                    // further to reveal, so the timer stops.
                    if (firstDisplayedRowIndex == (this.Rows.Count - 1))
                    {
                        this.timerScroll.Stop();
                        return;
                    }
                    this.Invalidate();
                    return;
                }
                this.timerScroll.Stop();
                return;
            }
            // Any other pointer position ends auto-scrolling.
            this.timerScroll.Stop();
        }

        #endregion

        #region スターイメージ


        /// <summary>
        /// スターイメージ使用可能でデータグリッドにカラムを追加する。
        /// 第一引数	カラムのヘッダテキスト
        /// 第二引数	カラムの表示されている列インデックス
        /// 第三引数	カラムの幅
        /// 第四引数	カラムの表示可否
        /// </summary>
        public void AddStarImageColumn(string headerText, int displayIndex, int width, bool visible)
        {
            // The star column has no DataPropertyName; OnCellFormatting builds its images from
            // USER_RATING, and header clicks on it are passed on as clicks on USER_RATING.
            DataGridViewImageColumn starImageColumn = new DataGridViewImageColumn();
            starImageColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            starImageColumn.ImageLayout = DataGridViewImageCellLayout.Normal;

            starImageColumn.Name = StarImageColumnName;
            starImageColumn.Width = width;
            starImageColumn.DisplayIndex = displayIndex;
            starImageColumn.HeaderText = headerText;
            // Automatic sorting here is replaced when SortEnabled next runs for all columns.
            starImageColumn.SortMode = DataGridViewColumnSortMode.Automatic;
            starImageColumn.Visible = visible;

            // Adding a second column under the same name would leave StarImageColumnName lookups
            // finding only one of them.
            this.Columns.Add(starImageColumn);
        }
        /// <summary>
        /// スターイメージ使用可能でデータグリッドに非表示のカラムを追加する。
        /// </summary>
        public void AddStarImageColumn()
        {
            // The parameterless form adds the same column hidden, with default width and position.
            DataGridViewImageColumn starImageColumn = new DataGridViewImageColumn();
            starImageColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            starImageColumn.ImageLayout = DataGridViewImageCellLayout.Normal;

            starImageColumn.Name = StarImageColumnName;
            starImageColumn.Visible = false;

            this.Columns.Add(starImageColumn);
        }
        /// <summary>
        /// データグリッドのスターイメージカラムを削除する
        /// </summary>
        public void RemoveStarImageColumn()
        {
            this.Columns.Remove(StarImageColumnName);
        }
        /// <summary>
        /// データグリッドのスターイメージカラムの表示／非表示をする。
        /// </summary>
        public void VisibleStarImageColumn(int displayIndex, bool visible)
        {
            // The name indexer returns null for a missing column, so the call does nothing until a
            // star column has been added.
            if (this.Columns[StarImageColumnName] != null)
            {
                this.Columns[StarImageColumnName].DisplayIndex = displayIndex;
                this.Columns[StarImageColumnName].Visible = visible;
            }
        }

        /// <summary>
        /// データグリッドのスターイメージカラムの表示／非表示をする。
        /// </summary>
        public void VisibleStarImageColumn(bool visible)
        {
            if (this.Columns[StarImageColumnName] != null)
            {
                // Keeps the column's current display position and changes only its visibility.
                this.VisibleStarImageColumn(this.Columns[StarImageColumnName].DisplayIndex, visible);
            }
        }

        /// <summary>
        /// データグリッドのスターイメージのカラムを取得する
        /// </summary>
        public DataGridViewColumn GetStarImageColumn()
        {
            // null is returned when no star column has been added.
            DataGridViewColumn column = null;

            if (this.Columns[StarImageColumnName] != null)
            {
                column = this.Columns[StarImageColumnName];
            }
            return column;
        }

        /// <summary>
        /// データグリッドのスターイメージのカラム名を取得する。
        /// </summary>
        public string GetStartImageColumnName()
        {
            // Returns null instead of the name when the column has not been added.
            if (this.Columns[StarImageColumnName] != null)
            {
                return StarImageColumnName;
            }
            return null;
        }

        #endregion

        #region ドラッグドロップ判定

        /// <summary>
        /// エクスプローラからのドロップを受け付けるかどうかを判定します。
        /// </summary>
        public bool IsAcceptedDragDropFromExplore(DragEventArgs e)
        {
            // The checks run in order, so a file drop is accepted in LIBRARY_ALLSONGS whatever
            // else it carries, and in LIBRARY_ALLVIDEOS only when it carries no song ID or
            // playlist data; every other case answers false.
            bool result = false;
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                if (this.DisplayMode.Equals(DISPLAY_MODE.LIBRARY_ALLSONGS))
                {
                    result = true;
                }
                else if (this.DisplayMode.Equals(DISPLAY_MODE.LIBRARY_PLAYLIST))
                {
                    result = false;
                }
                else if (this.DisplayMode.Equals(DISPLAY_MODE.TARGET_ALLSONGS) || this.DisplayMode.Equals(DISPLAY_MODE.TARGET_PLAYLIST))
                {
                    result = false;
                }
                else if (e.Data.GetDataPresent(DragDropDataFormats.SongID) || e.Data.GetDataPresent(DragDropDataFormats.PaylistInfo))
                {
                    result = false;
                }
                else if (this.DisplayMode.Equals(DISPLAY_MODE.LIBRARY_ALLVIDEOS))
                {
                    result = true;
                }
                else if (this.DisplayMode.Equals(DISPLAY_MODE.TARGET_ALLVIDEOS))
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// プレイリスト内の曲順変更のドロップを受け付けるかどうかを判定します。
        /// </summary>
        public bool IsAcceptedDragDropForPlaylistNumberChange(DragEventArgs e)
        {
            bool result = false;
            // A reorder drop needs song ID data, a playlist view and a view that is not narrowed.
            if (e.Data.GetDataPresent(DragDropDataFormats.SongID) && this.IsPlaylist)
            {
                if (this.IsRowsFilterd.Equals(false))
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// エクスプローラからのドラッグかどうかを判定します。
        /// </summary>
        public bool IsDragDropFrimExplore(DragEventArgs e)
        {
            // Any drag carrying the file-drop format counts as coming from Explorer.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 表示モードを取得・設定します。
        /// </summary>
        public DISPLAY_MODE DisplayMode
        {
            get
            {
                return _displayMode;
            }
            set
            {
                _displayMode = value;
                // Only TARGET_PLAYLIST turns playlist behaviour on, the other listed modes turn it
                // off, and an unlisted mode leaves it unchanged.
                switch (_displayMode)
                {
                    case DISPLAY_MODE.LIBRARY_ALLSONGS:
                    case DISPLAY_MODE.LIBRARY_PLAYLIST:
                    case DISPLAY_MODE.TARGET_ALLSONGS:
                        this.IsPlaylist = false;
                        break;
                    case DISPLAY_MODE.TARGET_PLAYLIST:
                        this.IsPlaylist = true;
                        break;
                    case DISPLAY_MODE.LIBRARY_ALLVIDEOS:
                    case DISPLAY_MODE.TARGET_ALLVIDEOS:
                        this.IsPlaylist = false;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 自動プレイリスト表示中かどうかを取得・設定します。
        /// </summary>
        public bool IsAutoPlaylist
        {
            get
            {
                return _isAutoPlaylist;
            }
            set
            {
                // Setting this does not recompute IsPlaylist; it takes effect the next time
                // DisplayMode is assigned.
                _isAutoPlaylist = value;
            }
        }

        /// <summary>
        /// ドロップ位置の行インデックスを取得します。
        /// </summary>
        public int DropRowIndex
        {
            get
            {
                // -1 when there is no drop position; otherwise the hovered row or the one after
                // it, so it can equal the row count after a drop below the last row.
                return _dropRowIndex;
            }
        }

        #endregion

        #region SelectedRow結果取得

        /// <summary>
        /// 選択行の楽曲ＩＤを行順に取得します。
        /// </summary>
        /// <returns>選択が無い場合は null</returns>
        public string[] GetSelectedRows()
        {
            // Returns null rather than an empty array when no row is selected.
            List<string> songIdList = GetSelectedRowList();
            string[] songIds = null;
            if (songIdList != null && songIdList.Count > 0)
            {
                songIds = songIdList.ToArray();
            }
            return songIds;
        }

        /// <summary>
        /// 選択行の楽曲ＩＤリストを行順に取得します。
        /// </summary>
        /// <returns>選択が無い場合は null</returns>
        public List<string> GetSelectedRowList()
        {
            List<string> songIdList = null;
            // SelectedRows is collected in its own order and then sorted with DragSongInfo's
            // comparison before the IDs are copied out.
            if (Rows.GetRowCount(DataGridViewElementStates.Selected) > 0)
            {
                List<DragSongInfo> infoList = new List<DragSongInfo>();
                string songId;
                DragSongInfo info;
                foreach (DataGridViewRow row in SelectedRows)
                {
                    // Every selected row needs a non-null SONG_ID value.
                    songId = row.Cells["SONG_ID"].Value.ToString();
                    info = new DragSongInfo(row.Index, songId);
                    infoList.Add(info);
                }
                // Sorting uses DragSongInfo's own comparison.
                infoList.Sort();
                songIdList = new List<string>();
                foreach (DragSongInfo sortedInfo in infoList)
                {
                    songIdList.Add(sortedInfo.SongId);
                }
            }
            return songIdList;
        }

        /// <summary>
        /// 選択行のドラッグ情報を行順に取得します。
        /// </summary>
        public List<DragSongInfo> GetDragSongInfo()
        {
            // Unlike GetSelectedRowList, this returns an empty list rather than null when nothing
            // is selected.
            List<DragSongInfo> infoList = new List<DragSongInfo>();
            string songId;
            DragSongInfo info;
            foreach (DataGridViewRow row in SelectedRows)
            {
                songId = row.Cells["SONG_ID"].Value.ToString();
                info = new DragSongInfo(row.Index, songId);
                infoList.Add(info);
            }
            infoList.Sort();
            return infoList;
        }

        /// <summary>
        /// 選択行のうち先頭の行インデックスを取得します。
        /// </summary>
        /// <returns>選択が無い場合は -1</returns>
        public int GetStartSeletedRowIndex()
        {
            int result = -1;
            List<DragSongInfo> infoList = GetDragSongInfo();
            if (infoList != null && 0 < infoList.Count)
            {
                // The first entry after sorting gives the index; an empty list leaves -1.
                result = infoList[0].RowIndex;
            }
            return result;
        }

        /// <summary>
        /// ＤａｔａＳｏｕｒｃｅの楽曲ＩＤリストを得る。
        /// </summary>
        /// <returns></returns>
        public string[] GetSongIds()
        {
            string[] songIds = null;
            // Only a DataTable source is read; with a DataView source the result is null. IDs
            // follow the table's DefaultView order, so the current sort applies.
            DataTable table = this.DataSource as DataTable;
            if (table != null)
            {
                int rowCount = table.DefaultView.Count;
                songIds = new string[rowCount];
                DataRow row = null;
                for (int i = 0; i < rowCount; ++i)
                {
                    row = table.DefaultView[i].Row;
                    songIds[i] = (string)row["SONG_ID"];
                }
            }
            return songIds;
        }

        #endregion

        #region 行選択状態

        /// <summary>
        /// カラムクリック時にソートするためのロジック
        /// ソートしても行の選択状態がリセットされないようにするため
        /// </summary>
        public void LockRowSelectionChangingState()
        {
            // Calls nest: two locks followed by one unlock leave the grid locked with count 1.
            _lockRowSelectionChangingState = true;
            _lockRowSelectionChangingStateCount++;
        }
        /// <summary>
        /// カラムクリック時にソートするためのロジック
        /// ソートしても行の選択状態がリセットされないようにするため
        /// </summary>
        public void UnlockRowSelectionChangingState()
        {
            // The lock is released only when the count reaches zero.
            _lockRowSelectionChangingStateCount--;
            if (_lockRowSelectionChangingStateCount <= 0)
            {
                _lockRowSelectionChangingState = false;
            }

            // An extra unlock is clamped back to 0, so the next lock starts the count from 1
            // again.
            if ( _lockRowSelectionChangingStateCount < 0 )
            {
                _lockRowSelectionChangingStateCount = 0;
            }
        }

        /// <summary>
        /// 検索等の理由で一時的に表示限定しているとき、その表示範囲以外の
        /// 選択状態を記憶するコード。
        /// このコードがないと表示限定している場合の、ソートや選択が非常に困難になる。
        /// </summary>
        private void AddRowSelectionChangingState(DataGridViewRow row)
        {
            // Changes made while locked, as during Sort or a rollback, are not recorded.
            if (!_lockRowSelectionChangingState)
            {
                string songId = (string)row.Cells["SONG_ID"].Value;
                // Rows without a song ID are skipped.
                if (songId != null && songId != string.Empty)
                {
                    bool selected;
                    int listId = (int)row.Cells["LISTSONG_ID"].Value;
                    // Song "S42" with list ID 7 gives key "S42_007"; list ID 1234 gives
                    // "S42_1234", since D3 only pads to three digits.
                    string key = String.Format("{0}_{1:D3}", songId, listId);
                    // Only the latest selected value per key is kept until
                    // SetRowSelectionChangingState consumes the list.
                    if (!_rowSelectionChangingStateList.TryGetValue(key, out selected))
                    {
                        _rowSelectionChangingStateList.Add(key, row.Selected);
                    }
                    else
                    {
                        if (selected != row.Selected)
                        {
                            _rowSelectionChangingStateList[key] = row.Selected;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Merges pending changes: a key whose last recorded state is selected is added to the held
        /// list, and one whose last state is deselected is removed from it.
        /// </summary>
        private void SetRowSelectionChangingState()
        {
            if (!_lockRowSelectionChangingState)
            {
                bool selected;
                foreach (string key in _rowSelectionChangingStateList.Keys)
                {
                    selected = _rowSelectionChangingStateList[key];

                    if (selected)
                    {
                        if (!_holdRowSelectionStateList.Contains(key))
                        {
                            _holdRowSelectionStateList.Add(key);
                        }
                    }
                    else
                    {
                        if (_holdRowSelectionStateList.Contains(key))
                        {
                            _holdRowSelectionStateList.Remove(key);
                        }
                    }
                }
                // When the view is narrowed, the held list is afterwards pruned by
                // UpdateUnvisibleSelectionChangingState.
                if (!this.IsSelectedAllAtristAndAlbbum || this.IsSerchText)
                {
                    this.UpdateUnvisibleSelectionChangingState();
                }
            }
            // The pending list is emptied even while locked, so changes recorded before a lock are
            // discarded rather than merged later.
            _rowSelectionChangingStateList.Clear();
        }

        /// <summary>
        /// ロックがかかっていない状態でコールする事を想定。
        /// (targetId, playlistId)が、前回と異なっている場合に、行の
        /// 選択状態記憶の初期化を行う。
        /// </summary>
        public void ResetRowSelectionChagingState(uint targetId, string playlistId)
        {
            // Does nothing while locked.
            if (!_lockRowSelectionChangingState)
            {
                // The stored pair starts as 0 and an empty playlist ID, so the first call with any
                // other pair clears both lists.
                if (_rowSelectionTargetId != targetId || _rowSelectionPlaylistId != playlistId)
                {
                    _rowSelectionChangingStateList.Clear();
                    _holdRowSelectionStateList.Clear();

                    _rowSelectionTargetId = targetId;
                    _rowSelectionPlaylistId = playlistId;
                }
            }
        }


        /// <summary>
        /// 検索、標準表示などで行数が変動する際に選択状態も併せて更新するコード。
        /// このコードがないと表示限定している場合の、検索や選択が非常に困難になる。
        /// </summary>
        public void UpdateUnvisibleSelectionChangingState()
        {
            // Nothing changes when no key is held or the grid has no rows.
            if (_holdRowSelectionStateList.Count > 0)
            {
                int rowCount = this.Rows.Count;
                if (rowCount > 0)
                {
                    int foundCount = 0;
                    List<string> checkedSongs = new List<string>();
                    // Only a DataTable source is scanned; with any other source no key is found
                    // and the held list ends up empty.
                    DataTable dt = this.DataSource as DataTable;
                    if (dt != null)
                    {
                        string songId;
                        int listId;
                        string key;
                        DataRow row;
                        // This walks the displayed rows (the table's DefaultView) by index up to
                        // the grid's row count, which assumes the view has at least that many
                        // rows. It stops early once every held key has been found.
                        for (int i = 0; i < rowCount; i++)
                        {
                            row = dt.DefaultView[i].Row;
                            songId = (string)row["SONG_ID"];
                            listId = (int)row["LISTSONG_ID"];
                            key = String.Format("{0}_{1:D3}", songId, listId);
                            // Each key found in the scanned rows is kept; the scan stops early
                            // once as many keys have been found as are held.
                            if (_holdRowSelectionStateList.Contains(key))
                            {
                                checkedSongs.Add(key);
                                foundCount++;
                            }
                            if (foundCount >= _holdRowSelectionStateList.Count)
                            {
                                break;
                            }
                        }
                    }

                    // The held list is replaced by the keys found, through the implicit conversion
                    // from List<string>; keys not present in the scanned rows are dropped.
                    _holdRowSelectionStateList.Clear();
                    _holdRowSelectionStateList = checkedSongs;
                }
            }
        }

        /// <summary>
        /// 全行の選択状態情報をクリアします。
        /// </summary>
        public void ClearRowSelectionChangingState()
        {
            // Clears held and pending selection and the saved current cell together.
            _holdRowSelectionStateList.Clear();
            _rowSelectionChangingStateList.Clear();
            this.ClearCurrentCellInfo();
        }

        /// <summary>
        /// Splits a "songId_listId" key back into its parts.
        /// </summary>
        private void splitKey(string key, ref string songId, ref int listId)
        {
            // The key is split at the last "_", so song IDs that contain "_" stay whole.
            int separator = key.LastIndexOf('_');
            // The key is split at its last underscore, so "S_42_007" gives song ID "S_42" and list
            // ID 7.
            songId = key.Substring(0, separator);
            listId = int.Parse(key.Substring(separator + 1));
        }
        /// <summary>
        /// 現在のレイアウトにデータを当てはめ行選択状態をロールバックするロジック。
        /// </summary>
        public void RollbackRowSelectionChangingState()
        {
            // Without a row dictionary the song IDs cannot be placed, so the current selection is
            // left untouched.
            if (_rowIndexDictionary == null )
            {
                return;
            }

            // An empty grid also leaves the selection untouched.
            if (this.Rows.Count <= 0)
            {
                return;
            }

            // All selection is cleared first, so rows left selected by the sort do not stay
            // selected.
            this.ClearSelection();

            // With nothing held the grid ends with no selection.
            if (_holdRowSelectionStateList.Count <= 0)
            {
                return;
            }

            // Restoring the current cell comes first, so the row selections set below are applied
            // after it.
            RollbackCurrentCell();

            Dictionary<string, object>.Enumerator dirEnume = _holdRowSelectionStateList.Enum;
            string songId = "";
            int listId = 0;
            while (dirEnume.MoveNext())
            {
                splitKey(dirEnume.Current.Key, ref songId, ref listId);
                // A song ID maps only to the first row that carries it, so a held key is restored
                // only when that row's LISTSONG_ID also matches.
                if (_rowIndexDictionary.ContainsKey(songId))
                {
                    DataGridViewRow row = this.Rows[_rowIndexDictionary[songId]];
                    if (listId == (int)row.Cells["LISTSONG_ID"].Value)
                    {
                        row.Selected = true;
                    }
                }
            }
        }

        /// <summary>
        /// GridViewの選択行を解除する
        /// </summary>
        private void ClearRowSelection()
        {
            this.ClearSelection();
        }

        /// <summary>
        /// 表示中の選択状態情報をすべて保存リストから削除します。
        /// </summary>
        public void RemoveCurrentGridSelectionFromSaveList()
        {
            // 選択数を取得
            int count = Rows.GetRowCount(DataGridViewElementStates.Selected);

            DataGridViewRow row;
            string songId;
            int listId;
            string key;
            // 選択行分ループ
            for (int i = 0; i < count; i++)
            {
                // Rows are taken through SelectedRows, whose count was read once before the loop.
                row = SelectedRows[i];
                songId = (string)row.Cells["SONG_ID"].Value;
                listId = (int)row.Cells["LISTSONG_ID"].Value;
                key = String.Format("{0}_{1:D3}", songId, listId);
                if (_holdRowSelectionStateList.Contains(key))
                {
                    _holdRowSelectionStateList.Remove(key);
                }
            }
        }
        /// <summary>
        /// 指定した曲を保存リストから削除します。
        /// </summary>
        public void RemoveCurrentGridSelectionFromSaveList(string songId, int listNo)
        {
            // A null or empty song ID or a negative list number is ignored.
            if (string.IsNullOrEmpty(songId) || listNo < 0)
            {
                return;
            }
            // Uses the same key format as the held list.
            string key = String.Format("{0}_{1:D3}", songId, listNo);
            if (_holdRowSelectionStateList.Contains(key))
            {
                _holdRowSelectionStateList.Remove(key);
            }
        }

        /// <summary>
        /// カレントセルの移動があったタイミングで呼び出される。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnCurrentCellChanged(EventArgs e)
        {
            // The cell is recorded before the base raises CurrentCellChanged.
            UpdateCurrentCellInfo();
            base.OnCurrentCellChanged(e);
        }
        /// <summary>
        /// カレントセル表示情報を更新する。
        /// </summary>
        private void UpdateCurrentCellInfo()
        {
            // Skipped while locked, so current-cell moves caused by sorting do not overwrite the
            // cell to be restored.
            if (!_lockRowSelectionChangingState && this.CurrentCell != null)
            {
                DataGridViewRow row = this.Rows[this.CurrentCell.RowIndex];
                _currentCellSongId = (string) row.Cells["SONG_ID"].Value;
                _currentCellListId = (int) row.Cells["LISTSONG_ID"].Value;
                _currentCellColumnName = this.Columns[this.CurrentCell.ColumnIndex].Name;
            }
        }
        /// <summary>
        /// 現在のカレントセル表示情報を破棄する。
        /// </summary>
        public void ClearCurrentCellInfo()
        {
            _currentCellSongId = string.Empty;
            _currentCellListId = -1;
            _currentCellColumnName = string.Empty;
        }
        /// <summary>
        /// 登録されているカレントセル表示情報を元に、カレントセルの書き戻しをする。
        /// </summary>
        public void RollbackCurrentCell()
        {
            if (!string.IsNullOrEmpty(_currentCellSongId) && _currentCellListId != -1)
            {
                // The row is looked up by song and list ID under the current target, so a row that
                // has moved is still found.
                int rowIndex = this.GetRowIndexBySongId(this.NowTargetID, _currentCellSongId, _currentCellListId, true);
                if (rowIndex >= 0)
                {
                    DataGridViewCellCollection currentCells = this.Rows[rowIndex].Cells;
                    int columnIndex = currentCells[_currentCellColumnName].ColumnIndex;
                    // Walks left from the saved column to the nearest visible one; if column 5 is
                    // now hidden and column 4 visible, column 4 becomes current, and with no
                    // visible column found the current cell is left alone.
                    for ( ; 0 <= columnIndex && !currentCells[columnIndex].Visible; columnIndex--)
                    {
                    }
                    if (0 <= columnIndex)
                    {
                        // The adjusted column name is saved so later rollbacks start from the
                        // column actually used.
                        _currentCellColumnName = this.Columns[columnIndex].Name;
                        this.CurrentCell = currentCells[columnIndex];
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// エンターキー入力イベント発行。
        /// </summary>
        private void EnterKeyEventNotify()
        {
            // The event is raised only when a handler is attached.
            if (OnEnterKeyDown != null)
            {
                OnEnterKeyDown(this, System.EventArgs.Empty);
            }
        }

        #region PlayStateColumnHeaderClickEvent

        /// <summary>
        /// 再生状態カラムヘッダクリックイベント発行。
        /// </summary>
        private void PlayStateColumnHeaderClickEvent()
        {
            // The event is raised only when a handler is attached.
            if (PlayStateColumnHeaderClick != null)
            {
                PlayStateColumnHeaderClick(this, EventArgs.Empty);
            }
        }
        #endregion


        public bool IsSortAvailable
        {
            get
            {
                // Sorting is unavailable only in a playlist view that is not an auto playlist.
                if (IsPlaylist == true && IsAutoPlaylist == false)
                {
                    return false;
                }
                return true;
            }
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            // Text turns gray while the grid is disabled and black again when it is enabled.
            if (this.Enabled == true)
            {
                this.ForeColor = Color.Black;
            }
            else
            {
                this.ForeColor = Color.Gray;
            }
            base.OnEnabledChanged(e);
        }

        /// <summary>
        /// 行が選択状態にあるものを得る。
        /// </summary>
        /// <returns>行インデックス順に並べた選択行のリスト</returns>
        public List<DataGridViewRow> GetSelectedRowsByIndexSort()
        {
            // Returns an empty list when nothing is selected; otherwise the selected rows sorted
            // by Index through CompareRowIndex.
            List<DataGridViewRow> rowResults = new List<DataGridViewRow>();
            // 選択数を取得
            int count = Rows.GetRowCount(DataGridViewElementStates.Selected);
            if (0 < count)
            {
                // 選択行分ループ
                DataGridViewRow row;
                for (int i = 0; i < count; i++)
                {
                    row = SelectedRows[i];
                    rowResults.Add(row);
                }
                rowResults.Sort( CompareRowIndex );
            }
            return rowResults;
        }

        /// <summary>
        /// Orders rows by Index: 1, -1 or 0 as row1 comes after, before or at row2.
        /// </summary>
        private int CompareRowIndex(DataGridViewRow row1, DataGridViewRow row2)
        {
            if (row1.Index > row2.Index)
            {
                return 1;
            }
            else if (row1.Index < row2.Index)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
        #region AlbumArt States

        /// <summary>
        /// アートワークフラグカラムをデータグリッドに追加する。
        /// MSL時のみの有効性だが、ImageResource関連の依存関係を断つための工夫です。
        /// </summary>
        public void AddAlbumArtStatusColumn()
        {
            // Bound to PICT_ID; OnCellFormatting shows the NotYet icon for an empty string and the
            // Analyzed icon for anything else.
            DataGridViewImageColumn imageColumn = new DataGridViewImageColumn();
            imageColumn.Name = "ALBUM_ART_STATUS_IMAGE";
            imageColumn.DataPropertyName = "PICT_ID";
            imageColumn.Width = 60;
            imageColumn.MinimumWidth = 60;
            imageColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Columns.Add(imageColumn);
        }

        #endregion

        #region TrackLookup states

        /// <summary>
        /// 曲ルックアップ一致フラグカラムをデータグリッドに追加する。
        /// MSL時のみの有効性だが、ImageResource関連の依存関係を断つための工夫です。
        /// </summary>
        public void AddTrackLookupStatusColumn()
        {
            // Bound to _AMG_TRK_STS_SORT; OnCellFormatting maps 0, 1 and 2 to icons and shows the
            // failure icon for any other value.
            DataGridViewImageColumn imageColumn = new DataGridViewImageColumn();
            imageColumn.Name = "AMG_TRACK_STATUS_IMAGE";
            imageColumn.DataPropertyName = "_AMG_TRK_STS_SORT";
            imageColumn.Width = 60;
            imageColumn.MinimumWidth = 60;
            imageColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Columns.Add(imageColumn);
        }


        #endregion

        #endregion

        #region ソート時のイメージコード
        /// <summary>
        /// 昇順ソートイメージを取得・設定します。
        /// </summary>
        [Description("昇順ソートイメージを指定します。"), Category("ソート方向イメージ")]
        public Image SortImageAscending
        {
            get
            {
                return _sortImageAscending;
            }
            // Assigning invalidates the grid so headers repaint with the new arrow.
            set
            {
                _sortImageAscending = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// 降順ソートイメージを取得・設定します。
        /// </summary>
        [Description("降順ソートイメージを指定します。"), Category("ソート方向イメージ")]
        public Image SortImageDescending
        {
            get
            {
                return _sortImageDescending;
            }
            set
            {
                _sortImageDescending = value;
            }
        }

        /// <summary>
        /// お気に入り用イメージを取得・設定します。
        /// </summary>
        [Description("お気に入り用イメージを指定します。"), Category("イメージ")]
        public Image StartImage
        {
            get
            {
                return _startImage;
            }
            set
            {
                _startImage = value;
            }
        }

        /// <summary>
        /// プログレスバーイメージを作成する
        /// </summary>
        public Image CreateProgressImage(int rowIndex, int percent ,Rectangle columnRect)
        {
            // The image is 4 pixels narrower and shorter than the cell; a 60x21 cell gives a 56x17
            // bar.
            Rectangle imageRect = new Rectangle(0, 0, columnRect.Width - 4, columnRect.Height - 4);

            Bitmap bmp = new Bitmap(imageRect.Width, imageRect.Height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                //　背景の塗りつぶし
                using (LinearGradientBrush brush = new LinearGradientBrush(imageRect, Color.LightGreen, Color.Green, LinearGradientMode.Vertical))
                {
                    ColorBlend blend = new ColorBlend();
                    // The blend replaces the brush's two constructor colours with a four-stop
                    // vertical gradient.
                    blend.Colors = new Color[] { Color.WhiteSmoke, Color.FromArgb(183, 200, 243), Color.FromArgb(136, 165, 245), Color.WhiteSmoke };
                    blend.Positions = new float[] { 0.0f, 0.25f, 0.50f, 1.0f };
                    brush.InterpolationColors = blend;

                    // Fill width is proportional: 40 percent of 56 is 22.4, which integer division
                    // truncates to 22 pixels.
                    int width = imageRect.Width * percent / 100;
                    Rectangle rect = new Rectangle(imageRect.X, imageRect.Y, width, imageRect.Height);
                    g.FillRectangle(brush, rect);
                }
                // パーセント表示
                using (Font font = new Font(this.Font.FontFamily, 9, FontStyle.Regular))
                {
                    Color color = Color.Black;
                    // The percentage text is white on a selected row of a focused grid and black
                    // otherwise.
                    if (this.Rows[rowIndex].Selected && this.Focused )
                    {
                        color = Color.White;
                    }
                    TextFormatFlags flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter;
                    flags |= TextFormatFlags.PreserveGraphicsClipping;
                    Rectangle textRect = new Rectangle(imageRect.X, imageRect.Y + 1, imageRect.Width, imageRect.Height - 1);
                    TextRenderer.DrawText(g, percent.ToString() + " %", font, textRect, color, flags);
                }
                // 枠描画
                using (Pen pen = new Pen(Color.FromArgb(205, 220, 236)))
                {
                    // The outline is one pixel smaller than the image, because DrawRectangle
                    // covers width + 1 and height + 1 pixels.
                    Rectangle rect = new Rectangle(imageRect.X, imageRect.Y, imageRect.Width - 1, imageRect.Height - 1);
                    g.DrawRectangle(pen, rect);
                }
            }
            // A new bitmap is returned on every call.
            return bmp;
        }
        #endregion

        /// <summary>
        /// ■機能概要
        /// MusicSommelier解析済み楽曲を表わす「S」
        /// をデータグリッドに追加する。
        /// </summary>
        public void AddMusicSommelierAnalyzeStatusColumn()
        {
            DataGridViewImageColumn analyzeStatusImageColumn = new DataGridViewImageColumn();
            analyzeStatusImageColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

            analyzeStatusImageColumn.ImageLayout = DataGridViewImageCellLayout.Normal;
            // Programmatic only until SortEnabled next runs, which sets every column, this one
            // included, to Automatic or NotSortable.
            analyzeStatusImageColumn.SortMode = DataGridViewColumnSortMode.Programmatic;
            analyzeStatusImageColumn.Name = "ANALYZE_STATUS_IMAGE";
            analyzeStatusImageColumn.Visible = true;

            // Display index 0 puts the column first when it is added.
            analyzeStatusImageColumn.DisplayIndex = 0;
            analyzeStatusImageColumn.HeaderText = "";
            // GetAnalyzeStatusImage reads this bound value as an integer status, and Sort uses it
            // as the first sort key for this column.
            analyzeStatusImageColumn.DataPropertyName = "_SOM_STAT";
            analyzeStatusImageColumn.Width = 60;
            analyzeStatusImageColumn.MinimumWidth = 60;
            analyzeStatusImageColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Columns.Add(analyzeStatusImageColumn);
        }

        /// <summary>
        /// ■機能概要
        /// 「再生」
        /// をデータグリッドに追加する。
        /// </summary>
        public void AddPlayStatusColumn()
        {
            DataGridViewImageColumn playStatusImageColumn = new DataGridViewImageColumn();
            playStatusImageColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            playStatusImageColumn.ImageLayout = DataGridViewImageCellLayout.Normal;
            playStatusImageColumn.Name = "PLAY_STATUS_IMAGE";
            // Automatic sorting lets header clicks reach the Sort override, which handles this
            // column by clearing the sort.
            playStatusImageColumn.SortMode = DataGridViewColumnSortMode.Automatic;
            playStatusImageColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            playStatusImageColumn.Visible = true;
            playStatusImageColumn.DisplayIndex = 0;
            playStatusImageColumn.HeaderText = "";
            // The bound value is cast to PlayStatus by OnCellFormatting to choose the icon.
            playStatusImageColumn.DataPropertyName = "PLAY_STATUS";
            playStatusImageColumn.Width = 20;
            playStatusImageColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.Columns.Add(playStatusImageColumn);
        }

        /// <summary>
        /// Chooses the analysis-column image for a row, preferring the progress bar for the song
        /// being analysed.
        /// </summary>
        private System.Drawing.Image GetAnalyzeStatusImage(int rowIndex)
        {
            System.Drawing.Image image = null;
            // A negative row index yields null.
            if (rowIndex < 0)
            {
                return image;
            }
            int height = this.Rows[rowIndex].Height;
            int width = this.Columns["ANALYZE_STATUS_IMAGE"].Width;
            Rectangle rect = new Rectangle(0, 0, width, height);

            uint targetId = NowTargetID;
            string songId = (string)this.Rows[rowIndex].Cells["SONG_ID"].Value;
            // The song being analysed shows a progress bar sized to the cell instead of a status
            // icon.
            if (songId == _analyzingSongInfo.SongId)
            {
                return this.CreateProgressImage(rowIndex, _analyzingSongInfo.Percent, rect);
            }

            // DB アクセスをしないようにするため、DataSource から判定する。
            int status = (int)this.Rows[rowIndex].Cells["ANALYZE_STATUS_IMAGE"].Value;
            // The cell value is the bound _SOM_STAT value, cast to AnalzeStatus without a database
            // query.
            switch ((AnalzeStatus)status)
            {
                case AnalzeStatus.NotYet:
                    image = CommonImageResource.kyoku_no;
                    break;
                case AnalzeStatus.Analyzed:
                    {
                        // Analysed songs show the category image returned by the
                        // GetSongCategotyImage delegate for _SOM_X; without a delegate or with a
                        // null result, CommonImageResource.kyoku_no is used.
                        int categoryID = (int)(this.Rows[rowIndex].Cells["_SOM_X"].Value);
                        if (this.GetSongCategotyImage != null)
                            image = this.GetSongCategotyImage(categoryID);
                        if (image == null)
                        {
                            image = CommonImageResource.kyoku_no;
                        }
                        break;
                    }
                case AnalzeStatus.Failure:
                    image = CommonImageResource.kyoku_mis;
                    break;
                default:
                    // Any other status shows the image set through AnalyzeStateIconFailure.
                    image = GetAnalyzeStateIcon(AnalyzeStatusImage.Failure);
                    break;
            }

            return image;
        }

        /// <summary>
        /// Returns the cached SONG_ID-sorted attribute view, building it on first use.
        /// </summary>
        protected DataView _getSongAttForFind()
        {
            DataView view = this._view_T_SONGATT;
            if (view == null)
            {
                view = new DataView();
                TableUtilitiy.SetDataTableFailSafe(view, _dbMaster.GetSongAttTable());
                // DataView.Find searches on the Sort key, so the view must be sorted by SONG_ID
                // for the lookups by song ID.
                view.Sort = "SONG_ID";
                if (this._view_T_SONGATT != null)
                {
                    this._view_T_SONGATT.Dispose();
                }
                this._view_T_SONGATT = view;
            }
            return view;
        }


        /// <summary>
        /// MusicSommelier解析済み状態を取得します
        /// </summary>
        private AnalzeStatus GetAnalyzeStatus(int rowIndex)
        {
            // A row index past the end answers NotYet.
            if (this.Rows.Count <= rowIndex)
            {
                return AnalzeStatus.NotYet;
            }
            AnalzeStatus retVal = AnalzeStatus.Failure;

            uint targetId = 0;
            string songId = null;
            // A failure reading the song ID is swallowed and songId stays null.
            try
            {
                targetId = NowTargetID;
                songId = (string)this.Rows[rowIndex].Cells["SONG_ID"].Value;
            }
            catch (Exception)
            {
            }

            // The song being analysed answers Analyzing before any attribute lookup.
            if (_analyzingSongInfo.SongId != null)
            {
                if (songId == _analyzingSongInfo.SongId)
                {
                    return AnalzeStatus.Analyzing;
                }
            }

            try
            {
                songId = (string)this.Rows[rowIndex].Cells["SONG_ID"].Value;
                if (songId != null)
                {
                    // より高速に動作するように内部キャッシュに入れてあるT_SONG_ATTを使う
                    DataView viewSA = _getSongAttForFind();
                    // Find returns the index of a row whose SONG_ID matches, or -1 when there is
                    // none.
                    int keyOffsetSA = viewSA.Find(songId); // SONG_ID
                    if (keyOffsetSA >= 0)
                    {
                        DataRow rowSA = null;
                        int attId = -1;
                        int attSubId = -1;
                        // Scans forward from the found row while SONG_ID still matches, stopping
                        // at the first attribute row with ATT_ID 1001 and ATT_SUB_ID 0.
                        for (int offset = keyOffsetSA; offset < viewSA.Count; offset++)
                        {
                            rowSA = viewSA[offset].Row;
                            if ((string)rowSA["SONG_ID"] != songId)
                            {
                                break;
                            }
                            attId = (int)rowSA["ATT_ID"];
                            attSubId = (int)rowSA["ATT_SUB_ID"];
                            if (1001 == attId && 0 == attSubId)
                            {
                                int valueX = (int)rowSA["INT_VALUE1"];
                                int valueY = (int)rowSA["INT_VALUE2"];
                                int zapTime = (int)rowSA["INT_VALUE3"];
                                int flag = (int)rowSA["INT_VALUE4"];
                                // INT_VALUE4 equal to 2 gives Analyzed and any other value NotYet;
                                // a song with no such attribute row, or a lookup that throws,
                                // stays Failure.
                                if (flag != 2)
                                {
                                    retVal = AnalzeStatus.NotYet;
                                    break;
                                }
                                else
                                {
                                    retVal = AnalzeStatus.Analyzed;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return retVal;
        }

        /// <summary>
        /// Repaints the analysis cell of the song being analysed and clears the record once it
        /// reaches 100 percent.
        /// </summary>
        private void UpdateAnalyzeProgress(bool finished)
        {
            // Only acts while a song is being analysed.
            if (_analyzingSongInfo.SongId != null)
            {
                // 行中に
                if (this.Rows.Count > 0)
                {
                    DataGridViewColumn column = this.Columns["ANALYZE_STATUS_IMAGE"];
                    // 且つ、表示状態なら
                    if ( column.Displayed )
                    {
                        int index = this.Rows.GetFirstRow(DataGridViewElementStates.Displayed);
                        // Walks the displayed rows with GetNextRow, which returns -1 after the
                        // last, until it reaches the analysed song's row, then repaints that cell.
                        for ( ; 0 <= index; index = this.Rows.GetNextRow(index, DataGridViewElementStates.Displayed))
                        {
                            if (this.Rows[index].Cells["SONG_ID"].Value.ToString() == _analyzingSongInfo.SongId)
                            {
                                break;
                            }
                        }
                        this.InvalidateCell(column.Index, index);
                    }
                }

                // At 100 percent or more the analysis record is cleared.
                if (_analyzingSongInfo.Percent >= 100)
                {
                    this.ResetAnalyzingSongInfo();
                }
            }
        }

        /// <summary>
        /// 解析中の状態のセル群を取得する
        /// </summary>
        /// <param name="analyzingSongId">解析対象のソングID</param>
        private List<DataGridViewCell> GetAnalyzlingStatusCell(string analyzingSongId)
        {
            // An empty list is returned when the grid has no rows or the analysis column is
            // hidden.
            List<DataGridViewCell> results = new List<DataGridViewCell>();
            if (this.Rows.Count > 0)
            {
                // Expects the ANALYZE_STATUS_IMAGE column to exist.
                DataGridViewColumn column = this.Columns["ANALYZE_STATUS_IMAGE"];
                // ANALYZE_STATUS_IMAGE 列が表示されている場合のみ
                if (column.Visible)
                {
                    uint targetId = NowTargetID;
                    // Only displayed rows are checked, so a song scrolled out of view yields no
                    // cells; one song can match several rows, such as a song listed twice in a
                    // playlist.
                    int index = this.Rows.GetFirstRow(DataGridViewElementStates.Displayed);
                    string songId;

                    for ( ; 0 <= index; index = this.Rows.GetNextRow(index, DataGridViewElementStates.Displayed))
                    {
                        songId = this.Rows[index].Cells["SONG_ID"].Value.ToString();
                        if (songId == analyzingSongId)
                        {
                            results.Add(this.Rows[index].Cells[column.Index]);
                        }
                    }
                }
            }

            return results;
        }


        /// <summary>
        /// 解析中情報を削除する。
        /// </summary>
        private void ResetAnalyzingSongInfo()
        {
            // A null song ID is what the other methods test for "no song being analysed".
            _analyzingSongInfo.SongId = null;
            _analyzingSongInfo.Percent = 0;
        }

        /// <summary>
        /// ■機能概要
        /// MusicSommelier解析中状態を設定する
        /// </summary>
        /// <param name="songId">対象とする解析中楽曲のソングＩＤ。</param>
        /// <param name="percent">解析進捗率</param>
        public void SetAnalyzingStatus(string songId, int percent)
        {
            // A null song ID is ignored.
            if (songId != null)
            {
                List<DataGridViewCell> cells = this.GetAnalyzlingStatusCell(songId);
                // With the song on screen: a value above 100 clears the record and repaints,
                // otherwise, 100 included, the percentage is stored and displayed cells repaint to
                // show the bar. Percent 55 on a visible row stores 55; 101 clears it.
                if (cells.Count > 0)
                {
                    // 100% を超える数値は解析終了。即、クリアする。
                    if (percent > 100)
                    {
                        this.ResetAnalyzingSongInfo();
                        foreach (DataGridViewCell cell in cells)
                        {
                            this.InvalidateCell(cell);
                        }
                    }
                    else
                    {

                        _analyzingSongInfo.SongId = songId;
                        _analyzingSongInfo.Percent = percent;
                        foreach (DataGridViewCell cell in cells)
                        {
                            if (cell.Displayed)
                            {
                                this.InvalidateCell(cell);
                            }
                        }
                    }
                }
                else
                {
                    // With the song off screen, the record is cleared only at 100 or more and
                    // smaller values are not stored.
                    if (percent >= 100)
                    {
                        this.ResetAnalyzingSongInfo();
                    }
                }
            }
        }

        /// <summary>
        /// ■機能概要
        /// 解析状態をデータベースから取得する際のMDBインターフェイス
        /// </summary>
        public IMasterDatabase2 MasterDataBase
        {
            set
            {
                // There is no getter; the value is only read by _getSongAttForFind.
                _dbMaster = value;
            }

        }

        /// <summary>
        /// ■機能概要
        /// 選択行の解析状態を取得します
        /// </summary>
        public AnalzeStatus GetSelectedRowAnalizeStatus()
        {
            // NotYet unless exactly one row is selected.
            AnalzeStatus retVal = AnalzeStatus.NotYet;
            // 選択数を取得
            int selectedCount = Rows.GetRowCount(DataGridViewElementStates.Selected);

            // 解析状態を判定
            if (selectedCount == 1)
            {
                retVal = GetAnalyzeStatus(this.SelectedRows[0].Index);
            }

            return retVal;
        }

        /// <summary>
        /// ■機能概要
        /// Music Sommelierに解析リクエストをかける選択曲のソングIDを取得します
        /// </summary>
        public string GetSelectedSongIdForAnalyzeRequest()
        {
            // null unless exactly one row is selected.
            string songId = null;

            // 選択数を取得
            int selectedCount = Rows.GetRowCount(DataGridViewElementStates.Selected);

            // 解析状態を判定
            if (selectedCount == 1)
            {
                uint targetId = NowTargetID;

                songId = SelectedRows[0].Cells["SONG_ID"].Value.ToString();
            }

            return songId;
        }

        /// <summary>
        /// 選択中の曲から自動プレイリストを作成する際に必要な情報
        /// を取得する
        /// </summary>
        /// <param name="songId">対象となるソングID</param>
        /// <param name="targetId">ターゲットID</param>
        /// <param name="valueX">X値</param>
        /// <param name="valueY">Y値</param>
        /// <param name="zapTime">zap時間</param>
        /// <param name="songName">追加するミュージックの曲名</param>
        /// <returns>成功していたら true</returns>
        public bool GetSelectedSongIdForCreateAutoPlaylist(
            ref string songId,
            ref uint targetId,
            ref int valueX,
            ref int valueY,
            ref int zapTime,
            ref string songName)
        {
            bool result = false;
            // songId and targetId are reset up front; valueX, valueY and zapTime may be written by
            // GetAlayzeData even when the result is false, and songName is written only on
            // success.
            songId = null;
            targetId = 0;

            // 選択数を取得
            int selectedCount = Rows.GetRowCount(DataGridViewElementStates.Selected);

            // 解析状態を判定
            if (selectedCount == 1)
            {
                DataGridViewRow row = this.SelectedRows[0];
                // Only a song whose attribute values count as Analyzed produces a result.
                if (GetAlayzeData(row.Index, ref valueX, ref valueY, ref zapTime) == AnalzeStatus.Analyzed)
                {
                    targetId = NowTargetID;
                    songId = row.Cells["SONG_ID"].Value.ToString();
                    songName = row.Cells["SONG_NAME"].Value.ToString();
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the analysis values of a row's song from the cached attribute view into the ref
        /// arguments and returns the status they imply.
        /// </summary>
        private AnalzeStatus GetAlayzeData(int rowIndex, ref int valueX, ref int valueY, ref int zapTime)
        {
            // Failure when the row index is past the end or no matching attribute row exists.
            AnalzeStatus result = AnalzeStatus.Failure;

            if (rowIndex < this.Rows.Count)
            {
                string songId = (string)this.Rows[rowIndex].Cells["SONG_ID"].Value;
                DataView viewSA = this._getSongAttForFind();
                int keyOffsetSA = viewSA.Find(songId);
                if ( 0 <= keyOffsetSA )
                {
                    int rowCountSA = viewSA.Count;
                    DataRow rowSA = null;
                    int attId = -1;
                    int attSubId = -1;
                    // This loop does not stop at a match, so when one song has several matching
                    // attribute rows the last one decides.
                    for (int offset = keyOffsetSA; offset < rowCountSA; offset++)
                    {
                        rowSA = viewSA[offset].Row;
                        if ((string)rowSA["SONG_ID"] != songId)
                        {
                            break;
                        }
                        attId = (int)rowSA["ATT_ID"];
                        attSubId = (int)rowSA["ATT_SUB_ID"];

                        // ATT_ID＝1001／ATT_SUB_ID＝0／INT_VALUE1＝ｘ値／INT_VALUE2＝ｙ値／INT_VALUE3＝ｚ値
                        if (1001 == attId && 0 == attSubId)
                        {
                            valueX = (int)rowSA["INT_VALUE1"];
                            valueY = (int)rowSA["INT_VALUE2"];
                            zapTime = (int)rowSA["INT_VALUE3"];

                            // All three values zero give NotYet; any non-zero value gives
                            // Analyzed.
                            if (valueX == 0 && valueY == 0 && zapTime == 0)
                            {
                                result = AnalzeStatus.NotYet;
                            }
                            else
                            {
                                result = AnalzeStatus.Analyzed;
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// ■機能概要
        /// ミュージックリスト上の一曲を指す、行オフセットを返す。
        /// </summary>
        /// <returns>選択中の曲行オフセット値を返す。選択が無い場合は0、行が無い場合は-1</returns>
        public int GetPlayBackSongRowIndex()
        {
            // -1 with no rows, 0 with rows but no selection, otherwise the first row index after
            // sorting the selected rows with DragSongInfo's comparison.
            int result = -1;
            if (this.Rows.Count > 0)
            {
                // 選択数を取得
                int rowCount = Rows.GetRowCount(DataGridViewElementStates.Selected);

                if (rowCount > 0)
                {
                    // すべての選択行リストを作る（但し、行オフセットが最小の曲のＩＤとする）
                    // 行情報を保持するコレクションを初期化
                    List<DragSongInfo> rowRowList = new List<DragSongInfo>();

                    DataGridViewRow row;
                    string selectedSongId;
                    DragSongInfo songInfo;
                    for (int i = 0; i < rowCount; i++)
                    {
                        row = SelectedRows[i];
                        selectedSongId = row.Cells["SONG_ID"].Value.ToString();
                        songInfo = new DragSongInfo(row.Index, selectedSongId);
                        rowRowList.Add(songInfo);
                    }
                    rowRowList.Sort();
                    result = rowRowList[0].RowIndex;    // リストの一番上
                }
                else
                {
                    result = 0;
                }
            }
            return result;
        }

        /// <summary>
        /// 指定された曲の行の再生状態アイコンを更新します。
        /// なお、行が存在しない場合は再生状態を初期化します。
        /// </summary>
        /// <returns>成功は true</returns>
        public bool SetPlayBackStatus(uint targetId, string songId, int listSongId, int rowIndex, PlayStatus playbackStatus)
        {
            bool result = false;
            int index = -1;

            // Finds the row by the hinted index first and by song ID second.
            index = searchRow(targetId, songId, listSongId, rowIndex);
            if (-1 != index)
            {
                DataGridViewCell playCell = this.Rows[index].Cells["PLAY_STATUS_IMAGE"];
                if (playCell != null)
                {
                    // The status is kept in fields, not written to the data; OnCellFormatting
                    // applies it to this row's icon unless the row's own status is one of the
                    // values it leaves alone.
                    _playbackStatus = playbackStatus;
                    this._playStatusRowIndex = index;
                    // Invalidating queues a repaint of just that cell.
                    this.InvalidateCell(playCell);
                    result = true;
                }
            }
            else
            {
                // アイテムが削除されると、曲は見つからなくなる
                _playbackStatus = PlayStatus.Min;
                // When the song is not found, no row stays marked and the status returns to Min.
                this._playStatusRowIndex = -1;
            }
            return result;
        }

        /// <summary>
        /// ターゲットIDに即した行を強制表示させる
        /// </summary>
        /// <returns>成功は true</returns>
        public bool ShowPlaybackSong(uint targetId, string songId, int listSongId, int rowIndex)
        {
            int index = -1;
            bool returnVal = false;

            index = searchRow(targetId, songId, listSongId, rowIndex);
            if (-1 != index)
            {
                if (this.Rows.Count > index)
                {
                    DataGridViewElementStates state = this.Rows.GetRowState(index);
                    // Scrolls only when the row is not already on screen.
                    if ((state & DataGridViewElementStates.Displayed) != DataGridViewElementStates.Displayed)
                    {
                        this.FirstDisplayedScrollingRowIndex = index;
                    }

                    this.ClearRowSelection();
                    // Keeps the current column when there is a current cell and otherwise uses the
                    // first displayed scrolling column.
                    int columnIndex = this.FirstDisplayedScrollingColumnIndex;
                    if ( this.CurrentCell != null )
                    {
                        columnIndex = this.CurrentCell.ColumnIndex;
                    }
                    // Setting CurrentCell moves the grid's current position to the playback row
                    // before it is selected.
                    this.CurrentCell = this.Rows[index].Cells[columnIndex];
                    this.Rows[index].Selected = true;
                    returnVal = true;
                }
            }
            else
            {
                // The play marker is cleared when the song is not in the list.
                this._playStatusRowIndex = -1;
            }
            return returnVal;
        }

        /// <summary>
        /// 次の再生曲がリスト上に存在するか判定させる
        /// </summary>
        /// <returns>有効な行インデックスを返す。無効なら-1</returns>
        public int GetNextPlaybackSongRowIndex(uint targetId, string songId, int listSongId, int nowIndex)
        {
            if (string.IsNullOrEmpty(songId))
            {
                return -1;
            }
            int index = -1;
            int returnVal = -1;

            index = searchRow(targetId, songId, listSongId, nowIndex);
            // A song found at row 4 of 10 gives 5; found at row 9, the last, it gives -1.
            if (-1 != index && this.Rows.Count > (index + 1))
            {
                returnVal = index + 1;
            }
            return returnVal;
        }

        /// <summary>
        /// 前の再生曲がリスト上に存在するか判定させる
        /// </summary>
        /// <returns>有効な行インデックスを返す。無効なら-1</returns>
        public int GetPreviousPlaybackSongRowIndex(uint targetId, string songId, int listSongId, int nowIndex)
        {
            if (string.IsNullOrEmpty(songId))
            {
                return -1;
            }

            int index = -1;
            int returnVal = -1;

            index = searchRow(targetId, songId, listSongId, nowIndex);
            // A song found at row 0 gives -1.
            if (-1 != index && index > 0)
            {
                returnVal = index - 1;
            }
            return returnVal;
        }

        /// <summary>
        /// 指定した曲が指定した行インデックスに存在するかを返す。
        /// </summary>
        /// <param name="targetId"></param>
        /// <param name="songId"></param>
        /// <returns></returns>
        public bool IsExistNode(uint targetId, string songId, int listSongId, int rowIndex)
        {
            int index = searchRow(targetId, songId, listSongId, rowIndex);
            // true only when the song is found at exactly rowIndex.
            return (index != rowIndex) ? false : true;
        }

        /// <summary>
        /// 内部プロセス用に引数に条件のあう行インデックスを返す
        /// </summary>
        /// <param name="targetId">ターゲットＩＤ</param>
        /// <param name="songId">ソングＩＤ</param>
        /// <param name="listSongId">リストソングＩＤ</param>
        /// <param name="rowIndex">行インデックス（リストを検索するときの手がかり）</param>
        /// <returns>見つからなければ、-1。見つかれば見つかった先頭の行</returns>
        private int searchRow(uint targetId, string songId, int listSongId, int rowIndex)
        {
            // Returns the row that holds the song and list ID under the current target, trying the
            // hinted index first.
            int result = -1;
            int rowCount = this.Rows.Count;
            if (rowCount > 0)
            {
                // Any other target answers -1 without searching.
                uint tid = this.NowTargetID;
                if (tid == targetId)
                {
                    // The given row index is tried first as a hint; the dictionary is consulted
                    // only when that row does not carry the same song and list ID.
                    if (rowIndex < rowCount)
                    {
                        DataGridViewRow row = this.Rows[rowIndex];
                        string refSongId = (string) row.Cells["SONG_ID"].Value;
                        int refListSongId = (int) row.Cells["LISTSONG_ID"].Value;
                        if (refSongId == songId && refListSongId == listSongId)
                        {
                            result = rowIndex;
                        }
                    }

                    if (-1 == result)
                    {
                        result = this.GetRowIndexBySongId(targetId, songId, listSongId, true);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// ソングＩＤからデータグリッドの行インデックスを取得する辞書を設定する。
        /// </summary>
        public Dictionary<string, int> RowIndexDictionary
        {
            set
            {
                // Replaced whole by UpdateRowIndexDictionary after each sort.
                _rowIndexDictionary = value;
            }
        }

        /// <summary>
        /// 現在の表示順からソングＩＤと行インデックスの辞書を作り直す。
        /// </summary>
        public void UpdateRowIndexDictionary()
        {
            int rowIndex = 0;
            Dictionary<string, int> dictionary = new Dictionary<string, int>();
            // A DataView source is used directly and otherwise the DataTable's DefaultView, so
            // indices follow the current sort just as the grid rows do.
            DataView view = this.DataSource as DataView;
            if (view == null)
            {
                view = ((DataTable)this.DataSource).DefaultView;
            }
            foreach (object item in view)
            {
                DataRowView rowView = item as DataRowView;
                if (rowView != null)
                {
                    string songId = (string)rowView.Row["SONG_ID"];
                    // Only the first row for each song ID is stored, while later rows with the
                    // same ID still advance the index; IDs A, B, A map A to 0 and B to 1.
                    if (!dictionary.ContainsKey(songId))
                    {
                        dictionary.Add(songId, rowIndex);
                    }
                    rowIndex++;
                }
            }
            this.RowIndexDictionary = dictionary;
        }

        /// <summary>
        /// 引数の楽曲を持つ行インデックスを返します。
        /// </summary>
        /// <param name="targetId">ターゲットＩＤ</param>
        /// <param name="songId">楽曲ID</param>
        /// <param name="perfectMach">プレイリスト対策です。リストソングＩＤまで一致させるには true</param>
        /// <returns>RowIndex</returns>
        public int GetRowIndexBySongId(uint targetId, string songId, int listSongId, bool perfectMach)
        {
            if (Rows.Count <= 0)
            {
                return -1;
            }

            // Rows bound for another target cannot be matched, so the lookup answers -1.
            if (targetId != this.NowTargetID)
            {
                return -1;
            }

            // Before the dictionary has been built, every lookup answers -1.
            if (_rowIndexDictionary == null)
            {
                return -1;
            }
            if (!_rowIndexDictionary.ContainsKey(songId))
            {
                return -1;
            }

            int rowIndex = _rowIndexDictionary[songId];

            // Without perfectMach the first row with the song ID is returned whatever its list ID;
            // with it, that same row must also carry listSongId or -1 is returned.
            if (!perfectMach)
            {
                return rowIndex;
            }

            DataGridViewRow row = Rows[rowIndex];

            if ((int)row.Cells["LISTSONG_ID"].Value == listSongId)
            {
                return rowIndex;
            }
            else
            {
                return -1;
            }
        }
        /// <summary>
        /// 自動再生が途中で切れたような時にアイコンを揃えるために使用・・・
        /// </summary>
        public void ClearPlayBackStatus()
        {
            // InvalidateCell only queues a repaint, which happens after the fields below are
            // reset, so the cell is redrawn with its bound status.
            if (-1 != this._playStatusRowIndex && this.Rows.Count > this._playStatusRowIndex)
            {
                DataGridViewCell playCell = this.Rows[this._playStatusRowIndex].Cells["PLAY_STATUS_IMAGE"];
                if (playCell != null)
                {
                    this.InvalidateCell(playCell);
                }
            }
            this._playStatusRowIndex = -1;
            _playbackStatus = PlayStatus.Min;
        }

        /// <summary>
        /// DataGridViewの選択行を解除する
        /// </summary>
        public void ResetSelectedRow()
        {
            this.ClearSelection();
        }

        /// <summary>
        /// GridViewの最終行のインデックスを取得する
        /// </summary>
        /// <returns>最終行のインデックス、取得できない場合は-1</returns>
        public int GetLastRowIndex()
        {
            int result = -1;

            if (this.Rows.Count > 0)
            {
                // The last index is one less than the row count; an empty grid gives -1.
                result = this.Rows.Count - 1;
            }

            return result;
        }

        /// <summary>
        /// ソートしているカラムを取得する
        /// </summary>
        public bool GetSortedColumn(ref string sortColumnName, ref int sortOrder)
        {
            bool result = false;

            DataGridViewColumn sortedColumn = this.SortedColumn;
            if (sortedColumn != null)
            {
                sortColumnName = sortedColumn.Name;
                // Codes are None 0, Ascending 1 and Descending 2, and the result is true only for
                // a real direction; with no sorted column the ref values are untouched and the
                // result is false.
                switch (this.SortOrder)
                {
                    case SortOrder.None:
                        sortOrder = 0;
                        break;
                    case SortOrder.Ascending:
                        sortOrder = 1;
                        result = true;
                        break;
                    case SortOrder.Descending:
                        sortOrder = 2;
                        result = true;
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// ソートするカラム名と順番の設定を行う
        /// </summary>
        /// <param name="columnName">ソートするカラム名</param>
        /// <param name="sortOrder">ソートする順（0：指定したカラムをソートしない、1:昇順でソート、2:降順でソート）</param>
        public void SetSortedColumn(string columnName, int sortOrder)
        {
            // Codes outside 0 to 2, an empty name, a missing column or a column whose SortMode is
            // not Automatic are ignored, and code 0 does nothing.
            if (sortOrder >= 0 && sortOrder <= 2)
            {
                if (columnName != null && columnName != string.Empty)
                {
                    DataGridViewColumn column = this.Columns[columnName];
                    // After SortEnabled(false) in a playlist view every column is NotSortable, so
                    // nothing is sorted there.
                    if (column != null && column.SortMode == DataGridViewColumnSortMode.Automatic)
                    {
                        switch (sortOrder)
                        {
                            case 0:
                                break;
                            case 1:
                                this.Sort(column, ListSortDirection.Ascending);
                                // The Sort override does not set the header glyph, so it is set
                                // here; GetDrawColumnInfo reads it to choose the arrow image.
                                column.HeaderCell.SortGlyphDirection = SortOrder.Ascending;
                                break;
                            case 2:
                                this.Sort(column, ListSortDirection.Descending);
                                column.HeaderCell.SortGlyphDirection = SortOrder.Descending;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 再生状態アイコンを取得
        /// </summary>
        /// <param name="playState"></param>
        private System.Drawing.Image GetPlayStateIcon(PlayStatus playState)
        {
            System.Drawing.Image image = null;
            // Each status maps to its icon property; Min and Default share value 0 and so take the
            // same case, and unknown values fall back to the default icon.
            switch (playState)
            {
                case PlayStatus.Min:
                    image = this.PlayStateIconDefault;
                    break;
                case PlayStatus.NotFound:
                    image = this.PlayStateIconNotFound;
                    break;
                case PlayStatus.Pause:
                    image = this.PlayStateIconPause;
                    break;
                case PlayStatus.Play:
                    image = this.PlayStateIconPlay;
                    break;
                case PlayStatus.LookupWait:
                    image = this.PlayStateIconLookupWait;
                    break;
                case PlayStatus.GeneratigFingerprint:
                    image = this.PlayStateIconGeneratingFingerprint;
                    break;
                case PlayStatus.Lookup:
                    image = this.PlayStateIconLookup;
                    break;
                case PlayStatus.CantPlay:
                    image = this.PlayStateIconCantPlay;
                    break;
                default:
                    image = this.PlayStateIconDefault;
                    break;
            }
            return image;
        }

        /// <summary>
        /// 解析状態アイコンを取得
        /// </summary>
        /// <param name="analyzeState"></param>
        private System.Drawing.Image GetAnalyzeStateIcon(AnalyzeStatusImage analyzeState)
        {
            System.Drawing.Image image = null;
            // Unknown values show the failure icon.
            switch (analyzeState)
            {
                case AnalyzeStatusImage.NotYet:
                    image = this.AnalyzeStateIconNotYet;
                    break;
                case AnalyzeStatusImage.Analyzed:
                    image = this.AnalyzeStateIconAnalyzed;
                    break;
                case AnalyzeStatusImage.Failure:
                    image = this.AnalyzeStateIconFailure;
                    break;
                default:
                    image = this.AnalyzeStateIconFailure;
                    break;
            }
            return image;
        }

        #region データプロパティ


        /// <summary>
        /// 再生状態のイメージを取得・設定します
        /// </summary>
        [Description("再生状態イメージを指定します。"), Category("イメージ")]
        public Image PlayStateIconPlay
        {
            get
            {
                return _playStateIconPlay;
            }
            set
            {
                _playStateIconPlay = value;
            }
        }

        /// <summary>
        /// 一時停止状態のイメージを取得・設定します
        /// </summary>
        [Description("一時停止状態イメージを指定します。"), Category("イメージ")]
        public Image PlayStateIconPause
        {
            get
            {
                return _playStateIconPause;
            }
            set
            {
                _playStateIconPause = value;
            }
        }

        /// <summary>
        /// デフォルト状態のイメージを取得・設定します
        /// </summary>
        [Description("デフォルト状態イメージを指定します。"), Category("イメージ")]
        public Image PlayStateIconDefault
        {
            get
            {
                return _playStateIconDefault;
            }
            set
            {
                _playStateIconDefault = value;
            }
        }

        /// <summary>
        /// 検索待ち状態のイメージを取得・設定します
        /// </summary>
        [Description("検索待ち状態イメージを指定します。"), Category("イメージ")]
        public Image PlayStateIconLookupWait
        {
            get
            {
                return _playStateIconLooupWait;
            }
            set
            {
                _playStateIconLooupWait = value;
            }
        }

        /// <summary>
        /// フィンガープリント生成中のイメージを取得・設定します
        /// </summary>
        [Description("フィンガープリントイメージを指定します。"), Category("イメージ")]
        public Image PlayStateIconGeneratingFingerprint
        {
            get
            {
                return _playStateIconGeneratingFingerprint;
            }
            set
            {
                _playStateIconGeneratingFingerprint = value;
            }
        }

        /// <summary>
        /// ルックアップ検索中のイメージを取得・設定します
        /// </summary>
        [Description("フィンガープリントイメージを指定します。"), Category("イメージ")]
        public Image PlayStateIconLookup
        {
            get
            {
                return _playStateIconLookup;
            }
            set
            {
                _playStateIconLookup = value;
            }
        }

        /// <summary>
        /// ファイルが存在しないときのイメージを取得・設定します
        /// </summary>
        [Description("ファイル無し状態イメージを指定します。"), Category("イメージ")]
        public Image PlayStateIconNotFound
        {
            get
            {
                return _playStateIconNotFound;
            }
            set
            {
                _playStateIconNotFound = value;
            }
        }
        /// <summary>
        /// ■機能概要
        /// MusicSommelier解析未完了状態を表すイメージ。
        /// </summary>
        [Description("未解析状態イメージを指定します。"), Category("イメージ")]
        public Image AnalyzeStateIconNotYet
        {
            get
            {
                return _analyzeStateIconNotYet;
            }
            set
            {
                _analyzeStateIconNotYet = value;
            }
        }
        /// <summary>
        /// ■機能概要
        /// MusicSommelier解析済み状態を表すイメージ。
        /// </summary>
        [Description("解析済み状態イメージを指定します。"), Category("イメージ")]
        public Image AnalyzeStateIconAnalyzed
        {
            get
            {
                return _analyzeStateIconAnalyzed;
            }
            set
            {
                _analyzeStateIconAnalyzed = value;
            }
        }
        /// <summary>
        /// ■機能概要
        /// MusicSommelier解析時エラー発生状態を表すイメージ。
        /// </summary>
        [Description("解析エラー状態イメージを指定します。"), Category("イメージ")]
        public Image AnalyzeStateIconFailure
        {
            get
            {
                return _analyzeStateIconFailure;
            }
            set
            {
                _analyzeStateIconFailure = value;
            }
        }

        /// <summary>
        /// ■機能概要
        /// MusicSommelier解析半完了状態を表すイメージ。
        /// </summary>
        [Description("半解析済み状態イメージを指定します。"), Category("イメージ")]
        public Image AnalyzeStateIconSemiAnalyzed
        {
            get
            {
                return _analyzeStateIconSemiAnalyzed;
            }
            set
            {
                _analyzeStateIconSemiAnalyzed = value;
            }
        }

        /// <summary>
        /// ■機能概要
        /// 「再生不能」状態を表すイメージ。
        /// </summary>
        [Description("再生不能状態イメージを指定します。"), Category("イメージ")]
        public Image PlayStateIconCantPlay
        {
            get
            {
                return _playStateIconCantPlay;
            }
            set
            {
                _playStateIconCantPlay = value;
            }
        }

        #endregion

        #region データプロパティ


        /// <summary>
        /// Shown by OnColumnHeaderMouseClick on a right click over a header, so it has to be
        /// assigned before headers are right-clicked.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip _displayItemContextMenu = null;

        /// <summary>
        /// ■機能概要
        /// マウス右クリック用MENUです
        /// </summary>
        public System.Windows.Forms.ContextMenuStrip DisplayItemContextMenu
        {
            get
            {
                return _displayItemContextMenu;
            }
            set
            {
                _displayItemContextMenu = value;
            }
        }

        #endregion

        #region スクロール／マウスカーソル再描画ロジック


        /// <summary>
        /// datagridの選択行を再描画する。
        /// </summary>
        public void InvalidateSelectedRow()
        {
            // -1 when there are no rows to show.
            int startIndex = this.FirstDisplayedScrollingRowIndex;
            if (startIndex < 0)
            {
                return;
            }

            DataGridViewRowCollection rows = this.Rows;
            int rowCount = rows.Count;
            DataGridViewElementStates state;
            // Walks from the first displayed row and stops at the first undisplayed one,
            // repainting only the selected rows in between.
            for (int index = startIndex; index < rowCount; index++)
            {
                state= rows[index].State;

                if ((state & DataGridViewElementStates.Displayed) != DataGridViewElementStates.Displayed)
                {
                    break;
                }
                if (rows[index].Selected)
                {
                    InvalidateRow(index);
                }
            }
        }
        /// <summary>
        /// 選択変更時に、記録した行の選択状態を保存リストに反映する。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSelectionChanged(EventArgs e)
        {
            // Merges the row changes gathered by OnRowStateChanged before SelectionChanged
            // listeners run, so they see an up-to-date held list.
            SetRowSelectionChangingState();
            base.OnSelectionChanged(e);
        }

        protected override void OnRowStateChanged(int rowIndex, DataGridViewRowStateChangedEventArgs e)
        {
            // Only changes of the Selected state are recorded, and negative row indices are
            // skipped.
            if ((e.StateChanged & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected)
            {
                if (rowIndex >= 0)
                {
                    AddRowSelectionChangingState(this.Rows[rowIndex]);
                }
            }
            base.OnRowStateChanged(rowIndex, e);
        }
        #endregion

        public void RedrawDataGridView(IntPtr handle)
        {
            // Growing the control by one pixel and shrinking it back forces a resize and repaint
            // at the same size.
            int width = this.Size.Width;
            int height = this.Size.Height;
            this.Size = new Size(this.Size.Width + 1, this.Size.Height + 1);
            this.Size = new Size(width, height);
        }

        #region :  ControlProperty :

        #region DeactiveGradient


        /// <summary>
        /// ハイライト描写用のグラデーション用開始色を取得・設定します。
        /// （グリッド非アクティブ表示用）
        /// </summary>
        [Description("ハイライト表示（非アクティブ）で使用するグラデーションの開始色を指定します。"), Category("グラデーション表示")]
        public Color SelectionDeactiveColorStart
        {
            get
            {
                return _selectionDeactiveColorStart;
            }
            // Each appearance setter invalidates the grid so rows repaint with the new value at
            // once.
            set
            {
                _selectionDeactiveColorStart = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// ハイライト描写用のグラデーション用終了色を取得・設定します。
        /// （グリッド非アクティブ表示用）
        /// </summary>
        [Description("ハイライト表示（非アクティブ）で使用するグラデーションの終了色を指定します。"), Category("グラデーション表示")]
        public Color SelectionDeactiveColorEnd
        {
            get
            {
                return _selectionDeactiveColorEnd;
            }
            set
            {
                _selectionDeactiveColorEnd = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// ハイライト描写用のグラデーション用描写方向を取得・設定します。
        /// （グリッド非アクティブ表示用）
        /// </summary>
        [Description("ハイライト表示（非アクティブ）で使用するグラデーションの方向を指定します。"), Category("グラデーション表示")]
        public LinearGradientMode SelectionDeactiveGradMode
        {
            get
            {
                return _selectionDeactiveGradientMode;
            }
            set
            {
                _selectionDeactiveGradientMode = value;
                this.Invalidate();
            }
        }

        #endregion
        #region ActiveGradient

        /// <summary>
        /// ハイライト描写用のグラデーション開始色を取得・設定します。
        /// （グリッドアクティブ表示用）
        /// </summary>
        [Description("ハイライト表示（アクティブ）で使用するグラデーションの開始色を指定します。"), Category("グラデーション表示")]
        public Color SelectionActiveColorStart
        {
            get
            {
                return _selectionActiveColorStart;
            }
            set
            {
                _selectionActiveColorStart = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// ハイライト描写用のグラデーション終了色を取得・設定します。
        /// （グリッドアクティブ表示用）
        /// </summary>
        [Description("ハイライト表示（アクティブ）で使用するグラデーションの終了色を指定します。"), Category("グラデーション表示")]
        public Color SelectionActiveColorEnd
        {
            get
            {
                return _selectionActiveColorEnd;
            }
            set
            {
                _selectionActiveColorEnd = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// ハイライト描写用のグラデーション描写方向を取得・設定します。
        /// （グリッドアクティブ表示用）
        /// </summary>
        [Description("ハイライト表示（アクティブ）で使用するグラデーションの方向を指定します。"), Category("グラデーション表示")]
        public LinearGradientMode SelectionActiveGradMode
        {
            get
            {
                return _selectionActiveGradientMode;
            }
            set
            {
                _selectionActiveGradientMode = value;
                this.Invalidate();
            }
        }

        #endregion

        /// <summary>
        /// 列ヘッダ枠の色を取得・設定します。
        /// </summary>
        [Description("カラムヘッダの枠の色を指定します。"), Category("Appearance")]
        public Color ColumnGridColor
        {
            get
            {
                return _columnGridColor;
            }
            set
            {
                _columnGridColor = value;
                this.Invalidate();
            }
        }

        #endregion

        /// <summary>
        /// ＤａｔａＳｏｕｒｃｅの行数を得る
        /// </summary>
        public int RowCount
        {
            // This may not be updated until DataSource binding completes
            get
            {
                // Counts rows of the data source rather than grid rows: a DataView source is
                // counted directly, otherwise the source is taken as a DataTable and its
                // DefaultView counted, so the count follows any filter.
                DataView view = this.DataSource as DataView;
                if (view != null)
                {
                    return view.Count;
                }

                DataTable table = (DataTable)this.DataSource;
                return table.DefaultView.Count;
            }
            set
            {
                // A data-bound grid cannot take a row count: its rows are read again from the
                // data source instead, so the grid shows the source's current rows.
                CurrencyManager manager = (this.DataSource != null && this.BindingContext != null) ? this.BindingContext[this.DataSource] as CurrencyManager : null;
                // A data-bound grid only refreshes its currency manager; the value passed in is
                // not used.
                if (manager != null)
                {
                    manager.Refresh();
                    return;
                }
                try
                {
                    // An unbound grid passes the count to the base property; any exception is
                    // logged and swallowed.
                    base.RowCount = value;
                }
                catch (Exception ex)
                {
                    Zalnodor.Utility.ExceptionLog.Write(ex, "IxdavoDataGridView.RowCount set");
                }
            }
        }

        /// <summary>
        /// Replaces bound values with display values by column name: images for the status and star
        /// columns, display strings for sizes, rates and durations, a resolved path for the folder
        /// and single-line text for name columns; each handled case sets FormattingApplied.
        /// </summary>
        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            // Column indices outside the grid are ignored.
            if ( e.ColumnIndex < 0 ||this.Columns.Count <= e.ColumnIndex)
            {
                return;
            }
            DataGridViewColumn column;
            // Row -1 is the header; rows at or past the data source row count are treated the same
            // way.
            if (e.RowIndex < 0 || this.RowCount <= e.RowIndex)
            {
                // 画面に行が表示されていないとき
                // イメージリソースが解放されて、ヘッダに例外を投げる不具合対策です。（ドキュメント参照）
                column = this.Columns[e.ColumnIndex];
                if (column.Name == this.StarImageColumnName
                    || column.Name == "ANALYZE_STATUS_IMAGE"
                    || column.Name == "PLAY_STATUS_IMAGE"
                    || column.Name == "ALBUM_ART_STATUS_IMAGE"
                    || column.Name == "AMG_TRACK_STATUS_IMAGE"
                    )
                {
                    // The dummy bitmap is created once and reused for every such cell.
                    if (bmpDummy == null)
                    {
                        bmpDummy = new Bitmap(1, 1);
                    }

                    // Marking the value as formatted keeps the grid from converting it further.
                    e.FormattingApplied = true;
                    e.Value = bmpDummy;
                }
                return;
            }
            column = this.Columns[e.ColumnIndex];
            string columnName = column.Name;

            // The star column has no bound value, so its image is built from the USER_RATING cell;
            // a missing or non-integer value leaves the rating at 0 and draws no stars.
            if ( columnName.Equals(StarImageColumnName) )
            {
                e.FormattingApplied = true;
                int val = 0;
                try
                {
                    val = (int)this.Rows[e.RowIndex].Cells["USER_RATING"].Value;
                }
                catch (Exception)
                {
                }
                finally
                {
                    // The finally block sets the image even when reading the rating throws; a new
                    // bitmap is built on each formatting.
                    e.Value = this.CreateRatingStar(val);
                }
            }
            else if (columnName.Equals("IMPORT_FOLDER"))
            {
                // Without a path context the bound value passes through to the base formatting.
                if (_managedPathContext != null)
                {
                    e.FormattingApplied = true;
                    DataGridViewCellCollection cells = this.Rows[e.RowIndex].Cells;
                    // The displayed path is built from the folder and the file name joined as they
                    // are.
                    Zalnodor.Music.File.ManagedFilePath filePath = new Zalnodor.Music.File.ManagedFilePath(cells["IMPORT_FOLDER"].Value.ToString() + cells["FILE_NAME"].Value.ToString());
                    e.Value = _managedPathContext.GetRealPath2(filePath);
                }
            }
            else if (columnName.Equals("DURATION"))
            {
                e.FormattingApplied = true;
                // The duration, sample rate, bit rate and file size branches expect integer values
                // in their bound columns and pass them to helpers that return display strings.
                int duration = (int)this.Rows[e.RowIndex].Cells["DURATION"].Value;
                e.Value = Zalnodor.Music.File.MusicFileInfoUtility.ToDurationDisplayString(duration);
            }
            else if (columnName.Equals("SAMPLE_RATE"))
            {
                e.FormattingApplied = true;
                int sampleRate = (int)this.Rows[e.RowIndex].Cells["SAMPLE_RATE"].Value;
                e.Value = Zalnodor.Music.File.MusicFileInfoUtility.ToSamplingRateDisplayString(sampleRate);
            }
            else if (columnName.Equals("BIT_RATE"))
            {
                e.FormattingApplied = true;
                int bitRate = (int)this.Rows[e.RowIndex].Cells["BIT_RATE"].Value;
                e.Value = Zalnodor.Music.File.MusicFileInfoUtility.ToBitrateDisplayString(bitRate);
            }
            else if (columnName.Equals("FILE_SIZE"))
            {
                e.FormattingApplied = true;
                int size = (int)this.Rows[e.RowIndex].Cells["FILE_SIZE"].Value;
                e.Value = Zalnodor.Utility.MemorySizeUtility.ToDisplayString(size);
            }
            else if (columnName.Equals("ANALYZE_STATUS_IMAGE"))
            {
                // Shows the progress bar for the song being analysed and otherwise an icon chosen
                // from the bound status.
                e.Value = this.GetAnalyzeStatusImage(e.RowIndex);
                e.FormattingApplied = true;
            }
            else if (columnName == "PLAY_STATUS_IMAGE")
            {
                // 再生状態
                DataGridViewRow row = null;
                DataGridViewCell cell = null;
                int playState = 0;
                try
                {
                    row = this.Rows[e.RowIndex];
                    cell = row.Cells[e.ColumnIndex];
                    // The bound play status of the row is the starting point.
                    playState = (int)cell.Value;
                    // これらのケースに関しては、データに設定された状態をそのまま表示する。
                    // 再生中の行にこの値を上書きすると、再生不能になるはずの曲の表示が再生中になってしまう。
                    switch ((PlayStatus)playState)
                    {
                        case PlayStatus.NotFound:
                        case PlayStatus.LookupWait:
                        case PlayStatus.GeneratigFingerprint:
                        case PlayStatus.Lookup:
                        case PlayStatus.CantPlay:
                            break;
                        default:
                            // For the remaining values the row marked by SetPlayBackStatus shows
                            // _playbackStatus instead, so a Min value on that row shows the icon
                            // of the status set there, such as Play.
                            if (e.RowIndex == this._playStatusRowIndex)
                            {
                                playState = (int)_playbackStatus;
                            }
                            break;
                    }

                    // A failure anywhere in this branch is swallowed and leaves the value
                    // unformatted.
                    e.Value = GetPlayStateIcon((PlayStatus)playState);
                    e.FormattingApplied = true;
                }
                catch (Exception)
                {
                }
            }
            else if (columnName == "ALBUM_ART_STATUS_IMAGE")
            {
                e.FormattingApplied = true;
                // PICT_ID empty gives the NotYet icon and any other string the Analyzed icon.
                if ((string)e.Value == string.Empty)
                {
                    e.Value = AnalyzeStateIconNotYet;
                }
                else
                {
                    e.Value = AnalyzeStateIconAnalyzed;
                }
            }
            else if( columnName == "AMG_TRACK_STATUS_IMAGE" )
            {
                e.FormattingApplied = true;

                // 0 shows NotYet, 1 SemiAnalyzed, 2 Analyzed, and any other value the failure
                // icon.
                switch( (int)e.Value )
                {
                    case 0:
                        e.Value = AnalyzeStateIconNotYet;
                        break;

                    case 1:
                        e.Value = AnalyzeStateIconSemiAnalyzed;
                        break;

                    case 2:
                        e.Value = AnalyzeStateIconAnalyzed;
                        break;
                    default:
                        e.Value = AnalyzeStateIconFailure;
                        break;
                }
            }
            else if (null != columnName.GetType().Name && "String" == columnName.GetType().Name)
            {
                // 読み仮名が多行で表示されるバグ対応
                switch (columnName)
                {
                    // columnName is a string, so the branch above is taken for any column not
                    // handled earlier; only the listed text columns are changed.
                    case "SONG_NAME":
                    case "ARTIST_NAME":
                    case "ALBUM_NAME":
                    case "COMPOSER_NAME":
                    case "CONDUCTOR_NAME":
                    case "DESCRIPTION":
                    case "GENRE_NAME":
                    case "PUBLISHER":
                    case "WRITER_NAME":
                        // 改行を除去
                        if ((string)(e.Value) != "")
                        {
                            string catchString = (string)e.Value;
                            // Removes carriage returns and line feeds so the text stays on one
                            // line; a value holding a CR LF pair in the middle is joined into one
                            // line.
                            e.Value = catchString.Replace("\r", "").Replace("\n", "");
                            e.FormattingApplied = true;
                        }
                        break;
                }
            }

            // The base raises CellFormatting for external handlers after these cases.
            base.OnCellFormatting(e);
        }

        private Bitmap CreateRatingStar(int val)
        {
            // The 62x12 bitmap holds five 12-pixel star slots starting at x 2.
            Bitmap bmp = new Bitmap(62, 12);

            Graphics g = Graphics.FromImage(bmp);
            {
                bool drawIcon;

                for (int i = 0; i < 5; i++)
                {
                    // Slot i is filled when val is at least i + 1: val 3 fills slots at x 2, 14
                    // and 26 and leaves the last two empty, val 0 or less fills none and val 5 or
                    // more fills all five.
                    if (val >= (i + 1))
                    {
                        drawIcon = true;
                    }
                    else
                    {
                        drawIcon = false;
                    }

                    Rectangle rect = new Rectangle((12 * i) + 2, 0, 12, 12);
                    this.DrawStar(g, rect, drawIcon);
                }
            }

            return bmp;

        }

        /// <summary>
        /// 星を描画する。
        /// </summary>
        /// <param name="g">Graphics</param>
        /// <param name="rect">矩形</param>
        /// <param name="drawIcon">true なら表示</param>
        private void DrawStar(Graphics g, Rectangle rect, bool drawIcon)
        {
            // Empty slots draw nothing, so the new bitmap stays transparent there.
            if (drawIcon && null != _startImage)
            {
                g.DrawImage(_startImage, rect);
            }
        }

        /// <summary>
        /// ファイルパス取得のためのマネージドパスコンテキストの設定を行います。
        /// </summary>
        public Zalnodor.Music.File.ManagedPathContext DataGridManagedPathContext
        {
            get
            {
                return _managedPathContext;
            }
            set
            {
                _managedPathContext = value;
            }
        }

        #region CellPaint


        /// <summary>
        /// 行のプリペイントイベントをハンドルします。 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IxdavoDataGridView_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            // The focus rectangle is removed from every row.
            e.PaintParts &= ~DataGridViewPaintParts.Focus;

            if (e.RowIndex >= 0)
            {
                //// グラデーションを描写する
                Rectangle rect = e.RowBounds;
                // The gradient starts one pixel in from the row's left edge and spans the visible
                // columns' total width minus the horizontal scroll offset; 600 pixels of visible
                // columns scrolled by 150 give a 450-pixel band.
                Rectangle newRect = new Rectangle(rect.Left + 1,
                                                   e.RowBounds.Top,
                                                   IxdavoBasicDataGridView.GetVisibleColumnsWidth(this) - this.HorizontalScrollingOffset,
                                                   e.RowBounds.Height);

                if ((e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected)
                {
                    // Selected rows skip the normal background and selection fill so the gradient
                    // painted here is not covered; the CellPainting handler then draws their
                    // content.
                    e.PaintParts &= ~DataGridViewPaintParts.Background;
                    e.PaintParts &= ~DataGridViewPaintParts.SelectionBackground;

                    LinearGradientBrush br;
                    // Active colours apply while the grid has focus and inactive ones otherwise;
                    // the focus handlers repaint selected rows through InvalidateSelectedRow.
                    if (this.Focused)
                    {
                        br = new LinearGradientBrush(newRect, SelectionActiveColorStart, SelectionActiveColorEnd, SelectionActiveGradMode);
                    }
                    else
                    {
                        br = new LinearGradientBrush(newRect, SelectionDeactiveColorStart, SelectionDeactiveColorEnd, SelectionDeactiveGradMode);
                    }
                    e.Graphics.FillRectangle(br, newRect);
                    // The brush is released once the fill is done.
                    br.Dispose();
                }
            }
        }

        #region CellPainting


        /// <summary>
        /// CellPainting イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IxdavoDataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex < 0) // ヘッダ部
            {
                // The header is painted entirely here and the grid draws nothing of its own.
                e.Handled = true;

                DataGridViewColumn column = this.Columns[e.ColumnIndex];
                if (column.Name.Equals(StarImageColumnName))
                {
                    // The star header shows USER_RATING's sort arrow, because clicks on it sort
                    // that column.
                    column = this.Columns["USER_RATING"];
                }

                Rectangle textRect = Rectangle.Empty;
                Rectangle arrowRect = Rectangle.Empty;
                Image arrowImage = null;

                // Works out the text and arrow rectangles and whether an arrow is to be drawn.
                bool drawSortArrow = this.GetDrawColumnInfo(column, e.CellBounds, ref textRect, ref arrowRect, ref arrowImage);

                e.Graphics.FillRectangle(new SolidBrush(e.CellStyle.BackColor), e.CellBounds);

                TextFormatFlags flags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping;
                // Text is clipped to textRect with an ellipsis, leaving room for the arrow.
                TextRenderer.DrawText(e.Graphics, e.Value.ToString(), e.CellStyle.Font, textRect, e.CellStyle.ForeColor, flags);

                if (drawSortArrow)
                {
                    e.Graphics.DrawImage(arrowImage, arrowRect);
                }

                // 列の枠を引く

                Rectangle rect = new Rectangle(e.CellBounds.X, e.CellBounds.Y, e.CellBounds.Width - 1, e.CellBounds.Height - 2);
                // The outline is one pixel narrower and two pixels shorter than the cell, so its
                // right and lower lines fall inside the cell.
                e.Graphics.DrawRectangle(new Pen(this.ColumnGridColor), rect);
            }
            // データ行
            if (e.RowIndex >= 0)
            {
                // The folder column is drawn with a path ellipsis, which shortens the middle of a
                // long path rather than its end; unselected cells of other columns are left to the
                // grid's default painting.
                if (this.Columns[e.ColumnIndex].Name == "IMPORT_FOLDER")
                {
                    e.Handled = true;
                    string value = e.FormattedValue.ToString();
                    Color foreColor = e.CellStyle.ForeColor;
                    // Unselected folder cells paint their own background; selected ones keep the
                    // row gradient and use the selection text colour only while focused.
                    if ((e.State & DataGridViewElementStates.Selected) == 0)
                    {
                        e.PaintBackground(e.CellBounds, false);
                    }
                    else if (this.Focused)
                    {
                        foreColor = e.CellStyle.SelectionForeColor;
                    }
                    TextFormatFlags flags = TextFormatFlags.NoPrefix | TextFormatFlags.PathEllipsis | TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping;
                    TextRenderer.DrawText(e.Graphics, value, e.CellStyle.Font, e.CellBounds, foreColor, flags);
                    e.Paint(e.CellBounds, DataGridViewPaintParts.Border);
                }
                else if ((e.State & DataGridViewElementStates.Selected) != 0)
                {
                    // Selected cells holding a Bitmap draw the image with no background so the
                    // gradient shows; the check compares the runtime type's full name, so only an
                    // exact Bitmap takes this branch.
                    if (e.FormattedValue.GetType().ToString().Equals("System.Drawing.Bitmap"))
                    {
                        e.Handled = true;
                        if( this.Columns[e.ColumnIndex].Name == "ANALYZE_STATUS_IMAGE"
                            || this.Columns[e.ColumnIndex].Name == "ALBUM_ART_STATUS_IMAGE"
                            || this.Columns[e.ColumnIndex].Name == "AMG_TRACK_STATUS_IMAGE"
                            )
                        {
                            // The image is centred: a 16x16 image in a 60x21 cell gives WidthHalf
                            // 30 and HeightHalf 10, so it is drawn 21 pixels from the left and 1
                            // from the top.
                            int widthHalf = ((Image)e.FormattedValue).Width / 2;
                            int heightHalf = ((Image)e.FormattedValue).Height / 2;
                            int WidthHalf = (int)((float)e.CellBounds.Width / 2.0f + 0.5f);
                            int HeightHalf = e.CellBounds.Height / 2;

                            e.Graphics.DrawImage((Image)e.FormattedValue,
                                    new Rectangle(
                                    e.CellBounds.X + WidthHalf - widthHalf - 1,
                                    e.CellBounds.Y + HeightHalf - heightHalf - 1,
                                    ((Image)e.FormattedValue).Width,
                                    ((Image)e.FormattedValue).Height));
                        }
                        else if (this.Columns[e.ColumnIndex].Name == "PLAY_STATUS_IMAGE")
                        {
                            // Play icons sit 2 pixels from the left edge, at the top of the cell.
                            e.Graphics.DrawImage((Image)e.FormattedValue,
                                new Rectangle(e.CellBounds.X + 2, e.CellBounds.Y,
                                ((Image)e.FormattedValue).Width, ((Image)e.FormattedValue).Height));
                        }
                        else
                        {
                            // Other image columns, such as the star column, draw at the left edge
                            // 2 pixels down.
                            e.Graphics.DrawImage((Image)e.FormattedValue,
                                new Rectangle(e.CellBounds.X, e.CellBounds.Y + 2,
                                ((Image)e.FormattedValue).Width, ((Image)e.FormattedValue).Height));
                        }
                        // Only the border is left to the grid once the image is drawn.
                        e.Paint(e.CellBounds, DataGridViewPaintParts.Border);
                    }
                    else
                    {
                        e.Handled = true;
                        Color foreColor = e.CellStyle.ForeColor;

                        // The selection text colour is used only while the grid has focus;
                        // otherwise the normal colour shows over the inactive gradient.
                        if (this.Focused)
                        {
                            foreColor = e.CellStyle.SelectionForeColor;
                        }
                        string drawString = e.FormattedValue.ToString();
                        Rectangle textRect = new Rectangle(e.CellBounds.X, e.CellBounds.Y, e.CellBounds.Width, e.CellBounds.Height);


                        TextFormatFlags flags = TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping;
                        flags |= TextFormatFlags.EndEllipsis;

                        // Right-aligned text is drawn one pixel narrower so its last character
                        // does not touch the border.
                        if (e.CellStyle.Alignment == DataGridViewContentAlignment.MiddleRight)
                        {
                            flags |= TextFormatFlags.Right;
                            textRect.Width -= 1;
                        }
                        TextRenderer.DrawText(e.Graphics, drawString, e.CellStyle.Font, textRect, foreColor, flags);
                        e.Paint(e.CellBounds, DataGridViewPaintParts.Border);
                    }


                }
            }
        }

        #endregion

        #endregion

        #region OnGotFocus


        /// <summary>
        /// フォーカス取得イベントをハンドルします。 
        /// </summary>
        /// <param name="e"></param>
        protected override void OnGotFocus(EventArgs e)
        {
            // Resets the Return flag and repaints selected rows with the focused colours.
            _enterKeyDown = false;
            this.InvalidateSelectedRow();
            base.OnGotFocus(e);
        }

        #endregion

        #region OnLostFocus


        /// <summary>
        /// フォーカス消失イベントをハンドルします。 
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLostFocus(EventArgs e)
        {
            // Resets the Return flag and repaints selected rows with the unfocused colours.
            _enterKeyDown = false;
            this.InvalidateSelectedRow();
            base.OnLostFocus(e);
        }

        #endregion

        #region OnColumnHeaderMouseDoubleClick


        /// <summary>
        /// カラムヘッダのダブルクリックをクリックとして処理する。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnColumnHeaderMouseDoubleClick(DataGridViewCellMouseEventArgs e)
        {
            // The base double-click handler is not called, so ColumnHeaderMouseDoubleClick is not
            // raised; the second click is passed to the click handler as one more click.
            this.OnColumnHeaderMouseClick(e);
        }

        #endregion

        #region OnColumnHeaderMouseClick


        /// <summary>
        /// カラムヘッダのクリックイベントをハンドルします。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
        {
            // A right click only shows the context menu and never sorts.
            if ((e.Button & MouseButtons.Right) == MouseButtons.Right)
            {
                // マウス位置を取得（画面上の位置からクライアント座標に変換）
                Point screenPoint = new Point(Cursor.Position.X, Cursor.Position.Y);

                // The menu opens at the cursor, converted to client coordinates.
                this.DisplayItemContextMenu.Show(this, PointToClient(screenPoint));
            }
            else
            {
                DataGridViewColumn column;
                column = this.Columns[e.ColumnIndex];
                if (column.Name.Equals(StarImageColumnName))
                {
                    DataGridViewColumn userColumn = this.Columns["USER_RATING"];
                    MouseEventArgs clickEvent = new MouseEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta);
                    // A click on the star header is rebuilt as a click on USER_RATING's column
                    // index, so base handling sorts that column instead.
                    DataGridViewCellMouseEventArgs userColumnClickEvent = new DataGridViewCellMouseEventArgs(userColumn.Index,
                        e.RowIndex, e.Location.X, e.Location.Y, clickEvent);
                    base.OnColumnHeaderMouseClick(userColumnClickEvent);
                    // Returns so the base handler does not also run for the original star column.
                    return;
                }
                else
                {
                    if ( column.Name == "PLAY_STATUS_IMAGE" )
                    {
                        // The event is raised before base handling, which then proceeds for this
                        // column as for any other.
                        this.PlayStateColumnHeaderClickEvent();
                    }
                }
                base.OnColumnHeaderMouseClick(e);
            }
        }

        #endregion


        #region ColumnDrawIcon


        /// <summary>
        /// Lays out a header cell: chooses the sort arrow, places it against the right edge centred
        /// vertically, and returns the text rectangle left over; the result says whether an arrow
        /// is to be drawn.
        /// </summary>
        private bool GetDrawColumnInfo(DataGridViewColumn column, Rectangle cellBounds, ref Rectangle textRect, ref Rectangle arrowRect, ref Image arrowImage)
        {
            bool drawSortArrow = false;
            arrowImage = null;

            // The arrow follows the header glyph direction, and a direction without an assigned
            // image draws no arrow.
            switch (column.HeaderCell.SortGlyphDirection)
            {
                case SortOrder.Ascending:
                    if (this.SortImageAscending != null)
                    {
                        arrowImage = this.SortImageAscending;
                    }
                    break;

                case SortOrder.Descending:
                    if (this._sortImageDescending != null)
                    {
                        arrowImage = this.SortImageDescending;
                    }
                    break;
            }

            // Text starts 6 pixels in and keeps 3 pixels from the right edge, plus the arrow's
            // width when one is drawn.
            int newTextX = 6;
            int newTextMarginRight = 3;
            int newArrowX = 0;

            if (arrowImage != null)
            {
                int newArrowY = cellBounds.Height / 2;
                int halfArrowHeight = arrowImage.Height / 2;

                // With cell X 100, width 120, height 24 and a 9x5 arrow, the arrow goes at x 208
                // and 10 pixels below the top.
                arrowRect = new Rectangle(cellBounds.Right - newTextMarginRight - arrowImage.Width,
                                            cellBounds.Top + newArrowY - halfArrowHeight,
                                            arrowImage.Width,
                                            arrowImage.Height);

                newArrowX = arrowImage.Width;
                drawSortArrow = true;
            }


            // For the same cell the text gets x 106 and width 101, which is 120 minus 7, 3 and 9,
            // with a height of 23.
            textRect = new Rectangle(cellBounds.X + newTextX,
                                            cellBounds.Y,
                                            cellBounds.Width - (newTextX + 1) - newTextMarginRight - newArrowX,
                                            cellBounds.Height - 1);
            return drawSortArrow;
        }


        #endregion

        #region 選択状態保持リスト

		/// <summary>
		/// 保存された行選択状態のキーを保持するリストです。
		/// </summary>
		private class HoldRowSelectionStateList
		{
			/// <summary>
			/// A dictionary used as a set of keys; every value stored is null.
			/// </summary>
			private Dictionary<string, object> dict = new Dictionary<string, object>();
			public bool Contains( string key )
			{
				return this.dict.ContainsKey(key);
			}
			public void Clear()
			{
				this.dict.Clear();
			}
			public void Add( string key )
			{
				// Dictionary.Add throws on a duplicate key, so callers test Contains first.
				this.dict.Add( key, null );
			}
			public void Remove( string key)
			{
				this.dict.Remove( key );
			}
			public int Count
			{
				get
				{
					return this.dict.Count;
				}
			}
			/// <summary>
			/// Builds a new set from a list; UpdateUnvisibleSelectionChangingState uses it when it
			/// assigns a List&lt;string&gt; to the held-list field.
			/// </summary>
			public static implicit operator HoldRowSelectionStateList(List<string> src)
			{
				HoldRowSelectionStateList newObj = new HoldRowSelectionStateList();
				foreach (string key in src)
				{
					newObj.Add(key);
				}
				return newObj;
			}
			/// <summary>
			/// Enumerates key and null-value pairs; RollbackRowSelectionChangingState reads only
			/// the keys and does not change the set while enumerating.
			/// </summary>
			public Dictionary<string, object>.Enumerator Enum
			{
				get
				{
					return this.dict.GetEnumerator();
				}
			}
		}

        #endregion

        //---------------------------------------
        //  区分変数使用フラグ
        //---------------------------------------
        /// <summary>
        /// false の場合は表示部分の個数は絞られている。
        /// </summary>
        private bool _IsSelectedAllArtistAndAlbum = false;
        /// <summary>
        /// false の場合は表示部分の個数は絞られている。
        /// </summary>
        public bool IsSelectedAllAtristAndAlbbum
        {
            get
            {
                return _IsSelectedAllArtistAndAlbum;
            }
            set
            {
                // false marks the view as narrowed, which makes IsRowsFilterd true and blocks
                // reorder drops.
                _IsSelectedAllArtistAndAlbum = value;
            }
        }
        private bool _IsSerchText = false;
        /// <summary>
        /// true の場合、ドラッグドロップは不可。
        /// </summary>
        public bool IsSerchText
        {
            get
            {
                return _IsSerchText;
            }
            set
            {
                // true also makes IsRowsFilterd true, blocking reorder drops and drop-position
                // lookups.
                _IsSerchText = value;
            }
        }

        /// <summary>
        /// 再生状態
        /// </summary>
        public enum PlayStatus
        {
            /// <summary>
            /// デフォルト
            /// </summary>
            Min,
            /// <summary>
            /// デフォルト
            /// </summary>
            Default = 0,
            /// <summary>
            /// ファイル無し
            /// </summary>
            NotFound,

            /// <summary>
            /// 一時停止
            /// </summary>
            Pause,

            /// <summary>
            /// 再生
            /// </summary>
            Play,
            /// <summary>
            /// 検索待ち
            /// </summary>
            LookupWait,

            /// <summary>
            /// フィンガープリント生成中
            /// </summary>
            GeneratigFingerprint,

            /// <summary>
            /// ルックアップ検索中
            /// </summary>
            Lookup,
            /// <summary>
            /// 再生不能
            /// </summary>
            CantPlay,

            /// <summary>
            /// Max shares value 7 with CantPlay, just as Min and Default share 0.
            /// </summary>
            Max = 7
        }
    }
}
