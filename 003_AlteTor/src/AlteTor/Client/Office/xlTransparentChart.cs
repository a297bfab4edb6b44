/*
 * Makes the selected Excel chart transparent by removing the border and fill of both its chart
 * area and its plot area. TransparentChart turns the selection into a Chart for chart sheets,
 * chart objects and chart areas, then _TransparentChart applies the changes with screen updating
 * off.
 */
using Microsoft.Office.Interop.Excel;


namespace AlteTor.Client.Office
{
    class xlTransparentChart
    {
        public Microsoft.Office.Interop.Excel._Application  ExcelApp { get; set; }

        #region constructors
        public xlTransparentChart()
        {

        }
        public xlTransparentChart( Microsoft.Office.Interop.Excel._Application oxl)
        {
            this.ExcelApp = oxl;
        }
        #endregion

        #region public methods
        public void TransparentChart()
        {
            // ExcelApp must be set before this call. Any other kind of selection leaves oChart
            // null, and then nothing is changed.
            object oselected = ExcelApp.Selection;
            Chart oChart = null;
            
            if (oselected is Chart)
                oChart = oselected as Chart;

            if (oselected is ChartObject)
                oChart = (oselected as ChartObject).Chart;

            if (oselected is ChartArea)
                oChart = (oselected as ChartArea).Parent as Microsoft.Office.Interop.Excel.Chart;

            if (oChart != null)
                _TransparentChart(oChart);

        }
        #endregion

        #region private helpers

        private void _TransparentChart(Microsoft.Office.Interop.Excel.Chart cht)
        {
            //make sure our underlying reference is current
            this.ExcelApp = cht.Application;

            try
            {
                // The finally block turns screen updating back on whether or not a step throws.
                // The empty catch discards any error, so a partly changed chart is left as it is.
                ExcelApp.ScreenUpdating = false;

                ChartArea chtA = cht.ChartArea;
                chtA.Border.LineStyle = XlLineStyle.xlLineStyleNone;
                chtA.Interior.ColorIndex = XlColorIndex.xlColorIndexNone;
                
                // the plot area is made transparent too
                PlotArea plotA = cht.PlotArea;
                plotA.Border.LineStyle = XlLineStyle.xlLineStyleNone;
                plotA.Interior.ColorIndex = XlColorIndex.xlColorIndexNone;
            }

            catch
            {
            }
            finally
            {
                ExcelApp.ScreenUpdating = true;
            }
        }
   
        #endregion
    }
}
