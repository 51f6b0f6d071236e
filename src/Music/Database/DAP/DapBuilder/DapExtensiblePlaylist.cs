using System;
using System.Collections.Generic;
using System.IO;

namespace Zalnodor.Music.Database.DAP.DapBuilder
{
	/// <summary>
	/// This is the base class of all extensible playlist types (DALVITRO4, DALVITRO13 or DALVITRO4To13)
	/// </summary>
	public class DapExtensiblePlaylist 
	{
		/// <summary>
		/// The header size is always 32.
		/// </summary>
		public const int HeaderSize = 32;

		/// <summary>
		/// Playlist type
		/// </summary>
		public readonly DapExtensiblePlaylistType PlaylistType;

		/// <summary>
		/// Play list info size
		/// </summary>
		public readonly ushort PlaylistInfoSize;

		/// <summary>
		/// Track info size
		/// </summary>
		public readonly ushort TrackInfoSize;

		/// <summary>
		/// Playlist entries
		/// </summary>
		public readonly List<DapExtensiblePlaylistEntry> Playlists = new List<DapExtensiblePlaylistEntry>();

		/// <summary>
		/// String table
		/// </summary>
		public readonly DapExtensiblePlaylistStringTable StringTable = new DapExtensiblePlaylistStringTable();

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="playlistType"></param>
		/// <param name="playlistInfoSize"></param>
		/// <param name="trackInfoSize"></param>
		public DapExtensiblePlaylist(DapExtensiblePlaylistType playlistType, ushort playlistInfoSize, ushort trackInfoSize)
		{
			PlaylistType = playlistType;
			PlaylistInfoSize = playlistInfoSize;
			TrackInfoSize = trackInfoSize;
		}

		/// <summary>
		/// Build adds to this and never resets it, so Build should run once per instance.
		/// </summary>
		private uint dataSize;

		/// <summary>
		/// Build extensible playlist
		/// </summary>
		public void Build()
		{
			// This must run before the header is written. FixStringIndex adds strings to the
			// table, and the header reads the table size, which only becomes final here.
			foreach ( DapExtensiblePlaylistEntry entry in Playlists )
			{
				entry.FixStringIndex(StringTable);
				dataSize += PlaylistInfoSize;

				foreach ( IDapExtensiblePlaylistTrack track in entry.Tracks )
				{
					track.FixStringIndex(StringTable);
					dataSize += TrackInfoSize;
				}
			}
			// This size includes the end-of-table terminator.
			dataSize += StringTable.GetTotalSize();
		}

		/// <summary>
		/// Rrite header to an output stream
		/// </summary>
		/// <param name="stream"></param>
		/// <param name="dataPosition"></param>
		public void WriteHeaderToStream(Stream stream, long dataPosition)
		{
			// The writer is not disposed, which leaves the stream open. Fields are little-endian.
			// There are four 8-byte groups (global, playlist info, string table, track info), 32
			// bytes in all, matching HeaderSize.
			BinaryWriter writer = new BinaryWriter(stream);

			// Global Header
			writer.Write( (ushort) PlaylistType);
			writer.Write( (ushort) 0 );
			// This is the start of the playlist info. Each later offset field points just past the
			// section before it.
			writer.Write( (uint) dataPosition);
			
			// PlaylistInfo
			{
				writer.Write( PlaylistInfoSize ); // Always 16 bytes
                writer.Write((ushort)Playlists.Count);
				// Example: with dataPosition 32 and 2 playlists of 16 bytes, the string table
				// offset written is 64.
				dataPosition += PlaylistInfoSize * Playlists.Count;
				writer.Write( (uint) dataPosition);

				// StringTable
				writer.Write(StringTable.GetTotalSize()); // string table's size
				// Continuing the example, a 10-byte string table makes the track info offset 74.
				dataPosition += StringTable.GetTotalSize();
				writer.Write( (uint) dataPosition);

				// TrackInfo
				writer.Write( TrackInfoSize );

				int count = 0;
				foreach ( DapExtensiblePlaylistEntry entry in Playlists )
					count += entry.Tracks.Count;
				// The total of all tracks across all playlists is cast to ushort, so counts above
				// 65535 wrap.
				writer.Write( (ushort) count);
				writer.Write( (uint) 0); // offset - end with zero
			}
		}

		/// <summary>
		/// Return the size of header (Allways 32)
		/// </summary>
		/// <returns></returns>
		public uint GetHeaderSize()
		{
			// This must stay equal to the bytes WriteHeaderToStream writes.
			return HeaderSize;
		}

		/// <summary>
		/// Get the size of data
		/// </summary>
		/// <returns></returns>
		public uint GetDataSize()
		{
			return this.dataSize;
		}

