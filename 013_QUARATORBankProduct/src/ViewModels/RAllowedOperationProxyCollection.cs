/*
 * Loads the allowed-operation proxies of one product through the cursor read
 * "PRODUCT.AvailableOperationProxy_LstCRS". The product's ID is passed as the p_nAGRC service
 * parameter, and the product is fixed at construction.
 */
using QUARATOR.BankProduct.Product;
using QUARATOR.Common;

namespace QUARATOR.BankProduct.ViewModels
{
    /// <summary>
    /// Список доступных операций продукта
    /// </summary>
    [RReadCollection("PRODUCT.AvailableOperationProxy_LstCRS", AutoAddErrorParam = false, Method = RReadMethod.Cursor)]
    public class RAllowedOperationProxyCollection : RBaseObjectCollection<RAllowedOperationProxy>
    {
        #region - Variables -

        RProductBase objProduct;
        #endregion

        #region - Constructor -

        /// <summary>
        /// Конструктор
        /// </summary>
        public RAllowedOperationProxyCollection(RProductBase p_objProduct)
        {
            // The setter is private, so the product used for reading cannot change after
            // construction.
            Product = p_objProduct;
        }
        #endregion

        #region - Public Property -

        public RProductBase Product
        {
            get
            {
                return objProduct;
            }
            private set
            {
                objProduct = value;
            }
        }
        #endregion

        #region - Private Property -

        /// <summary>
        /// Supplies the read parameter. A null product gives null rather than throwing.
        /// </summary>
        [RServiceProperty("p_nAGRC")]
        decimal? ProductID
        {
            get
            {
                if (Product != null)
                {
                    return Product.ID;
                }
                return null;
            }
        }
        #endregion
    }
}
