/*
 * Event data naming one playlist by target ID and playlist name, plus a settable IsStaticPlaylist
 * flag. The flag starts false and changes only when something assigns it after construction.
 */
using System;

namespace Zalnodor
{
    public class StaticPlaylistTypeEventArgs : EventArgs
    {
        private uint _targetId;
        private bool _isStaticPlaylist;
        private string _playlistName = String.Empty;

        /// <summary>
        /// The parameters share the fields' names, so the this. qualifier is what assigns the
        /// fields.
        /// </summary>
        public StaticPlaylistTypeEventArgs(uint _targetId, string _playlistName)
            : base()
        {
            this._targetId = _targetId;
            this._playlistName = _playlistName;
        }

        /// <summary>
        /// 対象TargetID
        /// </summary>
        public uint TargetID { get { return _targetId; } }

        /// <summary>
        /// 対象Playlist name
        /// </summary>
        public string PlaylistName { get { return _playlistName; } }

        public bool IsStaticPlaylist
        {
            get
            {
                return this._isStaticPlaylist;
            }
            set
            {
                this._isStaticPlaylist = value;
            }
        }
    }
}
