/*
 * Equality comparer that uses the current culture's string comparison with the given
 * CompareOptions; for example, IgnoreCase makes "abc" and "ABC" equal.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Zalnodor.Utility
{
    /// <summary>
    /// CompareOptions(大文字小文字・かなの種類・全角半角の無視など)で文字列を等しいと見なす比較子
    /// </summary>
    public class CustomComparer : IEqualityComparer<string>
    {
        private readonly CompareInfo _compareInfo = CultureInfo.CurrentCulture.CompareInfo;
        private readonly CompareOptions _options;

        public CustomComparer(CompareOptions options)
        {
            _options = options;
        }

        public bool Equals(string x, string y)
        {
            return _compareInfo.Compare(x, y, _options) == 0;
        }

        public int GetHashCode(string obj)
        {
            // Hashes the culture sort key built with the same options, so strings that Equals
            // treats as equal get equal hash codes.
            return _compareInfo.GetSortKey(obj, _options).GetHashCode();
        }
    }
}
