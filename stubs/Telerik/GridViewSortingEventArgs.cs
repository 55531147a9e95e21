// Stand-in for Telerik UI for WPF's GridViewSortingEventArgs: what RadGridView's Sorting event
// tells its handler, which may set NewSortingState and Cancel the grid's own sort.
using System.ComponentModel;
using System.Windows.Controls;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    public class GridViewSortingEventArgs : CancelEventArgs
    {
        public GridViewSortingEventArgs(GridViewColumn column, DataGrid dataControl, SortingState oldSortingState, SortingState newSortingState)
        {
            Column = column;
            DataControl = dataControl;
            OldSortingState = oldSortingState;
            NewSortingState = newSortingState;
        }

        public GridViewColumn Column { get; }
        public DataGrid DataControl { get; }
        public SortingState OldSortingState { get; }
        public SortingState NewSortingState { get; set; }
    }
}
