/*
 * Modal parameter dialog for DocumentMaker. ShowDM binds the main grid to the maker and shows the
 * window, then returns true only when OK set the dialog result. Cancel, or closing the window any
 * other way, returns false.
 */
using System.Windows;
using System.Windows.Controls;

using Microsoft.Office.Interop.Word;

using AlteTor.Common;

namespace AlteTor.Client.Office
{
    /// <summary>
    /// Interaction logic for DocumentMakerUI.xaml
    /// </summary>
    public partial class DocumentMakerUI :  System.Windows.Window
    {
        public DocumentMakerUI()
        {
            InitializeComponent();
        }

        public bool ShowDM(DocumentMaker dm)
        {
            mainGrid.DataContext = dm;

            // ShowDialog returns bool?, so a null result from closing via the title bar counts as
            // false.
            if (this.ShowDialog() == true)
            {
                return true;
            }

            return false;

        }
                
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            doClose(true);   // leaving is equivalent to okay
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            doClose(false);
        }

        /// <summary>
        /// The DialogResult set here becomes ShowDialog's return value in ShowDM.
        /// </summary>
        void doClose(bool result)
        {
           this.DialogResult = result;
           this.Close();
        }

    }
}
