/*
 * Tests the add-in's worksheet-function classes against small workbooks held as XML strings in the
 * constants below, calling each function the way Excel would. Most tests open a book with Open,
 * which starts a new Excel application and returns one sheet. Pivot-based tests then take a cell
 * inside a pivot's TableRange1, and the function under test has to locate the pivot from that
 * cell. Functions that spill an array size their result from app.Caller, so Caller is set before
 * each such call. Comma runs a call under a decimal-comma culture to check that numbers are still
 * written with a point, and At turns a returned range into text that can be compared.
 */
using System.Linq;
using System.Xml;
using AllaRix;
using AlteTor.Client.Office;
using Excel = Microsoft.Office.Interop.Excel;
using Xunit;

namespace AlteTor.Tests
{
    // The worksheet-function modules called as Excel calls them: a module instance, values and
    // ranges of a workbook made here, Application.Caller set to the cell(s) holding the formula.
    public class FunctionTests
    {
        /// <summary>
        /// Column A has regions, with North twice. B has numbers and C has names, one with an
        /// apostrophe for SQL quoting. E1:E3 hold word templates ending in the plural form, and
        /// G1:H2 pair lower limits 0 and 100 with templates.
        /// </summary>
        const string ListBook = @"<workbook active=""S""><sheet name=""S"">
  <c a=""A1"" v=""s:North""/><c a=""B1"" v=""n:10""/><c a=""C1"" v=""s:Ann""/>
  <c a=""A2"" v=""s:South""/><c a=""B2"" v=""n:7""/><c a=""C2"" v=""s:Bob""/>
  <c a=""A3"" v=""s:North""/><c a=""B3"" v=""n:5""/><c a=""C3"" v=""s:Cy""/>
  <c a=""A4"" v=""s:East""/><c a=""B4"" v=""n:2""/><c a=""C4"" v=""s:O'Neil""/>
  <c a=""E1"" v=""s:no apples""/><c a=""E2"" v=""s:{0} apple""/><c a=""E3"" v=""s:{0} apples""/>
  <c a=""G1"" v=""n:0""/><c a=""H1"" v=""s:{0} small""/><c a=""G2"" v=""n:100""/><c a=""H2"" v=""s:{0} big""/>
</sheet></workbook>";

        // Ledger lines; the pivot has the accounts and periods as rows, debit/credit as columns.
        const string LedgerBook = @"<workbook active=""P""><sheet name=""D"">
  <c a=""A1"" v=""s:glCode""/><c a=""B1"" v=""s:glName""/><c a=""C1"" v=""s:FinYear""/><c a=""D1"" v=""s:Period""/><c a=""E1"" v=""s:DbCr""/><c a=""F1"" v=""s:Amount""/>
  <c a=""A2"" v=""n:4000""/><c a=""B2"" v=""s:Sales""/><c a=""C2"" v=""n:2012""/><c a=""D2"" v=""n:11""/><c a=""E2"" v=""s:Credit""/><c a=""F2"" v=""n:-100""/>
  <c a=""A3"" v=""n:4000""/><c a=""B3"" v=""s:Sales""/><c a=""C3"" v=""n:2012""/><c a=""D3"" v=""n:12""/><c a=""E3"" v=""s:Credit""/><c a=""F3"" v=""n:-200""/>
  <c a=""A4"" v=""n:4000""/><c a=""B4"" v=""s:Sales""/><c a=""C4"" v=""n:2013""/><c a=""D4"" v=""n:1""/><c a=""E4"" v=""s:Credit""/><c a=""F4"" v=""n:-300""/>
  <c a=""A5"" v=""n:4000""/><c a=""B5"" v=""s:Sales""/><c a=""C5"" v=""n:2013""/><c a=""D5"" v=""n:2""/><c a=""E5"" v=""s:Credit""/><c a=""F5"" v=""n:-400""/>
  <c a=""A6"" v=""n:4000""/><c a=""B6"" v=""s:Sales""/><c a=""C6"" v=""n:2013""/><c a=""D6"" v=""n:2""/><c a=""E6"" v=""s:Debit""/><c a=""F6"" v=""n:50""/>
  <c a=""A7"" v=""n:5000""/><c a=""B7"" v=""s:Rent""/><c a=""C7"" v=""n:2012""/><c a=""D7"" v=""n:12""/><c a=""E7"" v=""s:Debit""/><c a=""F7"" v=""n:80""/>
  <c a=""A8"" v=""n:5000""/><c a=""B8"" v=""s:Rent""/><c a=""C8"" v=""n:2013""/><c a=""D8"" v=""n:1""/><c a=""E8"" v=""s:Debit""/><c a=""F8"" v=""n:90""/>
  <c a=""H1"" v=""n:0""/><c a=""I1"" v=""n:0""/><c a=""H2"" v=""n:1000""/><c a=""I2"" v=""n:0.1""/><c a=""H3"" v=""n:3000""/><c a=""I3"" v=""n:0.3""/>
</sheet>
  <cache source=""D!$A$1:$F$8""/>
  <sheet name=""P""><pivot cache=""1"" dest=""A3"" Name=""Ledger"">
    <field source=""glCode"" orientation=""1"" position=""1""/><field source=""glName"" orientation=""1"" position=""2""/>
    <field source=""FinYear"" orientation=""1"" position=""3""/><field source=""Period"" orientation=""1"" position=""4""/>
    <field source=""DbCr"" orientation=""2"" position=""1""/><data source=""Amount"" Name=""Sum of Amount""/>
  </pivot></sheet></workbook>";

