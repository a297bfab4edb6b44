/*
 * Extension helpers over Excel interop objects. They turn lookups that throw on a missing item
 * into null or false results, prompt for a save location when a workbook has never been saved,
 * refresh every pivot cache, and shift a pivot field's data range up one row when field captions
 * are hidden. The methods share no state.
 */
using Microsoft.Office.Interop.Excel;
using AlteTor;
using System;

namespace AlteTor.Client.Office
{
    public static class ExcelExtensionMethods
    {


        /// <summary>
        /// due to bug in Excel interop, PivotTables.PivotFields(fieldName) invalid cast
        /// exception when the pivotfield name does not exist
        /// 
        /// provide this utility method to allow code to test if a pivotfield acutally exists
        /// </summary>
        /// <param name="pv"></param>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public static PivotField getPivotField(this PivotTable pv, string fieldName)
        {
            try
            {
                // Any exception, not only the cast failure, yields null, so callers treat null as
                // field not found.
                return pv.PivotFields(fieldName) as PivotField;
            }
            catch (Exception ex)
            {
                String s = ex.Message;
                return null;
            }
        }


        public static bool testSave(this Workbook owk)
        {
            // An empty Path means the workbook has never been saved; the built-in Save As dialog
            // is shown, and success is judged by whether Path is set afterwards, so cancelling
            // returns false.
            if (owk.Path == string.Empty)
            {
                Microsoft.Office.Interop.Excel.Dialog dlgx = owk.Application.Dialogs[XlBuiltInDialog.xlDialogSaveAs];

                dlgx.Show();
                return (owk.Path.Length > 0);

            }
            return true;

        }

        public static int refreshAll(this PivotCaches pcc)
        {
            int nLen = pcc.Count;
            // Interop collections are 1-based, so i runs from 1 to Count inclusive; with three
            // caches all three are refreshed and 3 is returned.
            for (int i = 1; i <= nLen; i++)
            {
                PivotCache pc = pcc.Item(i);
                pc.Refresh();

            }
            return nLen;
        }


        public static bool NameExistsLocal(this Worksheet wsh, string name)
        {
            Name namex = null;
            try
            {
                Workbook wk = wsh.Parent as Workbook;
                // local version of the name in question is named Sheetname!param_low,
                // or 'Sheet name'!param_low when the sheet name holds a space
                string sn = wsh.Name.Contains(" ") ? "'" + wsh.Name + "'" : wsh.Name;
                namex = wk.Names.Item(sn + "!" + name);

            }
            catch
            {
                // defaults to null if not there
            }
            return (namex != null);
        }

        public static bool tryGetName(this Names names, string nameName, out Name nm)
        {
            // Lowering both sides makes the match case-insensitive, and the first matching entry
            // wins.
            nameName = nameName.ToLower();

            for (int i = 1; i <= names.Count; i++)
            {
                if (names.Item(i).Name.ToLower() == nameName)
                {
                    nm = names.Item(i);
                    return true;
                }
            }
            nm = null;
            return false;

        }

        /// <summary>
        /// PivotField.DataRange throws an error bug in the interop definitions
        /// 
        /// Solved here by using the parent pivot to determine if the header is included
        /// </summary>
        /// <param name="pf"></param>
        /// <returns></returns>
        public static Microsoft.Office.Interop.Excel.Range safeDataRange(this Microsoft.Office.Interop.Excel.PivotField pf)
        {
            Microsoft.Office.Interop.Excel.Range rg = null;


            rg = pf.DataRange;
            
            Microsoft.Office.Interop.Excel.PivotTable pvt = pf.Parent;
            // When captions are hidden the range moves up one row, so B5:B10 becomes B4:B9;
            // Type.Missing leaves the column offset unchanged.
            if (! pvt.DisplayFieldCaptions)
               rg = rg.Offset[-1, Type.Missing];

            return rg;
        }
 

    }
}
