/*
 * Restyles the chart currently selected in Excel into a plain look. SimplifyChart turns the
 * selection into a Chart, whether it is a chart sheet, an embedded chart object or a chart area,
 * and passes it to _simplifyChart. _simplifyChart removes borders, sets fonts to 8 point with
 * automatic colour through setFont, and strips tick marks and restyles gridlines through setAxis.
 * ExcelApp must be set, through the constructor or directly, before SimplifyChart is called.
 */
using Microsoft.Office.Interop.Excel;
using System;


namespace AlteTor.Client.Office
{
    class xlSimplifyChart
    {
        public Microsoft.Office.Interop.Excel._Application  ExcelApp { get; set; }

        #region constructors
        public xlSimplifyChart()
        {

        }
        public xlSimplifyChart( Microsoft.Office.Interop.Excel._Application oxl)
        {
            this.ExcelApp = oxl;
        }
        #endregion

        #region public methods
        public void SimplifyChart()
        {
            // ExcelApp must be non-null here, because the parameterless constructor leaves it
            // unset.
            object oselected = ExcelApp.Selection;
            Chart oChart = null;
         
            // A selection of any type other than these three leaves oChart null, and then nothing
            // is changed.
            if (oselected is Chart)
                oChart = oselected as Chart;

            if (oselected is ChartObject)
                oChart = (oselected as ChartObject).Chart;

            if (oselected is ChartArea)
                oChart = (oselected as ChartArea).Parent as Chart;

            if (oChart != null)
                _simplifyChart(oChart);

        }
        #endregion

        #region private helpers

        private void _simplifyChart(Microsoft.Office.Interop.Excel.Chart cht)
        {
            //make sure our underlying reference is current
            this.ExcelApp = cht.Application;
            try
            {
                // Screen updating is turned off while the chart is changed. It is turned back on
                // after the try, so it is restored even when the empty catch swallows an error.
                ExcelApp.ScreenUpdating = false;
                ChartArea chtA = cht.ChartArea;
                chtA.Border.LineStyle = XlLineStyle.xlLineStyleNone;
                // A chart area that had a fill is reset to the automatic colour, while one with no
                // fill stays transparent.
                if ((XlColorIndex)chtA.Interior.ColorIndex != XlColorIndex.xlColorIndexNone )
                    chtA.Interior.ColorIndex = XlColorIndex.xlColorIndexAutomatic;

                PlotArea plotA = cht.PlotArea;
                plotA.Border.LineStyle = XlLineStyle.xlLineStyleNone;
                // The plot area is always made transparent, whatever fill it had.
                plotA.Interior.ColorIndex = XlColorIndex.xlColorIndexNone;

                if (cht.HasLegend)
                {
                    Legend legn = cht.Legend;
                    legn.Border.LineStyle = XlLineStyle.xlLineStyleNone;
                    setFont(cht.Legend.Font);
                }

                // Axis
                // Pie charts have no axes
                switch (cht.ChartType)
                {
                    case XlChartType.xl3DPie:
                    case XlChartType.xlPie:
                    case XlChartType.xlPieOfPie:
                    case XlChartType.xlPieExploded:
                    case XlChartType.xl3DPieExploded:
                    case XlChartType.xlBarOfPie:
                        break;

                    default:
                        // Only the primary value and category axes are restyled; secondary axes
                        // keep their formatting.
                        setAxis(cht.Axes(XlAxisType.xlValue, XlAxisGroup.xlPrimary) as Axis);
                        setAxis(cht.Axes(XlAxisType.xlCategory, XlAxisGroup.xlPrimary) as Axis);
                        break;
                }

                // line charts keep their series borders; other charts lose them
                switch (cht.ChartType)
                {
                        case XlChartType.xlLine:
                        case XlChartType.xlLineMarkers:
                        case XlChartType.xlLineMarkersStacked:
                        case XlChartType.xlLineMarkersStacked100:
                        case XlChartType.xlLineStacked:
                        case XlChartType.xlLineStacked100:
                        break;

                    default:
                        foreach (Series s in cht.SeriesCollection(Type.Missing) as SeriesCollection)
                        {
                            s.Border.LineStyle = XlLineStyle.xlLineStyleNone;
                        }
                        break;

                }
            }

            catch
            {
            }

            // This line is reached both after the try and after the empty catch, so screen
            // updating comes back on even if a step fails.
            ExcelApp.ScreenUpdating = true;
        }

        private void setFont(Font fnt)
        {
            // Resets the font to 8 point with no effects and automatic colours. Legends and axis
            // tick labels both use it.
            fnt.Size = 8;
            fnt.Superscript = false;
            fnt.Subscript = false;
            fnt.OutlineFont = false;
            fnt.Shadow = false;
            fnt.Underline = XlUnderlineStyle.xlUnderlineStyleNone;
            fnt.ColorIndex = XlColorIndex.xlColorIndexAutomatic;
            fnt.Background = XlColorIndex.xlColorIndexAutomatic;
        }

          private void setAxis(Axis chtax)
        {
                chtax.Border.Weight = XlBorderWeight.xlHairline;
                chtax.Border.LineStyle = XlLineStyle.xlLineStyleNone;
                // AutoScaleFont is turned off so the 8 point size stays fixed when the chart is
                // resized.
                chtax.TickLabels.AutoScaleFont = false;
                setFont(chtax.TickLabels.Font);


                chtax.MajorTickMark = XlTickMark.xlTickMarkNone;
                chtax.MinorTickMark = XlTickMark.xlTickMarkNone;

                // Major gridlines are restyled as hairlines using palette colour index 15, but
                // only if they already exist; none are added.
                if (chtax.HasMajorGridlines)
                {
                    chtax.MajorGridlines.Border.ColorIndex = 15;
                    chtax.MajorGridlines.Border.Weight = XlBorderWeight.xlHairline;
                    chtax.MajorGridlines.Border.LineStyle = XlLineStyle.xlContinuous;
                }
        }
        #endregion
    }
}
