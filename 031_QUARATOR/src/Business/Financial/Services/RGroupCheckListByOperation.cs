using QUARATOR.Common;

namespace QUARATOR.Business.Financial.Services
{
    /// <summary>
    /// Получить групповые чеки по операции
    /// </summary>
    [RReadCollectionAttribute("CHECKBOOK_RKO.GroupCheckList", AutoAddErrorParam = false, ColID = "n81chid")]
    public class RGroupCheckListByOperation : RBaseObjectCollection<RGroupCheckRKO>
    {
        /// <summary>
        /// Only stores the operation ID. The read procedure in the attribute receives it as
        /// p_nFRID, and rows are identified by the n81chid column.
        /// </summary>
        public RGroupCheckListByOperation(decimal operationId)
        {
            this.OperationId = operationId;
        }

        /// <summary>
        /// идентификатор операции
        /// </summary>
        [RServicePropertyAttribute("p_nFRID")]
        private decimal OperationId
        {
            get;
            set;
        }
    }
}
