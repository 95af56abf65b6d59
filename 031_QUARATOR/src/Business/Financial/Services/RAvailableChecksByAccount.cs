/*
 * Collection of group check records for one account, filled by the read procedure named in the
 * attribute. Records are identified by the n81chid column, and the account ID is bound as p_nACNC.
 */
using QUARATOR.Common;


namespace QUARATOR.Business.Financial.Services
{
    /// <summary>
    /// Получить доступные чеки по счету
    /// </summary>
    [RReadCollectionAttribute("CHECKBOOK_RKO.AvailableChecksByACNC", AutoAddErrorParam = false, ColID = "n81chid")]
    public class RAvailableChecksByAccount : RBaseObjectCollection<RGroupCheckRKO>
    {
        public RAvailableChecksByAccount(decimal accountId)
        {
            this.AccountId = accountId;
        }

        /// <summary>
        /// Идентификатор счета
        /// </summary>
        [RServicePropertyAttribute("p_nACNC")]
        private decimal AccountId
        {
            get;
            set;
        }
    }
}
