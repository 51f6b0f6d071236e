using System;
using System.Diagnostics;

namespace Zalnodor.Utility
{
    /// <summary>
    /// 生成(または Reset)からの経過ミリ秒を返します。Environment.TickCount の桁あふれの影響を受けません。
    /// </summary>
    public class SafeTick
    {
        private readonly Stopwatch _watch = Stopwatch.StartNew();

        /// <summary>
        /// 生成(または Reset)からの経過ミリ秒
        /// </summary>
        public long TickCount
        {
            get { return _watch.ElapsedMilliseconds; }
        }

        /// <summary>
        /// 経過時間を 0 に戻します。
        /// </summary>
        public void Reset()
        {
            _watch.Reset();
            _watch.Start();
        }
    }
}
