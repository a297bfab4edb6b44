using Microsoft.Office.Interop.Word;
using AlteTor.Wpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Word = Microsoft.Office.Interop.Word;

namespace AlteTor.Client.Office
{
    /// <summary>
    /// class to represent a single workbook linked into the document
    /// </summary>
    public class DocumentLink : AlteTor.Wpf.PropertyChangedNotifier
    {
        /// <summary>
        /// the user may enter a workbook name that is not currently accessible.
        /// when this happens, the new name does not propagate to the links when it is 
        /// amended. When re-enabled, as soon as the property is changed, the SavedWorkbookName to become 
        /// the WorkbookFullName, and the updates flow through.
        /// </summary>
        public String SavedWorkbookName{get;set;}


        private String workbookFullName;
        public ObservableCollection<WordLinkField> Fields;
        /// <summary>
        /// creates the link for the workbook of the given field and adds the field to the list
        /// </summary>
        /// <param name="wlk"></param>
        public DocumentLink(WordLinkField wlk)
        {
            WorkbookFullName = wlk.SourceFile;
            Fields = new ObservableCollection<WordLinkField>();

            Fields.Add(wlk);
        }

        public DocumentLink(String workbookname)
        {
            WorkbookFullName = workbookname;
            Fields = new ObservableCollection<WordLinkField>();
        }

        public bool WorkbookFound
        {
            get
            {
                return File.Exists(WorkbookFullName);
            }
        }

        /// <summary>
        /// the path and filename of the workbook
        /// </summary>
        public String WorkbookFullName
        {
            get
            {
                return workbookFullName;
            }
            set
            {
                if (workbookFullName != value)
                {
                    workbookFullName = value;
                    NotifyPropertyChanged("WorkbookFullName");
                    NotifyPropertyChanged("Path");
                    NotifyPropertyChanged("FileName");
                    NotifyPropertyChanged("WorkbookFound");
                }
            }
        }

        /// <summary>
        /// the path of the full workbook name
        /// </summary>
        public String Path
        {
            get
            {
                return System.IO.Path.GetDirectoryName(WorkbookFullName);
            }
            set
            {
                WorkbookFullName = System.IO.Path.Combine(value, FileName);
            }
        }
        /// <summary>
        /// the filename of the workbook - the FullWorkbookName property is truncated to 
        /// just the filename
        /// </summary>
        public String FileName
        {
            get
            {
                return System.IO.Path.GetFileName(WorkbookFullName);
            }
            set
            {
                WorkbookFullName = System.IO.Path.Combine(Path, value);
            }
        }

        private int Countfields(string fieldtype)
        {
            int icount = 0;
            foreach (WordLinkField wlk in Fields)
            {
                if (wlk.ExcelType == fieldtype)
                    icount++;
            }
            return icount;
        }
        public int NumTables
        {
            get { return Countfields("Table"); }
        }
        public int NumCharts
        {
            get { return Countfields("Chart"); }
        }
        /// <summary>
        /// sets the Workbook property to the original name, plus the new path
        /// </summary>
        /// <param name="newPath"></param>
        public void ChangePath(String newPath)
        {
            Path = newPath;
        }

        public void Apply()
        {
            if (WorkbookFullName != SavedWorkbookName)
            {
                foreach (WordLinkField lf in Fields)
                {
                    lf.SourceFullName = WorkbookFullName;
                    lf.ApplyChanges();
                }
            }
        }
    }

    /// <summary>
    /// an observable collection of linked workbooks.
    /// The keys to teh collection are the full worbook names
    /// </summary>
    public class DocumentLinks : ObservableKeyedCollection<String, DocumentLink>
    {

        private Word.Document doc;
        /// <summary>
        /// the document holding the links
        /// </summary>
        public Word.Document Document
        {
            get { return doc; }
        }

        public DocumentLinks(Word.Document doc)
        {
            this.doc = doc;
            // loop thru the fields in the document collecting the linked workbook information
            // together. This means a collection keyed by workbook- then list
            DocumentLink wbk;   // workbook wrapper
            foreach (Word.Field fld in doc.Fields)
            {
                if (fld.Type == WdFieldType.wdFieldLink)
                {
                    // build a wrapper for excel link
                    WordLinkField e = new WordLinkField();
                    e.LoadInfo(fld);
                    // if we're not keeping track of this workbook yet
                    if (!Contains(e.SourceFile.ToLower()))
                    {
                        wbk = new DocumentLink(e);
                        Add(wbk);

                    }
                    else
                    {
                        wbk = this[e.SourceFile.ToLower()];
                        wbk.Fields.Add(e);
                    }
                }

            }

        }

