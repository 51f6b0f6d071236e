/*
 * Plays a FLAC file through an XAudio2 source voice, fed by a background thread that wakes every
 * 20 ms and works under _lock. The FilePath setter reads stream info through LibFlacBridge, opens
 * a NativeFlacStream and creates a voice that matches its format, so initialize must have created
 * _xaudio2 first. Each step tops up the voice queue with decoded buffers, detects end of file and
 * the end of the chorus span, and applies volume from VolumeControl. The thread sets status END by
 * itself. The position is derived from the voice's played-sample counter, measured from the last
 * seek.
 */
using System;
using System.Threading;
using Zalnodor.Music.File;
using Zalnodor.Utility;

namespace Zalnodor.Music.Player.XAudio2
{
	/// 再生状態
	public enum PLAY_STATUS
	{
		INVALID,
		PLAY,
		STOP,
		PAUSE,
		SABI_PLAY,
		END
	}

	/// サビ再生情報 (ms)
	public struct SABI_INFO
	{
		public uint Start;
		public uint Duration;
	}

	/// <summary>
	/// XAudio2 のソースボイスへ FLAC をデコードして流す再生制御。
	/// 供給スレッドがデコード(NativeFlacStream)とバッファ投入、終端・サビ終了の検出、フェードを行う。
	/// 位置と長さは ms、音量は 0～100。
	/// </summary>
	internal class XAudio2Control : IDisposable
	{
		#region フィールド

		/// 1バッファの長さ(ms)
		private const int BUFFER_MSEC = 250;
		/// ボイスに積んでおくバッファ数
		private const int QUEUE_BUFFERS = 4;
		/// 供給スレッドの周期(ms)
		private const int INTERVAL = 20;

		/// <summary>
		/// Guards every field that the feeder thread and callers share. position and applyVolume
		/// assume the caller already holds it.
		/// </summary>
		private readonly object _lock = new object();
		private IXAudio2 _xaudio2;
		private IXAudio2SourceVoice _voice;
		private NativeFlacStream _stream;
		private int _sampleRate;
		private int _blockAlign;
		private uint _duration;
		/// <summary>
		/// Set when Read returns nothing more. It is cleared by a seek or by closeFile, so feeding
		/// resumes after seeking back from the end.
		/// </summary>
		private bool _eof;

		/// シーク位置(ms)とその時点の再生済みサンプル数
		private uint _seekPosition;
		/// <summary>
		/// The played-sample count captured at the last seek. position adds only the samples played
		/// since then to _seekPosition.
		/// </summary>
		private ulong _seekSamples;

		private PLAY_STATUS _status = PLAY_STATUS.INVALID;
		private uint _volume = 100;
		private SABI_INFO _sabiInfo;
		private VolumeControl _volumeControl = new VolumeControl();

		private Thread _thread;
		/// <summary>
		/// Read by the feeder loop without the lock, so it is volatile and Dispose can stop the
		/// loop from another thread.
		/// </summary>
		private volatile bool _quit;
		private volatile bool _error;

		#endregion

		#region 初期化/解放

		/// XAudio2 を作成し供給スレッドを開始する
		public bool initialize()
		{
			try
			{
				// If creating XAudio2 throws, no thread is started and false is returned.
				_xaudio2 = (IXAudio2)new XAudio2Importer();
			}
			catch (Exception ex)
			{
				ExceptionLog.Write(ex);
				return false;
			}
			_thread = new Thread(run);
			_thread.IsBackground = true;
			_thread.Start();
			return true;
		}

		void IDisposable.Dispose()
		{
			_quit = true;
			// Joining from the feeder thread itself would wait on itself forever, so that case is
			// skipped.
			if (_thread != null && _thread != Thread.CurrentThread)
			{
				_thread.Join();
			}
			lock (_lock)
			{
				closeFile();
			}
		}

		#endregion

		#region プロパティ

		/// 供給スレッドで致命的エラーが発生したか
		public bool CheckError
		{
			get { return _error; }
		}

