/*
 * An allowed product operation that also carries the typical operation's name, which the list view
 * model uses for display and sorting.
 */
using QUARATOR.BankProduct.Product;
using QUARATOR.Common;

namespace QUARATOR.BankProduct.ViewModels
{
    /// <summary>
    /// Доступная операция продукта с наименованием типовой операции
    /// </summary>
    [RSavedClassProperty("New", "", "New")]
    [RSavedClassProperty("Deleted", "", "Deleted")]
    public class RAllowedOperationProxy : RAllowedOperation
    {
        #region - Variables -

        string sTypicalOperationName;
        #endregion

        #region - Constructor -

        /// <summary>
        /// Конструктор
        /// </summary>
        public RAllowedOperationProxy()
        {
        }
        #endregion

        #region - Public Property -

        /// <summary>
        /// The getter calls CheckLoad before returning the field. The setter raises a change
        /// notification so bound views refresh.
        /// </summary>
        [RSavedProperty("t35tonm")]
        public string TypicalOperationName
        {
            get
            {
                CheckLoad();
                return sTypicalOperationName;
            }
            set
            {
                sTypicalOperationName = value;
                NotifyPropertyChanged(() => TypicalOperationName);
            }
        }
        #endregion
    }
}
