/*
 * Modal window that lists a workbook's connections in an editable grid. The view model becomes the
 * DataContext before InitializeComponent, so bindings resolve as soon as the XAML loads, and
 * Display returns the result of ShowDialog.
 */
using Syncfusion.Windows.Shared;

namespace AlteTor.Client.Office
{
    /// <summary>
    /// Lists the connections of a workbook
    /// </summary>
    public partial class ExcelConnectionsView : ChromelessWindow
    {
        public ExcelConnectionsViewModel ViewModel { get; set; }

        public ExcelConnectionsView()
        {
            InitializeComponent();
        }

        public ExcelConnectionsView(ExcelConnectionsViewModel vm)
        {
            ViewModel = vm;
            DataContext = vm;
            InitializeComponent();
        }

        public bool? Display()
        {
            return ShowDialog();
        }
    }
}
