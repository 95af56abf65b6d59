/*
 * Edits one SWIFT posting rule: its typical message, and lists of typical operation phases,
 * message fields and SWIFT error codes. The constructor reads the rule id, type id and work mode
 * from the activity. CurrentRule then creates or loads the rule on first use, and each list
 * property builds an observable copy of the matching rule collection. Add commands start a child
 * selection operation; its termination callback loads the chosen object by the returned id and
 * adds it on the UI dispatcher. Delete commands remove the selected item. Edits stay in the copies
 * until saveSWIFTRule writes them back into the rule inside a save transaction, commits, and
 * closes the form.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Threading;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Modeling;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;

using QUARATOR.Collection;
using QUARATOR.PresentationCore.Framework;
using QUARATOR.PresentationCore.ViewModels;
using QUARATOR.DataExport.DALDAVEL.Applications.Activities;
using QUARATOR.Business.TypeManager;
using QUARATOR.Controls;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Модель представления для формы правил SWIFT.
    /// </summary>
    public class RUserSWIFTRuleViewModel : ContextMenuViewModel
    {
        public RUserSWIFTRuleViewModel(IActivity activity)
            : base(activity)
        {
            // Each id falls back to -1 when the activity's value is null or holds no value.
            m_CurrentRuleID = (decimal)(((RUserSWIFTRuleActivity)Activity).RuleID == null || !((RUserSWIFTRuleActivity)Activity).RuleID.Value.HasValue ? -1 : ((RUserSWIFTRuleActivity)Activity).RuleID.Value.Value);
            m_CurrentRuleTypeID = (long)(((RUserSWIFTRuleActivity)Activity).RuleTypeID == null || !((RUserSWIFTRuleActivity)Activity).RuleTypeID.Value.HasValue ? -1 : ((RUserSWIFTRuleActivity)Activity).RuleTypeID.Value.Value);
            // WorkMode becomes -1 when absent, and CurrentRule then creates a new rule instead of
            // loading one.
            m_DecWorkMode = (decimal)(((RUserSWIFTRuleActivity)Activity).WorkMode == null || !((RUserSWIFTRuleActivity)Activity).WorkMode.Value.HasValue ? -1 : ((RUserSWIFTRuleActivity)Activity).WorkMode.Value.Value);
            Initialize();
        }
        #region Инициализация
        private void Initialize()
        {
            // Reading CurrentRule here forces the rule to be created or loaded. Assigning through
            // the CurrentTypicalMessage setter writes the same message back into the rule and
            // raises the change notification.
            this.CurrentTypicalMessage = this.CurrentRule.TypicalMessage;
        }
        #endregion
        #region Структура программы

        /// <summary>
        /// Work mode from the activity: -1 creates a blank rule, 3 loads an existing rule but flags
        /// it New, and any other value loads the rule for editing.
        /// </summary>
        private decimal m_DecWorkMode;
        // Поле ID объекта
        private decimal m_CurrentRuleID;
        // Поле ID типа объекта
        private long m_CurrentRuleTypeID;
        // Объект БТ "Правило проводок в SWIFT"
        private RSWIFTRule m_CurrentRule;
        /// <summary>
        /// Объект: Правило проводок в SWIFT
        /// </summary>
        public RSWIFTRule CurrentRule
        {
            get
            {
                if (m_CurrentRule == null)
                {
                    // Only a work mode of -1 skips the factory; all other modes fetch the rule by
                    // id and type id and then call Load.
                    if (m_DecWorkMode == -1)
                    {
                        m_CurrentRule = new RSWIFTRule();
                        m_CurrentRule.New = true;
                    }
                    else
                    {
                        m_CurrentRule = RBusinessObjectFactory.Current.GetObject(m_CurrentRuleID, m_CurrentRuleTypeID) as RSWIFTRule;
                        m_CurrentRule.Load();
                    }
                    // In mode 3, the object is flagged New after loading, so it keeps the loaded
                    // data.
                    if (m_DecWorkMode == 3) m_CurrentRule.New = true;
                }
                return m_CurrentRule;
            }
            set
            {
                m_CurrentRule = value;
            }
        }


        // Объект: Справочник типовых сообщений SWIFT
        private RStandardCollection m_TypicalMessages;
        /// <summary>
        /// Объект: Справочник типовых сообщений SWIFT
        /// </summary>
        public RStandardCollection TypicalMessages
        {
            get
            {
                // The directory is taken from the shared collection pull on first read and cached
                // in this instance.
                if (m_TypicalMessages == null) m_TypicalMessages = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.SWIFTTYPICALMESSAGE);
                return m_TypicalMessages;
            }
        }

        // Поле текущего типового сообщения
        private RStandardCollectionItem m_CurrentTypicalMessage = null;
        /// <summary>
        /// Текущее типовое сообщение
        /// </summary>
        public RStandardCollectionItem CurrentTypicalMessage
        {
            get
            {
                return m_CurrentTypicalMessage;
            }
            set
            {
                m_CurrentTypicalMessage = value;
                // Unlike the three lists, the typical message is written into the rule
                // immediately, not at save time.
                CurrentRule.TypicalMessage = m_CurrentTypicalMessage;
                RaisePropertyChanged(() => CurrentTypicalMessage);
            }
        }

        // Поле текущей ошибки
        private RStandardCollectionItem m_CurrentRuleError = null;
        /// <summary>
        /// Поле текущей ошибки
        /// </summary>
        public RStandardCollectionItem CurrentRuleError
        {
            get
            {
                return m_CurrentRuleError;
            }
            set
            {
                m_CurrentRuleError = value;
                RaisePropertyChanged(() => CurrentRuleError);
            }
        }

        // Поле текущего поля сообщения
        private RSWIFTMessageTypicalField m_CurrentField;
        /// <summary>
        /// Текущее поле
        /// </summary>
        public RSWIFTMessageTypicalField CurrentField
        {
            get
            {
                return m_CurrentField;
            }
            set
            {
                m_CurrentField = value;
                RaisePropertyChanged(() => CurrentField);
            }
        }

        // Поле текущей фазы типовой операции
        private RTypicalPhase m_CurrentTypicalPhase;
        /// <summary>
        /// Текущая фаза типовой операции
        /// </summary>
        public RTypicalPhase CurrentTypicalPhase
        {
            get
            {
                return m_CurrentTypicalPhase;
            }
            set
            {
                m_CurrentTypicalPhase = value;
                RaisePropertyChanged(() => CurrentTypicalPhase);
            }
        }

        // Поле коллекции фаз типовой операции текущего правила
        private ObservableCollection<ITypicalPhase> m_CurrentRuleTypicalPhases;
        /// <summary>
        /// Коллекция фаз типовой операции текущего правила
        /// </summary>
        public ObservableCollection<ITypicalPhase> CurrentRuleTypicalPhases
        {
            get
            {
                // The copy is built once from the rule's phases. Additions and removals change
                // only this copy until saveSWIFTRule.
                if (m_CurrentRuleTypicalPhases == null)
                {
                    m_CurrentRuleTypicalPhases = new ObservableCollection<ITypicalPhase>();
                    foreach (ITypicalPhase phase in CurrentRule.TypicalPhases)
                    {
                        m_CurrentRuleTypicalPhases.Add(phase);
                    }
                }
                return m_CurrentRuleTypicalPhases;
            }
            set
            {
                m_CurrentRuleTypicalPhases = value;
                RaisePropertyChanged(() => CurrentRuleTypicalPhases);
            }
        }

        // Поле коллекции полей
        private ObservableCollection<RSWIFTMessageTypicalField> m_CurrentRuleTypicalFields;
        /// <summary>
        /// Коллекция полей
        /// </summary>
        public ObservableCollection<RSWIFTMessageTypicalField> CurrentRuleTypicalFields
        {
            get
            {
                // The same copy-once rule applies to fields: the rule itself is rewritten only on
                // save.
                if (m_CurrentRuleTypicalFields == null)
                {
                    m_CurrentRuleTypicalFields = new ObservableCollection<RSWIFTMessageTypicalField>();
                    foreach (RSWIFTMessageTypicalField field in CurrentRule.TypicalFields)
                    {
                        m_CurrentRuleTypicalFields.Add(field);
                    }
                }
                return m_CurrentRuleTypicalFields;
            }
            set
            {
                m_CurrentRuleTypicalFields = value;
                RaisePropertyChanged(() => CurrentRuleTypicalFields);
            }
        }

        // Поле коллекции ошибок
        private ObservableCollection<RStandardCollectionItem> m_CurrentRuleSWIFTErrorsCollection;
        /// <summary>
        /// Коллекция ошибок
        /// </summary>
        public ObservableCollection<RStandardCollectionItem> CurrentRuleSWIFTErrorsCollection
        {
            get
            {
                // The error codes are copied once as well; saveSWIFTRule rewrites the rule's
                // collection from this list.
                if (m_CurrentRuleSWIFTErrorsCollection == null)
                {
                    m_CurrentRuleSWIFTErrorsCollection = new ObservableCollection<RStandardCollectionItem>();
                    foreach (RStandardCollectionItem error in CurrentRule.SWIFTErrorsCollection)
                    {
                        m_CurrentRuleSWIFTErrorsCollection.Add(error);
                    }
                }
                return m_CurrentRuleSWIFTErrorsCollection;
            }
            set
            {
                m_CurrentRuleSWIFTErrorsCollection = value;
                RaisePropertyChanged(() => CurrentRuleSWIFTErrorsCollection);
            }
        }
        #endregion

        #region Команды

        #region Команда удаления фазы
        /// <summary>
        /// Команда удаления фазы из списка
        /// </summary>
        public ICommand DeletePhaseCommand
        {
            get
            {
                // Each read of a command property returns a new RDelegateCommand that wraps the
                // private handler.
                return new RDelegateCommand(() =>
                {
                    deletePhaseFromList();
                });
            }
        }
        #endregion

        #region Команда добавления фазы
        /// <summary>
        /// Команда добавления фазы
        /// </summary>
        public ICommand AddPhaseCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    addPhaseToList();
                });
            }
        }
        #endregion

        #region Команда удаления поля
        /// <summary>
        /// Команда удаления поля из списка полей
        /// </summary>
        public ICommand DeleteFieldCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    deleteFieldFromList();
                });
            }
        }
        #endregion

        #region Команда добавления поля
        /// <summary>
        /// Команда добавления поля
        /// </summary>
        public ICommand AddFieldCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    addFieldToList();
                });
            }
        }
        #endregion

        #region Команда удаления ошибки
        /// <summary>
        /// Команда удаления ошибки из списка ошибок
        /// </summary>
        public ICommand DeleteSWIFTErrorCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    deleteSWIFTErrorToList();
                });
            }
        }
        #endregion

        #region Команда добавления ошибки
        /// <summary>
        /// Команда добавления ошибки
        /// </summary>
        public ICommand AddSWIFTErrorCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    addSWIFTErrorFromList();
                });
            }
        }
        #endregion

        /// <summary>
        /// Команда сохранения правила
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                // Saving runs synchronously inside the command, and the form closes only on
                // success.
                return new RDelegateCommand(() =>
                {
                    saveSWIFTRule();
                });
            }
        }


        #region Команда закрытия формы
        public ICommand СloseFormCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    closeForm();
                });
            }
        }

        #endregion
        #region Закрытие формы
        protected void closeForm()
        {
            // The form is closed first, and then USER_CANCEL is recorded in ErrorCollection.
            // saveSWIFTRule closes without adding it, which separates a cancel from a save.
            OnCloseCommand();
            ErrorCollection.Add(RError.USER_CANCEL);
        }
        #endregion
        #endregion

        #region Функции

        #region Удаление фазы типовой операции из списка
        /// <summary>
        /// Удаление выбранной фазы типовой операции из списка
        /// </summary>
        private void deletePhaseFromList()
        {
            // Invoke runs the removal synchronously on the UI thread. With no phase selected,
            // Remove gets null, returns false, and the list is unchanged.
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                CurrentRuleTypicalPhases.Remove(CurrentTypicalPhase);
            }));
        }
        #endregion

        #region Добавление фазы типовой операции в список
        /// <summary>
        /// Добавление фазы типовой операции.
        /// </summary>
        private void addPhaseToList()
        {
            try
            {
                RNamedNullableValueListBase listOfParams = new RNamedNullableValueList();
                // The child operation 1306 receives SelectObject=true; its outcome is handled in
                // FindPhaseActivity_Terminated.
                RNamedNullableValue selectObject = new RNamedNullableValue("SelectObject", new BoolWrapper(true));
                listOfParams.Add(selectObject);
                // Only errors raised while starting the operation are caught here. The chosen
                // phase arrives later, through the callback.
                base.StartChildOperation(1306, FindPhaseActivity_Terminated, listOfParams);
            }
            catch (RGeneralException rEx)
            {
                ShowErrors((IErrorCollection)rEx.ErrorCollection);
            }
            catch (Exception ex)
            {
                ShowErrors((IErrorCollection)new RGeneralException(ex.ToString()).ErrorCollection);
            }
        }

        private void FindPhaseActivity_Terminated(IActivity sender)
        {
            // Results other than SUCCESS are ignored, so the list stays as it was.
            if (sender.Result.Status == ActivityResultStatus.SUCCESS)
            {
                // The result value is converted to text and parsed as a decimal, for example "42"
                // becomes 42. Ids of 0 or below add nothing.
                decimal phase_id = decimal.Parse(((sender.Result.ResultObject as QUARATOR.Business.BankOperation.IBankOperationResult)).Value.ToString());
                if (phase_id > 0)
                {
                    RTypicalPhase phase = RBusinessObjectFactory.Current.GetObject(phase_id, RObjectStandardTypes.TypicalPhase) as RTypicalPhase;
                    if (phase != null)
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                this.CurrentRuleTypicalPhases.Add(phase);
                                // Assigning the collection to itself makes the setter raise
                                // PropertyChanged for the collection property after the Add.
                                this.CurrentRuleTypicalPhases = this.CurrentRuleTypicalPhases;
                                // The new phase becomes the selected one, so a following delete
                                // removes it.
                                this.CurrentTypicalPhase = phase;
                            }));
                    }
                }
            }
        }
        #endregion

        #region Удаление поля из списка
        /// <summary>
        /// Удаление выбранного поля из списка
        /// </summary>
        private void deleteFieldFromList()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                CurrentRuleTypicalFields.Remove(CurrentField);
            }));
        }
        #endregion

        #region Добавление поля в список
        /// <summary>
        /// Добавление поля.
        /// </summary>
        private void addFieldToList()
        {
            try
            {
                RNamedNullableValueListBase listOfParams = new RNamedNullableValueList();
                RNamedNullableValue selectObject = new RNamedNullableValue("SelectObject", new BoolWrapper(true));
                listOfParams.Add(selectObject);
                // The current message's StringID is passed as TypicalMessage. If no typical
                // message is selected, the NullReferenceException lands in the general catch below
                // and is shown as an error.
                RNamedNullableValue typicalMessage = new RNamedNullableValue("TypicalMessage", new StringWrapper(this.CurrentTypicalMessage.StringID));
                listOfParams.Add(typicalMessage);
                // Child operation 218522 returns the chosen field's id to
                // FindFieldActivity_Terminated.
                base.StartChildOperation(218522, FindFieldActivity_Terminated, listOfParams);
            }
            catch (RGeneralException rEx)
            {
                ShowErrors((IErrorCollection)rEx.ErrorCollection);
            }
            catch (Exception ex)
            {
                ShowErrors((IErrorCollection)new RGeneralException(ex.ToString()).ErrorCollection);
            }
        }

        private void FindFieldActivity_Terminated(IActivity sender)
        {
            if (sender.Result.Status == ActivityResultStatus.SUCCESS)
            {
                decimal field_id = decimal.Parse(((sender.Result.ResultObject as QUARATOR.Business.BankOperation.IBankOperationResult)).Value.ToString());
                if (field_id > 0)
                {
                    // The field is built and loaded directly from its id, not through the business
                    // object factory.
                    RSWIFTMessageTypicalField field = new RSWIFTMessageTypicalField(field_id);
                    field.Load();
                    if (field != null)
                        System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            this.CurrentRuleTypicalFields.Add(field);
                            this.CurrentRuleTypicalFields = this.CurrentRuleTypicalFields;
                            this.CurrentField = field;
                        }));
                }
            }
        }
        #endregion

        #region Удаление ошибки из списка
        /// <summary>
        /// Удаление выбранной ошибки из списка
        /// </summary>
        private void deleteSWIFTErrorToList()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                CurrentRuleSWIFTErrorsCollection.Remove(CurrentRuleError);
            }));
        }
        #endregion
        #region Добавление ошибки в список
        
        /// <summary>
        /// Добавление ошибки.
        /// </summary>
        private void addSWIFTErrorFromList()
        {
            try
            {
                RNamedNullableValueListBase listOfParams = new RNamedNullableValueList();
                RNamedNullableValue selectObject = new RNamedNullableValue("SelectObject", new BoolWrapper(true));
                listOfParams.Add(selectObject);
                RNamedNullableValue typicalMessage = new RNamedNullableValue("TypicalMessage", new StringWrapper(this.CurrentTypicalMessage.StringID));
                listOfParams.Add(typicalMessage);
                // Child operation 218523 receives the same two parameters as the field selection,
                // and its result goes to FindErrorActivity_Terminated.
                base.StartChildOperation(218523, FindErrorActivity_Terminated, listOfParams);
            }
            catch (RGeneralException rEx)
            {
                ShowErrors((IErrorCollection)rEx.ErrorCollection);
            }
            catch (Exception ex)
            {
                ShowErrors((IErrorCollection)new RGeneralException(ex.ToString()).ErrorCollection);
            }
        }

        private void FindErrorActivity_Terminated(IActivity sender)
        {
            if (sender.Result.Status == ActivityResultStatus.SUCCESS)
            {
                decimal error_id = decimal.Parse(((sender.Result.ResultObject as QUARATOR.Business.BankOperation.IBankOperationResult)).Value.ToString());
                if (error_id > 0)
                {
                    // The decimal id is passed through its text to become an int, for example 17
                    // becomes "17" and then 17. It is then looked up in the SWIFTErrorCodes
                    // collection; an id not found there yields null, and nothing is added.
                    RStandardCollectionItem err = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.SWIFTErrorCodes).FindByID(int.Parse(error_id.ToString()));
                    if (err != null) System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                this.CurrentRuleSWIFTErrorsCollection.Add(err);
                                this.CurrentRuleError = err;
                            }));
                }
            }
        }
        #endregion
        #region сохранение правила SWIFT
        /// <summary>
        /// Сохранение 
        /// </summary>
        private void saveSWIFTRule()
        {
            // The provider from the pool carries the transaction that wraps the whole save below.
            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
            try
            {
                provider.BeginTransaction(ScriptState);

                // Перепись полей в модель
                this.CurrentRule.TypicalFields.Clear();
                foreach (RSWIFTMessageTypicalField field in CurrentRuleTypicalFields)
                {
                    this.CurrentRule.TypicalFields.Add(field);
                }
                // Перепись ошибок в модель
                this.CurrentRule.SWIFTErrorsCollection.Clear();
                foreach (RStandardCollectionItem error in CurrentRuleSWIFTErrorsCollection)
                {
                    this.CurrentRule.SWIFTErrorsCollection.Add(error);
                }
                // Перепись фаз в модель
                this.CurrentRule.TypicalPhases.Clear();
                // Each phase is cast to RTypicalPhase. A list item of another ITypicalPhase type
                // throws InvalidCastException, which rolls the transaction back through the
                // general catch.
                foreach (RTypicalPhase phase in CurrentRuleTypicalPhases)
                {
                    this.CurrentRule.TypicalPhases.Add(phase);
                }

                // Save is followed by Commit, and the form closes only after both succeed.
                CurrentRule.Save(provider);
                // Пытаемся завершить транзакцию.
                provider.Commit();

                OnCloseCommand();

            }
            catch (RGeneralException ex)
            {
                // The transaction is rolled back and the message is rewrapped for display. The
                // form stays open, and the rule's collections already hold the copied lists.
                provider.Rollback();
                ShowErrors(
                    new RGeneralException(ex.Message, ex).ErrorCollection);
            }
            catch (Exception ex)
            {
                // Any other exception also rolls back, and it is shown under a fixed message with
                // the original exception attached.
                provider.Rollback();
                ShowErrors(
                    new RGeneralException("Ошибка заведения первичного документа", ex).ErrorCollection);
            }
        }
        #endregion
        #endregion
    }
}
