/*
 * Holds one WorkbookConnectionInfo per Excel connection in a workbook, as an observable list. Its
 * bulk operations loop over the members. RefreshAll switches Excel to manual calculation and shows
 * progress in the status bar. It restores both states when done, even if a refresh fails.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace AlteTor.Client.Office
{
    public class WorkbookConnectionInfos : ObservableCollection<WorkbookConnectionInfo>
    {

        /// <summary>
        /// Set only by the workbook constructor. RefreshAll reads the Excel application through it.
        /// </summary>
        private Workbook owk_;

        public WorkbookConnectionInfos():base()
        {
        }
        public WorkbookConnectionInfos(Workbook owk):base()
        {
            this.owk_ = owk;
            foreach (WorkbookConnection wc in owk.Connections)
            {
                this.Add(new WorkbookConnectionInfo(wc));
            }
        }

        /// <summary>
        /// Searches in order and returns the first entry with that name, or null if none has it.
        /// </summary>
        public WorkbookConnectionInfo this[string connectionname]
        {
            get
            {
                foreach (WorkbookConnectionInfo ci in this)
                {
                    if (ci.Name == connectionname) return ci;
                }
                return null;
            }
        }

        private Workbook ParentWorkbook
        {
            get
            {
                return owk_;
            }
        }

        public void ChangeConnections(string connectionstring)
        {
            // Each entry refreshes as soon as its string is set, so an exception stops the loop
            // and later entries keep their old string.
            foreach (WorkbookConnectionInfo ci in this) ci.ChangeConnection(connectionstring);
        }

        public void ChangeConnections(string server, string database)
        {
            foreach (WorkbookConnectionInfo ci in this) ci.ChangeConnection(server, database);
        }

        internal void ApplyChanges()
        {
            foreach (WorkbookConnectionInfo ci in this)
            {
                ci.ApplyChanges();
            }

        }

        public void RefreshAll()
        {
            Application xl = ParentWorkbook.Application;
            // Saved so the finally block can put back whatever mode the user had.
            XlCalculation calcOption = xl.Calculation;
            Exception failed = null;
            try
            {
                xl.Calculation = XlCalculation.xlCalculationManual;
                int i = 1;
                foreach (WorkbookConnectionInfo ci in this)
                {
                    // With five connections, the second pass shows "Refreshing connection 2 of 5
                    // (name)...".
                    xl.StatusBar = string.Format("Refreshing connection {0} of {1} ({2})...", i, this.Count, ci.Name);
                    // a connection that fails is reported once the others are refreshed
                    try { ci.Refresh(); } catch (Exception ex) { if (failed == null) failed = ex; }
                    // The inner catch keeps the loop going, and only the first connection error is
                    // kept.
                    i++;
                }
            }
            catch (Exception ex)
            {
                // An error outside the per-connection refresh, such as setting the calculation
                // mode, replaces any stored connection error.
                failed = ex;
            }
            finally
            {
                // restore the calculation mode when done
                xl.StatusBar = false;
                xl.Calculation = calcOption;
                // Formulas are recalculated once, after all the data has landed.
                xl.Calculate();
            }
            if (failed != null)
                throw failed;


        }

        public WorkbookConnectionInfo Clone(string name)
        {
            // The name must match an existing member, since the indexer returns null otherwise.
            WorkbookConnectionInfo n = this[name].Clone();
            this.Add(n);
            return n;
        }


    }


}
