/*
 * Runs DoWork on a new background STA thread and reports back through an AsyncOperation to the
 * thread that called RunWorkerAsync. The operation is created in RunWorkerAsync and captures that
 * thread's synchronization context. The worker thread raises DoWork, catches any exception, and
 * posts completion, which clears _operation and then raises RunWorkerCompleted. ReportProgress
 * posts through the same operation while it exists. Cancellation is cooperative: CancelAsync only
 * sets a flag, which DoWork must poll and answer by setting e.Cancel.
 */
using System;
using System.ComponentModel;
using System.Threading;

namespace Zalnodor.Utility
{
    /// <summary>
    /// DoWork を STA のスレッドで実行する BackgroundWorker。
    /// ProgressChanged と RunWorkerCompleted は RunWorkerAsync を呼んだスレッド(UI スレッド)で呼び出します。
    /// DoWork の sender はこのオブジェクトです。
    /// </summary>
    public class STABackgroundWorker : Component
    {
        public event DoWorkEventHandler DoWork;
        public event ProgressChangedEventHandler ProgressChanged;
        public event RunWorkerCompletedEventHandler RunWorkerCompleted;

        private AsyncOperation _operation;
        private volatile bool _cancellationPending;

        /// <summary>
        /// CancelAsync が呼ばれたか
        /// </summary>
        public bool CancellationPending
        {
            get { return _cancellationPending; }
        }

        public void RunWorkerAsync()
        {
            RunWorkerAsync(null);
        }

        public void RunWorkerAsync(object argument)
        {
            // _operation stays non-null from here until the completion callback runs on the
            // caller's thread, so a second start before then throws.
            if (_operation != null)
            {
                throw new InvalidOperationException("STABackgroundWorker is busy.");
            }
            _cancellationPending = false;
            _operation = AsyncOperationManager.CreateOperation(null);

            Thread thread = new Thread(delegate()
            {
                DoWorkEventArgs e = new DoWorkEventArgs(argument);
                Exception error = null;
                try
                {
                    DoWorkEventHandler handler = DoWork;
                    if (handler != null)
                    {
                        handler(this, e);
                    }
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                // When DoWork threw, Error carries the exception and no result is passed;
                // Cancelled is whatever DoWork left in e.Cancel.
                RunWorkerCompletedEventArgs completed = new RunWorkerCompletedEventArgs(error == null ? e.Result : null, error, e.Cancel);
                _operation.PostOperationCompleted(delegate(object state)
                {
                    // Cleared before the handler runs, so RunWorkerCompleted may start the next
                    // run.
                    _operation = null;
                    RunWorkerCompletedEventHandler handler = RunWorkerCompleted;
                    if (handler != null)
                    {
                        handler(this, (RunWorkerCompletedEventArgs)state);
                    }
                }, completed);
            });
            thread.SetApartmentState(ApartmentState.STA);
            // A background thread does not keep the process alive at exit.
            thread.IsBackground = true;
            thread.Start();
        }

        public void CancelAsync()
        {
            _cancellationPending = true;
        }

        public void ReportProgress(int percentProgress)
        {
            ReportProgress(percentProgress, null);
        }

        /// <summary>
        /// ProgressChanged を RunWorkerAsync を呼んだスレッドに送ります。実行中でなければその場で呼び出します。
        /// </summary>
        public void ReportProgress(int percentProgress, object userState)
        {
            ProgressChangedEventArgs e = new ProgressChangedEventArgs(percentProgress, userState);
            SendOrPostCallback raise = delegate(object state)
            {
                ProgressChangedEventHandler handler = ProgressChanged;
                if (handler != null)
                {
                    handler(this, (ProgressChangedEventArgs)state);
                }
            };
            // Read once, so the null check and the Post use the same operation.
            AsyncOperation operation = _operation;
            if (operation != null)
            {
                operation.Post(raise, e);
            }
            else
            {
                raise(e);
            }
        }
    }
}
