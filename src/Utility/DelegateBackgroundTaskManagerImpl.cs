/*
 * Runs queued delegates on a bounded number of worker threads. AddRequest records a pending entry
 * under oLock and then calls pumpPendingQueue. That method starts a worker through BeginInvoke
 * only while the active count is below the maximum. Each worker takes requests in first-in,
 * first-out order until the queue is empty, and then gives up its slot. Around each task it
 * announces Active, then Complete or Failed. TaskStateChangeCallback runs directly on the worker.
 * TaskStateChangeEvent is posted through the request's AsyncOperation, and the worker waits until
 * that handler has finished. Cancelling removes a request from the queue and the map. A task that
 * is already running keeps running, but its final notification is flagged as canceled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

namespace Zalnodor.Utility {
    public class DelegateBackgroundTaskManagerImpl : IBackgroundTaskManager {
        /// <summary>
        /// With a value of 0 or less, FreeThreadCount is never positive, so no worker ever starts.
        /// </summary>
        readonly int maxThreadCount;
        /// <summary>
        /// Counts workers that have started and not yet finished, and changes only under oLock.
        /// </summary>
        int activeThreadCount;

        /// <summary>
        /// IDs begin at 1 and go up by one for each request.
        /// </summary>
        int lastRequestID;
        object oLock = new object();
        /// <summary>
        /// Holds each request that is still pending or running. A missing key after a task finishes
        /// marks it as canceled.
        /// </summary>
        Dictionary<int, TaskEntry> dictRequests = new Dictionary<int, TaskEntry>();
        /// <summary>
        /// Used as a first-in, first-out queue. Being a List lets removeRequest take an ID from any
        /// position.
        /// </summary>
        List<int> quePendingRequests = new List<int>();

        #region constructor

        public DelegateBackgroundTaskManagerImpl(int poolCount) {
            this.maxThreadCount = poolCount;
        }

        #endregion


        /// <summary>
        /// Starts as an empty delegate, so it can be invoked without a null check.
        /// </summary>
        private TaskThreadCallback ob_TaskThreadCallback = delegate(IBackgroundTaskManager s, bool b) { };
        private TaskStateChangeEventHandler ob_TaskStateChangeEvent;
        private TaskStateChangeEventHandler ob_TaskStateChangeCallback;

        public event TaskStateChangeEventHandler TaskStateChangeEvent { add { this.ob_TaskStateChangeEvent += value; } remove { this.ob_TaskStateChangeEvent -= value; } }
        public event TaskStateChangeEventHandler TaskStateChangeCallback { add { this.ob_TaskStateChangeCallback += value; } remove { this.ob_TaskStateChangeCallback -= value; } }
        public event TaskThreadCallback TaskThreadCallback { add { this.ob_TaskThreadCallback += value; } remove { this.ob_TaskThreadCallback -= value; } }

        /// <summary>
        /// Auto-reset, so each Set releases one WaitOne.
        /// </summary>
        EventWaitHandle evWaitToReturn = new EventWaitHandle(false, EventResetMode.AutoReset);


        #region IBackgroundTaskManager members

        public object LockObject {
            get { return oLock; }
        }
        public int MaxThreadCount {
            get { return maxThreadCount; }
        }


        public int ActiveThreadCount {
            get {
                int c;
                lock (oLock) {
                    c = activeThreadCount;
                }
                return c;
            }
        }


        /// <summary>
        /// Counts requests that are in the Active state, not unused worker slots.
        /// </summary>
        public int AvailableThreadCount {
            get {
                int count;
                lock (oLock) {
                    count = 0;
                    foreach (int rid in dictRequests.Keys) {
                        if (dictRequests[rid].taskState == TaskState.Active) {
                            count += 1;
                        }
                    }
                }
                return count;
            }
        }
        public int FreeThreadCount {
            // pumpPendingQueue calls this while already holding oLock. That works because Monitor
            // locks can be re-entered by the same thread.
            get { return MaxThreadCount - ActiveThreadCount; }
        }


        public int PendingRequestCount {
            get {
                int count;
                lock (oLock) {
                    count = quePendingRequests.Count;
                }
                return count;
            }
        }


        /// <summary>
        /// Returns the new ID straight away. By then the task may already be running on a worker.
        /// </summary>
        public int AddRequest(TaskMethodHandler taskMethod, object userParams) {
            int requestID;
            TaskEntry t;

            lock (oLock) {
                requestID = this.lastRequestID = this.lastRequestID + 1;

                t = new TaskEntry(
                    requestID,
                    taskMethod,
                    userParams,
                    TaskState.Pending,
                    AsyncOperationManager.CreateOperation(null)
                );

                this.dictRequests.Add(requestID, t);
                this.quePendingRequests.Add(requestID);
            }

            // Called outside the lock. If every slot is busy, a running worker picks up the
            // request when it loops round.
            this.pumpPendingQueue();
            return requestID;
        }

        /// <summary>
        /// The callback runs synchronously on the worker thread. The event is marshalled to the
        /// request's captured context.
        /// </summary>
        void raiseTaskStateChange(TaskStateChangeArgs args, AsyncOperation asyncOp) {
            if (ob_TaskStateChangeCallback != null) {
                ob_TaskStateChangeCallback(args);
            }

            if (ob_TaskStateChangeEvent != null) {
                // One worker at a time posts and waits, so each signal reaches its own waiter.
                lock (evWaitToReturn) {
                    asyncOp.Post((state) => {
                        try {
                            this.ob_TaskStateChangeEvent(args);
                        } finally {
                            evWaitToReturn.Set();
                        }
                    }, null);

                    // Blocks the worker until the posted handler has run. This keeps one task's
                    // Active and final notifications in order and ahead of the next task.
                    evWaitToReturn.WaitOne();
                }
            }
        }


        void pumpPendingQueue() {
            lock (oLock) {
                // The slot is reserved under the lock before the thread starts, so callers running
                // at the same time cannot go past maxThreadCount.
                if (FreeThreadCount < 1) { return; }
                activeThreadCount++;
            }

            var fnc = new SubDelegate(taskExecThreadFunc);
            // The delegate runs on a thread-pool thread. EndInvoke in the completion callback
            // rethrows anything the worker threw, and that exception is logged.
            fnc.BeginInvoke(
                (ar) => {
                    try {
                        fnc.EndInvoke(ar);
                    } catch (Exception ex) {
                        ExceptionLog.Write(ex, "pumpPendingQueue");
                    }
                }, null);
        }

        /// <summary>
        /// Returns null when the queue is empty. It takes oLock itself, which is also fine when the
        /// caller already holds it.
        /// </summary>
        TaskEntry dequeuePendingTask() {
            TaskEntry task = null;


            int requestID;
            lock (oLock) {
                if (0 < quePendingRequests.Count) {
                    requestID = quePendingRequests[0];
                    task = this.dictRequests[requestID];
                    quePendingRequests.RemoveAt(0);
                }
            }
            return task;
        }

        void taskExecThreadFunc() {
            try {
                // The thread callback always comes in a pair: true before any task and false
                // afterwards, even if the loop throws.
                this.ob_TaskThreadCallback(this, true);
                this.taskExecThreadFunc_core();
            } finally {
                this.ob_TaskThreadCallback(this, false);
            }
        }

        void taskExecThreadFunc_core() {
            TaskEntry task;
            TaskStateChangeArgs args;

            while (true) {
                task = null;
                lock (oLock) {
                    // Taking the task off the queue and marking it Active happen in one hold of
                    // oLock. Because of that, GetTaskState never finds a taken task still marked
                    // Pending.
                    task = dequeuePendingTask();
                    if (task == null) { break; }

                    lock (task.oLock) {
                        task.taskState = TaskState.Active;
                    }
                }

                args = new TaskStateChangeArgs(task.requestID, task.userParams, task.taskState, null, false);
                this.raiseTaskStateChange(args, task.asyncOp);

                Exception occuredException = null;
                try {
                    // A task's exception is caught and reported as Failed, so the worker goes on
                    // to the next request.
                    task.taskMethod(task.requestID, task.userParams);
                } catch (Exception x) {
                    occuredException = x;
                } finally {
                    lock (task.oLock) {
                        if (occuredException != null) {
                            task.taskState = TaskState.Failed;

                        } else {
                            task.taskState = TaskState.Complete;
                        }
                    }

                    bool bCanceled;
                    lock (oLock) {
                        // The key is gone only if Cancel or CalcelAll removed the request while it
                        // ran.
                        bCanceled = !this.dictRequests.ContainsKey(task.requestID);
                    }
                    args = new TaskStateChangeArgs(task.requestID, task.userParams, task.taskState, occuredException, bCanceled);
                    // Removed before the final notification, so GetTaskState called from that
                    // handler returns None.
                    removeRequest(task.requestID);
                    this.raiseTaskStateChange(args, task.asyncOp);
                }
            }

            lock (oLock) {
                activeThreadCount -= 1;
            }
            // A request added while this worker was leaving may have found no free slot.
            if (PendingRequestCount > 0) { this.pumpPendingQueue(); }
        }


        /// <summary>
        /// Returns None for an unknown, finished or canceled ID.
        /// </summary>
        public TaskState GetTaskState(int requestID) {
            var state = TaskState.None;
            TaskEntry t;

            lock (oLock) {
                if (this.dictRequests.TryGetValue(requestID, out t)) {
                    lock (t.oLock) {
                        state = t.taskState;
                    }
                }
            }

            return state;
        }


        public void Cancel(int requestID) {
            // A pending request never runs. A running one finishes, and its final notification
            // reports it as canceled.
            this.removeRequest(requestID);
        }
        public void CalcelAll() {
            // Clears every request at once. Tasks already running still complete and report as
            // canceled.
            lock (this.oLock) {
                this.quePendingRequests.Clear();
                this.dictRequests.Clear();
            }
        }

        void removeRequest(int requestID) {
            lock (oLock) {
                this.quePendingRequests.Remove(requestID);
                this.dictRequests.Remove(requestID);
            }
        }

        #endregion

        #region inner classes

        /// <summary>
        /// Gives handlers a fixed snapshot of one state change.
        /// </summary>
        class TaskStateChangeArgs : ITaskStateChangeArgs {
            readonly int requestID;
            readonly object userParams;
            readonly TaskState taskState;
            readonly Exception occuredException;
            readonly bool bCanceled;

            public TaskStateChangeArgs(int requestID, object userParams, TaskState taskState, Exception occuredException, bool bCanceled) {
                this.requestID = requestID;
                this.userParams = userParams;
                this.taskState = taskState;
                this.occuredException = occuredException;
                this.bCanceled = bCanceled;
            }

            public int RequestID { get { return this.requestID; } }
            public TaskState TaskState { get { return this.taskState; } }
            public object UserParams { get { return this.userParams; } }
            public Exception OccuredException { get { return this.occuredException; } }
            public bool TaskCanceled { get { return this.bCanceled; } }
        }

        /// <summary>
        /// taskState is guarded by the entry's own oLock. The other fields never change after
        /// construction.
        /// </summary>
        class TaskEntry {
            public readonly int requestID;
            public readonly AsyncOperation asyncOp;
            public readonly TaskMethodHandler taskMethod;
            public readonly object userParams;
            public TaskState taskState;
            public readonly object oLock = new object();


            public TaskEntry(int requestID, TaskMethodHandler taskMethod, object userParams, TaskState taskState, AsyncOperation asyncOp) {
                this.taskMethod = taskMethod;
                this.requestID = requestID;
                this.userParams = userParams;
                this.taskState = taskState;
                this.asyncOp = asyncOp;
            }
        }

        #endregion
    }
}
