/*
 * Builds a Fingerprint from one song file so the analyzer can use it. Exec blocks until evRunning
 * is set, then reads the file. GetResult returns the result, or null before Exec has finished.
 */
using System;
using System.IO;
using System.Threading;

using AMG.Lasso;
using Zalnodor.Music.Types;

namespace Zalnodor.Lasso
{
    /// <summary>
    /// 楽曲ファイルのFingerprint生成タスク
    /// </summary>
    public class FPAnalyzeTask
    {
        private readonly EventWaitHandle evRunning;
        private readonly ISongFile file;
        public readonly ISongInfo info;
        public readonly string songID;
        public object requestControlObject;
        private Fingerprint result;

        public FPAnalyzeTask(EventWaitHandle evRunning, ISongInfo info, ISongFile file)
        {
            this.evRunning = evRunning;
            this.info = info;
            this.file = file;
            this.songID = info.SONG_ID;
        }

        public void Exec(int requestID, object userParams)
        {
            // This waits while the event is reset, which pauses fingerprinting without cancelling
            // queued tasks.
            evRunning.WaitOne();
            // FileShare.Read lets other readers open the file but blocks writers while it is read.
            // The stream is closed when the Fingerprint constructor returns.
            using (FileStream stream = new FileStream(file.filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                result = new Fingerprint(stream);
            }
        }

        public Fingerprint GetResult()
        {
            return result;
        }
    }
}
