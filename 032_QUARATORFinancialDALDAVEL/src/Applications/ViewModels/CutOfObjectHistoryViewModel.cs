/*
 * View model of a phase that shows one history element of an object. It loads the element named by
 * the operation's single document. From that element it derives the owner's name and type name,
 * the bank operation and typical operation that produced it, the phase within that operation, and
 * a typical operation that can open a card for it. Setting CutOfHistory raises change
 * notifications for every derived property that reads it. The card operation is looked up once and
 * checked against the user's rights. ShowObjectCommand then passes it, with a one-entry parameter
 * list, to the operation engine.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Security;
using QUARATOR.ViewModel.Core;
using QUARATOR.Financial.DALDAVEL.Applications.Activities;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    public class CutOfObjectHistoryViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// The as-cast leaves this null when the activity is of another type.
        /// </summary>
        private CutOfObjectHistoryActivity activity = null;

        public CutOfObjectHistoryViewModel(QUARATOR.Activity.Core.IActivity activity)
            : base(activity)
        {
            this.activity = activity as CutOfObjectHistoryActivity;
        }

        private RCutOfHistory cutOfHistory = null;
        /// <summary>
        /// Коллекция событий над объектом
        /// </summary>
        public RCutOfHistory CutOfHistory
        {
            get { return cutOfHistory; }
            set
            {
                cutOfHistory = value;
                // The derived properties below read straight from cutOfHistory, so each one is
                // re-raised whenever the element changes.
                RaisePropertyChanged(() => CutOfHistory);

                //Обновление зависимых данных
                RaisePropertyChanged(() => OwnerName);
                RaisePropertyChanged(() => OwnerTypeName);
                RaisePropertyChanged(() => BankOperation);
                RaisePropertyChanged(() => TypicalOperation);
                RaisePropertyChanged(() => TypicalOperationPhase);
            }
        }

        /// <summary>
        /// Наименвоание владельца справочника, выводимого в метаданные
        /// </summary>
        public string OwnerName
        {
            get
            {
                // The name stays empty unless the owner is a metadata object with a name
                // attribute. In that case it is read from the owner's values under the attribute's
                // short name.
                string name = string.Empty;

                //Если владельцем является объект из метаданных
                if (CutOfHistory.Owner.MetadataObject != null)
                {
                    IAttribute nameAttrabute = CutOfHistory.Owner.MetadataObject.ObjectNameAttribute;
                    if (nameAttrabute != null)
                    {
                        // This requires a metadata-backed owner to be an RObject and the named
                        // value to be non-null, since ToString is called on it.
                        var objectNameValue = (CutOfHistory.Owner as RObject)[nameAttrabute.ShortName];
                        name = objectNameValue.Value.ToString();
                    }
                }
                return name;
            }
        }

        /// <summary>
        /// Наименвоание типа владельца справочника, выводимого в метаданные
        /// </summary>
        public string OwnerTypeName
        {
            get
            {
                string name = string.Empty;
                //Если владельцем является объект из метаданных
                if (CutOfHistory.Owner.MetadataObject != null)
                {
                    name = CutOfHistory.Owner.MetadataObject.Name;
                }
                else
                {
                    // Owners without metadata are looked up by OwnerTypeID in the standard
                    // object-type collection. An unknown type ID leaves the name empty.
                    var collectionItem = RStandardCollectionPull
                        .GetStandardCollection(RStandardCollectionTypes.StandardObjectTypes)
                        .FindByID((int)CutOfHistory.OwnerTypeID);
                    if (collectionItem != null)
                    {
                        name = collectionItem.Name;
                    }
                }

                return name;
            }
        }

        private RNamedNullableValueListBase showObjectTypicalOperationParameterList
            = null;
        public RNamedNullableValueListBase ShowObjectTypicalOperationParameterList
        {
            get
            {
                //Обращение к операции вычисляет параметры списка
                var operation = ShowObjectTypicalOperation;
                // The list is only filled as a side effect of the ShowObjectTypicalOperation
                // getter, so that getter is read first. When no operation is found or permitted,
                // the list stays null.
                return showObjectTypicalOperationParameterList;
            }
        }

        private ITypicalOperation showObjectTypicalOperation = null;
        /// <summary>
        /// Guards the lookup so it runs at most once, even when it yields null. Without it, every
        /// binding read would repeat the type switch and the rights check.
        /// </summary>
        private bool tryGetShowObjectTypicalOperation = false;
        /// <summary>
        /// Операция для просмотра данных об объекте
        /// </summary>
        public ITypicalOperation ShowObjectTypicalOperation
        {
            get
            {
                if (showObjectTypicalOperation == null && !tryGetShowObjectTypicalOperation) 
                {
                    // The flag is set before the try, so a lookup that throws is not retried
                    // either.
                    tryGetShowObjectTypicalOperation = true;
                    try
                    {
                        //Получим системное имя списка параметров
                        string listParamKey = string.Empty;

                        TypicalOperationSystemName? TypicalOperationSystemName = null;
                        // The owner's TypeID picks both the card operation and the parameter name
                        // under which an ID is passed. A type not listed here leaves both unset,
                        // so no operation is offered.
                        switch ((RObjectStandardTypes)CutOfHistory.Owner.TypeID)
                        { 
                            case RObjectStandardTypes.Client:
                                {
                                    TypicalOperationSystemName =
                                        QUARATOR.Business.TypeManager.TypicalOperationSystemName.ClientList;
                                    listParamKey = "clientlist";
                                    break;
                                }
                            case RObjectStandardTypes.CutOfHistoryElement:
                                {
                                    TypicalOperationSystemName =
                                        QUARATOR.Business.TypeManager.TypicalOperationSystemName.ShowCutOfHistoryCard;
                                    listParamKey = "ЭлементИстории";
                                    break;
                                }
                            case RObjectStandardTypes.AccountGroup:
                                {
                                    TypicalOperationSystemName =
                                        QUARATOR.Business.TypeManager.TypicalOperationSystemName.AccountGroup_HistCard;
                                    listParamKey = "AGID_HTID";
                                    break;
                                }
                            case RObjectStandardTypes.AccountType:
                                {
                                    TypicalOperationSystemName =
                                        QUARATOR.Business.TypeManager.TypicalOperationSystemName.AccountType_HistCard;
                                    listParamKey = "AGID_HTID";
                                    break;
                                }
                            case RObjectStandardTypes.RestrictionElement:
                                {
                                    TypicalOperationSystemName =
                                        QUARATOR.Business.TypeManager.TypicalOperationSystemName.RestrictionElement_HistCard;
                                    listParamKey = "REID_HTID";
                                    break;
                                }
                            case RObjectStandardTypes.RestrictionType:
                                {
                                    TypicalOperationSystemName =
                                        QUARATOR.Business.TypeManager.TypicalOperationSystemName.RestrictionType_HistCard;
                                    listParamKey = "RDID_HTID";
                                    break;                                 
                                }
                            case RObjectStandardTypes.CreditInterestRateValue:
                                {
                                    TypicalOperationSystemName =
                                        QUARATOR.Business.TypeManager.TypicalOperationSystemName.CreditInterestRateValue_HistCard;
                                    listParamKey = "AGTP_HTID";
                                    break;
                                }
                            case RObjectStandardTypes.DepositInterestRateValue:
                                {
                                    TypicalOperationSystemName =
                                        QUARATOR.Business.TypeManager.TypicalOperationSystemName.DepositInterestRateValue_HistCard;
                                    listParamKey = "AGTP_HTID";
                                    break;
                                }
                            case RObjectStandardTypes.OperationProhibitionAttribute:
                                {
                                    TypicalOperationSystemName =
                                        QUARATOR.Business.TypeManager.TypicalOperationSystemName.GuardEvent_HistCard;
                                    listParamKey = "INSC_HTID";
                                    break;
                                }
                            case RObjectStandardTypes.GeneratingEvent:
                                {
                                    TypicalOperationSystemName =
                                        QUARATOR.Business.TypeManager.TypicalOperationSystemName.GeneratingEvent_HistCard;
                                    listParamKey = "HTID";
                                    break;
                                }
                        }

                        //Вычислили операцию, посмотрим есть ли к ней доступ
                        if (TypicalOperationSystemName != null && TypicalOperationSystemName.HasValue)
                            showObjectTypicalOperation =
                                RTypicalOperation.GetOperation(TypicalOperationSystemName.Value);
                        // An operation the current user has no right to is dropped, which also
                        // disables ShowObjectCommand through CanShowObject.
                        if (showObjectTypicalOperation != null && !showObjectTypicalOperation.HasRight)
                            showObjectTypicalOperation = null;

                        //Параметры для вызова операции
                        if (showObjectTypicalOperation!=null && !string.IsNullOrEmpty(listParamKey))
                        {
                            showObjectTypicalOperationParameterList =
                                new RNamedNullableValueList();
                            // The value passed is the history element's own ID, under the
                            // parameter name chosen in the switch.
                            RNamedNullableValue param = new RNamedNullableValue(listParamKey, new NumberWrapper(((RObjectReference)CutOfHistory).ID));
                            showObjectTypicalOperationParameterList.Add(param);
                            // The view is notified here because the list appears only as a side
                            // effect of reading the operation.
                            RaisePropertyChanged(() => ShowObjectTypicalOperationParameterList);
                        }
                    }
                    catch 
                    {
                        // Any failure during the lookup leaves no operation, so the command is
                        // disabled and the exception goes no further.
                        showObjectTypicalOperation = null;
                    }
                }

                return showObjectTypicalOperation;
            }
        }

        /// <summary>
        /// Операция, через которую был сформирован элемент истории
        /// </summary>
        public IBankOperation BankOperation
        {
            get
            {
                return CutOfHistory.BankOperation;
            }
        }

        /// <summary>
        /// Типовая операция
        /// </summary>
        public ITypicalOperation TypicalOperation
        {
            get
            {
                // Falls back to the typical operation of the bank operation when the history
                // element has none. It returns null when neither exists.
                if (CutOfHistory.TypicalOperation == null)
                {
                    if (this.BankOperation == null)
                        return null;

                    return this.BankOperation.TypicalOperation;
                }

                return CutOfHistory.TypicalOperation;
            }
        }

        /// <summary>
        /// Фаза типовой операции
        /// </summary>
        public ITypicalPhaseInOperation TypicalOperationPhase
        {
            get
            {
                ITypicalPhaseInOperation result = null;

                // The result is null unless both a typical operation and the element's PHID exist.
                // Otherwise it is the first phase whose IdInOperation equals PHID, or null if no
                // phase matches.
                if (TypicalOperation != null)
                    if (CutOfHistory.PHID != null)
                    {
                        var phases = TypicalOperation.TypicalPhasesInOperation;
                        result = phases.Where(p => p.IdInOperation == CutOfHistory.PHID).FirstOrDefault();
                    }

                return result;
            }
        }

        protected override void OnInitialize()
        {
            try
            {
                // Exactly one operation document is required: none and several raise different
                // error codes. A document without a primary object ID raises a third error.
                if (ScriptState.OperationDocuments.Count == 0)
                {
                    throw new RGeneralException("VBS04", ScriptState.OPID.ToString());
                }

                if (ScriptState.OperationDocuments.Count > 1)
                {
                    throw new RGeneralException("OPERDOC004", ScriptState.OPID.ToString());
                }

                var opDoc = ScriptState.OperationDocuments[0];

                decimal? cutOfHistoryId = opDoc.PrimaryObjectID;

                //Получение элемента истории
                if (cutOfHistoryId == null)
                    throw new RGeneralException("Не найден ИД элемента истории");

                // The setter's notifications fire at this assignment, before Load fills the
                // element.
                CutOfHistory =
                    new RCutOfHistory((decimal)cutOfHistoryId);
                CutOfHistory.Load();
            }
            catch (RGeneralException ex)
            {
                // The errors are shown to the user, copied into the script state for the caller,
                // and the activity is terminated. Base initialization still runs afterwards.
                // Exceptions other than RGeneralException are not caught here.
                ShowErrors(ex.ErrorCollection);
                ScriptState.ErrorCollection.AddRange(ex.ErrorCollection);
                Activity.Terminate();
            }
            base.OnInitialize();
        }

        protected override void OnClose()
        {
            // Closing leaves USER_CANCEL as the only error in the script state.
            ScriptState.ErrorCollection.Clear();
            ScriptState.AddError("USER_CANCEL", string.Empty);
            base.OnClose();
        }

        private void ShowObject()
        {
            // Both getters return cached results after their first lookup, so this starts the
            // operation found then, together with its one-entry parameter list.
            OperationEngineHelper.StartBankOperation(ShowObjectTypicalOperation, ShowObjectTypicalOperationParameterList);
        }

        private bool CanShowObject()
        {
            return ShowObjectTypicalOperation != null;
        }

        public ICommand ShowObjectCommand
        {
            get
            {
                // Each read creates a new command. CanShowObject enables it only when a card
                // operation was found and permitted.
                return new RDelegateCommand(ShowObject, CanShowObject);
            }
        }
    }
}
