/*
 * Stand-in for the Add-in Express framework's modules and host events: ADXAddinModule (the COM
 * add-in loaded by Excel and Word), ADXExcelAddinModule (base of the worksheet-function classes),
 * ADXExcelAppEvents / ADXWordAppEvents, with the delegates and enums the add-in uses.
 * What Office does is done by the host through plain methods: Connect (load the add-in),
 * RaiseWorkbookOpen / RaiseWorkbookActivate / RaiseAfterCalculate, RaiseWindowActivate.
 * Registration writes the keys Office reads into the current user's registry.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace AddinExpress.MSO
{
    public delegate void ADXEvents_EventHandler(object sender, EventArgs e);
    public delegate void ADXHostActiveObject_EventHandler(object sender, object hostObj);
    public delegate void ADXHostWindow_EventHandler(object sender, object hostObj, object window);

    [Flags] public enum ADXOfficeHostApp { ohaExcel = 1, ohaWord = 2 }
    public enum ADXxlCVError { xlErrNA = 2042 }

    public class ADXAddinModule : Component
    {
        IContainer container;

        public static ADXAddinModule CurrentInstance { get; private set; }
        public object HostApplication { get; private set; }
        public string AddinName { get; set; }
        public string Description { get; set; }
        public ADXOfficeHostApp SupportedApps { get; set; }
        public event ADXEvents_EventHandler AddinInitialize;

        public virtual IContainer GetContainer() => container ?? (container = new Container());

        // Office removes the add-in's command-bar controls; none are installed in a host here.
        public virtual void UninstallControls() { }

        // What Office does when it loads the add-in: hands over its Application, then AddinInitialize.
        // HostApplication and CurrentInstance are set before the event, so they stay set if a handler throws.
        public void Connect(object hostApplication)
        {
            HostApplication = hostApplication;
            CurrentInstance = this;
            AddinInitialize?.Invoke(this, EventArgs.Empty);
        }

        static string AddinKey(string app, Type t) =>
            @"Software\Microsoft\Office\" + app + @"\Addins\" + (Marshal.GenerateProgIdForType(t) ?? t.FullName);

        public static void ADXRegister(Type t)
        {
            using (var module = (ADXAddinModule)Activator.CreateInstance(t))
            foreach (ADXOfficeHostApp app in Enum.GetValues(typeof(ADXOfficeHostApp)))
                if (module.SupportedApps.HasFlag(app))
                    using (RegistryKey k = Registry.CurrentUser.CreateSubKey(AddinKey(app.ToString().Substring(3), t)))
                    {
                        k.SetValue("FriendlyName", module.AddinName ?? t.Name);
                        k.SetValue("Description", module.Description ?? "");
                        k.SetValue("LoadBehavior", 3);
                    }
        }

        public static void ADXUnregister(Type t)
        {
            foreach (ADXOfficeHostApp app in Enum.GetValues(typeof(ADXOfficeHostApp)))
                Registry.CurrentUser.DeleteSubKeyTree(AddinKey(app.ToString().Substring(3), t), false);
        }
    }

    // Excel calls the public methods of a class registered as Programmable as worksheet functions.
    public class ADXExcelAddinModule : Component
    {
        static string ClassKey(Type t) => @"Software\Classes\CLSID\{" + t.GUID.ToString().ToUpper() + @"}\Programmable";
        public static void ADXExcelAddinRegister(Type t) => Registry.CurrentUser.CreateSubKey(ClassKey(t)).Close();
        public static void ADXExcelAddinUnregister(Type t) => Registry.CurrentUser.DeleteSubKeyTree(ClassKey(t), false);
    }

    public class ADXExcelAppEvents : Component
    {
        public ADXExcelAppEvents(IContainer container) { container.Add(this); }
        public event ADXHostActiveObject_EventHandler WorkbookOpen, WorkbookActivate;
        public event EventHandler AfterCalculate;
        public void RaiseWorkbookOpen(object workbook) => WorkbookOpen?.Invoke(this, workbook);
        public void RaiseWorkbookActivate(object workbook) => WorkbookActivate?.Invoke(this, workbook);
        public void RaiseAfterCalculate() => AfterCalculate?.Invoke(this, EventArgs.Empty);
    }

    public class ADXWordAppEvents : Component
    {
        public ADXWordAppEvents(IContainer container) { container.Add(this); }
        public event ADXHostWindow_EventHandler WindowActivate;
        public void RaiseWindowActivate(object document, object window) => WindowActivate?.Invoke(this, document, window);
    }
}
