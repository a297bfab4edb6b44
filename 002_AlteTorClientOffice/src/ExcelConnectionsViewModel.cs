/*
 * Backs a window that lists a workbook's connections and edits them. Each command hands its work
 * to the WorkbookConnectionInfos collection. Apply, change and refresh act on every connection at
 * once, while clone and edit act on the row at SelectedIndex. SelectedIndex is -1 when no row is
 * selected, and the clone and edit handlers then do nothing.
 */
using Microsoft.Office.Interop.Excel;
using Microsoft.Practices.Prism.Commands;
using AlteTor.Wpf;
using System.Windows.Input;

namespace AlteTor.Client.Office
{
    public class ExcelConnectionsViewModel : PropertyChangedNotifier
    {

        public ExcelConnectionsViewModel(Workbook wbk)
        {
            ConnectionInfos = new WorkbookConnectionInfos(wbk);
        }
        /// <summary>
        /// Leaves the collection empty and not tied to any workbook.
        /// </summary>
        public ExcelConnectionsViewModel()
        {
            ConnectionInfos = new WorkbookConnectionInfos();
        }

        /// <summary>
        /// An empty string means "keep the current value" to ChangeConnections, so leaving
        /// NewDatabase blank and filling NewServer changes only the server.
        /// </summary>
        public string NewServer { get; set; } = string.Empty;
        public string NewDatabase { get; set; } = string.Empty;
        public WorkbookConnectionInfos ConnectionInfos { get; set; }

        private int selectedIndex = -1;
        public int SelectedIndex
        {
            get
            {
                return selectedIndex;
            }
            set
            {
                if (selectedIndex != value)
                {
                    selectedIndex = value;
                    NotifyPropertyChanged("SelectedIndex");
                    // HasSelection is computed from selectedIndex and has no setter, so its change
                    // is raised here alongside SelectedIndex.
                    NotifyPropertyChanged("HasSelection");
                }
            }
        }
        public bool HasSelection
        {
            get
            {
                return selectedIndex >= 0;
            }
        }
        #region ApplyChanges command
        private ICommand applyChangesCommand;
        public ICommand ApplyChangesCommand
        {
            get
            {
                // The command is built on first read and then cached, so every binding gets the
                // same instance.
                if (applyChangesCommand == null)
                    applyChangesCommand = new DelegateCommand(OnApplyChangesExecuted);
                return applyChangesCommand;
            }
        }

        private void OnApplyChangesExecuted()
        {
            // Writes each entry's edits to its Excel connection, and adds a new connection for any
            // entry created without one, such as a clone.
            ConnectionInfos.ApplyChanges();
        }
        #endregion
        #region ChangeConnection
        private ICommand changeConnectionCommand;
        public ICommand ChangeConnectionCommand
        {
            get
            {
                if (changeConnectionCommand == null)
                    changeConnectionCommand = new DelegateCommand(OnChangeConnectionExecuted);
                return changeConnectionCommand;
            }
        }

        private void OnChangeConnectionExecuted()
        {
            // This only sets Server and Database on each entry. Excel sees the change once
            // ApplyChanges or RefreshAll runs, because each refresh applies changes first.
            ConnectionInfos.ChangeConnections(NewServer, NewDatabase);

        }
        #endregion
        #region RefreshAll Command
        private ICommand refreshAllCommand;
        public ICommand RefreshAllCommand
        {
            get
            {
                if (refreshAllCommand == null)
                    refreshAllCommand = new DelegateCommand(OnRefreshAllExecuted);
                return refreshAllCommand;
            }
        }

        private void OnRefreshAllExecuted()
        {
            // Every connection is tried, and the first failure is rethrown afterwards, so an
            // exception can leave this handler.
            ConnectionInfos.RefreshAll();

        }
        #endregion
        #region EditorCommands

        #region CloneCurrentCommand
        private ICommand cloneCurrentCommand;
        public ICommand CloneCurrentCommand
        {
            get
            {
                if (cloneCurrentCommand == null)
                    cloneCurrentCommand = new DelegateCommand(OnCloneCurrentExecuted);
                return cloneCurrentCommand;
            }
        }

        private void OnCloneCurrentExecuted()
        {
            if (HasSelection)
            {
                WorkbookConnectionInfo ci = ConnectionInfos[SelectedIndex];
                // The lookup goes by name, so if two entries share a name, the first one with that
                // name is copied. The copy has no Excel connection until ApplyChanges adds it.
                ConnectionInfos.Clone(ci.Name);
                NotifyPropertyChanged("ConnectionInfos");
                // The copy is appended at the end. For example, with three entries, cloning index
                // 1 adds the copy at index 3, and that is what gets selected.
                SelectedIndex = ConnectionInfos.Count - 1;
            }
        }
        #endregion
        #region EditCurrentCommand
        private ICommand editCurrentCommand;
        public ICommand EditCurrentCommand
        {
            get
            {
                if (editCurrentCommand == null)
                    editCurrentCommand = new DelegateCommand(OnEditCurrentExecuted);
                return editCurrentCommand;
            }
        }

        private void OnEditCurrentExecuted()
        {
            if (HasSelection)
            {
                WorkbookConnectionInfo ci = ConnectionInfos[SelectedIndex];
                ConnectionInfoViewModel cvm = new ConnectionInfoViewModel(ci);
                ConnectionInfoView civ = new ConnectionInfoView(cvm);
                // Only an explicit true counts as accepted. A false or a null result raises no
                // change.
                bool? result = civ.Display();
                if (result == true)
                    NotifyPropertyChanged("ConnectionInfos");
            }
        }
        #endregion
        #endregion
    }
}
