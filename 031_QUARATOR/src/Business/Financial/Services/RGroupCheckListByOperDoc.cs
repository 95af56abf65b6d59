/*
 * Collection of group check records linked to one primary document: the document ID is bound as
 * p_nSEID, and rows are keyed by n81chid.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Financial.Services
{
    [RReadCollectionAttribute("CHECKBOOK_RKO.GroupCheckListBySeid", AutoAddErrorParam = false, ColID = "n81chid")]
    public class RGroupCheckListByOperDoc : RBaseObjectCollection<RGroupCheckRKO>
    {
        public RGroupCheckListByOperDoc(decimal operDocId)
        {
            this.OperDocId = operDocId;
        }

        [RServicePropertyAttribute("p_nSEID")]
        private decimal OperDocId
        {
            get;
            set;
        }
    }
}
