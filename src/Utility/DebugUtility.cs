using System;
using System.Diagnostics;

namespace Zalnodor.Utility
{
    /// <summary>
    /// デバッグ用のユーティリティメソッド集です。
    /// </summary>
    public static class DebugUtility
    {
        private const string TracePrefix = "**Trace**";

        /// <summary>
        /// This is a NonTraceObject and is never reassigned here, so Trace and AutoTrace do
        /// nothing.
        /// </summary>
        private static ITraceObject _TraceObject = new NonTraceObject();

        /// <summary>
        /// デバッグビルド時のみ、トレース メッセージを出力ウィンドウに出力します (書式付き)。
        /// </summary>
        /// <param name="fmt">書式付き文字列</param>
        /// <param name="prms">書式を構成する複合書式指定文字列中の書式項目の材料オブジェクト</param>
        [Conditional("DEBUG")]
        public static void Trace(string fmt, params object[] prms)
        {
            // Because of Conditional("DEBUG"), calls to this method and the evaluation of their
            // arguments are removed from non-DEBUG builds.
            _TraceObject.Trace(fmt, prms);
        }

        /// <summary>
        /// 呼ばれたことを出力し、かつ、このメソッドを抜けたことを出力するように
        /// するため IDisposable を返します。
        /// </summary>
        /// 
        /// <example>
        /// using(DebugUtility.AutoTrace())
        /// {
        ///     // なんらかの処理
        /// }
        /// </example>
        /// <returns>破棄が必要な使い捨てのオブジェクト</returns>
        public static IDisposable AutoTrace()
        {
            // Not conditional, so this runs in every build. Callers must dispose the result,
            // typically with using.
            return _TraceObject.AutoTrace();
        }

        /// <summary>
        /// 呼ばれたことを出力し、かつ、このメソッドを抜けたことを出力するように
        /// するため IDisposable を返します。
        /// </summary>
        /// 
        /// <example>
        /// using(DebugUtility.AutoTrace("引数１={0} 引数２=[{1}]",parm1,parm2))
        /// {
        ///     // なんらかの処理
        /// }
        /// </example>
        /// <param name="fmt"></param>
        /// <param name="prms"></param>
        /// <returns>破棄が必要な使い捨てのオブジェクト</returns>
        public static IDisposable AutoTrace(string fmt, params object[] prms)
        {
            return _TraceObject.AutoTrace(fmt, prms);
        }
    }
}
