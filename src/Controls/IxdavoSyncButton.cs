/*
 * Draws a round, image-based button that changes its picture by state, can lay a progress picture
 * over it, and can run a frame animation. Mouse and enable events set the pressed and hover flags
 * and request a repaint. OnPaint then picks one button image by priority and draws the progress
 * picture for the current Percentage over it in the same rectangle. UpdateDrawArea sizes that
 * rectangle from the normal image, clips the control to an ellipse around it, and copies the
 * twelve frame properties into a list. AnimationStart disables the control and starts a timer
 * whose ticks step the frame index until AnimationStop is called.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace Zalnodor.Controls
{
    /// <summary>
    /// Syncボタンを提供するコントロールです。
    /// </summary>
    public class IxdavoSyncButton : System.Windows.Forms.Control
    {
        #region フィールド

        /// <summary>
        /// Owns the animation timer, which is created with this container in InitializeComponent,
        /// so disposing the container also disposes the timer.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// アニメーション更新用タイマー
        /// </summary>
        private System.Windows.Forms.Timer timerAnimation;

        /// <summary>
        /// 表示の角にあたる部分を作成する際の幅・高さの調整用
        /// </summary>
        private int _drawMargin = 1;

        /// <summary>
        /// アニメーションの更新間隔
        /// </summary>
        private int _intervalTime = 100;

        /// <summary>
        /// Animation Image Holder
        /// </summary>
        private Image[] _animationImageList = new Image[12];

        /// <summary>
        /// Animation Image Holder
        /// </summary>
        private Image[] _animationProgressList = new Image[11];

        /// <summary>
        /// 押下状態
        /// </summary>
        private bool _pressedStatus = false;

        /// <summary>
        /// ポインタ乗っかり状態
        /// </summary>
        private bool _hoverStatus = false;

        /// <summary>
        /// Animation実行状態
        /// </summary>
        private bool _animationStatus = false;

        /// <summary>
        /// Animation対応イメージ
        /// </summary>
        private int _animationImageNumber = 0;

        /// <summary>
        /// ProgressBar表示%
        /// </summary>
        private int _percentage = 0;

        /// <summary>
        /// DrawButtonImageRectの値を格納
        /// </summary>
        private Rectangle _drawButtonImageRect = Rectangle.Empty;

        /// <summary>
        /// 通常時の表示イメージ
        /// </summary>
        private Image _normalButtonImage = null;

        /// <summary>
        /// 押下時の表示イメージ
        /// </summary>
        private Image _pressedButtonImage = null;

        /// <summary>
        /// Hover時の表示イメージ
        /// </summary>
        private Image _hoverButtonImgae = null;

        /// <summary>
        /// InActive時の表示イメージ
        /// </summary>
        private Image _inactiveButtonImage = null;

        /// <summary>
        /// Animation用イメージ
        /// </summary>
        private Image _buttonAnimationImage01 = null;

        /// <summary>
        /// Animation用イメージ
        /// </summary>
        private Image _buttonAnimationImage02 = null;

        /// <summary>
        /// Animation用イメージ
        /// </summary>
        private Image _buttonAnimationImage03 = null;

        /// <summary>
        /// Animation用イメージ
        /// </summary>
        private Image _buttonAnimationImage04 = null;

        /// <summary>
        /// Animation用イメージ
        /// </summary>
        private Image _buttonAnimationImage05 = null;

        /// <summary>
        /// Animation用イメージ
        /// </summary>
        private Image _buttonAnimationImage06 = null;

        /// <summary>
        /// Animation用イメージ
        /// </summary>
        private Image _buttonAnimationImage07 = null;

        /// <summary>
        /// Animation用イメージ
        /// </summary>
        private Image _buttonAnimationImage08 = null;

        /// <summary>
        /// Animation用イメージ
        /// </summary>
        private Image _buttonAnimationImage09 = null;

        /// <summary>
        /// Animation用イメージ
        /// </summary>
        private Image _buttonAnimationImage10 = null;

        /// <summary>
        /// Animation用イメージ
        /// </summary>
        private Image _buttonAnimationImage11 = null;

        /// <summary>
        /// Animation用イメージ
        /// </summary>
        private Image _buttonAnimationImage12 = null;

        /// <summary>
        /// Progress用イメージ
        /// </summary>
        private Image _progressImage01 = null;

        /// <summary>
        /// Progress用イメージ
        /// </summary>
        private Image _progressImage02 = null;

        /// <summary>
        /// Progress用イメージ
        /// </summary>
        private Image _progressImage03 = null;

        /// <summary>
        /// Progress用イメージ
        /// </summary>
        private Image _progressImage04 = null;

        /// <summary>
        /// Progress用イメージ
        /// </summary>
        private Image _progressImage05 = null;

        /// <summary>
        /// Progress用イメージ
        /// </summary>
        private Image _progressImage06 = null;

        /// <summary>
        /// Progress用イメージ
        /// </summary>
        private Image _progressImage07 = null;

        /// <summary>
        /// Progress用イメージ
        /// </summary>
        private Image _progressImage08 = null;

        /// <summary>
        /// Progress用イメージ
        /// </summary>
        private Image _progressImage09 = null;

        /// <summary>
        /// Progress用イメージ
        /// </summary>
        private Image _progressImage10 = null;

        #endregion

        #region 初期化

        /// <summary>
        /// コンストラクタの初期化を行います。
        /// </summary>
        public IxdavoSyncButton()
        {
            // This creates the timer and gives the control its default 50x50 size and 10x10
            // minimum before the painting styles below are switched on.
            this.InitializeComponent();

            //ダブルバッファ使用
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            //Paintの独自実行
            this.SetStyle(ControlStyles.UserPaint, true);
            //WM_PAINTのみ操作
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            //リサイズ時の再描画
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            //透明色描画を有効とする
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposing the container here also stops and releases timerAnimation, because the
            // timer was registered with it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The timer is registered with the container for disposal, and each Tick moves to the next
        /// animation frame. Because the last argument to ResumeLayout is false, no layout pass is
        /// forced when the sizes are set.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timerAnimation = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // timerAnimation
            // 
            this.timerAnimation.Tick += new System.EventHandler(this.timerAnimation_Tick);
            // 
            // IxdavoSyncButton
            // 
            this.MinimumSize = new System.Drawing.Size(10, 10);
            this.Size = new System.Drawing.Size(50, 50);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// 描画領域・State:None領域・Animation用Imageを作り直します。
        /// </summary>
        private void UpdateDrawArea()
        {
            //描画領域を設定
            if (this.ButtonNormalImage != null)
            {
                // The draw area, hit region and animation frame list are rebuilt when Location
                // changes and when the control is created, not when Size or an image property
                // changes. The image is drawn at its own size, offset by _drawMargin. For example,
                // a 48x48 normal image gives the rectangle (1, 1, 48, 48).
                _drawButtonImageRect = new Rectangle(
                                                    _drawMargin,
                                                    _drawMargin,
                                                    this.ButtonNormalImage.Width,
                                                    this.ButtonNormalImage.Height);
            }
            else
            {
                // Bounds includes Location as well as Size. SetCircleRegion reads only its width
                // and height, so the hit ellipse then follows the control's own size plus the
                // margin.
                _drawButtonImageRect = this.Bounds;
            }

            //State:None領域を描画領域に設定
            this.SetCircleRegion(_drawButtonImageRect);

            //Animation用Imageを生成
            this.SetAnimationIamageList();
        }

        /// <summary>
        /// Locationが変更されたときに実行されるメソッドです。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLocationChanged(EventArgs e)
        {
            // The area is rebuilt before the base call, so handlers of LocationChanged already see
            // the new region and frame list.
            this.UpdateDrawArea();

            base.OnLocationChanged(e);
        }

        protected override void OnCreateControl()
        {
            //Progress用Imageを生成
            this.InitializeProgressBarImage();
            // ApplyResources sets Location before the images, so the draw area and animation
            // frames are built again here, once the images are set.
            this.UpdateDrawArea();

            // The progress list and the draw area are both ready before the base creation logic
            // runs and before the first paint.
            base.OnCreateControl();
        }

        #endregion

        #region オーバーライドメソッド
        /// <summary>
        /// Paint実行時のメソッドを定義。描画実行処理をコールする。
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            // The button image is drawn first and the progress picture second, into the same
            // rectangle, so the progress picture is painted on top of the button picture.
            base.OnPaint(pe);

            //ButtonBaseのDraw
            this.DrawButtonImage(pe.Graphics, _drawButtonImageRect);
            //ButtonBaseへのDraw
            this.DrawProgressBar(pe.Graphics, _drawButtonImageRect);
        }

        /// <summary>
        /// 描画領域をGraphicsPathから判断するため、
        /// 円形状のパスをHittestの領域にセットする。
        /// </summary>
        /// <param name="controlRect"></param>
        private void SetCircleRegion(Rectangle controlRect)
        {
            //円形をのGraphicsPathを作成
            System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();
            // The ellipse starts at the client origin and is two margins wider and taller than the
            // draw rectangle. For example, a 48x48 image gives a 50x50 ellipse. Pixels outside it
            // are neither painted nor hit by the mouse.
            gp.AddEllipse(new Rectangle(0, 0, _drawButtonImageRect.Width + _drawMargin * 2, _drawButtonImageRect.Height + _drawMargin * 2));
            //Controlにそのまま設定
            this.Region = new Region(gp);
        }

        /// <summary>
        /// ボタン状態別の画像を表示します。
        /// </summary>
        private void DrawButtonImage(Graphics g, Rectangle drawRect)
        {
            // States are tested in a fixed order: animation, disabled, pressed, hover, then
            // normal. The first state that matches wins even when its image is null. In that case
            // nothing is drawn and there is no fallback. For example, a press with no
            // ButtonPressedImage leaves the button area blank rather than showing the normal
            // image.
            Image sdImage = null;

            // 表示イメージを設定
            if (_animationStatus)
            {
                // The tick handler keeps the index in 0–11, which matches the twelve slots. A null
                // slot leaves that frame blank.
                if (_animationImageNumber < _animationImageList.Length)
                {
                    // アニメーション時
                    sdImage = _animationImageList[_animationImageNumber];
                }
            }
            else if (!this.Enabled)
            {
                // AnimationStart sets Enabled to false, but the animation branch is tested first,
                // so frames appear during animation instead of the inactive image.
                if (this.ButtonInactiveImage != null)
                {
                    // 非活性時のイメージを設定
                    sdImage = this.ButtonInactiveImage;
                }
            }
            else if (_pressedStatus)
            {
                // Pressed is tested before hover, so while the button is held with the pointer
                // over it, the pressed image is shown.
                if (this.ButtonPressedImage != null)
                {
                    // 押下時のイメージを設定
                    sdImage = this.ButtonPressedImage;
                }
            }
            else if (_hoverStatus)
            {
                if (this.ButtonHoverImage != null)
                {
                    // Hover時のイメージを設定
                    sdImage = this.ButtonHoverImage;
                }
            }
            else if (this.ButtonNormalImage != null)
            {
                // 通常時のイメージを設定
                sdImage = this.ButtonNormalImage;
            }

            // イメージがある時は表示
            if (sdImage != null)
            {
                // DrawImage scales the image to fill drawRect, so an image larger or smaller than
                // the rectangle is stretched to fit.
                g.DrawImage(sdImage, drawRect);
            }
        }

        /// <summary>
        /// ProgressBar状態の画像を表示します。
        /// </summary>
        public void DrawProgressBar(Graphics g, Rectangle drawRect)
        {
            //プログレス用のイメージを表示
            Image sdProgressImage = this.GetProgressImage(this.Percentage);
            // Percentages from 0 to 9 map to slot 0, which is always null, so no progress picture
            // is drawn over the button.
            if (sdProgressImage != null)
            {
                g.DrawImage(sdProgressImage, drawRect);
            }
        }

        /// <summary>
        /// Animation用Imageを生成。
        /// </summary>
        private void SetAnimationIamageList()
        {
            // The twelve frame properties are copied, in order, into slots 0–11. A frame is drawn
            // while the tick counter equals its slot. The paint code reads this list, not the
            // properties, so a frame property set later is seen only after the next call here.
            int orderNum = 0;
            _animationImageList[orderNum] = _buttonAnimationImage01;
            orderNum++;
            _animationImageList[orderNum] = _buttonAnimationImage02;
            orderNum++;
            _animationImageList[orderNum] = _buttonAnimationImage03;
            orderNum++;
            _animationImageList[orderNum] = _buttonAnimationImage04;
            orderNum++;
            _animationImageList[orderNum] = _buttonAnimationImage05;
            orderNum++;
            _animationImageList[orderNum] = _buttonAnimationImage06;
            orderNum++;
            _animationImageList[orderNum] = _buttonAnimationImage07;
            orderNum++;
            _animationImageList[orderNum] = _buttonAnimationImage08;
            orderNum++;
            _animationImageList[orderNum] = _buttonAnimationImage09;
            orderNum++;
            _animationImageList[orderNum] = _buttonAnimationImage10;
            orderNum++;
            _animationImageList[orderNum] = _buttonAnimationImage11;
            orderNum++;
            _animationImageList[orderNum] = _buttonAnimationImage12;
            orderNum++;
        }

        /// <summary>
        /// Progress用Imageを生成。
        /// </summary>
        private void InitializeProgressBarImage()
        {
            // Slot 0 is kept empty so that progress under 10% shows no overlay. Slots 1–10 take
            // ProgressImage01–10 as they stand when this runs, which happens only from
            // OnCreateControl.
            int orderNum = 0;
            _animationProgressList[orderNum] = null;
            orderNum++;
            _animationProgressList[orderNum] = ProgressImage01;
            orderNum++;
            _animationProgressList[orderNum] = ProgressImage02;
            orderNum++;
            _animationProgressList[orderNum] = ProgressImage03;
            orderNum++;
            _animationProgressList[orderNum] = ProgressImage04;
            orderNum++;
            _animationProgressList[orderNum] = ProgressImage05;
            orderNum++;
            _animationProgressList[orderNum] = ProgressImage06;
            orderNum++;
            _animationProgressList[orderNum] = ProgressImage07;
            orderNum++;
            _animationProgressList[orderNum] = ProgressImage08;
            orderNum++;
            _animationProgressList[orderNum] = ProgressImage09;
            orderNum++;
            _animationProgressList[orderNum] = ProgressImage10;
            orderNum++;
        }

        /// <summary>
        /// 進捗率に対応するイメージを取得します
        /// </summary>
        /// <param name="percentage"></param>
        /// <returns></returns>
        private Image GetProgressImage(int percentage)
        {
            // Integer division picks the slot. For example, 45 becomes 4 (ProgressImage04, the 40%
            // picture), 99 becomes 9, and 100 becomes 10 (ProgressImage10).
            Image image = null;
            int number = percentage / 10;
            // Percentage is clamped to 0–100, so number stays within 0–10 and fits the 11 slots.
            // Any larger number returns null instead of throwing.
            if (_animationProgressList.Length > number)
            {
                image = _animationProgressList[number];
            }
            return image;
        }

        /// <summary>
        /// ボタン押下を記録します。
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            // The flag is set before the repaint request so the next paint uses the pressed image.
            // The base call then raises MouseDown to subscribers.
            _pressedStatus = true;
            this.Invalidate();
            base.OnMouseDown(mevent);
        }

        /// <summary>
        /// 押下状態解除を記録します。
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            // Clearing the flag lets the next paint fall back to the hover or normal image,
            // whichever state is recorded.
            _pressedStatus = false;
            this.Invalidate();
            base.OnMouseUp(mevent);
        }

        /// <summary>
        /// ポインタが乗っかった状態を記録します。
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            // Hover ranks below pressed in DrawButtonImage, so entering while a press is recorded
            // still shows the pressed image.
            _hoverStatus = true;
            this.Invalidate();
            base.OnMouseEnter(e);
        }

        /// <summary>
        /// ポインタが外れた状態を記録します。
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            // Leaving clears only hover, and a recorded press is kept, so the pressed image stays
            // until MouseUp or disabling clears it.
            _hoverStatus = false;
            this.Invalidate();
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// コントロールのEnable状態にかかわらない操作が発生した時の処理。
        /// 不正な状態を記録させないための処理です。
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e)
        {
            //コントロールが無効の場合
            if (!this.Enabled)
            {
                //押下状態を解除する
                _pressedStatus = false;
            }

            // Only the pressed flag is reset. The hover flag is kept, so after re-enabling, the
            // hover image returns if the pointer was last recorded inside.
            base.OnEnabledChanged(e);
        }
        
        /// <summary>
        /// アニメーションのタイマー処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timerAnimation_Tick(object sender, EventArgs e)
        {
            // The counter wraps after the last slot. For example, 10 goes to 11, and 11 goes to 0,
            // so frames loop from the first again. The modulus 12 matches the frame list length.
            _animationImageNumber = (_animationImageNumber + 1) % 12;
            // Each tick only requests a repaint, and DrawButtonImage shows the new frame on the
            // next paint.
            this.Invalidate();
        }

        #endregion

        #region 外部メソッド
        /// <summary>
        /// 現在のProgressBar数値を取得/設定します。
        /// </summary>
        public int Percentage
        {
            // The stored value is always within 0–100 because the setter clamps it.
            get { return _percentage; }
            set
            {
                //設定値が100以上なら丸める
                if (value > 100)
                {
                    // For example, 150 is stored as 100, which selects slot 10.
                    _percentage = 100;
                }
                else if (value < 0)
                {
                    // For example, -5 is stored as 0, which selects the empty slot 0 and shows no
                    // overlay.
                    _percentage = 0;
                }
                else
                {
                    _percentage = value;
                }

                // A repaint is requested even when the clamped value did not change.
                Invalidate();
            }
        }

        /// <summary>
        /// アニメーションを開始します。
        /// 開始後は明示的に実行を停止するまで実行されます。
        /// </summary>
        public void AnimationStart()
        {
            //フラグをON
            _animationStatus = true;
            // Disabling the control blocks mouse input while the animation runs, and through
            // OnEnabledChanged it also clears any recorded press.
            this.Enabled = false;
            //アニメーション開始
            this.timerAnimation.Start();
            //アニメーション開始時は先頭のイメージから表示する
            _animationImageNumber = 0;
            // The timer raises Tick on the UI thread through the message loop, so no tick can run
            // between Start and the reset of the frame index in this call. The first frame shown
            // is therefore slot 0.
            this.Invalidate();
        }

        /// <summary>
        /// 実行中のアニメーションを停止します。
        /// </summary>
        public void AnimationStop()
        {
            //アニメーション停止作用
            this.Enabled = true;
            // After the timer stops, the frame index is left where it was, and the next
            // AnimationStart resets it to 0.
            this.timerAnimation.Stop();
            //フラグをOFF
            _animationStatus = false;

            // With the flag cleared and the control enabled again, the next paint selects the
            // pressed, hover or normal image by the recorded state.
            this.Invalidate();
        }
        #endregion

        #region コントロールプロパティ

        /// <summary>
        /// Btnイメージ_通常時の表示イメージの取得/設定
        /// </summary>
        [Description("通常状態のボタンイメージを指定します。")]
        [Category("ボタンイメージ")]
        public Image ButtonNormalImage
        {
            get { return _normalButtonImage; }
            set
            {
                // The normal image also sets the size of the draw rectangle and of the hit ellipse
                // the next time UpdateDrawArea runs.
                _normalButtonImage = value;

                Invalidate();
            }
        }

        /// <summary>
        /// Btnイメージ_押下時の表示イメージの取得/設定
        /// </summary>
        [Description("押下状態のボタンイメージを指定します。")]
        [Category("ボタンイメージ")]
        public Image ButtonPressedImage
        {
            get { return _pressedButtonImage; }
            set
            {
                _pressedButtonImage = value;

                Invalidate();
            }
        }

        /// <summary>
        /// Btnイメージ_Hover時の表示イメージの取得/設定
        /// </summary>
        [Description("Hover状態のボタンイメージを指定します。")]
        [Category("ボタンイメージ")]
        public Image ButtonHoverImage
        {
            get { return _hoverButtonImgae; }
            set
            {
                _hoverButtonImgae = value;

                Invalidate();
            }
        }

        /// <summary>
        /// Btnイメージ_InActive時の表示イメージの取得/設定
        /// </summary>
        [Description("無効状態(Inactive)のボタンイメージを指定します。")]
        [Category("ボタンイメージ")]
        public Image ButtonInactiveImage
        {
            get { return _inactiveButtonImage; }
            set
            {
                _inactiveButtonImage = value;

                Invalidate();
            }
        }

        /// <summary>
        /// Btnイメージ_各アニメーション表示用イメージ
        /// </summary>
        [Category("ボタンイメージ")]
        [Description("ボタンアニメーションイメージ1を指定します。")]
        public Image ButtonAnimationImage01
        {
            get { return _buttonAnimationImage01; }
            set
            {
                // The paint code reads the frame list, not this field, so the new frame is shown
                // only after SetAnimationIamageList copies the properties again.
                _buttonAnimationImage01 = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// Btnイメージ_各アニメーション表示用イメージ
        /// </summary>
        [Category("ボタンイメージ")]
        [Description("ボタンアニメーションイメージ2を指定します。")]
        public Image ButtonAnimationImage02
        {
            get { return _buttonAnimationImage02; }
            set
            {
                _buttonAnimationImage02 = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// Btnイメージ_各アニメーション表示用イメージ
        /// </summary>
        [Category("ボタンイメージ")]
        [Description("ボタンアニメーションイメージ3を指定します。")]
        public Image ButtonAnimationImage03
        {
            get { return _buttonAnimationImage03; }
            set
            {
                _buttonAnimationImage03 = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// Btnイメージ_各アニメーション表示用イメージ
        /// </summary>
        [Category("ボタンイメージ")]
        [Description("ボタンアニメーションイメージ4を指定します。")]
        public Image ButtonAnimationImage04
        {
            get { return _buttonAnimationImage04; }
            set
            {
                _buttonAnimationImage04 = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// Btnイメージ_各アニメーション表示用イメージ
        /// </summary>
        [Category("ボタンイメージ")]
        [Description("ボタンアニメーションイメージ5を指定します。")]
        public Image ButtonAnimationImage05
        {
            get { return _buttonAnimationImage05; }
            set
            {
                _buttonAnimationImage05 = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// Btnイメージ_各アニメーション表示用イメージ
        /// </summary>
        [Category("ボタンイメージ")]
        [Description("ボタンアニメーションイメージ6を指定します。")]
        public Image ButtonAnimationImage06
        {
            get { return _buttonAnimationImage06; }
            set
            {
                _buttonAnimationImage06 = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// Btnイメージ_各アニメーション表示用イメージ
        /// </summary>
        [Category("ボタンイメージ")]
        [Description("ボタンアニメーションイメージ7を指定します。")]
        public Image ButtonAnimationImage07
        {
            get { return _buttonAnimationImage07; }
            set
            {
                _buttonAnimationImage07 = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// Btnイメージ_各アニメーション表示用イメージ
        /// </summary>
        [Category("ボタンイメージ")]
        [Description("ボタンアニメーションイメージ8を指定します。")]
        public Image ButtonAnimationImage08
        {
            get { return _buttonAnimationImage08; }
            set
            {
                _buttonAnimationImage08 = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// Btnイメージ_各アニメーション表示用イメージ
        /// </summary>
        [Category("ボタンイメージ")]
        [Description("ボタンアニメーションイメージ9を指定します。")]
        public Image ButtonAnimationImage09
        {
            get { return _buttonAnimationImage09; }
            set
            {
                _buttonAnimationImage09 = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// Btnイメージ_各アニメーション表示用イメージ
        /// </summary>
        [Category("ボタンイメージ")]
        [Description("ボタンアニメーションイメージ10を指定します。")]
        public Image ButtonAnimationImage10
        {
            get { return _buttonAnimationImage10; }
            set
            {
                _buttonAnimationImage10 = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// Btnイメージ_各アニメーション表示用イメージ
        /// </summary>
        [Category("ボタンイメージ")]
        [Description("ボタンアニメーションイメージ11を指定します。")]
        public Image ButtonAnimationImage11
        {
            get { return _buttonAnimationImage11; }
            set
            {
                _buttonAnimationImage11 = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// Btnイメージ_各アニメーション表示用イメージ
        /// </summary>
        [Category("ボタンイメージ")]
        [Description("ボタンアニメーションイメージ12を指定します。")]
        public Image ButtonAnimationImage12
        {
            get { return _buttonAnimationImage12; }
            set
            {
                _buttonAnimationImage12 = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// アニメーション表示の更新時間を設定
        /// </summary>
        [Description("アニメーション表示更新間隔を指定します。")]
        [Category("アニメーション表示")]
        public int AnimationIntervalTime
        {
            get { return _intervalTime; }
            // The value is stored without a repaint request.
            set { _intervalTime = value; }
        }

        /// <summary>
        /// ProgressBar状態のイメージ表示1を取得/設定します
        /// </summary>
        [Category("アニメーション表示")]
        [Description("進捗10%表示用イメージを取得/設定します")]
        public Image ProgressImage01
        {
            get { return _progressImage01; }
            set
            {
                // GetProgressImage reads the list filled by InitializeProgressBarImage, so this
                // picture is shown only if it is set before the control is created.
                _progressImage01 = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// ProgressBar状態のイメージ表示2を取得/設定します
        /// </summary>
        [Category("アニメーション表示")]
        [Description("進捗20%表示用イメージを取得/設定します")]
        public Image ProgressImage02
        {
            get { return _progressImage02; }
            set
            {
                _progressImage02 = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// ProgressBar状態のイメージ表示3を取得/設定します
        /// </summary>
        [Category("アニメーション表示")]
        [Description("進捗30%表示用イメージを取得/設定します")]
        public Image ProgressImage03
        {
            get { return _progressImage03; }
            set
            {
                _progressImage03 = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// ProgressBar状態のイメージ表示4を取得/設定します
        /// </summary>
        [Category("アニメーション表示")]
        [Description("進捗40%表示用イメージを取得/設定します")]
        public Image ProgressImage04
        {
            get { return _progressImage04; }
            set
            {
                _progressImage04 = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// ProgressBar状態のイメージ表示5を取得/設定します
        /// </summary>
        [Description("進捗50%表示用イメージを取得/設定します")]
        [Category("アニメーション表示")]
        public Image ProgressImage05
        {
            get { return _progressImage05; }
            set
            {
                _progressImage05 = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// ProgressBar状態のイメージ表示6を取得/設定します
        /// </summary>
        [Description("進捗60%表示用イメージを取得/設定します")]
        [Category("アニメーション表示")]
        public Image ProgressImage06
        {
            get { return _progressImage06; }
            set
            {
                _progressImage06 = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// ProgressBar状態のイメージ表示7を取得/設定します
        /// </summary>
        [Category("アニメーション表示")]
        [Description("進捗70%表示用イメージを取得/設定します")]
        public Image ProgressImage07
        {
            get { return _progressImage07; }
            set
            {
                _progressImage07 = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// ProgressBar状態のイメージ表示8を取得/設定します
        /// </summary>
        [Description("進捗80%表示用イメージを取得/設定します")]
        [Category("アニメーション表示")]
        public Image ProgressImage08
        {
            get { return _progressImage08; }
            set
            {
                _progressImage08 = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// ProgressBar状態のイメージ表示9を取得/設定します
        /// </summary>
        [Category("アニメーション表示")]
        [Description("進捗90%表示用イメージを取得/設定します")]
        public Image ProgressImage09
        {
            get { return _progressImage09; }
            set
            {
                _progressImage09 = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// ProgressBar状態のイメージ表示10を取得/設定します
        /// </summary>
        [Category("アニメーション表示")]
        [Description("進捗100%表示用イメージを取得/設定します")]
        public Image ProgressImage10
        {
            get { return _progressImage10; }
            set
            {
                // This fills slot 10, which is shown only when Percentage is exactly 100.
                _progressImage10 = value;
                this.Invalidate();
            }
        }

        #endregion
    }
}
