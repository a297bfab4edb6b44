/*
 * Lets a window edit a message's To, From, Subject and Body on a working copy. The view model
 * copies those four fields from the caller's IStandardMessage into a new StandardMessage that the
 * window binds to. ApplyChangesCommand copies them back and sets OK to true, while CloseCommand
 * sets OK to false and leaves the caller's message untouched. Both commands end by invoking
 * CloseAction. The window fills CloseAction with its own Close unless a caller set it first, so it
 * must be set before either command runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Syncfusion.Windows.Shared;
using Syncfusion.Windows.Tools.Controls;
using System.Windows.Input;
using AlteTor.Wpf;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using AlteTor.Comms;


namespace AlteTor.Client
{
    class StandardMessageViewModel : PropertyChangedNotifier
    {
        /// <summary>
        /// Working copy bound by the window, so edits reach editingmsg only when changes are
        /// applied.
        /// </summary>
        private StandardMessage message;

        /// <summary>
        /// The caller's message, written only in OnApplyChangesExecuted.
        /// </summary>
        private IStandardMessage editingmsg;
        /// <summary>
        /// The setter raises "Message" so bindings refresh when the whole copy is replaced rather
        /// than one field.
        /// </summary>
        public StandardMessage Message
        {
            get { return message; }
            set
            {
                message = value;
                this.NotifyPropertyChanged("Message");
            }
        }

        public StandardMessageViewModel(IStandardMessage msg)
        {
            message = new StandardMessage();
            editingmsg = msg;

            Message.To = editingmsg.To;
            Message.From = editingmsg.From;
            Message.Subject = editingmsg.Subject;
            Message.Body = editingmsg.Body;
        }

        /// <summary>
        /// Result for the caller to read after the window closes; true only after Apply ran.
        /// </summary>
        public bool OK { get; set; }

        public Action CloseAction { get; set; }
        

        #region Commands

        /// <summary>
        /// Created on first access and the same instance is returned afterwards.
        /// </summary>
        public ICommand ApplyChangesCommand
        {
            get
            {
                if (applyChangesCommand == null)
                    applyChangesCommand = new DelegateCommand(OnApplyChangesExecuted);
                return applyChangesCommand;
            }
        }

        /// <summary>
        /// OK is set before CloseAction, so anything that reacts to the close already sees true.
        /// </summary>
        void OnApplyChangesExecuted()
        {
            editingmsg.To = Message.To;
            editingmsg.From = Message.From;
            editingmsg.Subject = Message.Subject;
            editingmsg.Body = Message.Body;
            OK = true;

            CloseAction();
        }


        public ICommand CloseCommand
        {
            get
            {
                if (closeCommand == null)
                    closeCommand = new DelegateCommand(OnCloseExecuted);
                return closeCommand;
            }
        }

        void OnCloseExecuted()
        {
            OK = false;
           
            CloseAction();
        }

        #endregion

        ICommand applyChangesCommand;
        ICommand closeCommand;
    }


    /// <summary>
    /// Interaction logic for StandardMessageView.xaml
    /// </summary>
    public partial class StandardMessageView : Window
    {
        /// <summary>
        /// DataContext is set before InitializeComponent so the XAML bindings resolve against the
        /// view model as they load.
        /// </summary>
        StandardMessageViewModel ViewModel;

        internal StandardMessageView(StandardMessageViewModel vm )
        {
            this.ViewModel = vm;
            this.DataContext = vm;

            // like all good MVVM - the VM can't close the UI - it has to invite the UI to close itself
            if (vm.CloseAction == null)  // yes - it is possible that the Close action has been set - think of a multi page editor
                vm.CloseAction = new Action(() => this.Close());
            this.InitializeComponent();
        } 

    }
}
