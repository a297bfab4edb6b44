/*
 * Reads a Word LINK field's code into editable properties and writes those properties back as a
 * new field code. LoadInfo breaks the code into tokens with smartSplit, then fills the class,
 * source, sheet, item, render format and update options; each setter raises a change notification
 * for a bound view. SetSwitches turns the chosen options into the Switches text. FieldCode joins
 * class, source path, item and switches into one code string. ApplyChanges rewrites the loaded
 * field with that string, InsertCode adds a new field at the selection, and both hand the field to
 * DocumentLinks.RefreshField, so SetSwitches must run before FieldCode for switches to appear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Office.Interop.Word;
using AlteTor.Common;
using AlteTor.Wpf;
namespace AlteTor.Client.Office
{
    public class WordLinkField : PropertyChangedNotifier
    {

        /// <summary>
        /// Every value except wlfUnspecified matches one switch token that LoadInfo recognises and
        /// SetSwitches writes, for example wlfHTML with \h and wlfrtf with \r.
        /// </summary>
        public enum wordRenderFormat
        {
            wlfUnspecified = -1,  // our default value
            wlfPicture = 0,
            wlfBitmap = 1,
            wlfHTML = 2,
            wlfrtf = 3,
            wlfText = 4,
            wlfUnicode = 5

        }
        /// <summary>
        /// This is the number written after \f in the field code. LoadInfo casts the parsed number
        /// straight to this type, so a number outside the listed values still loads, as an unnamed
        /// enum value.
        /// </summary>
        public enum wordFormatSwitch
        {
            wfsUnspecified = -1,                    // our default value
            wfsMaintainSource = 0,
            wfsUseDestination = 2,
            wfsMaintainSourceIfExcel = 4,
            wfsUseDestinationIfExcel = 5
        }

        /// <summary>
        /// Holds the field given to LoadInfo. SourceName, SourcePath and SourceFile read through
        /// it, so they need LoadInfo or the Field constructor first. ApplyChanges does nothing
        /// while it is null.
        /// </summary>
        private Field mfld;

        private string objectClass;
        /// <summary>
        /// Only filled for links whose class does not start with Excel; it then holds the bookmark
        /// taken from the fourth token, which FieldCode writes back as the item.
        /// </summary>
        private string linkItem = string.Empty;

        public wordRenderFormat renderFormat = wordRenderFormat.wlfUnspecified;
        public wordFormatSwitch formatSwitch = wordFormatSwitch.wfsUnspecified;
        string mergeCharFormat = string.Empty;
        bool auto = false;
        string style = string.Empty;
        private string comment = string.Empty;
        private string sourceFullName = string.Empty;
        private string sheet = string.Empty;
        private string excelName = string.Empty;
        private string excelType = string.Empty;
        /// <summary>
        /// Built by SetSwitches and appended unchanged by FieldCode; LoadInfo never fills it, so
        /// switches read from a field are lost unless SetSwitches runs again.
        /// </summary>
        private string switches = string.Empty;

        public WordLinkField()
        {
        }
        public WordLinkField(Field fld)
        {
            LoadInfo(fld);
        }
        public string ObjectClass
        {
            get { return objectClass; }
            set { if (objectClass != value) { objectClass = value; NotifyPropertyChanged("ObjectClass");} }
        }

        public string LinkItem
        {
            get { return linkItem; }
            set { if (linkItem != value) { linkItem = value; NotifyPropertyChanged("LinkItem"); } }
        }

        public wordRenderFormat RenderFormat
        {
            get { return renderFormat; }
            set { if (renderFormat != value) { renderFormat = value; NotifyPropertyChanged("RenderFormat"); } }
        }

        public wordFormatSwitch FormatSwitch
        {
            get { return formatSwitch; }
            set { if(formatSwitch != value) { formatSwitch = value; NotifyPropertyChanged("FormatSwitch"); } }
        }

        public string MergeCharFormat
        {
            get { return mergeCharFormat; }
            set { if (mergeCharFormat != value) { mergeCharFormat = value; NotifyPropertyChanged("MergeCharFormat"); } }
        }

        public bool Auto
        {
            get { return auto; }
            set { if (auto != value) { auto = value; NotifyPropertyChanged("Auto"); } }
        }

        public string Style
        {
            get { return style; }
            set { if (style != value) { style = value; NotifyPropertyChanged("Style"); } }
        }
        public string Comment
        {
            get { return comment; }
            set { if (comment != value) { comment = value; NotifyPropertyChanged("Comment"); } }
        }
        public string SourceFullName
        {
            get { return sourceFullName; }
            set { if (sourceFullName != value) { sourceFullName = value; NotifyPropertyChanged("SourceFullName"); } }
        }
        public string Sheet
        {
            get { return sheet; }
            set { if (sheet != value) { sheet = value; NotifyPropertyChanged("Sheet"); } }
        }
        public string ExcelName
        {
            get { return excelName; }
            set { if (excelName != value) { excelName = value; NotifyPropertyChanged("ExcelName"); } }
        }

        // Use to set the Combo of chart / table
        public string ExcelType
        {
            get { return excelType; }
            set { if (excelType != value) { excelType = value; NotifyPropertyChanged("ExcelType"); } }
        }
        public string Switches
        {
            get { return switches; }
            set { if (switches != value) { switches = value; NotifyPropertyChanged("Switches"); } }
        }

        public string SourceName
        {
            get { return mfld.LinkFormat.SourceName; }
        }
        public string SourcePath
        {
            get { return mfld.LinkFormat.SourcePath; }
        }

        /// <summary>
        /// Returns the part of the full source name before the first '!'. For example,
        /// C:\d\Book.xlsx!Sheet1 gives C:\d\Book.xlsx, and a name without '!' comes back whole.
        /// </summary>
        public string SourceFile
        {
            get
            {
                string[] path = mfld.LinkFormat.SourceFullName.Split('!');
                return path[0];
            }
        }

        /// <summary>
        /// For the code LINK Excel.Sheet.12 "C:\\d\\Book.xlsx" "Sheet1!R1C1:R5C3" \a \f 4 \h,
        /// smartSplit yields LINK, Excel.Sheet.12, the path, Sheet1, R1C1:R5C3, \a, \f, 4, \h.
        /// Token 1 is the class and token 3 the sheet. Token 4 is the item unless it is already a
        /// switch, and the code needs at least five tokens.
        /// </summary>
        public void LoadInfo(Field fld)
        {
            mfld = fld;
            SourceFullName = fld.LinkFormat.SourceFullName;

            Auto = fld.LinkFormat.AutoUpdate;
            List<String> ls = new List<String>();
            // Index where the switch scan starts. It stays 4 when token 4 is a switch and becomes
            // 5 when token 4 is the item name.
            int k = 4;

            smartSplit(fld.Code.Text, ls, ""); // LINK Excel...."

            ObjectClass = ls[1];
            Sheet = ls[3];
            if (ls[4].Substring(0, 1) == "\\")
                ExcelName = string.Empty;
            else
            {
                ExcelName = ls[4];
                k = 5;
            }

            // Reset before scanning, so a field without a format token or \f keeps the -1 defaults
            // instead of values left from an earlier load.
            RenderFormat = wordRenderFormat.wlfUnspecified;
            FormatSwitch = wordFormatSwitch.wfsUnspecified;
            
            // Tests use Contains, and when several tokens match, the last one wins. \f and \style
            // take the following token as their argument, and ++i skips that token so it is not
            // scanned as a switch.
            for (int i = k; i < ls.Count; i++)
            {
                string s = ls[i];
                if (s.Contains("\\p"))
                    RenderFormat = wordRenderFormat.wlfPicture;
                if (s.Contains("\\b"))
                    RenderFormat = wordRenderFormat.wlfBitmap;
                if (s.Contains("\\r"))
                    RenderFormat = wordRenderFormat.wlfrtf;
                if (s.Contains("\\h"))
                    RenderFormat = wordRenderFormat.wlfHTML;
                if (s.Contains("\\t"))
                    RenderFormat = wordRenderFormat.wlfText;
                if (s.Contains("\\u"))
                    RenderFormat = wordRenderFormat.wlfUnicode;
                if (s.Contains("\\f"))
                {
                    string f = ls[++i];
                    FormatSwitch = (wordFormatSwitch)Convert.ToInt32(f);
                }
                if (s.Contains("\\style"))
                {
                    Style = ls[++i];
                }
                // In a field code the merge switch is written \* MERGEFORMAT, which smartSplit
                // returns as two tokens, so the keyword is compared as a token of its own,
                // ignoring case.
                if (s.ToUpper() == "MERGEFORMAT")
                    MergeCharFormat = "MERGEFORMAT";
                else
                    if (s.ToUpper() == "CHARFORMAT")
                    MergeCharFormat = "CHARFORMAT";
            }

            // try to get the excel chart/table setting
            // For Excel: <sheet> or <sheet>!NamedRange, <filename> or sheet!filename[range]
            // for others <bookmark> <filename>
            if (ObjectClass.StartsWith("Excel"))
            {
                // A chart item is stored as Sheet1![Book.xlsx]Sheet1 Chart 1, which splits into
                // Sheet = Sheet1 and ExcelName = [Book.xlsx]Sheet1 Chart 1. Cutting the 17
                // characters of [Book.xlsx]Sheet1 and trimming leaves Chart 1, the reverse of the
                // Chart branch in FieldCode.
                if (ExcelName.StartsWith("[" + SourceName + "]"))
                {
                    ExcelType = "Chart";
                    ExcelName = ExcelName.Substring((("[" + SourceName + "]") +  Sheet).Length).Trim();  // should get the NamedRange
                }
                else
                {
                    // this is tricky because we can't immediately tell if the mfld is bookmark or excel query
                    // for now default to table
                    ExcelType =  (ExcelName == string.Empty) ? "Chart" : "Table";
                    // an item that is a sheet alone, as a chart sheet's link is, takes the form
                    // the chart sheet branch of FieldCode writes back: the name with no sheet
                    if (ExcelName == string.Empty) { ExcelName = Sheet; Sheet = string.Empty; }
                }
            }
            else
            {
                // For other classes, token 3 is the bookmark, so it moves to LinkItem and the
                // Excel-only values are cleared.
                LinkItem = Sheet;
                Sheet = string.Empty;
                ExcelName = string.Empty;
                ExcelType = string.Empty;
            }

        }

        /// <summary>
        /// Appends tokens to ls in order, recursing until no piece contains a quote. Unquoted text
        /// is split on spaces and each word is split again on '!'. Text between a pair of quotes is
        /// split only on '!', so spaces inside a quoted path or chart name survive. Control
        /// characters, such as the vertical tab FieldCode writes between parts, become spaces
        /// first.
        /// </summary>
        public void smartSplit(string str, List<String> ls, string splitby = "")
        {
            // replace esoteric escape characters with space
            str = str.Replace((char)0x0B, ' ').Replace('\n', ' ').Replace('\r', ' ').Replace((char)0x0C, ' ');
            int k = str.IndexOf(@"""");
            if (k >= 0)
            {
                string s = str.Substring(0, k);
                // Text before the first quote is handled before the quoted part, so tokens keep
                // their order in the code.
                smartSplit(s, ls);
                int j = 0;
                j = str.IndexOf(@"""", k + 1);
                if (j >= 0)
                {
                    // there is another instance of ", so the stuff bewteen the two instances are quoted
                    // and should be split by a !, and the processed on anothert level of recursion
                    s = str.Substring(j + 1);
                    smartSplit(str.Substring(k + 1, j - k - 1), ls, "!");
                    // continue processing the remainder
                    smartSplit(s, ls);
                }
                else
                {
                    // there is only one quote. This is probably bad syntax, but parse it anyway
                    // we pretent that it is closed.
                    s = str.Substring(k + 1);
                    smartSplit(s, ls);
                }
            }
            else
            {
                string[] separators = new string[] { " " };
                if (splitby == "!")
                    separators = new string[] { splitby };
                // RemoveEmptyEntries drops the empty pieces left by repeated spaces, including the
                // extra spaces that SetSwitches and FieldCode put around parts.
                string[] pieces = str.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                foreach (string x in pieces)
                {
                    if (x == "\u000B" || x == "\n" || x == "\r" || x == "\u000C")
                        continue;
                    if (splitby == "!")
                        ls.Add(x);
                    else
                        smartSplit(x, ls, "!");
                }
            }

        }

        /// <summary>
        /// Builds only the Switches text from the arguments and leaves the Auto, RenderFormat and
        /// FormatSwitch properties as they are. Example: auto true, wlfHTML,
        /// wfsMaintainSourceIfExcel and MergeFormat false give a = " \a \h", then f = "\f 4", so
        /// Switches becomes " \a \h \f 4".
        /// </summary>
        public void  SetSwitches(bool auto, wordRenderFormat linkFormat, wordFormatSwitch UpdateFormatting, bool MergeFormat)
        {
            string a = string.Empty;
            string f = string.Empty;

            if (auto)
                a = " \\a";
            switch (linkFormat)
            {
                case wordRenderFormat.wlfPicture:
                    f = "\\p";
                    break;
                case wordRenderFormat.wlfBitmap:
                    f = "\\b";
                    break;
                case wordRenderFormat.wlfHTML:
                    f = "\\h";
                    break;
                case wordRenderFormat.wlfrtf:
                    f = "\\r";
                    break;
                case wordRenderFormat.wlfText:
                    f = "\\t";
                    break;
                case wordRenderFormat.wlfUnicode:
                    f = "\\u";
                    break;
            }

            a = a + " " + f;

            // Only HTML and RTF get \f with the UpdateFormatting number plus the optional merge
            // switch. Text and Unicode get the merge switch alone; picture, bitmap and unspecified
            // get nothing here.
            switch (linkFormat)
            {
                case wordRenderFormat.wlfHTML:
                case wordRenderFormat.wlfrtf:
                    // honor the value of UpdateFormatting
                    f = "\\f " + Convert.ToInt32(UpdateFormatting).ToString() + (MergeFormat ? " \\* MERGEFORMAT" : string.Empty);
                    break;
                case wordRenderFormat.wlfText:
                case wordRenderFormat.wlfUnicode:
                    f = MergeFormat ? " \\* MERGEFORMAT" : string.Empty;
                    break;
                default:
                    f = string.Empty;
                    break;
            }

            Switches = a + " " + f;
        }


        /// <summary>
        /// Replaces any selected text with a new link field, refreshes it through DocumentLinks and
        /// returns it. The text passed to Fields.Add omits the LINK keyword because the field type
        /// supplies it, and PreserveFormatting is false. Any failure is written to the console and
        /// returns null, so callers must check the result.
        /// </summary>
        public Field InsertCode(Document odoc)
        {
            string fieldspec = string.Empty;
            fieldspec = FieldCode();
            try
            {
                if (odoc.Application.Selection.Range.Text != null)
                {
                    odoc.Application.Selection.Delete(Type.Missing, Type.Missing);
                }

                Fields wordFields = odoc.Fields;
                Range wordRange = odoc.Application.Selection.Range;
                object wordFieldLinkType = WdFieldType.wdFieldLink;
                object wordFieldSource = fieldspec;
                object wordFalse = false;
                Field wordField = wordFields.Add(wordRange, ref wordFieldLinkType, ref wordFieldSource, ref wordFalse);
                DocumentLinks dl = new DocumentLinks(odoc);
                dl.RefreshField(wordField);
                return wordField;
            }
            catch (Exception exp)
            {
                System.Console.WriteLine(exp.Message);
            }
            return null;
        }

        /// <summary>
        /// Writes the edited properties back into the loaded field. The merge flag comes from
        /// MergeCharFormat, but wfsMaintainSourceIfExcel forces it off. Any exception is discarded,
        /// and the finally block always restores the field-code view, screen updating and a screen
        /// refresh.
        /// </summary>
        public void ApplyChanges()
        {
            if (mfld != null)
            {
                bool MergeFormat = (MergeCharFormat == "MERGEFORMAT");
                switch (FormatSwitch)
                {
                    case wordFormatSwitch.wfsMaintainSourceIfExcel:
                        MergeFormat = false;
                        break;
                }
                SetSwitches(Auto, RenderFormat, FormatSwitch, MergeFormat);

                Microsoft.Office.Interop.Word.Application odocApp = mfld.Application;
                Microsoft.Office.Interop.Word.Document odoc = mfld.Parent;
                bool ShowingCodes = false;
                try
                {
                    string ResultStyle = string.Empty;
                    odocApp.ScreenUpdating = false;
                    ShowingCodes = odoc.ActiveWindow.View.ShowFieldCodes;
                    if (!ShowingCodes)
                        odoc.ActiveWindow.View.ShowFieldCodes = true;
                    // The selection matters, because when the field is replaced below, the new
                    // empty field is added at this selected range.
                    mfld.Select();
                    
                    if (mfld.Result.Tables.Count > 0)
                    {
                        Paragraph p = mfld.Result.Paragraphs[1];
                        ResultStyle = p.get_Style().NameLocal;
                    }
                    // For a picture render whose current result holds a table, the old field is
                    // deleted and an empty one added in its place; its code is then set by the
                    // next step.
                    if (RenderFormat == WordLinkField.wordRenderFormat.wlfPicture && mfld.Result.Tables.Count>0)
                    {
                        //  turn off the "Enhanced Metafile" that is Word's default when you insert a field
                        //  We don't want this as it makes the Excel link a picture in the client - a PDF with
                        //  hidden text from that picture!
                        //
                        mfld.Delete();
                        mfld = odoc.Fields.Add(odoc.Application.Selection.Range, Type.Missing, Type.Missing, Type.Missing);
                    }
                    
                    // Code.Text needs the LINK keyword written out, unlike the text given to
                    // Fields.Add in InsertCode.
                    mfld.Code.Text = "LINK " + FieldCode();
                    DocumentLinks dl = new DocumentLinks(odoc);
                    dl.RefreshField(mfld);

                }
                catch
                {
                }
                finally
                {
                    odoc.ActiveWindow.View.ShowFieldCodes = ShowingCodes;
                    odocApp.ScreenUpdating = true;
                    odocApp.ScreenRefresh();
                }
            }
        }

        /// <summary>
        /// Builds the code without the LINK keyword. Pass fullname to point the link at another
        /// file; otherwise SourceFullName is used. The bracketed file name is taken from the path
        /// before ResolveToUNC rewrites it.
        /// </summary>
        public string FieldCode(string fullname = "")
        {
            if (fullname.Length == 0) fullname = SourceFullName;
            
            string option2 = string.Empty;
            string exceldata = string.Empty;

            exceldata = System.IO.Path.GetFileName(fullname);
            fullname = MappedDriveResolver.ResolveToUNC(fullname);

            // Chart items are written as Sheet![file]Sheet Name, so Sheet1, Book.xlsx and Chart 1
            // give Sheet1![Book.xlsx]Sheet1 Chart 1, which LoadInfo reads back to the same three
            // values. Other items become Sheet!Name, such as Sheet1!R1C1:R5C3, unless the name
            // already holds a '!'; then it is used whole with apostrophes removed. A link to another
            // class has its LinkItem as the item.
            switch (ExcelType)
            {
                case @"Chart":
                    if (Sheet != string.Empty)
                        option2 = string.Format(@"{0}![{1}]{0} {2}", Sheet, exceldata, ExcelName);
                    else
                        option2 = ExcelName;
                    break;
                default:
                    if (ExcelName.Contains("!"))
                        option2 = ExcelName.Replace("'", string.Empty);
                    else
                        option2 = string.Format(@"{0}!{1}", Sheet, ExcelName);
                    break;
            }
            if (LinkItem != string.Empty)
                option2 = LinkItem;


            // if there is a space in the filename or sheet name /excelname, 
            // then it must have single quotes around it
            if (option2.Contains(" "))
                option2 = swExtensions.dq(option2);

            if (fullname.Contains(" "))
                fullname = swExtensions.dq(fullname);

            // Backslashes are doubled because a field code treats a single backslash as an escape,
            // so C:\d\Book.xlsx becomes C:\\d\\Book.xlsx.
            fullname = fullname.Replace(@"\", @"\\");
            // the parts of the field code are separated by vertical tab characters
            string FieldCode = string.Format("{0} {1} \u000B{2}", ObjectClass, fullname, option2);
            // The switch text usually starts with a space from SetSwitches; smartSplit discards
            // such spaces when the code is read back.
            if (Switches.Length > 0)
                FieldCode += "\u000B" + Switches;

            // there may also be stylle switches
            string customSwitches = CustomSwitches();
            if (customSwitches.Length > 0)
                FieldCode += "\u000B" + customSwitches;

            return FieldCode;
        }

        /// <summary>
        /// Of the two parts, LoadInfo reads back only \style, taking the single token after it as
        /// Style.
        /// </summary>
        private string CustomSwitches()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (Style != string.Empty)
                sb.Append(@"\style " + Style);
            if (Comment != string.Empty)
                sb.Append(@" \cm " + Comment);

            return sb.ToString();
        }


    }
}
