using System;

namespace Zalnodor.Utility
{
    /// <summary>
    /// トレースをしないトレースオブジェクトです。
    /// </summary>
    public class NonTraceObject
        : ITraceObject
    {
        /// <summary>
        /// One disposer is shared by both AutoTrace overloads. Disposing it runs an empty delegate.
        /// </summary>
        IDisposable nopDisposer = new InstantDisposer(delegate(){});

        /// <summary>
        /// 使いません
        /// </summary>
        /// <param name="prms"></param>
        public NonTraceObject(params object[] prms)
        {
        }
        
        /// <summary>
        /// 何もしません。
        /// </summary>
        /// <param name="fmt">書式付き文字列</param>
        /// <param name="prms">書式を構成する複合書式指定文字列中の書式項目の材料オブジェクト</param>
        public void Trace(string fmt, params object[] prms)
        {
        }
        
        /// <summary>
        /// 何もしません。
        /// </summary>
        /// <returns></returns>
        public IDisposable AutoTrace()
        {
            return nopDisposer;
        }
        
        /// <summary>
        /// 何もしません。
        /// </summary>
        /// <param name="fmt">書式付き文字列</param>
        /// <param name="prms">書式を構成する複合書式指定文字列中の書式項目の材料オブジェクト</param>
        /// <returns></returns>
        public IDisposable AutoTrace(string fmt, params object[] prms)
        {
            return nopDisposer;
        }
    }
}
