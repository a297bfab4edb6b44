/*
 * Modal window for editing document properties; the view-model constructor binds it to a
 * DocPropertiesViewModel, and Display shows it and returns the dialog's result.
 */
using Sf = Syncfusion.Windows.Shared;

using System.Windows.Controls;

namespace AlteTor.Client.Office
{
    public partial class DocPropertiesView : Sf.ChromelessWindow
    {
        public DocPropertiesView()
        {
            InitializeComponent();
        }

        public DocPropertiesViewModel ViewModel { get; set; }

        public DocPropertiesView(DocPropertiesViewModel vm)
        {
            this.ViewModel = vm;
            // DataContext is set before InitializeComponent, so the XAML bindings resolve against
            // the view model from the start.
            this.DataContext = vm;
            this.InitializeComponent();
        }

        public bool? Display()
        {
            return this.ShowDialog();
        }
    }
}
