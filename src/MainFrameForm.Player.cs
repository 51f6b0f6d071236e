/*
 * Tracks the song loaded into the player and keeps the player panel, the song list's status icons
 * and the play buttons in step with it. UpdatePlayerPanelInfo walks the song list from a start
 * row. It skips rows whose file is missing or whose format the player cannot handle, and hands the
 * first playable row to SetPlayerPanelInfo. SetPlayerPanelInfo replaces the shared
 * _playerPanelInfo and refreshes the display. MovePlayback and the end-of-song path both find the
 * current row, run that search, reset the player and load the new file before deciding whether to
 * play. PlaybackProcedure turns the player's current state into pause, resume or a fresh start.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Zalnodor.Controls;
using Zalnodor.Music.Database;
using Zalnodor.Music.File;
using Zalnodor.Music.Player;
using Zalnodor.Music.Types;

namespace Zalnodor
{
    /// <summary>
    /// メイン画面のプレイヤー部分: 再生中の楽曲情報、再生ボタン群、次の曲・前の曲
    /// </summary>
    public partial class MainFrameForm
    {
        /// <summary>
        /// SetPlayerPanelInfo and ClearPlayerPanelInfo replace this object as a whole; neither
        /// edits it field by field.
        /// </summary>
        private PlayerPanelInfo _playerPanelInfo = new PlayerPanelInfo();

        /// <summary>
        /// 再生中(再生準備済み)の楽曲情報
        /// </summary>
        private PlayerPanelInfo PlayerPanelInfo
        {
            get { return _playerPanelInfo; }
        }

        /// <summary>
        /// 再生を止め、再生中の楽曲情報とプレイヤー表示を消去する
        /// </summary>
        private void ClearPlayerPanelInfo()
        {
            ResetPlayback();
            this.filelist.DataGridView.ClearPlayBackStatus();
            _playerPanelInfo = new PlayerPanelInfo();
            // Duration is passed as the string "0", the same string form that
            // ShowPlayerPanelSongInfo passes.
            UpdatePlayerPanelDisplay(string.Empty, string.Empty, string.Empty, "0", null);
            // Zeroing the climax marker stops the time bar from keeping the old song's climax
            // position.
            this.playerView.TimeBar.TimeClimax = 0;
            // Only the show-song button is refreshed here, so callers such as MovePlayback call
            // UpdatePlaybackButtonEnabled afterward for the other buttons.
            UpdateShowPlaySongButtonEnabled();
        }

        /// <summary>
        /// 再生ボタン群と再生メニューの有効・無効を更新する
        /// </summary>
        private void UpdatePlaybackButtonEnabled()
        {
            bool ready = this.PlayerPanelInfo.IsReady;
            // 未再生でも曲リストに曲があれば、選択曲(または先頭)から再生できる
            bool playable = ready || 0 < this.filelist.DataGridView.Rows.Count;

            this.playerPanel.ButtonPlayPause.Enabled = playable;
            // Forward and backward need a loaded song because MovePlayback searches from that
            // song's row.
            this.playerPanel.ButtonForward.Enabled = ready;
            this.playerPanel.ButtonBackward.Enabled = ready;
            this.playerPanel.ButtonZapPlaybackChange.Enabled = playable;

            this.mainMenu_PlayMenu_Play.Enabled = playable;
            this.mainMenu_PlayMenu_IntroSkipPlay.Enabled = playable;
            this.mainMenu_PlayMenu_Next.Enabled = ready;
            this.mainMenu_PlayMenu_Previous.Enabled = ready;
        }

        /// <summary>
        /// 再生中の曲を表示するボタンの有効・無効を更新する
        /// </summary>
        private void UpdateShowPlaySongButtonEnabled()
        {
            this.playerPanel.ButtonShowSong.Enabled = this.PlayerPanelInfo.IsReady;
        }

        /// <summary>
        /// 2 つのプレイリスト名が同じ再生キューを指すか
        /// </summary>
        private bool IsSamePlaylistName(string playlistName1, string playlistName2)
        {
            // Null and empty names count as the same queue, so null compared with "" returns true.
            return (playlistName1 ?? string.Empty) == (playlistName2 ?? string.Empty);
        }

        /// <summary>
        /// 曲リストの rowIndex 行(direction が None 以外なら、その方向で最初に再生できる行)を再生中の楽曲情報にする
        /// </summary>
        private PlaybackSongReady UpdatePlayerPanelInfo(int rowIndex, PlaybackSearchDirection direction)
        {
            DataGridViewRowCollection rows = this.filelist.DataGridView.Rows;
            // None and Forward both step +1, but with None the loop returns at the first row
            // anyway.
            int step = (direction == PlaybackSearchDirection.Backward) ? -1 : 1;

            // The loop stops at either end of the list, so a start of -1 or Count returns NoSong
            // without reading a row; for example, going backward from row 0 passes -1.
            for (int i = rowIndex; 0 <= i && i < rows.Count; i += step)
            {
                DataGridViewCellCollection cells = rows[i].Cells;
                // The folder and file-name cells are joined and then mapped to a real path; a cell
                // holding a non-string value makes the cast throw.
                string filePath = _managedPathContext.GetRealPath(new ManagedFilePath((string)cells["IMPORT_FOLDER"].Value + (string)cells["FILE_NAME"].Value));
                PlaybackSongReady ready = PlaybackSongReady.Ok;
                // An empty mapped path is treated the same as a missing file.
                if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
                {
                    ready = PlaybackSongReady.FileNotFount;
                }
                else if (!_musicPlayer.IsPlayerAvailable((string)cells["FILE_EXT"].Value, (string)cells["ENC_TYPE"].Value))
                {
                    ready = PlaybackSongReady.CantPlay;
                }

                if (ready != PlaybackSongReady.Ok)
                {
                    // The second argument tells the icon whether the file is missing rather than
                    // present but unplayable.
                    SetFileNotFoundIcon(i, ready == PlaybackSongReady.FileNotFount);
                    // With None only the given row is tried, and its failure reason goes back to
                    // the caller; with a direction, the bad row is marked and skipped.
                    if (direction == PlaybackSearchDirection.None)
                    {
                        return ready;
                    }
                    continue;
                }

                SetPlayerPanelInfo(i, filePath);
                return PlaybackSongReady.Ok;
            }
            // NoSong means the search ran past the end of the list or started outside it.
            return PlaybackSongReady.NoSong;
        }

        /// <summary>
        /// 行の楽曲を再生中の楽曲情報とプレイヤー表示に設定する
        /// </summary>
        private void SetPlayerPanelInfo(int rowIndex, string filePath)
        {
            DataGridViewCellCollection cells = this.filelist.DataGridView.Rows[rowIndex].Cells;
            PlayerPanelInfo info = new PlayerPanelInfo();
            info.SongID = (string)cells["SONG_ID"].Value;
            info.MasterSongID = info.SongID;
            info.TargetID = this._songSelectParams.TargetDevice;
            info.PlaylistName = this._songSelectParams.PlaylistName;
            object listSongId = cells["LISTSONG_ID"].Value;
            // A cell value that is not an int, such as null or DBNull, is stored as -1.
            info.ListSongId = (listSongId is int) ? (int)listSongId : -1;
            info.RowIndex = rowIndex;
            info.FilePath = filePath;
            // DURATION must hold a boxed int, or the cast throws.
            info.Duration = (int)cells["DURATION"].Value;

            // 解析結果のサビ位置と印象値、ユーザーが設定したサビ位置
            int valueX, valueY, zapTime, userX, userY, userZapTime;
            MusicSommelierDataType analyzed = GetZapTime(info.SongID, out valueX, out valueY, out zapTime, MusicSommelierDataType.MusicSommelier);
            MusicSommelierDataType user = GetZapTime(info.SongID, out userX, out userY, out userZapTime, MusicSommelierDataType.UserData);
            // IsZapReady depends only on the analyzed data; the user's setting overrides only the
            // zap time.
            info.IsZapReady = analyzed != MusicSommelierDataType.None;
            info.ValueX = valueX;
            info.ValueY = valueY;
            info.OriginalZapTime = zapTime;
            info.IsUserZapSetting = user != MusicSommelierDataType.None;
            // For example, an analyzed time of 60 and a user time of 75 give ZapTime 75, while
            // OriginalZapTime keeps 60.
            info.ZapTime = info.IsUserZapSetting ? userZapTime : zapTime;
            int zapPlayTime;
            // When no playback length is stored, 30 is used.
            info.ZapPlayTime = GetZapPlaybackTime(info.SongID, out zapPlayTime) ? zapPlayTime : 30;
            // The field is set before the display is updated because ShowPlayerPanelSongInfo reads
            // it through the PlayerPanelInfo property.
            _playerPanelInfo = info;

            ShowPlayerPanelSongInfo();
            this.playerView.TimeBar.TimeClimax = info.ZapTime;
            this.playerView.TimeBar.TimeClimaxPalyback = info.ZapPlayTime;
            UpdateChartMap();
        }

        /// <summary>
        /// 再生中の楽曲の曲名・アーティスト・アルバム・アルバムアートをライブラリから読んで表示する
        /// </summary>
        private void ShowPlayerPanelSongInfo()
        {
            ISongInfo song = _dbMaster.FindSongByID(this.PlayerPanelInfo.TargetID, this.PlayerPanelInfo.SongID);
            // If the library has no such song, the display is left as it was.
            if (song == null)
            {
                return;
            }
            // A song with no picture ID passes null album art.
            Image albumArt = (song.PICT_ID != null) ? song.PICT_ID.CreateBitmap() : null;
            UpdatePlayerPanelDisplay(song.SONG_NAME, song.ARTIST_NAME, song.ALBUM_NAME, this.PlayerPanelInfo.Duration.ToString(), albumArt);
        }

        /// <summary>
        /// プロパティ設定などで再生中の楽曲の情報が変わったとき、プレイヤー表示を更新する
        /// </summary>
        private void UpdatePlayerPanelInfoByPropertySetting()
        {
            if (this.PlayerPanelInfo.IsReady)
            {
                ShowPlayerPanelSongInfo();
            }
        }

        /// <summary>
        /// 再生状態を切り替える: 再生中なら一時停止、一時停止中なら再開、停止中なら再生(曲頭ルーズ再生ボタンが押されていればサビ再生)
        /// </summary>
        private void PlaybackProcedure()
        {
            switch (_musicPlayer.PlayState)
            {
                case PlayState.Playing:
                case PlayState.ZapPlaying:
                    _musicPlayer.Pause();
                    break;
                case PlayState.Paused:
                    _musicPlayer.Play();
                    break;
                case PlayState.ZapPaused:
                    // Paused zap playback resumes through the parameterless ZapPlay, while a fresh
                    // start passes the song's zap time and length.
                    _musicPlayer.ZapPlay();
                    break;
                // This covers every other state, including stopped.
                default:
                    if (this.playerPanel.ButtonZapPlaybackChange.Checked)
                    {
                        _musicPlayer.ZapPlay(this.PlayerPanelInfo.ZapTime, this.PlayerPanelInfo.ZapPlayTime);
                    }
                    else
                    {
                        _musicPlayer.Play();
                    }
                    break;
            }
        }

        /// <summary>
        /// 曲リストの再生中の行のアイコンを、プレイヤーの状態に合わせる
        /// </summary>
        private void SetPlayBackStatusIcon()
        {
            // Min is kept for any state not listed below, such as stopped.
            IxdavoDataGridView.PlayStatus playStatus = IxdavoDataGridView.PlayStatus.Min;
            switch (_musicPlayer.PlayState)
            {
                case PlayState.Playing:
                case PlayState.ZapPlaying:
                    playStatus = IxdavoDataGridView.PlayStatus.Play;
                    break;
                case PlayState.Paused:
                case PlayState.ZapPaused:
                    playStatus = IxdavoDataGridView.PlayStatus.Pause;
                    break;
            }
            SetPlayBackStatusIcon(playStatus);
        }

        /// <summary>
        /// 曲リストの再生中の行のアイコンを設定する。再生中の曲が表示されていなければアイコンを消す
        /// </summary>
        private void SetPlayBackStatusIcon(IxdavoDataGridView.PlayStatus playStatus)
        {
            int rowIndex = -1;
            // rowIndex is meaningful only when the check returns true.
            if (IsPlaybackSongInDisplayFileListView(ref rowIndex))
            {
                this.filelist.DataGridView.SetPlayBackStatus(this.PlayerPanelInfo.TargetID, this.PlayerPanelInfo.SongID, this.PlayerPanelInfo.ListSongId, rowIndex, playStatus);
            }
            else
            {
                this.filelist.DataGridView.ClearPlayBackStatus();
            }
        }

        /// <summary>
        /// 再生中の曲から direction の方向で次に再生できる曲へ移る。再生中(一時停止中を除く)だったなら続けて再生する
        /// </summary>
        private void MovePlayback(PlaybackSearchDirection direction)
        {
            int rowIndex = -1;
            // Without the current row there is no place to search from, so the player is cleared.
            if (!IsPlaybackSongInDisplayFileListView(ref rowIndex))
            {
                // 再生中の曲が表示中のリストにない: 次の曲は決められない
                ClearPlayerPanelInfo();
                UpdatePlaybackButtonEnabled();
                return;
            }

            PlayState state = _musicPlayer.PlayState;
            // The state is read before ResetPlayback so that a song that was playing keeps playing
            // after the move, while a paused or stopped one stays unplayed.
            bool playing = state == PlayState.Playing || state == PlayState.ZapPlaying;
            // For example, going backward from row 5 starts the search at row 4 and walks down.
            int next = rowIndex + (direction == PlaybackSearchDirection.Backward ? -1 : 1);
            PlaybackSongReady result = UpdatePlayerPanelInfo(next, direction);
            // When no playable song is found in that direction, playback stops and the panel is
            // cleared.
            if (result != PlaybackSongReady.Ok)
            {
                ClearPlayerPanelInfo();
                UpdatePlaybackButtonEnabled();
                return;
            }

            ResetPlayback();
            // Playback starts only if the new file was loaded into the player.
            if (SetMusicFileInfoForPlayback() && playing)
            {
                PlaybackProcedure();
            }
            SetPlayBackStatusIcon();
            UpdatePlaybackButtonEnabled();
            UpdateShowPlaySongButtonEnabled();
        }

        /// <summary>
        /// 曲の終わりで、次の曲を再生する
        /// </summary>
        private void NextPlayBack()
        {
            // 曲の終わりの通知の中からは再生エンジンを切り替えないよう、メッセージループに戻ってから移る
            if (_nextPlaybackSongHandler == null)
            {
                // The delegate is built once, cached in the field and reused on every later song
                // end.
                _nextPlaybackSongHandler = new DelegateNextPlaybackSong(delegate()
                {
                    int rowIndex = -1;
                    if (IsPlaybackSongInDisplayFileListView(ref rowIndex))
                    {
                        // This path always searches forward from the next row, whichever button
                        // started playback.
                        PlaybackSongReady result = UpdatePlayerPanelInfo(rowIndex + 1, PlaybackSearchDirection.Forward);
                        if (result == PlaybackSongReady.Ok)
                        {
                            ResetPlayback();
                            if (SetMusicFileInfoForPlayback())
                            {
                                // Unlike MovePlayback, this plays the loaded song without checking
                                // the earlier state.
                                PlaybackProcedure();
                            }
                            SetPlayBackStatusIcon();
                            UpdatePlaybackButtonEnabled();
                            return;
                        }
                    }
                    // 最後の曲が終わった
                    ClearPlayerPanelInfo();
                    UpdatePlaybackButtonEnabled();
                });
            }
            // BeginInvoke queues the delegate on the form's message loop, so it runs after the
            // current handler returns.
            BeginInvoke(_nextPlaybackSongHandler);
        }

        private void PlayerPanel_ButtonPlayPause_MouseUp_EventHandler(object sender, MouseEventArgs e)
        {
            // With a song loaded, the button only toggles play and pause.
            if (this.PlayerPanelInfo.IsReady)
            {
                PlaybackProcedure();
                return;
            }
            // 未再生: 選択中の曲(なければ先頭の曲)から再生する
            int rowIndex = this.filelist.DataGridView.GetPlayBackSongRowIndex();
            PlaybackStartByIndex(rowIndex < 0 ? 0 : rowIndex);
        }

        private void PlayerPanel_ButtonForward_Click_EventHandler(object sender, EventArgs e)
        {
            // These guards match the enabled rules, so a click with no loaded song does nothing.
            if (this.PlayerPanelInfo.IsReady)
            {
                MovePlayback(PlaybackSearchDirection.Forward);
            }
        }

        private void PlayerPanel_ButtonBackward_Click_EventHandler(object sender, EventArgs e)
        {
            if (this.PlayerPanelInfo.IsReady)
            {
                MovePlayback(PlaybackSearchDirection.Backward);
            }
        }

        /// <summary>
        /// 曲頭ルーズ再生(サビ再生)ボタンの切り替え: 再生中なら再生のしかたを切り替える
        /// </summary>
        private void playerPanel_ButtonZapPlaybackChange_CheckedChange_EventHandler(object sender, EventArgs e)
        {
            if (this.playerPanel.ButtonZapPlaybackChange.Checked)
            {
                // Only active normal playback is switched; when stopped, PlaybackProcedure reads
                // the checkbox at the next start.
                if (_musicPlayer.PlayState == PlayState.Playing)
                {
                    _musicPlayer.ChangeToZapPlay(this.PlayerPanelInfo.ZapTime, this.PlayerPanelInfo.ZapPlayTime);
                }
            }
            else if (_musicPlayer.PlayState == PlayState.ZapPlaying)
            {
                // Only active zap playback is switched back; a paused zap song stays paused.
                _musicPlayer.ChangeToNormalPlay();
            }
        }

        /// <summary>
        /// 再生中の曲を曲リストで選択して表示する
        /// </summary>
        private void BbuttonShowSong_Click_EventHandler(object sender, EventArgs e)
        {
            int rowIndex = -1;
            if (IsPlaybackSongInDisplayFileListView(ref rowIndex))
            {
                DataGridView grid = this.filelist.DataGridView;
                // The selection is cleared first so that only the playing row stays selected, and
                // that row is then scrolled to the top of the view.
                grid.ClearSelection();
                grid.Rows[rowIndex].Selected = true;
                grid.FirstDisplayedScrollingRowIndex = rowIndex;
            }
        }
    }
}
