using QUARATOR.BankProduct.Product;
using QUARATOR.Common;
using QUARATOR.BankTopology;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.Legal;
using QUARATOR.Money;

namespace QUARATOR.Business.Agree.LegalAgree
{
    /// <summary>
    /// Договор на кредитование из кредитного портфеля для ЮЛ
    /// </summary>
    public class RPortfolioLoansAgree : RLegalCreditAgree
    {

        #region Конструкторы
        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public RPortfolioLoansAgree(bool isNew) : base(true) { }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="ID">Ключ договора</param>
        public RPortfolioLoansAgree(decimal ID)
            : base(ID) { }

        #endregion
        /// <summary>
        /// Unlike the base, this sets only product, currency and related fields, not guarantee or
        /// credit defaults. A null product resets AGTP and CURC to 0.
        /// </summary>
        internal override void SetProduct()
        {
            if (_bankProdict != null)
            {
                _agtp = _bankProdict.ID;
                CURC = _bankProdict.CurrencyID;
                var x = _bankProdict.AccountCollection;
            }
            else
            {
                AGTP = 0;
                CURC = 0;
            }

            // AgreeCurrency is cleared and its change is raised, so the currency is read again
            // from the new CURC. Summ and MinimumBalance, where they exist, then take that value.
            AgreeCurrency = null;
            NotifyPropertyChanged(() => AgreeCurrency);
            if (Summ != null)
                Summ.Currency = AgreeCurrency;
            if (MinimumBalance != null)
                MinimumBalance.Currency = AgreeCurrency;
            RaisePropertyChanged(() => BankProduct);
        }

        protected override void VirtSave(QUARATOR.Common.IRSaveProvider pConnection)
        {
            base.VirtSave(pConnection);
        }

        protected override void VirtLoad(System.Data.IDataRecord row)
        {
            base.VirtLoad(row);
        }
    }
}
