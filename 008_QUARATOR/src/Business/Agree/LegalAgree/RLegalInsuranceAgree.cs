using QUARATOR.BankProduct;
using QUARATOR.BankProduct.Product;
using QUARATOR.Common;
using QUARATOR.BankTopology;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.Legal;
using QUARATOR.Money;
using IR = QUARATOR.Common.REnvironment;

namespace QUARATOR.Business.Agree.LegalAgree
{
    /// <summary>
    /// Договор страхования для ЮЛ
    /// </summary>
    public class RLegalInsuranceAgree : RServiceIndividualAgree
    {
        #region Конструкторы
        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public RLegalInsuranceAgree(bool isNew = true)
            : base(isNew)
        { }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="ID">Ключ договора</param>
        public RLegalInsuranceAgree(decimal ID)
            : base(ID)
        { }
        #endregion
    }
}
