/*
 * Plain holder for a picture's file name, file size, width and height, the values IDapPictInfo
 * exposes for artwork and slideshows.
 */
using Zalnodor.Music.Database.DAP.DapBuilder;

namespace Zalnodor.Music.Database.DAP
{
	public class DapPictInfo : IDapPictInfo
	{
		public string PictFileName { get; set; }

		/// <summary>
		/// PictFileSize
		/// </summary>
		public int PictFileSize { get; set; }

		public int PictWidth { get; set; }

		/// <summary>
		/// 高さ
		/// </summary>
		public int PictHeight { get; set; }
	}
}
