/*
 * Holds a flag mask and a language string given at construction and exposes both read-only;
 * nothing here interprets either value.
 */
namespace Zalnodor.DataManager
{
    public class LookupSongSettingInfo
    {
        uint _flags;
        string _language;

        public LookupSongSettingInfo(uint maskFlag, string language)
        {
            _flags = maskFlag;
            _language = language;
        }

        public uint MaskFlag
        {
            get { return _flags; }
        }

        public string Language
        {
            get { return _language; }
        }
    }
}
