/*
 * Checks that an ID is a "P" followed by one or more ASCII digits before an artist request is
 * made.
 */
using System;

namespace Zalnodor.Lasso
{
    public static class ArtistLookupUtility
    {
        /// <summary>
        /// パフォーマーID("P" + 数字、例 "P 12345")ならtrue。作品などほかのIDはアーティスト情報を取得できない。
        /// </summary>
        public static bool IsAvailableArtistID(string artistID)
        {
            if (string.IsNullOrEmpty(artistID) || artistID[0] != 'P')
            {
                return false;
            }
            // Trim removes spaces around the number. A lone "P", or "P" followed only by spaces,
            // has no digits and is rejected.
            string number = artistID.Substring(1).Trim();
            if (number.Length == 0)
            {
                return false;
            }
            foreach (char c in number)
            {
                if (c < '0' || '9' < c)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
