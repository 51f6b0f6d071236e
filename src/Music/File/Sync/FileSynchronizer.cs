/*
 * Synchronizes a list of source files into a destination folder tree and keeps a map from each
 * copied file to its source. SyncDelete runs first: it records which sources exist, deletes copies
 * whose source left the list and pairs the remaining copies with their sources. It then hands all
 * of that to SyncCopy in a ticket. SyncCopy backs up, moves, deletes or copies files so each
 * source ends at the path its resolver gives, then removes folders left empty. LoadSyncXML and
 * SaveSyncXML read and write the map as XML, CreateStandardSyncFilePathResolver computes target
 * paths, and every file operation runs through a replaceable ISyncManager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Zalnodor.Utility;
using Zalnodor.Music.Types;
using System.Xml;

namespace Zalnodor.Music.File.Sync
{
	#region FileSynchronizer

	/// <summary>
	/// ファイル同期用ユーティリティ
	/// </summary>
	public partial class FileSynchronizer
	{
		/// <summary>
		/// 比較
		/// </summary>
		public static readonly Comparison<string> _PathCmp = (a, b) =>
			StringComparer.OrdinalIgnoreCase.Compare(a, b);

		/// <summary>
		/// 件数とサイズ
		/// </summary>
		public class CountAndSize
		{
			/// <summary>
			/// 件数
			/// </summary>
			public readonly long Count;
			/// <summary>
			/// サイズ
			/// </summary>
			public readonly long Size;
			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="count">件数</param>
			/// <param name="size">サイズ</param>
			public CountAndSize(long count, long size)
			{
				// An immutable pair returned by SaveSyncXML: Count is the number of file entries
				// kept in the written XML, and Size is the sum of the sizes getFileSize reported
				// for them.
				this.Count = count;
				this.Size = size;
			}
		}

		/// <summary>
		/// 保存時の例外
		/// </summary>
		public class SaveException : Exception
		{
			/// <summary>
			/// 件数とサイズ
			/// </summary>
			public readonly CountAndSize CountAndSize;
			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="countAndSize">件数とサイズ</param>
			/// <param name="innerException">内部例外</param>
			public SaveException(CountAndSize countAndSize, Exception innerException)
				: base(innerException.Message, innerException)
			{
				// The base constructor reads innerException.Message, so innerException must not be
				// null; the message is reused unchanged and the counts travel alongside it.
				this.CountAndSize = countAndSize;
			}
		}

		/// <summary>
		/// ファイルの読み込み元と書き込み先
		/// </summary>
		private class SourceDestInfoPair
		{
			/// <summary>
			/// 読み込み元
			/// </summary>
			public ISourceInfo Src;
			/// <summary>
			/// 書き込み先
			/// </summary>
			public IDestInfo Dst;

			/// <summary>
			/// コンストラクタ
			/// </summary>
			public SourceDestInfoPair()
			{
			}
			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="src">読み込み元</param>
			/// <param name="dst">書き込み先</param>
			public SourceDestInfoPair(ISourceInfo src, IDestInfo dst)
			{
				// SyncDelete creates each pair with Src set and Dst null, then sets Dst when it
				// finds an existing copy of that source. SyncCopy replaces Dst when the copy is
				// backed up, moved, deleted or copied anew, so later steps read Dst as the copy's
				// current location, or null when there is none.
				this.Src = src;
				this.Dst = dst;
			}
		}

		/// <summary>
		/// 読み込み元用 <see cref="FileSynchronizer.ISourceInfo"/> 実装クラス
		/// </summary>
		public class FileSrcInfo : ISourceInfo
		{
			/// <summary>
			/// Wraps a FileInfo built once from the path. FileInfo caches Exists and LastWriteTime
			/// on first read and does not refresh them, so an instance reports the file as it was
			/// at that moment; code that changes the file takes a new info object instead of
			/// rereading an old one.
			/// </summary>
			private FileInfo info;
			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="path">パス</param>
			public FileSrcInfo(string path)
			{
				this.info = new FileInfo(path);
			}

			/// <summary>ファイルが存在するか</summary>
			public bool Exists
			{
				get { return this.info.Exists; }
			}

			/// <summary>更新日時</summary>
			public DateTime LastWriteTime
			{
				get { return this.info.LastWriteTime; }
			}

			/// <summary>パス</summary>
			public string FullName
			{
				get { return this.info.FullName; }
			}
		}

		/// <summary>
		/// 書き込み先用 <see cref="FileSynchronizer.IDestInfo"/> 実装クラス
		/// </summary>
		public class FileDstInfo : IDestInfo
		{
			/// <summary>
			/// Caches file state in the same way as FileSrcInfo, so after a copy, move or delete
			/// SyncCopy asks CreateDestInfo for a fresh object. DirectoryName is what SyncDelete
			/// records so that SyncCopy can later remove folders that became empty.
			/// </summary>
			private FileInfo info;
			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="path"></param>
			public FileDstInfo(string path)
			{
				this.info = new FileInfo(path);
			}

			/// <summary>ファイルが存在するか</summary>
			public bool Exists
			{
				get { return this.info.Exists; }
			}

			/// <summary>更新日時</summary>
			public DateTime LastWriteTime
			{
				get { return this.info.LastWriteTime; }
			}

			/// <summary>パス</summary>
			public string FullName
			{
				get { return this.info.FullName; }
			}

			/// <summary>フォルダのパス</summary>
			public string DirectoryName
			{
				get { return this.info.DirectoryName; }
			}
		}

		/// <summary>
		/// 標準の <see cref="FileSynchronizer.ISyncManager"/> 実装
		/// <para>
		/// このクラスの機能はデフォルトでファイルの読み込みと書き込みです。
		/// コンストラクタ、ファイル読み込みオブジェクトのファクトリ、書き込みオブジェクトのファントリ、
		/// オブジェクトに対するファイル操作のそれぞれの代理プロパティを変更できます。
		/// このため、継承して拡張する必要はありません。
		/// </para>
		/// </summary>
		public class StandardSyncManager : ISyncManager
		{
			/// <summary>
			/// 読み込みファイルオブジェクトを作成する関数代理クラス
			/// <para>既定値は new FileSrcInfo(path) </para>
			/// </summary>
			public FunctionDelegate<ISourceInfo, string> CreateSourceInfoImpl =
				path => new FileSrcInfo(path);
			/// <summary>
			/// 書き込みファイルオブジェクトを作成する関数代理クラス
			/// <para>既定値は new FileDstInfo(path) </para>
			/// </summary>
			public FunctionDelegate<IDestInfo, string> CreateDestInfoImpl =
				path => new FileDstInfo(path);
			/// <summary>
			/// ファイルコピー関数代理クラス
			/// <para>既定値のファイルシステムの場合、コピー先が読み取り専用なら属性解除します</para>
			/// </summary>
			public SubDelegate<ISourceInfo, IDestInfo> CopyImpl =
				(src, dst) =>
				{
					// Replaces the target with a copy of the source: an existing target is made
					// writable and deleted, the source is copied, and the new copy is made
					// writable.
					FileInfo info = new FileInfo(src.FullName);
					FileInfo infoDst = new FileInfo(dst.FullName);
					if (infoDst.Exists)
					{
						// FileInfo.Delete fails on a read-only file; the XOR flips the bit only
						// after it was checked to be set, so here it clears it.
						if ((infoDst.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
							infoDst.Attributes ^= FileAttributes.ReadOnly;
						infoDst.Delete();
					}
					// CopyTo without the overwrite flag throws when the target exists, which is
					// why the old target is removed first; if CopyTo then fails, the old target is
					// already gone.
					info.CopyTo(dst.FullName);
					// A new FileInfo is needed because infoDst cached the attributes of the
					// deleted file; the copy takes over the source's attributes, so a read-only
					// source would otherwise give a read-only copy.
					infoDst = new FileInfo(dst.FullName);
					if ((infoDst.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
						infoDst.Attributes ^= FileAttributes.ReadOnly;
				};
			/// <summary>
			/// ファイル移動関数代理クラス
			/// <para>既定値のファイルシステムの場合、移動先が存在すると例外</para>
			/// </summary>
			public SubDelegate<IDestInfo, IDestInfo> MoveImpl =
				(src, dst) =>
				{
					// FileInfo.MoveTo throws if the destination exists; SyncCopy moves only onto a
					// backup name it found free, or onto a target whose file was absent or deleted
					// just before.
					FileInfo info = new FileInfo(src.FullName);
					info.MoveTo(dst.FullName);
				};
			/// <summary>
			/// ファイル削除関数代理クラス
			/// <para>既定値のファイルシステムの場合、削除先が読み取り専用なら属性解除します</para>
			/// </summary>
			public SubDelegate<IDestInfo> DeleteImpl =
				dst =>
				{
					FileInfo info = new FileInfo(dst.FullName);
					info = new FileInfo(dst.FullName);
					// Clears the read-only bit first because FileInfo.Delete refuses read-only
					// files.
					if ((info.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
						info.Attributes ^= FileAttributes.ReadOnly;
					info.Delete();
				};

			/// <summary>
			/// 読み込み情報オブジェクトを作成する
			/// </summary>
			/// <param name="path">パス</param>
			/// <returns>読み込み情報オブジェクト</returns>
			public ISourceInfo CreateSourceInfo(string path)
			{
				// The Create, Copy, Move and Delete methods only forward to the public delegate
				// fields, so assigning a field changes that one operation for this instance
				// without subclassing.
				return this.CreateSourceInfoImpl(path);
			}

			/// <summary>
			/// 書き込み情報オブジェクトを作成する
			/// </summary>
			/// <param name="path">パス</param>
			/// <returns>書き込み情報オブジェクト</returns>
			public IDestInfo CreateDestInfo(string path)
			{
				return this.CreateDestInfoImpl(path);
			}

			/// <summary>
			/// コピーする
			/// </summary>
			/// <param name="src">コピー元</param>
			/// <param name="dst">コピー先</param>
			public void Copy(ISourceInfo src, IDestInfo dst)
			{
				this.CopyImpl(src, dst);
			}

			/// <summary>
			/// 移動する
			/// </summary>
			/// <param name="src">移動元</param>
			/// <param name="dst">移動先</param>
			public void Move(IDestInfo src, IDestInfo dst)
			{
				this.MoveImpl(src, dst);
			}

			/// <summary>
			/// 削除する
			/// </summary>
			/// <param name="dst">削除対象</param>
			public void Delete(IDestInfo dst)
			{
				this.DeleteImpl(dst);
			}

		}

		/// <summary>
		/// 同期更新データ
		/// </summary>
		class SyncContext : ISyncCopyTicket
		{
			/// <summary>同期取り込み対象</summary>
			public IList<string> fromFiles;
			/// <summary>基準にするフォルダ</summary>
			public string baseFolder;
			/// <summary>基準にするフォルダ内の取り込みファイル一覧</summary>
			public IDictionary<string, string> copiedFiles;
			/// <summary>削除処理前の取り込みファイル一覧</summary>
			public IDictionary<string, string> copiedFilesOld;
			/// <summary>進捗状態</summary>
			public ProgressStatus progress;
			/// <summary>インターフェイス群</summary>
			public ISyncManager infoMan;
			/// <summary>問題発生時コールバック</summary>
			public FileSyncCallback problemCallback;
			/// <summary>同期取り込みファイルの情報群</summary>
			public Dictionary<string, SourceDestInfoPair> dictFromFiles;
			/// <summary>最後に同期保存があったフォルダ一覧</summary>
			public Dictionary<string, object> dictLastFolder;
			/// <summary>パスの解決に使用するデー</summary>
			public IDictionary<string, string> pathResolver;
		}

		/// <summary>
		/// ファイルの同期動作に関わるインターフェイス
		/// <para>テスト用途でpublic</para>
		/// </summary>
		public interface IDestInfo
		{
			/// <summary>ファイルが存在するか</summary>
			bool Exists { get; }
			/// <summary>更新日時</summary>
			DateTime LastWriteTime { get; }
			/// <summary>パス</summary>
			string FullName { get; }
			/// <summary>フォルダのパス</summary>
			string DirectoryName { get; }
		}

		/// <summary>
		/// ファイルの同期動作に関わるインターフェイス
		/// <para>テスト用途でpublic</para>
		/// </summary>
		public interface ISourceInfo
		{
			/// <summary>ファイルが存在するか</summary>
			bool Exists { get; }
			/// <summary>更新日時</summary>
			DateTime LastWriteTime { get; }
			/// <summary>パス</summary>
			string FullName { get; }
		}

		/// <summary>
		/// ファイルの同期動作に関わるインターフェイス
		/// <para>テスト用途でpublic</para>
		/// </summary>
		public interface ISyncObjectFactory
		{
			/// <summary>
			/// 読み込み情報オブジェクトを作成する
			/// </summary>
			/// <param name="path">パス</param>
			/// <returns>読み込み情報オブジェクト</returns>
			ISourceInfo CreateSourceInfo(string path);

			/// <summary>
			/// 書き込み情報オブジェクトを作成する
			/// </summary>
			/// <param name="path">パス</param>
			/// <returns>書き込み情報オブジェクト</returns>
			IDestInfo CreateDestInfo(string path);
		}

		/// <summary>
		/// ファイルの同期動作に関わるインターフェイス
		/// <para>テスト用途でpublic</para>
		/// </summary>
		public interface ISyncOperation
		{
			/// <summary>
			/// コピーする
			/// </summary>
			/// <param name="src">コピー元</param>
			/// <param name="dst">コピー先</param>
			void Copy(ISourceInfo src, IDestInfo dst);
			/// <summary>
			/// 移動する
			/// </summary>
			/// <param name="src">移動元</param>
			/// <param name="dst">移動先</param>
			void Move(IDestInfo src, IDestInfo dst);
			/// <summary>
			/// 削除する
			/// </summary>
			/// <param name="dst">削除対象</param>
			void Delete(IDestInfo dst);
		}

		/// <summary>
		/// ファイルに対する同期動作全般に関わるインターフェイス
		/// </summary>
		public interface ISyncManager : ISyncObjectFactory, ISyncOperation
		{
		}

		#region SyncXml

		/// <summary>
		/// 同期用XMLファイルを読み込み
		/// </summary>
		/// <param name="syncfile">XMLファイル</param>
		/// <param name="baseFolder">保存先フォルダ。指定がないと絶対パス</param>
		/// <returns>同期用リスト</returns>
		public static IDictionary<string, string> LoadSyncXML(string syncfile, string baseFolder)
		{
			// Keys are target paths compared ignoring case, matching how the rest of the class
			// looks paths up. A missing XML file yields an empty map rather than an error.
			Dictionary<string, string> retDict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			if (!System.IO.File.Exists(syncfile))
				return retDict;
			string nomalizedBaseFolder = baseFolder;
			// Drops one trailing separator so the join below does not double it: with baseFolder
			// "D:\Sync\" and folder path "/00/", the result is "D:\Sync\00\" rather than
			// "D:\Sync\\00\".
			if (nomalizedBaseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
				baseFolder = baseFolder.Substring(0, baseFolder.Length - 1);
			try
			{
				XmlDocument doc = new XmlDocument();
				// With no resolver, the document loads without fetching external DTDs or entities.
				doc.XmlResolver = null;
				doc.Load(syncfile);
				foreach (XmlNode elmFolder in doc.SelectNodes("/syncfile/folder"))
				{
					XmlElement elmFolder2 = elmFolder as XmlElement;
					if (elmFolder2 != null)
					{
						string folder = elmFolder2.GetAttribute("path");
						if (!string.IsNullOrEmpty(folder))
						{
							// Folder paths are stored with '/' and begin and end with one, as
							// SaveSyncXML writes them, so concatenating base, folder and file name
							// gives the full path.
							folder = string.Format("{0}{1}", baseFolder, folder.Replace(
								'/',
								Path.DirectorySeparatorChar));
							foreach (XmlNode elmFile in elmFolder.SelectNodes("file"))
							{
								XmlElement elmFile2 = elmFile as XmlElement;
								if (elmFile2 != null)
								{
									string name = elmFile2.GetAttribute("name");
									string from = elmFile2.GetAttribute("from");
									if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(from))
									{
										string savePath = string.Format(
											@"{0}{1}",
											folder,
											name);
										// A duplicate target path makes Add throw, and the catch
										// below then ends the whole parse. Elements that lack
										// path, name or from are skipped silently.
										retDict.Add(
											savePath,
											from);
									}
								}

							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
			// After an error the map holds whatever was added before it; an unreadable file gives
			// an empty map, the same as a missing one.
			return retDict;
		}

		/// <summary>
		/// 同期用XMLファイルを書き込み
		/// </summary>
		/// <param name="syncfile">XMLファイル</param>
		/// <param name="baseFolder">保存先フォルダ。指定がないと絶対パス</param>
		/// <param name="dict">書き込みリスト</param>
		/// <param name="getFileSize">書き込みファイルサイズ取得</param>
		/// <exception cref="DiskFullException">ディスク容量が足りないときに取得する</exception>
		public static CountAndSize SaveSyncXML(string syncfile, string baseFolder, IDictionary<string, string> dict, FunctionDelegate<long, string> getFileSize)
		{
			// Uses the same trailing-separator trim as LoadSyncXML, so the relative folder paths
			// written here join back into the keys LoadSyncXML reads.
			string nomalizedBaseFolder = baseFolder;
			if (nomalizedBaseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
				baseFolder = baseFolder.Substring(0, baseFolder.Length - 1);
			XmlDocument doc = new XmlDocument();
			long totalSize = 0;
			long totalFiles = 0;
			doc.LoadXml("<syncfile/>");
			// Sorting by folder, then name, then extension fixes the order of the folder and file
			// elements in the XML, and with it which entry the disk-full handling below removes.
			foreach (string writeTo in FileSynchronizer.SortPath(dict.Keys))
			{
				string name = Path.GetFileName(writeTo);
				string path = Path.GetDirectoryName(writeTo);
				// A key under baseFolder becomes relative. For example, "D:\Sync\00\a.mp3" with
				// base "D:\Sync" gives folder "\00", then "/00", and after the checks below
				// "/00/". A key outside baseFolder keeps its full directory.
				if (path.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
					path = path.Substring(baseFolder.Length);
				path = path.Replace(Path.DirectorySeparatorChar, '/');
				string readFrom = dict[writeTo];
				long size = 0;
				try
				{
					// A file whose size cannot be read still counts as one file but adds 0 bytes.
					size = getFileSize(writeTo);
				}
				catch (Exception) { }
				totalFiles++;
				totalSize += size;

				if (!path.StartsWith("/"))
					path = string.Format("/{0}", path);
				if (!path.EndsWith("/"))
					path = string.Format("{0}/", path);

				XmlElement elmFolder = null;
				// Finds an existing folder element by its exact path string, so the files of one
				// folder share a single element; the search is linear in the number of folders
				// written so far.
				foreach (XmlNode nodeFolder in doc.DocumentElement.SelectNodes("folder"))
				{
					XmlElement elmCandidate = nodeFolder as XmlElement;
					if (elmCandidate != null && elmCandidate.GetAttribute("path") == path)
					{
						elmFolder = elmCandidate;
						break;
					}
				}

				if (elmFolder == null)
				{
					elmFolder = doc.CreateElement("folder");
					elmFolder.SetAttribute("path", path);
					doc.DocumentElement.AppendChild(elmFolder);
				}

				XmlElement elmFile = doc.CreateElement("file");
				elmFile.SetAttribute("name", name);
				elmFile.SetAttribute("from", readFrom);
				elmFolder.AppendChild(elmFile);
			}

			doc.DocumentElement.SetAttribute("totalSize", totalSize.ToString());
			doc.DocumentElement.SetAttribute("totalFile", totalFiles.ToString());

			byte[] content = null;
			DiskFullException lastException = null;
			bool bOk = false;
			// Serializing and writing repeat until the file saves. Each failed attempt removes one
			// file entry and deletes that synced file, so the document shrinks until it fits or no
			// entries remain.
			while (!bOk)
			{
				using (MemoryStream memStream = new MemoryStream())
				{
					doc.Save(memStream);
					memStream.Flush();
					content = memStream.ToArray();
				}

				using (Stream fileStream = new FileStream(syncfile,
					FileMode.Create, FileAccess.Write, FileShare.Read))
				{
					try
					{
						// Setting the length first reserves the full size, so a lack of space can
						// fail here before any content is written; FileMode.Create has already
						// truncated the old file.
						fileStream.SetLength(content.Length);
						fileStream.Seek(0, SeekOrigin.Begin);
						fileStream.Write(content, 0, content.Length);
						// A full disk may only show when the buffer is written, so that happens here.
						fileStream.Flush();
						bOk = true;
					}
					catch (IOException ex)
					{
						{
							// The XPath "//file[last()]" matches the last file element of each
							// folder, and SelectSingleNode returns the first match in document
							// order, so the entry removed is the last file of the first folder
							// element still present.
							XmlElement elmFile = doc.DocumentElement.SelectSingleNode("//file[last()]") as XmlElement;
							if (elmFile == null)
							{
								// With no file entries left, shrinking cannot help, so the
								// IOException propagates unchanged.
								throw;
							}
							else
							{
								XmlElement elmFolder = elmFile.ParentNode as XmlElement;
								// Rebuilds the key this entry came from, for example "D:\Sync" +
								// "\00\" + "a.mp3"; it matches the dictionary key only for keys
								// that were under baseFolder.
								string toPath = string.Format(
									@"{0}{1}{2}",
									baseFolder,
									elmFolder.GetAttribute("path").Replace('/', Path.DirectorySeparatorChar),
									elmFile.GetAttribute("name"));
								string fromPath = elmFile.GetAttribute("from");
								try
								{
									// The entry is subtracted from the totals only when its size
									// can still be read; otherwise totalFiles and totalSize stay
									// as they were.
									long size = getFileSize(toPath);
									totalSize -= size;
									totalFiles--;
								}
								catch (Exception) { }
								doc.DocumentElement.SetAttribute("totalSize", totalSize.ToString());
								doc.DocumentElement.SetAttribute("totalFile", totalFiles.ToString());
								elmFolder.RemoveChild(elmFile);
								if (elmFolder.ChildNodes.Count < 1)
								{
									doc.DocumentElement.RemoveChild(elmFolder);
								}
								// Both the caller's dictionary and the copied file on disk lose
								// this entry, which frees space for the next attempt and keeps the
								// map matching the disk.
								dict.Remove(toPath);
								System.IO.File.Delete(toPath);
								// Only the first failure is kept, so its counts are the totals
								// right after the first removal, not the final ones.
								if (lastException == null)
									lastException = new DiskFullException(totalFiles, totalSize, ex);
							}
						}
					}
				}
			}
			// Reached only after a write succeeds, so the XML on disk already lists the reduced
			// set when DiskFullException is thrown.
			if (lastException != null)
				throw lastException;
			return new CountAndSize(totalFiles, totalSize);
		}

		#endregion

		/// <summary>
		/// 標準のファイル同期先解決関数を作成する
		/// <para>平たく書くと、指定のフォルダ直下に16進数2byte文字List.Countで山分けして、同名が同一パスの場合(ファイル名.ext)に別名(ファイル名(n).ext)で分散コピーする</para>
		/// </summary>
		/// <typeparam name="Any">値クラス</typeparam>
		/// <param name="baseFolder">基準フォルダ</param>
		/// <param name="seqSrcFiles">ファイルパスの列</param>
		/// <param name="dictDstCopiedFiles">既に同期系以下に含まれるファイルパスの対応表</param>
		/// <returns>標準のファイル同期先解決関数の返値</returns>
		public static IDictionary<string, string> CreateStandardSyncFilePathResolver<Any>(string baseFolder,
			IEnumerable<string> seqSrcFiles, IDictionary<string, Any> dictDstCopiedFiles)
		{
			// Assigns each source a target path in numbered subfolders of baseFolder. dirIndex
			// starts at -1 so the loop below opens folder "00" before the first file, and
			// fileCount tracks how many entries the current folder holds.
			Dictionary<string, string> dictResult = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			int dirIndex = -1;
			string dir = null;
			int fileCount = 0;

			Dictionary<string, object> dictSrcFiles = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

			foreach (string srcFile in seqSrcFiles)
			{
				// Moves to the next folder while the current one holds 255 entries. Existing
				// subfolders count as entries, as do existing files that are not listed in
				// dictDstCopiedFiles, and counting stops at 255. For example, if "00" holds 10
				// unlisted files, it takes 245 new ones and the 246th goes to "01".
				while (dirIndex < 0 || 255 <= fileCount)
				{
					dirIndex++;
					// The format gives at least two lowercase hex digits: 0 gives "00", 10 gives
					// "0a", 255 gives "ff" and 256 gives "100".
					dir = Path.Combine(baseFolder, string.Format("{0:x02}", dirIndex));
					fileCount = 0;
					// Name uniqueness is tracked per folder, so the set is cleared whenever a new
					// folder is opened.
					dictSrcFiles.Clear();
					DirectoryInfo diDir = new DirectoryInfo(dir);
					if (diDir.Exists)
					{
						fileCount += diDir.GetDirectories().Length;
						if (fileCount < 255)
							foreach (FileInfo fileInfo in diDir.GetFiles())
							{
								if (255 <= fileCount)
									break;
								if (!dictDstCopiedFiles.ContainsKey(fileInfo.FullName))
									fileCount++;
							}
					}
				}
				fileCount++;

				string dstFileTitle = Path.GetFileNameWithoutExtension(srcFile);
				string dstFileExt = Path.GetExtension(srcFile);
				string dstFile = Path.GetFileName(srcFile);
				// Checks names only against those assigned in this call to the same folder: the
				// second "a.mp3" becomes "a(1).mp3" and the third "a(2).mp3". Files already on
				// disk are not checked.
				for (int iCounter2 = 1; dictSrcFiles.ContainsKey(dstFile); iCounter2++)
				{
					dstFile = string.Format("{0}({1}){2}",
						dstFileTitle,
						iCounter2,
						dstFileExt);
				}
				dictSrcFiles.Add(dstFile, null);
				// A source path given twice, ignoring case, makes Add throw ArgumentException.
				dictResult.Add(
					srcFile,
					Path.Combine(
						dir,
						dstFile));

			}

			return dictResult;
		}

		/// <summary>
		/// 同期の消去処理(前処理)
		/// </summary>
		/// <param name="seqFromFiles">同期対象</param>
		/// <param name="baseFolder">同期先の上記フォルダ。格納しているフォルダを削除する際に上限基準に使用する</param>
		/// <param name="pathResolver">同期先解決関数</param>
		/// <param name="copiedFiles">同期済み対応表</param>
		/// <param name="progress">進捗状態</param>
		/// <param name="syncMan">ファイル操作オブジェクト作成関数(テスト用ダミー)</param>
		/// <param name="problemCallback">問題発生時の上位コールバック</param>
		/// <returns>後続処理への申し送りデータ</returns>
		public ISyncCopyTicket SyncDelete(
			IEnumerable<string> seqFromFiles,
			string baseFolder,
			IDictionary<string, string> pathResolver,
			IDictionary<string, string> copiedFiles,
			ProgressStatus progress,
			ISyncManager syncMan,
			FileSyncCallback problemCallback)
		{
			// Works on a case-insensitive copy of copiedFiles, so entries can be removed from the
			// caller's dictionary while this copy is being enumerated.
			Dictionary<string, string> dictCopiedFiles = new Dictionary<string, string>(copiedFiles, StringComparer.OrdinalIgnoreCase);
			// 処理中に path を変更する可能性があるのでListに格納する
			List<string> fromFiles = new List<string>(seqFromFiles);

			Dictionary<string, SourceDestInfoPair> dictFromFiles = new Dictionary<string, SourceDestInfoPair>(StringComparer.OrdinalIgnoreCase);

			// Records each source that exists. Read failures go to problemCallback through
			// AutoRetry, and a skipped or missing source is left out, so its old copy counts as
			// orphaned and SyncCopy passes over it. A duplicate source path throws inside Try and
			// is reported as a read error.
			foreach (string srcFilePath in fromFiles)
			{
				SubDelegate Try = () =>
					{
						ISourceInfo srcInfo = syncMan.CreateSourceInfo(srcFilePath);
						if (srcInfo.Exists)
							dictFromFiles.Add(srcFilePath, new SourceDestInfoPair(srcInfo, null));
					};
				FunctionDelegate<FileSyncAnswer, Exception> Catch = (exception) => problemCallback(FileSyncProblem.ReadError, srcFilePath, string.Empty, exception);
				AutoRetry(
					Try,
					Catch);
			}

			// Collects the folder of each previously copied file so SyncCopy can remove those
			// folders once they are empty.
			Dictionary<string, object> dictLastFolder = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			foreach (string smPath in LoopContext.Counter(dictCopiedFiles.Keys))
			{
				progress.CheckCancel();
				progress.UpdateProgress(ProgressStatus.Phase.DeleteFiles, LoopContext.Count, dictCopiedFiles.Count, string.Empty);
				IDestInfo smInfo = null;
				SubDelegate Try = () =>
					{
						// The folder is recorded before the existence check, so folders of copies
						// that have already vanished are also tidied later.
						smInfo = syncMan.CreateDestInfo(smPath);
						if (!dictLastFolder.ContainsKey(smInfo.DirectoryName))
							dictLastFolder.Add(smInfo.DirectoryName, null);
					};
				FunctionDelegate<FileSyncAnswer, Exception> Catch = (exception) => problemCallback(FileSyncProblem.ReadError, smPath, string.Empty, exception);
				// A copy whose info cannot be created, or which no longer exists, is simply
				// forgotten from copiedFiles.
				if (!AutoRetry(Try, Catch)) { copiedFiles.Remove(smPath); continue; }
				if (!smInfo.Exists)
				{
					copiedFiles.Remove(smPath);
					continue;
				}
				// copiedFiles maps each target path to its source path. If that source is still in
				// the sync set, the copy is kept and paired with it so SyncCopy can reuse, move or
				// refresh it.
				string srcFilePath = dictCopiedFiles[smPath];

				if (dictFromFiles.ContainsKey(srcFilePath))
				{
					dictFromFiles[srcFilePath].Dst = smInfo;
				}
				else
				{
					// Otherwise the copy is deleted; its entry leaves copiedFiles even when the
					// delete is skipped after an error.
					SubDelegate Try2 = () => syncMan.Delete(smInfo);
					FunctionDelegate<FileSyncAnswer, Exception> Catch2 = (exception) => problemCallback(FileSyncProblem.DeleteError, string.Empty, smPath, exception);
					AutoRetry(Try2, Catch2);
					copiedFiles.Remove(smPath);
				}
			}


			// The ticket holds references to copiedFiles and the other collections, not copies of
			// them, so SyncCopy keeps updating the caller's copiedFiles.
			SyncContext ctx = new SyncContext();

			{
				ctx.fromFiles = fromFiles;
				ctx.baseFolder = baseFolder;
				ctx.copiedFiles = copiedFiles;
				ctx.copiedFilesOld = dictCopiedFiles;
				ctx.progress = progress;
				ctx.infoMan = syncMan;
				ctx.problemCallback = problemCallback;
				ctx.dictFromFiles = dictFromFiles;
				ctx.dictLastFolder = dictLastFolder;
				ctx.pathResolver = pathResolver;
			}
			return ctx;
		}

		/// <summary>
		/// 同期の更新・削除処理(後処理)
		/// </summary>
		/// <param name="ticket">同期の削除・更新処理(前処理)の返値</param>
		/// <returns>FromからTOパスへの同期処理結果</returns>
		public IDictionary<string, string> SyncCopy(ISyncCopyTicket ticket)
		{
			// Any ticket not created by SyncDelete is rejected with InvalidOperationException.
			SyncContext ctx = ticket as SyncContext;
			if (ctx == null)
				throw new InvalidOperationException();
			IList<string> fromFiles = ctx.fromFiles;
			string baseFolder = ctx.baseFolder;
			IDictionary<string, string> copiedFiles = ctx.copiedFiles;
			IDictionary<string, string> copiedFilesOld = ctx.copiedFilesOld;
			ProgressStatus progress = ctx.progress;
			ISyncManager infoMan = ctx.infoMan;
			FileSyncCallback problemCallback = ctx.problemCallback;
			Dictionary<string, SourceDestInfoPair> dictFromFiles = ctx.dictFromFiles;
			Dictionary<string, object> dictLastFolder = ctx.dictLastFolder;
			IDictionary<string, string> pathResolver = ctx.pathResolver;
			// Maps each handled source to its target path. Sources whose operations are skipped
			// after errors are missing from it, although a skipped overwrite-delete still adds its
			// pair.
			IDictionary<string, string> retSyncedFilePaths = new Dictionary<string, string>();

			{
				#region process

				{
					// Remembers folders already checked, so each target folder is created at most
					// once per run.
					Dictionary<string, object> dictPaths = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
					foreach (string fromFilePath in LoopContext.Counter(fromFiles))
					{
						progress.CheckCancel();
						progress.UpdateProgress(ProgressStatus.Phase.CopyFiles, LoopContext.Count, fromFiles.Count, string.Empty);
						SourceDestInfoPair fileInfos;
						// 存在しない・読み込めなかった同期対象は SyncDelete で除かれているので飛ばす
						if (!dictFromFiles.TryGetValue(fromFilePath, out fileInfos)) continue;
						// Every synced source needs an entry in pathResolver, or the indexer
						// throws KeyNotFoundException.
						string toFilePath = pathResolver[fromFilePath];
						string toFolder = Path.GetDirectoryName(toFilePath);
						string toFilePathOld = string.Empty;
						// toFilePathOld is the copy's current location found by SyncDelete, or
						// empty for a source with no copy yet.
						if (fileInfos.Dst != null)
							toFilePathOld = fileInfos.Dst.FullName;

						if (!dictPaths.ContainsKey(toFolder))
						{
							dictPaths.Add(toFolder, null);
							DirectoryInfo diToFolder = new DirectoryInfo(toFolder);
							if (!diToFolder.Exists)
								diToFolder.Create();
						}

						// NOTE: 意図した同期先フォルダに意図したファイルが取り込むパスがすでに存在していて、内容が変わっているのでいったん退避する
						// 2008/06/02 追記 きちんとデーターを持って検証した訳では無いので不安が残る改変だが、
						// 1.22の不正ファイル修正でディスクフルの場合順序が逆転し同じファイルがバックアップされてしまうので、条件を追加した
						// バックアップファイルの場合も条件が狂い順序が同じなら同じデータにリネームされてしまうので条件を追加
						if (copiedFiles.ContainsKey(toFilePath) && _PathCmp(copiedFiles[toFilePath], fromFilePath) != 0
							&& System.IO.File.Exists(toFilePath))
						{
							// If the target path is recorded as the copy of a different source and
							// exists on disk, that file is moved aside first. Backup names are
							// tried in the order "x.bak", "x.bak1", "x.bak2", so with "a.mp3.bak"
							// present the file goes to "a.mp3.bak1".
							string backupFile = toFilePath;
							for (int backupIndex = 0; ; backupIndex++ )
							{
								backupFile = string.Format("{0}.bak{1}", toFilePath, (backupIndex == 0 ? string.Empty : backupIndex.ToString()));
								if (!System.IO.File.Exists(backupFile))
									break;
							}
							IDestInfo infoExists = infoMan.CreateDestInfo(toFilePath);
							infoMan.Move(infoExists, infoMan.CreateDestInfo(backupFile));
							IDestInfo infoBackup = infoMan.CreateDestInfo(backupFile);
							// The map entry follows the file to its backup name. If the other
							// source is still being synced, its Dst now points at the backup, so
							// on its own turn the file is moved or replaced from there.
							if (copiedFiles.ContainsKey(toFilePath))
							{
								string toRePath = copiedFiles[toFilePath];
								copiedFiles.Remove(toFilePath);
								copiedFiles.Add(backupFile, toRePath);
								if (dictFromFiles.ContainsKey(toRePath))
								{
									dictFromFiles[toRePath].Dst = infoBackup;
								}
							}
						}

						// NOTE: 同期対象が変更され、インデックスの中に退避対象になるファイルが存在する可能性がある
						// 同名フォルダの削除・クリエイトを行うことは、フォルダ作成・削除がリーク無く行われている条件下で、駄目ではないと思われるので
						// 捜査対象から削除後の作成は除外されたところから退避した事になっている筈
						if (_PathCmp(toFilePathOld, toFilePath) != 0)
						{
							// A target that differs from the current copy, which includes any
							// source with no copy yet, must be free first. _PathCmp ignores case,
							// so paths that differ only in case count as equal.
							SubDelegate delWebNewCopy = null;
							// NOTE: 新規或いはバックアップ退避対象ファイルの場合チェック
							{
								IDestInfo infoExists = infoMan.CreateDestInfo(toFilePath);
								// A file already at the target that is not this source's copy is
								// reported as an Overwrite problem, and the answer decides what
								// happens.
								if (infoExists.Exists)
								{
									FileSyncAnswer answer = problemCallback(FileSyncProblem.Overwrite, fromFilePath, toFilePath, null);
									switch (answer)
									{
										// Do deletes the existing file; if that delete is skipped,
										// the pair is still added to the result and nothing is
										// copied for this source.
										case FileSyncAnswer.Do:
											if (delWebNewCopy == null)
												delWebNewCopy = () => infoMan.Delete(infoExists);
											SubDelegate Try = delWebNewCopy;
											FunctionDelegate<FileSyncAnswer, Exception> Catch = (exception) => problemCallback(FileSyncProblem.CopyError, fromFilePath, toFilePath, exception);
											if (!AutoRetry(Try, Catch))
											{
												retSyncedFilePaths.Add(fromFilePath, toFilePath);
												continue;
											}
											break;
										// Skip keeps the existing file as this source's copy: the
										// old copy, if any, is deleted and forgotten, Dst points
										// at the target, and the pair is reported. The target path
										// is not added to copiedFiles here.
										case FileSyncAnswer.Skip:
											if (!string.IsNullOrEmpty(toFilePathOld))
											{
												SubDelegate delNewCopy = () =>
													{
														IDestInfo infoExists2 = infoMan.CreateDestInfo(toFilePathOld);
														infoMan.Delete(infoExists2);
													};
												SubDelegate TrySkip = delNewCopy;
												FunctionDelegate<FileSyncAnswer, Exception> CatchSkip = (exception) => problemCallback(FileSyncProblem.CopyError, fromFilePath, toFilePath, exception);
												if (!AutoRetry(TrySkip, CatchSkip))
												{
													continue;
												}
												copiedFiles.Remove(toFilePathOld);
											}
											fileInfos.Dst = infoMan.CreateDestInfo(toFilePath);
											retSyncedFilePaths.Add(fromFilePath, toFilePath);
											continue;
										// Stop aborts the whole run with UserCancelException; any
										// other answer falls through to the steps below.
										case FileSyncAnswer.Stop:
											throw new UserCancelException();
									}
								}
							}
							// NOTE: 移動先が退避対象で無いことは検査済
							// 2byteフォルダを大量に動かす事になったので、極力新規移動に止める為に最終書き込み日が一致ならスキップ
							if (!string.IsNullOrEmpty(toFilePathOld))
							{
								// A copy elsewhere is moved rather than copied again when its
								// write time is within 2 seconds of the source's. For example,
								// source 10:00:00 and copy 10:00:01.5 differ by 1.5 s, so they
								// count as unchanged.
								SubDelegate delMoveCopy = null;
								// NOTE: 移動処理
								{
									IDestInfo infoNew = infoMan.CreateDestInfo(toFilePath);
									IDestInfo infoOld = fileInfos.Dst;
									if (Math.Abs(fileInfos.Src.LastWriteTime.Subtract(infoOld.LastWriteTime).TotalSeconds) <= 2d)
									{
										if (delMoveCopy == null)
											delMoveCopy = () =>
												{
													// A fresh info object is taken after the move
													// because the old one still describes the file
													// before it moved.
													infoMan.Move(infoOld, infoNew);
													infoNew = infoMan.CreateDestInfo(toFilePath);
													fileInfos.Dst = infoNew;
												};
										SubDelegate Try = delMoveCopy;
										FunctionDelegate<FileSyncAnswer, Exception> Catch = (exception) => problemCallback(FileSyncProblem.CopyError, toFilePathOld, toFilePath, exception);
										if (!AutoRetry(Try, Catch))
										{
											continue;
										}
										// The map entry is rekeyed from the old location to the
										// target before the pair is reported.
										copiedFiles.Remove(toFilePathOld);
										copiedFiles.Add(toFilePath, fromFilePath);
										retSyncedFilePaths.Add(fromFilePath, toFilePath);
										continue;
									}
									else
									{
										// An outdated copy elsewhere is deleted and forgotten,
										// then control falls through to a fresh copy at the
										// target; if the delete is skipped, this source gets no
										// copy and no result entry.
										SubDelegate TryDelete = () =>
											{
												if (infoOld != null && infoOld.Exists)
													infoMan.Delete(infoOld);
												infoOld = null;
												fileInfos.Dst = null;
												if (copiedFiles.ContainsKey(toFilePathOld))
													copiedFiles.Remove(toFilePathOld);
											};
										FunctionDelegate<FileSyncAnswer, Exception> Catch = (exception) => problemCallback(FileSyncProblem.DeleteError, string.Empty, toFilePathOld, exception);
										if (!AutoRetry(TryDelete, Catch))
											continue;
									}
								}
							}
						}

						// NOTE: 更新チェック
						else if (Math.Abs(fileInfos.Src.LastWriteTime.Subtract(fileInfos.Dst.LastWriteTime).TotalSeconds) <= 2d) { retSyncedFilePaths.Add(fromFilePath, toFilePath); continue; }

						// Reached for a new copy, after an outdated copy was deleted, or when the
						// copy is already at the target but differs from the source by more than 2
						// seconds; in the last case CopyImpl replaces the file in place.
						if (AutoRetry(
							() =>
							{
								fileInfos.Dst = infoMan.CreateDestInfo(toFilePath);
								infoMan.Copy(fileInfos.Src, fileInfos.Dst);
							}, (exception) => problemCallback(FileSyncProblem.CopyError, fromFilePath, toFilePath, exception)))
						{
							// Only a successful copy is recorded; a skipped copy leaves both
							// copiedFiles and the result without this source.
							if (!copiedFiles.ContainsKey(toFilePath))
								copiedFiles.Add(toFilePath, fromFilePath);
							retSyncedFilePaths.Add(fromFilePath, toFilePath);
						}
					}
				}
				#endregion
				#region tidy_folders

				// 大分削ってはいる筈だが、bak_*が残る
				// フォルダーはバックアップファイルで汚染されるかも知れないから 次のルーチンの前に削除
				foreach (string dirPath in dictLastFolder.Keys)
				{
					// Runs after all copies, so folders that received new files are kept; each
					// folder that held a copy before this run is removed if empty, along with
					// empty parents up to baseFolder.
					DirectoryInfo di = new DirectoryInfo(dirPath);
					DeleteDirIfEmpty(di, baseFolder);
				}
				#endregion
			}
			progress.CheckCancel();
			return retSyncedFilePaths;
		}
		/// <summary>
		/// 空のフォルダ削除(再帰)
		/// </summary>
		/// <param name="d">空確認と削除</param>
		/// <param name="baseDir">基準のフォルダ(再帰で等しくなると呼びだし元で空だと終了)</param>
		private static void DeleteDirIfEmpty(DirectoryInfo d, string baseDir)
		{
			// Deletes d only when it has neither files nor subfolders, then moves on to the
			// parent.
			if(d.Exists && d.GetFiles().Length < 1 && d.GetDirectories().Length < 1)
			{
				DirectoryInfo parent = d.Parent;
				try
				{
					// A failed delete is ignored; the parent then still contains d, so the
					// recursion stops at the next check.
					d.Delete();
				}
				catch (Exception) { }
				// The climb stops before baseDir itself, matched by comparing full paths ignoring
				// case, and also ends at the root, where Parent is null.
				if (parent != null && _PathCmp(parent.FullName, baseDir) != 0)
					DeleteDirIfEmpty(parent, baseDir);
			}
		}

		/// <summary>
		/// パスの比較回数が多い上に、二回同じ比較するのは冗長のため
		/// 比較回数が少し減るように致す
		/// </summary>
		/// <param name="p1">パス1</param>
		/// <param name="p2">パス2</param>
		/// <returns></returns>
		private static int pathComparison(string p1, string p2)
		{
			// Orders by folder, then by name without extension, then by extension, each compared
			// ordinally and ignoring case.
			Comparison<string> compare = StringComparer.OrdinalIgnoreCase.Compare;
			int iCmp = compare(Path.GetDirectoryName(p1), Path.GetDirectoryName(p2));
			if (iCmp != 0)
				return iCmp;
			// Comparing the parts separately changes the order from a whole-string compare. In one
			// folder, "b.mp3" sorts before "b-c.mp3" because the title "b" is shorter than "b-c",
			// although '-' is below '.' in an ordinal compare of the full names.
			iCmp = compare(Path.GetFileNameWithoutExtension(p1), Path.GetFileNameWithoutExtension(p2));
			if (iCmp != 0)
				return iCmp;
			return compare(Path.GetExtension(p1), Path.GetExtension(p2));
		}

		/// <summary>
		/// パス配列のソート
		/// 大文字小文字は区別しない
		/// 比較基準は
		/// ディレクトリパス、ファイル名、拡張子の順番
		/// 全角は半角の後ろ
		/// </summary>
		/// <param name="paths">パスの列挙</param>
		/// <returns>パスの列挙</returns>
		public static IEnumerable<string> SortPath(IEnumerable<string> paths)
		{
			// Returns a new sorted list; the input sequence is enumerated once and not modified.
			List<string> ret = new List<string>(paths);
			ret.Sort(pathComparison);
			return ret;
		}

		/// <summary>
		/// 例外発生時のやり直し処理
		/// </summary>
		/// <param name="fTry">やり直す処理</param>
		/// <param name="exceptionCallback">例外発生時の処理結果に応じた再処理を行う</param>
		/// <returns>処理が成功したか(スキップ時はfalse)</returns>
		private bool AutoRetry(SubDelegate fTry, FunctionDelegate<FileSyncAnswer, Exception> exceptionCallback)
		{
			// Runs fTry until it succeeds or the callback ends the attempts, with the callback
			// seeing each exception. Do retries at once, with no limit on the number of attempts.
			while (true)
			{
				try
				{
					fTry();
					return true;
				}
				catch (Exception ex)
				{
					// An answer other than Skip or Stop falls out of the switch and also retries.
					// Exceptions thrown by the callback itself propagate to the caller.
					switch (exceptionCallback(ex))
					{
						//NOTE: 読み直し
						case FileSyncAnswer.Do: continue;
						// NOTE: 無視
						case FileSyncAnswer.Skip: return false;
						// NOTE: 打ち切り
						case FileSyncAnswer.Stop:
							// Stop wraps the original exception, so callers of SyncDelete and
							// SyncCopy see ErrorStopException rather than the file error.
							throw new ErrorStopException(ex);
					}
				}
			}
		}

		/// <summary>
		/// エラースキップ用
		/// </summary>
		private class ErrorSkipException : ApplicationException{}

		/// <summary>
		/// 要素までの位置と全体数を取得できるenumerator
		/// </summary>
		/// <typeparam name="T">内部型</typeparam>
		private class StatableEnumerator<T> : IEnumerator<T>
		{
			/// <summary>現在のindex</summary>
			public int Index { get; private set; }


			/// <summary>
			/// Wraps another enumerator and counts MoveNext calls in Index. A new instance starts
			/// Index at 0, so the first MoveNext sets it to 1; after Reset it starts at -1, and the
			/// first MoveNext sets it to 0.
			/// </summary>
			public StatableEnumerator(IEnumerable<T> e)
			{
				_it = e.GetEnumerator();
				_bAtEnd = false;
			}

			private IEnumerator<T> _it;
			private bool _bAtEnd;

			#region IEnumerator<T> メンバ

			public bool AtEnd
			{
				get { return _bAtEnd; }
			}

			public T Current
			{
				get { return _it.Current; }
			}

			#endregion

			#region IDisposable メンバ

			public void Dispose()
			{
				_it.Dispose();
			}

			#endregion

			#region IEnumerator メンバ

			object System.Collections.IEnumerator.Current
			{
				get { return _it.Current; }
			}

			public bool MoveNext()
			{
				// AtEnd records whether the inner enumerator is exhausted; Index is incremented
				// even on the call that reaches the end.
				_bAtEnd = !_it.MoveNext();
				Index += 1;
				return !_bAtEnd;
			}

			/// <summary>
			/// Forwards to the inner enumerator's Reset; an enumerator that does not support Reset
			/// throws there, after Index has already been set to -1.
			/// </summary>
			public void Reset()
			{
				_bAtEnd = false;
				Index = -1;
				_it.Reset();
			}

			#endregion
		}

	}

	#endregion

}