        // Sales by region (rows) and year (columns), a table and a picture beside it.
        const string SalesBook = @"<workbook active=""P""><sheet name=""D"">
  <c a=""A1"" v=""s:Region""/><c a=""B1"" v=""s:Year""/><c a=""C1"" v=""s:Amount""/>
  <c a=""A2"" v=""s:North""/><c a=""B2"" v=""n:2019""/><c a=""C2"" v=""n:10""/>
  <c a=""A3"" v=""s:South""/><c a=""B3"" v=""n:2019""/><c a=""C3"" v=""n:7""/>
  <c a=""A4"" v=""s:North""/><c a=""B4"" v=""n:2020""/><c a=""C4"" v=""n:5""/>
  <c a=""A5"" v=""s:East""/><c a=""B5"" v=""n:2020""/><c a=""C5"" v=""n:3""/>
  <c a=""A6"" v=""s:West""/><c a=""B6"" v=""n:2019""/><c a=""C6"" v=""n:1""/>
  <c a=""E1"" v=""s:North""/><c a=""E2"" v=""s:East""/>
  <list name=""Sales"" ref=""A1:C6""/>
  <shape name=""Picture 1"" file=""map.png"" left=""300"" top=""15"" width=""90"" height=""25""/>
</sheet>
  <cache source=""D!$A$1:$C$6""/>
  <sheet name=""P""><pivot cache=""1"" dest=""A3"" Name=""Sales"">
    <field source=""Region"" orientation=""1"" position=""1""/><field source=""Year"" orientation=""2"" position=""1""/>
    <data source=""Amount"" Name=""Sum of Amount""/>
  </pivot></sheet></workbook>";

        /// <summary>
        /// Applications by award type, year, gender and status, with a pivot at A1 whose row fields
        /// are award, year and gender and whose column field is status. G1:G2 list two award types
        /// for use as a range criterion.
        /// </summary>
        const string AppsBook = @"<workbook active=""P""><sheet name=""D"">
  <c a=""A1"" v=""s:AwardType""/><c a=""B1"" v=""s:Year""/><c a=""C1"" v=""s:Gender""/><c a=""D1"" v=""s:ApplicationStatus""/><c a=""E1"" v=""s:Number""/>
  <c a=""A2"" v=""s:PhD""/><c a=""B2"" v=""n:2020""/><c a=""C2"" v=""s:F""/><c a=""D2"" v=""s:Approved""/><c a=""E2"" v=""n:4""/>
  <c a=""A3"" v=""s:PhD""/><c a=""B3"" v=""n:2020""/><c a=""C3"" v=""s:M""/><c a=""D3"" v=""s:Pending""/><c a=""E3"" v=""n:2""/>
  <c a=""A4"" v=""s:PhD""/><c a=""B4"" v=""n:2020""/><c a=""C4"" v=""s:F""/><c a=""D4"" v=""s:Rejected""/><c a=""E4"" v=""n:3""/>
  <c a=""A5"" v=""s:MSc""/><c a=""B5"" v=""n:2020""/><c a=""C5"" v=""s:F""/><c a=""D5"" v=""s:Approved""/><c a=""E5"" v=""n:6""/>
  <c a=""A6"" v=""s:PhD""/><c a=""B6"" v=""n:2021""/><c a=""C6"" v=""s:F""/><c a=""D6"" v=""s:Approved""/><c a=""E6"" v=""n:1""/>
  <c a=""G1"" v=""s:PhD""/><c a=""G2"" v=""s:MSc""/>
</sheet>
  <cache source=""D!$A$1:$E$6""/>
  <sheet name=""P""><pivot cache=""1"" dest=""A1"" Name=""Apps"">
    <field source=""AwardType"" orientation=""1"" position=""1""/><field source=""Year"" orientation=""1"" position=""2""/>
    <field source=""Gender"" orientation=""1"" position=""3""/><field source=""ApplicationStatus"" orientation=""2"" position=""1""/>
    <data source=""Number"" Name=""Sum of Number""/>
  </pivot></sheet></workbook>";

        // Map inputs: country values, colours, a font sample, a fill/border sample, limits, places,
        // a table and a pivot by country and district.
        const string MapBook = @"<workbook active=""M""><sheet name=""M"">
  <c a=""A1"" v=""s:FR""/><c a=""B1"" v=""n:12""/><c a=""C1"" v=""s:#123456""/>
  <c a=""A2"" v=""s:DE""/><c a=""B2"" v=""n:0""/><c a=""C2"" Interior.Color=""i:255""/>
  <c a=""A3"" v=""s:IT""/><c a=""B3"" v=""n:7""/><c a=""C3""/>
  <c a=""E1"" v=""s:France"" Font.Name=""s:Arial"" Font.Size=""n:12"" Font.Color=""i:3368601"" Font.Bold=""b:True""/>
  <c a=""E2"" v=""n:40"" Interior.Color=""i:65280"" Border8.LineStyle=""i:1"" Border8.Weight=""i:-4138"" Border8.Color=""i:16711680""/>
  <c a=""F1"" v=""n:10""/><c a=""F2"" v=""n:20""/><c a=""G1"" Interior.Color=""i:255""/><c a=""G2"" Interior.Color=""i:13209""/>
  <c a=""H1"" v=""s:Paris""/><c a=""I1"" v=""s:FR""/><c a=""J1"" v=""n:3""/><c a=""H2"" v=""s:Lyon""/><c a=""I2"" v=""s:FR""/><c a=""J2"" v=""n:0""/>
  <c a=""A10"" v=""s:countryCode""/><c a=""B10"" v=""s:district""/><c a=""C10"" v=""s:Amount""/>
  <c a=""A11"" v=""s:FR""/><c a=""B11"" v=""s:N""/><c a=""C11"" v=""n:4""/>
  <c a=""A12"" v=""s:FR""/><c a=""B12"" v=""s:S""/><c a=""C12"" v=""n:6""/>
  <c a=""A13"" v=""s:DE""/><c a=""B13"" v=""s:N""/><c a=""C13"" v=""n:5""/>
  <list name=""ByCountry"" ref=""A10:C13""/>
</sheet>
  <cache source=""M!$A$10:$C$13""/>
  <sheet name=""P""><pivot cache=""1"" dest=""A3"" Name=""Map"">
    <field source=""countryCode"" orientation=""1"" position=""1""/><field source=""district"" orientation=""1"" position=""2""/>
    <data source=""Amount"" Name=""Sum of Amount""/>
  </pivot></sheet></workbook>";

