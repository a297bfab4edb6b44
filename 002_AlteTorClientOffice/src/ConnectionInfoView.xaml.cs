/*
 * Dialog window for editing one workbook connection. The parameterised constructor builds the XAML
 * tree, loads a highlighting definition from an embedded resource into the command editor, and
 * then makes the view model the DataContext so the name, server and database boxes bind to it.
 * The command editor's Text does not bind: it is filled from ConnectionInfo.Command here and
 * copied back to it as it changes.
 * Display shows the window modally and returns the dialog result.
 */
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using Syncfusion.Windows.Shared;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Xml;

namespace AlteTor.Client.Office
{
    /// <summary>
    /// Edit form for a single workbook connection
    /// </summary>
    public partial class ConnectionInfoView : ChromelessWindow
    {
        public ConnectionInfoViewModel ViewModel { get; set; }

        public ConnectionInfoView()
        {
            InitializeComponent();
        }

        public ConnectionInfoView(ConnectionInfoViewModel vm)
        {
            ViewModel = vm;
            InitializeComponent();
            // sql syntax highlighting for the command editor
            using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("AlteTor.Client.Office.Resources.sql.xshd"))
            {
                using (XmlTextReader reader = new XmlTextReader(s))
                {
                    txtCommand.SyntaxHighlighting = HighlightingLoader.Load(reader, HighlightingManager.Instance);
                }
            }
            DataContext = vm;
            txtCommand.Text = vm.ConnectionInfo.Command;
            txtCommand.TextChanged += (sender, e) => vm.ConnectionInfo.Command = txtCommand.Text;
        }

        public bool? Display()
        {
            return ShowDialog();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal window and makes Display return false.
            DialogResult = false;
        }
    }
}
