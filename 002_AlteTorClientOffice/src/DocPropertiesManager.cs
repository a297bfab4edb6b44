/*
 * Moves values between Office document properties and row-based data sources. DocPropertiesManager
 * writes into each Word document property the value a DocumentDataSource gives for that property's
 * name, then updates the document's fields. DocPropertiesModel and DocPropertyModel hold an
 * editable, change-notifying copy of a DocumentProperties collection keyed by property name, and
 * their Apply writes the edited values back. The three Excel sources expose a table, a plain range
 * or a workbook's defined names through the same getValue, Count, Reset and Current members; the
 * table and range sources read from the row their cursor is on.
 */
using System;
using System.Linq;

using Microsoft.Office.Interop.Word;
using Microsoft.Office.Core;


using AlteTor.Wpf;
using AlteTor.Common;

namespace AlteTor.Client.Office
{
    public class DocPropertiesManager
    {

        private bool Create;

        /// <summary>
        /// With Create true the call goes to docPropertiesCreate, otherwise to docPropertiesSet,
        /// which overwrites the properties already in the collection.
        /// </summary>
        public void SetDocumentProperties(dynamic dps, DocumentDataSource ds)
        {
            if (Create)
                docPropertiesCreate(dps, ds);
            else
                docPropertiesSet(dps, ds);
        }
        private void docPropertiesCreate(dynamic dps, DocumentDataSource ds)
        {
            int i = 0;
            while (i < ds.Count)
            {
                i++;
            }
        }
        private void docPropertiesSet(dynamic dps, DocumentDataSource ds)
        {

            // Each property's own name is the lookup key, so the data source must already be on
            // the wanted row, because the table and range sources read from their current row.
            foreach (dynamic dp in dps)
            {
                dp.Value = ds.getValue(dp.Name);

            }
            // force update of fields
            Document d = dps.Parent as Document;
            // Fields such as DOCPROPERTY fields keep their last computed text until they are
            // updated, so without this step the document would still show the old values.
            d.Fields.Update();
        }


    }
    
    
    
    /// <summary>
    /// Each entry's key is its Name, as returned by GetKeyForItem.
    /// </summary>
    public class DocPropertiesModel : ObservableKeyedCollection<string,DocPropertyModel>
    {
        private Document doc;
        /// <summary>
        /// Copies the properties into DocPropertyModel entries in the collection's enumeration
        /// order, appending each at index Count; edits stay in the models until Apply.
        /// </summary>
        public DocPropertiesModel(DocumentProperties dps)
        {
            foreach (DocumentProperty p in dps)
            {
                this.InsertItem(Count, new DocPropertyModel(p));
            }
            // the parent of a docs collection is a document
            doc = dps.Parent as Document;

        }
        protected override string  GetKeyForItem(DocPropertyModel dp)
        {
            return dp.Name;
        }
        /// <summary>
        /// Writes every model's Value back into the DocumentProperty it was built from; nothing
        /// reaches the document before this call.
        /// </summary>
        public void Apply()
        {
            foreach (DocPropertyModel dpm in this)
            {
                dpm.Apply();
            }
        }
      
