/*
 * COM-visible class, registered under a fixed ProgId and GUID, that lets scripting clients refresh
 * workbook connections. One call wraps the whole workbook in WorkbookConnectionInfos and refreshes
 * all of them. The other wraps a single WorkbookConnection in WorkbookConnectionInfo and refreshes
 * only that one.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;


namespace AlteTor.Client.Office
{
    [ComVisible(true)]
    [Guid("A9563156-6A4D-42D7-B8A3-9AF62E5F612B")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IDPTExcel))]
    [ProgIdAttribute("AlteTor.DPTExcel")]
    public class DPTExcel : IDPTExcel
    {
        public void DPTRefreshAll(Microsoft.Office.Interop.Excel.Workbook wk)
        {
            new WorkbookConnectionInfos(wk).RefreshAll();


        }

        public void DPTRefreshConnection(WorkbookConnection xwc)
        {
            // make a copy of the existing cell contents of this workbook connection
            // there will be a ref to this on the connection sheet, which should be left intact after
            // refreshing
            // saves us a lot of work overriding Excels default behaviour for wby
            new WorkbookConnectionInfo(xwc).Refresh();
        }
    }
}
