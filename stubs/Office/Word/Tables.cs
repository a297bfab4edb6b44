/*
 * Stand-in for part of the Word object model: tables (rows, cells, widths, floating position),
 * inline pictures, the section with its page setup and headers and footers, and Global. A table is
 * its cells' text in the part's text, each cell ended by \a, row after row from an anchor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Word
{
    public enum WdRelativeVerticalPosition { wdRelativeVerticalPositionMargin = 0, wdRelativeVerticalPositionPage = 1, wdRelativeVerticalPositionParagraph = 2, wdRelativeVerticalPositionLine = 3 }
    public enum WdRelativeHorizontalPosition { wdRelativeHorizontalPositionMargin = 0, wdRelativeHorizontalPositionPage = 1, wdRelativeHorizontalPositionColumn = 2, wdRelativeHorizontalPositionCharacter = 3 }
    public enum WdHeaderFooterIndex { wdHeaderFooterPrimary = 1, wdHeaderFooterFirstPage = 2, wdHeaderFooterEvenPages = 3 }

    public class Table
    {
        internal readonly Story story;
        internal readonly Mark Begin;
        internal readonly int rows, cols;
        internal readonly float[,] widths;
        internal readonly int[] heading;
        internal string style;

        internal Table(Story story, Mark begin, int rows, int cols)
        {
            this.story = story; Begin = begin; this.rows = rows; this.cols = cols;
            widths = new float[rows, cols];
            // Every cell starts at the same fixed width in this stub, 451.3 points split evenly
            // over the columns, whereas Word reports each cell's width from the table as laid out
            // in the document.
            for (int r = 0; r < rows; r++) for (int c = 0; c < cols; c++) widths[r, c] = 451.3f / cols;
            heading = new int[rows];
            Rows = new Rows(this);
        }

        /// <summary>Replaces the range with a table of the given size and cell texts.</summary>
        internal static Table Create(Range at, int rows, int cols, Func<int, int, string> text)
        {
            var sb = new StringBuilder();
            for (int r = 1; r <= rows; r++) for (int c = 1; c <= cols; c++) sb.Append(text(r, c).Replace(Story.CellEnd, ' ')).Append(Story.CellEnd);
            at.Text = sb.ToString();
            var t = new Table(at.story, at.story.NewMark(at.start), rows, cols);
            at.story.TableObjs.Add(t);
            return t;
        }

        internal List<int> CellEnds()
        {
            var ends = new List<int>();
            for (int i = Begin.Pos; i < story.Length && ends.Count < rows * cols; i++) if (story.Text[i] == Story.CellEnd) ends.Add(i);
            return ends;
        }
        internal int EndPos => CellEnds().DefaultIfEmpty(Begin.Pos - 1).Last() + 1;
        internal Range CellRange(int r, int c, bool rowEnd = false)
        {
            var ends = CellEnds();
            int k = (r - 1) * cols + c - 1;
            return new Range(story, k == 0 ? Begin.Pos : ends[k - 1] + 1, rowEnd ? ends[k] + 1 : ends[k]);
        }

        public Rows Rows { get; }
        public Range Range => new Range(story, Begin.Pos, EndPos);
        public float PreferredWidth { get; set; }
        public bool ApplyStyleHeadingRows { get; set; }
        public Application Application => story.Doc.Application;
        public Style get_Style() => style == null ? null : new Style(style);
        public void set_Style(ref object Style) => style = Story.StyleName(Style);
    }

    public class Tables : IEnumerable
    {
        readonly List<Table> items;
        internal Tables(Story story, Range scope) { items = story.TableObjs.Where(t => scope == null || scope.Touches(t.Begin.Pos, t.EndPos)).OrderBy(t => t.Begin.Pos).ToList(); }
        public int Count => items.Count;
        /// <summary>
        /// An index outside 1 to Count throws the list's ArgumentOutOfRangeException in this stub,
        /// whereas Word raises a COMException for a collection member that does not exist.
        /// </summary>
        public Table this[int Index] => items[Index - 1];
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>The rows of a table; the floating-position settings are the table's.</summary>
    public class Rows : IEnumerable
    {
        readonly Table t;
        internal Rows(Table t) { this.t = t; }
        public int Count => t.rows;
        public Row this[int Index] => new Row(t, Index);
        public IEnumerator GetEnumerator() => Enumerable.Range(1, t.rows).Select(i => this[i]).GetEnumerator();
        public int WrapAroundText { get; set; }
        public int AllowOverlap { get; set; }
        public int AllowBreakAcrossPages { get; set; } = -1;
        public float VerticalPosition { get; set; }
        public float HorizontalPosition { get; set; }
        public WdRelativeVerticalPosition RelativeVerticalPosition { get; set; } = WdRelativeVerticalPosition.wdRelativeVerticalPositionParagraph;
        public WdRelativeHorizontalPosition RelativeHorizontalPosition { get; set; } = WdRelativeHorizontalPosition.wdRelativeHorizontalPositionColumn;
        public float DistanceTop { get; set; }
        public float DistanceBottom { get; set; }
        public float DistanceLeft { get; set; }
        public float DistanceRight { get; set; }
    }

    public class Row
    {
        readonly Table t;
        readonly int index;
        /// <summary>
        /// An index outside 1 to the row count throws ArgumentOutOfRangeException with Word's
        /// message text in this stub, whereas Word raises a COMException.
        /// </summary>
        internal Row(Table t, int index) { this.t = t; this.index = index; if (index < 1 || index > t.rows) throw new ArgumentOutOfRangeException(nameof(index), "The requested member of the collection does not exist."); }
        public Cells Cells => new Cells(t, index);
        public Range Range => new Range(t.story, t.CellRange(index, 1).Start, t.CellRange(index, t.cols, true).End);
        public int HeadingFormat { get => t.heading[index - 1]; set => t.heading[index - 1] = value; }
    }

    public class Cells : IEnumerable
    {
        readonly Table t;
        readonly int row;
        internal Cells(Table t, int row) { this.t = t; this.row = row; }
        public int Count => t.cols;
        public Cell this[int Index] => Index >= 1 && Index <= t.cols ? new Cell(t, row, Index) : throw new ArgumentOutOfRangeException(nameof(Index), "The requested member of the collection does not exist.");
        public IEnumerator GetEnumerator() => Enumerable.Range(1, t.cols).Select(i => this[i]).GetEnumerator();
    }

    public class Cell
    {
        readonly Table t;
        internal Cell(Table t, int row, int column) { this.t = t; RowIndex = row; ColumnIndex = column; }
        public int RowIndex { get; }
        public int ColumnIndex { get; }
        public float Width { get => t.widths[RowIndex - 1, ColumnIndex - 1]; set => t.widths[RowIndex - 1, ColumnIndex - 1] = value; }
        public Range Range => t.CellRange(RowIndex, ColumnIndex);
    }

    public class InlineShape
    {
        internal readonly Story story;
        internal readonly Mark Begin;
        internal InlineShape(Story story, Mark begin) { this.story = story; Begin = begin; }
        /// <summary>
        /// In this stub Width and Height are only stored, so setting one never changes the other
        /// and LockAspectRatio has no effect; in Word, with LockAspectRatio true, changing one
        /// dimension scales the other.
        /// </summary>
        public float Width { get; set; }
        public float Height { get; set; }
        public MsoTriState LockAspectRatio { get; set; } = MsoTriState.msoTrue;
        public Range Range => new Range(story, Begin.Pos, Begin.Pos + 1);
    }

    public class InlineShapes : IEnumerable
    {
        readonly List<InlineShape> items;
        internal InlineShapes(Story story, Range scope) { items = story.Shapes.Where(p => scope.Touches(p.Begin.Pos, p.Begin.Pos + 1)).OrderBy(p => p.Begin.Pos).ToList(); }
        public int Count => items.Count;
        public InlineShape this[int Index] => items[Index - 1];
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class PageSetup
    {
        public int OddAndEvenPagesHeaderFooter { get; set; }
        public int DifferentFirstPageHeaderFooter { get; set; }
        /// <summary>
        /// This stub's page width is a fixed default whatever the opened document holds, whereas
        /// Word reports the document's own page width.
        /// </summary>
        public float PageWidth { get; set; } = 595.3f;
    }

    public class HeaderFooter
    {
        readonly Story story;
        internal HeaderFooter(Story story, WdHeaderFooterIndex index) { this.story = story; Index = index; }
        public WdHeaderFooterIndex Index { get; }
        public Range Range => new Range(story, 0, story.Length);
    }

    public class HeadersFooters : IEnumerable
    {
        readonly Document doc;
        readonly string kind;
        internal HeadersFooters(Document doc, string kind) { this.doc = doc; this.kind = kind; }
        public int Count => 3;
        public HeaderFooter this[WdHeaderFooterIndex Index] => new HeaderFooter(doc.Part(kind + (int)Index), Index);
        public IEnumerator GetEnumerator() => Enumerable.Range(1, 3).Select(i => this[(WdHeaderFooterIndex)i]).GetEnumerator();
    }

    /// <summary>A document here has one section.</summary>
    public class Section
    {
        internal Section(Document doc) { Headers = new HeadersFooters(doc, "header"); Footers = new HeadersFooters(doc, "footer"); }
        public HeadersFooters Headers { get; }
        public HeadersFooters Footers { get; }
        public PageSetup PageSetup { get; } = new PageSetup();
    }

    public class Sections : IEnumerable
    {
        readonly Section section;
        internal Sections(Section section) { this.section = section; }
        public int Count => 1;
        public Section this[int Index] => Index == 1 ? section : throw new ArgumentOutOfRangeException(nameof(Index), "The requested member of the collection does not exist.");
        public IEnumerator GetEnumerator() => new[] { section }.GetEnumerator();
    }

    public class Global
    {
        public float CentimetersToPoints(float Centimeters) => Centimeters * 72f / 2.54f;
    }
}
