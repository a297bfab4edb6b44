/*
 * Stand-in for part of the Word object model: the application, its documents, each document's
 * window, view and selection, and the enums the add-in passes. Documents are kept in memory and
 * read and written as files of DocumentFile's format. A LINK field's source is read from the stand-in Excel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// Holds Word documents in memory, each with its body story, named parts, bookmarks, one
    /// section and one window whose selection is a range over a story. Documents.Add and Open fill
    /// a document through DocumentFile and make it the active one, and Close removes it and makes
    /// the last remaining document active. Saving in most formats writes DocumentFile's format and
    /// renames the document, while PDF and text write the visible body as plain text.
    /// </summary>
    public enum WdFieldShading { wdFieldShadingNever = 0, wdFieldShadingAlways = 1, wdFieldShadingWhenSelected = 2 }
    public enum WdUnits { wdCharacter = 1, wdWord = 2, wdSentence = 3, wdParagraph = 4, wdLine = 5, wdStory = 6 }
    public enum WdSaveFormat { wdFormatDocument = 0, wdFormatTemplate = 1, wdFormatText = 2, wdFormatXMLDocument = 12, wdFormatDocumentDefault = 16, wdFormatPDF = 17 }
    public enum WdSaveOptions { wdDoNotSaveChanges = 0, wdSaveChanges = -1, wdPromptToSaveChanges = -2 }

    public class _Application
    {
        internal readonly List<Document> docs = new List<Document>();
        internal Document active;
        internal int created;

        public Documents Documents => new Documents((Application)this);
        public Document ActiveDocument => active ?? throw new COMException("This command is not available because no document is open.", unchecked((int)0x800A1098));
        public Window ActiveWindow => ActiveDocument.ActiveWindow;
        public Selection Selection => ActiveWindow.Selection;
        public bool ScreenUpdating { get; set; } = true;
        public bool Visible { get; set; }
        public string StatusBar { get; set; } = "";
        // no screen here: redrawing and bringing Word to the front have nothing to do
        public void ScreenRefresh() { }
        public void Activate() { }
    }

    public class Application : _Application
    {
        /// <summary>Gives a LINK field the values of (source file, item), or null; Field.Update shows them. A host may set its own.</summary>
        public static Func<string, string, object[,]> LinkSource = ExcelSource;

        // As Word reads a link through OLE: the item (a reference or name) of the workbook open in a running Excel,
        // else of the file, opened in an Excel started for the reading; null when it cannot be read.
        static object[,] ExcelSource(string file, string item)
        {
            Excel.Application xl = null;
            try
            {
                string full = Path.GetFullPath(file);
                var wb = Excel.Application.Running.SelectMany(x => x.Workbooks.Items).FirstOrDefault(w => string.Equals(w.FullName, full, StringComparison.OrdinalIgnoreCase));
                if (wb == null && File.Exists(full)) wb = (xl = new Excel.Application()).Workbooks.Open(full);
                var r = wb?.Resolve(item, wb.Active);
                return r == null ? null : r.Value as object[,] ?? new object[,] { { r.Value } };
            }
            catch (Exception) { return null; }
            finally { xl?.Quit(); }
        }
    }

    public class Documents : IEnumerable
    {
        readonly Application app;
        internal Documents(Application app) { this.app = app; }
        public int Count => app.docs.Count;
        public Document this[object Index] => Index is string n ? app.docs.First(d => d.Name == n || d.FullName == n) : app.docs[Convert.ToInt32(Index) - 1];
        public IEnumerator GetEnumerator() => app.docs.ToList().GetEnumerator();

        /// <summary>A new document, holding a copy of the template file's content when one is named.</summary>
        public Document Add(object Template = null, object NewTemplate = null, object DocumentType = null, object Visible = null)
        {
            var d = new Document(app, null);
            if (Story.Given(Template)) DocumentFile.Load(d, Template.ToString());
            d.Saved = true;
            return d.Opened();
        }

        /// <summary>
        /// ReadOnly, the passwords, Visible and the other options are ignored, so the document
        /// always opens editable, unlike Word, which honours ReadOnly.
        /// </summary>
        public Document Open(object FileName, object ConfirmConversions = null, object ReadOnly = null, object AddToRecentFiles = null,
            object PasswordDocument = null, object PasswordTemplate = null, object Revert = null, object WritePasswordDocument = null,
            object WritePasswordTemplate = null, object Format = null, object Encoding = null, object Visible = null, object OpenAndRepair = null,
            object DocumentDirection = null, object NoEncodingDialog = null, object XMLTransform = null)
        {
            var d = new Document(app, Path.GetFullPath(FileName.ToString()));
            DocumentFile.Load(d, d.FullName);
            d.Saved = true;
            return d.Opened();
        }
    }

    public class _Document
    {
        internal readonly Story Body;
        internal readonly Dictionary<string, Story> Parts = new Dictionary<string, Story>();
        internal readonly Core.DocumentProperties props;
        internal string path;
        readonly string newName;

        internal _Document(Application app, string path)
        {
            Application = app;
            this.path = path;
            if (path == null) newName = "Document" + ++app.created;
            Body = new Story((Document)this);
            props = new Core.DocumentProperties(this);
            Bookmarks = new Bookmarks((Document)this);
            Section = new Section((Document)this);
            Sections = new Sections(Section);
            ActiveWindow = new Window((Document)this);
        }
        internal readonly Section Section;
        internal Story Part(string name) => Parts.TryGetValue(name, out var s) ? s : Parts[name] = new Story((Document)this);
        internal Document Opened() { Application.docs.Add((Document)this); Activate(); return (Document)this; }

        public Application Application { get; }
        public Fields Fields => new Fields(Body, null);
        public Tables Tables => new Tables(Body, null);
        public Bookmarks Bookmarks { get; }
        public Sections Sections { get; }
        public Range Content => new Range(Body, 0, Body.Length);
        public Range Range(object Start = null, object End = null) =>
            new Range(Body, Story.Given(Start) ? Convert.ToInt32(Start) : 0, Story.Given(End) ? Convert.ToInt32(End) : Body.Length);
        public dynamic CustomDocumentProperties => props;
        public Window ActiveWindow { get; }
        public bool Saved { get; set; } = true;
        public string FullName => path ?? newName;
        public string Name => path == null ? newName : System.IO.Path.GetFileName(path);
        public string Path => path == null ? "" : System.IO.Path.GetDirectoryName(path);
        public void Activate() => Application.active = (Document)this;

        public void Save() => SaveAs(FullName);

        /// <summary>wdFormatPDF and wdFormatText export the shown text; other formats write the document file and rename the document.</summary>
        public void SaveAs(object FileName = null, object FileFormat = null)
        {
            string file = System.IO.Path.GetFullPath(Story.Given(FileName) ? FileName.ToString() : FullName);
            int format = Story.Given(FileFormat) ? Convert.ToInt32(FileFormat) : 0;
            // The "PDF" written here is a plain text file, not a PDF as Word produces.
            if (format == (int)WdSaveFormat.wdFormatPDF || format == (int)WdSaveFormat.wdFormatText)
                File.WriteAllText(file, Body.Visible(0, Body.Length).Replace(Story.CellEnd, '\t').Replace("\u0001", "").Replace("\r", Environment.NewLine));
            else
            {
                DocumentFile.Save(this, file);
                path = file;
                Saved = true;
            }
        }

        public void Close(object SaveChanges = null, object OriginalFormat = null, object RouteDocument = null)
        {
            // When SaveChanges is omitted, changes are dropped without asking, unlike Word, whose
            // default is to prompt the user.
            if (Story.Given(SaveChanges) && Convert.ToInt32(SaveChanges) == (int)WdSaveOptions.wdSaveChanges) Save();
            Application.docs.Remove((Document)this);
            if (Application.active == this) Application.active = Application.docs.LastOrDefault();
        }
    }

    public class Document : _Document
    {
        internal Document(Application app, string path) : base(app, path) { }
    }

    public class View
    {
        public bool ShowFieldCodes { get; set; }
        public WdFieldShading FieldShading { get; set; } = WdFieldShading.wdFieldShadingWhenSelected;
    }

    public class Window
    {
        internal Window(Document doc) { Document = doc; Selection = new Selection(doc.Body); }
        public Document Document { get; }
        public View View { get; } = new View();
        public Selection Selection { get; }
        public void Activate() => Document.Activate();
    }

    public class Selection
    {
        Range r;
        internal Selection(Story story) { r = new Range(story, 0, 0); }
        internal void Set(Story story, int start, int end) => r = new Range(story, start, end);
        public void SetRange(int Start, int End) => Set(r.story, Start, End);
        public Range Range => new Range(r.story, r.start, r.end);
        public int Start { get => r.Start; set => r.Start = value; }
        public int End { get => r.End; set => r.End = value; }
        public Fields Fields => new Fields(r.story, r);
        public void TypeText(string Text) { r.Text = Text; r.start = r.end; }

        public int Delete(ref object Unit, ref object Count) => Delete(Unit, Count);

        /// <summary>As Word: an empty selection deletes Count characters after it (a field as a whole), else the selection.</summary>
        public int Delete(object Unit = null, object Count = null)
        {
            if (r.start == r.end)
            {
                r.end = Math.Min(r.start + (Story.Given(Count) ? Convert.ToInt32(Count) : 1), r.story.Length - 1);
                if (r.start < r.end && r.story.Text[r.start] == Story.FieldBegin) r.end = Whole(r.start, r.end).Item2;
            }
            int n = r.end - r.start;
            r.Text = "";
            return n;
        }

        /// <summary>Grows the selection to whole words (letters, digits and trailing spaces) or paragraphs; a field it cuts into is taken whole.</summary>
        public int Expand(object Unit = null)
        {
            int before = r.end - r.start, s = r.start, e = r.end;
            var text = r.story.Text;
            if (Story.Given(Unit) && Convert.ToInt32(Unit) == (int)WdUnits.wdParagraph)
            {
                var ps = r.Paragraphs.Cast<Paragraph>().ToList();
                s = ps.First().Range.Start; e = ps.Last().Range.End;
            }
            else
            {
                while (s > 0 && char.IsLetterOrDigit(text[s - 1])) s--;
                while (e < r.story.Length - 1 && char.IsLetterOrDigit(text[e])) e++;
                while (e < r.story.Length - 1 && text[e] == ' ') e++;
            }
            (r.start, r.end) = Whole(s, e);
            return r.end - r.start - before;
        }

        (int, int) Whole(int s, int e)
        {
            foreach (var f in r.story.AllFields())
                if (f.Span(out _, out int fe) && f.Begin.Pos < e && fe + 1 > s) { s = Math.Min(s, f.Begin.Pos); e = Math.Max(e, fe + 1); }
            return (s, e);
        }
    }
}
