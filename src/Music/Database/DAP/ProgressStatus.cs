/*
 * Passes sync progress from a worker that posts its phase, item position, file and free space to a
 * reader that polls them; every access goes through one lock, so the five values are read and
 * written together.
 */
using Zalnodor.Utility;

namespace Zalnodor.Music.Database.DAP
{
	/// <summary>
	/// ProgressStatus
	/// </summary>
	public class ProgressStatus
	{
		public void Clear()
		{
			// Index -1 and free space -1 mean nothing is known yet, matching the field
			// initializers.
			UpdateProgress( Phase.None, -1, 0, string.Empty);
			UpdateFreeSpace( -1);
		}

		public void UpdateProgress( Phase phase, int index, int count, string file)
		{
			lock( oLock)
			{
				this.phase = phase;
				this.index = index;
				this.count = count;
				this.file = file;
			}
		}


		public void UpdateFreeSpace( long freeSpace)
		{
			lock( oLock)
			{
				this.freeSpace = freeSpace;
			}
		}


		public long GetFreeSpace()
		{
			lock( oLock)
			{
				return this.freeSpace;
			}
		}

		public bool GetProgress(ref Phase pPhase, ref int pIndex, ref int pCount, ref string pFileName, ref long pFreeSpace)
		{
			lock( oLock)
			{
				// Reports changes only: the caller passes its last seen values and gets true plus
				// fresh values when any differ, otherwise false with its values unchanged.
				if( pPhase != phase || pIndex != index
					|| pCount != count || pFileName != file || pFreeSpace != freeSpace)
				{
					pPhase = phase;
					pIndex = index;
					pCount = count;
					pFileName = file;
					pFreeSpace = freeSpace;
					return true;
				}

				return false;
			}
		}


		public enum Phase
		{
			None,
			ReadDatabase,
			DeleteFiles,
			CopySongFile,
			CreateAlbumArt,
			CreateDatabase
		}

		private object oLock = new object();

		private Phase phase = Phase.None;

		private int index = -1;

		private int count = 0;

		private string file = string.Empty;

		private long freeSpace = -1;

		/// <summary>
		/// デリゲート
		/// </summary>
		public SubDelegate CheckCancel = delegate(){};
	}
}
