/*
 * Exercises the Excel add-in's jobs end to end. Each test opens a workbook described as XML
 * through AddinHost, which also loads the AddinModule, then drives the code under test directly or
 * by clicking a control by name. It asserts on the workbook names, connection strings, command
 * texts, refresh counts and Word fields that result. Most tests share Book: a SQL connection whose
 * command carries a placeholder model, a second table connection, a pivot on the first, a chart
 * and a picture. Word fields are compared after Code collapses their whitespace, and Last reads
 * the newest field, so each Send is checked right after it runs.
 */
using System;
using System.Linq;
using AddinExpress.MSO;
using AlteTor.Client.Office;
using Excel = Microsoft.Office.Interop.Excel;
using Word = Microsoft.Office.Interop.Word;
using Xunit;

// AddinModule.CurrentInstance is static: test classes take turns
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AlteTor.Tests
{
    // The Excel jobs X1-X9 and the rules they rest on
    public class ExcelJobsTests
    {
        /// <summary>
        /// Shared SQLOLEDB connection string; X7 and X8 expect strings rebuilt in this same layout
        /// of Data Source, Initial Catalog and Integrated Security keys.
        /// </summary>
        const string Conn = "OLEDB;Provider=SQLOLEDB;Data Source=srv1;Initial Catalog=sales;Integrated Security=SSPI";
        const string Book = @"<workbook active=""Data"">
  <connection name=""Sales DB"" connection=""" + Conn + @""" command=""/*&lt;model&gt;select * from t where y={Year|2000} and r='{Sales_DB.Region|X}' and z={Zone|9}&lt;/model&gt; */select 1"" commandType=""2""/>
  <connection name=""Parts"" connection=""OLEDB;Provider=SQLNCLI11;Server=srv1;Database=parts;Trusted_Connection=yes"" command=""select * from parts"" commandType=""2""/>
  <name name=""Year"" refersTo=""=Data!$F$1""/>
  <name name=""Sales_DB.Region"" refersTo=""=Data!$F$2""/>
  <name name=""reportyear"" refersTo=""=Data!$F$1""/>
  <style name=""pvHeader""/>
  <cache source=""Data!$A$1:$C$4"" connection=""Sales DB""/>
  <sheet name=""Data"">
    <c a=""A1"" v=""s:Region""/><c a=""B1"" v=""s:Year""/><c a=""C1"" v=""s:Amount""/>
    <c a=""A2"" v=""s:North""/><c a=""B2"" v=""n:2019""/><c a=""C2"" v=""n:10""/>
    <c a=""A3"" v=""s:South""/><c a=""B3"" v=""n:2019""/><c a=""C3"" v=""n:7""/>
    <c a=""A4"" v=""s:North""/><c a=""B4"" v=""n:2020""/><c a=""C4"" v=""n:5""/>
    <c a=""F1"" v=""n:2019""/><c a=""F2"" v=""s:North""/>
    <c a=""H1"" v=""s:PartID""/><c a=""I1"" v=""s:PartName""/><c a=""J1"" v=""s:Price""/>
    <c a=""H2"" v=""n:1""/><c a=""I2"" v=""s:Bolt""/><c a=""J2"" v=""n:0.5""/>
    <c a=""H3"" v=""n:2""/><c a=""I3"" v=""s:Nut""/><c a=""J3"" v=""n:0.2""/>
    <list name=""Table_Parts"" ref=""H1:J3""><query connection=""Parts""/></list>
    <chart name=""Chart 1"" type=""51"" left=""0"" top=""50"" width=""300"" height=""200""><series formula=""=SERIES(Data!$C$1,Data!$A$2:$A$4,Data!$C$2:$C$4,1)""/></chart>
    <shape name=""Picture 1"" file=""map.jpeg"" left=""0"" top=""0"" width=""40"" height=""30""/>
  </sheet>
  <sheet name=""Pivot"">
    <pivot cache=""1"" dest=""A3"" Name=""Sales"" Tag=""&lt;x&gt;&lt;styles&gt;&lt;r p='1' h='pvHeader'/&gt;&lt;/styles&gt;&lt;/x&gt;"">
      <field source=""Region"" orientation=""1"" position=""1""/>
      <data source=""Amount"" Name=""Sum of Amount""/>
    </pivot>
  </sheet>
</workbook>";

        /// <summary>
        /// Starts Excel, loads the add-in module on it, then writes the XML to a temporary file and
        /// opens it; the module exists before the workbook opens, and X4 expects the report year
        /// box to be filled as soon as this returns.
        /// </summary>
        static (Excel.Application, AddinModule, Excel.Workbook) Open(string xml = Book)
        {
            var app = new Excel.Application();
            var module = AddinHost.Excel(app);
            return (app, module, app.Workbooks.Open(AddinHost.TempFile(xml)));
        }

        static Excel.Worksheet Sheet(Excel.Workbook wb, string name) => (Excel.Worksheet)wb.Worksheets[name];

        // a Word document to send to, its LINK fields showing the values the stand-in Excel holds
        static Word.Document Doc() => new Word.Application().Documents.Add();

        /// <summary>
        /// Word numbers fields from 1, so Fields.Count picks the last field in the document; tests
        /// read it right after each Send, which is expected to add its field at the end.
        /// </summary>
        static Word.Field Last(Word.Document d) => d.Fields[d.Fields.Count];
        /// <summary>
        /// Field codes carry varied whitespace; collapsing each run to one space lets the asserts
        /// compare exact strings and lets callers split the code on single spaces.
        /// </summary>
        static string Code(Word.Field f) => System.Text.RegularExpressions.Regex.Replace(f.Code.Text, @"\s+", " ");

        [Fact]
        public void X1_SendToWord_LinksCellRangePivotChartAndPicture()
        {
            var (app, module, wb) = Open();
            var doc = Doc();
            var data = Sheet(wb, "Data");
            // Registers PVTableRange1 so that the name formula written when a pivot is sent,
            // =PVTableRange1(...), can evaluate to the pivot's range.
            app.Functions["PVTableRange1"] = a => new PivotMiner().PVTableRange1((Excel.Range)a[0]);
            string path = wb.FullName;

            // A single cell gives a text link (\t) whose result is the cell's value, 10, under the
            // first counter name on Data, LinkedRange1.
            data.get_Range("C2").Select();
            new SendToWord(app) { TargetDocument = doc }.Send();
            Assert.Equal(" LINK Excel.SheetMacroEnabled.12 " + path + " Data!LinkedRange1 \\t \\* MERGEFORMAT ", Code(Last(doc)));
            Assert.Equal("10", Last(doc).Result.Text);

            // A multi-cell range is linked as a picture (\p) under the next counter name,
            // LinkedRange2. The picture is sized from the cells: 30 points for two rows and 144
            // for three columns, that is 15 points a row and 48 a column.
            data.get_Range("A2:C3").Select();
            new SendToWord(app) { TargetDocument = doc }.Send();
            Assert.Contains(" Data!LinkedRange2 \\p", Code(Last(doc)));
            Assert.Equal(30, Last(doc).Result.InlineShapes[1].Height); // two rows, sized by FixShapeSize
            Assert.Equal(144, Last(doc).Result.InlineShapes[1].Width);

            // A cell inside the pivot sends the whole pivot through Sales_TableRange1, a name that
            // passes an anchor cell name to PVTableRange1. The anchor is LinkedRange1 on the Pivot
            // sheet although Data already holds LinkedRange1 and LinkedRange2, so the counter runs
            // per sheet.
            Sheet(wb, "Pivot").get_Range("A5").Select();
            new SendToWord(app) { TargetDocument = doc }.Send();
            Assert.Contains(" Pivot!Sales_TableRange1 \\p", Code(Last(doc)));
            Assert.Equal("=PVTableRange1(LinkedRange1)", (string)Sheet(wb, "Pivot").Names.Item("Sales_TableRange1").RefersTo);
            Assert.Equal(60, Last(doc).Result.InlineShapes[1].Height); // the whole pivot table

            ((Excel.ChartObject)data.ChartObjects("Chart 1")).Activate();
            // With the chart active, the link item is a quoted string made of the sheet, the
            // workbook name in brackets, the sheet again and the chart name.
            new SendToWord(app) { TargetDocument = doc }.Send();
            Assert.Contains("\"Data![" + wb.Name + "]Data Chart 1\" \\p", Code(Last(doc)));
            // Given the Chart object instead of the application, SendToWord still reaches the
            // workbook, as the full path in the field code shows.
            new SendToWord(data.ChartObjects(1).Chart) { TargetDocument = doc }.Send(); // given the chart: its workbook is found
            Assert.Contains(" " + path + " \"Data![" + wb.Name + "]Data Chart 1\"", Code(Last(doc)));
            // A drop-down form control is a selected shape that is not a picture; Send adds no
            // field for it, which the count below confirms.
            data.Shapes.AddFormControl(Excel.XlFormControl.xlDropDown, 0, 0, 40, 15).Select();
            new SendToWord(app) { TargetDocument = doc }.Send(); // a shape but no picture: nothing to link

            // A picture is linked through a name made of Picture_ plus the shape name with its
            // space turned into an underscore; the name refers to pictureRange with an anchor cell
            // and the shape name.
            data.Shapes.Item("Picture 1").Select();
            new SendToWord(app) { TargetDocument = doc }.Send();
            Assert.Contains(" Data!Picture_Picture_1 \\p", Code(Last(doc)));
            Assert.Equal("=pictureRange($A$1,\"Picture 1\")", (string)data.Names.Item("Picture_Picture_1").RefersTo);
            // Six fields: cell, range, pivot, the chart twice and the picture, with none from the
            // drop-down.
            Assert.Equal(6, doc.Fields.Count);
            AddinHost.Click(module, "btnSendToWord"); // the running-Word lookup finds no Word here: nothing sent
            Assert.Equal(6, doc.Fields.Count);
        }

        [Fact]
        public void X2_SendBookmark_BookmarksTheNewField()
        {
            var (app, module, wb) = Open();
            var doc = Doc();
            Sheet(wb, "Data").get_Range("C3").Select();
            // SendBookmark adds the field as Send does and wraps it in a bookmark named after the
            // link: the cell gives LinkedRange1, the chart gives Chart_1.
            new SendToWord(app) { TargetDocument = doc }.SendBookmark();
            ((Excel.ChartObject)Sheet(wb, "Data").ChartObjects("Chart 1")).Activate();
            new SendToWord(app) { TargetDocument = doc }.SendBookmark();
            // The ribbon button finds no running Word, as in X1, so the bookmark count stays at
            // two.
            AddinHost.Click(module, "btnSendAsBookmark");
            Assert.Equal(2, doc.Bookmarks.Count);
            Word.Range mark = doc.Bookmarks["LinkedRange1"].Range;
            // LinkedRange1 starts one character before the code of field 1, so it takes in the
            // field's opening character, and the cell's value 7 lies inside it.
            Assert.Equal(doc.Fields[1].Code.Start - 1, mark.Start);
            Assert.Contains("7", mark.Text);
            Assert.Equal(doc.Fields[2].Result.End + 1, doc.Bookmarks["Chart_1"].Range.End); // "Chart 1" made a bookmark name
        }

        [Fact]
        public void X3_SendTable_WithAndWithoutHeaders()
        {
            var (app, module, wb) = Open();
            var doc = Doc();
            var lo = (Excel.ListObject)Sheet(wb, "Data").ListObjects["Table_Parts"];
            // With headers the link name is Table_Parts_Hdr, and the Word table gets the header
            // row plus the two data rows, three in all.
            new SendToWord(lo) { TargetDocument = doc, IncludeListHeaders = true }.Send();
            Assert.Contains(" Data!Table_Parts_Hdr \\h \\f 4", Code(Last(doc)));
            Assert.StartsWith("PartID", Last(doc).Result.Text);
            Assert.Equal(3, Last(doc).Result.Tables[1].Rows.Count);
            // Without headers the name is Table_Parts_Rows, which refers to the table name itself,
            // and only the two data rows arrive.
            new SendToWord(lo) { TargetDocument = doc, IncludeListHeaders = false }.Send();
            Assert.Contains(" Data!Table_Parts_Rows \\h \\f 4", Code(Last(doc)));
            Assert.Equal(2, Last(doc).Result.Tables[1].Rows.Count);
            Assert.Equal("=Table_Parts", (string)Sheet(wb, "Data").Names.Item("Table_Parts_Rows").RefersTo);
        }

        [Fact]
        public void X4_ReportYear_FilledOnActivateAndPushed()
        {
            var (app, module, wb) = Open();
            // cbReportYear is enabled because the workbook defines reportyear, and it shows 2019,
            // the value of F1 that the name points at.
            var cb = AddinHost.Control<ADXRibbonComboBox>(module, "cbReportYear");
            Assert.True(cb.Enabled);
            Assert.Equal("2019", cb.Text);
            // A valid year chosen in the box is written as a number through reportyear into F1.
            cb.PerformChange("2021");
            Assert.Equal(2021, Sheet(wb, "Data").get_Range("F1").Value);
            cb.PerformChange("next year");                                   // not a year: nothing pushed
            Assert.Equal(2021, Sheet(wb, "Data").get_Range("F1").Value);
            // Once a workbook without reportyear is opened, the box is disabled.
            app.Workbooks.Open(AddinHost.TempFile(AddinTests.SalesBook)); // no reportyear there
            Assert.False(cb.Enabled);
        }

        [Fact]
        public void X4_ReportYear_ThroughIndexAndMatch()
        {
            // Here reportyear points at G1, which holds =INDEX(Years,YearIdx) rather than a typed
            // year; Years is B2:B4 and YearIdx is G2, starting at 1.
            var (app, module, wb) = Open(Book.Replace(@"<name name=""reportyear"" refersTo=""=Data!$F$1""/>",
                @"<name name=""reportyear"" refersTo=""=Data!$G$1""/><name name=""Years"" refersTo=""=Data!$B$2:$B$4""/><name name=""YearIdx"" refersTo=""=Data!$G$2""/>")
                .Replace(@"<c a=""F2""", @"<c a=""G1"" v=""n:2019"" f=""=INDEX(Years,YearIdx)""/><c a=""G2"" v=""n:1""/><c a=""F2"""));
            var cb = AddinHost.Control<ADXRibbonComboBox>(module, "cbReportYear");
            // Pushing 2020 looks the year up in Years instead of writing G1: in 2019, 2019, 2020
            // the year sits at position 3, and that position goes into YearIdx.
            cb.PerformChange("2020");
            Assert.Equal(3, Sheet(wb, "Data").get_Range("G2").Value); // Years is 2019, 2019, 2020
            Assert.True(cb.Enabled);
            cb.PerformChange("2030"); // not in the list: nothing pushed, the box is disabled until Excel calculates
            Assert.Equal(3, Sheet(wb, "Data").get_Range("G2").Value);
            Assert.False(cb.Enabled);
            // Recalculation enables the box again.
            app.Calculate();
            Assert.True(cb.Enabled);
        }

        [Fact]
        public void X5_RefreshDataLinks_RewritesAndRefreshesEveryConnection()
        {
            var (app, module, wb) = Open();
            // btnRefreshPivots refreshes each connection once, expanding each command from its
            // model first.
            AddinHost.Click(module, "btnRefreshPivots");
            foreach (Excel.WorkbookConnection c in wb.Connections) Assert.Equal(1, c.RefreshCount);
            // {Sales_DB.Region} is the connection's own name, {Year} a workbook name, {Zone|9} missing so its default
            Assert.Equal("/*<model>select * from t where y={Year|2000} and r='{Sales_DB.Region|X}' and z={Zone|9}</model> */select * from t where y=2019 and r='North' and z=9",
                (string)wb.Connections["Sales DB"].OLEDBConnection.CommandText);
            // Parts has no model and a string in SQLNCLI11 form, and it comes back unchanged, so
            // refreshing does not rewrite it into another provider's keys.
            Assert.Equal("OLEDB;Provider=SQLNCLI11;Server=srv1;Database=parts;Trusted_Connection=yes", (string)wb.Connections["Parts"].OLEDBConnection.Connection);
            // Calculation is back to automatic after the refresh.
            Assert.Equal(Excel.XlCalculation.xlCalculationAutomatic, app.Calculation);
            wb.Names.Add("Zone", "=9"); // {Zone} now a name that is no range: Sales DB fails, said so once Parts is refreshed
            Assert.ThrowsAny<Exception>(() => AddinHost.Click(module, "btnRefreshPivots"));
            // Sales DB stays at one refresh while Parts reaches two: the failing connection does
            // not stop the next one, and the error is raised afterwards.
            Assert.Equal((1, 2), (wb.Connections["Sales DB"].RefreshCount, wb.Connections["Parts"].RefreshCount));
        }

        [Fact]
        public void X6_DPTRefresh_FromPivotAndTableMenus()
        {
            var (app, module, wb) = Open();
            // F1 changes to 2020, so the refreshed command shows that the model is expanded again
            // from the current cell values.
            Sheet(wb, "Data").get_Range("F1").Value = 2020;
            Sheet(wb, "Data").get_Range("A1").Select(); // outside any pivot: nothing to refresh
            AddinHost.Click(module, "adxDPTRefresh");
            Assert.Equal(0, wb.Connections["Sales DB"].RefreshCount);
            Sheet(wb, "Pivot").get_Range("A5").Select();
            // adxDPTRefresh and adxDPTRefreshx each refresh the pivot's connection once, and the
            // Tag's style rule puts pvHeader on A4:A5.
            AddinHost.Click(module, "adxDPTRefresh");
            AddinHost.Click(module, "adxDPTRefreshx");
            Assert.Equal(2, wb.Connections["Sales DB"].RefreshCount);
            Assert.EndsWith("where y=2020 and r='North' and z=9", (string)wb.Connections["Sales DB"].OLEDBConnection.CommandText);
            Assert.Equal("pvHeader", ((Excel.Style)Sheet(wb, "Pivot").get_Range("A4:A5").Style).Name);
            // I2 lies in Table_Parts, so the two table-menu controls refresh Parts twice.
            Sheet(wb, "Data").get_Range("I2").Select();
            AddinHost.Click(module, "adxListDPTRefresh");
            AddinHost.Click(module, "adxDPTRefreshDropdown");
            Assert.Equal(2, wb.Connections["Parts"].RefreshCount);
            wb.Names.Add("Zone", "=9");
            Sheet(wb, "Pivot").get_Range("A5").Select();
            Assert.ThrowsAny<Exception>(() => AddinHost.Click(module, "adxDPTRefreshx")); // a failed refresh is no success
            // Screen updating is switched back on even though the refresh threw.
            Assert.True(app.ScreenUpdating);
        }

        [Fact]
        public void X7_NewAndEditConnection_ViewModelApplies()
        {
            var (app, module, wb) = Open();
            // A WorkbookConnectionInfo built from the workbook describes a new connection, and the
            // close caption reads Cancel until changes are applied.
            var vm = new ConnectionInfoViewModel(new WorkbookConnectionInfo(wb));
            Assert.Equal("Cancel", vm.CloseButtonCaption);
            vm.ConnectionInfo.Name = "New";
            vm.ConnectionInfo.Server = "srv2";
            vm.ConnectionInfo.Database = "db2";
            vm.ConnectionInfo.Command = "select {Year}";
            // Applying adds the connection named New: its string is built in SQLOLEDB form from
            // server and database, and its command is stored as the model plus the expansion, with
            // {Year} becoming 2019.
            vm.ApplyChangesCommand.Execute(null);
            Assert.Equal("Close", vm.CloseButtonCaption);
            Assert.Equal("OLEDB;Provider=SQLOLEDB;Data Source=srv2;Initial Catalog=db2;Integrated Security=SSPI", (string)wb.Connections["New"].OLEDBConnection.Connection);
            Assert.Equal("/*<model>select {Year}</model> */select 2019", (string)wb.Connections["New"].OLEDBConnection.CommandText);

            var pt = (Excel.PivotTable)Sheet(wb, "Pivot").PivotTables("Sales");
            // Built from the pivot, the info reads its cache's connection, whose Initial Catalog
            // is sales; applying changes the catalog and renames the connection to Sales.
            var edit = new ConnectionInfoViewModel(new WorkbookConnectionInfo(pt));
            Assert.Equal("sales", edit.ConnectionInfo.Database);
            edit.ConnectionInfo.Database = "sales2";
            edit.ConnectionInfo.Name = "Sales";
            edit.ApplyChangesCommand.Execute(null);
            Assert.Equal("OLEDB;Provider=SQLOLEDB;Data Source=srv1;Initial Catalog=sales2;Integrated Security=SSPI", (string)pt.PivotCache().WorkbookConnection.OLEDBConnection.Connection);
            Assert.Equal("Sales", pt.PivotCache().WorkbookConnection.Name);
        }

        [Fact]
        public void X8_ConnectionManager_ReplaceServerApplyRefresh()
        {
            var (app, module, wb) = Open();
            var vm = new ExcelConnectionsViewModel(wb) { NewServer = "srv9" }; // database left empty: kept
            // ChangeConnectionCommand puts the server into each listed connection in that
            // provider's own keys, Data Source for SQLOLEDB and Server for SQLNCLI11;
            // ApplyChangesCommand writes them to the workbook.
            vm.ChangeConnectionCommand.Execute(null);
            vm.ApplyChangesCommand.Execute(null);
            Assert.Equal("OLEDB;Provider=SQLOLEDB;Data Source=srv9;Initial Catalog=sales;Integrated Security=SSPI", (string)wb.Connections["Sales DB"].OLEDBConnection.Connection);
            Assert.Equal("OLEDB;Provider=SQLNCLI11;Server=srv9;Database=parts;Trusted_Connection=yes", (string)wb.Connections["Parts"].OLEDBConnection.Connection);
            // The new database is staged but not applied here; RefreshAllCommand below writes it
            // before refreshing, as Database=archive on Parts shows.
            vm.NewDatabase = "archive";
            vm.ChangeConnectionCommand.Execute(null);
            // Index 1 is Parts; cloning it puts the copy at index 2 and selects it.
            vm.SelectedIndex = 1;
            vm.CloneCurrentCommand.Execute(null);
            Assert.Equal(2, vm.SelectedIndex);
            vm.CloneCurrentCommand.Execute(null); // the copy, not yet applied, copied again
            Assert.Equal("Parts (copy) (copy)", vm.ConnectionInfos[3].Name);
            // Refresh all applies the pending changes, turns the unapplied copies into workbook
            // connections with model-wrapped commands, and refreshes each connection once.
            vm.RefreshAllCommand.Execute(null);
            Assert.EndsWith("*/select * from parts", (string)wb.Connections["Parts (copy)"].OLEDBConnection.CommandText);
            Assert.Contains("Database=archive", (string)wb.Connections["Parts"].OLEDBConnection.Connection);
            foreach (Excel.WorkbookConnection c in wb.Connections) Assert.Equal(1, c.RefreshCount);
        }

        [Fact]
        public void X9_ColumnMappings_DefaultsApplyIndexer()
        {
            var (app, module, wb) = Open();
            var lo = (Excel.ListObject)Sheet(wb, "Data").ListObjects["Table_Parts"];
            var vm = new ListObjectMappingsViewModel(new ListObjectMappings(lo));
            // Defaults leave Price unmapped with an empty mapping, while PartName is mapped, as
            // the names that Apply writes show.
            vm.DefaultsCommand.Execute(null);
            Assert.Equal("", vm.Mappings["Price"].Mapping);
            // Apply writes two workbook names per mapped column: PartNameList_ holds the
            // structured reference to the column, and PartNameList points at that name.
            vm.ApplyCommand.Execute(null);
            Assert.Equal("=Table_Parts[PartName]", (string)wb.Names.Item("PartNameList_").RefersTo);
            Assert.Equal("=PartNameList_", (string)wb.Names.Item("PartNameList").RefersTo);
            vm.IndexerCommand.Execute(null);
            Assert.Equal(4, lo.Range.Row); // its three rows inserted above it once
            // The indexer's cells: SelectedPartName reads the list at PartsIndex, PartsIndex
            // starts at 1, and the drop-down named dd plus the table name fills from PartNameList.
            var data = Sheet(wb, "Data");
            Assert.Equal("=INDEX(PartNameList,PartsIndex)", data.get_Range("SelectedPartName").Formula);
            Assert.Equal(1, data.get_Range("PartsIndex").Value);
            Assert.Equal("PartNameList", data.Shapes.Item("ddTable_Parts").ControlFormat.ListFillRange);
        }

        [Fact]
        public void ColumnMappings_ReloadedAndChanged()
        {
            var (app, module, wb) = Open();
            var lo = (Excel.ListObject)Sheet(wb, "Data").ListObjects["Table_Parts"];
            // Apply stores the mappings where a new ListObjectMappings on the same table reads
            // them back, so the reload sees Names.
            var first = new ListObjectMappings(lo);
            first["PartName"].Mapping = "Names";
            first.Apply();
            var again = new ListObjectMappings(lo);
            Assert.Equal("Names", again["PartName"].Mapping);
            // Remapping removes the old name Names and adds PartList_ for the column.
            again["PartName"].Mapping = "PartList";
            again.Apply();
            Assert.False(wb.Names.tryGetName("Names", out _));
            Assert.Equal("=Table_Parts[PartName]", (string)wb.Names.Item("PartList_").RefersTo);

            (app, module, wb) = Open(Book.Replace("s:PartName", "s:Part Name")); // a header with a space: names take an underscore
            var spaced = new ListObjectMappings((Excel.ListObject)Sheet(wb, "Data").ListObjects["Table_Parts"]);
            // SetDefaults and CreateIndexer also work when called directly, without the view
            // model.
            spaced.SetDefaults();
            spaced.CreateIndexer();
            Assert.Equal("=INDEX(Part_NameList,PartsIndex)", Sheet(wb, "Data").get_Range("SelectedPart_Name").Formula);
        }

        /// <summary>
        /// Rows: SQLOLEDB with SSPI is trusted; a User ID alone is not; SQLNCLI11 with
        /// Trusted_Connection=no is not; SQLNCLI10 keys inside Extended Properties come out
        /// flattened and trusted; an ACE file gives its path as the server and no database; an ODBC
        /// string yields server and database but is not trusted and is rebuilt unchanged.
        /// </summary>
        [Theory]
        [InlineData("OLEDB;Provider=SQLOLEDB;Data Source=s;Initial Catalog=d;Integrated Security=SSPI", "s", "d", true, "OLEDB;Provider=SQLOLEDB;Data Source=s;Initial Catalog=d;Integrated Security=SSPI")]
        [InlineData("OLEDB;Provider=SQLOLEDB;Data Source=s;Initial Catalog=d;User ID=u", "s", "d", false, "OLEDB;Provider=SQLOLEDB;Data Source=s;Initial Catalog=d;User ID=u")]
        [InlineData("OLEDB;Provider=SQLNCLI11;Server=s;Database=d;Trusted_Connection=no;User ID=u", "s", "d", false, "OLEDB;Provider=SQLNCLI11;Server=s;Database=d;Trusted_Connection=no;User ID=u")]
        [InlineData("OLEDB;Provider=SQLNCLI10;Server=s;Extended Properties=\"Database=d;Trusted_Connection=yes\"", "s", "d", true, "OLEDB;Provider=SQLNCLI10;Server=s;Database=d;Trusted_Connection=yes")]
        [InlineData("OLEDB;Provider=Microsoft.ACE.OLEDB.12.0;Data Source=C:\\a.accdb", "C:\\a.accdb", "", false, "OLEDB;Provider=Microsoft.ACE.OLEDB.12.0;Data Source=C:\\a.accdb")]
        [InlineData("ODBC;Provider=SQLOLEDB;Data Source=s;Initial Catalog=d", "s", "d", false, "ODBC;Provider=SQLOLEDB;Data Source=s;Initial Catalog=d")]
        public void DataInfo_ParsesAndRebuildsPerProvider(string given, string server, string db, bool trusted, string rebuilt)
        {
            // Setting ConnectionString parses it into server, database and trusted flag, and
            // reading it back rebuilds the string from those parts.
            var di = new DataInfo { ConnectionString = given };
            Assert.Equal((server, db, trusted), (di.Server, di.Database, di.TrustedConnection));
            Assert.Equal(rebuilt, di.ConnectionString);
        }

        [Fact]
        public void CommandModel_PlainCommandsAndAnOpenBrace()
        {
            // The Parts command gets an unmatched opening brace.
            var (app, module, wb) = Open(Book.Replace("select * from parts", "select '{x' from parts"));
            var parts = new WorkbookConnectionInfo(wb.Connections["Parts"]);
            Assert.Equal("select '{x' from parts", parts.Command); // no model: the command is the model
            // Refresh wraps the plain command into the model comment, and the expansion drops the
            // lone brace, so '{x' becomes 'x'.
            parts.Refresh();
            Assert.Equal("/*<model>select '{x' from parts</model> */select 'x' from parts", (string)wb.Connections["Parts"].OLEDBConnection.CommandText);

            // A new ACE connection described from the workbook; its first Refresh creates it in
            // the workbook.
            var ace = new WorkbookConnectionInfo(wb) { Name = "Access", ConnectionString = "OLEDB;Provider=Microsoft.ACE.OLEDB.12.0;Data Source=a.accdb", Command = "select {Year}" };
            ace.Refresh(); // a new connection takes the model's command
            ace.Command = "select * from [{Year}]";
            ace.Refresh(); // ACE keeps the command as written
            Assert.Equal("select * from [{Year}]", (string)wb.Connections["Access"].OLEDBConnection.CommandText);
            // Both refreshes count, and the second leaves the brackets and braces unexpanded.
            Assert.Equal(2, wb.Connections["Access"].RefreshCount);
        }

        [Fact]
        public void SendToWord_NamesACellOnceAndCountsOn()
        {
            var (app, module, wb) = Open();
            var doc = Doc();
            var data = Sheet(wb, "Data");
            // A4 already holds LinkedRange9, so the next new name is LinkedRange10 rather than
            // LinkedRange1.
            data.Names.Add("LinkedRange9", data.get_Range("A4"));
            new SendToWord(data.get_Range("C2")) { TargetDocument = doc }.Send();
            new SendToWord(data.get_Range("C2")) { TargetDocument = doc }.Send(); // already named: the name is reused
            new SendToWord(data.get_Range("A4")) { TargetDocument = doc }.Send();
            // Split on single spaces, the collapsed code starts with an empty item before LINK,
            // then the class and the path, so index 4 is the linked name as long as the path has
            // no space.
            Assert.Equal(new[] { "Data!LinkedRange10", "Data!LinkedRange10", "Data!LinkedRange9" },
                doc.Fields.Cast<Word.Field>().Select(f => Code(f).Split(' ')[4]));
            // The third field shows A4's value, North.
            Assert.Equal("North", doc.Fields[3].Result.Text);

            app.Functions["PVTableRange1"] = a => new PivotMiner().PVTableRange1((Excel.Range)a[0]);
            Sheet(wb, "Pivot").get_Range("A5").Select();
            new SendToWord(app) { TargetDocument = doc, ExcelName = "PivotTop" }.Send(); // a name not yet defined is given to the anchor
            Assert.Equal("=PVTableRange1(PivotTop)", (string)Sheet(wb, "Pivot").Names.Item("Sales_TableRange1").RefersTo);
            Assert.Equal(60, Last(doc).Result.InlineShapes[1].Height);
        }
    }
}
