/*
 * Stand-in for the Excel object model: tables (ListObject with columns, rows and query table) and
 * workbook data connections (OLE DB or ODBC). No data source is reached: refreshing a connection
 * counts and stamps the refresh and re-lays out the pivot tables fed by it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlListObjectSourceType { xlSrcExternal = 0, xlSrcRange = 1, xlSrcXml = 2, xlSrcQuery = 3 }
    public enum XlYesNoGuess { xlGuess = 0, xlYes = 1, xlNo = 2 }

    public class ListObjects : IEnumerable
    {
        readonly Worksheet ws;
        internal readonly List<ListObject> Items = new List<ListObject>();
        internal ListObjects(Worksheet ws) { this.ws = ws; }
        public int Count => Items.Count;
        [System.Runtime.CompilerServices.IndexerName("_Default")] public ListObject this[object Index] => Index is string s
            ? Items.FirstOrDefault(l => string.Equals(l.Name, s, StringComparison.OrdinalIgnoreCase)) ?? throw new COMExceptionStub("No table " + s)
            : Items[Convert.ToInt32(Index) - 1];
        public ListObject Item(object Index) => this[Index];
        public IEnumerator GetEnumerator() => Items.ToList().GetEnumerator();

        /// <summary>A table over a range whose first row holds the column names.</summary>
        public ListObject Add(XlListObjectSourceType SourceType = XlListObjectSourceType.xlSrcRange, object Source = null, object LinkSource = null,
            XlYesNoGuess XlListObjectHasHeaders = XlYesNoGuess.xlGuess, object Destination = null, object TableStyleName = null)
        {
            var r = (Range)(Source ?? Destination);
            int n = ws.Workbook.Sheets.Items.Sum(w => w.ListObjects.Count) + 1;
            var lo = new ListObject(ws, "Table" + n, r.Parts[0]);
            Items.Add(lo);
            return lo;
        }
    }

    public class ListObject
    {
        internal Area Area;
        internal readonly Worksheet Sheet;
        internal ListObject(Worksheet ws, string name, Area area) { Sheet = ws; Name = name; Area = area; }

        public string Name { get; set; }
        public string DisplayName { get => Name; set => Name = value; }
        public dynamic Parent => Sheet;
        public Application Application => Sheet.Application;
        public bool ShowHeaders => true;
        public Range Range => new Range(Sheet, new[] { Area });
        public Range HeaderRowRange => new Range(Sheet, Area.R1, Area.C1, Area.R1, Area.C2);
        public Range DataBodyRange => Area.Rows < 2 ? null : new Range(Sheet, Area.R1 + 1, Area.C1, Area.R2, Area.C2);
        public ListColumns ListColumns => new ListColumns(this);
        public ListRows ListRows => new ListRows(this);
        public QueryTable QueryTable { get; internal set; }
        public void Refresh() => QueryTable?.Refresh();
        public void Delete() { Sheet.ListObjects.Items.Remove(this); Range.Clear(); }
        public void Unlist() => Sheet.ListObjects.Items.Remove(this);
        public void Resize(Range Range) => Area = Range.Parts[0];

        /// <summary>Attaches a query table fed by a workbook connection (the host's way to set up an external table).</summary>
        public QueryTable AddQueryTable(WorkbookConnection connection) => QueryTable = new QueryTable(this) { WorkbookConnection = connection };

        // Table[...] references: none or #Data the body, #All the whole table, #Headers the header row, else a column's body.
        internal Range Structured(string spec)
        {
            spec = spec?.Replace("[", "").Replace("]", "").Trim();
            if (string.IsNullOrEmpty(spec) || spec.Equals("#Data", StringComparison.OrdinalIgnoreCase)) return DataBodyRange;
            if (spec.Equals("#All", StringComparison.OrdinalIgnoreCase)) return Range;
            if (spec.Equals("#Headers", StringComparison.OrdinalIgnoreCase)) return HeaderRowRange;
            var col = ListColumns.Items.FirstOrDefault(c => string.Equals(c.Name, spec, StringComparison.OrdinalIgnoreCase));
            return col?.DataBodyRange;
        }
    }

    /// <summary>The columns are read from the header row cells each time.</summary>
    public class ListColumns : IEnumerable
    {
        readonly ListObject lo;
        internal ListColumns(ListObject lo) { this.lo = lo; }
        internal List<ListColumn> Items => Enumerable.Range(1, lo.Area.Cols).Select(i => new ListColumn(lo, i)).ToList();
        public int Count => lo.Area.Cols;
        [System.Runtime.CompilerServices.IndexerName("_Default")] public ListColumn this[object Index] => Index is string s
            ? Items.FirstOrDefault(c => string.Equals(c.Name, s, StringComparison.OrdinalIgnoreCase)) ?? throw new COMExceptionStub("No column " + s)
            : Items[Convert.ToInt32(Index) - 1];
        public ListColumn Item(object Index) => this[Index];
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class ListColumn
    {
        readonly ListObject lo;
        internal ListColumn(ListObject lo, int index) { this.lo = lo; Index = index; }
        public int Index { get; }
        public string Name
        {
            get => Range.Show(lo.Sheet.CellAt(lo.Area.R1, lo.Area.C1 + Index - 1, false));
            set => lo.HeaderRowRange.Cells[1, Index].Value = value;
        }
        public dynamic Parent => lo;
        public Range Range => new Range(lo.Sheet, lo.Area.R1, lo.Area.C1 + Index - 1, lo.Area.R2, lo.Area.C1 + Index - 1);
        public Range DataBodyRange => lo.DataBodyRange?.Columns[Index];
    }

    public class ListRows : IEnumerable
    {
        readonly ListObject lo;
        internal ListRows(ListObject lo) { this.lo = lo; }
        public int Count => lo.Area.Rows - 1;
        [System.Runtime.CompilerServices.IndexerName("_Default")] public ListRow this[object Index] => Convert.ToInt32(Index) >= 1 && Convert.ToInt32(Index) <= Count ? new ListRow(lo, Convert.ToInt32(Index)) : throw new COMExceptionStub("No row " + Index);
        public ListRow Item(object Index) => this[Index];
        public IEnumerator GetEnumerator() => Enumerable.Range(1, Count).Select(i => new ListRow(lo, i)).GetEnumerator();

        /// <summary>Grows the table by one row at the end.</summary>
        public ListRow Add(object Position = null, object AlwaysInsert = null) { lo.Area = new Area(lo.Area.R1, lo.Area.C1, lo.Area.R2 + 1, lo.Area.C2); return this[Count]; }
    }

    public class ListRow
    {
        readonly ListObject lo;
        internal ListRow(ListObject lo, int index) { this.lo = lo; Index = index; }
        public int Index { get; }
        public dynamic Parent => lo;
        public Range Range => new Range(lo.Sheet, lo.Area.R1 + Index, lo.Area.C1, lo.Area.R1 + Index, lo.Area.C2);
    }

    public class QueryTable
    {
        readonly ListObject lo;
        internal QueryTable(ListObject lo) { this.lo = lo; }
        public ListObject ListObject => lo;
        public dynamic Parent => lo.Sheet;
        public WorkbookConnection WorkbookConnection { get; internal set; }
        public dynamic CommandText { get => WorkbookConnection?.Details.CommandText; set => WorkbookConnection.Details.CommandText = value; }
        public dynamic Connection { get => WorkbookConnection?.Details.Connection; set => WorkbookConnection.Details.Connection = value; }
        public bool RowNumbers { get; set; }
        public bool FillAdjacentFormulas { get; set; }
        public bool PreserveFormatting { get; set; } = true;
        public bool RefreshOnFileOpen { get; set; }
        public bool BackgroundQuery { get; set; } = true;
        public XlCellInsertionMode RefreshStyle { get; set; } = XlCellInsertionMode.xlInsertDeleteCells;
        public bool SavePassword { get; set; }
        public bool SaveData { get; set; } = true;
        public bool AdjustColumnWidth { get; set; } = true;
        public int RefreshPeriod { get; set; }
        public bool PreserveColumnInfo { get; set; } = true;
        public bool Refresh(object BackgroundQuery = null) { WorkbookConnection?.Refresh(); return true; }
    }

    public class Connections : IEnumerable
    {
        readonly Workbook wb;
        internal readonly List<WorkbookConnection> Items = new List<WorkbookConnection>();
        internal Connections(Workbook wb) { this.wb = wb; }
        public int Count => Items.Count;
        [System.Runtime.CompilerServices.IndexerName("_Default")] public WorkbookConnection this[object Index] => Index is string s
            ? Items.FirstOrDefault(c => string.Equals(c.Name, s, StringComparison.OrdinalIgnoreCase)) ?? throw new COMExceptionStub("No connection " + s)
            : Items[Convert.ToInt32(Index) - 1];
        public WorkbookConnection Item(object Index) => this[Index];
        public IEnumerator GetEnumerator() => Items.ToList().GetEnumerator();

        /// <summary>A connection string starting "ODBC;" makes an ODBC connection, any other an OLE DB one.</summary>
        public WorkbookConnection Add(string Name, string Description, object ConnectionString, object CommandText, object lCmdtype = null,
            object CreateModelConnection = null, object ImportRelationships = null)
        {
            if (Items.Any(c => string.Equals(c.Name, Name, StringComparison.OrdinalIgnoreCase))) throw new COMExceptionStub("A connection named " + Name + " already exists");
            var odbc = Convert.ToString(ConnectionString).StartsWith("ODBC;", StringComparison.OrdinalIgnoreCase);
            var wc = new WorkbookConnection(wb, Name, odbc ? XlConnectionType.xlConnectionTypeODBC : XlConnectionType.xlConnectionTypeOLEDB) { Description = Description };
            wc.Details.Connection = ConnectionString;
            wc.Details.CommandText = CommandText;
            if (lCmdtype != null && !(lCmdtype is System.Reflection.Missing)) wc.Details.CommandType = (XlCmdType)Convert.ToInt32(lCmdtype);
            Items.Add(wc);
            return wc;
        }
    }

    public class WorkbookConnection
    {
        readonly Workbook wb;
        internal readonly DataConnection Details;
        internal WorkbookConnection(Workbook wb, string name, XlConnectionType type)
        {
            this.wb = wb; Name = name; Type = type;
            Details = type == XlConnectionType.xlConnectionTypeODBC ? (DataConnection)new ODBCConnection(this) : new OLEDBConnection(this);
        }

        public string Name { get; set; }
        public string Description { get; set; } = "";
        public XlConnectionType Type { get; }
        public dynamic Parent => wb;
        public OLEDBConnection OLEDBConnection => Details as OLEDBConnection;
        public ODBCConnection ODBCConnection => Details as ODBCConnection;
        public int RefreshCount { get; private set; }
        public DateTime? LastRefreshed { get; private set; }

        public void Refresh()
        {
            RefreshCount++;
            LastRefreshed = DateTime.Now;
            foreach (var pc in wb.Caches.Items.Where(c => c.WorkbookConnection == this)) pc.Refresh();
        }

        public void Delete() => wb.Connections.Items.Remove(this);
    }

    public abstract class DataConnection
    {
        internal readonly WorkbookConnection Owner;
        internal DataConnection(WorkbookConnection owner) { Owner = owner; }
        public dynamic Parent => Owner;
        public dynamic Connection { get; set; } = "";
        public dynamic CommandText { get; set; } = "";
        public XlCmdType CommandType { get; set; } = XlCmdType.xlCmdSql;
        public bool BackgroundQuery { get; set; } = true;
        public bool RefreshOnFileOpen { get; set; }
        public bool SavePassword { get; set; }
        public void Refresh() => Owner.Refresh();
    }

    public class OLEDBConnection : DataConnection { internal OLEDBConnection(WorkbookConnection owner) : base(owner) { } }
    public class ODBCConnection : DataConnection { internal ODBCConnection(WorkbookConnection owner) : base(owner) { } }
}
