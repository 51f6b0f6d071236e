/*
 * Declares the contract for a streaming playback library: events for position changes, playback
 * end and fatal low-level errors, and properties and methods for volume, mute, position and
 * playback control.
 */
using System;
using Zalnodor.Music.Player;

namespace Zalnodor.ME.ExInterface.Player
{
	/// 現在の位置が変化したことを通知
	public delegate void CurrentPositionChangedEventHandler(object sender, CurrentPositionChangedEventArgs e);

	/// 楽曲の再生が終了したことを通知
	public delegate void StopMusicPlaybackEventHandler(object sender, StopMusicPlaybackEventArgs e);

	/// デバイス上に発生した致命的な下位層エラーを通知
	public delegate void StreamingPlayerErrorHandler(object sender, MusicLibraryType type, MusicLibraryError error);

	/// ストリーミング再生ライブラリ (位置・長さ・サビ位置は秒、音量は 0～100)
	public interface IStreamingPlayer : IDisposable
	{
		event CurrentPositionChangedEventHandler OnCurrentPositionChanged;
		event StopMusicPlaybackEventHandler OnStopMusicPlayback;
		/// <summary>
		/// The handler receives the library type together with the error value.
		/// </summary>
		event StreamingPlayerErrorHandler OnPlayerError;

		bool IsAvailable { get; }
		bool IsZapPlay { get; }
		uint Volume { get; set; }
		bool IsVolumeMute { get; set; }
		uint PlayPosition { get; set; }

		void Play();
		void Stop();
		void Pause();
		/// <summary>
		/// Both arguments are in seconds, like every position in this interface.
		/// </summary>
		void SetZapTime(uint start, uint duration);
		void SabiPlay();
		void SetFileInfo(string path);
		void Reset();
	}
}
