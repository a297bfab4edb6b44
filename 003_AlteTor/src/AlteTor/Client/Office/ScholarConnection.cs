/*
 * Builds the connection string for the Scholar database and opens ADODB connections with it,
 * exposed through the IScholarConnection interface.
 */
using ADODB;


namespace AlteTor.Client.Office
{
    /// <summary>
    /// Retrieve the defined connections for the scholarship systems
    /// </summary>
    interface IScholarConnection
    {
        string ScholarConnectionString { get; }
        Connection ScholarADODBConnection { get; }
    }

    class ScholarConnection : IScholarConnection
    {
        public string ScholarConnectionString
        {
            get
            {
                return connectionString("np:10.0.50.69", "Scholar");
            }
        }
        public Connection ScholarADODBConnection
        {
            get
            {
                // Each read of this property opens and returns a new connection, so the caller
                // owns it and must close it.
                Connection cn = new ADODB.Connection();
                cn.Open(ScholarConnectionString, "", "", -1);
                return cn;
            }
        }
        private string connectionString(string server, string database)
        {
            // Windows integrated authentication is used (Trusted_Connection=yes), so no user name
            // or password is passed, and APP sets the application name reported to the server.
            return string.Format("Provider={0};Server={1};Database={2};Trusted_Connection=yes;APP=Scholar:Office",
                 "SQLNCLI",
                 server,
                 database);
        }
    }
}
