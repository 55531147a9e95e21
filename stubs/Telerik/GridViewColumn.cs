// Stand-in for Telerik UI for WPF's GridViewColumn and GridViewDataColumn: DataGrid text columns
// with a Name and a DataMemberBinding.
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Telerik.Windows.Controls
{
    [RuntimeNameProperty(nameof(Name))]
    public class GridViewColumn : DataGridTextColumn
    {
        public string Name { get; set; }
    }

    public class GridViewDataColumn : GridViewColumn
    {
        public Binding DataMemberBinding
        {
            get => Binding as Binding;
            set => Binding = value;
        }

        /// <summary>
        /// The property path the column is bound to, e.g. "Name" for {Binding Name}.
        /// </summary>
        public string GetDataMemberName()
        {
            return DataMemberBinding?.Path?.Path;
        }
    }
}
