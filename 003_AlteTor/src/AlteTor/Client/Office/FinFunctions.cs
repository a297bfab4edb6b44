using System;
using System.Runtime.InteropServices;

using AddinExpress.MSO;
using Microsoft.Office.Interop.Excel;
using Excel = Microsoft.Office.Interop.Excel;
using System.Text;

namespace AlteTor.Client.Office
{
    [ProgId("DPT.FinFunctions")]
    [Guid("3E5F131A-8D31-4D2D-AA34-A21B327F80C4")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class FinFunctions : ADXExcelAddinModule
    {
        public FinFunctions()
        {
            InitializeComponent();
        }
        #region AddinDesigner generated code
        //                          --------------------------------
        //                          Methods supported by the Add-in Designer

        // NOTE: The following procedure is required by the Add-in Designer
        // It can be modified using the Add-in Designer.  
        // Do not modify it using the code editor.
        private void InitializeComponent()
        {

        }

        [ComRegisterFunction()]
        public static void AddinRegister(Type t)
        {
            ADXExcelAddinRegister(t);
        }
        [ComUnregisterFunction()]
        public static void AddinUnregister(Type t)
        {
            ADXExcelAddinUnregister(t);
        }
        #endregion

        #region  Functions
        //  PIVOT TABLE
        //  Returns the sum of a perspective (sum of a pivot field)
        //  uses specific pivot table from a fridge report for fin stuff
        //

        public object LastN(Excel.Range pivotTableRange, int FinYear, int FinPeriod,
                                int N, string AccountLevel,
                                object ItemName, bool  credit = false)
        {
            double rtn = 0.0;
              
            StringBuilder mthlist = new StringBuilder();

            int startYear;

            // if N is 12 as at February 2013, we want to go back to April 2012 
            //

            int mthcntr = FinYear * 12 + FinPeriod - N + 1; // last month in period is first counter
            startYear = (mthcntr - 1) / 12;  // should be year
            mthcntr = mthcntr - startYear * 12;  // should be first period in start year
            for (int y = startYear; y <= FinYear; y++)
            {
                int sp = y == startYear ? mthcntr : 1;
                int ep = y == FinYear ? FinPeriod : 12;
                object mvt = CrDb(pivotTableRange, "", y, sp, ep, AccountLevel
                                , ItemName, credit);
                if (mvt != null) rtn += (double)mvt; 
            }
            return rtn;
           

        }

        /// <summary>
        ///  Movementt in a cost centre
        ///  determines the sum of one end of a pivot table (debit or credit)
        /// </summary>

        public object CrDb(Excel.Range pivotTableRange, string DborCr, int FinYear, int StartPeriod,
                                int EndPeriod, string AccountLevel,
                                object ItemName, bool credit = false)
        {

            switch (DborCr.ToLower())
            {
                case "" :
                    // no op when nothing requested to return movement on both sides
                    break;
                case "d":
                case "db":
                case "debit":
                    DborCr = "Debit";
                    break;
                case "c":
                case "cr":
                case "credit":
                    DborCr = "Credit";
                    break;
                default:
                    DborCr = "";
                    break;
            }

            // build period as list of terms
 
            StringBuilder mthlist = new StringBuilder();
            for (int p = StartPeriod; p <= EndPeriod; p++)
            {
                mthlist.Append("|");
                mthlist.Append(Convert.ToString(p));
            }
            PivotMiner pm = new PivotMiner();
            string per = mthlist.ToString().Substring(1);
  
            object rtn = pm.pvSum("Amount", pivotTableRange
                                               , "FinYear", FinYear, "Period", per
                                               , ac(AccountLevel), ItemName, "DbCr", DborCr
                                               , "", null
                                               , "", null
                                               , "", null
                                               , "", null
                                               , "", null
                                               , "", null);

            if (rtn == null) return rtn;
                            else return Convert.ToDouble(rtn) * (credit ? -1 : 1);



        }

        public object MvtR(Excel.Range pivotTableRange, int FinYear, int StartPeriod,
                                int   EndPeriod, string AccountLevel,
                                object ItemName, bool  credit = false)
        {
            return CrDb(pivotTableRange, "", FinYear, StartPeriod, EndPeriod
                    , AccountLevel, ItemName, credit);

        }

        public object YTD(Excel.Range pivotTableRange, int FinYear, int FinPeriod,
                               string AccountLevel, object ItemName, bool credit = false)
        {
            return CrDb(pivotTableRange, "", FinYear, 1, FinPeriod, AccountLevel, ItemName, credit);
        }
        public object Mvt(Excel.Range pivotTableRange, int FinYear, int FinPeriod,
                               string AccountLevel, object ItemName, bool credit = false)
        {
            return CrDb(pivotTableRange, "", FinYear, FinPeriod, FinPeriod, AccountLevel, ItemName, credit);
        }
        private string ac(string accountlevel)
        {
            switch (accountlevel.ToLower())
            {
                case "c":
                case "code":
                case "glcode":
                    return "glCode";
                case "a":
                case "acc":
                case "account":
                case "glname":
                    return "glName";
                case "g1":
                case "glgroup1":
                    return "glGroup1";
                case "g2":
                case "glgroup2":
                    return "glGroup2";
                case "g3":
                case "glgroup3":
                    return "glGroup3";
                default:
                    return "glCode";

            }

        }
        
        //
        // PayG Withholdings
        //
        // parameters
        // - salary (e.g. monthly wage) either as numeric value or cell address
        // - withholding table as a range (2 columns:
        //              1. the threshold
        //              2. the marginal rat
        //

        public object tax(object salary, Excel.Range ratetable)                                 // sample calculation
        {
            double total = 0;

            // get istaxable as either a number or a cell)
            //

            Excel.Range rng = salary as Excel.Range;
            if (rng != null) total = Convert.ToDouble(rng.Value);
            else
                total = Convert.ToDouble(salary);

            int i = (int)ratetable.Application.WorksheetFunction.Match(total, ratetable.Columns[1], 1);

            double withheld = 0;
            double week = 0;
            double X = 0;
            object[,] table = (object[,])ratetable.Value2;
          
            for (int j = 2; j <= i; j++)
            {
                week = (double)table[j, 1] - (double)table[j - 1, 1];
                X = (double)table[j - 1, 2];
                withheld = withheld + week * X;
            }

            week = total - (double)table[i, 1];
            X = (double)table[i, 2];
            withheld = withheld + week * X;
            return withheld;


        }
        #endregion
    }
}
