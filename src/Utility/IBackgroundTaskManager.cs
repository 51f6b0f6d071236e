/*
 * Declares the contract for running task bodies on background worker threads. A request is added
 * and identified by an int, its state is tracked with TaskState, and changes are reported through
 * ITaskStateChangeArgs. The RequestID and UserParams of those arguments tie a notification back to
 * its request.
 */
using System;

namespace Zalnodor.Utility
{
    /// <summary>
    /// タスクの状態
    /// </summary>
    public enum TaskState
    {
        /// <summary>
        /// None is 0, the value of a TaskState field that was never assigned.
        /// </summary>
        None,
        Pending,
        Active,
        Complete,
        Failed
    }

    /// <summary>
    /// バックグラウンドで実行されるタスク本体
    /// </summary>
    public delegate void TaskMethodHandler(int requestID, object userParams);

    /// <summary>
    /// タスクの状態変化の通知
    /// </summary>
    public delegate void TaskStateChangeEventHandler(ITaskStateChangeArgs args);

    /// <summary>
    /// ワーカースレッドの開始(bStart = true)と終了(bStart = false)の通知
    /// </summary>
    public delegate void TaskThreadCallback(IBackgroundTaskManager sender, bool bStart);

    /// <summary>
    /// タスクの状態変化の情報
    /// </summary>
    public interface ITaskStateChangeArgs
    {
        int RequestID { get; }
        TaskState TaskState { get; }
        object UserParams { get; }
        Exception OccuredException { get; }
        bool TaskCanceled { get; }
    }

    /// <summary>
    /// 要求されたタスクをバックグラウンドのスレッドで順に実行するマネージャ
    /// </summary>
    public interface IBackgroundTaskManager
    {
        object LockObject { get; }
        int MaxThreadCount { get; }
        int ActiveThreadCount { get; }
        int AvailableThreadCount { get; }
        int FreeThreadCount { get; }
        int PendingRequestCount { get; }

        /// <summary>
        /// The returned int is what GetTaskState and Cancel take as requestID.
        /// </summary>
        int AddRequest(TaskMethodHandler taskMethod, object userParams);
        TaskState GetTaskState(int requestID);
        void Cancel(int requestID);
        void CalcelAll();

        event TaskStateChangeEventHandler TaskStateChangeEvent;
        event TaskStateChangeEventHandler TaskStateChangeCallback;
        event TaskThreadCallback TaskThreadCallback;
    }
}
