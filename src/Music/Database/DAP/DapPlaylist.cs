/*
 * Named playlist record: an ordered list of track ids, an id string, a song summary and slideshow
 * pictures. None of the constructors leaves a list or the summary null.
 */
using System.Collections.Generic;
using Zalnodor.Music.Database.DAP.DapBuilder;

namespace Zalnodor.Music.Database.DAP
{
	public class DapPlaylist : IDapPlaylist, IDapPlaylistSlideShow
	{
		public DapPlaylist() : this( string.Empty) {}

		public DapPlaylist( string name)
		{
			Name = name;
			Tracks = new List<ITrackID>();
			Summary = new SongSummary();
			PlaylistID = string.Empty;
			SlideShow = new List<IDapPictInfo>();
		}

		public DapPlaylist(DapPlaylist src)
		{
			Name = src.Name;
			// The copy gets new lists and a new summary, so adding or removing entries leaves src
			// untouched, but the ITrackID and picture objects inside stay shared.
			Tracks = new List<ITrackID>( src.Tracks);
			Summary = new SongSummary( src.Summary);
			PlaylistID = src.PlaylistID;
			SlideShow = new List<IDapPictInfo>( src.SlideShow);
		}

		public string Name { get; set; }

		public IList<ITrackID> Tracks { get; set; }

		public string PlaylistID { get; set; }

		public SongSummary Summary { get; set; }

		public IList<IDapPictInfo> SlideShow { get; internal set; }
	}
}
