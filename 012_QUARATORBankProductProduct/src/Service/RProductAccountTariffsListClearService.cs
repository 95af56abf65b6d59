/*
 * Holds the inputs for the service PRODUCT.AccountTariff_DeleteList: a product ID and the
 * account's type and currency IDs, each tagged with its parameter name, with AutoAddErrorParam set
 * to true. No output parameter is declared.
 */
using QUARATOR.Common;
using QUARATOR.Data.SQL;
using QUARATOR.Collection;

namespace QUARATOR.BankProduct.Product.Service
{
    [RServiceNameAttribute("PRODUCT.AccountTariff_DeleteList", AutoAddErrorParam = true)]
    public class RProductAccountTariffsListClearService : RExecServiceAdapter
    {
        /// <summary>
        /// Создает экземпляр класса RProductAccountTariffsListClearService
        /// </summary>
        /// <param name="p_nProductID">Идентификатор продукта / контракта</param>
        /// <param name="p_nCurrencyID">Идентификатор валюты счета</param>
        /// <param name="p_nAccountTypeID">Идентификатор типа счета</param>
        public RProductAccountTariffsListClearService(
            decimal p_nProductID,
            decimal p_nCurrencyID,
            decimal p_nAccountTypeID
            ) 
            : base()
        {
            // Arguments arrive as product, currency, account type; the two nullable properties
            // always get a value here, because the constructor takes plain decimals.
            this.ProductID = p_nProductID;
            this.AccountCurrencyID = p_nCurrencyID;
            this.AccountTypeID = p_nAccountTypeID;
        }

        private decimal nProductID;

        /// <summary>
        /// Идентификатор продукта / контракта
        /// </summary>
        [RServicePropertyAttribute("p_nAGRC")]
        public decimal ProductID
        {
            get { return nProductID;  }
            private set { nProductID = value; }
        }

        private decimal? nAccountTypeID;

        [RServicePropertyAttribute("p_nACGN")]
        public decimal? AccountTypeID
        {
            get { return nAccountTypeID; }
            private set { nAccountTypeID = value; }
        }

        private decimal? nAccountCurrencyID;

        [RServicePropertyAttribute("p_nACRC")]
        public decimal? AccountCurrencyID
        {
            get { return nAccountCurrencyID; }
            // Public setter: callers may change the currency or set it to null after construction,
            // whereas ProductID and AccountTypeID are set only through the constructor.
            set { nAccountCurrencyID = value; }
        }
    }
}
