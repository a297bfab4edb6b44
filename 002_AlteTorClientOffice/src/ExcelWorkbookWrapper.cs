using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Core;


using System;
using System.Runtime.InteropServices;

namespace AlteTor.Client.Office
{
    /// <summary>
    /// Wrapper for an excel workbook - to manage automation of a link
    /// </summary>
    public class ExcelWorkbookWrapper : IDisposable
    {
        Microsoft.Office.Interop.Excel.Workbook owk_;

        /// <summary>
        /// Was the excel workbook constructed by openning a file - implying that we will close it.
        /// Also implies that we create the Excel.Application as a wrapper
        /// Otherwise, taking a connection to a running instance, , we don't want to
        /// </summary>
        public bool Created
        {
            get { return created_; }
            private set { created_ = value; }
        }
        bool created_ = false;

        public ExcelWorkbookWrapper(string fullname, ExcelApplication oxa)
        {            
            owk_ = oxa.Application.Workbooks.Open(fullname);
            Created = true;
        }

        public ExcelWorkbookWrapper(string fullname )
            : this(fullname, RotManager.RunningExcel())
        {
        }

        public ExcelWorkbookWrapper(Workbook owk)
        {
            owk_ = owk;
        }

        public Microsoft.Office.Interop.Excel.Workbook Workbook
        {
            get { return owk_; }
        }

        public void Close()
        {
            Workbook.Close(true);
            if (Marshal.IsComObject(owk_)) Marshal.ReleaseComObject(owk_);
            owk_ = null;
        }
        public WorkbookConnectionInfos WorkbookConnectionInfos()
        {
            return new WorkbookConnectionInfos(Workbook);
        }

        public bool PushValues(Microsoft.Office.Core.DocumentProperties dps)
        {
            foreach (Microsoft.Office.Core.DocumentProperty dp in dps)
            {
                // do this by name - if we find a matching range, then set it
                // otherwise ignore 
                PushValue(dp.Name, dp.Value);
                
            }
            return true;           

        }

        public bool PushValue(String xlname, dynamic value )
        {
            // find the range for the property
            Microsoft.Office.Interop.Excel.Name nm ;
            if (Workbook.Names.tryGetName(xlname, out nm))
            {
                Microsoft.Office.Interop.Excel.Range target = nm.RefersToRange;
                if ((target.Formula+"").StartsWith("="))
                {
                    // this currently on handles matching being on match=1 i.e
                    // exact match is False
                    if ((target.Formula + "").ToLower().ToString().StartsWith("=index("))
                    {
                        string args = target.Formula.ToLower().ToString();
                        args = args.Replace("=index(", "");
                        args = args.Substring(0, args.Length - 1);
                        string rng = string.Empty;
                        string orng = string.Empty;
                        string column = string.Empty;
                        int icolumn = 1;

                        string[] splits = args.Split(',');
                        rng = splits[0];
                        orng = splits[1];
                        if (splits.Length == 3)
                            column = splits[2];
                        if (column.Trim() != string.Empty)
                            icolumn = Convert.ToInt32(column);


                        Microsoft.Office.Interop.Excel._Application oxla = Workbook.Application;
                        int match = 0;
                        try
                        {
                            // establish the index in the range passed as the second argument
                            Microsoft.Office.Interop.Excel.Range oRng = oxla.Range[rng].Columns[icolumn];
                            // search
                            match = (int)oxla.WorksheetFunction.Match(value, oRng, false);
                        }                     
                        catch
                        {
                            // couldn't find the match, so just don't return a match.
                        }
                        if (match >0)
                        {
                            oxla.Range[orng].Value = match;
                            return true;
                        }
                    }
                }
                else
                {
                    // default - assign to the top left cell
                    target.Cells[1, 1].Value = value;
                    return true;

                }
            }
            return false;
        }
        #region IDisposable
        #region "IDisposable implementation"
        public void Dispose()
        {
            dispose(true);
        }

        ~ExcelWorkbookWrapper()
        {
            dispose(false);
        }


        private bool disposed_ = false;
        private void dispose(bool disposing)
        {
            if (!disposed_)
            {
                if (owk_ != null)
                {
                    try
                    {
                        if (Marshal.IsComObject(owk_)) Marshal.ReleaseComObject(owk_);
                    }
                    finally
                    {
                        owk_ = null;
                    }

                }
                disposed_ = true;
            }
        }


        #endregion
        #endregion
    }
}
