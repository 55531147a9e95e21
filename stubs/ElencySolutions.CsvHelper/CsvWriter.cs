// Stand-in for ElencySolutions.CsvHelper's CsvWriter: writes a CsvFile to a stream, handing the
// quoting and escaping on to the CsvHelper package.
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace ElencySolutions.CsvHelper
{
    public class CsvWriter : IDisposable
    {
        /// <summary>
        /// Writes the header row, then each record, and closes the stream.
        /// </summary>
        public void WriteCsv(CsvFile csvFile, Stream stream, Encoding encoding)
        {
            using var writer = new global::CsvHelper.CsvWriter(new StreamWriter(stream, encoding), CultureInfo.InvariantCulture);
            foreach (string header in csvFile.Headers)
            {
                writer.WriteField(header);
            }
            writer.NextRecord();
            foreach (CsvRecord record in csvFile.Records)
            {
                foreach (string field in record.Fields)
                {
                    writer.WriteField(field);
                }
                writer.NextRecord();
            }
        }

        public void Dispose()
        {
        }
    }
}
