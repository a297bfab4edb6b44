/*
 * Gets a usable Word application for the caller: it reuses the cached instance while it still
 * answers, attaches to a running Word when one exists, or else starts a new one. OpenDocument then
 * opens a file in that instance and brings Word to the front.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using Word = Microsoft.Office.Interop.Word;


namespace AlteTor.Client.Office
{
    public class WordManager
    {
        private Word.Application w = null;

        public Word.Application App()
        {
            try
            {
                // a Word the user has closed since leaves a dead reference: find or start Word again
                if (w != null)
                    try { bool v = w.Visible; } catch { w = null; }
                // open word.application
                if (w == null)
                {
                    // is there a running word
                    Process[] procs = Process.GetProcessesByName("WINWORD");
                    // Checking for a WINWORD process first avoids calling GetActiveObject when no
                    // Word runs; if a process exists but no active object can be fetched, the
                    // catch below starts a fresh instance instead.
                    if (procs.Length > 0)
                    {
                        try
                        {
                            w = (Word.Application)Marshal.GetActiveObject("Word.Application");
                        }
                        catch
                        {
                            // if all else fails
                            w = new Word.Application();
                        }
                    }
                    else
                        w = new Word.Application();

                }
                return w;
            }
            catch
            {
                // Any failure, including failing to start Word, yields null rather than an
                // exception, so callers must check the result.
                return null;
            }

        }

        public Word.Document OpenDocument(string name)
        {
            Word.Application w = App();
            Word.Document doc = null;
            if (w != null)
            {

                // Type.Missing leaves each optional Open argument at Word's own default.
                doc = w.Documents.Open(name,
                    ConfirmConversions: Type.Missing, ReadOnly: Type.Missing, AddToRecentFiles: Type.Missing, PasswordDocument: Type.Missing,
                    PasswordTemplate: Type.Missing, Revert: Type.Missing, WritePasswordDocument: Type.Missing, WritePasswordTemplate: Type.Missing,
                    Format: Type.Missing, Encoding: Type.Missing, Visible: Type.Missing, OpenAndRepair: Type.Missing,
                    DocumentDirection: Type.Missing, NoEncodingDialog: Type.Missing, XMLTransform: Type.Missing);

                w.Visible = true;
                w.Activate();
                return doc;
            }
            return null;
        }
    }

}
