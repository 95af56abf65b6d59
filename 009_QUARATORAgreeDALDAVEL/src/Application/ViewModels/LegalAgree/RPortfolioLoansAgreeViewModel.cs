/*
 * View model for a portfolio loan agreement that adds a balance flag, a credit purpose list, a
 * risk group and a reserve percentage to the inherited credit agreement model. The risk group sets
 * the minimum and maximum reserve rates. SetMaxMinRezProcent runs in the constructor and again
 * after each RiskGroupCode change, and then the reserve is reset to the new minimum if it is
 * enabled. Visibility and edit rights are checked once, with the agreement's TypeID temporarily
 * switched to the portfolio loans type, and the answers are cached in nullable fields. Validation
 * compares an entered reserve against the bounds and adds warnings.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Controls;

using QUARATOR.Core;
using QUARATOR.Core.ScriptEngine;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Common;
using QUARATOR.Business.TypeManager;
using QUARATOR.Payment;
using QUARATOR.Financial.CalendarDays;
using QUARATOR.Financial.CalendarDays.Services;
using QUARATOR.Financial.NormativeRates.Services;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.Business.Agree.AgreeContracts;
using QUARATOR.Business.Agree.AgreeContracts.Services;
using QUARATOR.Business.Contracts.Service;
using QUARATOR.Financial.Payment.Enums;
using QUARATOR.Activity.Core.Enums;
using QUARATOR.BankOperation;
using QUARATOR.Agree.DALDAVEL.Application.Presentations.Controls;
using QUARATOR.Collection;
using QUARATOR.Business.PledgeAppraise;
using System.Collections.ObjectModel;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels.LegalAgree
{
    /// <summary>
    /// Модель представления договора портфельного кредитования
    /// </summary>
    public class RPortfolioLoansAgreeViewModel : RLegalCreditAgreeViewModel
    {
        #region Константы


        /// <summary>
        /// Filled on first read of DestinationCreditList and kept for the lifetime of the instance.
        /// </summary>
        private List<CutObject> _destinationCreditList;

        private Nullable<decimal> minRezProcent;

        /// <summary>
        /// Backing field of MaxRezProcent; change notification is raised only when assigning
        /// through the property.
        /// </summary>
        public Nullable<decimal> maxRezProcent;
        /// <summary>
        /// Extra switch ANDed into RezPersentIsEnabled; it starts true, so at first only edit mode
        /// and rights decide.
        /// </summary>
        private bool _RezPersentIsEnabled = true;
        private ObservableCollection<CutObject> _riskGroupList;

        //Для  установки формы группы риска и резерва в РДО
        private RBankOperationParameter accessChanges;

        /// <summary>
        /// Tri-state caches: null means the rights check has not run yet; once a value is stored it
        /// is reused for the rest of the instance's life.
        /// </summary>
        private Nullable<bool> b_RezProcentVisibility = null;
        private Nullable<bool> b_RezProcentEdit = null;

        private Nullable<bool> b_RiskGroupVisibility = null;
        private Nullable<bool> b_RiskGroupEdit = null;

        #endregion



        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="activity">Процесс</param>
        /// <param name="agree">Договор</param>
        public RPortfolioLoansAgreeViewModel(QUARATOR.Activity.Core.IActivity activity, RPortfolioLoansAgree agree)
            : base(activity, agree)
        {
            // Bounds are computed up front from the risk group already stored on the agreement.
            SetMaxMinRezProcent();
        }

        #region Свойства

        /// <summary>
        /// Null if AgreeVM is not a credit agreement; the members below read it without a null
        /// check.
        /// </summary>
        private RCreditAgreeBase CreditAgree
        {
            get
            {
                return AgreeVM as RCreditAgreeBase;
            }
        }

        protected RPortfolioLoansAgree _LoansAgree
        {
            get
            {
                return AgreeVM as RPortfolioLoansAgree;
            }
        }

        /// <summary>
        /// Учитывать на балансе
        /// </summary>
        public bool TrackOnBalance
        {
            get
            {
                // Only the value 1 reads as on-balance, and TrackOutOfBalance is true only for 0,
                // so any other stored value makes both false.
                return _LoansAgree.PriznakBalance == 1;
            }
            set
            {
                if (value == true)
                {
                    _LoansAgree.PriznakBalance = 1;
                }
                else
                {
                    _LoansAgree.PriznakBalance = 0;
                }
                // Both flags are views of one field, so both notifications are raised on every
                // set.
                RaisePropertyChanged(() => TrackOnBalance);
                RaisePropertyChanged(() => TrackOutOfBalance);
            }
        }

        /// <summary>
        /// Учитывать на внебалансе
        /// </summary>
        public bool TrackOutOfBalance
        {
            get
            {
                return _LoansAgree.PriznakBalance == 0;
            }
            set
            {
                if (value == true)
                {
                    _LoansAgree.PriznakBalance = 0;
                }
                else
                {
                    _LoansAgree.PriznakBalance = 1;
                }
                RaisePropertyChanged(() => TrackOutOfBalance);
                RaisePropertyChanged(() => TrackOnBalance);
            }
        }

        public List<CutObject> DestinationCreditList
        {
            get
            {
                // Built once: a first "<Не задано>" entry with a null Tag, then one entry per user
                // collection item, with the item ID as a string Tag.
                if (_destinationCreditList == null)
                {
                    _destinationCreditList = new List<CutObject>();
                    _destinationCreditList.Add(new CutObject() { Tag = null, Name = "<Не задано>" });
                    IUserCollection collection = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.PledgeList_CreditTargetList);
                    foreach (var item in collection)
                    {
                        _destinationCreditList.Add(new CutObject() { Tag = item.ID.ToString(), Name = item.Name });
                    }
                }
                return _destinationCreditList;
            }    
        }

        public Nullable<decimal> DestinationCredit
        {
            get { return CreditAgree.DestinationCredit; }
            set
            {
                CreditAgree.DestinationCredit = value;
                RaisePropertyChanged(() => DestinationCredit);
            }
        }


        public bool RezPersentIsEnabled
        {
            get
            {
                // All three must hold: edit mode, the RezPercent edit right, and the local switch.
                return IsEditObject && RezProcentEdit && _RezPersentIsEnabled;
            }
            set
            {
                _RezPersentIsEnabled = value;
                RaisePropertyChanged(() => RezPersentIsEnabled);
            }
        }

        /// <summary>
        /// Видимость элемента управления "Резерв на возможные потери"
        /// </summary>
        private bool RezProcentVisibility
        {
            get
            {
                if (!b_RezProcentVisibility.HasValue)
                {
                    // The real type is saved, the rights check runs as for the portfolio loans
                    // type, and the type is then restored, so the answer does not depend on the
                    // agreement's own type.
                    long TypeCreditAgreeBack = CreditAgree.TypeID;
                    CreditAgree.TypeID = (long)RAgreeTypes.PortfolioLoansAgree;
                    // The third argument is true here and false in RezProcentEdit; the two answers
                    // are cached separately.
                    b_RezProcentVisibility = _agrSrv.CheckAttributeAccessRights(CreditAgree, "RezPercent", true);
                    CreditAgree.TypeID = TypeCreditAgreeBack;
                }
                // A null cached answer reads as false, so the field is hidden.
                return b_RezProcentVisibility ?? false;
            }
        }

        /// <summary>
        /// Редактирование элемента управления "Резерв на возможные потери"
        /// </summary>
        private bool RezProcentEdit
        {
            get
            {
                if (!b_RezProcentEdit.HasValue)
                {
                    long TypeCreditAgreeBack = CreditAgree.TypeID;
                    CreditAgree.TypeID = (long)RAgreeTypes.PortfolioLoansAgree;
                    b_RezProcentEdit = _agrSrv.CheckAttributeAccessRights(CreditAgree, "RezPercent", false);
                    CreditAgree.TypeID = TypeCreditAgreeBack;
                }
                return b_RezProcentEdit ?? false;
            }
        }

        /// <summary>
        /// Required ="always"
        /// ТЗ требует редактирования резерва (определено экспертно)
        /// Для исключения требования обязательного заполнения поля резерва нужно уточнение, 
        /// задаем метод IsRezProcentEnabled, блокирующий поле ввода процента, а также цвет текста обязательного поля.
        /// </summary>
        public bool IsRezProcentEnabled
        {
            get
            {
                // The reserve counts as enabled whenever a value is present. Turning it off clears
                // the value. Turning it on seeds the minimum, or 0 when there is no minimum; for
                // example, risk group 5 gives 100.
                return RezProcent != null;
            }
            set
            {
                if (value == false)
                    RezProcent = null;
                else
                    RezProcent = MinRezProcent ?? 0;

                RaisePropertyChanged(() => IsRezProcentEnabled);
            }
        }

        /// <summary>
        /// резерв на возможные потери 
        /// </summary>
        [RValidateProperty]
        public Nullable<decimal> RezProcent
        {
            get
            {
                return CreditAgree.RezProcent;
            }

            set
            {
                // Written straight to the agreement; range checks happen only through
                // VirtCheckValue.
                CreditAgree.RezProcent = value;
                RaisePropertyChanged(() => RezProcent);
            } 
        }

        /// <summary>
        /// Минимальная ставка резервирования
        /// </summary>
        public Nullable<decimal> MinRezProcent
        {
            get
            {
                return minRezProcent;
            }
            set
            {
                minRezProcent = value;
                RaisePropertyChanged(() => MinRezProcent);
            }
        }

        /// <summary>
        /// Максимальная ставка резервирования
        /// </summary>
        public Nullable<decimal> MaxRezProcent
        {
            get
            {
                return maxRezProcent;
            }
            set
            {
                maxRezProcent = value;
                RaisePropertyChanged(() => MaxRezProcent);
            }
        }

        public ObservableCollection<CutObject> RiskGroupList
        {
            get
            {
                if (_riskGroupList == null)
                {
                    _riskGroupList = new ObservableCollection<CutObject>();
                    
                    // One entry per standard risk group item, with the item's ID and name copied.
                    foreach(var item in RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.RiskGroup))
                    {
                        _riskGroupList.Add(new CutObject() { ID = item.ID, Name = item.Name });
                    }
                }

                return _riskGroupList;
            }
        }

        /// <summary>
        /// Группа риска
        /// </summary>
        public decimal RiskGroupCode
        {
            get
            {
                return CreditAgree.RiskGroupCode;
            }
            set
            {
                // Stored first, because SetMaxMinRezProcent reads the code from the agreement.
                CreditAgree.RiskGroupCode = value;

                // Т.к. задачи РРЛ и резерва не связаны.
                // После каждого изменения группы риска делаем расчет нового резерва.
                SetMaxMinRezProcent();
                // The reserve is overwritten only if it is present, so a reserve the user cleared
                // stays null. Example: moving from group 1 to group 5 sets the bounds to 100 and
                // the reserve to 100.
                if (IsRezProcentEnabled)
                    RezProcent = MinRezProcent ?? 0;

                RaisePropertyChanged(() => RiskGroupCode);
            }
        }

        /// <summary>
        ///  На форму группы риска и резерва добавить обработку прав
        ///  РдоФормаГруппРискаИРезерваВидимость
        /// </summary>
        public Nullable<bool> RiskGroupVisibility
        {
            get
            {
                if (!b_RiskGroupVisibility.HasValue)
                {
                    long TypeCreditAgreeBack = CreditAgree.TypeID;
                    CreditAgree.TypeID = (long)RAgreeTypes.PortfolioLoansAgree;
                    b_RiskGroupVisibility = _agrSrv.CheckAttributeAccessRights(CreditAgree, "RiskGroup", true);
                    CreditAgree.TypeID = TypeCreditAgreeBack;
                }
                return b_RiskGroupVisibility;
            }
        }

        /// <summary>
        /// На форму группы риска и резерва добавить обработку прав
        /// РдоФормаГруппРискаИРезерваРедактирование
        /// АПСтрока &lt;&gt; null И АПСтрока.Индекс("4") &lt; 0 
        /// Тогда &lt;Есть редактирование&gt; := Ложь;
        /// Иначе &lt;Есть редактирование&gt; := ПолучитьПрава("РАИ:Редактирование"); КонецЕсли;
        /// </summary>
        public Nullable<bool> RiskGroupEdit
        {
            get
            {
                if (!b_RiskGroupEdit.HasValue)
                {
                    // режим просмотра - изменения запрещены
                    if (!IsEditObject)
                    {
                        // In view mode this returns false without caching it, so the check runs
                        // again once the object becomes editable.
                        return false;
                    }

                    // A non-empty #HP_DEBTS value without the character "4" denies editing without
                    // asking the rights service. For example, "123" gives false, while "34", null
                    // or an empty value fall through to the rights check.
                    if (!string.IsNullOrEmpty(AccessChanges) && AccessChanges.IndexOf("4") < 0)
                    {
                        b_RiskGroupEdit = false;
                    }
                    else
                    {
                        long TypeCreditAgreeBack = CreditAgree.TypeID;
                        CreditAgree.TypeID = (long)RAgreeTypes.PortfolioLoansAgree;
                        b_RiskGroupEdit = _agrSrv.CheckAttributeAccessRights(CreditAgree, "RiskGroup", false);
                        CreditAgree.TypeID = TypeCreditAgreeBack;
                    }
                }
                return b_RiskGroupEdit;
            }
        }

        /// <summary>
        /// Получение параметра в РДО
        /// </summary>
        public string AccessChanges
        {
            get
            {
                if (accessChanges == null)
                {
                    // Looked up by name on the current bank operation; if it is not found, the
                    // field stays null and the lookup repeats on the next read.
                    accessChanges = (RBankOperationParameter)ScriptState.BankOperation.Parameters.Find("#HP_DEBTS");
                }

                if (accessChanges != null)
                    return accessChanges.Value;

                return null;
            }
        }

        #endregion Свойства

        /// <summary>
        /// Sets MinRezProcent and MaxRezProcent, raising their change notifications, from the
        /// agreement's risk group.
        /// </summary>
        private void SetMaxMinRezProcent()
        {
            int MinRezProcentType = 0;
            int MaxRezProcentType = 0;
            #region Группы риска формы кредитного договора

            // Codes 1 and 5 set fixed bounds, and codes 2 to 4 pick a pair of normative rate
            // types. Any other code leaves both types at 0, so no rate is fetched and the previous
            // bounds stay unchanged.
            if (CreditAgree.RiskGroupCode == 1)
            {
                MinRezProcent = 0;
                MaxRezProcent = 0;
            }
            if (CreditAgree.RiskGroupCode == 2)
            {
                MinRezProcentType = 7;
                MaxRezProcentType = 8;
            }
            if (CreditAgree.RiskGroupCode == 3)
            {
                MinRezProcentType = 8;
                MaxRezProcentType = 9;
            }
            if (CreditAgree.RiskGroupCode == 4)
            {
                MinRezProcentType = 9;
                MaxRezProcentType = 16;
            }
            if (CreditAgree.RiskGroupCode == 5)
            {
                MinRezProcent = 100;
                MaxRezProcent = 100;
            }

            #endregion Группы риска формы кредитного договора


            #region Ставки резервирования формы кредитного договора

            if (MinRezProcentType != 0)
            {
                // One request object is reused. It runs with the minimum type, then its RateType
                // is switched to the maximum type and it runs again, both for the bank operation's
                // date.
                RGetNormativRate GNR = new RGetNormativRate(MinRezProcentType, ScriptState.BankOperation.OperDate);
                try
                {
                    GNR.Execute();
                    MinRezProcent = GNR.Rate;
                }
                catch (QUARATOR.Common.RDBSavedException)
                {
                    // An RDBSavedException makes only this bound null. Other exceptions propagate,
                    // and the second fetch still runs after this catch.
                    MinRezProcent = null;
                }


                try
                {
                    GNR.RateType = MaxRezProcentType;
                    GNR.Execute();
                    MaxRezProcent = GNR.Rate;
                }
                catch (QUARATOR.Common.RDBSavedException)
                {
                    MaxRezProcent = null;
                }
            }
            #endregion Ставки резервирования формы кредитного договора
        }


        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            // The base checks run first. Only RezProcent gets extra checks, and other properties
            // return the base result unchanged.
            IErrorCollection errCol = base.VirtCheckValue(propName, propValue);

            switch (propName)
            {
                case "RezProcent":
                    errCol = ValidRezProcent(errCol, propValue);
                    break;
            }

            return errCol;
        }

        private IErrorCollection ValidRezProcent(IErrorCollection errCol, object propValue)
        {
            // Null or a non-decimal value yields null, and then no range check is made.
            Nullable<decimal> DecVal = propValue as Nullable<decimal>;

            if (DecVal != null)
            {
                // A missing bound counts as 0, so with no maximum any positive reserve gets the
                // "above maximum" warning. With bounds 1 and 20, 0.5 warns low, 25 warns high and
                // 10 passes; at most one warning is added because of the else-if.
                if (DecVal < (MinRezProcent ?? 0))
                {
                    errCol.Add(new RWarning("TEXT", "Введенная ставка резервирования меньше минимальной ставки"));
                }
                else if (DecVal > (MaxRezProcent ?? 0))
                {
                    errCol.Add(new RWarning("TEXT", "Введенная ставка резервирования больше максимальной ставки"));
                } 
            }

            return errCol;
        }
    }
}
