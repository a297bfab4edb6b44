using Microsoft.Office.Interop.Excel;
using System;
using System.Windows;

namespace AlteTor.Client.Office
{
    public class WorkbookConnectionInfo : DataInfo
    {
        private WorkbookConnection wc_ = null;
        private Workbook wk_ = null;
        private string name_;
        private string command_;
        private Workbook ParentWorkbook
        {
            get
            {
                return wk_;
            }
        }

        public WorkbookConnectionInfo(WorkbookConnection wc)
        {
            InitFromConnection(wc);
        }
        public WorkbookConnectionInfo(PivotTable pv)
        {
            PivotCache pc = pv.PivotCache();
            WorkbookConnection wc = pc.WorkbookConnection;
            InitFromConnection(wc);

        }
        public WorkbookConnectionInfo(ListObject li)
        {
            QueryTable qt = li.QueryTable;
            WorkbookConnection wc = qt.WorkbookConnection;
            InitFromConnection(wc);
        }
        /// <summary>
        /// Create a new WorkbookConnectionInfo that is not yet connected to a WorkbookConnection.
        /// </summary>
        public WorkbookConnectionInfo(Workbook wk)
        {
            wk_ = wk;
        }

        private void InitFromConnection(WorkbookConnection wc)
        {
            ConnectionString = wc.OLEDBConnection.Connection.ToString();
            Command = getCommandModel(wc.OLEDBConnection.CommandText.ToString());
            Name = wc.Name;
            wc_ = wc;
            wk_ = wc.Parent;
        }


        public WorkbookConnection WorkbookConnection
        {
            get
            {
                return wc_;
            }
        }


        public string Name
        {
            get
            {
                return name_;
            }
            set
            {
                if(name_ != value)
                {
                    name_ = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }

        public string Command
        {
            get
            {
                return command_;
            }
            set
            {
                if(command_ != value)
                {
                    command_ = value;
                    NotifyPropertyChanged("Command");
                }
            }
        }


        internal void ApplyChanges()
        {
            if (wc_ == null)
            {
                wc_ = ParentWorkbook.Connections.Add(Name, string.Empty, this.ConnectionString, modelToCommand(Command), XlCmdType.xlCmdSql);
            }
            else
            {
                if (WorkbookConnection.Name != Name) WorkbookConnection.Name = Name;
                WorkbookConnection.OLEDBConnection.Connection = ConnectionString;
                if( Provider == "Microsoft.ACE.OLEDB.12.0")
                    WorkbookConnection.OLEDBConnection.CommandText = Command;
                else
                    WorkbookConnection.OLEDBConnection.CommandText = this.modelToCommand(Command);
            }
        }

        public void Refresh()
        {
            bool bbg = false;
            try
            {
                ApplyChanges();
                ParentWorkbook.Application.ScreenUpdating = false;
                bbg = WorkbookConnection.OLEDBConnection.BackgroundQuery;
                if(bbg)
                    WorkbookConnection.OLEDBConnection.BackgroundQuery = false;
                WorkbookConnection.Refresh();
            }
            catch
            {
                // the caller is told: a connection not made or not refreshed is no success
                ParentWorkbook.Application.ScreenUpdating = true;
                throw;
            }
            finally
            {
                if (bbg)
                    WorkbookConnection.OLEDBConnection.BackgroundQuery = true;
            }
            // restyle the pivot tables
            try
            {
                PivotConfig pc = new PivotConfig();
                // has to work on all worksheets; find all pivot tables with this connection
                foreach (Worksheet ws in ParentWorkbook.Worksheets)
                {
                    foreach (PivotTable pv in ws.PivotTables())
                    {
                        if (pv.PivotCache().WorkbookConnection == WorkbookConnection)
                        {
                            pc.ApplyCellStyles(pv);
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                ParentWorkbook.Application.ScreenUpdating = true;
            }
        }

        public void ChangeConnection(string server, string database)
        {
            if(server != string.Empty)
                Server = server;
            if(database != string.Empty)
                Database = database;

        }

        internal void ChangeConnection(string connectionstring)
        {
            ConnectionString = connectionstring;
            Refresh();
        }

        public WorkbookConnectionInfo Clone()
        {
            string newname = Name + " (copy)" ;
            return new WorkbookConnectionInfo(ParentWorkbook) { Name = newname, ConnectionString = this.ConnectionString, Command = Command };
        }
        private string getCommandModel(string cmdin)
        {
            int start = 0;
            int end = 0;

            if ((start = cmdin.IndexOf("<model>"))  == -1)
                return cmdin;
            end = cmdin.IndexOf("</model>", start + 1);
            // strip out <model> markup
            string model = cmdin.Substring(start + 7, end - (start + 7));
            // resolve [0d0a] back into carriage returns
            model = model.Replace("[0d0a]", "\r\n");
            return model;

        }
        /// <summary>
        /// A 'model' statement is written to the connection, using {} to contain variables.
        /// This code changes the model into a statement where the variables are replaced by 
        ///  the values of the named ranges they refer to.
        /// A name local to the connection is tried first, then a workbook-wide name;
        ///  if neither exists, the text after '|' in the variable is used.
        ///  
        /// The model itself is kept in a leading comment, with carriage returns written as [0d0a].
        /// </summary>
        private string modelToCommand(string cmdin)
        {
            string model = cmdin;
            string cmdout = model;
            int endPos = 0;
            string strout = string.Empty;
            while ((endPos = cmdout.IndexOf("{")) >= 0)
            {
                strout += cmdout.Substring(0, endPos);
                cmdout = cmdout.Substring(endPos + 1);
                if ((endPos = cmdout.IndexOf("}")) >= 0)
                {
                    string variable = cmdout.Substring(0, endPos);
                    string variabletype = string.Empty;
                    int vend = variable.IndexOf("|");
                    if (vend > 0)
                    {
                        variabletype = variable.Substring(vend + 1);
                        variable = variable.Substring(0, vend);
                    }
                    cmdout = cmdout.Substring(endPos + 1);
                    string value = string.Empty;
                    // for now attempt only on names
                    Microsoft.Office.Interop.Excel.Name nm = null;
                    // if it's a name local to the workbook, prefix it
                    string localname = string.Format("{0}.{1}", Name.Replace(" ","_") , variable);
                    if (ParentWorkbook.Names.tryGetName(localname, out nm))
                    {
                        value = nm.RefersToRange.Value.ToString();
                    }
                    // else look for a globally defined name
                    else if (ParentWorkbook.Names.tryGetName(variable, out nm))
                    {
                        value = nm.RefersToRange.Value.ToString();
                    }
                    else
                    {
                        value = variabletype;
                    }
                    strout += value;
                }
                // if no matching }, write the rest of the string
                else
                {
                    strout +=  cmdout;
                    cmdout = string.Empty;
                    break;
                }
            }

            return "/*<model>" + model.Replace("\r\n","[0d0a]") + "</model> */" + strout + cmdout;
        }
    }



}
