/*
 * Plays a preview through an XAudio2Control when the XAudio2 COM component can be created, and
 * reports progress to subscribers by polling on a Windows Forms timer. The constructor probes for
 * XAudio2, initializes the control and registers three Tick handlers; IsAvailable becomes true
 * only when both steps succeed. Play, Stop, Pause, Reset and the setup methods do nothing while it
 * is false. Play, SabiPlay and the PlayPosition setter start the timer, while Stop, Pause and
 * Reset stop it. _notifyStatus records the last requested state, so the tick reports a natural end
 * once as MediaEnded, while Stop raises UserStop itself.
 */
using System;
using System.Windows.Forms;
using Zalnodor.Utility;
using Zalnodor.ME.ExInterface.Player;
using IStreamingPlayer = Zalnodor.ME.ExInterface.Player.IStreamingPlayer;
using PlayerErrorHandler = Zalnodor.ME.ExInterface.Player.StreamingPlayerErrorHandler;

namespace Zalnodor.Music.Player.XAudio2
{
	/// <summary>
	/// IStreamingPlayer
	/// </summary>
	internal class XAudio2Player : IStreamingPlayer
	{
		#region フィールド

		/// XAudio2Control
		private XAudio2Control _control;
		
		/// ライブラリ使用可否
		private bool _isAvailable;
		
		/// 現在位置通知用タイマ
		private Timer _timer;
		
		/// 再生状態通知用
		private PLAY_STATUS _notifyStatus = PLAY_STATUS.INVALID;
		
		#endregion

		#region デフォルトハンドラ

		/// 現在の位置が変化したことを通知
		private CurrentPositionChangedEventHandler mCurrentPositionChanged =
			delegate(object sender, CurrentPositionChangedEventArgs e){};

		/// 楽曲の再生が終了したことを通知
		private StopMusicPlaybackEventHandler mStopMusicPlayback =
			delegate(object sender, StopMusicPlaybackEventArgs e){};

		/// デバイス上に発生した致命的な下位層エラーを通知
		private PlayerErrorHandler mPlayerError =
			delegate(object sender, MusicLibraryType type, MusicLibraryError error){};

		#endregion

		#region イベントハンドラ

		/// 現在の位置が変化したことを通知
		public event CurrentPositionChangedEventHandler OnCurrentPositionChanged
		{
			// Subscribers are combined onto delegates that start as empty methods, so raising them
			// never meets null, even with no subscriber.
			add { mCurrentPositionChanged += value; }
			remove { mCurrentPositionChanged -= value; }
		}

		/// 楽曲の再生が終了したことを通知
		public event StopMusicPlaybackEventHandler OnStopMusicPlayback
		{
			add { mStopMusicPlayback += value; }
			remove { mStopMusicPlayback -= value; }
		}

		/// デバイス上に発生した致命的な下位層エラーを通知
		public event PlayerErrorHandler OnPlayerError
		{
			add { mPlayerError += value; }
			remove { mPlayerError -= value; }
		}

		#endregion

		#region ライブラリを使用するか判定する

		/// XAudio2を使用して再生するかを判定する
		/// <returns>
		///		true	: XAudio2を使用して再生する
		///		false	: XAudio2を使用して再生しない
		/// </returns>
		private bool isXAudio2Available()
		{
			try
			{
				// Creating the COM object and casting it to IXAudio2 is the whole availability
				// test; the instance is not kept.
				IXAudio2 xaudio2 = (IXAudio2)new XAudio2Importer();
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				// A COMException means XAudio2 cannot be created and is not logged; any other
				// failure is logged and also counts as unavailable.
				return false;
			}
			catch (Exception ex)
			{
				ExceptionLog.Write(ex);
				return false;
			}

			return true;
		}

		#endregion

		#region 通知処理

		/// ライブラリの状態を監視する
		/// <param name="sender">NormalRepeatTimer</param>
		/// <param name="e">なし</param>
		private void checkPlayerStatus(object sender, EventArgs e)
		{
			// Registered last on the timer, so in the tick that finds an error the position and
			// end handlers have already used the control before it is disposed here; clearing
			// _isAvailable then turns later control calls into no-ops.
			if ( _control.CheckError )
			{
				((IDisposable)_control).Dispose();
				_isAvailable = false;
				_timer.Stop();
				
				// エラーを通知
				mPlayerError(sender, 
						MusicLibraryType.StreamingPlayer,
						MusicLibraryError.UNKNOWN_ERROR);
			}
		}
		
