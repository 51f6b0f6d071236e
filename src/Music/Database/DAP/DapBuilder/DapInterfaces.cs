using System;
using System.Collections.Generic;
using System.IO;

namespace Zalnodor.Music.Database.DAP.DapBuilder
{
	/// <summary>Features written to the DAP</summary>
	[Flags]
	public enum DAPFeature
	{
		None = 0,
		/// <summary>Chorus (sabi) position</summary>
		Sabi = 0x01,
		/// <summary>Slide show of albums and playlists</summary>
		SlidShow = 0x02,
		/// <summary>Album art of tracks</summary>
		Picture = 0x04,
		/// <summary>Volume information</summary>
		Volume = 0x08,
		/// <summary>Crossfade playlists</summary>
		CrossfadePlaylist = 0x10,
	}

	/// <summary>Kind of extensible playlist (the WORD at the start of the header)</summary>
	public enum DapExtensiblePlaylistType : ushort
	{
		/// <summary>Playlist by mood, 13 classes</summary>
		DALVITRO13 = 1,
		/// <summary>Playlist by mood, 4 classes</summary>
		DALVITRO4 = 2,
		/// <summary>Mapping from the 4 classes to the 13 classes</summary>
		DALVITRO4To13 = 3,
		/// <summary>Video playlist</summary>
		Video = 4,
		/// <summary>Slide show</summary>
		SlideShow = 5,
	}

	/// <summary>Identifier of a track (dictionary key)</summary>
	public interface ITrackID
	{
	}

	/// <summary><see cref="ITrackID"/> implementation that uses a value as the identifier</summary>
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

	/// <summary>A track written to the DAP</summary>
	public interface IDapTrack
	{
		ITrackID TrackID { get; }
		string TrackName { get; }
		string GenreName { get; }
		string ArtistName { get; }
		string AlbumName { get; }
		int AlbumTrack { get; }
		/// <summary>Folder on the target ("/"-separated, starting and ending with "/")</summary>
		string FolderName { get; }
		string FileName { get; }
		string ShortFolderName { get; }
		string ShortFileName { get; }
	}

	/// <summary>Picture file (path relative to the system folder)</summary>
	public interface IDapPictInfo
	{
		string PictFileName { get; }
		int PictWidth { get; }
		int PictHeight { get; }
		int PictFileSize { get; }
	}

	/// <summary>Chorus (sabi) position and length</summary>
	public interface IDapSabiInfo
	{
		uint SabiPosition { get; }
		uint SabiTime { get; }
	}

	/// <summary>Mood</summary>
	public interface IDapImpressInfo
	{
		uint ImpressX { get; }
		uint ImpressY { get; }
	}

	/// <summary>Volume of a track</summary>
	public interface IDapVolumeInfo
	{
		ushort VolumeAverage { get; }
		ushort VolumePeak { get; }
	}

	/// <summary>Slide show of an album (held by the album's first track)</summary>
	public interface IDapTrackSlideShow
	{
		IList<IDapPictInfo> AlbumSlideShow { get; }
	}

	/// <summary>A playlist written to the DAP</summary>
	public interface IDapPlaylist
	{
		string Name { get; }
		IList<ITrackID> Tracks { get; }
	}

	/// <summary>Slide show of a playlist</summary>
	public interface IDapPlaylistSlideShow
	{
		IList<IDapPictInfo> SlideShow { get; }
	}

	/// <summary>One record of an extensible playlist</summary>
	public interface IDapExtensiblePlaylistTrack
	{
		uint RecordSize { get; }
		void FixStringIndex(DapExtensiblePlaylistStringTable dict);
		uint WriteToStream(Stream outputStream, IDictionary<ITrackID, ushort> dictTrack, DapExtensiblePlaylistStringTable dict);
	}
}