        /// <summary>
        /// Starts a fresh Excel application on every call, opens the XML book through
        /// AddinHost.TempFile and returns the named sheet. The application comes back through app
        /// so a test can set Caller or reach other sheets.
        /// </summary>
        static Excel.Worksheet Open(string xml, string sheet, out Excel.Application app)
        {
            app = new Excel.Application();
            return (Excel.Worksheet)app.Workbooks.Open(AddinHost.TempFile(xml)).Worksheets[sheet];
        }

        /// <summary>
        /// Writes a range as first row, first column, row count, column count, so B2:C3 gives
        /// "2,2,2,2". Ranges from separate calls are compared by this text rather than as objects.
        /// </summary>
        static string At(Excel.Range r) => $"{r.Row},{r.Column},{r.Rows.Count},{r.Columns.Count}";

        // runs f as for a user whose culture writes numbers with a decimal comma
        static T Comma<T>(System.Func<T> f)
        {
            // Saved first so that the finally below puts the caller's culture back even when f
            // throws.
            var was = System.Threading.Thread.CurrentThread.CurrentCulture;
            // de-DE writes 2.5 as "2,5", so a function that formats with the current culture would
            // fail the point-based expectations.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try { return f(); } finally { System.Threading.Thread.CurrentThread.CurrentCulture = was; }
        }

        /// <summary>
        /// Opens the ledger book on pivot sheet P and returns its pivot; ws lets a test reach the
        /// application and the data sheet D.
        /// </summary>
        static Excel.PivotTable Ledger(out Excel.Worksheet ws)
        {
            ws = Open(LedgerBook, "P", out _);
            return ws.PivotTables("Ledger");
        }

        [Fact]
        public void F1_StringFunctions_QuoteJoinSqlWordsFormatName()
        {
            var ws = Open(ListBook, "S", out _);
            var f = new strX();
            // The text of the cell is wrapped in double quotes.
            Assert.Equal("\"North\"", f.strXqq(ws.get_Range("A1")));
            Assert.Equal("(x)", f.strXb("x"));
            Assert.Equal("[x]", f.strXquote("x", "["));
            Assert.Equal("North;South;North;East", f.strXJoin(ws.get_Range("A1:A4"), ";"));
            // Joins C wherever A equals the criterion: rows 1 and 3 match North, giving Ann and Cy
            // with a comma by default. The next line passes the criterion as a cell and the
            // separator explicitly.
            Assert.Equal("Ann,Cy", f.strXJoinIf(ws.get_Range("A1:A4"), "North", ws.get_Range("C1:C4")));
            Assert.Equal("Ann;Cy", f.strXJoinIf(ws.get_Range("A1:A4"), ws.get_Range("A3"), ws.get_Range("C1:C4"), ";"));
            // C1:C3 is one row shorter than the criteria range A1:A4, and this size mismatch
            // yields an empty string.
            Assert.Equal("", f.strXJoinIf(ws.get_Range("A1:A4"), "North", ws.get_Range("C1:C3")));
            // B4:C5 is read row by row: 2 stays bare, O'Neil is quoted with its apostrophe
            // doubled, and the empty B5 and C5 become NULL.
            Assert.Equal("2,'O''Neil',NULL,NULL", f.strXsql(ws.get_Range("B4:C5")));
            Assert.Equal("\"\"", f.strXqq(ws.get_Range("A9")));          // an empty cell
            Assert.Equal("", f.strXJoin(ws.get_Range("A9")));
            // Puts a fraction into the sheet for the decimal-comma check that follows.
            ws.get_Range("B9").Value = 2.5;
            Assert.Equal("2.5,NULL", Comma(() => f.strXsql(ws.get_Range("B9:C9"))));
            // 3 is within the limit 10, so it is spelt out and put into E3's template. 12 is above
            // the limit and stays in digits.
            Assert.Equal("three apples", f.strXToWords(3, ws.get_Range("E1:E3"), 10));
            Assert.Equal("12 apples", f.strXToWords(12, ws.get_Range("E1:E3"), 10));
            // The "c" mode capitalises the first letter of the result.
            Assert.Equal("One apple", f.strXToWords(1, ws.get_Range("E1:E3"), 10, "c"));
            // With a two-column range, column G holds lower limits: 150 reaches the 100 row, so
            // H2's template is used and the number stays in digits.
            Assert.Equal("150 big", f.strXToWords(150, ws.get_Range("G1:H2")));
            Assert.Equal("North-5", f.strXFormat("{0}-{1}", ws.get_Range("A1"), ws.get_Range("B3")));
            // The name is split into title, first, middle, surname and suffix in a 1x5 array. A
            // particle such as van stays with the surname, and a single word becomes the surname.
            Assert.Equal(new[,] { { "Dr", "John", "Paul", "van Dyke", "Jr" } }, f.strXParseName("Dr John Paul van Dyke Jr"));
            Assert.Equal(new[,] { { "", "", "", "Smith", "" } }, f.strXParseName("Smith"));
        }

