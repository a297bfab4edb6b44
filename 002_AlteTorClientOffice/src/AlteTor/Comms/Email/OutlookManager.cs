/*
 * Opens a StandardMessage as a displayed Outlook mail item. App lazily gets an Outlook Application
 * and caches it in the Outlook field. If an OUTLOOK process is running, App attaches to the active
 * instance; otherwise it creates one from a COM class id. NewMessage creates and shows a mail item
 * for one recipient, and RenderMessage fills its subject, body and attachments. The
 * IMessageRenderer connection properties are plain auto-properties.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;

using AlteTor.Comms;



namespace AlteTor.Comms.Email
{
    public class OutlookManager : IMessageRenderer
    {
        Microsoft.Office.Interop.Outlook.Application Outlook;

         /// <summary>
         /// If attaching fails even though a process exists, it falls back to creating an instance.
         /// Any failure returns null and leaves the cache null, so the next call tries again.
         /// </summary>
         public Microsoft.Office.Interop.Outlook.Application App()
        {
            try
            {


                if (Outlook == null)
                {
                    System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcessesByName("OUTLOOK");
                    if (processes.Length > 0)
                    {
                        try
                        {
                            Outlook = (Microsoft.Office.Interop.Outlook.Application)Marshal.GetActiveObject("Outlook.Application");

                        }

                        catch
                        {
                            Outlook = (Microsoft.Office.Interop.Outlook.Application)
                                Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046")));
                        }
                    }
                    else
                    {
                        Outlook = (Microsoft.Office.Interop.Outlook.Application)
                        Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046")));
                    }
                }
                return Outlook;

            }
            catch
            {

                return null;
            }
        }

        /// <summary>
        /// Display(false) shows the item without blocking, so the item is returned while its window
        /// is already open.
        /// </summary>
        public Microsoft.Office.Interop.Outlook.MailItem NewMessage(string recipientEMail)
        {

            Microsoft.Office.Interop.Outlook.MailItem mailitem =
                (Microsoft.Office.Interop.Outlook.MailItem)App().CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem);

            mailitem.Recipients.Add(recipientEMail);
            mailitem.Display(false);
            return mailitem;
        }

        public void RenderMessage(AlteTor.Comms.StandardMessage sms)
        {
            // Only sms.To becomes a recipient.
            Microsoft.Office.Interop.Outlook.MailItem m = NewMessage(sms.To);
            m.Subject = sms.Subject;
            m.Body = sms.Body;
            // Each attachment string is passed as a file source, and the remaining arguments are
            // Missing so Outlook uses its defaults.
            foreach (string attachment in sms.Attachments)
            {
                m.Attachments.Add(attachment, System.Type.Missing, System.Type.Missing, System.Type.Missing);
            }
                
        }

        #region IMessageRenderer Members

        /// <summary>
        /// Explicit interface members, reachable only through an IMessageRenderer reference.
        /// </summary>
        string IMessageRenderer.ConnectionID { get; set; }

        string IMessageRenderer.User { get; set; }

        string IMessageRenderer.Password { get; set; }

        string IMessageRenderer.SessionID { get; set; }

        #endregion

    }
}
