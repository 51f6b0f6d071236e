/*
 * A star-rating control that draws a row of lit and dark star images, optionally preceded by a
 * clear button, and lets the user pick a rating by pressing or dragging with the left mouse
 * button. setSpacies splits the width into equal slots, one per star plus one for the clear
 * button, and both OnPaint and UpdateSelectedStar index that array. Pressing or dragging changes
 * only the preview count _selectedStars. Releasing the button commits it to _fixSelectedStars and
 * raises OnSelectedChanged if it changed. Setting SelectedStars from code updates both counts
 * without raising the event.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace Zalnodor.Controls
{
    public class IxdavoStarRatingButton : Control
    {
        #region イベント
        /// <summary>5つの★をクリックした時に発生する</summary>
        private SelectedStarChangedEventHandler _selectedChangedHandler = null;
        /// <summary>
        /// Handlers are stored in _selectedChangedHandler, which FixSelectedStars invokes with
        /// EventArgs.Empty.
        /// </summary>
        [Category("選択変更イベント"), Description("選択が変化したときのイベントが発生します")]
        public event SelectedStarChangedEventHandler OnSelectedChanged
        {
            // Lock-free add: retry the Combine until no other thread replaced
            // _selectedChangedHandler between the read and the swap.
            add
            {
                SelectedStarChangedEventHandler updated;
                SelectedStarChangedEventHandler original;
                do
                {
                    original = _selectedChangedHandler;
                    updated = (SelectedStarChangedEventHandler)Delegate.Combine(original, value);
                } while (System.Threading.Interlocked.CompareExchange<SelectedStarChangedEventHandler>(ref _selectedChangedHandler, updated, original) != original);
            }
            remove
            {
                SelectedStarChangedEventHandler updated;
                SelectedStarChangedEventHandler original;
                do
                {
                    original = _selectedChangedHandler;
                    updated = (SelectedStarChangedEventHandler)Delegate.Remove(original, value);
                } while (System.Threading.Interlocked.CompareExchange<SelectedStarChangedEventHandler>(ref _selectedChangedHandler, updated, original) != original);
            }
        }

        #endregion

        #region Declarations

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Five stars by default; changing the count through NumberOfStars rebuilds the slots.
        /// </summary>
        private int _numberOfStars = 5;

        /// <summary>選択している星の数</summary>
        private int _selectedStars;
        /// <summary>クリックしている星の数（一時的なもの）</summary>
        private int _fixSelectedStars;

        /// <summary>各星もしくはゴミ箱ボタンのクリアエリア配列</summary>
        private System.Drawing.Rectangle[] _spacies;

        /// <summary>ゴミ箱ボタンを表示させるか</summary>
        private bool _drawClearButton = true;

        /// <summary>ゴミ箱ボタン表示時のイメージ</summary>
        private Image _imageClearButtonActive;
        /// <summary>ゴミ箱ボタン非表示時のイメージ</summary>
        private System.Drawing.Image _imageClearButtonDeavtive;
        /// <summary>点灯時の星ボタンのイメージ</summary>
        private System.Drawing.Image _imageLightStar;
        /// <summary>消灯時の星ボタンのイメージ</summary>
        private System.Drawing.Image _imageDarkStar;

        #endregion

        #region Public Properties

        [Category("表示"), Description("表示する星の数を取得、設定します。")]
        public int NumberOfStars
        {
            get
            {
                return _numberOfStars;
            }
            set
            {
                if (_numberOfStars != value)
                {
                    _numberOfStars = value;
                    // The slots must be rebuilt before the repaint, because OnPaint reads one slot
                    // per star.
                    setSpacies();
                    Invalidate();
                }
            }
        }

        [Category("表示"), Description("星をクリアするボタン表示を取得、設定します。")]
        public bool DrawClearButton
        {
            get
            {
                return _drawClearButton;
            }
            set
            {
                if (_drawClearButton != value)
                {
                    _drawClearButton = value;
                    // Adding or removing the clear button shifts every star by one slot, so the
                    // slots are rebuilt; Refresh repaints at once.
                    setSpacies();
                    Refresh();
                }
            }
        }

        [Category("動作"), Description("選択している星の数を取得、設定します。")]
        public int SelectedStars
        {
            get
            {
                return _fixSelectedStars;
            }
            set
            {
                // Clamped only from above, to the star count. The preview count is synced so the
                // next paint shows the same value, and no change event is raised.
                if (value >= _numberOfStars)
                {
                    _fixSelectedStars = _numberOfStars;
                }
                else
                {
                    _fixSelectedStars = value;
                }
                _selectedStars = _fixSelectedStars;
                Invalidate();
            }
        }

        #endregion

        #region Constructors

        public IxdavoStarRatingButton() : base()
        {
            InitializeComponent();

            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            // The default size is 120 by 18. setSpacies runs at the end of the constructor, after
            // the size and images are set, and again on every size change.
            this.Width = 120;
            this.Height = 18;

            _imageLightStar = CommonImageResource.favorite;
            _imageDarkStar = CommonImageResource.DarkStar;
            _imageClearButtonActive = CommonImageResource.favorite_clear;
            _imageClearButtonDeavtive = CommonImageResource.favorite_clear_disable;

            setSpacies();
        }

        #endregion

        #region protected Override Methods

        protected override void OnPaint(PaintEventArgs e)
        {
            // The background is cleared on each paint, since the images are drawn at their natural
            // size and may not fill their slots.
            e.Graphics.Clear(this.BackColor);

            Image drawImage = null;
            int index = 0;

            if (this._drawClearButton)
            {
                // The clear button looks disabled while the preview count is 0.
                if (this._selectedStars == 0)
                {
                    drawImage = _imageClearButtonDeavtive;
                }
                else
                {
                    drawImage = _imageClearButtonActive;
                }
                if (drawImage != null)
                {
                    e.Graphics.DrawImage(drawImage, new Rectangle(this._spacies[0].X, this._spacies[0].Y, drawImage.Width, drawImage.Height));
                }

                // With the clear button in slot 0, star i is drawn in slot i + 1.
                index = 1;
            }

            for (int i = 0; i < this._numberOfStars; i++)
            {
                // Stars are lit from the left up to the preview count, so a count of 3 lights
                // stars 0, 1 and 2.
                if (this._selectedStars > i)
                {
                    drawImage = _imageLightStar;
                }
                else
                {
                    drawImage = _imageDarkStar;
                }
                if (drawImage != null)
                {
                    e.Graphics.DrawImage(drawImage, new Rectangle(this._spacies[i + index].X, this._spacies[i + index].Y, drawImage.Width, drawImage.Height));
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Both press and drag with the left button update the preview, so the rating follows
            // the pointer while the button is held.
            if (e.Button.Equals(MouseButtons.Left))
            {
                this.UpdateSelectedStar(e.Location);
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.Button.Equals(MouseButtons.Left))
            {
                this.UpdateSelectedStar(e.Location);
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button.Equals(MouseButtons.Left))
            {
                // Only the left button's release commits the preview.
                this.FixSelectedStars();
            }
            base.OnMouseUp(e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            setSpacies();
            base.OnSizeChanged(e);
        }

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region 自作メソッド

        /// <summary>
        /// 選択されている星の数を更新する
        /// </summary>
        /// <param name="clickPoint">クリック位置</param>
        private void UpdateSelectedStar(Point clickPoint)
        {
            // Dragging past the left edge (negative X) clears the preview to 0. A point that lies
            // in no slot leaves the preview unchanged.
            if (clickPoint.X < 0)
            {
                //0.一番左端がクリックされれば、選択数を0にする
                if (this._selectedStars > 0)
                {
                    this._selectedStars = 0;
                    this.Invalidate();
                }
                return;
            }
            for (int i = 0; i < this._spacies.Length; i++)
            {
                //2.クリック位置が各"星"領域に含まれていれば
                if (this._spacies[i].Contains(clickPoint))
                {
                    //　　2.1.星を選択数に代入する
                    if (this._drawClearButton && i == 0)
                    {
                        // When the clear button is shown it occupies slot 0, so pressing it
                        // previews 0 stars.
                        this._selectedStars = 0;
                        this.Invalidate();
                        return;
                    }
                    else if (!this._drawClearButton)
                    {
                        // Without a clear button, slot i is star i + 1. With one, slot i already
                        // stands for i stars, so slot 3 gives 3.
                        this._selectedStars = i + 1;
                    }
                    else
                    {
                        this._selectedStars = i;
                    }

                    //　　2.2.点灯イメージで描画してループ抜け
                    this.Invalidate();
                    return;
                }
            }
        }

        /// <summary>
        /// 一時的な選択数を固定化する
        /// </summary>
        private void FixSelectedStars()
        {
            //ひとつでも星をクリックしていたら
            if (this._selectedStars.Equals(this._fixSelectedStars).Equals(false))
            {
                // The event fires only when the released count differs from the committed one, so
                // a click on the current rating raises nothing.
                this._fixSelectedStars = this._selectedStars;
                if (this._selectedChangedHandler != null)
                {
                    this._selectedChangedHandler(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// 星の描画領域を算出する処理
        /// </summary>
        private void setSpacies()
        {
            // Example: width 120 with 5 stars and the clear button gives 6 slots. The usable width
            // is 118, and 118 / 6 = 19, so slot i starts at x = 19 * i + 1 and spans 19 pixels;
            // the 4-pixel remainder on the right goes unused. Each slot is inset one pixel at top
            // and bottom.
            int numOfMarks = this._numberOfStars;
            if (this._drawClearButton)
            {
                numOfMarks += 1;
            }

            this._spacies = new Rectangle[numOfMarks];
            int usableWidth = this.Width - 2;
            for (int i = 0; i < numOfMarks; i++)
            {
                this._spacies[i].Y = 1;
                this._spacies[i].Height = this.Height - 2;
                this._spacies[i].X = (usableWidth / numOfMarks) * i + 1;
                this._spacies[i].Width = (usableWidth / numOfMarks);
            }
        }
        #endregion

        #region コンポーネント デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// このメソッドの内容をコード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }//class

}//namespace
