// Stand-in for Telerik UI for WPF's SortingState: the sort shown on a grid column.
namespace Telerik.Windows.Data
{
    public enum SortingState
    {
        None,
        Ascending,
        Descending
    }
}
