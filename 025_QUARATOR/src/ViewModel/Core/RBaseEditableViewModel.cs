using System;
using System.Collections.Generic;
using QUARATOR.Core;
using QUARATOR.View.Core;
using System.Windows;
using System.Windows.Input;
using System.Threading;
using QUARATOR.Common;
using QUARATOR.Core.Event;
using System.Linq.Expressions;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.Unity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.OperationEngine;

namespace QUARATOR.ViewModel.Core
{
    /// <summary>
    /// Базовый элемент редактируемой модели представления
    /// </summary>
    public abstract class RBaseEditableViewModel : RBaseViewModel, IEditableViewModel
    {
        /// <summary>
        /// Created lazily by the OkCommand getter; stays null until first read, so code that
        /// refreshes it must check for null.
        /// </summary>
        private RDelegateCommand m_OkCommand;
        private RErrorCollection m_ErrorCollection;
        private bool m_ConfirmQuestionOnOk;
        private bool m_UseStandardUserConfirmFramework;
        private string m_QuestionTitleOnOk;
        private bool _setDefaultSettingOnStart = true;
        /// <summary>
        /// ставить параметры по умолчанию в случае получения
        /// пустого результата при чтении настроек с сервера
        /// </summary>
        public bool SetDefaultSettingOnStart
        {
            get { return _setDefaultSettingOnStart; }
            set { _setDefaultSettingOnStart = value; }
        }
        private IUserSettingAdapter _userSettingAdapter;

        /// <summary>
        /// журнал настроек
        /// </summary>
        public IUserSettingAdapter UserSettingAdapter
        {
            get
            {
                // Creates the adapter only once both the name and Activity exist. Until then it
                // returns null and tries again on the next read.
                if (_userSettingAdapter == null && GetUnicName() != null && Activity != null)
                {
                    // Init receives SetSetting, so settings read from the server are handed to the
                    // overridable handler.
                    _userSettingAdapter = ServiceLocator.Instance.Resolve<IUserSettingAdapter>();
                    _userSettingAdapter.Init(GetUnicName(), SetSetting, Activity, SetDefaultSettingOnStart);
                }

                return _userSettingAdapter;
            }
        }

        /// <summary>
        /// Метод запроса состояния работы сценария
        /// </summary>
        /// <returns>Состояние работы сценария или null</returns>
        protected virtual IScriptState GetScriptState()
        {
            IPhaseActivity phActivity = this.Activity as IPhaseActivity;
            if (phActivity != null)
            {
                return phActivity.ScriptState;
            }
            return null;
        }

        /// <summary>
        /// Уникальное имя для журнала настроек
        /// </summary>
        /// <returns>Полное имя типа модели представления</returns>
        protected virtual string GetUnicName()
        {
            // The full type name is the settings key, so every instance of the same screen type
            // shares one settings entry.
            return string.Format("{0}", GetType().FullName);
        }

        /// <summary>
        /// Обработчик применения настройки пользователя
        /// </summary>
        /// <param name="setting"> Настройка</param>
        protected virtual void SetSetting(IUserSettingItem setting)
        {
        }

        /// <summary>
        /// Инициализирует экземпляр класса
        /// </summary>
        /// <param name="activity"> Элемент интерфейса работы элемента пользовательского интерфейса</param>
        public RBaseEditableViewModel(IActivity activity)
            : base(activity)
        {
            // свойство по умолчанию
            ConfirmQuestionOnOk = false;

            // свойство по умолчанию
            UseStandardUserConfirmFramework = false;

            // устанавливаем заголовок для выполнережния декларации по умолчанию
            QuestionTitleOnOk = "Сохранить объект?";

            // по умолчанию пользователь отменил выполнение
            SetResult(RActivityResult.Cancel);
        }

        /// <summary>
        /// Команда вызывающая метод OnOkCommand
        /// </summary>
        public ICommand OkCommand
        {
            get
            {
                // Double-checked lock on SyncObject, so concurrent first reads still create a
                // single command instance.
                if (m_OkCommand == null)
                {
                    lock (this.SyncObject)
                    {
                        if (m_OkCommand == null)
                        {
                            m_OkCommand = new RDelegateCommand(this.InternalOnOkCommand, this.InternalOnCanOkCommand);
                            m_OkCommand.Text = "Ok";
                        }
                    }
                }

                return m_OkCommand;
            }
        }

