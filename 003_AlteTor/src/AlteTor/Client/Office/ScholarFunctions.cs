/*
 * Exposes worksheet functions through an Add-in Express Excel add-in module registered for COM.
 * appCount totals a pivot table's Number data field for a given award type, year, gender and
 * status by handing the work to PivotMiner.pvSum. makexml turns the non-empty cells of a range
 * into a small XML string. The static register and unregister methods pass COM registration to the
 * Add-in Express base class.
 */
using System;
using Microsoft.Office.Interop.Excel;
using AddinExpress;
using AddinExpress.MSO;
using System.Text;
using System.Runtime.InteropServices;
namespace AlteTor.Client.Office
{
    #region Add-in Express Add-in Module

    [ProgId("DPT.ScholarFunctions")]
    [Guid("29432A96-CFF3-4DF9-8318-E42A916DED9D")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class ScholarFunctions : ADXExcelAddinModule
    {
         /// <summary>
         /// Count the number of applications with a particul award type, gender and status
         /// in the given time period
         /// Uses the application tracking pivot table
         /// </summary>
         /// <param name="pivotTableRange"></param>
         /// <param name="Year"></param>
         /// <param name="AwardType"></param>
         /// <param name="Status"></param>
         /// <param name="Gender"></param>
         /// <returns></returns>
        public object appCount(object pivotTableRange, object AwardType, object Year, 
            object Gender = null, object Status = null,
            string f1 = "", object i1 = null, 
            string f2 = "", object i2 = null)
        {
            // A new PivotMiner is created on each call. pvSum returns 0 when the pivot table, the
            // data field or any requested item cannot be found, so criteria that match nothing
            // give zero rather than an error. A null Gender or Status leaves that field
            // unfiltered, because pvSum's helpers skip a field whose items are null.
            PivotMiner pm = new PivotMiner();

            return pm.pvSum("Number", pivotTableRange, 
                "AwardType", AwardType,
                "Year", Year,
                "Gender", Gender,
                "ApplicationStatus",Status,
                f1, i1, f2, i2);

        }

        public String makexml(Range r, string root, string element, string attr = "")
        {
            StringBuilder sb = new StringBuilder();
            foreach (Range cell in r.Cells)
            {
                if (cell.Value != null)
                {
                    // When attr is empty, each value becomes the text of its own element.
                    // Otherwise it becomes the value of attribute attr on an empty element.
                    // SecurityElement.Escape encodes XML-special characters, so a cell holding A&B
                    // is written as A&amp;B.
                    if (attr == string.Empty)
                        sb.Append(string.Format("<{0}>{1}</{0}>",
                            element, System.Security.SecurityElement.Escape(Convert.ToString(cell.Value))));
                    else
                        sb.Append(string.Format("<{0} {1}=\"{2}\"/>",
                            element,attr, System.Security.SecurityElement.Escape(Convert.ToString(cell.Value))));
                }
            }
            // Empty cells are skipped, so a range with no values still yields the root element
            // with nothing inside it.
            return string.Format("<{0}>{1}</{0}>",root,sb.ToString());
        }

        public ScholarFunctions()
        {
            InitializeComponent();
        }
  
        #region Add-in Express automatic code

        // Required by Add-in Express - do not modify
        // the methods within this region

        private void InitializeComponent()
        {
        }

        [ComRegisterFunction()]
        public static void AddinRegister(Type t)
        {
            ADXExcelAddinModule.ADXExcelAddinRegister(t);
        }

        [ComUnregisterFunction()]
        public static void AddinUnregister(Type t)
        {
            ADXExcelAddinModule.ADXExcelAddinUnregister(t);
        }
        #endregion
    }

    #endregion

}
