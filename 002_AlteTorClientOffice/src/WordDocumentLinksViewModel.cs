/*
 * Exposes a Word document's links to a WPF view as three bindable commands and two options. Each
 * command forwards to the DocumentLinks wrapper created for the document in the constructor. The
 * commands re-point the links to the document's folder, refresh every source using PushValues and
 * RefreshPivots, and apply all pending edits.
 */
using System.Linq;
using Microsoft.Office.Interop.Word;
using Microsoft.Practices.Prism.Commands;
using AlteTor.Wpf;
using System.Windows.Input;
using Document = Microsoft.Office.Interop.Word.Document;

namespace AlteTor.Client.Office
{
    public class WordDocumentLinksViewModel : PropertyChangedNotifier
    {
        public WordDocumentLinksViewModel(Document doc)
        {
            this.DocumentLinks = new DocumentLinks(doc);
        }

        // -----------------------------------------------------------
        // Collection of links
        // -----------------------------------------------------------
        public DocumentLinks DocumentLinks { get; set; }
        // ----------------------------------------------------------------
        // View items need to be public properties of the ViewModel
        // ----------------------------------------------------------------
        private bool pushValues_ = true;
        /// <summary>
        /// Defaults to true. It is read only when the refresh-all command runs, so changing it has
        /// no effect until then.
        /// </summary>
        public bool PushValues
        {
            get { return pushValues_; }
            set { if (pushValues_ != value) { pushValues_ = value; NotifyPropertyChanged("PushValues"); } }
        }

        private bool refreshPivots = false;
        public bool RefreshPivots
        {
            get { return refreshPivots; }
            set { if (refreshPivots != value) { refreshPivots = value; NotifyPropertyChanged("RefreshPivots"); } }
        }

        // ----------------------------------------------------------------
        // Commands bindable from the view 
        // bind like Command={Binding ApplyCommand}
        // ----------------------------------------------------------------
        private ICommand changeToDocumentPathCommand;
        /// <summary>
        /// Created on first read and then cached, so every binding shares one command. Because no
        /// can-execute check is given to DelegateCommand, the command is always enabled.
        /// </summary>
        public ICommand ChangeToDocumentPathCommand
        {
            get
            {
                if (changeToDocumentPathCommand == null)
                    changeToDocumentPathCommand = new DelegateCommand(OnChangeToDocumentPathExecuted);
                return changeToDocumentPathCommand;
            }
        }
        /// <summary>
        /// Document.Path is empty for a document that has never been saved; in that case there is
        /// no folder to point at and the links stay unchanged.
        /// </summary>
        private void OnChangeToDocumentPathExecuted()
        {
            string path = DocumentLinks.Document.Path;
            if (path != string.Empty)
                DocumentLinks.ChangePaths(this.DocumentLinks.Document.Path);
        }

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
        /// <summary>
        /// Both options are read at the moment the command runs, not when the command is created.
        /// </summary>
        private void OnRefreshAllExecuted()
        {
            DocumentLinks.RefreshSource(PushValues, RefreshPivots);
        }

        private ICommand applyCommand;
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
        /// Like the other handlers, it acts on whatever DocumentLinks holds when it runs, so
        /// replacing that property redirects all three commands.
        /// </summary>
        private void OnApplyExecuted()
        {
            DocumentLinks.ApplyAll();
        }


    }
}
