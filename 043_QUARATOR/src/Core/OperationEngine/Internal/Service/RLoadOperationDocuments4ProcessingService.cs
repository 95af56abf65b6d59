/*
 * Describes a collection read through OPERDOC.GetBankOperationDocuments, keyed on the N02SEID
 * column, that selects one operation's documents for processing. Operation ID, phase number and
 * rollback flag are fixed by the constructor and passed as p_nOPID, p_nPHID and p_nRollback. The
 * properties have no setters, so these values cannot change after construction.
 */
using QUARATOR.Common;

namespace QUARATOR.Core.OperationEngine.Internal.Service
{
    /// <summary>
    /// Сервис выделения операционных документов для обработки в сеансе выполнения операции
    /// </summary>
    [RReadCollection("OPERDOC.GetBankOperationDocuments", ColID = "N02SEID", Method = RReadMethod.Auto)]
    class RLoadOperationDocuments4ProcessingService : RCollectionServiceAdapter
    {
        private decimal m_OperationID;
        private int m_nPhaseNumber;
        private bool m_bRollback;

        public RLoadOperationDocuments4ProcessingService(decimal operationID, int phaseNumber, bool rollback)
        {
            this.m_OperationID = operationID;
            this.m_nPhaseNumber = phaseNumber;
            this.m_bRollback = rollback;
        }

        /// <summary>
        /// Номер операции
        /// </summary>
        [RServiceProperty("p_nOPID")]
        public decimal OperationID
        {
            get
            {
                return m_OperationID;
            }
        }

        /// <summary>
        /// Номер этапа операции
        /// </summary>
        [RServiceProperty("p_nPHID")]
        public int PhaseNumber
        {
            get { return m_nPhaseNumber; }
        }

        [RServiceProperty("p_nRollback")]
        public bool IsRollback
        {
            get { return m_bRollback; }
        }
    }
}