        protected override string GetKeyForItem(DocumentLink item)
        {
            return item.WorkbookFullName.ToLower();
        }

        public void ChangePaths(String newPath)
        {
            // change the path in the information held about each workbook.
            foreach (DocumentLink wk in this)
            {
                wk.ChangePath(newPath);
            }
        }

        public void ApplyAll()
        {
            // keep track of the workbooks we are opening
            List<ExcelWorkbookWrapper> wbs = new List<ExcelWorkbookWrapper>();

            // the excel application
            ExcelApplication xla = RotManager.RunningExcel();
            if (xla != null)
            {
                xla.Application.Visible = true;
                // go thru the workbooks opening and renaming the source file in the fields
                foreach (DocumentLink wk in this)
                {
                    // path - use the fullname cos this may be an unsaved workbook
                    String workbookPath = wk.WorkbookFullName;
                    ExcelWorkbookWrapper wb = RotManager.RunningWorkbook(workbookPath, xla);
                    if (wb != null)
                    {
                        // this function keeps a list of opened wrappers to be closed at the end
                        wbs.Add(wb);
                    }
                    wk.Apply();
                }
                // we now have to update the fields - strange behav of the xl add-in
                // this goes and refreshes all fields in the doc
                doc.Fields.Update();

                // now close off the extra workbooks we opened as part of this 
                foreach (ExcelWorkbookWrapper oxw in wbs)
                {
                    if (oxw.Created)
                    {
                        // close workbooks we created
                        oxw.Close();
                    }
                    oxw.Dispose();
                }
                xla.Dispose();
            }
        }
        /// <summary>
        /// open each linked workbook, collect all the values currently
        /// in the spreadsheet ranges then push this data into the Document
        /// properties
        /// </summary>
        public void PushValues()
        {
            RefreshSource(true, false);
        }

        /// <summary>
        /// Opens the spreadsheet, pushes teh values into the document
        /// properties, and refreshes all the pivot tables in that workbook
        /// </summary>
        public void RefreshAll()
        {
            RefreshSource(true, true);
        }

        /// <summary>
        /// Opens the original spreadheet, and refreshes all pvotas. Does not 
        /// refresh the document properties.
        /// </summary>
        public void RefreshPivots()
        {
            RefreshSource(false, true);
        }

