/*
 * Turns a list of tracks and playlists into the in-memory tables of a DAP database. These are
 * string tables, sorted track-index lists, records for tracks, genres, artists, albums, playlists
 * and pictures, browse tables, a header and a table of contents whose pointers are byte offsets.
 * Build, the builder's only public method, runs the steps in a fixed order because each step reads
 * fields that earlier ones set. The string tables feed every index lookup, sortedTracks defines
 * the track numbering that all WORD indices refer to, BuildTrackInfo must precede the album volume
 * pass, and the header must exist before the TOC. Results are left in public fields rather than
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using Zalnodor.Utility;

namespace Zalnodor.Music.Database.DAP.DapBuilder
{
	/// <summary>
	/// Builds the DAP database tables from tracks and playlists.
	/// </summary>
	public class DapBuilder
	{
		/// <summary>
		/// Fallback names for tracks without a genre, artist or album; the video set fills the same
		/// three slots from separate resource strings.
		/// </summary>
		public static readonly UnknownNameObject UnknownName_Song  = new UnknownNameObject(Zalnodor.Properties.Resources.String_UnknownGenre, Zalnodor.Properties.Resources.String_UnknownArtist, Zalnodor.Properties.Resources.String_UnknownAlbum);
		public static readonly UnknownNameObject UnknownName_Video = new UnknownNameObject(Zalnodor.Properties.Resources.String_Video_UnknownCategory, Zalnodor.Properties.Resources.String_Video_UnknownArtist, Zalnodor.Properties.Resources.String_Video_UnknownAlbum);
		/// <summary>
		/// Must be chosen before Build, because BuildStringTables reads Genre, Artist and Album
		/// from it when it creates the category builders; it defaults to the song set.
		/// </summary>
		public UnknownNameObject UnknownName = UnknownName_Song;	// to build context, set it to one of the two above.
		/// <summary>
		/// Immutable triple of fallback names, one per category table.
		/// </summary>
		public class UnknownNameObject
		{
			public readonly string Genre;
			public readonly string Artist;
			public readonly string Album;
			public UnknownNameObject(string genre, string artist, string album)
			{
				Genre  = genre;
				Artist = artist;
				Album   = album;
			} 
		}
		/// <summary>
		/// Receives every extensible playlist passed to Build and, with the SlidShow feature, the
		/// generated slide-show playlist after them; BuildTOCInfo sizes the extensible-playlist
		/// area from its contents. Build appends to it and does not clear it.
		/// </summary>
		public readonly List<DapExtensiblePlaylist> ExPlaylists = new List<DapExtensiblePlaylist>();

		/// <summary>
		/// Length limit passed to Commit for the title, genre, artist, album and playlist-name
		/// tables; the path and file tables are committed without it.
		/// </summary>
		private const int C_NAME_MAX_STRLEN = 127;

		// strings table
		public DapStringTable stblTitles;
		public DapStringTable stblGenres;
		public DapStringTable stblArtists;
		public DapStringTable stblAlbums;
		public DapStringTable stblPictFiles;
		public DapStringTable stblFolder;
		public DapStringTable stblShortFolder;
		public DapStringTable stblFileName;
		public DapStringTable stblShortFileName;
		public DapStringTable stblPlaylistNames;

		/// <summary>
		/// Input tracks reordered by album index, track number and title index; a track's position
		/// here is the WORD track index used by every record and sorted list.
		/// </summary>
		public List<IDapTrack> sortedTracks;
		/// <summary>
		/// Lookup from TrackID to sortedTracks position; BuildPlaylistInfo builds its own map
		/// rather than using this one.
		/// </summary>
		public Dictionary<ITrackID, ushort> dictTrackToIndex;
		/// <summary>
		/// Playlists ordered by their name's index in stblPlaylistNames; playlistInfo is created in
		/// this same order.
		/// </summary>
		public List<IDapPlaylist> sortedPlaylists;

		/// <summary>
		/// Browse tables indexed as [source list][key level][entry], where each source list is the
		/// matching entry of brwsExTracks.
		/// </summary>
		public IList<IList<IList<CATEGORY_INDEX_SORT_TABLE>>> brwsExInfo;
		public IList<IList<WinDef.WORD>> brwsExTracks;

		/// <summary>
		/// Both structures are filled field by field in place, by BuildHead and BuildTOCInfo
		/// respectively.
		/// </summary>
		public DB_HEADER db_header;
		public DB_TOC db_toc;
		/// <summary>
		/// Parallel to sortedTracks: entry i describes sortedTracks[i], and the same holds for
		/// trackInfo2.
		/// </summary>
		public IList<TRACK_INFO> trackInfo;
		public IList<TRACK_INFO2> trackInfo2;
		public IList<NAME_INFO> genreInfo;
		public IList<NAME_INFO> artistInfo;
		public IList<NAME_INFO> albumInfo;
		/// <summary>
		/// Indexed by album string index, not by albumInfo position, so it has one entry per string
		/// in stblAlbums.
		/// </summary>
		public IList<ALBUM_VOLUME> albumVolume;
		public IList<NAME_INFO> playlistInfo;
		/// <summary>
		/// Every playlist's track positions concatenated in sortedPlaylists order; each
		/// playlistInfo record holds its byte offset into this list.
		/// </summary>
		public IList<WinDef.WORD> playlistAllTracks;
		/// <summary>
		/// One record per picture-file string index; a DotX of 0xFFFF marks a record whose size
		/// data has not been filled yet.
		/// </summary>
		public IList<ALBUMART_INFO> albumArtInfo;
		public EXTEND_BROWS_TOC extendBrowsToc;

		/// <summary>
		/// Tracks and playlists are copied into new lists before sorting, so the caller's lists
		/// keep their order.
		/// </summary>
		public void Build(DAPFeature feature, IList<IDapTrack> tracks, IList<IDapPlaylist> playlists, IList<DapExtensiblePlaylist> exPlaylists)
		{
			BuildStringTables(feature, tracks, playlists);

			// build sorted tracks
			this.sortedTracks = new List<IDapTrack>(tracks);
			// Same key chain as sortAlbum1, which the slide-show pass relies on when it turns an
			// album record's offset into a sortedTracks position.
			this.sortedTracks.Sort(_indexComparison<IDapTrack>(
				_albumIndex, _trackNo, _titleIndex));
			this.dictTrackToIndex = new Dictionary<ITrackID, ushort>();
			for (ushort i = 0; i < sortedTracks.Count; i++)
			{
				// Add throws ArgumentException on a repeated TrackID, so every input track needs a
				// distinct ID.
				this.dictTrackToIndex.Add(sortedTracks[i].TrackID, i);
			}

			// build sorted playlists
			this.sortedPlaylists = new List<IDapPlaylist>(playlists);
			// Playlists sort by name index only, so two with the same name index compare equal and
			// List.Sort, which is not stable, may place them either way.
			this.sortedPlaylists.Sort(_indexComparison<IDapPlaylist>(_playlistIndex));
		
			// The order below matters: BuildAlbumInfo reads trackInfo from BuildTrackInfo, and the
			// slide-show pass needs albumInfo, playlistInfo and albumArtInfo from the three steps
			// before it.
			BuildSortedTracks();
			BuildBrowsExtraInfo();
			BuildTrackInfo();
			BuildGenreInfo();
			BuildArtistInfo();
			// These locals are the same list objects as the fields, so records written back to
			// them in the slide-show pass land in albumInfo and playlistInfo.
			IList<NAME_INFO> albumInfo = BuildAlbumInfo();
			IList<NAME_INFO> playlistInfo = BuildPlaylistInfo();
			BuildAlbumArtInfo();

			// slide-show
			DapExtensiblePlaylist_SlideShow slideShowPlaylist = null;
			// Only with the SlidShow feature is a slide-show extensible playlist built; otherwise
			// album and playlist records keep their default SlideShow of 0.
			if ((feature & DAPFeature.SlidShow) != 0)
			{
				slideShowPlaylist = new DapExtensiblePlaylist_SlideShow();
				// Entry 0 is an empty placeholder, so a SlideShow value of 0 can never refer to
				// real pictures and the first real entry gets 1.
				slideShowPlaylist.AddPlaylist(string.Empty, new DapExtensibleWordTrack[0]); // add first empty album.
				
				// album
				for(int i_album = 1; i_album < albumInfo.Count; i_album++) // NOTE: first album is empty album.
				{
					// Entry 0 of albumInfo is the record buildNameList emits for string index 0,
					// so the loop starts at 1.
					NAME_INFO albumInfoItem = albumInfo[i_album];
					string albumName = stblAlbums.GetString(albumInfoItem.Name);

					// check that first track of album has slide-show
					IDapTrackSlideShow plainTrack = this.sortedTracks[(int)albumInfoItem.TrackOffset/Marshal.SizeOf(typeof(WinDef.WORD))] as IDapTrackSlideShow;
					if(plainTrack!=null)
					{
						List<DapExtensibleWordTrack> pictTracks = new List<DapExtensibleWordTrack>();

						// append slide-show info
						foreach(IDapPictInfo pictInfo in plainTrack.AlbumSlideShow)
						{
							// The picture's string index serves both as the value stored in the
							// slide-show list and as its position in albumArtInfo.
							int pictIndex = stblPictFiles.GetIndex(pictInfo.PictFileName);
							pictTracks.Add(new DapExtensibleWordTrack((WinDef.WORD)pictIndex));
							ALBUMART_INFO albumArtInfoItem = albumArtInfo[pictIndex];
							// 0xFFFF is the unfilled marker set by BuildAlbumArtInfo, so the first
							// source of size data for a picture wins and later ones for the same
							// file are ignored.
							if((ushort)albumArtInfoItem.DotX == 0xFFFF)
							{
								albumArtInfoItem.DotX = (WinDef.WORD)pictInfo.PictWidth;
								albumArtInfoItem.DotY = (WinDef.WORD)pictInfo.PictHeight;
								albumArtInfoItem.FilePath = stblPictFiles[pictIndex];
								albumArtInfoItem.FileSize = (WinDef.DWORD)pictInfo.PictFileSize;
								albumArtInfo[pictIndex] = albumArtInfoItem;	// update album info item.
							}
						}

						// check that playlist has slide-show track.
						if(0 < pictTracks.Count)
						{
							// Playlists.Count is read before AddPlaylist, so it names the entry
							// about to be added.
							albumInfoItem.SlideShow = (WinDef.WORD)slideShowPlaylist.Playlists.Count; // assgin the suffix of Extensible playlist to album record..
							albumInfo[i_album] = albumInfoItem;

							// build playlist.
							slideShowPlaylist.AddPlaylist(albumName, pictTracks);
						}
					}
				}

				// playlist
				for(int i_playlist = 0; i_playlist < sortedPlaylists.Count; i_playlist++)
				{
					// i_playlist indexes playlistInfo directly because BuildPlaylistInfo created
					// one record per sortedPlaylists entry in the same order.
					IDapPlaylistSlideShow plistInfo = sortedPlaylists[i_playlist] as IDapPlaylistSlideShow;
					if(plistInfo!=null)
					{
						NAME_INFO playlistInfoItem = playlistInfo[i_playlist];
						string playlistName = stblPlaylistNames.GetString(playlistInfoItem.Name);

						List<DapExtensibleWordTrack> pictTracks = new List<DapExtensibleWordTrack>();

						// append slide-show info
						foreach(IDapPictInfo pictInfo in plistInfo.SlideShow)
						{
							int pictIndex = stblPictFiles.GetIndex(pictInfo.PictFileName);
							pictTracks.Add(new DapExtensibleWordTrack((WinDef.WORD)pictIndex));
							ALBUMART_INFO albumArtInfoItem = albumArtInfo[pictIndex];
							if((ushort)albumArtInfoItem.DotX == 0xFFFF)
							{
								albumArtInfoItem.DotX = (WinDef.WORD)pictInfo.PictWidth;
								albumArtInfoItem.DotY = (WinDef.WORD)pictInfo.PictHeight;
								albumArtInfoItem.FilePath = stblPictFiles[pictIndex];
								albumArtInfoItem.FileSize = (WinDef.DWORD)pictInfo.PictFileSize;
								albumArtInfo[pictIndex] = albumArtInfoItem;	// update album info item.
							}
						}
						
						// check that playlist has slide-show track.
						if(0 < pictTracks.Count)
						{
							// Same numbering as for albums, so album and playlist slide-shows
							// share one sequence of entries after the placeholder.
							playlistInfoItem.SlideShow = (WinDef.WORD)slideShowPlaylist.Playlists.Count; // assgin the suffix of Extensible playlist to album record..
							playlistInfo[i_playlist] = playlistInfoItem;

							// build playlist.
							slideShowPlaylist.AddPlaylist(playlistName, pictTracks);
						}
					}
				}
			}
			
			
			// Caller-supplied extensible playlists are built and queued first, so the slide-show
			// playlist ends up after them in ExPlaylists.
			if (exPlaylists != null)
			{
				foreach (DapExtensiblePlaylist exPlaylist in exPlaylists)
				{
					exPlaylist.Build();
					this.ExPlaylists.Add(exPlaylist);
				}
			}

			if( slideShowPlaylist != null )
			{
				slideShowPlaylist.Build();
				this.ExPlaylists.Add(slideShowPlaylist);
			}				
				
			// BuildHead runs first because BuildTOCInfo copies db_header.TrackRecordCount; both
			// run after ExPlaylists is complete, since BuildTOCInfo sums its sizes.
			BuildHead(feature);
			BuildTOCInfo();
		}

		/// <summary>
		/// Feeds every name and path from the tracks and playlists into one builder per table, then
		/// commits them. Category builders get the fallback names from UnknownName.
		/// </summary>
		protected void BuildStringTables(DAPFeature feature, IList<IDapTrack> tracks, IList<IDapPlaylist> playlists)
		{
			DapStringTableBuilder      titleBuilder   = new DapStringTableBuilder(false);
			DapStringTableBuilderForCategoryName genreBuilder   = new DapStringTableBuilderForCategoryName(false, UnknownName.Genre);
			DapStringTableBuilderForCategoryName artistBuilder  = new DapStringTableBuilderForCategoryName(false, UnknownName.Artist);
			DapStringTableBuilderForCategoryName albumBuilder   = new DapStringTableBuilderForCategoryName(false, UnknownName.Album);
			DapStringTableBuilder      folderBuilder  = new DapStringTableBuilder(true );
			DapStringTableBuilder      shortFolderBuilder  = new DapStringTableBuilder(true );
			DapStringTableBuilder      fileBuilder    = new DapStringTableBuilder(true );
			DapStringTableBuilder      shortFileBuilder    = new DapStringTableBuilder(true );
			DapStringTableBuilder      artBuilder     = new DapStringTableBuilder(true );
			foreach (IDapTrack aTrack in tracks)
			{
				titleBuilder.Add(aTrack.TrackName);
				genreBuilder.Add(aTrack.GenreName);
				artistBuilder.Add(aTrack.ArtistName);
				// The return value marks a track whose album name was not added before; only such
				// a track contributes AlbumSlideShow pictures below.
				bool isNewAlbum = albumBuilder.Add(aTrack.AlbumName);
				folderBuilder.Add(aTrack.FolderName);
				shortFolderBuilder.Add(aTrack.ShortFolderName);
				fileBuilder.Add(aTrack.FileName);
				shortFileBuilder.Add(aTrack.ShortFileName);

				// picture
				if((feature & DAPFeature.Picture)!=0)
				{
					IDapPictInfo pictInfo = aTrack as IDapPictInfo;
					if(pictInfo!=null)
					{
						artBuilder.Add(pictInfo.PictFileName);
					}
				}

				// slide-show
				if(isNewAlbum)
				{
					IDapTrackSlideShow trackSlide = aTrack as IDapTrackSlideShow;
					if(trackSlide!=null)
					{
						foreach(IDapPictInfo pictInfo in trackSlide.AlbumSlideShow)
						{
							artBuilder.Add(pictInfo.PictFileName);
						}
					}
				}
			}
			// Playlist names and every playlist's slide-show pictures are added for each playlist,
			// with no feature check.
			DapStringTableBuilder      playlistBuilder= new DapStringTableBuilder(false);
			foreach (IDapPlaylist aPlaylist in playlists)
			{
				playlistBuilder.Add(aPlaylist.Name);

				IDapPlaylistSlideShow playlistSlide = aPlaylist as IDapPlaylistSlideShow;
				if(playlistSlide!=null)
				{
					foreach(IDapPictInfo pictInfo in playlistSlide.SlideShow)
					{
						artBuilder.Add(pictInfo.PictFileName);
					}
				}
			}

			// Name tables are committed as UTF-16 with the name length limit; long paths are
			// UTF-16 without a limit, while the short folder and file names use Encoding.Default
			// instead.
			stblTitles     = titleBuilder.Commit(Encoding.Unicode, C_NAME_MAX_STRLEN);
			stblGenres     = genreBuilder.Commit(Encoding.Unicode, C_NAME_MAX_STRLEN);
			stblArtists    = artistBuilder.Commit(Encoding.Unicode, C_NAME_MAX_STRLEN);
			stblAlbums     = albumBuilder.Commit(Encoding.Unicode, C_NAME_MAX_STRLEN);
			stblPictFiles  = artBuilder.Commit(Encoding.Unicode);
			stblFolder     = folderBuilder.Commit(Encoding.Unicode);
			stblShortFolder= shortFolderBuilder.Commit(Encoding.Default);
			stblFileName   = fileBuilder.Commit(Encoding.Unicode);
			stblShortFileName   = shortFileBuilder.Commit(Encoding.Default);
			stblPlaylistNames = playlistBuilder.Commit(Encoding.Unicode, C_NAME_MAX_STRLEN);
		}

		/// <summary>
		/// Each list holds every sortedTracks position once, ordered by the key chain
		/// BuildSortedTracks gives it; the keys are string-table indices and track numbers, so
		/// ordering follows the indices the tables assigned.
		/// </summary>
		public List<WinDef.WORD> sortAlbum1;
		public List<WinDef.WORD> sortAlbum2;
		public List<WinDef.WORD> sortAlbum3;
		public List<WinDef.WORD> sortGenre1;
		public List<WinDef.WORD> sortGenre2;
		public List<WinDef.WORD> sortArtist1;
		public List<WinDef.WORD> sortArtist2;
		public List<WinDef.WORD> sortTitle;
		/// <summary>
		/// Fills each list with 0..n-1 and sorts it with its own comparison; the two arrays pair
		/// lists and comparisons by position, so adding a view needs an entry in both.
		/// </summary>
		protected void BuildSortedTracks()
		{
			// アルバム -> 楽曲番号 -> 楽曲名
			sortAlbum1 = new List<WinDef.WORD>();
			// アルバム -> ジャンル -> 楽曲番号 -> 楽曲名
			sortAlbum2 = new List<WinDef.WORD>();
			// アルバム -> アーチスト -> 楽曲番号 -> 楽曲名
			sortAlbum3 = new List<WinDef.WORD>();
			// ジャンル -> アルバム -> 楽曲番号 -> 楽曲名
			sortGenre1 = new List<WinDef.WORD>();
			// ジャンル -> アーチスト -> アルバム -> 楽曲番号 -> 楽曲名
			sortGenre2 = new List<WinDef.WORD>();
			// アーティスト -> アルバム -> 楽曲番号 -> 楽曲名
			sortArtist1 = new List<WinDef.WORD>();
			// アーティスト -> ジャンル -> アルバム -> 楽曲番号 -> 楽曲名
			sortArtist2 = new List<WinDef.WORD>();
			// 楽曲名
			sortTitle = new List<WinDef.WORD>();

			IList<List<WinDef.WORD>> targetTracks = new List<WinDef.WORD>[]{
				sortAlbum1, sortAlbum2, sortAlbum3,
				sortGenre1, sortGenre2,
				sortArtist1, sortArtist2,
				sortTitle	};
			IList<Comparison<WinDef.WORD>> compareProcedures = new Comparison<WinDef.WORD>[]{
				_indexComparison<WinDef.WORD>(_albumIndex, _trackNo, _titleIndex),
				_indexComparison<WinDef.WORD>(_albumIndex, _genreIndex, _trackNo, _titleIndex),
				_indexComparison<WinDef.WORD>(_albumIndex, _artistIndex, _trackNo, _titleIndex),
				_indexComparison<WinDef.WORD>(_genreIndex, _albumIndex, _trackNo, _titleIndex),
				_indexComparison<WinDef.WORD>(_genreIndex, _artistIndex, _albumIndex, _trackNo, _titleIndex),
				_indexComparison<WinDef.WORD>(_artistIndex, _albumIndex, _trackNo, _titleIndex),
				_indexComparison<WinDef.WORD>(_artistIndex, _genreIndex, _albumIndex, _trackNo, _titleIndex),
				_indexComparison<WinDef.WORD>(_titleIndex)
			};
			for (int i = 0; i < targetTracks.Count; i++)
			{
				List<WinDef.WORD> sortedTrack = targetTracks[i];
				Comparison<WinDef.WORD> compareProc = compareProcedures[i];
				// list up tracks
				for(int j =  0; j < this.sortedTracks.Count; j++)
				{
					// Positions, not tracks, are sorted, so the comparisons go through the WORD
					// overloads that look each position up in sortedTracks.
					sortedTrack.Add((WinDef.WORD)j);
				}
				// sorting
				sortedTrack.Sort(compareProc);
			}

			// done
			return;
		}

		/// <summary>
		/// Pairs each browse source list with the key levels its tables group by. The first and
		/// fourth both use sortGenre2, but the fourth groups only by genre then artist, so its
		/// artist table points at track positions instead of album groups.
		/// </summary>
		protected void BuildBrowsExtraInfo()
		{
			this.brwsExTracks = new List<WinDef.WORD>[]{
				sortGenre2,
				sortGenre1,
				sortArtist1,
				sortGenre2
			};
			this.brwsExInfo = new IList<IList<CATEGORY_INDEX_SORT_TABLE>>[]{
				buildBrowsExInfo(brwsExTracks[0], _genreIndex, _artistIndex, _albumIndex),
				buildBrowsExInfo(brwsExTracks[1], _genreIndex, _albumIndex),
				buildBrowsExInfo(brwsExTracks[2], _artistIndex, _albumIndex),
				buildBrowsExInfo(brwsExTracks[3], _genreIndex, _artistIndex)
			};
		}

		/// <summary>
		/// Creates one TRACK_INFO and one TRACK_INFO2 per sortedTracks position and fills them from
		/// optional interfaces; a track lacking an interface keeps the default written before its
		/// type check.
		/// </summary>
		protected void BuildTrackInfo()
		{
			TRACK_INFO[] trackInfo  = new TRACK_INFO[this.sortedTracks.Count];
			TRACK_INFO2[] trackInfo2= new TRACK_INFO2[this.sortedTracks.Count];
			this.trackInfo = trackInfo;
			this.trackInfo2= trackInfo2;

			for (int i = 0; i < this.sortedTracks.Count; i++)
			{
				WinDef.WORD trackIndex = (WinDef.WORD)i;
				IDapTrack track = this.sortedTracks[i];

				trackInfo[i].GenreID    = _genreIndex(trackIndex);
				trackInfo[i].ArtistID   = _artistIndex(trackIndex);
				trackInfo[i].AlbumID    = _albumIndex(trackIndex);
				// picture information
				trackInfo[i].AlbumArtID = (WinDef.WORD)0;
				if(track is IDapPictInfo)
				{
					IDapPictInfo pictInfo = (IDapPictInfo)track;
					trackInfo[i].AlbumArtID = this.stblPictFiles.GetIndex(pictInfo.PictFileName);
				}
				// chorus information
				trackInfo[i].ChorusStartTime = (WinDef.DWORD)uint.MaxValue;
				trackInfo2[i].ChorusPlayTime = (WinDef.DWORD)0;
				if(track is IDapSabiInfo)
				{
					IDapSabiInfo sabiInfo = (IDapSabiInfo)track;
					if(sabiInfo.SabiPosition!=0)
					{
						trackInfo[i].ChorusStartTime = sabiInfo.SabiPosition;
					}
					if(sabiInfo.SabiTime!=0)
					{
						trackInfo2[i].ChorusPlayTime = sabiInfo.SabiTime;
					}
				}
				// impress information
				trackInfo[i].ImpressX = (WinDef.DWORD)0x80000000;
				trackInfo[i].ImpressY = (WinDef.DWORD)0x80000000;
				if(track is IDapImpressInfo)
				{
					IDapImpressInfo impressInfo = (IDapImpressInfo)track;
					trackInfo[i].ImpressX = impressInfo.ImpressX;
					trackInfo[i].ImpressY = impressInfo.ImpressY;
				}
				
				// name and offsets
				trackInfo[i].Name         = this.stblTitles[track.TrackName];
				trackInfo[i].ShortFolder  = this.stblShortFolder[track.ShortFolderName];
				trackInfo[i].ShortFile    = this.stblShortFileName[track.ShortFileName];
				trackInfo[i].LongFolder   = this.stblFolder[track.FolderName];
				trackInfo[i].LongFile     = this.stblFileName[track.FileName];

				// volume data
				trackInfo[i].VolumeAverage = 0;
				trackInfo[i].VolumePeak    = 0;
				if( track is IDapVolumeInfo)
				{
					IDapVolumeInfo volumeInfo = (IDapVolumeInfo)track;
					trackInfo[i].VolumeAverage = (WinDef.WORD)volumeInfo.VolumeAverage;
					trackInfo[i].VolumePeak    = (WinDef.WORD)volumeInfo.VolumePeak;
				}
			}

			// done
			return;
		}

		/// <summary>
		/// Groups a sorted track list by name. Each time the name's string offset changes, the open
		/// record is emitted and a new one starts with TrackOffset = position * 2 bytes and a count
		/// of 1. Example: stbl[0] has offset 0 and the sorted names are A, A, B; the output is the
		/// empty record, then A at offset 0 with count 2, then B at offset 4 with count 1.
		/// </summary>
		protected IList<NAME_INFO> buildNameList(IList<WinDef.WORD> trackList, FunctionDelegate<WinDef.WORD, WinDef.WORD> getNameID, DapStringTable stbl, bool bBuildEmptyRecord)
		{
			List<NAME_INFO> list = new List<NAME_INFO>();
			NAME_INFO item = new NAME_INFO();
			item.TrackOffset = 0;
			item.TrackCount  = 0;
			item.Name        = stbl[0];
			item.SlideShow   = 0;
			for (int i = 0; i < trackList.Count; i++)
			{
				WinDef.WORD trackId = trackList[i];
				WinDef.WORD nameId  = getNameID(trackId);
				DAPSTR name = stbl[nameId];
				// Records are split by DAPSTR offset rather than by index, so two indices sharing
				// an offset fall into one record.
				if (item.Name.Offset != name.Offset)
				{
					// A zero-count record can only be the initial one, so this keeps the string-0
					// record in front even when no track uses that name; if the first track does
					// use it, the record simply counts that track.
					if (0 < (ushort)item.TrackCount ||  (bBuildEmptyRecord && item.Name.Offset==0)  )
					{
						list.Add(item);
					}
					item.Name = name;
					// Byte offset into trackList, not an element index.
					item.TrackOffset = (WinDef.DWORD)(i * Marshal.SizeOf(typeof(WinDef.WORD)));
					item.TrackCount  = (WinDef.WORD)1;
				}
				else
				{
					item.TrackCount = (WinDef.WORD)(item.TrackCount + 1);
				}
			}
			// Flushes the last open record; with an empty trackList only the string-0 record can
			// come out, and only when bBuildEmptyRecord allows it.
			if (0 < (ushort)item.TrackCount || (bBuildEmptyRecord && item.Name.Offset==0) )
			{
				list.Add(item);
			}
			return list;
		}

		protected IList<NAME_INFO> BuildGenreInfo()
		{
			// Genre records point into sortGenre1, so their TrackOffset values are byte offsets
			// into that list.
			return this.genreInfo = buildNameList(this.sortGenre1, this._genreIndex, this.stblGenres, true);
		}

		protected IList<NAME_INFO> BuildArtistInfo()
		{
			// Artist records point into sortArtist1 in the same way.
			return this.artistInfo = buildNameList(this.sortArtist1, this._artistIndex, this.stblArtists, true);
		}

		protected IList<NAME_INFO> BuildAlbumInfo()
		{
			// Album records point into sortAlbum1. The volume table then gets, per album string
			// index, the largest peak and the largest average among its tracks; e.g. averages 10
			// and 30 give the album 30, and an album with no tracks keeps 0.
			this.albumInfo = buildNameList(this.sortAlbum1, this._albumIndex, this.stblAlbums, true);
			// build album volume info
			{
				ALBUM_VOLUME[] list = new ALBUM_VOLUME[this.stblAlbums.Count];
				this.albumVolume = list;
				for (int i = 0; i < list.Length; i++)
				{
					list[i] = new ALBUM_VOLUME();
					list[i].VolumeAverage = (WinDef.WORD)0;
					list[i].VolumePeak = (WinDef.WORD)0;
				}
				foreach (WinDef.WORD trackIdx in sortAlbum1)
				{
					WinDef.WORD albumIdx = _albumIndex(trackIdx);
					// Needs trackInfo from BuildTrackInfo; indexing by trackIdx works because
					// trackInfo is parallel to sortedTracks.
					TRACK_INFO trackInfo = this.trackInfo[(ushort)trackIdx];
					list[(ushort)albumIdx].VolumePeak = Math.Max(list[(ushort)albumIdx].VolumePeak, trackInfo.VolumePeak);
					list[(ushort)albumIdx].VolumeAverage = Math.Max(list[(ushort)albumIdx].VolumeAverage, trackInfo.VolumeAverage);
				}
			}
			return albumInfo;
		}

		/// <summary>
		/// Emits one record per playlist in sortedPlaylists order and appends that playlist's
		/// tracks, as sortedTracks positions, to playlistAllTracks. Example: playlists of 3 and 2
		/// tracks get TrackOffset 0 and 6 bytes.
		/// </summary>
		protected IList<NAME_INFO> BuildPlaylistInfo()
		{
			Dictionary<ITrackID, int> dictTrackIDtoIndex = new Dictionary<ITrackID, int>();
			for(int i = 0; i < this.sortedTracks.Count; i++)
			{
				IDapTrack track = this.sortedTracks[i];
				// Maps each TrackID to its first position in sortedTracks; a later duplicate keeps
				// the first.
				if(!dictTrackIDtoIndex.ContainsKey(track.TrackID))
				{
					dictTrackIDtoIndex.Add(track.TrackID, i);
				}
			}

			this.playlistInfo    = new List<NAME_INFO>();
			this.playlistAllTracks = new List<WinDef.WORD>();
			foreach (IDapPlaylist aPlaylist in this.sortedPlaylists)
			{
				NAME_INFO item = new NAME_INFO();
				item.Name       = this.stblPlaylistNames[aPlaylist.Name];
				item.TrackOffset= (WinDef.DWORD)(this.playlistAllTracks.Count * Marshal.SizeOf(typeof(WinDef.WORD)));
				// TrackCount is the full Tracks count, and every listed TrackID must belong to a
				// built track, otherwise the dictionary indexer throws KeyNotFoundException.
				item.TrackCount = (WinDef.WORD)aPlaylist.Tracks.Count;
				foreach (ITrackID trackId in aPlaylist.Tracks)
				{
					this.playlistAllTracks.Add((WinDef.WORD)dictTrackIDtoIndex[trackId]);
				}
				this.playlistInfo.Add(item);
			}

			return this.playlistInfo;
		}

		/// <summary>
		/// Creates one record per picture-table string with 0xFFFF dimensions as the unfilled
		/// marker, then fills size and path from the first track that references each picture.
		/// Pictures used only by slide-shows stay unfilled here and are completed by the slide-show
		/// pass in Build.
		/// </summary>
		protected void BuildAlbumArtInfo()
		{
			ALBUMART_INFO[] albumArtInfo = new ALBUMART_INFO[this.stblPictFiles.Count];
			this.albumArtInfo = albumArtInfo;
			for (int i = 0; i < albumArtInfo.Length; i++)
			{
				albumArtInfo[i] = new ALBUMART_INFO();
				albumArtInfo[i].DataOffset = (WinDef.DWORD)0;
				albumArtInfo[i].DotX       = 0xFFFF;
				albumArtInfo[i].DotY       = 0xFFFF;
				albumArtInfo[i].FilePath   = new DAPSTR(2, 2, 0);
				albumArtInfo[i].FileSize   = 0;
			}

			Dictionary<int, int> stblID2pictID = new Dictionary<int, int>();
			// Only the keys matter; seeding key 0 means a track whose picture resolves to index 0
			// never fills record 0.
			stblID2pictID.Add(0, 0); // add empty picture.
			
			// set album art filepath info here for tracks that have.
			foreach (IDapTrack track in this.sortedTracks)
			{
				if(track is IDapPictInfo)
				{
					IDapPictInfo pict = (IDapPictInfo)track;
					int pictIdx_stbl = this.stblPictFiles.GetIndex(pict.PictFileName);

					if( !stblID2pictID.ContainsKey(pictIdx_stbl) )
					{
						albumArtInfo[pictIdx_stbl].DotX = (WinDef.WORD)pict.PictWidth;
						albumArtInfo[pictIdx_stbl].DotY = (WinDef.WORD)pict.PictHeight;
						albumArtInfo[pictIdx_stbl].FilePath = this.stblPictFiles[pictIdx_stbl];
						albumArtInfo[pictIdx_stbl].FileSize = (WinDef.DWORD)pict.PictFileSize;
						stblID2pictID.Add(pictIdx_stbl,0);
					}
				}
			}
		}

		/// <summary>
		/// Builds one table per key level over a sorted track list. Each entry covers a run of
		/// equal groups at its level, and its ChildIndex and ChildCount name the range of group
		/// numbers it spans at the next level, or the range of track positions at the last level.
		/// </summary>
		protected IList<IList<CATEGORY_INDEX_SORT_TABLE>> buildBrowsExInfo(IList<WinDef.WORD> tracks, params FunctionDelegate<WinDef.WORD, WinDef.WORD>[] getName)
		{
			// build return value
			IList<IList<CATEGORY_INDEX_SORT_TABLE>> ret = new IList<CATEGORY_INDEX_SORT_TABLE>[getName.Length];

			// gindex[pos, level] is the group number of the track at pos; the extra last column
			// holds pos itself, so the deepest level's children are track positions.
			int[,] gindex = new int[tracks.Count,getName.Length+1];

			WinDef.WORD[] crntgindex = new WinDef.WORD[getName.Length+1];
			int[] findex = new int[getName.Length+1];

			for (int i = 0; i < getName.Length; i++)
			{
				ret[i] = new List<CATEGORY_INDEX_SORT_TABLE>();
			}

			// With no tracks, each level's table is returned empty.
			if (tracks.Count < 1)
				return ret;
			
			for (int i1 = 0; i1 < getName.Length; i1++)
			{
				crntgindex[i1]= getName[i1](tracks[0]);
				findex[i1]    = 0;
				gindex[0, i1] = 0;
			}
			gindex[0, getName.Length] = 0;
			for (int ia = 1; ia < tracks.Count; ia++)
			{
				bool changed = false;
				WinDef.WORD trackid = tracks[ia];
				for(int ib = 0; ib < getName.Length; ib++)
				{
					WinDef.WORD newgindex = getName[ib](trackid);
					// Once an outer level changes, every inner level starts a new group even if
					// its own key repeats. For example, genres 1,1,2 with artists 5,6,6 give
					// artist groups 0,1,2, not 0,1,1.
					if(changed || (ushort)newgindex!=(ushort)crntgindex[ib])
					{
						findex[ib]++;
						crntgindex[ib] = newgindex;
						changed = true;
					}
					gindex[ia,ib] = findex[ib];
				}
				gindex[ia,getName.Length] = ia;
			}


			for (int i0 = 0; i0 < getName.Length; i0++)
			{
				int startindex = -1;
				int endindex = -1;
				// Scans runs of equal group numbers at level i0; endindex trails one step behind,
				// so it marks the run's last position when a change is seen.
				for (int i1 = 0; i1 < tracks.Count; i1++)
				{
					if (startindex < 0)
					{
						startindex = i1;
					}
					else if (gindex[startindex,i0] != gindex[i1,i0])
					{
						// 区切り
						WinDef.WORD id = tracks[startindex];
						CATEGORY_INDEX_SORT_TABLE item = new CATEGORY_INDEX_SORT_TABLE();
						item.ID = getName[i0](id);
						item.ChildIndex = (WinDef.WORD)gindex[startindex, i0+1];
						// Inner group numbers are consecutive, so last minus first plus one counts
						// the children. In the example, genre 1 covers artist groups 0..1 with a
						// count of 2, and genre 2 covers group 2 with a count of 1.
						item.ChildCount = (WinDef.WORD)(gindex[endindex, i0+1] - (ushort)item.ChildIndex + 1);
						// Top-level entries whose key is 0 are dropped, but their children stay in
						// the next level's table, so later ChildIndex values still count them.
						if (0 != i0 || item.ID != 0)
						{
							ret[i0].Add(item);
						}
						// 開始要素を更新
						startindex = i1;
					}
					endindex = i1;
				}
				// Emits the final run, which the loop never closes.
				if (0 <= startindex)
				{
					WinDef.WORD id = tracks[startindex];
					CATEGORY_INDEX_SORT_TABLE item = new CATEGORY_INDEX_SORT_TABLE();
					item.ID = getName[i0](id);
					item.ChildIndex = (WinDef.WORD)gindex[startindex, i0+1];
					item.ChildCount = (WinDef.WORD)(gindex[endindex, i0+1] - (ushort)item.ChildIndex + 1);
					if (0 != i0 || item.ID != 0)
					{
						ret[i0].Add(item);
					}
				}
			}

			return ret;
		}

		/// <summary>
		/// Fills the header from the built tables and the feature flags. Record counts for genres,
		/// artists, albums and pictures come from the string tables' Count, and record sizes come
		/// from Marshal.SizeOf of each record type.
		/// </summary>
		protected void BuildHead(DAPFeature feature)
		{
			this.db_header.Signature            = new WinDef.DWORD(0x4244574B);
			this.db_header.Version              = new WinDef.DWORD(0x02010000);
			this.db_header.TrackRecordCount     = (WinDef.WORD)this.sortedTracks.Count;
			this.db_header.TrackRecordSize      = (WinDef.WORD)Marshal.SizeOf(typeof(TRACK_INFO));
			this.db_header.GenreRecordCount     = (WinDef.WORD)this.stblGenres.Count;
			this.db_header.GenreRecordSize      = (WinDef.WORD)Marshal.SizeOf(typeof(NAME_INFO));
			this.db_header.ArtistRecordCount    = (WinDef.WORD)this.stblArtists.Count;
			this.db_header.ArtistRecordSize     = (WinDef.WORD)Marshal.SizeOf(typeof(NAME_INFO));
			this.db_header.AlbumRecordCount     = (WinDef.WORD)this.stblAlbums.Count;
			this.db_header.AlbumRecordSize      = (WinDef.WORD)Marshal.SizeOf(typeof(NAME_INFO));
			this.db_header.PlaylistRecordCount  = (WinDef.WORD)this.sortedPlaylists.Count;
			this.db_header.PlaylistRecordSize   = (WinDef.WORD)Marshal.SizeOf(typeof(NAME_INFO));
			this.db_header.AlbumArtRecordCount  = (WinDef.WORD)this.stblPictFiles.Count;
			this.db_header.AlbumArtRecordSize   = (WinDef.WORD)Marshal.SizeOf(typeof(ALBUMART_INFO));
			System.Version entryVersion = new System.Version(0,0,0,0);
			try
			{
				entryVersion = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
			}
			catch(Exception e)
			{
				ExceptionLog.Write(e, "DapBuilder.BuildHead.GetEntryAssemblyVersion");
			}
			this.db_header.ApplicationVersion1  = new WinDef.WORD[4]{(WinDef.WORD)entryVersion.Major, (WinDef.WORD)entryVersion.Minor, (WinDef.WORD)entryVersion.Build, (WinDef.WORD)entryVersion.Revision};
			// The second version comes from the assembly that contains DapWriter, with the same
			// logged fallback.
			System.Version assemblyVersion = new System.Version(0,0,0,0);
			try
			{
				assemblyVersion = System.Reflection.Assembly.GetAssembly(typeof(DapWriter)).GetName().Version;
			}
			catch(Exception e)
			{
				ExceptionLog.Write(e, "DapBuilder.BuildHead.GetAssemblyVertion");
			}
			this.db_header.ApplicationVersion2  = new WinDef.WORD[4]{(WinDef.WORD)assemblyVersion.Major, (WinDef.WORD)assemblyVersion.Minor, (WinDef.WORD)assemblyVersion.Build, (WinDef.WORD)assemblyVersion.Revision};
			// Each feature flag maps to a byte of 1 when set and 0 otherwise.
			if( (feature & DAPFeature.Volume)!=0)
			{
				this.db_header.NormalizeMode = (WinDef.BYTE)0x01;
			}
			else
			{
				this.db_header.NormalizeMode = (WinDef.BYTE)0x00;
			}
			if( (feature & DAPFeature.Sabi)!=0)
			{
				this.db_header.ClimaxMode        = (WinDef.BYTE)0x01;           /* MPR mode */
			}
			else
			{
				this.db_header.ClimaxMode        = (WinDef.BYTE)0x00;           /* MPR mode */
			}


			this.db_header.DataTypeFlag1         = DATATYPEFLAG1.HasShortFileName | DATATYPEFLAG1.AnalyzeMode_Victor;
			this.db_header.VoiceIndexMode        = (WinDef.BYTE)0x00;
			this.db_header.TrackRecord2Size      = (WinDef.WORD)Marshal.SizeOf(typeof(TRACK_INFO2));
			// The second playlist record size is nonzero only with the CrossfadePlaylist feature.
			if( (feature & DAPFeature.CrossfadePlaylist)!=0)
			{
				this.db_header.PlayListRecord2Size   = (WinDef.WORD)Marshal.SizeOf(typeof(PLAYLIST_INFO2));
			}
			else
			{
				this.db_header.PlayListRecord2Size   = (WinDef.WORD)0;
			}
			this.db_header.Reserved = new WinDef.BYTE[8];
			return;
		}

		/// <summary>
		/// Lays the sections out back to back after the header and TOC, assigning each pointer the
		/// running byte offset and then adding that section's size. The pointers hold only if the
		/// sections are emitted in this same order. Fixed-size sections take record size times
		/// count; string sections take the table's Size.
		/// </summary>
		protected void BuildTOCInfo()
		{
			WinDef.DWORD offset = (WinDef.DWORD)Marshal.SizeOf(typeof(DB_HEADER)) + (WinDef.DWORD)Marshal.SizeOf(typeof(DB_TOC));
			this.db_toc.TrackInfoPointer          = offset;
			// E.g. with 100 tracks, the title strings start 100 * sizeof(TRACK_INFO) bytes after
			// the track records.
			offset                               += (WinDef.DWORD)Marshal.SizeOf(typeof(TRACK_INFO)) * (WinDef.DWORD)this.sortedTracks.Count;
			this.db_toc.TrackTitlePointer         = offset;
			offset                               += (WinDef.DWORD)this.stblTitles.Size;
			this.db_toc.ShortFolderPathPointer    = offset;
			offset                               += (WinDef.DWORD)this.stblShortFolder.Size;
			this.db_toc.ShortFileNamePointer      = offset;
			offset                               += (WinDef.DWORD)this.stblShortFileName.Size;
			this.db_toc.LongFolderPathPointer     = offset;
			offset                               += (WinDef.DWORD)this.stblFolder.Size;
			this.db_toc.LongFileNamePointer       = offset;
			offset                               += (WinDef.DWORD)this.stblFileName.Size;
			this.db_toc.TrackSortAlphabetPointer  = offset;
			// The alphabetical, genre, artist and album track-index sections each hold one WORD
			// per track, since every sorted list contains each track once.
			offset                               += (WinDef.DWORD)Marshal.SizeOf(typeof(WinDef.WORD)) * (WinDef.DWORD)this.sortedTracks.Count;
			this.db_toc.GenreInfoPointer          = offset;
			offset                               += (WinDef.DWORD)Marshal.SizeOf(typeof(NAME_INFO)) * (WinDef.DWORD)this.genreInfo.Count;
			this.db_toc.GenreTitlePointer         = offset;
			offset                               += (WinDef.DWORD)this.stblGenres.Size;
			this.db_toc.GenreTrackIdPointer       = offset;
			offset                               += (WinDef.DWORD)Marshal.SizeOf(typeof(WinDef.WORD)) * (WinDef.DWORD)this.sortedTracks.Count;
			this.db_toc.GenreTrackId2Pointer      = offset;
			offset                               += (WinDef.DWORD)Marshal.SizeOf(typeof(WinDef.WORD)) * (WinDef.DWORD)this.sortedTracks.Count;
			this.db_toc.ArtistInfoPointer         = offset;
			offset                               += (WinDef.DWORD)Marshal.SizeOf(typeof(NAME_INFO)) * (WinDef.DWORD)this.artistInfo.Count;
			this.db_toc.ArtistTitlePointer        = offset;
			offset                               += (WinDef.DWORD)this.stblArtists.Size;
			this.db_toc.ArtistTrackIdPointer      = offset;
			offset                               += (WinDef.DWORD)Marshal.SizeOf(typeof(WinDef.WORD)) * (WinDef.DWORD)this.sortedTracks.Count;
			this.db_toc.ArtistTrackId2Pointer     = offset;
			offset                               += (WinDef.DWORD)Marshal.SizeOf(typeof(WinDef.WORD)) * (WinDef.DWORD)this.sortedTracks.Count;
			this.db_toc.AlbumInfoPointer          = offset;
			offset                               += (WinDef.DWORD)Marshal.SizeOf(typeof(NAME_INFO)) * (WinDef.DWORD)this.albumInfo.Count;
			this.db_toc.AlbumTitlePointer         = offset;
			offset                               += (WinDef.DWORD)this.stblAlbums.Size;
			this.db_toc.AlbumTrackIdPointer       = offset;
			offset                               += (WinDef.DWORD)Marshal.SizeOf(typeof(WinDef.WORD)) * (WinDef.DWORD)this.sortedTracks.Count;
			this.db_toc.AlbumTrackId2Pointer      = offset;
			offset                               += (WinDef.DWORD)Marshal.SizeOf(typeof(WinDef.WORD)) * (WinDef.DWORD)this.sortedTracks.Count;
			this.db_toc.AlbumTrackId3Pointer      = offset;
			offset                               += (WinDef.DWORD)Marshal.SizeOf(typeof(WinDef.WORD)) * (WinDef.DWORD)this.sortedTracks.Count;
			this.db_toc.PlaylistInfoPointer       = offset;
			offset                               += (WinDef.DWORD)Marshal.SizeOf(typeof(NAME_INFO)) * (WinDef.DWORD)this.playlistInfo.Count;
			this.db_toc.PlaylistTitlePointer      = offset;
			offset                               += (WinDef.DWORD)this.stblPlaylistNames.Size;
			this.db_toc.PlaylistTrackIdPointer    = offset;
			offset                               += (WinDef.DWORD)Marshal.SizeOf(typeof(WinDef.WORD)) * (WinDef.DWORD)this.playlistAllTracks.Count;
			this.db_toc.AlbumArtInfoPointer       = offset;
			offset                               += (WinDef.DWORD)Marshal.SizeOf(typeof(ALBUMART_INFO)) * (WinDef.DWORD)this.stblPictFiles.Count;
			this.db_toc.AlbumArtPathPointer       = offset;
			offset                               += (WinDef.DWORD)this.stblPictFiles.Size;
			this.db_toc.AlbumVolumePointer        = offset;
			offset                               += (WinDef.DWORD)Marshal.SizeOf(typeof(ALBUM_VOLUME)) * (WinDef.DWORD)this.stblAlbums.Count;
			this.db_toc.TrackInfoPointer2         = offset;
			offset                               += (WinDef.DWORD)Marshal.SizeOf(typeof(TRACK_INFO2)) * (WinDef.DWORD)this.sortedTracks.Count;
			this.db_toc.ExtendBrowsToc            = offset;
			offset                               += (WinDef.DWORD)Marshal.SizeOf(typeof(EXTEND_BROWS_TOC));
			// Voice index, second playlist records and crossfade paths get no space and a zero
			// pointer.
			this.db_toc.VoiceIndexTocPointer      = new WinDef.DWORD(0);
			this.db_toc.PlaylistInfoPointer2      = new WinDef.DWORD(0);
			this.db_toc.CrossfadePathPointer      = new WinDef.DWORD(0);
			this.db_toc.Reserved                  = new WinDef.BYTE[4];

			// The browse tables follow the EXTEND_BROWS_TOC block; each takes entry size times its
			// entry count from brwsExInfo.
			this.extendBrowsToc.OwnSize = (WinDef.WORD)Marshal.SizeOf(typeof(EXTEND_BROWS_TOC));
			this.extendBrowsToc.Padding = (WinDef.WORD)0;
			int bufSize;
			uint count;
			// Sort1GenreIdTable
			bufSize = Marshal.SizeOf(typeof(CATEGORY_INDEX_SORT_TABLE));
			count   = (uint)this.brwsExInfo[0][0].Count;
			this.extendBrowsToc.Sort1GenreIdTable_Pointer = offset;
			this.extendBrowsToc.Sort1GenreIdTable_Size    = (WinDef.WORD)bufSize;
			this.extendBrowsToc.Sort1GenreIdTable_Count   = (WinDef.WORD)count;
			offset = offset + (WinDef.DWORD)bufSize * (WinDef.DWORD)count;
			// Sort1ArtistIdTable
			bufSize = Marshal.SizeOf(typeof(CATEGORY_INDEX_SORT_TABLE));
			count   = (uint)this.brwsExInfo[0][1].Count;
			this.extendBrowsToc.Sort1ArtistIdTable_Pointer = offset;
			this.extendBrowsToc.Sort1ArtistIdTable_Size    = (WinDef.WORD)bufSize;
			this.extendBrowsToc.Sort1ArtistIdTable_Count   = (WinDef.WORD)count;
			offset = offset + (WinDef.DWORD)bufSize * (WinDef.DWORD)count;
			// Sort1AlbumIdTable
			bufSize = Marshal.SizeOf(typeof(CATEGORY_INDEX_SORT_TABLE));
			count   = (uint)this.brwsExInfo[0][2].Count;
			this.extendBrowsToc.Sort1AlbumIdTable_Pointer = offset;
			this.extendBrowsToc.Sort1AlbumIdTable_Size    = (WinDef.WORD)bufSize;
			this.extendBrowsToc.Sort1AlbumIdTable_Count   = (WinDef.WORD)count;
			offset = offset + (WinDef.DWORD)bufSize * (WinDef.DWORD)count;
			// Sort1TrackIdTable
			this.extendBrowsToc.Sort1TrackIdTable_Pointer = this.db_toc.GenreTrackId2Pointer;
			this.extendBrowsToc.Sort1TrackIdTable_Size    = (WinDef.WORD)Marshal.SizeOf(typeof(WinDef.WORD));
			this.extendBrowsToc.Sort1TrackIdTable_Count   = (WinDef.WORD)this.db_header.TrackRecordCount;
			// Sort2GenreIdTable
			bufSize = Marshal.SizeOf(typeof(CATEGORY_INDEX_SORT_TABLE));
			count   = (uint)this.brwsExInfo[1][0].Count;
			this.extendBrowsToc.Sort2GenreIdTable_Pointer = offset;
			this.extendBrowsToc.Sort2GenreIdTable_Size    = (WinDef.WORD)bufSize;
			this.extendBrowsToc.Sort2GenreIdTable_Count   = (WinDef.WORD)count;
			offset = offset + (WinDef.DWORD)bufSize * (WinDef.DWORD)count;
			// Sort2AlbumIdTable
			bufSize = Marshal.SizeOf(typeof(CATEGORY_INDEX_SORT_TABLE));
			count   = (uint)this.brwsExInfo[1][1].Count;
			this.extendBrowsToc.Sort2AlbumIdTable_Pointer = offset;
			this.extendBrowsToc.Sort2AlbumIdTable_Size    = (WinDef.WORD)bufSize;
			this.extendBrowsToc.Sort2AlbumIdTable_Count   = (WinDef.WORD)count;
			offset = offset + (WinDef.DWORD)bufSize * (WinDef.DWORD)count;
			// Sort2TrackIdTable
			this.extendBrowsToc.Sort2TrackIdTable_Pointer = this.db_toc.GenreTrackIdPointer;
			this.extendBrowsToc.Sort2TrackIdTable_Size    = (WinDef.WORD)Marshal.SizeOf(typeof(WinDef.WORD));
			this.extendBrowsToc.Sort2TrackIdTable_Count   = (WinDef.WORD)this.db_header.TrackRecordCount;
			// Sort3ArtistIdTable
			bufSize = Marshal.SizeOf(typeof(CATEGORY_INDEX_SORT_TABLE));
			count   = (uint)this.brwsExInfo[2][0].Count;
			this.extendBrowsToc.Sort3ArtistIdTable_Pointer = offset;
			this.extendBrowsToc.Sort3ArtistIdTable_Size    = (WinDef.WORD)bufSize;
			this.extendBrowsToc.Sort3ArtistIdTable_Count   = (WinDef.WORD)count;
			offset = offset + (WinDef.DWORD)bufSize * (WinDef.DWORD)count;
			// Sort3AlbumIdTable
			bufSize = Marshal.SizeOf(typeof(CATEGORY_INDEX_SORT_TABLE));
			count   = (uint)this.brwsExInfo[2][1].Count;
			this.extendBrowsToc.Sort3AlbumIdTable_Pointer = offset;
			this.extendBrowsToc.Sort3AlbumIdTable_Size    = (WinDef.WORD)bufSize;
			this.extendBrowsToc.Sort3AlbumIdTable_Count   = (WinDef.WORD)count;
			offset = offset + (WinDef.DWORD)bufSize * (WinDef.DWORD)count;
			// Sort3TrackIdTable
			this.extendBrowsToc.Sort3TrackIdTable_Pointer = this.db_toc.ArtistTrackIdPointer;
			this.extendBrowsToc.Sort3TrackIdTable_Size    = (WinDef.WORD)Marshal.SizeOf(typeof(WinDef.WORD));
			this.extendBrowsToc.Sort3TrackIdTable_Count   = (WinDef.WORD)this.db_header.TrackRecordCount;
			// Sort4GenreIdTable
			this.extendBrowsToc.Sort4GenreIdTable_Pointer = this.extendBrowsToc.Sort1GenreIdTable_Pointer;
			this.extendBrowsToc.Sort4GenreIdTable_Size    = this.extendBrowsToc.Sort1GenreIdTable_Size;
			this.extendBrowsToc.Sort4GenreIdTable_Count   = this.extendBrowsToc.Sort1GenreIdTable_Count;
			// Sor4tArtistIdTable
			bufSize = Marshal.SizeOf(typeof(CATEGORY_INDEX_SORT_TABLE));
			count   = (uint)this.brwsExInfo[3][1].Count;
			this.extendBrowsToc.Sort4ArtistIdTable_Pointer = offset;
			this.extendBrowsToc.Sort4ArtistIdTable_Size    = (WinDef.WORD)bufSize;
			this.extendBrowsToc.Sort4ArtistIdTable_Count   = (WinDef.WORD)count;
			offset = offset + (WinDef.DWORD)bufSize * (WinDef.DWORD)count;
			// Sor4tTrackIdTable
			this.extendBrowsToc.Sort4TrackIdTable_Pointer = this.extendBrowsToc.Sort1TrackIdTable_Pointer;
			this.extendBrowsToc.Sort4TrackIdTable_Size    = this.extendBrowsToc.Sort1TrackIdTable_Size;
			this.extendBrowsToc.Sort4TrackIdTable_Count   = this.extendBrowsToc.Sort1TrackIdTable_Count;
			// ExtensiblePlaylistToc
			this.extendBrowsToc.ExtensiblePlaylist_Pointer = (WinDef.DWORD)0;
			this.extendBrowsToc.ExtensiblePlaylist_Size = (WinDef.WORD)DapExtensiblePlaylist.HeaderSize;
			this.extendBrowsToc.ExtensiblePlaylist_Count = (WinDef.WORD)0;
			if (0 < this.ExPlaylists.Count)
			{
				this.extendBrowsToc.ExtensiblePlaylist_Pointer = offset;
				this.extendBrowsToc.ExtensiblePlaylist_Count   = (WinDef.WORD)this.ExPlaylists.Count;
				// A block of fixed-size headers, one per playlist, comes first, followed by each
				// playlist's data. The final offset is the end of the whole image but is not
				// stored.
				offset = offset + DapExtensiblePlaylist.HeaderSize * (WinDef.DWORD)this.ExPlaylists.Count;
				foreach (DapExtensiblePlaylist playlist in this.ExPlaylists)
				{
					offset = offset + playlist.GetDataSize();
				}
			}
			
			// done
			return;
		}

		/// <summary>
		/// Key extractors: each returns the track's index in the matching string table, except
		/// _trackNo, which casts AlbumTrack to ushort.
		/// </summary>
		private WinDef.WORD _genreIndex(IDapTrack track)    { return this.stblGenres.GetIndex(track.GenreName); }
		private WinDef.WORD _artistIndex(IDapTrack track)   { return this.stblArtists.GetIndex(track.ArtistName); }
		private WinDef.WORD _albumIndex(IDapTrack track)    { return this.stblAlbums.GetIndex(track.AlbumName); }
		private WinDef.WORD _trackNo(IDapTrack track)       { return (WinDef.WORD)(ushort)track.AlbumTrack; }
		private WinDef.WORD _titleIndex(IDapTrack track)    { return this.stblTitles.GetIndex(track.TrackName); }
		private WinDef.WORD _playlistIndex(IDapPlaylist playlist)    { return this.stblPlaylistNames.GetIndex(playlist.Name); }

		/// <summary>
		/// Overloads that take a sortedTracks position, used when sorting and grouping lists of
		/// positions.
		/// </summary>
		private WinDef.WORD _genreIndex(WinDef.WORD trackIndex)    { return this._genreIndex(this.sortedTracks[(ushort)trackIndex]); }
		private WinDef.WORD _artistIndex(WinDef.WORD trackIndex)   { return this._artistIndex(this.sortedTracks[(ushort)trackIndex]); }
		private WinDef.WORD _albumIndex(WinDef.WORD trackIndex)    { return this._albumIndex(this.sortedTracks[(ushort)trackIndex]); }
		private WinDef.WORD _trackNo(WinDef.WORD trackIndex)       { return this._trackNo(this.sortedTracks[(ushort)trackIndex]); }
		private WinDef.WORD _titleIndex(WinDef.WORD trackIndex)    { return this._titleIndex(this.sortedTracks[(ushort)trackIndex]); }

		/// <summary>
		/// Builds a lexicographic comparison in which the first key that differs decides. Keys are
		/// widened from ushort before subtracting, so the difference stays within -65535..65535;
		/// e.g. album keys 3 and 3 tie, then track numbers 2 and 7 give -5, so a sorts first.
		/// </summary>
		private static Comparison<T> _indexComparison<T>(params FunctionDelegate<WinDef.WORD, T>[] funcs)
		{
			return delegate(T a, T b)
			{
				foreach (FunctionDelegate<WinDef.WORD, T> f in funcs)
				{
					int ret = (ushort)f(a) - (ushort)f(b);
					if (ret != 0)
					{
						return ret;
					}
				}
				return 0;
			};
		}
	}
}
