/*
 * Rewrites an Excel chart so its plotted points follow two defined names, one for a start offset
 * and one for a point count. The chart and its workbook come from the current selection through
 * the xlapp constructor, or from the Chart setter. Dynamise adds a workbook name for the X labels
 * and one per series for the Y values. Each name's formula calls RangeTrim on the original range,
 * and the series are then pointed at those names. DoDynamise prompts for the two names before
 * calling Dynamise, which needs Chart and wk to be set.
 */
using System;
using System.Linq;
using Microsoft.Office.Interop.Excel;


namespace AlteTor.Client.Office
{
    public class Dynamiser
    {
        string startname = string.Empty;
        string sizename = string.Empty;
        Microsoft.Office.Interop.Excel.Chart cht;
        Microsoft.Office.Interop.Excel.Workbook wk;
        Microsoft.Office.Interop.Excel._Application xl;
       
        public Dynamiser()
        {
        }

        /// <summary>
        /// A selected Chart, ChartObject or ChartArea is resolved to its Chart. Any other selection
        /// leaves cht null.
        /// </summary>
        public Dynamiser(Microsoft.Office.Interop.Excel._Application xlapp)
        {
            xl = xlapp;
            wk = xlapp.ActiveWorkbook;
            var s = xlapp.Selection;
            if (s is Microsoft.Office.Interop.Excel.Chart)
                cht = s as Microsoft.Office.Interop.Excel.Chart;
            if (s is Microsoft.Office.Interop.Excel.ChartObject)
                cht = (s as Microsoft.Office.Interop.Excel.ChartObject).Chart;
            if (s is Microsoft.Office.Interop.Excel.ChartArea)
                cht = (s as Microsoft.Office.Interop.Excel.ChartArea).Parent as Microsoft.Office.Interop.Excel.Chart;
           
        }

        /// <summary>
        /// The setter walks up Parent until it reaches a Workbook, for example chart, then
        /// ChartObject, then Worksheet, then Workbook, so wk matches the assigned chart.
        /// </summary>
        public Microsoft.Office.Interop.Excel.Chart Chart
        {
            get { return cht; }
            set { cht = value;
            dynamic parent = cht.Parent;
            wk = parent as Workbook;
                while (wk == null)
                {
                    parent = parent.Parent;
                    wk = parent as Workbook;

                }
            
             }
        }

        public string StartRangeName
        {
            get { return startname; }
            set { startname = value; }
        }
        public string SizeRangeName
        {
            get { return sizename; }
            set { sizename = value; }
        }


        public void Dynamise()
        {
            Series series1 = this.Chart.SeriesCollection(1);
            // In both templates {0} is the original range and {1} and {2} are the start and size
            // names. With names Start and Points, the X formula is
            // IFERROR(RangeTrim(orig,Start,,Points),orig), which falls back to the original range
            // on error.
            String xr = "=IFERROR(RangeTrim({0},{1},,{2}),{0})";
            String yr = "=IFERROR(RangeTrim({0},,{1},,{2}),{0})";
            var series = new SeriesBuilder(Chart, 1); 

            // first we create a Static X range -

            string newxaxis = Chart.Name.Replace(" ", "_") + "Labels";
            // The label name is built from the chart name with spaces replaced, so "Chart 1" gives
            // Chart_1Labels. It is added with a placeholder formula and then given the real
            // RefersTo.
            Name xlbl = wk.Names.Add(newxaxis, "=1");
            xlbl.RefersTo = string.Format(xr, series.XValues, StartRangeName, SizeRangeName);


            // Series are indexed from 1. Every series gets the same label name, which was built
            // from series 1's X values.
            for (int s = 1; s <= Chart.SeriesCollection().Count; s++)
            {
                series = new SeriesBuilder(Chart, s);

                // set the X axis values to the static X range
                series.XValues = this.chtIndirect(newxaxis);


                // The name is per series, so series 2 of "Chart 1" becomes Chart_1S2.
                string yn = string.Format("{0}S{1}", Chart.Name.Replace(" ", "_"), s);
                Name yref = wk.Names.Add("tmp", "=1");
                yref.Name = yn;
                yref.RefersTo = string.Format("=RangeTrim({0},{1},,{2})", series.Values, StartRangeName, SizeRangeName);

                series.Values = this.chtIndirect(yn);
                // Apply writes the XValues and Values set above back to the chart series.
                series.Apply();
            }
        }

        /// <summary>
        /// A workbook name containing a space is quoted, so "My Book.xlsx" with name Chart_1Labels
        /// gives ='My Book.xlsx'!Chart_1Labels.
        /// </summary>
        private string chtIndirect(string name)
        {
            // convert to a range in a chart [sheetname]Name
            string sn = wk.Name;
            if (sn.Contains(" "))
                sn = "'" + sn + "'";
            return "=" + sn + "!" + name;

        }

        public void DoDynamise()
        {
            // acquire inputs; Cancel answers false, which leaves the chart as it is
           StartRangeName = wk.Application.InputBox("Defined name for the Start offset") as string;
           // Each name is asked for only after the previous one was given. Cancelling the second
           // prompt leaves StartRangeName set but the chart unchanged.
           if (StartRangeName == null) return;

               SizeRangeName = wk.Application.InputBox("Defined name for the array size (number of points)") as string;
               if (SizeRangeName == null) return;

               Dynamise();
            
        }
    }
}
