/*
 * Modal window that shows a link's details with the given view model as its data context; Display
 * blocks until the window closes.
 */
using Syncfusion.Windows.Shared;
using System.Windows;

namespace AlteTor.Client.Office
{
    public partial class LinkFieldView : ChromelessWindow
    {
        private LinkFieldViewModel ViewModel { get; set; }
        public LinkFieldView(LinkFieldViewModel vm)
        {
            ViewModel = vm;
            this.DataContext = ViewModel;
            InitializeComponent();
        }

        public bool? Display()
        {
            this.Topmost = true; // dialog always on top
            this.ShowInTaskbar = false; // do not show in taskbar 
            // The shown code never sets DialogResult, so ShowDialog returns false however the
            // window is closed.
            return this.ShowDialog(); // wait for dialog to close

        }
        public void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

    }
}
