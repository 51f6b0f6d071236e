/*
 * Copies the songs, videos and pictures registered for a target device from the master database
 * onto that device. It keeps one sync map per kind on the device, recording which source went to
 * which device file, and for a device with a model type it writes music.dap and video.dap index
 * files describing what was copied. syncToTargetCore lists sources from database views, runs a
 * delete pass for songs, art and video that each return a copy ticket, and then runs the copy
 * passes in the same order. It then builds the index files from the copy results and stamps sync
 * times in the database. The sync maps and device totals are saved in a finally block, so they are
 * written even after a cancel or stop.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Data;

using Zalnodor.Music.Types;
using Zalnodor.Music.File.Sync;
using Zalnodor.Music.File;
using Zalnodor.Music.Database.DAP;
using Zalnodor.Music.Database.DAP.DapBuilder;
using Zalnodor.Music.Analyze;
using Zalnodor.Utility;
using ProgressStatus = Zalnodor.Music.File.Sync.ProgressStatus;

namespace Zalnodor.Music.Database
{
    /// <summary>Music Editor Vｘ同期音楽ファイル生成機能</summary>
    public class KMEVXSynchronizer
    {
        /// <summary>
        /// Cast from the constructor argument to this concrete type, so any other IMasterDatabase2
        /// implementation fails there with an invalid cast. It supplies the views, picture lists,
        /// tables and transactions used throughout.
        /// </summary>
        private MasterDBObject3 _dbMaster;
        private ITargetDevice _dev;
        /// <summary>
        /// Extended device settings read once from _dev. They select the model type, album art and
        /// tag rewriting, and carry the song and video totals written back through
        /// SetTargetExtendInfo.
        /// </summary>
        private TargetExtendInfo _devExt;
        /// <summary>
        /// Filled by listupSong and listupVideo with the IDs whose file format the model's checker
        /// rejects, keyed by ID so each appears once; cleared at the start of every sync.
        /// </summary>
        private IUnSusuportedSongs _unsupportedSongs = new UnSusuportedSongs();
        /// <summary>
        /// Throttled wrapper around the caller's progress delegate, built in the constructor; every
        /// progress report in this class goes through it.
        /// </summary>
        private ProgressDelegate _progressCallback;
        private FileSyncCallback _problemCallback;
        /// <summary>
        /// Turns managed paths into real paths and real source paths back into managed paths whose
        /// UniqueID is used as the song key, so that UniqueID must equal SONG_ID for the lookups
        /// below.
        /// </summary>
        private ManagedPathContext _ctx;

        /// <summary>
        /// Bounding box for album art; pictures are scaled to fit it and written as JPEG, and the
        /// same box gives the width and height stored in the index.
        /// </summary>
        private readonly Size C_MAXSIZE_ART = new Size(220, 220);
        /// <summary>
        /// Bounding box for the picture inside a slideshow frame, before the shadow edges are
        /// added.
        /// </summary>
        private readonly Size C_MAXSIZE_SLD = new Size(480, 360);
        /// <summary>
        /// Width and height recorded for every slideshow entry: the 480 by 360 box plus 4 pixels
        /// each way for the 1 pixel left edge, 3 pixel right edge and 4 pixel bottom edge drawn
        /// around the picture.
        /// </summary>
        private readonly Size C_FINALSIZE_SLD = new Size(484, 364);

        public IUnSusuportedSongs UnsupportedSongs { get { return _unsupportedSongs; } }

        /// <summary>
        /// Keeps the device and callbacks, wraps the progress callback with throttling, and rejects
        /// unsupported model types before any file is touched.
        /// </summary>
        public KMEVXSynchronizer(IMasterDatabase2 dbMaster, ITargetDevice dev, ProgressDelegate progressCallback, FileSyncCallback problemCallback)
        {
            // 当メソッド引数。
            _dbMaster = (MasterDBObject3)dbMaster;
            _dev = dev;
            _devExt = TargetExtendInfo.GetTargetExtendInfo(dev);
            
            // 当メンバ変数 値設定。
            {
                // The wrapper reports straight away only when the tick counter has reached 100
                // since the last direct report; it then cancels any pending delayed report and
                // resets the counter. Otherwise it queues the latest values on the delay invoker
                // and returns true at once. A false answer from a delayed report is stored in
                // bProgressContinue and only seen on the next call, which then returns false
                // without calling the caller. Once false, the flag is never reset for this
                // instance.
                SafeTick progressTick = new SafeTick();
                IDelayInvoker delay = new DelayInvokerTimerImpl();
                bool bProgressContinue = true;
                _progressCallback = delegate(int now, int max)
                {
                    if (!bProgressContinue) return false;
                    
                    if (100 <= progressTick.TickCount)
                    {
                        delay.Cancel();

                        progressTick.Reset();
                        bProgressContinue = progressCallback(now, max);
                        return bProgressContinue;
                    }
                    else
                    {
                        delay.Invoke(100, delegate()
                        {
                            bProgressContinue = progressCallback(now, max);
                        });
                        return true;
                    }
                };
            }
            _problemCallback = problemCallback;

            // パラメータ正当性検査。
            if (_devExt.ModelType != "11JJN" && !string.IsNullOrEmpty(_devExt.ModelType))
            {
                throw new ArgumentException("プログラムエラー。サポート外のターゲットタイプです。");
            }
            _ctx = ManagedPathContext.Create();
        }

        /// <summary>
        /// These overloads resolve managed paths through _ctx; the third joins a plain file name
        /// onto a resolved directory.
        /// </summary>
        private string getFullPath(string smPath)
        {
            return _ctx.GetRealPath2(new ManagedFilePath(smPath));
        }
        private string getFullPath(IManagedFilePath mPath)
        {
            return _ctx.GetRealPath2(mPath);
        }
        private string getFullPath(IManagedFilePath mDir, string sFile)
        {
            return Path.Combine(_ctx.GetRealPath2(mDir), sFile);
        }

        /// <summary>マスターに同期を登録した曲をターゲットへ同期する。</summary>
        public bool SyncToTarget()
        {
            return syncToTargetCore(false);
        }

        public bool SyncDelete()
        {
            return syncToTargetCore(true);
        }

        /// <summary>
        /// Each index file is deleted inside its own try block, so a failure on music.dap is logged
        /// and the video.dap deletion is still attempted; nothing is rethrown to the caller.
        /// </summary>
        public void DeleteSystemFiles()
        {
            FileInfo infoMusicDap = new FileInfo(getFullPath(_dev.SystemFolder, "music.dap"));
            FileInfo infoVideoDap = new FileInfo(getFullPath(_dev.SystemFolder, "video.dap"));

            try
            {
                if (infoMusicDap.Exists)
                {
                    infoMusicDap.Delete();
                }
            }
            catch (Exception error)
            {
                ExceptionLog.Write(error, "KMEVXSynchronizer.DeleteSystemFiles");
            }
            try
            {
                if (infoVideoDap.Exists)
                {
                    infoVideoDap.Delete();
                }
            }
            catch (Exception error)
            {
                ExceptionLog.Write(error, "KMEVXSynchronizer.DeleteSystemFiles");
            }
        }

        /// <summary>
        /// Returns false when the user cancels or a problem answer stops the sync, and true
        /// otherwise. Exceptions other than these two and DiskFullException propagate after the
        /// finally block has saved the sync maps.
        /// </summary>
        private bool syncToTargetCore(bool bDeleteOnly)
        {
            // 目標の music.dap, video.dap を削除する
            FileInfo infoMusicDap = new FileInfo(getFullPath(_dev.SystemFolder, "music.dap"));
            FileInfo infoVideoDap = new FileInfo(getFullPath(_dev.SystemFolder, "video.dap"));
            if (infoMusicDap.Exists) infoMusicDap.Delete();
            if (infoVideoDap.Exists) infoVideoDap.Delete();

            // 同期プレーンの初期化
            Dictionary<string, DAPSongTrackForSync> dictSongs = new Dictionary<string, DAPSongTrackForSync>();
            Dictionary<string, DapPlaylist> dictPlaylists = new Dictionary<string, DapPlaylist>();
            Dictionary<string, DAPSongTrackForSync> dictVideo = new Dictionary<string, DAPSongTrackForSync>();
            Dictionary<string, DapPlaylist> dictPlistVideo = new Dictionary<string, DapPlaylist>();
            Dictionary<string, SyncPictureContents> dictPicts = new Dictionary<string, SyncPictureContents>();

            // 変数の初期化
            long totalSongSize = 0;
            long totalArtSize = 0;
            long totalVideoSize = 0;

            // 対象ファイルのリストアップ
            _unsupportedSongs.Clear();
            // In delete-only mode nothing is listed, so every pass below receives an empty source
            // sequence while still working against the loaded sync maps.
            if (!bDeleteOnly)
            {
                // listupSong runs before the playlist slideshow and video listings because all
                // three add to dictPicts, and each skips keys already present, so a picture shared
                // by several owners is converted once.
                totalSongSize = listupSong(dictSongs, _unsupportedSongs, dictPicts);
                listupPlaylistSlidShow(dictPicts);

                totalVideoSize = listupVideo(dictVideo, _unsupportedSongs, dictPicts);
                // The art weight is the total byte length of the source pictures, not of the
                // resized output files; it only sizes the art share of the progress bar.
                Utility.LoopContext.ForEach(dictPicts.Values, delegate(SyncPictureContents p)
                {
                    totalArtSize += p.Bytes.Length;
                });
            }
            // With album art disabled, the art pass receives no picture IDs.
            if (!_devExt.EnableAlbumArt) dictPicts.Clear();

            // 同期コアの初期化
            FileSynchronizer fs = new FileSynchronizer();
            ProgressStatus progress = new ProgressStatus();
            ProgressStatus.Phase phase = ProgressStatus.Phase.None;
            int index = 0;
            int count = 0;
            string file = string.Empty;

            // Shared by the three progress delegates. Outside the CopyFiles phase it keeps its
            // last value, so the reported percentage does not fall back when a new pass starts.
            int lastProgressPercentage = 0;
            // 進捗状態を確認するためのデリゲートを作成
            SubDelegate progressMusicCheck = delegate()
            {
                if (progress.GetProgress(ref phase, ref index, ref count, ref file))
                {
                    // コピー中はおおよそ99%が上限
                    if (phase == ProgressStatus.Phase.CopyFiles && count != 0 && (totalSongSize + totalVideoSize) != 0)
                    {
                        long musicProgress = totalSongSize * index / count;
                        long ratio = (musicProgress * 98) / (totalSongSize + totalArtSize + totalVideoSize);
                        lastProgressPercentage = (int)ratio;
                    }
                    if (!_progressCallback(lastProgressPercentage, 100))
                        throw new UserCancelException();
                }
            };
            SubDelegate progressArtCheck = delegate()
            {
                if (progress.GetProgress(ref phase, ref index, ref count, ref file))
                {
                    // コピー中はおおよそ99%が上限
                    if (phase == ProgressStatus.Phase.CopyFiles && count != 0 && (totalSongSize + totalVideoSize) != 0)
                    {
                        long artProgress = totalSongSize + totalArtSize * index / count;
                        long ratio = (artProgress * 98) / (totalSongSize + totalArtSize + totalVideoSize);
                        lastProgressPercentage = (int)ratio;
                    }
                    if (!_progressCallback(lastProgressPercentage, 100))
                        throw new UserCancelException();
                }
            };
            SubDelegate progressVideoCheck = delegate()
            {
                if (progress.GetProgress(ref phase, ref index, ref count, ref file))
                {
                    // コピー中はおおよそ99%が上限
                    if (phase == ProgressStatus.Phase.CopyFiles && count != 0 && (totalSongSize + totalVideoSize) != 0)
                    {
                        long videoProgress = totalSongSize + totalArtSize + totalVideoSize * index / count;
                        long ratio = (videoProgress * 98) / (totalSongSize + totalArtSize + totalVideoSize);
                        lastProgressPercentage = (int)ratio;
                    }
                    if (!_progressCallback(lastProgressPercentage, 100))
                        throw new UserCancelException();
                }
            };

            // 対象ファイルごとの同期状態ファイルを読み込む
            IDictionary<string, string> syncMusic = FileSynchronizer.LoadSyncXML(
                getFullPath(_dev.SystemFolder, "music.sync"),
                getFullPath(_dev.SongFolder));

            // ※___art.syncとartフォルダの内容は常に一致していることが保証されています。（マスター同期データ管理）
            string artBase = getFullPath(_dev.SystemFolder, "art");
            string artSync = getFullPath(_dev.SystemFolder, "art.sync");
            IDictionary<string, string> syncArt = FileSynchronizer.LoadSyncXML(artSync, artBase);

            // （ビデオ用）
            IDictionary<string, string> syncVideo = FileSynchronizer.LoadSyncXML(
                getFullPath(_dev.SystemFolder, "video.sync"),
                getFullPath(_dev.VideoFolder));

            try
            {
                FileSynchronizer.StandardSyncManager sm4from = new FileSynchronizer.StandardSyncManager();
                // maxi-v03用の特殊処理
                if (_devExt.EnableUpdateTag)
                {
                    SubDelegate<FileSynchronizer.ISourceInfo, FileSynchronizer.IDestInfo> orgCopy = sm4from.CopyImpl;

                    sm4from.CopyImpl = delegate(FileSynchronizer.ISourceInfo src, FileSynchronizer.IDestInfo dst)
                        {
                            orgCopy(src, dst);

                            try
                            {
                                FileInfo infoDst = new FileInfo(dst.FullName);
                                // The write time produced by the copy is read before the tags are
                                // written and put back afterwards, so rewriting the tags does not
                                // change the time stamp of the device file.
                                DateTime fileDT = infoDst.LastWriteTime;

                                // タグ設定用データ
                                string srcUniqueID = _ctx.GetManagedPath(src.FullName).UniqueID;
                                // The source path must map back to a key of dictSongs; a missing
                                // key raises KeyNotFoundException, which the NotSupportedException
                                // handler below does not catch.
                                DAPSongTrackForSync track = dictSongs[srcUniqueID];
                                SongInfo si = new SongInfo();
                                {
                                    si.SONG_NAME = track.TrackName;
                                    si.GENRE_NAME = track.GenreName;
                                    si.ARTIST_NAME = track.ArtistName;
                                    si.ALBUM_NAME = track.AlbumName;
                                    si.ALBUM_TRACK = track.AlbumTrack;
                                    si.YEAR = track.Year;
                                }
                                // タグ設定
                                ISongFile racSong = SongFinder.GetSongFile(dst.FullName);
                                racSong.writeSongInfo(si);
                                infoDst.LastWriteTime = fileDT;
                            }
                            catch (NotSupportedException)
                            {
                                // 複数音楽データ混在ファイル等は、サポート外とする。
                            }
                        };
                }

                // 音楽ファイルの比較および、削除と転送
                string sMusicRoot = getFullPath(_dev.SongFolder);
                // Sorted source paths of all listed songs; the same sequence feeds both the path
                // resolver and the delete pass, so destination names follow this order.
                IEnumerable<string> itFromSong = FileSynchronizer.SortPath(
                    LoopContext.Convert<DAPSongTrackForSync, string>(dictSongs.Values, delegate(DAPSongTrackForSync o)
                        { return o.FromPath; }));

                IDictionary<string, string> fileResolverSong = null;
                // An empty model type places files under artist and album folders made from the
                // database names; otherwise the standard resolver is used, together with the
                // existing music sync map.
                if (string.IsNullOrEmpty(_devExt.ModelType))
                {
                    fileResolverSong = createArtistAlbumPathResolver(
                        sMusicRoot, itFromSong, dictSongs);
                }
                else
                {
                    fileResolverSong = FileSynchronizer.CreateStandardSyncFilePathResolver(
                        sMusicRoot, itFromSong, syncMusic);
                }
                // The status object is cleared and its cancel check swapped before each pass, so
                // the percentage formula always matches the kind of file being processed.
                progress.Clear();
                progress.CheckCancel = progressMusicCheck;
                // This pass only compares sources with the sync map and deletes what is no longer
                // wanted; the copies it decides on are carried out later by SyncCopy with the
                // returned ticket.
                FileSynchronizer.ISyncCopyTicket copyTicketSong =
                    fs.SyncDelete(
                            itFromSong, sMusicRoot,
                            fileResolverSong,
                            syncMusic,
                            progress,
                            sm4from,
                            _problemCallback);

                // アルバムアート同期ファイル削除と転送
                IEnumerable<string> itFromArt = createPictSourceSeq(dictPicts.Keys);
                IDictionary<string, string> fileResolverArt = createAlbumartPathResolver(
                    artBase,
                    itFromArt,
                    syncArt);
                progress.Clear();
                progress.CheckCancel = progressArtCheck;
                FileSynchronizer.ISyncCopyTicket copyTicketArt =
                    fs.SyncDelete(
                        itFromArt, artBase,
                        fileResolverArt,
                        syncArt,
                        progress,
                        createAlbumArtSyncManager(dictPicts),
                        _problemCallback);

                // ビデオファイル
                string sVideoRoot = getFullPath(_dev.VideoFolder);
                IEnumerable<string> itFromVideo = FileSynchronizer.SortPath(
                    LoopContext.Convert<DAPSongTrackForSync, string>(dictVideo.Values, delegate(DAPSongTrackForSync o)
                { return o.FromPath; }));


                IDictionary<string, string> fileResolverVideo = null;
                if (string.IsNullOrEmpty(_devExt.ModelType))
                {
                    fileResolverVideo = createArtistAlbumPathResolver(
                        sVideoRoot, itFromVideo, dictVideo);
                }
                else
                {
                    fileResolverVideo = FileSynchronizer.CreateStandardSyncFilePathResolver(
                        sVideoRoot, itFromVideo, syncVideo);
                }
                progress.Clear();
                progress.CheckCancel = progressVideoCheck;
                FileSynchronizer.ISyncCopyTicket copyTicketVideo =
                    fs.SyncDelete(
                            itFromVideo, sVideoRoot,
                            fileResolverVideo,
                            syncVideo,
                            progress,
                            new FileSynchronizer.StandardSyncManager(),
                            _problemCallback);

                // 変更を反映して
                progress.Clear();
                progress.CheckCancel = progressMusicCheck;
                IDictionary<string, string> changeList = fs.SyncCopy(copyTicketSong);
                progress.Clear();
                progress.CheckCancel = progressArtCheck;
                IDictionary<string, string> changeListArt = fs.SyncCopy(copyTicketArt);
                progress.Clear();
                progress.CheckCancel = progressVideoCheck;
                IDictionary<string, string> changeListVideo = fs.SyncCopy(copyTicketVideo);

                // システムファイルの格納
                if (!string.IsNullOrEmpty(_devExt.ModelType))
                {
                    if (0 < changeList.Count)
                    {
                        // This must run before listupPlaylist: it drops tracks that were not
                        // copied and fills in device paths, so playlists and the index refer only
                        // to files on the device.
                        setupFilePath_and_removeErrorTrack(dictSongs, changeList, changeListArt);

                        dictPlaylists = listupPlaylist(dictSongs, PlaylistContentsKind.Song, changeListArt);
                        List<DapExtensiblePlaylist> exPlaylists = new List<DapExtensiblePlaylist>();
                        // The extensible song playlists are built from dictSongs after the drop,
                        // so only copied songs are placed in categories.
                        listupExPlaylist(exPlaylists, dictSongs);
                        using (Stream dapStream = System.IO.File.Create(infoMusicDap.FullName))
                        {
                            DapWriter.Write(dapStream,
                                DAPFeature.Sabi | DAPFeature.SlidShow | DAPFeature.Picture,
                                CastUtility.Cast<IDapTrack>(dictSongs.Values),
                                CastUtility.Cast<IDapPlaylist>(dictPlaylists.Values),
                                exPlaylists,
                                DAP.DapBuilder.DapBuilder.UnknownName_Song);
                        }
                    }
                    if (0 < changeListVideo.Count)
                    {
                        setupFilePath_and_removeErrorTrack(dictVideo, changeListVideo, changeListArt);
                        // Passing null for the art map gives video playlists no slideshow
                        // pictures, and video tracks get no art path because changeListArt only
                        // holds picture IDs.
                        dictPlistVideo = listupPlaylist(dictVideo, PlaylistContentsKind.Video, null);
                        using (Stream dapStream = System.IO.File.Create(infoVideoDap.FullName))
                        {
                            List<DapExtensiblePlaylist> exPlaylists = new List<DapExtensiblePlaylist>();
                            listupVideoPlaylist(exPlaylists, dictPlistVideo, dictVideo, changeListVideo);

                            DapWriter.Write(dapStream,
                                DAPFeature.Picture,
                                CastUtility.Cast<IDapTrack>(dictVideo.Values),
                                CastUtility.Cast<IDapPlaylist>(dictPlistVideo.Values),
                                exPlaylists,
                                DAP.DapBuilder.DapBuilder.UnknownName_Video);
                        }
                    }
                }
                
                // Fill to finish.
                _progressCallback(100, 100);

                // One time string is used for every record stamped in this transaction, so songs,
                // playlists and the database attribute row carry the same sync time.
                string syncDT = TableUtilitiy.CurrentDateTimeStr();
                using (IDbTransaction tran = _dbMaster.BeginTrans())
                {
                    // 新しい同期データを作成する
                    updateSongSyncDateTime(changeList, syncDT);
                    updateSongSyncDateTime(changeListVideo, syncDT);
                    updatePlaylistSyncDateTime(dictPlaylists, syncDT);
                    updatePlaylistSyncDateTime(dictPlistVideo, syncDT);
                    updateSyncDateTime(syncDT);

                    // 同期状態をデバイスへ保存
                    _devExt.TotalSongCount = 0;
                    _devExt.TotalSongFileSize = 0;
                    foreach (string syncedFile in changeList.Values)
                    {
                        _devExt.TotalSongCount += 1;
                        _devExt.TotalSongFileSize += (ulong)getFileSize(syncedFile);
                    }
                    _devExt.TotalVideoCount = 0;
                    _devExt.TotalVideoFileSize = 0;
                    foreach (string syncedFile in changeListVideo.Values)
                    {
                        _devExt.TotalVideoCount += 1;
                        _devExt.TotalVideoFileSize += (ulong)getFileSize(syncedFile);
                    }

                    TargetExtendInfo.SetTargetExtendInfo(_dev, _devExt);
                    _dbMaster.UpdateDevice(_dev);

                    tran.Commit();
                }
            }
            catch (UserCancelException)
            {
                return false;
            }
            catch (ErrorStopException)
            {
                return false;
            }
            finally
            {
                FileSynchronizer.CountAndSize countMusic = new FileSynchronizer.CountAndSize(0L, 0L);
                FileSynchronizer.CountAndSize countArt = new FileSynchronizer.CountAndSize(0L, 0L);
                FileSynchronizer.CountAndSize countVideo = new FileSynchronizer.CountAndSize(0L, 0L);
                try
                {
                    // An empty map removes its sync file instead of saving an empty one.
                    if (0 < syncMusic.Count)
                    {
                        countMusic = FileSynchronizer.SaveSyncXML(
                            getFullPath(_dev.SystemFolder, "music.sync"),
                            getFullPath(_dev.SongFolder),
                            syncMusic, delegate(string f) { return getFileSize(f); });
                    }
                    else
                    {
                        FileInfo fi = new FileInfo(getFullPath(_dev.SystemFolder, "music.sync"));
                        if (fi.Exists) fi.Delete();
                    }
                }
                catch (DiskFullException e)
                {
                    countMusic = new FileSynchronizer.CountAndSize(e.Count, e.Size);
                }
                try
                {
                    if (0 < syncArt.Count)
                    {
                        FileSynchronizer.SaveSyncXML(
                            artSync, artBase, syncArt, delegate(string f) { return getFileSize(f); });
                    }
                    else
                    {
                        FileInfo fi = new FileInfo(artSync);
                        if (fi.Exists) fi.Delete();

                        try
                        {
                            DirectoryInfo di = new DirectoryInfo(artBase);
                            // The art folder is removed only when it exists with no files and no
                            // subfolders; a failure is logged and ignored so the video map is
                            // still saved.
                            if (di.Exists && 0>=di.GetFiles().Length && 0>=di.GetDirectories().Length)
                            {
                                di.Delete();
                            }
                        }
                        catch (Exception error)
                        {
                            ExceptionLog.Write(error, "Sync.DeleteArtDir");
                        }
                    }
                }
                catch (DiskFullException e)
                {
                    countArt = new FileSynchronizer.CountAndSize(e.Count, e.Size);
                }
                try
                {
                    if (0 < syncVideo.Count)
                    {
                        countVideo = FileSynchronizer.SaveSyncXML(
                            getFullPath(_dev.SystemFolder, "video.sync"),
                            getFullPath(_dev.VideoFolder),
                            syncVideo, delegate(string f) { return getFileSize(f); });
                    }
                    else
                    {
                        FileInfo fi = new FileInfo(getFullPath(_dev.SystemFolder, "video.sync"));
                        if (fi.Exists) fi.Delete();
                    }
                }
                catch (DiskFullException e)
                {
                    countVideo = new FileSynchronizer.CountAndSize(e.Count, e.Size);
                }

                // Commits the device totals from the saved sync maps in their own transaction,
                // independent of whether the first transaction ran.
                using (IDbTransaction tran = _dbMaster.BeginTrans())
                {
                    _devExt.TotalSongCount = (int)countMusic.Count;
                    _devExt.TotalSongFileSize = (ulong)countMusic.Size;
                    _devExt.TotalVideoCount = (int)countVideo.Count;
                    _devExt.TotalVideoFileSize = (ulong)countVideo.Size;
                    TargetExtendInfo.SetTargetExtendInfo(_dev, _devExt);
                    _dbMaster.UpdateDevice(_dev);

                    tran.Commit();
                }
            }

            return true;
        }

        /// <summary>
        /// 曲トラックのリストアップ
        /// </summary>
        private long listupSong(Dictionary<string, DAPSongTrackForSync> dictSongs,
            IUnSusuportedSongs unsupported,
            IDictionary<string, SyncPictureContents> dictPicts)
        {
            long totalSize = 0;
            unsupported.Clear();
            dictSongs.Clear();

            // The checker is chosen by model type, so an empty model type uses the default entry
            // of AvailableMap.
            IAvailableChecker checker = AvailableMap.Default[_devExt.ModelType];

            // アルバムスライドショー取得用
            Dictionary<string, IList<string>> album2SlidContId = new Dictionary<string, IList<string>>();
            using (DataView songs = _dbMaster.CreateCustomFilteredView(_dev.TargetID, string.Empty, null, null))
            {
                foreach (DataRowView row in songs)
                {
                    string songID = (string)row["SONG_ID"];
                    string path = getFullPath((string)row["IMPORT_FOLDER"]);
                    string file = (string)row["FILE_NAME"];
                    string sPath = Path.Combine(path, file);

                    // Rejected songs are recorded once and not listed; accepted rows whose ID is
                    // already present are skipped.
                    if (!checker.CheckSong(sPath))
                    {
                        if (!unsupported.ContainsKey(songID))
                        {
                            unsupported.Add(songID, UnsuportedReason.UnsupportedFileFormat);
                        }
                    }
                    else if (!dictSongs.ContainsKey(songID))
                    {
                        FileInfo info = null;
                        // FileInfo creation is retried as long as the problem callback asks to
                        // retry. Skip moves on to the next row, while Stop throws
                        // ErrorStopException; since this runs before the try in syncToTargetCore,
                        // that exception reaches the caller.
                        if (!AutoRetry(delegate(){
                                info = new FileInfo(sPath);
                                },
                            delegate(Exception exp){
                                return _problemCallback(FileSyncProblem.ReadError, sPath, null, exp);
                            }))
                        {
                            continue;
                        }
                        // A source file that does not exist is silently left out and not recorded
                        // as unsupported.
                        if(info.Exists)
                        {
                            totalSize += info.Length;

                            DAPSongTrackForSync track = createDAPSong(row, dictPicts);

                            string albName = (string)row["ALBUM_NAME"];

                            // The first track of each album name creates the slideshow list, and
                            // later tracks share that same list object. setupFilePath relies on
                            // this sharing to build each album slideshow once.
                            if (!album2SlidContId.ContainsKey(albName))
                            {
                                List<string> slidContList = new List<string>();
                                album2SlidContId.Add(albName, slidContList);
                                track.AlbumSlideshowPicts = slidContList;

                                // Album pictures are read with target 0, unlike playlist pictures,
                                // which use the device target ID.
                                IList<IPictureContents> albumPicts = _dbMaster.ReadPictureList(0, albName);
                                foreach (IPictureContents pict in albumPicts)
                                {
                                    // The "_sld" suffix separates a slideshow copy from album art
                                    // of the same picture. The art resolver and copy delegate use
                                    // the suffix to choose BMP and the framed rendering.
                                    string pictSldName = pict.UniqueID + "_sld";
                                    track.AlbumSlideshowPicts.Add(pictSldName);
                                    if (!dictPicts.ContainsKey(pictSldName))
                                    {
                                        SyncPictureContents pictSld = new SyncPictureContents(pict, C_FINALSIZE_SLD);
                                        dictPicts.Add(pictSldName, pictSld);
                                    }
                                }
                            }
                            else
                            {
                                track.AlbumSlideshowPicts = album2SlidContId[albName];
                            }

                            dictSongs.Add(songID, track);
                        }
                    }
                }
            }
            return totalSize;
        }
        /// <summary>
        /// プレイリストスライドショー情報の抜け漏れチェック
        /// </summary>
        private void listupPlaylistSlidShow(IDictionary<string, SyncPictureContents> dictPicts)
        {
            // プレイリストスライドショー取得用
            foreach (string playlistKey in _dbMaster.GetAllPlaylistNames(_dev.TargetID, PlaylistContentsKind.Song).Values)
            {
                using (DataView songView = _dbMaster.CreateCustomFilteredView(_dev.TargetID, playlistKey, null, null))
                {
                    // The view is disposed by the using block before continue skips an empty
                    // playlist.
                    if (songView.Count < 1) continue;
                }
                foreach (IPictureContents pict in _dbMaster.ReadPictureList(_dev.TargetID, playlistKey))
                {
                    string pictSldName = pict.UniqueID + "_sld";

                    if (!dictPicts.ContainsKey(pictSldName))
                    {
                        SyncPictureContents pictSld = new SyncPictureContents(pict, C_FINALSIZE_SLD);
                        dictPicts.Add(pictSldName, pictSld);
                    }
                }
            }
        }

        /// <summary>
        /// Throws if the file is missing, since Length is read without an Exists check.
        /// </summary>
        private static long getFileSize(string filePath)
        {
            FileInfo info = new FileInfo(filePath);

            return info.Length;
        }

        /// <summary>
        /// Converts each source path key to its UniqueID before matching SONG_ID rows; rows are
        /// selected with target ID 0.
        /// </summary>
        private void updateSongSyncDateTime<TValue>(IDictionary<string, TValue> fileMap, string sSyncDT)
        {
            // 効率のため、フルパスと共に値を備えたデータ構造へ変換する。
            Dictionary<string, TValue> keySet = new Dictionary<string, TValue>();
            foreach (string sFile in fileMap.Keys)
            {
                keySet.Add(_ctx.GetManagedPath(sFile).UniqueID, fileMap[sFile]);
            }

            // 同期日付の書き込み
            updateRecordSyncDateTime("T_SONG_MASTER", "SONG_ID", keySet, sSyncDT, 0);
        }

        private void updatePlaylistSyncDateTime<TValue>(IDictionary<string, TValue> playlistMap, string sSyncDT)
        {
            updateRecordSyncDateTime("T_PLAYLIST", "PLAYLIST_NAME", playlistMap, sSyncDT, _dev.TargetID);
        }

        /// <summary>
        /// Loads the whole table, stamps SYNCHRONIZED on rows with the given TARGET_ID whose key
        /// column is in keySet, and saves all changes through the adapter. Rows outside keySet keep
        /// their previous time.
        /// </summary>
        private void updateRecordSyncDateTime<TValue>(string tableName, string keyName, IDictionary<string, TValue> keySet, string sSyncDT, uint targetID)
        {
            DataTable dataTable = _MasterDatabaseAccessor2.GetTable(_dbMaster, tableName);
            AdapterSubset adapter = _MasterDatabaseAccessor2.GetAdapter(_dbMaster, tableName);

            // The target ID is an unsigned integer formatted straight into the filter expression,
            // so it needs no quoting.
            DataRow[] rows = dataTable.Select(string.Format("{0}={1}", "TARGET_ID", targetID));
            foreach (DataRow row in rows)
            {
                string id = (string)row[keyName];
                if (keySet.ContainsKey(id))
                {
                    row.BeginEdit();
                    row["SYNCHRONIZED"] = sSyncDT;
                    row.EndEdit();
                }
            }

            adapter.Update(dataTable);
        }

        /// <summary>
        /// Keeps a single attribute row keyed by ATT_ID 1 and ATT_SUB_ID 2 holding the last sync
        /// time and the machine name. The row is created on first use and updated in place
        /// afterwards.
        /// </summary>
        private void updateSyncDateTime(string sSyncDT)
        {
            // 同期時刻情報
            DataTable dbPropTable = _MasterDatabaseAccessor2.GetTable(_dbMaster, "T_DBATT");
            AdapterSubset dbPropAdapter = _MasterDatabaseAccessor2.GetAdapter(_dbMaster, "T_DBATT");
            DataRow[] dbPropell = dbPropTable.Select(string.Format("{0}={1} and {2}={3}",
            "ATT_ID", 1, "ATT_SUB_ID", 2));
            // A new row also gets CREATED; an existing row only has MODIFIED refreshed.
            if (dbPropell.Length < 1)
            {
                DataRow newRow = dbPropTable.NewRow();
                newRow.BeginEdit();
                newRow["ATT_ID"] = 1;
                newRow["ATT_SUB_ID"] = 2;
                newRow["STR_VALUE1"] = newRow["CREATED"] = newRow["MODIFIED"] = sSyncDT;
                newRow["STR_VALUE2"] = Environment.MachineName;
                newRow.EndEdit();
                dbPropTable.Rows.Add(newRow);
            }
            else
            {
                DataRow row = dbPropell[0];
                row.BeginEdit();
                row["STR_VALUE1"] = row["MODIFIED"] = sSyncDT;
                row["STR_VALUE2"] = Environment.MachineName;
                row.EndEdit();
            }

            dbPropAdapter.Update(dbPropTable);
        }

        /// <summary>
        /// Works like listupSong but checks the movie format, builds no album slideshows and does
        /// not clear the unsupported list. Videos are keyed by SONG_ID in their own dictionary.
        /// </summary>
        private long listupVideo(Dictionary<string, DAPSongTrackForSync> dictVideo,
            IUnSusuportedSongs unsupported,
            IDictionary<string, SyncPictureContents> dictPicts)
        {
            long totalSize = 0;
            // The unsupported list already holds listupSong's songs; videos are added to it.
            dictVideo.Clear();

            IAvailableChecker checker = AvailableMap.Default[_devExt.ModelType];

            using (DataView songs = _dbMaster.CreateCustomFilteredView(
                _dev.TargetID, "\t", // SONG_NAME が \t のものは存在しない
                null, null))
            {
                foreach (DataRowView row in songs)
                {
                    string songID = (string)row["SONG_ID"];
                    string path = getFullPath((string)row["IMPORT_FOLDER"]);
                    string file = (string)row["FILE_NAME"];
                    string sPath = Path.Combine(path, file);

                    if (!checker.CheckMovie(sPath))
                    {
                        if (!unsupported.ContainsKey(songID))
                        {
                            unsupported.Add(songID, UnsuportedReason.UnsupportedFileFormat);
                        }
                    }
                    else if (!dictVideo.ContainsKey(songID))
                    {
                        FileInfo info = null;
                        if (!AutoRetry(delegate()
                        {
                            info = new FileInfo(sPath);
                        },
                            delegate(Exception exp)
                            {
                                return _problemCallback(FileSyncProblem.ReadError, sPath, null, exp);
                            }))
                        {
                            continue;
                        }
                        if (info.Exists)
                        {
                            totalSize += info.Length;
                            dictVideo.Add(songID, createDAPSong(row, dictPicts));
                        }
                    }
                }
            }

            return totalSize;
        }

        /// <summary>
        /// Second argument maps source paths to copied device files, third maps picture IDs to art
        /// files. Tracks not in the second map are removed, and the rest get device paths, art
        /// details and slideshow entries.
        /// </summary>
        private void setupFilePath_and_removeErrorTrack(
            IDictionary<string, DAPSongTrackForSync> dictSongs,
            IDictionary<string, string> syncMusic,
            IDictionary<string, string> syncArt)
        {
            // フルパス返還用オブジェクトの作成
            string sTargetPath = getFullPath(_dev.TargetFolder);

            // to Short-File-Name
            string sTargetPathShort = FileUtil.ToShortPathName(sTargetPath).ToUpper();

            // to Base-Dir
            sTargetPath = DapPath.BaseDirectory(sTargetPath);
            sTargetPathShort = DapPath.BaseDirectory(sTargetPathShort);

            // to Base-Dir
            string sSystemPath = getFullPath(_dev.SystemFolder);
            string sSystemPathShort = FileUtil.ToShortPathName(sSystemPath).ToUpper();
            sSystemPath = DapPath.BaseDirectory(sSystemPath);
            sSystemPathShort = DapPath.BaseDirectory(sSystemPathShort);

            // スライドショーの共通化用
            Dictionary<IList<string>, IList<IDapPictInfo>> generatedSlidShow = new Dictionary<IList<string>, IList<IDapPictInfo>>();

            // 曲情報を更新
            foreach (string id in new List<string>(dictSongs.Keys))
            {
                string key = dictSongs[id].FromPath;

                if (!syncMusic.ContainsKey(key))
                {
                    // マスターには存在するが、同期指示がない、または、同期エラーの楽曲
                    dictSongs.Remove(id);
                    continue;
                }
                DAPSongTrackForSync s = dictSongs[id];
                string file = syncMusic[key];
                string shortFile = FileUtil.ToShortPathName(file).ToUpper();
                // With base "E:/MEDIA/" and file "E:\MEDIA\MUSIC\a.mp3", the relative path is
                // "MUSIC/a.mp3", so FolderName becomes "/MUSIC/" and FileName "a.mp3". The short
                // names follow the same steps from the uppercased short path.
                s.FolderName = '/' + DapPath.DapDirectory(sTargetPath, file);
                s.FileName = DapPath.DapFile(sTargetPath, file);
                s.ShortFolderName = '/' + DapPath.DapDirectory(sTargetPathShort, shortFile);
                s.ShortFileName = DapPath.DapFile(sTargetPathShort, shortFile);

                // Art details are filled only when the track has a picture, that picture was
                // copied, and the file still exists; otherwise the track keeps no art path.
                if (!string.IsNullOrEmpty(s.PictID) && syncArt.ContainsKey(s.PictID))
                {
                    string pictFile = syncArt[s.PictID];
                    FileInfo info = new FileInfo(pictFile);
                    if (info.Exists)
                    {
                        s.PictFileName = DapPath.DapRelativePath(sSystemPath, pictFile);
                        s.PictFileSize = (int)info.Length;
                        // size.
                        {
                            // The stored size is the original size scaled into 220 by 220,
                            // matching what the copy delegate wrote. For example, 500 by 400 gives
                            // ratios 0.44 and 0.55, so 0.44 and 220 by 176.
                            Size p = calcPictSize(s.PictSizeOrg, C_MAXSIZE_ART);

                            s.PictWidth = p.Width;
                            s.PictHeight = p.Height;
                        }
                    }
                }
                if (generatedSlidShow.ContainsKey(s.AlbumSlideshowPicts))
                {
                    s.AlbumSlideShow = generatedSlidShow[s.AlbumSlideshowPicts];
                }
                else
                {
                    List<IDapPictInfo> slidshowFiles = new List<IDapPictInfo>();
                    s.AlbumSlideShow = slidshowFiles;
                    generatedSlidShow.Add(s.AlbumSlideshowPicts, s.AlbumSlideShow);

                    foreach (string pict in s.AlbumSlideshowPicts)
                    {
                        // Slides that were not copied, for example when art is disabled, are left
                        // out, so a slideshow may be shorter than its picture list.
                        if (!syncArt.ContainsKey(pict))
                        {
                            continue;
                        }
                        string pictFile = syncArt[pict];
                        FileInfo info = new FileInfo(pictFile);
                        if (info.Exists)
                        {
                            DapPictInfo p = new DapPictInfo();
                            p.PictFileName = DapPath.DapRelativePath(sSystemPath, pictFile);
                            p.PictFileSize = (int)info.Length;
                            p.PictWidth = C_FINALSIZE_SLD.Width;
                            p.PictHeight = C_FINALSIZE_SLD.Height;
                            slidshowFiles.Add(p);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one playlist per name of the given kind that has at least one row for the target.
        /// Its tracks are taken in view order and kept only if they are in dictSyncSongID. Such a
        /// playlist is still created when none of its tracks were copied.
        /// </summary>
        private Dictionary<string, DapPlaylist> listupPlaylist<T>(IDictionary<string, T> dictSyncSongID, PlaylistContentsKind kind, IDictionary<string, string> syncArt)
        {
            // A null art map becomes an empty one, which leaves every slideshow empty.
            if (syncArt == null) syncArt = new Dictionary<string, string>();
            Dictionary<string, DapPlaylist> playlists = new Dictionary<string, DapPlaylist>();

            foreach (string plName in _dbMaster.GetAllPlaylistNames(_dev.TargetID, kind).Values)
            {
                using (DataView songs = _dbMaster.CreateCustomFilteredView(_dev.TargetID, plName, null, null))
                {
                    if (songs.Count < 1) continue;
                    DapPlaylist list = new DapPlaylist(plName);
                    playlists.Add(plName, list);
                    foreach (DataRowView row in songs)
                    {
                        string songID = (string)row["SONG_ID"];
                        if (!dictSyncSongID.ContainsKey(songID)) continue;
                        list.Tracks.Add(new DAPTrackID(songID));
                    }

                    // Slideshow files are made relative to the system folder base, as in
                    // setupFilePath.
                    string sDapBase = getFullPath(_dev.SystemFolder);
                    sDapBase = DapPath.BaseDirectory(sDapBase);
                    foreach (IPictureContents pict in _dbMaster.ReadPictureList(_dev.TargetID, plName))
                    {
                        string pictSldName = pict.UniqueID + "_sld";

                        if (!syncArt.ContainsKey(pictSldName))
                        {
                            continue;
                        }
                        string pictFile = syncArt[pictSldName];
                        FileInfo info = new FileInfo(pictFile);
                        if (info.Exists)
                        {
                            DapPictInfo p = new DapPictInfo();
                            p.PictFileName = DapPath.DapRelativePath(sDapBase, pictFile);
                            p.PictFileSize = (int)info.Length;
                            p.PictWidth = C_FINALSIZE_SLD.Width;
                            p.PictHeight = C_FINALSIZE_SLD.Height;
                            list.SlideShow.Add(p);
                        }
                    }
                }
            }
            return playlists;
        }

        /// <summary>拡張プレイリストのリストアップ</summary>
        private void listupExPlaylist<T>(List<DapExtensiblePlaylist> exPlaylists, IDictionary<string, T> dictSyncSongID)
        {
            // The view is copied into a table and disposed right away; only the table is used
            // after this.
            DataView songs = _dbMaster.CreateCustomFilteredView(_dev.TargetID, string.Empty, null, null);

            using (DataTable table = songs.ToTable())
            {
                songs.Dispose();
                songs = null;

                // カテゴリごとにインデックスと曲名を保持
                List<ITrackID>[] songIDByCategory = new List<ITrackID>[14];
                List<ITrackID>[] songIDByCategory4 = new List<ITrackID>[5];
                Dictionary<ITrackID, string> dictSongName = new Dictionary<ITrackID, string>();

                // 各カテゴリを初期化
                List<ITrackID>[][] jagList = new List<ITrackID>[][] { songIDByCategory, songIDByCategory4 };
                foreach (List<ITrackID>[] items in jagList)
                {
                    for (int iCat = 0; iCat < items.Length; iCat++)
                    {
                        items[iCat] = new List<ITrackID>();
                    }
                }

                // 曲情報をカテゴリ別に分割
                string sSomaticExpr = string.Format("{0}=2 and 1<={1} and {1}<=13",
                    "_ANA_F",
                    "_SOM_X");
                foreach (DataRow row in table.Select(sSomaticExpr))
                {
                    string songId = (string)row["SONG_ID"];
                    // A song repeated in the view is put in its category once.
                    if (dictSyncSongID.ContainsKey(songId) && !dictSongName.ContainsKey(new DAPTrackID(songId)))
                    {
                        // Each song goes into its 13-category bucket and the bucket given by
                        // Conv13To4, so every 13-category list feeds exactly one 4-category list.
                        int index = (int)row["_SOM_X"];
                        int index4 = (int)SoundNavigator.Conv13To4((SoundNavigator.CategoryID)index);

                        string songName = (string)row["SONG_NAME"];

                        DAPTrackID track = new DAPTrackID(songId);
                        songIDByCategory[index].Add(track);
                        songIDByCategory4[index4].Add(track);
                        dictSongName.Add(track, songName);
                    }
                }

                DapExtensiblePlaylist_DALVITRO13 playlistDALVITRO = new DapExtensiblePlaylist_DALVITRO13();
                DapExtensiblePlaylist_DALVITRO4 playlistDALVITRO4 = new DapExtensiblePlaylist_DALVITRO4();
                DapExtensiblePlaylist_DALVITRO4To13 playlist4To13 = new DapExtensiblePlaylist_DALVITRO4To13();
                // カテゴリごとにプレイリストを追加
                for (int iCat = 1; iCat <= 13; iCat++)
                {
                    ITrackID[] items = songIDByCategory[iCat].ToArray();
                    Array.Sort(items, delegate(ITrackID a, ITrackID b)
                    {
                        return StringComparer.Ordinal.Compare(dictSongName[a], dictSongName[b]);
                    });
                    playlistDALVITRO.AddPlaylist(SoundNavigator.GetCategoryName((SoundNavigator.CategoryID)iCat), items);
                }
                for (int iCat = 1; iCat <= 4; iCat++)
                {
                    ITrackID[] items = songIDByCategory4[iCat].ToArray();
                    Array.Sort(items, delegate(ITrackID a, ITrackID b)
                    {
                        return StringComparer.Ordinal.Compare(dictSongName[a], dictSongName[b]);
                    });
                    playlistDALVITRO4.AddPlaylist(SoundNavigator.GetCategoryName4((SoundNavigator.CategoryID4)iCat), items);
                }

                // The four index groups together cover 0 to 12, thirteen positions, one for each
                // 13-category list added above in order.
                playlist4To13.AddPlaylist(SoundNavigator.GetCategoryName4(SoundNavigator.CategoryID4.Soft),
                                            new int[] { 0, 1, 2, 3 });

                playlist4To13.AddPlaylist(SoundNavigator.GetCategoryName4(SoundNavigator.CategoryID4.Standard),
                                            new int[] { 4, 5, 6 });

                playlist4To13.AddPlaylist(SoundNavigator.GetCategoryName4(SoundNavigator.CategoryID4.Stylish),
                                            new int[] { 7, 8, 9 });

                playlist4To13.AddPlaylist(SoundNavigator.GetCategoryName4(SoundNavigator.CategoryID4.Aggressive),
                                            new int[] { 10, 11, 12 });



                // The lists are added in the order 13-category, 4-category, then the linking
                // table.
                exPlaylists.Add(playlistDALVITRO);
                exPlaylists.Add(playlistDALVITRO4);
                exPlaylists.Add(playlist4To13);

            }
        }

        /// <summary>
        /// Builds one extensible video playlist holding every named playlist that has at least one
        /// copied video. It returns false when there are no playlists, no copied videos, or nothing
        /// was added.
        /// </summary>
        private bool listupVideoPlaylist(
            List<DapExtensiblePlaylist> exPlaylists,
            IDictionary<string, DapPlaylist> dictPlaylists,
            IDictionary<string, DAPSongTrackForSync> dictTracks,
            IDictionary<string, string> dictSyncVideoFile)
        {
            if (dictPlaylists.Count < 1) { return false; }
            if (dictSyncVideoFile.Count < 1) { return false; }

            string strMediaFolder = getFullPath(_dev.TargetFolder);

            DapExtensiblePlaylist_Video playlistVideo = new DapExtensiblePlaylist_Video(); // Create new Instance for Exit Each.
            foreach (DapPlaylist playlist in dictPlaylists.Values)
            {
                string plName = playlist.Name;
                if (string.IsNullOrEmpty(plName))
                {
                    continue;
                }

                List<DapExtensibleVideoTrack> videos = new List<DapExtensibleVideoTrack>();
                foreach (DAPTrackID id in CastUtility.Cast<DAPTrackID>(playlist.Tracks))
                {
                    if (!dictTracks.ContainsKey(id.SongID))
                    {
                        continue;
                    }
                    DAPSongTrackForSync song = dictTracks[id.SongID];

                    // 新しい転送対象でなければ、スキップ
                    string file = song.FromPath;
                    if (!dictSyncVideoFile.ContainsKey(file))
                    {
                        continue;
                    }

                    file = dictSyncVideoFile[file];
                    string name = song.TrackName;
                    // A video with no track name is shown under its device file name without
                    // extension.
                    if (string.IsNullOrEmpty(name)) name = Path.GetFileNameWithoutExtension(file);

                    // Paths are relative to the device target folder and start with '/', as the
                    // song folder names are.
                    file = '/' + DapPath.DapRelativePath(DapPath.BaseDirectory(strMediaFolder), file);

                    videos.Add(new DapExtensibleVideoTrack(file, name));
                }
                if (0 < videos.Count)
                {
                    playlistVideo.AddPlaylist(plName, videos);
                }
            }
            if (0 < playlistVideo.Playlists.Count)
            {
                exPlaylists.Add(playlistVideo);
                return true;
            }
            return false;
        }

        /// <summary>
        /// マスターの行から同期用トラック情報を作成する
        /// </summary>
        private DAPSongTrackForSync createDAPSong(DataRowView row, IDictionary<string, SyncPictureContents> dictPicts)
        {
            string path = getFullPath((string)row["IMPORT_FOLDER"]);
            string file = (string)row["FILE_NAME"];
            string sPath = Path.Combine(path, file);

            DAPSongTrackForSync track = new DAPSongTrackForSync();
            track.TrackID = new DAPTrackID((string)row["SONG_ID"]);
            track.TrackName = (string)row["SONG_NAME"];
            track.AlbumName = (string)row["ALBUM_NAME"];
            track.AlbumTrack = (int)row["ALBUM_TRACK"];
            track.ArtistName = (string)row["ARTIST_NAME"];
            track.Duration = (int)row["DURATION"];
            track.FileName = (string)row["FILE_NAME"];
            track.FileSize = (int)row["FILE_SIZE"];
            track.GenreName = (string)row["GENRE_NAME"];
            track.Year = (string)row["YEAR"];
            track.FromPath = sPath;
            track.FolderName = string.Empty;
            track.FileName = string.Empty;
            track.ShortFolderName = string.Empty;
            track.ShortFileName = string.Empty;

            // アルバムアート
            string pictID = (string)row["PICT_ID"];
            // Art is looked up only when the row has a PICT_ID and the device accepts album art.
            // If T_PICT holds no row for that ID, the track keeps no PictID and no picture is
            // added.
            if (pictID != string.Empty && _devExt.EnableAlbumArt)
            {
                if (!dictPicts.ContainsKey(pictID))
                {
                    DataTable pictTable = _MasterDatabaseAccessor2.GetTable(_dbMaster, "T_PICT");
                    // Single quotes in the ID are doubled so the ID stays one string literal in
                    // the DataTable filter expression.
                    DataRow[] pictRows = pictTable.Select(string.Format("PICT_ID='{0}'", pictID.Replace("'", "''")));
                    if (0 < pictRows.Length)
                    {
                        DataRow pictRow = pictRows[0];
                        SyncPictureContents pict = new SyncPictureContents(
                            new PictureContents(
                                (string)pictRow["CONTENT_TYPE"],
                                (byte[])pictRow["PICT_DATA"],
                                (int)pictRow["PICT_TYPE"],
                                (string)pictRow["DESCRIPTION"]),
                            new Size((int)pictRow["PICT_WIDTH"], (int)pictRow["PICT_HEIGHT"]));
                        dictPicts.Add(pictID, pict);
                        track.PictID = pictID;
                        track.PictSizeOrg.Width = (int)pictRow["PICT_WIDTH"];
                        track.PictSizeOrg.Height = (int)pictRow["PICT_HEIGHT"];
                    }
                }
                else
                {
                    // A picture already registered by another track is reused along with its
                    // stored size, and is not read again from T_PICT.
                    SyncPictureContents pict = dictPicts[pictID];
                    track.PictID = pictID;
                    track.PictSizeOrg.Width = pict.Size.Width;
                    track.PictSizeOrg.Height = pict.Size.Height;
                }
            }

            // 曲の分類
            if (!row.Row.IsNull("_ANA_F") && (int)row["_ANA_F"] == 2 && !(row["_SOM_X"] is DBNull))
            {
                SoundNavigator.CategoryID category = (SoundNavigator.CategoryID)(int)row["_SOM_X"];
                SoundNavigator.CategoryID4 category4 = SoundNavigator.Conv13To4(category);
                if (category != 0 && category != SoundNavigator.CategoryID.Unclassifiable)
                {
                    track.ImpressX = (uint)category;
                }
                if (category4 != 0 && category4 != SoundNavigator.CategoryID4.Unclassifiable)
                {
                    track.ImpressY = (uint)category4;
                }
            }

            // サビ位置
            if (!(row["_USR_ZAP_S"] is DBNull))
            {
                track.SabiPosition = (uint)(int)row["_USR_ZAP_S"];
            }
            else if (!(row["_ZAP_S"] is DBNull))
            {
                track.SabiPosition = (uint)(int)row["_ZAP_S"];
            }
            if (!(row["_USR_ZAP_T"] is DBNull))
            {
                track.SabiTime = (uint)(int)row["_USR_ZAP_T"];
            }
            return track;
        }

        /// <summary>
        /// アーティスト・アルバム別フォルダへの転送先を決める
        /// </summary>
        private IDictionary<string, string> createArtistAlbumPathResolver(string basePath, IEnumerable<string> seqFromPath, Dictionary<string, DAPSongTrackForSync> _dictSongs)
        {
            Dictionary<string, string> resolver = new Dictionary<string, string>();
            Dictionary<string, string> usedPaths = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Names are cut to 35 characters before being made safe for file names, so the result
            // may differ from the database name.
            FunctionDelegate<string, string> toFolderName = delegate(string name)
            {
                if (35 < name.Length)
                {
                    name = name.Substring(0, 35);
                }
                name = StringFunctions.SafeFileName(name);
                return name;
            };

            foreach (string fromPath in seqFromPath)
            {
                string songID = _ctx.GetManagedPath(fromPath).UniqueID;
                string artistFolder = toFolderName(_dictSongs[songID].ArtistName);
                string albumFolder = toFolderName(_dictSongs[songID].AlbumName);
                string dir = Path.Combine(Path.Combine(basePath, artistFolder), albumFolder);
                string name = Path.GetFileNameWithoutExtension(fromPath);
                string ext = Path.GetExtension(fromPath);
                string toPath = Path.Combine(dir, string.Format("{0}{1}", name, ext));
                // Clashes are compared ignoring case. Three "Intro.mp3" sources in one album
                // become "Intro.mp3", "Intro(1).mp3" and "Intro(2).mp3", in the order of the
                // sorted source sequence.
                int number = 1;
                while (usedPaths.ContainsKey(toPath))
                {
                    toPath = Path.Combine(dir, string.Format("{0}({1}){2}", name, number, ext));
                    number++;
                }
                resolver.Add(fromPath, toPath);
                usedPaths.Add(toPath, fromPath);
            }
            return resolver;
        }

        /// <summary>
        /// Copies the IDs into a list sorted ordinally, ignoring case, so the art pass always sees
        /// a stable order.
        /// </summary>
        private IEnumerable<string> createPictSourceSeq(IEnumerable<string> pictIDs)
        {
            List<string> list = new List<string>();
            foreach (string pictID in pictIDs)
            {
                list.Add(pictID);
            }
            list.Sort(StringComparer.OrdinalIgnoreCase.Compare);
            return list;
        }

        /// <summary>
        /// Adds the extension that matches the format the copy delegate writes: ".bmp" for "_sld"
        /// keys and ".jpeg" for album art.
        /// </summary>
        private IDictionary<string, string> createAlbumartPathResolver(string basePath, IEnumerable<string> seqFromPath, IDictionary<string, string> copiedFiles)
        {
            IDictionary<string, string> resolver = FileSynchronizer.CreateStandardSyncFilePathResolver(basePath, seqFromPath, copiedFiles);
            foreach (string key in new List<string>(resolver.Keys))
            {
                if (key.EndsWith("_sld"))
                {
                    resolver[key] = resolver[key] + ".bmp";
                }
                else
                {
                    resolver[key] = resolver[key] + ".jpeg";
                }
            }
            return resolver;
        }

        /// <summary>
        /// Scales by the smaller of the two ratios, keeping the aspect ratio and rounding each
        /// side. It also enlarges pictures smaller than the limit: 110 by 55 into 220 by 220 gives
        /// ratios 2 and 4, so 220 by 110.
        /// </summary>
        public static Size calcPictSize(Size szOrg, Size szLim)
        {
            double ratioW = (double)szLim.Width / (double)szOrg.Width;
            double ratioH = (double)szLim.Height / (double)szOrg.Height;
            double ratio = Math.Min(ratioW, ratioH);
            Size size = new Size();
            size.Width = (int)Math.Round(szOrg.Width * ratio);
            size.Height = (int)Math.Round(szOrg.Height * ratio);
            return size;
        }

        /// <summary>
        /// The manager treats picture IDs as source paths. A source exists when its ID is in picts,
        /// both sides report the default time, and a copy renders the stored picture rather than
        /// copying a file.
        /// </summary>
        private FileSynchronizer.ISyncManager createAlbumArtSyncManager(IDictionary<string, SyncPictureContents> picts)
        {
            FileSynchronizer.StandardSyncManager manager = new FileSynchronizer.StandardSyncManager();
            manager.CreateSourceInfoImpl = delegate(string fullPath)
            {
                // The extension is stripped before the lookup, so a name given with ".bmp" or
                // ".jpeg" still matches its ID key.
                return new ArtSrc(fullPath, picts.ContainsKey(Path.GetFileNameWithoutExtension(fullPath)));
            };
            manager.CreateDestInfoImpl = delegate(string fullPath)
            {
                return new ArtDest(fullPath);
            };
            manager.CopyImpl = delegate(FileSynchronizer.ISourceInfo src, FileSynchronizer.IDestInfo dst)
            {
                // The source full name is the picture ID itself, as supplied by
                // createPictSourceSeq, so it indexes picts directly.
                string pictID = src.FullName;
                SyncPictureContents pict = picts[pictID];
                // Every bitmap created below is added to the disposer, including the source bitmap
                // before bmp is reassigned, so all of them are released when the block ends.
                using (CombineDisposer disposer = new CombineDisposer())
                {
                    Bitmap bmp = pict.CreateBitmap();
                    disposer.Add(bmp);
                    try
                    {
                        if (pictID.EndsWith("_sld"))
                        {
                            // スライドショー画像（影付き）
                            Size size = calcPictSize(bmp.Size, C_MAXSIZE_SLD);
                            Bitmap bmpSld = new Bitmap(
                                _SlidShadow_Left.Width + size.Width + _SlidShadow_Right.Width,
                                size.Height + _SlidShadow_Bottom.Height,
                                PixelFormat.Format24bppRgb);
                            disposer.Add(bmpSld);
                            using (Graphics g = Graphics.FromImage(bmpSld))
                            {
                                g.Clear(Color.Black);
                                Point pos = new Point(1, 0);
                                Rectangle rcPict = new Rectangle(pos, size);
                                Rectangle rcLeft = new Rectangle(rcPict.X - 1, rcPict.Y, 1, rcPict.Height);
                                Rectangle rcRight = new Rectangle(rcPict.Right, rcPict.Y, 3, rcPict.Height);
                                Rectangle rcBottom = new Rectangle(rcPict.X - 1, rcPict.Bottom, 1 + rcPict.Width + 3, 4);
                                g.FillRectangle(_BlackBrush, rcPict);
                                g.DrawImage(bmp, rcPict);
                                g.DrawImage(_SlidShadow_Left, rcLeft);
                                g.DrawImage(_SlidShadow_Right, rcRight);
                                g.DrawImage(_SlidShadow_Bottom, rcBottom);
                            }
                            // Mono's GDI+ cannot draw on a 16-bit bitmap, so the frame is drawn in 24 bits and
                            // the file is written in RGB565 (Mono's GDI+ writes it in 24 bits).
                            Bitmap bmp565 = bmpSld.Clone(new Rectangle(Point.Empty, bmpSld.Size), PixelFormat.Format16bppRgb565);
                            disposer.Add(bmp565);
                            bmp565.Save(dst.FullName, ImageFormat.Bmp);
                        }
                        else
                        {
                            // アルバムアート
                            Size size = calcPictSize(bmp.Size, C_MAXSIZE_ART);
                            // Album art is resized into the 220 by 220 box and saved as JPEG at
                            // the path ending in ".jpeg" from the art resolver.
                            bmp = new Bitmap(bmp, size);
                            disposer.Add(bmp);
                            bmp.Save(dst.FullName, ImageFormat.Jpeg);
                        }
                    }
                    catch (Exception error)
                    {
                        ExceptionLog.Write(error, "SynArtCopy");
                    }
                }
            };
            return manager;
        }

        private static FileSyncAnswer Retry(SubDelegate fTry, FunctionDelegate<FileSyncAnswer, Exception> fCatch)
        {
            FileSyncAnswer answer = FileSyncAnswer.Do;
            while (answer == FileSyncAnswer.Do)
            {
                try
                {
                    fTry();
                }
                catch (Exception error)
                {
                    answer = fCatch(error);
                    continue;
                }
                break;
            }
            return answer;
        }

        /// <summary>
        /// Runs fTry until it succeeds, then returns true. On an exception the callback decides:
        /// Skip returns false, Stop throws ErrorStopException wrapping the error, and any other
        /// answer retries. A callback that always answers retry keeps the loop running.
        /// </summary>
        private bool AutoRetry(SubDelegate fTry, FunctionDelegate<FileSyncAnswer, Exception> exceptionCallback)
        {
            while (true)
            {
                try
                {
                    fTry();
                    return true;
                }
                catch (Exception error)
                {
                    switch (exceptionCallback(error))
                    {
                        case FileSyncAnswer.Skip:
                            return false;
                        case FileSyncAnswer.Stop:
                            throw new ErrorStopException(error);
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Shadow images and the brush are static and shared by every instance and every slideshow
        /// rendering.
        /// </summary>
        private static readonly Bitmap _SlidShadow_Left = CommonImageResource.Shadow_Left;
        private static readonly Bitmap _SlidShadow_Right = CommonImageResource.Shadow_Right;
        private static readonly Bitmap _SlidShadow_Bottom = CommonImageResource.Shadow_bottom;
        private static readonly SolidBrush _BlackBrush = new SolidBrush(Color.Black);

        #region --- 内部・共用クラス ---

        // 同期用データ。
        private class SongSyncData
        {
            public readonly Dictionary<string, DAPSongTrackForSync> dictSongs = new Dictionary<string, DAPSongTrackForSync>();
            public Dictionary<string, DapPlaylist> dictPlaylists = new Dictionary<string, DapPlaylist>();

            public void Clear()
            {
                dictSongs.Clear();
                dictPlaylists.Clear();
            }
        }

        // 同期用引数。
        private class FileSyncObject
        {
            public readonly string BaseFolder;
            public readonly string SyncXMLFile;
            public IDictionary<string, FileInfo[]> FileInfos;
            public IDictionary<string, string> CopiedFiles;

            public FileSyncObject(string baseFolder, string syncXMLFile, IEnumerable<string> itFromFiles)
            {
                BaseFolder = baseFolder;
                SyncXMLFile = syncXMLFile;
                CopiedFiles = FileSynchronizer.LoadSyncXML(SyncXMLFile, BaseFolder);
                FileInfos = new Dictionary<string, FileInfo[]>();
            }

            public void Save()
            {
                FileSynchronizer.SaveSyncXML(
                    SyncXMLFile, BaseFolder, CopiedFiles,
                    delegate(string f)
                    {
                        FileInfo info = FileInfos[f][1];

                        return info.Length;
                    });
            }
        }

        private class DAPSongTrackForSync : DAPSongTrack
        {
            // ※MEで作成されたDataRowは Rowが削除された時に列値がテンポラリ化し、 アクセスできなくなる。
            // 　DataRow.ItemArray, DataRow["id"], DataRowView["id"] アクセスのどれを呼び出しても一律にアクセスできなくなる為、
            // 　DataRow を独自クラスに格納して無関係にしている。

            public string FromPath = string.Empty;
            /// <summary>
            /// Key of the track's album art in dictPicts and in the art sync map; it stays empty
            /// when the track has no art.
            /// </summary>
            public string PictID = string.Empty;
            public Size PictSizeOrg = Size.Empty;
            public string Year = string.Empty;
        }

        #region --- DapPath ---

        /// <summary>
        /// Converts Windows paths into the slash-separated, base-relative form stored in the index
        /// files.
        /// </summary>
        static class DapPath
        {
            /// <summary>
            /// Turns backslashes into slashes and ensures one trailing slash, e.g. "E:\MEDIA"
            /// becomes "E:/MEDIA/".
            /// </summary>
            public static string BaseDirectory(string fullPath)
            {
                string dir = fullPath.Replace(@"\", "/");
                if (!dir.EndsWith("/"))
                {
                    dir += '/';
                }
                return dir;
            }
            /// <summary>
            /// The base is removed by Replace, which strips every occurrence of baseDir in the
            /// path, not only a leading one.
            /// </summary>
            public static string DapRelativePath(string baseDir, string fullPath)
            {
                return fullPath.Replace(@"\", "/").Replace(baseDir, "");
            }
            /// <summary>
            /// Keeps everything up to and including the last '/'; a path with no slash gives an
            /// empty string.
            /// </summary>
            public static string DapDirectory(string baseDir, string fullPath)
            {
                string file = DapRelativePath(baseDir, fullPath);
                int start = file.LastIndexOf('/') + 1;
                return file.Substring(0, start);
            }
            /// <summary>
            /// Keeps what follows the last '/'; a path with no slash is returned whole.
            /// </summary>
            public static string DapFile(string baseDir, string fullPath)
            {
                string file = DapRelativePath(baseDir, fullPath);
                int start = file.LastIndexOf('/') + 1;
                return file.Substring(start);
            }
        }

        #endregion --- DapPath ---

        #endregion --- 内部・共用クラス ---

        #region ファイル比較用クラス

        /// <summary>
        /// Source side for art: whether it exists comes from the picture dictionary, not the disk,
        /// and the time is always the default value.
        /// </summary>
        class ArtSrc : FileSynchronizer.ISourceInfo
        {
            string fullName;
            bool bExists;

            public ArtSrc(string fullName, bool bExists)
            {
                this.fullName = fullName;
                this.bExists = bExists;
            }


            public bool Exists
            {
                get { return bExists; }
            }

            public DateTime LastWriteTime
            {
                get { return default(DateTime); }
            }

            public string FullName
            {
                get { return fullName; }
            }
        }

        /// <summary>
        /// Destination side for art: existence comes from the disk, and the time is always the
        /// default value, like ArtSrc.
        /// </summary>
        class ArtDest : FileSynchronizer.IDestInfo
        {
            FileSynchronizer.FileDstInfo info;

            public ArtDest(string path)
            {
                info = new FileSynchronizer.FileDstInfo(path);
            }

            public bool Exists
            {
                get { return info.Exists; }
            }

            public DateTime LastWriteTime
            {
                get { return default(DateTime); }
            }

            public string FullName
            {
                get { return info.FullName; }
            }

            public string DirectoryName
            {
                get { return info.DirectoryName; }
            }
        }

        /// <summary>
        /// Wraps a picture with a size. For album art this is the width and height from T_PICT; for
        /// slideshow entries it is the fixed final slide size. Every other member forwards to the
        /// wrapped picture.
        /// </summary>
        private class SyncPictureContents : IPictureContents
        {
            public readonly Size Size;

            private IPictureContents _org;

            public SyncPictureContents(IPictureContents org, Size size)
            {
                _org = org;
                Size = size;
            }

            #region --- Delegate ---

            public string UniqueID { get { return _org.UniqueID; } }
            public string ContentType { get { return _org.ContentType; } }
            public string Description { get { return _org.Description; } }
            public int PictureType { get { return _org.PictureType; } }

            public byte[] Bytes
            {
                get
                {
                    return _org.Bytes;
                }
            }

            public Bitmap CreateBitmap()
            {
                return _org.CreateBitmap();
            }

            public Bitmap CreateBitmap(Size bounds)
            {
                return _org.CreateBitmap(bounds);
            }

            #endregion
        }

        #endregion ファイル比較用クラス
    }
}
