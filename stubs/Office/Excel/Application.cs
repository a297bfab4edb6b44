/*
 * Stand-in for the Excel object model: the Application (workbooks, what is active and selected,
 * the calling cell of a worksheet function, Intersect/Union, WorksheetFunction, input boxes and
 * file dialogs answered from queues the host fills), its events, windows and dialogs. The Excels
 * running are listed, as OLE finds them, for Word's LINK fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    public delegate void AppEvents_WorkbookOpenEventHandler(Workbook Wb);
    public delegate void AppEvents_WorkbookActivateEventHandler(Workbook Wb);
    public delegate void AppEvents_AfterCalculateEventHandler();

    public class _Application
    {
        internal _Application() { Workbooks = new Workbooks((Application)this); Running.Add((Application)this); }
        /// <summary>The Excels running, as OLE finds them (the running object table): each from its start until Quit.</summary>
        internal static readonly List<Application> Running = new List<Application>();

        public Workbooks Workbooks { get; }
        public Workbook ActiveWorkbook { get; internal set; }
        public dynamic ActiveSheet => ActiveWorkbook?.ActiveSheet;
        public Window ActiveWindow => ActiveWorkbook?.Windows[1];
        public Range ActiveCell { get; private set; }
        /// <summary>What the user has selected: a Range, Chart, ChartObject, ChartArea, Picture, ...; the host may set it.</summary>
        public dynamic Selection { get; set; }
        public Chart ActiveChart => Selection is Chart c ? c : Selection is ChartArea a ? a.Chart : Selection is PlotArea p ? p.Chart : null;
        /// <summary>The cell (Range) a worksheet function is being called from; set by the host.</summary>
        public dynamic Caller { get; set; }
        public dynamic get_Caller(object Index = null) => Caller;

        public string Name => "Microsoft Excel";
        public bool Visible { get; set; }
        public bool ScreenUpdating { get; set; } = true;
        public bool DisplayAlerts { get; set; } = true;
        public bool EnableEvents { get; set; } = true;
        public XlCalculation Calculation { get; set; } = XlCalculation.xlCalculationAutomatic;
        /// <summary>A message, or false when Excel shows its own.</summary>
        public dynamic StatusBar { get; set; } = false;
        public int Hwnd => 0;
        public Microsoft.Office.Core.COMAddIns COMAddIns { get; } = new Microsoft.Office.Core.COMAddIns();
        public WorksheetFunction WorksheetFunction => new WorksheetFunction();
        public Dialogs Dialogs => new Dialogs((Application)this);
        public bool Quitted { get; private set; }
        public void Quit() { Quitted = true; Workbooks.Items.Clear(); Running.Remove((Application)this); }

        // Formulas are kept as text: calculating only counts and raises AfterCalculate.
        public int CalculationCount { get; private set; }
        public void Calculate() { CalculationCount++; AfterCalculate?.Invoke(); }
        public void CalculateFull() => Calculate();
        public void CalculateFullRebuild() => Calculate();

        public event AppEvents_WorkbookOpenEventHandler WorkbookOpen;
        public event AppEvents_WorkbookActivateEventHandler WorkbookActivate;
        public event AppEvents_AfterCalculateEventHandler AfterCalculate;
        internal void OnOpen(Workbook wb) => WorkbookOpen?.Invoke(wb);
        internal void Activated(Workbook wb) { if (ActiveWorkbook != wb) { ActiveWorkbook = wb; WorkbookActivate?.Invoke(wb); } }

        internal void Select(Range r)
        {
            r.Sheet.Activate();
            Selection = r;
            ActiveCell = new Range(r.Sheet, r.Row, r.Column, r.Row, r.Column);
        }

        /// <summary>Application.Range[...]: a reference or name, resolved against the active sheet.</summary>
        public RangeIndexer Range => new RangeIndexer(get_Range);
        public Range get_Range(object Cell1, object Cell2 = null) => ((Worksheet)ActiveSheet).get_Range(Cell1, Cell2);

        public Range Intersect(Range Arg1, Range Arg2, params object[] Args)
        {
            var result = Arg1;
            foreach (var r in new object[] { Arg2 }.Concat(Args ?? new object[0]).OfType<Range>())
            {
                if (result == null || r.Sheet != result.Sheet) return null;
                var parts = result.Parts.SelectMany(a => r.Parts.Select(b => a.Meet(b))).Where(m => m.HasValue).Select(m => m.Value).ToList();
                result = parts.Count == 0 ? null : new Range(r.Sheet, parts);
            }
            return result;
        }

        public Range Union(Range Arg1, Range Arg2, params object[] Args) =>
            new Range(Arg1.Sheet, new object[] { Arg1, Arg2 }.Concat(Args ?? new object[0]).OfType<Range>().SelectMany(r => r.Parts));

        /// <summary>User-defined functions by name, called when a defined name's formula is resolved to a range.</summary>
        public Dictionary<string, Func<object[], object>> Functions { get; } = new Dictionary<string, Func<object[], object>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Answers for InputBox, in order; an empty queue answers false, as Cancel does.</summary>
        public Queue<object> InputBoxAnswers { get; } = new Queue<object>();
        /// <summary>Answers for GetOpenFilename, GetSaveAsFilename and the Save As dialog (a path, or false for Cancel).</summary>
        public Queue<object> FileDialogAnswers { get; } = new Queue<object>();
        public List<string> Prompts { get; } = new List<string>();

        public dynamic InputBox(string Prompt, object Title = null, object Default = null, object Left = null, object Top = null,
            object HelpFile = null, object HelpContextID = null, object Type = null)
        { Prompts.Add(Prompt); return InputBoxAnswers.Count > 0 ? InputBoxAnswers.Dequeue() : false; }

        public dynamic GetOpenFilename(object FileFilter = null, object FilterIndex = null, object Title = null, object ButtonText = null, object MultiSelect = null)
        { Prompts.Add(Title as string); return FileDialogAnswers.Count > 0 ? FileDialogAnswers.Dequeue() : false; }

        public dynamic GetSaveAsFilename(object InitialFilename = null, object FileFilter = null, object FilterIndex = null, object Title = null, object ButtonText = null)
            => GetOpenFilename(FileFilter, FilterIndex, Title);
    }

    public class Application : _Application
    {
        public Application() { }
    }

    public class Window
    {
        internal Window(Workbook wb) { Parent = wb; }
        public dynamic Parent { get; }
        public bool Visible { get; set; } = true;
        public bool DisplayGridlines { get; set; } = true;
        public string Caption => ((Workbook)Parent).Name;
    }

    public class Windows : IEnumerable
    {
        internal readonly List<Window> Items = new List<Window>();
        public int Count => Items.Count;
        public Window this[object Index] => Items[Convert.ToInt32(Index) - 1];
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class Dialog
    {
        readonly Application app;
        readonly XlBuiltInDialog kind;
        internal Dialog(Application app, XlBuiltInDialog kind) { this.app = app; this.kind = kind; }

        // Save As takes the next file-dialog answer; a path saves the active workbook there.
        public bool Show(params object[] Args)
        {
            object answer = app.GetSaveAsFilename();
            if (!(answer is string path)) return false;
            if (kind == XlBuiltInDialog.xlDialogSaveAs) app.ActiveWorkbook.SaveAs(path);
            else app.Workbooks.Open(path);
            return true;
        }
    }

    public class Dialogs
    {
        readonly Application app;
        internal Dialogs(Application app) { this.app = app; }
        public Dialog this[XlBuiltInDialog Index] => new Dialog(app, Index);
    }

    /// <summary>The worksheet functions the add-in calls, computed on cell values (no formula engine).</summary>
    public class WorksheetFunction
    {
        static IEnumerable<object> Values(object o) => o is Range r ? r.Positions.Select(p => r.Sheet.CellAt(p.r, p.c, false)?.Value)
            : o is System.Array a ? a.Cast<object>() : new[] { o };

        static Exception Fail(string fn) => new COMException("Unable to get the " + fn + " property of the WorksheetFunction class", unchecked((int)0x800A03EC));

        // Excel's ordering: numbers < text (case-insensitive) < logicals.
        internal static int Compare(object a, object b)
        {
            int Rank(object v) => v is string ? 1 : v is bool ? 2 : 0;
            if (Rank(a) != Rank(b)) return Rank(a).CompareTo(Rank(b));
            if (a is string s) return string.Compare(s, (string)b, StringComparison.OrdinalIgnoreCase);
            if (a is bool x) return x.CompareTo((bool)b);
            return Convert.ToDouble(a is DateTime d ? d.ToOADate() : a).CompareTo(Convert.ToDouble(b is DateTime e ? e.ToOADate() : b));
        }

        public double Sum(params object[] Args) =>
            Args.Where(a => a != null && !(a is Missing)).SelectMany(Values).Where(v => v is double || v is int).Sum(v => Convert.ToDouble(v));

        public double CountA(params object[] Args) =>
            Args.Where(a => a != null && !(a is Missing)).SelectMany(Values).Count(v => v != null);

        /// <summary>Match type 0 (or false) finds the first equal value; 1 the largest value not above; -1 the smallest not below.</summary>
        public double Match(object Arg1, object Arg2, object Arg3 = null)
        {
            object key = Range.Normal(Arg1 is Range r ? r.Value : Arg1);
            int type = Arg3 == null || Arg3 is Missing ? 1 : Arg3 is bool b ? (b ? 1 : 0) : Convert.ToInt32(Arg3);
            var list = Values(Arg2).ToList();
            int found = -1;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] == null) continue;
                int cmp = Compare(list[i], key);
                if (type == 0) { if (cmp == 0) { found = i; break; } }
                else if (type > 0 ? cmp <= 0 : cmp >= 0) found = i;
                else break;
            }
            if (found < 0) throw Fail("Match");
            return found + 1;
        }

        public dynamic VLookup(object Arg1, object Arg2, object Arg3, object Arg4 = null)
        {
            var table = (Range)Arg2;
            int row = (int)Match(Arg1, table.Columns[1], Arg4 == null || Arg4 is Missing || Convert.ToBoolean(Arg4) ? 1 : 0);
            return table.Cells[row, Convert.ToInt32(Arg3)].Value;
        }
    }
}
