/*
 * Loads a three-row sales sheet, a pivot cache over it and a pivot table named Sales from inline
 * XML through AddinHost, then checks what one button click does to that pivot's display flags.
 */
using AlteTor.Client.Office;
using Excel = Microsoft.Office.Interop.Excel;
using Xunit;

namespace AlteTor.Tests
{
    public class AddinTests
    {
        internal const string SalesBook = @"<workbook active=""Pivot"">
  <sheet name=""Data"">
    <c a=""A1"" v=""s:Region""/><c a=""B1"" v=""s:Year""/><c a=""C1"" v=""s:Amount""/>
    <c a=""A2"" v=""s:North""/><c a=""B2"" v=""n:2019""/><c a=""C2"" v=""n:10""/>
    <c a=""A3"" v=""s:South""/><c a=""B3"" v=""n:2019""/><c a=""C3"" v=""n:7""/>
    <c a=""A4"" v=""s:North""/><c a=""B4"" v=""n:2020""/><c a=""C4"" v=""n:5""/>
  </sheet>
  <cache source=""Data!$A$1:$C$4""/>
  <sheet name=""Pivot"">
    <pivot cache=""1"" dest=""A3"" Name=""Sales"">
      <field source=""Region"" orientation=""1"" position=""1""/>
      <data source=""Amount"" Name=""Sum of Amount""/>
    </pivot>
  </sheet>
</workbook>";

        [Fact]
        public void PivotSimplify_FromTheCommandBar_ChangesThePivotLayout()
        {
            var app = new Excel.Application();
            var module = AddinHost.Excel(app);
            Excel.Workbook wb = app.Workbooks.Open(AddinHost.TempFile(SalesBook));
            Excel.PivotTable pt = ((Excel.Worksheet)wb.Worksheets["Pivot"]).PivotTables("Sales");
            // Puts the selection inside the pivot's TableRange1 before the click, at row 2, column
            // 1, while DisplayFieldCaptions is still true.
            pt.TableRange1.Cells[2, 1].Select();
            Assert.True(pt.DisplayFieldCaptions);

            AddinHost.Click(module, "adxPivotSimplifyz");

            Assert.False(pt.DisplayFieldCaptions);
            Assert.False(pt.ShowDrillIndicators);
            // The click must also leave CurrentInstance pointing at the module that AddinHost
            // loaded.
            Assert.Same(module, AddinModule.CurrentInstance);
        }
    }
}
