/*
 * Finds importable song and video files by extension, filtered through a static FileMask.
 * enumFiles passes each given path to enumPath. enumPath yields a file directly, or a folder's
 * sorted files followed by its subfolders, recursively. isEnabled then drops unknown or masked-out
 * extensions, and in distinct mode a case-insensitive set of full paths drops repeats. The mask is
 * read lazily while enumerating, so changing it mid-walk affects the files not yet yielded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Zalnodor.Music.Types;

namespace Zalnodor.Music.File
{
    /// <summary>
    /// 取り込める曲と動画のファイルを探します。
    /// 対象はファイルマスクで有効な種類のファイルです。
    /// </summary>
    public static class SongFinder
    {
        /// <summary>
        /// Has the same signature as GetFind2Count.
        /// </summary>
        public delegate int GetFind2CountDelegate(string[] paths);

        /// <summary>
        /// 拡張子 → マスクビット。曲の種類
        /// </summary>
        private static readonly Dictionary<string, FileMask> _songExtensions = new Dictionary<string, FileMask>(StringComparer.OrdinalIgnoreCase)
        {
            { ".mp3", FileMask.MP3 },
            { ".wma", FileMask.WMA },
            { ".wav", FileMask.WAV },
            { ".m4a", FileMask.M4A },
            { ".flac", FileMask.FLAC },
            { ".fla", FileMask.FLAC },
        };

        /// <summary>
        /// 拡張子 → マスクビット。動画の種類
        /// </summary>
        private static readonly Dictionary<string, FileMask> _videoExtensions = new Dictionary<string, FileMask>(StringComparer.OrdinalIgnoreCase)
        {
            { ".mp4", FileMask.MP4 },
            { ".wmv", FileMask.WMV },
            { ".avi", FileMask.AVI },
        };

        /// <summary>
        /// Every kind is enabled until SetFileMask narrows it.
        /// </summary>
        private static FileMask _fileMask = FileMask.All;

        public static FileMask GetFileMask()
        {
            return _fileMask;
        }

        public static void SetFileMask(FileMask mask)
        {
            _fileMask = mask;
        }

        /// <summary>
        /// 曲のファイル(動画でない)か
        /// </summary>
        public static bool isSongFile(string path)
        {
            // Checks the extension only; the file mask is not applied.
            return _songExtensions.ContainsKey(Path.GetExtension(path));
        }

        /// <summary>
        /// 動画のファイルか
        /// </summary>
        public static bool isVideoFile(string path)
        {
            return _videoExtensions.ContainsKey(Path.GetExtension(path));
        }

        /// <summary>
        /// 取り込める種類で、ファイルマスクで有効か
        /// </summary>
        private static bool isEnabled(string path)
        {
            FileMask bit;
            string ext = Path.GetExtension(path);
            // The song table is checked first and the video table only on a miss, so bit holds the
            // mask bit from whichever table matched.
            if (!_songExtensions.TryGetValue(ext, out bit) && !_videoExtensions.TryGetValue(ext, out bit))
            {
                return false;
            }
            // Example: with the mask set to MP3 | FLAC, a ".wma" file gives 0 and is excluded.
            return (_fileMask & bit) != 0;
        }

        /// <summary>
        /// 曲のファイルを返します。取り込めない種類なら null です。
        /// </summary>
        public static ISongFile GetSongFile(string path)
        {
            string ext = Path.GetExtension(path);
            // Unlike find and enumFiles, this ignores the file mask and does not check that the
            // file exists.
            if (!_songExtensions.ContainsKey(ext) && !_videoExtensions.ContainsKey(ext))
            {
                return null;
            }
            return new SongFile(path);
        }

        /// <summary>
        /// path(ファイルまたはフォルダ)にある取り込めるファイル
        /// </summary>
        public static IList<ISongFile> find(string path)
        {
            List<ISongFile> files = new List<ISongFile>();
            // Applies the mask and distinct filtering through enumFiles.
            foreach (string file in enumFiles(new string[] { path }))
            {
                files.Add(new SongFile(file));
            }
            return files;
        }

        /// <summary>
        /// enumFiles(paths) が返すファイルの数
        /// </summary>
        public static int GetFind2Count(string[] paths)
        {
            int count = 0;
            // Walks the whole tree again, so the count matches what a distinct enumFiles(paths)
            // yields at this moment.
            foreach (string file in enumFiles(paths))
            {
                count++;
            }
            return count;
        }

        public static IEnumerable<string> enumFiles(string[] paths)
        {
            return enumFiles(paths, true);
        }

        /// <summary>
        /// paths のファイルと、フォルダの下(サブフォルダも)にある取り込めるファイルを順に返します。
        /// フォルダの中は名前順です。distinct なら同じファイルは一度だけ返し、
        /// そうでなければ(プレイリストの曲のように)与えられた数だけ返します。
        /// </summary>
        public static IEnumerable<string> enumFiles(string[] paths, bool distinct)
        {
            // Full paths compared ignoring case, so "a\x.mp3" and "A\.\x.mp3" count as one file.
            // The yielded string is still the path as found.
            HashSet<string> returned = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (string path in paths)
            {
                foreach (string file in enumPath(path))
                {
                    // The mask is tested before Add, so a masked-out file is never recorded in the
                    // set.
                    if (isEnabled(file) && (!distinct || returned.Add(Path.GetFullPath(file))))
                    {
                        yield return file;
                    }
                }
            }
        }

        private static IEnumerable<string> enumPath(string path)
        {
            // A path that is a file is yielded whatever its extension; enumFiles filters it
            // afterwards.
            if (System.IO.File.Exists(path))
            {
                yield return path;
                yield break;
            }
            // A path that is neither a file nor a folder yields nothing and raises no error.
            if (!Directory.Exists(path))
            {
                yield break;
            }

            string[] files;
            string[] folders;
            try
            {
                // Both listings are read before anything is yielded, so an error in either one
                // skips the whole folder.
                files = Directory.GetFiles(path);
                folders = Directory.GetDirectories(path);
            }
            catch (UnauthorizedAccessException)
            {
                // 読めないフォルダは飛ばす
                yield break;
            }
            catch (IOException)
            {
                // Other I/O failures, such as a folder removed during the walk, also skip that
                // folder.
                yield break;
            }
            // Files come before subfolders, each sorted by full path with ordinal,
            // case-insensitive order.
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
            Array.Sort(folders, StringComparer.OrdinalIgnoreCase);
            foreach (string file in files)
            {
                yield return file;
            }
            foreach (string folder in folders)
            {
                // Depth-first: a subfolder's whole tree is yielded before the next sibling folder.
                foreach (string file in enumPath(folder))
                {
                    yield return file;
                }
            }
        }
    }
}
