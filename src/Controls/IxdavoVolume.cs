/*
 * Draws a horizontal volume slider from caller-supplied images and turns mouse clicks, drags and
 * wheel turns into a clamped integer volume. Initialize must run after the images and the final
 * size are set, because it computes the vertical margin, the bar rectangle, the pixels-per-unit
 * step and the two speaker hit areas that painting and mouse handling read. Mouse handlers and the
 * NowVolumeValue setter update _volumeNowValue, reposition the knob rectangle and invalidate.
 * OnPaint then draws the bar and the knob image for the current pressed, hover or disabled state.
 * Any volume change first clears mute, so MuteChanged can fire before OnVolumeChanged.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Zalnodor.Controls
{
    public class IxdavoVolume : Control
    {
        /// <summary>
        /// Handler for volume changes; it receives the event object that VoumeChangedEvent builds
        /// from the new volume.
        /// </summary>
        public delegate void VolumeChangedEventHandler(object sender, VolumeChangedEvent volumeChanged);

        /// <summary>
        /// Handler for mute changes; it is raised only when the mute flag actually flips.
        /// </summary>
        public delegate void VolumeMuteChangedEventhandler(object sender, VolumeMuteEventArgs e);

        private IContainer components = null;

        /// <summary>
        /// Volume range and current value; the setters keep Min &lt;= Now &lt;= Max, and these
        /// defaults give a 0 to 100 range starting at 20.
        /// </summary>
        private int _volumeMaxValue = 100;

        private int _volumeMinValue = 0;

        private int _volumeNowValue = 20;

        /// <summary>
        /// Mute flag; it selects the mute bar image, and every volume-change notification clears
        /// it.
        /// </summary>
        private bool _voumeMute = false;

        /// <summary>
        /// Bar hit area and origin for mapping pixels to volume; Initialize replaces this default
        /// using VolumeBarStartX and VolumeBarEndX.
        /// </summary>
        private Rectangle _voluemRect = new Rectangle(12, 0, 100, 10);

        /// <summary>
        /// Knob rectangle, used both as the draw target and for the hover and press hit tests; it
        /// stays empty until UpdateVolumeKnobRectangle runs.
        /// </summary>
        private Rectangle _volumeKnobPosRect = Rectangle.Empty;

        /// <summary>
        /// Knob size, taken from the normal knob image or set to 16x16; it stays empty until
        /// Initialize, so before then the knob is not shifted left by half its width.
        /// </summary>
        private Size _volumeKnobSize = Size.Empty;

        /// <summary>
        /// Pixels per volume unit, that is the bar width divided by the range; the constructor
        /// gives 100 / 100 = 1.0, and only the constructor and Initialize recompute it, so a range
        /// change needs another Initialize.
        /// </summary>
        private float _volumeStepWidth = 1.0f;

        /// <summary>
        /// コンテナのデストラクタです。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// このメソッドの内容をコード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // IxdavoVolume
            // 
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.MinimumSize = new System.Drawing.Size(134, 0);
            this.Size = new System.Drawing.Size(134, 0);
            this.ResumeLayout(false);
        }



        #endregion

        public event VolumeChangedEventHandler OnVolumeChanged;

        public event VolumeMuteChangedEventhandler MuteChanged;

        /// <summary>
        /// Hit areas for the left (minimum) and right (maximum) speaker icons, set by Initialize; a
        /// press here jumps the volume instead of moving along the bar.
        /// </summary>
        private Rectangle _minSpeakerIconRect = Rectangle.Empty;

        private Rectangle _maxSpeakerIconRect = Rectangle.Empty;

        Image _volumeBarImage = null;

        Image _volumeBarMuteImage = null;

        Image _normalVolumeKnobImage = null;

        Image _pressedVolumeKnobImage = null;

        Image _hoverVolumeKnobImage = null;

        Image _inactiveVolumeKnobImage = null;

        /// <summary>
        /// True while the left button drags the knob; it is set only when a press lands on the knob
        /// and is cleared on button up or mouse leave.
        /// </summary>
        bool _pressedStatus = false;

        bool _hoverStatus = false;

        /// <summary>
        /// Vertical offset that centres the knob in the control; it stays 0 when the control is not
        /// taller than the knob.
        /// </summary>
        int _marginY = 0;

        /// <summary>
        /// Default bar span in pixels, read only by Initialize; with these values the bar is 110
        /// pixels wide, which gives a step of 1.1 for the 0 to 100 range.
        /// </summary>
        int _volumeBarStartX = 7;

        int _volumeBarEndX = 117;

        /// <summary>
        /// Speaker icon widths, read only by Initialize when it builds the speaker hit areas.
        /// </summary>
        int _leftSpeakerIconWidth = 6;

        int _rightSpeakerIconWidth = 15;

        string _volumeControlToolTipText;

        /// <summary>
        /// Enables double-buffered owner drawing so the images repaint without flicker and can sit
        /// on a transparent background; the step width computed here holds only until Initialize
        /// replaces the bar rectangle.
        /// </summary>
        public IxdavoVolume()
        {
            InitializeComponent();

            // この呼び出しは、フォーム デザイナで必要です。
            this.SetStyle(ControlStyles.DoubleBuffer, true);

            this.SetStyle(ControlStyles.UserPaint, true);

            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);

            this.SetStyle(ControlStyles.EnableNotifyMessage, true);

            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);

            _volumeStepWidth = (float)_voluemRect.Width / (_volumeMaxValue - _volumeMinValue);
        }

        /// <summary>
        /// Must be called after the knob images and the final size are set, since nothing else
        /// recomputes these values. Example: Height 30 with a 16-pixel knob gives _marginY = 15 - 8
        /// = 7, and the bar then spans X 7 to 117 at Y 7, 110 pixels wide.
        /// </summary>
        public void Initialize()
        {
            if (_normalVolumeKnobImage != null)
            {
                _volumeKnobSize = _normalVolumeKnobImage.Size;
            }
            else
            {
                _volumeKnobSize = new Size(16, 16);
            }

            if (this.Height > _volumeKnobSize.Height)
            {
                _marginY = (this.Height >> 1) - (_volumeKnobSize.Height >> 1);
            }

            _voluemRect = new Rectangle(VolumeBarStartX, _marginY, VolumeBarEndX - VolumeBarStartX, 10);

            _volumeStepWidth = (float)_voluemRect.Width / (_volumeMaxValue - _volumeMinValue);

            UpdateVolumeKnobRectangle();

            _minSpeakerIconRect = new Rectangle(0, 0, LeftSpeakerIconWidth, this.Height);

            // The right hit area begins Width - RightSpeakerIconWidth pixels from the left, for
            // example 134 - 15 = 119 at the designer size.
            _maxSpeakerIconRect = new Rectangle(this.Width - RightSpeakerIconWidth, 0, this.Width - RightSpeakerIconWidth, this.Height);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
        }

        /// <summary>
        /// The bar is drawn before the knob so that the knob lies on top.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            DrawVolumeBar(pe.Graphics);

            DrawVolumeKnob(pe.Graphics);
        }

        void DrawVolumeBar(Graphics g)
        {
            // Nothing is drawn unless both bar images are set, even if the image that would be
            // used is present.
            if (VolumeBarImage == null || VolumeBarMuteImage == null)
                return;

            if (VolumeMute == true)
            {
                // Bar images are drawn from x 0 and _marginY at their own pixel size, not scaled
                // to the bar rectangle.
                Rectangle rect = new Rectangle(0, _marginY, VolumeBarMuteImage.Width, VolumeBarMuteImage.Height);

                g.DrawImage(VolumeBarMuteImage, rect);
            }
            else
            {
                Rectangle rect = new Rectangle(0, _marginY, VolumeBarImage.Width, VolumeBarImage.Height);

                g.DrawImage(VolumeBarImage, rect);
            }
        }

        /// <summary>
        /// Picks one knob image by priority: pressed, then hover, then disabled, then normal. If
        /// the image for the chosen state is null, nothing is drawn and there is no fallback to the
        /// normal image.
        /// </summary>
        void DrawVolumeKnob(Graphics g)
        {
            Image volumeKonovImage = null;

            if (_pressedStatus == true)
            {
                if (_pressedVolumeKnobImage != null)
                    volumeKonovImage = _pressedVolumeKnobImage;
            }
            else if (_hoverStatus == true)
            {
                if (_hoverVolumeKnobImage != null)
                    volumeKonovImage = _hoverVolumeKnobImage;
            }
            else if (this.Enabled.Equals(false))
            {
                if (_inactiveVolumeKnobImage != null)
                    volumeKonovImage = _inactiveVolumeKnobImage;
            }
            else
            {
                if (_normalVolumeKnobImage != null)
                    volumeKonovImage = _normalVolumeKnobImage;
            }

            if (volumeKonovImage != null)
            {
                // The image is stretched into the 10x10 knob rectangle whatever its own size.
                g.DrawImage(volumeKonovImage, _volumeKnobPosRect);
            }
        }

        #region property

        /// <summary>
        /// Each image setter only stores the image and repaints; the knob size is read from
        /// NormalVolumeKnobImage only in Initialize.
        /// </summary>
        [Category("ボリュームメージ")]
        [Description("ボリュームバーイメージを指定します。")]
        public Image VolumeBarImage
        {
            get { return _volumeBarImage; }
            set
            {
                _volumeBarImage = value;

                Invalidate();
            }
        }

        [Category("ボリュームメージ")]
        [Description("ボリュームバーのミュート時イメージを指定します。")]
        public Image VolumeBarMuteImage
        {
            get { return _volumeBarMuteImage; }
            set
            {
                _volumeBarMuteImage = value;

                Invalidate();
            }
        }

        [Category("ボリュームメージ")]
        [Description("通常ボリュームボタンイメージを指定します。")]
        public Image NormalVolumeKnobImage
        {
            get { return _normalVolumeKnobImage; }
            set
            {
                _normalVolumeKnobImage = value;

                Invalidate();
            }
        }

        [Category("ボリュームメージ")]
        [Description("押下ボリュームボタンイメージを指定します。")]
        public Image PressedVolumeKnobImage
        {
            get { return _pressedVolumeKnobImage; }
            set
            {
                _pressedVolumeKnobImage = value;

                Invalidate();
            }
        }

        [Category("ボリュームメージ")]
        [Description("Hoverボリュームボタンイメージを指定します。")]
        public Image HoverVolumeKnobImage
        {
            get { return _hoverVolumeKnobImage; }
            set
            {
                _hoverVolumeKnobImage = value;

                Invalidate();
            }
        }

        [Category("ボリュームメージ")]
        [Description("Inactiveボリュームボタンイメージを指定します。")]
        public Image InactiveVolumeKnobImage
        {
            get { return _inactiveVolumeKnobImage; }
            set
            {
                _inactiveVolumeKnobImage = value;

                Invalidate();
            }
        }

        /// <summary>
        /// 最大値を取得/設定します。
        /// </summary>
        [Category("ボリューム値")]
        [Description("最大ボリューム値を指定します。")]
        public int MaxVolumeValue
        {
            get { return _volumeMaxValue; }
            set
            {
                // Values below MinVolumeValue are raised to it, so the range never inverts; for
                // example, with Min 10, setting 5 stores 10.
                if (value < MinVolumeValue)
                {
                    _volumeMaxValue = MinVolumeValue;
                }
                else
                {
                    _volumeMaxValue = value;
                }

                Invalidate();
            }
        }

        /// <summary>
        /// 最小値を取得/設定します。
        /// </summary>
        [Category("ボリューム値")]
        [Description("最小ボリューム値を指定します。")]
        public int MinVolumeValue
        {
            get { return _volumeMinValue; }
            set
            {
                // Mirrors MaxVolumeValue: values above the maximum are lowered to it.
                if (value > MaxVolumeValue)
                {
                    _volumeMinValue = MaxVolumeValue;
                }
                else
                {
                    _volumeMinValue = value;
                }

                Invalidate();
            }
        }

        /// <summary>
        /// 値を取得/設定します。
        /// </summary>
        [Category("ボリューム値")]
        [Description("設定ボリューム値を指定します。")]
        public int NowVolumeValue
        {
            get { return _volumeNowValue; }
            set
            {
                // The old value is kept so that the notification fires only when clamping leaves a
                // different value; for example, setting 150 with Max 100 stores 100 and notifies
                // only if the value was not already 100.
                int volumeStatus = _volumeNowValue;

                if (value > MaxVolumeValue)
                {
                    _volumeNowValue = MaxVolumeValue;
                }
                else if (value < MinVolumeValue)
                {
                    _volumeNowValue = MinVolumeValue;
                }
                else
                {
                    _volumeNowValue = value;
                }

                // The knob is repositioned even when the value is unchanged.
                UpdateVolumeKnobRectangle();

                if (!volumeStatus.Equals(_volumeNowValue))
                {
                    // This notification also clears mute, which may raise MuteChanged first.
                    VoumeChangedEvent(_volumeNowValue);
                }

                Invalidate();
            }
        }

        /// <summary>
        /// ToolTipに表示するテキストを設定します。
        /// </summary>
        [Category("ToolTip")]
        [Description("コントロールのツールチップ用テキストを指定します。")]
        public string VolumeControlToolTipText
        {
            get { return _volumeControlToolTipText; }
            set
            {
                _volumeControlToolTipText = value;
            }
        }

        [Category("ボリューム値")]
        [Description("ボリュームミュートを指定します。")]
        public bool VolumeMute
        {
            get
            {
                return _voumeMute;
            }
            set
            {
                // MuteChanged is raised only on a real transition, but every assignment repaints.
                bool volumeMuteStatus = _voumeMute;

                _voumeMute = value;

                if (volumeMuteStatus != _voumeMute)
                {
                    MuteChangedEvent(_voumeMute);
                }

                Invalidate();
            }
        }

        /// <summary>
        /// The bar start and end are read only by Initialize and trigger no repaint, so a new span
        /// takes effect after the next Initialize call.
        /// </summary>
        [Category("ボリュームバー")]
        [Description("ボリュームバー開始位置")]
        public int VolumeBarStartX
        {
            get { return _volumeBarStartX; }
            set
            {
                _volumeBarStartX = value;
            }
        }

        [Category("ボリュームバー")]
        [Description("ボリュームバー終了位置")]
        public int VolumeBarEndX
        {
            get { return _volumeBarEndX; }
            set
            {
                _volumeBarEndX = value;
            }
        }

        public int LeftSpeakerIconWidth
        {
            get { return _leftSpeakerIconWidth; }
            set
            {
                _leftSpeakerIconWidth = value;
            }
        }

        public int RightSpeakerIconWidth
        {
            get { return _rightSpeakerIconWidth; }
            set
            {
                _rightSpeakerIconWidth = value;
            }
        }



        #endregion

        #region Mouse Event

        /// <summary>
        /// Handles the left button only. A press on the minimum icon sets the minimum, a press on
        /// the maximum icon sets the maximum unless muted, and a press elsewhere moves the value to
        /// the pointer and may start a drag.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (MouseButtons.Left.Equals(e.Button))
            {
                if (_minSpeakerIconRect.Contains(e.X, e.Y))
                {
                    // The field is written directly, so the notification below fires even when the
                    // volume was already at the minimum, and it also unmutes.
                    _volumeNowValue = MinVolumeValue;

                    UpdateVolumeKnobRectangle();

                    VoumeChangedEvent(_volumeNowValue);
                }
                else if (_maxSpeakerIconRect.Contains(e.X, e.Y))
                {
                    // While muted the level is kept but the notification still fires, so this
                    // press only unmutes at the current volume.
                    if (!VolumeMute)
                    {
                        _volumeNowValue = _volumeMaxValue;

                        UpdateVolumeKnobRectangle();
                    }

                    VoumeChangedEvent(_volumeNowValue);
                }
                else
                {
                    // Passing true limits changes to presses inside the bar or to its left or
                    // right; a press above or below the bar within its span leaves the value
                    // unchanged.
                    UpdateVolumeValue(e.X, e.Y, true);

                    UpdateVolumeKnobRectangle();

                    // A drag starts only when the press lands on the knob after the knob has moved
                    // to the new value.
                    if (_volumeKnobPosRect.Contains(e.X, e.Y))
                        _pressedStatus = true;
                }

                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            if (MouseButtons.Left.Equals(e.Button))
            {
                _pressedStatus = false;

                Invalidate();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Hover is set only while not dragging, so the pressed image wins during a drag.
            if (_volumeKnobPosRect.Contains(e.X, e.Y))
            {
                if (!_pressedStatus)
                    _hoverStatus = true;
            }
            else
            {
                _hoverStatus = false;
            }

            if (_pressedStatus)
            {
                // Passing false makes only X count, so the drag keeps tracking when the pointer
                // drifts above or below the bar, and positions beyond either end clamp.
                UpdateVolumeValue(e.X, e.Y, false);

                UpdateVolumeKnobRectangle();
            }

            Invalidate();

            base.OnMouseMove(e);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            // MouseEnter carries no coordinates, so the cursor's screen position is converted to
            // client coordinates for the hover test.
            Point p = this.PointToClient(new Point(Cursor.Position.X, Cursor.Position.Y));

            if (_volumeKnobPosRect.Contains(p))
            {
                _hoverStatus = true;
            }

            Invalidate();

            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // Leaving the control ends any drag and hover state.
            _pressedStatus = false;
            _hoverStatus = false;

            Invalidate();

            base.OnMouseLeave(e);
        }

        /// <summary>
        /// マウスX-Y座標による音量更新する。
        /// </summary>
        /// <param name="mouseX">マウスX座標</param>
        /// <param name="mouseY">マウスY座標</param>
        private void UpdateVolumeValue(int mouseX, int mouseY, bool innnerRect)
        {
            // Maps a pixel X to a volume as min + (X - bar X) / step, truncated toward zero.
            int volumeStatus = _volumeNowValue;

            if (innnerRect)
            {
                if (_voluemRect.Contains(mouseX, mouseY))
                {
                    int relativePos = mouseX - _voluemRect.X;

                    // Example with the constructor's bar (X 12, width 100, step 1.0) and a 0 to
                    // 100 range: mouseX 62 gives relativePos 50 and volume 50.
                    _volumeNowValue = _volumeMinValue + (int)(relativePos / _volumeStepWidth);
                }
                else
                {
                    // Rectangle.Contains excludes the right edge, so a mouseX exactly at X + Width
                    // matches neither branch and leaves the value unchanged.
                    if (mouseX > (_voluemRect.X + _voluemRect.Width))
                    {
                        _volumeNowValue = _volumeMaxValue;
                    }
                    else if (mouseX < _voluemRect.X)
                    {
                        _volumeNowValue = _volumeMinValue;
                    }
                }
            }
            else
            {
                // Here the right edge is inclusive; with the constructor's bar, mouseX 112 gives
                // relativePos 100, and 100 / 1.0 maps to the maximum.
                if ((mouseX <= (_voluemRect.X + _voluemRect.Width)) && (mouseX >= _voluemRect.X))
                {
                    int relativePos = mouseX - _voluemRect.X;

                    _volumeNowValue = _volumeMinValue + (int)(relativePos / _volumeStepWidth);
                }
                else
                {
                    if (mouseX > (_voluemRect.X + _voluemRect.Width))
                    {
                        _volumeNowValue = _volumeMaxValue;
                    }
                    else if (mouseX < _voluemRect.X)
                    {
                        _volumeNowValue = _volumeMinValue;
                    }
                }
            }

            // These writes bypass the property setter, so the notification is raised here, and
            // only when the value actually differs.
            if (!volumeStatus.Equals(_volumeNowValue))
            {
                VoumeChangedEvent(_volumeNowValue);
            }
        }

        private void UpdateVolumeKnobRectangle()
        {
            // Centres the knob on the value's pixel as bar X + (now - min) * step - half the knob
            // width. Example: bar X 7, step 1.1, value 20 and knob width 16 give 7 + 22 - 8 = 21.
            Point p = new Point((int)(_voluemRect.X + ((this.NowVolumeValue - this.MinVolumeValue) * _volumeStepWidth) - (_volumeKnobSize.Width >> 1)), _marginY);

            // The rectangle is a fixed 10x10 for both drawing and hit tests, whatever the knob
            // image size.
            _volumeKnobPosRect = new Rectangle(p, new Size(10, 10));
        }

        private void VoumeChangedEvent(int volume)
        {
            // Every volume change unmutes first, so MuteChanged listeners hear the unmute before
            // OnVolumeChanged receives the new volume.
            VolumeMute = false;

            if (null != OnVolumeChanged)
            {
                VolumeChangedEvent args = new VolumeChangedEvent(volume);

                OnVolumeChanged(this, args);
            }
        }

        private void MuteChangedEvent(bool mute)
        {
            if (null != MuteChanged)
            {
                VolumeMuteEventArgs args = new VolumeMuteEventArgs(mute);

                MuteChanged(this, args);
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // Each wheel event moves the volume by 5 in the direction of Delta's sign, ignoring
            // its size, and a Delta of zero counts as down. Values clamp at the ends, so with Max
            // 100, 93 becomes 98 and 97 becomes 100, and the setter notifies only on change.
            if (e.Delta > 0)
            {
                if (NowVolumeValue < (MaxVolumeValue - 5))
                {
                    NowVolumeValue = NowVolumeValue + 5;
                }
                else
                {
                    NowVolumeValue = MaxVolumeValue;
                }
            }
            else
            {
                if (NowVolumeValue > (MinVolumeValue + 5))
                {
                    NowVolumeValue = NowVolumeValue - 5;
                }
                else
                {
                    NowVolumeValue = MinVolumeValue;
                }
            }

            base.OnMouseWheel(e);
        }

        #endregion
    }
}
