/*
 * Defines the event arguments and delegates that let a property screen or a smart-playlist screen
 * ask for autocomplete candidates. The requester fixes what it wants in the constructor, raises
 * the event and then reads AutoCompleteDataList. That list starts null and stays null unless a
 * handler assigns it, so a requester has to treat null as no candidates supplied.
 */
using System;
using System.Collections.Generic;
using Zalnodor.Music.Database;

namespace Zalnodor
{
    /// <summary>
    /// 入力補完の候補の種類
    /// </summary>
    public enum AutoCompleteDataType
    {
        /// <summary>
        /// None comes first, so it is the enum's default value 0.
        /// </summary>
        None,
        SongName,
        AritstName,
        AlbumName,
        GenreName,
        TrackNo,
        Year,
        Publisher,
        WritterName,
        ComposerName,
        ArtistAndComposer
    }

    /// <summary>
    /// プロパティ画面が入力補完の候補を求めるときの引数
    /// </summary>
    public class PropertyAutoCompleteDataRequestArgs : EventArgs
    {
        /// <summary>
        /// Fixed at construction; a handler reads it to choose which candidates to supply.
        /// </summary>
        private readonly AutoCompleteDataType _type;

        public PropertyAutoCompleteDataRequestArgs(AutoCompleteDataType type)
        {
            _type = type;
        }

        public AutoCompleteDataType AutoCompleteDataType
        {
            get { return _type; }
        }

        /// <summary>候補 (受け取った側が入れる)</summary>
        public List<string> AutoCompleteDataList { get; set; }
    }

    public delegate void PropertyAutoCompleteDataRequestEventHandler(object sender, PropertyAutoCompleteDataRequestArgs e);

    /// <summary>
    /// スマートプレイリスト画面が条件の値の入力補完の候補を求めるときの引数
    /// </summary>
    public class SmartPlaylistAutoCompleteDataRequestEventArgs : EventArgs
    {
        /// <summary>
        /// Follows the same pattern as the property-screen arguments: the target is fixed here, and
        /// AutoCompleteDataList stays null until a handler assigns it.
        /// </summary>
        private readonly SmartPlaylistTarget _target;

        public SmartPlaylistAutoCompleteDataRequestEventArgs(SmartPlaylistTarget target)
        {
            _target = target;
        }

        public SmartPlaylistTarget SmartPlaylistTarget
        {
            get { return _target; }
        }

        /// <summary>候補 (受け取った側が入れる)</summary>
        public List<string> AutoCompleteDataList { get; set; }
    }

    public delegate void SmartPlaylistAutoCompleteDataRequestEventHandler(object sender, SmartPlaylistAutoCompleteDataRequestEventArgs e);
}
