using System;

namespace Zalnodor.Utility
{
    /// <summary>
    /// トレース出力を行うオブジェクトのインターフェースです。
    /// </summary>
    public interface ITraceObject
    {
        /// <summary>
        /// 書式付き文字列をトレースします。
        /// </summary>
        void Trace(string fmt, params object[] prms);

        /// <summary>
        /// Dispose されるまでの区間をトレースします。
        /// </summary>
        IDisposable AutoTrace();

        /// <summary>
        /// Dispose されるまでの区間を書式付き文字列とともにトレースします。
        /// </summary>
        IDisposable AutoTrace(string fmt, params object[] prms);
    }
}
