/*
 * Builds the playback control panel in code: five round image buttons at fixed positions with a
 * volume control below them, painted over a bevel background. CreateButton places and adds each
 * button, and SetImages fills its four unchecked-state images. The play button also gets four
 * checked-state images. The controls are public fields, and the panel's container owns only the
 * tooltip.
 */
using System.Drawing;
using System.Windows.Forms;
using Zalnodor.Common;
using Zalnodor.Controls;

namespace Zalnodor.AppControls
{
	/// <summary>
	/// 再生操作パネル（前へ、再生/一時停止、次へ、サビ再生切り替え、再生中の曲を表示、音量）。
	/// 子コントロールはホストがイベントを設定できるよう公開する。
	/// </summary>
	public class AppPlayerControlPanel : AppControlBase
	{
		/// <summary>
		/// The button tops are chosen so that every center lies on y = 30, for example 14 + 32/2 =
		/// 30 and 8 + 44/2 = 30.
		/// </summary>
		public IxdavoImageButton ButtonBackward;
		public IxdavoImageButton ButtonPlayPause;
		public IxdavoImageButton ButtonForward;
		public IxdavoImageButton ButtonZapPlaybackChange;
		public IxdavoImageButton ButtonShowSong;
		public IxdavoVolume Volume;
		public ToolTip toolTip;

		private System.ComponentModel.IContainer components = new System.ComponentModel.Container();

		public AppPlayerControlPanel()
		{
			this.toolTip = new ToolTip(this.components);
			// From the left, the buttons span x 12 to 44, 48 to 92, 96 to 128, 136 to 164 and 168
			// to 196. The last right edge, 196, is the width given to MinimumSize below.
			this.ButtonBackward = CreateButton("ButtonBackward", new Rectangle(12, 14, 32, 32), false);
			this.ButtonPlayPause = CreateButton("ButtonPlayPause", new Rectangle(48, 8, 44, 44), true);
			this.ButtonForward = CreateButton("ButtonForward", new Rectangle(96, 14, 32, 32), false);
			this.ButtonZapPlaybackChange = CreateButton("ButtonZapPlaybackChange", new Rectangle(136, 16, 28, 28), true);
			// Of the two two-state buttons, only this one has AutoCheck set; nothing in this class
			// changes the play button's checked state.
			this.ButtonZapPlaybackChange.AutoCheck = true;
			this.ButtonShowSong = CreateButton("ButtonShowSong", new Rectangle(168, 16, 28, 28), false);
			SetImages(this.ButtonBackward, CommonImageResource.rew_01, CommonImageResource.rew_02, CommonImageResource.rew_04, CommonImageResource.rew_04);
			SetImages(this.ButtonPlayPause, CommonImageResource.play_01, CommonImageResource.play_02, CommonImageResource.play_03, CommonImageResource.play_04);
			// Only the play button receives checked-state images; the four pause images pair with
			// the four play images set just above.
			this.ButtonPlayPause.CheckedNormalImage = CommonImageResource.pouse_01;
			this.ButtonPlayPause.CheckedHoverImage = CommonImageResource.pouse_02;
			this.ButtonPlayPause.CheckedPressImage = CommonImageResource.pouse_03;
			this.ButtonPlayPause.CheckedInactiveImage = CommonImageResource.pouse_04;
			SetImages(this.ButtonForward, CommonImageResource.ff_01, CommonImageResource.ff_02, CommonImageResource.ff_03, CommonImageResource.ff_04);
			this.ButtonZapPlaybackChange.IconImage = CommonImageResource.sabi_start;
			this.ButtonShowSong.IconImage = CommonImageResource.library_yajirushi;

			// The volume control is not made by CreateButton, so it has to be added to Controls
			// explicitly.
			this.Volume = new IxdavoVolume();
			this.Volume.Name = "Volume";
			this.Volume.BackColor = Color.Transparent;
			// Sits below the buttons, from y 56 to 80, inside the panel height of 88.
			this.Volume.Bounds = new Rectangle(12, 56, 134, 24);
			this.Volume.MaxVolumeValue = 100;
			this.Volume.MinVolumeValue = 0;
			this.Volume.LeftSpeakerIconWidth = 6;
			this.Volume.RightSpeakerIconWidth = 15;
			this.Volume.VolumeBarStartX = 10;
			this.Volume.VolumeBarEndX = 117;
			this.Volume.TabStop = false;
			this.Volume.VolumeBarImage = CommonImageResource.VolumeBarImage;
			this.Volume.VolumeBarMuteImage = CommonImageResource.VolumeBarMuteImage;
			this.Volume.NormalVolumeKnobImage = CommonImageResource.volbtn01;
			this.Volume.HoverVolumeKnobImage = CommonImageResource.volbtn02;
			this.Volume.PressedVolumeKnobImage = CommonImageResource.volbtn03;
			this.Volume.InactiveVolumeKnobImage = CommonImageResource.volbtn05;
			this.Controls.Add(this.Volume);

			// MinimumSize is set before Size, and the 200x88 that follows already satisfies the
			// 196x88 minimum.
			this.MinimumSize = new Size(196, 88);
			this.Size = new Size(200, 88);
		}

		/// <summary>
		/// Creates a transparent button with a circular region, keeps it out of the Tab order, sets
		/// its bounds and adds it to this panel, so callers only need to keep the return value.
		/// </summary>
		private IxdavoImageButton CreateButton(string name, Rectangle bounds, bool twoState)
		{
			IxdavoImageButton button = new IxdavoImageButton();
			button.Name = name;
			button.Bounds = bounds;
			button.BackColor = Color.Transparent;
			button.RegionStyle = IxdavoImageButton.ButtonRegionStyles.Circlular;
			button.TwoState = twoState;
			button.TabStop = false;
			this.Controls.Add(button);
			return button;
		}

		/// <summary>
		/// Sets the four unchecked-state images in one call and leaves every checked image
		/// untouched.
		/// </summary>
		private static void SetImages(IxdavoImageButton button, Image normal, Image hover, Image press, Image inactive)
		{
			button.UncheckedNormalImage = normal;
			button.UncheckedHoverImage = hover;
			button.UncheckedPressImage = press;
			button.UncheckedInactiveImage = inactive;
		}

		/// <summary>
		/// Paints a 1-pixel raised ring and a 1-pixel sunken ring over the whole client area, and
		/// does not call base.OnPaint.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			ControlPaintFunctions.PaintBevelPanel(ClientRectangle, e.Graphics, 1, 1);
		}

		/// <summary>
		/// Disposes the container, and so the tooltip, then lets the base class dispose the child
		/// controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
