/*
 * Stand-in for part of the Word object model: fields (code, result, type, update, link format) and
 * bookmarks. A field is \u0013 code \u0014 result \u0015 in the text; its type is the code's first
 * word. Update: DOCPROPERTY shows the custom property, REF the bookmark's text, SEQ a running number
 * per identifier (\c repeats, \r n resets); LINK asks Application.LinkSource for the linked values
 * and shows them as a picture (\p, \b), a table (\h, \r; \f 2 or 5 keeps the table style) or text, and keeps
 * its result without them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Word
{
    public enum WdFieldType { wdFieldEmpty = -1, wdFieldRef = 3, wdFieldSequence = 12, wdFieldLink = 56, wdFieldDocProperty = 85 }

    public class Field
    {
        internal readonly Story story;
        internal readonly Mark Begin;
        internal Field(Story story, Mark begin) { this.story = story; Begin = begin; }

        internal bool Span(out int sep, out int end)
        {
            sep = end = -1;
            if (Begin.Dead || Begin.Pos >= story.Length || story.Text[Begin.Pos] != Story.FieldBegin) return false;
            for (int i = Begin.Pos, depth = 0; i < story.Length; i++)
            {
                char c = story.Text[i];
                if (c == Story.FieldBegin) depth++;
                else if (c == Story.FieldSep && depth == 1 && sep < 0) sep = i;
                else if (c == Story.FieldEnd && --depth == 0) { end = i; return sep >= 0; }
            }
            return false;
        }

        public Range Code { get { Span(out int s, out _); return new Range(story, Begin.Pos + 1, s); } }
        public Range Result { get { Span(out int s, out int e); return new Range(story, s + 1, e); } }
        public WdFieldType Type => KeywordType(Tokens().FirstOrDefault());
        public bool ShowCodes { get; set; }
        public LinkFormat LinkFormat => Type == WdFieldType.wdFieldLink ? new LinkFormat(this) : null;
        public Application Application => story.Doc.Application;
        public Document Parent => story.Doc;
        public void Select() { Span(out _, out int e); story.Doc.ActiveWindow.Selection.Set(story, Begin.Pos, e + 1); }
        public void Delete() { Span(out _, out int e); story.Replace(Begin.Pos, e + 1, ""); }

        internal List<string> Tokens() => Regex.Matches((Code.Text ?? "").Replace('\v', ' '), "\"((?:[^\"\\\\]|\\\\.)*)\"|(\\S+)").Cast<Match>()
            .Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToList();
        static readonly string[] keywords = { "LINK", "DOCPROPERTY", "REF", "SEQ" };
        static readonly WdFieldType[] types = { WdFieldType.wdFieldLink, WdFieldType.wdFieldDocProperty, WdFieldType.wdFieldRef, WdFieldType.wdFieldSequence };
        internal static WdFieldType KeywordType(string word) { int i = Array.IndexOf(keywords, word?.ToUpperInvariant()); return i < 0 ? WdFieldType.wdFieldEmpty : types[i]; }
        internal static string Keyword(WdFieldType t) { int i = Array.IndexOf(types, t); return i < 0 ? null : keywords[i]; }
        static bool Has(List<string> t, string sw) => t.Skip(1).Any(x => string.Equals(x, sw, StringComparison.OrdinalIgnoreCase));

        public bool Update()
        {
            var t = Tokens();
            string arg = t.Skip(1).FirstOrDefault(x => !x.StartsWith("\\"));
            switch (Type)
            {
                case WdFieldType.wdFieldDocProperty:
                    var p = ((IEnumerable)story.Doc.props).Cast<Core.DocumentProperty>().FirstOrDefault(x => string.Equals(x.Name, arg, StringComparison.OrdinalIgnoreCase));
                    Result.Text = p == null ? "Error! Unknown document property name." : Convert.ToString(p.Value, CultureInfo.CurrentCulture);
                    break;
                case WdFieldType.wdFieldRef:
                    Result.Text = story.Doc.Bookmarks.Exists(arg) ? story.Doc.Bookmarks[arg].Range.Text : "Error! Reference source not found.";
                    break;
                case WdFieldType.wdFieldSequence:
                    Result.Text = Has(t, "\\h") ? "" : SeqNumber(arg).ToString();
                    break;
                case WdFieldType.wdFieldLink:
                    UpdateLink(t);
                    break;
            }
            return true;
        }

        int SeqNumber(string id)
        {
            int n = 0;
            foreach (var f in story.AllFields().Where(f => f.Type == WdFieldType.wdFieldSequence))
            {
                var t = f.Tokens();
                if (!string.Equals(t.Skip(1).FirstOrDefault(), id, StringComparison.OrdinalIgnoreCase)) continue;
                int r = t.FindIndex(x => string.Equals(x, "\\r", StringComparison.OrdinalIgnoreCase));
                n = r > 0 && r + 1 < t.Count && int.TryParse(t[r + 1], out int v) ? v : Has(t, "\\c") ? n : n + 1;
                if (f == this) break;
            }
            return n;
        }

        void UpdateLink(List<string> t)
        {
            string item = t.Count > 3 && !t[3].StartsWith("\\") ? t[3] : "";
            object[,] v = Application.LinkSource?.Invoke(new LinkFormat(this).SourceFullName, item);
            var res = Result;
            if (Has(t, "\\p") || Has(t, "\\b"))
            {
                if (res.InlineShapes.Count > 0) return;
                res.Text = Story.Picture.ToString();
                story.Shapes.Add(new InlineShape(story, story.NewMark(res.Start)) { Width = v == null ? 0 : 48 * v.GetLength(1), Height = v == null ? 0 : 15 * v.GetLength(0) });
            }
            else if (v == null) return;
            else
            {
                int r0 = v.GetLowerBound(0), c0 = v.GetLowerBound(1);
                Func<int, int, string> cell = (r, c) => Convert.ToString(v[r0 + r - 1, c0 + c - 1], CultureInfo.CurrentCulture);
                if (Has(t, "\\h") || Has(t, "\\r"))
                {
                    // \f 2 and \f 5 keep the destination's formatting: the new table takes the old one's style
                    int f = t.FindIndex(x => x == "\\f");
                    string keep = f > 0 && f + 1 < t.Count && (t[f + 1] == "2" || t[f + 1] == "5") ? res.Tables.Cast<Table>().FirstOrDefault()?.style : null;
                    Table.Create(res, v.GetLength(0), v.GetLength(1), cell).style = keep;
                }
                else res.Text = string.Join("\r", Enumerable.Range(1, v.GetLength(0)).Select(r => string.Join("\t", Enumerable.Range(1, v.GetLength(1)).Select(c => cell(r, c)))));
            }
        }
    }

    public class LinkFormat
    {
        readonly Field fld;
        internal LinkFormat(Field fld) { this.fld = fld; }
        // the third word of the code, with the doubled backslashes of a field code made single
        public string SourceFullName => (fld.Tokens().Skip(2).FirstOrDefault() ?? "").Replace("\\\\", "\\");
        public string SourceName => SourceFullName.Substring(SourceFullName.LastIndexOfAny(new[] { '\\', '/' }) + 1);
        public string SourcePath => SourceFullName.Substring(0, Math.Max(0, SourceFullName.LastIndexOfAny(new[] { '\\', '/' })));
        public bool AutoUpdate => fld.Tokens().Skip(3).Contains("\\a");
    }

    /// <summary>The fields of a whole part, or of those touching a range.</summary>
    public class Fields : IEnumerable
    {
        readonly Story story;
        readonly Range scope;
        internal Fields(Story story, Range scope) { this.story = story; this.scope = scope; }
        List<Field> Items() => story.AllFields().Where(f => scope == null || f.Span(out _, out int e) && scope.Touches(f.Begin.Pos, e + 1)).ToList();
        public int Count => Items().Count;
        public Field this[int Index] => Items()[Index - 1];
        public IEnumerator GetEnumerator() => Items().GetEnumerator();
        public int Update() { Items().ForEach(f => f.Update()); return 0; }
        public void ToggleShowCodes() => Items().ForEach(f => f.ShowCodes = !f.ShowCodes);

        public Field Add(Range Range, ref object Type, ref object Text, ref object PreserveFormatting) => Add(Range, Type, Text, PreserveFormatting);

        /// <summary>Replaces the range with a new field, coded " KEYWORD Text " (or just Text for an empty field), and updates it.</summary>
        public Field Add(Range Range, object Type = null, object Text = null, object PreserveFormatting = null)
        {
            string kw = Story.Given(Type) ? Field.Keyword((WdFieldType)Convert.ToInt32(Type)) : null;
            string text = Story.Given(Text) ? Text.ToString() : "";
            string code = kw == null ? text : " " + kw + " " + text + (Story.Given(PreserveFormatting) && Convert.ToBoolean(PreserveFormatting) ? " \\* MERGEFORMAT " : " ");
            int s = Range.story.Replace(Range.start, Range.end, Story.FieldBegin + code + Story.FieldSep + Story.FieldEnd);
            var f = Range.story.AllFields().First(x => x.Begin.Pos == s);
            f.Update();
            return f;
        }
    }

    public class Bookmark
    {
        internal readonly Range range;
        readonly Bookmarks owner;
        internal Bookmark(Bookmarks owner, string name, Range range) { this.owner = owner; Name = name; this.range = range; }
        public string Name { get; }
        public Range Range => new Range(range.story, range.start, range.end);
        public void Delete() => owner.Items.Remove(this);
    }

    public class Bookmarks : IEnumerable
    {
        internal readonly List<Bookmark> Items = new List<Bookmark>();
        readonly Document doc;
        internal Bookmarks(Document doc) { this.doc = doc; }
        public int Count => Items.Count;
        public Bookmark this[object Index] => Index is string n ? Items.First(b => string.Equals(b.Name, n, StringComparison.OrdinalIgnoreCase)) : Items.OrderBy(b => b.Name).ElementAt(Convert.ToInt32(Index) - 1);
        public bool Exists(string Name) => Items.Any(b => string.Equals(b.Name, Name, StringComparison.OrdinalIgnoreCase));
        public IEnumerator GetEnumerator() => Items.OrderBy(b => b.Name).ToList().GetEnumerator();
        public Bookmark Add(string Name, ref object Range) => Add(Name, Range);

        /// <summary>Marks the range (or the selection); a bookmark of the same name moves there.</summary>
        public Bookmark Add(string Name, object Range = null)
        {
            var r = Range as Range ?? doc.ActiveWindow.Selection.Range;
            Items.RemoveAll(b => string.Equals(b.Name, Name, StringComparison.OrdinalIgnoreCase));
            var bk = new Bookmark(this, Name, new Range(r.story, r.start, r.end));
            Items.Add(bk);
            return bk;
        }
    }
}
