using QUARATOR.Business.CommonObject;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Collection;
using QUARATOR.Legal;
using QUARATOR.Money;
using QUARATOR.LegalPayment;
using QUARATOR.Commercial;
using QUARATOR.Business.PaymentTemplate;

namespace QUARATOR.Business.Agree.LegalAgree
{
    /// <summary>
    /// Договор на прием платежей за услуги для ЮЛ
    /// </summary>
    public class RUtilityPaymentAgree : RLegalAgreeBase
    {
        #region Конструктор
        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public RUtilityPaymentAgree(bool isNew = true) : base(isNew) { }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="ID">Ключ договора</param>
        public RUtilityPaymentAgree(decimal ID)
            : base(ID) { }

        #endregion
    }
}
