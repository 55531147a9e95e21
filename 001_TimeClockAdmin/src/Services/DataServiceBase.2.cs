/*
 * Runs caller-supplied work on a BackgroundWorker and lets it be cancelled and disposed; derived
 * classes set the read-only data path through the protected field.
 */
using Galderex.Common;
using Galderex.Devices.ZK;
using System;
using System.ComponentModel;
using System.Threading;
using TimeClockAdmin.Model;

namespace TimeClockAdmin.Services
{
    public abstract class DataServiceBase : IDisposable
    {
        protected string dataPath;

        public string DataPath
        {
            get
            {
                return dataPath;
            }
        }

        #region Background Worker
        private BackgroundWorker worker;
        /// <summary>
        /// Acts only while a worker is running. CancelAsync only raises a flag that the DoWork
        /// handler must poll, so the fixed 500 ms sleep gives that handler time to stop.
        /// </summary>
        public void Cancel()
        {
            if (worker != null && worker.IsBusy)
            {
                worker.CancelAsync();
                Thread.Sleep(500);
            }
        }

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
        /// Each call creates a new worker and overwrites the field, so Cancel and Dispose reach
        /// only the most recent one.
        /// </summary>
        public void RunInSepparateThread(DoWorkEventHandler doWork, RunWorkerCompletedEventHandler workComplete, object argument = null)
        {
            worker = new BackgroundWorker();
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += doWork;
            worker.RunWorkerCompleted += workComplete;
            worker.RunWorkerAsync(argument);
        }
        #endregion
    }
}
