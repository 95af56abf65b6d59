/*
 * Wraps an account type and an optional currency, plus a reference to a full account-scheme view
 * model, as a bindable item that cannot be changed after construction. Its value equality ignores
 * that reference. All three properties are assigned once in the internal constructor, and each
 * assignment raises a property-change notification through the base class. Equality is decided by
 * account type first and then by currency, so two separately built instances describing the same
 * pair compare equal.
 */
using System;
using System.Windows;
using QUARATOR.Business.Financial;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Interfaces;
using QUARATOR.Money;
using QUARATOR.Business.Money;

namespace QUARATOR.BankProduct.DALDAVEL.ViewModels
{
    /// <summary> 
    /// Визуальное представление короткого счета
    /// </summary>
    public class RProductAccountShortVM : RBaseObject
    {
        #region FIELD
        /// <summary>
        /// Полная схема счетов, связанных с договором
        /// </summary>
        private RProductAccountVM objProductAccountVM;

        /// <summary>
        /// Тип счета, ссылка на который используется для настройки
        /// </summary>
        private IAccountType objAccountType;

        /// <summary>
        /// Валюта
        /// </summary>
        private ICurrency objCurrency;
        #endregion

        #region CONSTRUCTORS

        internal RProductAccountShortVM(IAccountType p_objAccountType, ICurrency p_objCurrency, RProductAccountVM p_objProductAccountVM)
        {
            // Each assignment goes through the private setter, so the constructor raises three
            // change notifications. None of the setters checks for null, so null is stored as
            // given for any argument.
            AccountType = p_objAccountType;
            Currency = p_objCurrency;
            ProductAccountVM = p_objProductAccountVM;
        }
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Полная схема счетов, связанных с договором
        /// </summary>
        [RNoValidateProperty]
        public RProductAccountVM ProductAccountVM
        {
            get
            {
                return objProductAccountVM;
            }
            private set
            {
                objProductAccountVM = value;

                NotifyPropertyChanged(() => ProductAccountVM);
            }
        }

        /// <summary>
        /// Тип счета, ссылка на который используется для настройки
        /// </summary>
        [RNoValidateProperty]
        public IAccountType AccountType
        {
            get
            {
                return objAccountType;
            }
            private set
            {
                objAccountType = value;

                NotifyPropertyChanged(() => AccountType);
            }
        }

        /// <summary>
        /// Валюта
        /// </summary>
        [RNoValidateProperty]
        public ICurrency Currency
        {
            get
            {
                return objCurrency;
            }
            private set
            {
                objCurrency = value;

                NotifyPropertyChanged(() => Currency);
            }
        }
        #endregion

        #region OVERRIDED METHODS
        /// <summary>
        /// Метод сравнения
        /// </summary>
        /// <param name="p_objProductAccountShortVM"></param>
        /// <returns></returns>   
        public override bool Equals(object p_objProductAccountShortVM)
        {
            // Null and objects of any other type are never equal to this instance; the as-cast
            // below turns the second case into null.
            if (p_objProductAccountShortVM == null)
            {
                return false;
            }
            RProductAccountShortVM objProductAccountShortVM = p_objProductAccountShortVM as RProductAccountShortVM;
            if (objProductAccountShortVM == null)
            {
                return false;
            }

            // The same reference is equal without comparing any fields.
            if (Object.ReferenceEquals(this, objProductAccountShortVM))
            {
                return true;
            }

            // This instance's AccountType must be non-null here, since Equals is called on it.
            // ProductAccountVM plays no part in the comparison.
            if (AccountType.Equals(objProductAccountShortVM.AccountType))
            {
                // Currencies match when both are null or when this currency equals the other's.
                // Example: with the same account type, this currency null and the other's
                // non-null, neither clause holds and the result is false.
                if ((Currency == null && objProductAccountShortVM.Currency == null) || (Currency != null && Currency.Equals(objProductAccountShortVM.Currency)))
                {
                    return true;
                }
            }

            return false;

        }
        #endregion
    }
}
