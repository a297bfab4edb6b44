/*
 * Stand-in for part of the Outlook object model: the application creating mail items, and mail
 * items with recipients and attachments. Displayed and sent items are recorded on the application.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// Keeps mail items in memory: the application creates them, and a non-modal Display or a Send
    /// records the item on the application's Displayed or Sent list rather than showing or sending
    /// anything.
    /// </summary>
    public enum OlItemType { olMailItem = 0 }

    public class _Application
    {
        public readonly List<MailItem> Displayed = new List<MailItem>();
        public readonly List<MailItem> Sent = new List<MailItem>();
        public object CreateItem(OlItemType ItemType) => new MailItem((Application)this);
    }

    public class Application : _Application { }

    public class Recipient
    {
        /// <summary>
        /// Address repeats the name as given; nothing resolves it against an address book as
        /// Outlook does.
        /// </summary>
        public Recipient(string name) { Name = Address = name; }
        public string Name { get; }
        public string Address { get; }
    }

    public class Recipients : IEnumerable
    {
        internal readonly List<Recipient> Items = new List<Recipient>();
        public int Count => Items.Count;
        public Recipient this[int Index] => Items[Index - 1];
        public Recipient Add(string Name) { var r = new Recipient(Name); Items.Add(r); return r; }
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class Attachment
    {
        public string PathName { get; internal set; }
        public string DisplayName { get; internal set; }
    }

    public class Attachments : IEnumerable
    {
        internal readonly List<Attachment> Items = new List<Attachment>();
        public int Count => Items.Count;
        public Attachment this[int Index] => Items[Index - 1];
        public IEnumerator GetEnumerator() => Items.GetEnumerator();

        /// <summary>Attaches a file, which must exist, as Outlook requires.</summary>
        public Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null)
        {
            string path = System.IO.Path.GetFullPath(Source.ToString());
            if (!System.IO.File.Exists(path)) throw new System.IO.FileNotFoundException("Cannot find this file. Verify the path and file name are correct.", path);
            var a = new Attachment { PathName = path, DisplayName = DisplayName is string n ? n : System.IO.Path.GetFileName(path) };
            Items.Add(a);
            return a;
        }
    }

    public class MailItem
    {
        readonly Application app;
        internal MailItem(Application app) { this.app = app; }
        public string To { get => string.Join("; ", Recipients.Items.ConvertAll(r => r.Name)); set { Recipients.Items.Clear(); foreach (var n in (value ?? "").Split(';')) if (n.Trim() != "") Recipients.Add(n.Trim()); } }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string HTMLBody { get; set; }
        public Recipients Recipients { get; } = new Recipients();
        public Attachments Attachments { get; } = new Attachments();
        public bool Displayed { get; private set; }
        public bool IsSent { get; private set; }
        /// <summary>A modal window is closed by the user before Display returns: the mail is then no longer displayed.</summary>
        public void Display(object Modal = null) { Displayed = !(Modal is bool m && m); if (Displayed && !app.Displayed.Contains(this)) app.Displayed.Add(this); }
        public void Send() { IsSent = true; app.Sent.Add(this); }
    }
}
