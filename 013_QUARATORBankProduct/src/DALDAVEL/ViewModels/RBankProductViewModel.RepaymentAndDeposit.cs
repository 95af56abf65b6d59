/*
 * Exposes the repayment, guarantee and deposit sections of a bank product to the edit view as
 * bindable properties. Most lists are built on first read from the credit part, standard or user
 * collections, or enum dictionaries, and are then cached in backing fields. A list read while its
 * source is still null stays null and is built again on a later read. Nullable amount properties
 * map a stored marker value (0 or -1) to null for the view, and map null back to that marker. The
 * debt-fee account selection keeps a flag on one product account in step with the chosen
 * registered account type, and moves its PropertyChanged subscription with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Linq.Expressions;
using System.Windows.Controls;
using System.Runtime.Remoting;

using QUARATOR.BankProduct.Product;
using QUARATOR.Business;
using QUARATOR.Business.Core;
using QUARATOR.Business.DataAccessService;
using QUARATOR.Business.Financial;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Common.DataAccessService;
using QUARATOR.Common.Product;
using QUARATOR.Controls;
using QUARATOR.Core;
using QUARATOR.Core.BO;
using QUARATOR.Core.Filing;
using QUARATOR.Core.Filing.BO;
using QUARATOR.Core.Images;
using QUARATOR.Core.Metadata;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Core.Metadata.Reflection.Info;
using QUARATOR.Core.Units;
using QUARATOR.Core.ViewModels;
using QUARATOR.Interfaces.Product;
using QUARATOR.Interfaces.Money;
using QUARATOR.Interfaces.Notification;
using QUARATOR.Interfaces.ReferenceProvider;
using QUARATOR.Interfaces.Remoting;
using QUARATOR.Interfaces.TypicalOperation;
using QUARATOR.Interfaces.TypeManager;
using QUARATOR.Money;


using LANVOVO.Core.Images;
using LANVOVO.Core.ViewModels;

using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.Interfaces.ControlModel;
using QUARATOR.ViewModel.Interfaces.ControlModel.Finance.AccountPlan;
namespace QUARATOR.BankProduct.DALDAVEL.ViewModels
{
  // Наследуемся от ViewModel, которая открывает фазу редактирования, а не фазу просмотра.
  public partial class RBankProductViewModel : RBaseEditablePhaseViewModel
  {
    /// <summary>
    /// Выбранный счет для учета комиссии за выдачу валютного кредита. "ДебговыйСчетДляУчетаУслугПоВыдачеВалютныхКредитов"
    /// </summary>
    public RProductAccountShortVM SelectedDebtFeeAccount
    {
      // The choice is resolved only while the backing field is null. Once a choice is found, later
      // reads return it without looking at the accounts again.
      get
      {
        if (objSelectedDebtFeeAccount == null)
        {
          // Сначала проверяем, если ли счет, который выбран как счет для учета комиссии
          // с соответствующим типом, чтобы отобразить его.
          List<RProductAccountVM> objFindedAccount = ProductAccountVMList.Where(entry => entry.ProductAccount.IsAccountForFixingLoanDebtCommission).ToList();
          // Exactly one flagged account is needed to use its type. With no flagged account, or
          // with two or more, the else branch falls back to the default entry.
          if (objFindedAccount.Count() == 1)
          {
            // A registered entry matches when its account type equals the account's type and
            // either both currencies are equal or both are null. For example, an account of type X
            // with a set currency matches only the entry for X with that currency, not the entry
            // for X with no currency.
            var objFindedAccountType = RegisteredProductAccountTypes.Where(entry => entry.AccountType.Equals(objFindedAccount[0].SelectedAccountType) && (entry.Currency != null && entry.Currency.Equals(objFindedAccount[0].SelectedCurrency) || (objFindedAccount[0].SelectedCurrency == null && entry.Currency == null))).ToList();
            // If no entry matches, or several do, the field stays null and the search runs again
            // on the next read. The subscription below is made whether or not a match was found.
            if (objFindedAccountType.Count() == 1)
            {
              objSelectedDebtFeeAccount = objFindedAccountType[0];
            }
            // подписываемся на изменения счета
            objFindedAccount[0].ProductAccount.PropertyChanged += SelectedDebtFeeAccount_PropertyChanged;
          }
          else
          {
            // Нужно найти настройку счета по умолчанию
            var objFindedAccountType = RegisteredProductAccountTypes.Where(entry => entry.AccountType.Equals(RAccountType.Empty)).ToList();
            // The default is the registered entry whose account type is RAccountType.Empty. If
            // there is no such entry, or more than one, the getter returns null.
            if (objFindedAccountType.Count() == 1)
            {
              objSelectedDebtFeeAccount = objFindedAccountType[0];
            }
          }
        }
        return objSelectedDebtFeeAccount;
      }
      // Moves the fee flag from the account that matches the old choice to the account that
      // matches the new one, and moves the PropertyChanged subscription with it. Accounts match on
      // type and currency with the same null rule as the getter.
      set
      {
        // Сначала просматриваем, есть ли в списке объект, который будет сброшен.
        if (objSelectedDebtFeeAccount != null && !objSelectedDebtFeeAccount.AccountType.Equals(RAccountType.Empty))
        {
          // Сначала проверяем, если ли счет, который выбран как счет для учета комиссии
          // с соответствующим типом, чтобы отобразить его.
          List<RProductAccountVM> objFindedAccount = ProductAccountVMList.Where(entry => (entry.SelectedAccountType != null && entry.SelectedAccountType.Equals(objSelectedDebtFeeAccount.AccountType)) && ((entry.SelectedCurrency == null && objSelectedDebtFeeAccount.Currency == null) || (entry.SelectedCurrency != null && entry.SelectedCurrency.Equals(objSelectedDebtFeeAccount.Currency)))).ToList();
          // The old account is cleared only when the old choice was set and was not the Empty
          // default. Only the first matching account is changed, even if several share that type
          // and currency.
          if (objFindedAccount.Count() > 0)
          {
            // Сбрасываем установку счета как для учета комиссии
            objFindedAccount[0].ProductAccount.IsAccountForFixingLoanDebtCommission = false;
            // The handler is detached so that later edits to the old account no longer reach it.
            objFindedAccount[0].ProductAccount.PropertyChanged -= SelectedDebtFeeAccount_PropertyChanged;
          }
        }
        // The field is assigned before the search below because the lambda reads it, so the search
        // matches against the new choice.
        objSelectedDebtFeeAccount = value;
        // Ищем в списке соответствующий объект и устанавливаем его отображение
        if (objSelectedDebtFeeAccount != null)
        {
          // Сначала проверяем, если ли счет, который выбран как счет для учета комиссии
          // с соответствующим типом, чтобы отобразить его.
          List<RProductAccountVM> objFindedAccount = ProductAccountVMList.Where(entry => (entry.SelectedAccountType != null && entry.SelectedAccountType.Equals(objSelectedDebtFeeAccount.AccountType)) && ((entry.SelectedCurrency == null && objSelectedDebtFeeAccount.Currency == null) || (entry.SelectedCurrency != null && entry.SelectedCurrency.Equals(objSelectedDebtFeeAccount.Currency)))).ToList();
          // If no account has the chosen type and currency, the choice is still stored but no
          // account is flagged or subscribed.
          if (objFindedAccount.Count() > 0)
          {
            // Включаем показ объекта
            objFindedAccount[0].ProductAccount.IsAccountForFixingLoanDebtCommission = true;
            // подписываемся на изменения счета
            objFindedAccount[0].ProductAccount.PropertyChanged += SelectedDebtFeeAccount_PropertyChanged;
          }
        }
        // Raised on every assignment, including null and a value equal to the previous one.
        RaisePropertyChanged(() => SelectedDebtFeeAccount);
      }
    }
    #region Условия МОП
    /// <summary>
    /// Панель действий таблицы условий МОП.
    /// </summary>
    public ObservableCollection<Object> ConditionsForMOPToolbarItems
    {
      get
      {
        // Built once. Each command property is read at this point, so the commands must already
        // exist when the toolbar is first bound.
        if (objConditionsForMOPToolbarItems == null)
        {
          objConditionsForMOPToolbarItems = new ObservableCollection<Object>                                     {
                                                                                             new RViewModelMenuItem(){                                                                        Icon = Images.Plus32X32BitmapImage,
                                                                                             Header = "Добавить", 
                                                                                             ToolTip = "Добавить", 
                                                                                             ItemCommand = AddConditionsForMOPCommand},
                                                                                             new RViewModelMenuItem(){ 
                                                                                             Icon = Images.Delete32X32BitmapImage,
                                                                                             Header = "Удалить", 
                                                                                             ToolTip = "Удалить", 
                                                                                             ItemCommand = DelConditionsForMOPCommand}
                                                                                           };
        }
        return objConditionsForMOPToolbarItems;
      }
    }
    public RConditionsForMOP SelectedConditionsForMOP
    {
      get
      {
        return objSelectedConditionsForMOP;
      }
      set
      {
        objSelectedConditionsForMOP = value;
        RaisePropertyChanged(() => SelectedConditionsForMOP);
      }
    }
    public ObservableCollection<RConditionsForMOP> ConditionsForMOPList
    {
      get
      {
        // Until both the credit part and the product currency are set, this returns null and the
        // list is built on a later read.
        if (objConditionsForMOPList == null)
        {
          if (CreditProductPart != null && Product.Currency != null)
          {
            // Выбираем только неудаленные условия и сортируем их по минимальной сумме задолженности
            objConditionsForMOPList = new ObservableCollection<RConditionsForMOP>(CreditProductPart.ConditionsForMOPCollection.Where(entry => !entry.Deleted).OrderBy(entry => entry.MinDebtAmount).ToList());
            // Подписываемся на обработку статусов для отображения панелей
            CreditProductPart.ConditionsForMOPCollection.CollectionChanged += ConditionsForMOPCollection_CollectionChanged;
            // Every condition gets the item handler, including deleted ones, while the displayed
            // list holds only non-deleted ones ordered by MinDebtAmount. The list is a snapshot,
            // so changes to the source reach the view only through these handlers.
            foreach (RConditionsForMOP entry in CreditProductPart.ConditionsForMOPCollection)
            {
              entry.PropertyChanged += ConditionsForMOPCollectionItem_CollectionChanged;
            }
          }
        }
        return objConditionsForMOPList;
      }
    }
    #endregion

    #region Календарь погашения
    #region Тип графика погашения ссудной задолженности

    /// <summary>
    /// Список типов графика погашения основного долга
    /// </summary>
    public List<IStandardCollectionItem> TypeOfRepaymentScheduleInterestList
    {
      get
      {
        if (objTypeOfRepaymentScheduleInterestList == null)
        {
          // Each entry's StringID is parsed as an int and used as method-of-credit flags. An entry
          // is kept only when BitGet finds it within the credit part's MethodOfCredit. A StringID
          // that is not an integer makes int.Parse throw a FormatException.
          if (CreditProductPart != null)
          {
            // Выбираем типы графиков, допустимые для способа кредитования, и сортируем по наименованию
            objTypeOfRepaymentScheduleInterestList = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.CapitalRepaymentSchedule).Where(entry => BitUtility.BitGet<RMethodOfCreditTypes>((RMethodOfCreditTypes)int.Parse(entry.StringID), CreditProductPart.MethodOfCredit)).OrderBy(entry => entry.Name).ToList();
            #region показывать аннуитет в зависимости от признака способа определения величины среднемесячного платежа
            // Entries with IDs 4 and 6 are dropped only for a credit whose loan repayment schedule
            // type is set and is neither 4 nor 6. For example, schedule type 2 gives a list
            // without 4 and 6. Schedule type 4, or no schedule type, keeps both.
            if (CreditProductPart.IsCredit &&  CreditProductPart.ScheduleTypeOfLoanRepayment != null && CreditProductPart.ScheduleTypeOfLoanRepayment.ID != 4 && CreditProductPart.ScheduleTypeOfLoanRepayment.ID != 6)
            {

              // The matches are copied first because removing items from a list while a lazy Where
              // is enumerating it would throw InvalidOperationException.
              var newordinaryloans = objTypeOfRepaymentScheduleInterestList.Where(entry => entry.ID == 4|| entry.ID == 6).ToList();
              foreach (var item in newordinaryloans)
              {
                objTypeOfRepaymentScheduleInterestList.Remove(item);
              }
            }
            #endregion
          }
        }
        return objTypeOfRepaymentScheduleInterestList;
      }
      // Assigning null through this setter makes the next read rebuild the list from the current
      // credit part.
      private set
      {
        objTypeOfRepaymentScheduleInterestList = value;
        RaisePropertyChanged(() => TypeOfRepaymentScheduleInterestList);
      }
    }
    #endregion

    #region Список типов периодичности погашений
    /// <summary>
    /// Список типов периодичности погашений.
    /// </summary>
    public IDictionary<RTimeOfRepaymentDebtTypes, String> TimeOfRepaymentDebtTypeList
    {
      get
      {
        if (objTimeOfRepaymentDebtTypeList == null)
        {
          // The enum's name dictionary is built once and shared by every later read.
          objTimeOfRepaymentDebtTypeList = EnumUtility.GetDictionary<RTimeOfRepaymentDebtTypes>();
        }
        return objTimeOfRepaymentDebtTypeList;
      }
    }
    #endregion

    #region Способ определения даты начала отчетных периодов расчетов с заемщиком по процентам
    public List<IStandardCollectionItem> InterestFixPeriodStartMethodList
    {
      get
      {
        if (objInterestFixPeriodStartMethodList == null)
        {
          // Here the flags come from ShortName, not StringID. Only start methods whose flags
          // include InterestFixing are kept, then they are sorted by name.
          objInterestFixPeriodStartMethodList = RBankProductCollectionPull.StartPeriodMethodList.Where(entry => BitUtility.BitGet<RPeriodStartingEventType>((RPeriodStartingEventType)int.Parse(entry.ShortName), RPeriodStartingEventType.InterestFixing)).OrderBy(entry => entry.Name).ToList();
        }
        return objInterestFixPeriodStartMethodList;
      }
    }
    #endregion
    #endregion

    #region Очередность погашения требований
    public List<RRepaymentTypeVM> RepaymentTypeVMList
    {
      get
      {
        if (objRepaymentTypeVMList == null)
        {
          if (CreditProductPart != null)
          {
            // The credit part and the current IsEditOrNewObject value are handed to each wrapper
            // when it is built. The list is not rebuilt afterwards.
            objRepaymentTypeVMList = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.CreditDebtTypesG6).Select((entry) => { return new RRepaymentTypeVM(entry, CreditProductPart, IsEditOrNewObject); }).ToList();
            // Standard items are appended after the user items. The sort below merges them by ID,
            // and because OrderBy is stable, items with equal IDs keep the user items first.
            objRepaymentTypeVMList.AddRange(RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.DebtTypeParameterRepaymentOrder).Select((entry) => { return new RRepaymentTypeVM(entry, CreditProductPart, IsEditOrNewObject); }).ToList());
            // Сортируем по коду в списке
            objRepaymentTypeVMList = objRepaymentTypeVMList.OrderBy(entry => entry.RepaymentType.ID).ToList();
          }
        }
        return objRepaymentTypeVMList;
      }
    }
    public RRepaymentTypeVM SelectedRepaymentType
    {
      get
      {
        return objSelectedRepaymentType;
      }
      set
      {
        objSelectedRepaymentType = value;
        NotifyPropertyChanged(() => SelectedRepaymentType);
      }
    }
    public ObservableCollection<Object> RepaymentOrderToolbarItems
    {
      get
      {
        if (objRepaymentOrderToolbarItems == null)
        {
          objRepaymentOrderToolbarItems = new ObservableCollection<Object>{ new RViewModelMenuItem()
                                                                              {
                                                                                // The icon is looked up by name in the image factory
                                                                                // when the toolbar is first built.
                                                                                Icon = RImageFactory.GetImage("SettingAll").Image, 
                                                                                Header = "Тиражировать для всех", 
                                                                                ToolTip = "Тиражировать настройку для всех категорий качества ссуды", 
                                                                                ItemCommand = SetForAllRepaymentOrderCommand
                                                                              }
                                                                   };
        }
        return objRepaymentOrderToolbarItems;
      }
    }
    #endregion
    #region Начисление процентов
    public RSettignUpRepaymentOnCreditVM SelectedSettignUpRepaymentOnCredit
    {
      get
      {
        return objSelectedSettignUpRepaymentOnCredit;
      }
      set
      {
        objSelectedSettignUpRepaymentOnCredit = value;
        NotifyPropertyChanged(() => SelectedSettignUpRepaymentOnCredit);
      }
    }
    #endregion

    #region Исполнение гарантий
    /// <summary>
    /// Блок условий исполнения гарантий
    /// </summary>
    public RBankGuaranteesProductPart BankGuaranteesProductPart
    {
      get
      {
        // The part is cached and subscribed once, at the first read that finds it. While Product
        // has no guarantee part, every read tries again.
        if (objBankGuaranteesProduct == null)
        {
          objBankGuaranteesProduct = Product.BankGuaranteesProductPart;
          if (objBankGuaranteesProduct != null)
          {
            objBankGuaranteesProduct.PropertyChanged += BankGuaranteesProductPart_PropertyChanged;
          }
        }
        return objBankGuaranteesProduct;
      }
    }
    /// <summary>
    /// Максимальный уровень обязательства
    /// </summary>
    [RValidateProperty]
    public decimal? MaxBankGuaranteesAmount
    {
      get
      {
        if (BankGuaranteesProductPart != null)
        {
          // A stored 0 is shown as an empty field, so an amount of exactly 0 cannot be displayed.
          // Setting null stores 0, which then reads back as null.
          if (BankGuaranteesProductPart.MaxBankGuaranteesAmount == 0)
          {
            return null;
          }
          else
          {
            return BankGuaranteesProductPart.MaxBankGuaranteesAmount;
          }
        }
        return null;
      }
      set
      {
        // Without a guarantee part the value is discarded and no notification is raised. Unlike
        // the deposit pair, min and max each notify only themselves.
        if (BankGuaranteesProductPart != null)
        {
          if (value == null)
          {
            BankGuaranteesProductPart.MaxBankGuaranteesAmount = 0;
          }
          else
          {
            BankGuaranteesProductPart.MaxBankGuaranteesAmount = value.Value;
          }
          NotifyPropertyChanged(() => MaxBankGuaranteesAmount);
        }
      }
    }
    /// <summary>
    /// Минимальный уровень обязательства
    /// </summary>
    [RValidateProperty]
    public decimal? MinBankGuaranteesAmount
    {
      get
      {
        if (BankGuaranteesProductPart != null)
        {
          // Uses the same zero-as-empty mapping as the maximum. For example, entering 500 stores
          // 500, and clearing the field stores 0.
          if (BankGuaranteesProductPart.MinBankGuaranteesAmount == 0)
          {
            return null;
          }
          else
          {
            return BankGuaranteesProductPart.MinBankGuaranteesAmount;
          }
        }
        return null;
      }
      set
      {
        if (BankGuaranteesProductPart != null)
        {
          if (value == null)
          {
            BankGuaranteesProductPart.MinBankGuaranteesAmount = 0;
          }
          else
          {
            BankGuaranteesProductPart.MinBankGuaranteesAmount = value.Value;
          }
          NotifyPropertyChanged(() => MinBankGuaranteesAmount);
        }
      }
    }
    #endregion

    #region Элементы вкладов
    /// <summary>
    /// Блок условий вкладов
    /// </summary>
    public RDepositProductPart DepositProductPart
    {
      get
      {
        if (objDepositProductPart == null)
        {
          // Cached and subscribed once, on the first read that finds a deposit part, following the
          // same pattern as the guarantee part.
          objDepositProductPart = Product.DepositProductPart;
          if (objDepositProductPart != null)
          {
            objDepositProductPart.PropertyChanged += DepositProduct_PropertyChanged;
          }
        }
        return objDepositProductPart;
      }
    }
    /// <summary>
    /// Возможность предоставления вкладов в залог
    /// </summary>
    public
      IDictionary<RPossibilityOfWarrantDepositTypes, String> PossibilityOfWarrantDepositList
    {
      get
      {
        if (objPossibilityOfWarrantDepositList == null)
        {
          objPossibilityOfWarrantDepositList = EnumUtility.GetDictionary<RPossibilityOfWarrantDepositTypes>();
        }
        return objPossibilityOfWarrantDepositList;
      }
    }
    /// <summary>
    /// Список валют, в которых могут осуществляться дополнительные взносы
    /// </summary>
    public List<IStandardCollectionItem> AvailableInpaymentTypeList
    {
      get
      {
        if (objAvailableInpaymentTypeList == null)
        {
          // Keeps only entries of the value-type collection whose ID is 3.
          objAvailableInpaymentTypeList = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ValueTypes).Where(entry => entry.ID == 3).OrderBy(entry => entry.ShortName).ToList();
        }
        return objAvailableInpaymentTypeList;
      }
    }
    /// <summary>
    /// Минимальная сумма неснижаемого остатка
    /// </summary>
    [RValidateProperty]
    public decimal? MinExtraInpaymentsAmount
    {
      get
      {
        if (DepositProductPart != null)
        {
          // Here the empty marker is any negative value, so 0 is a real amount. For example, null
          // is stored as -1 and reads back as null, while 0 is stored as 0 and reads back as 0.
          if (DepositProductPart.MinExtraInpaymentsAmount < 0)
          {
            // Если меньше 0, значит неиспользуется минимальный остаток
            return null;
          }
          else
          {
            return DepositProductPart.MinExtraInpaymentsAmount;
          }
        }
        return null;
      }
      set
      {
        if (value == null)
        {
          // Null is written as -1 so the getter reports no amount. This setter reads
          // DepositProductPart directly, without the null check the getter makes.
          DepositProductPart.MinExtraInpaymentsAmount = -1;
        }
        else
        {
          DepositProductPart.MinExtraInpaymentsAmount = value.Value;
        }
        // Both min and max are raised, so views bound to either property refresh after a change to
        // one of them.
        NotifyPropertyChanged(() => MinExtraInpaymentsAmount);
        NotifyPropertyChanged(() => MaxExtraInpaymentsAmount);
      }
    }

    /// <summary>
    /// Максимальная сумма неснижаемого остатка
    /// </summary>
    [RValidateProperty]
    public decimal? MaxExtraInpaymentsAmount
    {
      get
      {
        if (DepositProductPart != null)
        {
          // Uses the same rule as the minimum: a negative stored value means no maximum, and 0
          // stays a real amount.
          if (DepositProductPart.MaxExtraInpaymentsAmount < 0)
          {
            // Если меньше 0, значит не используется максимальный остаток
            return null;
          }
          else
          {
            return DepositProductPart.MaxExtraInpaymentsAmount;
          }
        }
        return null;
      }
      set
      {
        if (value == null)
        {
          DepositProductPart.MaxExtraInpaymentsAmount = -1;
        }
        else
        {
          DepositProductPart.MaxExtraInpaymentsAmount = value.Value;
        }
        // Raises both properties, as the minimum setter does, so the pair stays refreshed
        // together.
        NotifyPropertyChanged(() => MinExtraInpaymentsAmount);
        NotifyPropertyChanged(() => MaxExtraInpaymentsAmount);
      }
    }
    /// <summary>
    /// Список типов изъятия вкладов
    /// </summary>
    public
      IDictionary<RWithdrawalTypes, String> WithdrawalTypeList
    {
      get
      {
        if (objWithdrawalTypeList == null)
        {
          objWithdrawalTypeList = EnumUtility.GetDictionary<RWithdrawalTypes>();
        }
        return objWithdrawalTypeList;
      }
    }
    /// <summary>
    /// Количество дней, в свет которых начисляются проценты, в году.
    /// </summary>
    [RValidateProperty]
    public decimal? InterestIssuanceDays
    {
      get
      {
        if (DepositProductPart != null)
        {
          // Unlike the amounts above, 0 is the empty marker here. For example, 365 is stored and
          // shown as 365, while null is stored as 0 and shown as empty.
          if (DepositProductPart.InterestIssuanceDays == 0)
          {
            return null;
          }
          else
          {
            return DepositProductPart.InterestIssuanceDays;
          }
        }
        return null;
      }
      set
      {
        if (value == null)
        {
          DepositProductPart.InterestIssuanceDays = 0;
        }
        else
        {
          DepositProductPart.InterestIssuanceDays = value.Value;
        }
        NotifyPropertyChanged(() => InterestIssuanceDays);
      }
    }
    public List<IStandardCollectionItem> AccountingCapitalizedInterestTypeList
    {
      get
      {
        if (objAccountingCapitalizedInterestTypeList == null)
        {
          // Keeps only entries of the value-type collection whose ID is 1.
          objAccountingCapitalizedInterestTypeList = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ValueTypes).Where(entry => entry.ID == 1).OrderBy(entry => entry.ShortName).ToList();
        }
        return objAccountingCapitalizedInterestTypeList;
      }
    }
    #endregion


    #region Контрол отображения выборщика объектов из группы продуктов

    /// <summary>
    /// Типовая операция для отображения группы метаобъекта продукта.
    /// </summary>
    public ITypicalOperation RenewingProductSelectorOperation
    {
      get
      {
        // The operation is fetched again on every read, with nothing cached.
        return RTypicalOperation.GetOperation((long)RRoleTypicalOperationTypes.ProductSelection);
      }
    }
    /// <summary>
    /// Параметры типовой операции отображения группы продуктов
    /// </summary>
    public RNamedNullableValueListBase RenewingProductSelectorOperationParameterList
    {
      get
      {
        if (objRenewingProductSelectorOperationParameterList == null)
        {
          // Built once with four named numeric parameters: filter display off (0), object
          // selection on (1), the bank-product condition category, and an owner role type. Each
          // value is wrapped in a NumberWrapper.
          objRenewingProductSelectorOperationParameterList = new RNamedNullableValueList();
          // ПоказыватьФильтр
          RNamedNullableValue objParameter = new RNamedNullableValue("ПоказыватьФильтр", new NumberWrapper(0));
          objRenewingProductSelectorOperationParameterList.Add(objParameter);
          // ВыбиратьОбъект
          objParameter = new RNamedNullableValue("ВыбиратьОбъект", new NumberWrapper(1));
          objRenewingProductSelectorOperationParameterList.Add(objParameter);
          // Категория
          objParameter = new RNamedNullableValue("Категория", new NumberWrapper((long)RConditionsCategoryType.BankProductCondition));
          objRenewingProductSelectorOperationParameterList.Add(objParameter);
          // ТипВладельцаДоговора
          if (IsLegalPersonBankProduct)
          {
            objParameter = new RNamedNullableValue("ТипВладельцаДоговора", new NumberWrapper((long)RRoleTypes.BankProductLegalPersonOwnership));
          }
          else
          {
            objParameter = new RNamedNullableValue("ТипВладельцаДоговора", new NumberWrapper((long)RRoleTypes.BankProductFysicalPersonOwnership));
          }
          // IsLegalPersonBankProduct is read only when the list is first built, so the legal or
          // physical person owner type chosen here does not follow later changes to that flag.
          objRenewingProductSelectorOperationParameterList.Add(objParameter);
        }
        return objRenewingProductSelectorOperationParameterList;
      }
    }
    #endregion
  }
}