		/// 楽曲ファイル(FLAC)を開く
		public string FilePath
		{
			set
			{
				lock (_lock)
				{
					// The previous file and voice are released first, and status returns to
					// INVALID, so a new file always starts from a clean state.
					closeFile();
					_status = PLAY_STATUS.INVALID;
					try
					{
						LibFlacBridge.FLAC__StreamMetadata info;
						if (!LibFlacBridge.IsSuccess(LibFlacBridge.FLAC__metadata_get_streaminfo(value, out info)))
						{
							throw new System.IO.InvalidDataException("FLAC__metadata_get_streaminfo " + value);
						}
						_stream = new NativeFlacStream(value);
						_sampleRate = (int)info.sample_rate;
						// Bytes per sample frame. Stereo at 16 bits gives 2 × 16 / 8 = 4.
						_blockAlign = (int)(info.channels * info.bits_per_sample / 8);
						// Length in milliseconds. For example, 2,646,000 samples at 44100 Hz gives
						// 60000 ms.
						_duration = (uint)(info.total_samples * 1000 / info.sample_rate);
						_voice = _xaudio2.CreateSourceVoice(_sampleRate, (int)info.channels, (int)info.bits_per_sample);
						// The new voice gets its volume at once, so mute and _volume hold from the
						// first buffer.
						applyVolume(0);
					}
					catch (Exception ex)
					{
						// 開けないファイルは再生すると直ちに終端になる
						ExceptionLog.Write(ex, value);
						closeFile();
					}
				}
			}
		}

		/// 楽曲の長さ(ms)
		public uint Duration
		{
			get { return _duration; }
		}

		/// 再生位置(ms)
		public uint Position
		{
			get
			{
				lock (_lock)
				{
					return position();
				}
			}
			set
			{
				lock (_lock)
				{
					if (_stream == null)
					{
						return;
					}
					// The target is clamped to the length, so seeking past the end lands on the
					// end.
					if (value > _duration)
					{
						value = _duration;
					}
					ulong played;
					int queued;
					// Queued audio is flushed, then the played count is taken as the new anchor.
					// From here position() counts up from the requested value.
					_voice.FlushSourceBuffers();
					_voice.GetState(out played, out queued);
					_seekSamples = played;
					_seekPosition = value;
					// Milliseconds are converted to a byte offset by multiplying before dividing.
					// For example, 1500 ms at 44100 Hz with 4-byte frames gives 66150 frames,
					// which is 264600 bytes.
					_stream.Position = (long)value * _sampleRate / 1000 * _blockAlign;
					_eof = false;
				}
			}
		}

		public PLAY_STATUS PlayStatus
		{
			get { return _status; }
			set
			{
				lock (_lock)
				{
					switch (value)
					{
						case PLAY_STATUS.PLAY:
							// Normal play drops any chorus fade, so the voice plays at _volume.
							_volumeControl.resetFade();
							break;
						case PLAY_STATUS.SABI_PLAY:
							// The fade is set up from the stored chorus start and length toward
							// _volume. Setting this status does not itself move the read position.
							_volumeControl.startFade(_sabiInfo.Start, _sabiInfo.Duration, _volume);
							break;
						case PLAY_STATUS.PAUSE:
						case PLAY_STATUS.STOP:
							if (_voice != null)
							{
								_voice.Stop();
							}
							break;
					}
					_status = value;
					if (_voice != null)
					{
						// Volume is applied before Start, so the first audible samples already
						// have the right level.
						applyVolume(position());
						if (value == PLAY_STATUS.PLAY || value == PLAY_STATUS.SABI_PLAY)
						{
							_voice.Start();
						}
					}
				}
				if (value == PLAY_STATUS.STOP)
				{
					// Runs after the lock is released; the Position setter takes the lock on its
					// own and rewinds to 0.
					Position = 0;
				}
			}
		}

		/// サビ再生中か
		public bool IsSabi
		{
			get { return _status == PLAY_STATUS.SABI_PLAY; }
		}

		public SABI_INFO SabiInfo
		{
			set
			{
				lock (_lock)
				{
					_sabiInfo = value;
				}
			}
		}

		public uint Volume
		{
			get { return _volume; }
			set
			{
				lock (_lock)
				{
					_volume = value;
					applyVolume(position());
				}
			}
		}

