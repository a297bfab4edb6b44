/*
 * Splits a chart series' SERIES formula into its name, X values, values and plot order. For each
 * data part it records whether the part is a plain range, a parenthesised multi-area range or a
 * braced array literal. The constructor selects the series and parses at once; callers can then
 * edit XValues and Values and call Apply to write them back to the same series. Surface charts are
 * skipped, which leaves every part unset.
 */
using Microsoft.Office.Interop.Excel;
using AlteTor;
using System;

namespace AlteTor.Client.Office
{
    /// <summary>
    /// Parses a Series formula to separate its components for modification
    /// </summary>
    class SeriesBuilder
    {
        Chart cht;
        Series series;

        public string SeriesName { get; set; }
        public string XValues { get; set; }
        public string Values { get; set; }
        public int PlotOrder { get; set; }

        public dptChartSeriesDataType XValuesType { get; set; }
        public dptChartSeriesDataType ValuesType { get; set; }

        public SeriesBuilder(Chart cht, int seriesNumber)
        {
            this.cht = cht;
            this.series = cht.SeriesCollection(seriesNumber);
            Parse();

        }

        private void Parse()
        {
            string formula;
            int i;
            int j;
            string order;


            XlChartType ct = cht.ChartType;

            switch (ct)
            {
                // cannot get SERIES formula for these XlChartTypes
                case XlChartType.xlSurface:
                case XlChartType.xlSurfaceWireframe:
                case XlChartType.xlSurfaceTopView:
                case XlChartType.xlSurfaceTopViewWireframe:
                    return;
            }
            formula = series.Formula;

            // The name runs from after the first "(" up to the first comma; for
            // =SERIES(Sheet1!$B$1,Sheet1!$A$2:$A$5,Sheet1!$B$2:$B$5,1) that gives Sheet1!$B$1, and
            // the text after that comma is kept.
            i = formula.IndexOf("(");
            j = formula.IndexOf(",");

            SeriesName = formula.Substring(i + 1, j - i - 1);
            formula = formula.Substring(j + 1);

            string firstChar = formula.Substring(0, 1);

            // The first character decides where the part ends: just after ")" or "}" for grouped parts,
            // otherwise at the next comma; j holds that end index for the Substring below.
            switch (firstChar)
            {
                case "(":
                    j = formula.IndexOf(")") + 1;
                    XValuesType = dptChartSeriesDataType.dptSeriesDataMultipleRange;
                    break;
                case "{":
                    j = formula.IndexOf("}") + 1;
                    XValuesType = dptChartSeriesDataType.dptSeriesDataArray;
                    break;
                default:
                    j = formula.IndexOf(",");
                    XValuesType = dptChartSeriesDataType.dptSeriesDataRange;
                    break;
            }

            XValues = formula.Substring(0, j);

            formula = formula.Substring(j);
            // Drops everything up to and including the next comma, so the string now starts at the
            // values part.
            formula = formula.Substring(formula.IndexOf(",") + 1);

            switch (formula.Substring(0, 1))
            {
                case "(":
                    j = formula.IndexOf(")") + 1;
                    ValuesType = dptChartSeriesDataType.dptSeriesDataMultipleRange;
                    break;
                case "{":
                    j = formula.IndexOf("}") + 1;
                    ValuesType = dptChartSeriesDataType.dptSeriesDataArray;
                    break;
                default:
                    j = formula.IndexOf(",");
                    ValuesType = dptChartSeriesDataType.dptSeriesDataRange;
                    break;
            }


            Values = formula.Substring(0, j);


            formula = formula.Substring(j);
            formula = formula.Substring(formula.IndexOf(",") + 1);
            // What remains is the plot order followed by the formula's closing ")", which is cut
            // off before conversion, so "1)" yields 1; a bubble chart's sizes part after a comma
            // is cut off too, so "1,Sheet1!$C$2:$C$5)" yields 1.
            order = formula.Substring(0, formula.Length - 1).Split(',')[0];
            PlotOrder = Convert.ToInt16(order);
        }



        public void Apply()
        {
            series.XValues = XValues;
            series.Values = Values;

        }



    }
}
