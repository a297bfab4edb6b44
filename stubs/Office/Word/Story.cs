/*
 * Stand-in for part of the Word object model: the text of one part of a document (body, header,
 * footer) and Range over its character positions. As in Word, control characters in the text carry
 * the structure: \r ends a paragraph, \a (\u0007) ends a table cell, \u0013 code \u0014 result
 * \u0015 is a field and \u0001 is an inline picture. Every edit goes through Story.Replace, which
 * keeps paragraph formats, live ranges and the anchors of fields, tables and pictures in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Microsoft.Office.Interop.Word
{
    internal class Mark { public int Pos; public bool Dead; }

    internal class ParaProps
    {
        public string Style = "Normal";
        public int KeepWithNext;
        public float SpaceAfter, SpaceBefore;
        public ParaProps Copy() => (ParaProps)MemberwiseClone();
    }

    internal class Story
    {
        public const char FieldBegin = '\u0013', FieldSep = '\u0014', FieldEnd = '\u0015', CellEnd = '\a', Picture = '\u0001';
        public readonly Document Doc;
        public readonly StringBuilder Text = new StringBuilder("\r");
        public readonly List<ParaProps> Paras = new List<ParaProps> { new ParaProps() };
        public readonly List<Field> FieldObjs = new List<Field>();
        public readonly List<Table> TableObjs = new List<Table>();
        public readonly List<InlineShape> Shapes = new List<InlineShape>();
        readonly List<Mark> marks = new List<Mark>();
        readonly List<WeakReference<Range>> ranges = new List<WeakReference<Range>>();

        public Story(Document doc) { Doc = doc; }

        public static bool Given(object o) => o != null && !(o is System.Reflection.Missing);
        public static string StyleName(object style) => style is Style s ? s.NameLocal : style?.ToString();
        public static bool IsParaEnd(char c) => c == '\r' || c == CellEnd;
        public int Length => Text.Length;
        public string Slice(int s, int e) => Text.ToString(s, e - s);
        public int ParaIndex(int pos) { int n = 0; for (int i = 0; i < pos; i++) if (IsParaEnd(Text[i])) n++; return n; }

        public Mark NewMark(int pos) { var m = new Mark { Pos = pos }; marks.Add(m); return m; }
        public void Track(Range r) { ranges.RemoveAll(w => !w.TryGetTarget(out _)); ranges.Add(new WeakReference<Range>(r)); }

        /// <summary>Replaces [s,e) with text; anchors inside the replaced text die, live ranges move.</summary>
        public int Replace(int s, int e, string text)
        {
            e = Math.Min(e, Length - 1); s = Math.Min(s, e);
            int removed = 0, added = text.Count(IsParaEnd);
            for (int i = s; i < e; i++) if (IsParaEnd(Text[i])) removed++;
            int p0 = ParaIndex(s);
            Paras.RemoveRange(p0, removed);
            for (int i = 0; i < added; i++) Paras.Insert(p0, Paras[p0].Copy());
            Text.Remove(s, e - s).Insert(s, text);
            int d = text.Length - (e - s);
            foreach (var m in marks)
                if (m.Pos >= s && m.Pos < e) m.Dead = true;
                else if (m.Pos >= e) m.Pos += d;
            marks.RemoveAll(m => m.Dead);
            FieldObjs.RemoveAll(f => f.Begin.Dead);
            TableObjs.RemoveAll(t => t.Begin.Dead);
            Shapes.RemoveAll(p => p.Begin.Dead);
            foreach (var w in ranges)
                if (w.TryGetTarget(out Range r))
                {
                    bool collapsed = r.start == r.end;
                    r.start = Move(r.start, s, e, d, true);
                    r.end = Math.Max(r.start, Move(r.end, s, e, d, collapsed));
                }
            Doc.Saved = false;
            return s;
        }

        // An insertion point moves past text inserted at it when 'after' is set.
        static int Move(int p, int s, int e, int d, bool after) =>
            p > e || (p == e && (s < e || after)) ? p + d : p > s ? s : p;

        /// <summary>The fields of this part in document order, each found from its \u0013 and kept as one object while it lives.</summary>
        public List<Field> AllFields()
        {
            var list = new List<Field>();
            for (int i = 0; i < Length; i++)
                if (Text[i] == FieldBegin)
                {
                    var f = FieldObjs.FirstOrDefault(x => x.Begin.Pos == i);
                    if (f == null) { f = new Field(this, NewMark(i)); FieldObjs.Add(f); }
                    if (f.Span(out _, out _)) list.Add(f);
                }
            return list;
        }

        /// <summary>Text as shown with field codes hidden: markers and codes left out, results kept.</summary>
        public string Visible(int s, int e)
        {
            var sb = new StringBuilder();
            var hide = new Stack<bool>();
            bool hidden = false;
            for (int i = s; i < e; i++)
            {
                char c = Text[i];
                if (c == FieldBegin) { hide.Push(hidden); hidden = true; }
                else if (c == FieldSep) hidden = hide.Count > 0 && hide.Peek();
                else if (c == FieldEnd) hidden = hide.Count > 0 && hide.Pop();
                else if (!hidden) sb.Append(c);
            }
            return sb.ToString();
        }
    }

    public class Range
    {
        internal readonly Story story;
        internal int start, end;
        internal Range(Story story, int start, int end) { this.story = story; this.end = Math.Min(end, story.Length); this.start = Math.Min(start, this.end); story.Track(this); }

        public int Start { get => start; set { start = value; end = Math.Max(end, value); } }
        public int End { get => end; set { end = value; start = Math.Min(start, value); } }
        public string Text
        {
            // as Word's through COM, the text of an empty range comes back null
            get { string t = story.Visible(start, end); return t.Length == 0 ? null : t; }
            set { start = story.Replace(start, end, value ?? ""); end = start + (value ?? "").Length; }
        }
        public Document Document => story.Doc;
        public Application Application => story.Doc.Application;
        public Fields Fields => new Fields(story, this);
        public Tables Tables => new Tables(story, this);
        public InlineShapes InlineShapes => new InlineShapes(story, this);
        public Paragraphs Paragraphs => new Paragraphs(story, this);
        public ParagraphFormat ParagraphFormat => new ParagraphFormat(Paragraphs);
        public Sections Sections => story.Doc.Sections;
        public void Select() => story.Doc.ActiveWindow.Selection.SetRange(start, end);
        internal bool Touches(int s, int e) => start < e && end > s || start == end && s <= start && start < e;
    }

    public class Style
    {
        public Style(string name) { NameLocal = name; }
        public string NameLocal { get; }
    }

    public class Paragraph
    {
        internal Paragraph(Story story, int s, int e) { Range = new Range(story, s, e); }
        public Range Range { get; }
        internal ParaProps Props => Range.story.Paras[Range.story.ParaIndex(Range.End - 1)];
        public Style get_Style() => new Style(Props.Style);
        public void set_Style(ref object Style) => Props.Style = Story.StyleName(Style);
        public int KeepWithNext { get => Props.KeepWithNext; set => Props.KeepWithNext = value; }
        public float SpaceAfter { get => Props.SpaceAfter; set => Props.SpaceAfter = value; }
        public float SpaceBefore { get => Props.SpaceBefore; set => Props.SpaceBefore = value; }
    }

    public class Paragraphs : IEnumerable
    {
        readonly List<Paragraph> items = new List<Paragraph>();
        internal Paragraphs(Story story, Range r)
        {
            int ps = r.start;
            while (ps > 0 && !Story.IsParaEnd(story.Text[ps - 1])) ps--;
            do
            {
                int pe = ps;
                while (pe < story.Length - 1 && !Story.IsParaEnd(story.Text[pe])) pe++;
                items.Add(new Paragraph(story, ps, pe + 1));
                ps = pe + 1;
            } while (ps < r.end && ps < story.Length);
        }
        public int Count => items.Count;
        public Paragraph this[int Index] => items[Index - 1];
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>Paragraph format of a range: reading gives the first paragraph's value, setting changes every paragraph.</summary>
    public class ParagraphFormat
    {
        readonly List<Paragraph> paras;
        internal ParagraphFormat(Paragraphs p) { paras = p.Cast<Paragraph>().ToList(); }
        public int KeepWithNext { get => paras[0].KeepWithNext; set => paras.ForEach(p => p.KeepWithNext = value); }
        public float SpaceAfter { get => paras[0].SpaceAfter; set => paras.ForEach(p => p.SpaceAfter = value); }
        public float SpaceBefore { get => paras[0].SpaceBefore; set => paras.ForEach(p => p.SpaceBefore = value); }
    }
}
