/*
 * Exposes a DocPropertiesModel to the properties dialog, built from a model, an Office property
 * collection or a Word document's custom properties. Both commands write edited values back
 * through Apply. The second then also refreshes the Word document's linked sources when the model
 * holds a document.
 */
using Microsoft.Practices.Prism.Commands;
using System.Windows.Input;

namespace AlteTor.Client.Office
{
    public class DocPropertiesViewModel : AlteTor.Wpf.PropertyChangedNotifier
    {
        public DocPropertiesModel DocProperties { get; private set; }
        /// <summary>
        /// Starts at -1, the WPF value for no selection.
        /// </summary>
        private int selectedIndex = -1;
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                // Raising the event only on a real change keeps bound controls from re-reading an
                // unchanged value.
                if (selectedIndex != value)
                {
                    selectedIndex = value;
                    NotifyPropertyChanged("SelectedIndex");
                }
            }
        }

        public DocPropertiesViewModel(DocPropertiesModel dps)
        {
            DocProperties = dps;
        }

        public DocPropertiesViewModel(Microsoft.Office.Core.DocumentProperties dps)  
        {
            DocProperties = new DocPropertiesModel(dps ) ;
        }
        public DocPropertiesViewModel(Microsoft.Office.Interop.Word.Document doc)
        {
            DocProperties = new DocPropertiesModel(doc.CustomDocumentProperties);
        }

        #region ApplyCommand
        ICommand applyCommand;
        public ICommand ApplyCommand
        {
            get
            {
                // Created on first read and then reused, so every binding gets the same command
                // instance.
                if (applyCommand == null)
                    applyCommand = new DelegateCommand(OnApplyExecuted);
                return applyCommand;
            }
        }

        private void OnApplyExecuted()
        {
            DocProperties.Apply();
        }

        #endregion

        #region ApplyAndRefreshCommand
        ICommand applyAndRefreshCommand;
        public ICommand ApplyAndRefreshCommand
        {
            get
            {
                if (applyAndRefreshCommand == null)
                    applyAndRefreshCommand = new DelegateCommand(OnApplyAndRefreshExecuted);
                return applyAndRefreshCommand;
            }
        }

        private void OnApplyAndRefreshExecuted()
        {
            // Apply runs first so the properties are written before the links are refreshed.
            DocProperties.Apply();
            Microsoft.Office.Interop.Word.Document doc = DocProperties.WordDocument;

            // When the model holds no Word document, the command only applies the values.
            if (doc != null)
            {
                // use doc.Fields.Update() to update fields, alternatively ...
                // One can refresh a documents external source this way
                AlteTor.Client.Office.DocumentLinks fdl = new AlteTor.Client.Office.DocumentLinks(doc);
                fdl.RefreshSource(true, false);
            }
        }

        #endregion
    }
}
