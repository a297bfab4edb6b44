/*
 * Stand-in for the Excel object model: workbooks, worksheets with their cells, defined names
 * (workbook and sheet level, resolving A1, R1C1, sheet-qualified, chained and table references,
 * and user-defined functions the host registers), styles and the colour palette.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
    public class Workbooks : IEnumerable
    {
        readonly Application app;
        internal readonly List<Workbook> Items = new List<Workbook>();
        internal Workbooks(Application app) { this.app = app; }
        public int Count => Items.Count;
        /// <summary>
        /// A workbook name that is not open makes First throw InvalidOperationException, and a bad
        /// number throws ArgumentOutOfRangeException, where Excel raises a COMException.
        /// </summary>
        public Workbook this[object Index] => Index is string s ? Items.First(w => string.Equals(w.Name, s, StringComparison.OrdinalIgnoreCase)) : Items[Convert.ToInt32(Index) - 1];
        public IEnumerator GetEnumerator() => Items.ToList().GetEnumerator();

        public Workbook Add(object Template = null)
        {
            // Template is ignored, and the name counts the open workbooks, so after Book2 is
            // closed the next Add reuses "Book2", where Excel keeps a running counter.
            var wb = new Workbook(app, "Book" + (Items.Count + 1));
            wb.Sheets.Add();
            Items.Add(wb);
            wb.Activate();
            return wb;
        }

        public Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null, object Format = null, object Password = null,
            object WriteResPassword = null, object IgnoreReadOnlyRecommended = null, object Origin = null, object Delimiter = null,
            object Editable = null, object Notify = null, object Converter = null, object AddToMru = null, object Local = null, object CorruptLoad = null)
        {
            // Every argument but Filename is ignored here, so passwords, read-only mode and link
            // updating have no effect, unlike Excel.
            string full = System.IO.Path.GetFullPath(Filename);
            var open = Items.FirstOrDefault(w => w.FullName == full);
            if (open != null) return open;
            var wb = new Workbook(app, System.IO.Path.GetFileName(full)) { FullName = full };
            WorkbookFile.Load(wb, full);
            Items.Add(wb);
            wb.Activate();
            app.OnOpen(wb);
            return wb;
        }
    }

    public class Workbook
    {
        internal Workbook(Application app, string name)
        {
            Application = app; Name = name;
            Sheets = new Sheets(this); Names = new Names(this, null); Connections = new Connections(this);
            Windows.Items.Add(new Window(this));
            CustomDocumentProperties = new DocumentProperties(this);
            Caches = new PivotCaches { Book = this };
        }

        public Application Application { get; }
        public dynamic Parent => Application;
        public string Name { get; internal set; }
        public string FullName { get; internal set; } = "";
        public string Path => FullName == "" ? "" : System.IO.Path.GetDirectoryName(FullName);
        public bool IsAddin { get; set; }
        public bool Saved { get; set; } = true;
        public Sheets Sheets { get; }
        public Sheets Worksheets => Sheets;
        public Names Names { get; }
        public Connections Connections { get; }
        public Windows Windows { get; } = new Windows();
        public Styles Styles { get; } = new Styles();
        public WorkbookColors Colors { get; } = new WorkbookColors();
        public dynamic CustomDocumentProperties { get; }
        public CustomXMLParts CustomXMLParts { get; } = new CustomXMLParts();
        internal Worksheet Active;
        public dynamic ActiveSheet => Active;
        internal readonly PivotCaches Caches;
        public PivotCaches PivotCaches() => Caches;

        public void Activate() => Application.Activated(this);
        /// <summary>
        /// A workbook that was never saved throws here, where Excel saves it under its default
        /// name.
        /// </summary>
        public void Save() { if (FullName == "") throw new InvalidOperationException("The workbook has never been saved"); WorkbookFile.Save(this, FullName); Saved = true; }

        public void SaveAs(object Filename = null, object FileFormat = null, object Password = null, object WriteResPassword = null,
            object ReadOnlyRecommended = null, object CreateBackup = null, object AccessMode = null, object ConflictResolution = null,
            object AddToMru = null, object TextCodepage = null, object TextVisualLayout = null, object Local = null)
        {
            // Only Filename is used; FileFormat, passwords and the other arguments are ignored,
            // unlike Excel.
            FullName = System.IO.Path.GetFullPath((string)Filename);
            Name = System.IO.Path.GetFileName(FullName);
            Save();
        }

        public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null)
        {
            // With SaveChanges omitted, an unsaved workbook is closed without saving, where Excel
            // would ask the user.
            if (SaveChanges is bool b && b) { if (Filename is string f) SaveAs(f); else Save(); }
            Application.Workbooks.Items.Remove(this);
            if (Application.ActiveWorkbook == this) Application.ActiveWorkbook = Application.Workbooks.Items.LastOrDefault();
        }

        // Resolves reference text (with or without "=") in the context of a sheet: A1/R1C1 addresses,
        // sheet-qualified ones, unions "a,b", names, table references and registered functions.
        internal Range Resolve(string text, Worksheet ctx, int depth = 0)
        {
            string s = text.Trim();
            if (s.StartsWith("=")) s = s.Substring(1).Trim();
            if (s.Length == 0 || depth > 20) return null;
            var parts = Split(s, ',');
            if (parts.Count > 1 && !s.Contains("("))
            {
                var rs = parts.Select(p => Resolve(p, ctx, depth + 1)).ToList();
                return rs.Any(r => r == null) ? null : new Range(rs[0].Sheet, rs.SelectMany(r => r.Parts));
            }
            var call = Regex.Match(s, @"^([A-Za-z_][\w.]*)\((.*)\)$", RegexOptions.Singleline);
            if (call.Success) return Call(call.Groups[1].Value, call.Groups[2].Value, ctx, depth) as Range;
            int bang = s.LastIndexOf('!');
            Worksheet ws = ctx;
            if (bang > 0)
            {
                string sheet = s.Substring(0, bang).Trim('\'').Replace("''", "'");
                if (sheet.StartsWith("[")) sheet = sheet.Substring(sheet.IndexOf(']') + 1);
                ws = Sheets.Items.FirstOrDefault(w => string.Equals(w.Name, sheet, StringComparison.OrdinalIgnoreCase));
                if (ws == null) return Names.Find(s.Substring(bang + 1), null)?.Resolve(depth + 1) as Range; // Book.xlsx!name
                s = s.Substring(bang + 1);
            }
            if (Area.TryParse(s, out var a)) return ws == null ? null : new Range(ws, new[] { a });
            var table = Regex.Match(s, @"^([\w.]+)(?:\[(.*)\])?$");
            if (table.Success)
            {
                var lo = Sheets.Items.SelectMany(w => w.ListObjects.Items).FirstOrDefault(l => string.Equals(l.Name, table.Groups[1].Value, StringComparison.OrdinalIgnoreCase));
                if (lo != null) return lo.Structured(table.Groups[2].Success ? table.Groups[2].Value : null);
            }
            return Names.Find(s, bang > 0 ? ws : ctx)?.Resolve(depth + 1) as Range;
        }

        // Calls a function the host registered on the Application, with arguments resolved to ranges or values.
        internal object Call(string fn, string args, Worksheet ctx, int depth)
        {
            if (!Application.Functions.TryGetValue(fn, out var f)) return null;
            var values = Split(args, ',').Select(a => a.Trim()).Select(a => a == "" ? null
                : a.StartsWith("\"") ? a.Trim('"') : double.TryParse(a, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d) ? d
                : (object)Resolve(a, ctx, depth + 1)).ToArray();
            return f(values);
        }

        static List<string> Split(string s, char sep)
        {
            var list = new List<string>();
            int level = 0, start = 0; bool quote = false;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '"' || c == '\'') quote = !quote;
                else if (!quote && (c == '(' || c == '[' || c == '{')) level++;
                else if (!quote && (c == ')' || c == ']' || c == '}')) level--;
                else if (!quote && level == 0 && c == sep) { list.Add(s.Substring(start, i - start)); start = i + 1; }
            }
            list.Add(s.Substring(start));
            return list;
        }
    }

    public class WorkbookColors
    {
        internal readonly Dictionary<int, int> Changed = new Dictionary<int, int>();
        public dynamic this[object Index]
        {
            // An index that was never set gives 0 here, where Excel returns the default palette
            // colour, and any index is accepted, where Excel allows only 1 to 56.
            get => Changed.TryGetValue(Convert.ToInt32(Index), out var c) ? c : 0;
            set => Changed[Convert.ToInt32(Index)] = Convert.ToInt32(FormatView.Norm(value));
        }
    }

    public class Sheets : IEnumerable
    {
        readonly Workbook wb;
        internal readonly List<Worksheet> Items = new List<Worksheet>();
        internal Sheets(Workbook wb) { this.wb = wb; }
        public int Count => Items.Count;
        [System.Runtime.CompilerServices.IndexerName("_Default")] public dynamic this[object Index] => Item(Index);
        public Worksheet Item(object Index) => Index is string s
            ? Items.FirstOrDefault(w => string.Equals(w.Name, s, StringComparison.OrdinalIgnoreCase)) ?? throw new COMExceptionStub("No sheet named " + s)
            : Items[Convert.ToInt32(Index) - 1];
        public IEnumerator GetEnumerator() => Items.ToList().GetEnumerator();

        public Worksheet Add(object Before = null, object After = null, object Count = null, object Type = null)
        {
            // Before, After, Count and Type are ignored, so this stub always appends a single
            // sheet after the last one, where Excel by default inserts it before the active sheet.
            int n = Items.Count + 1;
            while (Items.Any(w => w.Name == "Sheet" + n)) n++;
            var ws = new Worksheet(wb, "Sheet" + n);
            Items.Add(ws);
            wb.Active = ws;
            return ws;
        }
    }

    public class COMExceptionStub : System.Runtime.InteropServices.COMException
    {
        public COMExceptionStub(string message) : base(message, unchecked((int)0x800A03EC)) { }
    }

    public class Worksheet
    {
        internal const int MaxRows = 1048576, MaxCols = 16384;
        internal const double ColWidth = 48, RowHeight = 15;
        internal static long Key(int r, int c) => (long)r * 20000 + c;
        internal static string Quote(string name) => Regex.IsMatch(name, @"^[A-Za-z_]\w*$") ? name : "'" + name.Replace("'", "''") + "'";

        internal readonly Dictionary<long, Cell> Cells_ = new Dictionary<long, Cell>();
        internal readonly List<PivotTable> Pivots = new List<PivotTable>();
        internal Worksheet(Workbook wb, string name)
        {
            Workbook = wb; Name = name;
            Names = new Names(wb, this); ListObjects = new ListObjects(this); Shapes = new Shapes(this); Charts = new ChartObjects(this);
        }

        internal Workbook Workbook { get; }
        internal ChartObjects Charts { get; }
        public Application Application => Workbook.Application;
        public dynamic Parent => Workbook;
        /// <summary>
        /// Any text is accepted here, where Excel rejects duplicate names, names longer than 31
        /// characters and characters such as / \ ? * [ ].
        /// </summary>
        public string Name { get; set; }
        public int Index => Workbook.Sheets.Items.IndexOf(this) + 1;
        public bool Visible { get; set; } = true;
        public Names Names { get; }
        public ListObjects ListObjects { get; }
        public Shapes Shapes { get; }
        public Range Cells => new Range(this, 1, 1, MaxRows, MaxCols);
        public Range Rows => Cells.Rows;
        public Range Columns => Cells.Columns;
        public RangeIndexer Range => new RangeIndexer(get_Range);

        /// <summary>Cell1 is reference text or a name (Cell2 unused), or two Ranges spanning a block.</summary>
        public Range get_Range(object Cell1, object Cell2 = null)
        {
            if (Cell1 is Range a)
            {
                var b = Cell2 as Range ?? a;
                return new Range(this, Math.Min(a.Row, b.Row), Math.Min(a.Column, b.Column),
                    Math.Max(a.Row + a.Rows.Count - 1, b.Row + b.Rows.Count - 1), Math.Max(a.Column + a.Columns.Count - 1, b.Column + b.Columns.Count - 1));
            }
            var r = Workbook.Resolve(Convert.ToString(Cell1), this) ?? throw new COMExceptionStub("Method 'Range' of object '_Worksheet' failed: " + Cell1);
            return Cell2 == null || Cell2 is System.Reflection.Missing ? r : get_Range(r, get_Range(Cell2));
        }

        public dynamic PivotTables(object Index = null) => Index == null || Index is System.Reflection.Missing ? new PivotTables(this)
            : (object)(Index is string s ? Pivots.FirstOrDefault(p => p.Name == s) ?? throw new COMExceptionStub("No pivot table " + s) : Pivots[Convert.ToInt32(Index) - 1]);
        public dynamic ChartObjects(object Index = null) => Index == null || Index is System.Reflection.Missing ? Charts : (object)Charts.Item(Index);
        public dynamic Pictures(object Index = null) => Index == null || Index is System.Reflection.Missing ? new Pictures(this) : (object)new Pictures(this).Item(Index);

        public void Activate() { Workbook.Activate(); Workbook.Active = this; }
        public void Select(object Replace = null) => Activate();

        internal Cell CellAt(int r, int c, bool create)
        {
            if (Cells_.TryGetValue(Key(r, c), out var cell) || !create) return cell;
            return Cells_[Key(r, c)] = new Cell();
        }

        // Shifts cells, tables, pivot tables and shapes at or after row (or column) by n.
        internal void InsertAt(int row, int col, int n)
        {
            var moved = Cells_.Select(kv => (r: (int)(kv.Key / 20000), c: (int)(kv.Key % 20000), cell: kv.Value)).ToList();
            Cells_.Clear();
            foreach (var m in moved)
                Cells_[Key(row > 0 && m.r >= row ? m.r + n : m.r, col > 0 && m.c >= col ? m.c + n : m.c)] = m.cell;
            foreach (var ws in Workbook.Sheets.Items)
                foreach (var c in ws.Cells_.Values.Where(c => c.Formula != null)) c.Formula = Shift(c.Formula, ws, row, col, n);
            foreach (var nm in Workbook.Names.Items) nm.RefersTo = Shift((string)nm.RefersTo, nm.Sheet, row, col, n);
            foreach (var pc in Workbook.Caches.Items.Where(p => p.SourceData is string)) pc.SourceData = Shift((string)pc.SourceData, null, row, col, n);
            foreach (var s in Workbook.Sheets.Items.SelectMany(w => w.Charts.Items).SelectMany(c => c.Chart.Series))
            { s.XRef = Shift(s.XRef, null, row, col, n); s.VRef = Shift(s.VRef, null, row, col, n); s.NameRef = Shift(s.NameRef, null, row, col, n); }
            foreach (var lo in ListObjects.Items) lo.Area = Move(lo.Area, row, col, n);
            foreach (var pv in Pivots) pv.Dest = Move(pv.Dest, row, col, n);
            // Shapes move by a fixed 15 points per row and 48 per column, whatever the real row
            // heights and column widths are.
            foreach (var s in Shapes.Items) { if (row > 0 && s.TopLeftCell.Row >= row) s.Top += n * RowHeight; if (col > 0 && s.TopLeftCell.Column >= col) s.Left += n * ColWidth; }
        }

        /// <summary>
        /// Only A1 cell references match, so whole-row or whole-column references such as A:A or
        /// 1:1 and R1C1 text are not shifted, unlike Excel.
        /// </summary>
        static readonly Regex RefRx = new Regex(@"(?<![\w.$'])(?:(?<s>'(?:[^']|'')+'|[A-Za-z_][\w.]*)!)?(?<c1>\$?[A-Z]{1,3})(?<r1>\$?\d+)(?::(?<c2>\$?[A-Z]{1,3})(?<r2>\$?\d+))?(?![\w(!])");

        // Moves the A1 references to this sheet in a formula, as Excel does when rows or columns are inserted.
        string Shift(string text, Worksheet ctx, int row, int col, int n) => text == null ? null : RefRx.Replace(text, m =>
        {
            var sheet = m.Groups["s"].Success ? m.Groups["s"].Value.Trim('\'').Replace("''", "'") : ctx?.Name;
            if (!string.Equals(sheet, Name, StringComparison.OrdinalIgnoreCase)) return m.Value;
            string R(Group g) { var d = g.Value.StartsWith("$") ? "$" : ""; int v = int.Parse(g.Value.TrimStart('$')); return d + (row > 0 && v >= row ? v + n : v); }
            string C(Group g) { var d = g.Value.StartsWith("$") ? "$" : ""; Area.TryParse(g.Value.TrimStart('$') + "1", out var a); return d + Area.Col(col > 0 && a.C1 >= col ? a.C1 + n : a.C1); }
            return (m.Groups["s"].Success ? m.Groups["s"].Value + "!" : "") + C(m.Groups["c1"]) + R(m.Groups["r1"]) + (m.Groups["c2"].Success ? ":" + C(m.Groups["c2"]) + R(m.Groups["r2"]) : "");
        });

        static Area Move(Area a, int row, int col, int n) => new Area(row > 0 && a.R1 >= row ? a.R1 + n : a.R1, col > 0 && a.C1 >= col ? a.C1 + n : a.C1,
            row > 0 && a.R1 >= row ? a.R2 + n : a.R2, col > 0 && a.C1 >= col ? a.C2 + n : a.C2);
    }

    /// <summary>A defined name. Sheet-level names are called "Sheet1!name", as in Excel.</summary>
    public class Name : NamedItem
    {
        internal Workbook Book;
        internal Worksheet Sheet;
        internal Name(Workbook wb, Worksheet ws, string local, string refersTo) { Book = wb; Sheet = ws; Local = local; RefersTo = refersTo; }

        internal override string FullName => Sheet == null ? Local : Worksheet.Quote(Sheet.Name) + "!" + Local;
        public dynamic RefersTo { get; set; }
        public string Value => RefersTo;
        public bool Visible { get; set; } = true;
        public dynamic Parent => (object)Sheet ?? Book;
        public Range RefersToRange => Resolve(0) as Range ?? throw new COMExceptionStub("The name " + Name + " does not refer to a range");
        internal object Resolve(int depth) => Book.Resolve((string)RefersTo, Sheet ?? Book.Active, depth);
        public void Delete() => Book.Names.Items.Remove(this);
        internal bool Points(Range r) { try { return r.Same(Resolve(0) as Range); } catch { return false; } }
    }

    /// <summary>A workbook's names (all of them), or one sheet's own names when Sheet is set.</summary>
    public class Names : IEnumerable
    {
        readonly Workbook wb;
        readonly Worksheet sheet;
        internal Names(Workbook wb, Worksheet sheet) { this.wb = wb; this.sheet = sheet; }
        internal List<Name> Items => sheet == null ? all : all.Where(n => n.Sheet == sheet).ToList();
        List<Name> all => wb.Names.store;
        readonly List<Name> store = new List<Name>();

        public int Count => Items.Count;
        public IEnumerator GetEnumerator() => Items.GetEnumerator();

        // Local names of the context sheet win over workbook names, as in Excel.
        internal Name Find(string name, Worksheet ctx)
        {
            int i = name.LastIndexOf('!');
            if (i >= 0) return Items.FirstOrDefault(n => string.Equals(n.Name, name, StringComparison.OrdinalIgnoreCase)
                || (n.Sheet != null && string.Equals(n.Local, name.Substring(i + 1), StringComparison.OrdinalIgnoreCase) && string.Equals(n.Sheet.Name, name.Substring(0, i).Trim('\''), StringComparison.OrdinalIgnoreCase)));
            var matches = all.Where(n => string.Equals(n.Local, name, StringComparison.OrdinalIgnoreCase)).ToList();
            return matches.FirstOrDefault(n => n.Sheet != null && n.Sheet == (sheet ?? ctx)) ?? (sheet == null ? matches.FirstOrDefault(n => n.Sheet == null) : null);
        }

        public Name Item(object Index = null, object IndexLocal = null, object RefersTo = null)
        {
            if (Index is string s) return Find(s, null) ?? throw new COMExceptionStub("No name " + s);
            if (Index == null || Index is System.Reflection.Missing) return Find((string)IndexLocal, null) ?? throw new COMExceptionStub("No name " + IndexLocal);
            return Items[Convert.ToInt32(Index) - 1];
        }
        [System.Runtime.CompilerServices.IndexerName("_Default")] public Name this[object Index] => Item(Index);

        /// <summary>RefersTo is formula text or a Range; an existing name of the same scope is redefined.</summary>
        public Name Add(object Name = null, object RefersTo = null, object Visible = null, object MacroType = null, object ShortcutKey = null,
            object Category = null, object NameLocal = null, object RefersToLocal = null, object CategoryLocal = null, object RefersToR1C1 = null, object RefersToR1C1Local = null)
        {
            // RefersToR1C1, MacroType, ShortcutKey and Category are ignored here, unlike Excel.
            string name = (string)(Name ?? NameLocal);
            object to = RefersTo ?? RefersToLocal;
            string text = to is Range r ? "=" + r.ExternalAddress : Convert.ToString(to);
            if (!text.StartsWith("=")) text = "=" + text;
            Worksheet ws = sheet;
            int i = name.LastIndexOf('!');
            if (i >= 0) { ws = wb.Sheets.Item(name.Substring(0, i).Trim('\'')); name = name.Substring(i + 1); }
            var n = all.FirstOrDefault(x => x.Sheet == ws && string.Equals(x.Local, name, StringComparison.OrdinalIgnoreCase));
            if (n == null) all.Add(n = new Name(wb, ws, name, text)); else n.RefersTo = text;
            if (Visible is bool v) n.Visible = v;
            return n;
        }
    }

    /// <summary>Carries the Name property of Name (C# forbids a member named as its own class).</summary>
    public abstract class NamedItem
    {
        internal string Local;
        internal abstract string FullName { get; }
        public string Name { get => FullName; set { int i = value.LastIndexOf('!'); Local = i >= 0 ? value.Substring(i + 1) : value; } }
    }

    public class Style
    {
        internal Style(string name) { Name = name; }
        public string Name { get; }
        public string NameLocal => Name;
    }

    public class Styles : IEnumerable
    {
        /// <summary>
        /// Only the "Normal" style exists here, where Excel workbooks come with many built-in
        /// styles.
        /// </summary>
        internal readonly List<Style> Items = new List<Style> { new Style("Normal") };
        public int Count => Items.Count;
        /// <summary>Null for a style the workbook lacks.</summary>
        public Style this[object Index] => Index is string s ? Items.FirstOrDefault(x => string.Equals(x.Name, s, StringComparison.OrdinalIgnoreCase)) : Items[Convert.ToInt32(Index) - 1];
        /// <summary>
        /// An existing name returns that style here, where Excel raises an error, and BasedOn is
        /// ignored.
        /// </summary>
        public Style Add(string Name, object BasedOn = null) { var s = this[Name]; if (s == null) Items.Add(s = new Style(Name)); return s; }
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }
}
