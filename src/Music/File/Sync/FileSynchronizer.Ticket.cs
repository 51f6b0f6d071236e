namespace Zalnodor.Music.File.Sync
{
	public partial class FileSynchronizer
	{
		/// <summary>
		/// SyncDelete から SyncCopy へ渡す申し送りデータ
		/// </summary>
		public interface ISyncCopyTicket
		{
		}
	}
}
