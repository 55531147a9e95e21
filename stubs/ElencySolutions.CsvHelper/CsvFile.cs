// Stand-in for ElencySolutions.CsvHelper's CsvFile: the headers and records of a CSV file held in
// memory for CsvWriter.
using System.Collections.Generic;

namespace ElencySolutions.CsvHelper
{
    public class CsvFile
    {
        public List<string> Headers { get; } = new List<string>();
        public List<CsvRecord> Records { get; } = new List<CsvRecord>();
    }
}
