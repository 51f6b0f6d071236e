/*
 * Holds one song's catalog record for the DAP database and exposes it through several builder
 * interfaces: identity and names, two impression values, a highlight position and time, a picture
 * and a slideshow list. The constructor sets every string to empty text and every list to an empty
 * list, so a fresh instance has no null members.
 */
using System.Collections.Generic;
using Zalnodor.Music.Database.DAP.DapBuilder;

namespace Zalnodor.Music.Database.DAP
{
	public class DAPSongTrack : IDapTrack,
				IDapPictInfo,
				IDapSabiInfo,
				IDapImpressInfo,
				IDapTrackSlideShow
	{

		public DAPSongTrack()
		{
			// Starts with an id wrapping empty text; DAPTrackID ignores case when comparing, so
			// all fresh tracks compare equal until an id is assigned.
			TrackID = new DAPTrackID( string.Empty);

			TrackName		= string.Empty;
			GenreName		= string.Empty;
			ArtistName		= string.Empty;
			AlbumName		= string.Empty;
			AlbumTrack		= 0;
			FolderName		= string.Empty;
			FileName		= string.Empty;
			ShortFolderName = string.Empty;
			ShortFileName	= string.Empty;

			ImpressX = 0x80000000;
			ImpressY = 0x80000000;

			SabiPosition	= 0xFFFFFFFF;
			SabiTime		= 0x00000000;

			PictFileName	= string.Empty;
			PictWidth		= 0;
			PictHeight		= 0;
			PictFileSize    = 0;

			Duration		= 0;
			FileSize		= 0;

			AlbumSlideShow = new List<IDapPictInfo>();
		}


		#region IDapCommonTrack メンバ
		public DAPTrackID TrackID { get; set; }

		/// <summary>
		/// Explicit implementation: code holding an IDapTrack gets the same DAPTrackID object, seen
		/// only as a read-only ITrackID.
		/// </summary>
		ITrackID IDapTrack.TrackID { get { return TrackID; } }

		public string TrackName { get; set; }

		public string GenreName { get; set; }

		public string ArtistName { get; set; }

		public string AlbumName { get; set; }

		public int AlbumTrack { get; set; }

		public string FolderName { get; set; }

		public string FileName { get; set; }

		public string ShortFolderName { get; set; }

		public string ShortFileName { get; set; }

		#endregion

		#region IDapImpressTrack メンバ
		public uint ImpressX { get; set; }

		public uint ImpressY { get; set; }
		#endregion

		#region IDapSabiTrack メンバ
		public uint SabiPosition { get; set; }

		public uint SabiTime { get; set; }

		#endregion

		#region IDapPictInfo メンバ

		public string PictFileName { get; set; }

		public int PictWidth { get; set; }

		public int PictHeight { get; set; }
		#endregion

		#region IDapTrackSlideShow メンバ
		/// <summary>
		/// A separate list from AlbumSlideShow, filled by its own initializer rather than by the
		/// constructor.
		/// </summary>
		internal IList<string> AlbumSlideshowPicts = new List<string>();

		public IList<IDapPictInfo> AlbumSlideShow { get; internal set; }
		#endregion
		public long Duration { get; set; }

		public long FileSize { get; set; }

		public int PictFileSize { get; set; }
	}
}
