/*
 * Stand-in for the Excel object model: pivot caches, pivot tables, fields and items. A pivot table
 * reads the records of its cache's source range (first row = field names) and lays itself out in
 * the sheet cells in tabular form: page fields above, one header row per column field plus one for
 * the field names, one label column per row field, real aggregates (sum, count, average, max, min)
 * of each data field per row/column item combination, and grand totals. No subtotal rows.
 * With DisplayFieldCaptions off the row of field names and data captions is left out and the rows below it
 * move up one, while a field's DataRange is still reported where it was, one row below its items (as Excel does).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
    public class PivotCaches : IEnumerable
    {
        internal readonly List<PivotCache> Items = new List<PivotCache>();
        internal Workbook Book;
        public int Count => Items.Count;
        public PivotCache Item(object Index) => Items[Convert.ToInt32(Index) - 1];
        [System.Runtime.CompilerServices.IndexerName("_Default")] public PivotCache this[object Index] => Item(Index);
        public IEnumerator GetEnumerator() => Items.ToList().GetEnumerator();

        /// <summary>SourceData is reference text ("Data!A1:C20" or "Data!R1C1:R20C3") or a Range; a WorkbookConnection names an external source.</summary>
        public PivotCache Create(XlPivotTableSourceType SourceType, object SourceData = null, object Version = null)
        {
            // SourceType and Version are ignored in this stub, which takes the source from
            // SourceData alone; in Excel, SourceType tells what kind of source SourceData names.
            var pc = new PivotCache(Book) { SourceData = SourceData is Range r ? r.ExternalAddress : SourceData as string };
            if (SourceData is WorkbookConnection wc) pc.WorkbookConnection = wc;
            Items.Add(pc);
            return pc;
        }
        public PivotCache Add(XlPivotTableSourceType SourceType, object SourceData = null) => Create(SourceType, SourceData);
    }

    public class PivotCache
    {
        internal readonly Workbook Book;
        internal PivotCache(Workbook wb) { Book = wb; }
        public dynamic SourceData { get; set; }
        public WorkbookConnection WorkbookConnection { get; set; }
        public int Index => Book.Caches.Items.IndexOf(this) + 1;
        public int RefreshCount { get; private set; }
        IEnumerable<PivotTable> Tables => Book.Sheets.Items.SelectMany(w => w.Pivots).Where(p => p.Cache == this);
        public void Refresh() { RefreshCount++; foreach (var pt in Tables.ToList()) pt.RefreshTable(); }

        /// <summary>
        /// ReadData and DefaultVersion are ignored in this stub; only the destination and the name
        /// shape the new table.
        /// </summary>
        public PivotTable CreatePivotTable(object TableDestination, object TableName = null, object ReadData = null, object DefaultVersion = null)
        {
            var dest = TableDestination as Range ?? Book.Resolve(Convert.ToString(TableDestination), Book.Active);
            var ws = dest.Sheet;
            var pt = new PivotTable(ws, this, TableName as string ?? "PivotTable" + (ws.Pivots.Count + 1), new Area(dest.Row, dest.Column, dest.Row, dest.Column));
            ws.Pivots.Add(pt);
            pt.RefreshTable();
            return pt;
        }

        // The source range's rows: field names first, then records.
        internal (List<string> names, List<object[]> rows) Records()
        {
            var r = SourceData is string s ? Book.Resolve(s, Book.Sheets.Items.FirstOrDefault()) : null;
            if (r == null) return (new List<string>(), new List<object[]>());
            object[,] v = r.Value as object[,] ?? new object[,] { { r.Value } };
            int rows = v.GetLength(0), cols = v.GetLength(1), lr = v.GetLowerBound(0), lc = v.GetLowerBound(1);
            var names = Enumerable.Range(0, cols).Select(c => Convert.ToString(v[lr, lc + c], CultureInfo.InvariantCulture)).ToList();
            var data = Enumerable.Range(1, rows - 1).Select(i => Enumerable.Range(0, cols).Select(c => v[lr + i, lc + c]).ToArray()).ToList();
            return (names, data);
        }
    }

    public class PivotTables : IEnumerable
    {
        readonly Worksheet ws;
        internal PivotTables(Worksheet ws) { this.ws = ws; }
        public int Count => ws.Pivots.Count;
        public PivotTable Item(object Index) => (PivotTable)ws.PivotTables(Index);
        public IEnumerator GetEnumerator() => ws.Pivots.ToList().GetEnumerator();
        public PivotTable Add(PivotCache PivotCache, object TableDestination, object TableName = null, object ReadData = null, object DefaultVersion = null)
            => PivotCache.CreatePivotTable(TableDestination, TableName);
    }

    public class PivotTable
    {
        internal readonly Worksheet Sheet;
        internal readonly PivotCache Cache;
        internal Area Dest;
        internal readonly List<PivotField> Fields = new List<PivotField>();
        internal readonly List<PivotField> Data = new List<PivotField>();
        internal List<object[]> Rows = new List<object[]>();
        Area? tr1, tr2, body;

        internal PivotTable(Worksheet ws, PivotCache cache, string name, Area dest) { Sheet = ws; Cache = cache; Name = name; Dest = dest; }

        public string Name { get; set; }
        public dynamic Parent => Sheet;
        public Application Application => Sheet.Application;
        public PivotCache PivotCache() => Cache;
        public string Tag { get; set; } = "";
        public bool RowGrand { get => rowGrand; set { rowGrand = value; Layout(); } }
        public bool ColumnGrand { get => columnGrand; set { columnGrand = value; Layout(); } }
        bool rowGrand = true, columnGrand = true;
        public bool DisplayFieldCaptions { get => captions; set { captions = value; Layout(); } }
        bool captions = true;
        public bool ShowDrillIndicators { get; set; } = true;
        public bool InGridDropZones { get; set; }
        public XlLayoutRowType LayoutRowDefault { get; set; } = XlLayoutRowType.xlCompactRow;
        public XlLayoutRowType RowLayout { get; set; } = XlLayoutRowType.xlCompactRow;
        /// <summary>
        /// Only the row fields' LayoutForm is recorded here; Layout always draws the tabular form,
        /// unlike Excel, where the compact and outline layouts change where the row labels are
        /// placed.
        /// </summary>
        public void RowAxisLayout(XlLayoutRowType RowLayout)
        {
            this.RowLayout = RowLayout;
            foreach (var f in Axis(XlPivotFieldOrientation.xlRowField)) f.LayoutForm = RowLayout == XlLayoutRowType.xlTabularRow ? XlLayoutFormType.xlTabular : XlLayoutFormType.xlOutline;
        }

        public Range TableRange1 => tr1 == null ? null : new Range(Sheet, new[] { tr1.Value });
        public Range TableRange2 => tr2 == null ? null : new Range(Sheet, new[] { tr2.Value });
        public Range DataBodyRange => body == null ? null : new Range(Sheet, new[] { body.Value });

        internal List<PivotField> Axis(XlPivotFieldOrientation o) => o == XlPivotFieldOrientation.xlDataField ? Data : Fields.Where(f => f.orientation == o).OrderBy(f => f.position).ToList();
        dynamic FieldsOf(XlPivotFieldOrientation o, object Index)
        {
            var list = Axis(o);
            if (Index == null || Index is System.Reflection.Missing) return new PivotFields(list);
            return Index is string s ? list.FirstOrDefault(f => string.Equals(f.Name, s, StringComparison.OrdinalIgnoreCase)) ?? throw new COMExceptionStub("No field " + s)
                : list[Convert.ToInt32(Index) - 1];
        }
        public dynamic get_RowFields(object Index = null) => FieldsOf(XlPivotFieldOrientation.xlRowField, Index);
        public dynamic get_ColumnFields(object Index = null) => FieldsOf(XlPivotFieldOrientation.xlColumnField, Index);
        public dynamic get_PageFields(object Index = null) => FieldsOf(XlPivotFieldOrientation.xlPageField, Index);
        public dynamic get_DataFields(object Index = null) => FieldsOf(XlPivotFieldOrientation.xlDataField, Index);
        public dynamic RowFields => get_RowFields();
        public dynamic ColumnFields => get_ColumnFields();
        public dynamic PageFields => get_PageFields();
        public dynamic DataFields => get_DataFields();

        public dynamic PivotFields(object Index = null)
        {
            if (Index == null || Index is System.Reflection.Missing) return new PivotFields(Fields);
            return Index is string s ? Fields.Concat(Data).FirstOrDefault(f => string.Equals(f.Name, s, StringComparison.OrdinalIgnoreCase)) ?? throw new COMExceptionStub("No field " + s)
                : (object)Fields[Convert.ToInt32(Index) - 1];
        }

        public PivotField AddDataField(object Field, object Caption = null, object Function = null)
        {
            var src = (PivotField)Field;
            // The default caption is always "Sum of" here, whatever Function is given, unlike
            // Excel, which names the data field after its function, such as "Count of".
            var df = new PivotField(this, src.SourceName, true) { Name = Caption as string ?? "Sum of " + src.SourceName };
            if (Function != null) df.Function = (XlConsolidationFunction)Convert.ToInt32(Function);
            Data.Add(df);
            Layout();
            return df;
        }

        /// <summary>Re-reads the cache's records (keeping the fields' settings) and lays the table out again.</summary>
        public bool RefreshTable()
        {
            var (names, rows) = Cache.Records();
            Rows = rows;
            foreach (var n in names.Where(n => !Fields.Any(f => f.SourceName == n))) Fields.Add(new PivotField(this, n, false));
            Layout();
            return true;
        }

        internal int Col(string source) => Cache.Records().names.IndexOf(source);
        static string Key(object v) => v == null ? "(blank)" : Range.Show(new Cell { Value = v });

        // Distinct values of a source column, in Excel's ascending order (or descending).
        internal List<object> Distinct(PivotField f)
        {
            int c = Col(f.SourceName);
            var values = c < 0 ? new List<object>() : Rows.Select(r => r[c]).GroupBy(Key).Select(g => g.First()).ToList();
            values.Sort((a, b) => a == null ? 1 : b == null ? -1 : WorksheetFunction.Compare(a, b));
            if (f.AutoSortOrder == (int)XlSortOrder.xlDescending) values.Reverse();
            return values;
        }

        double? Aggregate(PivotField df, IEnumerable<object[]> rows)
        {
            int c = Col(df.SourceName);
            var vals = c < 0 ? new List<object>() : rows.Select(r => r[c]).Where(v => v != null).ToList();
            var nums = vals.Where(v => v is double || v is int).Select(Convert.ToDouble).ToList();
            switch (df.Function)
            {
                case XlConsolidationFunction.xlCount: return vals.Count;
                case XlConsolidationFunction.xlAverage: return nums.Count == 0 ? (double?)null : nums.Average();
                case XlConsolidationFunction.xlMax: return nums.Count == 0 ? (double?)null : nums.Max();
                case XlConsolidationFunction.xlMin: return nums.Count == 0 ? (double?)null : nums.Min();
                // Any other function, such as xlProduct, xlStDev or xlVar, falls through to a
                // plain sum in this stub, unlike Excel, which computes that function.
                default: return vals.Count == 0 ? (double?)null : nums.Sum();
            }
        }

        static List<Area> Runs(IEnumerable<int> lines, bool rows, int from, int to)
        {
            var list = new List<Area>();
            foreach (var l in lines.Distinct().OrderBy(x => x))
                if (list.Count > 0 && (rows ? list[list.Count - 1].R2 : list[list.Count - 1].C2) == l - 1)
                    list[list.Count - 1] = rows ? new Area(list[list.Count - 1].R1, from, l, to) : new Area(from, list[list.Count - 1].C1, to, l);
                else list.Add(rows ? new Area(l, from, l, to) : new Area(from, l, to, l));
            return list;
        }

        internal void Layout()
        {
            if (tr2 != null) new Range(Sheet, new[] { tr2.Value }).Clear();
            var pages = Axis(XlPivotFieldOrientation.xlPageField);
            var rowF = Axis(XlPivotFieldOrientation.xlRowField);
            var colF = Axis(XlPivotFieldOrientation.xlColumnField);
            foreach (var f in Fields.Concat(Data)) { f.Areas.Clear(); f.ItemAreas.Clear(); }
            if (pages.Count > 0 && Dest.R1 - pages.Count - 1 < 1) Dest = new Area(pages.Count + 2, Dest.C1, pages.Count + 2, Dest.C1);
            int top = Dest.R1, left = Dest.C1;
            void Put(int r, int c, object v) => Sheet.CellAt(r, c, true).Value = v;
            void Caption(int r, int c, object v) { if (captions) Put(r, c, v); }

            // page fields filter the records
            var rows = Rows.AsEnumerable();
            for (int k = 0; k < pages.Count; k++)
            {
                int r = top - pages.Count - 1 + k;
                Put(r, left, pages[k].Name);
                Put(r, left + 1, pages[k].CurrentPage);
                pages[k].Areas.Add(new Area(r, left + 1, r, left + 1));
                int c = Col(pages[k].SourceName);
                string page = pages[k].CurrentPage;
                if (page != "(All)" && c >= 0) rows = rows.Where(x => Key(x[c]) == page);
            }
            var recs = rows.ToList();

            List<string[]> Keys(List<PivotField> fs)
            {
                if (fs.Count == 0) return new List<string[]> { new string[0] };
                var order = fs.Select(f => Distinct(f).Select(Key).ToList()).ToList();
                var cols = fs.Select(f => Col(f.SourceName)).ToList();
                return recs.Select(x => cols.Select(c => c < 0 ? "(blank)" : Key(x[c])).ToArray()).GroupBy(k => string.Join("\u0001", k)).Select(g => g.First())
                    .OrderBy(k => k, Comparer<string[]>.Create((a, b) => { for (int i = 0; i < a.Length; i++) { int d = order[i].IndexOf(a[i]).CompareTo(order[i].IndexOf(b[i])); if (d != 0) return d; } return 0; }))
                    .ToList();
            }
            bool Match(object[] rec, List<PivotField> fs, string[] key) => fs.Select((f, i) => Col(f.SourceName) < 0 || Key(rec[Col(f.SourceName)]) == key[i]).All(x => x);

            var rowKeys = Keys(rowF);
            var colKeys = Keys(colF);
            int labels = Math.Max(rowF.Count, 1), head = colF.Count + (captions ? 1 : 0);
            var dataCols = colKeys.SelectMany(k => Data.Select(d => (key: k, df: d))).ToList();
            bool grandCol = RowGrand && colF.Count > 0 && Data.Count > 0, grandRow = ColumnGrand && rowF.Count > 0;
            int firstBody = top + head, lastBody = firstBody + rowKeys.Count - 1, firstData = left + labels;
            int lastCol = firstData + dataCols.Count + (grandCol ? Data.Count : 0) - 1;

            // header rows: column field names and items, then row field names and data captions
            for (int k = 0; k < colF.Count; k++)
            {
                Caption(top + k, firstData - 1, colF[k].Name);
                colF[k].Areas.Add(new Area(top + k, firstData, top + k, Math.Max(firstData, firstData + dataCols.Count - 1)));
                for (int j = 0; j < dataCols.Count; j++) Put(top + k, firstData + j, Distinct(colF[k]).FirstOrDefault(v => Key(v) == dataCols[j].key[k]) ?? dataCols[j].key[k]);
            }
            for (int k = 0; k < rowF.Count; k++)
            {
                Caption(top + head - 1, left + k, rowF[k].Name);
                rowF[k].Areas.Add(new Area(firstBody, left + k, Math.Max(firstBody, lastBody), left + k));
            }
            for (int j = 0; j < dataCols.Count; j++) Caption(top + head - 1, firstData + j, dataCols[j].df.Name);
            if (grandCol) for (int d = 0; d < Data.Count; d++) Put(top + head - 1, firstData + dataCols.Count + d, "Total " + Data[d].Name);

            // body: labels and aggregates
            for (int i = 0; i < rowKeys.Count; i++)
            {
                var inRow = recs.Where(x => Match(x, rowF, rowKeys[i])).ToList();
                for (int k = 0; k < rowF.Count; k++) Put(firstBody + i, left + k, Distinct(rowF[k]).FirstOrDefault(v => Key(v) == rowKeys[i][k]) ?? rowKeys[i][k]);
                for (int j = 0; j < dataCols.Count; j++) Put(firstBody + i, firstData + j, Aggregate(dataCols[j].df, inRow.Where(x => Match(x, colF, dataCols[j].key))));
                if (grandCol) for (int d = 0; d < Data.Count; d++) Put(firstBody + i, firstData + dataCols.Count + d, Aggregate(Data[d], inRow));
            }
            if (grandRow)
            {
                Put(lastBody + 1, left, "Grand Total");
                for (int j = 0; j < dataCols.Count; j++) Put(lastBody + 1, firstData + j, Aggregate(dataCols[j].df, recs.Where(x => Match(x, colF, dataCols[j].key))));
                if (grandCol) for (int d = 0; d < Data.Count; d++) Put(lastBody + 1, firstData + dataCols.Count + d, Aggregate(Data[d], recs));
            }

            // where the fields and items ended up (grand totals excluded)
            int lastData = firstData + dataCols.Count - 1;
            foreach (var df in Data)
                df.Areas.AddRange(Runs(dataCols.Select((dc, j) => (dc, j)).Where(x => x.dc.df == df).Select(x => firstData + x.j), false, firstBody, lastBody));
            for (int k = 0; k < rowF.Count; k++)
                foreach (var g in rowKeys.Select((key, i) => (key, i)).GroupBy(x => x.key[k]))
                    rowF[k].ItemAreas[g.Key] = dataCols.Count == 0 ? new List<Area>() : Runs(g.Select(x => firstBody + x.i), true, firstData, lastData);
            for (int k = 0; k < colF.Count; k++)
                foreach (var g in dataCols.Select((dc, j) => (dc, j)).GroupBy(x => x.dc.key[k]))
                    colF[k].ItemAreas[g.Key] = Runs(g.Select(x => firstData + x.j), false, firstBody, lastBody);
            if (!captions)
                foreach (var f in rowF.Concat(colF).Concat(Data))
                    for (int i = 0; i < f.Areas.Count; i++) f.Areas[i] = new Area(f.Areas[i].R1 + 1, f.Areas[i].C1, f.Areas[i].R2 + 1, f.Areas[i].C2);

            int bottom = grandRow ? lastBody + 1 : lastBody;
            tr1 = new Area(top, left, Math.Max(bottom, top + head - 1), Math.Max(lastCol, left + labels - 1));
            tr2 = pages.Count == 0 ? tr1 : new Area(top - pages.Count - 1, left, tr1.Value.R2, Math.Max(tr1.Value.C2, left + 1));
            body = dataCols.Count == 0 || rowKeys.Count == 0 ? (Area?)null : new Area(firstBody, firstData, bottom, lastCol);
        }
    }

    public class PivotFields : IEnumerable
    {
        readonly List<PivotField> items;
        internal PivotFields(List<PivotField> items) { this.items = items; }
        public int Count => items.Count;
        /// <summary>
        /// A name with no match throws InvalidOperationException from First in this stub, where
        /// Excel raises a COM error.
        /// </summary>
        public PivotField Item(object Index) => Index is string s ? items.First(f => f.Name == s) : items[Convert.ToInt32(Index) - 1];
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class PivotField
    {
        readonly PivotTable pt;
        internal XlPivotFieldOrientation orientation;
        internal int position;
        internal readonly List<Area> Areas = new List<Area>();
        internal readonly Dictionary<string, List<Area>> ItemAreas = new Dictionary<string, List<Area>>();
        internal PivotField(PivotTable pt, string source, bool data)
        {
            this.pt = pt; SourceName = source; Name = source;
            if (data) { orientation = XlPivotFieldOrientation.xlDataField; position = pt.Data.Count + 1; }
        }

        public dynamic Parent => pt;
        public string Name { get; set; }
        public string Caption { get => Name; set => Name = value; }
        public string SourceName { get; }
        public dynamic Value => Name;
        public XlConsolidationFunction Function { get; set; } = XlConsolidationFunction.xlSum;
        /// <summary>
        /// NumberFormat, Calculation, BaseField and BaseItem are only stored; Layout writes the raw
        /// aggregates, unlike Excel, which formats the data cells and can show them as a
        /// calculation such as a percentage of a base item.
        /// </summary>
        public string NumberFormat { get; set; } = "General";
        public XlPivotFieldCalculation Calculation { get; set; } = XlPivotFieldCalculation.xlNoAdditionalCalculation;
        public dynamic BaseField { get; set; } = "";
        public dynamic BaseItem { get; set; } = "";
        /// <summary>
        /// Items are always ordered by their own values, and AutoSortField is never read, unlike
        /// Excel, which can order items by the totals of a data field.
        /// </summary>
        public int AutoSortOrder { get; set; } = (int)XlSortOrder.xlAscending;
        public string AutoSortField { get => autoSortField ?? Name; set => autoSortField = value; }
        string autoSortField;
        public XlLayoutFormType LayoutForm { get; set; } = XlLayoutFormType.xlOutline;
        /// <summary>
        /// LayoutBlankLine is only stored; this stub never inserts the blank line that Excel adds
        /// after each item.
        /// </summary>
        public bool LayoutBlankLine { get; set; }
        /// <summary>Excel's twelve subtotal switches (Automatic, Sum, Count, ...): the array of booleans Excel gives, indexed from 1 as its
        /// SAFEARRAY is; C# cannot declare Excel's indexed Subtotals(Index) property, so Subtotals[i] = .. sets switch i.</summary>
        public dynamic Subtotals { get; } = NewSubtotals();
        static System.Array NewSubtotals() { var on = System.Array.CreateInstance(typeof(bool), new[] { 12 }, new[] { 1 }); on.SetValue(true, 1); return on; }

        /// <summary>"(All)" or the item a page field shows; setting it filters the table.</summary>
        public dynamic CurrentPage { get => currentPage; set { currentPage = value is PivotItem pi ? pi.Name : Convert.ToString(value); pt.Layout(); } }
        string currentPage = "(All)";
        internal void SetPage(string page) => currentPage = page;

        /// <summary>Setting an orientation moves a field to the end of that axis; xlDataField adds a "Sum of" data field.</summary>
        public XlPivotFieldOrientation Orientation
        {
            get => orientation;
            set
            {
                if (value == XlPivotFieldOrientation.xlDataField && orientation != value) { pt.AddDataField(this); return; }
                if (orientation == XlPivotFieldOrientation.xlDataField && value == XlPivotFieldOrientation.xlHidden) { pt.Data.Remove(this); pt.Layout(); return; }
                var old = pt.Axis(orientation);
                foreach (var f in old.Where(f => f.position > position)) f.position--;
                orientation = value;
                position = pt.Axis(value).Count;
                pt.Layout();
            }
        }

        public dynamic Position
        {
            get => orientation == XlPivotFieldOrientation.xlDataField ? pt.Data.IndexOf(this) + 1 : position;
            set
            {
                var list = pt.Axis(orientation);
                list.Remove(this);
                list.Insert(Math.Max(0, Math.Min(list.Count, Convert.ToInt32(value) - 1)), this);
                for (int i = 0; i < list.Count; i++) list[i].position = i + 1;
                if (orientation == XlPivotFieldOrientation.xlDataField) { pt.Data.Clear(); pt.Data.AddRange(list); }
                pt.Layout();
            }
        }

        /// <summary>Data cells of a data field, label cells of a row or column field, the page cell of a page field.</summary>
        public Range DataRange => Areas.Count == 0 ? throw new COMExceptionStub("Unable to get the DataRange property of the PivotField class") : new Range(pt.Sheet, Areas);

        public dynamic PivotItems(object Index = null)
        {
            var items = new PivotItems(this, pt.Distinct(this).Select(v => new PivotItem(this, v)).ToList());
            return Index == null || Index is System.Reflection.Missing ? items : (object)items.Item(Index);
        }

        internal Range ItemRange(string key) => ItemAreas.TryGetValue(key, out var a) && a.Count > 0 ? new Range(pt.Sheet, a)
            : throw new COMExceptionStub("Unable to get the DataRange property of the PivotItem class");
    }

    public class PivotItems : IEnumerable
    {
        readonly PivotField fld;
        readonly List<PivotItem> items;
        internal PivotItems(PivotField fld, List<PivotItem> items) { this.fld = fld; this.items = items; }
        public dynamic Parent => fld;
        public int Count => items.Count;
        public dynamic Item(object Index) => Index is string s
            ? items.FirstOrDefault(i => string.Equals(i.Name, s, StringComparison.OrdinalIgnoreCase)) ?? throw new COMExceptionStub("No item " + s)
            : items[Convert.ToInt32(Index) - 1];
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class PivotItem
    {
        readonly PivotField fld;
        internal PivotItem(PivotField fld, object value) { this.fld = fld; Name = value == null ? "(blank)" : Range.Show(new Cell { Value = value }); }
        public string Name { get; }
        public dynamic Value => Name;
        public string Caption => Name;
        /// <summary>
        /// Visible is only stored; a hidden item's records still count in Layout, unlike Excel,
        /// which leaves them out of the table and its totals.
        /// </summary>
        public bool Visible { get; set; } = true;
        public dynamic Parent => fld;
        /// <summary>The data cells of this item's rows (row field) or columns (column field), grand totals excluded.</summary>
        public Range DataRange => fld.ItemRange(Name);
    }
}