        [Fact]
        public void F2_ArrayFunctions_FilterDistinctTrimPadIntersect()
        {
            var ws = Open(ListBook, "S", out var app);
            var f = new ArrayFunctions();
            // Keeps the rows of A1:C4 whose A value equals A3 (North), which are rows 1 and 3,
            // with numbers as doubles.
            object[,] north = f.RangeFilter(ws.get_Range("A1:A4"), ws.get_Range("A3"), ws.get_Range("A1:C4"));
            Assert.Equal(new object[,] { { "North", 10.0, "Ann" }, { "North", 5.0, "Cy" } }, north);

            // Distinct sizes its output to the five-row caller: the three distinct values in
            // first-seen order, then two empty strings.
            app.Caller = ws.get_Range("J1:J5");
            Assert.Equal(new object[,] { { "North" }, { "South" }, { "East" }, { "" }, { "" } }, f.Distinct(ws.get_Range("A1:A4")));
            // A one-row caller lays the values out across and drops those that do not fit, here
            // East.
            app.Caller = ws.get_Range("J1:K1");
            Assert.Equal(new object[,] { { "North", "South" } }, f.Distinct(ws.get_Range("A1:A4")));

            // Skips 1 row and 1 column of A1:C4, then takes 2 rows and 1 column, which is B2:B3,
            // returned as values.
            Assert.Equal(new object[,] { { 7.0 }, { 5.0 } }, f.RangeTrimA(ws.get_Range("A1:C4"), 1, 1, 2, 1));
            // Same offsets returning a range: from B2, 2 rows, and with no column count the
            // remaining 2 columns, so B2:C3.
            Assert.Equal("2,2,2,2", At(f.RangeTrim(ws.get_Range("A1:C4"), 1, 1, 2)));
            // Skipping 1 row of A2:C4 starts at row 3. Asking for 4 rows leaves only 2 before the
            // end, so the count is cut to 2.
            Assert.Equal("3,1,2,3", At(f.RangeTrim(ws.get_Range("A2:C4"), 1, 0, 4)));
            app.Caller = ws.get_Range("J1:L3");
            // The 2x2 source fills the 3x3 caller, and the extra row and column get empty strings.
            Assert.Equal(new object[,] { { "North", 10.0, "" }, { "South", 7.0, "" }, { "", "", "" } }, f.Pad(ws.get_Range("A1:B2")));
            // B3 lies in all three ranges, so the result is true; columns A and C share no cell.
            Assert.True(f.intersects(ws.get_Range("A1:B4"), ws.get_Range("B2:C9"), ws.get_Range("A3:D3")));
            Assert.False(f.intersects(ws.get_Range("A1:A2"), ws.get_Range("C1:C2")));
        }

        [Fact]
        public void F1_Caps_EveryMode()
        {
            var f = new strX();
            Assert.Equal("the cat", f.strXCaps("The CAT", "L"));
            Assert.Equal("THE CAT", f.strXCaps("The cat", "u"));
            // Title mode lowercases small words such as of, and and a, except at the start of the
            // text.
            Assert.Equal("Tale of Two Cities and a Dog", f.strXCaps("tale OF two cities AND A dog", "t"));
            // Sentence mode capitalises the first letter only.
            Assert.Equal("The cat sat", f.strXCaps("the cat sat", "c"));
            // An unrecognised mode returns the text unchanged.
            Assert.Equal("as is", f.strXCaps("as is", "x"));
            Assert.Equal("", f.strXCaps("", "u"));
        }

        [Fact]
        public void F1_NumberToWords_UnitsTensHundredsAndForms()
        {
            var f = new strX();
            Assert.Equal("zero", f.NumberToWords(0));
            Assert.Equal("thirteen", f.NumberToWords(13));
            // A negative number is prefixed with minus, and tens and units are joined by a hyphen.
            Assert.Equal("minus forty-five", f.NumberToWords(-45));
            Assert.Equal("one hundred", f.NumberToWords(100));
            // Each group gets "and" before its tens and units, as in two hundred and thirty-four.
            Assert.Equal("one million two hundred and thirty-four thousand five hundred and sixty-seven", f.NumberToWords(1234567));
            // When the hundreds are zero, "and" follows thousand directly.
            Assert.Equal("two thousand and five", f.NumberToWords(2005));
            // Zero with no zero wording gives "no" plus the plural, and c capitalises it.
            Assert.Equal("No items", f.strXToWordsX(0, "c", 0, "items"));
            // The fifth argument gives the singular form used for 1.
            Assert.Equal("one item", f.strXToWordsX(1, "l", 0, "items", "item"));
            // {n} marks where the number goes, and t capitalises each word.
            Assert.Equal("Twenty-One Dogs", f.strXToWordsX(21, "t", 0, "{n} dogs"));
            // 500 is above the limit 100, so it stays in digits.
            Assert.Equal("500 dogs", f.strXToWordsX(500, "l", 100, "{n} dogs"));
            // The sixth argument replaces the whole zero wording.
            Assert.Equal("none at all", f.strXToWordsX(0, "l", 0, "dogs", "dog", "none at all"));
        }

