/*
 * Shows a dialog that edits a playlist's name and, for target devices whose model allows it, the
 * playlist's crossfade settings: on/off, overlap seconds and encode quality. It also offers a
 * preview that plays the crossfade from a chosen song into the next song of the playlist. The
 * constructor stores the database, target, original name and caller callbacks, and sets
 * _enableCrossfade from the device model. OnLoad then either hides the crossfade group or fills
 * its controls and wires the preview player, whose state events drive the buttons and track bar.
 * On OK the crossfade record is written first and the name second, and the dialog closes only when
 * the name step succeeds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

using Zalnodor.Music.Database;
using Zalnodor.Music.Player;
using Zalnodor.Music.Types;
using Zalnodor.Music.File;
using Zalnodor.Controls;
using System.IO;
using Zalnodor.Properties;
using Zalnodor.DataManager;

namespace Zalnodor
{
	public partial class PlaylistPropertyForm : IxdavoForm
	{
		/// <summary>
		/// targetId must be a key of dataBaseMaster.TargetDevices, because the indexer lookup below
		/// decides crossfade support. playlistName becomes the baseline for the rename comparison
		/// and is used later to find the playlist ID and songs. Any of the three callbacks may be
		/// null; each is checked before it is invoked.
		/// </summary>
		public PlaylistPropertyForm(
			IMasterDatabase2 dataBaseMaster,
			uint targetId,
			string playlistName,
			int volume,
			bool mute,
			CrossfadePreviewStartCallback callback,
			CrossfadePreviewVolumeChangedCallback volumeCallback,
			CrossfadePreviewMuteChangedCallback muteCallback )
		{
			// Must run first, because every following line sets properties on controls that
			// InitializeComponent creates.
			InitializeComponent();

			this.toolTipCrossfadeCaution.ToolTipTitle = Resources.String_Crossfade;
			this.toolTipCrossfadeCaution.SetToolTip( this.checkBoxCrossfade, Resources.String_CrossfadeCaution );

			_dbMaster = dataBaseMaster;
			_targetId = targetId;

			// The text box and _orgPlaylistName start equal, so IsNameChaned is false until the
			// user edits the name.
			this.textBoxPlaylistName.Text = _orgPlaylistName = playlistName;
			// The preview volume control only shows the caller's level here;
			// InitializeCrossfadePreview later copies NowVolumeValue into the preview player.
			this.preview_Volume.NowVolumeValue = volume;
			this.preview_Volume.VolumeMute = mute;

			_callbackHandler = callback;
			_volumeCallback = volumeCallback;
			_muteCallback = muteCallback;

			// クロスフェード機能付きかを確認
			{
				// クロスフェード機能があるかチェック
				ITargetDevice targetDevice = _dbMaster.TargetDevices[_targetId];
				TargetExtendInfo extendInfo = TargetExtendInfo.GetTargetExtendInfo( targetDevice );
				// _enableCrossfade stays false unless the device's model name and type pass this
				// check, and every crossfade path in the form is keyed on that flag.
				if ( CrossfadeUtility.IsAvailableModel( extendInfo.ModelName, extendInfo.ModelType ) )
				{
					_enableCrossfade = true;
				}
			}
		}

		protected override void OnLoad( EventArgs e )
		{
			if ( !_enableCrossfade )
			{
				this.groupBoxCrossfade.Visible = false;

				// Shrinking by the group's height would leave a height that is too small or
				// negative when the form is shorter than the group, so a fixed 30 is used then.
				// Otherwise, a 400 px form with a 250 px group becomes 150 px.
				if ( this.Height < this.groupBoxCrossfade.Height )
				{
					this.Height = 30;
				}
				else
				{
					this.Height -= this.groupBoxCrossfade.Height;
				}
			}
			else
			{
				// The order matters: InitializeCrossfade fills _playlistSongIds and the fade-out
				// song list, and the preview buttons and lookups rely on both.
				InitializeCrossfade();
				InitializeCrossfadePreview();

				this.labelErrorMessage.Text = Resources.String_Message_ThisPlaylistTotalTimeExceedsTheAllowedLimit;
				this.labelErrorMessage.Visible = false;
			}

			base.OnLoad( e );
		}

		protected override void OnShown( EventArgs e )
		{
			base.OnShown( e );
		}

		#region プロパティ

		/// <summary>
		/// プレイリスト名が変更されたか
		/// </summary>
		public bool IsNameChaned
		{
			get
			{
				// The comparison is case-sensitive and uses the text as it is now, which
				// SavePlaylistName has already trimmed if OK was pressed.
				if ( _orgPlaylistName != this.textBoxPlaylistName.Text )
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// プレイリスト名
		/// </summary>
		public string PlaylistName
		{
			get
			{
				// After OK this is the trimmed name; after an empty name is rejected it is the
				// restored original name.
				return this.textBoxPlaylistName.Text;
			}
		}

		#endregion プロパティ

		#region イベントハンドラ

		/// <summary>
		/// フォームクローズイベントハンドラ
		/// </summary>
		/// <param name="e">フォームクローズイベントパラメータ</param>
		protected override void OnFormClosing( FormClosingEventArgs e )
		{
			// プレビュー再生の解除
			if ( _enableCrossfade
			  && _crossfadePreviewPlayer != null )
			{
				// Resetting the player here stops any preview sound whichever way the dialog
				// closes, whether by OK, Cancel or the window's close box.
				_crossfadePreviewPlayer.ResetPlayer();
			}

			base.OnFormClosing( e );
		}

		#endregion イベントハンドラ

		#region プレイリスト名設定

		/// <summary>
		/// OKボタンクリックイベントハンドラ
		/// </summary>
		/// <param name="sender">オブジェクト</param>
		/// <param name="e">イベントパラメータ</param>
		void buttonOk_Click( object sender, EventArgs e )
		{
			// クロスフェード情報を保存
			if ( _enableCrossfade )
			{
				// The crossfade record is written before the name is validated, so it is stored
				// even if the name step then fails and the dialog stays open. The boolean result
				// is not used.
				SaveCrossfade();
			}

			// プレイリスト名を保存
			if ( !SavePlaylistName() )
			{
				// Returning without setting DialogResult keeps the dialog open so the user can
				// correct the name.
				return;
			}

			this.DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Cancelボタンクリックイベントハンドラ
		/// </summary>
		/// <param name="sender">オブジェクト</param>
		/// <param name="e">イベントパラメータ</param>
		void buttonCancel_Click( object sender, EventArgs e )
		{
			// Nothing is written to the database on Cancel; the designer also gives this button
			// DialogResult.Cancel.
			this.DialogResult = DialogResult.Cancel;
			Close();
		}

		#endregion プレイリスト名設定

		#region クロスフェード機能制御

		/// <summary>
		/// クロスフェード情報初期化
		/// </summary>
		private void InitializeCrossfade()
		{
			// WMAエンコーダからエンコード品質情報を設定
			WmaEncoder encoder = new WmaEncoder();
			// Each profile's DisplayText is shown and its Bitrate is used as the value.
			// SaveCrossfade unboxes SelectedValue with (int), so Bitrate must be an int, or that
			// cast throws.
			IList<WmaProfileInfo> profiles =
				encoder.GetStandardWmaProfileInfo(
					Resources.String_Quality_128kbps,
					Resources.String_Quality_96kbps,
					Resources.String_Quality_64kbps );
			this.comboBoxQuality.DataSource = profiles;
			this.comboBoxQuality.DisplayMember = "DisplayText";
			this.comboBoxQuality.ValueMember = "Bitrate";

			// プレイリストIDを取得
			_playlistId = _dbMaster.GetPlaylistID( _targetId, this.textBoxPlaylistName.Text );

			// プレイリストの曲をフェードアウト曲の候補にする
			_playlistSongIds = _dbMaster.ReadPlaylistSong( _targetId, this.textBoxPlaylistName.Text );
			// Items are added in the same order as _playlistSongIds, so combo index i always
			// refers to _playlistSongIds[i]. UpdateCrossfadePreviewInfo and GetSongFileName depend
			// on that match. A song that is not found is listed under its ID.
			foreach ( string songId in _playlistSongIds )
			{
				ISongInfo songInfo = _dbMaster.FindSongByID( _targetId, songId );
				this.comboBoxFadeOutSongName.Items.Add( songInfo != null ? songInfo.SONG_NAME : songId );
			}

			// プレイリストアトリビュートからクロスフェード情報を取得
			PlaylistAttTableInfo crossfadeInfo =
				_dbMaster.GetPlaylistTableInfo( _targetId, _playlistId, PlaylistAttTableColumnName.CrossFade.ATT_ID, PlaylistAttTableColumnName.CrossFade.ATT_SUB_ID );

			// In the attribute record, INT_VALUE1 > 0 means crossfade on, INT_VALUE2 is the
			// overlap in seconds and INT_VALUE3 is the bitrate. A stored time outside the track
			// bar's 0..20 range makes TrackBar.Value throw. These assignments also raise
			// CheckedChanged and ValueChanged, which run the handlers below.
			if ( crossfadeInfo != null )
			{
				// クロスフェード情報を設定
				this.checkBoxCrossfade.Checked = ( crossfadeInfo.INT_VALUE1 > 0 );
				this.trackBarCrossFadeTime.Value = crossfadeInfo.INT_VALUE2;
				this.comboBoxQuality.SelectedValue = crossfadeInfo.INT_VALUE3;
			}
			else
			{
				// 標準設定を設定
				this.checkBoxCrossfade.Checked = false;
				// With no stored record the defaults are crossfade off, a 10 second overlap and a
				// quality value of 128.
				this.trackBarCrossFadeTime.Value = 10;
				this.comboBoxQuality.SelectedValue = 128;
			}

			// 現在のオーバーラップ時間を表示
			UpdateNowOverlapTime();

			// クロスフェード機能の設定に従ってUIを操作
			CrossfadeControlEnabled();
		}

		/// <summary>
		/// クロスフェードCheckBoxチェック状態変更時イベントハンドラ
		/// </summary>
		/// <param name="sender">オブジェクト</param>
		/// <param name="e">イベントパラメータ</param>
		private void checkBoxCrossfade_CheckedChanged( object sender, EventArgs e )
		{
			// The handler runs for programmatic changes too, such as the assignments in
			// InitializeCrossfade and the forced false in CrossfadeControlEnabled.
			CrossfadeControlEnabled();
		}

		/// <summary>
		/// フェードタイム設定値変更時イベントハンドラ
		/// </summary>
		/// <param name="sender">オブジェクト</param>
		/// <param name="e">イベントパラメータ</param>
		private void trackBarCrossFadeTime_ValueChanged( object sender, EventArgs e )
		{
			// 現在のオーバーラップ時間を表示
			UpdateNowOverlapTime();

			// クロスフェード再生パネルの設定
			UpdateCrossfadePanel();
		}

		/// <summary>
		/// クロスフェード機能の設定に従ってUIを操作
		/// </summary>
		private void CrossfadeControlEnabled()
		{
			// Setting Checked to false raises CheckedChanged and re-enters this method once; on
			// re-entry Checked is already false, so no further event fires.
			if ( !_enableCrossfade )
			{
				//操作不能
				this.checkBoxCrossfade.Checked = false;
				this.checkBoxCrossfade.Enabled = false;
			}

			bool isChecked = this.checkBoxCrossfade.Checked;

			this.labelOverlap.Enabled =
			this.trackBarCrossFadeTime.Enabled =
			this.labelTime0.Enabled =
			this.labelTimeMax.Enabled =
			this.labelTimeUint.Enabled =
			this.labelQuality.Enabled =
			this.comboBoxQuality.Enabled =
			this.labelNowOverlapTime.Enabled = isChecked;

			// A preview needs a fade-out song and a following fade-in song, so with zero or one
			// song the preview group stays disabled whatever the check box says.
			if ( _playlistSongIds.Count <= 1 )
			{
				this.groupBoxPreview.Enabled = false;
			}
			else
			{
				this.groupBoxPreview.Enabled = isChecked;
			}
			// The play button is checked while the player reports Playing. Unchecking crossfade
			// during a preview passes the play/pause handler null args, and in the Playing state
			// that handler stops the player.
			if ( !isChecked
			  && this.preview_ButtonPlayPause.Checked )
			{
				preview_ButtonPlayPause_MouseUp( this, null );
			}
		}

		/// <summary>
		/// 現在のオーバーラップ時間を表示
		/// </summary>
		private void UpdateNowOverlapTime()
		{
			string timeText = string.Empty;

			// Values 0 and 1 use the singular format and values 2 to 20 use the plural one. For
			// example, 10 gives "(" + Seconds-format(10) + ")".
			if ( 1 < this.trackBarCrossFadeTime.Value )
			{
				timeText = String.Format( Resources.String_Format_Seconds, this.trackBarCrossFadeTime.Value );
			}
			else
			{
				timeText = String.Format( Resources.String_Format_Second, this.trackBarCrossFadeTime.Value );
			}

			this.labelNowOverlapTime.Text = "(" + timeText + ")";
		}

		/// <summary>
		/// プレイリスト名を保存
		/// </summary>
		/// <returns></returns>
		private bool SavePlaylistName()
		{
			// The result starts as true and becomes false only on an empty name or a caught
			// MusicRecordException.
			bool success = true;

			// 入力値の前後スペースを除く
			this.textBoxPlaylistName.Text = this.textBoxPlaylistName.Text.Trim();

			// Trim writes back into the text box, so a name of spaces only becomes empty and is
			// rejected.
			if ( String.IsNullOrEmpty( this.textBoxPlaylistName.Text ) )
			{
				MessageBox.Show(
					Resources.String_AutoPlaylist_NoPlaylistName,
					this.ProductName,
					MessageBoxButtons.OK,
					MessageBoxIcon.Error );

				// The original name is restored and false is returned, so buttonOk_Click leaves
				// the dialog open.
				this.textBoxPlaylistName.Text = _orgPlaylistName;
				return false;
			}

			// The names are compared ignoring case, so "Rock" to "rock" makes no RenamePlaylist
			// call and still returns true.
			if ( _orgPlaylistName.ToLower() != this.textBoxPlaylistName.Text.ToLower() )
			{

				try
				{
					_dbMaster.RenamePlaylist( _targetId, _orgPlaylistName, this.textBoxPlaylistName.Text );
				}
				catch ( MusicRecordException exception )
				{
					// Only a duplicate-name error shows a message; other MusicRecordException
					// types just return false. Other exception types are not caught here and reach
					// the caller.
					if ( exception.errorType == MusicRecordException.ErrorType.RecordExists )
					{
						MessageBox.Show(
							Resources.String_SamePlaylistNameError,
							AssemblyInfoAccesser.ProductName,
							MessageBoxButtons.OK,
							MessageBoxIcon.Error );
					}
					success = false;
				}
			}
			return success;
		}

		/// <summary>
		/// クロスフェード情報を保存
		/// </summary>
		/// <returns>保存の成否</returns>
		private bool SaveCrossfade()
		{
			// Re-reads the stored record instead of reusing the copy from InitializeCrossfade, and
			// compares the current controls against it.
			bool success = true;
			bool isChangedCrossfadeInfo = false;
			bool isChangedPreference = false;

			PlaylistAttTableInfo crossfadeInfo =
				_dbMaster.GetPlaylistTableInfo( _targetId, _playlistId, PlaylistAttTableColumnName.CrossFade.ATT_ID, PlaylistAttTableColumnName.CrossFade.ATT_SUB_ID );

			// There are three cases. With an existing record, each field is compared and only the
			// changed ones are copied in. With no record and the box checked, a new record is
			// built. With no record and the box unchecked, nothing is written.
			if ( crossfadeInfo != null )
			{
				// 元の情報がある
				if ( this.checkBoxCrossfade.Checked != ( crossfadeInfo.INT_VALUE1 > 0 ) )
				{
					isChangedCrossfadeInfo = true;
					crossfadeInfo.INT_VALUE1 = this.checkBoxCrossfade.Checked
						? 1
						: 0;
				}
				// A change to time or quality sets isChangedPreference. Toggling only the on/off
				// flag does not, so INT_VALUE4 is then written back as it was read.
				if ( this.trackBarCrossFadeTime.Value != crossfadeInfo.INT_VALUE2 )
				{
					isChangedCrossfadeInfo = true;
					isChangedPreference = true;
					crossfadeInfo.INT_VALUE2 = this.trackBarCrossFadeTime.Value;
				}
				if ( (int)this.comboBoxQuality.SelectedValue != crossfadeInfo.INT_VALUE3 )
				{
					isChangedCrossfadeInfo = true;
					isChangedPreference = true;
					crossfadeInfo.INT_VALUE3 = (int)this.comboBoxQuality.SelectedValue;
				}
			}
			else if ( this.checkBoxCrossfade.Checked )
			{
				// 元の情報が無いがクロスフェード再生オン
				isChangedCrossfadeInfo = true;
				isChangedPreference = true;
				crossfadeInfo = new PlaylistAttTableInfo();
				crossfadeInfo.INT_VALUE1 = 1;
				crossfadeInfo.INT_VALUE2 = this.trackBarCrossFadeTime.Value;
				crossfadeInfo.INT_VALUE3 = (int)this.comboBoxQuality.SelectedValue;
			}

			if ( isChangedCrossfadeInfo )
			{
				// 情報が変わった場合は保存する
				if ( isChangedPreference )
				{
					// INT_VALUE4 is set to 1 when time or quality changed, or when a new record is
					// created; it is never cleared here.
					crossfadeInfo.INT_VALUE4 = 1;	// 各設定値のどれかが変更されたときにセット
				}
				// The record's IntValues and StrValues are written to the attribute row identified
				// by the CrossFade ATT_ID and ATT_SUB_ID.
				_dbMaster.SetPlaylistAtt( _targetId, _playlistId, PlaylistAttTableColumnName.CrossFade.ATT_ID, PlaylistAttTableColumnName.CrossFade.ATT_SUB_ID, crossfadeInfo.IntValues, crossfadeInfo.StrValues );
				success = true;
			}

			return success;
		}

		#endregion クロスフェード機能制御

		#region クロスフェード再生プレビュー機能制御

		/// <summary>
		/// クロスフェード再生プレビュー機能初期化
		/// </summary>
		private void InitializeCrossfadePreview()
		{
			// The volume control is initialised before the player is given its current level.
			this.preview_Volume.Initialize();

			this.groupBoxPreview.CollapseChanged += new IxdavoCollapsibleGroupBox.GroupBoxCollapsedEventHandler( GroupBoxPreview_CollapseChanged );
			_crossfadePreviewPlayer.Volume = this.preview_Volume.NowVolumeValue;
			_crossfadePreviewPlayer.PlayStateChanged += new CrossfadePreviewPlayer.PlayStateChangedEventHandler( CrossfadePreviewPlayer_PlayStateChanged );
			_crossfadePreviewPlayer.OnCurrentPositionChanged += new CrossfadeCurrentPositionChangedEventHandler( CrossfadePreviewPlayer_OnCurrentPositionChanged );

			// クロスフェード機能が無い場合コントロールを操作不能にする
			if ( !_enableCrossfade )
			{
				//操作不能
				this.groupBoxPreview.Enabled = false;
				this.groupBoxPreview.Collapsed = true;
			}
		}

		/// <summary>
		/// パネル開閉イベントハンドラ
		/// </summary>
		/// <param name="e">イベントパラメータ</param>
		private void GroupBoxPreview_CollapseChanged( GroupBoxCollapsedEventArgs e )
		{
			// The form's height follows the preview group: collapsing a group with DiffHeight 120
			// shrinks the form by 120 px, and expanding it grows the form by the same amount.
			if ( e.Collapsed )
			{
				this.Height -= e.DiffHeight;
			}
			else
			{
				this.Height += e.DiffHeight;
			}
		}

		/// <summary>
		/// プレビュー情報の更新
		/// </summary>
		/// <returns>更新の成否</returns>
		private bool UpdateCrossfadePreviewInfo()
		{
			bool isSuccess = true;

			// With nothing selected, true is returned and neither the fade-in label nor the player
			// is touched.
			if ( this.comboBoxFadeOutSongName.SelectedIndex < 0 )
			{
				return true;
			}

			string songName = string.Empty;
			string fadeInFileName = string.Empty;

			// The fade-in song is the next entry in the playlist. For the last index there is
			// none; for example with 5 songs, index 4 gives 5 < 5 false. Both strings then stay
			// empty, File.Exists("") is false, and the result is false.
			if ( this.comboBoxFadeOutSongName.SelectedIndex + 1 < _playlistSongIds.Count )
			{
				// 2曲目のファイル情報から選択曲名表示を更新
				string nextSongId = _playlistSongIds[this.comboBoxFadeOutSongName.SelectedIndex + 1];
				ISongInfo nextSongInfo = _dbMaster.FindSongByID( _targetId, nextSongId );

				if ( nextSongInfo != null )
				{
					songName = nextSongInfo.SONG_NAME;
					// FILE_DIR is turned into a real path through managedPathContext before the
					// file name is appended.
					string dirName = this.managedPathContext.GetRealPath( nextSongInfo.FILE_DIR );
					fadeInFileName = Path.Combine( dirName, nextSongInfo.FILE_NAME );
				}
			}

			// 再生中のプレビュー情報を更新
			this.labelFadeInSongName.Text = songName;
			// The play state is read before SetPreviewFileInfo is called, so the stop-or-reset
			// choice below uses the state from before the new files were set.
			CrossfadePreviewPlayState playState = _crossfadePreviewPlayer.PlayState;
			// Any exception in this block is swallowed, and isSuccess keeps whatever value it had
			// when the exception was thrown.
			try
			{
				// プレビュー情報をセット
				string fadeOutFileName = GetSongFileName( this.comboBoxFadeOutSongName.SelectedIndex );
				if ( File.Exists( fadeOutFileName )
				  && File.Exists( fadeInFileName ) )
				{
					isSuccess = _crossfadePreviewPlayer.SetPreviewFileInfo( fadeOutFileName, fadeInFileName, this.trackBarCrossFadeTime.Value );
				}
				else
				{
					// 楽曲ファイルが無い状態
					isSuccess = false;
				}

				// When a preview was playing, the play/pause handler acts on the player's current
				// state; otherwise the panel's cursor is hidden and reset to time 0.
				if ( playState == CrossfadePreviewPlayState.Playing )
				{
					// Stop
					preview_ButtonPlayPause_MouseUp( this, null );
				}
				else
				{
					this.panelCrossfadePreview.EnableCursol = false;
					this.panelCrossfadePreview.CurrentTime = 0;
				}
			}
			catch ( Exception )
			{
			}

			return isSuccess;
		}

		/// <summary>
		/// 再生曲クロスフェード後曲名ComboBox選択インデックス変更時イベントハンドラ
		/// </summary>
		/// <param name="sender">オブジェクト</param>
		/// <param name="e">イベントパラメータ</param>
		private void comboBoxFadeOutSongName_SelectedIndexChanged( object sender, EventArgs e )
		{
			// プレビュー情報の更新
			UpdateCrossfadePreviewInfo();

			// プレビュー機能ボタンの操作
			PreviewButtonEnabled();
		}

		/// <summary>
		/// 曲ファイル名の取得
		/// </summary>
		/// <param name="index">再生リスト表示順</param>
		/// <returns>曲ファイル名</returns>
		private string GetSongFileName( int index )
		{
			// An empty string is returned when the index is past the end or the song is not found.
			// Only the upper bound is checked, so callers pass a non-negative index.
			string fileName = string.Empty;
			if ( index < _playlistSongIds.Count )
			{
				string songId = _playlistSongIds[index];
				ISongInfo songInfo = _dbMaster.FindSongByID( _targetId, songId );

				if ( songInfo != null )
				{
					string dirName = this.managedPathContext.GetRealPath( songInfo.FILE_DIR );
					fileName = Path.Combine( dirName, songInfo.FILE_NAME );
				}
			}
			return fileName;
		}

		/// <summary>
		/// プレビュー再生情報変更イベントハンドラ
		/// </summary>
		/// <param name="e">イベントパラメータ</param>
		private void CrossfadePreviewPlayer_PlayStateChanged( CrossfadePreviewPlayStateChangedEventArgs e )
		{
			// Playing checks the button, shows the cursor and locks the track bar. Stop unchecks
			// the button, hides the cursor and unlocks the track bar. Pause unchecks the button
			// but leaves the track bar locked.
			switch ( e.PlayState )
			{
				case CrossfadePreviewPlayState.NotReady:			// 未準備	// 未使用
					break;
				case CrossfadePreviewPlayState.Ready:				// 準備完了	  
					break;
				case CrossfadePreviewPlayState.Playing:				// 再生		
					this.preview_ButtonPlayPause.Checked = true;
					this.panelCrossfadePreview.CurrentTime = 0;
					this.panelCrossfadePreview.EnableCursol = true;
					this.toolTipPlaylistProperty.SetToolTip( this.preview_ButtonPlayPause, Resources.String_Player_Stop );
					this.trackBarCrossFadeTime.Enabled = false;
					break;
				case CrossfadePreviewPlayState.Pause:				// 一時停止  
					this.preview_ButtonPlayPause.Checked = false;
					this.toolTipPlaylistProperty.SetToolTip( this.preview_ButtonPlayPause, Resources.String_Player_Play );
					this.trackBarCrossFadeTime.Enabled = false;
					this.panelCrossfadePreview.CurrentTime = 0;
					break;
				case CrossfadePreviewPlayState.Stop:				// 停止	  
					this.preview_ButtonPlayPause.Checked = false;
					this.panelCrossfadePreview.EnableCursol = false;
					this.panelCrossfadePreview.CurrentTime = 0;
					this.toolTipPlaylistProperty.SetToolTip( this.preview_ButtonPlayPause, Resources.String_Player_Play );
					this.trackBarCrossFadeTime.Enabled = true;
					break;
			}
		}

		/// <summary>
		/// 現在の再生位置変更イベントハンドラ
		/// </summary>
		/// <param name="sender">オブジェクト</param>
		/// <param name="e">現在の再生位置変更イベントパラメータ</param>
		private void CrossfadePreviewPlayer_OnCurrentPositionChanged( object sender, CrossfadePreviewCurrentPositionChangedEventArgs e )
		{
			this.panelCrossfadePreview.CurrentTime = e.CurrentPosition;
		}

		/// <summary>
		/// 再生/一時停止ボタンクリックイベントハンドラ
		/// </summary>
		/// <param name="sender">オブジェクト</param>
		/// <param name="e">マウスイベントパラメータ</param>
		private void preview_ButtonPlayPause_MouseUp( object sender, MouseEventArgs e )
		{
			// The handler acts on the player's state, not on the button's checked look. Pause and
			// Stop both start playback from the beginning, with the current track bar overlap.
			switch ( _crossfadePreviewPlayer.PlayState )
			{
				case CrossfadePreviewPlayState.NotReady:
					break;
				case CrossfadePreviewPlayState.Ready:
					// トリムアクション(プレビュー再生時)
					if ( _callbackHandler != null )
					{
						// The caller's start callback runs only when playback starts from Ready,
						// not when it restarts from Stop or Pause.
						_callbackHandler();
					}
					// The overlap is pushed to the player only at play time; moving the track bar
					// updates just the panel, through UpdateCrossfadePanel.
					_crossfadePreviewPlayer.OverlapTime = this.trackBarCrossFadeTime.Value;
					_crossfadePreviewPlayer.Play( false );
					break;
				case CrossfadePreviewPlayState.Playing:
					// プレビューを停止する
					_crossfadePreviewPlayer.Stop();
					this.toolTipPlaylistProperty.SetToolTip( this.preview_ButtonPlayPause, Resources.String_Player_Play );
					break;
				case CrossfadePreviewPlayState.Pause:			// ポーズは強制的にStop
				case CrossfadePreviewPlayState.Stop:			// Stopからの再生
					_crossfadePreviewPlayer.OverlapTime = this.trackBarCrossFadeTime.Value;
					_crossfadePreviewPlayer.Play( false );
					this.toolTipPlaylistProperty.SetToolTip( this.preview_ButtonPlayPause, Resources.String_Player_Stop );
					break;
			}
		}

		/// <summary>
		/// 進むボタンクリックイベントハンドラ
		/// </summary>
		/// <param name="sender">オブジェクト</param>
		/// <param name="e">イベントパラメータ</param>
		private void preview_ButtonForward_Click( object sender, EventArgs e )
		{
			// Setting SelectedIndex raises SelectedIndexChanged, which reloads the preview files
			// before the buttons are refreshed here.
			if ( this.comboBoxFadeOutSongName.SelectedIndex < this.comboBoxFadeOutSongName.Items.Count - 1 )
			{
				this.comboBoxFadeOutSongName.SelectedIndex++;
			}

			PreviewButtonEnabled();
		}

		/// <summary>
		/// 戻るボタンクリックイベントハンドラ
		/// </summary>
		/// <param name="sender">オブジェクト</param>
		/// <param name="e">イベントパラメータ</param>
		private void preview_ButtonBackward_Click( object sender, EventArgs e )
		{
			if ( this.comboBoxFadeOutSongName.SelectedIndex > 0 )
			{
				this.comboBoxFadeOutSongName.SelectedIndex--;
			}

			PreviewButtonEnabled();
		}

		/// <summary>
		/// プレビュー機能ボタンの操作
		/// </summary>
		private void PreviewButtonEnabled()
		{
			// The play button follows the player's IsReady, which depends on the last
			// SetPreviewFileInfo call.
			if ( _crossfadePreviewPlayer.IsReady )
			{
				this.preview_ButtonPlayPause.Enabled = true;
			}
			else
			{
				this.preview_ButtonPlayPause.Enabled = false;
			}

			// With fewer than two songs there is nothing to step to, so both navigation buttons
			// are disabled. With two or more songs and no selection (index -1), the final else
			// branch enables both.
			if ( this.comboBoxFadeOutSongName.Items.Count < 2 )
			{
				this.preview_ButtonForward.Enabled = false;
				this.preview_ButtonBackward.Enabled = false;
				return;
			}

			if ( this.comboBoxFadeOutSongName.SelectedIndex == 0 )
			{
				this.preview_ButtonForward.Enabled = true;
				this.preview_ButtonBackward.Enabled = false;
			}
			else if ( this.comboBoxFadeOutSongName.SelectedIndex == this.comboBoxFadeOutSongName.Items.Count - 1 )
			{
				this.preview_ButtonForward.Enabled = false;
				this.preview_ButtonBackward.Enabled = true;
			}
			else
			{
				this.preview_ButtonForward.Enabled = true;
				this.preview_ButtonBackward.Enabled = true;
			}
		}

		/// <summary>
		/// クロスフェードパネルの更新
		/// </summary>
		private void UpdateCrossfadePanel()
		{
			// Only the panel's drawing uses this value here; the player gets its overlap when
			// playback starts.
			this.panelCrossfadePreview.OverlapTime = this.trackBarCrossFadeTime.Value;
		}

		/// <summary>
		/// ボリューム変更にともなう値のセット
		/// </summary>
		/// <param name="sender">object型</param>
		/// <param name="volumeChanged">VolumeChangedEvent型</param>
		private void preview_Volume_OnVolumeChanged( object sender, VolumeChangedEvent volumeChanged )
		{
			// Any volume move clears the player's mute before the new level is applied. The
			// tooltip shows the number, and the caller is told the new value through
			// _volumeCallback.
			_crossfadePreviewPlayer.VolumeMute = false;
			_crossfadePreviewPlayer.Volume = volumeChanged.VolumeValue;
			this.toolTipPlaylistProperty.SetToolTip( this.preview_Volume, volumeChanged.VolumeValue.ToString() );

			if ( _volumeCallback != null )
			{
				_volumeCallback( volumeChanged.VolumeValue );
			}
		}

		/// <summary>
		/// Muteに変更がある場合にMute値をセット
		/// </summary>
		/// <param name="sender">IxdavoVolume型</param>
		/// <param name="muteChanged">VolumeMuteEvemtArgs型</param>
		private void preview_Volume_MuteChanged( object sender, VolumeMuteEventArgs muteChanged )
		{
			// The mute state goes to the preview player and then to the caller's callback, if one
			// was given.
			_crossfadePreviewPlayer.VolumeMute = muteChanged.Mute;

			if ( _muteCallback != null )
			{
				_muteCallback( muteChanged.Mute );
			}
		}

		#endregion		// Crossfade再生プレビュー機能制御

		#region デザイナによる定義. 

		/// <summary>
		/// Free up for all resources used by this component.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( PlaylistPropertyForm ) );
			this.labelPlaylistName = new System.Windows.Forms.Label();
			this.textBoxPlaylistName = new System.Windows.Forms.TextBox();
			this.buttonOk = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.groupBoxPlyalistInfo = new System.Windows.Forms.GroupBox();
			this.groupBoxCrossfade = new System.Windows.Forms.GroupBox();
			this.labelErrorMessage = new System.Windows.Forms.Label();
			this.labelTimeUint = new System.Windows.Forms.Label();
			this.labelNowOverlapTime = new System.Windows.Forms.Label();
			this.groupBoxPreview = new Zalnodor.Controls.IxdavoCollapsibleGroupBox();
			this.preview_Volume = new Zalnodor.Controls.IxdavoVolume();
			this.panelCrossfadePreview = new Zalnodor.Controls.IxdavoCrossfadePreviewPanel();
			this.labelFadeInSong = new System.Windows.Forms.Label();
			this.labelFadeOutSong = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.labelFadeInSongName = new System.Windows.Forms.Label();
			this.preview_ButtonPlayPause = new Zalnodor.Controls.IxdavoImageButton();
			this.comboBoxFadeOutSongName = new System.Windows.Forms.ComboBox();
			this.preview_ButtonForward = new Zalnodor.Controls.IxdavoImageButton();
			this.preview_ButtonBackward = new Zalnodor.Controls.IxdavoImageButton();
			this.comboBoxQuality = new System.Windows.Forms.ComboBox();
			this.labelQuality = new System.Windows.Forms.Label();
			this.trackBarCrossFadeTime = new System.Windows.Forms.TrackBar();
			this.labelOverlap = new System.Windows.Forms.Label();
			this.labelTimeMax = new System.Windows.Forms.Label();
			this.labelTime0 = new System.Windows.Forms.Label();
			this.checkBoxCrossfade = new System.Windows.Forms.CheckBox();
			this.toolTipPlaylistProperty = new System.Windows.Forms.ToolTip( this.components );
			this.toolTipCrossfadeCaution = new System.Windows.Forms.ToolTip( this.components );
			this.groupBoxPlyalistInfo.SuspendLayout();
			this.groupBoxCrossfade.SuspendLayout();
			this.groupBoxPreview.SuspendLayout();
			( (System.ComponentModel.ISupportInitialize)( this.pictureBox1 ) ).BeginInit();
			( (System.ComponentModel.ISupportInitialize)( this.trackBarCrossFadeTime ) ).BeginInit();
			this.SuspendLayout();
			// 
			// labelPlaylistName
			// 
			resources.ApplyResources( this.labelPlaylistName, "labelPlaylistName" );
			this.labelPlaylistName.Name = "labelPlaylistName";
			// 
			// textBoxPlaylistName
			// 
			resources.ApplyResources( this.textBoxPlaylistName, "textBoxPlaylistName" );
			this.textBoxPlaylistName.Name = "textBoxPlaylistName";
			// 
			// buttonOk
			// 
			resources.ApplyResources( this.buttonOk, "buttonOk" );
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.UseVisualStyleBackColor = true;
			this.buttonOk.Click += new System.EventHandler( this.buttonOk_Click );
			// 
			// buttonCancel
			// 
			resources.ApplyResources( this.buttonCancel, "buttonCancel" );
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler( this.buttonCancel_Click );
			// 
			// groupBoxPlyalistInfo
			// 
			resources.ApplyResources( this.groupBoxPlyalistInfo, "groupBoxPlyalistInfo" );
			this.groupBoxPlyalistInfo.Controls.Add( this.textBoxPlaylistName );
			this.groupBoxPlyalistInfo.Controls.Add( this.labelPlaylistName );
			this.groupBoxPlyalistInfo.Name = "groupBoxPlyalistInfo";
			this.groupBoxPlyalistInfo.TabStop = false;
			// 
			// groupBoxCrossfade
			// 
			resources.ApplyResources( this.groupBoxCrossfade, "groupBoxCrossfade" );
			this.groupBoxCrossfade.Controls.Add( this.labelErrorMessage );
			this.groupBoxCrossfade.Controls.Add( this.labelTimeUint );
			this.groupBoxCrossfade.Controls.Add( this.labelNowOverlapTime );
			this.groupBoxCrossfade.Controls.Add( this.groupBoxPreview );
			this.groupBoxCrossfade.Controls.Add( this.comboBoxQuality );
			this.groupBoxCrossfade.Controls.Add( this.labelQuality );
			this.groupBoxCrossfade.Controls.Add( this.trackBarCrossFadeTime );
			this.groupBoxCrossfade.Controls.Add( this.labelOverlap );
			this.groupBoxCrossfade.Controls.Add( this.labelTimeMax );
			this.groupBoxCrossfade.Controls.Add( this.labelTime0 );
			this.groupBoxCrossfade.Controls.Add( this.checkBoxCrossfade );
			this.groupBoxCrossfade.Name = "groupBoxCrossfade";
			this.groupBoxCrossfade.TabStop = false;
			// 
			// labelErrorMessage
			// 
			this.labelErrorMessage.ForeColor = System.Drawing.Color.Red;
			resources.ApplyResources( this.labelErrorMessage, "labelErrorMessage" );
			this.labelErrorMessage.Name = "labelErrorMessage";
			// 
			// labelTimeUint
			// 
			resources.ApplyResources( this.labelTimeUint, "labelTimeUint" );
			this.labelTimeUint.Name = "labelTimeUint";
			// 
			// labelNowOverlapTime
			// 
			resources.ApplyResources( this.labelNowOverlapTime, "labelNowOverlapTime" );
			this.labelNowOverlapTime.Name = "labelNowOverlapTime";
			// 
			// groupBoxPreview
			// 
			this.groupBoxPreview.Collapsed = false;
			this.groupBoxPreview.Controls.Add( this.preview_Volume );
			this.groupBoxPreview.Controls.Add( this.panelCrossfadePreview );
			this.groupBoxPreview.Controls.Add( this.labelFadeInSong );
			this.groupBoxPreview.Controls.Add( this.labelFadeOutSong );
			this.groupBoxPreview.Controls.Add( this.pictureBox1 );
			this.groupBoxPreview.Controls.Add( this.labelFadeInSongName );
			this.groupBoxPreview.Controls.Add( this.preview_ButtonPlayPause );
			this.groupBoxPreview.Controls.Add( this.comboBoxFadeOutSongName );
			this.groupBoxPreview.Controls.Add( this.preview_ButtonForward );
			this.groupBoxPreview.Controls.Add( this.preview_ButtonBackward );
			this.groupBoxPreview.FrameColor = System.Drawing.Color.FromArgb( ( (int)( ( (byte)( 208 ) ) ) ), ( (int)( ( (byte)( 208 ) ) ) ), ( (int)( ( (byte)( 191 ) ) ) ) );
			this.groupBoxPreview.ImageMinus = Zalnodor.CommonImageResource.ButtonMinus;
			this.groupBoxPreview.ImagePlus = Zalnodor.CommonImageResource.ButtonPlus;
			resources.ApplyResources( this.groupBoxPreview, "groupBoxPreview" );
			this.groupBoxPreview.Name = "groupBoxPreview";
			this.groupBoxPreview.TabStop = false;
			// 
			// preview_Volume
			// 
			this.preview_Volume.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources( this.preview_Volume, "preview_Volume" );
			this.preview_Volume.HoverVolumeKnobImage = Zalnodor.CommonImageResource.volbtn02;
			this.preview_Volume.InactiveVolumeKnobImage = Zalnodor.CommonImageResource.volbtn05;
			this.preview_Volume.LeftSpeakerIconWidth = 6;
			this.preview_Volume.MaxVolumeValue = 100;
			this.preview_Volume.MinimumSize = new System.Drawing.Size( 134, 0 );
			this.preview_Volume.MinVolumeValue = 0;
			this.preview_Volume.Name = "preview_Volume";
			this.preview_Volume.NormalVolumeKnobImage = Zalnodor.CommonImageResource.volbtn01;
			this.preview_Volume.NowVolumeValue = 50;
			this.preview_Volume.PressedVolumeKnobImage = Zalnodor.CommonImageResource.volbtn03;
			this.preview_Volume.RightSpeakerIconWidth = 15;
			this.preview_Volume.TabStop = false;
			this.toolTipPlaylistProperty.SetToolTip( this.preview_Volume, resources.GetString( "preview_Volume.ToolTip" ) );
			this.preview_Volume.VolumeBarEndX = 117;
			this.preview_Volume.VolumeBarImage = Zalnodor.CommonImageResource.VolumeBarImage;
			this.preview_Volume.VolumeBarMuteImage = Zalnodor.CommonImageResource.VolumeBarMuteImage;
			this.preview_Volume.VolumeBarStartX = 10;
			this.preview_Volume.VolumeControlToolTipText = null;
			this.preview_Volume.VolumeMute = false;
			this.preview_Volume.OnVolumeChanged += new Zalnodor.Controls.IxdavoVolume.VolumeChangedEventHandler( this.preview_Volume_OnVolumeChanged );
			this.preview_Volume.MuteChanged += new Zalnodor.Controls.IxdavoVolume.VolumeMuteChangedEventhandler( this.preview_Volume_MuteChanged );
			// 
			// panelCrossfadePreview
			// 
			this.panelCrossfadePreview.BackColor = System.Drawing.SystemColors.Control;
			this.panelCrossfadePreview.CurrentTime = 0;
			this.panelCrossfadePreview.EnableCursol = false;
			this.panelCrossfadePreview.FrameColor = System.Drawing.Color.FromArgb( ( (int)( ( (byte)( 208 ) ) ) ), ( (int)( ( (byte)( 208 ) ) ) ), ( (int)( ( (byte)( 191 ) ) ) ) );
			resources.ApplyResources( this.panelCrossfadePreview, "panelCrossfadePreview" );
			this.panelCrossfadePreview.MarginTime = 5;
			this.panelCrossfadePreview.Name = "panelCrossfadePreview";
			this.panelCrossfadePreview.OverlapTime = 10;
			this.panelCrossfadePreview.TabStop = false;
			this.panelCrossfadePreview.Volume = 0;
			// 
			// labelFadeInSong
			// 
			resources.ApplyResources( this.labelFadeInSong, "labelFadeInSong" );
			this.labelFadeInSong.Name = "labelFadeInSong";
			// 
			// labelFadeOutSong
			// 
			resources.ApplyResources( this.labelFadeOutSong, "labelFadeOutSong" );
			this.labelFadeOutSong.Name = "labelFadeOutSong";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = global::Zalnodor.CommonImageResource.library_yajirushi;
			resources.ApplyResources( this.pictureBox1, "pictureBox1" );
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// labelFadeInSongName
			// 
			this.labelFadeInSongName.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources( this.labelFadeInSongName, "labelFadeInSongName" );
			this.labelFadeInSongName.Name = "labelFadeInSongName";
			// 
			// preview_ButtonPlayPause
			// 
			this.preview_ButtonPlayPause.AllowClick = true;
			this.preview_ButtonPlayPause.AutoCheck = false;
			this.preview_ButtonPlayPause.BackColor = System.Drawing.Color.Transparent;
			this.preview_ButtonPlayPause.Checked = false;
			this.preview_ButtonPlayPause.CheckedHoverImage = Zalnodor.CommonImageResource.pouse_02;
			this.preview_ButtonPlayPause.CheckedInactiveImage = Zalnodor.CommonImageResource.pouse_04;
			this.preview_ButtonPlayPause.CheckedNormalImage = Zalnodor.CommonImageResource.pouse_01;
			this.preview_ButtonPlayPause.CheckedPressImage = Zalnodor.CommonImageResource.pouse_03;
			this.preview_ButtonPlayPause.IconImage = null;
			resources.ApplyResources( this.preview_ButtonPlayPause, "preview_ButtonPlayPause" );
			this.preview_ButtonPlayPause.Name = "preview_ButtonPlayPause";
			this.preview_ButtonPlayPause.RegionStyle = Zalnodor.Controls.IxdavoImageButton.ButtonRegionStyles.Circlular;
			this.preview_ButtonPlayPause.TabStop = false;
			this.toolTipPlaylistProperty.SetToolTip( this.preview_ButtonPlayPause, resources.GetString( "preview_ButtonPlayPause.ToolTip" ) );
			this.preview_ButtonPlayPause.TwoState = true;
			this.preview_ButtonPlayPause.UncheckedHoverImage = Zalnodor.CommonImageResource.play_02;
			this.preview_ButtonPlayPause.UncheckedInactiveImage = Zalnodor.CommonImageResource.play_04;
			this.preview_ButtonPlayPause.UncheckedNormalImage = Zalnodor.CommonImageResource.play_01;
			this.preview_ButtonPlayPause.UncheckedPressImage = Zalnodor.CommonImageResource.play_03;
			this.preview_ButtonPlayPause.MouseUp += new System.Windows.Forms.MouseEventHandler( this.preview_ButtonPlayPause_MouseUp );
			// 
			// comboBoxFadeOutSongName
			// 
			this.comboBoxFadeOutSongName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxFadeOutSongName.FormattingEnabled = true;
			resources.ApplyResources( this.comboBoxFadeOutSongName, "comboBoxFadeOutSongName" );
			this.comboBoxFadeOutSongName.Name = "comboBoxFadeOutSongName";
			this.comboBoxFadeOutSongName.SelectedIndexChanged += new System.EventHandler( this.comboBoxFadeOutSongName_SelectedIndexChanged );
			// 
			// preview_ButtonForward
			// 
			this.preview_ButtonForward.AllowClick = true;
			this.preview_ButtonForward.AutoCheck = true;
			this.preview_ButtonForward.BackColor = System.Drawing.Color.Transparent;
			this.preview_ButtonForward.Checked = false;
			this.preview_ButtonForward.CheckedHoverImage = null;
			this.preview_ButtonForward.CheckedInactiveImage = null;
			this.preview_ButtonForward.CheckedNormalImage = null;
			this.preview_ButtonForward.CheckedPressImage = null;
			this.preview_ButtonForward.IconImage = null;
			resources.ApplyResources( this.preview_ButtonForward, "preview_ButtonForward" );
			this.preview_ButtonForward.MinimumSize = new System.Drawing.Size( 10, 10 );
			this.preview_ButtonForward.Name = "preview_ButtonForward";
			this.preview_ButtonForward.RegionStyle = Zalnodor.Controls.IxdavoImageButton.ButtonRegionStyles.Circlular;
			this.preview_ButtonForward.TabStop = false;
			this.toolTipPlaylistProperty.SetToolTip( this.preview_ButtonForward, resources.GetString( "preview_ButtonForward.ToolTip" ) );
			this.preview_ButtonForward.TwoState = false;
			this.preview_ButtonForward.UncheckedHoverImage = Zalnodor.CommonImageResource.ff_02;
			this.preview_ButtonForward.UncheckedInactiveImage = Zalnodor.CommonImageResource.ff_04;
			this.preview_ButtonForward.UncheckedNormalImage = Zalnodor.CommonImageResource.ff_01;
			this.preview_ButtonForward.UncheckedPressImage = Zalnodor.CommonImageResource.ff_03;
			this.preview_ButtonForward.Click += new System.EventHandler( this.preview_ButtonForward_Click );
			// 
			// preview_ButtonBackward
			// 
			this.preview_ButtonBackward.AllowClick = true;
			this.preview_ButtonBackward.AutoCheck = true;
			this.preview_ButtonBackward.BackColor = System.Drawing.Color.Transparent;
			this.preview_ButtonBackward.Checked = false;
			this.preview_ButtonBackward.CheckedHoverImage = null;
			this.preview_ButtonBackward.CheckedInactiveImage = null;
			this.preview_ButtonBackward.CheckedNormalImage = null;
			this.preview_ButtonBackward.CheckedPressImage = null;
			this.preview_ButtonBackward.IconImage = null;
			resources.ApplyResources( this.preview_ButtonBackward, "preview_ButtonBackward" );
			this.preview_ButtonBackward.MinimumSize = new System.Drawing.Size( 10, 10 );
			this.preview_ButtonBackward.Name = "preview_ButtonBackward";
			this.preview_ButtonBackward.RegionStyle = Zalnodor.Controls.IxdavoImageButton.ButtonRegionStyles.Circlular;
			this.preview_ButtonBackward.TabStop = false;
			this.toolTipPlaylistProperty.SetToolTip( this.preview_ButtonBackward, resources.GetString( "preview_ButtonBackward.ToolTip" ) );
			this.preview_ButtonBackward.TwoState = false;
			this.preview_ButtonBackward.UncheckedHoverImage = Zalnodor.CommonImageResource.rew_02;
			this.preview_ButtonBackward.UncheckedInactiveImage = Zalnodor.CommonImageResource.rew_04;
			this.preview_ButtonBackward.UncheckedNormalImage = Zalnodor.CommonImageResource.rew_01;
			this.preview_ButtonBackward.UncheckedPressImage = Zalnodor.CommonImageResource.rew_04;
			this.preview_ButtonBackward.Click += new System.EventHandler( this.preview_ButtonBackward_Click );
			// 
			// comboBoxQuality
			// 
			this.comboBoxQuality.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxQuality.FormattingEnabled = true;
			resources.ApplyResources( this.comboBoxQuality, "comboBoxQuality" );
			this.comboBoxQuality.Name = "comboBoxQuality";
			// 
			// labelQuality
			// 
			resources.ApplyResources( this.labelQuality, "labelQuality" );
			this.labelQuality.Name = "labelQuality";
			// 
			// trackBarCrossFadeTime
			// 
			resources.ApplyResources( this.trackBarCrossFadeTime, "trackBarCrossFadeTime" );
			this.trackBarCrossFadeTime.LargeChange = 2;
			this.trackBarCrossFadeTime.Maximum = 20;
			this.trackBarCrossFadeTime.Name = "trackBarCrossFadeTime";
			this.trackBarCrossFadeTime.TickFrequency = 5;
			this.trackBarCrossFadeTime.Value = 10;
			this.trackBarCrossFadeTime.ValueChanged += new System.EventHandler( this.trackBarCrossFadeTime_ValueChanged );
			// 
			// labelOverlap
			// 
			resources.ApplyResources( this.labelOverlap, "labelOverlap" );
			this.labelOverlap.Name = "labelOverlap";
			// 
			// labelTimeMax
			// 
			resources.ApplyResources( this.labelTimeMax, "labelTimeMax" );
			this.labelTimeMax.Name = "labelTimeMax";
			// 
			// labelTime0
			// 
			resources.ApplyResources( this.labelTime0, "labelTime0" );
			this.labelTime0.Name = "labelTime0";
			// 
			// checkBoxCrossfade
			// 
			resources.ApplyResources( this.checkBoxCrossfade, "checkBoxCrossfade" );
			this.checkBoxCrossfade.ForeColor = System.Drawing.SystemColors.ControlText;
			this.checkBoxCrossfade.Name = "checkBoxCrossfade";
			this.checkBoxCrossfade.UseVisualStyleBackColor = true;
			this.checkBoxCrossfade.CheckedChanged += new System.EventHandler( this.checkBoxCrossfade_CheckedChanged );
			// 
			// toolTipPlaylistProperty
			// 
			this.toolTipPlaylistProperty.AutoPopDelay = 10000;
			this.toolTipPlaylistProperty.InitialDelay = 0;
			this.toolTipPlaylistProperty.ReshowDelay = 100;
			// 
			// toolTipCrossfadeCaution
			// 
			this.toolTipCrossfadeCaution.AutoPopDelay = 10000;
			this.toolTipCrossfadeCaution.InitialDelay = 0;
			this.toolTipCrossfadeCaution.IsBalloon = true;
			this.toolTipCrossfadeCaution.ReshowDelay = 100;
			this.toolTipCrossfadeCaution.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
			// 
			// PlaylistPropertyForm
			// 
			this.AcceptButton = this.buttonOk;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.CancelButton = this.buttonCancel;
			resources.ApplyResources( this, "$this" );
			this.Controls.Add( this.groupBoxCrossfade );
			this.Controls.Add( this.groupBoxPlyalistInfo );
			this.Controls.Add( this.buttonCancel );
			this.Controls.Add( this.buttonOk );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PlaylistPropertyForm";
			this.ShowInTaskbar = false;
			this.groupBoxPlyalistInfo.ResumeLayout( false );
			this.groupBoxPlyalistInfo.PerformLayout();
			this.groupBoxCrossfade.ResumeLayout( false );
			this.groupBoxCrossfade.PerformLayout();
			this.groupBoxPreview.ResumeLayout( false );
			this.groupBoxPreview.PerformLayout();
			( (System.ComponentModel.ISupportInitialize)( this.pictureBox1 ) ).EndInit();
			( (System.ComponentModel.ISupportInitialize)( this.trackBarCrossFadeTime ) ).EndInit();
			this.ResumeLayout( false );

		}

		#endregion
	
		#region 定義

		/// <summary> デザイナの必須インスタンスです. </summary>
		private IContainer components;

		/// <summary> プレイリスト名ラベル</summary>
		private Label labelPlaylistName;

		/// <summary> プレイリスト名テキストボックス</summary>
		private TextBox textBoxPlaylistName;

		/// <summary> OKボタン</summary>
		private Button buttonOk;

		/// <summary> キャンセルボタン</summary>
		private Button buttonCancel;

		/// <summary> プレイリスト情報グループボックス</summary>
		private GroupBox groupBoxPlyalistInfo;

		/// <summary> クロスフェードグループボックス</summary>
		private GroupBox groupBoxCrossfade;

		/// <summary> クロスフェード チェックボックス</summary>
		private CheckBox checkBoxCrossfade;

		/// <summary> クオリティ 選択ボックス</summary>
		private ComboBox comboBoxQuality;

		/// <summary> クオリティ ラベル</summary>
		private Label labelQuality;

		/// <summary> クロスフェード時間 設定バー</summary>
		private TrackBar trackBarCrossFadeTime;

		/// <summary> クロスフェード 項目ラベル</summary>
		private Label labelOverlap;

		/// <summary> クロスフェード時間 最大表示ラベル</summary>
		private Label labelTimeMax;

		/// <summary> クロスフェード時間 最小表示ラベル</summary>
		private Label labelTime0;

		/// <summary> 前へボタン</summary>
		private IxdavoImageButton preview_ButtonBackward;

		/// <summary> 次へボタン</summary>
		private IxdavoImageButton preview_ButtonForward;

		/// <summary> 再生/一時停止ボタン</summary>
		private IxdavoImageButton preview_ButtonPlayPause;

		/// <summary> 再生曲クロスフェード後曲名選択ボックス</summary>
		private ComboBox comboBoxFadeOutSongName;

		/// <summary> クロスフェードプレビューパネル</summary>
		private IxdavoCollapsibleGroupBox groupBoxPreview;

		/// <summary>ピクチャーボックス</summary>
		private PictureBox pictureBox1;

		/// <summary> フェードイン曲名</summary>
		private Label labelFadeInSongName;

		/// <summary> フェードイン曲ラベル</summary>
		private Label labelFadeInSong;

		/// <summary> フェードアウト曲ラベル</summary>
		private Label labelFadeOutSong;

		/// <summary> 現在のオーバーラップ時間表示ラベル</summary>
		private Label labelNowOverlapTime;

		/// <summary> クロスフェードプレビューパネル</summary>
		private IxdavoCrossfadePreviewPanel panelCrossfadePreview;

		/// <summary> ボリュームコントロール(preview)</summary>
		private IxdavoVolume preview_Volume;

		/// <summary> ツールチップ</summary>
		private ToolTip toolTipPlaylistProperty;

		/// <summary> 秒表示ラベル</summary>
		private Label labelTimeUint;

		/// <summary> エラー表示ラベル</summary>
		private Label labelErrorMessage;

		/// <summary> クロスフェード利用に関するツールチップ</summary>
		private ToolTip toolTipCrossfadeCaution;

		#endregion

		#region メンバ変数

		/// <summary> マスターデータベース</summary>
		private IMasterDatabase2 _dbMaster;

		/// <summary> 編集対象の機器識別子</summary>
		private uint _targetId;
		/// <summary> プレイリスト識別子</summary>
		private string _playlistId = string.Empty;

		/// <summary> 変更前のプレイリスト名</summary>
		private string _orgPlaylistName = string.Empty;

		/// <summary> ディスクアクセスインターフェース</summary>
		private ManagedPathContext managedPathContext = ManagedPathContext.Create();

		/// <summary> プレイリストの楽曲ID</summary>
		private IList<string> _playlistSongIds = new List<string>();

		/// <summary> クロスフェード付加機能か</summary>
		private bool _enableCrossfade = false;

		/// <summary> クロスフェード再生インスタンス</summary>
		private CrossfadePreviewPlayer _crossfadePreviewPlayer = new CrossfadePreviewPlayer();

		/// <summary> クロスフェード再生開始通知時ハンドラ</summary>
		private CrossfadePreviewStartCallback _callbackHandler = null;

		/// <summary> ボリューム変更時ハンドラ</summary>
		private CrossfadePreviewVolumeChangedCallback _volumeCallback = null;

		/// <summary> ボリュームミュート変更時ハンドラ</summary>
		private CrossfadePreviewMuteChangedCallback _muteCallback = null;
		#endregion

	}
}
