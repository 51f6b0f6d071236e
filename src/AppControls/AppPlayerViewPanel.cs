/*
 * A status panel that holds a play time bar, a track name label, an album and artist label and an
 * album art picture box as public fields. It paints its own bevelled background. It passes the
 * time bar's two context menu properties through, so a client can set those menus on the panel
 * itself.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Zalnodor.Controls;
using Zalnodor.Common;

namespace Zalnodor.AppControls
{
	/// <summary>
	/// Summary description for AppPlayerViewPanel.
	/// </summary>
	public partial class AppPlayerViewPanel : AppControlBase
	{
		public IxdavoPlayTimeBar TimeBar;
		public IxdavoTrackNameLabel TrackName;
		public IxdavoAlbumArtistLabel ArtistName;
		public IxdavoAlbumArtPictureBox AlbumArt;

		private System.Windows.Forms.ToolTip toolTip;

		/// <summary>
		/// Constructor
		/// </summary>
		public AppPlayerViewPanel()
		{
			// The four public child fields are null until this call creates them.
			InitializeComponent();
		}

		/// <summary>
		/// コントロール再描画
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPaint(PaintEventArgs e)
		{
			ControlPaintFunctions.PaintBevelPanel(ClientRectangle, e.Graphics, 1, 1);
		}

		/// <summary>
		/// サビ位置変更用コンテキストメニューの取得/設定をします。
		/// </summary>
		[Category("サビ位置変更用コンテキストメニュー")]
		[Description("サビ位置変更用コンテキストメニューの取得/設定をします。")]
		public ContextMenuStrip ContextMenuClimax
		{
			get
			{
				// The panel keeps no copy of this menu; get and set go straight to TimeBar.
				return TimeBar.ContextMenuClimax;
			}
			set
			{
				TimeBar.ContextMenuClimax = value;
			}
		}

		/// <summary>
		/// サビ再生時間変更用コンテキストメニューの取得/設定をします。
		/// </summary>
		[Category("サビ再生時間変更用コンテキストメニュー")]
		[Description("サビ再生時間変更用コンテキストメニューの取得/設定をします。")]
		public ContextMenuStrip ContextMenuIntroSkipTime
		{
			get
			{
				return TimeBar.ContextMenuIntroSkipTime;
			}
			set
			{
				TimeBar.ContextMenuIntroSkipTime = value;
			}
		}
	}
}
