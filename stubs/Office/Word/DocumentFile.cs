/*
 * Stand-in for part of the Word object model: the document file. The stand-in Word reads and writes
 * a short XML format of its own:
 *   <document PageWidth="595.3" OddAndEvenPagesHeaderFooter="0" DifferentFirstPageHeaderFooter="0">
 *     <property name="Client" type="4">Acme</property>      (custom property; type is MsoDocProperties)
 *     <body>Client: <fb/> DOCPROPERTY Client <fs/>Acme<fe/><p Style="Normal"/></body>
 *     <header index="1">...</header>  <footer index="1">...</footer>   (WdHeaderFooterIndex)
 *   </document>
 * Body, header and footer are text with an empty element where Word has a control character:
 * <p/> ends a paragraph (Style, KeepWithNext, SpaceBefore, SpaceAfter), <cell/> ends a table cell
 * (Width and the paragraph attributes), <fb/> code <fs/> result <fe/> is a field, <pic/> an inline
 * picture (Width, Height, LockAspectRatio), <ch code="11"/> any other control character.
 * <table rows="2" cols="3"/> marks where a table's cells start (Style, PreferredWidth, HeadingFormat
 * per row, and the Rows position settings as attributes); <bookmark name="x"/>text<bookmarkEnd name="x"/>
 * is a bookmark. Attributes left out keep Word's defaults; whitespace with a line break is layout.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Word
{
    internal static class DocumentFile
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly string[] paraAttrs = { "Style", "KeepWithNext", "SpaceBefore", "SpaceAfter" };
        static readonly string[] rowAttrs = { "WrapAroundText", "AllowOverlap", "AllowBreakAcrossPages", "VerticalPosition", "HorizontalPosition",
            "RelativeVerticalPosition", "RelativeHorizontalPosition", "DistanceTop", "DistanceBottom", "DistanceLeft", "DistanceRight" };
        static readonly string[] shapeAttrs = { "Width", "Height", "LockAspectRatio" };
        static readonly string[] setupAttrs = { "PageWidth", "OddAndEvenPagesHeaderFooter", "DifferentFirstPageHeaderFooter" };

        public static void Load(_Document d, string file)
        {
            var root = XElement.Load(file, LoadOptions.PreserveWhitespace);
            Read(root, d.Section.PageSetup, setupAttrs);
            foreach (var p in root.Elements("property"))
            {
                var type = (MsoDocProperties)(int)p.Attribute("type");
                object v = p.Value;
                switch (type)
                {
                    case MsoDocProperties.msoPropertyTypeNumber: v = int.Parse(p.Value, Inv); break;
                    case MsoDocProperties.msoPropertyTypeFloat: v = double.Parse(p.Value, Inv); break;
                    case MsoDocProperties.msoPropertyTypeBoolean: v = bool.Parse(p.Value); break;
                    case MsoDocProperties.msoPropertyTypeDate: v = DateTime.Parse(p.Value, Inv); break;
                }
                d.props.Add((string)p.Attribute("name"), false, type, v);
            }
            ReadStory(d, d.Body, root.Element("body"));
            foreach (var e in root.Elements().Where(e => e.Name == "header" || e.Name == "footer"))
                ReadStory(d, d.Part(e.Name.LocalName + (int)e.Attribute("index")), e);
        }

        static void ReadStory(_Document d, Story s, XElement el)
        {
            if (el == null) return;
            var text = new StringBuilder();
            var paras = new List<ParaProps>();
            var starts = new Dictionary<string, int>();
            var marks = new List<(string, int, int)>();
            Table table = null;
            int cell = 0;
            foreach (var n in el.Nodes())
            {
                if (n is XText t)
                {
                    if (t.Value.Trim().Length > 0 || !t.Value.Contains("\n")) text.Append(t.Value);
                    continue;
                }
                var e = (XElement)n;
                switch (e.Name.LocalName)
                {
                    case "p": text.Append('\r'); paras.Add(Read(e, new ParaProps(), paraAttrs)); break;
                    case "cell":
                        if (table != null && cell < table.rows * table.cols)
                            table.widths[cell / table.cols, cell++ % table.cols] = (float?)e.Attribute("Width") ?? table.widths[0, 0];
                        text.Append(Story.CellEnd); paras.Add(Read(e, new ParaProps(), paraAttrs)); break;
                    case "fb": text.Append(Story.FieldBegin); break;
                    case "fs": text.Append(Story.FieldSep); break;
                    case "fe": text.Append(Story.FieldEnd); break;
                    case "ch": text.Append((char)(int)e.Attribute("code")); break;
                    case "pic": s.Shapes.Add(Read(e, new InlineShape(s, s.NewMark(text.Length)), shapeAttrs)); text.Append(Story.Picture); break;
                    case "table":
                        table = new Table(s, s.NewMark(text.Length), (int)e.Attribute("rows"), (int)e.Attribute("cols")) { style = (string)e.Attribute("Style") };
                        cell = 0;
                        table.PreferredWidth = (float?)e.Attribute("PreferredWidth") ?? 0;
                        table.ApplyStyleHeadingRows = (bool?)e.Attribute("ApplyStyleHeadingRows") ?? false;
                        var h = ((string)e.Attribute("HeadingFormat"))?.Split(',') ?? new string[0];
                        for (int i = 0; i < Math.Min(h.Length, table.rows); i++) table.heading[i] = int.Parse(h[i], Inv);
                        Read(e, table.Rows, rowAttrs);
                        s.TableObjs.Add(table);
                        break;
                    case "bookmark": starts[(string)e.Attribute("name")] = text.Length; break;
                    case "bookmarkEnd":
                        string name = (string)e.Attribute("name");
                        marks.Add((name, starts[name], text.Length));
                        break;
                }
            }
            if (text.Length == 0 || text[text.Length - 1] != '\r') { text.Append('\r'); paras.Add(new ParaProps()); }
            s.Text.Clear().Append(text);
            s.Paras.Clear();
            s.Paras.AddRange(paras);
            foreach (var (name, start, end) in marks) d.Bookmarks.Items.Add(new Bookmark(d.Bookmarks, name, new Range(s, start, end)));
        }

        public static void Save(_Document d, string file)
        {
            var root = Write(new XElement("document"), d.Section.PageSetup, new PageSetup(), setupAttrs);
            foreach (DocumentProperty p in d.props)
                root.Add(new XElement("property", new XAttribute("name", p.Name), new XAttribute("type", (int)p.Type), Convert.ToString(p.Value, Inv)));
            root.Add(WriteStory(d, d.Body, new XElement("body")));
            foreach (var kv in d.Parts.Where(kv => kv.Value.Length > 1).OrderBy(kv => kv.Key))
                root.Add(WriteStory(d, kv.Value, new XElement(kv.Key.Substring(0, 6), new XAttribute("index", kv.Key.Substring(6)))));
            root.Save(file);
        }

        static XElement WriteStory(_Document d, Story s, XElement el)
        {
            var run = new StringBuilder();
            void Add(XElement x) { if (run.Length > 0) el.Add(new XText(run.ToString())); run.Clear(); if (x != null) el.Add(x); }
            var marks = d.Bookmarks.Items.Where(b => b.range.story == s).ToList();
            Table table = null;
            int cell = 0, para = 0;
            for (int i = 0; i <= s.Length; i++)
            {
                foreach (var b in marks.Where(b => b.range.end == i && b.range.start < i)) Add(new XElement("bookmarkEnd", new XAttribute("name", b.Name)));
                foreach (var b in marks.Where(b => b.range.start == i))
                {
                    Add(new XElement("bookmark", new XAttribute("name", b.Name)));
                    if (b.range.end == i) Add(new XElement("bookmarkEnd", new XAttribute("name", b.Name)));
                }
                var t = s.TableObjs.FirstOrDefault(x => x.Begin.Pos == i);
                if (t != null)
                {
                    table = t; cell = 0;
                    var x = Write(new XElement("table", new XAttribute("rows", t.rows), new XAttribute("cols", t.cols)), t.Rows, new Rows(null), rowAttrs);
                    if (t.style != null) x.SetAttributeValue("Style", t.style);
                    if (t.PreferredWidth != 0) x.SetAttributeValue("PreferredWidth", t.PreferredWidth.ToString(Inv));
                    if (t.ApplyStyleHeadingRows) x.SetAttributeValue("ApplyStyleHeadingRows", true);
                    if (t.heading.Any(v => v != 0)) x.SetAttributeValue("HeadingFormat", string.Join(",", t.heading));
                    Add(x);
                }
                if (i == s.Length) break;
                char c = s.Text[i];
                if (c == '\r') Add(Write(new XElement("p"), s.Paras[para++], new ParaProps(), paraAttrs));
                else if (c == Story.CellEnd)
                {
                    var x = Write(new XElement("cell"), s.Paras[para++], new ParaProps(), paraAttrs);
                    if (table != null)
                    {
                        x.SetAttributeValue("Width", table.widths[cell / table.cols, cell % table.cols].ToString(Inv));
                        if (++cell == table.rows * table.cols) table = null;
                    }
                    Add(x);
                }
                else if (c == Story.FieldBegin) Add(new XElement("fb"));
                else if (c == Story.FieldSep) Add(new XElement("fs"));
                else if (c == Story.FieldEnd) Add(new XElement("fe"));
                else if (c == Story.Picture)
                {
                    var p = s.Shapes.FirstOrDefault(x => x.Begin.Pos == i);
                    Add(p == null ? new XElement("pic") : Write(new XElement("pic"), p, new InlineShape(null, null), shapeAttrs));
                }
                else if (c < ' ' && c != '\t') Add(new XElement("ch", new XAttribute("code", (int)c)));
                else run.Append(c);
            }
            Add(null);
            return el;
        }

        // Copies the named properties or fields of o to attributes, leaving out those equal to dflt's.
        static XElement Write(XElement e, object o, object dflt, string[] names)
        {
            foreach (var n in names)
                if (!Equals(Get(o, n), Get(dflt, n))) e.SetAttributeValue(n, Convert.ToString(Get(o, n), Inv));
            return e;
        }

        static T Read<T>(XElement e, T o, string[] names)
        {
            foreach (var n in names)
            {
                var a = e.Attribute(n);
                if (a == null) continue;
                var p = typeof(T).GetProperty(n);
                var f = typeof(T).GetField(n);
                var type = p?.PropertyType ?? f.FieldType;
                object v = type.IsEnum ? Enum.Parse(type, a.Value) : Convert.ChangeType(a.Value, type, Inv);
                if (p != null) p.SetValue(o, v); else f.SetValue(o, v);
            }
            return o;
        }

        static object Get(object o, string n) => o.GetType().GetProperty(n) is var p && p != null ? p.GetValue(o) : o.GetType().GetField(n).GetValue(o);
    }
}
