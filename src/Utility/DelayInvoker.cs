/*
 * Runs a callback once after a delay on a thread-pool timer, posting it to the invoking thread's
 * synchronization context when that thread has one. Each Invoke cancels the pending timer first.
 * The callback then checks that its timer is still the current one, so a callback whose timer was
 * replaced or cancelled does nothing.
 */
using System.Threading;

namespace Zalnodor.Utility
{
    /// <summary>
    /// 指定時間後に処理を一度だけ呼び出す。新しい Invoke は待機中の呼び出しを置き換える。
    /// </summary>
    public interface IDelayInvoker
    {
        void Invoke(int msec, SubDelegate proc);
        void Cancel();
    }

    /// <summary>
    /// タイマーによる IDelayInvoker。Invoke したスレッドに同期コンテキスト(UI スレッド)があれば
    /// そこで呼び出す。
    /// </summary>
    public class DelayInvokerTimerImpl : IDelayInvoker
    {
        private readonly object _lock = new object();
        private Timer _timer;

        public void Invoke(int msec, SubDelegate proc)
        {
            SynchronizationContext context = SynchronizationContext.Current;
            lock (_lock)
            {
                Cancel();
                // Declared before construction so the callback can compare and dispose its own
                // timer.
                Timer timer = null;
                timer = new Timer(delegate
                {
                    lock (_lock)
                    {
                        // A replaced or cancelled timer may still fire once, and this identity
                        // check drops such stale callbacks.
                        if (_timer != timer) return;
                        _timer = null;
                        timer.Dispose();
                    }
                    if (context != null)
                    {
                        context.Post(delegate { proc(); }, null);
                    }
                    else
                    {
                        proc();
                    }
                });
                _timer = timer;
                // A due time of msec with a period of Timeout.Infinite makes the timer fire once;
                // a msec of Timeout.Infinite keeps it from firing at all.
                timer.Change(msec, Timeout.Infinite);
            }
        }

        public void Cancel()
        {
            lock (_lock)
            {
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
            }
        }
    }
}
