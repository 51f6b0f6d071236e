namespace Zalnodor.Utility
{
    public static partial class StringFunctions
    {
        /// <summary>
        /// ファイル名・フォルダ名に使えない文字 (\ / : * ? " &lt; &gt; | と制御文字) を "_" に置き換え、
        /// 末尾のピリオドと空白を取り除く
        /// </summary>
        public static string SafeFileName(string name)
        {
            char[] chars = name.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                if (chars[i] < ' ' || "\\/:*?\"<>|".IndexOf(chars[i]) >= 0)
                {
                    chars[i] = '_';
                }
            }
            return new string(chars).TrimEnd('.', ' ');
        }
    }
}