        /// <summary>
        /// обработчик запроса получения комманд
        /// </summary>
        /// <param name="inputCommands"></param>
        protected override void OnGetInputCommands(List<KeyBinding> inputCommands)
        {
            // Escape maps to Close and Return to Ok. Each key acts only while its command's
            // CanExecute returns true.
            inputCommands.Add(new KeyBinding(this.CloseCommand, Key.Escape, ModifierKeys.None));
            inputCommands.Add(new KeyBinding(this.OkCommand, Key.Return, ModifierKeys.None));
        }

        /// <summary>
        /// Интерфейс для работы с коллекцией ошибок или предупреждений объекта
        /// </summary>
        public IErrorCollection ErrorCollection
        {
            get
            {
                // Goes through the virtual handler, so a derived class can redirect every read and
                // write of errors to another collection.
                return OnGetErrorCollection();
            }
        }

        /// <summary>
        /// Устанавливает для объекта предупреждение
        /// </summary>
        /// <param name="errorCode"> Код предупреждения</param>
        /// <param name="errorParams"> Параметры предупреждения</param>
        public void SetWarning(string errorCode, string errorParams)
        {
            ErrorCollection.Add(new RWarning(errorCode, errorParams));
        }

        /// <summary>
        /// Устанавливает для объекта предупреждение
        /// </summary>
        /// <param name="errorCode"> Код предупреждения</param>
        public void SetWarning(string errorCode)
        {
            SetWarning(errorCode, string.Empty);
        }

        /// <summary>
        /// Устанавливает для объекта ошибку
        /// </summary>
        /// <param name="errorCode"> Код ошибки</param>
        /// <param name="errorParams"> Параметры ошибки</param>
        public void SetError(string errorCode, string errorParams)
        {
            ErrorCollection.Add(new RError(errorCode, errorParams));
        }

        /// <summary>
        /// Устанавливает для объекта ошибку
        /// </summary>
        /// <param name="errorCode"> Код ошибки</param>
        public void SetError(string errorCode)
        {
            SetError(errorCode, string.Empty);
        }


        /// <summary>
        /// Метод установки для объекта информации об ошибке 
        /// System.ArgumentNullException
        /// </summary>
        /// <param name="error"> Ошибка</param>
        public void SetErrorOrWarning(IError error)
        {
            // A null error is rejected instead of being stored in the collection.
            if (error == null)
            {
                throw new ArgumentNullException("error");
            }

            ErrorCollection.Add(error);
        }

        /// <summary>
        /// Обработчик запроса получения коллекции ошибок
        /// </summary>
        /// <returns> Интерфейс для работы с коллекцией ошибок или предупреждений 
        /// объекта</returns>
        protected virtual IErrorCollection OnGetErrorCollection()
        {
            // The local collection is created once per instance, on first request.
            RErrorCollection errorCollection = this.m_ErrorCollection;
            if (errorCollection == null)
            {
                errorCollection = new RErrorCollection();
                this.m_ErrorCollection = errorCollection;
            }

            return errorCollection;
        }

        /// <summary>
        /// Обработчик события
        /// </summary>
        /// <param name="evnt"> Событие</param>
        protected override void OnEvent(IEvent evnt)
        {
            // Every event makes the UI ask again whether Ok is available. This is skipped while
            // the command has not been created yet.
            if (m_OkCommand != null)
            {
                m_OkCommand.RaiseCanExecuteChanged();
            }

            base.OnEvent(evnt);
        }

        private bool InternalOnCanOkCommand(object param)
        {
            bool result = false;

            // A null parameter selects the parameterless overload. Derived classes must override
            // both overloads if the command is bound with and without a parameter.
            if (param == null)
            {
                result = OnCanOkCommand();
            }
            else
            {
                result = OnCanOkCommand(param);
            }

            return result;
        }

        /// <summary>
        /// Обработчик сигнала изменения режима если IsDeleteObject == true - 
        /// Запрос команды ОК заменяет текст на Удалить
        /// </summary>
        /// <param name="mode"> Режим, может быть: Добавление, Редактирование, Копирование
        /// или Просмотр</param>
        protected override void OnEditModeChanged(ViewModelEditMode mode)
        {
            // Only switches the text to the delete caption. Nothing here sets it back to "Ok" when
            // the mode changes again.
            if (IsDeleteObject)
            {
                ((this.OkCommand as RDelegateCommand)).Text = "Удалить";
            }
        }

