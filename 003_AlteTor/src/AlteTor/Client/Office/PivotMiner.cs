using System;
using Microsoft.Office.Interop.Excel;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using AddinExpress;
using AddinExpress.MSO;
using System.Runtime.InteropServices;
using AlteTor.Common;


namespace AlteTor.Client.Office
{
    #region Add-in Express Add-in Module

    [ProgId("DPT.PivotMiner")]
    [Guid("F013A1CF-1D1A-432E-B6C7-66EEED035DC1")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class PivotMiner : ADXExcelAddinModule
    {
 
        public PivotMiner()
        {
            InitializeComponent();
        }

        /// <summary>
        /// if the object is in a pivot table return the parent pivot table
        /// </summary>
        /// <param name="ro"></param>
        /// <returns></returns>
        private PivotTable getpv(object ro)
        {
            Range source = ro as Range;

            try
            {
                return source.PivotTable;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// load the names of all the items in a pivot table field into a range.
        /// the range should be a single row or column, and big enough to accomodate the number of items in the field. THere's no way
        /// to figure out how the caller will configure the range in advance.
        /// </summary>
        /// <param name="ro"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public object pivotItems(object ro, string field)
        {
            PivotTable pv = getpv(ro);

            if (pv == null)
                return ADXxlCVError.xlErrNA;
          
            PivotField pvfld;
 
             
            pvfld = pv.getPivotField(field);
            PivotItems pvi = (PivotItems)pvfld.PivotItems(Type.Missing);
            int p = pvi.Count;

            // get the caller.
            // the shape of the results follows the calling range
            
            var app = pv.Application;
            object ocaller = app.get_Caller(Type.Missing);
            string[,] results = new string[p, 1];
            bool vert = true;
            if (ocaller is Range)
            {
                Range rcaller = ocaller as Range;

                // if the range covers more than one cell, use the rows.
                if (rcaller.Rows.Count > 1)

                    results = new string[rcaller.Rows.Count, 1];
                else
                {
                    results = new string[1, rcaller.Columns.Count];
                    vert = false;
                }
            }
            
 
            if (vert)
            {
                for (int x = 0; x < results.Length; x++)
                {
                    if (x < p)
                    results[x, 0] = ((PivotItem)pvi.Item(x + 1)).Name;
                    else
                        results[x, 0] = string.Empty;
                }
            }
            else
            {
                for (int x = 0; x < results.GetLength(1); x++)
                {
                    if (x < p)
                        results[0, x] = ((PivotItem)pvi.Item(x + 1)).Name;
                    else
                        results[0, x] = string.Empty;
                }

            }

            return results;
        }



        public object pvSum(string dataField,  
            object pivotRange,
            string f1 = "", object i1 = null,
            string f2 = "", object i2 = null,
            string f3 = "", object i3 = null,
            string f4 = "", object i4 = null,
            string f5 = "", object i5 = null,
            string f6 = "", object i6 = null,
            string f7 = "", object i7 = null,
            string f8 = "", object i8 = null,
            string f9 = "", object i9 = null,
            string f10 = "", object i10 = null)
        {
            // find the range of the pivot table according to the specified fields
            Range rd = pvRange(pivotRange, dataField, 
                f1,i1, f2,i2, f3,i3, f4,i4, f5,i5,
                f6,i6, f7,i7, f8,i8, f9,i9, f10,i10);

            if (rd == null)
                return 0;
            else
                // and sum it
                return rd.Application.WorksheetFunction.Sum(rd);
        }

        /// <summary>
        /// Join the contents of a range to a single string value
        /// Based on excel's join except that that has weird behavior about multi-row selections
        /// </summary>
        /// <param name="r"></param>
        /// <param name="sep"></param>
        /// <returns></returns>
        public string Join(Range r, string sep = "|")
        {
            StringBuilder sb = new StringBuilder();

            foreach(Range cell in r.Cells)
            {
                if(cell.Value != null)
                {
                    sb.Append(sep);
                    sb.Append(Convert.ToString(cell.Value));
                }
            }
            string res =  sb.ToString();
            if(res.Length > 0)
                res = res.Substring(sep.Length);
            return res;
        }

        #region methods that assist a pivot table / list object  to visualise the ranges
        /// <summary>
        /// return the table range of the pivot table containing the given range
        /// </summary>
        /// <param name="r"></param>
        /// <returns></returns>
        public Range PVTableRange1(Range r)
        {
            PivotTable pv = r.PivotTable;
            return pv == null ? null : pv.TableRange1;
        }

        public Range PVTableRange2(Range r)
        {
            PivotTable pv = r.PivotTable;
            return pv == null ? null : pv.TableRange2;
        }

        public Range ListRange(Range r)
        {
            ListObject lo = r.ListObject;
            return lo.Range;
        }
        public Range ListRows(Range r)
        {
            ListObject lo = r.ListObject;
            return lo.DataBodyRange;
        }
        public Range ListColumnRange(Range r, 
            object column, 
            bool includeHeader)
        {
            ListObject lo = r.ListObject;
            ListColumn col = lo.ListColumns[column];

            return includeHeader? col.Range : col.DataBodyRange;
        }

        
        /// <summary>
        /// Get a pictures range.
        ///  If not specific, returns the first picture
        /// </summary>
        /// <param name="r"></param>
        /// <param name="pictureIndex"></param>
        /// <returns></returns>
        public Range PictureRange(Range r, 
            object pictureIndex = null)
        {
            Worksheet ws = r.Worksheet;
            
            if (pictureIndex == null)
                pictureIndex = 1;
            Picture oPic = ws.Pictures(pictureIndex) as Picture;
            if (oPic == null)
                return null;
            return ws.get_Range(oPic.TopLeftCell, oPic.BottomRightCell);
        }
        #endregion
 

        #region private helpers
        /// <summary>
        /// Get the range within a pivot table selected by the given fields
        /// </summary>
        /// <param name="ro"></param>
        /// <param name="dataField"></param>
        /// <returns></returns>
        private Range pvRange(object ro, string dataField, 
            string f1 = "", object i1 = null,
            string f2 = "", object i2 = null,
            string f3 = "", object i3 = null,
            string f4 = "", object i4 = null,
            string f5 = "", object i5 = null,
            string f6 = "", object i6 = null,
            string f7 = "", object i7 = null,
            string f8 = "", object i8 = null,
            string f9 = "", object i9 = null,
            string f10 = "", object i10 = null)
    
        {
            Range source = ro as Range;

            try
            {
                PivotTable pivotTable = null;

                // work from either a range in the pivot table, or the pivot table object itself.
                if (ro is PivotTable)
                {
                    pivotTable = ro as PivotTable;
                }
               
                if (ro is Range)
                {
                    // cast to range 
                    
                    pivotTable = (ro as Range).PivotTable;
                }

                if (pivotTable == null)
                    return null;

                Application app = pivotTable.Application;
                Range pvDb = pivotTable.DataBodyRange;

                // Get any of the criteria the user has supplied
                pvDb = pivAnd(pvDb, pivotTable, f1, i1);
                pvDb = pivAnd(pvDb, pivotTable, f2, i2);
                pvDb = pivAnd(pvDb, pivotTable, f3, i3);
                pvDb = pivAnd(pvDb, pivotTable, f4, i4);
                pvDb = pivAnd(pvDb, pivotTable, f5, i5);
                pvDb = pivAnd(pvDb, pivotTable, f6, i6);
                pvDb = pivAnd(pvDb, pivotTable, f7, i7);
                pvDb = pivAnd(pvDb, pivotTable, f8, i8);
                pvDb = pivAnd(pvDb, pivotTable, f9, i9);
                pvDb = pivAnd(pvDb, pivotTable, f10, i10);

                PivotField pvf = null;
                try
                {
                    pvf = pivotTable.get_DataFields(dataField) as PivotField;
                }
                catch { }

                if (pvf == null)
                {
                    try
                    {
                        pvf = pivotTable.get_DataFields("Sum of " + dataField) as PivotField;
                    }
                    catch { }
                }

                if(pvf == null)
                {
                    return null;
                }

                Range rdf = pvf.DataRange;
     

                pvDb = app.Intersect(pvDb, rdf);
                return pvDb;
            }
            catch
            {
                return null;
            }
        }
        
        #region helpers to individual criteria matches
        /// <summary>
        /// recognizes an item that has delimiters and list including that item
        /// The scholarship client has functions that need to concatenate any number of applicant statuses
        /// </summary>
        /// <param name="item"></param>
        /// <param name="ls"></param>
        private void listItemsPop(string item, List<string>ls)
        {
            if (item == null)
                return;
            if (item == string.Empty || item.ToLower() == "total")
                return;

            if (item.IndexOf("|") >=0)
            {
                string[] subitems = item.Split('|');
                foreach(string subitem in subitems)
                {
                    ls.Add(subitem);
                }
                
            }
            else
            {
                ls.Add(item);
            }
                
        }
        private List<string>itemsList(object items)
        {
            if(items == null)
                return null;

            // put the items into a list to make the code simpler and handle all variations
            
            var ls =  new List<string>();

            if(items is Range)
            {
                // each item in the range is assumed to be a separate member of the set
                Range r = items as Range;
                foreach (Range v in r.Cells)
                {
                    if (v.Value != null)
                        listItemsPop(v.Text.ToString(),ls);
                }
            }

            if (items is string)
            {
                
                // for a string, we check for internal delimiters
                listItemsPop(items as string, ls);
            }
            if (items is double)
            {
                ls.Add( Convert.ToString(items));
            }
            if (items is int)
            {
                ls.Add(Convert.ToString(items));
            }
            return ls;
        }

        /// <summary>
        /// get the narrower subset of the given data range for 
        /// assumes if the field is not found in the pivot table, then there is no criteria
        /// </summary>
        /// <param name="r">The current range</param>
        /// <param name="pv">A pivot table</param>
        /// <param name="field">the name of the field</param>
        /// <param name="items">a single item name, or multiple items </param>
        /// <returns></returns>
        private Range pivAnd(Range r, PivotTable pv, string field, object items)
        {
            if (r == null)
                return r;
         
              if (r.Rows.Count == 0)
                return r;

            if (field == string.Empty)
                return r;

            var ls = this.itemsList(items);
            if(ls == null)
                    return r;

            if(ls.Count == 0)
                return r;

            if (pv.getPivotField(field) == null)
                return r;

            Range rng = null;
            foreach (string item in ls)
            {
                PivotItem pi = null;

                try
                {
                    pi = ((PivotField)pv.PivotFields(field)).PivotItems(item) as PivotItem;
                }
                catch { pi = null; }
                if (pi != null)
                {
                    Range items1 = null;
                    try
                    {
                        items1 = pi.DataRange;
                    }
                    catch
                    {

                    }

                    if (items1 != null)
                    {
                        if (rng == null)
                            rng = items1;
                        else
                            rng = pv.Application.Union(rng, items1);
                    }
                }
            }

            if (rng == null)
                return null;
            else
               return  pv.Application.Intersect(r, rng);

        }


        #endregion


        #endregion

        #region Add-in Express automatic code

        // Required by Add-in Express - do not modify
        // the methods within this region

        private void InitializeComponent()
        {
        }

        [ComRegisterFunction()]
        public static void AddinRegister(Type t)
        {
            ADXExcelAddinModule.ADXExcelAddinRegister(t);
        }

        [ComUnregisterFunction()]
        public static void AddinUnregister(Type t)
        {
            ADXExcelAddinModule.ADXExcelAddinUnregister(t);
        }
        #endregion
    }

    #endregion

}