		public bool IsVolumeMute
		{
			get { return _volumeControl.IsMute; }
			set
			{
				lock (_lock)
				{
					_volumeControl.IsMute = value;
					applyVolume(position());
				}
			}
		}

		#endregion

		#region 供給スレッド

		private void run()
		{
			try
			{
				while (!_quit)
				{
					lock (_lock)
					{
						step();
					}
					Thread.Sleep(INTERVAL);
				}
			}
			catch (Exception ex)
			{
				ExceptionLog.Write(ex, "XAudio2Control");
				_error = true;
			}
		}

		/// デコードしたバッファを積み、終端とサビ終了を検出し、音量を反映する
		private void step()
		{
			// Only the two playing states feed audio. PAUSE, STOP, END and INVALID leave the voice
			// untouched.
			if (_status != PLAY_STATUS.PLAY && _status != PLAY_STATUS.SABI_PLAY)
			{
				return;
			}
			if (_voice == null)
			{
				// With no voice, for example after a failed open, playing ends at once.
				_status = PLAY_STATUS.END;
				return;
			}

			uint now = position();
			// With Start 60000 and Duration 30000, playback ends once the position reaches 90000
			// ms.
			if (_status == PLAY_STATUS.SABI_PLAY && now >= _sabiInfo.Start + _sabiInfo.Duration)
			{
				end();
				return;
			}

			ulong played;
			int queued;
			_voice.GetState(out played, out queued);
			byte[] buffer = new byte[_sampleRate * BUFFER_MSEC / 1000 * _blockAlign];
			while (!_eof && queued < QUEUE_BUFFERS)
			{
				int n = _stream.Read(buffer, 0, buffer.Length);
				if (n <= 0)
				{
					_eof = true;
					break;
				}
				// Each submission gets its own copy, because buffer is overwritten by the next
				// Read. A short final read is submitted with its real length n.
				_voice.SubmitSourceBuffer((byte[])buffer.Clone(), n);
				queued++;
			}
			// End is reported only when the stream is exhausted and no queued buffers remain, so
			// the last audio is heard in full.
			if (_eof && queued == 0)
			{
				end();
				return;
			}
			applyVolume(now);
		}

		private void end()
		{
			_voice.Stop();
			_status = PLAY_STATUS.END;
		}

		/// 現在位置(ms)。_lock 内で呼ぶ
		private uint position()
		{
			if (_voice == null || _sampleRate == 0)
			{
				return _seekPosition;
			}
			ulong played;
			int queued;
			_voice.GetState(out played, out queued);
			// For example, with _seekPosition 30000 and 44100 samples played since the seek at
			// 44100 Hz, the position is 31000 ms.
			return _seekPosition + (uint)((played - _seekSamples) * 1000 / (ulong)_sampleRate);
		}

		/// サビ再生中はフェード、それ以外は設定音量(ミュートは 0)。_lock 内で呼ぶ
		private void applyVolume(uint now)
		{
			if (_voice == null)
			{
				return;
			}
			uint volume;
			// The fade drives the volume only during chorus play once it has started. Otherwise
			// the origin overload gives _volume, or 0 when muted.
			if (_status == PLAY_STATUS.SABI_PLAY && (_volumeControl.isFading() || _volumeControl.isStart(now)))
			{
				volume = _volumeControl.getVolume(now);
			}
			else
			{
				volume = _volumeControl.getVolume(now, _volume);
			}
			// 0–100 maps to 0.0–1.0, so 50 gives 0.5.
			_voice.SetVolume(volume / 100f);
		}

		private void closeFile()
		{
			if (_voice != null)
			{
				_voice.DestroyVoice();
				_voice = null;
			}
			if (_stream != null)
			{
				_stream.Dispose();
				_stream = null;
			}
			_duration = 0;
			_seekPosition = 0;
			_seekSamples = 0;
			// With _sampleRate at 0, position() returns _seekPosition, which is now 0, until a new
			// file opens.
			_sampleRate = 0;
			_eof = false;
		}

		#endregion
	}
}
