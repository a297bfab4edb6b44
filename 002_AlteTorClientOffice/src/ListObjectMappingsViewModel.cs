/*
 * Exposes a ListObjectMappings object to the mappings edit dialog and turns its three buttons into
 * commands. Each command is created on the first read of its property and then cached, so the view
 * always binds to the same instance. Running a command forwards straight to Apply, CreateIndexer
 * or SetDefaults on whatever Mappings holds at that moment. Because the setter raises a change
 * notification, replacing Mappings rebinds the grid.
 */
using Microsoft.Practices.Prism.Commands;
using AlteTor.Wpf;
using System.Windows.Input;

namespace AlteTor.Client.Office
{
    /// <summary>
    /// Model for the list object mappings edit form
    /// </summary>
    public class ListObjectMappingsViewModel : PropertyChangedNotifier
    {
        private ListObjectMappings mappings;
        private ICommand applyCommand;
        private ICommand indexerCommand;
        private ICommand defaultsCommand;

        #region Properties

        public ListObjectMappings Mappings
        {
            get { return mappings; }
            set
            {
                mappings = value;
                NotifyPropertyChanged("Mappings");
            }
        }

        #endregion

        #region Constructor

        public ListObjectMappingsViewModel(ListObjectMappings lom)
        {
            Mappings = lom;
        }

        #endregion

        #region Commands

        public ICommand ApplyCommand
        {
            get
            {
                if (applyCommand == null)
                    applyCommand = new DelegateCommand(OnApplyExecuted);
                return applyCommand;
            }
        }

        /// <summary>
        /// There is no null check, so Mappings must be set before any command runs; the constructor
        /// sets it unless null is passed.
        /// </summary>
        private void OnApplyExecuted()
        {
            Mappings.Apply();
        }

        public ICommand IndexerCommand
        {
            get
            {
                if (indexerCommand == null)
                    indexerCommand = new DelegateCommand(OnIndexerExecuted);
                return indexerCommand;
            }
        }

        private void OnIndexerExecuted()
        {
            Mappings.CreateIndexer();
        }

        public ICommand DefaultsCommand
        {
            get
            {
                if (defaultsCommand == null)
                    defaultsCommand = new DelegateCommand(OnDefaultsExecuted);
                return defaultsCommand;
            }
        }

        private void OnDefaultsExecuted()
        {
            Mappings.SetDefaults();
        }

        #endregion
    }
}
