// Stand-in for ElencySolutions.CsvHelper's CsvRecord: the cells of one CSV row.
using System.Collections.Generic;

namespace ElencySolutions.CsvHelper
{
    public class CsvRecord
    {
        public List<string> Fields { get; } = new List<string>();
    }
}
