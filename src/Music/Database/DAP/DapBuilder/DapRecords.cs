/*
 * Declares the fixed binary layouts of the DAP database file as packed sequential structs, so
 * Marshal.StructureToPtr in DapWriter turns each instance into exactly the bytes of one record
 * with no padding. Every field is a WinDef integer, a byte-backed enum or a nested struct, and the
 * byte counts in the summaries follow from adding up those field sizes. DAPSTR links records to
 * string tables: a record stores where its text sits in a table rather than the text itself.
 * Changing any field's type, order or array length shifts every later offset in the file.
 */
using System;
using System.Runtime.InteropServices;

namespace Zalnodor.Music.Database.DAP.DapBuilder
{
	/// <summary>Bits of DB_HEADER.DataTypeFlag1</summary>
	[Flags]
	public enum DATATYPEFLAG1 : byte
	{
		/// <summary>Has 8.3 folder and file names</summary>
		HasShortFileName = 0x01,
		/// <summary>ImpressX/Y are the 13-class / 4-class moods</summary>
		AnalyzeMode_Victor = 0x02,
	}

	/// <summary>One string in a string table (8 bytes)</summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct DAPSTR
	{
		/// <summary>Byte count including the terminator</summary>
		public WinDef.WORD Size;
		/// <summary>Bytes per character (2 for UTF-16)</summary>
		public WinDef.WORD CharSize;
		/// <summary>Offset from the start of the string table</summary>
		public WinDef.DWORD Offset;

		/// <summary>
		/// The ushort and uint arguments convert implicitly to WORD and DWORD. DapStringTable
		/// builds one per string from the encoded length including the terminator, so "ab" in
		/// UTF-16 gives Size 6 and CharSize 2.
		/// </summary>
		public DAPSTR(ushort size, ushort charSize, uint offset)
		{
			Size = size;
			CharSize = charSize;
			Offset = offset;
		}
	}

	/// <summary>Header at the start of the file (64 bytes)</summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct DB_HEADER
	{
		/// <summary>
		/// Signature and Version fill bytes 0–7, then the six Count/Size WORD pairs fill bytes
		/// 8–31.
		/// </summary>
		public WinDef.DWORD Signature;
		public WinDef.DWORD Version;
		public WinDef.WORD TrackRecordCount;
		public WinDef.WORD TrackRecordSize;
		public WinDef.WORD GenreRecordCount;
		public WinDef.WORD GenreRecordSize;
		public WinDef.WORD ArtistRecordCount;
		public WinDef.WORD ArtistRecordSize;
		public WinDef.WORD AlbumRecordCount;
		public WinDef.WORD AlbumRecordSize;
		public WinDef.WORD PlaylistRecordCount;
		public WinDef.WORD PlaylistRecordSize;
		public WinDef.WORD AlbumArtRecordCount;
		public WinDef.WORD AlbumArtRecordSize;
		/// <summary>
		/// ByValArray makes the marshaler write SizeConst elements inline, so these two arrays take
		/// bytes 32–47 (4 WORDs each).
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public WinDef.WORD[] ApplicationVersion1;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public WinDef.WORD[] ApplicationVersion2;
		/// <summary>
		/// Four single-byte fields occupy bytes 48–51; DataTypeFlag1 fits here because its enum is
		/// declared on byte.
		/// </summary>
		public WinDef.BYTE NormalizeMode;
		public WinDef.BYTE ClimaxMode;
		public DATATYPEFLAG1 DataTypeFlag1;
		public WinDef.BYTE VoiceIndexMode;
		/// <summary>
		/// These take bytes 52–55, and Reserved then fills bytes 56–63 to reach the 64-byte header.
		/// </summary>
		public WinDef.WORD TrackRecord2Size;
		public WinDef.WORD PlayListRecord2Size;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
		public WinDef.BYTE[] Reserved;
	}

