/*
 * Stand-in for the ADODB type library (ActiveX Data Objects), which cannot be had here: a Recordset
 * over a System.Data DataTable with the members AlteTor.Common calls (Fields by name or index,
 * Fields.Count, BOF, EOF, MoveFirst, MoveNext), and a Connection that keeps what Open was given.
 */
using System.Data;

namespace ADODB
{
    public class Connection
    {
        public string ConnectionString { get; set; }
        public int State { get; private set; }

        public void Open(string ConnectionString = "", string UserID = "", string Password = "", int Options = -1)
        {
            if (ConnectionString != "") this.ConnectionString = ConnectionString;
            State = 1;
        }
    }

    public class Field
    {
        readonly Recordset owner;
        readonly DataColumn column;
        internal Field(Recordset owner, DataColumn column) { this.owner = owner; this.column = column; }
        public string Name => column.ColumnName;
        public object Value
        {
            get => owner.Row[column];
            set => owner.Row[column] = value;
        }
    }

    public class Fields
    {
        readonly Recordset owner;
        internal Fields(Recordset owner) { this.owner = owner; }
        public int Count => owner.Table.Columns.Count;
        public Field this[object index] =>
            new Field(owner, index is string name ? owner.Table.Columns[name] : owner.Table.Columns[System.Convert.ToInt32(index)]);
    }

    public class Recordset
    {
        internal DataTable Table { get; }
        int position;

        public Recordset(DataTable table)
        {
            Table = table;
            Fields = new Fields(this);
        }

        public Fields Fields { get; }
        public bool BOF => Table.Rows.Count == 0 || position < 0;
        public bool EOF => position >= Table.Rows.Count;
        public void MoveFirst() => position = 0;
        public void MoveNext() { if (!EOF) position++; }

        internal DataRow Row
        {
            get
            {
                if (BOF || EOF) throw new System.InvalidOperationException("Either BOF or EOF is True, or the current record has been deleted.");
                return Table.Rows[position];
            }
        }
    }
}