        /// <summary>
        /// Обработчик запроса возможности выполнения команды Ok
        /// </summary>
        /// <returns> true - команда может быть выполнена</returns>
        protected virtual bool OnCanOkCommand()
        {
            // Ok is allowed only when there is no activity or it has finished starting, and the screen is
            // neither waiting nor in view-only mode.
            if (Activity == null || Activity.State == ActivityState.Started)
            {
                return (!IsWaiting && !IsViewObject);
            }

            return false;
        }

        /// <summary>
        /// Обработчик запроса возможности выполнения команды Ok
        /// </summary>
        /// <param name="okCommandParam"> Параметр, определяющий объект, который должен быть
        /// передан вызывающему приложению</param>
        /// <returns> true - команда может быть выполнена</returns>
        protected virtual bool OnCanOkCommand(object okCommandParam)
        {
            if (Activity == null || Activity.State == ActivityState.Started)
            {
                return (!IsWaiting && !IsViewObject);
            }
            return false;
        }

        /// <summary>
        /// Запрос метода Validate при начале выполнения команды на сохранение
        /// </summary>
        /// <param name="param"> Значение параметров не определено</param>
        private void Validate(object param)
        {
            if (param == null)
            {
                OnValidate();
            }
            else
            {
                OnValidate(param);
            }
        }

        /// <summary>
        /// Метод запрашиваемый при начале выполнения команды на сохранение без параметров
        /// </summary>
        protected virtual void OnValidate()
        {
        }

        /// <summary>
        /// Метод запрашиваемый при начале выполнения команды на сохранение 
        /// с учетом параметров 
        /// </summary>
        /// <param name="param"> Параметры</param>
        protected virtual void OnValidate(object param)
        {
        }

        /// <summary>
        /// Логическое значение. Подтверждать или нет на команде Ok
        /// </summary>
        public bool ConfirmQuestionOnOk
        {
            get
            {
                return m_ConfirmQuestionOnOk;
            }
            set
            {
                m_ConfirmQuestionOnOk = value;
                RaisePropertyChanged(() => ConfirmQuestionOnOk);
            }
        }

        /// <summary>
        /// Логическое значение. Используется или нет стандартная процедура подтверждения
        /// </summary>
        public bool UseStandardUserConfirmFramework
        {
            get
            {
                return m_UseStandardUserConfirmFramework;
            }
            set
            {
                m_UseStandardUserConfirmFramework = value;
                RaisePropertyChanged(() => UseStandardUserConfirmFramework);
            }
        }

        /// <summary>
        /// Метод-обработчик команды OkCommand
        /// </summary>
        /// <param name="param"> Значение параметров не определено</param>
        private void InternalOnOkCommand(object param)
        {
            IErrorCollection errCollBackup = new RErrorCollection();
            errCollBackup.AddRange(ErrorCollection);

            bool canOkCommand = true;

            if (InternalOnCanOkCommand(param))
            {

                // Errors from the previous attempt are dropped, so only this run's results count.
                ErrorCollection.Clear();

                // On the standard framework path, validation, confirmation and saving happen
                // inside InternalStandardUserConfirmFramework, so this path skips validating here.
                if (UseStandardUserConfirmFramework)
                {
                    if (param == null)
                    {
                        this.OnOkCommand();
                    }
                    else
                    {
                        this.OnOkCommand(param);
                    }
                    return;
                }

                // Temporary errors go in first so that validation adds to them rather than
                // replacing them.
                ErrorCollection.AddRange(GetTemporaryErrors);

                this.Validate(param);

                if (ErrorCollection.Count > 0)
                {
                    // ShowErrors returns whether to go on. When it returns false, OnOkCommand is
                    // not called.
                    canOkCommand = ShowErrors(ErrorCollection);
                }

                if (canOkCommand)
                {
                    // Cleared so that OnOkCommand starts with an empty collection.
                    ErrorCollection.Clear();
                    if (param == null)
                    {
                        this.OnOkCommand();
                    }
                    else
                    {
                        this.OnOkCommand(param);
                    }
                }
            }
        }

