using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using ADODB;
using AlteTor.Client.Office;
using AlteTor.Client.Office.Comms;
using AlteTor.Common;
using AlteTor.Comms;
using AlteTor.Comms.Email;
using Excel = Microsoft.Office.Interop.Excel;
using Outlook = Microsoft.Office.Interop.Outlook;
using Xunit;

namespace AlteTor.Tests
{
    public class LibraryTests
    {
        const string Invoice = @"<document><property name=""ID"" type=""4"">0</property><property name=""Client"" type=""4"">x</property><property name=""Amount"" type=""4"">0</property>
<body>Dear <fb/> DOCPROPERTY Client <fs/>x<fe/>, you owe <fb/> DOCPROPERTY Amount <fs/>0<fe/>.<p/></body></document>";

        const string Book = @"<workbook active=""Data"">
  <name name=""Client"" refersTo=""=Data!$F$1""/><name name=""Amount"" refersTo=""=Data!$F$2""/><name name=""ID"" refersTo=""=Data!$F$3""/>
  <sheet name=""Data"">
    <c a=""A1"" v=""s:ID""/><c a=""B1"" v=""s:Client""/><c a=""C1"" v=""s:Amount""/>
    <c a=""A2"" v=""n:7""/><c a=""B2"" v=""s:Ann""/><c a=""C2"" v=""n:10""/>
    <c a=""A3"" v=""n:8""/><c a=""B3"" v=""s:Bob""/><c a=""C3"" v=""n:2.5""/>
    <c a=""A4"" v=""n:9""/><c a=""B4"" v=""s:Cy""/><c a=""C4"" v=""n:4""/>
    <c a=""F1"" v=""s:Dee""/><c a=""F2"" v=""n:99""/><c a=""F3"" v=""s:N1""/>
    <list name=""Clients"" ref=""A1:C4""/>
  </sheet>
</workbook>";

        static Excel.Worksheet Sheet() => (Excel.Worksheet)new Excel.Application().Workbooks.Open(AddinHost.TempFile(Book)).Worksheets["Data"];

