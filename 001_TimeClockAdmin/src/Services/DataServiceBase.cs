/*
 * Gives data services a path property and a single BackgroundWorker slot for running work off the
 * caller's thread with cancellation.
 */
using NLog;
using System;
using System.ComponentModel;

namespace TimeClockAdmin.Services
{
    /// <summary>
    /// Base for device data services. It owns a single background worker at a time.
    /// Holds at most one BackgroundWorker reference; derived classes set dataPath.
    /// </summary>
    public abstract class DataServiceBase : IDisposable
    {
        protected string dataPath;
        public string DataPath => dataPath;

        private BackgroundWorker worker;
        /// <summary>
        /// Only requests cancellation, which takes effect once DoWork checks CancellationPending;
        /// the sleep blocks the caller for half a second.
        /// </summary>
        public void Cancel()
        {
            if (worker != null && worker.IsBusy)
            {
                worker.CancelAsync();
                System.Threading.Thread.Sleep(500);
            }
        }
        /// <summary>
        /// Clearing the field makes a second Dispose do nothing.
        /// Cancels first so a running job is asked to stop before its worker is disposed.
        /// </summary>
        public void Dispose()
        {
            Cancel();
            if (worker != null)
            {
                worker.Dispose();
                worker = null;
            }
        }
        /// <summary>
        /// Replaces the worker field each call, so Cancel and Dispose reach only the latest worker.
        /// Earlier ones keep running untracked.
        /// </summary>
        public void RunInSepparateThread(DoWorkEventHandler doWork, RunWorkerCompletedEventHandler workComplete, object argument = null)
        {
            worker = new BackgroundWorker();
            // Without this, CancelAsync in Cancel would throw.
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += doWork;
            worker.RunWorkerCompleted += workComplete;
            worker.RunWorkerAsync(argument);
        }
    }
}
