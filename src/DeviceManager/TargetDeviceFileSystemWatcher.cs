/*
 * Watches a folder tree and reports file creation, deletion and changes as FreeAreaChanged
 * notifications, merging bursts of events into one. StartWatcher captures the caller's
 * synchronization context in an AsyncOperation. OnChanged runs on the watcher's threads and posts
 * to that context, and the _posted flag allows only one post to be pending at a time.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;

namespace Zalnodor.DeviceManager
{
    /// <summary>
    /// ターゲットのフォルダを監視し、ファイルが増減・変更されたとき(空き容量が変わったとき)に通知します。
    /// 通知は StartWatcher を呼んだスレッドの同期コンテキスト(Windows Forms では UI スレッド)で発生します。
    /// </summary>
    public class TargetDeviceFileSystemWatcher
    {
        public delegate void FreeAreaChanedEventHandler(object sender, EventArgs e);

        public event FreeAreaChanedEventHandler FreeAreaChanged;

        private FileSystemWatcher _watcher;
        private AsyncOperation _asyncOp;
        // 通知を送って、まだ UI スレッドで処理されていないとき 1。その間のイベントはまとめて1回の通知にします。
        private int _posted;

        /// <summary>
        /// path 以下の監視を始めます。それまでの監視は止めます。path が null、空、存在しないフォルダのときは監視しません。
        /// </summary>
        public void StartWatcher(string path)
        {
            // Restarting stops the previous watcher first, so at most one FileSystemWatcher and
            // one AsyncOperation exist at once.
            StopWatcher();
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
            {
                return;
            }
            _asyncOp = AsyncOperationManager.CreateOperation(null);
            _posted = 0;
            _watcher = new FileSystemWatcher(path);
            _watcher.IncludeSubdirectories = true;
            _watcher.Created += new FileSystemEventHandler(OnChanged);
            _watcher.Deleted += new FileSystemEventHandler(OnChanged);
            _watcher.Changed += new FileSystemEventHandler(OnChanged);
            _watcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// 監視を止めます。
        /// </summary>
        public void StopWatcher()
        {
            if (_watcher != null)
            {
                _watcher.EnableRaisingEvents = false;
                _watcher.Dispose();
                _watcher = null;
                _asyncOp.OperationCompleted();
                _asyncOp = null;
            }
        }

        private void OnChanged(object sender, FileSystemEventArgs e)
        {
            // This is copied to a local because StopWatcher may clear the field on another thread
            // between the check and the Post.
            AsyncOperation op = _asyncOp;
            if (op == null)
            {
                return;
            }
            // Only the call that changes the flag from 0 to 1 posts. For example, fifty quick
            // events produce one notification until the posted callback runs.
            if (Interlocked.Exchange(ref _posted, 1) != 0)
            {
                return;
            }
            op.Post(delegate(object state)
            {
                // The flag is reset before raising the event, so changes made while handlers run
                // cause a new post rather than being dropped.
                Interlocked.Exchange(ref _posted, 0);
                FreeAreaChanedEventHandler handler = FreeAreaChanged;
                // Skips the notification if the watcher was stopped or restarted after this post,
                // because _asyncOp no longer matches the captured operation.
                if (handler != null && _asyncOp == op)
                {
                    handler(this, EventArgs.Empty);
                }
            }, null);
        }
    }
}
