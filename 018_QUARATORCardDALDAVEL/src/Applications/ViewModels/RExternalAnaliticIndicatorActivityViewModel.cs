/*
 * Lets the user fetch an analytic indicator from an external system, review which attributes it
 * changes, and save the resulting type. SyncCommand can run only for type ID 160 with the external
 * system constant "3CARDF". It starts a BackgroundWorker whose DoWork calls the service adapter
 * and stores the raw response in Answer. DoWork then builds a fresh RType from that response and
 * sorts the children of the structure attribute into added, deleted and modified entries.
 * RunWorkerCompleted re-enables the view and restores the status text. OK depends on both
 * IsEnabled and a built ClonedType, and VirtOnSave saves that ClonedType.
 */
namespace QUARATOR.Card.DALDAVEL.Applications.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;
    using System.ComponentModel;

    using QUARATOR.Core;
    using QUARATOR.ViewModel.Core;
    using QUARATOR.TypeManager;
    using QUARATOR.Business.TypeManager;
    using QUARATOR.Business.ExternalSystem;

    using Service;

    /// <summary>
    /// ViewModel активности, которая используется для редактирования аналитического индикатора,
    /// полученного из внешней системы
    /// </summary>
    public class RExternalAnaliticIndicatorActivityViewModel : RBaseEditablePhaseViewModel
    {
        #region Constructor

        /// <summary>
        /// Создает новый экземпляр
        /// </summary>
        /// <param name="activity">Активность, создавшая ViewModel</param>
        /// <param name="p_objExternalSystem">Внешняя система</param>
        /// <param name="p_nTypeID">Идентификатор типа</param>
        public RExternalAnaliticIndicatorActivityViewModel(QUARATOR.Activity.Core.IActivity activity, RExternalSystem p_objExternalSystem, decimal p_nTypeID)
            : base(activity)
        {
            // The constant name of this system is sent to the service and compared with "3CARDF"
            // in three places to decide whether syncing applies.
            this.ExternalSystem = p_objExternalSystem;
            // This initial status text is the same one that backgroundWorker_RunWorkerCompleted
            // restores after each sync.
            this.ReadyStateName = "Готов";
            this.TypeID = p_nTypeID;

            // These settings are read by the base phase view model for the OK action;
            // QuestionTitleOnOk holds the question text shown to the user before saving.
            this.UseStandardUserConfirmFramework = true;
            this.ConfirmQuestionOnOk = true;
            this.QuestionTitleOnOk = "Сохранить изменения?";
        }

        #endregion

        #region Commands

        private ICommand objSyncCommand;
        /// <summary>
        /// Команда синхронизации
        /// </summary>
        public ICommand SyncCommand
        {
            get
            {
                // The command is created on first access and reused afterwards. Its can-execute
                // check is SyncCommand_CanClick, so it is unavailable for any other type or
                // system.
                if (this.objSyncCommand == null)
                    this.objSyncCommand = new RDelegateCommand(this.SyncCommand_Click, this.SyncCommand_CanClick);
                return this.objSyncCommand;
            }
        }

        private ICommand objViewAnswerCommand;
        /// <summary>
        /// Команда просмотра ответа, полученного от внешней системы
        /// </summary>
        public ICommand ViewAnswerCommand
        {
            get
            {
                // The command is created on first access and reused afterwards. It has no
                // can-execute delegate of its own.
                if (this.objViewAnswerCommand == null)
                    this.objViewAnswerCommand = new RDelegateCommand(this.ViewAnswerCommand_Click);
                return this.objViewAnswerCommand;
            }
        }

        private ICommand objCloseViewAnswerCommand;
        /// <summary>
        /// Команда закрытия просмотра ответа, полученного от внешней системы
        /// </summary>
        public ICommand CloseViewAnswerCommand
        {
            get
            {
                if (this.objCloseViewAnswerCommand == null)
                    this.objCloseViewAnswerCommand = new RDelegateCommand(this.CloseViewAnswerCommand_Click);
                return this.objCloseViewAnswerCommand;
            }
        }

        #endregion

        #region TypeID

        private decimal nTypeID;
        /// <summary>
        /// Идентификатор типа
        /// </summary>
        public decimal TypeID
        {
            get { return this.nTypeID; }
            private set
            {
                this.nTypeID = value;
                this.RaisePropertyChanged(() => this.TypeID);
            }
        }

        #endregion

        #region ExternalSystem

        private RExternalSystem objExternalSystem;
        /// <summary>
        /// Внешняя система
        /// </summary>
        public RExternalSystem ExternalSystem
        {
            get { return this.objExternalSystem; }
            private set
            {
                this.objExternalSystem = value;
                this.RaisePropertyChanged(() => this.ExternalSystem);
            }
        }

        #endregion

        #region ReadyStateName 

        private string sReadyStateName;
        /// <summary>
        /// Имя готового состояния
        /// </summary>
        public string ReadyStateName
        {
            get { return this.sReadyStateName; }
            private set
            {
                this.sReadyStateName = value;
                this.RaisePropertyChanged(() => this.ReadyStateName);
            }
        }

        #endregion

        #region IsEnabled

        /// <summary>
        /// The field is nullable so that a view model nobody has touched reports enabled; the
        /// getter turns null into true on first read.
        /// </summary>
        private bool? bIsEnabled;
        /// <summary>
        /// Признак активности
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                if (!this.bIsEnabled.HasValue)
                    this.bIsEnabled = true;
                return this.bIsEnabled.Value;
            }
            private set
            {
                this.bIsEnabled = value;
                this.RaisePropertyChanged(() => this.IsEnabled);
                // IsOkEnabled is computed from IsEnabled, so its notification must be raised here
                // as well.
                this.RaisePropertyChanged(() => this.IsOkEnabled);
            }
        }

        #endregion

        #region SyncAnaliticIndicatorWorker

        private BackgroundWorker objSyncAnaliticIndicatorWorker;
        /// <summary>
        /// Асинхронная задача, которая перезагружает информацию об аналитическом индикаторе, полученном от внешней системы,
        /// строит типы на его основе и выводит изменение в интерфейс
        /// </summary>
        private BackgroundWorker SyncAnaliticIndicatorWorker
        {
            get
            {
                // The worker is created once and reused for every sync. Cancellation is turned
                // off, so a started sync always runs until RunWorkerCompleted.
                if (this.objSyncAnaliticIndicatorWorker == null)
                {
                    this.objSyncAnaliticIndicatorWorker = new BackgroundWorker();
                    this.objSyncAnaliticIndicatorWorker.DoWork += new DoWorkEventHandler(SyncAnaliticIndicatorWorker_DoWork);
                    this.objSyncAnaliticIndicatorWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
                    this.objSyncAnaliticIndicatorWorker.WorkerSupportsCancellation = false;
                }
                return this.objSyncAnaliticIndicatorWorker;
            }
        }

        #endregion

        #region StructureSystemName

        /// <summary>
        /// Системное имя атрибута в который вставляем данные из внешней системы
        /// </summary>
        private AttributeSystemName StructureSystemName
        {
            get
            {
                // Only type 160 paired with the system "3CARDF" has a target attribute; every
                // other combination yields None. The same condition appears in SyncCommand_Click
                // and SyncCommand_CanClick, so all three must change together.
                if (this.TypeID == 160 && this.ExternalSystem.ConstantName.StringID == "3CARDF")
                {
                    return AttributeSystemName.EXTERNAL_AI_3CARDF;
                }
                else
                    return AttributeSystemName.None;
            }
        }

        #endregion

        #region ClonedType

        private RType objClonedType;
        /// <summary>
        /// Скопированный тип
        /// </summary>
        private RType ClonedType
        {
            get { return this.objClonedType; }
            set
            {
                this.objClonedType = value;
                this.RaisePropertyChanged(() => this.ClonedType);
                // Setting or clearing the cloned type changes IsOkEnabled, so its notification is
                // raised here too.
                this.RaisePropertyChanged(() => this.IsOkEnabled);
            }
        }

        #endregion

        #region IsOkEnabled

        /// <summary>
        /// Признак активности выполнения операции
        /// </summary>
        public bool IsOkEnabled
        {
            get
            {
                // For example, after a successful sync IsEnabled is true and ClonedType is set, so
                // this returns true. While a sync runs, or after a failed one, one of the two
                // conditions is false.
                if (this.IsEnabled && this.ClonedType != null)
                    return true;
                else
                    return false;
            }
        }

        #endregion

        #region Answer

        private string sAnswer;
        /// <summary>
        /// Ответ, полученный от внешней системы
        /// </summary>
        public string Answer
        {
            get { return this.sAnswer; }
            private set
            {
                this.sAnswer = value;
                this.RaisePropertyChanged(() => this.Answer);
            }
        }

        #endregion

        #region IsAnswerViewerVisible

        private bool bIsAnswerViewerVisible;
        /// <summary>
        /// Признак видимости просмотра ответа, полученного от внешней системы
        /// </summary>
        public bool IsAnswerViewerVisible
        {
            get { return this.bIsAnswerViewerVisible; }
            private set
            {
                this.bIsAnswerViewerVisible = value;
                this.RaisePropertyChanged(() => this.IsAnswerViewerVisible);
            }
        }

        #endregion

        #region ChangedAtrributeList

        private List<RChangedAnaliticIndicatorVM> objChangedAtrributeList;
        /// <summary>
        /// Список измененных атрибутов аналитического индикатора
        /// </summary>
        public List<RChangedAnaliticIndicatorVM> ChangedAtrributeList
        {
            get { return this.objChangedAtrributeList; }
            private set
            {
                this.objChangedAtrributeList = value;
                this.RaisePropertyChanged(() => this.ChangedAtrributeList);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Обработчик нажатия на кнопку "Сохранить" на панели подтверждения
        /// </summary>
        /// <param name="provider">Провайдер, на котором выполняются операции</param>
        /// <param name="okCommandParam">Параметр команды</param>
        protected override void VirtOnSave(Common.IRSaveProvider provider, object okCommandParam)
        {
            // The long-action flag is reset in finally, so an exception from Save still clears it.
            this.IsLongAction = true;
            try
            {
                ((Common.RBaseObject)this.ClonedType).Save(provider);
            }
            finally
            {
                this.IsLongAction = false;
            }
        }

        /// <summary>
        /// Обработчик события "DoWork" bw
        /// </summary>
        /// <param name="sender">Источник события</param>
        /// <param name="e">Аргумент</param>
        private void SyncAnaliticIndicatorWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            List<RChangedAnaliticIndicatorVM> lstChanges = new List<RChangedAnaliticIndicatorVM>();
            // Clearing the previous results first disables OK through the ClonedType setter and
            // hides the old answer while the new request is in flight.
            this.ClonedType = null;
            this.Answer = null;

            // Setting this to false also lowers IsOkEnabled through the setter. It stays false
            // until RunWorkerCompleted sets it back to true.
            this.IsEnabled = false;
            this.ReadyStateName = "Отправка запроса";

            #region Посылка команды по получению аналитического индикатора из платежного шлюза

            // The provider comes from the shared pool and is disposed by the using block; it is
            // locked for the whole service call.
            using (Common.IRSaveProvider provider = Common.REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (provider)
                {
                    // The adapter sends the script state's operation ID and the system's constant
                    // name as input parameters and receives the answer as an output parameter.
                    RGetExternalAnaliticIndicatorAdapter adapter = new RGetExternalAnaliticIndicatorAdapter(this.ScriptState.OPID, this.ExternalSystem.ConstantName.StringID);
                    try
                    {
                        adapter.Execute(provider);
                        this.Answer = adapter.Response;
                    }
                    catch (Exception ex)
                    {
                        // A failed request is reported here and not rethrown. Because Response is
                        // read only after Execute succeeds, Answer stays null and parsing
                        // continues with it.
                        this.ShowErrors(ex);
                    }
                }
            }

            #endregion

            #region Разбор полученного ответа

            this.ReadyStateName = "Разбор ответа";
            // A new type for TypeID is filled from the raw answer. ClonedType is therefore
            // non-null from here on unless RunWorkerCompleted clears it.
            this.ClonedType = new RType(this.TypeID, true);
            this.ClonedType.FillAttributes3CardF(this.Answer);

            #region Расчет изменений в атрибутах аналитического индикатора
            {
                // The attribute named by StructureSystemName is the root whose direct children are
                // compared.
                var rootAnaliticInfoAttribute =
                    this.ClonedType.AllAttributes.FindBySystemName(this.StructureSystemName);

                // Each child lands in at most one group. Add needs New and not Deleted, Delete
                // needs Deleted and not New, and Modify needs NeedToSave with neither flag. For
                // example, a child that is both New and Deleted is not listed at all, and a New
                // child that also has NeedToSave is listed only as Add.
                lstChanges =
                (
                    from entry
                    in rootAnaliticInfoAttribute.ChildrenAttributes
                    where entry.New && !entry.Deleted
                    select new RChangedAnaliticIndicatorVM(entry, RAnaliticIndicatorChangeType.Add)
                )
                .ToList();

                // Deletions are appended after additions, so the list order is adds, then deletes,
                // then modifies.
                lstChanges.AddRange(
                (
                    from entry
                    in rootAnaliticInfoAttribute.ChildrenAttributes
                    where entry.Deleted && !entry.New
                    select new RChangedAnaliticIndicatorVM(entry, RAnaliticIndicatorChangeType.Delete)
                )
                .ToList());

                lstChanges.AddRange(
                (
                    from entry
                    in rootAnaliticInfoAttribute.ChildrenAttributes
                    where entry.NeedToSave && !(entry.New || entry.Deleted)
                    select new RChangedAnaliticIndicatorVM(entry, RAnaliticIndicatorChangeType.Modify)
                )
                .ToList());

                // The list is assigned once, after all three groups are collected, so the binding
                // sees a single complete replacement.
                this.ChangedAtrributeList = lstChanges;
            }
            #endregion

            #endregion
        }

        /// <summary>
        /// Обработчик события "RunWorkerCompleted" bw
        /// </summary>
        /// <param name="sender">Источник события</param>
        /// <param name="e">Аргумент</param>
        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // e.Error is set when DoWork throws, for example while parsing the answer. Any partly
            // built ClonedType is then dropped, so OK stays disabled.
            if (e.Error != null)
            {
                this.ClonedType = null;
                this.ShowErrors(e.Error);
            }
            // These lines run on success and failure alike, restoring the enabled state and the
            // ready status.
            this.IsEnabled = true;
            this.ReadyStateName = "Готов";
        }

        /// <summary>
        /// Обработчик нажатия на кнопку закрытия окна просмотра ответа, полученного от внешней системы
        /// </summary>
        private void CloseViewAnswerCommand_Click()
        {
            this.IsAnswerViewerVisible = false;
        }

        /// <summary>
        /// Обработчик нажатия на кнопку просмотра ответа, полученного от внешней системы
        /// </summary>
        private void ViewAnswerCommand_Click()
        {
            this.IsAnswerViewerVisible = true;
        }

        /// <summary>
        /// Обработчик нажатия на кнопку синхронизации
        /// </summary>
        private void SyncCommand_Click()
        {
            // The condition repeats SyncCommand_CanClick. The IsBusy check ignores a second click
            // while a sync is running, because BackgroundWorker.RunWorkerAsync throws if the
            // worker is already busy.
            if (this.TypeID == 160 && this.ExternalSystem.ConstantName.StringID == "3CARDF")
                try
                {
                    if (!this.SyncAnaliticIndicatorWorker.IsBusy)
                        this.SyncAnaliticIndicatorWorker.RunWorkerAsync();
                }
                catch (Exception ex)
                {
                    this.ShowErrors(ex);
                }
        }

        /// <summary>
        /// Обработчие проверки возможности нажать на кнопку синхронизации
        /// </summary>
        /// <returns>Да - если возможно нажать на кнопку, нет - в противном случае</returns>
        private bool SyncCommand_CanClick()
        {
            // This must stay in step with StructureSystemName; otherwise a sync could start with
            // no target attribute.
            if (this.TypeID == 160 && this.ExternalSystem.ConstantName.StringID == "3CARDF")
                return true;
            else
                return false;
        }

        #endregion
    }
}