        /// <summary>
        /// Стандартная процедура подтверждения, проверки и сохранения объекта
        /// </summary>
        /// <param name="param"> Значение параметров не определено</param>
        /// <returns> true - объект сохранен</returns>
        protected bool InternalStandardUserConfirmFramework(object param)
        {
            bool result = false;

            bool processOk = true;

            // Only an explicit No stops the process. Any other dialog result carries on to
            // validation.
            if (ConfirmQuestionOnOk)
            {
                IMessageBoxService messageBoxService = ServiceLocator.Instance.Resolve<IMessageBoxService>();
                MessageBoxServiceResult messageBoxResult = messageBoxService.Show(QuestionTitleOnOk,
                    "Внимание",
                    MessageBoxServiceButton.YesNo,
                    MessageBoxServiceImage.Question);
                if (messageBoxResult == MessageBoxServiceResult.No)
                {
                    processOk = false;
                }
            }

            if (processOk)
            {
                // The collection is rebuilt from temporary errors plus this validation run.
                this.ErrorCollection.Clear();

                this.ErrorCollection.AddRange(GetTemporaryErrors);

                this.Validate(param);

                // Warnings alone do not block saving. Any real error stops before the transaction
                // and is shown.
                if (!this.ErrorCollection.ContainsOnlyWarnings)
                {
                    processOk = false;

                    ShowErrors(ErrorCollection);
                }


            }

            if (processOk)
            {
                // Runs only after confirmation and validation have passed. Its result decides
                // whether the activity terminates.
                result = InternalSave(param);
            }

            return result;
        }

        /// <summary>
        /// Строка. Заголовок вопроса, задаваемого при нажатии кнопки Ок
        /// </summary>
        public string QuestionTitleOnOk
        {
            get
            {
                return this.VirtGetQuestionTitleOnOk();
            }
            set
            {
                this.m_QuestionTitleOnOk = value;
                this.RaisePropertyChanged(() => this.QuestionTitleOnOk);
            }
        }

        /// <summary>
        /// Обработчик запроса заголовка вопроса, задаваемого при нажатии кнопки Ок
        /// </summary>
        /// <returns> Заголовок вопроса, задаваемый при нажатии кнопки Ок </returns>
        protected virtual string VirtGetQuestionTitleOnOk()
        {
            if (this.m_QuestionTitleOnOk != null)
            {
                return this.m_QuestionTitleOnOk;
            }
            return string.Empty;
        }

        /// <summary>
        /// Обработчик отката данных
        /// </summary>
        protected virtual void VirtOnRollback()
        {
        }