        /// <summary>
        /// Refreshes the values in the document tables. The ranges in each workbook remain 
        /// linked to the sppreasheet ranges so they should show the latest numbers. 
        /// The pivot tables and charts are just copies, so they are not updated.
        /// </summary>
        public void RefreshLinks()
        {
            ExcelApplication xla = RotManager.RunningExcel();
            List<ExcelWorkbookWrapper> xlWbs = openLinkedWorkbooks(xla);

            Word.Application wdApp = doc.Application;

            wdApp.StatusBar = "Updating fields in document body...";
            // refresh the fields inthe main body
            RefreshFields(doc.Fields);

            // loop thru sections, this picks up section specific headers and footers
            foreach (Word.Section section in doc.Sections)
            {
                // Next Section
                if (section.Headers.Count > 0)
                {
                    wdApp.StatusBar = "Updating fields in document headers...";
                    // update in headers
                    RefreshFields(section.Headers[Word.WdHeaderFooterIndex.wdHeaderFooterPrimary].Range.Fields);
                    // determines if even headers only apply to certian sections
                    if (section.PageSetup.OddAndEvenPagesHeaderFooter != 0)
                        RefreshFields(section.Headers[Word.WdHeaderFooterIndex.wdHeaderFooterEvenPages].Range.Fields);
                    // first page header refers to the first page of the section
                    if (section.PageSetup.DifferentFirstPageHeaderFooter != 0)
                        RefreshFields(section.Headers[Word.WdHeaderFooterIndex.wdHeaderFooterFirstPage].Range.Fields);
                }
                if (section.Footers.Count > 0)
                {
                    wdApp.StatusBar = "Updating fields in document footers...";
                    // footers
                    RefreshFields(section.Footers[Word.WdHeaderFooterIndex.wdHeaderFooterPrimary].Range.Fields);
                    if (section.PageSetup.OddAndEvenPagesHeaderFooter != 0)
                        RefreshFields(section.Footers[Word.WdHeaderFooterIndex.wdHeaderFooterEvenPages].Range.Fields);
                    if (section.PageSetup.DifferentFirstPageHeaderFooter != 0)
                        RefreshFields(section.Footers[Word.WdHeaderFooterIndex.wdHeaderFooterFirstPage].Range.Fields);
                }
            }
            // don't leave unsaved excels behind
            closeLinkedWorkbooks(xlWbs);

            if (xla != null)
                xla.Dispose();
            xla = null;
            xlWbs = null;
            wdApp.StatusBar = string.Empty;
        }
        public void RefreshField(Field fld)
        {
            if (fld.Type == WdFieldType.wdFieldLink && fld.Result.Tables.Count > 0)
            {
                // get the link embedded into the field
                WordLinkField wlk = new WordLinkField(fld);
                if(wlk.FormatSwitch == WordLinkField.wordFormatSwitch.wfsMaintainSourceIfExcel
                    && ((wlk.RenderFormat == WordLinkField.wordRenderFormat.wlfrtf)
                        || (wlk.RenderFormat == WordLinkField.wordRenderFormat.wlfHTML))
                    &&(wlk.MergeCharFormat == "MERGEFORMAT"))
                {
                    fld.Code.Text = fld.Code.Text.Replace("\\* MERGEFORMAT","");
                }
                String paragraphStyleName = string.Empty;
                // if the paragraph containing teh object has a named style, apply it
                Paragraph para = fld.Result.Paragraphs[1];
                paragraphStyleName = para.get_Style().NameLocal;

                // before the refresh, start gathering information about the styles of the linked field
                // and make it consistent 

                // update to get the data renedered in the doc
                fld.Update();
                // get table style and have it where needed


                foreach (Word.Table tbl in fld.Result.Tables)
                {
                    // continue checking the field style, by looking at the table
                    switch (wlk.FormatSwitch)
                    {
                        case WordLinkField.wordFormatSwitch.wfsUseDestination:
                        case WordLinkField.wordFormatSwitch.wfsUseDestinationIfExcel:
                            // use teh style in the destination doc
                            Word.Style tblStyle = tbl.get_Style() as Word.Style;
                            if (tblStyle != null)
                            {
                                object styleName = tblStyle.NameLocal;
                                tbl.set_Style(ref styleName);
                            }
                            break;
                        case WordLinkField.wordFormatSwitch.wfsMaintainSource:
                        case WordLinkField.wordFormatSwitch.wfsMaintainSourceIfExcel:
                            // keep the source formats
                            break;
                    } // end switch
                    // additional formatting directins are wrapped into the excel range name of the field.
                    if (wlk.ExcelName.EndsWith("_Hdr"))
                    {
                        tbl.ApplyStyleHeadingRows = true;
                        tbl.Rows[1].HeadingFormat = -1;
                        tbl.Rows[1].Range.ParagraphFormat.KeepWithNext = -1;
                        tbl.Rows[1].Range.ParagraphFormat.SpaceAfter = 0;
                        tbl.Rows[1].Range.ParagraphFormat.SpaceBefore = 0;
                    }

                } 
                para = fld.Result.Paragraphs[1];
                if (paragraphStyleName != string.Empty)
                {
                    object styleName = paragraphStyleName;
                    para.set_Style(ref styleName);
                }
                if(para.KeepWithNext == 0)
                    para.KeepWithNext = -1;

            }
            else
            {

                fld.Update();
            }
        }
        /// <summary>
        /// refresh fields in a specific set of fields - used for headers/footers
        /// </summary>
        /// <param name="fields"></param>
        public void RefreshFields(Word.Fields fields)
        {
            ExcelApplication xla = RotManager.RunningExcel();
            List<ExcelWorkbookWrapper> xlWbs = openLinkedWorkbooks(xla);

            Word.Application wdApp = doc.Application;
             foreach (Word.Field fld in fields)
             {
                 RefreshField(fld);
             }
            // end of the fields in a header or footer
            // don't leave unsaved excels behind
             closeLinkedWorkbooks(xlWbs);

            if (xla != null)
                xla.Dispose();
            xla = null;
            xlWbs = null;
            wdApp.StatusBar = string.Empty;
        }

