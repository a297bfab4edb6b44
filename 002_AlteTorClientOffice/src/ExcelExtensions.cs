/*
 * Extension helpers that read a workbook custom property, a single cell or a range's defined name
 * as strings, giving an empty string instead of null when nothing is found.
 */
using System;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Core;

namespace AlteTor.Client.Office
{
    public static class ExcelExtensions
    {
        public static string ReadCustomProperty(this Microsoft.Office.Interop.Excel.Workbook wk, string propertyName)
        {
            DocumentProperties dp = (DocumentProperties)wk.CustomDocumentProperties;
            foreach (DocumentProperty prop in dp)
            {
                // The name match is exact and case-sensitive; the first match wins and its value
                // is converted with ToString.
                if (prop.Name == propertyName)
                    return prop.Value.ToString();
            }
            return string.Empty;
        }

        public static string CellValue(this Worksheet sh, int Row, int Col)
        {
            // Convert.ToString turns an empty cell's null Value into an empty string.
            return Convert.ToString((object)sh.Range[sh.Cells[Row, Col]].Value);
        }

        public static string NameAsString(this Range r)
        {
            Name n = null;
            try
            {
                n = r.Name;
            }
            catch
            {
                // causes exceptions
            }
            if (n == null)
                return string.Empty;
            return n.Name;
        }
    }
}
