/*
 * Two file kinds, named in lower case: log and csv.
 */
namespace TimeClockAdmin.Model
{
    public enum FileType
    {
        log,
        csv
    }
}
