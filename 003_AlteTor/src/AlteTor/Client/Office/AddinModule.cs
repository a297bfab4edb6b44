/*
 * Handles the ribbon buttons, context-menu commands and host events that the designer wires up for
 * Excel and Word, and hands the real work to helper classes such as SendToWord, PivotConfig,
 * WorkbookConnectionInfo, DocumentLinks and PanelManager. Each handler reads host state when it
 * runs: the active workbook or document, the selection, and the pivot table or list object under
 * it. It reaches that state through the ExcelApp or WordApp properties, which cast the single
 * HostApplication to whichever host loaded the module. When the add-in loads, AddinInitialize
 * makes sure a WPF Application exists before any WPF view is shown, then sets the caption of both
 * ribbon tabs. The report-year combo box follows a workbook name called reportyear: it is
 * refreshed when a workbook is activated and after each recalculation, and an edit in the box is
 * written back to the workbook. Many commands exist twice, once as a command-bar Click handler and
 * once as a ribbon OnClick handler, with the same body.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Core;
using Excel = Microsoft.Office.Interop.Excel;
using AddinExpress.MSO;

using AlteTor.Client.Office;


namespace AlteTor.Client.Office
{
    /// Add-in Express Add-in Module class
    [GuidAttribute("FE13E4BA-2820-4D91-BDE1-A6EB21C4B0AC"), ProgIdAttribute("sw2010.AddinModule")]
    public partial class AddinModule : AddinExpress.MSO.ADXAddinModule
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Set in AddinModule_AddinInitialize only when no WPF Application exists yet. Keeping it
        /// in a field keeps that object reachable for as long as the module lives.
        /// </summary>
        private dynamic theWPFApp; // dynamic: a field of a WPF type stops the module loading where WPF is absent (Mono)

        /// <summary>
        /// Visual styles are enabled before InitializeComponent builds the designer's ribbon and
        /// command-bar components, so that WinForms dialogs shown later use themed controls.
        /// </summary>
        public AddinModule()
        {
            // Required for Windows.Forms Class Composition Designer support
            System.Windows.Forms.Application.EnableVisualStyles();
            InitializeComponent();
        }

        #region Add-in Express automatic code
        //Required by Add-in Express - do not modify
        //the methods within this region

        public override System.ComponentModel.IContainer GetContainer()
        {
            // Creates the container on demand if Add-in Express asks for it before one has been
            // assigned; otherwise returns the existing container.
            if (components == null)
                components = new System.ComponentModel.Container();
            return components;
        }

        /// <summary>
        /// Runs when the assembly is registered for COM; Add-in Express registers the module type
        /// t.
        /// </summary>
        [ComRegisterFunctionAttribute()]
        public static void AddinRegister(Type t)
        {
            ADXAddinModule.ADXRegister(t);
        }

        /// <summary>
        /// Runs when the assembly is unregistered for COM; Add-in Express undoes the registration
        /// for type t.
        /// </summary>
        [ComUnregisterFunctionAttribute()]
        public static void AddinUnregister(Type t)
        {
            ADXAddinModule.ADXUnregister(t);
        }

        /// <summary>
        /// Adds nothing to the base removal of the module's controls.
        /// </summary>
        public override void UninstallControls()
        {
            base.UninstallControls();
        }


        #endregion

        // returns a reference to the module's instance
        public static AddinModule CurrentInstance
        {
            get
            {
                // The as-cast yields null if the library's current module is not an AddinModule.
                return ADXAddinModule.CurrentInstance as AddinModule;
            }
        }

        public Microsoft.Office.Interop.Excel._Application ExcelApp
        {
            // Null when Word hosts the add-in, because the as-cast fails. The Excel handlers below
            // use it without a null check.
            get { return this.HostApplication as Microsoft.Office.Interop.Excel._Application; }
        }

        public Microsoft.Office.Interop.Word._Application WordApp
        {
            // Null when Excel hosts the add-in. The Word handlers below use it without a null
            // check.
            get { return this.HostApplication as Microsoft.Office.Interop.Word._Application; }
        }


        /// <summary>
        /// Builds SendToWord from the application, so SendToWord works out what to send from
        /// Excel's current state. The list-object handlers further down pass the table under the
        /// selection instead.
        /// </summary>
        private void btnSendToWord_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            SendToWord s = new SendToWord(ExcelApp);
            s.Send();
        }

        private void btnctfSimplify_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            // Acts on whatever chart xlSimplifyChart finds through the application. The chart-area
            // context menu's DPT Simplify button does the same.
            xlSimplifyChart simp = new xlSimplifyChart(ExcelApp);
            simp.SimplifyChart();
        }

        private void btnctfApplyPalette_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            // ApplyPalette is given no host reference here; it is only constructed and shown.
            ApplyPalette pw = new ApplyPalette();
            pw.ShowApplyPalette();
        }


        /// <summary>
        /// Looks for a map definition in two places, in this order. First the selected range, if
        /// its value is a string that starts with &lt;MapDefinition&gt;. Second the range named
        /// mapdef on the active sheet. The target is chosen in this order: the sheet name
        /// maptarget, then the selected range, then A1. Example: selecting a cell that holds a
        /// definition, on a sheet with no maptarget name, makes that same cell the target.
        /// </summary>
        private void btnMap_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            MapMaker mm = new MapMaker();
            // Null when the active sheet is a chart sheet, because the as-cast fails.
            Microsoft.Office.Interop.Excel.Worksheet ws = ExcelApp.ActiveSheet as Microsoft.Office.Interop.Excel.Worksheet;
            Microsoft.Office.Interop.Excel.Range r = null;
            Microsoft.Office.Interop.Excel.Range defsrc = null;
            string mapdef = string.Empty;

            // Selection is a Range only when cells are selected. With a shape or chart selected,
            // both r and defsrc stay null.
            if (ExcelApp.Selection is Microsoft.Office.Interop.Excel.Range)
            {
                r = ExcelApp.Selection as Microsoft.Office.Interop.Excel.Range;
                // Kept apart because r is reused for the mapdef lookup below, while the target
                // fallback needs the range the user selected.
                defsrc = r;
                // For a multi-cell selection Value is a two-dimensional array, not a string, so
                // only a single cell's text can pass as a definition.
                if (r.Value != null)
                {
                    if (r.Value is string)
                    {
                        string text = r.Value.ToString();
                        // The prefix test is case-sensitive and allows no leading whitespace
                        // before the tag.
                        if (text.StartsWith("<MapDefinition>")) mapdef = text;
                    }
                }
            }

            // The sheet default is only read when the selection gave no definition, so a selected
            // definition takes priority over it.
            if (mapdef == string.Empty)
            {
                if (ws != null)
                {
                    if (ws.NameExistsLocal("mapdef"))
                    {
                        r = ws.Names.Item("mapdef").RefersToRange;
                        if (r.Value != null)
                        {
                            if (r.Value is string)
                            {
                                string text = r.Value.ToString();
                                if (text.StartsWith("<MapDefinition>")) mapdef = text;
                            }
                        }
                    }

                }

            }

            // Neither source gave a definition, so the user is told and no map is generated.
            if (mapdef == string.Empty)
            {
                UI.Inform("Current selection is not a map definition, and no default map definition found on this worksheet");
                return;
            }

            // maptarget takes priority over the selection, so a sheet can fix where the map goes
            // whatever cell the user clicked.
            if (ws.NameExistsLocal("maptarget"))
                mm.TargetRange = ws.Names.Item("maptarget").RefersToRange;
            else
            {
                if (defsrc != null) mm.TargetRange = defsrc;
                else mm.TargetRange = ws.Range["A1"];
            }

            // A full rebuild recalculates every formula in all open workbooks, so the values the
            // definition draws on are current before MapMaker reads it. The status bar shows
            // progress meanwhile.
            ExcelApp.StatusBar = "Recalculating map formulas...";
            ExcelApp.CalculateFullRebuild();
            ExcelApp.CalculateFullRebuild();
            ExcelApp.StatusBar = "Generating map...";

            // MapDefinition has to be set before getMap runs; TargetRange was already set above.
            mm.MapDefinition = mapdef;
            mm.getMap();
            // Assigning false gives the status bar back to Excel's own messages.
            ExcelApp.StatusBar = false;


        }

        /// <summary>
        /// Refreshes connections across the whole active workbook, unlike the pivot and list
        /// handlers, which refresh only the object under the selection. With no workbook open it
        /// does nothing.
        /// </summary>
        private void btnRefreshPivots_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            Microsoft.Office.Interop.Excel.Workbook wb = ExcelApp.ActiveWorkbook;
            if (wb != null)
            {
                WorkbookConnectionInfos wbinfo = new WorkbookConnectionInfos(wb);
                wbinfo.RefreshAll();
            }
        }

        /// <summary>
        /// Bound to the Manage Links button on the Word tab. It opens a view of the active
        /// document's links.
        /// </summary>
        private void btnRefreshXL_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            Microsoft.Office.Interop.Word.Document d = WordApp.ActiveDocument;
            if (d != null)
            {
                WordDocumentLinksViewModel vm = new WordDocumentLinksViewModel(d);
                // The view model wraps the document first and the view is built on it. The other
                // dialogs in this class follow the same order.
                WordDocumentLinksView vTop = new WordDocumentLinksView(vm);
                vTop.Display();
            }

        }

        /// <summary>
        /// Matches the report-year box to the workbook that was activated. If the workbook defines
        /// reportyear, the box shows that cell's value and is enabled. If not, the box is disabled,
        /// so no edit can be aimed at a workbook that lacks the name.
        /// </summary>
        private void adxExcelEvents_WorkbookActivate(object sender, object hostObj)
        {
            Excel.Workbook wb = hostObj as Excel.Workbook;

            Excel.Name n;
            // tryGetName reports whether the name exists and returns it through n.
            if (wb.Names.tryGetName("reportyear", out n))
            {
                Excel.Range r = n.RefersToRange;
                object v = r.Value;
                // Convert.ToString turns a numeric cell such as 2013.0 into "2013", and turns an
                // empty cell's null into an empty string.
                cbReportYear.Text = Convert.ToString(v);
                cbReportYear.Enabled = true;
            }
            else
            {
                cbReportYear.Enabled = false;
            }
        }

        /// <summary>
        /// Repeats the activation sync after every recalculation, so a change to the reportyear
        /// cell by formula or by hand shows in the ribbon. Unlike the activation handler, it also
        /// handles there being no active workbook.
        /// </summary>
        private void adxExcelEvents_AfterCalculate(object sender, EventArgs e)
        {
            Microsoft.Office.Interop.Excel.Workbook wb = ExcelApp.ActiveWorkbook;
            if (wb == null)
            {
                cbReportYear.Enabled = false;
            }
            else
            {
                Excel.Name n;
                if (wb.Names.tryGetName("reportyear", out n))
                {
                    Excel.Range r = n.RefersToRange;
                    object v = r.Value;
                    cbReportYear.Text = Convert.ToString(v);
                    cbReportYear.Enabled = true;
                }
                else
                {
                    cbReportYear.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Writes the typed or chosen year into the workbook's reportyear name through
        /// ExcelWorkbookWrapper. Text that is not an integer is ignored: "2013a" returns at once
        /// and the cell stays as it was.
        /// </summary>
        private void cbReportYear_OnChange(object sender, AddinExpress.MSO.IRibbonControl Control, string text)
        {
            if (ExcelApp.ActiveWorkbook != null)
            {
                ExcelWorkbookWrapper ew = new ExcelWorkbookWrapper(ExcelApp.ActiveWorkbook);

                int year;
                if (!int.TryParse(text, out year)) return;

                // The box stays enabled only if PushValue reports success. After a failure it
                // stays disabled until the next activation or recalculation enables it again.
                cbReportYear.Enabled = ew.PushValue("reportyear", year);
            }

        }

        /// <summary>
        /// Handles the dynamic bookmark buttons built in mnuDocProps_OnCreate, which store the
        /// bookmark name in Description. It inserts a REF field for that name at the selection. The
        /// final true passed to Fields.Add is Word's PreserveFormatting argument.
        /// </summary>
        private void bkmenubutton_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            Microsoft.Office.Interop.Word.Document d = WordApp.ActiveDocument;
            if (d != null)
            {
                try
                {
                    // sender is the clicked button, so its Description holds the name set when the
                    // menu was built. Any exception in this block is swallowed.
                    AddinExpress.MSO.ADXRibbonButton rbt = sender as AddinExpress.MSO.ADXRibbonButton;
                    string bookmarkname = rbt.Description;

                    Microsoft.Office.Interop.Word.Range r = WordApp.Selection.Range;
                    r.Fields.Add(r, Microsoft.Office.Interop.Word.WdFieldType.wdFieldRef, bookmarkname, true);
                }
                catch { }
            }
        }

        /// <summary>
        /// Inserts a caption label made of the label text, a space, a SEQ field counting that
        /// label, and a colon. For the Table button, with two SEQ Table fields earlier in the
        /// document, the result reads "Table 3: ".
        /// </summary>
        private void seqmenubutton_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            Microsoft.Office.Interop.Word.Document d = WordApp.ActiveDocument;
            if (d != null)
            {

                try
                {
                    AddinExpress.MSO.ADXRibbonButton rbt = sender as AddinExpress.MSO.ADXRibbonButton;
                    string bookmarkname = rbt.Description;

                    Microsoft.Office.Interop.Word.Range r;
                    r = WordApp.Selection.Range;
                    // TypeText moves the insertion point past the typed text. The range is read
                    // again afterwards so the field goes after the label, not before it.
                    WordApp.Selection.TypeText(bookmarkname + " ");

                    r = WordApp.Selection.Range;
                    r.Fields.Add(r, Microsoft.Office.Interop.Word.WdFieldType.wdFieldSequence, bookmarkname, true);
                    WordApp.Selection.TypeText(": ");
                }
                catch { }
            }
        }
        /// <summary>
        /// Like seqmenubutton_OnClick, but adds a chapter number: the label, a SEQ chapter field
        /// with the \c switch, a dot, then the label's own SEQ field. With \c the chapter field
        /// repeats the nearest earlier chapter number instead of counting on. Example: in chapter
        /// 2, the fourth Figure field in the document reads "Figure 2.4: ". Nothing here restarts
        /// the label count in each chapter.
        /// </summary>
        private void seqchpmenubutton_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            Microsoft.Office.Interop.Word.Document d = WordApp.ActiveDocument;
            if (d != null)
            {

                try
                {
                    AddinExpress.MSO.ADXRibbonButton rbt = sender as AddinExpress.MSO.ADXRibbonButton;
                    string bookmarkname = rbt.Description;

                    Microsoft.Office.Interop.Word.Range r;
                    r = WordApp.Selection.Range;
                    WordApp.Selection.TypeText(bookmarkname + " ");

                    r = WordApp.Selection.Range;
                    // The C# escape gives the field text chapter \c, with a single backslash.
                    r.Fields.Add(r, Microsoft.Office.Interop.Word.WdFieldType.wdFieldSequence, "chapter \\c", true);
                    WordApp.Selection.TypeText(".");

                    r = WordApp.Selection.Range;
                    r.Fields.Add(r, Microsoft.Office.Interop.Word.WdFieldType.wdFieldSequence, bookmarkname, true);
                    WordApp.Selection.TypeText(": ");
                }
                catch { }
            }
        }
        /// <summary>
        /// Handles the document-property buttons. The property name travels in the button's
        /// Description, and wdCustomDocProp inserts the field into the active document.
        /// </summary>
        private void dpmenubutton_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            wdCustomDocProp dp = new wdCustomDocProp();
            Microsoft.Office.Interop.Word.Document d = WordApp.ActiveDocument;
            if (d != null)
            {
                // The interface type is enough to read Description from the button that sent the
                // event.
                AddinExpress.MSO.IADXRibbonComponent rbt = sender as AddinExpress.MSO.ADXRibbonButton;
                string propname = rbt.Description;
                dp.InsertDocProperty(d, propname);
            }
        }


        /// <summary>
        /// Rebuilds the dynamic Insert menu each time it opens, in four sections. They are: one
        /// button per custom document property, one per bookmark, SEQ buttons for Figure, Table and
        /// Chart, and chapter-numbered SEQ buttons for the same labels, with separators between.
        /// Each section has its own try/catch. A failure partway through one section keeps the
        /// buttons already added and skips that section's separator, and the later sections are
        /// still built.
        /// </summary>
        private void mnuDocProps_OnCreate(object sender, AddinExpress.MSO.ADXRibbonCreateMenuEventArgs e)
        {
            // Starts from an empty menu, so it lists only what the current document holds.
            e.Clear();
            Microsoft.Office.Interop.Word.Document d = WordApp.ActiveDocument;
            // With no active document, the menu stays empty.
            if (d == null) return;

            try
            {
                foreach (Microsoft.Office.Core.DocumentProperty p in d.CustomDocumentProperties as Microsoft.Office.Core.DocumentProperties)
                {
                    AddinExpress.MSO.ADXRibbonButton btnDP = new AddinExpress.MSO.ADXRibbonButton();
                    btnDP.Caption = p.Name;
                    // Ribbon ids must be unique within the menu. Custom property names are unique
                    // within a document, so the dp_ prefix is enough here; the bookmark buttons
                    // below use a new GUID instead.
                    btnDP.Id = "dp_" + p.Name;
                    // Description carries the name to dpmenubutton_OnClick, which receives only
                    // the sender.
                    btnDP.Description = p.Name;
                    btnDP.ImageTransparentColor = System.Drawing.Color.Transparent;
                    btnDP.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
                    btnDP.ImageList = this.dptImageList;
                    // Index 1 in dptImageList is the image keyed document_property24.png in the
                    // designer.
                    btnDP.Image = 1;
                    btnDP.ScreenTip = "Add DOCPROPERTY field";
                    btnDP.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.dpmenubutton_OnClick);
                    e.AddControl(btnDP);
                }
                // This separator is added only if the property loop finished without an exception.
                AddinExpress.MSO.ADXRibbonSeparator sep = new AddinExpress.MSO.ADXRibbonSeparator();
                sep.Id = "dp_bk_sep";
                sep.Visible = true;
                e.AddControl(sep);
            }
            catch
            {
                ;
            }


            try
            {
                foreach (Microsoft.Office.Interop.Word.Bookmark bk in d.Bookmarks)
                {
                    AddinExpress.MSO.ADXRibbonButton bookmarkButton = new AddinExpress.MSO.ADXRibbonButton();
                    bookmarkButton.Caption = bk.Name;
                    // A new GUID for each button keeps ids unique on every rebuild. The "N" format
                    // gives 32 hex digits with no hyphens.
                    bookmarkButton.Id = "bk" + Guid.NewGuid().ToString("N");
                    bookmarkButton.Description = bk.Name;
                    bookmarkButton.ImageTransparentColor = System.Drawing.Color.Transparent;
                    bookmarkButton.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
                    bookmarkButton.ImageList = this.dptImageList;
                    // Index 0 is the image keyed bookmark24.png.
                    bookmarkButton.Image = 0;
                    bookmarkButton.ScreenTip = "Add REF field";
                    bookmarkButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.bkmenubutton_OnClick);
                    e.AddControl(bookmarkButton);
                }
                AddinExpress.MSO.ADXRibbonSeparator sep = new AddinExpress.MSO.ADXRibbonSeparator();
                sep.Id = "dp_seq_sep2";
                sep.Visible = true;
                e.AddControl(sep);
            }
            catch
            {
                ;
            }

            // The same three labels feed both SEQ sections below. Each label is used as the
            // caption suffix and, through Description, as the field's sequence name.
            string[] types = new string[] { "Figure", "Table", "Chart" };
            try
            {
                foreach (string t in types)
                {
                    {
                        AddinExpress.MSO.ADXRibbonButton sequenceButton = new AddinExpress.MSO.ADXRibbonButton();
                        sequenceButton.Caption = "seq " + t;
                        // Ids are fixed for each label, such as seq_Figure. They stay unique
                        // because the array holds no duplicate labels.
                        sequenceButton.Id = "seq_" + t;
                        sequenceButton.Description = t;
                        sequenceButton.ImageTransparentColor = System.Drawing.Color.Transparent;
                        sequenceButton.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
                        sequenceButton.ScreenTip = "Add SEQ field";
                        sequenceButton.ImageList = this.dptImageList;
                        // Index 2 is the image keyed sequence24.png. Both SEQ sections use it.
                        sequenceButton.Image = 2;
                        sequenceButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.seqmenubutton_OnClick);
                        e.AddControl(sequenceButton);
                    }
                }
                AddinExpress.MSO.ADXRibbonSeparator sep = new AddinExpress.MSO.ADXRibbonSeparator();
                sep.Id = "dp_seq_sep3";
                sep.Visible = true;
                e.AddControl(sep);
            }
            catch { }

            try
            {
                foreach (string t in types)
                {
                    {
                        AddinExpress.MSO.ADXRibbonButton sequenceButton = new AddinExpress.MSO.ADXRibbonButton();
                        sequenceButton.Caption = "seq Chapter." + t;
                        // The seqchp_ prefix keeps these ids apart from the plain SEQ buttons,
                        // which share the same labels.
                        sequenceButton.Id = "seqchp_" + t;
                        sequenceButton.Description = t;
                        sequenceButton.ImageTransparentColor = System.Drawing.Color.Transparent;
                        sequenceButton.Ribbons = AddinExpress.MSO.ADXRibbons.msrWordDocument;
                        sequenceButton.ImageList = this.dptImageList;
                        sequenceButton.Image = 2;
                        sequenceButton.ScreenTip = "Add SEQ fields";
                        sequenceButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.seqchpmenubutton_OnClick);
                        e.AddControl(sequenceButton);
                    }
                }
            }
            catch { }

        }

        /// <summary>
        /// Opens the connections view for the whole active workbook. It does nothing when no
        /// workbook is open.
        /// </summary>
        private void btnConnectionManager_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            if (ExcelApp.ActiveWorkbook != null)
            {
                ExcelConnectionsViewModel ecm = new ExcelConnectionsViewModel(ExcelApp.ActiveWorkbook);
                ExcelConnectionsView ecv = new ExcelConnectionsView(ecm);
                ecv.Display();

            }
        }

        /// <summary>
        /// Only one WPF Application can be created per AppDomain, so one is made only when
        /// Application.Current is null.
        /// </summary>
        private void AddinModule_AddinInitialize(object sender, EventArgs e)
        {
            // Application domain initialise - ensure a WPF Application object exists
            if(System.Windows.Application.Current == null)
            {
                theWPFApp = new System.Windows.Application();
                // OnExplicitShutdown keeps WPF from shutting the Application down when its last
                // window closes, so dialogs opened later can still run.
                theWPFApp.ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;
            }

            // Runs after the WPF setup. It only sets the ribbon tab captions.
            DPTInitialise();
        }

        /// <summary>
        /// Chooses the ribbon tab caption. The default is "DPT"; it is replaced by the Flavour
        /// string from a resources assembly found next to this one. If that assembly or its
        /// resource cannot be found or read, the default stays.
        /// </summary>
        private void DPTInitialise()
        {
            string flavour = "DPT";

            // Check whether there's a localised version available.
            try
            {
                string codePath = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
                // The path is lower-cased before the replace, so the match ignores case. Example:
                // .../AlteTor/DPT.dll becomes .../altetor/dpt.resources.dll. If this assembly's
                // file is not named dpt.dll, nothing is replaced.
                codePath = codePath.ToLower().Replace("dpt.dll", "dpt.resources.dll");

                
                // LoadFrom throws if the file is absent. The catch below then keeps the default
                // flavour.
                System.Reflection.Assembly nameloader =  System.Reflection.Assembly.LoadFrom(codePath);

                //Now we can get the resource manager with the flavour.

                System.Resources.ResourceManager resourceDPT = new System.Resources.ResourceManager("AlteTor.DPT.Resources.DPT", nameloader);
                // Throws if the resource set AlteTor.DPT.Resources.DPT is not in that assembly;
                // the same catch absorbs it.
                flavour = resourceDPT.GetString("Flavour");
            }
            catch (Exception)
            {
                ;
            }

            // Both tabs get the same caption, so Excel and Word show the same flavour name.
            ribbonWord.Caption = flavour;
            ribbonXL.Caption = flavour;


        }

        private void btnWordProperties_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            // Opens the custom-properties editor for the active document, using the view model and
            // view order shown elsewhere in this class.
            DocPropertiesViewModel vm = new DocPropertiesViewModel(WordApp.ActiveDocument);
            DocPropertiesView v = new DocPropertiesView(vm);
            v.Display();
        }

        /// <summary>
        /// Command-bar twin of adxDPTRefresh_OnClick. It refreshes the connection of the pivot
        /// table under the selection through WorkbookConnectionInfo, but without that handler's
        /// fallback to RefreshTable.
        /// </summary>
        private void adxDPTRefresh_Click(object sender)
        {
            Microsoft.Office.Interop.Excel.Range r = ExcelApp.Selection as Microsoft.Office.Interop.Excel.Range;
            if (r != null)
            {
                Microsoft.Office.Interop.Excel.PivotTable pt = r.PivotTable;
                if (pt != null)
                {
                    WorkbookConnectionInfo wci = new WorkbookConnectionInfo(pt);
                    wci.Refresh();
                }
            }
        }

        /// <summary>
        /// Command-bar twin of adxDPTEditConnection_OnClick. It opens the connection editor for the
        /// pivot under the selection.
        /// </summary>
        private void adxDPTEditConnection_Click(object sender)
        {
            Microsoft.Office.Interop.Excel.Range r = ExcelApp.Selection as Microsoft.Office.Interop.Excel.Range;
            if (r != null)
            {
                Microsoft.Office.Interop.Excel.PivotTable pt = r.PivotTable;
                if (pt != null)
                {
                    WorkbookConnectionInfo wci = new WorkbookConnectionInfo(pt);

                    ConnectionInfoViewModel vm = new ConnectionInfoViewModel(wci);
                    ConnectionInfoView v = new ConnectionInfoView(vm);
                    v.Display();
                }
            }

        }

        /// <summary>
        /// Opens the same connection editor as the edit handlers, but builds WorkbookConnectionInfo
        /// from the workbook instead of from an existing pivot or table.
        /// </summary>
        private void btnNewConnection_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            if (ExcelApp.ActiveWorkbook != null)
            {
                WorkbookConnectionInfo wci = new WorkbookConnectionInfo(ExcelApp.ActiveWorkbook);

                ConnectionInfoViewModel vm = new ConnectionInfoViewModel(wci);
                ConnectionInfoView v = new ConnectionInfoView(vm);
                v.Display();
            }
        }

        private void adxListDPTRefresh_Click(object sender)
        {
            Microsoft.Office.Interop.Excel.Range r = ExcelApp.Selection as Microsoft.Office.Interop.Excel.Range;
            if (r != null)
            {
                Microsoft.Office.Interop.Excel.ListObject lo = r.ListObject;
                if (lo != null)
                {
                    WorkbookConnectionInfo wci = new WorkbookConnectionInfo(lo);
                    wci.Refresh();
                }
            }
        }

        private void adxListDPTEditConnection_Click(object sender)
        {
            Microsoft.Office.Interop.Excel.Range r = ExcelApp.Selection as Microsoft.Office.Interop.Excel.Range;
            if (r != null)
            {
                Microsoft.Office.Interop.Excel.ListObject lo = r.ListObject;
                if (lo != null)
                {
                    WorkbookConnectionInfo wci = new WorkbookConnectionInfo(lo);

                    ConnectionInfoViewModel vm = new ConnectionInfoViewModel(wci);
                    ConnectionInfoView v = new ConnectionInfoView(vm);
                    v.Display();
                }
            }

        }

        /// <summary>
        /// Refreshes the list object under the selection. The designer wires this to the DPT
        /// Refresh item on the command bar named "Button".
        /// </summary>
        private void adxDPTRefreshDropdown_Click(object sender)
        {
            Microsoft.Office.Interop.Excel.Range r = ExcelApp.Selection as Microsoft.Office.Interop.Excel.Range;
            if (r != null)
            {
                Microsoft.Office.Interop.Excel.ListObject lo = r.ListObject;
                if (lo != null)
                {
                    WorkbookConnectionInfo wci = new WorkbookConnectionInfo(lo);
                    wci.Refresh();
                }
            }

        }

        /// <summary>
        /// Command-bar twin of adxListColumnNameMappings_OnClick. It wraps the list in
        /// ListObjectMappings before building the view model and view.
        /// </summary>
        private void adxListColumnNameMappings_Click(object sender)
        {
            Microsoft.Office.Interop.Excel.Range r = ExcelApp.Selection as Microsoft.Office.Interop.Excel.Range;
            if (r != null)
            {
                Microsoft.Office.Interop.Excel.ListObject lo = r.ListObject;
                if (lo != null)
                {
                    ListObjectMappings lom = new ListObjectMappings(lo);

                    ListObjectMappingsViewModel vm = new ListObjectMappingsViewModel(lom);
                    ListObjectMappingsView v = new ListObjectMappingsView(vm);
                    v.Display();
                }
            }
        }

        /// <summary>
        /// Saves the pivot's layout through PivotConfig under the name "NewName". Both layout
        /// handlers in this class pass that same name.
        /// </summary>
        private void adxPivotToXml_Click(object sender)
        {
            Microsoft.Office.Interop.Excel.Range r = ExcelApp.Selection as Microsoft.Office.Interop.Excel.Range;
            if (r != null)
            {
                Microsoft.Office.Interop.Excel.PivotTable pt = r.PivotTable;
                if (pt != null)
                {
                    PivotConfig pc = new PivotConfig();
                    pc.SaveLayout(pt, "NewName");
                }
            }

        }

        /// <summary>
        /// Command-bar twin of adxLOSendHeaders_OnClick. It sends the table under the selection to
        /// Word.
        /// </summary>
        private void adxLOSendHeaders_Click(object sender)
        {

            Microsoft.Office.Interop.Excel.Range r = ExcelApp.Selection as Microsoft.Office.Interop.Excel.Range;
            if (r != null)
            {
                Microsoft.Office.Interop.Excel.ListObject lo = r.ListObject;
                if (lo != null)
                {
                    SendToWord s = new SendToWord(lo);
                    // Set before Send, so that call includes the header row.
                    s.IncludeListHeaders = true;
                    s.Send();
                }
            }
        }

        /// <summary>
        /// Command-bar twin of adxLOSendData_OnClick. IncludeListHeaders is false, so only the data
        /// rows are sent.
        /// </summary>
        private void adxLOSendData_Click(object sender)
        {
            Microsoft.Office.Interop.Excel.Range r = ExcelApp.Selection as Microsoft.Office.Interop.Excel.Range;
            if (r != null)
            {
                Microsoft.Office.Interop.Excel.ListObject lo = r.ListObject;
                if (lo != null)
                {
                    SendToWord s = new SendToWord(lo);
                    s.IncludeListHeaders = false;
                    s.Send();
                }
            }
        }


        private void adxDPTWordLinkProps_Click(object sender)
        {
        }

        /// <summary>
        /// Finds the LINK field at or around the cursor and opens its properties dialog. The
        /// selection is widened to the enclosing word, or to the paragraph when the cursor is in a
        /// table, so that a field the cursor sits inside is captured. The user's original selection
        /// is restored before the dialog opens. Only a LINK field gets a dialog; any other field
        /// type is ignored, and all exceptions are swallowed.
        /// </summary>
        private void adxDPTWordLinkProps_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            try
            {
                //The range record is required to restore the original selection
                WordApp.ScreenUpdating = false;
                Microsoft.Office.Interop.Word.Range r;
                // This first value is overwritten after the widening. Only r keeps the user's
                // original selection.
                Microsoft.Office.Interop.Word.Range selR = WordApp.Selection.Range;
                r = WordApp.Selection.Range;
                // Toggling twice leaves the field-code display as it was before.
                WordApp.Selection.Fields.ToggleShowCodes();
                WordApp.Selection.Fields.ToggleShowCodes();
                WordApp.Selection.Expand(Microsoft.Office.Interop.Word.WdUnits.wdWord);
                if (r.Tables.Count > 0)
                    WordApp.Selection.Expand(Microsoft.Office.Interop.Word.WdUnits.wdParagraph);
                selR = WordApp.Selection.Range;
                // Restores the user's selection before the early return below, so the widened
                // selection is not left in place.
                r.Select();
                // Word collections are 1-based, so Fields[Count] below is the last field in the
                // widened range. With two fields in it, the second is taken.
                if (selR.Fields.Count == 0) return;

                //Now we have exactly the field we need in a collection
                Microsoft.Office.Interop.Word.Field f = selR.Fields[selR.Fields.Count];

                r.Select();
                if (f.Type == Microsoft.Office.Interop.Word.WdFieldType.wdFieldLink)
                {
                    WordLinkField wlf = new WordLinkField(f);  //our wrapper for the field
                    LinkFieldViewModel vm = new LinkFieldViewModel(wlf);
                    LinkFieldView w = new LinkFieldView(vm);
                    w.ShowDialog();
                }
            }
            catch
            {
            }
            finally
            {
                // Runs on every path, including the early return and swallowed errors, so Word's
                // screen updating is always turned back on.
                WordApp.ScreenUpdating = true;

            }
        }

        /// <summary>
        /// Command-bar twin of adxPivotSimplify_OnClick. PivotConfig simplifies the pivot under the
        /// selection.
        /// </summary>
        private void adxPivotSimplify_Click(object sender)
        {
            Microsoft.Office.Interop.Excel.Range r = ExcelApp.Selection as Microsoft.Office.Interop.Excel.Range;
            if (r != null)
            {
                Microsoft.Office.Interop.Excel.PivotTable pt = r.PivotTable;
                if (pt != null)
                {
                    PivotConfig pc = new PivotConfig();
                    pc.Simplify(pt);
                }
            }

        }

        /// <summary>
        /// Command-bar twin of adxPivotFlatten_OnClick. PivotConfig flattens the pivot under the
        /// selection.
        /// </summary>
        private void adxPivotFlatten_Click(object sender)
        {
            Microsoft.Office.Interop.Excel.Range r = ExcelApp.Selection as Microsoft.Office.Interop.Excel.Range;
            if (r != null)
            {
                Microsoft.Office.Interop.Excel.PivotTable pt = r.PivotTable;
                if (pt != null)
                {
                    PivotConfig pc = new PivotConfig();
                    pc.FlattenPivot(pt);
                }
            }

        }

        /// <summary>
        /// Refreshes the active document's links through DocumentLinks. The button's screen tip
        /// says this updates all fields and handles DPT links specially.
        /// </summary>
        private void adxWordUpdateLinks_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            Microsoft.Office.Interop.Word.Document d = WordApp.ActiveDocument;
            DocumentLinks dl = new DocumentLinks(d);
            dl.RefreshLinks();
        }

        /// <summary>
        /// Uses the first table in the selection; Word's Tables collection is 1-based. Without a
        /// table, the click does nothing.
        /// </summary>
        private void adxWordFixTableColumns_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            Microsoft.Office.Interop.Word.Range r = WordApp.Selection.Range;
            if (r.Tables.Count > 0)
            {
                Microsoft.Office.Interop.Word.Table t = r.Tables[1];
                WordTableTools wt = new WordTableTools();
                wt.FixColumns(t);
            }
        }

        /// <summary>
        /// Command-bar twin of adxListFormatToPublish_OnClick. It prepares the query behind a list
        /// for publishing, then formats the list's body cells.
        /// </summary>
        private void adxListFormatToPublish_Click(object sender)
        {
            Microsoft.Office.Interop.Excel.Range r = ExcelApp.Selection as Microsoft.Office.Interop.Excel.Range;
            if (r != null)
            {
                Microsoft.Office.Interop.Excel.ListObject lo = r.ListObject;
                if (lo != null)
                {
                    Microsoft.Office.Interop.Excel.QueryTable qt = lo.QueryTable;
                    if (qt != null)
                    {
                        // These settings do the following: refresh only on demand, keep the user's
                        // formatting and column settings, store the data but not the password, and
                        // run queries in the background.
                        qt.RowNumbers = false;
                        qt.FillAdjacentFormulas = false;
                        qt.PreserveFormatting = true;
                        qt.RefreshOnFileOpen = false;
                        qt.BackgroundQuery = true;
                        // xlInsertDeleteCells inserts or deletes cells so the table grows or
                        // shrinks to the new row count on refresh.
                        qt.RefreshStyle = Microsoft.Office.Interop.Excel.XlCellInsertionMode.xlInsertDeleteCells;
                        qt.SavePassword = false;
                        qt.SaveData = true;
                        qt.AdjustColumnWidth = false;
                        // 0 turns off timed refresh.
                        qt.RefreshPeriod = 0;
                        qt.PreserveColumnInfo = true;
                    }

                    // A table with no data rows has no body range, so formatting stops here. The
                    // query settings above still apply.
                    if (lo.DataBodyRange == null) return;
                    lo.DataBodyRange.WrapText = true;
                    lo.DataBodyRange.VerticalAlignment = Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignTop;
                    foreach (Microsoft.Office.Interop.Excel.ListColumn c in lo.ListColumns)
                    {
                        // Only General-aligned columns change, so alignments the user set
                        // explicitly are kept.
                        if ((Microsoft.Office.Interop.Excel.XlHAlign)c.DataBodyRange.HorizontalAlignment == Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignGeneral)
                        {
                            c.DataBodyRange.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignLeft;
                        }

                    }


                }
            }
        }

        /// <summary>
        /// Maps the combo box text to Word's field shading. Text that matches none of the three
        /// captions, such as something the user typed, leaves the current shading in place, so
        /// assigning it back changes nothing.
        /// </summary>
        private void adxWordFieldShading_OnChange(object sender, AddinExpress.MSO.IRibbonControl Control, string text)
        {
            Microsoft.Office.Interop.Word.WdFieldShading shading = WordApp.ActiveWindow.View.FieldShading;
            switch (text)
            {
                case "Never":
                    shading = Microsoft.Office.Interop.Word.WdFieldShading.wdFieldShadingNever;
                    break;
                case "Always":
                    shading = Microsoft.Office.Interop.Word.WdFieldShading.wdFieldShadingAlways;
                    break;
                case "When Selected":
                    shading = Microsoft.Office.Interop.Word.WdFieldShading.wdFieldShadingWhenSelected;
                    break;
            }
            WordApp.ActiveWindow.View.FieldShading = shading;

        }

        /// <summary>
        /// Shows the newly active window's field shading in the combo box, using the captions the
        /// OnChange handler matches. If the view cannot be read, the box is blanked.
        /// </summary>
        private void adxWordEvents_WindowActivate(object sender, object hostObj, object window)
        {
            try
            {
                switch (WordApp.ActiveWindow.View.FieldShading)
                {
                    case Microsoft.Office.Interop.Word.WdFieldShading.wdFieldShadingNever:
                        adxWordFieldShading.Text = "Never";
                        break;
                    case Microsoft.Office.Interop.Word.WdFieldShading.wdFieldShadingAlways:
                        adxWordFieldShading.Text = "Always";
                        break;
                    case Microsoft.Office.Interop.Word.WdFieldShading.wdFieldShadingWhenSelected:
                        adxWordFieldShading.Text = "When Selected";
                        break;
                }

            }
            catch
            {
                adxWordFieldShading.Text = string.Empty;
            }
        }

        private void adxRibbonDropDown1_OnAction(object sender, AddinExpress.MSO.IRibbonControl Control, string selectedId, int selectedIndex)
        {
            Microsoft.Office.Interop.Word.WdFieldShading shading = WordApp.ActiveWindow.View.FieldShading;
            switch (selectedIndex)
            {
                case 0: //"Never":
                    shading = Microsoft.Office.Interop.Word.WdFieldShading.wdFieldShadingNever;
                    break;
                case 1: //"Always":
                    shading = Microsoft.Office.Interop.Word.WdFieldShading.wdFieldShadingAlways;
                    break;
                case 2: //"When Selected":
                    shading = Microsoft.Office.Interop.Word.WdFieldShading.wdFieldShadingWhenSelected;
                    break;
            }

            WordApp.ActiveWindow.View.FieldShading = shading;
        }

        /// <summary>
        /// Makes a newly opened workbook's first window visible if it was hidden. Add-in workbooks
        /// (IsAddin) are left alone, and so are workbooks with no windows. Windows is 1-based.
        /// </summary>
        private void adxExcelEvents_WorkbookOpen(object sender, object hostObj)
        {
            Excel.Workbook wb = hostObj as Excel.Workbook;
            if (wb != null)
            {
                if (!wb.IsAddin)
                {
                    if (wb.Windows.Count > 0)
                    {
                        Excel.Window w = wb.Windows[1];
                        if (!w.Visible)
                        {
                            w.Visible = true;
                        }
                    }
                }
            }
        }

        private void adxXLBoderColorCopy_OnAction(object sender, AddinExpress.MSO.IRibbonControl Control, string selectedId, int selectedIndex)
        {
            System.Windows.Forms.MessageBox.Show(selectedId, selectedIndex.ToString());
        }

        private void btnSendAsBookmark_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            // Same source as the Send to Word button, but SendToWord sends the data as a bookmark.
            SendToWord s = new SendToWord(ExcelApp);
            s.SendBookmark();
        }

        /// <summary>
        /// Dynamiser finds its chart from Excel's state. When it finds none, Chart is null and
        /// nothing happens.
        /// </summary>
        private void btnDynamise_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            Dynamiser dyn = new Dynamiser(ExcelApp);
            if (dyn.Chart != null) dyn.DoDynamise();
        }

        /// <summary>
        /// Uses the same selection widening as adxDPTWordLinkProps_OnClick, then passes every field
        /// in the widened range to DocumentLinks.RefreshFields, not just the last one. The user's
        /// selection is restored first, and screen updating comes back on in finally.
        /// </summary>
        private void btnDPTUpdateLink_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            try
            {
                //The range record is required to restore the original selection
                WordApp.ScreenUpdating = false;
                Microsoft.Office.Interop.Word.Range r;
                Microsoft.Office.Interop.Word.Range selR = WordApp.Selection.Range;
                r = WordApp.Selection.Range;
                WordApp.Selection.Fields.ToggleShowCodes();
                WordApp.Selection.Fields.ToggleShowCodes();
                WordApp.Selection.Expand(Microsoft.Office.Interop.Word.WdUnits.wdWord);
                if (r.Tables.Count > 0)
                    WordApp.Selection.Expand(Microsoft.Office.Interop.Word.WdUnits.wdParagraph);
                selR = WordApp.Selection.Range;
                r.Select();
                if (selR.Fields.Count == 0) return;

                // Built on the active document after the user's original selection r has been
                // restored.
                DocumentLinks dl = new DocumentLinks(WordApp.ActiveDocument);
                dl.RefreshFields(selR.Fields);

            }
            catch
            {
            }
            finally
            {
                WordApp.ScreenUpdating = true;

            }
        }

        /// <summary>
        /// Turns the first table in the selection into a panel in the top margin through
        /// PanelManager, with screen updating off. With the cursor outside a table, Tables[1]
        /// throws and the catch ends the click quietly.
        /// </summary>
        private void adxWordPanelTopM_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            try
            {
                WordApp.ScreenUpdating = false;
                Microsoft.Office.Interop.Word.Range r = WordApp.Selection.Range;
                Microsoft.Office.Interop.Word.Table t = r.Tables[1];
                PanelManager pm = new PanelManager();
                pm.PanelTopMargin(t);
            }
            catch
            {
            }
            finally
            {
                WordApp.ScreenUpdating = true;
            }
        }

        /// <summary>
        /// Same steps as the top-margin handler, but calls PanelTopPage.
        /// </summary>
        private void adxWordPanelTopP_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            try
            {
                WordApp.ScreenUpdating = false;
                Microsoft.Office.Interop.Word.Range r = WordApp.Selection.Range;
                Microsoft.Office.Interop.Word.Table t = r.Tables[1];
                PanelManager pm = new PanelManager();
                pm.PanelTopPage(t);
            }
            catch
            {
            }
            finally
            {
                WordApp.ScreenUpdating = true;
            }

        }

        /// <summary>
        /// Same steps as the top-margin handler, but calls PanelBottomMargin.
        /// </summary>
        private void adxWordPanelBottomM_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            try
            {
                WordApp.ScreenUpdating = false;
                Microsoft.Office.Interop.Word.Range r = WordApp.Selection.Range;
                Microsoft.Office.Interop.Word.Table t = r.Tables[1];
                PanelManager pm = new PanelManager();
                pm.PanelBottomMargin(t);
            }
            catch
            {
            }
            finally
            {
                WordApp.ScreenUpdating = true;
            }
        }

        /// <summary>
        /// Same steps as the top-margin handler, but calls PanelBottomPage.
        /// </summary>
        private void adxWordPanelBottomP_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            try
            {
                WordApp.ScreenUpdating = false;
                Microsoft.Office.Interop.Word.Range r = WordApp.Selection.Range;
                Microsoft.Office.Interop.Word.Table t = r.Tables[1];
                PanelManager pm = new PanelManager();
                pm.PanelBottomPage(t);
            }
            catch
            {
            }
            finally
            {
                WordApp.ScreenUpdating = true;
            }

        }

        /// <summary>
        /// Same steps as the panel handlers above, but calls PanelNone to put the table back in
        /// line.
        /// </summary>
        private void adxWordPanelNone_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            try
            {
                WordApp.ScreenUpdating = false;
                Microsoft.Office.Interop.Word.Range r = WordApp.Selection.Range;
                Microsoft.Office.Interop.Word.Table t = r.Tables[1];
                PanelManager pm = new PanelManager();
                pm.PanelNone(t);
            }
            catch
            {
            }
            finally
            {
                WordApp.ScreenUpdating = true;
            }

        }

        /// <summary>
        /// Any exception from xlTransparentChart is swallowed, so a failed click does nothing
        /// visible.
        /// </summary>
        private void adxChartTransparent_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            try
            {
                xlTransparentChart trans = new xlTransparentChart(ExcelApp);
                trans.TransparentChart();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same action as the Simplify button on the Chart Tools Format tab, offered from the
        /// chart-area context menu.
        /// </summary>
        private void adxDPTSimplify_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            xlSimplifyChart simp = new xlSimplifyChart(ExcelApp);
            simp.SimplifyChart();
        }

        /// <summary>
        /// Command-bar twin of adxPivotCellStyles_OnClick. Exceptions are swallowed, so a click
        /// outside a pivot does nothing visible.
        /// </summary>
        private void adxPivotCellStyles_Click(object sender)
        {
            try
            {
                Microsoft.Office.Interop.Excel.Range r = ExcelApp.Selection as Microsoft.Office.Interop.Excel.Range;
                if (r != null)
                {
                    Microsoft.Office.Interop.Excel.PivotTable pt = r.PivotTable;
                    if (pt != null)
                    {
                        PivotConfig pc = new PivotConfig();
                        pc.ApplyCellStyles(pt);
                    }
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Ribbon context-menu refresh of the list object under the selection. The command-bar
        /// route is adxDPTRefreshDropdown_Click.
        /// </summary>
        private void adxListDPTRefresh_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            Microsoft.Office.Interop.Excel.Range r = ExcelApp.Selection as Microsoft.Office.Interop.Excel.Range;
            if (r != null)
            {
                Microsoft.Office.Interop.Excel.ListObject lo = r.ListObject;
                if (lo != null)
                {
                    WorkbookConnectionInfo wci = new WorkbookConnectionInfo(lo);
                    wci.Refresh();
                }
            }
        }

        /// <summary>
        /// Ribbon twin of adxListDPTEditConnection_Click, building the connection editor from the
        /// list object.
        /// </summary>
        private void adxListDPTEditConnection_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            Microsoft.Office.Interop.Excel.Range r = ExcelApp.Selection as Microsoft.Office.Interop.Excel.Range;
            if (r != null)
            {
                Microsoft.Office.Interop.Excel.ListObject lo = r.ListObject;
                if (lo != null)
                {
                    WorkbookConnectionInfo wci = new WorkbookConnectionInfo(lo);

                    ConnectionInfoViewModel vm = new ConnectionInfoViewModel(wci);
                    ConnectionInfoView v = new ConnectionInfoView(vm);
                    v.Display();
                }
            }
        }

        /// <summary>
        /// Ribbon twin of adxListColumnNameMappings_Click.
        /// </summary>
        private void adxListColumnNameMappings_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            Microsoft.Office.Interop.Excel.Range r = ExcelApp.Selection as Microsoft.Office.Interop.Excel.Range;
            if (r != null)
            {
                Microsoft.Office.Interop.Excel.ListObject lo = r.ListObject;
                if (lo != null)
                {
                    ListObjectMappings lom = new ListObjectMappings(lo);

                    ListObjectMappingsViewModel vm = new ListObjectMappingsViewModel(lom);
                    ListObjectMappingsView v = new ListObjectMappingsView(vm);
                    v.Display();
                }
            }
        }

        /// <summary>
        /// Ribbon twin of adxListFormatToPublish_Click, with the same query settings and body
        /// formatting. Change the two together.
        /// </summary>
        private void adxListFormatToPublish_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            Microsoft.Office.Interop.Excel.Range r = ExcelApp.Selection as Microsoft.Office.Interop.Excel.Range;
            if (r != null)
            {
                Microsoft.Office.Interop.Excel.ListObject lo = r.ListObject;
                if (lo != null)
                {
                    Microsoft.Office.Interop.Excel.QueryTable qt = lo.QueryTable;
                    if (qt != null)
                    {
                        qt.RowNumbers = false;
                        qt.FillAdjacentFormulas = false;
                        qt.PreserveFormatting = true;
                        qt.RefreshOnFileOpen = false;
                        qt.BackgroundQuery = true;
                        qt.RefreshStyle = Microsoft.Office.Interop.Excel.XlCellInsertionMode.xlInsertDeleteCells;
                        qt.SavePassword = false;
                        qt.SaveData = true;
                        qt.AdjustColumnWidth = false;
                        qt.RefreshPeriod = 0;
                        qt.PreserveColumnInfo = true;
                    }

                    if (lo.DataBodyRange == null) return;
                    lo.DataBodyRange.WrapText = true;
                    lo.DataBodyRange.VerticalAlignment = Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignTop;
                    foreach (Microsoft.Office.Interop.Excel.ListColumn c in lo.ListColumns)
                    {
                        if ((Microsoft.Office.Interop.Excel.XlHAlign)c.DataBodyRange.HorizontalAlignment == Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignGeneral)
                        {
                            c.DataBodyRange.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignLeft;
                        }

                    }


                }
            }
        }

        /// <summary>
        /// Ribbon twin of adxLOSendHeaders_Click. The table is sent with its header row.
        /// </summary>
        private void adxLOSendHeaders_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            Microsoft.Office.Interop.Excel.Range r = ExcelApp.Selection as Microsoft.Office.Interop.Excel.Range;
            if (r != null)
            {
                Microsoft.Office.Interop.Excel.ListObject lo = r.ListObject;
                if (lo != null)
                {
                    SendToWord s = new SendToWord(lo);
                    s.IncludeListHeaders = true;
                    s.Send();
                }
            }
        }

        /// <summary>
        /// Ribbon twin of adxLOSendData_Click. The table is sent without its header row.
        /// </summary>
        private void adxLOSendData_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            Microsoft.Office.Interop.Excel.Range r = ExcelApp.Selection as Microsoft.Office.Interop.Excel.Range;
            if (r != null)
            {
                Microsoft.Office.Interop.Excel.ListObject lo = r.ListObject;
                if (lo != null)
                {
                    SendToWord s = new SendToWord(lo);
                    s.IncludeListHeaders = false;
                    s.Send();
                }
            }
        }

        /// <summary>
        /// Unlike its command-bar twin, this falls back to Excel's own RefreshTable if building or
        /// refreshing through WorkbookConnectionInfo throws. A failed connection-based refresh
        /// therefore still ends in a plain pivot refresh.
        /// </summary>
        private void adxDPTRefresh_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            Microsoft.Office.Interop.Excel.Range r = ExcelApp.Selection as Microsoft.Office.Interop.Excel.Range;
            if (r != null)
            {
                Microsoft.Office.Interop.Excel.PivotTable pt = r.PivotTable;
                if (pt != null)
                {
                    try
                    {
                        WorkbookConnectionInfo wci = new WorkbookConnectionInfo(pt);
                        wci.Refresh();
                    }
                    catch
                    {
                        pt.RefreshTable();
                    }
                }
            }

        }

        /// <summary>
        /// Ribbon twin of adxPivotSimplify_Click.
        /// </summary>
        private void adxPivotSimplify_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            Microsoft.Office.Interop.Excel.Range r = ExcelApp.Selection as Microsoft.Office.Interop.Excel.Range;
            if (r != null)
            {
                Microsoft.Office.Interop.Excel.PivotTable pt = r.PivotTable;
                if (pt != null)
                {
                    PivotConfig pc = new PivotConfig();
                    pc.Simplify(pt);
                }
            }
        }

        /// <summary>
        /// Ribbon twin of adxPivotFlatten_Click.
        /// </summary>
        private void adxPivotFlatten_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            Microsoft.Office.Interop.Excel.Range r = ExcelApp.Selection as Microsoft.Office.Interop.Excel.Range;
            if (r != null)
            {
                Microsoft.Office.Interop.Excel.PivotTable pt = r.PivotTable;
                if (pt != null)
                {
                    PivotConfig pc = new PivotConfig();
                    pc.FlattenPivot(pt);
                }
            }
        }

        /// <summary>
        /// Ribbon twin of adxPivotCellStyles_Click, also swallowing every exception.
        /// </summary>
        private void adxPivotCellStyles_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            try
            {
                Microsoft.Office.Interop.Excel.Range r = ExcelApp.Selection as Microsoft.Office.Interop.Excel.Range;
                if (r != null)
                {
                    Microsoft.Office.Interop.Excel.PivotTable pt = r.PivotTable;
                    if (pt != null)
                    {
                        PivotConfig pc = new PivotConfig();
                        pc.ApplyCellStyles(pt);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Built from the application like the Send to Word button on the Publishing group, not
        /// from the pivot under the selection.
        /// </summary>
        private void adxPivotSendtoWord_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            SendToWord s = new SendToWord(ExcelApp);
            s.Send();
        }

        /// <summary>
        /// Ribbon twin of adxPivotToXml_Click, saving the layout under the same name "NewName".
        /// </summary>
        private void adxPivotToXml_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            Microsoft.Office.Interop.Excel.Range r = ExcelApp.Selection as Microsoft.Office.Interop.Excel.Range;
            if (r != null)
            {
                Microsoft.Office.Interop.Excel.PivotTable pt = r.PivotTable;
                if (pt != null)
                {
                    PivotConfig pc = new PivotConfig();
                    pc.SaveLayout(pt, "NewName");
                }
            }
        }

        /// <summary>
        /// Ribbon twin of adxDPTEditConnection_Click. It opens the connection editor for the pivot
        /// under the selection.
        /// </summary>
        private void adxDPTEditConnection_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            Microsoft.Office.Interop.Excel.Range r = ExcelApp.Selection as Microsoft.Office.Interop.Excel.Range;
            if (r != null)
            {
                Microsoft.Office.Interop.Excel.PivotTable pt = r.PivotTable;
                if (pt != null)
                {
                    WorkbookConnectionInfo wci = new WorkbookConnectionInfo(pt);

                    ConnectionInfoViewModel vm = new ConnectionInfoViewModel(wci);
                    ConnectionInfoView v = new ConnectionInfoView(vm);
                    v.Display();
                }
            }
        }
    }
}
