/*
 * Records, per song key, why a song could not be written to a target; UnsupportedFileFormat is the
 * only reason defined. The copy constructor copies all current entries.
 */
using System.Collections.Generic;

namespace Zalnodor.Music.Types
{
    /// <summary>
    /// ターゲットに書き出せなかった理由
    /// </summary>
    public enum UnsuportedReason
    {
        UnsupportedFileFormat
    }

    /// <summary>
    /// 書き出せなかった曲 (SONG_ID → 理由)
    /// </summary>
    public interface IUnSusuportedSongs : IDictionary<string, UnsuportedReason>
    {
    }

    /// <summary>
    /// The copy constructor copies entries through Dictionary's own constructor, so later changes
    /// to the source do not show in the copy. Passing null makes the base constructor throw.
    /// </summary>
    public class UnSusuportedSongs : Dictionary<string, UnsuportedReason>, IUnSusuportedSongs
    {
        public UnSusuportedSongs()
        { }

        /// <summary>
        /// 写しを作ります (同期が次に始まっても内容が変わらない)。
        /// </summary>
        public UnSusuportedSongs(IUnSusuportedSongs songs)
            : base(songs)
        { }
    }
}
