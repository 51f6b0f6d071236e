using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Zalnodor.Controls;
using Zalnodor.Common;

namespace Zalnodor.AppControls
{
	public partial class AppPlayerViewPanel : AppControlBase
	{
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AppPlayerViewPanel));
            this.TimeBar = new Zalnodor.Controls.IxdavoPlayTimeBar();
            this.TrackName = new Zalnodor.Controls.IxdavoTrackNameLabel();
            this.ArtistName = new Zalnodor.Controls.IxdavoAlbumArtistLabel();
            this.AlbumArt = new Zalnodor.Controls.IxdavoAlbumArtPictureBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.AlbumArt)).BeginInit();
            this.SuspendLayout();
            // 
            // TimeBar
            // 
            this.TimeBar.AllowClimaxChange = true;
            resources.ApplyResources(this.TimeBar, "TimeBar");
            this.TimeBar.BackColor = System.Drawing.Color.Transparent;
            this.TimeBar.ClimaxPlaying = false;
            this.TimeBar.ClimaxPlayingProgressButtonImage = global::Zalnodor.CommonImageResource.sabi_plogles;
            this.TimeBar.ClimaxPointImage = global::Zalnodor.CommonImageResource.sabi_start;
            this.TimeBar.ClimaxPointOrgPosImage = global::Zalnodor.CommonImageResource.sabi_start;
            this.TimeBar.ClimaxTimeColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(66)))), ((int)(((byte)(41)))), ((int)(((byte)(69)))));
            this.TimeBar.ClimaxTimeColorMid = System.Drawing.Color.FromArgb(((int)(((byte)(207)))), ((int)(((byte)(34)))), ((int)(((byte)(111)))));
            this.TimeBar.ClimaxTimeColorStart = System.Drawing.Color.FromArgb(((int)(((byte)(69)))), ((int)(((byte)(49)))), ((int)(((byte)(79)))));
            this.TimeBar.ColonImage = global::Zalnodor.CommonImageResource.no_colon;
            this.TimeBar.ContextMenuClimax = null;
            this.TimeBar.ContextMenuIntroSkipTime = null;
            this.TimeBar.HoverProgressButtonImage = global::Zalnodor.CommonImageResource.progressbtn02;
            this.TimeBar.InactiveProgressButtonImage = global::Zalnodor.CommonImageResource.progressbtn05;
            this.TimeBar.IsToolTipValid = false;
            this.TimeBar.MaximumIntroSkipPlaybackTime = 0;
            this.TimeBar.MinimumIntroSkipPlaybackTime = 0;
            this.TimeBar.Name = "TimeBar";
            this.TimeBar.NormalProgressButtonImage = global::Zalnodor.CommonImageResource.progressbtn01;
            this.TimeBar.Number0Image = global::Zalnodor.CommonImageResource.no_0;
            this.TimeBar.Number1Image = global::Zalnodor.CommonImageResource.no_1;
            this.TimeBar.Number2Image = global::Zalnodor.CommonImageResource.no_2;
            this.TimeBar.Number3Image = global::Zalnodor.CommonImageResource.no_3;
            this.TimeBar.Number4Image = global::Zalnodor.CommonImageResource.no_4;
            this.TimeBar.Number5Image = global::Zalnodor.CommonImageResource.no_5;
            this.TimeBar.Number6Image = global::Zalnodor.CommonImageResource.no_6;
            this.TimeBar.Number7Image = global::Zalnodor.CommonImageResource.no_7;
            this.TimeBar.Number8Image = global::Zalnodor.CommonImageResource.no_8;
            this.TimeBar.Number9Image = global::Zalnodor.CommonImageResource.no_9;
            this.TimeBar.PressedProgressButtonImage = global::Zalnodor.CommonImageResource.progressbtn03;
            this.TimeBar.ProgressTimeBarColor = System.Drawing.Color.FromArgb(((int)(((byte)(150)))), ((int)(((byte)(184)))), ((int)(((byte)(207)))));
            this.TimeBar.TabStop = false;
            this.TimeBar.TimeBarLeftImage = global::Zalnodor.CommonImageResource.playbar_left;
            this.TimeBar.TimeBarMidImage = global::Zalnodor.CommonImageResource.playbar_middle;
            this.TimeBar.TimeBarRightImage = global::Zalnodor.CommonImageResource.playbar_right;
            this.TimeBar.TimeChangingClimax = -1;
            this.TimeBar.TimeChangingClimaxPalyback = -1;
            this.TimeBar.TimeClimax = -1;
            this.TimeBar.TimeClimaxPalyback = -1;
            this.TimeBar.TimeEnd = 0;
            this.TimeBar.TimeNow = 0;
            // 
            // TrackName
            // 
            resources.ApplyResources(this.TrackName, "TrackName");
            this.TrackName.BackColor = System.Drawing.Color.Transparent;
            this.TrackName.DisplayText = "It\'s All Coming Back to Me Now";
            this.TrackName.ForeColor = System.Drawing.Color.White;
            this.TrackName.IconImage = global::Zalnodor.CommonImageResource.icon_track;
            this.TrackName.IsHorizonScrolling = false;
            this.TrackName.MinimumSize = new System.Drawing.Size(100, 24);
            this.TrackName.Name = "TrackName";
            this.TrackName.TabStop = false;
            this.TrackName.TrackNameTextSize = new System.Drawing.SizeF(167.2656F, 13.5F);
            // 
            // ArtistName
            // 
            this.ArtistName.AlbumName = "Album DisplayName";
            this.ArtistName.AlbumNameTextSize = new System.Drawing.SizeF(0F, 0F);
            resources.ApplyResources(this.ArtistName, "ArtistName");
            this.ArtistName.ArtistName = "Artist DisplayName";
            this.ArtistName.ArtistNameTextSize = new System.Drawing.SizeF(0F, 0F);
            this.ArtistName.BackColor = System.Drawing.Color.Transparent;
            this.ArtistName.ForeColor = System.Drawing.Color.White;
            this.ArtistName.IconImageAlbum = global::Zalnodor.CommonImageResource.icon_album;
            this.ArtistName.IconImageArtsit = global::Zalnodor.CommonImageResource.icon_artist;
            this.ArtistName.IsHorizonScrolling = false;
            this.ArtistName.MinimumSize = new System.Drawing.Size(100, 24);
            this.ArtistName.Name = "ArtistName";
            this.ArtistName.TabStop = false;
            this.ArtistName.TextChnageIntervalTimeSec = 10;
            // 
            // AlbumArt
            // 
            this.AlbumArt.AlbumArt = null;
            this.AlbumArt.BackColor = System.Drawing.Color.Transparent;
            this.AlbumArt.BackgroundImage = global::Zalnodor.CommonImageResource.icon_jacket;
            resources.ApplyResources(this.AlbumArt, "AlbumArt");
            this.AlbumArt.Caption = null;
            this.AlbumArt.Cursor = System.Windows.Forms.Cursors.Default;
            this.AlbumArt.IsAlbumArtChanged = false;
            this.AlbumArt.Name = "AlbumArt";
            this.AlbumArt.TabStop = false;
            // 
            // AppPlayerViewPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(63)))), ((int)(((byte)(94)))), ((int)(((byte)(115)))));
            this.Controls.Add(this.TimeBar);
            this.Controls.Add(this.TrackName);
            this.Controls.Add(this.ArtistName);
            this.Controls.Add(this.AlbumArt);
            this.MinimumSize = new System.Drawing.Size(200, 88);
            this.Name = "AppPlayerViewPanel";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this.AlbumArt)).EndInit();
            this.ResumeLayout(false);
        }

		#endregion
	}
}
