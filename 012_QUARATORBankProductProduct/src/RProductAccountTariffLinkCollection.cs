/*
 * Reads the tariff links of a product account and passes the account's product ID, currency ID and
 * account type ID, plus the IsAll flag, as service parameters. After each read, the Load override
 * sets each link's product from the account. CreateNewAsCopy points the collection at another
 * account and turns the read links into copies for it. FullLoad reads the collection if needed and
 * then fully loads each link.
 */
namespace QUARATOR.BankProduct.Product
{
    using QUARATOR.Collection;
    using QUARATOR.Common;


    [RReadCollection("PRODUCT.AccountTariff_GetListCRS", AutoAddErrorParam = false, Method = RReadMethod.Direct)]
    public class RProductAccountTariffLinkCollection : RBaseObjectCollection<RProductAccountTariffLink>
    {
        private RProductAccount objProductAccount;

        private bool bIsAll;

        #region constructor 

        public RProductAccountTariffLinkCollection(RProductAccount productAccount, bool p_bIsAll)
        {
            this.objProductAccount = productAccount;
            IsAll = p_bIsAll;
        }

        public RProductAccount ProductAccount
        {
            get { return this.objProductAccount; }
            private set { this.objProductAccount = value; }
        }
        #endregion constructor

        #region CollectionProperty

        [RServicePropertyAttribute("p_nAGRC")]
        private decimal ProductID
        {
            get
            {

                // Each parameter falls back to 0 when the account or the value it comes from is
                // missing, so a collection without an account still reads, using zeros.
                if (ProductAccount != null && ProductAccount.Product != null)
                    return ProductAccount.Product.ID;
                return 0;
            }

        }

        [RServicePropertyAttribute("p_nACRC")]
        private decimal CurrencyID
        {
            get
            {
                if (ProductAccount != null && ProductAccount.CurrencyID.HasValue)
                    return ProductAccount.CurrencyID.Value;
                return 0;
            }
        }

        [RServicePropertyAttribute("p_nACGN")]
        private decimal AccountTypeID
        {
            get
            {
                if (ProductAccount != null && ProductAccount.AccountType != null)
                    return ProductAccount.AccountType.ID;
                return 0;
            }
        }

        [RServicePropertyAttribute("p_bAll")]
        private bool IsAll
        {
            get { return bIsAll; }
            set { bIsAll = value; }
        }

        #endregion CollectionProperty

        public void CreateNewAsCopy(RProductAccount p_objProductAccount)
        {
            // The account is replaced before Load so the read uses the new account's product,
            // currency and account type; the argument must not be null because its Product is read
            // below.
            ProductAccount = p_objProductAccount;
            Load();
            foreach (RProductAccountTariffLink objAccountTariffLink in this)
            {
                objAccountTariffLink.CreateNewAsCopy();
                // Set again after the copy; unlike the Load override, this also assigns null when
                // the new account has no product.
                objAccountTariffLink.Product = p_objProductAccount.Product;
            }
        }

        #region OverrideMethod

        /// <summary>
        /// After the base read, each link gets the owning account's product; without an account
        /// or its product, each link keeps the product of its own row.
        /// </summary>
        public override void Load(IRSaveProvider provider)
        {
            base.Load(provider);
            foreach (RProductAccountTariffLink objAccountTariffLink in this)
            {
                if (ProductAccount != null && ProductAccount.Product != null)
                    objAccountTariffLink.Product = ProductAccount.Product;
            }
        }

        #endregion  OverrideMethod
        public void FullLoad()
        {
            // Reads only when IsLoad is false, so a second FullLoad does not read the collection
            // again but still calls FullLoad on each link.
            if (!IsLoad)
                Load();

            foreach (RProductAccountTariffLink objAccountTariffLink in this)
            {
                objAccountTariffLink.FullLoad();
            }
        }
    }
}