        /// <summary>
        /// Метод сохранения
        /// </summary>
        /// <param name="param"> Значение параметров не определено</param>
        /// <returns>Значение true - при успешном сохранении</returns>
        private bool InternalSave(object param)
        {
            bool result = false;
            Exception exception = null;
            IScriptState scriptState = this.GetScriptState();
            // The wait cursor is changed only on an STA thread. Background threads leave
            // Mouse.OverrideCursor alone.
            bool isSingleTread = (Thread.CurrentThread.GetApartmentState() == ApartmentState.STA);

            // The provider comes from a shared pool and is disposed at the end of the using block.
            // The lock serialises use of that provider object.
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (provider)
                {
                    // The previous cursor is remembered so the finally block can restore it
                    // instead of resetting it to null.
                    Cursor oldCoursor = null;
                    if (isSingleTread)
                    {
                        oldCoursor = Mouse.OverrideCursor;
                    }

                    // First attempt, with the flag false. The retry at the second BeginTransaction
                    // passes true.
                    provider.BeginTransaction(scriptState, false);
                    try
                    {
                        IsLongAction = true;
                        if (isSingleTread)
                        {
                            Mouse.OverrideCursor = Cursors.Wait;
                        }

                        // Object validation errors are put into the provider's collection, so the
                        // check after Save throws and rolls back.
                        IErrorCollection cError = ((RValidateableObject)this).Validate(provider);
                        if (cError != null)
                        {
                            provider.ErrorCollection.AddRange(cError);
                        }
                        Save(provider, param);

                        // On the first attempt any entry, warnings included, aborts the
                        // transaction.
                        if (provider.ErrorCollection.Count > 0)
                        {
                            throw new RGeneralException(provider.ErrorCollection);
                        }

                        provider.Commit();
                        result = true;
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                        // Rollback and VirtOnRollback run only if the transaction is still active,
                        // so the hook fires only after a real rollback.
                        if (provider.IsTransactionActive)
                        {
                            provider.Rollback();
                            VirtOnRollback();
                        }
                    }
                    finally
                    {
                        // Runs on success and failure alike, so the busy flag and cursor are
                        // always restored.
                        IsLongAction = false;
                        if (isSingleTread)
                        {
                            Mouse.OverrideCursor = oldCoursor;
                        }
                    }
                }

                if (exception != null)
                {
                    // The user's answer to the shown errors decides whether a second transaction
                    // is attempted.
                    bool canSaveNoKS = ShowErrors(exception);
                    if (canSaveNoKS)
                    {
                        // The first failure is cleared so that only the retry's outcome is
                        // reported at the end.
                        exception = null;

                        lock (provider)
                        {
                            Cursor oldCoursor = null;
                            if (isSingleTread)
                            {
                                oldCoursor = Mouse.OverrideCursor;
                            }

                            // On the retry the provider's collection is not checked before Commit.
                            // Only an exception stops the save.
                            provider.BeginTransaction(scriptState, true);
                            try
                            {
                                if (isSingleTread)
                                {
                                    Mouse.OverrideCursor = Cursors.Wait;
                                }

                                IErrorCollection cError = ((RValidateableObject)this).Validate(provider);
                                if (cError != null)
                                {
                                    provider.ErrorCollection.AddRange(cError);
                                }

                                Save(provider, param);
                                provider.Commit();
                                result = true;
                            }
                            catch (Exception exUp)
                            {
                                // A retry exception that holds only warnings is committed anyway
                                // and counts as success.
                                RErrorCollection cUp = new RErrorCollection(exUp);
                                if (!cUp.ContainsOnlyWarnings)
                                {
                                    // Only an exception with real errors is kept, shown and rolled
                                    // back.
                                    exception = exUp;
                                    if (provider.IsTransactionActive)
                                    {
                                        provider.Rollback();
                                        VirtOnRollback();
                                    }
                                }
                                else
                                {
                                    provider.Commit();
                                    result = true;
                                }
                            }
                            finally
                            {
                                if (isSingleTread)
                                {
                                    Mouse.OverrideCursor = oldCoursor;
                                }
                            }
                        }

                        if (exception != null)
                        {
                            ShowErrors(exception);
                        }
                    }
                }
            }


            // After a failure only errors, not warnings, are copied into the screen's collection.
            // A successful save leaves it untouched.
            if (!result && exception != null)
            {
                RErrorCollection col = new RErrorCollection(exception);
                ErrorCollection.AddRange(col.GetOnlyErrorsCollection);
            }

            return result;
        }

        /// <summary>
        /// Метод сохранения
        /// </summary>
        /// <param name="provider"> Контейнер транзакций</param>
        /// <param name="okCommandParam"> Параметры для команды Ok</param>
        public void Save(IRSaveProvider provider, object okCommandParam)
        {
            VirtOnSave(provider, okCommandParam);
        }

