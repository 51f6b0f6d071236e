/*
 * Carries the artist or album names being dragged or copied, together with the target ID and
 * playlist name they came from. The source is fixed at construction, while the two name arrays are
 * set afterwards.
 */
using System;

namespace Zalnodor.Common
{
    /// <summary>
    /// ドラッグ・コピーされるアーティスト名またはアルバム名と、その元のターゲット・プレイリスト
    /// </summary>
    [Serializable]
    public class DragDropDataArtistAlbum
    {
        private readonly uint _targetId;
        private readonly string _playlistName;

        public DragDropDataArtistAlbum(uint targetId, string playlistName)
        {
            _targetId = targetId;
            _playlistName = playlistName;
        }

        public uint TaregetID
        {
            get { return _targetId; }
        }

        public string PlaylistName
        {
            get { return _playlistName; }
        }

        /// <summary>
        /// Both arrays start null and are set independently, so a reader can find either one null.
        /// </summary>
        public string[] ArtistName { get; set; }

        public string[] AlbumName { get; set; }
    }
}
