using System;
using System.IO;
using System.Linq;
using AddinExpress.MSO;
using AlteTor.Client.Office;
using Excel = Microsoft.Office.Interop.Excel;
using Word = Microsoft.Office.Interop.Word;
using Xunit;

namespace AlteTor.Tests
{
    // Word add-in jobs W1-W9 (JOBS.md) on a document of links to a stand-in Excel workbook. AddinModule.CurrentInstance
    // is static: these tests run in AddinTests' collection, one at a time with it.
    [Collection("Test collection for AlteTor.Tests.AddinTests")]
    public class WordJobsTests
    {
        const string Book = @"<workbook active=""Sheet1"">
  <name name=""Sales_Hdr"" refersTo=""=Sheet1!$A$1:$B$3""/><name name=""Sales"" refersTo=""=Sheet1!$A$2:$B$3""/>
  <name name=""Title"" refersTo=""=Sheet1!$D$1""/><name name=""Client"" refersTo=""=Sheet1!$D$2""/>
  <sheet name=""Sheet1"">
    <c a=""A1"" v=""s:Region""/><c a=""B1"" v=""s:Amount""/><c a=""A2"" v=""s:North""/><c a=""B2"" v=""n:10""/>
    <c a=""A3"" v=""s:South""/><c a=""B3"" v=""n:7""/><c a=""D1"" v=""s:Sales 2020""/><c a=""D2"" v=""s:Nobody""/>
  </sheet>
</workbook>";

        // BOOK stands for the workbook's path. Body: chapter, property, bookmark, three links, a plain 3x2 table, an empty paragraph
        const string Doc = @"<document>
  <property name=""Client"" type=""4"">Acme</property><property name=""Year"" type=""1"">2020</property>
  <body>Chapter <fb/> SEQ chapter <fs/>1<fe/><p Style=""Heading 1""/>Client: <fb/> DOCPROPERTY Client <fs/>Old<fe/><p/>Total <bookmark name=""Total""/>42<bookmarkEnd name=""Total""/><p/>
<fb/> LINK Excel.Sheet.12 ""BOOK"" ""Sheet1!Sales_Hdr"" \a \f 5 \h <fs/><table rows=""1"" cols=""2"" Style=""Grid""/>old<cell/>old<cell/><fe/><p/>
<fb/> LINK Excel.Sheet.12 ""BOOK"" ""Sheet1!Sales"" \a \f 4 \r \* MERGEFORMAT <fs/><table rows=""1"" cols=""1""/>old<cell/><fe/><p/>
<fb/> LINK Excel.Sheet.12 ""BOOK"" ""Sheet1!Title"" \a \t <fs/>old<fe/><p/>
<table rows=""3"" cols=""2""/>Region<cell Width=""200""/>Amount<cell Width=""100""/>North<cell Width=""150""/>10<cell Width=""150""/>South<cell Width=""90""/>7<cell Width=""100""/><p/></body>
  <header index=""1""><fb/> LINK Excel.Sheet.12 ""BOOK"" ""Sheet1!Title"" \a \t <fs/>old<fe/><p/></header>
</document>";

        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        readonly string book;
        readonly Excel.Application xl = new Excel.Application();
        Word.Application app = new Word.Application();

        public WordJobsTests()
        {
            File.WriteAllText(book = Path.Combine(dir, "Book.xml"), Book); // each test its own workbook: Word reads its LINK fields from it
        }

