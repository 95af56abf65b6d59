/*
 * Presents one credit repayment setting for editing: the first and second account, the way the
 * outstanding sum is calculated, and the tariff choices. The two account properties are computed
 * from the setting's debt account type, interest account type and currency, and wrapped in
 * RProductAccountShortVM items. Writing them copies the chosen type back into the setting. A
 * handler on the setting's change event maps its property names onto these view-model properties,
 * so bindings and validation refresh when the setting changes. Validation requires account one
 * always and account two only for some ways of calculating the outstanding sum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.AccountPlan;
using QUARATOR.AccountPlan.Client;
using QUARATOR.BankProduct.Product;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Interfaces;
using QUARATOR.Money;
using QUARATOR.View.Core;
using QUARATOR.XamlControls.Rows;

namespace QUARATOR.BankProduct.DALDAVEL.ViewModels
{
    /// <summary>
    /// Визуальное представление настроек по погашению кредита
    /// </summary>
    public class RSettignUpRepaymentOnCreditVM : RBaseObject
    {
        #region FIELD
        private RSettignUpRepaymentOnCredit objSettignUpRepaymentOnCredit;
        private IDictionary<ROutstandingSumCalcTypes, string> objOutstandingSumCalcTypeList;
        /// <summary>
        /// Список доступных тарифов
        /// </summary>
        private List<IStandardCollectionItem> objAvailableTariffList;
        #endregion

        #region CONSTRUCTORS

        internal RSettignUpRepaymentOnCreditVM(RSettignUpRepaymentOnCredit p_objSettignUpRepaymentOnCredit)
        {
            // The setting is assigned through its setter so the change handler is attached.
            SettignUpRepaymentOnCredit = p_objSettignUpRepaymentOnCredit;
        }

        #endregion

        #region PROPERTIES
        /// <summary>
        /// Текущие настройки по погашению кредита
        /// </summary>
        [RNoValidateProperty]
        public RSettignUpRepaymentOnCredit SettignUpRepaymentOnCredit
        {
            get
            {
                return objSettignUpRepaymentOnCredit;
            }
            private set
            {
                //отписываемся от события об изменении объекта
                if (objSettignUpRepaymentOnCredit != null)
                {
                    // Detaching from the previous setting first keeps the handler from being
                    // attached twice. It also stops the old setting from calling back into this
                    // view model.
                    objSettignUpRepaymentOnCredit.PropertyChanged -= SettignUpRepaymentOnCredit_PropertyChanged;
                }

                objSettignUpRepaymentOnCredit = value;

                //подписываемся на событие об изменении объекта
                if (objSettignUpRepaymentOnCredit != null)
                {
                    objSettignUpRepaymentOnCredit.PropertyChanged += SettignUpRepaymentOnCredit_PropertyChanged;
                }


                NotifyPropertyChanged(() => SettignUpRepaymentOnCredit);
            }
        }

        private void SettignUpRepaymentOnCredit_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Model names are matched as literal strings. The interest account type backs account
            // two and the debt account type backs account one. A change of calculation type
            // refreshes both, since account two's validation depends on it.
            if (e.PropertyName == "InterestAccountType")
            {
                NotifyPropertyChanged(() => AccountTwoType);
                return;
            }

            if (e.PropertyName == "DebtAccountType")
            {
                NotifyPropertyChanged(() => AccountOneType);
                return;
            }

            if (e.PropertyName == "OutstandingSumCalcType")
            {
                NotifyPropertyChanged(() => AccountOneType);
                NotifyPropertyChanged(() => AccountTwoType);
            }
        }

        /// <summary>
        /// Счет 1
        /// </summary>
        [RValidateProperty]
        public RProductAccountShortVM AccountOneType
        {
            get
            {
                // A missing debt account type is returned as the empty account type, so this
                // getter never returns null. Each read builds a new instance, so matching it
                // against list items has to go through RProductAccountShortVM.Equals, which
                // compares account type and currency.
                if (SettignUpRepaymentOnCredit.DebtAccountType == null)
                {
                    return new RProductAccountShortVM(RAccountType.Empty, null, null);
                }

                return new RProductAccountShortVM(SettignUpRepaymentOnCredit.DebtAccountType,
                                                    SettignUpRepaymentOnCredit.Currency,
                                                    null);
            }
            set
            {
                // Null, or the empty choice with account type ID 0, clears both the debt account
                // type and the currency. Otherwise both are copied from the chosen item, so the
                // setting's currency follows account one.
                if (value == null
                    || value.AccountType.ID == 0)
                {
                    SettignUpRepaymentOnCredit.DebtAccountType = null;
                    SettignUpRepaymentOnCredit.Currency = null;
                }
                else
                {
                    SettignUpRepaymentOnCredit.DebtAccountType = value.AccountType;

                    SettignUpRepaymentOnCredit.Currency = value.Currency;
                }

                NotifyPropertyChanged(() => AccountOneType);
            }
        }

        /// <summary>
        ///  Список способов погашения кредита
        /// </summary>
        public IDictionary<ROutstandingSumCalcTypes, string> OutstandingSumCalcTypeList
        {
            get
            {
                // The dictionary is built once per instance from the enum and then cached.
                if (objOutstandingSumCalcTypeList == null)
                {
                    objOutstandingSumCalcTypeList = EnumUtility.GetDictionary<ROutstandingSumCalcTypes>();
                }
                return objOutstandingSumCalcTypeList;
            }
        }

        /// <summary>
        /// Счет 2
        /// </summary>
        [RValidateProperty]
        public RProductAccountShortVM AccountTwoType
        {
            get
            {
                // Works like account one, but shares the setting's currency, which only the
                // account one setter writes.
                if (SettignUpRepaymentOnCredit.InterestAccountType == null)
                {
                    return new RProductAccountShortVM(RAccountType.Empty, null, null);
                }

                return new RProductAccountShortVM(SettignUpRepaymentOnCredit.InterestAccountType,
                                                    SettignUpRepaymentOnCredit.Currency,
                                                    null);
            }
            set
            {
                // Only the interest account type is changed here; the currency keeps the value set
                // through account one.
                if (value == null
                    || value.AccountType.ID == 0)
                {
                    SettignUpRepaymentOnCredit.InterestAccountType = null;
                }
                else
                {
                    SettignUpRepaymentOnCredit.InterestAccountType = value.AccountType;
                }

                NotifyPropertyChanged(() => AccountTwoType);
            }
        }

        /// <summary>
        /// Список доступных тарифов
        /// </summary>
        public List<IStandardCollectionItem> AvailableTariffList
        {
            get
            {
                if (objAvailableTariffList == null)
                {
                    // Combines standard tariffs with ID above 1 and user tariffs with ID above 10,
                    // then sorts them by name. The result is cached, so later changes to either
                    // source are not seen by this instance.
                    objAvailableTariffList = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.Tariff)
                                                                    .Where(entry => entry.ID > 1)
                                                                    .ToList();
                    objAvailableTariffList.AddRange(RUserCollectionPull.GetUserCollection(RUserCollectionTypes.Tariff).Where(entry => entry.ID > 10));

                    objAvailableTariffList = objAvailableTariffList.OrderBy(entry => entry.Name)
                                                                    .ToList();
                }

                return objAvailableTariffList;
            }

        }

        #endregion

        #region OVERRIDED METHODS
        /// <summary>
        /// Метод проверки значений
        /// </summary>
        /// <param name="propName"></param>
        /// <param name="propValue"></param>
        /// <returns></returns>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection errors = base.VirtCheckValue(propName, propValue);

            // Property names are compared ignoring case. Account one must always be a non-empty
            // selection.
            if (string.Compare(propName, "AccountOneType", true) == 0)
            {
                RProductAccountShortVM shortEntry = propValue as RProductAccountShortVM;

                if (shortEntry == null
                    || shortEntry.AccountType.Equals(RAccountType.Empty))
                {
                    errors.Add(new RError("TEXT", "Не выбран счет 1"));
                }
            }
            else if (string.Compare(propName, "AccountTwoType", true) == 0)
            {
                RProductAccountShortVM shortEntry = propValue as RProductAccountShortVM;

                if (shortEntry == null
                    || shortEntry.AccountType.Equals(RAccountType.Empty))
                {
                    // An empty account two is an error only when the calculation type is Tariff,
                    // Registration or Both; for any other type it may stay empty.
                    if (SettignUpRepaymentOnCredit.OutstandingSumCalcType == ROutstandingSumCalcTypes.Tariff
                        || SettignUpRepaymentOnCredit.OutstandingSumCalcType == ROutstandingSumCalcTypes.Registration
                        || SettignUpRepaymentOnCredit.OutstandingSumCalcType == ROutstandingSumCalcTypes.Both)
                    {
                        errors.Add(new RError("TEXT", "Не выбран счет 2"));
                    }
                }
            }

            return errors;
        }
        #endregion
    }
}
