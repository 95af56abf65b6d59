/*
 * Service adapter that calls the CHECKBOOK_RKO.IssuanceRollback procedure with four values bound
 * by attribute. The error parameter is added automatically for this procedure.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Financial.Services
{
    [RServiceNameAttribute("CHECKBOOK_RKO.IssuanceRollback", AutoAddErrorParam = true)]
    public class RCheckBookIssuanceRollback : RExecServiceAdapter
    {
        /// <summary>
        /// Each argument is stored in a private property whose attribute names the parameter that
        /// carries it. Once built, the instance holds fixed inputs.
        /// </summary>
        public RCheckBookIssuanceRollback(decimal operationId, decimal phase, decimal initionalDocumentType, bool rollbackUchDoc)
        {
            this.OperationId = operationId;
            this.Phase = phase;
            this.InitionalDocumentType = initionalDocumentType;
            this.RollbackUchDoc = rollbackUchDoc;
        }

        [RServicePropertyAttribute("m_nOPID")]
        private decimal OperationId
        {
            get;
            set;
        }

        [RServicePropertyAttribute("m_nPHID")]
        private decimal Phase
        {
            get;
            set;
        }

        [RServicePropertyAttribute("m_nIDTP")]
        private decimal InitionalDocumentType
        {
            get;
            set;
        }

        /// <summary>
        /// A bool, unlike the other three inputs, which are decimals.
        /// </summary>
        [RServicePropertyAttribute("p_ROLLBACK_UCH")]
        private bool RollbackUchDoc
        {
            get;
            set;
        }
    }
}
