/*
 * Computes one credit agreement's debt as of a date by summing AGREE.GET_ELDEBTCOLLECTION rows,
 * optionally limited to a comma-separated list of codes. The constructor fixes the inputs, and
 * Execute runs the query and stores the sum in Debt, so Debt reads 0 until Execute has run.
 */
using System;
using System.Linq;
using System.Data;
using QUARATOR.Business;
using QUARATOR.Common;
using QUARATOR.Business.Agree;
using QUARATOR.Business.PaymentTemplate;

namespace QUARATOR.Agree.Services
{
    public class CreditAgreeDebtFromDateService
    {
        #region .ctor
        public CreditAgreeDebtFromDateService(decimal creditAgreeID, DateTime dateDebt, string codesDebt)
        {
            CreditAgreeID = creditAgreeID;
            DateDebt = dateDebt;
            CodesDebt = codesDebt;
        }
        #endregion

        #region Services of data object

        #region Parameters

        private decimal CreditAgreeID 
        { 
            get;
            set;
        }

        private DateTime DateDebt
        {
            get;
            set;
        }

        private string CodesDebt
        {
            get;
            set;
        }
        #endregion
        #endregion

        #region Constructors

        #endregion

        #region public methods
        /// <summary>
        /// Set only at the end of Execute, after the reader is closed.
        /// </summary>
        public decimal Debt { get; private set; }

        public void Execute()
        {
            decimal currDebt = 0M;
                
            string strSQL = @"select SUM(NVL(a.balans, 0)) debt from TABLE (AGREE.GET_ELDEBTCOLLECTION(NULL,:nAGID, NULL, NULL, :dtODDT, 0)) a";

            // Empty entries are dropped, so ",,A" yields one code. A null or blank CodesDebt
            // yields none, and the where clause is then left out.
            string[] codes = string.IsNullOrWhiteSpace(CodesDebt) ? new string[0] : CodesDebt.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            // Each code gets its own bind placeholder instead of being pasted into the SQL; "'A',
            // 'B'" gives where a.code in (:sCODE0, :sCODE1).
            string strCodes = codes.Length == 0 ? "" : string.Format(@"where a.code in ({0})", string.Join(", ", codes.Select((code, index) => ":sCODE" + index)));

            strSQL = string.Format(@"{0} {1}", strSQL, strCodes);

            RBaseCommand cmd = new RBaseCommand(strSQL);

            cmd.Parameters.Add("nAGID", CreditAgreeID);
            cmd.Parameters.Add("dtODDT", DateDebt);

            // Binds by the same index as the placeholders, trimming spaces and single quotes, so
            // the example binds A and B.
            for (int i = 0; i < codes.Length; i++)
                cmd.Parameters.Add("sCODE" + i, codes[i].Trim().Trim('\''));
                        
            using (IDataReader dr = REnvironment.Current.SaveProviderPool.GetProvider().ExecuteReader(cmd.SQL, cmd.Parameters))
            {
                // Only the first row is used. When its value fails IsNumericType, for example a
                // database null, the total stays 0.
                while(dr.Read())
                {
                    object oCurrDebt = dr["debt"];

                    if (!oCurrDebt.IsNumericType())
                        break;

                    currDebt += Convert.ToDecimal(oCurrDebt);
                    break;
                };
            }
            
            
            Debt = currDebt;            
        }

        #endregion
    }
}
