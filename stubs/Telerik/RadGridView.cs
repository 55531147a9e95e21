// Stand-in for Telerik UI for WPF's RadGridView: a WPF DataGrid whose Sorting event passes
// GridViewSortingEventArgs; a handler that cancels it sorts the items itself.
using System;
using System.ComponentModel;
using System.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    public class RadGridView : DataGrid
    {
        public new event EventHandler<GridViewSortingEventArgs> Sorting;

        /// <summary>
        /// Raises Sorting with the column's current state and the next one in the cycle None,
        /// Ascending, Descending. If the handler cancels, the column shows the NewSortingState it
        /// chose and the grid does not sort; otherwise the DataGrid sorts as usual.
        /// </summary>
        protected override void OnSorting(DataGridSortingEventArgs eventArgs)
        {
            if (Sorting != null && eventArgs.Column is GridViewColumn column)
            {
                SortingState oldState = column.SortDirection switch
                {
                    ListSortDirection.Ascending => SortingState.Ascending,
                    ListSortDirection.Descending => SortingState.Descending,
                    _ => SortingState.None
                };
                SortingState newState = oldState switch
                {
                    SortingState.None => SortingState.Ascending,
                    SortingState.Ascending => SortingState.Descending,
                    _ => SortingState.None
                };
                var args = new GridViewSortingEventArgs(column, this, oldState, newState);
                Sorting(this, args);
                if (args.Cancel)
                {
                    eventArgs.Handled = true;
                    column.SortDirection = args.NewSortingState switch
                    {
                        SortingState.Ascending => ListSortDirection.Ascending,
                        SortingState.Descending => ListSortDirection.Descending,
                        _ => null
                    };
                    return;
                }
            }
            base.OnSorting(eventArgs);
        }
    }
}
