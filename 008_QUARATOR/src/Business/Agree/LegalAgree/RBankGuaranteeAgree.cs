/*
 * Extends the legal credit agreement so that, when a product is set on a new agreement, amount and
 * risk defaults come from the product's bank-guarantee part.
 */
using System;
using QUARATOR.BankProduct.Product;
using QUARATOR.BankTopology;
using QUARATOR.Common;
using QUARATOR.Financial;
using QUARATOR.Legal;
using QUARATOR.Core;
using QUARATOR.MoneyDepository;

namespace QUARATOR.Business.Agree.LegalAgree
{
    /// <summary>
    /// Договор на предоставление банковской гарантии для ЮЛ
    /// </summary>
    public class RBankGuaranteeAgree : RLegalCreditAgree
    {
        #region Конструкторы

        /// <summary>
        /// Конструткор по умолчанию
        /// </summary>
        public RBankGuaranteeAgree(bool isNew = true) : base(isNew) { }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="ID">Ключ договора</param>
        public RBankGuaranteeAgree(decimal ID)
            : base(ID) { }

        #endregion

        /// <summary>
        /// Runs the base product setup first. Then, only for a new agreement whose product has a
        /// guarantee part, it resets Summ.Amount to 0 and sets CreditLineSum from the minimum or
        /// maximum guarantee amount divided by the currency's CRCF and rounded to whole units. For
        /// example, a minimum of 150000 with CRCF 100 gives 1500. For any other default type
        /// CreditLineSum is left unchanged.
        /// </summary>
        internal override void SetProduct()
        {
            base.SetProduct();
            if (_bankProdict != null && _bankProdict.BankGuaranteesProductPart != null && New)
            {
                Summ.Amount = 0;
                if (_bankProdict.BankGuaranteesProductPart.BankGuaranteesAmountDefaultType == RBankGuaranteesAmountDefaultTypes.Minimum)
                {
                    CreditLineSum = Math.Round(_bankProdict.BankGuaranteesProductPart.MinBankGuaranteesAmount / _bankProdict.Currency.CRCF, 0);
                }
                else if (_bankProdict.BankGuaranteesProductPart.BankGuaranteesAmountDefaultType == RBankGuaranteesAmountDefaultTypes.Maximum)
                {
                    CreditLineSum = Math.Round(_bankProdict.BankGuaranteesProductPart.MaxBankGuaranteesAmount / _bankProdict.Currency.CRCF, 0);
                }

                // The value is checked for null first, so the ?? 0 fallback below never applies.
                if (BankProduct.BankGuaranteesProductPart.DefaultLoanQualityCategoryID != null)
                {
                    int? groupCode = BankProduct.BankGuaranteesProductPart.DefaultLoanQualityCategoryID;
                    RiskGroupCode = groupCode ?? 0;
                }
            }
        }
    }
}
