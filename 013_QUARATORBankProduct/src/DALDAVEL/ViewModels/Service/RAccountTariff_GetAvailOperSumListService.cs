/*
 * Describes a read of the operations available for accrual and distribution under one operation
 * type. The class attribute names the stored routine and the read method, and TypicalOperationID
 * is passed as its only parameter. The identifier can only be set through the internal
 * constructor, so it stays fixed for the service's lifetime.
 */
using QUARATOR.Collection;
using QUARATOR.Common;

namespace QUARATOR.BankProduct.DALDAVEL.ViewModels.Service
{
    /// <summary>
    /// Служба для получения списка видов операций для начислимения и распределения
    /// </summary>
    [RReadCollection("PRODUCT.AccountTariff_GetAvlSumListCRS", Method = RReadMethod.SimpleMethod, AutoAddErrorParam = false)]
    internal class RAccountTariff_GetAvailOperSumListService : RCollectionServiceAdapter
    {
        private decimal nTypicalOperationID;

        #region CONSTRUCTORS
        internal RAccountTariff_GetAvailOperSumListService(decimal p_nTypicalOperationID)
        {
            TypicalOperationID = p_nTypicalOperationID;
        }
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Идентификатор вида операций
        /// </summary>
        [RServiceProperty("p_nIDTP")]
        public decimal TypicalOperationID
        {
            get
            {
                return nTypicalOperationID;
            }
            private set
            {
                nTypicalOperationID = value;
            }
        }
        #endregion
    }
}