	/// <summary>Offsets of each section from the start of the file (128 bytes)</summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct DB_TOC
	{
		/// <summary>
		/// The 31 DWORD pointers take bytes 0–123 and the 4-byte Reserved array completes the 128.
		/// TrackInfoPointer2 comes after AlbumVolumePointer, and DapWriter writes albumVolume,
		/// trackInfo2 and extendBrowsToc in that same sequence.
		/// </summary>
		public WinDef.DWORD TrackInfoPointer;
		public WinDef.DWORD TrackTitlePointer;
		public WinDef.DWORD ShortFolderPathPointer;
		public WinDef.DWORD ShortFileNamePointer;
		public WinDef.DWORD LongFolderPathPointer;
		public WinDef.DWORD LongFileNamePointer;
		public WinDef.DWORD TrackSortAlphabetPointer;
		public WinDef.DWORD GenreInfoPointer;
		public WinDef.DWORD GenreTitlePointer;
		public WinDef.DWORD GenreTrackIdPointer;
		public WinDef.DWORD GenreTrackId2Pointer;
		public WinDef.DWORD ArtistInfoPointer;
		public WinDef.DWORD ArtistTitlePointer;
		public WinDef.DWORD ArtistTrackIdPointer;
		public WinDef.DWORD ArtistTrackId2Pointer;
		public WinDef.DWORD AlbumInfoPointer;
		public WinDef.DWORD AlbumTitlePointer;
		public WinDef.DWORD AlbumTrackIdPointer;
		public WinDef.DWORD AlbumTrackId2Pointer;
		public WinDef.DWORD AlbumTrackId3Pointer;
		public WinDef.DWORD PlaylistInfoPointer;
		public WinDef.DWORD PlaylistTitlePointer;
		public WinDef.DWORD PlaylistTrackIdPointer;
		public WinDef.DWORD AlbumArtInfoPointer;
		public WinDef.DWORD AlbumArtPathPointer;
		public WinDef.DWORD AlbumVolumePointer;
		public WinDef.DWORD TrackInfoPointer2;
		public WinDef.DWORD ExtendBrowsToc;
		public WinDef.DWORD VoiceIndexTocPointer;
		public WinDef.DWORD PlaylistInfoPointer2;
		public WinDef.DWORD CrossfadePathPointer;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public WinDef.BYTE[] Reserved;
	}

	/// <summary>One track (64 bytes)</summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct TRACK_INFO
	{
		/// <summary>
		/// Four WORD category IDs take bytes 0–7, three DWORDs take 8–19, five 8-byte DAPSTRs take
		/// 20–59 and the two volume WORDs take 60–63.
		/// </summary>
		public WinDef.WORD GenreID;
		public WinDef.WORD ArtistID;
		public WinDef.WORD AlbumID;
		public WinDef.WORD AlbumArtID;
		public WinDef.DWORD ChorusStartTime;
		public WinDef.DWORD ImpressX;
		public WinDef.DWORD ImpressY;
		/// <summary>
		/// Each DAPSTR here locates its text by an offset from the start of its string table, not
		/// from the start of the file.
		/// </summary>
		public DAPSTR Name;
		public DAPSTR ShortFolder;
		public DAPSTR ShortFile;
		public DAPSTR LongFolder;
		public DAPSTR LongFile;
		public WinDef.WORD VolumeAverage;
		public WinDef.WORD VolumePeak;
	}

	/// <summary>Additional information of one track (4 bytes)</summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct TRACK_INFO2
	{
		public WinDef.DWORD ChorusPlayTime;
	}

	/// <summary>One genre, artist, album or playlist (16 bytes)</summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct NAME_INFO
	{
		/// <summary>
		/// The 8-byte DAPSTR plus two WORDs and a DWORD make 16 bytes. TrackOffset counts bytes, so
		/// with 2-byte entries TrackOffset 6 and TrackCount 3 select entries 3 to 5 (bytes 6–11).
		/// </summary>
		public DAPSTR Name;
		/// <summary>Number of the slide-show extensible playlist (0 = none)</summary>
		public WinDef.WORD SlideShow;
		public WinDef.WORD TrackCount;
		/// <summary>Byte offset in the track number table</summary>
		public WinDef.DWORD TrackOffset;
	}

	/// <summary>One album art or slide-show picture (20 bytes)</summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ALBUMART_INFO
	{
		/// <summary>
		/// 4 + 2 + 2 + 8 + 4 gives the 20 bytes; FilePath is a DAPSTR into a string table, like the
		/// track names.
		/// </summary>
		public WinDef.DWORD DataOffset;
		public WinDef.WORD DotX;
		public WinDef.WORD DotY;
		public DAPSTR FilePath;
		public WinDef.DWORD FileSize;
	}

	/// <summary>Volume of an album (4 bytes)</summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ALBUM_VOLUME
	{
		/// <summary>
		/// Same Average-then-Peak order as the last two fields of TRACK_INFO.
		/// </summary>
		public WinDef.WORD VolumeAverage;
		public WinDef.WORD VolumePeak;
	}

