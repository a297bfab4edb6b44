/*
 * Stand-in for Office hosting the add-in: Excel or Word opens a file, loads AddinModule (Connect, then
 * the application's events handed to the module's ADXExcelAppEvents / ADXWordAppEvents), and the user
 * acts on it: selects, clicks ribbon and menu controls, calls worksheet functions, runs macros that
 * create the project's COM classes by ProgId. One command per argument, else one per line of standard
 * input (README, "Starting the add-in"). An exception from the add-in is printed as Office reports an
 * add-in error, and the next command runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AddinExpress.MSO;
using AlteTor.Client.Office;
using Excel = Microsoft.Office.Interop.Excel;
using Word = Microsoft.Office.Interop.Word;

namespace OfficeHost
{
    static partial class Program
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly string[] ComAssemblies = { "DPT", "AlteTor", "AlteTor.Client.Office", "AlteTor.Scholar" };
        static readonly Dictionary<string, object> instances = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        static AddinModule module;
        static Excel.Application xl;
        static Word.Application wd;

        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length < 2 || args[0] != "excel" && args[0] != "word")
            {
                Console.Error.WriteLine("usage: OfficeHost excel|word FILE [COMMAND...]");
                return 2;
            }
            AnswerDialogs();
            module = new AddinModule();
            object app = args[0] == "excel" ? (object)(xl = new Excel.Application()) : wd = new Word.Application();
            Guard("AddinInitialize", () => module.Connect(app));
            try
            {
                if (xl != null)
                {
                    var wb = xl.Workbooks.Open(args[1]);
                    Console.WriteLine("opened " + wb.FullName);
                    var events = (ADXExcelAppEvents)Field("adxExcelEvents");
                    Guard("WorkbookOpen", () => events.RaiseWorkbookOpen(wb));
                    Guard("WorkbookActivate", () => events.RaiseWorkbookActivate(wb));
                    // Only WorkbookOpen, WorkbookActivate and AfterCalculate reach the module from
                    // this host. Excel raises many more application events, such as selection and
                    // sheet changes, that the module never gets here.
                    xl.WorkbookOpen += b => Guard("WorkbookOpen", () => events.RaiseWorkbookOpen(b));
                    xl.WorkbookActivate += b => Guard("WorkbookActivate", () => events.RaiseWorkbookActivate(b));
                    xl.AfterCalculate += () => Guard("AfterCalculate", events.RaiseAfterCalculate);
                }
                else
                {
                    var doc = wd.Documents.Open(args[1]);
                    Console.WriteLine("opened " + doc.FullName);
                    // A Word add-in gets only this one WindowActivate for the opened document in
                    // this host. Word raises further application events, such as document open and
                    // selection change, that the module never gets here.
                    Guard("WindowActivate", () => ((ADXWordAppEvents)Field("adxWordEvents")).RaiseWindowActivate(doc, doc.ActiveWindow));
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("cannot open " + args[1] + ": " + Innermost(e).Message);
                return 1;
            }
            foreach (var line in args.Length > 2 ? args.Skip(2) : Lines())
            {
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                try { Run(Tokens(line)); }
                catch (Exception e) { Console.WriteLine("error: " + Innermost(e).Message); }
            }
            return 0;
        }

        static IEnumerable<string> Lines() { string s; while ((s = Console.ReadLine()) != null) yield return s; }

        // Splits at spaces; a "quoted text" stays one token with its quotes ("" inside is one quote).
        static List<string> Tokens(string line)
        {
            var list = new List<string>();
            for (int i = 0; i < line.Length; i++)
            {
                if (line[i] == ' ') continue;
                int start = i;
                bool quoted = false;
                for (; i < line.Length && (quoted || line[i] != ' '); i++) if (line[i] == '"') quoted = !quoted;
                list.Add(line.Substring(start, i - start));
            }
            return list;
        }

        static string Unquote(string t) => t.Length > 1 && t[0] == '"' && t[t.Length - 1] == '"' ? t.Substring(1, t.Length - 2).Replace("\"\"", "\"") : t;

        static void Run(List<string> t)
        {
            string Rest(int i) => string.Join(" ", t.Skip(i).Select(Unquote));
            if (xl == null && new[] { "calc", "call", "inputbox" }.Contains(t[0].ToLowerInvariant())) throw new ArgumentException(t[0] + " is an Excel command");
            switch (t[0].ToLowerInvariant())
            {
                case "select": if (xl != null) SelectExcel(Rest(1)); else SelectWord(t.Skip(1).ToList()); break;
                case "click": Act(t[1], c => c is ADXRibbonButton b ? () => b.PerformClick(Context) : c is ADXCommandBarButton cb ? cb.PerformClick : (Action)null); break;
                case "change": Act(t[1], c => c is ADXRibbonComboBox cb ? () => cb.PerformChange(Rest(2), Context) : (Action)null); break;
                case "menu":
                    Act(t[1], c => c is ADXRibbonMenu m ? () => { m.PerformCreate(Context); foreach (var k in m.Controls) Console.WriteLine("  " + Describe(null, k)); } : (Action)null);
                    break;
                case "controls": foreach (var (name, c) in Controls()) Console.WriteLine(Describe(name, c)); break;
                case "calc": xl.Calculate(); Console.WriteLine("calculated"); break;
                case "call": Call(t); break;
                case "progid": ProgId(t); break;
                case "show": if (xl != null) ShowExcel(Rest(1)); else ShowWord(Rest(1)); break;
                case "inputbox": xl.InputBoxAnswers.Enqueue(t.Count == 2 ? Value(t[1]) : Rest(1)); break;
                case "save":
                    // Saving here raises no WorkbookBeforeSave or DocumentBeforeSave event to the
                    // module, whereas Excel and Word raise those events before a save.
                    if (xl != null) { if (t.Count > 1) xl.ActiveWorkbook.SaveAs(Rest(1)); else xl.ActiveWorkbook.Save(); Console.WriteLine("saved " + xl.ActiveWorkbook.FullName); }
                    else { if (t.Count > 1) wd.ActiveDocument.SaveAs(Rest(1)); else wd.ActiveDocument.Save(); Console.WriteLine("saved " + wd.ActiveDocument.FullName); }
                    break;
                default: throw new ArgumentException("unknown command " + t[0]);
            }
        }

        // What Office passes a ribbon callback as its context: the window the control was used in.
        static object Context => xl != null ? (object)xl.ActiveWindow : wd.ActiveDocument.ActiveWindow;

        static object Field(string name) => typeof(AddinModule).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(module);

        static IEnumerable Kids(object c) => c is ADXRibbonContainer rc ? (IEnumerable)rc.Controls : c is ADXRibbonContextMenu rm ? rm.Controls
            : c is ADXContextMenu cm ? cm.Controls : (c as ADXCommandBarPopup)?.Controls;

        // The module's controls by field name, then what menus hold without a field (made by a dynamic menu).
        static List<(string name, object c)> Controls()
        {
            var list = typeof(AddinModule).GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Select(f => (name: f.Name, c: f.GetValue(module)))
                .Where(x => x.c is ADXRibbonControl || x.c is ADXCommandBarControl || x.c is ADXRibbonContextMenu || x.c is ADXContextMenu).ToList();
            for (int i = 0; i < list.Count; i++)
                foreach (var k in Kids(list[i].c) ?? new object[0])
                    if (!list.Any(x => x.c == k)) list.Add((null, k));
            return list;
        }

        static string Id(object c) => c is ADXRibbonControl r ? r.Id : (c as ADXCommandBarControl)?.ControlTag;
        static bool Enabled(object c) => (c as ADXRibbonControl)?.Enabled ?? true;

        static string Describe(string name, object c) => string.Format("{0,-28} {1,-38} {2,-20} {3}{4}", name ?? "-", Id(c) ?? "-", c.GetType().Name.Replace("ADX", ""),
            c is ADXRibbonControl r ? r.Caption : c is ADXCommandBarControl b ? b.Caption : c is ADXRibbonContextMenu rm ? string.Join(", ", rm.ContextMenuNames)
            : ((ADXContextMenu)c).CommandBarName, (c is ADXRibbonComboBox cb ? " = \"" + cb.Text + "\"" : "") + (Enabled(c) ? "" : " (disabled)"));

        // Finds a control by field name or Id and does what the user's gesture does to it; Office refuses a disabled one.
        static void Act(string id, Func<object, Action> gesture)
        {
            var all = Controls();
            var (name, c) = all.FirstOrDefault(x => string.Equals(x.name, id, StringComparison.OrdinalIgnoreCase));
            if (c == null) (name, c) = all.FirstOrDefault(x => string.Equals(Id(x.c), id, StringComparison.OrdinalIgnoreCase));
            if (c == null) throw new ArgumentException("no control " + id);
            var action = gesture(c) ?? throw new ArgumentException(id + " is a " + c.GetType().Name + ": not for this command");
            if (!Enabled(c)) Console.WriteLine(id + " is disabled");
            else Guard(name ?? Id(c), action);
        }

        static void Guard(string where, Action a)
        {
            try { a(); }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Console.WriteLine("DPT add-in error in " + where + ": " + e.GetType().FullName + ": " + e.Message);
                var inner = Innermost(e);
                if (inner != e) Console.WriteLine("  innermost: " + inner.GetType().FullName + ": " + inner.Message);
            }
        }

        static Exception Innermost(Exception e) { while (e.InnerException != null) e = e.InnerException; return e; }

        // Nobody is at the screen to answer a form or message box shown modally: print it and close it.
        static void AnswerDialogs()
        {
            var timer = new Timer { Interval = 300 };
            timer.Tick += (s, e) =>
            {
                foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    var text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f);
                    Console.WriteLine("[dialog] " + f.Text + (text == null ? "" : ": " + text) + " (closed)");
                    f.Close();
                }
            };
            timer.Start();
        }

        // A typed argument as Excel or a macro passes it: "text", TRUE/FALSE, a number, the active
        // workbook / sheet / document or the selection by that word, else (Excel) a reference or name.
        static object Value(string t) => t.StartsWith("\"") ? Unquote(t) : t.Equals("TRUE", StringComparison.OrdinalIgnoreCase) ? true
            : t.Equals("FALSE", StringComparison.OrdinalIgnoreCase) ? false : double.TryParse(t, NumberStyles.Float, Inv, out var d) ? d : (object)t;

        static object Arg(string t)
        {
            var v = Value(t);
            if (!(v is string) || t.StartsWith("\"")) return v;
            switch (t)
            {
                case "ActiveWorkbook": return xl.ActiveWorkbook;
                case "ActiveSheet": return xl.ActiveSheet;
                case "ActiveDocument": return wd.ActiveDocument;
                case "Selection": return xl != null ? xl.Selection : wd.Selection;
            }
            return xl != null ? ((Excel.Worksheet)xl.ActiveSheet).get_Range(t) : v;
        }

        // COM's coercion of an argument to the parameter's type; a cell reference gives its value to a non-Range parameter.
        static object Coerce(object v, Type t)
        {
            if (t.IsByRef) t = t.GetElementType();
            if (v == null || t == typeof(object) || t.IsInstanceOfType(v)) return v;
            if (v is Excel.Range r) v = r.Value;
            if (t == typeof(Excel.WorkbookConnection) && v is string s) return xl.ActiveWorkbook.Connections[s];
            var u = Nullable.GetUnderlyingType(t) ?? t;
            return u.IsEnum ? Enum.ToObject(u, Convert.ToInt32(v, Inv)) : Convert.ChangeType(v, u, Inv);
        }

        static IEnumerable<Type> Types(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); } // types built on WPF do not load under Mono
        }

        static MethodInfo Method(Type type, string name, int args) =>
            type.GetMethods(BindingFlags.Public | BindingFlags.Instance).Concat(type.GetInterfaces().SelectMany(i => i.GetMethods()))
                .Where(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase) && m.GetParameters().Length >= args
                    && m.GetParameters().Skip(args).All(p => p.IsOptional)).OrderBy(m => m.GetParameters().Length).FirstOrDefault()
            ?? throw new ArgumentException(type.Name + " has no method " + name + " taking " + args + " arguments");

        static object Invoke(object target, MethodInfo m, List<string> args) =>
            m.Invoke(target, m.GetParameters().Select((p, i) => i < args.Count ? Coerce(Arg(args[i]), p.ParameterType) : p.HasDefaultValue ? p.DefaultValue : Type.Missing).ToArray());

        // call CLASS.FUNCTION ARGS... [at CELL]: Excel calling a worksheet function of an ADXExcelAddinModule class.
        static void Call(List<string> t)
        {
            int at = t.FindLastIndex(s => s.Equals("at", StringComparison.OrdinalIgnoreCase));
            var caller = at > 1 ? ((Excel.Worksheet)xl.ActiveSheet).get_Range(t[at + 1]) : null;
            var args = t.Skip(2).Take((at > 1 ? at : t.Count) - 2).ToList();
            var parts = t[1].Split('.');
            var type = Types(typeof(AddinModule).Assembly).FirstOrDefault(x => x.IsSubclassOf(typeof(ADXExcelAddinModule)) && string.Equals(x.Name, parts[0], StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException("no worksheet-function class " + parts[0]);
            var m = Method(type, parts[1], args.Count);
            if (!instances.TryGetValue(type.FullName, out var o)) instances[type.FullName] = o = Activator.CreateInstance(type);
            object result = "#VALUE!";
            xl.Caller = caller;
            Guard(t[1], () => result = Invoke(o, m, args));
            xl.Caller = null;
            // In this host every ADXxlCVError is shown as #N/A whichever error it holds, whereas
            // Excel shows the cell error the value names, such as #DIV/0! or #REF!.
            if (result is ADXxlCVError) result = "#N/A";
            Console.WriteLine("= " + Text(result));
            if (caller == null) return;
            object v = result is Excel.Range r ? r.Value : result;
            if (v is Array a && a.Rank == 1)
            {
                var row = new object[1, a.Length];
                for (int i = 0; i < a.Length; i++) row[0, i] = a.GetValue(a.GetLowerBound(0) + i);
                v = row;
            }
            var cell = caller.get_Resize(1, 1);
            if (v is Array b) cell.get_Resize(b.GetLength(0), b.GetLength(1)).Value = b; else cell.Value = v;
        }

        // progid PROGID METHOD ARGS... | progid PROGID set PROP VALUE | progid PROGID PROP: a macro's CreateObject(PROGID), kept per ProgId.
        static void ProgId(List<string> t)
        {
            if (!instances.TryGetValue(t[1], out var o))
            {
                var type = ComAssemblies.SelectMany(a => Types(Assembly.Load(a)))
                    .FirstOrDefault(x => string.Equals(x.GetCustomAttribute<ProgIdAttribute>()?.Value, t[1], StringComparison.OrdinalIgnoreCase))
                    ?? throw new ArgumentException("no class with ProgId " + t[1]);
                // This host creates one object per ProgId and reuses it for later commands, so
                // state set by one command is still there for the next. In a macro, each
                // CreateObject call makes a new object.
                Guard(t[1], () => instances[t[1]] = Activator.CreateInstance(type));
                if (!instances.TryGetValue(t[1], out o)) return;
            }
            if (t[2].Equals("set", StringComparison.OrdinalIgnoreCase))
            {
                var p = o.GetType().GetProperty(t[3], BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase) ?? throw new ArgumentException("no property " + t[3]);
                Guard(t[1] + "." + p.Name, () => p.SetValue(o, Coerce(Arg(t[4]), p.PropertyType)));
                return;
            }
            var prop = t.Count == 3 ? o.GetType().GetProperty(t[2], BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase) : null;
            if (prop != null) { Guard(t[1] + "." + prop.Name, () => Console.WriteLine("= " + Text(prop.GetValue(o)))); return; }
            var m = Method(o.GetType(), t[2], t.Count - 3);
            Guard(t[1] + "." + m.Name, () =>
            {
                var result = Invoke(o, m, t.Skip(3).ToList());
                Console.WriteLine(m.ReturnType == typeof(void) ? "done" : "= " + Text(result));
            });
        }
    }
}