		/// 現在の位置が変化したことを通知する
		/// <param name="sender">NormalRepeatTimer</param>
		/// <param name="e">なし</param>
		private void processCurrentPositionChanged(object sender, EventArgs e)
		{
			// Milliseconds from the control become whole seconds, e.g. Position 125300 is reported
			// as 125.
			mCurrentPositionChanged(
					sender,
					new CurrentPositionChangedEventArgs(
							(int) _control.Position / 1000,
							(int) _control.Duration / 1000
				));
		}
		
		/// 再生の終了/喪失を検知する
		/// <param name="sender">NormalRepeatTimer</param>
		/// <param name="e">なし</param>
		private void processStopMusicPlayback(object sender, EventArgs e)
		{
			// Only a requested play or highlight play is watched, so after Stop or Pause the
			// control's state raises no MediaEnded.
			if ( PLAY_STATUS.INVALID != _notifyStatus
				&& (PLAY_STATUS.PLAY == _notifyStatus
					|| PLAY_STATUS.SABI_PLAY == _notifyStatus) )
			{
				if ( PLAY_STATUS.END == _control.PlayStatus )
				{
					// Cleared before raising the event so one end is reported only once; the timer
					// stops afterwards.
					_notifyStatus = PLAY_STATUS.INVALID;
					mStopMusicPlayback(
						sender, 
						new StopMusicPlaybackEventArgs(
								PlaybackStopState.MediaEnded, null
						));
					_timer.Stop();
				}
			}
		}

		#endregion

		#region プロパティ

		/// ライブラリの状態を返す
		/// <returns>
		///		true	: ライブラリが使用できる
		///		false	: ライブラリが使用できない
		/// </returns>
		public bool IsAvailable
		{
			get
			{
				return _isAvailable;
			}
		}
		
		/// サビ再生か判定する
		/// <returns>
		///		true	: サビ再生
		///		false	: フル再生
		/// </returns>
		public bool IsZapPlay
		{
			get
			{
				// IsZapPlay, Volume, IsVolumeMute and PlayPosition use _control without checking
				// IsAvailable, so they need the control the constructor created.
				return _control.IsSabi;
			}
		}
		
		/// 音量を設定する
		/// <value>音量</value>
		public uint Volume
		{
			set
			{
				_control.Volume = value;
			}
			get
			{
				return _control.Volume;
			}
		}
		
		/// ミュート状態を設定する
		/// <value>
		///	true	:ミュート状態にする
		/// false	:ミュート状態を解除する
		/// </value>
		public bool IsVolumeMute
		{
			set
			{
				_control.IsVolumeMute = value;
			}
			get
			{
				return _control.IsVolumeMute;
			}
		}

		/// 再生位置(秒)
		/// <value>再生位置(秒)</value>
		public uint PlayPosition
		{
			set
			{
				// プレビューを停止
				_timer.Stop();
				
				// Seconds to milliseconds: 90 becomes 90000. The timer is stopped and started
				// around the seek, which also starts it when it was stopped, e.g. after Pause.
				_control.Position = value * 1000;
				
				// プレビューを再開
				_timer.Start();
			}
			get
			{
				// Integer division drops the remainder: 125999 ms reads as 125 seconds.
				return _control.Position / 1000;
			}
		}
		#endregion


		#region コンストラクタ/デストラクタ

		/// コンストラクタ
		/// <remarks>楽曲の再生ライブラリを構築する</remarks>
		public XAudio2Player()
		{
			// ライブラリを使用するか判定する
       		if ( isXAudio2Available() )
			{
				// ライブラリを使用する場合
				
				// XAudio2初期化
				_control = new XAudio2Control();
				// If initialize fails, the constructor returns with _isAvailable false and no
				// timer, a case Dispose allows for.
				if ( !_control.initialize() )
				{
					// 初期化に失敗
					return;
				}
				
				// イベント登録
				_timer = new Timer();
				// Every 200 ms the handlers run in the order registered: position report, end
				// detection, error check.
				_timer.Interval = 200;
				_timer.Tick += this.processCurrentPositionChanged;
				_timer.Tick += this.processStopMusicPlayback;
				_timer.Tick += this.checkPlayerStatus;
				
				_notifyStatus = PLAY_STATUS.INVALID;
				
				// ライブラリの使用可能
				_isAvailable = true;
			}
		}

