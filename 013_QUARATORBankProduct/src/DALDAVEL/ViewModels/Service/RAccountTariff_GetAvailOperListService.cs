/*
 * Describes a read of the list of operation types for one product. The class attribute names the
 * stored routine and the read method, and ProductID is sent as its parameter. The product
 * identifier can only be set by the internal constructor, so it stays fixed for the service's
 * lifetime.
 */
using QUARATOR.BankProduct.Product;
using QUARATOR.Collection;
using QUARATOR.Common;

namespace QUARATOR.BankProduct.DALDAVEL.ViewModels.Service
{
    /// <summary>
    /// Служба для получения списка видов операций
    /// </summary>
    [RReadCollection("PRODUCT.AccountTariff_GetAvlOpListCRS", Method = RReadMethod.SimpleMethod, AutoAddErrorParam = false)]
    internal class RAccountTariff_GetAvailOperListService : RCollectionServiceAdapter
    {
        private decimal nProductID;

        #region CONSTRUCTORS
        internal RAccountTariff_GetAvailOperListService(decimal p_nProductID)
        {
            ProductID = p_nProductID;
        }
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Идентификатор продукта
        /// </summary>
        [RServiceProperty("p_nAGRC")]
        public decimal ProductID
        {
            get
            {
                return nProductID;
            }
            private set
            {
                nProductID = value;
            }
        }
        #endregion
    }
}