        [Fact]
        public void F3_PivotMiner_SumsItemsRangesOfPivotTableAndPicture()
        {
            var ws = Open(SalesBook, "P", out var app);
            // The source rows and the table Sales live on sheet D; the pivot is on P.
            var data = (Excel.Worksheet)app.ActiveWorkbook.Worksheets["D"];
            var pt = (Excel.PivotTable)ws.PivotTables("Sales");
            // Row 3, column 2 of the pivot's body range is inside the pivot; the functions locate
            // the pivot from this cell.
            var inPivot = pt.TableRange1.Cells[3, 2];
            var f = new PivotMiner();
            // North over both years gives 10 + 5 = 15. The next line shows the data field may be
            // named by its caption, and adds Year 2020 to leave 5.
            Assert.Equal(15.0, f.pvSum("Amount", inPivot, "Region", "North"));
            Assert.Equal(5.0, f.pvSum("Sum of Amount", inPivot, "Region", "North", "Year", 2020.0));
            // A1 on the data sheet is not in a pivot, so the sum is 0 rather than an error.
            Assert.Equal(0, f.pvSum("Amount", data.get_Range("A1")));

            // A six-row caller gets the four regions sorted, then two empty strings.
            app.Caller = ws.get_Range("H1:H6");
            Assert.Equal(new[,] { { "East" }, { "North" }, { "South" }, { "West" }, { "" }, { "" } }, f.pivotItems(inPivot, "Region"));
            app.Caller = ws.get_Range("H1:I1");
            // Year items come back as text, across the two caller columns.
            Assert.Equal(new[,] { { "2019", "2020" } }, f.pivotItems(inPivot, "Year"));
            // Outside a pivot, the result is the #N/A cell error value.
            Assert.Equal(AddinExpress.MSO.ADXxlCVError.xlErrNA, f.pivotItems(data.get_Range("A1"), "Region"));

            // Join defaults to | and skips empty cells; A7:A8 are empty, which leaves five values.
            Assert.Equal("North|South|North|East|West", f.Join(data.get_Range("A2:A8")));
            Assert.Equal("North, South", f.Join(data.get_Range("A2:A3"), ", "));
            // The returned body and full ranges match the pivot's own.
            Assert.Equal(At(pt.TableRange1), At(f.PVTableRange1(inPivot)));
            Assert.Equal(At(pt.TableRange2), At(f.PVTableRange2(inPivot)));
            // Z99 is in no pivot, so null comes back.
            Assert.Null(f.PVTableRange1(ws.get_Range("Z99")));
            // B3 lies in table Sales at A1:C6. The whole table is 6x3, and its data rows start at
            // row 2 and number 5.
            Assert.Equal("1,1,6,3", At(f.ListRange(data.get_Range("B3"))));
            Assert.Equal("2,1,5,3", At(f.ListRows(data.get_Range("B3"))));
            // A column named by header with true includes the header. Index 2.0 with false gives
            // only the body cells.
            Assert.Equal("1,3,6,1", At(f.ListColumnRange(data.get_Range("B3"), "Amount", true)));
            Assert.Equal("2,2,5,1", At(f.ListColumnRange(data.get_Range("B3"), 2.0, false)));
            // Gives the cells the picture covers on D: 2 rows by 3 columns from G2.
            Assert.Equal("2,7,2,3", At(f.PictureRange(data.get_Range("A1"))));
        }

        [Fact]
        public void F3_PvSum_CriteriaListsRangesTotalAndEmptyItems()
        {
            var ws = Open(SalesBook, "P", out _);
            var data = (Excel.Worksheet)ws.Application.ActiveWorkbook.Worksheets["D"];
            var pt = (Excel.PivotTable)ws.PivotTables("Sales");
            var f = new PivotMiner();
            // The pivot itself may be passed. | separates items: North 15 + South 7 = 22.
            Assert.Equal(22.0, f.pvSum("Amount", pt, "Region", "North|South"));
            // A range lists items: E1:E2 holds North and East, so 15 + 3 = 18.
            Assert.Equal(18.0, f.pvSum("Amount", pt, "Region", data.get_Range("E1:E2")));
            // An unknown item in a list adds nothing: North 2019 is 10 and South 2019 is 7, giving
            // 17.
            Assert.Equal(17.0, f.pvSum("Amount", pt, "Region", "North|South|Nowhere", "Year", "2019"));
            // Total, an empty item or an empty field name each leave the field unfiltered, giving
            // the grand total 10 + 7 + 5 + 3 + 1 = 26.
            Assert.Equal(26.0, f.pvSum("Amount", pt, "Region", "Total"));
            Assert.Equal(26.0, f.pvSum("Amount", pt, "Region", ""));
            Assert.Equal(26.0, f.pvSum("Amount", pt, "", "North"));
            Assert.Equal(26.0, f.pvSum("Amount", pt, "Product", "North"));   // a field the pivot lacks is no criterion
            // A single item the field lacks, or a data field the pivot lacks, sums to 0.
            Assert.Equal(0, f.pvSum("Amount", pt, "Region", "Nowhere"));
            Assert.Equal(0, f.pvSum("Cost", pt, "Region", "North"));
        }

