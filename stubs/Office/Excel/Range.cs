/*
 * Stand-in for the Excel object model: Range (one or more rectangular areas of one worksheet, seen
 * as cells, rows or columns), the indexer objects that stand in for named indexed properties, and
 * the cell formats (Font, Interior, Borders) kept per cell in a small property bag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel
{
    internal struct Area
    {
        public int R1, C1, R2, C2;
        public Area(int r1, int c1, int r2, int c2) { R1 = Math.Min(r1, r2); C1 = Math.Min(c1, c2); R2 = Math.Max(r1, r2); C2 = Math.Max(c1, c2); }
        public int Rows => R2 - R1 + 1;
        public int Cols => C2 - C1 + 1;
        public bool Contains(int r, int c) => r >= R1 && r <= R2 && c >= C1 && c <= C2;
        public Area? Meet(Area b) => Math.Max(R1, b.R1) <= Math.Min(R2, b.R2) && Math.Max(C1, b.C1) <= Math.Min(C2, b.C2)
            ? new Area(Math.Max(R1, b.R1), Math.Max(C1, b.C1), Math.Min(R2, b.R2), Math.Min(C2, b.C2)) : (Area?)null;
        public string A1 => Cell(R1, C1) + (Rows == 1 && Cols == 1 ? "" : ":" + Cell(R2, C2));

        public static string Col(int c) { var s = ""; for (; c > 0; c = (c - 1) / 26) s = (char)('A' + (c - 1) % 26) + s; return s; }
        static string Cell(int r, int c) => "$" + Col(c) + "$" + r;

        static readonly Regex A1Rx = new Regex(@"^\$?([A-Za-z]{1,3})?\$?(\d+)?(?::\$?([A-Za-z]{1,3})?\$?(\d+)?)?$");
        static readonly Regex R1C1Rx = new Regex(@"^R(\d+)C(\d+)(?::R(\d+)C(\d+))?$", RegexOptions.IgnoreCase);

        // Plain A1 ("B2", "$A$1:$C$9", "A:A", "3:3") or R1C1 ("R1C1:R9C3") text; false for anything else.
        public static bool TryParse(string s, out Area a)
        {
            a = default(Area);
            var m = R1C1Rx.Match(s);
            if (m.Success)
            {
                int r = int.Parse(m.Groups[1].Value), c = int.Parse(m.Groups[2].Value);
                a = m.Groups[3].Success ? new Area(r, c, int.Parse(m.Groups[3].Value), int.Parse(m.Groups[4].Value)) : new Area(r, c, r, c);
                return true;
            }
            m = A1Rx.Match(s);
            if (!m.Success || s.Length == 0) return false;
            string c1 = m.Groups[1].Value, r1 = m.Groups[2].Value, c2 = m.Groups[3].Value, r2 = m.Groups[4].Value;
            bool two = s.Contains(":");
            if (!two) { if (c1 == "" || r1 == "") return false; c2 = c1; r2 = r1; }
            if ((c1 == "") != (c2 == "") || (r1 == "") != (r2 == "") || (c1 == "" && r1 == "")) return false;
            a = new Area(r1 == "" ? 1 : int.Parse(r1), c1 == "" ? 1 : ColNo(c1), r2 == "" ? Worksheet.MaxRows : int.Parse(r2), c2 == "" ? Worksheet.MaxCols : ColNo(c2));
            return true;
        }

        static int ColNo(string s) => s.ToUpperInvariant().Aggregate(0, (n, ch) => n * 26 + ch - 'A' + 1);
    }

    internal class Cell
    {
        public object Value;
        public string Formula;
        public readonly Dictionary<string, object> Fmt = new Dictionary<string, object>();
    }

    /// <summary>Stands in for a named indexed property (Range[...], Offset[...], Resize[...]).</summary>
    public sealed class RangeIndexer
    {
        readonly Func<object, object, Range> get;
        internal RangeIndexer(Func<object, object, Range> get) { this.get = get; }
        public Range this[object Arg1 = null, object Arg2 = null] => get(Arg1, Arg2);
    }

    public class Range : IEnumerable
    {
        internal readonly Worksheet Sheet;
        internal readonly List<Area> Parts;
        readonly int kind; // 0 cells, 1 rows, 2 columns: what Count, the indexer and foreach walk over

        internal Range(Worksheet ws, IEnumerable<Area> areas, int kind = 0) { Sheet = ws; Parts = areas.ToList(); this.kind = kind; }
        internal Range(Worksheet ws, int r1, int c1, int r2, int c2) : this(ws, new[] { new Area(r1, c1, r2, c2) }) { }
        Area A => Parts[0];

        public Application Application => Sheet.Application;
        public dynamic Parent => Sheet;
        public Worksheet Worksheet => Sheet;
        public int Row => A.R1;
        public int Column => A.C1;
        public Range Rows => new Range(Sheet, Parts, 1);
        public Range Columns => new Range(Sheet, Parts, 2);
        public Range Cells => new Range(Sheet, Parts, 0);
        public Range EntireRow => new Range(Sheet, Parts.Select(a => new Area(a.R1, 1, a.R2, Worksheet.MaxCols)), 1);
        public Range EntireColumn => new Range(Sheet, Parts.Select(a => new Area(1, a.C1, Worksheet.MaxRows, a.C2)), 2);
        public int Count => Parts.Sum(a => kind == 1 ? a.Rows : kind == 2 ? a.Cols : a.Rows * a.Cols);
        public Areas Areas => new Areas(this);
        internal string Address => string.Join(",", Parts.Select(a => a.A1));
        internal string ExternalAddress => Worksheet.Quote(Sheet.Name) + "!" + Address;
        internal IEnumerable<(int r, int c)> Positions => Parts.SelectMany(a => Enumerable.Range(a.R1, a.Rows).SelectMany(r => Enumerable.Range(a.C1, a.Cols).Select(c => (r, c))));
        internal bool Contains(int r, int c) => Parts.Any(a => a.Contains(r, c));

        public dynamic this[object RowIndex, object ColumnIndex = null] => At(RowIndex, ColumnIndex);

        Range At(object RowIndex, object ColumnIndex)
        {
            int i = Index(RowIndex);
            if (ColumnIndex != null && !(ColumnIndex is Missing))
                return new Range(Sheet, A.R1 + i - 1, A.C1 + Index(ColumnIndex) - 1, A.R1 + i - 1, A.C1 + Index(ColumnIndex) - 1);
            if (kind == 1) return new Range(Sheet, A.R1 + i - 1, A.C1, A.R1 + i - 1, A.C2);
            if (kind == 2) return new Range(Sheet, A.R1, A.C1 + i - 1, A.R2, A.C1 + i - 1);
            int r = A.R1 + (i - 1) / A.Cols, c = A.C1 + (i - 1) % A.Cols;
            return new Range(Sheet, r, c, r, c);
        }

        static int Index(object o) => Convert.ToInt32(o is Range r ? r.Value : o);
        static int Shift(object o) => o == null || o is Missing ? 0 : Convert.ToInt32(o);

        public RangeIndexer Offset => new RangeIndexer(get_Offset);
        /// <summary>
        /// No bounds check is made, so an offset past the sheet's edge gives row or column numbers
        /// below 1 in this stub, where Excel raises an error.
        /// </summary>
        public Range get_Offset(object RowOffset = null, object ColumnOffset = null) =>
            new Range(Sheet, Parts.Select(a => new Area(a.R1 + Shift(RowOffset), a.C1 + Shift(ColumnOffset), a.R2 + Shift(RowOffset), a.C2 + Shift(ColumnOffset))), kind);
        public RangeIndexer Resize => new RangeIndexer(get_Resize);
        public Range get_Resize(object RowSize = null, object ColumnSize = null) =>
            new Range(Sheet, A.R1, A.C1, A.R1 + (Shift(RowSize) > 0 ? Shift(RowSize) : A.Rows) - 1, A.C1 + (Shift(ColumnSize) > 0 ? Shift(ColumnSize) : A.Cols) - 1);

        public IEnumerator GetEnumerator()
        {
            foreach (var a in Parts)
                if (kind == 1) for (int r = a.R1; r <= a.R2; r++) yield return new Range(Sheet, r, a.C1, r, a.C2);
                else if (kind == 2) for (int c = a.C1; c <= a.C2; c++) yield return new Range(Sheet, a.R1, c, a.R2, c);
                else for (int r = a.R1; r <= a.R2; r++) for (int c = a.C1; c <= a.C2; c++) yield return new Range(Sheet, r, c, r, c);
        }

        // A single cell gives its value; several give a 1-based object[,] of the first area, as Excel does.
        public dynamic Value { get => Read(c => c?.Value); set => Write(value, false); }
        public dynamic Value2 { get => Read(c => c?.Value is DateTime d ? d.ToOADate() : c?.Value); set => Write(value, false); }
        /// <summary>
        /// A cell without a formula gives its displayed text from Show, with the number format
        /// applied, whereas Excel's Formula gives the constant as it was entered, unformatted.
        /// </summary>
        public dynamic Formula { get => Read(c => c?.Formula ?? Show(c)); set => Write(value, true); }
        public dynamic get_Value(object RangeValueDataType = null) => Value;
        public void set_Value(object RangeValueDataType, object value) => Value = value;
        public dynamic Text
        {
            get
            {
                // Only the first 10000 cells are compared in this stub, so a range whose later
                // cells differ can still return one text where Excel returns null.
                var texts = Positions.Take(10000).Select(p => Show(Sheet.CellAt(p.r, p.c, false))).Distinct().ToList();
                return texts.Count == 1 ? texts[0] : null;
            }
        }

        object Read(Func<Cell, object> f)
        {
            if (Parts.Count == 1 && A.Rows == 1 && A.Cols == 1) return f(Sheet.CellAt(A.R1, A.C1, false));
            var arr = (object[,])System.Array.CreateInstance(typeof(object), new[] { A.Rows, A.Cols }, new[] { 1, 1 });
            for (int r = 1; r <= A.Rows; r++)
                for (int c = 1; c <= A.Cols; c++) arr[r, c] = f(Sheet.CellAt(A.R1 + r - 1, A.C1 + c - 1, false));
            return arr;
        }

        void Write(object v, bool formula)
        {
            if (v is System.Array arr && arr.Rank == 2)
            {
                int lr = arr.GetLowerBound(0), lc = arr.GetLowerBound(1);
                for (int r = 0; r < Math.Min(A.Rows, arr.GetLength(0)); r++)
                    for (int c = 0; c < Math.Min(A.Cols, arr.GetLength(1)); c++) Put(A.R1 + r, A.C1 + c, arr.GetValue(lr + r, lc + c), formula);
            }
            else foreach (var p in Positions) Put(p.r, p.c, v, formula);
        }

        void Put(int r, int c, object v, bool formula)
        {
            var cell = Sheet.CellAt(r, c, true);
            // The formula is kept as text and the value is set to null, since this stub never
            // calculates; Excel evaluates the formula into Value.
            if (v is string s && s.StartsWith("=")) { cell.Formula = s; cell.Value = null; return; }
            cell.Formula = null;
            cell.Value = formula && v is string t && double.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : Normal(v);
        }

        internal static object Normal(object v) => v == null || v is Missing ? null
            : v is string || v is bool || v is DateTime || v is double ? v
            : v is IConvertible && !(v is char) ? Convert.ToDouble(v) : v is char ch ? ch.ToString() : v.ToString();

        internal static string Show(Cell c)
        {
            if (c?.Value == null) return "";
            string fmt = c.Fmt.TryGetValue("NumberFormat", out var f) ? f as string : null;
            // A number format other than General is handed to .NET custom formatting, whose codes
            // differ from Excel's ("m" means minutes in .NET, months in Excel), so the text shown
            // can differ from Excel's.
            if (c.Value is double d) return fmt == null || fmt == "General" ? d.ToString(CultureInfo.InvariantCulture) : d.ToString(fmt, CultureInfo.InvariantCulture);
            if (c.Value is DateTime dt) return dt.ToString(fmt == null || fmt == "General" ? "d" : fmt, CultureInfo.InvariantCulture);
            if (c.Value is bool b) return b ? "TRUE" : "FALSE";
            return c.Value.ToString();
        }

        // Format bags: reading looks at the first cell only, writing reaches every cell.
        internal IEnumerable<Dictionary<string, object>> Bags(bool write) => write
            ? Positions.Select(p => Sheet.CellAt(p.r, p.c, true).Fmt).ToList()
            : new[] { Sheet.CellAt(A.R1, A.C1, false)?.Fmt ?? new Dictionary<string, object>() };
        object Get(string key, object def) => Bags(false).First().TryGetValue(key, out var v) ? v : def;
        void Set(string key, object v) { foreach (var b in Bags(true)) b[key] = FormatView.Norm(v); }

        public Font Font => new Font(Bags, "Font.");
        public Interior Interior => new Interior(Bags, "Interior.");
        public Borders Borders => new Borders(Bags);
        public dynamic NumberFormat { get => Get("NumberFormat", "General"); set => Set("NumberFormat", value); }
        public dynamic HorizontalAlignment { get => Get("HAlign", (int)XlHAlign.xlHAlignGeneral); set => Set("HAlign", value); }
        public dynamic VerticalAlignment { get => Get("VAlign", (int)XlVAlign.xlVAlignBottom); set => Set("VAlign", value); }
        public dynamic WrapText { get => Get("WrapText", false); set => Set("WrapText", value); }
        public dynamic Style
        {
            get => Sheet.Workbook.Styles[Get("Style", "Normal")];
            set => Set("Style", value is Style st ? st.Name : (string)value);
        }

        // Geometry on Excel's default grid: columns 48 points wide, rows 15 points high.
        public dynamic Left => (A.C1 - 1) * Worksheet.ColWidth;
        public dynamic Top => (A.R1 - 1) * Worksheet.RowHeight;
        public dynamic Width => A.Cols * Worksheet.ColWidth;
        public dynamic Height => A.Rows * Worksheet.RowHeight;

        public dynamic Name => Sheet.Workbook.Names.Items.FirstOrDefault(n => n.Points(this));
        public ListObject ListObject => Sheet.ListObjects.Items.FirstOrDefault(l => l.Area.Contains(A.R1, A.C1));
        public PivotTable PivotTable => Sheet.Pivots.FirstOrDefault(p => p.TableRange2?.Contains(A.R1, A.C1) == true);

        public dynamic Select() { Application.Select(this); return true; }
        public dynamic Activate() => Select();
        public dynamic Clear() { foreach (var p in Positions.ToList()) Sheet.Cells_.Remove(Worksheet.Key(p.r, p.c)); return true; }
        public dynamic ClearContents() { foreach (var p in Positions) { var c = Sheet.CellAt(p.r, p.c, false); if (c != null) { c.Value = null; c.Formula = null; } } return true; }

        // Inserts whole rows (or whole columns for a Columns range) above (left of) the first area.
        public dynamic Insert(object Shift = null, object CopyOrigin = null)
        {
            // Shift and CopyOrigin are ignored and whole rows or columns are always inserted,
            // unlike Excel, where inserting a partial range shifts only the cells beside or below
            // it.
            if (kind == 2) Sheet.InsertAt(0, A.C1, A.Cols); else Sheet.InsertAt(A.R1, 0, A.Rows);
            return true;
        }

        internal bool Same(Range r) => r != null && r.Sheet == Sheet && r.Parts.Count == Parts.Count && r.Parts.Zip(Parts, (a, b) => a.Equals(b)).All(x => x);
    }

    public class Areas : IEnumerable
    {
        readonly Range r;
        internal Areas(Range r) { this.r = r; }
        public int Count => r.Parts.Count;
        [System.Runtime.CompilerServices.IndexerName("_Default")] public Range this[int Index] => new Range(r.Sheet, new[] { r.Parts[Index - 1] });
        public Range Item(int Index) => this[Index];
        public IEnumerator GetEnumerator() => r.Parts.Select(a => new Range(r.Sheet, new[] { a })).GetEnumerator();
    }

    /// <summary>A view on the format bags of some cells or of a chart element; reads the first, writes all.</summary>
    public abstract class FormatView
    {
        readonly Func<bool, IEnumerable<Dictionary<string, object>>> bags;
        readonly string prefix;
        internal FormatView(Func<bool, IEnumerable<Dictionary<string, object>>> bags, string prefix) { this.bags = bags; this.prefix = prefix; }
        internal static object Norm(object v) => v is Enum ? Convert.ToInt32(v) : v is System.Drawing.Color c ? System.Drawing.ColorTranslator.ToOle(c)
            : v is float || v is decimal ? Convert.ToDouble(v) : v;
        protected dynamic G(string key, object def) => bags(false).First().TryGetValue(prefix + key, out var v) ? v : def;
        protected void S(string key, object v) { foreach (var b in bags(true)) b[prefix + key] = Norm(v); }
    }

    public class Font : FormatView
    {
        internal Font(Func<bool, IEnumerable<Dictionary<string, object>>> bags, string prefix) : base(bags, prefix) { }
        public dynamic Name { get => G("Name", "Calibri"); set => S("Name", value); }
        public dynamic Size { get => G("Size", 11.0); set => S("Size", Convert.ToDouble(value)); }
        public dynamic Color { get => G("Color", 0); set => S("Color", value); }
        public dynamic ColorIndex { get => G("ColorIndex", (int)XlColorIndex.xlColorIndexAutomatic); set => S("ColorIndex", value); }
        public dynamic Bold { get => G("Bold", false); set => S("Bold", value); }
        public dynamic Italic { get => G("Italic", false); set => S("Italic", value); }
        public dynamic Underline { get => G("Underline", (int)XlUnderlineStyle.xlUnderlineStyleNone); set => S("Underline", value); }
        public dynamic Superscript { get => G("Superscript", false); set => S("Superscript", value); }
        public dynamic Subscript { get => G("Subscript", false); set => S("Subscript", value); }
        public dynamic OutlineFont { get => G("OutlineFont", false); set => S("OutlineFont", value); }
        public dynamic Shadow { get => G("Shadow", false); set => S("Shadow", value); }
        public dynamic Background { get => G("Background", (int)XlColorIndex.xlColorIndexAutomatic); set => S("Background", value); }
    }

    public class Interior : FormatView
    {
        internal Interior(Func<bool, IEnumerable<Dictionary<string, object>>> bags, string prefix) : base(bags, prefix) { }
        public dynamic Color { get => G("Color", 16777215); set => S("Color", value); }
        public dynamic ColorIndex { get => G("ColorIndex", (int)XlColorIndex.xlColorIndexNone); set => S("ColorIndex", value); }
        public dynamic Pattern { get => G("Pattern", (int)XlConstants.xlSolid); set => S("Pattern", value); }
    }

    public class Border : FormatView
    {
        internal Border(Func<bool, IEnumerable<Dictionary<string, object>>> bags, string prefix) : base(bags, prefix) { }
        public dynamic LineStyle { get => G("LineStyle", (int)XlLineStyle.xlLineStyleNone); set => S("LineStyle", value); }
        public dynamic Weight { get => G("Weight", (int)XlBorderWeight.xlThin); set => S("Weight", value); }
        public dynamic Color { get => G("Color", 0); set => S("Color", value); }
        public dynamic ColorIndex { get => G("ColorIndex", (int)XlColorIndex.xlColorIndexAutomatic); set => S("ColorIndex", value); }
    }

    public class Borders
    {
        readonly Func<bool, IEnumerable<Dictionary<string, object>>> bags;
        internal Borders(Func<bool, IEnumerable<Dictionary<string, object>>> bags) { this.bags = bags; }
        [System.Runtime.CompilerServices.IndexerName("_Default")] public Border this[XlBordersIndex Index] => new Border(bags, "Border" + (int)Index + ".");
        public Border Item(XlBordersIndex Index) => this[Index];
    }
}
