/*
 * Running totals for a set of songs (count, duration and file size) that start at zero; the copy
 * constructor and Clear let a playlist keep its own totals.
 */
namespace Zalnodor.Music.Database.DAP
{
	public class SongSummary
	{
		public SongSummary()
		{
			Songs = 0;
			Duration = 0;
			FileSize = 0;
		}

		public SongSummary( SongSummary src)
		{
			Songs	 = src.Songs;
			Duration = src.Duration;
			FileSize = src.FileSize;
		}

		public void Clear()
		{
			Songs = 0;
			Duration = 0;
			FileSize = 0;
		}

		public long Songs { get; set; }

		public long Duration { get; set; }

		public long FileSize { get; set; }
	}
}
