using System;

namespace Zalnodor.Controls
{
    /// <summary>
    /// 楽曲一覧の表示モード
    /// </summary>
    public enum DISPLAY_MODE
    {
        LIBRARY_ALLSONGS,
        LIBRARY_PLAYLIST,
        TARGET_ALLSONGS,
        TARGET_PLAYLIST,
        LIBRARY_ALLVIDEOS,
        TARGET_ALLVIDEOS,
    }

    /// <summary>
    /// MusicSommelier 解析状態（_SOM_STAT 列の値）
    /// </summary>
    public enum AnalzeStatus
    {
        NotYet = 0,
        Analyzed = 1,
        Failure = 2,
        Analyzing = 3,
    }

    /// <summary>
    /// 解析中の楽曲と進捗率
    /// </summary>
    public struct AnalyzingSongInfo
    {
        public string SongId;
        public int Percent;
    }

    /// <summary>
    /// ドラッグする楽曲の行番号とソングＩＤ。行番号順に並べる。
    /// </summary>
    public class DragSongInfo : IComparable<DragSongInfo>
    {
        private int _rowIndex;
        private string _songId;

        public DragSongInfo(int rowIndex, string songId)
        {
            _rowIndex = rowIndex;
            _songId = songId;
        }

        public int RowIndex
        {
            get { return _rowIndex; }
        }

        public string SongId
        {
            get { return _songId; }
        }

        public int CompareTo(DragSongInfo other)
        {
            return _rowIndex.CompareTo(other._rowIndex);
        }
    }
}