		/// <summary>
		/// Write to output stream.
		/// </summary>
		/// <param name="stream"></param>
		public void WriteDataToStream(Stream stream, System.Collections.Generic.IDictionary<ITrackID, ushort> dictTrack)
		{
			// Write Playlist Info
			uint formerCount = 0;
			// The sections are written in the order the header offsets assume: playlist info, then
			// the string table, then the track info.
			foreach (DapExtensiblePlaylistEntry entry in this.Playlists)
			{
				entry.WriteToStream(stream, StringTable, formerCount);
				// formerCount is the byte offset of each entry's first track within the track
				// info. Example: with entries of 3 and 5 tracks and TrackInfoSize 2, the entries
				// get 0 and 6.
				formerCount += (uint) (entry.Tracks.Count * TrackInfoSize);
			}

			// Write String table
			StringTable.WriteToStream(stream);

			// Write Track Info
			foreach ( DapExtensiblePlaylistEntry entry in Playlists )
			{
				foreach ( IDapExtensiblePlaylistTrack track in entry.Tracks )
				{
					// Tracks follow the playlist order, so each entry's offset above lines up with
					// its tracks.
					track.WriteToStream(stream, dictTrack, StringTable);
				}
			}

			stream.Flush();
		}


	}

	/// <summary>
	/// This is a class of extensible playlist for DALVITRO13 
	/// </summary>
	public class DapExtensiblePlaylist_DALVITRO13 : DapExtensiblePlaylist
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public DapExtensiblePlaylist_DALVITRO13()
			: base(DapExtensiblePlaylistType.DALVITRO13, 16, 2)
		{
		}

		/// <summary>
		/// Add a new playlist to the class.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="tracks"></param>
		public void AddPlaylist(string name, IList<ITrackID> tracks)
		{
			DapExtensiblePlaylistEntry entry = new DapExtensiblePlaylistEntry(name);

			foreach (ITrackID t in tracks)
				entry.Tracks.Add( new DapExtensibleStandardTrack(t) );

			this.Playlists.Add(entry);
		}
	}

	/// <summary>
	/// This is a class of extensible playlist for DALVITRO4 
	/// </summary>
	public class DapExtensiblePlaylist_DALVITRO4 : DapExtensiblePlaylist
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public DapExtensiblePlaylist_DALVITRO4()
			: base(DapExtensiblePlaylistType.DALVITRO4, 16, 2)
		{
		}

		/// <summary>
		/// Add a new playlist to the class.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="tracks"></param>
		public void AddPlaylist(string name, IList<ITrackID> tracks)
		{
			DapExtensiblePlaylistEntry entry = new DapExtensiblePlaylistEntry(name);

			foreach (ITrackID t in tracks)
				entry.Tracks.Add(new DapExtensibleStandardTrack(t));

			this.Playlists.Add(entry);
		}
	}

	/// <summary>
	/// This is a class of extensible playlist for DALVITRO4To13 
	/// </summary>
	public class DapExtensiblePlaylist_DALVITRO4To13 : DapExtensiblePlaylist
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public DapExtensiblePlaylist_DALVITRO4To13()
			: base(DapExtensiblePlaylistType.DALVITRO4To13, 16, 2)
		{
		}

		/// <summary>
		/// Add a new playlist to the class.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="idxs"></param>
		public void AddPlaylist(string name, IList<int> idxs)
		{
			DapExtensiblePlaylistEntry entry = new DapExtensiblePlaylistEntry(name);

			foreach (int idx in idxs)
				entry.Tracks.Add(new DapExtensibleWordTrack( (ushort) idx));

			this.Playlists.Add(entry);
		}
	}

#region Video-specific Extensible Playlist

	/// <summary>
	/// Extensible playlist for video
	/// </summary>
	public class DapExtensiblePlaylist_Video : DapExtensiblePlaylist
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public DapExtensiblePlaylist_Video()
			: base(DapExtensiblePlaylistType.Video, 16, 20)
		{
		}

		/// <summary>
		/// Add a new playlist to the class.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="tracks"></param>
		
		public void AddPlaylist(string name, IList<DapExtensibleVideoTrack> tracks)
		{
			DapExtensiblePlaylistEntry entry = new DapExtensiblePlaylistEntry(name);

			// Video tracks are added as given. Each one takes the 20-byte TrackInfoSize set in
			// this constructor.
			foreach (DapExtensibleVideoTrack t in tracks)
				entry.Tracks.Add(t);

			this.Playlists.Add(entry);
		}
		
		/// <summary>
		/// Track
		/// </summary>
		public class Track
		{
			/// <summary>
			/// Constructor
			/// </summary>
			/// <param name="filePath"></param>
			/// <param name="trackTitle"></param>
			public Track(string filePath, string trackTitle)
			{
			}
		}
	}

#endregion

#region SlideShow-specific Extensible Playlist

	/// <summary>
	/// This is a class of extensible playlist for slide show 
	/// </summary>
	public class DapExtensiblePlaylist_SlideShow : DapExtensiblePlaylist
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public DapExtensiblePlaylist_SlideShow()
			: base(DapExtensiblePlaylistType.SlideShow, 16, 2)
		{
		}

		/// <summary>
		/// Add a new playlist to the class.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="tracks"></param>
		public void AddPlaylist(string name, IList<DapExtensibleWordTrack> tracks)
		{
			DapExtensiblePlaylistEntry entry = new DapExtensiblePlaylistEntry(name);

			foreach (DapExtensibleWordTrack t in tracks)
				entry.Tracks.Add(t);

			this.Playlists.Add(entry);
		}
	}
#endregion 
}
