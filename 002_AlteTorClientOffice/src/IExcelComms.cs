/*
 * Declares a COM interface for refreshing a workbook's data connections, all at once or one at a
 * time, and an enumeration of chart series data kinds.
 */
using System;
using System.Runtime.InteropServices;
using Excel = Microsoft.Office.Interop.Excel;

namespace AlteTor.Client.Office
{
    /// <summary>
    /// The fixed Guid keeps the interface identity stable for registered COM clients, and the dual
    /// type lets them call it by dispatch or by vtable.
    /// </summary>
    [ComVisible(true)]
    [Guid("B2898C46-4DED-4BD9-94C2-1CF0C5F7BD9E")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDPTExcel
    {
        void DPTRefreshAll(Excel.Workbook wk);
        void DPTRefreshConnection(Excel.WorkbookConnection wc);
    }

    public enum dptChartSeriesDataType
    {
        dptSeriesDataRange,
        dptSeriesDataArray,
        dptSeriesDataMultipleRange
    }
}
