using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;

namespace TimeClockAdmin
{
    /// <summary>
    /// Holds at most one BackgroundWorker reference; derived classes set dataPath.
    /// </summary>
    public abstract class DataServiceBase : IDisposable
    {
        protected string dataPath;

        // For the background thread processing
        private BackgroundWorker worker;

        /// <summary>
        /// The application data path on this host
        /// </summary>
        public string DataPath => dataPath;

        /// <summary>
        /// Cancel a current background worker if there is one
        /// </summary>
        public void Cancel()
        {
            if (worker != null)
            {
                if (worker.IsBusy)
                {
                    // CancelAsync only sets CancellationPending. The DoWork handler must check it
                    // and stop; the pause below does not wait for that.
                    worker.CancelAsync();
                    // Pause here to allow the cancel event to be executed
                    Thread.Sleep(500);
                }
            }
        }

        public void Dispose()
        {
            Cancel();
            if (worker != null)
            {
                worker.Dispose();
                // Nulling the field makes a second Dispose do nothing.
                worker = null;
            }
        }

        /// <summary>
        /// Link DoWork and RunWorkerCompleted delegates to respective methods in the derived class
        /// </summary>
        /// <param name="doWork"></param>
        /// <param name="workComplete"></param>
        /// <param name="argument"></param>
        public void RunInSepparateThread(DoWorkEventHandler doWork,  RunWorkerCompletedEventHandler workComplete, object argument = null)
        {
            // Each call replaces the field, so Cancel and Dispose act only on the most recent
            // worker.
            worker = new BackgroundWorker();
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += doWork;
            worker.RunWorkerCompleted += workComplete;
            worker.RunWorkerAsync(argument);
        }
    }
}
