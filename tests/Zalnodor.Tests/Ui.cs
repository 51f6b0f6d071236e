using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Zalnodor.Tests
{
    /// <summary>
    /// Mono's Windows Forms drives its timers from the thread it first started on, so every test that
    /// makes controls, forms or players runs on this one STA thread, as the program runs on its one UI thread.
    /// </summary>
    static class Ui
    {
        static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
        static readonly Thread Thread = Start();

        /// <summary>
        /// Mono also sends Windows Forms' posted work to the thread that made the first control, so that
        /// thread is this one: a control is made here as soon as the test assembly loads. MainFrameForm takes
        /// the thread that first touches the class for its UI thread, so it is touched here too, as Program does.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void MakeTheFirstControlHere()
        {
            Run(() => { using (var control = new Control()) { control.CreateControl(); } }).Wait();
            Run(() => System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(MainFrameForm).TypeHandle)).Wait();
        }

        static Thread Start()
        {
            var t = new Thread(() => { foreach (Action a in Queue.GetConsumingEnumerable()) a(); });
            t.IsBackground = true;
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            return t;
        }

        // xunit のワーカーを塞がないよう、終わりを Task で待つ
        public static Task Run(Action body)
        {
            var done = new TaskCompletionSource<bool>();
            Queue.Add(() => { try { body(); done.SetResult(true); } catch (Exception e) { done.SetException(e); } });
            return done.Task;
        }

        public static bool PumpUntil(Func<bool> cond, int timeoutMs = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!cond())
            {
                if (DateTime.Now > end) return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>The compiler's module initializer marker, which .NET Framework 4.8 does not ship.</summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    sealed class ModuleInitializerAttribute : Attribute
    {
    }
}
