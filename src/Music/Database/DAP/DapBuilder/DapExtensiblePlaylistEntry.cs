/*
 * Writes one playlist header record in two passes: FixStringIndex registers the name in the shared
 * string table, and WriteToStream then writes the name's size, encoding kind and offset from that
 * table, a reserved word, the track count and the offset to the tracks.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Zalnodor.Music.Database.DAP.DapBuilder
{
	public class DapExtensiblePlaylistEntry
	{
		public DapExtensiblePlaylistEntry(string name)
		{
			Name = name;
		}
		public string Name { get; set; }

		public readonly List<IDapExtensiblePlaylistTrack> Tracks = new List<IDapExtensiblePlaylistTrack>();

		public void FixStringIndex( DapExtensiblePlaylistStringTable dictStr)
		{
			dictStr.Add( Name);
		}

		/// <summary>
		/// Returns the byte count measured from the stream position; Tracks.Count is truncated to
		/// UInt16 and trackOffset to UInt32.
		/// </summary>
		public uint WriteToStream( Stream outputStream, DapExtensiblePlaylistStringTable dictStr, long trackOffset)
		{
			BinaryWriter bw = new BinaryWriter( outputStream);

			long nBefore = outputStream.Position;

			//bytes４目　名前の長さ
			bw.Write( dictStr.GetSize( Name));
			//bytes２目　符号化種別
			bw.Write( dictStr.GetCodeSize());
			//bytes４目　ファイルへのオフセット
			bw.Write( dictStr.GetOffset( Name));
			//reserved 
			bw.Write( (UInt16)0);
			//曲数
			bw.Write( (UInt16)Tracks.Count);
			//曲へのポイント
			bw.Write( (UInt32)trackOffset);
			// Flushes before reading Position so the count covers every byte written; the writer
			// is not disposed because that would close the caller's stream.
			bw.Flush();
			bw = null;
			return (UInt32)(outputStream.Position - nBefore);
		}
	}
}