        [Fact]
        public void F4_FinFunctions_MovementsFromTheLedgerPivotAndTax()
        {
            var pt = Ledger(out var ws);
            // A cell inside the ledger pivot, from which the functions find the pivot.
            var cell = pt.TableRange1.Cells[4, 5];
            var f = new FinFunctions();
            // Account 4000 in period 2 of 2013: credit -400 plus debit 50 gives -350. Here the
            // account field is named by c; the lines below also use code and glcode.
            Assert.Equal(-350.0, f.Mvt(cell, 2013, 2, "c", 4000.0));
            // The code given as text still matches, and true flips the sign to 350.
            Assert.Equal(350.0, f.Mvt(cell, 2013, 2, "code", "4000", true));
            // Year to date for 2013 up to period 2: -300 - 400 + 50 = -650.
            Assert.Equal(-650.0, f.YTD(cell, 2013, 2, "glcode", 4000.0));
            // Periods 11 to 12 of 2012, selecting by the account name Sales through a: -100 - 200
            // = -300.
            Assert.Equal(-300.0, f.MvtR(cell, 2012, 11, 12, "a", "Sales"));
            // cr keeps only credits in periods 1 to 2 of 2013: -300 - 400 = -700. Debit keeps the
            // single debit of 50, and an unrecognised side such as x counts both, giving -650.
            Assert.Equal(-700.0, f.CrDb(cell, "cr", 2013, 1, 2, "c", 4000.0));
            Assert.Equal(50.0, f.CrDb(cell, "Debit", 2013, 1, 2, "c", 4000.0));
            Assert.Equal(-650.0, f.CrDb(cell, "x", 2013, 1, 2, "c", 4000.0));
            // The last 3 periods ending 2013/2 reach back to 2012/12: -200 - 300 - 400 + 50 =
            // -850.
            Assert.Equal(-850.0, f.LastN(cell, 2013, 2, 3, "c", 4000.0));

            var d = (Excel.Worksheet)ws.Application.ActiveWorkbook.Worksheets["D"];
            // tax also takes the income as a cell.
            d.get_Range("K1").Value = 4000.0;
            // Bands H1:I3 are lower limits 0, 1000 and 3000 with rates 0, 0.1 and 0.3, applied at
            // the margin. For 4000, that is 2000 at 0.1 plus 1000 at 0.3, which gives 500.
            Assert.Equal(500.0, (double)f.tax(d.get_Range("K1"), d.get_Range("H1:I3")), 6);
        }

        [Fact]
        public void F4_LastN_AcrossYearBoundaries()
        {
            var cell = Ledger(out _).TableRange1.Cells[4, 5];
            var f = new FinFunctions();
            // Twelve periods back from 2013/2 start at 2012/3: -100 - 200 - 300 - 400 + 50 = -950.
            Assert.Equal(-950.0, f.LastN(cell, 2013, 2, 12, "c", 4000.0));
            // A count of 1 covers only the given period, 2012/12.
            Assert.Equal(-200.0, f.LastN(cell, 2012, 12, 1, "c", 4000.0));
            // Account 5000 over 2012/12 and 2013/1 gives 80 + 90 = 170, negated by true.
            Assert.Equal(-170.0, f.LastN(cell, 2013, 1, 2, "c", 5000.0, true));
            // Periods without data add nothing: of the twelve ending 2013/12, only 2013/1 holds
            // 90.
            Assert.Equal(90.0, f.LastN(cell, 2013, 12, 12, "c", 5000.0));
        }

        [Fact]
        public void F4_Tax_MarginalBands()
        {
            // Uses the ledger book's data sheet only for the band table in H1:I3.
            var d = (Excel.Worksheet)Ledger(out _).Application.ActiveWorkbook.Worksheets["D"];
            var f = new FinFunctions();
            var bands = d.get_Range("H1:I3");
            // Income up to 1000 falls in the zero band. 2000 pays 1000 at 0.1, which is 100. 3000
            // pays 2000 at 0.1, which is 200.
            Assert.Equal(0.0, (double)f.tax(500.0, bands), 6);
            Assert.Equal(0.0, (double)f.tax(1000.0, bands), 6);
            Assert.Equal(100.0, (double)f.tax(2000.0, bands), 6);
            Assert.Equal(200.0, (double)f.tax(3000.0, bands), 6);
            // A negative income throws.
            Assert.ThrowsAny<System.Exception>(() => f.tax(-5.0, bands));
        }

        [Fact]
        public void F5_ScholarFunctions_AppCountAndXml()
        {
            var ws = Open(AppsBook, "P", out _);
            var d = (Excel.Worksheet)ws.Application.ActiveWorkbook.Worksheets["D"];
            // A cell inside pivot Apps, from which appCount finds the pivot.
            var cell = ((Excel.PivotTable)ws.PivotTables("Apps")).TableRange1.Cells[3, 4];
            var f = new ScholarFunctions();
            // PhD, 2020, female over all statuses: 4 + 3 = 7.
            Assert.Equal(7.0, f.appCount(cell, "PhD", 2020.0, "F"));
            // null leaves gender open; Approved 4 plus Pending 2 gives 6.
            Assert.Equal(6.0, f.appCount(cell, "PhD", 2020.0, null, "Approved|Pending"));
            // G1:G2 gives PhD and MSc and | gives two years; approved women are then 4 + 6 + 1 =
            // 11.
            Assert.Equal(11.0, f.appCount(cell, d.get_Range("G1:G2"), "2020|2021", "F", "Approved"));
            // Total and an empty year leave both fields open: 4 + 2 + 3 + 6 + 1 = 16.
            Assert.Equal(16.0, f.appCount(cell, "Total", ""));
            // An award type the pivot lacks gives 0.
            Assert.Equal(0, f.appCount(cell, "BSc", 2020.0));
            // G3 is empty and produces no element.
            Assert.Equal("<awards><award>PhD</award><award>MSc</award></awards>", f.makexml(d.get_Range("G1:G3"), "awards", "award"));
            // A fourth argument puts each value into that attribute instead of the element text.
            Assert.Equal("<l><i v=\"PhD\"/><i v=\"MSc\"/></l>", f.makexml(d.get_Range("G1:G2"), "l", "i", "v"));
            d.get_Range("G9").Value = "R&D <\"x\">";
            // &, <, > and quotes in a value are escaped.
            Assert.Equal("<l><i>R&amp;D &lt;&quot;x&quot;&gt;</i></l>", f.makexml(d.get_Range("G9"), "l", "i"));
        }

