/*
 * Runs queued bodies strictly one after another, each posted to the synchronization context of the
 * thread that queued it. New enqueues the pair and calls Next. Next starts a body only when
 * _running is false. The Action handed to the body clears the flag and calls Next again, so a body
 * that never calls it keeps every later body waiting.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace Zalnodor.Utility
{
    /// <summary>
    /// UI スレッドで後から実行する処理。一度に動くのは一つだけで、本体が release を呼ぶと次が始まります。
    /// </summary>
    public static class Coroutine
    {
        private static readonly Queue<KeyValuePair<SynchronizationContext, SubDelegate<Action>>> _waiting
            = new Queue<KeyValuePair<SynchronizationContext, SubDelegate<Action>>>();
        private static bool _running;

        /// <summary>
        /// 呼び出したスレッド (UI スレッド) のメッセージループに本体を積みます。
        /// </summary>
        public static void New(SubDelegate<Action> body)
        {
            SynchronizationContext context = SynchronizationContext.Current ?? new WindowsFormsSynchronizationContext();
            lock (_waiting)
            {
                _waiting.Enqueue(new KeyValuePair<SynchronizationContext, SubDelegate<Action>>(context, body));
            }
            Next();
        }

        private static void Next()
        {
            KeyValuePair<SynchronizationContext, SubDelegate<Action>> item;
            lock (_waiting)
            {
                if (_running || _waiting.Count == 0)
                {
                    return;
                }
                // Set under the same lock as the dequeue, so two concurrent Next calls cannot both
                // start a body.
                _running = true;
                item = _waiting.Dequeue();
            }
            item.Key.Post(delegate
            {
                item.Value(delegate
                {
                    lock (_waiting)
                    {
                        _running = false;
                    }
                    Next();
                });
            }, null);
        }
    }
}
