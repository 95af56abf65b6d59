/*
 * Drives creating, editing and deleting one credit-debt restructuring arrangement. In New mode the
 * constructor builds a fresh arrangement and either links it to the credit agreement whose id the
 * activity passes or marks that agreement as new. In other modes it loads the arrangement by
 * ArrangementID. State flags are derived from ApplicationState and CancelationReasonCode. Two
 * commands open the agreement or client view through an operation engine activity resolved per
 * call. Each activity's typical operation is looked up lazily, and IsLongAction stays on from
 * start until that activity raises Terminated. OK writes or deletes the arrangement by EditMode.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Windows.Input;

using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Document;
using QUARATOR.Business.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Documents.DALDAVEL.Applications.Activities;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.Unity.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Documents.DALDAVEL.Applications.Views;

namespace QUARATOR.Documents.DALDAVEL.Applications.ViewModels
{
    class DebtRestructArrangementViewModel : RBaseEditablePhaseViewModel
    {
        #region Конструктор
        public DebtRestructArrangementViewModel(IActivity activity)
            : base(activity)
        {
            // The cast throws InvalidCastException for any other activity type.
            _activity = (DebtRestructArrangementActivity) activity;
            // EditMode must be assigned here, before the branch below reads it to choose between
            // creating and loading.
            base.EditMode = _activity.WorkingMode;
            
            if (base.EditMode == QUARATOR.ViewModel.Core.ViewModelEditMode.New)
            {
                DebtRestructArrangement = REnvironment.Current.BusinessObjectFactory.CreateObject<RDebtRestructArrangement>();
                DebtRestructArrangement.New = true;

                // A positive AGID links the arrangement to that existing credit agreement.
                // Example: AGID 57 sets CreditAgreementId to 57, sets IsExternAgree and copies the
                // agreement's AgreeDeActivateDate into ExpDate, read after the id is assigned. A
                // null or non-positive AGID instead flags the arrangement's credit agreement as
                // new.
                if (_activity.AGID.HasValue && _activity.AGID.Value > 0)
                {
                    DebtRestructArrangement.CreditAgreementId = _activity.AGID.Value;
                    IsExternAgree = true;
                    DebtRestructArrangement.ExpDate = DebtRestructArrangement.CreditAgreement.AgreeDeActivateDate;
                }
                else
                {
                    DebtRestructArrangement.CreditAgreement.New = true;
                }

                // The registering user comes from the script state's EMID, and the number is
                // generated from the current local time. Every new arrangement starts in the
                // Created state.
                DebtRestructArrangement.RegUserId = _activity.ScriptState.EMID;
                DebtRestructArrangement.GenerateNumber(DateTime.Now);
                DebtRestructArrangement.ApplicationState = DebtRestructArrangeState.Created;
            }
            else
            {
                // Every non-New mode requires ArrangementID. Reading Value on an empty nullable
                // throws InvalidOperationException.
                DebtRestructArrangement = REnvironment.Current.BusinessObjectFactory.GetObject<RDebtRestructArrangement>(_activity.ArrangementID.Value);
            }

            // включить использование базовой диалоговой формы для подтверждения операций удаления и подтверждения
            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = true;
         
            QuestionTitleOnOk = _activity.WorkingMode == ViewModelEditMode.Delete
                                    ? "Удалить соглашение о реструктуризации кредита?"
                                    : "Сохранить изменения в записи по соглашению о реструктуризации кредита?";
        }
        #endregion

        #region Конструируемые контролы

        private DebtRestructArrangementActivity _activity;

        #endregion

        #region Релейтед-арг-соглашения

        /// <summary>
        /// The engine activity is kept in a field so its Terminated handler can unsubscribe from
        /// it. The typical operation field caches the lookup.
        /// </summary>
        private ITypicalOperation objShowAgreeTypicalOperation;
        private IOperationEngineActivity objShowAgreeActivity;

        #endregion

        #region Релейтед-арг-клиента

        private ITypicalOperation objShowClientTypicalOperation;
        private IOperationEngineActivity objShowClientActivity;

        #endregion

        #region Соглашение о реструктуризации кредита

        private RDebtRestructArrangement _debtRestructArrangement;
        /// <summary>
        /// Соглашение о реструктуризации кредита
        /// </summary>
        public RDebtRestructArrangement DebtRestructArrangement
        {
            get { return _debtRestructArrangement; }
            set
            {
                _debtRestructArrangement = value;
                RaisePropertyChanged(() => DebtRestructArrangement);
            }
        }

        public bool IsDebug { get { return REnvironment.Current.IsDebug; } }

        /// <summary>
        /// Признак того, что документ создан
        /// </summary>
        public bool IsCreated
        {
            get { return DebtRestructArrangement.ApplicationState == DebtRestructArrangeState.Created; }
        }

        /// <summary>
        /// Признак того, что документ рассмотрен и одобрен, активен
        /// </summary>
        public bool IsActive
        {
            get { return DebtRestructArrangement.ApplicationState == DebtRestructArrangeState.InUse; }
        }

        /// <summary>
        /// Признак того, что документ закрыт
        /// </summary>
        public bool IsClosed
        {
            get
            {
                // Closed covers two outcomes that CancelationReasonCode tells apart. Example:
                // Closed with code 3 makes IsCanceled true and IsClosed false, while Closed with
                // code 0 gives the reverse.
                return (DebtRestructArrangement.ApplicationState == DebtRestructArrangeState.Closed && 
                    !(DebtRestructArrangement.CancelationReasonCode > 0));
            }
        }

        /// <summary>
        /// Признак того, что документ отменен
        /// </summary>
        public bool IsCanceled
        {
            get
            {
                return (DebtRestructArrangement.ApplicationState == DebtRestructArrangeState.Closed &&
                    (DebtRestructArrangement.CancelationReasonCode > 0));
            }
        }

        /// <summary>
        /// Признак того, что существующий счет может быть выбран
        /// </summary>
        public bool IsSelectingAgree
        {
            get
            {
                // A new arrangement may pick an agreement only if none was supplied by the
                // activity. An edited one may pick only while it is still in the Created state.
                // Example: New mode with AGID 57 gives false.
                return ((IsNewObject && !IsExternAgree) ||
                     (IsEditObject && DebtRestructArrangement.ApplicationState == DebtRestructArrangeState.Created));
            }
        }

        private bool _isExternAgree;
        /// <summary>
        /// Признак того, что договор был выбран при создании соглашения о реструктуризации
        /// </summary>
        public bool IsExternAgree
        {
            get { return _isExternAgree; }
            set
            {
                // Notification fires only on an actual change, so repeated assignments of the same
                // value raise nothing.
                if (_isExternAgree != value)
                {
                    _isExternAgree = value;
                    NotifyPropertyChanged(() => IsExternAgree);
                }
            }
        }

        #endregion

        #region Типовая операция "Просмотр параметров договора"

        /// <summary>
        /// Типовая операция "Просмотр параметров договора"
        /// </summary>
        public ITypicalOperation ShowAgreeTypicalOperation
        {
            get
            {
                // Looked up by system name on the first read only and reused afterwards.
                if (objShowAgreeTypicalOperation == null)
                {
                    objShowAgreeTypicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.TLDC_CRDDTAG_PNDNG_STTNG_LS);
                }
                return objShowAgreeTypicalOperation;
            }
        }
        #endregion

        #region Типовая операция "Просмотр параметров клиента"

        /// <summary>
        /// Типовая операция "Просмотр параметров клиента"
        /// </summary>
        public ITypicalOperation ShowClientTypicalOperation
        {
            get
            {
                if (objShowClientTypicalOperation == null)
                {
                    objShowClientTypicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.TLD_CLIENT_DTLS);
                }
                return objShowClientTypicalOperation;
            }
        }
        #endregion

        #region Типовая операция "Выбор договора"
        private ITypicalOperation _getAgreeTypicalOperation;

        /// <summary>
        /// Типовая операция "Выбор договора"
        /// </summary>
        public ITypicalOperation GetAgreeTypicalOperation
        {
            get
            {
                if (this._getAgreeTypicalOperation == null)
                {
                    // Same lazy pattern: the operation for choosing an agreement is resolved once
                    // and cached.
                    this._getAgreeTypicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.TLDC_BLLNG_ON_CLCTNG_TRFF_LS);
                }

                return this._getAgreeTypicalOperation;
            }
        }
        #endregion

        #region Параметры типовой операции "Выбор договора"
        private RNamedNullableValueListBase _getAgreeTypicalOperationParameters;

        /// <summary>
        /// Параметры для типовой операции "Выбор договора"
        /// </summary>
        public RNamedNullableValueListBase GetAgreeTypicalOperationParameters
        {
            get
            {
                // The parameter list is built once and the same instance is returned on every
                // read, so any changes made to it by a caller persist.
                if (_getAgreeTypicalOperationParameters == null)
                {
                    _getAgreeTypicalOperationParameters = new RNamedNullableValueList();
                    _getAgreeTypicalOperationParameters.Add("bacplist", "~12");
                    _getAgreeTypicalOperationParameters.Add("scdelist", "~1");
                }
                return _getAgreeTypicalOperationParameters;
            }
        }
        #endregion

        #region Обработка соглашения
        /// <summary>
        /// Можно ли вызывать типовую операцию "Просмотр параметров договора"
        /// </summary>
        private bool CanShowAgree()
        {
            // The check uses the Agreement property and needs a positive ID, so an unsaved
            // agreement (ID 0) cannot be viewed.
            return (DebtRestructArrangement.Agreement != null &&
                    DebtRestructArrangement.Agreement.ID > 0);
        }

        /// <summary>
        /// Вызываем типовую операцию "Просмотр параметров договора"
        /// </summary>
        private void ShowAgree()
        {
            if (CanShowAgree())
            {
                RNamedNullableValueListBase objNamedValues = new RNamedNullableValueList();
                // The agreement id is passed as a string under the name GL_AGID.
                RNamedNullableValue objNamedValue = new RNamedNullableValue("GL_AGID", new StringWrapper(DebtRestructArrangement.Agreement.ID.ToString()));
                objNamedValues.Add(objNamedValue);

                // A new engine activity is resolved on every call and replaces the field. The
                // handler is attached and IsLongAction is set before Start, so a termination
                // raised during Start is still handled.
                objShowAgreeActivity = ServiceLocator.Instance.Resolve<IOperationEngineActivity>();
                objShowAgreeActivity.Terminated += objShowAgreeActivity_Terminated;
                IsLongAction = true;
                LongActionText = "Просмотр параметров договора";
                objShowAgreeActivity.Start(this.ShowAgreeTypicalOperation, objNamedValues);
            }
        }

        /// <summary>
        /// Закончил работу активити: "Просмотр параметров договора"
        /// </summary>
        /// <param name="sender"></param>
        private void objShowAgreeActivity_Terminated(IActivity sender) 
        {
            // Detaches from the activity held in the field and clears the long-action indicator
            // set in ShowAgree.
            objShowAgreeActivity.Terminated -= objShowAgreeActivity_Terminated;
            IsLongAction = false;
        }

        #endregion

        #region Обработка клиента
        /// <summary>
        /// Можно ли вызывать типовую операцию "Просмотр параметров клиента"
        /// </summary>
        private bool CanShowClient()
        {
            // Requires both an agreement and its owner, with a positive owner ID, before the
            // client view can open.
            return (DebtRestructArrangement.Agreement != null &&
                    DebtRestructArrangement.Agreement.Owner != null &&
                    DebtRestructArrangement.Agreement.Owner.ID > 0);
        }

        /// <summary>
        /// Вызываем типовую операцию "Просмотр параметров клиента"
        /// </summary>
        private void ShowClient()
        {
            if (CanShowClient())
            {
                RNamedNullableValueListBase objNamedValues = new RNamedNullableValueList();
                // The owner's id is passed as a string under the name clientlist.
                RNamedNullableValue objNamedValue = new RNamedNullableValue("clientlist", new StringWrapper(DebtRestructArrangement.Agreement.Owner.ID.ToString()));
                objNamedValues.Add(objNamedValue);

                // Same start sequence as ShowAgree: a fresh engine activity, the handler attached
                // and the long-action text shown before Start.
                objShowClientActivity = ServiceLocator.Instance.Resolve<IOperationEngineActivity>();
                objShowClientActivity.Terminated += objShowClientActivity_Terminated;
                IsLongAction = true;
                LongActionText = "Просмотр параметров клиента";
                objShowClientActivity.Start(this.ShowClientTypicalOperation, objNamedValues);
            }
        }

        /// <summary>
        /// Закончил работу активити: "Просмотр параметров клиента"
        /// </summary>
        /// <param name="sender"></param>
        private void objShowClientActivity_Terminated(IActivity sender)
        {
            // Detaches from the client activity held in the field and clears the indicator set in
            // ShowClient.
            objShowClientActivity.Terminated -= objShowClientActivity_Terminated;
            IsLongAction = false;
        }

        #endregion

        #region Переопределяемые методы

        protected override void VirtOnSave(QUARATOR.Common.IRSaveProvider provider, object okCommandParam)
        {
            // This branch tests EditMode directly, whereas OnCanOkCommand relies on IsDeleteObject
            // to enable OK for a deletion.
            if (EditMode == ViewModelEditMode.Delete)
            {
                DebtRestructArrangement.Delete(provider);
            }
            else
            {
                DebtRestructArrangement.Save(provider);
            }
            base.VirtOnSave(provider, okCommandParam);
        }

        protected override bool OnCanOkCommand()
        {
            // Changes held in SpecialAttributes count on their own. A new arrangement still needs
            // NeedToSave or changed special attributes for OK to be enabled.
            bool bNeedToSave = DebtRestructArrangement != null &&
                               DebtRestructArrangement.NeedToSave;

            bool bSpecialAttributesNeedToSave = DebtRestructArrangement != null &&
                                                DebtRestructArrangement.SpecialAttributes != null &&
                                                DebtRestructArrangement.SpecialAttributes.NeedToSave;
            return base.OnCanOkCommand() &&
                   (bNeedToSave ||
                    bSpecialAttributesNeedToSave ||
                    IsDeleteObject);
        }

        protected override void OnClose()
        {
            // Validation errors are cleared before the base close so none remain afterwards.
            ErrorCollection.Clear();
            base.OnClose();
        }

        #endregion

        #region Команды

        /// <summary>
        /// Вызывает типовою операцию: "Просмотр параметров договора"
        /// </summary>
        public ICommand ShowAgreeCommand
        {
            get
            {
                // Each read of the property builds a new command. Its can-execute delegate calls
                // CanShowAgree, so availability follows the current agreement.
                return new RDelegateCommand(
                    () => { ShowAgree(); },
                    () => { return CanShowAgree(); });
            }
        }

        /// <summary>
        /// Вызывает типовою операцию: "Просмотр параметров клиента"
        /// </summary>
        public ICommand ShowClientCommand
        {
            get
            {
                // Built the same way as ShowAgreeCommand; availability follows CanShowClient.
                return new RDelegateCommand(
                    () => { ShowClient(); },
                    () => { return CanShowClient(); });
            }
        }
        #endregion
    }
}
