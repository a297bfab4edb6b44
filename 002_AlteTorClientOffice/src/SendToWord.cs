/*
 * Links whatever is selected in a running Excel instance into a Word document as a live link
 * field. A constructor records the Excel application and either inspects the current selection or
 * takes a given object directly. When it inspects the selection, it sorts it into a chart,
 * picture, pivot table, table, single cell or range. Every constructor also attaches to Word when
 * a Word process is running. Send then finds the target document and switches on SelectionType to
 * one Link method, which fills a WordLinkField with the workbook path, sheet and an Excel name,
 * and inserts it. Pivot tables, tables and pictures first get a new worksheet-level defined name
 * to link to, and ranges rendered as pictures are resized to the source's size in points.
 */
using Excel = Microsoft.Office.Interop.Excel;
using Word = Microsoft.Office.Interop.Word;
using Core= Microsoft.Office.Core;
using System;
using System.Linq;
using System.Diagnostics;
using System.Windows;
using AlteTor.Wpf;
using System.Runtime.InteropServices;

namespace AlteTor.Client.Office
{
    public class SendToWord :PropertyChangedNotifier
    {
        /// <summary>
        /// Set either by CurrentSelection or by the typed constructors, and read by Send to choose
        /// the Link method. Its default value, seltypeSingleCell, is what Send uses when a
        /// constructor leaves it unset, as the Range constructor does.
        /// </summary>
        public enum SelectionTypeEnum
        {
            seltypeSingleCell,
            seltypeRange,
            seltypeChart,
            seltypePivotTable,
            seltypeListObject,
            seltypePicture
        }
        public SelectionTypeEnum SelectionType { get; private set; }

        /// <summary>
        /// ProgID written into the ObjectClass of every field this class builds, charts included.
        /// </summary>
        private const string excelsheetclass="Excel.SheetMacroEnabled.12";
        private const string excelchartclass = "Excel.SheetMacroEnabled.12";
        
        // the currently open Excel environment
        public Excel.Workbook Workbook{get;private set;}
        // the running Word application
        private Word._Application WordApp = null;
        public Excel.Chart ChartToLink { get; set; }
        public Excel.Range RangeToLink{get;set;}
        public Excel.PivotTable PivotTableToLink { get; set; }
        public Excel.ListObject ListObjectToLink { get; set; }
        public Excel.Picture PictureToLink { get; set; }
        private string excelName = string.Empty;
        
        /// <summary>
        /// Optional name for the linked item, used by ApplyDefaultName and LinkChart. The setter
        /// raises a change notification only when the value differs, and LinkFieldFormat,
        /// IncludeListHeaders and IncludePageFields follow the same pattern.
        /// </summary>
        public string ExcelName
        {
            get { return excelName; }
            set 
            {
                if (excelName != value)
                {
                    excelName = value;
                    NotifyPropertyChanged("ExcelName");
                }
            }
         }
        private Excel._Application ExcelApp;
        public Word.Document TargetDocument { get; set; }
        /// <summary>
        /// CurrentSelection picks this per selection type. Only LinkRange and LinkPivotTable read
        /// it; single cells, tables, charts and pictures pass fixed formats.
        /// </summary>
        private WordLinkField.wordRenderFormat linkFieldFormat;
        public WordLinkField.wordRenderFormat LinkFieldFormat
        {
            get { return linkFieldFormat; }
            set
            {
                if (linkFieldFormat != value)
                {
                    linkFieldFormat = value;
                    NotifyPropertyChanged("LinkFieldFormat");
                }
            }
        }
        /// <summary>
        /// Read by LinkListObject: true links the whole table including its header row, false links
        /// only its data rows.
        /// </summary>
        private bool includeListHeaders=true;
        public bool IncludeListHeaders
        {
            get{return includeListHeaders; }
            set
            {
                if (includeListHeaders != value)
                {
                    includeListHeaders = value;
                    NotifyPropertyChanged("IncludeListHeaders");
                }
            }
        }

        /// <summary>
        /// Read by LinkPivotTable to choose the PVTableRange2 name formula over the PVTableRange1
        /// one.
        /// </summary>
        private bool includePageFields = false;
        public bool IncludePageFields
        {
            get{ return includePageFields; }
            set
            {
                if (includePageFields != value)
                {
                    includePageFields = value;
                    NotifyPropertyChanged("IncludePageFields");
                }
            }
        }


