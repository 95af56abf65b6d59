using QUARATOR.BankProduct.Product;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Collection;
using System.ComponentModel.DataAnnotations;
using QUARATOR.BankProduct;

namespace QUARATOR.Business.Agree.LegalAgree
{
    /// <summary>
    /// Кредитльная линия для ЮЛ
    /// </summary>
    public class RLegalCreditLineAgree : RCreditLineAgree
    {
        #region Конструкторы
        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public RLegalCreditLineAgree(bool isNew = true) : base(isNew)
        {
            // As with the credit agreement, only the new-object path sets the LegalAgree type.
            SetTypeID(RObjectStandardTypes.LegalAgree);
        }

        /// <summary>
        /// Конструктор на основе id
        /// </summary>
        /// <param name="iD"></param>
        public RLegalCreditLineAgree(decimal iD)
            : base(iD)
        { }
        #endregion
    }
}