        /// <summary>
        /// open all the workbooks that are currently linked
        /// </summary>
        /// <param name="oxa"></param>
        /// <returns></returns>
        private List<ExcelWorkbookWrapper> openLinkedWorkbooks(ExcelApplication oxa)
        {
            List<ExcelWorkbookWrapper> xlwbs = new List<ExcelWorkbookWrapper>();
            if (oxa != null)
            {
                oxa.Application.Visible = true;
                // go thru the workbooks opening only if not already so
                foreach (DocumentLink wk in this)
                {
                    // path - use the fullname cos this may be an unsaved workbook
                    String workbookPath = wk.WorkbookFullName;
                    String workbookName = Path.GetFileName(workbookPath);
                    ExcelWorkbookWrapper wb = RotManager.RunningWorkbook(workbookPath, oxa);
                    if (wb != null )
                    {
                        // this function keeps a list of opened wrappers to be closed at the end
                        xlwbs.Add(wb);
                    }
                }
            }
            return xlwbs;
        }

        private void closeLinkedWorkbooks(List<ExcelWorkbookWrapper> xllist)
        {
            foreach (ExcelWorkbookWrapper oxw in xllist)
            {
                if (oxw.Created)
                {
                    // close workbooks we created
                    oxw.Close();
                }
                oxw.Dispose();
            }
        }

        /// <summary>
        /// This function works with the ExcelWorkbookWrapper objects held in teh KeyedCollection
        /// of doculinks, to refresh their charts, pivots or clear the named ranges 
        /// when the user is finished.
        /// </summary>
        /// <param name="pushPropertyValues">True to load the Document properties with the 
        /// current named ranges</param>
        /// <param name="updatePivots">True to refresh the data connections of 
        /// each linked workbook</param>
        /// <remarks></remarks>
        public void RefreshSource(bool pushPropertyValues, bool updatePivots)
        {
            // keep track of the workbooks we are opening
            List<ExcelWorkbookWrapper> wbs = new List<ExcelWorkbookWrapper>();
            
            // open the running instance of excel
            ExcelApplication xla = RotManager.RunningExcel();
            if (xla != null)
            {
                xla.Application.Visible = true;
                Microsoft.Office.Core.DocumentProperties docProps =
    doc.CustomDocumentProperties as Microsoft.Office.Core.DocumentProperties;

                foreach (DocumentLink wk in this)
                {
                    // path - use the fullname cos this may be an unsaved workbook
                    String workbookPath = wk.WorkbookFullName;
                    String workbookName = Path.GetFileName(workbookPath);
                    ExcelWorkbookWrapper wb = RotManager.RunningWorkbook(workbookPath, xla);
                    if (wb != null)
                    {
                        // this function keeps a list of opened wrappers to be closed at the end
                        wbs.Add(wb);
                        WorkbookConnectionInfos wbinf = null;
                        if (pushPropertyValues)
                            wb.PushValues(docProps);
   
                        // update all data connections
                        if (updatePivots)
                        {
                            // we need some sources to update
                             wbinf = wb.WorkbookConnectionInfos();
                             wbinf.RefreshAll();
                        }

                        // this refreshes the sheet calculations
                        wb.Workbook.Application.Calculate();

                        // Force an update of links
                        wb.Workbook.IsAddin = true;
                        wb.Workbook.IsAddin = false;

                        wb.Workbook.Save();
                        
                    }
                }
                // in addition to refreshing the excel values, we need to store these and refresh the word fields
                // or else they will continue to have the old values
                doc.Fields.Update();

                // now close off the extra workbooks we opened as part of this 
                foreach (ExcelWorkbookWrapper oxw in wbs)
                {
                    if (oxw.Created)
                    {
                        // close workbooks we created
                        oxw.Close();
                    }
                    oxw.Dispose();
                }
                xla.Dispose();
            }
            xla = null;
            wbs = null;
        }
    }
}
