/*
 * Sums the balance over a credit agreement's accounts, optionally only those whose n32ACGN is in a
 * comma-separated list. VirtExecute hands the work to _CalcAccRest and stores the result in
 * AccountRest. The provider argument goes unused, because the query runs on a provider taken from
 * REnvironment's pool.
 */
using System;
using System.Data;
using QUARATOR.Common;
using System.Linq;
using QUARATOR.Core.Security;

namespace QUARATOR.Agree.Services
{
    /// <summary>
    /// Сервис расчета остатка на счетах кредитного договора
    /// </summary>
    public class RAccountsRestService : RExecServiceAdapter
    {
        #region .ctor

        public RAccountsRestService(decimal agid, string acgnList)
        {
            AGID = agid;
            ACGNList = acgnList;
        }

        #endregion

        #region properties

        public decimal AGID { get; set; }

        public string ACGNList { get; set; }

        public decimal AccountRest { get; private set; }
        #endregion

        #region methods

        /// Выполнение сервиса на сервере
        protected override void VirtExecute(IRSaveProvider provider, SQLSecurityOptions securityOptions)
        {
            AccountRest = _CalcAccRest(AGID, ACGNList);
        }

        /// <summary>
        /// Расчет остатка на счетах кредитного договора по счетам.
        /// </summary>
        /// <param name="agid">идентификатор договора</param>
        /// <param name="acgnList">cписок счетов через запятую</param>
        /// <returns>Остаток по лицевым счетам входящим в список</returns>
        private decimal _CalcAccRest(decimal agid, string acgnList)
        {
            decimal retVal = 0;

            // The agreement ID is written into both {0} slots of _SqlStr as text and is not bound.
            string strSql = string.Format(_SqlStr, agid);

            string[] acgns = new string[0];

            if (!string.IsNullOrEmpty(acgnList))
            {
                acgns = acgnList.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                // Needed because a list of only commas splits to nothing; then no IN clause is
                // added and every account of the agreement counts. "10,20" gives n32ACGN IN
                // (:sACGN0, :sACGN1).
                if (acgns.Length > 0)
                    strSql += string.Format(" and n32ACGN IN ({0})", string.Join(", ", acgns.Select((acgn, index) => ":sACGN" + index)));
            }

            RBaseCommand cmd = new RBaseCommand(strSql);

            // Binds in step with the placeholders, trimming spaces and single quotes. Nothing is
            // bound when no filter was added.
            for (int i = 0; i < acgns.Length; i++)
                cmd.Parameters.Add("sACGN" + i, acgns[i].Trim().Trim('\''));

            using (IDataReader dr = REnvironment.Current.SaveProviderPool.GetProvider().ExecuteReader(cmd.SQL, cmd.Parameters))
            {
                while (dr.Read())
                {
                    object tempSum = dr["rest"];
                    // A null sum, as when no row matches, leaves the result at 0. If several rows
                    // came back, the last non-null one would win.
                    if (!(tempSum is DBNull))
                        retVal = Convert.ToDecimal(tempSum);
                }
            }
            return retVal;
        }

        #endregion

        #region constants

        private static string _SqlStr = "SELECT SUM(FIN.AccRest(N67ACNC, 'R', NULL, N67VALD)*course.GETCRCF(AGREE.GET_AGREE_CURC_BY_AGID({0}))) as rest " +
                                        "from n32 LEFT JOIN n67 ON n32ACNC = N67ACNC where n32.n32agid = {0}";

        #endregion
    }
}
