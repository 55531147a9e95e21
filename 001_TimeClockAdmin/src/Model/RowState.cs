/*
 * Edit states of a row: new, new past a limit, modified, or unchanged.
 */
namespace TimeClockAdmin.Model
{
    public enum RowState
    {
        New,
        NewExceedsLimit,
        Modified,
        Unchanged
    }
}
