/*
 * Playlist track record for a video file given by folder, file name and title. FixStringIndex adds
 * those three strings to the string table, and WriteToStream then writes their table offsets, then
 * their UTF-16 byte lengths each counting a two-byte terminator, then a zero pad.
 */
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace Zalnodor.Music.Database.DAP.DapBuilder
{
	public class DapExtensibleVideoTrack : IDapExtensiblePlaylistTrack
	{
		/// <summary>
		/// Twenty bytes assumes each GetOffset result takes four bytes: three offsets of 4 plus
		/// four shorts of 2 gives 12 + 8 = 20.
		/// </summary>
		private const uint _RecordSize = 20;

		public readonly string DirPath;
		public readonly string FileName;
		public readonly string TrackName;
		
		public DapExtensibleVideoTrack( string dirPath, string fileName, string trackName) 
		{
			DirPath = dirPath;
			// Makes DirPath end with a slash, e.g. "Movies/clips" becomes "Movies/clips/"; a null
			// dirPath throws here.
			if (DirPath.EndsWith("/") == false)
				DirPath += "/";

			FileName	= fileName;
			TrackName	= trackName;
		}
		
		// こちらの方が使いやすそう
		public DapExtensibleVideoTrack( string filePath, string trackName) 
		{
			// Splits after the last slash: "Movies/a.mp4" gives DirPath "Movies/" and FileName
			// "a.mp4"; with no slash nPos is 0, so DirPath is empty and FileName is the whole
			// path.
			int nPos = filePath.LastIndexOf('/') + 1;
			DirPath = filePath.Substring( 0, nPos);
			FileName = filePath.Substring( nPos);
			TrackName	= trackName;
		}
		
		#region IDapExtensibleTrack メンバ

		public void FixStringIndex( DapExtensiblePlaylistStringTable dict)
		{
			dict.Add( DirPath);
			dict.Add( FileName);
			dict.Add( TrackName);
		}

		public uint RecordSize { get { return _RecordSize; } }

		public uint WriteToStream( Stream outputStream, IDictionary<ITrackID, ushort> dictTrack, DapExtensiblePlaylistStringTable dict) 
		{
			BinaryWriter bw = new BinaryWriter( outputStream);

			bw.Write( dict.GetOffset( DirPath));
			bw.Write( dict.GetOffset( FileName));
			bw.Write( dict.GetOffset( TrackName));

			//パスと動画の場所と関連情報
			bw.Write( (short)Encoding.Unicode.GetByteCount( DirPath + "\0"));
			// Example: "Movies/" plus the terminator is 7 characters, so 14 bytes; a length above
			// 32767 bytes does not fit the short cast.
			bw.Write( (short)Encoding.Unicode.GetByteCount( FileName + "\0"));
			bw.Write( (short)Encoding.Unicode.GetByteCount( TrackName + "\0"));
			bw.Write( (short)0);
			return _RecordSize;
		}
		#endregion
	}
}
