/*
 * Stand-in for the Syncfusion WPF controls the views use: ChromelessWindow (a Window) and SfDataGrid
 * (a WPF DataGrid, AllowEditing mapped onto IsReadOnly), reachable from XAML through the
 * http://schemas.syncfusion.com/wpf namespace.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Shared")]
[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Tools.Controls")]

namespace Syncfusion.Windows.Shared
{
    public class ChromelessWindow : Window
    {
    }
}

namespace Syncfusion.Windows.Tools.Controls
{
    // StandardMessageView imports this namespace; the grid is kept here so the import resolves.
    public class SfDataGrid : DataGrid
    {
        public bool AllowEditing
        {
            get { return !IsReadOnly; }
            set { IsReadOnly = !value; }
        }
    }
}
