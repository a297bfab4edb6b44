/*
 * Finds Excel workbooks and the Excel application among the objects registered in the COM Running
 * Object Table. GetRunningObjects lists every registered moniker with its display name and object.
 * RunningWorkbook matches open workbooks by full path and otherwise falls back to a wrapper built
 * from the path. RunningExcel wraps the first running Excel application it finds, or a new
 * ExcelApplication when there is none.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;

using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Core;



namespace AlteTor.Client.Office
{
    public class RotManager
    {



        /// <summary>
        /// 
        /// http://www.add-in-express.com/creating-addins-blog/2013/11/18/excel-c-sharp-how-to/#RunningObjectTable
        /// 
        /// </summary>

        [DllImport("ole32.dll")]
        private static extern void CreateBindCtx(int reserved, out System.Runtime.InteropServices.ComTypes.IBindCtx ppbc);

        [DllImport("ole32.dll")]
        public static extern void GetRunningObjectTable(int reserved, out  System.Runtime.InteropServices.ComTypes.IRunningObjectTable prot);


        /// <summary>
        /// Returns an empty list when ole32 cannot be loaded; otherwise it adds one entry per
        /// moniker in the table, in enumeration order.
        /// </summary>
        public static List<RunningObject> GetRunningObjects()
        {
            List<RunningObject> ret = new List<RunningObject>();
            System.Runtime.InteropServices.ComTypes.IRunningObjectTable rot;
            System.Runtime.InteropServices.ComTypes.IEnumMoniker enumMoniker;

            // Get the Running Object Table
            System.Runtime.InteropServices.ComTypes.IBindCtx bindCtx;
            try { CreateBindCtx(0, out bindCtx); }
            catch (DllNotFoundException) { return ret; } // no ole32 (Mono): no running object table, nothing running
            bindCtx.GetRunningObjectTable(out rot);

            // Get an enumerator for the Running Object Table
            rot.EnumRunning(out enumMoniker);
            enumMoniker.Reset();

            // Set up an array of 1 to store the monikers we will be obtaining
            System.Runtime.InteropServices.ComTypes.IMoniker[] moniker = new System.Runtime.InteropServices.ComTypes.IMoniker[1];
            // numFetched is a null pointer, so Next reports no count back; the loop relies on the
            // return code instead, which is 0 (S_OK) only while a moniker was fetched.
            IntPtr numFetched = new IntPtr();


            RunningObject running = new RunningObject();

            while (enumMoniker.Next(1, moniker, numFetched) == 0)
            {

                moniker[0].GetDisplayName(bindCtx, null, out running.name);
                rot.GetObject(moniker[0], out running.o);
                ret.Add(running);

            }
            return ret;

        }
        /// <summary>
        /// The path test is an exact, case-sensitive string comparison with Workbook.FullName, so a
        /// path with different casing or a relative path misses the open workbook and takes the
        /// fallback.
        /// </summary>
        public static ExcelWorkbookWrapper RunningWorkbook(string fullname)
        {
            Workbook w = null;
            List<RunningObject> rotList = GetRunningObjects();
            foreach (RunningObject ro in rotList)
            {

                if (ro.o is Workbook)
                {
                    w = ro.o as Workbook;

                    if (w.FullName == fullname)
                        return new ExcelWorkbookWrapper(w);
                }
            }
            
            return new ExcelWorkbookWrapper(fullname);
        }

        public static ExcelWorkbookWrapper RunningWorkbook(string fullname, ExcelApplication oxa)
        {
            Workbook w = null;
            List<RunningObject> rotList = GetRunningObjects();
            foreach (RunningObject ro in rotList)
            {

                if (ro.o is Workbook)
                {
                    w = ro.o as Workbook;

                    if (w.FullName == fullname)
                        return new ExcelWorkbookWrapper(w);
                }
            }
            // Unlike the single-argument overload, this fallback needs the file to exist on disk
            // and opens it through the given application; a missing file or any failure while
            // wrapping returns null.
            if (File.Exists(fullname))
            {
                try
                {
                    return new ExcelWorkbookWrapper(fullname,oxa);
                }
                catch
                {
                    return null;
                }
            }
            return null;
        }

        private static Microsoft.Office.Interop.Excel._Application runningXl()
        {
            List<RunningObject> rotList = GetRunningObjects();
            foreach (RunningObject ro in rotList)
            {
                // Writes each table entry's display name to the console while searching.
                Console.WriteLine(ro.name);
                // When several Excel instances are running, the first one registered in the table
                // wins.
                if (ro.o is Microsoft.Office.Interop.Excel._Application)
                {
                    return ro.o as Microsoft.Office.Interop.Excel._Application;
                }
            }
            return null;
        }

        public static ExcelApplication RunningExcel()
        {
            Microsoft.Office.Interop.Excel._Application ox = runningXl();
            if (ox != null)
                return new ExcelApplication(ox);
            else
                return new ExcelApplication();
        }

      }
   
}
