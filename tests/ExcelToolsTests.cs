/*
 * Drives the add-in's Excel tools through their ribbon and menu controls, then tests the helpers
 * beneath them: publishing format for tables, pivot flattening, styles and saved layouts, chart
 * simplification and transparency, dynamic chart ranges, colour palettes and the map picture. Each
 * test opens an XML-described workbook through AddinHost, selects what the tool acts on, clicks a
 * control by name and asserts on the workbook. Code that opens Windows Forms runs inside
 * WithForms, whose timer acts on or closes the dialogs, and UserClick raises a control's click as
 * a user would. Helpers that are not public are reached by reflection on the add-in assembly.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Xml;
using AddinExpress.MSO;
using AlteTor.Client.Office;
using Excel = Microsoft.Office.Interop.Excel;
using Xunit;

namespace AlteTor.Tests
{
    // Excel jobs X10-X17 run from their controls through AddinHost, then the rules they rest on. They run alone: the
    // palette and map reach Excel through the static AddinModule.CurrentInstance (which each module loaded replaces)
    // and the map points the process-wide proxy at its web stand-in.
    [CollectionDefinition("CurrentInstance", DisableParallelization = true)]
    public class CurrentInstanceCollection { }

    [Collection("CurrentInstance")]
    public class ExcelToolsTests
    {
        /// <summary>
        /// Two charts over January to April sales and costs: Chart 1 has two series and formatted
        /// chart and plot areas, Chart 2 has one series. start and size name F1 (1) and F2 (2) and
        /// serve as the answers to the Dynamise prompts.
        /// </summary>
        const string ChartBook = @"<workbook active=""Data"">
  <name name=""start"" refersTo=""=Data!$F$1""/><name name=""size"" refersTo=""=Data!$F$2""/>
  <sheet name=""Data"">
    <c a=""A1"" v=""s:Month""/><c a=""B1"" v=""s:Sales""/><c a=""C1"" v=""s:Costs""/><c a=""F1"" v=""n:1""/><c a=""F2"" v=""n:2""/>
    <c a=""A2"" v=""s:Jan""/><c a=""B2"" v=""n:10""/><c a=""C2"" v=""n:4""/><c a=""A3"" v=""s:Feb""/><c a=""B3"" v=""n:12""/><c a=""C3"" v=""n:5""/>
    <c a=""A4"" v=""s:Mar""/><c a=""B4"" v=""n:9""/><c a=""C4"" v=""n:6""/><c a=""A5"" v=""s:Apr""/><c a=""B5"" v=""n:14""/><c a=""C5"" v=""n:7""/>
    <chart name=""Chart 1"" type=""51"" left=""200"" top=""0"" width=""300"" height=""200"">
      <part key=""ChartArea"" Border.LineStyle=""i:1"" Interior.ColorIndex=""i:6""/><part key=""PlotArea"" Border.LineStyle=""i:1"" Interior.ColorIndex=""i:2""/>
      <series formula=""=SERIES(Data!$B$1,Data!$A$2:$A$5,Data!$B$2:$B$5,1)"" Border.LineStyle=""i:1""/>
      <series formula=""=SERIES(Data!$C$1,Data!$A$2:$A$5,Data!$C$2:$C$5,2)"" Border.LineStyle=""i:1""/>
    </chart>
    <chart name=""Chart 2"" type=""4"" left=""200"" top=""220"" width=""300"" height=""200"">
      <part key=""ChartArea"" Border.LineStyle=""i:1""/><series formula=""=SERIES(Data!$B$1,Data!$A$2:$A$5,Data!$B$2:$B$5,1)"" Border.LineStyle=""i:1""/>
    </chart>
  </sheet>
</workbook>";

        /// <summary>
        /// A pivot on a SQL-connected cache with Region on rows, Product on columns and Year as a
        /// page field set to 2019. Its Tag maps row position 1 to RowHead, which exists, and column
        /// position 1 to NoSuchStyle, which the book does not define.
        /// </summary>
        const string PivotBook = @"<workbook active=""Pivot"">
  <connection name=""SalesDb"" description="""" type=""1"" connection=""OLEDB;Provider=SQLOLEDB;Data Source=srv"" command=""SELECT * FROM Sales"" commandType=""2""/>
  <style name=""RowHead""/>
  <sheet name=""Data"">
    <c a=""A1"" v=""s:Region""/><c a=""B1"" v=""s:Product""/><c a=""C1"" v=""s:Year""/><c a=""D1"" v=""s:Amount""/>
    <c a=""A2"" v=""s:North""/><c a=""B2"" v=""s:Tea""/><c a=""C2"" v=""n:2019""/><c a=""D2"" v=""n:10""/>
    <c a=""A3"" v=""s:South""/><c a=""B3"" v=""s:Tea""/><c a=""C3"" v=""n:2019""/><c a=""D3"" v=""n:7""/>
    <c a=""A4"" v=""s:North""/><c a=""B4"" v=""s:Milk""/><c a=""C4"" v=""n:2020""/><c a=""D4"" v=""n:5""/>
  </sheet>
  <cache source=""Data!$A$1:$D$4"" connection=""SalesDb""/>
  <sheet name=""Pivot"">
    <pivot cache=""1"" dest=""A4"" Name=""Sales"" Tag=""s:&lt;styles&gt;&lt;r p='1' h='RowHead'/&gt;&lt;c p='1' h='NoSuchStyle'/&gt;&lt;/styles&gt;"">
      <field source=""Region"" orientation=""1"" position=""1""/><field source=""Product"" orientation=""2"" position=""1""/>
      <field source=""Year"" orientation=""3"" position=""1"" page=""2019""/><data source=""Amount"" Name=""Sum of Amount""/>
    </pivot>
  </sheet>
</workbook>";

        /// <summary>
        /// Starts Excel, loads the module on it, then opens the XML from a temporary file.
        /// </summary>
        static (Excel.Application app, AddinModule module, Excel.Workbook wb) Open(string xml)
        {
            var app = new Excel.Application();
            var module = AddinHost.Excel(app);
            return (app, module, app.Workbooks.Open(AddinHost.TempFile(xml)));
        }

        static Excel.Worksheet Sheet(Excel.Workbook wb, string name) => (Excel.Worksheet)wb.Worksheets[name];
        /// <summary>
        /// 1-based index into the Data sheet's chart objects.
        /// </summary>
        static Excel.Chart Chart(Excel.Workbook wb, int i) => Sheet(wb, "Data").ChartObjects(i).Chart;
        /// <summary>
        /// Reads a public property by name, for objects whose types the tests reach only by
        /// reflection.
        /// </summary>
        static object Prop(object o, string name) => o.GetType().GetProperty(name).GetValue(o);

        // Windows Forms, which the test project does not reference: reached by reflection and dynamic.
        static readonly Assembly Forms = Assembly.Load("System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");

        // Runs code that opens forms: the first form goes to act (inside its modal loop, as a user), any later one is closed. Returns their titles.
        static List<string> WithForms(Action run, Action<dynamic> act = null)
        {
            // Forms already handled, in the order first seen; the first is the one passed to act.
            var shown = new List<object>();
            dynamic timer = Activator.CreateInstance(Forms.GetType("System.Windows.Forms.Timer"));
            timer.Interval = 50;
            ((object)timer).GetType().GetEvent("Tick").AddEventHandler(timer, new EventHandler((s, e) =>
            {
                // OpenForms lists every open form, and those not seen before are handled once on
                // the tick; the list is copied first because closing a form changes the collection
                // being enumerated.
                var open = (System.Collections.IEnumerable)Forms.GetType("System.Windows.Forms.Application").GetProperty("OpenForms").GetValue(null);
                foreach (dynamic f in open.Cast<object>().Except(shown).ToList())
                {
                    shown.Add(f);
                    // Without act every form is closed, so the first one is only recorded.
                    if (act != null && shown.Count == 1) act(f); else f.Close();
                }
            }));
            // A Windows Forms timer ticks only while a message loop runs, which a modal dialog
            // shown by run provides.
            timer.Start();
            // Disposed even if run throws, so no timer outlives the call.
            try { run(); } finally { timer.Dispose(); }
            // Titles are read from the handled forms after run returns; the map test checks the
            // one title it gets.
            return shown.Select(f => (string)((dynamic)f).Text).ToList();
        }

        /// <summary>
        /// Labels have no PerformClick, so the protected OnClick is invoked to raise Click as a
        /// user's click would.
        /// </summary>
        static void UserClick(object c) => c.GetType().GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty });

        [Fact]
        public void FormatToPublish_SetsQueryOptionsWrapAndAlignment()
        {
            // The Sales table has a query with row numbers, column autofit, a 15-minute refresh
            // period and foreground refresh; Notes has no query. B2 and B3 carry their own
            // horizontal alignment.
            var (app, module, wb) = Open(@"<workbook active=""Sales"">
  <connection name=""SalesDb"" description="""" type=""1"" connection=""OLEDB;Provider=SQLOLEDB;Data Source=srv"" command=""SELECT * FROM Sales"" commandType=""2""/>
  <sheet name=""Sales"">
    <c a=""A1"" v=""s:Region""/><c a=""B1"" v=""s:Amount""/><c a=""A2"" v=""s:North""/><c a=""B2"" v=""n:10"" HAlign=""i:-4152""/>
    <c a=""A3"" v=""s:South""/><c a=""B3"" v=""n:7"" HAlign=""i:-4152""/><c a=""D1"" v=""s:Note""/><c a=""D2"" v=""s:a long note""/>
    <list name=""Sales"" ref=""A1:B3""><query connection=""SalesDb"" RowNumbers=""b:True"" AdjustColumnWidth=""b:True"" RefreshPeriod=""i:15"" BackgroundQuery=""b:False""/></list>
    <list name=""Notes"" ref=""D1:D2""/>
  </sheet>
</workbook>");
            var ws = Sheet(wb, "Sales");
            ws.Range["F5"].Select();
            AddinHost.Click(module, "adxListFormatToPublish");                 // outside any table: nothing happens
            Assert.False((bool)ws.Range["A2"].WrapText);
            ws.Range["A2"].Select();
            // Inside the Sales table, the tool formats the table and resets its query options.
            AddinHost.Click(module, "adxListFormatToPublish");
            ws.Range["D2"].Select();
            AddinHost.Click(module, "adxListFormatToPublishx");                // a table without a query: formats only

            Excel.QueryTable qt = ws.ListObjects["Sales"].QueryTable;
            // Row numbers and autofit off, background refresh on, periodic refresh off.
            Assert.Equal("False False True 0", $"{qt.RowNumbers} {qt.AdjustColumnWidth} {qt.BackgroundQuery} {qt.RefreshPeriod}");
            // Wrapping reaches both tables.
            Assert.True((bool)ws.Range["B3"].WrapText && (bool)ws.Range["D2"].WrapText);
            Assert.Equal((int)Excel.XlVAlign.xlVAlignTop, (int)ws.Range["A3"].VerticalAlignment);
            // A2 and D2 get the same horizontal alignment, while B2 keeps the value set in the
            // XML.
            Assert.Equal(new[] { -4131, -4152, -4131 }, new[] { "A2", "B2", "D2" }.Select(a => (int)ws.Range[a].HorizontalAlignment));
        }

        [Fact]
        public void PivotMenu_FlattensSimplifiesStylesAndSavesTheLayout()
        {
            var (app, module, wb) = Open(PivotBook);
            Excel.PivotTable pt = Sheet(wb, "Pivot").PivotTables("Sales");
            // Cell 3,1 of TableRange1 lies in the pivot, which is how the menu controls find it.
            pt.TableRange1.Cells[3, 1].Select();

            // Flatten turns off both grand totals, sets the row field to tabular form and applies
            // the Tag's row style RowHead; the undefined column style NoSuchStyle does not stop
            // it.
            AddinHost.Click(module, "adxPivotFlatten");
            Assert.False(pt.RowGrand || pt.ColumnGrand);
            Assert.Equal(Excel.XlLayoutFormType.xlTabular, ((Excel.PivotField)pt.get_RowFields(1)).LayoutForm);
            Assert.Equal("RowHead", ((Excel.Style)((Excel.PivotField)pt.get_RowFields(1)).DataRange.Style).Name);

            // Simplify hides field captions and the window's gridlines.
            AddinHost.Click(module, "adxPivotSimplify");
            Assert.False(pt.DisplayFieldCaptions || wb.Windows[1].DisplayGridlines);
            Excel.Range Cell(string a) => Sheet(wb, "Pivot").Range[a];           // captions hidden: the items move up a row from their DataRange
            // Year is filtered to 2019, which leaves Tea as the only column item and North and
            // South, both with 2019 rows, in A5 and A6, each still styled RowHead.
            Assert.Equal("Tea North:RowHead South:RowHead", ((Excel.PivotField)pt.get_ColumnFields(1)).safeDataRange().Value
                + string.Join("", new[] { "A5", "A6" }.Select(a => " " + Cell(a).Value + ":" + ((Excel.Style)Cell(a).Style).Name)));

            // The layout is saved into a custom XML part whose Id is kept in the DPT_Layouts
            // document property; it is named NewName under its connection SalesDb and lists the
            // fields page, row, column then data: Year, Region, Product, Sum of Amount.
            AddinHost.Click(module, "adxPivotToXml");
            AddinHost.Click(module, "adxPivotToXmlx");                         // saved again: the layout is replaced, not added
            var doc = new XmlDocument();
            doc.LoadXml(wb.CustomXMLParts[1].XML);
            Assert.Equal(1, wb.CustomXMLParts.Count);
            Assert.Equal(wb.CustomXMLParts[1].Id, ((Microsoft.Office.Core.DocumentProperties)wb.CustomDocumentProperties)["DPT_Layouts"].Value);
            Assert.Equal("NewName", doc.SelectSingleNode("/layouts/connection[@name='SalesDb']/layout/@name").Value);
            Assert.Equal("Year Region Product Sum of Amount", string.Join(" ", doc.SelectNodes("//layout/pv/*/*/@name").Cast<XmlNode>().Select(n => n.Value)));
        }

        [Fact]
        public void ChartSimplify_FromTheRibbonAndTheChartMenu()
        {
            var (app, module, wb) = Open(ChartBook);
            Sheet(wb, "Data").Range["A1"].Select();
            AddinHost.Click(module, "btnctfSimplify");                         // a range selected: nothing happens
            Chart(wb, 1).Select();
            // The ribbon button acts on the selected chart and the chart-menu control on the
            // selected chart object.
            AddinHost.Click(module, "btnctfSimplify");
            Sheet(wb, "Data").ChartObjects(2).Select();
            AddinHost.Click(module, "adxDPTSimplify");

            Excel.Chart c1 = Chart(wb, 1), c2 = Chart(wb, 2);
            // -4142 is Excel's xlNone: the chart area border and the plot area interior are
            // cleared, the chart area interior changes from index 6, and the legend font becomes 8
            // points.
            Assert.Equal("-4142 -4105 -4142 8", $"{c1.ChartArea.Border.LineStyle} {c1.ChartArea.Interior.ColorIndex} {c1.PlotArea.Interior.ColorIndex} {c1.Legend.Font.Size}");
            Excel.Axis value = c1.Axes(Excel.XlAxisType.xlValue);
            Assert.Equal("-4142 8 15", $"{(int)value.MajorTickMark} {value.TickLabels.Font.Size} {value.MajorGridlines.Border.ColorIndex}");
            // Chart 1's second series loses its border.
            Assert.Equal(-4142, (int)c1.SeriesCollection(2).Border.LineStyle);
            Assert.Equal(1, (int)c2.SeriesCollection(1).Border.LineStyle);        // a line chart keeps its lines
            Assert.Equal(-4142, (int)c2.ChartArea.Border.LineStyle);
        }

        [Fact]
        public void ChartTransparent_ClearsChartAndPlotArea()
        {
            var (app, module, wb) = Open(ChartBook);
            Sheet(wb, "Data").Range["A1"].Select();
            // With only a cell selected, Chart 1 keeps its interior index 6 from the XML.
            AddinHost.Click(module, "adxChartTransparent");
            Assert.Equal(6, (int)Chart(wb, 1).ChartArea.Interior.ColorIndex);
            Chart(wb, 1).Select();
            // Selected as a chart and then as a chart object, each chart has the border and
            // interior of both chart and plot area set to xlNone.
            AddinHost.Click(module, "adxChartTransparent");
            Sheet(wb, "Data").ChartObjects(2).Select();
            AddinHost.Click(module, "adxChartTransparent");
            foreach (var c in new[] { Chart(wb, 1), Chart(wb, 2) })
                Assert.Equal("-4142 -4142 -4142 -4142", $"{c.ChartArea.Border.LineStyle} {c.ChartArea.Interior.ColorIndex} {c.PlotArea.Border.LineStyle} {c.PlotArea.Interior.ColorIndex}");
        }

        [Fact]
        public void Dynamise_NamesTheTrimmedRangesAndRepointsTheSeries()
        {
            var (app, module, wb) = Open(ChartBook);
            var trim = new AllaRix.ArrayFunctions();
            // Turns a formula argument into an int: a range gives its value, and an empty argument
            // gives 0.
            int N(object o) => o is Excel.Range r ? Convert.ToInt32(r.Value) : Convert.ToInt32(o ?? 0);
            // Registers the worksheet functions the new names call; IFERROR here returns its first
            // argument unless that is null.
            app.Functions["RangeTrim"] = a => trim.RangeTrim((Excel.Range)a[0], N(a[1]), N(a[2]), N(a[3]));
            app.Functions["IFERROR"] = a => a[0] ?? a[1];
            Sheet(wb, "Data").Range["B2"].Select();
            AddinHost.Click(module, "btnDynamise");                            // no chart selected: nothing asked
            Assert.Empty(app.Prompts);
            Chart(wb, 1).Select();
            AddinHost.Click(module, "btnDynamise");                            // Cancel: nothing named
            Assert.False(wb.Names.tryGetName("Data_Chart_1Labels", out _));
            // The two prompts are answered with the names start and size.
            app.InputBoxAnswers.Enqueue("start");
            app.InputBoxAnswers.Enqueue("size");
            AddinHost.Click(module, "btnDynamise");

            // Labels are trimmed but fall back to the whole range through IFERROR, while values
            // are only trimmed; the names join sheet and chart name with underscores, then Labels
            // or S plus the series number.
            Assert.Equal("=IFERROR(RangeTrim(Data!$A$2:$A$5,start,,size),Data!$A$2:$A$5)", wb.Names.Item("Data_Chart_1Labels").RefersTo);
            Assert.Equal("=RangeTrim(Data!$C$2:$C$5,start,,size)", wb.Names.Item("Data_Chart_1S2").RefersTo);
            Excel.Series s2 = Chart(wb, 1).SeriesCollection(2);
            // The series formula now points at these names, qualified by the workbook name.
            Assert.Equal($"=SERIES(Data!$C$1,{wb.Name}!Data_Chart_1Labels,{wb.Name}!Data_Chart_1S2,2)", s2.Formula);
            // With start 1 and size 2, the four months January to April trim to Feb and Mar, and
            // the costs to 5 and 6 from the same rows.
            Assert.Equal(new object[] { "Feb", "Mar" }, s2.XValues);
            Assert.Equal(new object[] { 5.0, 6.0 }, s2.Values);
        }

        [Fact]
        public void WorkbookOpen_ShowsAHiddenWindowButNotAnAddin()
        {
            var app = new Excel.Application();
            var module = AddinHost.Excel(app);
            // Both workbooks come from XML whose window is hidden.
            string hidden = @"<workbook><window visible=""b:False"" gridlines=""b:True""/><sheet name=""S""/></workbook>";
            Excel.Workbook wb = app.Workbooks.Open(AddinHost.TempFile(hidden));
            Excel.Workbook addin = app.Workbooks.Open(AddinHost.TempFile(hidden));
            // Hidden again and flagged as an add-in before its open event is raised by hand.
            addin.Windows[1].Visible = false;
            addin.IsAddin = true;
            AddinHost.Control<ADXExcelAppEvents>(module, "adxExcelEvents").RaiseWorkbookOpen(addin);
            // The ordinary workbook opened hidden is shown, while the add-in stays hidden.
            Assert.True(wb.Windows[1].Visible);
            Assert.False(addin.Windows[1].Visible);
        }

        [Fact]
        public void Initialise_CaptionsBothRibbonsWithTheFlavour()
        {
            var module = AddinHost.Excel(new Excel.Application());
            Assert.Equal("Scholar", AddinHost.Control<ADXRibbonTab>(module, "ribbonXL").Caption);   // AddinInitialize stops at WPF (Mono)
            // DPTInitialise is private and is run by reflection; afterwards both the Excel and the
            // Word ribbon tabs are captioned DPT.
            typeof(AddinModule).GetMethod("DPTInitialise", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(module, null);
            Assert.Equal("DPT DPT", AddinHost.Control<ADXRibbonTab>(module, "ribbonXL").Caption + " " + AddinHost.Control<ADXRibbonTab>(module, "ribbonWord").Caption);
        }

        /// <summary>
        /// Joins the six parsed parts of a series builder with a bar, each read by reflection.
        /// </summary>
        static string Parts(object builder) => string.Join("|", new[] { "SeriesName", "XValues", "Values", "PlotOrder", "XValuesType", "ValuesType" }.Select(n => Prop(builder, n)));

        [Fact]
        public void SeriesBuilder_SplitsRangesMultiAreaRangesAndArrays()
        {
            var (app, module, wb) = Open(ChartBook);
            Excel.Chart c = Chart(wb, 1);
            // SeriesBuilder is not public, so it is found by name and built from a chart and a
            // 1-based series index.
            Type builder = typeof(Dynamiser).Assembly.GetType("AlteTor.Client.Office.SeriesBuilder");
            // A quoted name, a parenthesised two-area range and an array constant, which parse as
            // a multiple range and an array.
            string grouped = "=SERIES(\"Sales\",(Data!$A$2:$A$3,Data!$A$5),{10,12,14},1)";
            c.SeriesCollection(1).Formula = grouped;
            object first = Activator.CreateInstance(builder, c, 1);
            Assert.Equal("\"Sales\"|(Data!$A$2:$A$3,Data!$A$5)|{10,12,14}|1|dptSeriesDataMultipleRange|dptSeriesDataArray", Parts(first));
            builder.GetMethod("Apply").Invoke(first, null);
            Assert.Equal(grouped, c.SeriesCollection(1).Formula);                // written back whole
            // Series 2 as written in ChartBook: all ranges.
            Assert.Equal("Data!$C$1|Data!$A$2:$A$5|Data!$C$2:$C$5|2|dptSeriesDataRange|dptSeriesDataRange", Parts(Activator.CreateInstance(builder, c, 2)));
            c.SeriesCollection(2).Formula = "=SERIES(Data!$C$1,Data!$A$2:$A$5,Data!$C$2:$C$5,2,Data!$B$2:$B$5)"; // a bubble chart's sizes last
            // The fifth argument, a bubble chart's sizes, is not among the parts, so the result
            // matches the plain series.
            Assert.Equal("Data!$C$1|Data!$A$2:$A$5|Data!$C$2:$C$5|2|dptSeriesDataRange|dptSeriesDataRange", Parts(Activator.CreateInstance(builder, c, 2)));
            c.ChartType = Excel.XlChartType.xlSurface;                          // no SERIES formula to read: every part unset
            Assert.Equal("|||0|dptSeriesDataRange|dptSeriesDataRange", Parts(Activator.CreateInstance(builder, c, 2)));
        }

        [Fact]
        public void PivotLayoutXml_KeepsCalculationsSubtotalsTotalsAndOneLayoutPerName()
        {
            var (app, module, wb) = Open(PivotBook);
            Excel.PivotTable pt = Sheet(wb, "Pivot").PivotTables("Sales");
            Excel.PivotField df = pt.get_DataFields(1);
            // The data field is shown as a percentage of North within Region, and row grand totals
            // are off.
            df.Calculation = Excel.XlPivotFieldCalculation.xlPercentOf;
            df.BaseField = "Region";
            df.BaseItem = "North";
            pt.RowGrand = false;
            var pc = new PivotConfig();
            // LayoutXml returns a layout element named as asked and tagged with the cache's
            // connection, holding a pv element.
            XmlElement pv = (XmlElement)pc.LayoutXml(pt, "Share").SelectSingleNode("/layout[@name='Share'][@connection='SalesDb']/pv");
            Assert.Equal("xlPercentOf Region North", string.Join(" ", new[] { "Calculation", "BaseField", "BaseItem" }.Select(a => ((XmlElement)pv.SelectSingleNode("dataFields/dataField")).GetAttribute(a))));
            // The page field keeps its current page, 2019; RowGrand false comes out empty and
            // ColumnGrand true as 1.
            Assert.Equal("2019 |1", ((XmlElement)pv.SelectSingleNode("pageFields/pageField")).GetAttribute("CurrentPage") + " " + pv.GetAttribute("RowGrand") + "|" + pv.GetAttribute("ColumnGrand"));
            // Twelve subtotal flags, with only the first one set.
            Assert.Equal("100000000000", ((XmlElement)pv.SelectSingleNode("rowFields/rowField")).GetAttribute("subTotals"));

            // Saving Share, Totals and Share again leaves a single Share after Totals: a save
            // replaces the layout of the same name and appends it at the end.
            pc.SaveLayout(pt, "Share");
            pc.SaveLayout(pt, "Totals");
            pc.SaveLayout(pt, "Share");
            var doc = new XmlDocument();
            doc.LoadXml(wb.CustomXMLParts[1].XML);
            Assert.Equal("Totals Share", string.Join(" ", doc.SelectNodes("/layouts/connection/layout/@name").Cast<XmlNode>().Select(n => n.Value)));
        }

        [Fact]
        public void CellStyles_WithoutATagOnlyClearTheDataColours()
        {
            var (app, module, wb) = Open(PivotBook);
            Excel.PivotTable pt = Sheet(wb, "Pivot").PivotTables("Sales");
            // An empty Tag gives no style rules.
            pt.Tag = "";
            pt.DataBodyRange.Interior.ColorIndex = 6;
            pt.TableRange1.Cells[3, 1].Select();
            // The data body colour is cleared, and the row field keeps the Normal style.
            AddinHost.Click(module, "adxPivotCellStylesx");
            Assert.Equal(-4142, (int)pt.DataBodyRange.Interior.ColorIndex);
            Assert.Equal("Normal", ((Excel.Style)((Excel.PivotField)pt.get_RowFields(1)).DataRange.Style).Name);
        }

        [Fact]
        public void ChartSimplify_PieHasNoAxesButLosesItsSeriesBorders()
        {
            var (app, module, wb) = Open(ChartBook);
            // A pie chart has no axes for Simplify to format, yet its series border is still
            // removed.
            Chart(wb, 1).ChartType = Excel.XlChartType.xlPie;
            Chart(wb, 1).Select();
            AddinHost.Click(module, "adxDPTSimplify");
            Assert.Equal(-4142, (int)Chart(wb, 1).SeriesCollection(1).Border.LineStyle);
        }

        [Fact]
        public void PaletteFiles_ColourLoversPagesGiveTheirHexLinesAndNameTheTiles()
        {
            var app = new Excel.Application();
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            // The page name carries a number prefix, and the lines to read hold Hex: followed by
            // six hex digits, with or without a #.
            string page = Path.Combine(dir, "1813_Giant_Goldfish.html");
            File.WriteAllText(page, "<html><body>\n  Hex: 69D2E7\n<p>Hex: #E0E4CC</p>\n  Hex: #F38630\n</body></html>");
            object lovers = Activator.CreateInstance(typeof(AddinModule).Assembly.GetType("AlteTor.Client.Office.ColourLovers"));
            lovers.GetType().GetProperty("ExcelApp").SetValue(lovers, app);
            app.FileDialogAnswers.Enqueue(page);
            Assert.True((bool)lovers.GetType().GetMethod("SelectPalette").Invoke(lovers, null));
            var colours = (List<Color>)Prop(lovers, "ColourList");
            // E0E4CC, on the line that begins with a tag, is not among the colours read.
            Assert.Equal(new[] { 0x69D2E7, 0xF38630 }, colours.Select(c => c.ToArgb() & 0xFFFFFF));
            // The tile path joins the palette name without its number prefix, a size folder (100
            // for argument 3) and the colour's hex with # as the file name.
            Assert.Equal(dir + @"\Giant_Goldfish\100\#F38630.jpg", lovers.GetType().GetMethod("PalettePicturePath").Invoke(lovers, new object[] { colours[1], 3 }));
        }

        [Fact]
        public void ApplyPalette_FormReadsAPaletteAndColoursTheSeries()
        {
            var (app, module, wb) = Open(ChartBook);
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            string palette = Path.Combine(dir, "123_Sea.pcp");
            // Palette lines: a comment marked with *, then colours written as #RRGGBB or r,g,b.
            File.WriteAllText(palette, "* Sea palette\n#1F3A93\n52,152,219\n#A2DED0\n");
            Chart(wb, 1).Select();
            string label = null;
            Color colour = Color.Empty;
            WithForms(() => AddinHost.Click(module, "btnctfApplyPalette"), form =>
            {
                var f = (Func<string, dynamic>)(n => form.Controls[n]);
                UserClick(f("lblPalette"));                    // the file dialog cancelled: nothing chosen
                label = f("txtPalette").Text;
                // With a file answer queued, clicking the label loads the palette.
                app.FileDialogAnswers.Enqueue(palette);
                UserClick(f("lblPalette"));
                // OK is pressed twice: first with option 0, then with option 1 and gridline choice
                // 2.
                f("optApply0").Checked = true;
                f("cmdOK").PerformClick();
                f("optApply1").Checked = true;
                f("cboGridline").SelectedIndex = 2;
                f("cmdOK").PerformClick();
                // The second colour box shows 52,152,219, the colour from the r,g,b line.
                colour = f("picCol2").BackColor;
                f("cmdClose").PerformClick();
            });

            Excel.Chart c = Chart(wb, 1);
            Assert.Equal("label3", label);
            Assert.Equal(Color.FromArgb(52, 152, 219).ToArgb(), colour.ToArgb());
            // Workbook colour slots 17 and 18 hold the first two colours in Excel's blue-high byte
            // order: #1F3A93 becomes 0x933A1F.
            Assert.Equal(new[] { 0x933A1F, 0xDB9834 }, new[] { 17, 18 }.Select(i => (int)wb.Colors[i]));
            // Series 1 uses slot 17; series 2 has its border removed and a texture tile named
            // after the palette Sea, folder 50 and its colour #3498DB.
            Assert.Equal("17 -4142", $"{c.SeriesCollection(1).Interior.ColorIndex} {c.SeriesCollection(2).Border.ColorIndex}");
            string tile = c.SeriesCollection(2).Fill.TextureName;
            Assert.EndsWith(@"Sea\50\#3498DB.jpg", tile);
            Assert.Contains(tile, Directory.GetFiles(Path.GetTempPath()));   // the tile drawn (under Mono, its "\\" stay in the file name)
            // After the second OK, the value axis has no major gridlines.
            Assert.False(c.Axes(Excel.XlAxisType.xlValue).HasMajorGridlines);

            // the chart's palette saved: Office's RGB (blue high) as its colour; with no chart, nothing saved
            object saver = Activator.CreateInstance(typeof(AddinModule).Assembly.GetType("AlteTor.Client.Office.xlSavePalette"));
            // 0x3A1F93 in blue-high order is written with its bytes reversed, as #931F3A.
            Chart(wb, 2).SeriesCollection(1).Fill.ForeColor.RGB = 0x3A1F93;
            Chart(wb, 2).Select();
            app.FileDialogAnswers.Enqueue(Path.Combine(dir, "saved.pcp"));
            saver.GetType().GetMethod("SavePalette").Invoke(saver, null);
            Assert.Equal("#931F3A", File.ReadAllLines(Path.Combine(dir, "saved.pcp")).Last());
            // With a cell selected there is no chart, so no file is written although a path was
            // offered.
            Sheet(wb, "Data").Range["A1"].Select();
            app.FileDialogAnswers.Enqueue(Path.Combine(dir, "none.pcp"));
            saver.GetType().GetMethod("SavePalette").Invoke(saver, null);
            Assert.False(File.Exists(Path.Combine(dir, "none.pcp")));
        }

        [Fact]
        public void Map_PostsTheDefinitionAndInsertsThePicture()
        {
            // maptarget, scoped to Map, points at D2, and mapdef, scoped to Other, at Other!A1.
            // Map!A1 holds a definition and A2 plain text; Other's definition contains an escaped
            // ampersand.
            var (app, module, wb) = Open(@"<workbook active=""Map"">
  <name name=""maptarget"" sheet=""Map"" refersTo=""=Map!$D$2""/><name name=""mapdef"" sheet=""Other"" refersTo=""=Other!$A$1""/>
  <sheet name=""Map""><c a=""A1"" v=""s:&lt;MapDefinition&gt;&lt;Layer name='states'/&gt;&lt;/MapDefinition&gt;""/><c a=""A2"" v=""s:no map here""/></sheet>
  <sheet name=""Other""><c a=""A1"" v=""s:&lt;MapDefinition&gt;&lt;Layer name='towns &amp;amp; 5%'/&gt;&lt;/MapDefinition&gt;""/><c a=""B3"" v=""n:1""/></sheet>
</workbook>");
            // A local server that records each definition it renders.
            var server = new WebServer.Server(WebServer.Server.FreePort());
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            List<string> boxes;
            // Any earlier picture is deleted, so the later Exists check reflects this run.
            string jpeg = Path.Combine(Path.GetTempPath(), "temp.jpeg");
            File.Delete(jpeg);
            try
            {
                // Web requests go through the process-wide proxy, here pointed at the local server
                // and restored in finally.
                WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + server.Port);
                Sheet(wb, "Map").Range["A2"].Select();
                boxes = WithForms(() => AddinHost.Click(module, "btnMap"));    // not a map definition: the user is told, no request
                Assert.Empty(server.Rendered);
                Sheet(wb, "Map").Range["A1"].Select();
                AddinHost.Click(module, "btnMap");
                // B3 holds no definition; the request carries Other!A1 through the sheet's mapdef
                // name.
                Sheet(wb, "Other").Range["B3"].Select();
                AddinHost.Click(module, "btnMap");
            }
            finally { WebRequest.DefaultWebProxy = proxy; server.Dispose(); }

            Assert.Equal(new[] { "AlteTor Office Tools" }, boxes);
            // Definitions are posted as the cell text, with the escaped ampersand left as it is.
            Assert.Equal(new[] { "<MapDefinition><Layer name='states'/></MapDefinition>", "<MapDefinition><Layer name='towns &amp; 5%'/></MapDefinition>" }, server.Rendered);
            Assert.True(File.Exists(jpeg));                                  // the picture kept in the machine's temp folder
            Excel.Shape map = Sheet(wb, "Map").Shapes.Item(1), other = Sheet(wb, "Other").Shapes.Item(1);
            // The Map picture sits on maptarget D2: 144 points left (three 48-point columns) and
            // 15 down (one 15-point row), 240 by 180.
            Assert.Equal("144 15 240 180", $"{map.Left} {map.Top} {Math.Round(map.Width)} {Math.Round(map.Height)}");
            // Other has no maptarget, and its picture sits at the selected B3, 48 left and 30
            // down.
            Assert.Equal("48 30", $"{other.Left} {other.Top}");
            // StatusBar false means the status bar has been handed back to Excel.
            Assert.False(app.StatusBar);
            File.Delete(jpeg);
        }
    }
}
