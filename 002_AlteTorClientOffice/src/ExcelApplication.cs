using Microsoft.Office.Interop.Excel;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Office = Microsoft.Office.Core;

namespace AlteTor.Client.Office
{
    /// <summary>
    /// Wrapper for an excel application - to manage automation of a link
    /// </summary>
    public class ExcelApplication :IDisposable
    {
        Microsoft.Office.Interop.Excel._Application oxl_;
        /// <summary>
        /// Was the excel application created by us?
        /// </summary>
        public bool Created
        {
            get { return created_; }
            private set { created_ = value; }
        }

        [DllImport("user32.dll")]
        static extern uint GetWindowThreadProcessId(IntPtr hWnd, out int ProcessId);
        bool created_ = false;


        public ExcelApplication()
        {
            // create a new instance of exce
            oxl_ = new Microsoft.Office.Interop.Excel.Application();

            // make sure the data publisher plugin is on
            Microsoft.Office.Core.COMAddIns ocis = oxl_.COMAddIns;
            foreach (Microsoft.Office.Core.COMAddIn ci in ocis)
            {
                try
                {
                    if (ci.Description.Contains("Data Publisher's Toolkit"))
                        ci.Connect = true;
                }
                catch { }
            }
            Created = true;
        }

        public ExcelApplication(Microsoft.Office.Interop.Excel._Application oxl)
        {
            oxl_ = oxl;
            // if the application was created by excel - presumably because it is starting that way
            // then we take responsibility to close it down
            Created = !oxl.Visible;
        }

        public ExcelApplication(Microsoft.Office.Interop.Excel._Application oxl, bool created)
        {
            oxl_ = oxl;
            Created = created;
        }
        #region IDisposable
        #region "IDisposable implementation"
        public void Dispose()
        {
            dispose(true);
        }

        ~ExcelApplication()
        {
            dispose(false);
        }


        private bool disposed_ = false;
        private void dispose(bool disposing)
        {
            if (!disposed_)
            {
                if (oxl_ != null)
                {
                    try
                    {
                        if (Created)
                        {
                            // the window handle is read before Quit, while Excel still answers
                            IntPtr hWnd = (IntPtr)oxl_.Hwnd;
                            oxl_.Quit();
                            kill(hWnd);
                        }
                        if (Marshal.IsComObject(oxl_)) Marshal.ReleaseComObject(oxl_);
                    }
                    finally
                    {
                        oxl_ = null;
                    }

                }
                disposed_ = true;
            }
        }


        #endregion
        #endregion

        private void kill(IntPtr hWnd)
        {
            // windows wirtual process explit code attaches excel to a window
            // this allows the application to be killed
            // (without this, the spreadsheet process hangs around and consumes resources)
            int k = 0;
            System.Diagnostics.Process p = null;
            try
            {
                GetWindowThreadProcessId(hWnd, out k);
                p = System.Diagnostics.Process.GetProcessById(k);
                if (p != null)
                {
                    if (p.ProcessName.ToUpper() == "EXCEL" && !p.HasExited)
                        p.Kill();
                }
            }
            catch { }
        }


        public Microsoft.Office.Interop.Excel._Application Application
        {
            get { return oxl_; }
        }
    }


}
