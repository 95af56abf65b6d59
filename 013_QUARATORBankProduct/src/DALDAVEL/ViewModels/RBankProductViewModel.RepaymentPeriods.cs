/*
 * Supplies a credit bank product view model with the lookup lists, account choices and selections
 * used to edit repayment periods and the debt interest account. Most lists are built on first read
 * and then cached in backing fields. Their sources are enum values, loaded choice collections,
 * CreditProductPart or the product account list, so later changes to those sources do not rebuild
 * the cached lists. Several members subscribe to PropertyChanged or CollectionChanged of product
 * accounts and repayment periods. The setters of RegisteredProductAccountTypes and
 * SelectedDebtInterestAccount detach handlers from old items before attaching them to new ones.
 * The selection properties write straight through to CreditProductPart or to the
 * IsAccountForFixingLoanDebtInterest flag of product accounts, and their getters read that state
 * back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections;

using QUARATOR.Core;
using QUARATOR.Utility;
using QUARATOR.Collection;
using QUARATOR.TypeManager.Security;
using QUARATOR.AccountPlan;
using QUARATOR.BankProduct.Product;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.PluginContract.Common;
using QUARATOR.TypeManager.Cache;
using QUARATOR.Money;
using QUARATOR.Controls;
using QUARATOR.Common;
using QUARATOR.Reference;
using QUARATOR.TypeManager.Common;
using QUARATOR.Core.Error;
using QUARATOR.Financial;
using QUARATOR.Security.Server;
using QUARATOR.Directory.Generic.Organization;
using QUARATOR.DataExport;
using QUARATOR.AccountPlan.Generic;
using QUARATOR.TechnoMessage;
using QUARATOR.Business;
using QUARATOR.Archive;

namespace QUARATOR.BankProduct.DALDAVEL.ViewModels
{
    using QUARATOR.ViewModel.Core;
    using QUARATOR.ViewModel.Collection;
    using QUARATOR.Common.Search;

    /// <summary>Модель представления кредитного продукта.</summary>
    /// <id>id202</id>
    public partial class RBankProductViewModel : RBaseEditablePhaseViewModel
    {
        #region Output properties
        /// <summary>Список типов порядка применения полей списания долга.</summary>
        /// <id>id18758</id>
        /// <path>ViewModels/ProductViewModel.cs</path>
        /// <html>ProductViewModel_id18758.html</html>
        public IDictionary<RAdvancedRepaymentOrderTypes, string> AdvancedRepaymentOrderTypeList
        {
            get
            {
                // The dictionary is built once from the RAdvancedRepaymentOrderTypes values and
                // cached, so every later read returns the same instance, and any change a caller
                // makes to it stays visible on the next read.
                if (objAdvancedRepaymentOrderTypeList == null)
                {
                    objAdvancedRepaymentOrderTypeList = EnumUtility.GetDictionary<RAdvancedRepaymentOrderTypes>();
                    // None is removed so it cannot be chosen in the list. The same pattern
                    // is used for the other enum lists below.
                    objAdvancedRepaymentOrderTypeList.Remove(RAdvancedRepaymentOrderTypes.None);
                }

                return objAdvancedRepaymentOrderTypeList;
            }
        }

        /// <summary>Возвращает true, в случае подходящего счета для раскраски комбобокса.</summary>
        /// <id>id25450</id>
        /// <path>BLC/ViewModels/RBLCViewModel.cs</path>
        /// <html>RBLCViewModel_id25450.html</html>
        private bool IsGoodAccountToColoring(RProductAccountVM
            p_objProductAccountVM)
        {
            // An account qualifies only when the view model, its selected currency and its
            // selected account type are all present, so a missing currency alone excludes it;
            // RegisteredProductAccountTypes uses this test to choose which accounts it lists.
            if (p_objProductAccountVM != null &&
                p_objProductAccountVM.SelectedCurrency != null && p_objProductAccountVM.SelectedAccountType != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>Тип счета.</summary>
        /// <id>id24821</id>
        /// <path>RWS/ViewModels/RBankProductViewModel.cs</path>
        /// <html>RBankProductViewModel_id24821.html</html>
        public List<RProductAccountShortVM> RegisteredProductAccountTypes
        {
            get
            {
                // Built once: each qualifying account is projected to a short entry carrying its
                // account type, currency and source view model, and the entries are sorted by
                // account type name, e.g. types named B and A come out as A, B.
                if (objRegisteredProductAccountTypes == null)
                {
                    objRegisteredProductAccountTypes = ProductAccountVMList.Where(entry => IsGoodAccountToColoring(entry)).
                        Select(entry => new RProductAccountShortVM(entry.ProductAccount.AccountType,
                            entry.SelectedCurrency, entry)).OrderBy(entry => entry.AccountType.Name).ToList();

                    //обработчик изменения свойств для IsAccountForFixingLoanDebtInterest
                    foreach (RProductAccountShortVM objProductAccountShortVM in objRegisteredProductAccountTypes)
                    {
                        // Each listed account view model is hooked so its property changes reach
                        // RegisteredProductAccountVM_PropertyChanged; the setter below removes
                        // these same subscriptions when the list is replaced.
                        objProductAccountShortVM.ProductAccountVM.PropertyChanged +=
                            new System.ComponentModel.PropertyChangedEventHandler(
                                RegisteredProductAccountVM_PropertyChanged);
                    }

                    // The empty entry is inserted after sorting so it always sits at index 0, e.g.
                    // the order becomes Empty, A, B. It has no product account view model, so it
                    // gets no handler, and SelectedDebtInterestAccount looks it up by
                    // RAccountType.Empty as its fallback choice.
                    objRegisteredProductAccountTypes.Insert(0, new RProductAccountShortVM(RAccountType.Empty, null, null));
                }

                return objRegisteredProductAccountTypes;
            }
            private set
            {
                // Handlers are removed from the old list first so accounts that leave the list
                // stop notifying this view model; entries with a null view model, such as the
                // empty entry, are skipped.
                if (objRegisteredProductAccountTypes != null)
                {
                    foreach (RProductAccountShortVM objProductAccountShortVM in objRegisteredProductAccountTypes)
                    {
                        if (objProductAccountShortVM.ProductAccountVM != null)
                            objProductAccountShortVM.ProductAccountVM.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(RegisteredProductAccountVM_PropertyChanged);
                    }
                }
                objRegisteredProductAccountTypes = value;
                // The new list is wired the same way; assigning null leaves no subscriptions and
                // makes the next getter read rebuild the list from ProductAccountVMList.
                if (objRegisteredProductAccountTypes != null)
                {
                    foreach (RProductAccountShortVM objProductAccountShortVM in objRegisteredProductAccountTypes)
                    {
                        if (objProductAccountShortVM.ProductAccountVM != null)
                            objProductAccountShortVM.ProductAccountVM.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(RegisteredProductAccountVM_PropertyChanged);
                    }
                }
                this.RaisePropertyChanged(() => this.RegisteredProductAccountTypes);
            }
        }

        /// <summary>Список типов событий для начала периода пересчета фиксированных годовых ставок по кредиту.
        /// <id>id19678</id>
        /// <path>ViewModels/ProductViewModel.cs</path>
        /// <html>ProductViewModel_id19678.html</html>
        public List<IStandardCollectionItem> LoanFixPeriodStartMethodEventList
        {
            get
            {
                // The filtered list is sorted by item Name and cached, so the parsing below runs
                // only on the first read.
                if (objLoanFixPeriodStartMethodEventList == null)
                {
                    // Each item's ShortName is parsed as an integer flag value of
                    // RPeriodStartingEventType. Only items with the LoanFixing bit set are kept.
                    // int.Parse throws if a ShortName is not numeric.
                    objLoanFixPeriodStartMethodEventList = RBankProductCollectionPull.StartPeriodMethodList.
                        Where(entry => ((RPeriodStartingEventType)int.Parse(entry.ShortName)).BitGet(RPeriodStartingEventType.LoanFixing)).OrderBy(entry => entry.Name).ToList();
                }

                return objLoanFixPeriodStartMethodEventList;
            }
        }

        /// <summary>Тип начала действия счета.</summary>
        /// <id>id18750</id>
        /// <path>ViewModels/ProductViewModel.cs</path>
        /// <html>ProductViewModel_id18750.html</html>
        public IDictionary<RAccrualAccountInterestPeriodStartType, string> PeriodStartTypeList
        {
            get
            {
                if (objPeriodStartTypeList == null)
                {
                    objPeriodStartTypeList = EnumUtility.GetDictionary<RAccrualAccountInterestPeriodStartType>();
                    objPeriodStartTypeList.Remove(RAccrualAccountInterestPeriodStartType.None);
                }
                return objPeriodStartTypeList;
            }
        }

        /// <summary>Тип начала отсчета периодов срока действия счета.</summary>
        /// <id>id18749</id>
        /// <path>ViewModels/ProductViewModel.cs</path>
        /// <html>ProductViewModel_id18749.html</html>
        public IDictionary<RAccrualStartTypes, string> PeriodCountStartTypeList
        {
            get
            {
                if (objPeriodCountStartTypeList == null)
                {
                    objPeriodCountStartTypeList = EnumUtility.GetDictionary<RAccrualStartTypes>();
                    objPeriodCountStartTypeList.Remove(RAccrualStartTypes.None);
                }
                return objPeriodCountStartTypeList;
            }
        }

        /// <summary>Возвращает Имя заголовка поля Отсрочка/Запрет взятия.</summary>
        /// <id>id18924</id>
        /// <path>ViewModels/ProductViewModel.cs</path>
        /// <html>ProductViewModel_id18924.html</html>
        public string RepaymentPeriodProhibitionName
        {
            get
            {
                // The caption follows IsProhibitionPeriodInCount: true selects the
                // prohibition-period caption, while false selects the deferral-count caption,
                // which is also used when no credit product part is loaded.
                var str = "Число периодов отсрочки погашения:";
                if (IsProhibitionPeriodInCount == true)
                {
                    str = "Период запрета погашения:";
                }

                return str;
            }
        }

        /// <summary>Запрет считать в числе периодов.</summary>
        /// <id>id18748</id>
        /// <path>ViewModels/ProductViewModel.cs</path>
        /// <html>ProductViewModel_id18748.html</html>
        public bool IsProhibitionPeriodInCount
        {
            get
            {
                // Without a credit product part the result is false. With one, the result is false
                // only when a repayment schedule type is set and either its ID is 1 or the product
                // is an overdraft. For example, schedule ID 2 with IsOverdraft false gives true. A
                // null schedule type gives true even for an overdraft, because IsOverdraft is only
                // tested inside the schedule check.
                if (CreditProductPart != null)
                {
                    if (CreditProductPart.ScheduleTypeOfLoanRepayment != null)
                    {
                        if (CreditProductPart.ScheduleTypeOfLoanRepayment.ID == 1 || CreditProductPart.IsOverdraft == true)
                        {
                            return false;
                        }
                    }
                    return true;
                }
                return false;
            }
        }

        /// <summary>Тип начала отсчета срока действия графика погашения.
        /// <id>id18747</id>
        /// <path>ViewModels/ProductViewModel.cs</path>
        /// <html>ProductViewModel_id18747.html</html>
        public IDictionary<RRepayStartTypes, string> LoanRepayPeriodStartTypeList
        {
            get
            {
                if (objLoanRepayPeriodStartTypeList == null)
                {
                    objLoanRepayPeriodStartTypeList = EnumUtility.GetDictionary<RRepayStartTypes>();
                    objLoanRepayPeriodStartTypeList.Remove(RRepayStartTypes.None);
                }
                return objLoanRepayPeriodStartTypeList;
            }
        }

        /// <summary>
        /// Использовать вариант порогового значения.
        /// <id>id18880</id>
        /// <path>ViewModels/ProductViewModel.cs</path>
        /// <html>ProductViewModel_id18880.html</html>
        /// </summary>
        public IDictionary<RUsingTypesThresholdSumRepayPeriod, string> UsingThresholdSumRepayPeriodList
        {
            get
            {
                // Unlike the neighbouring enum lists, no value is removed after building, so every
                // RUsingTypesThresholdSumRepayPeriod value is offered.
                if (objUsingThresholdSumRepayPeriodList == null)
                {
                    objUsingThresholdSumRepayPeriodList = EnumUtility.GetDictionary<RUsingTypesThresholdSumRepayPeriod>();
                }
                return objUsingThresholdSumRepayPeriodList;
            }
        }

        /// <summary>Выбранный период расчета и погашения кредита
        /// <id>id991</id>
        /// <path>RWS/ViewModels/RPeriodOfRepaymentCreditsViewModel.cs</path>
        /// <html>RPeriodOfRepaymentCreditsViewModel_id991.html</html>
        /// </summary>
        public RPeriodOfRepaymentCredits SelectedPeriodOfRepaymentCredit
        {
            get
            {
                return objSelectedPeriodOfRepaymentCredit;
            }
            set
            {
                // The value is only stored and announced; nothing here checks that it belongs to
                // PeriodOfRepaymentCreditsList.
                objSelectedPeriodOfRepaymentCredit = value;
                RaisePropertyChanged(() => this.SelectedPeriodOfRepaymentCredit);
            }
        }

        /// <summary>Период расчета и погашения кредита.</summary>
        /// <id>id1036</id>
        /// <path>BLC/ViewModels/RBLCViewModel.cs</path>
        /// <html>RBLCViewModel_id1036.html</html>
        public ObservableCollection<RPeriodOfRepaymentCredits> PeriodOfRepaymentCreditsList
        {
            get
            {
                // The list stays null until both CreditProductPart and the product currency exist,
                // and each read before that tries the build again. Once built, it holds only
                // non-deleted periods sorted by DebtAmount, e.g. amounts 500 and 100 give the
                // order 100, 500.
                if (objPeriodOfRepaymentCreditsList == null && CreditProductPart != null && Product.Currency != null)
                {
                    // A new collection is created from a snapshot, so later changes to
                    // CreditProductPart.PeriodOfRepaymentCreditList reach it only through the
                    // CollectionChanged handler attached below.
                    objPeriodOfRepaymentCreditsList =
                        new ObservableCollection<RPeriodOfRepaymentCredits>(CreditProductPart.PeriodOfRepaymentCreditList.Where(entry => !entry.Deleted)
                        .OrderBy(entry => entry.DebtAmount).ToList());

                    CreditProductPart.PeriodOfRepaymentCreditList.CollectionChanged += new NotifyCollectionChangedEventHandler(PeriodOfRepaymentCreditList_CollectionChanged);

                    // Every period in the source list gets the property handler, including deleted
                    // ones, even though deleted periods were left out of the displayed collection.
                    foreach (RPeriodOfRepaymentCredits lPeriodOfRepaymentCredits in CreditProductPart.PeriodOfRepaymentCreditList)
                    {
                        lPeriodOfRepaymentCredits.PropertyChanged +=
                            new System.ComponentModel.PropertyChangedEventHandler(
                            PeriodOfRepaymentCreditListItem_CollectionChanged);
                    }
                }

                return objPeriodOfRepaymentCreditsList;
            }
        }

        /// <summary>Список разделов и элементов верхнего меню Настройки редактирования графика погашения кредита.</summary>
        /// <id>id27885</id>
        /// <path>RWS/ViewModels/RBankProductViewModel.cs</path>
        /// <html>RBankProductViewModel_id27885.html</html>
        public ObservableCollection<object> PeriodOfRepaymentCreditsToolbarItems
        {
            get
            {
                if (objPeriodOfRepaymentCreditsToolbarItems == null)
                {
                    // The two menu items capture AddDebtRepaymentPeriodCommand and
                    // DelDebtRepaymentPeriodCommand as they are at the first read; assigning
                    // different commands later does not update these cached items.
                    objPeriodOfRepaymentCreditsToolbarItems =
                        new ObservableCollection<object>() {
                            new RViewModelMenuItem
                            {
                                Icon = Images.Plus32X32BitmapImage,
                                Header = "Добавить",
                                ToolTip = "Добавить",
                                ItemCommand = AddDebtRepaymentPeriodCommand
                            },
                            new RViewModelMenuItem
                            {
                                Icon = Images.Delete32X32BitmapImage,
                                Header = "Удалить",
                                ToolTip = "Удалить",
                                ItemCommand = DelDebtRepaymentPeriodCommand
                            }
                    };
                }

                return objPeriodOfRepaymentCreditsToolbarItems;
            }
        }

        /// <summary>Доступный список правил выбора значений для определения платежей.</summary>
        /// <id>id17557</id>
        /// <path>ViewModels/ProductViewModel.cs</path>
        /// <html>ProductViewModel_id17557.html</html>
        public List<RNamedListOfChoice> AvailableNamedListOfValuesForCompulsoryPaymentList
        {
            get
            {
                if (objAvailableNamedListOfValuesForCompulsoryPaymentList == null)
                {
                    // The loaded choices are combined with one placeholder entry named "<Не
                    // задано>", marked both New and Deleted. The whole list is then sorted by
                    // Name, so the placeholder's position follows the alphabetical order of names
                    // rather than being fixed at the top.
                    RNamedListOfChoiceCollection obtCollection = new RNamedListOfChoiceCollection(1m);
                    obtCollection.Load();

                    objAvailableNamedListOfValuesForCompulsoryPaymentList = obtCollection.ToList();
                    RNamedListOfChoice objNamedListOfChoice = new RNamedListOfChoice();
                    objNamedListOfChoice.New = true;
                    objNamedListOfChoice.Deleted = true;
                    objNamedListOfChoice.Name = "<Не задано>";

                    objAvailableNamedListOfValuesForCompulsoryPaymentList.Add(objNamedListOfChoice);

                    objAvailableNamedListOfValuesForCompulsoryPaymentList = objAvailableNamedListOfValuesForCompulsoryPaymentList.OrderBy(entry => entry.Name).ToList();
                }

                return objAvailableNamedListOfValuesForCompulsoryPaymentList;
            }
        }

        public RNamedListOfChoice SelectedCompulsoryPaymentChoiceTree
        {
            get
            {
                // When the credit part holds no tree, the getter returns the first list entry
                // whose ID is 0, so the UI shows a "not set" choice instead of an empty selection;
                // with no credit part loaded it returns null.
                if (CreditProductPart != null)
                {
                    if (CreditProductPart.CompulsoryPaymentChoiceTree == null)
                    {
                        var list = AvailableNamedListOfValuesForCompulsoryPaymentList.Where(entry => entry.ID == 0).ToList();
                        if (list.Count() > 0)
                        {
                            return list[0];
                        }
                        return null;
                    }
                    return CreditProductPart.CompulsoryPaymentChoiceTree;
                }
                return null;
            }
            set
            {
                // An entry with ID 0 is stored as null, mirroring the getter, so choosing the "not
                // set" entry clears the tree on the credit part.
                if (value.ID == 0)
                {
                    CreditProductPart.CompulsoryPaymentChoiceTree = null;
                }
                else
                {
                    CreditProductPart.CompulsoryPaymentChoiceTree = value;
                }

                this.RaisePropertyChanged(() => this.SelectedCompulsoryPaymentChoiceTree);
            }
        }

        /// <summary>Доступный список правил выбора модели схемы отсрочки.</summary>
        /// <id>id17558</id>
        /// <path>ViewModels/ProductViewModel.cs</path>
        /// <html>ProductViewModel_id17558.html</html>
        public List<RNamedListOfChoice> AvailableGracePeriodSchemaChoiceList
        {
            get
            {
                if (objAvailableGracePeriodSchemaChoiceList == null)
                {
                    // Built the same way as the compulsory payment list but loaded with 2m; the
                    // placeholder entry is added and the list is sorted by Name in the same way.
                    RNamedListOfChoiceCollection obtCollection = new RNamedListOfChoiceCollection(2m);
                    obtCollection.Load();

                    objAvailableGracePeriodSchemaChoiceList = obtCollection.ToList();
                    RNamedListOfChoice objNamedListOfChoice = new RNamedListOfChoice();
                    objNamedListOfChoice.New = true;
                    objNamedListOfChoice.Deleted = true;
                    objNamedListOfChoice.Name = "<Не задано>";

                    objAvailableGracePeriodSchemaChoiceList.Add(objNamedListOfChoice);

                    objAvailableGracePeriodSchemaChoiceList = objAvailableGracePeriodSchemaChoiceList.OrderBy(entry => entry.Name).ToList();
                }

                return objAvailableGracePeriodSchemaChoiceList;
            }
        }

        public RNamedListOfChoice SelectedGracePeriodSchemaChoiceTree
        {
            get
            {
                // Reads and writes mirror SelectedCompulsoryPaymentChoiceTree, but for
                // GracePeriodSchemaChoiceTree: a null tree is shown as the ID 0 entry, and
                // choosing an ID 0 entry stores null.
                if (CreditProductPart != null)
                {
                    if (CreditProductPart.GracePeriodSchemaChoiceTree == null)
                    {
                        var list = AvailableGracePeriodSchemaChoiceList.Where(entry => entry.ID == 0).ToList();
                        if (list.Count() > 0)
                        {
                            return list[0];
                        }
                        return null;
                    }
                    return CreditProductPart.GracePeriodSchemaChoiceTree;
                }
                return null;
            }
            set
            {
                if (value.ID == 0)
                {
                    CreditProductPart.GracePeriodSchemaChoiceTree = null;
                }
                else
                {
                    CreditProductPart.GracePeriodSchemaChoiceTree = value;
                }

                this.RaisePropertyChanged(() => this.SelectedGracePeriodSchemaChoiceTree);
            }
        }

        /// <summary>Список типов единиц измерения продолжительности договора на кредитном продукте + Срок договора.</summary>
        public List<IStandardCollectionItem> DurationUnitTypeEndOfAgreeList
        {
            get
            {
                if (objDurationUnitTypeEndOfAgreeList == null)
                {
                    // An extra first entry, built from 0 and the text "Срок договора", is placed
                    // before the entries copied from DurationUnitTypeList. The copy is taken only
                    // once, so later changes to that list do not appear here.
                    RStandardCollectionItem objItem = new RStandardCollectionItem(0,
                        string.Empty, "Срок договора", "Срок договора");
                    objDurationUnitTypeEndOfAgreeList = new List<IStandardCollectionItem>();
                    objDurationUnitTypeEndOfAgreeList.AddRange(DurationUnitTypeList);
                    objDurationUnitTypeEndOfAgreeList.Insert(0, objItem);
                }

                return objDurationUnitTypeEndOfAgreeList;
            }
        }

        /// <summary>Счет для отражения начисленных процентов за период (первый экземпляр).</summary>
        /// <id>id24818</id>
        /// <path>RWS/ViewModels/RBankProductViewModel.cs</path>
        /// <html>RBankProductViewModel_id24818.html</html>
        public RProductAccountShortVM SelectedDebtInterestAccount
        {
            get
            {
                // The selection is resolved lazily only while the backing field is null; if no
                // entry matches, the field stays null and the next read searches again.
                if (objSelectedDebtInterestAccount == null)
                {
                    #region Если найден один счет с признаком отражения процентов
                    // The flag on the product accounts decides the selection. Exactly one flagged
                    // account leads to a search for its matching short entry, while zero or
                    // several flagged accounts fall back to the empty entry.
                    var objFindedAccount = ProductAccountVMList.Where(entry => entry.ProductAccount.IsAccountForFixingLoanDebtInterest == true).ToList();
                    if (objFindedAccount.Count() == 1)
                    {
                        // An entry matches on account type and on currency, and two null
                        // currencies count as equal. For example, a flagged account of type T with
                        // no currency matches the entry for T whose Currency is null. The
                        // selection is made only if exactly one entry matches.
                        var objProductAccountShortVM = RegisteredProductAccountTypes.Where(entry => entry.AccountType.Equals(objFindedAccount[0].SelectedAccountType) &&
                            ((entry.Currency != null && entry.Currency.Equals(objFindedAccount[0].SelectedCurrency)) ||
                            (objFindedAccount[0].SelectedCurrency == null && entry.Currency == null))).ToList();

                        // The flagged account's ProductAccount is hooked just below whether or not
                        // a unique matching entry was found.
                        if (objProductAccountShortVM.Count() == 1)
                        {
                            objSelectedDebtInterestAccount = objProductAccountShortVM[0];
                        }

                        //обработчик изменения свойств для IsAccountForFixingLoanDebtInterest
                        objFindedAccount[0].ProductAccount.PropertyChanged +=
                            new System.ComponentModel.PropertyChangedEventHandler(
                                SelectedDebtInterestAccount_PropertyChanged);
                    }
                    #endregion Если найден один счет с признаком отражения процентов
                    else
                    {
                        // The fallback is the empty entry that RegisteredProductAccountTypes
                        // inserts at index 0.
                        var objProductAccountShortVM = RegisteredProductAccountTypes.Where(entry => entry.AccountType.Equals(RAccountType.Empty)).ToList();

                        if (objProductAccountShortVM.Count() == 1)
                        {
                            objSelectedDebtInterestAccount = objProductAccountShortVM[0];
                        }
                    }
                }
                return objSelectedDebtInterestAccount;
            }
            set
            {
                #region Отключаем обработчик изменения свойства IsAccountForFixingLoanDebtInterest для старого счета
                // The empty entry has no product account behind it, so only a real previous
                // selection is unflagged and unhooked.
                if (objSelectedDebtInterestAccount != null && !objSelectedDebtInterestAccount.AccountType.Equals(RAccountType.Empty))
                {
                    // The old account is found by type and currency using the same rule as the
                    // getter, where null equals null; only the first match is changed.
                    var objFindedAccount = ProductAccountVMList.Where(entry => entry.SelectedAccountType != null &&
                        entry.SelectedAccountType.Equals(objSelectedDebtInterestAccount.AccountType) &&
                        ((entry.SelectedCurrency == null && objSelectedDebtInterestAccount.Currency == null) ||
                        (entry.SelectedCurrency != null && entry.SelectedCurrency.Equals(objSelectedDebtInterestAccount.Currency)))).ToList();

                    if (objFindedAccount.Count() > 0)
                    {
                        // The flag is cleared while SelectedDebtInterestAccount_PropertyChanged is
                        // still attached, so that handler sees this change before it is detached.
                        objFindedAccount[0].ProductAccount.IsAccountForFixingLoanDebtInterest = false;

                        //отключаем обработчик изменения свойств для IsAccountForFixingLoanDebtInterest
                        objFindedAccount[0].ProductAccount.PropertyChanged -=
                            new System.ComponentModel.PropertyChangedEventHandler(
                            SelectedDebtInterestAccount_PropertyChanged);
                    }
                }
                #endregion Отключаем обработчик изменения свойства IsAccountForFixingLoanDebtInterest для старого счета

                objSelectedDebtInterestAccount = value;

                #region Включаем обработчик изменения свойства IsAccountForFixingLoanDebtInterest для нового счета
                // With a null value, no account is flagged or hooked here.
                if (objSelectedDebtInterestAccount != null)
                {
                    var objFindedAccount = ProductAccountVMList.Where(entry => entry.SelectedAccountType != null &&
                        entry.SelectedAccountType.Equals(objSelectedDebtInterestAccount.AccountType) &&
                        ((entry.SelectedCurrency == null && objSelectedDebtInterestAccount.Currency == null) ||
                        (entry.SelectedCurrency != null && entry.SelectedCurrency.Equals(objSelectedDebtInterestAccount.Currency)))).ToList();

                    if (objFindedAccount.Count() > 0)
                    {
                        // The new account is flagged before its handler is attached, so
                        // SelectedDebtInterestAccount_PropertyChanged does not receive this
                        // change.
                        objFindedAccount[0].ProductAccount.IsAccountForFixingLoanDebtInterest = true;

                        //включаем обработчик изменения свойств для IsAccountForFixingLoanDebtInterest
                        objFindedAccount[0].ProductAccount.PropertyChanged +=
                            new System.ComponentModel.PropertyChangedEventHandler(
                                SelectedDebtInterestAccount_PropertyChanged);
                    }
                }
                #endregion Включаем обработчик изменения свойства IsAccountForFixingLoanDebtInterest для нового счета

                this.RaisePropertyChanged(() => this.SelectedDebtInterestAccount);
            }
        }
        #endregion Output properties
    }
}
