using System;
using System.Collections.Generic;
using System.IO;

namespace Zalnodor.Music.Database.DAP.DapBuilder
{
	/// <summary>DAP に書き出す機能</summary>
	[Flags]
	public enum DAPFeature
	{
		None = 0,
		/// <summary>サビ位置</summary>
		Sabi = 0x01,
		/// <summary>アルバム・プレイリストのスライドショー</summary>
		SlidShow = 0x02,
		/// <summary>曲のアルバムアート</summary>
		Picture = 0x04,
		/// <summary>音量情報</summary>
		Volume = 0x08,
		/// <summary>クロスフェードプレイリスト</summary>
		CrossfadePlaylist = 0x10,
	}

	/// <summary>拡張プレイリストの種類 (ヘッダー先頭の WORD)</summary>
	public enum DapExtensiblePlaylistType : ushort
	{
		/// <summary>13 分類の曲調別プレイリスト</summary>
		DALVITRO13 = 1,
		/// <summary>4 分類の曲調別プレイリスト</summary>
		DALVITRO4 = 2,
		/// <summary>4 分類から 13 分類への対応</summary>
		DALVITRO4To13 = 3,
		/// <summary>動画プレイリスト</summary>
		Video = 4,
		/// <summary>スライドショー</summary>
		SlideShow = 5,
	}

	/// <summary>曲の識別子 (辞書のキー)</summary>
	public interface ITrackID
	{
	}

	/// <summary>値をそのまま識別子にする <see cref="ITrackID"/> 実装</summary>
	public class TrackIDImpl<T> : ITrackID
	{
		private readonly T _id;

		public TrackIDImpl(T id)
		{
			_id = id;
		}

		public int CompareTo(ITrackID other)
		{
			TrackIDImpl<T> o = other as TrackIDImpl<T>;
			return (o == null) ? 1 : Comparer<T>.Default.Compare(_id, o._id);
		}

		public static explicit operator T(TrackIDImpl<T> id)
		{
			return id._id;
		}
	}

	/// <summary>DAP に書き出す曲</summary>
	public interface IDapTrack
	{
		ITrackID TrackID { get; }
		string TrackName { get; }
		string GenreName { get; }
		string ArtistName { get; }
		string AlbumName { get; }
		int AlbumTrack { get; }
		/// <summary>ターゲット上のフォルダ ("/" 区切り、"/" で始まり "/" で終わる)</summary>
		string FolderName { get; }
		string FileName { get; }
		string ShortFolderName { get; }
		string ShortFileName { get; }
	}

	/// <summary>画像ファイル (パスはシステムフォルダからの相対)</summary>
	public interface IDapPictInfo
	{
		string PictFileName { get; }
		int PictWidth { get; }
		int PictHeight { get; }
		int PictFileSize { get; }
	}

	/// <summary>サビ位置と長さ</summary>
	public interface IDapSabiInfo
	{
		uint SabiPosition { get; }
		uint SabiTime { get; }
	}

	/// <summary>曲調</summary>
	public interface IDapImpressInfo
	{
		uint ImpressX { get; }
		uint ImpressY { get; }
	}

	/// <summary>曲の音量</summary>
	public interface IDapVolumeInfo
	{
		ushort VolumeAverage { get; }
		ushort VolumePeak { get; }
	}

	/// <summary>アルバムのスライドショー (アルバムの最初の曲が持つ)</summary>
	public interface IDapTrackSlideShow
	{
		IList<IDapPictInfo> AlbumSlideShow { get; }
	}

	/// <summary>DAP に書き出すプレイリスト</summary>
	public interface IDapPlaylist
	{
		string Name { get; }
		IList<ITrackID> Tracks { get; }
	}

	/// <summary>プレイリストのスライドショー</summary>
	public interface IDapPlaylistSlideShow
	{
		IList<IDapPictInfo> SlideShow { get; }
	}

	/// <summary>拡張プレイリストの 1 レコード</summary>
	public interface IDapExtensiblePlaylistTrack
	{
		uint RecordSize { get; }
		void FixStringIndex(DapExtensiblePlaylistStringTable dict);
		uint WriteToStream(Stream outputStream, IDictionary<ITrackID, ushort> dictTrack, DapExtensiblePlaylistStringTable dict);
	}
}
