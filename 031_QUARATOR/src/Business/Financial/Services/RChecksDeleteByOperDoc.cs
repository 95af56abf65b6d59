using QUARATOR.Common;

namespace QUARATOR.Business.Financial.Services
{
    /// <summary>
    /// Удалить все групповые чеки по ссылке на первичный документ (для операции с документом)
    /// </summary>
    [RServiceNameAttribute("CHECKBOOK_RKO.CheckDeleteBySEID", AutoAddErrorParam = true)]
    public class RChecksDeleteByOperDoc : RExecServiceAdapter
    {
        /// <summary>
        /// Deletes every group check that has this primary document link in a single procedure
        /// call.
        /// </summary>
        public RChecksDeleteByOperDoc(decimal operationDocId)
        {
            this.OperationDocId = operationDocId;
        }
        [RServicePropertyAttribute("p_nSEID")]
        private decimal OperationDocId
        {
            get;
            set;
        }
    }
}
