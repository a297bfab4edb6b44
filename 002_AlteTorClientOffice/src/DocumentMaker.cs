/*
 * Produces one PDF per data row from a single Word template. A caller sets the template, output
 * folder, ID field and suffix, and supplies a data source through SetDataSource. CreateDocuments
 * opens one document from the template and steps through the source. For each row it writes the
 * values into the document's custom properties and saves a PDF named from that row's ID value plus
 * the suffix. The document is closed without saving at the end. CreateDocumentsUI first shows the
 * parameter dialog and runs only when it is confirmed.
 */
using System;
using AlteTor.Common;
using Microsoft.Office.Interop.Word;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.ComponentModel;

using AlteTor.Client.Office;

namespace AlteTor.Client.Office
{
    public class DocumentMaker : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        // Create the OnPropertyChanged method to raise the event
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        public string BaseTemplateDir { get; set; }
        
        public string TemplateName { get; set; }

        public DocumentDataSource Data { get; set; }


        public string Outputfolder {get; set; }

        public string IDField { get; set; }

        public string NameSuffix { get; set; }

        public int SaveFormat { get; set; }
 
        public void SetDataSource(object o)
        {
            // Picks an Excel-specific wrapper by the object's runtime type. Anything else goes to
            // the generic factory.
            if (o is Microsoft.Office.Interop.Excel.ListObject)
                this.Data = new ExcelListDataSource((Microsoft.Office.Interop.Excel.ListObject)o);
            else if (o is Microsoft.Office.Interop.Excel.Range)
                this.Data = new ExcelRangeDataSource((Microsoft.Office.Interop.Excel.Range)o, true);
            else if (o is Microsoft.Office.Interop.Excel.Names)
                this.Data = new ExcelNamesDataSource((Microsoft.Office.Interop.Excel.Names)o);
            else
                this.Data = DocumentDataSource.getDocumentDataSource(o);
        }

        public void CreateDocuments()
        {
            SmartDocument smartdoc = new SmartDocument();
            smartdoc.BaseTemplateDir = BaseTemplateDir;

            // One document is reused for every row, and only its properties change between saves.
            Microsoft.Office.Interop.Word._Document doc= smartdoc.CreateDocument(this.TemplateName, null);

            DocumentDataSource data = DocumentDataSource.getDocumentDataSource(this.Data);
    
            // Reset rewinds the source so the loop starts at the first row even if Data was read
            // before.
            Data.Reset();

            var dpm = new DocPropertiesManager();

            while (Data.MoveNext())
            {
                dpm.SetDocumentProperties(doc.CustomDocumentProperties, Data);

                // With a row whose IDField value is 1042 and NameSuffix "_inv", this writes
                // Outputfolder\1042_inv.pdf.
                doc.SaveAs(System.IO.Path.Combine(Outputfolder,
                    String.Format("{0}{1}.pdf", Data.getValue(IDField), NameSuffix)),
                    Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatPDF); 
            }

            // Closing without saving keeps the template-based document out of the output, so only
            // the PDFs remain.
            doc.Close(
            Microsoft.Office.Interop.Word.WdSaveOptions.wdDoNotSaveChanges);
        }

      

        /// <summary>
        /// Returns true only when the dialog was confirmed and documents were made.
        /// </summary>
        public bool CreateDocumentsUI()
        {
            if (EditParams())
            {
                this.CreateDocuments();
                return true;
            }
            else
            {
                return false;
            }
        }
      

        /// <summary>
        /// Implements editing the parameters
        /// </summary>
        /// <returns></returns>
        public bool EditParams()
        {
            // Returns the dialog's confirmation, which the dialog binds directly to this object.
            DocumentMakerUI DM = new DocumentMakerUI();
            return DM.ShowDM(this);
        }
    }
      
}
