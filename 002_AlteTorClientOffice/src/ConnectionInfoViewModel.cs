/*
 * Wraps one WorkbookConnectionInfo for the connection edit dialog, which binds its fields directly
 * to the ConnectionInfo property. The Apply command calls ApplyChanges on that object and then
 * sets Updated. Every change to Updated also raises a notification for CloseButtonCaption, so the
 * dialog's second button switches from Cancel to Close once something has been written back.
 */
using Microsoft.Practices.Prism.Commands;
using AlteTor.Wpf;
using System.Windows.Input;

namespace AlteTor.Client.Office
{
    /// <summary>
    /// Model for both the connection behaviour and the edit form
    /// FormsApp uses a data-bound viewmodel for data access. For that reason
    /// the viewmodel exposes the data entities as public members
    /// </summary>
    public class ConnectionInfoViewModel : PropertyChangedNotifier 
    {

        private ICommand applyChangesCommand;

        public WorkbookConnectionInfo ConnectionInfo
        {
            get { return connectionInfo; }
        }

        /// <summary>
        /// Set once by the constructor and never replaced, so ConnectionInfo always returns the
        /// instance that was passed in.
        /// </summary>
        private WorkbookConnectionInfo connectionInfo = null;

        #region Constructor

        public ConnectionInfoViewModel(WorkbookConnectionInfo wci)
        {

            this.connectionInfo = wci;

        }
        #endregion

        #region Commands
        /// <summary>
        /// store the updated data back to xls
        /// </summary>
        private bool updated = false;
        public bool Updated
        {
            get {return updated;}
            // The setter is private, so only the apply command can mark the model as updated, and
            // nothing here sets it back to false.
            private set 
            {   updated = value;
                NotifyPropertyChanged("Updated");
                NotifyPropertyChanged("CloseButtonCaption");
            }
        }
        public string CloseButtonCaption
        {
            get {
                if (Updated)
                return "Close";
                else return "Cancel";
            }
        }

        public ICommand ApplyChangesCommand
        {
            get
            {

                if (applyChangesCommand == null)
                    applyChangesCommand = new DelegateCommand(OnApplyChangesExecuted);
                return applyChangesCommand;
            }
        }

        private void OnApplyChangesExecuted()
        {
            // update the connections worksheet
            // nice thing is, this only flows back to the cell
            // in whicht the connection is defined
            // so setting this "applies it" without having to make
            // any further changes
            connectionInfo.ApplyChanges();
            Updated = true;

            // not sure if this needed
            NotifyPropertyChanged("ConnectionInfo");
        }
        #endregion
    }
}