        static DocumentMaker Maker(out string outDir)
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "letters"));
            File.WriteAllText(Path.Combine(dir, "letters", "Invoice.xml"), Invoice);
            Directory.CreateDirectory(outDir = Path.Combine(dir, "out"));
            return new DocumentMaker { BaseTemplateDir = dir, TemplateName = "Invoice.xml", Outputfolder = outDir, IDField = "ID", NameSuffix = "-inv" };
        }

        static Dictionary<string, string> Made(string outDir) =>
            Directory.GetFiles(outDir).ToDictionary(Path.GetFileName, f => File.ReadAllText(f).Trim());

        static Recordset Clients()
        {
            var t = new DataTable();
            foreach (var c in new[] { "ID", "Client", "Amount", "Mail" }) t.Columns.Add(c);
            t.Rows.Add("1", "Ann", "10", "ann@example.com");
            t.Rows.Add("2", "Bob", "20", "bob@example.com");
            return new Recordset(t);
        }

        [Fact]
        public void DocumentMaker_MakesOneDocumentPerRecordOfARecordset()
        {
            var dm = Maker(out string outDir);
            dm.SetDataSource(Clients());
            dm.CreateDocuments();
            Assert.Equal(new Dictionary<string, string> { ["1-inv.pdf"] = "Dear Ann, you owe 10.", ["2-inv.pdf"] = "Dear Bob, you owe 20." }, Made(outDir));
        }

        [Fact]
        public void DocumentMaker_ReadsEveryRowOfAnExcelTable()
        {
            var dm = Maker(out string outDir);
            dm.SetDataSource(Sheet().ListObjects["Clients"]);
            dm.CreateDocuments();
            Assert.Equal(new[] { "7-inv.pdf", "8-inv.pdf", "9-inv.pdf" }, Made(outDir).Keys.OrderBy(k => k));
            Assert.Equal("Dear Bob, you owe " + 2.5 + ".", Made(outDir)["8-inv.pdf"]);
        }

        [Fact]
        public void DocumentMaker_MakesOneDocumentFromTheWorkbookNames()
        {
            var dm = Maker(out string outDir);
            dm.SetDataSource(Sheet().Parent.Names);
            dm.CreateDocuments();
            Assert.Equal(new Dictionary<string, string> { ["N1-inv.pdf"] = "Dear Dee, you owe 99." }, Made(outDir));
        }

        [Fact]
        public void ExcelRangeSource_ReadsColumnsByHeaderOnEachPass()
        {
            Excel.Range r = Sheet().ListObjects["Clients"].Range;
            var dm = new DocumentMaker();
            dm.SetDataSource(r);
            var ds = dm.Data;
            for (int pass = 0; pass < 2; pass++)
            {
                var rows = new List<string>();
                ds.Reset();
                while (ds.MoveNext()) rows.Add(ds.getValue("Client") + "/" + ds.getValue("amount") + "/" + ds.getValue(1));
                Assert.Equal(new[] { "Ann/10/7", "Bob/2.5/8", "Cy/4/9" }, rows);
            }
            Assert.Throws<System.Runtime.InteropServices.COMException>(() => ds.getValue("Nope"));
            Assert.Equal(("Ann", ""), (r.Worksheet.CellValue(2, 2), r.Worksheet.CellValue(9, 9))); // an empty cell reads as ""
        }

        [Fact]
        public void SmartDocument_GivesNullForATemplateItCannotFind()
        {
            Maker(out string outDir);
            var sd = new SmartDocument { BaseTemplateDir = Path.GetDirectoryName(outDir) };
            Assert.Null(sd.CreateDocument("Missing.xml", null));
            Assert.EndsWith(Path.Combine("letters", "Invoice.xml"), sd.FindTemplate("Invoice.xml"));
        }

        static OutlookManager Mailer(Outlook.Application ol)
        {
            var om = new OutlookManager();
            // Outlook is found through Windows activation, which Mono lacks: the test hands it in
            typeof(OutlookManager).GetField("Outlook", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(om, ol);
            return om;
        }

        static MessageMaker Mailing(IMessageRenderer renderer, out string dir)
        {
            dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "terms.pdf"), "terms");
            var template = new StandardMessageTemplate { To = "%Mail%", Subject = "Invoice %ID%", Body = "Dear %Client%, you owe %Amount%.", BaseFolder = dir, AttachmentMask = "*.pdf" };
            return new MessageMaker { Template = template, PrimaryRenderer = renderer, DataSource = DocumentDataSource.getDocumentDataSource(Clients()) };
        }

        [Fact]
        public void MessageMaker_ShowsAnOutlookMailPerRecord()
        {
            var ol = new Outlook.Application();
            Mailing(Mailer(ol), out string dir).MakeMessages();
            Assert.Equal(new[] { "ann@example.com|Invoice 1|Dear Ann, you owe 10.|terms.pdf", "bob@example.com|Invoice 2|Dear Bob, you owe 20.|terms.pdf" },
                ol.Displayed.Select(m => m.To + "|" + m.Subject + "|" + m.Body + "|" + string.Join(",", m.Attachments.Cast<Outlook.Attachment>().Select(a => a.DisplayName))));
            Assert.Equal(Path.Combine(dir, "terms.pdf"), ol.Displayed[0].Attachments[1].PathName);
        }

        // MessageViewer.Display shows StandardMessageView, a WPF window Mono cannot load: its view model (internal) is run here
        static object Viewer(IStandardMessage msg, List<string> closed)
        {
            var vm = Activator.CreateInstance(typeof(MessageViewer).Assembly.GetType("AlteTor.Client.StandardMessageViewModel"), msg);
            vm.GetType().GetProperty("CloseAction").SetValue(vm, (Action)(() => closed.Add("closed")));
            return vm;
        }

        static T Get<T>(object vm, string name) => (T)vm.GetType().GetProperty(name).GetValue(vm);

        [Fact]
        public void MessageViewer_OkHandsTheEditsBack()
        {
            var msg = new StandardMessage { To = "ann@example.com", Subject = "Hi", Body = "Text" };
            var closed = new List<string>();
            var vm = Viewer(msg, closed);
            var shown = Get<StandardMessage>(vm, "Message");
            Assert.Equal("Hi", shown.Subject);
            shown.Subject = "Hello";
            Get<ICommand>(vm, "ApplyChangesCommand").Execute(null);
            Assert.True(Get<bool>(vm, "OK"));
            Assert.Equal("Hello", msg.Subject);
            Assert.Equal(new[] { "closed" }, closed);
        }

        [Fact]
        public void MessageViewer_CancelLeavesTheMessage()
        {
            var msg = new StandardMessage { Subject = "Hi" };
            var closed = new List<string>();
            var vm = Viewer(msg, closed);
            Get<StandardMessage>(vm, "Message").Subject = "Hello";
            Get<ICommand>(vm, "CloseCommand").Execute(null);
            Assert.False(Get<bool>(vm, "OK"));
            Assert.Equal("Hi", msg.Subject);
            Assert.Single(closed);
        }

        const string Connected = @"<workbook active=""Data"">
  <connection name=""Sales Q"" description="""" type=""1"" connection=""OLEDB;Provider=SQLOLEDB;Data Source=srv;Initial Catalog=db"" command=""select * from Sales where Year = {Year|2019} and Region = '{Region|All}'"" commandType=""2""/>
  <connection name=""Stock"" description="""" type=""1"" connection=""OLEDB;Provider=SQLOLEDB;Data Source=srv;Initial Catalog=db"" command=""select * from Stock where Year = {Year}"" commandType=""2""/>
  <name name=""Year"" refersTo=""=Data!$A$1""/><name name=""Sales_Q.Year"" refersTo=""=Data!$A$2""/>
  <sheet name=""Data""><c a=""A1"" v=""n:2020""/><c a=""A2"" v=""n:2021""/></sheet>
