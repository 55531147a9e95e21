// Stand-in for ElencySolutions.CsvHelper's CsvReader: reads a CSV stream one record at a time,
// handing the parsing on to the CsvHelper package.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace ElencySolutions.CsvHelper
{
    public class CsvReader : IDisposable
    {
        private readonly global::CsvHelper.CsvParser _Parser;

        public CsvReader(Stream stream, Encoding encoding)
        {
            var config = new global::CsvHelper.Configuration.CsvConfiguration(CultureInfo.InvariantCulture) { HasHeaderRecord = false };
            _Parser = new global::CsvHelper.CsvParser(new StreamReader(stream, encoding), config);
        }

        /// <summary>
        /// Only recorded: the header row is read by the first ReadNextRecord like any other row.
        /// </summary>
        public bool HasHeaderRow { get; set; }

        /// <summary>
        /// The cells of the record last read.
        /// </summary>
        public List<string> Fields { get; private set; } = new List<string>();

        /// <summary>
        /// Number of cells in the record last read; null before the first record and after the end.
        /// </summary>
        public int? FieldCount { get; private set; }

        public bool ReadNextRecord()
        {
            if (!_Parser.Read())
            {
                Fields = new List<string>();
                FieldCount = null;
                return false;
            }
            Fields = new List<string>(_Parser.Record);
            FieldCount = Fields.Count;
            return true;
        }

        public void Dispose()
        {
            _Parser.Dispose();
        }
    }
}
