/*
 * Exception type that CSVWorker throws for header, access-level and empty-export errors, so
 * callers can tell these apart from other failures.
 */
using System;

namespace TimeClockAdmin.ViewModel
{
    public class ImportExportException : Exception
    {
        public ImportExportException() { }
        public ImportExportException(string message) : base(message) { }
        public ImportExportException(string message, Exception innerException) : base(message, innerException) { }
    }

}
