/*
 * Exception type CSVWorker throws for a bad header, a bad access level or nothing to export.
 */
using System;

namespace TimeClockAdmin.ViewModel
{
    /// <summary>
    /// Marks CSV import and export failures whose message can be shown to the user as is.
    /// </summary>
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
