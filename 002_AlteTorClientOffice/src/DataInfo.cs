/*
 * Converts between an Office data-connection string, which carries an "OLEDB;" or "ODBC;" prefix,
 * and separate provider, server, database and authentication fields. Setting ConnectionString
 * strips the prefix, parses the rest into the shared builder sb and fills the fields. Reading it
 * builds a fresh OLE DB string from the fields and puts the prefix back. The provider decides the
 * key names: Native Client providers use Server, Database and Trusted_Connection, ACE and Jet only
 * Data Source, and all others Data Source, Initial Catalog and Integrated Security. A SQL login
 * (no trusted connection) keeps its User ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
        using System.Data.OleDb;

namespace AlteTor.Client.Office
{
    public class DataInfo : INotifyPropertyChanged
    {
#region newoffice68
        private bool nc;  // true if connected to a native client connection
        /// <summary>
        /// Backed by op, which starts as "OLEDB;". Neither this property nor NativeClient raises a
        /// change notification.
        /// </summary>
        public string OfficePrefix
        {
            get { return op; }
            set { op = value; }
        }
        /// <summary>
        /// Overwritten whenever Provider is assigned, so setting it directly only lasts until the
        /// next provider change.
        /// </summary>
        public bool NativeClient
        {
            get { return nc; } 
            set { nc = value; }
        }

        private string provider_ = "SQLOLEDB";
        /// <summary>
        /// Assigning Provider recomputes NativeClient from a case-insensitive sqlncli prefix. For
        /// example, SQLNCLI11 sets it true, and the default SQLOLEDB sets it false.
        /// </summary>
        public string Provider
        {
            get { return provider_; }
            set 
            { 
                provider_ = value;
                NativeClient = Provider.ToLower().StartsWith("sqlncli");
            }
        }

        private string server_;
        public string Server
        {
            get { return server_; }
            set { if (server_ != value) { server_ = value; NotifyPropertyChanged("Server"); } }
        }

        private string database_;
        public string Database
        {
            get { return database_; }
            set { if (database_ != value) { database_ = value; NotifyPropertyChanged("Database"); } }
        }

        private bool trustedconnection_ = true;

        public bool TrustedConnection
        {
            get { return trustedconnection_; }
            set { if (trustedconnection_ != value) { trustedconnection_ = value; NotifyPropertyChanged("TrustedConnection"); } }
        }

        private string user_;
        public string User
        {
            get { return user_; }
            set { if (user_ != value) { user_ = value; NotifyPropertyChanged("User"); } }
        }

        /// <summary>
        /// Lists the keys of the builder filled by the ConnectionString setter, not the local
        /// builder that OleDbConnectionString creates; it is empty until a string has been
        /// assigned.
        /// </summary>
        public System.Collections.ICollection Keys
        {
            get { return sb.Keys; }
        }

        internal string OleDbConnectionString
        {
            get
            {
                // A new builder is made on each read, so keys parsed from an assigned string but
                // not kept in the fields are not carried over.
                OleDbConnectionStringBuilder sb = new OleDbConnectionStringBuilder();
                sb.Provider = Provider;
                if (NativeClient)
                {
                    sb["Server"] = Server;
                    sb["Database"] = Database;
                    sb["Trusted_Connection"] = TrustedConnection ? "yes" : "no";
                    if (!TrustedConnection && !string.IsNullOrEmpty(User))
                        sb["User ID"] = User;
                }
                else
                {
                    // The ACE and Jet provider names get only Data Source, taken from Server;
                    // Database and TrustedConnection are ignored for them. The comparison uses the
                    // lowercased name.
                    switch (Provider.ToLower())
                    {
                        case "microsoft.ace.oledb.12":
                        case "microsoft.ace.oledb.12.0":
                        case "microsoft.jet.oledb.4":
                            sb["Data Source"] = Server;
                            sb.Remove("Initial Catalog");
                            break;
                        default:
                            sb["Data Source"] = Server;
                            sb["Initial Catalog"] = Database;
                            if (TrustedConnection)
                                sb["Integrated Security"] = "SSPI";
                            else if (!string.IsNullOrEmpty(User))
                                sb["User ID"] = User;
                            break;
                    }
                }

                return sb.ConnectionString;
            }
        } 

        public string ConnectionString
        {
            get 
            { 
                return OfficePrefix + OleDbConnectionString;
             
            }
            // Example: OLEDB;Provider=SQLOLEDB;Data Source=srv;Initial Catalog=db;Integrated
            // Security=SSPI gives OfficePrefix OLEDB;, NativeClient false, Server srv, Database db
            // and TrustedConnection true. A string with neither prefix keeps the previous
            // OfficePrefix.
            set
            {
                // expect ConnectionString to have an OLEDB or ODBC tag
                string s = value;
                if (s.StartsWith("OLEDB;"))
                {
                    OfficePrefix = "OLEDB;";
                    s = s.Substring("OLEDB;".Length);
                }
                if (s.StartsWith("ODBC;"))
                {
                    OfficePrefix = "ODBC;";
                    s = s.Substring("ODBC;".Length);
                }


                sb.ConnectionString = s;
                // Provider has to be assigned before the next lines, because it sets NativeClient,
                // which decides which keys they read.
                Provider = sb.Provider;
                Server = NativeClient ? getsbkey("Server") : sb.DataSource;
                Database = NativeClient ? getsbkey("Database") : getsbkey("Initial Catalog");
                TrustedConnection = NativeClient ? getsbkey("Trusted_Connection") == "yes" : getsbkey("Integrated Security") == "SSPI";
                User = getsbkey("User ID");
            }
        } 
#endregion
        OleDbConnectionStringBuilder sb = new OleDbConnectionStringBuilder();

        /// <summary>
        /// get a key value from the OleDbConnectionStringBuilder object
        /// the key may be at the top level or inside the Extended Properties
        /// </summary>
        private string getsbkey(string key)
        {
            object v;
            if (sb.TryGetValue(key, out v))
                return v.ToString();

            string ep = "Extended Properties";
            if (sb.TryGetValue(ep, out v))
            {
                // Extended Properties is parsed as a connection string of its own, so a key nested
                // there, such as Trusted_Connection=yes, is still found when it is absent at the
                // top level.
                OleDbConnectionStringBuilder sb1 = new OleDbConnectionStringBuilder(v.ToString());
                if (sb1.TryGetValue(key, out v))
                    return v.ToString();
            }
            // A missing key gives an empty string, so a missing Database becomes empty and a
            // missing trust key reads as false.
            return string.Empty;
        }


        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        /// <summary>
        /// Backing value for OfficePrefix; ConnectionString's getter puts it in front of every
        /// generated string.
        /// </summary>
        string op = "OLEDB;";

    }
}
