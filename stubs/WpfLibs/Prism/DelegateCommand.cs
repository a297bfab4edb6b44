/*
 * Stand-in for Prism's Microsoft.Practices.Prism.Commands.DelegateCommand: an ICommand running an
 * Action, enabled while the optional can-execute function says so.
 */
using System;
using System.Windows.Input;

namespace Microsoft.Practices.Prism.Commands
{
    public class DelegateCommand : ICommand
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod = null)
        {
            if (executeMethod == null) throw new ArgumentNullException("executeMethod");
            execute = executeMethod;
            canExecute = canExecuteMethod;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute()
        {
            return canExecute == null || canExecute();
        }

        public void Execute()
        {
            // Skips the action while CanExecute is false, whereas Prism's Execute runs it
            // regardless.
            if (CanExecute()) execute();
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        bool ICommand.CanExecute(object parameter) { return CanExecute(); }
        void ICommand.Execute(object parameter) { Execute(); }
    }
}
