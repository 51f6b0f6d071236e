/*
 * Reads the lookup setting's mask once, at construction, and answers for each tag whether a lookup
 * result should replace it by testing that tag's single bit.
 */
using Zalnodor.DataManager;

namespace Zalnodor.Lasso
{
    /// <summary>
    /// 楽曲検索の結果で置き換えるタグを、楽曲検索の設定(LookupSongSettingInfo.MaskFlag)から判定する
    /// </summary>
    public class LassoPropertyReplaceSettingsChecker
    {
        /// <summary>
        /// Each tag owns one distinct bit, so a mask combines them with OR. For example, 0x05 means
        /// the song name and album name are replaced, and nothing else is.
        /// </summary>
        public const uint SongName = 0x01;
        public const uint ArtistName = 0x02;
        public const uint AlbumName = 0x04;
        public const uint GenreName = 0x08;
        public const uint AlbumTrack = 0x10;
        public const uint Year = 0x20;
        public const uint Publisher = 0x40;
        public const uint ComposerName = 0x80;

        /// <summary>
        /// Set only in the constructor, so a setting saved afterwards is not seen by an instance
        /// that already exists.
        /// </summary>
        private readonly uint _mask;

        public LassoPropertyReplaceSettingsChecker()
        {
            _mask = new UserSettingAccesser().LoadLookupSongSettingInfo().MaskFlag;
        }

        /// <summary>
        /// A property is true when its bit is set, whatever the other bits are. A mask of 0 makes
        /// every property false.
        /// </summary>
        public bool IsReplaceSongName { get { return (_mask & SongName) != 0; } }
        public bool IsReplaceArtistName { get { return (_mask & ArtistName) != 0; } }
        public bool IsReplaceAlbumName { get { return (_mask & AlbumName) != 0; } }
        public bool IsReplaceGenreName { get { return (_mask & GenreName) != 0; } }
        public bool IsReplaceAlbumTrack { get { return (_mask & AlbumTrack) != 0; } }
        public bool IsReplaceYear { get { return (_mask & Year) != 0; } }
        public bool IsReplacePublisher { get { return (_mask & Publisher) != 0; } }
        public bool IsReplaceComposerName { get { return (_mask & ComposerName) != 0; } }
    }
}