        /// <summary>
        /// Null when the collection's parent is not a Word Document, because of the as cast in the
        /// constructor.
        /// </summary>
        public Document WordDocument { get { return doc; } }

    }
    /// <summary>
    /// Holds a name and value copied from one DocumentProperty and raises change notifications, so
    /// a bound view can edit them before Apply pushes the value back.
    /// </summary>
    public class DocPropertyModel : PropertyChangedNotifier
    {
        private DocumentProperty dp;
        private string name;
        private object value_;
        /// <summary>
        /// Leaves dp null, so Apply on such an instance writes nothing and returns null; only code
        /// inside this class can call it.
        /// </summary>
        private DocPropertyModel()
        {
            dp = null;
        }
        /// <summary>
        /// Assigning through the properties rather than the fields raises the Name and Value
        /// notifications during construction.
        /// </summary>
        internal DocPropertyModel(DocumentProperty dp)
        {
            this.dp = dp;
            Name = dp.Name;
            Value = dp.Value;
        }
        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    base.NotifyPropertyChanged("Name");
                }
            }
        }

        public object Value
        {
            get { return value_; }
            set
            {
                if (value_ != value)
                {
                    value_ = value;
                    NotifyPropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// Only Value is written back; a changed Name does not rename the property. The wrapped
        /// property is returned so the caller can inspect it after the write.
        /// </summary>
        public DocumentProperty Apply()
        {
            if (dp == null)
            {
            }
            else
            {
                dp.Value = Value;
            }
            return dp;
        }

    }

    /// <summary>
    /// Walks the data rows of an Excel table (ListObject) with a 1-based cursor, where currentRow 0
    /// means before the first row. With three rows, MoveNext returns true three times (rows 1, 2,
    /// 3) and false on the fourth call, which leaves the cursor on 3.
    /// </summary>
    class ExcelListDataSource : DocumentDataSource
    {
        private Microsoft.Office.Interop.Excel.ListObject xlist_;
        private int currentRow = 0;
        public ExcelListDataSource() : base() {}
        public ExcelListDataSource(Microsoft.Office.Interop.Excel.ListObject list)
            : base()
        {
            ExcelList = list;
        }
        public Microsoft.Office.Interop.Excel.ListObject ExcelList
        {
            get { return xlist_; }
            // Replacing the table puts the cursor back before the first row.
            set { xlist_ = value; currentRow = 0; }
        }

        /// <summary>
        /// Finds the column by its header text and reads the cell at the current row of that
        /// column's data body, which does not include the header row.
        /// </summary>
        public override object getValue(string name)
        {
            if (CurrentListRow != null)
                return ExcelList.ListColumns[name].DataBodyRange.Cells[currentRow, 1].Value;
            else
                return null;
        }

        /// <summary>
        /// Works like the name overload but takes a 1-based column position.
        /// </summary>
        public override object getValue(int i)
        {
            if (CurrentListRow != null)
                return ExcelList.ListColumns[i].DataBodyRange.Cells[currentRow, 1].Value;
            else
                return null;
        }

        public override int Count
        {
            get { return ExcelList.ListRows.Count; }
        }

        public override void Reset()
        {
            currentRow = 0;
        }

        public override bool MoveNext()
        {
            if (currentRow < Count)
            {
                currentRow++;
                return true;
            }
            return false;
        }

        public Microsoft.Office.Interop.Excel.ListRow CurrentListRow
        {
            get { return Current as Microsoft.Office.Interop.Excel.ListRow; }
        }

        public override object Current
        {
            get { return ExcelList.ListRows[currentRow]; }
        }
    }

    /// <summary>
    /// Treats each row of a plain range as a record; when there is a header row, the first row
    /// names the columns and the cursor starts past it.
    /// </summary>
    class ExcelRangeDataSource : DocumentDataSource
    {
        private Microsoft.Office.Interop.Excel.Range rng;

        public ExcelRangeDataSource()
            : base() { }
        public ExcelRangeDataSource(Microsoft.Office.Interop.Excel.Range rng)
            : base()
        {
            ExcelRange = rng;
            HasHeaderRow = false;

        }
        public ExcelRangeDataSource(Microsoft.Office.Interop.Excel.Range rng, bool hdrRow)
            : base()
        {
            ExcelRange = rng;
            HasHeaderRow = hdrRow;

        }
        public Microsoft.Office.Interop.Excel.Range ExcelRange
        {
            get { return rng; }
            set 
            {
                rng = value; Reset();
            }
        }

        public bool HasHeaderRow { get; set; }

        public override object getValue(string name)
        {
            // With a header, MATCH with match type 0 gives the exact position of the name in the
            // first row; for example, headers Id, Name, City and the name City give column 3.
            // Without a header every name reads column 1.
            int i = HasHeaderRow ? (int)ExcelRange.Application.WorksheetFunction.Match(name, ExcelRange.Rows[1], 0) : 1;

             if (CurrentRow != null)
                return ExcelRange.Cells[CurrentIndex, i].Value;
            else
                return null;
        }

        public override object getValue(int i)
        {
            if (CurrentRow != null)
                return ExcelRange.Cells[CurrentIndex, i].Value;
            else
                return null;
        }

        public override int Count
        {
            // Includes the header row when there is one, so a header plus four records counts 5.
            get { return ExcelRange.Rows.Count; }
        }

        // the first MoveNext steps onto the first row below the header
        public override void Reset() { CurrentIndex = HasHeaderRow ? 1 : 0; }

      
        public Microsoft.Office.Interop.Excel.Range CurrentRow
        {
            get { return Current as Microsoft.Office.Interop.Excel.Range; }
        }

       

        public override object Current
        {
            // Range.Rows is 1-based relative to the range, so CurrentIndex counts rows from the
            // top of the range, not from the top of the sheet.
            get { return ExcelRange.Rows[CurrentIndex]; }
        }
    }

    /// <summary>
    /// Reads the values of a workbook's defined names and treats the whole Names collection as one
    /// record, so Current is always the collection itself.
    /// </summary>
    class ExcelNamesDataSource : DocumentDataSource
    {
        private Microsoft.Office.Interop.Excel.Names names;

        public ExcelNamesDataSource()
            : base() { }
        public ExcelNamesDataSource(Microsoft.Office.Interop.Excel.Names names)
            : base()
        {
            ExcelNames = names;

        }

        public Microsoft.Office.Interop.Excel.Names ExcelNames
        {
            get { return names; }
            set
            {
                names = value; 
                Reset();
            }
        }
        public override object getValue(string name)
        {
            // The name goes in as the first argument of Names.Item and the two optional ones are
            // skipped with Type.Missing; for a multi-cell range, Excel returns a two-dimensional
            // array as the value.
            return ExcelNames.Item(name, Type.Missing, Type.Missing).RefersToRange.Value;
        }

        public override object getValue(int i)
        {
            return ExcelNames.Item(i).RefersToRange.Value;
        }

        public override int Count
        {
            // each names collection gets one call out the doc properties
            get { return 1; }
        }

        public override void Reset() { CurrentIndex = 0; }

        public override object Current
        {
            get { return ExcelNames; }
        }
     }
}
