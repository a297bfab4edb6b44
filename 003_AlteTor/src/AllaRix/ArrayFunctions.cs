/*
 * Exposes worksheet functions to Excel through a COM-visible Add-in Express module. Each function
 * takes interop Range arguments and returns one of three things: a two-dimensional object array
 * for the sheet to display, a Range (RangeTrim) or a bool (intersects). RangeFilter and Distinct
 * scan cells into a Dictionary and then copy the collected entries into the output array. Distinct
 * and Pad read the size of the calling block through Application.get_Caller, so their output fits
 * the cells the formula was entered in. Pad hands its work to RangeTrimA, which fills positions
 * outside the source with empty strings.
 */
namespace AllaRix
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.ComponentModel;
    using System.Windows.Forms;
    using Microsoft.Office.Core;
    using Microsoft.Office.Interop.Excel;
    using AddinExpress.MSO;

    /// <summary>
    /// AutoDual exposes every public instance method through a COM class interface, and the ProgId
    /// and Guid identify that class when it is registered.
    /// </summary>
    [
        ClassInterface(ClassInterfaceType.AutoDual),
        Guid("79354B3F-FFCB-4447-BB9C-22845CBFABBD"),
        ProgId("DPT.ArrayFunctions")
    ]

    public class ArrayFunctions : ADXExcelAddinModule
    {
        public ArrayFunctions()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the rows of rngToFilter whose row number matches a row of rng whose first-column
        /// cell equals match. Example: rng column values x, y, x with match "x" select rows 1 and
        /// 3, so the result has 2 rows and one column per column of rngToFilter. With no match the
        /// result has zero rows.
        /// </summary>
        public object[,] RangeFilter(Range rng, object match, Range rngToFilter=null)
        {
            // With no separate range, the matched rows are taken from rng itself, across all of
            // its columns.
            if (rngToFilter == null)
                rngToFilter = rng;

            // A cell reference passed as match is compared by its value rather than by the Range
            // object.
            Range r = match as Range;
            if (r != null)
                match = r.Value;

            // Only the keys matter: each one is a 1-based row number within rng, and the value is
            // a copy that is never read.
            Dictionary<int, int> dKeys=new Dictionary<int,int>();

            for (int rw = 1; rw <= rng.Rows.Count; rw++)
            {
                object vKey = ((Range)rng.Cells[rw, 1]).Value;
                if (vKey != null)
                {
                    // object.Equals is type-sensitive, so a boxed double matches only a double and
                    // never an int or a numeric string.
                    if (vKey.Equals(match))
                    {
                        dKeys.Add(rw, rw);
                    }
                }
            }

            int[] keys = new int[dKeys.Keys.Count];
            dKeys.Keys.CopyTo(keys, 0);

            // The output has one row per matched row and one column per column of rngToFilter.
            object[,] vOut = new object[dKeys.Keys.Count, rngToFilter.Columns.Count];

            for (int ik = 0; ik <= keys.GetUpperBound(0); ik++)
            {
                int inext = keys[ik];
                int colnext = 1;
                while (colnext <= rngToFilter.Columns.Count)
                {
                    // The row number found in rng is reused as is in rngToFilter, so both ranges
                    // are expected to start on the same row of data.
                    vOut[ik, colnext - 1] = ((Range)rngToFilter.Cells[inext, colnext]).Value;
                    colnext++;
                }
            }
            return vOut;
        }

        /// <summary>
        /// Returns the distinct non-empty values of r, laid out to fill the calling cell block.
        /// </summary>
        public object[,] Distinct(Range r)
        {
            Dictionary<object, object> hash = new Dictionary<object,object>();
            // take the range and return all its unique keys
            foreach (Range cell in r.Cells)
            {
                // what're we looking at
                object vo = cell.Value;

                // Empty cells come back as null and are skipped, so a blank never counts as a
                // distinct value.
                if (vo != null)
                {
                    object objExists;
                    // already got it
                    if (hash.TryGetValue(vo, out objExists))
                    {
                        // do nothing
                    }
                    else
                    {
                        // add it 
                        hash.Add(vo, vo);
                    }
                }
            }

            // The output is sized from the range holding the formula, which only exists when the
            // function is called from a worksheet cell.
            Range rCaller = r.Application.get_Caller() as Range;

            object[,] vo1 = new object[rCaller.Rows.Count,rCaller.Columns.Count];
            object[] vFree = new object[hash.Keys.Count];                       // the distinct values
            hash.Keys.CopyTo(vFree, 0);                                                 // put the keys into the free array

            for (int r1 = 0; r1 <= vo1.GetUpperBound(0); r1++)
            {
                for (int c1 = 0; c1 <= vo1.GetUpperBound(1); c1++)
                {
                    // Every slot is set to an empty string first, so caller cells beyond the
                    // distinct values show blank instead of zero.
                    vo1[r1, c1] = string.Empty;
                }
            }

            // A single-row caller gets the values across its first row; any other shape gets them
            // down its first column only.
            if (rCaller.Rows.Count == 1)
            {
                // we've been called in a horizontal arrangement
                for (int k = 0; k < hash.Keys.Count; k++)
                {
                    // Values that do not fit in the caller block are dropped. Example: a 1x3
                    // caller shows only the first three of four distinct values.
                    if (k > vo1.GetUpperBound(1))
                        break;

                    vo1[0, k] = vFree[k];
                }
            }
            else
            {
                // assume its vertical
                for (int k = 0; k < hash.Keys.Count; k++)
                {
                    if (k > vo1.GetUpperBound(0))
                        break;

                    vo1[k, 0] = vFree[k];
                }
            }

            return vo1;
        }

        /// <summary>
        /// Copies a window of r, starting offsetTop rows and offsetLeft columns in, into an array
        /// of height by width. A zero height or width means everything from the offset to the edge
        /// of r.
        /// </summary>
        public object[,] RangeTrimA(Range r, int offsetTop = 0, int offsetLeft = 0,
            int height = 0, int width = 0)
        {

            // trim down the range

            // first adjust the dimensions os it's all within the supplied range
            int srcHeight = r.Rows.Count;
            int srcWidth = r.Columns.Count;

            // Example: r with 10 rows and offsetTop 2 gives height 8. With height 5, srcHeight is
            // cut to 7, so only rows 3 to 7 are read.
            if (height == 0)
                height = srcHeight - offsetTop;
            else if (srcHeight > height + offsetTop)
                srcHeight = height + offsetTop;

            if (width == 0)
                width = srcWidth - offsetLeft;
            else if (srcWidth > (width + offsetLeft))
                srcWidth = width + offsetLeft;

            // transfer the values
            object[,] vo = new object[height, width];
            for (int rw = 1; rw <= height; rw++)
            {
                for (int cl = 1; cl <= width; cl++)
                {
                    int Row = rw + offsetTop;
                    int Col = cl + offsetLeft;
                    // Positions past the source edge become empty strings, so the array can be
                    // larger than r. Example: 10 rows, offsetTop 2, height 12 gives source rows 3
                    // to 10 followed by four blank rows.
                    if (Row <= srcHeight && Col <= srcWidth)
                    {
                        vo[rw - 1, cl - 1] = ((Range)r.Cells[Row, Col]).Value;
                    }
                    else
                        vo[rw - 1, cl - 1] = string.Empty;
                }
            }
            return vo;
        }

        /// <summary>
        /// Applies the same offsets and clamping as RangeTrimA but returns a live Range instead of
        /// values, and it never extends past r. get_Resize sizes the block from r's top-left corner
        /// and get_Offset then moves it. Example: 10 rows, offsetTop 2, height 5 resizes to 5 rows
        /// and shifts down 2, giving rows 3 to 7.
        /// </summary>
        public Range RangeTrim(Range r, int offsetTop = 0, int offsetLeft = 0,
            int height = 0, int width = 0)
        {

            // trim down the range

            // first adjust the dimensions os it's all within the supplied range
            int srcHeight = r.Rows.Count;
            int srcWidth = r.Columns.Count;

            if (height == 0)
                height = srcHeight - offsetTop;
            else if (srcHeight > height + offsetTop)
                srcHeight = height + offsetTop;

            if (width == 0)
                width = srcWidth - offsetLeft;
            else if (srcWidth > (width + offsetLeft))
                srcWidth = width + offsetLeft;

            // this is the sub-range we're going to extract
            Range rng = r.get_Resize(srcHeight - offsetTop, srcWidth - offsetLeft).get_Offset(offsetTop, offsetLeft);

            return rng;
        }

        /// <summary>
        /// Returns r's values at least as large as the calling block, with the extra cells filled
        /// by RangeTrimA as empty strings.
        /// </summary>
        public object[,] Pad(Range r, int height = 0, int width = 0)
        {
            // get the calling range
            Range rDim = null;
            // Failures from get_Caller are swallowed, and then only the given height and width
            // apply.
            try
            {
                rDim = r.Application.get_Caller() as Range;
            }
            catch
            {
            }


            // Each dimension becomes the larger of the caller's size and the requested size.
            // Example: a 3-row r in a 5-row caller yields 5 rows, the last two blank.
            if (rDim != null)
            {
                // force the range to be at least as big as the calling range
                height = (rDim.Rows.Count > height) ? rDim.Rows.Count : height;
                width = (rDim.Columns.Count > width) ? rDim.Columns.Count : width;
                            
            }

            // If both stay zero, RangeTrimA returns the whole of r.
            return RangeTrimA(r, 0, 0, height, width);
        }

        /// <summary>
        /// Passes up to ten ranges to Application.Intersect.
        /// </summary>
        public bool intersects(Range r1, Range r2, object r3 = null, object r4 = null, object r5 = null, object r6 = null, object r7 = null, object r8 = null, object r9 = null, object r10 = null)
        {
            Range rc = r1.Application.Intersect(r1, r2, r3, r4, r5, r6, r7, r8, r9, r10);

            // Intersect returns null when the ranges share no cell.
            if (rc == null)
                return false;

            return true;

            
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }

        #endregion

        #region AddinExpress MSO Core
        // =========================================================================
        // Add-in Express automatic code
        // Do not change it manually!!!
        // =========================================================================

        #region  Add-in Express automatic code

        [ComRegisterFunction()]
        public static void AddinRegister(System.Type t)
        {
            // COM registration and unregistration of the assembly call these static hooks, which
            // pass the type to the Add-in Express base class.
            ADXExcelAddinModule.ADXExcelAddinRegister(t);
        }

        [ComUnregisterFunction()]
        public static void AddinUnregister(System.Type t)
        {
            ADXExcelAddinModule.ADXExcelAddinUnregister(t);
        }

        #endregion

        #endregion
    }
}
