/*
 * Reports a file as hidden when the file itself, or any ancestor folder below the drive root, has
 * the Hidden attribute. Folder results are cached by full path, each one including its ancestors'
 * result, and are never refreshed.
 */
using System.Collections.Generic;
using System.IO;

namespace Zalnodor.Utility
{
    /// <summary>
    /// ファイルが隠しファイルか、隠しフォルダの中にあるかを調べる。フォルダの結果は覚えておきます。
    /// ドライブのルートは調べません (ルートは隠し属性を持つことがあるため)。
    /// </summary>
    public class HiddenChecker
    {
        private readonly Dictionary<string, bool> _dictFolders = new Dictionary<string, bool>();

        public bool IsHidden(string path)
        {
            if ((System.IO.File.GetAttributes(path) & FileAttributes.Hidden) != 0)
            {
                return true;
            }
            return isHiddenFolder(new FileInfo(path).Directory);
        }

        private bool isHiddenFolder(DirectoryInfo dir)
        {
            if (dir == null || dir.Parent == null)
            {
                return false;
            }
            bool hidden;
            if (!_dictFolders.TryGetValue(dir.FullName, out hidden))
            {
                // Example: for C:\a\b\f.txt where only a is hidden, b is checked, then a, and both
                // b and a are cached as true.
                hidden = (dir.Attributes & FileAttributes.Hidden) != 0 || isHiddenFolder(dir.Parent);
                _dictFolders.Add(dir.FullName, hidden);
            }
            return hidden;
        }
    }
}
