using QUARATOR.Business.CommonObject;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Collection;
using QUARATOR.Legal;
using QUARATOR.PaymentMerchant;
using QUARATOR.Money;
using QUARATOR.BankProduct.Product;
using QUARATOR.Commercial;
using QUARATOR.BankTopology;

namespace QUARATOR.Business.Agree.LegalAgree
{
    /// <summary>
    /// Договор на прием платежей через ПС
    /// </summary>
    public class RParentPaymentSystemAgree : RLegalAgreeBase
    {
        #region Конструкторы
        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public RParentPaymentSystemAgree(bool isNew = true) : base(isNew) { }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="ID">ID договора</param>
        public RParentPaymentSystemAgree(decimal ID) : base(ID) { }
        #endregion
    }
}
