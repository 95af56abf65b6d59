using System.Collections.Generic;
using System.Linq;
using QUARATOR.Common;

namespace QUARATOR.Business.Accounting
{
    /// <summary>
    /// Суммы и коэффициенты, рассчитанные для операционного документа (OperationDocumentID).
    /// </summary>
    [RReadCollection("FF.GetUchDocSumsBySourceDoc")]
    public class RAccountingSumOrFactorCollection : RBaseObjectCollection<RAccountingSumOrFactor>
    {
        public RAccountingSumOrFactorCollection()
            : base()
        {
        }

        public RAccountingSumOrFactorCollection(IEnumerable<RAccountingSumOrFactor> items)
            : base(items)
        {
        }

        /// <summary>
        /// Идентификатор операционного документа
        /// </summary>
        [RServiceProperty("p_nSEID")]
        public decimal OperationDocumentID { get; set; }

        /// <summary>
        /// The first sum or factor of the given standard type, or null.
        /// </summary>
        public RAccountingSumOrFactor GetStandardTypeSumOrFactor(RAccountingSumOrFactorStandardTypes standardType)
        {
            return this.FirstOrDefault(item => item.IsStandartTypeSumOrFactor(standardType));
        }
    }
}
