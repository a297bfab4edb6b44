/*
 * Stand-in for what the user of Office sees and points at: selecting a range, chart or picture in
 * Excel, or a paragraph, field, table cell, bookmark or position in Word; and the screen, printed:
 * cells, names, charts, pivot tables, tables, connections, document text, fields, bookmarks, tables,
 * custom properties and the window's view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Core;
using Excel = Microsoft.Office.Interop.Excel;
using Word = Microsoft.Office.Interop.Word;

namespace OfficeHost
{
    static partial class Program
    {
        static string Text(object v)
        {
            switch (v)
            {
                case null: return "(empty)";
                case bool b: return b ? "TRUE" : "FALSE";
                case Excel.Range r: return Ref(r) + " " + Text(r.Value);
                case Array a when a.Rank == 2:
                    return "{" + string.Join("; ", Enumerable.Range(a.GetLowerBound(0), a.GetLength(0))
                        .Select(i => string.Join(", ", Enumerable.Range(a.GetLowerBound(1), a.GetLength(1)).Select(j => Text(a.GetValue(i, j)))))) + "}";
                case Array a: return "{" + string.Join(", ", a.Cast<object>().Select(Text)) + "}";
                default: return Convert.ToString(v, Inv);
            }
        }

        static string Col(int c) { var s = ""; for (; c > 0; c = (c - 1) / 26) s = (char)('A' + (c - 1) % 26) + s; return s; }

        static string Ref(Excel.Range r) => r.Worksheet.Name + "!" + string.Join(",", r.Areas.Cast<Excel.Range>().Select(a => Col(a.Column) + a.Row
            + (a.Count == 1 ? "" : ":" + Col(a.Column + a.Columns.Count - 1) + (a.Row + a.Rows.Count - 1))));

        static string Clean(string s) => (s ?? "").Replace("\r", "").Replace("\a", " | ").Replace("\u0001", "[picture]");

        static IEnumerable<Excel.Worksheet> Sheets => xl.ActiveWorkbook.Worksheets.Cast<Excel.Worksheet>();

        static void SelectExcel(string what)
        {
            foreach (var ws in Sheets)
            {
                foreach (Excel.ChartObject co in ws.ChartObjects())
                    if (string.Equals(co.Name, what, StringComparison.OrdinalIgnoreCase)) { co.Chart.Select(); Console.WriteLine("selected chart " + co.Name); return; }
                foreach (Excel.Shape s in ws.Shapes)
                    if (string.Equals(s.Name, what, StringComparison.OrdinalIgnoreCase)) { s.Select(); Console.WriteLine("selected " + s.Name); return; }
            }
            Excel.Range r = ((Excel.Worksheet)xl.ActiveSheet).get_Range(what);
            r.Select();
            Console.WriteLine("selected " + Ref(r) + (r.PivotTable != null ? " in pivot " + r.PivotTable.Name : "") + (r.ListObject != null ? " in table " + r.ListObject.Name : ""));
        }

        // paragraph N | field N | table T [cell] R C | bookmark NAME | START [END] (character positions)
        static void SelectWord(List<string> a)
        {
            var d = wd.ActiveDocument;
            int N(int i) => int.Parse(a[i], Inv);
            switch (a[0].ToLowerInvariant())
            {
                case "paragraph": d.Content.Paragraphs[N(1)].Range.Select(); break;
                case "field": d.Fields[N(1)].Select(); break;
                case "table": d.Tables[N(1)].Rows[N(a.Count - 2)].Cells[N(a.Count - 1)].Range.Select(); break;
                case "bookmark": d.Bookmarks[a[1]].Range.Select(); break;
                default: d.Range(N(0), N(a.Count - 1)).Select(); break;
            }
            Console.WriteLine("selected " + wd.Selection.Start + "-" + wd.Selection.End + ": " + Clean(wd.Selection.Range.Text));
        }

        static void Grid(Excel.Range r)
        {
            if (r == null) return;
            // Only the first 100 rows are printed, and a cell whose displayed text is empty shows
            // its formula if it has one. Excel's grid shows every row and shows a formula's
            // result, not the formula itself, unless formulas are set to show.
            foreach (Excel.Range row in r.Rows.Cast<Excel.Range>().Take(100))
                Console.WriteLine("  " + row.Row + ": " + string.Join(" | ", row.Cells.Cast<Excel.Range>().Select(c =>
                    (string)c.Text != "" ? (string)c.Text : c.Formula is string f && f.StartsWith("=") ? f : "")));
        }

        static string F(object fields) => string.Join(", ", ((System.Collections.IEnumerable)fields).Cast<Excel.PivotField>().Select(f => f.Name));

        static void Properties(object props)
        {
            foreach (DocumentProperty p in (DocumentProperties)props) Console.WriteLine(p.Name + " (" + p.Type + ") = " + Text(p.Value));
        }

        // names | charts | pivots | tables | connections | properties | selection | a range
        static void ShowExcel(string what)
        {
            var wb = xl.ActiveWorkbook;
            switch (what.ToLowerInvariant())
            {
                case "names":
                    foreach (Excel.Name n in wb.Names)
                    {
                        object v;
                        try { v = n.RefersToRange.Count == 1 ? " = " + Text(n.RefersToRange.Value) : ""; } catch { v = ""; }
                        Console.WriteLine(n.Name + " " + n.RefersTo + v);
                    }
                    break;
                case "charts":
                    foreach (var ws in Sheets)
                        foreach (Excel.ChartObject co in ws.ChartObjects())
                        {
                            Console.WriteLine(ws.Name + "!" + co.Name + ": " + co.Chart.ChartType + ", legend " + Text(co.Chart.HasLegend));
                            foreach (Excel.Series s in co.Chart.SeriesCollection()) Console.WriteLine("  " + s.Formula);
                        }
                    break;
                case "pivots":
                    foreach (var ws in Sheets)
                        foreach (Excel.PivotTable pt in ws.PivotTables())
                        {
                            Console.WriteLine(pt.Name + " on " + (pt.TableRange2 == null ? ws.Name : Ref(pt.TableRange2)) + " from " + pt.PivotCache().SourceData
                                + ": pages [" + F(pt.PageFields) + "] rows [" + F(pt.RowFields) + "] columns [" + F(pt.ColumnFields) + "] data [" + F(pt.DataFields) + "]");
                            Console.WriteLine("  RowGrand " + Text(pt.RowGrand) + ", ColumnGrand " + Text(pt.ColumnGrand) + ", DisplayFieldCaptions " + Text(pt.DisplayFieldCaptions)
                                + ", ShowDrillIndicators " + Text(pt.ShowDrillIndicators) + ", InGridDropZones " + Text(pt.InGridDropZones) + ", RowLayout " + pt.RowLayout);
                            Grid(pt.TableRange2);
                        }
                    break;
                case "tables":
                    foreach (var ws in Sheets)
                        foreach (Excel.ListObject lo in ws.ListObjects)
                            Console.WriteLine(lo.Name + " on " + Ref(lo.Range) + (lo.QueryTable == null ? "" : ", query from " + lo.QueryTable.WorkbookConnection?.Name
                                + " (RowNumbers " + Text(lo.QueryTable.RowNumbers) + ", PreserveFormatting " + Text(lo.QueryTable.PreserveFormatting) + ")"));
                    break;
                case "connections":
                    foreach (Excel.WorkbookConnection c in wb.Connections)
                    {
                        dynamic d = (object)c.OLEDBConnection ?? c.ODBCConnection;
                        Console.WriteLine(c.Name + " (" + c.Type + "): " + d.Connection + " | " + d.CommandText + " | refreshed " + c.RefreshCount + " times");
                    }
                    break;
                case "properties": Properties(wb.CustomDocumentProperties); break;
                case "selection":
                    object sel = xl.Selection;
                    Console.WriteLine(sel is Excel.Range r ? Ref(r) : sel?.GetType().Name ?? "(nothing)");
                    break;
                default:
                    var range = ((Excel.Worksheet)xl.ActiveSheet).get_Range(what);
                    Console.WriteLine(Ref(range));
                    Grid(range);
                    break;
            }
        }

        // text | fields | bookmarks | tables | properties | selection | view
        static void ShowWord(string what)
        {
            var d = wd.ActiveDocument;
            int i = 1;
            switch (what.ToLowerInvariant())
            {
                case "text": foreach (Word.Paragraph p in d.Content.Paragraphs) Console.WriteLine(i++ + ": " + Clean(p.Range.Text)); break;
                case "fields": foreach (Word.Field f in d.Fields) Console.WriteLine(i++ + ": {" + f.Code.Text.Trim() + "} = " + Clean(f.Result.Text)); break;
                case "bookmarks": foreach (Word.Bookmark b in d.Bookmarks) Console.WriteLine(b.Name + " " + b.Range.Start + "-" + b.Range.End + ": " + Clean(b.Range.Text)); break;
                case "tables":
                    foreach (Word.Table t in d.Tables)
                    {
                        Console.WriteLine("table " + i++ + ": " + t.Rows.Count + " rows");
                        foreach (Word.Row r in t.Rows)
                            Console.WriteLine("  " + string.Join(" | ", r.Cells.Cast<Word.Cell>().Select(c => Clean(c.Range.Text) + " (" + c.Width.ToString("0.#", Inv) + ")")));
                    }
                    break;
                case "properties": Properties(d.CustomDocumentProperties); break;
                case "selection": Console.WriteLine(wd.Selection.Start + "-" + wd.Selection.End + ": " + Clean(wd.Selection.Range.Text)); break;
                case "view": Console.WriteLine("FieldShading " + d.ActiveWindow.View.FieldShading + ", ShowFieldCodes " + Text(d.ActiveWindow.View.ShowFieldCodes)); break;
                default: throw new ArgumentException("show text|fields|bookmarks|tables|properties|selection|view");
            }
        }
    }
}
