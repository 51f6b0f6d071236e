/*
 * Traces method entry through disposable scopes, naming the traced method by walking the stack a
 * set number of frames up. Tracing is on only when the bool constructor is given true; otherwise
 * both AutoTrace overloads return one shared no-op disposer. A static counter shared by all
 * instances numbers each scope, and the counter is advanced atomically.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace Zalnodor.Utility
{
    /// <summary>
    /// トレースオブジェクトです。
    /// </summary>
    public class TraceObject 
        : ITraceObject
    {
        /// <summary>
        /// Shared by every TraceObject and incremented with Interlocked, so scopes opened on
        /// different threads receive distinct numbers.
        /// </summary>
        private static long _TraceSeq = 0;

        /// <summary>
        /// Frame offset for _GetMethodName. The default -1 gives index 2, which is the method that
        /// called AutoTrace.
        /// </summary>
        private int _BackLog = -1;

        /// <summary>
        /// トレースのプレフィックス
        /// </summary>
        public readonly string TracePrefix;
        
        /// <summary>
        /// Left at its default of false unless the bool constructor sets it.
        /// </summary>
        bool Enabled
        ;

        IDisposable dmyDispose = new InstantDisposer(delegate(){});

        /// <summary>
        /// トレースオブジェクトを作ります。
        /// </summary>
        /// <param name="prefix">トレースのプレフィックス</param>
        public TraceObject(string prefix)
        {
            this.TracePrefix = prefix;
        }

        /// <summary>
        /// トレースオブジェクトを作ります。
        /// </summary>
        /// <param name="prefix">トレースのプレフィックス</param>
        /// <param name="backLog">スタックトレースで何世代前のメソッドを操作対象にするか</param>
        public TraceObject(string prefix, int backLog)
        {
            this.TracePrefix = prefix;
            this._BackLog = backLog;
        }
        
        /// <summary>
        /// トレースオブジェクトを作ります。
        /// </summary>
        /// <param name="prefix">トレースのプレフィックス</param>
        /// <param name="bEnabled">トレースが有効か</param>
        public TraceObject(string prefix, bool bEnabled)
        {
            this.TracePrefix = prefix;
            this.Enabled = bEnabled;
        }

        /// <summary>
        /// メッセージを出力。
        /// </summary>
        /// <param name="fmt">書式付き文字列</param>
        /// <param name="prms">書式を構成する複合書式指定文字列中の書式項目の材料オブジェクト</param>
        public void Trace(string fmt, params object[] prms)
        {
            if (!Enabled)
            {
                return;
            }
            
            // Numbers the line with one less than the counter, never below 0. For example, a
            // counter of 3 gives "[2](out)", and prefix1 becomes eight spaces.
            string prefix  = string.Format("[{0}](out)",Math.Max(_TraceSeq - 1,0));
            string prefix1 = new string(' ',prefix.Length);
        }

        private static string sTime()
        {
            return DateTime.Now.ToString("HH:mm:ss.fff");
        }


        public IDisposable AutoTrace()
        {
            if(!Enabled) return dmyDispose;
            return autoTraceCore(_GetMethodName(_BackLog),string.Empty, new object[0]);
        }

        public IDisposable AutoTrace(string fmt, params object[] prms)
        {
            if(!Enabled) return dmyDispose;
            return autoTraceCore(_GetMethodName(_BackLog),fmt, prms);
        }

        private static string _GetMethodName(int stackDepth)
        {
            System.Diagnostics.StackTrace st = new StackTrace();
            // Frame 0 is this method and frame 1 is AutoTrace, so the sign of stackDepth is
            // dropped and 1 is added to skip this method's own frame.
            System.Diagnostics.StackFrame sf = st.GetFrames()[Math.Abs(stackDepth) + 1];
            MethodBase mb = sf.GetMethod();

            return string.Format("{0}.{1}", mb.DeclaringType.FullName, mb.Name);
        }

        private IDisposable autoTraceCore(string methodName, string fmt, params object[] prms)
        {
            // The sequence number is taken from the shared static counter, so numbering runs
            // across all instances.
            long seq = Interlocked.Increment(ref _TraceSeq);

            SafeTick tick = new SafeTick();

            SubDelegate fout = delegate()
            {
            };

            return new InstantDisposer(fout);
        }
    }
}
