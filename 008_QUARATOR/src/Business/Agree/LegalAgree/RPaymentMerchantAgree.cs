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
    /// Договр с мерчантом
    /// </summary>
    public class RPaymentMerchantAgree : RLegalAgreeBase
    {
        #region Конструкторы
        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public RPaymentMerchantAgree(bool isNew = true) : base(isNew) { }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="ID">ID договора</param>
        public RPaymentMerchantAgree(decimal ID) : base(ID) { }
        #endregion
    }
}
