using System;
using QUARATOR.Common;

namespace QUARATOR.Business.Financial.Services
{
    /// <summary>
    /// Удалить выдачу чековой книжки
    /// </summary>
    [RServiceNameAttribute("CHECKBOOK_RKO.IssuanceCheckBookDelete", AutoAddErrorParam = true)]
    public class RIssuanceCheckBookDelete : RExecServiceAdapter
    {
        /// <summary>
        /// All four values are required and passed as stored-procedure parameters. The phase goes
        /// under m_nPHID while the others use the p_ prefix.
        /// </summary>
        public RIssuanceCheckBookDelete(decimal operationId, decimal phase, decimal operationDocId, decimal initionalDocumentType)
        {
            this.OperationId = operationId;
            this.Phase = phase;            
            this.OperationDocId = operationDocId;
            this.InitionalDocumentType = initionalDocumentType;
        }


        /// <summary>
        /// Идентификатор операции
        /// </summary>
        [RServicePropertyAttribute("p_nOPID")]
        private decimal OperationId
        {
            get;
            set;
        }

        /// <summary>
        /// Идентификатор фазы (Boolean fase)
        /// </summary>
        [RServicePropertyAttribute("m_nPHID")]
        private decimal Phase
        {
            get;
            set;
        }

        /// <summary>
        /// Идентификатор документа K21 (нетехнических)
        /// это операция с заявкой, по которой смотрим выпущен ли еще документ
        /// </summary>
        [RServicePropertyAttribute("p_nSEID")]
        private decimal OperationDocId
        {
            // Bound to p_nSEID, the same link stored in RGroupCheckRKO.OperationDocumentId.
            get;
            set;
        }

        /// <summary>
        /// Тип удаляемого документа(6080-РКО)
        /// </summary>
        [RServicePropertyAttribute("p_nIDTP")]
        private decimal InitionalDocumentType
        {
            get;
            set;
        }
    }
}
