using System.IO;

namespace Zalnodor.Utility
{
    /// <summary>
    /// ストリームのユーティリティ
    /// </summary>
    public static class StreamUtility
    {
        /// <summary>
        /// input の残りを最後まで output に書き写す
        /// </summary>
        public static void Copy(Stream input, Stream output)
        {
            input.CopyTo(output);
        }
    }
}
