using QUARATOR.BankProduct.Product;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Collection;
using System.ComponentModel.DataAnnotations;
using QUARATOR.BankProduct;
using QUARATOR.Legal;
using QUARATOR.Money;
using QUARATOR.Financial;

namespace QUARATOR.Business.Agree.LegalAgree
{
    /// <summary>
    /// Кредитный договор для ЮЛ
    /// </summary>
    public class RLegalCreditAgree : RCreditAgreeBase
    {
        #region Конструкторы
        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public RLegalCreditAgree(bool isNew = true) : base(isNew) 
        {
            // Only the new-object constructor sets the LegalAgree type; the ID constructor leaves
            // whatever the base assigns.
            SetTypeID(RObjectStandardTypes.LegalAgree);
        }

        /// <summary>
        /// Конструктор на основе id
        /// </summary>
        /// <param name="ID"></param>
        public RLegalCreditAgree(decimal ID)
            : base(ID)
        { }
        #endregion
    }
}
