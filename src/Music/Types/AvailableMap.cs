using System;
using System.IO;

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
    /// 機種種別 (ModelType, 例 "11JJN") ごとの判定。拡張子で判定し、どの機種も同じ表を使う。
    /// </summary>
    public class AvailableMap
    {
        public static readonly AvailableMap Default = new AvailableMap();

        private readonly IAvailableChecker _checker = new ExtensionChecker();

        public IAvailableChecker this[string modelType]
        {
            get { return _checker; }
        }

        private class ExtensionChecker : IAvailableChecker
        {
            private static readonly string[] SONGS = { ".mp3", ".wma", ".wav", ".m4a", ".flac", ".fla" };
            private static readonly string[] MOVIES = { ".mp4", ".wmv", ".avi" };

            public bool CheckSong(string path)
            {
                return Array.IndexOf(SONGS, Path.GetExtension(path).ToLower()) >= 0;
            }

            public bool CheckMovie(string path)
            {
                return Array.IndexOf(MOVIES, Path.GetExtension(path).ToLower()) >= 0;
            }
        }
    }
}
