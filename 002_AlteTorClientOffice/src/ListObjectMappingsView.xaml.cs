/*
 * Modal window for editing list object column mappings in a grid. All work goes through commands
 * on the view model, which becomes the DataContext, and Display returns the result of ShowDialog.
 */
using Syncfusion.Windows.Shared;

namespace AlteTor.Client.Office
{
    /// <summary>
    /// Edit form for the column mappings of a list object
    /// </summary>
    public partial class ListObjectMappingsView : ChromelessWindow
    {
        private ListObjectMappingsViewModel ViewModel;

        public ListObjectMappingsView()
        {
            InitializeComponent();
        }

        public ListObjectMappingsView(ListObjectMappingsViewModel vm)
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
