/*
 * Wraps a song id string as a track key whose equality and hash ignore case under the invariant
 * culture, so "AB12" and "ab12" name the same track when used as dictionary keys.
 */
using System;
using Zalnodor.Music.Database.DAP.DapBuilder;

namespace Zalnodor.Music.Database.DAP
{
	public class DAPTrackID : TrackIDImpl<string>, IComparable<ITrackID>
	{
		public DAPTrackID( string songID) : base( songID)
		{}

		public string SongID { get { return (string)(TrackIDImpl<string>)this; } }

		#region Object メンバ
		public override bool Equals(object obj)
		{
			DAPTrackID id = obj as DAPTrackID;
			if (id != null)
			{
				return  0 == StringComparer.InvariantCultureIgnoreCase.Compare( SongID, id.SongID);
			}
			else
			{
				return false;
			}
		}

		public override int GetHashCode()
		{
			// Uses the same comparer as Equals, so ids that compare equal always share one hash.
			return StringComparer.InvariantCultureIgnoreCase.GetHashCode( SongID);
		}

		public override string ToString()
		{
			return SongID;
		}
		#endregion
	}
}
