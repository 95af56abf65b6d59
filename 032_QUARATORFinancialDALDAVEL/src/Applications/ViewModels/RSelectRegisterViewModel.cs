using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.Financial.DALDAVEL.Applications.Activities;
using QUARATOR.Interfaces;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.Business.Enumerable;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Financial.Services;
using System.Windows.Forms;
using QUARATOR.Business.Money;
using QUARATOR.Financial.DALDAVEL.Applications.Services;
using QUARATOR.Common;
using QUARATOR.Collection;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Модель представления для диалога выбора регистраторной ценности
    /// </summary>
    internal class RSelectRegisterViewModel : RBaseEditableViewModel
    {
        public Boolean isEnabledRecipient;

        public Boolean isEnabledDepartment;

        /// <summary>
        /// Только типовые регистраторные ценности
        /// </summary>
        /// <remarks>Если не NULL, то ещё <see cref="OnlyTreasureState"/> пошло NOT NULL</remarks>
        public List<Decimal> onlyTypicalTreasure;

        /// <summary>
        /// Только регистраторные ценности определённого состояния(например, только денежные знаки или спецзнаки)
        /// </summary>
        /// <remarks>Если не NULL, то ещё <see cref="OnlyTypicalTreasure"/> пошло NOT NULL</remarks>
        public Decimal? onlyTreasureState;

        /// <summary>
        /// Сценарий
        /// </summary>
        public IScriptState scriptState;

        /// <summary>
        /// (КПЕС)Направление
        /// </summary>
        public Decimal? branchDirect;

        /// <summary>
        /// Конструктор
        /// </summary>
        public RSelectRegisterViewModel(QUARATOR.Activity.Core.IActivity activity, IScriptState scriptState)
            :
            base(activity)
        {
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="onlyListRegistersTypesID">
        /// Только регистраторные ценности перечисленных типов (не НЕТ) с базового реквизита. Если передан список 
        /// из одной ценности, то это равносильно передаче ценности в <paramref name="onlyRegisterType"/>.
        /// </param>
        /// <param name="onlyDepartment">
        /// Значение, определяющее, что в поиске для поиска места хранения и ответственного будет использоваться указанное подразделение. 
        /// В качестве начального заначения при этом в поиске места хранения будет указано это подразделение.
        /// </param>
        /// <param name="onlyRegisterType">
        /// Первоначально выбрать в выборе типа регистратроной ценности эту ценность.
        /// </param>
        /// <param name="isCreditRegister">Является ли перемещаемая регистраторная ценность кредит. Если да, то тип регистраторной ценности нельзя выбрать, а только кредит</param>
        public RSelectRegisterViewModel(QUARATOR.Activity.Core.IActivity activity, IScriptState scriptState, List<Decimal> onlyTypicalTreasure, Decimal? onlyTreasureState, List<Decimal> onlyListRegistersTypesID, Decimal? onlyDepartment, long? onlyRegisterType, RObject onlyRegister, Boolean isCreditRegister)
            :
            base(activity)
        {
            // Results are set by OnOkCommand and OnCloseCommand instead of a confirmation question
            // on OK.
            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = false;
            // Starts at 0, not null; nothing else in this class changes it.
            BranchDirect = 0;
            ScriptState = scriptState;
            OnlyTypicalTreasure = onlyTypicalTreasure;
            OnlyTreasureState = onlyTreasureState;
            OnlyListRegistersTypesID = onlyListRegistersTypesID;
            IsEnabledDepartment = true;
            IsEnabledRecipient = true;
            // Department is locked only when the given ID is present in the list. An unknown ID
            // leaves CurrentDepartment null and the selector enabled.
            if (onlyDepartment != null)
            {
                // Reading DepartmentsList loads it on first use, with the "<Не задано>" entry (ID
                // 0) at index 0.
                CurrentDepartment = DepartmentsList.FirstOrDefault(i => i.ID == onlyDepartment);
                if (CurrentDepartment != null)
                {
                    IsEnabledDepartment = false;
                }
            }
            // Setting the storing place here also raises change notifications for
            // RegisterOwnerName and IsNumberedEnumeration.
            if (onlyRegister != null)
            {
                TreasureStoringPlace = onlyRegister;
            }
            // OnlyListRegistersTypesID is assigned above, so RecipientsList is already filtered by
            // it when first read here.
            if (onlyRegisterType != null)
            {
                CurrentRecipient = RecipientsList.FirstOrDefault(i => i.ID == onlyRegisterType.Value);
            }
            // The type selector is locked only when isCreditRegister is set and the requested type
            // was found in the list.
            if (CurrentRecipient != null)
            {
                if (isCreditRegister)
                {
                    IsEnabledRecipient = false;
                }
            }
            else
            {
                // With a single type there is nothing to choose, so it is preselected. Otherwise
                // type 110 is tried; if it is absent or the list is empty, CurrentRecipient stays
                // null.
                if (RecipientsList.Count == 1)
                {
                    CurrentRecipient = RecipientsList[0];
                }
                else
                {
                    CurrentRecipient = RecipientsList.FirstOrDefault(i => i.ID == 110);
                }
            }
        }


        public Boolean IsEnabledRecipient
        {
            get { return isEnabledRecipient; }
            set
            {
                isEnabledRecipient = value;
                RaisePropertyChanged(() => IsEnabledRecipient);
            }
        }

        public Boolean IsEnabledDepartment
        {
            get { return isEnabledDepartment; }
            set
            {
                isEnabledDepartment = value;
                RaisePropertyChanged(() => IsEnabledDepartment);
            }
        }

        public Decimal? OnlyDBID { get; set; }

        public List<Decimal> OnlyListRegistersTypesID { get; set; }

        /// <summary>
        /// Показать только типовые регистраторные ценности перечисленных типов
        /// </summary>

        public List<Decimal> OnlyTypicalTreasure
        {
            get
            {
                return onlyTypicalTreasure;
            }
            set
            {
                onlyTypicalTreasure = value;
                RaisePropertyChanged(() => OnlyTypicalTreasure);
            }
        }

        /// <summary>
        /// Показать только регистраторные ценности определённого состояния(например, только денежные знаки или спецзнаки)
        /// </summary>
        public Decimal? OnlyTreasureState
        {
            get
            {
                return onlyTreasureState;
            }
            set
            {
                onlyTreasureState = value;
                RaisePropertyChanged(() => OnlyTreasureState);
            }
        }

        /// <summary>
        /// Текст на кнопке "Отмена"
        /// </summary>
        public String CancelButtonText { get { return "Отменить"; } }

        /// <summary>
        /// Сценарий
        /// </summary>
        public IScriptState ScriptState
        {
            get { return scriptState; }
            set
            {
                scriptState = value;
                RaisePropertyChanged(() => ScriptState);
            }
        }

        /// <summary>
        /// (КПЕС)Направление
        /// </summary>
        public Decimal? BranchDirect
        {
            get { return branchDirect; }
            set
            {
                branchDirect = value;
                RaisePropertyChanged(() => BranchDirect);
            }
        }

        /// <summary>
        /// Получить или установить текущего получателя
        /// </summary>
        public IStandardCollectionItem CurrentRecipient
        {
            get
            {
                return pCurrentRecipient;
            }
            set
            {
                pCurrentRecipient = value;
                RaisePropertyChanged(() => CurrentRecipient);
            }
        }
        private IStandardCollectionItem pCurrentRecipient;

        /// <summary>
        /// Получить коллекцию получателей
        /// </summary>  
        public RStandardCollection RecipientsList
        {
            get
            {
                // Built once and cached. Changing OnlyListRegistersTypesID after the first read
                // does not refilter the list.
                if (pRecipientsList == null)
                {
                    pRecipientsList = new RStandardCollection();
                    pRecipientsList.Load(new RTypesRegistersList());
                    if (OnlyListRegistersTypesID != null)
                    {
                        // Keeps only types whose ID is in the list. An empty list gives an empty
                        // collection; null means no filtering.
                        pRecipientsList = new RStandardCollection(pRecipientsList.Where(item => OnlyListRegistersTypesID.Any(o => o == item.ID)));
                    }
                }
                return pRecipientsList;
            }
        }
        private RStandardCollection pRecipientsList;

        /// <summary>
        /// Получить или установить текущее подразделение
        /// </summary>
        public RShortDepartment CurrentDepartment
        {
            get
            {
                return pCurrentDepartment;
            }
            set
            {
                pCurrentDepartment = value;
                RaisePropertyChanged(() => CurrentDepartment);
            }
        }
        private RShortDepartment pCurrentDepartment;

        /// <summary>
        /// Получить список подразделений
        /// </summary>  
        public RDepartmentsRegister DepartmentsList
        {
            get
            {
                if (pDepartmentList == null)
                {
                    pDepartmentList = new RDepartmentsRegister();
                    pDepartmentList.Load();
                    // Adds a "<Не задано>" placeholder with ID 0 as the first item. A caller
                    // passing onlyDepartment = 0 selects this placeholder and locks the department
                    // selector.
                    pDepartmentList.Insert(0, _departmentNotSet);
                }
                return pDepartmentList;
            }
        }
        private RDepartmentsRegister pDepartmentList;
        // Значение подразделения <Не задано>
        private RShortDepartment _departmentNotSet = new RShortDepartment(0, "<Не задано>");

        /// <summary>
        /// Получить или установить место хранения регистраторной ценности
        /// </summary>
        public RObject TreasureStoringPlace
        {
            get
            {
                return pTreasureStoringPlace;
            }
            set
            {
                pTreasureStoringPlace = value;
                RaisePropertyChanged(() => TreasureStoringPlace);
                RaisePropertyChanged(() => RegisterOwnerName);
                RaisePropertyChanged(() => IsNumberedEnumeration);
            }
        }
        private RObject pTreasureStoringPlace;

        /// <summary>
        /// Получить или установить подразделение, к которому привязанно место хранения
        /// </summary>
        public String RegisterOwnerName
        {
            get
            {
                // Null when nothing is chosen or the place is none of the three handled types. The
                // type check is exact, so subclasses also yield null.
                if (pTreasureStoringPlace != null)
                {
                    if (TreasureStoringPlace.GetType() == typeof(RWorkstation))
                    {
                        RWorkstation rw = TreasureStoringPlace as RWorkstation;
                        return "Рабочее место: " + rw.OwnerDepartment.Name;
                    }
                    else if (TreasureStoringPlace.GetType() == typeof(RUser))
                    {
                        RUser user = TreasureStoringPlace as RUser;
                        return "Сотрудник: " + user.RegistrationDepartment.Name;
                    }
                    else if (TreasureStoringPlace.GetType() == typeof(RShortDepartment))
                    {
                        RShortDepartment department = TreasureStoringPlace as RShortDepartment;
                        return "Подразделение: " + department.Name;
                    }
                }

                return null;
            }
            // Empty setter: the value is always derived from TreasureStoringPlace, and assignments
            // are ignored.
            set { }
        }

        /// <summary>
        /// Нумерация
        /// </summary>
        public Boolean IsNumberedEnumeration
        {
            // Recomputed on every read. Each read creates and loads a new
            // RRegistersTreasureStates, and OnOkCommand reads it once more.
            get
            {
                if (pTreasureStoringPlace != null)
                {
                    RRegistersTreasureStates registersTreasureStates = new RRegistersTreasureStates();
                    // OnlyTreasureState.Value throws InvalidOperationException when
                    // OnlyTreasureState is null, so a storing place requires a treasure state.
                    registersTreasureStates.Adapter = new RRegisterTreasuresStates(TreasureStoringPlace.ID, TreasureStoringPlace.TypeID, OnlyTypicalTreasure, OnlyTreasureState.Value);
                    registersTreasureStates.Load();

                    // True when at least one loaded state is numbered; an empty result gives
                    // false.
                    Boolean result = registersTreasureStates.Any(i => i.IsNumberedEnumeration == true);

                    return result;
                }

                return false;
            }
            // Empty setter: the value is always derived, and assignments are ignored.
            set { }
        }

        /// <summary>
        /// Действие по кнопке <OK>
        /// </summary>
        protected override void OnOkCommand()
        {
            // The result order is fixed: [0] is the storing place (may be null), [1] is the
            // numbering flag.
            List<Object> resList = new List<Object>();
            resList.Add(TreasureStoringPlace);
            resList.Add(IsNumberedEnumeration);
            IActivityResult res = new RActivityResult(ActivityResultStatus.Ok, resList);
            SetResult(res);
            base.OnOkCommand();
        }

        /// <summary>
        /// Действие по кнопке <Close window>
        /// </summary>
        protected override void OnCloseCommand()
        {
            // Cancel always returns a null payload.
            IActivityResult res = new RActivityResult(ActivityResultStatus.Cancel, null);
            SetResult(res);
            base.OnCloseCommand();
        }
    }
}
