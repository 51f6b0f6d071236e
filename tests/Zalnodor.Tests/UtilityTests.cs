/*
 * Tests small helpers. BackgroundTaskManagerTests queue delegates on
 * DelegateBackgroundTaskManagerImpl and follow each request's state through
 * TaskStateChangeCallback. SizeAndXmlHelperTests check that memory sizes are shown with three
 * significant digits in GB or MB, and that XML reads fall back to the caller's default.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using Xunit;
using Zalnodor.Utility;

namespace Zalnodor.Tests
{
    public class BackgroundTaskManagerTests
    {
        // The manager captures the caller's context for each request and never completes it; xunit's own
        // context would wait for those operations at the end of the test, so a plain context stands in for
        // the UI thread's.
        static void UsePlainContext()
        {
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
        }

        [Fact]
        public void RunsQueuedRequestsInOrderAndReportsFailure()
        {
            UsePlainContext();
            // Built with 1, this manager runs its requests; built with 0 in the other test, a
            // request stays pending.
            var manager = new DelegateBackgroundTaskManagerImpl(1);
            var ran = new List<object>();
            var states = new List<string>();
            // One signal per request, given when it ends as Complete or Failed.
            var done = new CountdownEvent(2);
            manager.TaskStateChangeCallback += args =>
            {
                // The callback may run on a worker thread, so states is locked, just as ran is.
                lock (states)
                {
                    states.Add(args.UserParams + ":" + args.TaskState + (args.OccuredException != null ? ":" + args.OccuredException.Message : ""));
                }
                if (args.TaskState == TaskState.Complete || args.TaskState == TaskState.Failed)
                {
                    done.Signal();
                }
            };

            TaskMethodHandler task = (id, prm) =>
            {
                lock (ran) { ran.Add(prm); }
                // "b" throws, so its state ends as Failed and carries the exception's message.
                if ((string)prm == "b") { throw new InvalidOperationException("boom"); }
            };
            int first = manager.AddRequest(task, "a");
            int second = manager.AddRequest(task, "b");

            Assert.True(done.Wait(10000));
            Assert.Equal(new object[] { "a", "b" }, ran.ToArray());
            Assert.True(second > first);
            lock (states)
            {
                // Each request goes Active and ends before the next one turns Active, so the
                // requests run one at a time and in order.
                Assert.Equal(new[] { "a:Active", "a:Complete", "b:Active", "b:Failed:boom" }, states.ToArray());
            }
            // A request that has finished is no longer tracked and reads None.
            Assert.Equal(TaskState.None, manager.GetTaskState(first));
        }

        [Fact]
        public void CanceledPendingRequestNeverRuns()
        {
            UsePlainContext();
            var manager = new DelegateBackgroundTaskManagerImpl(0);
            bool ran = false;
            int id = manager.AddRequest((i, p) => ran = true, null);
            // With 0 the request is never started and stays Pending.
            Assert.Equal(TaskState.Pending, manager.GetTaskState(id));
            Assert.Equal(1, manager.PendingRequestCount);
            manager.Cancel(id);
            // Cancelling drops the request: it has no state, nothing is pending, and its delegate
            // never ran.
            Assert.Equal(TaskState.None, manager.GetTaskState(id));
            Assert.Equal(0, manager.PendingRequestCount);
            Assert.False(ran);
        }
    }

    public class SizeAndXmlHelperTests
    {
        [Fact]
        public void MemorySizeIsShownInTheUnitItsRangeCalls()
        {
            MemorySizeUtility.Initialize("GB", "MB");
            // 1536 MiB is 1.5 GiB, shown with two decimals as 1.50GB.
            Assert.Equal("1.50GB", MemorySizeUtility.ToDisplayString(1536L * 1024 * 1024));
            // 150.5 MiB has three whole digits, so no decimals are shown: 150MB.
            Assert.Equal("150MB", MemorySizeUtility.ToDisplayString(150L * 1024 * 1024 + 512 * 1024));
            // 12.5 MiB keeps one decimal; 5 MiB on the next line gets two, shown as 5.00MB.
            Assert.Equal("12.5MB", MemorySizeUtility.ToDisplayString(12L * 1024 * 1024 + 512 * 1024));
            Assert.Equal("5.00MB", MemorySizeUtility.ToDisplayString(5L * 1024 * 1024));
        }

        [Fact]
        public void XmlValuesFallBackToTheDefault()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<r><n>42</n><e></e><x>12a</x></r>");
            Assert.Equal(42, XmlUtility.GetNodeValueIndirect(doc.DocumentElement, "n", -1));
            // "12a" is not an integer, so the default -1 comes back.
            Assert.Equal(-1, XmlUtility.GetNodeValueIndirect(doc.DocumentElement, "x", -1));
            // An empty element is treated like a missing one.
            Assert.Equal("d", XmlUtility.GetNodeValueIndirect(doc.DocumentElement, "e", "d"));
            Assert.Equal("d", XmlUtility.GetNodeValueIndirect(doc.DocumentElement, "missing", "d"));
            // A null parent node also returns the default.
            Assert.Equal(7L, XmlUtility.GetNodeValueIndirect(null, "n", 7L));
        }
    }
}
