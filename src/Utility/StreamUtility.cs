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
            byte[] buffer = new byte[4096];
            int read;
            while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, read);
            }
        }
    }
}
