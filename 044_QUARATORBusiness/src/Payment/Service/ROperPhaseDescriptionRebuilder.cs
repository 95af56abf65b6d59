/*
 * Runs a database table function with an operation document ID and a description, and keeps the
 * old description, new description and old INN from the first row it returns. All three values
 * start as empty strings, so callers such as the communal payment load can compare them without
 * null checks.
 */
using System;
using QUARATOR.Common;

namespace QUARATOR.Business.Payment.Service
{
    public class ROperPhaseDescriptionRebuilder
    {
        public ROperPhaseDescriptionRebuilder()
        {
            NewDescription = String.Empty;
            OldDescription = String.Empty;
            OldINN = String.Empty;
        }

        public String NewDescription { get; set; }
        public String OldDescription { get; set; }
        public String OldINN { get; set; }
        /// <summary>
        /// Opens its own provider from the pool and disposes of it afterwards. Only the first row
        /// is read, and DBNull becomes an empty string. If no row comes back, the values stay as
        /// they were, which is empty on a new instance.
        /// </summary>
        public void RebuidDescription(Decimal seid, String description)
        {
            string sql = @"select CODE AS OLD_DESC, TEXT AS NEW_DESC, ATTR AS OLD_INN from table(" +
                @"REMITTANCE.GISPayment_GetModifyDESC(:nSeid, :sDescription))";

            var pCommand = new Common.RBaseCommand(sql);
            pCommand.Parameters.Add("nSeid", seid);
            pCommand.Parameters.Add("sDescription", description);
            using (var pConnection = Common.REnvironment.Current.SaveProviderPool.GetProvider())
            {
                using (IRDataReader reader = pConnection.ExecuteReader(pCommand.SQL, pCommand.Parameters))
                {
                    if (reader.Read())
                    {
                        object val = reader["OLD_DESC"];
                        OldDescription = val != DBNull.Value ? val.ToString() : String.Empty;

                          val = reader["NEW_DESC"];
                          NewDescription = val != DBNull.Value ? val.ToString() : String.Empty;
                        
                        val = reader["OLD_INN"];
                        OldINN = val != DBNull.Value ? val.ToString() : String.Empty;
                    }
                }
            }
        }
    }
}
