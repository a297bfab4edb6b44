/*
 * A WPF window that keeps the view model passed to it and shows itself modally through Display.
 * The parameterless constructor leaves viewModel null.
 */
using System.Windows;
using System.Windows.Controls;
using AlteTor.Client;

namespace AlteTor.Client.Office
{
    /// <summary>
    /// Interaction logic for SendToWordView.xaml
    /// </summary>
    public partial class SendToWordView : Window
    {
        SendToWordViewModel viewModel = null;
        /// <summary>
        /// Initializes a new instance of the SendToWordView class.
        /// </summary>
        public SendToWordView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the SendToWordView class.
        /// </summary>
        /// <param name="vm"></param>
        public SendToWordView(SendToWordViewModel vm)
        {
            viewModel = vm;
            InitializeComponent();
        }


        public void Display()
        {
            
            // ShowDialog blocks the caller until the window is closed.
            ShowDialog();
        }
    }
    
}