        /// <summary>
        /// Обработчик сохранения объекта
        /// </summary>
        /// <param name="provider"> Контейнер транзакций</param>
        /// <param name="okCommandParam"> Параметры для команды Ok</param>
        protected virtual void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
        }

        /// <summary>
        /// Обновляет состояние доступности команды Ok
        /// </summary>
        protected void ValidateOkCommand()
        {
            if (this.m_OkCommand != null)
            {
                this.m_OkCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Проверяет возможность активности команд для элемента пользовательского
        /// интерфейса
        /// </summary>
        protected override void ValidateCommands()
        {
            base.ValidateCommands();
            this.ValidateOkCommand();
        }

        /// <summary>
        /// Делегат вызова завершения пользовательского запроса
        /// </summary>
        /// <param name="activity"> Элемент интерфейса работы элемента пользовательского 
        /// интерфейса</param>
        protected override void OnChildModalActivityTerminate(IActivity activity)
        {
        }
    
        /// <summary>
        /// Метод-обработчик команды OkCommand
        /// </summary>
        /// <param name="param"> Значение параметров не определено или соответсвует параметрам
        /// переданым командой при создании</param>
        protected virtual void OnOkCommand(object param)
        {
            // Without the standard framework the activity always terminates.
            bool isTerminate = true;

            if (UseStandardUserConfirmFramework)
            {
                isTerminate = InternalStandardUserConfirmFramework(param);
            }

            if (isTerminate)
            {
                // Unlike the parameterless overload, this one does not check Activity for null
                // before terminating.
                Activity.Terminate();
            }
        }

        /// <summary>
        /// Метод-обработчик команды OkCommand вызывает метод InternalStandardUserConfirmFramework()
        /// если свойство UseStandardUserConfirmFramework равно true
        /// </summary>
        protected virtual void OnOkCommand()
        {
            bool isTerminate = true;

            if (UseStandardUserConfirmFramework)
            {
                isTerminate = InternalStandardUserConfirmFramework(null);
            }

            // Terminates only when saving succeeded (or was not required) and an activity exists.
            if (isTerminate && Activity != null)
            {
                Activity.Terminate();
            }
        }

        private List<IEditableViewModel> GetChildEditableViewModels()
        {
            List<IEditableViewModel> result = new List<IEditableViewModel>();
            // Collects only child activities that are visual and whose view model is editable.
            // Others are skipped.
            IActivityCollection childActivities = this.Activity.ChildActivities;
            foreach (IActivity activity in childActivities)
            {
                IVisualActivity visActivity = activity as IVisualActivity;
                if (visActivity != null)
                {
                    IEditableViewModel editModel = visActivity.ViewModel as IEditableViewModel;
                    if (editModel != null)
                    {
                        result.Add(editModel);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Запускает типовую дочернюю операцию
        /// </summary>
        /// <param name="operationName"> Системное имя операции</param>
        /// <param name="terminatedActiviteHandler"> Завершенный элемент пользовательского
        /// интерфейса</param>
        /// <param name="parameters"> Параметры</param>
        /// <returns> true - запущена успешно</returns>
        protected bool StartChildOperation(TypicalOperationSystemName operationName,
            QUARATOR.Activity.Core.TerminateEventHandler terminatedActiviteHandler, RNamedNullableValueListBase parameters)
        {
            return StartChildOperation(operationName, terminatedActiviteHandler, parameters, null);
        }

        /// <summary>
        /// Запускает типовую дочернюю операцию
        /// </summary>
        /// <param name="operationID"> Идентификатор типовой операции</param>
        /// <param name="terminatedActiviteHandler"> Завершенный элемент пользовательского
        /// интерфейса</param>
        /// <param name="parameters"> Параметры</param>
        /// <returns> true - запущена успешно</returns>
        protected bool StartChildOperation(decimal operationID,
            QUARATOR.Activity.Core.TerminateEventHandler terminatedActiviteHandler, RNamedNullableValueListBase parameters)
        {
            return StartChildOperation(operationID, terminatedActiviteHandler, parameters, null);
        }

        /// <summary>
        /// Запускает типовую дочернюю операцию
        /// </summary>
        /// <param name="operationName"> Системное имя операции</param>
        /// <param name="terminatedActiviteHandler"> Завершенный элемент пользовательского
        /// интерфейса</param>
        /// <param name="parameters"> Параметры</param>
        /// <param name="docs"> Коллекция бан. документов. Тип - IDraftOperationDocument. Можно указать null</param>
        /// <returns> true - запущена успешно</returns>
        protected bool StartChildOperation(TypicalOperationSystemName operationName,
            QUARATOR.Activity.Core.TerminateEventHandler terminatedActiviteHandler, RNamedNullableValueListBase parameters,
            ICollection<IDraftOperationDocument> docs)
        {
            bool result = false;

            #region getting TypicalOpertaion
            // Lookup failures are shown to the user and yield null, so the method returns false
            // without starting anything.
            ITypicalOperation typicalOpertaion = GetTypicalOperationByTypicalOperationSystemName(operationName);
            #endregion

            if (typicalOpertaion != null)
            {
                #region drawing bankoperation
                result = CreateBankOperation(typicalOpertaion, terminatedActiviteHandler, parameters, docs);
                #endregion
            }
            return result;
        }

        /// <summary>
        /// Запускает типовую дочернюю операцию
        /// </summary>
        /// <param name="operationID"> Идентификатор типовой операции</param>
        /// <param name="terminatedActiviteHandler"> Завершенный элемент пользовательского
        /// интерфейса</param>
        /// <param name="parameters"> Параметры</param>
        /// <param name="docs"> Коллекция бан. документов. Тип - IDraftOperationDocument. Можно указать null</param>
        /// <returns> true - запущена успешно</returns>
        protected bool StartChildOperation(decimal operationID,
            QUARATOR.Activity.Core.TerminateEventHandler terminatedActiviteHandler, RNamedNullableValueListBase parameters,
            ICollection<IDraftOperationDocument> docs)
        {
            bool result = false;

            #region getting TypicalOpertaion
            ITypicalOperation typicalOpertaion = GetTypicalOperationByTypicalOperationID(operationID);
            #endregion

            if (typicalOpertaion != null)
            {
                #region drawing bankoperation
                result = CreateBankOperation(typicalOpertaion, terminatedActiviteHandler, parameters, docs);
                #endregion
            }
            return result;
        }

        /// <summary>
        /// Метод получения типовой операции по её системному имени
        /// </summary>
        /// <param name="operationName"> Системное имя операции</param>
        /// <returns> Типовая операция</returns>
        protected ITypicalOperation GetTypicalOperationByTypicalOperationSystemName(TypicalOperationSystemName operationName)
        {
            ITypicalOperation result = null;
            try
            {
                // Exceptions are caught and shown here. The caller gets null instead of an
                // exception.
                result = REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(operationName);
            }
            catch (RGeneralException ex)
            {
                ShowErrors(ex.ErrorCollection);
            }
            catch (Exception ex)
            {
                // A non-domain exception is wrapped with its full text so that it can be shown
                // through the same error path.
                ShowErrors(new RGeneralException(ex.ToString()).ErrorCollection);
            }
            return result;
        }

        /// <summary>
        /// Метод получения типовой операции по её идентификатору
        /// </summary>
        /// <param name="typicalOperationID"> Идентификатор типовой операции</param>
        /// <returns>Типовая операция</returns>
        protected ITypicalOperation GetTypicalOperationByTypicalOperationID(decimal typicalOperationID)
        {
            ITypicalOperation result = null;

            try
            {
                // Decimal.ToInt64 drops the fraction, so 12.7 becomes 12. A value outside the long
                // range throws OverflowException, which is caught below.
                result = REnvironment.Current.SystemPreferences.TypicalOperationManager
                    .GetTypicalOperation(Decimal.ToInt64(typicalOperationID));
            }
            catch (RGeneralException ex)
            {
                ShowErrors(ex.ErrorCollection);
            }
            catch (Exception ex)
            {
                ShowErrors(new RGeneralException(ex.ToString()).ErrorCollection);
            }

            return result;
        }

        /// <summary>
        /// Метод создания банковской операции старта дочерней операции
        /// </summary>
        /// <param name="typicalOperation"> Типовая операция </param>
        /// <param name="terminatedActiviteHandler">  </param>
        /// <param name="parameters"> Параметры</param>
        /// <param name="docs"> Коллекция бан. документов. Тип - IDraftOperationDocument. </param>
        /// <returns> true - операция стартовала успешно</returns>
        protected bool CreateBankOperation(ITypicalOperation typicalOperation,
            QUARATOR.Activity.Core.TerminateEventHandler terminatedActiviteHandler, RNamedNullableValueListBase parameters,
            ICollection<IDraftOperationDocument> docs)
        {
            bool result = false;

            try
            {
                // Child operations always start on the environment's current operational date.
                OperationEngineHelper.StartBankOperation(REnvironment.Current.OperDate, typicalOperation,
                        docs, parameters, terminatedActiviteHandler);

                // True means only that the start call did not throw.
                result = true;
            }
            catch (RGeneralException ex)
            {
                ShowErrors(ex.ErrorCollection);
            }
            catch (Exception ex)
            {
                ShowErrors(new RGeneralException(ex.ToString()).ErrorCollection);
            }

            return result;
        }
    }
}
