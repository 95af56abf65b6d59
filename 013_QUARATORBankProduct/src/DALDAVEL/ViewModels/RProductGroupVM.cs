/*
 * Exposes whether one product group is in an account's list of groups from other contracts, as a
 * boolean for binding. Reading the flag tests membership in that list, and writing it adds or
 * removes the group. The view model subscribes to the account's property-change event. It
 * re-announces the flag when the account reports that its group list changed, so the binding
 * follows changes made elsewhere.
 */
using System.Collections.Generic;
using System.ComponentModel;
using QUARATOR.BankProduct.Product;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.View.Core;
using QUARATOR.Interfaces;
using QUARATOR.Business.Core;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Business.Financial;

namespace QUARATOR.BankProduct.DALDAVEL.ViewModels
{
    /// <summary> 
    /// Визуальное представление принадлежности к группам счету договора
    /// </summary>
    public class RProductGroupVM : RBaseObject
    {
        #region FIELD
        private RProductGroup objProductGroup;
        private RProductAccount objProductAccount;
        #endregion

        #region CONSTRUCTORS
        /// <summary>
        /// ProductAccount is assigned through its setter, which attaches the change handler to the
        /// account.
        /// </summary>
        internal RProductGroupVM(RProductGroup p_objProductGroup, RProductAccount p_objAccount)
        {
            ProductGroup = p_objProductGroup;
            ProductAccount = p_objAccount;
        }
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Текущея группа в договоре
        /// </summary>
        [RNoValidateProperty]
        public RProductGroup ProductGroup
        {
            get
            {
                return objProductGroup;
            }
            private set
            {
                objProductGroup = value;

                NotifyPropertyChanged(() => ProductGroup);
            }
        }

        /// <summary>
        /// Счет договора
        /// </summary>
        [RNoValidateProperty]
        public RProductAccount ProductAccount
        {
            get
            {
                return objProductAccount;
            }
            private set
            {
                //отписываемся от события об изменении объекта
                if (objProductAccount != null)
                {
                    // Detaching from the previous account first keeps the handler from being
                    // attached twice. It also stops the old account from calling back into this
                    // view model.
                    objProductAccount.PropertyChanged -= ProductAccount_PropertyChanged;
                }

                objProductAccount = value;

                //подписываемся на событие об изменении объекта
                if (objProductAccount != null)
                {
                    objProductAccount.PropertyChanged += ProductAccount_PropertyChanged;
                }

                NotifyPropertyChanged(() => ProductAccount);
            }
        }

        /// <summary>
        /// Принадлежит ли счет к выбранной группе
        /// </summary>
        public bool IsGroupSelected
        {
            get
            {
                // ProductAccount must be set when this is read. A null group list reads as not
                // selected.
                if (ProductAccount.ProductGroupListOtherContract != null
                    && ProductAccount.ProductGroupListOtherContract
                                     .Exist(ProductGroup))
                {
                    return true;
                }

                return false;
            }
            set
            {
                // With no list there is nothing to change, so the written value is dropped.
                if (ProductAccount.ProductGroupListOtherContract == null)
                {
                    return;
                }

                // Adding only when absent and removing only when present keeps the group at most
                // once in the list. No notification is raised here, so the displayed value updates
                // only if the account reports a change of its list.
                if (value == true
                    && !ProductAccount.ProductGroupListOtherContract.Exist(ProductGroup))
                {
                    ProductAccount.ProductGroupListOtherContract.Add(ProductGroup);
                }
                else if (value == false
                         && ProductAccount.ProductGroupListOtherContract.Exist(ProductGroup))
                {
                    ProductAccount.ProductGroupListOtherContract.Remove(ProductGroup);
                }
            }
        }

        #region PRIVATE METHODS
        private void ProductAccount_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The property name is matched as a literal string, so renaming the account's property
            // would stop this refresh.
            if (e.PropertyName == "ProductGroupListOtherContract")
            {
                NotifyPropertyChanged(() => IsGroupSelected);
            }
        }
        #endregion
    }
    #endregion
}