        public SendToWord()
        {
            WordApp = getRunningWord();

        }
        // construct from an excel application instance
        // with either a range or Chart selected
        // or null if in intent is to link a Chart to an existing Word Document
        public SendToWord(Excel._Application xl)
        {
            ExcelApp = xl;
            // see if there is a current instance of Word
            WordApp = getRunningWord();

            // Workbook must be set before CurrentSelection or any Link method runs, since every
            // field takes its source path from Workbook.FullName.
            Workbook = ExcelApp.ActiveWorkbook;
            CurrentSelection();
        }

        /// <summary>
        /// SelectionType is not set here, so it keeps its default seltypeSingleCell and Send links
        /// r through LinkSingleCellRange whatever its size.
        /// </summary>
        public SendToWord(Excel.Range r)
        {
            ExcelApp = r.Application;
            ChartToLink = null;
            RangeToLink = r;
            Workbook = r.Worksheet.Parent;
            WordApp = getRunningWord();

        }

        public SendToWord(Excel.Chart cht)
        {
            ExcelApp = cht.Application;
            ChartToLink = cht;
            RangeToLink = null;
            // an embedded chart's parent is its ChartObject on a worksheet, a chart sheet's the workbook
            Workbook = cht.Parent is Excel.ChartObject ? cht.Parent.Parent.Parent : cht.Parent;
            SelectionType = SelectionTypeEnum.seltypeChart;
            WordApp = getRunningWord();

        }

        public SendToWord(Excel.ListObject li)
        {
            ExcelApp = li.Application;
            ChartToLink = null;
            RangeToLink = null;
            ListObjectToLink = li;
            Workbook = li.Range.Worksheet.Parent;
            SelectionType = SelectionTypeEnum.seltypeListObject;
            WordApp = getRunningWord();
        }


        public void Display()
        {
            if (WordApp == null)
            {
                return;
            }
            if (ExcelApp == null)
            {
                return;
            }

        }
        /// <summary>
        /// Checks run in a fixed order so the most specific kind wins: an active chart first, then
        /// a selected picture, then a range. A range is tested for a pivot table before a table,
        /// and only after that is it split by size. Example: selecting B2:D5 outside any pivot
        /// table or table gives seltypeRange with picture format, while selecting B2 alone gives
        /// seltypeSingleCell with text.
        /// </summary>
        private void CurrentSelection()
        {
            Excel.Chart cht = ExcelApp.ActiveChart;
            if (cht != null)
            {
                ChartToLink = cht;
                SelectionType = SelectionTypeEnum.seltypeChart;
                LinkFieldFormat = WordLinkField.wordRenderFormat.wlfPicture;
            }
            else
            {
                object selection = ExcelApp.Selection;
                if (selection is Excel.Picture)
                {
                    SelectionType = SelectionTypeEnum.seltypePicture;
                    PictureToLink = selection as Excel.Picture;
                } 
                else if (selection is Excel.Range) 
                {
                    RangeToLink = selection as Excel.Range;
                    // check if in a pivot table
                    Excel.PivotTable pv = null;
                    Excel.ListObject l = null;
                    // Reading PivotTable on a range outside any pivot table raises a COM error in
                    // Excel. The empty catch leaves pv null, so the range falls through to the
                    // table and size tests.
                    try
                    { 
                        pv = RangeToLink.PivotTable;
                    }
                    catch
                    { }
                    if (pv != null)
                    {
                        PivotTableToLink = pv;
                        SelectionType = SelectionTypeEnum.seltypePivotTable;
                        LinkFieldFormat = WordLinkField.wordRenderFormat.wlfPicture;
                    }
                    else
                    {
                        // Any error while reading ListObject likewise leaves l null, so the range
                        // is then treated as a plain cell or range.
                        try
                        {
                            l = RangeToLink.ListObject;
                        }
                        catch
                        { }

                        if (l != null)
                        {
                            ListObjectToLink = l;
                            SelectionType = SelectionTypeEnum.seltypeListObject;
                            LinkFieldFormat = WordLinkField.wordRenderFormat.wlfHTML;
                        }
                        else if (RangeToLink.Rows.Count == 1 && RangeToLink.Columns.Count == 1)
                        {
                            SelectionType = SelectionTypeEnum.seltypeSingleCell;
                            LinkFieldFormat = WordLinkField.wordRenderFormat.wlfText;
                        }
                        else
                        {
                            SelectionType = SelectionTypeEnum.seltypeRange;
                            LinkFieldFormat = WordLinkField.wordRenderFormat.wlfPicture;
                        }
                    }
                }
            }
            
            
        }
        /// <summary>
        /// The target is resolved lazily. An explicitly set TargetDocument is used as it is;
        /// otherwise Word is looked up again, because it may have started after construction, and
        /// its active document is taken. If no Word instance or document is found, or the selection
        /// is a shape other than a picture, the method returns without linking anything.
        /// </summary>
        public void Send()
        {
            if (!findTarget())
                return;

            switch (SelectionType)
            {
                case SelectionTypeEnum.seltypeSingleCell:
                    // a selected shape that is not a picture leaves no range to link
                    if (RangeToLink != null)
                        LinkSingleCellRange(RangeToLink, TargetDocument);
                    break;
                case SelectionTypeEnum.seltypeRange:
                    LinkRange(RangeToLink, TargetDocument);
                    break;
                case SelectionTypeEnum.seltypeChart:
                    LinkChart(ChartToLink, TargetDocument);
                    break;
                case SelectionTypeEnum.seltypePivotTable:
                    LinkPivotTable(PivotTableToLink, TargetDocument);
                    break;
                case SelectionTypeEnum.seltypeListObject:
                    LinkListObject(ListObjectToLink, TargetDocument);
                    break;
                case SelectionTypeEnum.seltypePicture:
                    LinkPicture(PictureToLink, TargetDocument);
                    break;
            }

        }

