/*
 * Collection of card-file documents for one account, read through the service named in its
 * attribute, with the account ID and an optional flag passed as input parameters. The constructors
 * fix the account and can also seed existing items or a report, and the flag can be set later.
 */
using System.Collections.Generic;

using QUARATOR.Business.Security;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.CardFile
{
	/// <summary>
	/// Документ по карточкам - журнал документов по карточкам
	/// </summary>
	[RReadCollection( "CARTOTEKA.GetCardFile", ColID = "U01SEID", ThisOnly = true )]
	public class RCardFile : RObjectCollection<RCardFileDocument>
	{
        /// <summary>
        /// Assigned only by the constructors, so the account a collection reads stays fixed for its
        /// lifetime.
        /// </summary>
        private decimal m_AccountID;
        /// <summary>
        /// Null unless the report constructor or the Flag setter supplies it.
        /// </summary>
        private string m_sFlag;

	    #region Con-/destructors

		public RCardFile( decimal p_nAccountID ) : base()
        {
            m_AccountID = p_nAccountID;
        }

        public RCardFile( IEnumerable<RCardFileDocument> coll, decimal p_nAccountID): base(coll)
        {
            m_AccountID = p_nAccountID;
        }

        public RCardFile( decimal accountID, string flag, QUARATOR.Business.TypeManager.Report.IReport rep ) : base(rep)
        {
            m_AccountID = accountID;
            m_sFlag = flag;
        }

        #endregion

        #region Свойства Справочника

        [RServiceProperty("p_nACNC", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public decimal AccountID
        {
            get { return m_AccountID; }
         }


        [RServiceProperty("p_sFLAG", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.VarChar, Size = 10)]
        public string Flag
        {
            get { return m_sFlag; }
            set { m_sFlag = value; }
        }


        #endregion
    }
}
