/*
 * Keeps one mapping per table column, keyed by column name, and pairs each with a workbook name
 * that reads that column. The constructor rebuilds existing links from the workbook's names, and
 * IsDirty is recomputed whenever the collection or its properties change. Apply writes pending
 * changes as workbook names. CreateIndexer calls Apply first, then builds an index cell,
 * per-column lookup formulas and a drop-down above the table, all tied to those names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.Specialized;
using Microsoft.Office.Interop.Excel;
using AlteTor.Wpf;

namespace AlteTor.Client.Office
{
    public class ListObjectMappings : ObservableKeyedCollection<string, ListColumnMapping>
    {

        private ListObject ListObject
        {
            get;
            set;
        }

        /// <summary>
        /// Backing field for IsDirty; the setter raises PropertyChanged only when the value
        /// actually flips.
        /// </summary>
        private bool isdirty;
        public bool IsDirty
        {
            get { return this.isdirty; }
            private set
            {
                if (value != this.isdirty)
                {
                    this.isdirty = value;
                    this.onPropertyChanged("IsDirty");
                }
            }
        }


        public ListObjectMappings(ListObject li)
        {



            // The table's parent is its worksheet, whose parent is the workbook that holds the
            // names scanned below.
            Workbook w = li.Parent.Parent as Workbook;
            string lname = li.Name;

            ListObject = li;


            // Every column starts with no mapping; the name scan below fills in the ones already
            // linked.
            foreach (ListColumn lc in li.ListColumns)
            {
                ListColumnMapping lcm = new ListColumnMapping();
                lcm.ColumnName = lc.Name;
                this.Add(lcm);
            }



            foreach (Name n in w.Names)
            {
                // Matches names whose formula is a structured reference into this table, ignoring
                // case: with the table Table_Parts, "=Table_Parts[PartName]" yields the column key
                // "PartName".
                string prefix = "=" + lname + "[";
                string s = n.RefersTo;
                if (s.ToLower().StartsWith(prefix.ToLower()))
                {
                    string t = s.Substring(prefix.Length).Replace("]", "");
                    ListColumnMapping lcm = this[t];
                    if (lcm != null)
                    {
                        // found an existing mapping
                        this[t].Mapping = n.Name.TrimEnd('_');
                        // Setting both values to the same name marks the loaded link as unchanged;
                        // if several names match one column, the last one scanned wins.
                        this[t].OriginalMapping = n.Name.TrimEnd('_');
                    }
                }
            }

            // Handlers are attached only after loading, and the direct call then sets the initial
            // IsDirty from the loaded state.
            this.CollectionChanged += new NotifyCollectionChangedEventHandler(this.mappingsChanged);
            this.PropertyChanged += new PropertyChangedEventHandler(this.mappingsChanged);
            mappingsChanged();
        }

        void mappingsChanged(object sender, NotifyCollectionChangedEventArgs d)
        {
            mappingsChanged();
        }

        void mappingsChanged(object sender, PropertyChangedEventArgs d)
        {
            mappingsChanged();
        }

        /// <summary>
        /// The collection is dirty while any column's Mapping differs from the OriginalMapping last
        /// loaded or applied.
        /// </summary>
        void mappingsChanged()
        {
            bool bc = false;
            foreach (ListColumnMapping lcm in this)
            {
                if (lcm.Mapping != lcm.OriginalMapping)
                {
                    bc = true;
                    break;
                }
            }
            this.IsDirty = bc;
        }

        protected override string GetKeyForItem(ListColumnMapping item)
        {
            return item.ColumnName;
        }

        public void CreateIndexer()
        {
            this.Apply();
            // Inserts rows above the table until it starts at row 3 or lower, leaving room for the
            // index row and the row of selected values.
            while (ListObject.Range.Row < 3)
            {
                ListObject.Range.Rows.Insert();
            }
            //  add a name to the index record
            Workbook wb = ListObject.Parent.Parent as Workbook;
            string lname = ListObject.Name;

            string iname = lname;
            // For example, "Table_Parts" becomes "PartsIndex", naming the cell two rows above the
            // table's first column.
            if (iname.StartsWith("Table_")) iname = iname.Replace("Table_", "");
            iname = iname + "Index";


            Range r = ListObject.Range.Cells[1, 1].Offset[-2, 0];
            wb.Names.Add(iname, r);

            string lookupRange=string.Empty;
            // and add a dropdown at that index record before each used column
            foreach (ListColumnMapping lcm in this)
            {
                if (lcm.Mapping != string.Empty)
                {
                    ListColumn lc = ListObject.ListColumns[lcm.ColumnName];
                    // The cell directly above each mapped header is named "Selected" plus the
                    // column name, its spaces made underscores as a name needs.
                    r = lc.Range.Cells[1, 1].Offset[-1, 0];
                    wb.Names.Add("Selected" + lcm.ColumnName.Replace(" ", "_"), r);

                    // Shows the value at the chosen position of the mapped column, e.g.
                    // =INDEX(PartNameList,PartsIndex).
                    r.Formula = string.Format("=INDEX({0},{1})", lcm.Mapping, iname);
                    // A column whose name contains "name" always supplies the drop-down list.
                    // Otherwise the first column containing "description" or "code", in column
                    // order, supplies it.
                    if (lcm.ColumnName.ToLower().Contains("name"))
                        lookupRange = lcm.Mapping;
                    if (lcm.ColumnName.ToLower().Contains("description") && lookupRange == string.Empty)
                        lookupRange = lcm.Mapping;

                    if (lcm.ColumnName.ToLower().Contains("code") && lookupRange == string.Empty)
                        lookupRange = lcm.Mapping;
                }

            }


            // sreate comboox for select index
            Worksheet ws = ListObject.Parent as Worksheet;
            // The drop-down spans three cells of the index row, starting at the table's second
            // column.
            r = ListObject.Range.Cells[1, 2].Offset[-2, 0].Resize[1, 3];
            Shape s = null;
            string ddName = "dd"+ lname;
            // Shapes.Item throws when no shape has that name, so the catch creates the drop-down
            // only on the first run.
            try
            {
                s = ws.Shapes.Item(ddName);
            }
            catch
            {
                // drop down being created
                s = ws.Shapes.AddFormControl(XlFormControl.xlDropDown, r.Left, r.Top, r.Width, r.Height);

                s.Name = ddName;
                
                s.ControlFormat.DropDownLines = 30;
                
            }
            // Linking to the index cell makes each selection write its position there, which every
            // INDEX formula reads.
            s.ControlFormat.LinkedCell = iname;
            s.ControlFormat.ListFillRange = lookupRange;
            r = ws.Range[iname];
            // Starts the picker on the first record.
            r.set_Value(System.Type.Missing, 1);
        }
        /// <summary>
        /// Adds default named ranges where a mapping has been left open.
        /// </summary>
        public void SetDefaults()
        {
            foreach (ListColumnMapping lcm in this)
            {
                // "ID" is matched with case, while the other suffixes are matched without it.
                // Every matching column is given Mapping ColumnName plus "List", such as
                // "PartCodeList" ("Part_CodeList" for "Part Code"), even if a mapping is already set.
                if (lcm.ColumnName.EndsWith("ID") || 
                    lcm.ColumnName.ToLower().EndsWith("code") ||
                    lcm.ColumnName.ToLower().EndsWith("name")
                    || lcm.ColumnName.ToLower().EndsWith("desc")
                    )
                    lcm.Mapping = lcm.ColumnName.Replace(" ", "_") + "List";
            }
        }
        /// <summary>
        /// Applies the mappings, adding or removing named ranges
        /// </summary>
        public void Apply()
        {
            Workbook w = this.ListObject.Parent.Parent;
            foreach (ListColumnMapping lcm in this)
            {
                if (lcm.OriginalMapping == string.Empty)
                {
                    // new mapping
                    if (lcm.Mapping != string.Empty)
                    {
                        // The suffixed name points at the table column, and the plain name points
                        // at the suffixed one, so formulas use the plain name.
                        w.Names.Add(lcm.Mapping + "_", "=" + ListObject.Name + "[" + lcm.ColumnName + "]");
                        w.Names.Add(lcm.Mapping, "=" + lcm.Mapping + "_");
                        lcm.OriginalMapping = lcm.Mapping;
                    }
                }
                else
                {
                    // existing mapping - potentially a change
                    if (lcm.Mapping != lcm.OriginalMapping)
                    {
                        // delete old name
                        Name n = w.Names.Item(lcm.OriginalMapping);
                        // Both names of the old mapping are removed, so a Mapping cleared to empty
                        // leaves the column unlinked.
                        n.Delete();
                        n = w.Names.Item(lcm.OriginalMapping +"_");
                        n.Delete();
                        lcm.OriginalMapping = string.Empty;
                    }
                    // Runs for every mapped column, changed or not, so unchanged names are added
                    // again with the same formulas.
                    if (lcm.Mapping != string.Empty)
                    {
                        // new named range for the new mapping
                        w.Names.Add(lcm.Mapping + "_", "=" + ListObject.Name + "[" + lcm.ColumnName + "]");
                        w.Names.Add(lcm.Mapping, "=" + lcm.Mapping + "_");
                        lcm.OriginalMapping = lcm.Mapping;
                    }
                }
            }
        }



    }

}
