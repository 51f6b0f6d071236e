/*
 * Looks up, by model type, a checker that decides whether a path is a playable song or video for
 * that model. The indexer ignores its key and returns one shared ExtensionChecker. That checker
 * answers both questions with SongFinder's extension tests, so every model gets the same answer.
 */
using Zalnodor.Music.File;

namespace Zalnodor.Music.Types
{
    /// <summary>
    /// 機種が再生できるファイルかを判定する
    /// </summary>
    public interface IAvailableChecker
    {
        bool CheckSong(string path);
        bool CheckMovie(string path);
    }

    /// <summary>
    /// 機種種別 (ModelType, 例 "11JJN") ごとの判定。拡張子で判定し、どの機種も SongFinder の表を使う。
    /// </summary>
    public class AvailableMap
    {
        /// <summary>
        /// One shared instance. Lookups through it always return the same checker object.
        /// </summary>
        public static readonly AvailableMap Default = new AvailableMap();

        private readonly IAvailableChecker _checker = new ExtensionChecker();

        public IAvailableChecker this[string modelType]
        {
            get { return _checker; }
        }

        private class ExtensionChecker : IAvailableChecker
        {
            public bool CheckSong(string path)
            {
                return SongFinder.isSongFile(path);
            }

            public bool CheckMovie(string path)
            {
                return SongFinder.isVideoFile(path);
            }
        }
    }
}
