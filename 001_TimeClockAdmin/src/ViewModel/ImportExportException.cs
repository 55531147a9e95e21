/*
 * Exception type CSVWorker throws for a bad header, a bad access level or nothing to export.
 */
using System;

namespace TimeClockAdmin.ViewModel
{
    public class ImportExportException : Exception
    {
        public ImportExportException() : base()
        {
        }

        public ImportExportException(string message) : base(message)
        {
        }

        public ImportExportException(string message, Exception innerException) : base(message, innerException)
        {

        }
    }
}
