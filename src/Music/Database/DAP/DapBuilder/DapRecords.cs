using System;
using System.Runtime.InteropServices;

namespace Zalnodor.Music.Database.DAP.DapBuilder
{
	/// <summary>DB_HEADER.DataTypeFlag1 のビット</summary>
	[Flags]
	public enum DATATYPEFLAG1 : byte
	{
		/// <summary>8.3 形式のフォルダ名・ファイル名を持つ</summary>
		HasShortFileName = 0x01,
		/// <summary>ImpressX/Y は 13 分類 / 4 分類の曲調</summary>
		AnalyzeMode_Victor = 0x02,
	}

	/// <summary>文字列表の中の 1 文字列 (8 バイト)</summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct DAPSTR
	{
		/// <summary>終端を含むバイト数</summary>
		public WinDef.WORD Size;
		/// <summary>1 文字のバイト数 (UTF-16 は 2)</summary>
		public WinDef.WORD CharSize;
		/// <summary>文字列表の先頭からのオフセット</summary>
		public WinDef.DWORD Offset;

		public DAPSTR(ushort size, ushort charSize, uint offset)
		{
			Size = size;
			CharSize = charSize;
			Offset = offset;
		}
	}

	/// <summary>ファイル先頭のヘッダー (64 バイト)</summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct DB_HEADER
	{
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
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public WinDef.WORD[] ApplicationVersion1;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public WinDef.WORD[] ApplicationVersion2;
		public WinDef.BYTE NormalizeMode;
		public WinDef.BYTE ClimaxMode;
		public DATATYPEFLAG1 DataTypeFlag1;
		public WinDef.BYTE VoiceIndexMode;
		public WinDef.WORD TrackRecord2Size;
		public WinDef.WORD PlayListRecord2Size;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
		public WinDef.BYTE[] Reserved;
	}

	/// <summary>各セクションへのファイル先頭からのオフセット (128 バイト)</summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct DB_TOC
	{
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

	/// <summary>曲 1 件 (64 バイト)</summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct TRACK_INFO
	{
		public WinDef.WORD GenreID;
		public WinDef.WORD ArtistID;
		public WinDef.WORD AlbumID;
		public WinDef.WORD AlbumArtID;
		public WinDef.DWORD ChorusStartTime;
		public WinDef.DWORD ImpressX;
		public WinDef.DWORD ImpressY;
		public DAPSTR Name;
		public DAPSTR ShortFolder;
		public DAPSTR ShortFile;
		public DAPSTR LongFolder;
		public DAPSTR LongFile;
		public WinDef.WORD VolumeAverage;
		public WinDef.WORD VolumePeak;
	}

	/// <summary>曲 1 件の追加情報 (4 バイト)</summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct TRACK_INFO2
	{
		public WinDef.DWORD ChorusPlayTime;
	}

	/// <summary>ジャンル・アーティスト・アルバム・プレイリスト 1 件 (16 バイト)</summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct NAME_INFO
	{
		public DAPSTR Name;
		/// <summary>スライドショー拡張プレイリストの番号 (0 = なし)</summary>
		public WinDef.WORD SlideShow;
		public WinDef.WORD TrackCount;
		/// <summary>曲番号表の中のバイトオフセット</summary>
		public WinDef.DWORD TrackOffset;
	}

	/// <summary>アルバムアート・スライドショー画像 1 件 (20 バイト)</summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ALBUMART_INFO
	{
		public WinDef.DWORD DataOffset;
		public WinDef.WORD DotX;
		public WinDef.WORD DotY;
		public DAPSTR FilePath;
		public WinDef.DWORD FileSize;
	}

	/// <summary>アルバムの音量 (4 バイト)</summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ALBUM_VOLUME
	{
		public WinDef.WORD VolumeAverage;
		public WinDef.WORD VolumePeak;
	}

	/// <summary>クロスフェードプレイリスト 1 件 (書き出されることはなく、大きさだけ使う)</summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct PLAYLIST_INFO2
	{
		public DAPSTR CrossfadePath;
	}

	/// <summary>階層ブラウズの 1 件 (8 バイト)</summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct CATEGORY_INDEX_SORT_TABLE
	{
		public WinDef.WORD ID;
		public WinDef.WORD ChildIndex;
		public WinDef.WORD ChildCount;
		public WinDef.WORD Reserved;
	}

	/// <summary>階層ブラウズ表の目次 (116 バイト)</summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct EXTEND_BROWS_TOC
	{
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
		public WinDef.DWORD ExtensiblePlaylist_Pointer;
		public WinDef.WORD ExtensiblePlaylist_Size;
		public WinDef.WORD ExtensiblePlaylist_Count;
	}
}