        // the target document: TargetDocument as set, else the running Word's active document
        private bool findTarget()
        {
            if (TargetDocument == null)
            {
                if (WordApp == null)
                {
                    WordApp = getRunningWord();
                    if (WordApp == null)
                        return false;
                }
                TargetDocument = WordApp.ActiveDocument;
                if (TargetDocument == null)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Sends the selection as Send does, then puts a bookmark round the whole new LINK field,
        /// so REF fields can repeat its result and it survives the field's updates. The bookmark is
        /// named after the Excel name the field links to, made a valid bookmark name: LinkedRange1
        /// stays LinkedRange1, Chart 1 becomes Chart_1. Nothing is bookmarked when no field was added.
        /// </summary>
        public void SendBookmark()
        {
            if (!findTarget())
                return;
            // the field goes in at the selection, so the first link field from there on is the new one
            int start = TargetDocument.Application.Selection.Range.Start;
            int count = TargetDocument.Fields.Count;
            Send();
            if (TargetDocument.Fields.Count == count)
                return;
            foreach (Word.Field f in TargetDocument.Fields)
            {
                if (f.Type == Word.WdFieldType.wdFieldLink && f.Code.Start >= start)
                {
                    WordLinkField wlf = new WordLinkField();
                    wlf.LoadInfo(f);
                    // the field's braces lie just outside its code and its result
                    Word.Range r = TargetDocument.Range(f.Code.Start - 1, f.Result.End + 1);
                    TargetDocument.Bookmarks.Add(BookmarkName(wlf.ExcelName), r);
                    return;
                }
            }
        }

        // Word bookmark names start with a letter, hold only letters, digits and '_', at most 40
        private static string BookmarkName(string name)
        {
            string s = new string(name.Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray());
            if (s == string.Empty || !char.IsLetter(s[0]))
                s = "bk" + s;
            return s.Length > 40 ? s.Substring(0, 40) : s;
        }


        // deprecatd
        public void LinkSelection()
        {

            if (WordApp == null)
            {
                MessageBox.Show("Word is not running");
                return;
            }
            if (WordApp.Documents.Count>0)
            {
                MessageBox.Show(WordApp.ActiveDocument.Name);
            }
        }
        /// <summary>
        /// The process list is checked for WINWORD first, so the running-object lookup is skipped
        /// when Word is not running at all. GetActiveObject throws when no Word instance is
        /// registered, and that case also returns null.
        /// </summary>
        private Word._Application getRunningWord()
        {
            Word._Application wrd = null;
            if (Process.GetProcessesByName("WINWORD").Length == 0)
            {
                return null;
            }
            try
            {
                wrd = Marshal.GetActiveObject("Word.Application") as Word._Application;
            }
            catch
            {
                return null;
            }
            return wrd;
        }
        /// <summary>
        /// Always renders as text, whatever LinkFieldFormat holds. ApplyDefaultName makes sure the
        /// cell has an Excel name to link to, creating one if needed.
        /// </summary>
        private void LinkSingleCellRange(Excel.Range r, Word.Document odoc)
        {
            // only one result - make it a text field
            WordLinkField fld = new WordLinkField();
            fld.ObjectClass = excelsheetclass;
            fld.SourceFullName = Workbook.FullName;
            fld.Sheet = r.Worksheet.Name;

            fld.ExcelName = ApplyDefaultName(r, ExcelName);
            
            fld.SetSwitches(false, WordLinkField.wordRenderFormat.wlfText, WordLinkField.wordFormatSwitch.wfsMaintainSource, true);
            
            Word.Field newFld =fld.InsertCode(odoc);
        }

        private void LinkRange(Excel.Range r, Word.Document odoc)
        {
            WordLinkField fld = new WordLinkField();

            fld.ObjectClass = excelsheetclass;
            fld.SourceFullName = Workbook.FullName;
            fld.Sheet = r.Worksheet.Name;

            fld.ExcelName = ApplyDefaultName(r,ExcelName);
  
            fld.SetSwitches(false, LinkFieldFormat, WordLinkField.wordFormatSwitch.wfsMaintainSource, false);

            Word.Field newFld = fld.InsertCode(odoc);
            // A linked picture is resized to the range's own height and width so it matches the
            // source. Text and HTML results are left as Word lays them out.
            if (LinkFieldFormat ==WordLinkField.wordRenderFormat.wlfPicture)
            {
                FixShapeSize(newFld, r);
            }
        }           

        private void LinkPivotTable(Excel.PivotTable pv, Word.Document odoc)
        {
            // The anchor r is the top-left cell of TableRange1. ApplyDefaultName names that cell,
            // with the name supplied if it has none yet, and the result is stored back in
            // ExcelName, so later links from this instance reuse it.
            string pvname = pv.Name;
            // name for linking wil be based an excell name for the first cell
            Excel.Range r = pv.TableRange1.Cells[1,1] as Excel.Range;
            // in this context, don't use the pivot table name for the name
            ExcelName = ApplyDefaultName(r, ExcelName);

            // link by default to
            // use the excell name (eg Sheet1!RANGE1) as the destination name
            // unless otherwise specified
            
            if (pv.Name == string.Empty)
                pv.Name = "pv" + ExcelName;
            
            // want to create a worksheet defined function to return the pivot range
            // the best of several, has no ruts and has page fileds
            // create a corresponding worksheet function with arguments the name of the table
            string fxname = string.Empty;
            // The field links not to the pivot cells themselves but to a new sheet name whose
            // formula passes the anchor's name to PVTableRange2 or PVTableRange1. Example: a pivot
            // called Sales with an anchor named LinkedRange1 and page fields included gives
            // Sales_TableRange2 defined as =PVTableRange2(LinkedRange1).
            if (IncludePageFields)
            { 
                fxname = pvname + "_TableRange2";
                pv.TableRange1.Worksheet.Names.Add(fxname,
                    string.Format("=PVTableRange2({0})", ExcelName));
            }
            else
            {
                fxname = pvname + "_TableRange1";
                pv.TableRange1.Worksheet.Names.Add(fxname,
                    string.Format("=PVTableRange1({0})", ExcelName));
            }


            WordLinkField fld = new WordLinkField();
            fld.ObjectClass = excelsheetclass;
            fld.SourceFullName = Workbook.FullName;
            fld.Sheet = r.Worksheet.Name  ;
 
            fld.ExcelName = fxname;
            fld.SetSwitches(false, LinkFieldFormat, WordLinkField.wordFormatSwitch.wfsMaintainSourceIfExcel, false);
          
            Word.Field newFld = fld.InsertCode(odoc);
            if (LinkFieldFormat == WordLinkField.wordRenderFormat.wlfPicture)
            {
                // ExcelApp.Range resolves the new defined name to the range it evaluates to, so
                // the picture is sized to that range and not to the one-cell anchor r.
                Excel.Range r2 = ExcelApp.Range[fxname];
                FixShapeSize(newFld, r2);
            }
        }

        /// <summary>
        /// The table is linked through a new sheet-level name rather than the table itself. With
        /// headers, Name_Hdr refers to Name[#all], the whole table; without them, Name_Rows refers
        /// to =Name, which as a structured reference is the data body only. For example, Table1
        /// gives Table1_Hdr defined as =Table1[#all]. The field is always HTML, whatever
        /// LinkFieldFormat says.
        /// </summary>
        private void LinkListObject(Excel.ListObject lst, Word.Document odoc)
        {
            string Name = lst.Name;
            string newFxName;
            if (IncludeListHeaders)
            {
                newFxName = Name + "_Hdr";
                lst.Range.Worksheet.Names.Add(newFxName, string.Format("={0}[#all]", Name));
                // fix an apparent nuiscance whereby the header row moves when
                // the fx above is written
                if (lst.HeaderRowRange.VerticalAlignment != (int)Excel.XlVAlign.xlVAlignCenter)
                {
                    lst.HeaderRowRange.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                }
            }
            else
            {
                // create a new externally defined name #hdr etc
                newFxName = Name + "_Rows";
                lst.Range.Worksheet.Names.Add(newFxName, string.Format("={0}",Name));
            }
            WordLinkField fld = new WordLinkField();
            fld.ObjectClass = excelsheetclass;
            fld.SourceFullName = Workbook.FullName;
            fld.Sheet = lst.Range.Worksheet.Name;

            fld.ExcelName =  newFxName;
            fld.SetSwitches(false, WordLinkField.wordRenderFormat.wlfHTML, WordLinkField.wordFormatSwitch.wfsMaintainSourceIfExcel, false);
            
            Word.Field newFld = fld.InsertCode(odoc);
            
        }


        /// <summary>
        /// An embedded chart's Parent is its ChartObject on a worksheet. The field names that
        /// ChartObject, which is first renamed to ExcelName when one is given. A chart sheet has no
        /// such parent, so its field gets an empty sheet and the chart's own name. Either way the
        /// result is a picture and is not resized.
        /// </summary>
        private void LinkChart(Excel.Chart cht, Word.Document odoc)
        {
            WordLinkField fld = new WordLinkField();
            fld.ExcelType = "Chart";
            fld.ObjectClass = excelsheetclass;
            fld.SourceFullName = Workbook.FullName;

            // apparently just assigning to a dynamic sorts things out
            dynamic d = cht.Parent;
            // Parent is late-bound, so this runtime type test is what tells an embedded chart
            // apart from a chart sheet.
            if (d is Excel.ChartObject)
            {
                Excel.ChartObject cchrt = d as Excel.ChartObject;
                if (ExcelName != string.Empty)
                    cchrt.Name = ExcelName;

                fld.Sheet = (cchrt.Parent as Excel.Worksheet).Name;
                fld.ExcelName = cchrt.Name;
                fld.SetSwitches(false, WordLinkField.wordRenderFormat.wlfPicture, WordLinkField.wordFormatSwitch.wfsMaintainSourceIfExcel, false);
                
                fld.InsertCode(odoc);
            }
            else
            {
                // must be a chartsheet
                fld.Sheet = "";
                fld.ExcelName = cht.Name;
                fld.SetSwitches(false, WordLinkField.wordRenderFormat.wlfPicture, WordLinkField.wordFormatSwitch.wfsMaintainSourceIfExcel, false);
                
                fld.InsertCode(odoc);
            }
        }

        /// <summary>
        /// A picture has no cell range, so a name is defined on the active sheet whose formula
        /// calls pictureRange with $A$1 and the picture's name, and the field links to that name.
        /// Both the name and the field's Sheet use the active sheet.
        /// </summary>
        private void LinkPicture(Excel.Picture p, Word.Document odoc)
        {
            // simply insert a field that will create a picture from the current range
            // but we need to create a xldefined name that will find the picture
            string pf = p.Name;
            // Spaces become underscores because Excel names cannot contain them. For example,
            // Picture 3 gives Picture_3, which refers to =pictureRange($A$1,"Picture 3").
            string pvname = "Picture_" + pf.Replace(" ", "_");
            Workbook.ActiveSheet.Names.Add(pvname, string.Format("=pictureRange($A$1,\"{0}\")", pf));
                        
            WordLinkField fld = new WordLinkField();
            fld.ObjectClass = excelsheetclass;
            fld.SourceFullName = Workbook.FullName;
            fld.Sheet =Workbook.ActiveSheet.Name;
            fld.ExcelName = pvname;
            fld.SetSwitches(false, WordLinkField.wordRenderFormat.wlfPicture, WordLinkField.wordFormatSwitch.wfsMaintainSource,false);

            // we don't need to fix the shape here.
            fld.InsertCode(odoc); ;
        }

        // Set an excel range name for the selected item
        // if already a name is defined, return it.
        // otherwise the name will be the name of the first non existant name LinkedRange1 etc
        // that collides with the destination name (e.g. collision with a picture)
        // apply the new name to the worksheet also.
        private string ApplyDefaultName(Excel.Range r, string newname)
        {
            
               
            // A name already on r is returned unchanged and nothing is added. Otherwise newname is
            // used if it is not empty, or else the next LinkedRange number on this sheet, and the
            // chosen name is added to the sheet pointing at r.
            string excelrangename = r.NameAsString();
            if (excelrangename == string.Empty)
            {
                // do we have an inherited name?
                if (newname != string.Empty)
                    excelrangename = newname;
                else
                {
                    // as LinkedRangNNNN name with the highest number on this sheet
                    string root = "LinkedRange"; 
                    // Only names containing "!LinkedRange" count, that is, the sheet-scoped form.
                    // The highest one is kept by comparing length first and string order second,
                    // so LinkedRange10 beats LinkedRange9, which a plain string comparison would
                    // not.
                    foreach (Excel.Name nm in r.Worksheet.Names)
                    {
                        if (nm.Name.Contains("!" + root) && (nm.Name.Length > excelrangename.Length || (nm.Name.Length == excelrangename.Length && nm.Name.CompareTo(excelrangename) > 0) || excelrangename == string.Empty))
                            excelrangename = nm.Name;
                    }
                    if (excelrangename == string.Empty)
                        excelrangename = root + "1";
                    else
                    {
                        // advance the count
                        int  idx = excelrangename.IndexOf("!"+root) + root.Length+1;
                        // idx points just past "!LinkedRange". For Sheet1!LinkedRange10 the "!" is
                        // at 6; adding 11 letters and 1 gives 18, and Substring(18) is "10", so
                        // the new name is LinkedRange11.
                        int i = Convert.ToInt32(excelrangename.Substring(idx));
                        excelrangename = root + string.Format("{0}", i + 1);
                    }
                }
                // Adding through the worksheet's Names scopes the name to that sheet, which is why
                // the search above matches the "!" form.
                r.Worksheet.Names.Add(excelrangename, r);
                
            }
            return excelrangename;
        }

        /// <summary>
        /// Range Height and Width are in points, as are inline shape sizes, so three 15-point rows
        /// give a 45-point-high picture. The picture is the first inline shape of the field result,
        /// and the collection is 1-based. Aspect lock is turned off first, because with it on,
        /// setting Width would rescale the Height just set.
        /// </summary>
        private Word.InlineShape FixShapeSize(Word.Field fld, Excel.Range r)
        {
            // the shape in the field is located one down the 
            // shape collection of the result rangea
            
            float h = (float)r.Height;
            float w = (float)r.Width;

            Word.InlineShape objShape = fld.Result.InlineShapes[1];
            // to set the height and width, the lockaspect ratio must be off
            objShape.LockAspectRatio = Core.MsoTriState.msoFalse;
            objShape.Height = h;
            objShape.Width = w;
            return objShape;
        }
    }
}