</workbook>";

        static string Sql(Excel.WorkbookConnection wc) => ((string)wc.OLEDBConnection.CommandText).Split(new[] { "*/" }, StringSplitOptions.None).Last();

        [Fact]
        public void DPTExcel_RefreshAllRefreshesEveryConnectionWithItsNamedValues()
        {
            var app = new Excel.Application();
            Excel.Workbook wb = app.Workbooks.Open(AddinHost.TempFile(Connected));
            app.Calculation = Excel.XlCalculation.xlCalculationAutomatic;
            new DPTExcel().DPTRefreshAll(wb);
            Excel.WorkbookConnection sales = wb.Connections["Sales Q"], stock = wb.Connections["Stock"];
            Assert.Equal("select * from Sales where Year = 2021 and Region = 'All'", Sql(sales));
            Assert.Equal("select * from Stock where Year = 2020", Sql(stock));
            Assert.Equal(new[] { 1, 1 }, new[] { sales.RefreshCount, stock.RefreshCount });
            Assert.True(sales.OLEDBConnection.BackgroundQuery);
            Assert.Equal(Excel.XlCalculation.xlCalculationAutomatic, app.Calculation);
            Assert.Equal(false, app.StatusBar);
        }

        [Fact]
        public void DPTExcel_RefreshConnectionKeepsTheModelForTheNextRefresh()
        {
            Excel.Workbook wb = new Excel.Application().Workbooks.Open(AddinHost.TempFile(Connected));
            Excel.WorkbookConnection stock = wb.Connections["Stock"];
            new DPTExcel().DPTRefreshConnection(stock);
            ((Excel.Worksheet)wb.Worksheets["Data"]).Cells[1, 1].Value = 2022;
            new DPTExcel().DPTRefreshConnection(stock);
            Assert.Equal("select * from Stock where Year = 2022", Sql(stock));
            Assert.Equal(new[] { 0, 2 }, new[] { wb.Connections["Sales Q"].RefreshCount, stock.RefreshCount });
        }
    }
}
