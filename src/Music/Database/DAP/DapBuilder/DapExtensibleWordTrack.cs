/*
 * Playlist track record carrying a raw 16-bit value: it adds no strings, and WriteToStream writes
 * WordValue as two bytes without consulting dictTrack or the string table.
 */
using System.IO;
using System.Collections.Generic;

namespace Zalnodor.Music.Database.DAP.DapBuilder
{
	public class DapExtensibleWordTrack : IDapExtensiblePlaylistTrack
	{
		public DapExtensibleWordTrack( ushort wordValue)
		{
			WordValue = wordValue;
		}

		#region IDapExtensibleTrack メンバ

		private const uint _RecordSize = 2;

		public uint RecordSize { get { return _RecordSize; } }

		public void FixStringIndex( DapExtensiblePlaylistStringTable dict)
		{}

		public uint WriteToStream( Stream outputStream, IDictionary<ITrackID, ushort> dictTrack, DapExtensiblePlaylistStringTable dict)
		{
			BinaryWriter bw = new BinaryWriter( outputStream);
			bw.Write( WordValue);
			return _RecordSize;
		}

		#endregion

		public readonly ushort WordValue = 0;
	}
}
