/*
 * Presents one repayment method of a credit product as a bindable row: whether it is used, its
 * repayment order and whether early repayment is allowed. The row's state lives in the credit
 * product's collection of repayment settings. The view model lazily picks out the live settings
 * for its repayment method and wraps each in a settings view model. Reads of the order and the
 * early-repayment flag take the first wrapped setting, while writes fan out to all of them.
 * Toggling the method on or off creates or soft-deletes settings, then drops the cached list so it
 * is rebuilt from the product.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.BankProduct.Product;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Interfaces;
using QUARATOR.Money;
using QUARATOR.View.Core;

namespace QUARATOR.BankProduct.DALDAVEL.ViewModels
{
    /// <summary> 
    /// Визуальное представление способа погашения по кредиту
    /// </summary>
    public class RRepaymentTypeVM : RBaseObject
    {
        #region FIELD
        private IStandardCollectionItem objRepaymentType;
        private RCreditProductPart objCreditBankProduct;
        private bool bIsEditOrNewObject;
        private List<RSettignUpRepaymentOnCreditVM> objSettignUpRepaymentOnCreditCollection;
        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// The settings list is not built here but on first read, so CreditBankProduct must be set
        /// before any of the derived properties are read.
        /// </summary>
        internal RRepaymentTypeVM(IStandardCollectionItem p_objRepaymentType, RCreditProductPart p_objCreditProduct, bool p_bIsEditOrNewObject)
        {
            RepaymentType = p_objRepaymentType;
            IsEditOrNewObject = p_bIsEditOrNewObject;
            CreditBankProduct = p_objCreditProduct;
        }
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Способ погашения
        /// </summary>
        [RNoValidateProperty]
        public IStandardCollectionItem RepaymentType
        {
            get
            {
                return objRepaymentType;
            }
            private set
            {
                objRepaymentType = value;

                NotifyPropertyChanged(() => RepaymentType);
            }
        }

        /// <summary>
        /// Текущий кредитный договор
        /// </summary>
        [RNoValidateProperty]
        public RCreditProductPart CreditBankProduct
        {
            get
            {
                return objCreditBankProduct;
            }
            private set
            {
                objCreditBankProduct = value;

                NotifyPropertyChanged(() => CreditBankProduct);
            }
        }

        /// <summary>
        /// Признак, редактирования или создания объекта
        /// </summary>
        public bool IsEditOrNewObject
        {
            get
            {
                return bIsEditOrNewObject;
            }
            private set
            {
                bIsEditOrNewObject = value;
            }
        }

        /// <summary>
        /// Коллекция представлений настроек по погашению кредита
        /// </summary>
        [RNoValidateProperty]
        public List<RSettignUpRepaymentOnCreditVM> SettignUpRepaymentOnCreditCollection
        {
            get
            {
                // The list is built once and cached; the cache is cleared only by assigning null
                // through the private setter, as IsSet does. While CreditBankProduct is null the
                // list stays null, and the derived properties that call Count on it need it to be
                // non-null.
                if (objSettignUpRepaymentOnCreditCollection == null
                    && CreditBankProduct != null)
                {
                    // Keeps only settings of this repayment method that are not flagged deleted.
                    // They are ordered by loan quality category ID, so the first entry is the one
                    // with the lowest category ID.
                    objSettignUpRepaymentOnCreditCollection = CreditBankProduct
                                                                .SettignUpRepaymentOnCreditCollection
                                                                .Where(entry => entry.RepaymentType != null
                                                                                && entry.RepaymentType.Equals(RepaymentType)
                                                                                && entry.Deleted == false)
                                                                .OrderBy(entry => entry.LoanQualityCategoryID)
                                                                .Select(entry => new RSettignUpRepaymentOnCreditVM(entry))
                                                                .ToList();
                }

                return objSettignUpRepaymentOnCreditCollection;
            }
            private set
            {
                objSettignUpRepaymentOnCreditCollection = value;

                NotifyPropertyChanged(() => SettignUpRepaymentOnCreditCollection);
            }
        }

        /// <summary>
        /// Признак, используется ли выбранный способ погашения
        /// </summary>
        [RNoValidateProperty]
        public bool IsSet
        {
            get
            {
                if (SettignUpRepaymentOnCreditCollection.Count() > 0)
                {
                    return true;
                }

                return false;
            }
            set
            {
                if (value)
                {
                    // Turning the method on adds one new setting per loan quality category from
                    // the standard collection. Each setting is linked to the credit product and
                    // tagged with this repayment method. Example: three categories give three new
                    // settings, and the rebuilt list then has three entries.
                    foreach (var item in RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.LoanQualityCategory))
                    {
                        RSettignUpRepaymentOnCredit objSettignUpRepaymentOnCredit = new RSettignUpRepaymentOnCredit(CreditBankProduct, true);
                        objSettignUpRepaymentOnCredit.LoanQualityCategory = item;
                        objSettignUpRepaymentOnCredit.RepaymentType = RepaymentType;

                        CreditBankProduct.SettignUpRepaymentOnCreditCollection.Add(objSettignUpRepaymentOnCredit);
                    }
                }
                else
                {
                    // Turning the method off only sets the Deleted flag on the existing settings.
                    // They stay in the product's collection but drop out of the filter above.
                    foreach (var item in SettignUpRepaymentOnCreditCollection)
                    {
                        item.SettignUpRepaymentOnCredit.Deleted = true;
                    }
                }

                // Clearing the cache forces the next read to rebuild from the product, picking up
                // the added or soft-deleted settings. The three notifications that follow cover
                // the properties derived from that list.
                SettignUpRepaymentOnCreditCollection = null;

                NotifyPropertyChanged(() => IsSet);

                NotifyPropertyChanged(() => IsEarlyRepaymentAllowed);

                NotifyPropertyChanged(() => OrderNumber);
            }
        }

        /// <summary>
        /// Порядок погашения
        /// </summary>
        [RValidateProperty]
        public decimal? OrderNumber
        {
            get
            {
                // With no settings there is no order, so the value reads as null.
                if (SettignUpRepaymentOnCreditCollection.Count() == 0)
                {
                    return null;
                }

                // Only the first setting is read, since the setter writes the same value into
                // every setting of this method.
                return SettignUpRepaymentOnCreditCollection[0].SettignUpRepaymentOnCredit.OrderNumber;
            }
            set
            {
                foreach (var item in SettignUpRepaymentOnCreditCollection)
                {
                    item.SettignUpRepaymentOnCredit.OrderNumber = value;
                }

                NotifyPropertyChanged(() => OrderNumber);
            }
        }

        /// <summary>
        /// Признак досрочного погашения
        /// </summary>
        [RNoValidateProperty]
        public bool IsEarlyRepaymentAllowed
        {
            get
            {
                if (SettignUpRepaymentOnCreditCollection.Count() == 0)
                {
                    // With no settings, early repayment reads as not allowed.
                    return false;
                }

                return SettignUpRepaymentOnCreditCollection[0].SettignUpRepaymentOnCredit.IsEarlyRepaymentAllowed;
            }
            set
            {
                // Writes the flag to every setting so all categories of this method agree with the
                // value read from the first one.
                foreach (var item in SettignUpRepaymentOnCreditCollection)
                {
                    item.SettignUpRepaymentOnCredit.IsEarlyRepaymentAllowed = value;
                }

                NotifyPropertyChanged(() => IsEarlyRepaymentAllowed);
            }
        }
        #endregion

        #region OVERRIDED METHODS
        /// <summary>
        /// Метод валидации
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            IErrorCollection errors = base.VirtValidateBeforeSaving(provider);

            // Adds, on top of the base errors, the validation errors of each wrapped setting that
            // is not flagged deleted on its wrapper and whose setting needs saving.
            foreach (var item in SettignUpRepaymentOnCreditCollection)
            {
                if (item.Deleted == false
                    && item.SettignUpRepaymentOnCredit.NeedToSave)
                {
                    errors.AddRange(item.Validate(provider));
                }
            }

            return errors;
        }

        /// <summary>
        /// Метод проверки значений
        /// </summary>
        /// <param name="propName"></param>
        /// <param name="propValue"></param>
        /// <returns></returns>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection errors = base.VirtCheckValue(propName, propValue);

            // The property name is matched ignoring case. The check reads the current OrderNumber
            // rather than propValue, and an order is required only while the method is in use.
            if (string.Compare(propName, "OrderNumber", true) == 0)
            {
                if (OrderNumber == null
                    && this.IsSet)
                {
                    errors.Add(new RError("TEXT", "Не выбран порядок погашения"));
                }
            }

            return errors;
        }

        #endregion
    }
}