	/// <summary>One crossfade playlist (never written; only its size is used)</summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct PLAYLIST_INFO2
	{
		/// <summary>
		/// All 8 bytes of this record come from its single DAPSTR.
		/// </summary>
		public DAPSTR CrossfadePath;
	}

	/// <summary>One entry of the hierarchical browse (8 bytes)</summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct CATEGORY_INDEX_SORT_TABLE
	{
		/// <summary>
		/// Four WORDs make the 8-byte entry; Reserved keeps that size.
		/// </summary>
		public WinDef.WORD ID;
		public WinDef.WORD ChildIndex;
		public WinDef.WORD ChildCount;
		public WinDef.WORD Reserved;
	}

	/// <summary>Table of contents of the hierarchical browse tables (116 bytes)</summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct EXTEND_BROWS_TOC
	{
		/// <summary>
		/// OwnSize and Padding take 4 bytes, which puts the first DWORD pointer at offset 4. The 14
		/// groups of Pointer (4), Size (2) and Count (2) add 112 bytes, giving 116.
		/// </summary>
		public WinDef.WORD OwnSize;
		public WinDef.WORD Padding;
		public WinDef.DWORD Sort1GenreIdTable_Pointer;
		public WinDef.WORD Sort1GenreIdTable_Size;
		public WinDef.WORD Sort1GenreIdTable_Count;
		public WinDef.DWORD Sort1ArtistIdTable_Pointer;
		public WinDef.WORD Sort1ArtistIdTable_Size;
		public WinDef.WORD Sort1ArtistIdTable_Count;
		public WinDef.DWORD Sort1AlbumIdTable_Pointer;
		public WinDef.WORD Sort1AlbumIdTable_Size;
		public WinDef.WORD Sort1AlbumIdTable_Count;
		public WinDef.DWORD Sort1TrackIdTable_Pointer;
		public WinDef.WORD Sort1TrackIdTable_Size;
		public WinDef.WORD Sort1TrackIdTable_Count;
		public WinDef.DWORD Sort2GenreIdTable_Pointer;
		public WinDef.WORD Sort2GenreIdTable_Size;
		public WinDef.WORD Sort2GenreIdTable_Count;
		public WinDef.DWORD Sort2AlbumIdTable_Pointer;
		public WinDef.WORD Sort2AlbumIdTable_Size;
		public WinDef.WORD Sort2AlbumIdTable_Count;
		public WinDef.DWORD Sort2TrackIdTable_Pointer;
		public WinDef.WORD Sort2TrackIdTable_Size;
		public WinDef.WORD Sort2TrackIdTable_Count;
		public WinDef.DWORD Sort3ArtistIdTable_Pointer;
		public WinDef.WORD Sort3ArtistIdTable_Size;
		public WinDef.WORD Sort3ArtistIdTable_Count;
		public WinDef.DWORD Sort3AlbumIdTable_Pointer;
		public WinDef.WORD Sort3AlbumIdTable_Size;
		public WinDef.WORD Sort3AlbumIdTable_Count;
		public WinDef.DWORD Sort3TrackIdTable_Pointer;
		public WinDef.WORD Sort3TrackIdTable_Size;
		public WinDef.WORD Sort3TrackIdTable_Count;
		public WinDef.DWORD Sort4GenreIdTable_Pointer;
		public WinDef.WORD Sort4GenreIdTable_Size;
		public WinDef.WORD Sort4GenreIdTable_Count;
		public WinDef.DWORD Sort4ArtistIdTable_Pointer;
		public WinDef.WORD Sort4ArtistIdTable_Size;
		public WinDef.WORD Sort4ArtistIdTable_Count;
		public WinDef.DWORD Sort4TrackIdTable_Pointer;
		public WinDef.WORD Sort4TrackIdTable_Size;
		public WinDef.WORD Sort4TrackIdTable_Count;
		/// <summary>
		/// DapWriter reads this pointer as the file offset where the extensible playlist headers
		/// start, and places their data right after all of the headers.
		/// </summary>
		public WinDef.DWORD ExtensiblePlaylist_Pointer;
		public WinDef.WORD ExtensiblePlaylist_Size;
		public WinDef.WORD ExtensiblePlaylist_Count;
	}
}
