/*
 * Stand-in for the Add-in Express ribbon and command-bar controls: tabs, groups, buttons, combo
 * boxes, menus (dynamic ones too), separators, ribbon context menus and command-bar context menus,
 * with the properties AddinModule sets. They keep what they are given and raise their events when
 * the host acts as the user: PerformClick (buttons), PerformChange (combo box), PerformCreate (menu).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AddinExpress.MSO
{
    public delegate void ADXRibbonOnAction_EventHandler(object sender, IRibbonControl control, bool pressed);
    public delegate void ADXRibbonOnActionChange_EventHandler(object sender, IRibbonControl Control, string text);
    public delegate void ADXRibbonCreateMenu_EventHandler(object sender, ADXRibbonCreateMenuEventArgs e);
    public delegate void ADXClick_EventHandler(object sender);

    [Flags] public enum ADXRibbons { msrExcelWorkbook = 1, msrWordDocument = 2 }
    public enum ADXRibbonXControlSize { Regular, Large }

    // What Office passes with a ribbon callback: the control's id and the window it was used in.
    public interface IRibbonControl
    {
        string Id { get; }
        object Context { get; }
    }

    public interface IADXRibbonComponent
    {
        string Id { get; }
        string Caption { get; }
        string Description { get; }
    }

    public abstract class ADXRibbonControl : Component, IADXRibbonComponent
    {
        protected ADXRibbonControl(IContainer container) { container?.Add(this); }
        public string Id { get; set; }
        public string IdMso { get; set; }
        public string Caption { get; set; }
        public string Description { get; set; }
        public string ScreenTip { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public ADXRibbons Ribbons { get; set; }
        public ImageList ImageList { get; set; }
        public int Image { get; set; } = -1;
        public Color ImageTransparentColor { get; set; }
        public ADXRibbonXControlSize Size { get; set; }

        protected IRibbonControl Callback(object context) => new RibbonCallback { Id = Id, Context = context };

        class RibbonCallback : IRibbonControl
        {
            public string Id { get; set; }
            public object Context { get; set; }
        }
    }

    public abstract class ADXRibbonContainer : ADXRibbonControl
    {
        protected ADXRibbonContainer(IContainer container) : base(container) { }
        public List<ADXRibbonControl> Controls { get; } = new List<ADXRibbonControl>();
    }

    public class ADXRibbonTab : ADXRibbonContainer
    {
        public ADXRibbonTab(IContainer container) : base(container) { }
        public string Context { get; set; }
    }

    public class ADXRibbonGroup : ADXRibbonContainer
    {
        public ADXRibbonGroup(IContainer container) : base(container) { }
        public string InsertAfterIdMso { get; set; }
    }

    public class ADXRibbonButton : ADXRibbonControl
    {
        public ADXRibbonButton() : base(null) { }
        public ADXRibbonButton(IContainer container) : base(container) { }
        public event ADXRibbonOnAction_EventHandler OnClick;
        /// <summary>
        /// OnClick always gets pressed as false in this stub, while in Add-in Express a toggle
        /// button reports whether it is pressed.
        /// </summary>
        public void PerformClick(object context = null) => OnClick?.Invoke(this, Callback(context), false);
    }

    public class ADXRibbonItem : ADXRibbonControl
    {
        public ADXRibbonItem(IContainer container) : base(container) { }
    }

    public class ADXRibbonComboBox : ADXRibbonControl
    {
        public ADXRibbonComboBox(IContainer container) : base(container) { }
        public List<ADXRibbonItem> Items { get; } = new List<ADXRibbonItem>();
        public string Text { get; set; }
        public event ADXRibbonOnActionChange_EventHandler OnChange;

        // The user types or picks a text: the box shows it, then OnChange.
        public void PerformChange(string text, object context = null)
        {
            Text = text;
            OnChange?.Invoke(this, Callback(context), text);
        }
    }

    public class ADXRibbonMenu : ADXRibbonContainer
    {
        public ADXRibbonMenu(IContainer container) : base(container) { }
        public bool Dynamic { get; set; }
        public event ADXRibbonCreateMenu_EventHandler OnCreate;

        // The user opens the menu: a dynamic menu's handler fills Controls.
        public void PerformCreate(object context = null) => OnCreate?.Invoke(this, new ADXRibbonCreateMenuEventArgs(this, Callback(context)));
    }

    public class ADXRibbonCreateMenuEventArgs : EventArgs
    {
        readonly ADXRibbonMenu menu;
        public ADXRibbonCreateMenuEventArgs(ADXRibbonMenu menu, IRibbonControl control) { this.menu = menu; Control = control; }
        public IRibbonControl Control { get; }
        public void Clear() => menu.Controls.Clear();
        public void AddControl(ADXRibbonControl control) => menu.Controls.Add(control);
    }

    public class ADXRibbonSeparator : ADXRibbonControl
    {
        public ADXRibbonSeparator() : base(null) { }
    }

    public class ADXRibbonMenuSeparator : ADXRibbonControl
    {
        public ADXRibbonMenuSeparator(IContainer container) : base(container) { }
    }

    public class ADXRibbonContextMenu : Component
    {
        public ADXRibbonContextMenu(IContainer container) { container.Add(this); }
        public List<string> ContextMenuNames { get; } = new List<string>();
        public List<ADXRibbonControl> Controls { get; } = new List<ADXRibbonControl>();
        public ADXRibbons Ribbons { get; set; }
    }

    public abstract class ADXCommandBarControl : Component
    {
        protected ADXCommandBarControl(IContainer container) { container.Add(this); }
        public string Caption { get; set; }
        public string ControlTag { get; set; }
        public string DescriptionText { get; set; }
        public bool BeginGroup { get; set; }
        public bool Temporary { get; set; }
        public int UpdateCounter { get; set; }
        public ImageList ImageList { get; set; }
        public int Image { get; set; } = -1;
        public Color ImageTransparentColor { get; set; }
    }

    public class ADXCommandBarButton : ADXCommandBarControl
    {
        public ADXCommandBarButton(IContainer container) : base(container) { }
        public event ADXClick_EventHandler Click;
        public void PerformClick() => Click?.Invoke(this);
    }

    public class ADXCommandBarPopup : ADXCommandBarControl
    {
        public ADXCommandBarPopup(IContainer container) : base(container) { }
        public List<ADXCommandBarControl> Controls { get; } = new List<ADXCommandBarControl>();
    }

    public class ADXContextMenu : Component
    {
        public ADXContextMenu(IContainer container) { container.Add(this); }
        public string CommandBarName { get; set; }
        public string CommandBarTag { get; set; }
        public List<ADXCommandBarControl> Controls { get; } = new List<ADXCommandBarControl>();
        public ADXOfficeHostApp SupportedApp { get; set; }
        public ADXOfficeHostApp SupportedApps { get; set; }
        public bool Temporary { get; set; }
        public int UpdateCounter { get; set; }
        public bool UseForRibbon { get; set; }
    }
}
