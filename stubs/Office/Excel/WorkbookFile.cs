/*
 * Stand-in for Excel's file handling: the stand-in loads and saves a workbook as a short XML file
 * of its own (any extension). Format:
 *   <workbook active="Sheet1">
 *     <property name=".." type="4" link="0" value="s:.."/>     custom document properties
 *     <xmlpart id="{..}">..escaped xml..</xmlpart>             custom XML parts
 *     <connection name=".." description=".." type="1" connection=".." command=".." commandType="2" background="b:True"/>
 *     <name name="x" sheet="Sheet1" refersTo="=Sheet1!$A$1"/>  (sheet only for sheet-level names)
 *     <style name=".."/>  <window visible="b:False" gridlines="b:True"/>  <color index="17" value="255"/>
 *     <cache source="Data!$A$1:$C$9" connection=".."/>         pivot caches, in order
 *     <sheet name="Sheet1">
 *       <c a="B2" v="n:5" f="=SUM(A1:A3)" Font.Bold="b:True" .../>   value, formula text, formats
 *       <list name="Table1" ref="A1:C9"><query connection=".." RowNumbers="b:False" .../></list>
 *       <pivot cache="1" dest="A3" Name=".." RowGrand="b:True" ...>
 *         <field source="Region" orientation="1" position="1" page="(All)" .../>  <data source="Amount" Name="Sum of Amount" .../>
 *       </pivot>
 *       <chart name="Chart 1" type="51" left="0" top="0" width="300" height="200">
 *         <part key="ChartArea" Border.LineStyle="i:-4142"/>  <series formula="=SERIES(..)" Fill.Type="i:1"/>
 *       </chart>
 *       <shape name="Picture 1" file="map.jpeg" left=".." top=".." width=".." height=".."/>   (control="2" for a form control)
 *     </sheet>
 *   </workbook>
 * Typed values are written "s:text", "n:number", "i:integer", "b:True", "d:2020-12-31T00:00:00".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Saves and loads a workbook's contents in the XML layout described above, instead of Excel's
    /// own file formats. Save walks the workbook-level collections first and then each sheet. It
    /// encodes typed values with Enc and copies every writable primitive, enum or string property
    /// through reflection (Settings and Props); Load reverses this with Dec. Load adds every sheet
    /// before it restores names, caches and cells, and it builds pivot tables only after every
    /// sheet's cells, lists, charts and shapes are in place, refreshing each one. Cell addresses
    /// come from a key that packs row and column as row × 20000 + column.
    /// </summary>
    internal static class WorkbookFile
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        static string Enc(object v) => v == null ? null : v is string s ? "s:" + s : v is double d ? "n:" + d.ToString("R", Inv)
            : v is float || v is decimal ? "n:" + Convert.ToDouble(v).ToString("R", Inv) : v is bool b ? "b:" + b
            : v is DateTime t ? "d:" + t.ToString("s", Inv) : v is Enum || v is int || v is long || v is short ? "i:" + Convert.ToInt64(v) : "s:" + v;

        static object Dec(string s)
        {
            if (s == null) return null;
            string body = s.Length > 1 && s[1] == ':' ? s.Substring(2) : s;
            switch (s.Length > 1 && s[1] == ':' ? s[0] : 's')
            {
                case 'n': return double.Parse(body, Inv);
                case 'i': return int.Parse(body, Inv);
                case 'b': return bool.Parse(body);
                case 'd': return DateTime.Parse(body, Inv);
                default: return body;
            }
        }

        static IEnumerable<PropertyInfo> Settings(object o) => o.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.CanRead && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0 && p.Name != "Orientation"
                && (p.PropertyType.IsPrimitive || p.PropertyType.IsEnum || p.PropertyType == typeof(string)));

        static XElement Props(XElement e, object o) { foreach (var p in Settings(o)) e.SetAttributeValue(p.Name, Enc(p.GetValue(o))); return e; }

        static void Props(object o, XElement e)
        {
            foreach (var p in Settings(o))
            {
                var v = Dec((string)e.Attribute(p.Name));
                if (v != null) p.SetValue(o, p.PropertyType.IsEnum ? Enum.ToObject(p.PropertyType, Convert.ToInt32(v)) : Convert.ChangeType(v, p.PropertyType, Inv));
            }
        }

        static XElement Bag(XElement e, Dictionary<string, object> bag) { foreach (var kv in bag) e.SetAttributeValue(kv.Key, Enc(kv.Value)); return e; }
        static void Bag(Dictionary<string, object> bag, XElement e, params string[] skip)
        { foreach (var a in e.Attributes().Where(a => !skip.Contains(a.Name.LocalName))) bag[a.Name.LocalName] = Dec(a.Value); }

        static string A(string a1) => a1.Replace("$", "");

        public static void Save(Workbook wb, string path)
        {
            var root = new XElement("workbook", new XAttribute("active", wb.Active?.Name ?? ""));
            foreach (DocumentProperty p in (DocumentProperties)wb.CustomDocumentProperties)
                root.Add(new XElement("property", new XAttribute("name", p.Name), new XAttribute("type", (int)p.Type), new XAttribute("link", p.LinkToContent ? 1 : 0), new XAttribute("value", Enc(p.Value) ?? "")));
            foreach (CustomXMLPart x in wb.CustomXMLParts) root.Add(new XElement("xmlpart", new XAttribute("id", x.Id), x.XML));
            foreach (WorkbookConnection c in wb.Connections)
                root.Add(new XElement("connection", new XAttribute("name", c.Name), new XAttribute("description", c.Description ?? ""), new XAttribute("type", (int)c.Type),
                    new XAttribute("connection", Convert.ToString(c.Details.Connection)), new XAttribute("command", Convert.ToString(c.Details.CommandText)),
                    new XAttribute("commandType", (int)c.Details.CommandType), new XAttribute("background", Enc(c.Details.BackgroundQuery))));
            foreach (Name n in wb.Names)
                root.Add(new XElement("name", new XAttribute("name", n.Local), n.Sheet == null ? null : new XAttribute("sheet", n.Sheet.Name),
                    new XAttribute("refersTo", (string)n.RefersTo), new XAttribute("visible", Enc(n.Visible))));
            foreach (Style s in wb.Styles) if (s.Name != "Normal") root.Add(new XElement("style", new XAttribute("name", s.Name)));
            foreach (Window w in wb.Windows) root.Add(new XElement("window", new XAttribute("visible", Enc(w.Visible)), new XAttribute("gridlines", Enc(w.DisplayGridlines))));
            foreach (var c in wb.Colors.Changed) root.Add(new XElement("color", new XAttribute("index", c.Key), new XAttribute("value", c.Value)));
            foreach (PivotCache pc in wb.Caches)
                root.Add(new XElement("cache", new XAttribute("source", (string)pc.SourceData ?? ""), pc.WorkbookConnection == null ? null : new XAttribute("connection", pc.WorkbookConnection.Name)));
            foreach (Worksheet ws in wb.Sheets)
            {
                var se = new XElement("sheet", new XAttribute("name", ws.Name), new XAttribute("visible", Enc(ws.Visible)));
                foreach (var kv in ws.Cells_.OrderBy(k => k.Key))
                {
                    int r = (int)(kv.Key / 20000), c = (int)(kv.Key % 20000);
                    se.Add(Bag(new XElement("c", new XAttribute("a", Area.Col(c) + r), kv.Value.Value == null ? null : new XAttribute("v", Enc(kv.Value.Value)),
                        kv.Value.Formula == null ? null : new XAttribute("f", kv.Value.Formula)), kv.Value.Fmt));
                }
                foreach (var lo in ws.ListObjects.Items)
                    se.Add(new XElement("list", new XAttribute("name", lo.Name), new XAttribute("ref", A(lo.Range.Address)),
                        lo.QueryTable == null ? null : Props(new XElement("query", new XAttribute("connection", lo.QueryTable.WorkbookConnection?.Name ?? "")), lo.QueryTable)));
                foreach (var pt in ws.Pivots)
                    se.Add(Props(new XElement("pivot", new XAttribute("cache", pt.Cache.Index), new XAttribute("dest", A(new Range(ws, new[] { pt.Dest }).Address)),
                        pt.Fields.Select(f => Props(new XElement("field", new XAttribute("source", f.SourceName), new XAttribute("orientation", (int)f.orientation),
                            new XAttribute("position", f.position), new XAttribute("page", (string)f.CurrentPage)), f)),
                        pt.Data.Select(f => Props(new XElement("data", new XAttribute("source", f.SourceName)), f))), pt));
                foreach (var co in ws.Charts.Items)
                    se.Add(new XElement("chart", new XAttribute("name", co.Name), new XAttribute("type", (int)co.Chart.ChartType), new XAttribute("legend", Enc(co.Chart.HasLegend)),
                        new XAttribute("left", co.Left), new XAttribute("top", co.Top), new XAttribute("width", co.Width), new XAttribute("height", co.Height),
                        co.Chart.Bags.Select(b => Bag(new XElement("part", new XAttribute("key", b.Key)), b.Value)),
                        co.Chart.Series.Select(s => Bag(new XElement("series", new XAttribute("formula", s.Formula)), s.Bag))));
                foreach (var sh in ws.Shapes.Items)
                    se.Add(new XElement("shape", new XAttribute("name", sh.Name), sh.File == null ? null : new XAttribute("file", sh.File),
                        sh.Control == null ? null : new XAttribute("control", (int)sh.Control), new XAttribute("left", sh.Left), new XAttribute("top", sh.Top),
                        new XAttribute("width", sh.Width), new XAttribute("height", sh.Height), new XAttribute("linkedCell", sh.ControlFormat.LinkedCell),
                        new XAttribute("listFillRange", sh.ControlFormat.ListFillRange), new XAttribute("dropDownLines", sh.ControlFormat.DropDownLines)));
                root.Add(se);
            }
            new XDocument(root).Save(path);
        }

        public static void Load(Workbook wb, string path)
        {
            var root = XDocument.Load(path).Root;
            var props = (DocumentProperties)wb.CustomDocumentProperties;
            foreach (var e in root.Elements("property"))
                props.Add((string)e.Attribute("name"), (int)e.Attribute("link") == 1, (int)e.Attribute("type"), Dec((string)e.Attribute("value")));
            foreach (var e in root.Elements("xmlpart")) wb.CustomXMLParts.Add(e.Value).Id = (string)e.Attribute("id");
            foreach (var e in root.Elements("connection"))
            {
                var c = wb.Connections.Add((string)e.Attribute("name"), (string)e.Attribute("description"), (string)e.Attribute("connection"), (string)e.Attribute("command"), (int)e.Attribute("commandType"));
                c.Details.BackgroundQuery = (bool)Dec((string)e.Attribute("background") ?? "b:True");
            }
            wb.Windows.Items.Clear();
            foreach (var e in root.Elements("window"))
                wb.Windows.Items.Add(new Window(wb) { Visible = (bool)Dec((string)e.Attribute("visible")), DisplayGridlines = (bool)Dec((string)e.Attribute("gridlines")) });
            if (wb.Windows.Count == 0) wb.Windows.Items.Add(new Window(wb));
            foreach (var e in root.Elements("style")) wb.Styles.Add((string)e.Attribute("name"));
            foreach (var e in root.Elements("color")) wb.Colors.Changed[(int)e.Attribute("index")] = (int)e.Attribute("value");
            var sheets = root.Elements("sheet").Select(e => (e, ws: new Worksheet(wb, (string)e.Attribute("name")) { Visible = (bool)(Dec((string)e.Attribute("visible")) ?? true) })).ToList();
            wb.Sheets.Items.AddRange(sheets.Select(s => s.ws));
            wb.Active = wb.Sheets.Items.FirstOrDefault(w => w.Name == (string)root.Attribute("active")) ?? wb.Sheets.Items.FirstOrDefault();
            foreach (var e in root.Elements("name"))
            {
                var n = wb.Names.Add(e.Attribute("sheet") == null ? (string)e.Attribute("name") : Worksheet.Quote((string)e.Attribute("sheet")) + "!" + (string)e.Attribute("name"), (string)e.Attribute("refersTo"));
                n.Visible = (bool)(Dec((string)e.Attribute("visible")) ?? true);
            }
            foreach (var e in root.Elements("cache"))
            {
                var pc = wb.Caches.Create(XlPivotTableSourceType.xlDatabase, (string)e.Attribute("source"));
                if (e.Attribute("connection") != null) pc.WorkbookConnection = wb.Connections[(string)e.Attribute("connection")];
            }
            foreach (var (se, ws) in sheets)
            {
                foreach (var c in se.Elements("c"))
                {
                    Area.TryParse((string)c.Attribute("a"), out var a);
                    var cell = ws.CellAt(a.R1, a.C1, true);
                    cell.Value = Dec((string)c.Attribute("v"));
                    cell.Formula = (string)c.Attribute("f");
                    Bag(cell.Fmt, c, "a", "v", "f");
                }
                foreach (var e in se.Elements("list"))
                {
                    Area.TryParse((string)e.Attribute("ref"), out var a);
                    var lo = new ListObject(ws, (string)e.Attribute("name"), a);
                    ws.ListObjects.Items.Add(lo);
                    var q = e.Element("query");
                    if (q != null) Props(lo.AddQueryTable((string)q.Attribute("connection") == "" ? null : wb.Connections[(string)q.Attribute("connection")]), q);
                }
                foreach (var e in se.Elements("chart"))
                {
                    var co = ws.Charts.Add((double)e.Attribute("left"), (double)e.Attribute("top"), (double)e.Attribute("width"), (double)e.Attribute("height"));
                    co.Name = (string)e.Attribute("name");
                    co.Chart.ChartType = (XlChartType)(int)e.Attribute("type");
                    co.Chart.HasLegend = (bool)Dec((string)e.Attribute("legend") ?? "b:True");
                    foreach (var p in e.Elements("part")) Bag(co.Chart.Bag((string)p.Attribute("key")), p, "key");
                    foreach (var s in e.Elements("series")) { var sr = new SeriesCollection(co.Chart).NewSeries(); sr.Formula = (string)s.Attribute("formula"); Bag(sr.Bag, s, "formula"); }
                }
                foreach (var e in se.Elements("shape"))
                {
                    double l = (double)e.Attribute("left"), t = (double)e.Attribute("top"), w = (double)e.Attribute("width"), h = (double)e.Attribute("height");
                    var sh = e.Attribute("control") != null ? ws.Shapes.AddFormControl((XlFormControl)(int)e.Attribute("control"), l, t, w, h)
                        : ws.Shapes.AddPicture((string)e.Attribute("file"), MsoTriState.msoFalse, MsoTriState.msoTrue, (float)l, (float)t, (float)w, (float)h);
                    sh.Name = (string)e.Attribute("name");
                    sh.ControlFormat.LinkedCell = (string)e.Attribute("linkedCell") ?? "";
                    sh.ControlFormat.ListFillRange = (string)e.Attribute("listFillRange") ?? "";
                    sh.ControlFormat.DropDownLines = (int?)e.Attribute("dropDownLines") ?? 8;
                }
            }
            // pivot tables last, once every sheet holds its cells
            foreach (var (se, ws) in sheets)
                foreach (var e in se.Elements("pivot"))
                {
                    Area.TryParse((string)e.Attribute("dest"), out var a);
                    var pt = new PivotTable(ws, wb.Caches.Item((int)e.Attribute("cache")), (string)e.Attribute("Name"), a);
                    ws.Pivots.Add(pt);
                    foreach (var f in e.Elements("field"))
                    {
                        var pf = new PivotField(pt, (string)f.Attribute("source"), false)
                        { orientation = (XlPivotFieldOrientation)(int)f.Attribute("orientation"), position = (int)f.Attribute("position") };
                        Props(pf, f);
                        pf.SetPage((string)f.Attribute("page") ?? "(All)");
                        pt.Fields.Add(pf);
                    }
                    foreach (var f in e.Elements("data")) { var df = new PivotField(pt, (string)f.Attribute("source"), true); Props(df, f); pt.Data.Add(df); }
                    Props(pt, e);
                    pt.RefreshTable();
                }
            wb.Saved = true;
        }
    }
}