        [Fact]
        public void F6_MapFunctions_DataColoursPlacesFromRangesListsAndPivots()
        {
            var ws = Open(MapBook, "M", out _);
            // The pivot Map sits on sheet P, reached through the workbook.
            var pt = (Excel.PivotTable)((Excel.Worksheet)ws.Application.ActiveWorkbook.Worksheets["P"]).PivotTables("Map");
            var f = new MapFunctions();
            // Each row gives a v element with the first column as c and the second as text.
            Assert.Equal("<Data><v c=\"FR\">12</v><v c=\"DE\">0</v><v c=\"IT\">7</v></Data>", f.mapData(ws.get_Range("A1:B3")));
            // A string in place of a range gives no values.
            Assert.Equal("<Data/>", f.mapData("A1:B3"));
            // The value comes from column 2, keyed by column 1; the final true drops zero values,
            // so DE is left out.
            Assert.Equal("<Data><v c=\"FR\">12</v><v c=\"IT\">7</v></Data>", f.mapVLookupData(ws.get_Range("A1:B3"), 2, 1, 0, 0, true));
            // Column 3 gives the colour: C1's text is used as is, C2 has no text so its fill is
            // given as a name, and the blank C3 is left out.
            Assert.Equal("<ColorMap><v c=\"FR\">#123456</v><v c=\"DE\">Red</v></ColorMap>", f.mapVlookupColor(ws.get_Range("A1:C3"), 3, 1));
            // The name comes from column 1, the country from 2 and the value from 3. Lyon's zero
            // with true yields an element without text.
            Assert.Equal("<Places><P n=\"Paris\"  c=\"FR\">3</P><P n=\"Lyon\"  c=\"FR\"/></Places>", f.placesVLookupData(ws.get_Range("H1:J2"), 1, 2, 0, 3, 0, true));
            // A cell inside table ByCountry selects the table; columns are named by header, and a
            // district column adds d.
            Assert.Equal("<Data><v c=\"FR\" d=\"N\">4</v><v c=\"FR\" d=\"S\">6</v><v c=\"DE\" d=\"N\">5</v></Data>",
                f.mapListData(ws.get_Range("B11"), "Amount", "countryCode", "district"));
            // With the country left empty and the district in the fifth place, each value is
            // tagged t instead.
            Assert.Equal("<Data><v t=\"N\">4</v><v t=\"S\">6</v><v t=\"N\">5</v></Data>", f.mapListData(ws.get_Range("B11"), "Amount", "", "", "district"));
            // From a pivot cell, values are summed per country in the pivot's order: DE 5, FR 4 +
            // 6 = 10.
            Assert.Equal("<Data><v c=\"DE\">5</v><v c=\"FR\">10</v></Data>", f.mapPivotData("Amount", pt.TableRange1.Cells[2, 1]));
            // true with both fields gives one element per country and district.
            Assert.Equal("<Data><v c=\"DE\" d=\"N\">5</v><v c=\"FR\" d=\"N\">4</v><v c=\"FR\" d=\"S\">6</v></Data>",
                f.mapPivotData("Amount", pt.TableRange1.Cells[2, 1], true, "countryCode", "district"));
            // An empty field list yields the single grand total.
            Assert.Equal("<Data><v>15</v></Data>", f.mapPivotData("Amount", pt.TableRange1.Cells[2, 1], false, ""));   // continent level
            // The empty piece in FR||DE is skipped, and the second argument becomes the Continent
            // attribute.
            Assert.Equal("<CountryFilter Continent=\"EU\"><Codes><C i=\"FR\" /><C i=\"DE\" /></Codes></CountryFilter>", f.CountryFilter("FR||DE", "EU"));
            // The empty A4 adds no code.
            Assert.Equal("<CountryFilter><Codes><C i=\"FR\" /><C i=\"DE\" /><C i=\"IT\" /></Codes></CountryFilter>", f.CountryFilter(ws.get_Range("A1:A4")));

            // fractions kept, written with a point; a number as text; & and < in a name
            ws.get_Range("K1").Value = "R&D <Lab>"; ws.get_Range("L1").Value = "FR"; ws.get_Range("M1").Value = 2.5; ws.get_Range("N1").Value = 42.0;
            // RefreshTable is needed for the pivot to show 0.4 in place of 5 after its source
            // changed.
            ws.get_Range("C13").Value = 0.4; pt.RefreshTable();
            // Under de-DE the fraction 2.5 is kept and written with a point.
            Assert.Equal("<Data><v c=\"FR\">2.5</v></Data>", Comma(() => f.mapVLookupData(ws.get_Range("L1:M1"), 2, 1)));
            Assert.Equal("<Data><v c=\"FR\">2.5</v></Data>", Comma(() => f.mapData(ws.get_Range("L1:M1"))));
            // The name's & and < are escaped, and N1's 42 is written as t because a fourth column
            // index is given.
            Assert.Equal("<Places><P n=\"R&amp;D &lt;Lab&gt;\"  c=\"FR\" t=\"42\">2.5</P></Places>", Comma(() => f.placesVLookupData(ws.get_Range("K1:N1"), 1, 2, 0, 3, 4)));
            // B13 selects the same table, and DE now carries 0.4.
            Assert.Equal("<Data><v c=\"FR\">4</v><v c=\"FR\">6</v><v c=\"DE\">0.4</v></Data>", Comma(() => f.mapListData(ws.get_Range("B13"), "Amount", "countryCode")));
            Assert.Equal("<Data><v c=\"DE\">0.4</v><v c=\"FR\">10</v></Data>", Comma(() => f.mapPivotData("Amount", pt.TableRange1.Cells[2, 1])));
        }

