/*
 * A modal dialog window for the document links. The view-model constructor sets the DataContext
 * before InitializeComponent, so the XAML's bindings find it from the start, and Display shows the
 * window modally and returns its dialog result.
 */
using Syncfusion.Windows.Shared;
using System.Windows;
using System.Windows.Controls;

namespace AlteTor.Client.Office
{
    /// <summary>
    /// Interaction logic for WordDocumentLinksView.xaml
    /// </summary>
    public partial class WordDocumentLinksView : ChromelessWindow
    {
        private WordDocumentLinksViewModel ViewModel = null;

        public WordDocumentLinksView()
        {
            InitializeComponent();
        }

        public WordDocumentLinksView(WordDocumentLinksViewModel vm)
        {
            ViewModel = vm;
            this.DataContext = ViewModel;
            InitializeComponent();
        }

        public bool? Display()
        {
            return this.ShowDialog();
        }




    }
}
