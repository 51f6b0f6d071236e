/*
 * Playlist track record that points at a catalog song: it adds no strings, and WriteToStream
 * writes the two-byte number that dictTrack assigns to its TrackID.
 */
using System.IO;
using System.Collections.Generic;

namespace Zalnodor.Music.Database.DAP.DapBuilder
{

	public class DapExtensibleStandardTrack : IDapExtensiblePlaylistTrack
	{
		public DapExtensibleStandardTrack( ITrackID trackID)
		{
			TrackID = trackID;
		}

		#region IDapExtensibleTrack メンバ

		private const uint _RecordSize = 2;

		public uint RecordSize { get { return _RecordSize; } }

		public void FixStringIndex( DapExtensiblePlaylistStringTable dict)
		{}

		public uint WriteToStream( Stream outputStream, IDictionary<ITrackID, ushort> dictTrack, DapExtensiblePlaylistStringTable dict)
		{
			BinaryWriter bw = new BinaryWriter( outputStream);
			// Throws if TrackID has no entry in dictTrack, so every referenced song must be
			// numbered before this runs.
			bw.Write( dictTrack[TrackID] );
			return _RecordSize;
		}

		#endregion

		public readonly ITrackID TrackID = null;
	}
}
