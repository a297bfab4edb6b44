/*
 * Stand-in for System.Data.OleDb.OleDbConnectionStringBuilder, whose Mono version throws
 * NotImplementedException. Compiled into AlteTor.Client.Office (see its project file): being in
 * that namespace, DataInfo.cs finds it before its using System.Data.OleDb. Provider and DataSource
 * read and write the "Provider" and "Data Source" keys and give "" while the key is absent.
 */
using System;
using System.Data.Common;

namespace AlteTor.Client.Office
{
    internal class OleDbConnectionStringBuilder : DbConnectionStringBuilder
    {
        public OleDbConnectionStringBuilder()
        {
        }

        public OleDbConnectionStringBuilder(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string Provider
        {
            get { return getString("Provider"); }
            set { this["Provider"] = value; }
        }

        public string DataSource
        {
            get { return getString("Data Source"); }
            set { this["Data Source"] = value; }
        }

        private string getString(string keyword)
        {
            object v;
            return TryGetValue(keyword, out v) ? Convert.ToString(v) : string.Empty;
        }
    }
}