		/// デストラクタ
		/// <remarks>楽曲の再生ライブラリを解放する</remarks>
		public void Dispose()
		{
			// After an error in checkPlayerStatus, _isAvailable is already false, so the control
			// is not disposed a second time. The timer is stopped and disposed here.
			if ( _timer != null )
			{
				_timer.Stop();
				_timer.Dispose();
			}
			if ( IsAvailable )
			{
				((IDisposable)_control).Dispose();
				_isAvailable = false;
			}
		}

		#endregion

		#region 制御


		/// 再生を開始する
		public void Play()
		{
			// _notifyStatus is set before the timer starts, so the first tick already watches for
			// the track's end.
			if ( !IsAvailable )
			{
				// ライブラリの使用不可
				return;
			}
			
			// 再生中の通知を行う
			_notifyStatus = PLAY_STATUS.PLAY;
			
			// プレビューの開始
			_control.PlayStatus = PLAY_STATUS.PLAY;
			_timer.Start();
		}

		/// 再生を停止(終了)する
		public void Stop()
		{
			if ( !IsAvailable )
			{
				// ライブラリの使用不可
				return;
			}
			
			// 停止中の通知を行わない
			_notifyStatus = PLAY_STATUS.STOP;
			
			// プレビューを停止
			_control.PlayStatus = PLAY_STATUS.STOP;
			// With STOP recorded, the tick no longer reports MediaEnded; UserStop is raised below
			// instead, even if nothing was playing.
			_timer.Stop();

			// 楽曲の再生が終了したことを通知
			if (mStopMusicPlayback != null)
			{
				mStopMusicPlayback(
						this,		// 再生ライブラリ
						new StopMusicPlaybackEventArgs(
								PlaybackStopState.UserStop, null	// ユーザーによる再生の停止
				));
			}
		}

		/// 再生を一時停止する
		public void Pause()
		{
			if ( !IsAvailable )
			{
				// ライブラリの使用不可
				return;
			}
			
			// 一時停止中の通知を行わない
			_notifyStatus = PLAY_STATUS.PAUSE;
			
			// プレビューを一時停止
			_control.PlayStatus = PLAY_STATUS.PAUSE;
			// Pause raises no event and halts polling, so position reports freeze until Play or
			// SabiPlay restarts the timer.
			_timer.Stop();
		}

		/// サビ再生の情報を設定する
		/// <param name="start">サビ部開始位置(秒)</param>
		/// <param name="duration">サビ部長さ(秒)</param>
		public void SetZapTime(uint start, uint duration)
		{
			if ( !IsAvailable )
			{
				// ライブラリの使用不可
				return;
			}
			
			SABI_INFO si = new SABI_INFO();
			
			// Seconds to milliseconds: start 30 and duration 15 become 30000 and 15000.
			si.Start = start * 1000;
			si.Duration = duration * 1000;

			// Only stores the range on the control; this call does not start playback.
			_control.SabiInfo = si;
		}

		/// サビ再生
		public void SabiPlay()
		{
			if ( !IsAvailable )
			{
				// ライブラリの使用不可
				return;
			}
			
			// 再生中の通知を行う
			_notifyStatus = PLAY_STATUS.SABI_PLAY;
			
			// プレビューの開始
			_control.PlayStatus = PLAY_STATUS.SABI_PLAY;
			_timer.Start();
		}

		/// プレビューファイルを設定する
		/// <param name="path">プレビューファイルパス</param>
		public void SetFileInfo(string path)
		{
			if ( !IsAvailable )
			{
				// ライブラリの使用不可
				return;
			}
			
			// Only passes the path to the control; playback still needs Play or SabiPlay.
			_control.FilePath = path;
		}

		/// 再生関連の初期化
		public void Reset()
		{
			if ( !IsAvailable )
			{
				// ライブラリの使用不可
				return;
			}
			
			_timer.Stop();
			// Stop also stops the timer and raises UserStop, so Reset notifies subscribers as
			// well.
			Stop();
		}
		#endregion
	}
}
