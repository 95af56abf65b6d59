/*
 * Asks the service PRODUCT.Account_IsExistOpenAccount whether open accounts exist for a product
 * account. Only the account object is stored; the four input values are read from it and its
 * product each time they are requested, and the answer comes back through the Numeric output
 * IsExist. ProductAccount itself is marked RNonServiceProperty, unlike the properties tagged with
 * parameter names.
 */
using QUARATOR.Common;
using QUARATOR.Data.SQL;
using System.Data;

namespace QUARATOR.BankProduct.Product.Service
{
    /// <summary>
    /// Сервис для проверки на наличие открытых счетов у договора
    /// </summary>
    [RServiceNameAttribute("PRODUCT.Account_IsExistOpenAccount", AutoAddErrorParam = false)]
    public class RIsExistOpenAccountService : RExecServiceAdapter
    {
        #region Свойства
        
        private RProductAccount objProductAccount;

        /// <summary>
        /// Счет договора
        /// </summary>
        [RNonServicePropertyAttribute()]
        public RProductAccount ProductAccount
        {
            get { return this.objProductAccount; }
            private set { this.objProductAccount = value; }
        }

        /// <summary>
        /// Идентификатор продукта
        /// </summary>
        [RServicePropertyAttribute("p_nAGTP")]
        public decimal? ProductID
        {
            get
            {
                // Null when there is no account or the account has no product; the product's ID is
                // bound to p_nAGTP.
                if (this.ProductAccount == null || this.ProductAccount.Product == null) return null;
                return this.ProductAccount.Product.ID;
            }
        }

        [RServicePropertyAttribute("p_nMBST")]
        public decimal? OwnerTypeID
        {
            get
            {
                if (this.ProductAccount == null || this.ProductAccount.Product == null) return null;
                // OwnerTypeID is taken from the product, not the account, and follows the same
                // null rule.
                return this.ProductAccount.Product.OwnerTypeID;
            }
        }

        [RServicePropertyAttribute("p_nACGN")]
        public decimal? AccountTypeID
        {
            get
            {
                if (this.ProductAccount == null || this.ProductAccount.Product == null) return null;
                // Takes the type ID from the account itself, under the same null rule as the
                // product-based values.
                return this.ProductAccount.AccountType.ID;
            }
        }

        [RServicePropertyAttribute("p_nACRC")]
        public decimal? AccountCurrencyID
        {
            get
            {
                // Also null when the account has no currency, so this input can be null while the
                // other three have values.
                if (this.ProductAccount == null || this.ProductAccount.Product == null || this.ProductAccount.Currency == null) return null;
                return this.ProductAccount.Currency.ID;
            }
        }

        /// <summary>
        /// Starts at decimal's default 0 and changes only through the private setter.
        /// </summary>
        private decimal bExist;

        /// <summary>
        /// Результат проверки :0 - нет;1 -да; не определен (проверка не проводилась)
        /// </summary>        
        [RServicePropertyAttribute("p_nExistsOpenAccounts", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Numeric)]
        public decimal IsExist
        {
            get { return this.bExist; }
            private set { this.bExist = value; }
        }
               
        #endregion

        #region Конструкторы

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="p_objProductAccount">Счет договора</param>
        public RIsExistOpenAccountService(RProductAccount p_objProductAccount)
            : base()
        {
            // The account is only stored; nothing is read from it until a parameter property is
            // requested.
            this.ProductAccount = p_objProductAccount;   
        }
        #endregion

    }
}
