/*
 * Describes WMA encoding quality choices as display text plus a bitrate in kbps. WmaEncoder builds
 * the fixed list of standard choices from labels the caller supplies.
 */
using System.Collections.Generic;

namespace Zalnodor.Music.File
{
    /// <summary>
    /// WMA エンコードの品質 (表示名とビットレート kbps)
    /// </summary>
    public class WmaProfileInfo
    {
        private readonly string _displayText;
        private readonly int _bitrate;

        public WmaProfileInfo(string displayText, int bitrate)
        {
            _displayText = displayText;
            _bitrate = bitrate;
        }

        public string DisplayText
        {
            get { return _displayText; }
        }

        public int Bitrate
        {
            get { return _bitrate; }
        }
    }

    /// <summary>
    /// クロスフェード用 WMA エンコーダ
    /// </summary>
    public class WmaEncoder
    {
        /// <summary>
        /// 標準のプロファイル (Windows Media Audio 7 の 128/96/64 kbps) を表示名付きで返します。
        /// </summary>
        public IList<WmaProfileInfo> GetStandardWmaProfileInfo(string label128, string label96, string label64)
        {
            // Order is 128, 96, 64, each paired with the matching label argument. The result is an
            // array, so Add or Remove on the returned list throws.
            return new WmaProfileInfo[]
            {
                new WmaProfileInfo(label128, 128),
                new WmaProfileInfo(label96, 96),
                new WmaProfileInfo(label64, 64)
            };
        }
    }
}