        [Fact]
        public void F6_MapDefinition_AssembledFromFormatsLayersAndTemplate()
        {
            var ws = Open(MapBook, "M", out _);
            var f = new MapFunctions();
            // E1's font gives name, size in points, colour as hex and bold as lowercase true.
            Assert.Equal("<Font Name=\"Arial\" Size=\"12pt\" Color=\"#996633\" Bold=\"true\" />", f.FontInfo(ws.get_Range("E1")));
            // E2's fill comes back as a colour name, with the cell's value 40 as Alpha.
            Assert.Equal("<Fill Color=\"Lime\" Alpha=\"40\"/>", f.FillInfo(ws.get_Range("E2")));
            Assert.Equal("<Fill Color=\"#FF0000\" Alpha=\"50\"/>", f.FillInfoValues("#FF0000", 50));
            // E2's border gives width and colour; E1 has no border, so the result is empty.
            Assert.Equal("<Border Width=\"1pt\" Color=\"Blue\"/>", f.BorderInfo(ws.get_Range("E2")));
            Assert.Equal("", f.BorderInfo(ws.get_Range("E1")));
            // Three buckets with Optimal distribution: colours come from the fills of G1:G2 and
            // limits from the values of F1:F2.
            string colors = f.Colors("Optimal", 3, "", ws.get_Range("G1:G2"), ws.get_Range("F1:F2"));
            Assert.Equal("<ColorRule Distribution=\"Optimal\"  buckets=\"3\"><Colors  c0=\"Red\" c1=\"#993300\" /><Limits  r0=\"10\" r1=\"20\" /></ColorRule>", colors);
            // Called with no arguments, Colors returns an empty string.
            Assert.Equal("", f.Colors());

            // A layer is assembled from the fragments the other functions return.
            string country = f.CountryLayer(true, 80, f.CountryFilter("FR|DE"), f.mapData(ws.get_Range("A1:B3")),
                f.LayerLabels("name", ws.get_Range("E1"), "", ws.get_Range("E1")), f.LayerDefaultShape(ws.get_Range("E2")), colors);
            // Each argument becomes one child of MapDefinition.
            string def = f.mapDefinition(f.MapBackground(ws.get_Range("E2")), f.MapProperties(true, false),
                country, f.DistrictLayer(false, 0), f.PlacesLayer(true, "", f.placesVLookupData(ws.get_Range("H1:J2"), 1, 2), "0", "3"),
                f.FrameLayer(f.CountryFilter("FR")), f.TileLayer(true, 30), f.BoundingBoxLayer(false), f.CountryHighlightLayer(true, 50, "", "", colors));
            var x = new XmlDocument();
            x.LoadXml(def);
            // The children appear in the order the arguments were passed.
            Assert.Equal("Background Properties CountryLayer DistrictLayer PlacesLayer FrameLayer TileLayer BoundingBoxLayer CountryHighlightLayer",
                string.Join(" ", x.DocumentElement.ChildNodes.Cast<XmlNode>().Select(n => n.Name)));
            // The second MapProperties argument, false, sets showColorScale.
            Assert.Equal("false", x.SelectSingleNode("/MapDefinition/Properties/@showColorScale").Value);
            Assert.Equal("12", x.SelectSingleNode("/MapDefinition/CountryLayer/Data/v[@c='FR']").InnerText);
            Assert.Equal("Arial", x.SelectSingleNode("/MapDefinition/CountryLayer/Labels/Font/@Name").Value);
            Assert.Equal("Blue", x.SelectSingleNode("/MapDefinition/CountryLayer/DefaultShape/Border/@Color").Value);
            Assert.Equal("3", x.SelectSingleNode("/MapDefinition/PlacesLayer/@Depth").Value);
            // colors was passed to both the country layer and the highlight layer.
            Assert.Equal(2, x.SelectNodes("//ColorRule").Count);

            // Replaces the country layer's Data with lookup output that drops zeros, so DE
            // vanishes and a single Data remains.
            string made = f.mapFromTemplate(def, f.mapVLookupData(ws.get_Range("A1:B3"), 2, 1, 0, 0, true));
            x.LoadXml(made);
            Assert.Equal(1, x.SelectNodes("/MapDefinition/CountryLayer/Data").Count);
            Assert.Null(x.SelectSingleNode("/MapDefinition/CountryLayer/Data/v[@c='DE']"));
            Assert.Equal("7", x.SelectSingleNode("/MapDefinition/CountryLayer/Data/v[@c='IT']").InnerText);
            // An empty country argument leaves that layer alone while the third argument sets
            // district data. The outer call passes <Data/> for the country layer, and the district
            // value is still present.
            x.LoadXml(f.mapFromTemplate(f.mapFromTemplate(made, "", "<Data><v d=\"N\">4</v></Data>"), "<Data/>"));
            Assert.Equal("4", x.SelectSingleNode("/MapDefinition/DistrictLayer/Data/v[@d='N']").InnerText);
        }
    }
}