        Word.Document Open(string linked = null)
        {
            string doc = Path.Combine(dir, Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(doc, Doc.Replace("BOOK", linked ?? book));
            return app.Documents.Open(doc);
        }

        static Word.Field Field(Word.Document d, string code) => d.Fields.Cast<Word.Field>().First(f => f.Code.Text.Contains(code));
        static void Cursor(Word.Document d, int pos) => d.ActiveWindow.Selection.SetRange(pos, pos);
        static Word.Paragraph Last(Word.Document d) => d.Content.Paragraphs[d.Content.Paragraphs.Count];
        static Word.Table Plain(Word.Document d) => d.Tables[d.Tables.Count];

        [Fact]
        public void W1_UpdateFields_RefreshesBodyAndHeaderFields()
        {
            var d = Open();
            // no Excel runs (no running object table on Mono): the add-in starts one, opens the workbook, then quits it
            AddinHost.Click(AddinHost.Word(app), "adxWordUpdateLinks");
            var hdr = Field(d, "Sales_Hdr").Result;
            Assert.Equal("Region\aAmount\aNorth\a10\aSouth\a7\a", hdr.Text);
            Assert.Equal("Grid", hdr.Tables[1].get_Style().NameLocal);            // \f 5: the destination's table style stays
            Assert.Equal(-1, hdr.Tables[1].Rows[1].HeadingFormat);               // _Hdr: the first row repeats as heading
            Assert.Equal(-1, hdr.Tables[1].Rows[1].Range.ParagraphFormat.KeepWithNext);
            Assert.Equal(-1, hdr.Paragraphs[1].KeepWithNext);
            Assert.Equal(0, Field(d, "Sales\"").Result.Tables[1].Rows[1].HeadingFormat);
            Assert.Equal("Sales 2020", Field(d, "Title").Result.Text);
            Assert.Equal("Acme", Field(d, "DOCPROPERTY").Result.Text);           // not a link: a plain update
            Assert.Equal("Sales 2020\r", d.Sections[1].Headers[Word.WdHeaderFooterIndex.wdHeaderFooterPrimary].Range.Text);
        }

        [Fact]
        public void W2_DptUpdateLink_RefreshesTheFieldUnderTheCursor()
        {
            var d = Open();
            Cursor(d, Field(d, "Sales\"").Result.Start + 1);
            AddinHost.Click(AddinHost.Word(app), "btnDPTUpdateLink");
            Assert.True(app.ScreenUpdating);
            var f = Field(d, "Sales\"");
            Assert.Equal(" LINK Excel.Sheet.12 \"" + book + "\" \"Sheet1!Sales\" \\a \\f 4 \\r  ", f.Code.Text); // \f 4 with \r drops MERGEFORMAT
            Assert.Equal("North\a10\aSouth\a7\a", f.Result.Text);
            Assert.Equal("Old", Field(d, "DOCPROPERTY").Result.Text);                // only the field under the cursor
        }

        [Fact]
        public void W3_ManageLinks_MovesTheLinksToTheDocumentFolder()
        {
            var d = Open("/gone/Book.xml");
            var vm = new WordDocumentLinksViewModel(d);
            var link = vm.DocumentLinks[0];
            Assert.False(link.WorkbookFound);
            vm.ChangeToDocumentPathCommand.Execute(null);
            Assert.Equal(book, link.WorkbookFullName);
            Assert.True(link.WorkbookFound);
            vm.ApplyCommand.Execute(null);                                           // each workbook's fields take the new name
            Assert.All(d.Fields.Cast<Word.Field>().Where(f => f.Type == Word.WdFieldType.wdFieldLink), f => Assert.Equal(book, f.LinkFormat.SourceFullName));
            Assert.Equal("Sales 2020", Field(d, "Title").Result.Text);
            Assert.Equal("Region\aAmount\aNorth\a10\aSouth\a7\a", Field(d, "Sales_Hdr").Result.Text);

            // a document never saved has no folder: the links stay
            var unsaved = new WordDocumentLinksViewModel(app.Documents.Add(d.FullName));
            unsaved.ChangeToDocumentPathCommand.Execute(null);
            Assert.Equal("/gone/Book.xml", unsaved.DocumentLinks[0].WorkbookFullName);
        }

        [Fact]
        public void W4_DocumentProperties_ApplyAndApplyAndRefresh()
        {
            var d = Open();
            var vm = new DocPropertiesViewModel(d);
            Assert.Equal(new[] { "Client", "Year" }, vm.DocProperties.Select(p => p.Name));
            vm.DocProperties["Client"].Value = "Beta";
            vm.ApplyCommand.Execute(null);
            Assert.Equal("Beta", d.CustomDocumentProperties["Client"].Value);

            vm.DocProperties["Year"].Value = 2021;
            // Apply and Refresh writes the properties, pushes them to the linked workbook's names, saves it and updates the fields
            vm.ApplyAndRefreshCommand.Execute(null);
            Assert.Equal(2021, d.CustomDocumentProperties["Year"].Value);
            Assert.Equal("Beta", ((Excel.Worksheet)xl.Workbooks.Open(book).Worksheets["Sheet1"]).get_Range("D2").Value);
            Assert.Equal("Beta", Field(d, "DOCPROPERTY").Result.Text);
        }

        [Fact]
        public void W5_InsertMenu_InsertsEachFieldAtTheCursor()
        {
            var d = Open();
            var module = AddinHost.Word(app);
            var menu = AddinHost.Control<ADXRibbonMenu>(module, "mnuDocProps");
            menu.PerformCreate();
            var buttons = menu.Controls.OfType<ADXRibbonButton>().ToList();
            Assert.Equal(new[] { "Client", "Year", "Total", "seq Figure", "seq Table", "seq Chart", "seq Chapter.Figure", "seq Chapter.Table", "seq Chapter.Chart" },
                buttons.Select(b => b.Caption));
            menu.PerformCreate();
            Assert.Equal(12, menu.Controls.Count);                                   // opened again: built afresh

            int end = d.Content.End - 1;
            d.Range(end, end).Text = "XYZ";
            d.ActiveWindow.Selection.SetRange(end, end + 3);                         // selected text gives way to the property
            buttons[0].PerformClick();
            Cursor(d, d.Content.End - 1);
            foreach (var i in new[] { 2, 3, 3, 7 }) buttons[i].PerformClick();
            string last = Last(d).Range.Text;
            Assert.Equal("Acme42Figure 1: Figure 2: Table 1.1: \r", last);
            Assert.Equal(new[] { "DOCPROPERTY", "REF", "SEQ", "SEQ", "SEQ", "SEQ" },
                Last(d).Range.Fields.Cast<Word.Field>().Select(f => f.Code.Text.Trim().Split(' ')[0]));
        }

        [Fact]
        public void W6_FieldShadingCombo_SetsTheViewAndFollowsTheWindow()
        {
            var d = Open();
            var module = AddinHost.Word(app);
            var combo = AddinHost.Control<ADXRibbonComboBox>(module, "adxWordFieldShading");
            Assert.Equal("When Selected", combo.Text);
            combo.PerformChange("Always");
            Assert.Equal(Word.WdFieldShading.wdFieldShadingAlways, d.ActiveWindow.View.FieldShading);
            combo.PerformChange("Sometimes");                                        // not a choice: the view keeps its shading
            Assert.Equal(Word.WdFieldShading.wdFieldShadingAlways, d.ActiveWindow.View.FieldShading);

            var d2 = Open();
            d2.ActiveWindow.View.FieldShading = Word.WdFieldShading.wdFieldShadingNever;
            AddinHost.Control<ADXWordAppEvents>(module, "adxWordEvents").RaiseWindowActivate(d2, d2.ActiveWindow);
            Assert.Equal("Never", combo.Text);
            d.Activate();
            AddinHost.Control<ADXWordAppEvents>(module, "adxWordEvents").RaiseWindowActivate(d, d.ActiveWindow);
            Assert.Equal("Always", combo.Text);
        }

        [Fact]
        public void W7_LinkProperties_RewriteTheFieldFromTheViewModel()
        {
            var d = Open();
            Cursor(d, Field(d, "Title").Result.Start + 1);
            // the handler shows LinkFieldView, a WPF window: Mono cannot load it
            Assert.IsType<FileNotFoundException>(Record.Exception(() => AddinHost.Click(AddinHost.Word(app), "adxDPTWordLinkProps")));

            var vm = new LinkFieldViewModel(new WordLinkField(Field(d, "Title")));
            vm.LinkField.ExcelName = "Sales_Hdr";
            vm.LinkField.RenderFormat = WordLinkField.wordRenderFormat.wlfHTML;
            vm.LinkField.FormatSwitch = WordLinkField.wordFormatSwitch.wfsUseDestination;
            vm.UpdateCommand.Execute(null);
            var f = Field(d, "Sales_Hdr\v");
            Assert.Equal("LINK Excel.Sheet.12 " + book + " \vSheet1!Sales_Hdr\v \\a \\h \\f 2", f.Code.Text);
            Assert.Equal("Region\aAmount\aNorth\a10\aSouth\a7\a", f.Result.Text);
            Assert.Equal(0, f.Result.Tables[1].Rows[1].HeadingFormat);              // text became a table: a plain update
            vm.UpdateCommand.Execute(null);
            Assert.Equal(-1, Field(d, "Sales_Hdr\v").Result.Tables[1].Rows[1].HeadingFormat);
            Assert.False(d.ActiveWindow.View.ShowFieldCodes);
            Assert.True(app.ScreenUpdating);

            // a table link turned into a picture: the field is made afresh and shows a picture
            var pic = new WordLinkField(f) { RenderFormat = WordLinkField.wordRenderFormat.wlfPicture };
            pic.ApplyChanges();
            var g = Field(d, "Sales_Hdr\v");
            Assert.Equal(0, g.Result.Tables.Count);
            Assert.Equal(1, g.Result.InlineShapes.Count);
            Assert.EndsWith("\\a \\p ", g.Code.Text);
        }

        [Fact]
        public void W8_FixColumnWidths_GivesEachColumnTheHeaderWidth()
        {
            var d = Open();
            var module = AddinHost.Word(app);
            var t = Plain(d);
            Cursor(d, d.Content.Paragraphs[2].Range.Start);                                  // not in a table: nothing changes
            AddinHost.Click(module, "adxWordFixTableColumns");
            Assert.Equal(150f, t.Rows[2].Cells[1].Width);
            Cursor(d, t.Rows[3].Cells[2].Range.Start);
            AddinHost.Click(module, "adxWordFixTableColumns");
            Assert.Equal(new[] { 200f, 100f, 200f, 100f, 200f, 100f }, t.Rows.Cast<Word.Row>().SelectMany(r => r.Cells.Cast<Word.Cell>().Select(c => c.Width)));
            Assert.True(app.ScreenUpdating);
        }

        [Fact]
        public void W9_Panel_PlacesTheTableAtTopOrBottomInMarginOrPage()
        {
            var d = Open();
            var module = AddinHost.Word(app);
            var rows = Plain(d).Rows;
            Cursor(d, d.Content.Paragraphs[2].Range.Start);
            AddinHost.Click(module, "adxWordPanelTopM");                            // not in a table: nothing happens
            Assert.Equal(0, rows.WrapAroundText);
            Assert.True(app.ScreenUpdating);

            Cursor(d, rows[2].Range.Start);
            float cm = 72f / 2.54f;
            AddinHost.Click(module, "adxWordPanelTopM");
            Assert.Equal((-1, 0, 0, -999999f, Word.WdRelativeVerticalPosition.wdRelativeVerticalPositionMargin, -999994f, Word.WdRelativeHorizontalPosition.wdRelativeHorizontalPositionMargin, 0f, 0.5f * cm),
                (rows.WrapAroundText, rows.AllowOverlap, rows.AllowBreakAcrossPages, rows.VerticalPosition, rows.RelativeVerticalPosition, rows.HorizontalPosition, rows.RelativeHorizontalPosition, rows.DistanceTop, rows.DistanceBottom));
            Assert.Equal(0f, Plain(d).PreferredWidth);
            AddinHost.Click(module, "adxWordPanelBottomP");
            Assert.Equal((-999997f, cm, Word.WdRelativeHorizontalPosition.wdRelativeHorizontalPositionPage, 0.5f * cm, 0f),
                (rows.VerticalPosition, rows.HorizontalPosition, rows.RelativeHorizontalPosition, rows.DistanceTop, rows.DistanceBottom));
            Assert.Equal(595.3f - 2 * cm, Plain(d).PreferredWidth, 3);
            AddinHost.Click(module, "adxWordPanelTopP");
            Assert.Equal((-999999f, cm, cm), (rows.VerticalPosition, rows.HorizontalPosition, rows.DistanceLeft));
            AddinHost.Click(module, "adxWordPanelBottomM");
            Assert.Equal((-999997f, -999994f, 0f), (rows.VerticalPosition, rows.HorizontalPosition, Plain(d).PreferredWidth));
            AddinHost.Click(module, "adxWordPanelNone");
            Assert.Equal(0, rows.WrapAroundText);
        }

        static WordLinkField Load(string code)
        {
            var d = new Word.Application().Documents.Add();
            return new WordLinkField(d.Fields.Add(d.Content, Type.Missing, code));
        }

        [Fact]
        public void LinkCode_ParsingReadsClassSourceItemAndSwitches()
        {
            var w = Load(" LINK Excel.Sheet.12 \"C:\\\\My Books\\\\Book.xlsx\" \"Sheet1!Sales_Hdr\" \\a \\p \\h \\f 5 \\style Tight \\* MERGEFORMAT ");
            Assert.Equal(("Excel.Sheet.12", @"C:\My Books\Book.xlsx", "Sheet1", "Sales_Hdr", "Table"), (w.ObjectClass, w.SourceFile, w.Sheet, w.ExcelName, w.ExcelType));
            Assert.Equal((true, WordLinkField.wordRenderFormat.wlfHTML, WordLinkField.wordFormatSwitch.wfsUseDestinationIfExcel, "Tight", "MERGEFORMAT"),
                (w.Auto, w.RenderFormat, w.FormatSwitch, w.Style, w.MergeCharFormat));     // the last format switch wins
            Assert.Equal("Book.xlsx", w.SourceName);

            // a chart item carries the book and sheet before the chart's name; a sheet alone is a chart sheet, written back as read
            w = Load(" LINK Excel.Sheet.12 C:\\\\d\\\\Book.xlsx \"Sheet1![Book.xlsx]Sheet1 Chart 1\" \\p ");
            Assert.Equal(("Sheet1", "Chart 1", "Chart", WordLinkField.wordRenderFormat.wlfPicture, WordLinkField.wordFormatSwitch.wfsUnspecified, false),
                (w.Sheet, w.ExcelName, w.ExcelType, w.RenderFormat, w.FormatSwitch, w.Auto));
            w = Load(" LINK Excel.Sheet.12 C:\\\\d\\\\Book.xlsx Sheet2 \\a \\b ");
            Assert.Equal(("", "Sheet2", "Chart", WordLinkField.wordRenderFormat.wlfBitmap), (w.Sheet, w.ExcelName, w.ExcelType, w.RenderFormat));
            Assert.Equal("Excel.Sheet.12 C:\\\\d\\\\Book.xlsx \vSheet2", w.FieldCode());

            // another class: the third part is a bookmark, written back as the item
            w = Load(" LINK Word.Document.12 C:\\\\d\\\\Notes.docx Intro \\a \\t ");
            Assert.Equal(("Intro", "", "", "", WordLinkField.wordRenderFormat.wlfText), (w.LinkItem, w.Sheet, w.ExcelName, w.ExcelType, w.RenderFormat));
            Assert.Equal("Word.Document.12 C:\\\\d\\\\Notes.docx \vIntro", w.FieldCode());
        }

        [Fact]
        public void LinkCode_BuildingWritesSwitchesThatParseBack()
        {
            var w = new WordLinkField { ObjectClass = "Excel.Sheet.12", SourceFullName = @"C:\My Books\Book.xlsx", Sheet = "Sheet1", ExcelName = "Sales", Style = "Tight" };
            w.SetSwitches(true, WordLinkField.wordRenderFormat.wlfrtf, WordLinkField.wordFormatSwitch.wfsMaintainSourceIfExcel, true);
            Assert.Equal(" \\a \\r \\f 4 \\* MERGEFORMAT", w.Switches);
            string code = w.FieldCode();
            Assert.Equal("Excel.Sheet.12 \"C:\\\\My Books\\\\Book.xlsx\" \vSheet1!Sales\v \\a \\r \\f 4 \\* MERGEFORMAT\v\\style Tight", code);
            var back = Load("LINK " + code);
            Assert.Equal((@"C:\My Books\Book.xlsx", "Sheet1", "Sales", WordLinkField.wordRenderFormat.wlfrtf, WordLinkField.wordFormatSwitch.wfsMaintainSourceIfExcel, "MERGEFORMAT", "Tight"),
                (back.SourceFile, back.Sheet, back.ExcelName, back.RenderFormat, back.FormatSwitch, back.MergeCharFormat, back.Style));

            // text formats take only the merge switch, pictures nothing; \f comes only with HTML and RTF
            w.SetSwitches(false, WordLinkField.wordRenderFormat.wlfUnicode, WordLinkField.wordFormatSwitch.wfsUseDestination, true);
            Assert.Equal(" \\u  \\* MERGEFORMAT", w.Switches);
            w.SetSwitches(true, WordLinkField.wordRenderFormat.wlfPicture, WordLinkField.wordFormatSwitch.wfsUseDestination, true);
            Assert.Equal(" \\a \\p ", w.Switches);

            // a chart item is written as Sheet![file]Sheet Name and quoted for its spaces
            w.ExcelType = "Chart";
            w.ExcelName = "Chart 1";
            Assert.Contains("\"Sheet1![Book.xlsx]Sheet1 Chart 1\"", w.FieldCode(@"C:\d\Book.xlsx"));
            back = Load("LINK " + w.FieldCode(@"C:\d\Book.xlsx"));
            Assert.Equal(("Chart", "Chart 1", @"C:\d\Book.xlsx"), (back.ExcelType, back.ExcelName, back.SourceFile));
        }
    }
}
