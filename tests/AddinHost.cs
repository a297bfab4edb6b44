/*
 * Loads AddinModule for tests against an Excel or Word application object, then drives it from
 * outside. Excel and Word both start in Load and then feed the application's events into the
 * module's private app-events component, which Control fetches by field name through reflection.
 * Click uses the same lookup to find a button and fire it. TempFile writes content to a new,
 * uniquely named temp file whose path a test can then open.
 */
using System;
using System.IO;
using System.Reflection;
using AddinExpress.MSO;
using AlteTor.Client.Office;
using Excel = Microsoft.Office.Interop.Excel;
using Word = Microsoft.Office.Interop.Word;

namespace AlteTor.Tests
{
    // Test helper: loads AddinModule the way stubs/OfficeHost does (Connect as Office does, the host
    // application's events handed to the module's app-events components) and acts on its controls.
    public static class AddinHost
    {
        public static string TempFile(string content, string ext = ".xml")
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ext);
            File.WriteAllText(path, content);
            return path;
        }

        static AddinModule Load(object app)
        {
            var module = new AddinModule();
            try { module.Connect(app); }
            catch (Exception) { } // AddinInitialize needs WPF, which Mono lacks (DESIGN.md)
            return module;
        }

        public static AddinModule Excel(Excel.Application app)
        {
            var module = Load(app);
            var events = Control<ADXExcelAppEvents>(module, "adxExcelEvents");
            // Only events raised after these lines reach the module, so a workbook opened before
            // AddinHost.Excel returns never gets WorkbookOpen.
            app.WorkbookOpen += wb => events.RaiseWorkbookOpen(wb);
            app.WorkbookActivate += wb => events.RaiseWorkbookActivate(wb);
            app.AfterCalculate += () => events.RaiseAfterCalculate();
            return module;
        }

        public static AddinModule Word(Word.Application app)
        {
            var module = Load(app);
            var doc = app.ActiveDocument;
            // This needs a document to be active already: one WindowActivate is raised now, and
            // nothing is forwarded for later windows.
            Control<ADXWordAppEvents>(module, "adxWordEvents").RaiseWindowActivate(doc, doc.ActiveWindow);
            return module;
        }

        /// <summary>
        /// GetField gives null for a misspelt name, so GetValue then throws NullReferenceException;
        /// a field of another type throws InvalidCastException at the cast.
        /// </summary>
        public static T Control<T>(AddinModule module, string field) =>
            (T)typeof(AddinModule).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(module);

        public static void Click(AddinModule module, string field)
        {
            object control = Control<object>(module, field);
            if (control is ADXRibbonButton button) button.PerformClick();
            else ((ADXCommandBarButton)control).PerformClick();
        }
    }
}
