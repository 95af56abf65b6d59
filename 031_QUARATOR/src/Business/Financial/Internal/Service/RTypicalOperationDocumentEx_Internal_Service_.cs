/*
 * Declares the database calls for the typical accounts of a typical operation document. There are
 * delete, insert and update procedures, whose properties are bound to the named parameters, and a
 * sequential read of the account list. Insert adds comment and formula to delete's parameters, and
 * update sends the same set as insert.
 */
using QUARATOR.Common;
using QUARATOR.Business;
using QUARATOR.Business.ObjectManager;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Financial.Internal.Service
{
    [RServiceName("FINANCIALSHEMA.TypicalAccount_Delete", AutoAddErrorParam = true)]
    class RTypicalAccountDeleteService : RExecServiceAdapter
    {
		[RServiceProperty("p_nTypicalDocumentID")]
		public decimal TypicalDocumentID { get; set; }
        /// <summary>
        /// Code is sent as the p_sName parameter, not under a code name.
        /// </summary>
        [RServiceProperty("p_sName")]
		public string Code { get; set; }
    }

	[RServiceName("FINANCIALSHEMA.TypicalAccount_Insert", AutoAddErrorParam = true)]
    class RTypicalAccountInsertService : RTypicalAccountDeleteService
    {
        [RServiceProperty("p_sComment")]
        public string Comment { get; set; }
        [RServiceProperty("p_sFormula")]
        public string Formula { get; set; }
    }
    
    [RServiceName("FINANCIALSHEMA.TypicalAccount_Update", AutoAddErrorParam = true)]
    class RTypicalAccountUpdateService : RTypicalAccountInsertService
    { }

    [RReadCollection("FINANCIALSHEMA.GetTypicalAccounts",
                    Method = RReadMethod.Sequence)]
    class RTypicalAccountsLoadService : RCollectionServiceAdapter
    {
        #region Конструктор

        /// <summary>
        /// The ID passed here is the only way to set IDTP, because the property has no setter.
        /// </summary>
        public RTypicalAccountsLoadService(decimal nIDTP)
        {
            m_IDTP = nIDTP;
        }

        #endregion

        #region Параметры

        decimal m_IDTP;
        [RServiceProperty("p_nIDTP")]
        public decimal IDTP
        {
            get { return m_IDTP; }
        }

        #endregion
    }
}
