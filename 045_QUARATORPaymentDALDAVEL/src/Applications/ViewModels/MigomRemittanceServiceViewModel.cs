/*
 * A modal edit form loads one MIGOM remittance service object from the single operation document
 * in the script state, shows it, and in edit mode saves it with a user-entered reason and
 * inspector. The constructor finds and loads the object. If lookup fails, it records errors and
 * terminates the activity. OnInitialize then resolves the message box service, which OnOkCommand
 * needs for its confirmation dialogs. The read-only flag from the activity decides whether the
 * reason and inspector come from the stored remittance or from the user and current session.
 * Saving runs in one transaction, and the window closes only after a commit or when the user
 * agrees to close an unchanged form.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Activity.Core;
using QUARATOR.Business.ProviderServices;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Money;
using QUARATOR.Business.Payment;
using QUARATOR.Business.Address;
using QUARATOR.Business.Legal;
using QUARATOR.Business.BankOperation;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.Business.BankTopology;
using QUARATOR.BusinessFactory;
using QUARATOR.Unity.Core;
using QUARATOR.External_System;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Модель списка функций сервиса переводов МИГОМ
    /// </summary>
    internal class MigomRemittanceServiceViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// These are the only two primary object type IDs the constructor accepts. Any other type
        /// ID raises an error naming the rejected value.
        /// </summary>
        private const int REMITTANCE_IN = 634;
        private const int REMITTANCE_OUT = 635;

        /// <summary>
        /// Set once in the constructor and not reassigned afterwards. It stays null when the
        /// constructor records errors and terminates the activity.
        /// </summary>
        private RServiceMigomRemittance remittance;
        private IMessageBoxService messageboxService;

        /// <summary>
        /// Captured from the activity at construction. It decides what IsEnabled, IsReadOnly,
        /// EditReason and EditUser return.
        /// </summary>
        private bool isReadOnly;

        #region Поля для соответствующих свойств

        private string editReason = string.Empty;
        /// <summary>
        /// Makes the stored error message load into editReason only on the first read. Values set
        /// later through the setter are then not overwritten on the next read.
        /// </summary>
        private bool initEditReason = false;
        private RUser editUser;
        private RLegal legal;
        #endregion

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="activity">активность</param>
        public MigomRemittanceServiceViewModel(IActivity activity)
            : base(activity)
        {
            // Read before the try block, so only an RGeneralException from the document lookup
            // below becomes script errors.
            isReadOnly = ((MigomRemittanceServiceActivity)Activity).IsReadOnly.Value.Value;

            try
            {
                // Exactly one operation document is required. For example, a count of 0 or 2 goes
                // to the else branch and raises the count error.
                if (ScriptState.OperationDocuments.Count == 1)
                {
                    decimal id = ((IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID;
                    long typeID = ScriptState.OperationDocuments[0].PrimaryObjectTypeID;

                    if (typeID != REMITTANCE_IN && typeID != REMITTANCE_OUT)
                        throw new RGeneralException(
                            "Неверный тип объекта в основном элементе (" + typeID + ")");
                    else
                        remittance = RBusinessObjectFactory.Current.GetObject(id, typeID) as RServiceMigomRemittance;
                }
                else
                    throw new RGeneralException(
                        "Количество операционных документов по операции не равно одному");
            }
            catch (RGeneralException ex)
            {
                // Errors go into the script state and the activity is terminated instead of the
                // exception propagating. The remittance field stays unset.
                ScriptState.ErrorCollection.AddRange(ex.ErrorCollection);
                Activity.Terminate();
            }
        }

        /// <summary>
        /// Сервис переводов МИГОМ
        /// </summary>
        public RServiceMigomRemittance Remittance
        {
            get { return remittance; }
        }

        /// <summary>
        /// Состояние перевода
        /// </summary>
        public IState RemittanceState
        {
            get { return remittance.State; }
        }

        /// <summary>
        /// Признак того, что поля в окне могут быть доступны для редактирования
        /// </summary>
        public bool IsEnabled
        {
            get { return !isReadOnly; }
        }

        /// <summary>
        /// Признак того, что перевод находится в режиме "Только для чтения"
        /// </summary>
        public bool IsReadOnly
        {
            get { return isReadOnly; }
        }

        /// <summary>
        /// Коллекция обслуживаемых валют
        /// </summary>
        public RCurrencyCollection ServicingCurrency
        {
            get { return RCurrencyCollection.CurrencyServicingCollection; }
        }

        /// <summary>
        /// Коллекция стран
        /// </summary>
        public ICountryCollection Countries
        {
            get { return RCountryCollection.CountryCollection; }
        }

        /// <summary>
        /// ID связанного платежа места оказания услуги
        /// (null при его отсутствии)
        /// </summary>
        public decimal? LinkedServiceID
        {
            get
            {
                // An ID of 0 means no linked service, so it is reported as null rather than 0.
                if (remittance.LinkedProviderService.ID != 0)
                    return remittance.LinkedProviderService.ID;
                return null;
            }
        }

        /// <summary>
        /// Юр. лицо места оказания услуги
        /// </summary>
        public RLegal AgentLegal
        {
            get
            {
                // Built from the agent's owner on first access and cached for later reads.
                if (legal == null)
                    legal = new RLegal(remittance.Agent.Owner);
                return legal;
            }
        }

        /// <summary>
        /// Причина создания "корявого" перевода
        /// </summary>
        public string EditReason
        {
            get
            {
                // In read-only mode the first read returns the stored error message. In edit mode
                // it starts as an empty string until the user sets it.
                if (isReadOnly && !initEditReason)
                {
                    editReason = remittance.Remittance.ErrorMessage;
                    initEditReason = true;
                }
                return editReason;
            }
            set { editReason = value; }
        }

        /// <summary>
        /// Пользователь, проверяющий "корявый" перевод
        /// </summary>
        public RUser EditUser
        {
            get
            {
                // Recomputed and stored on every read. OnOkCommand writes the editUser field as
                // the inspector, so the save uses whatever value the last read left there.
                if (isReadOnly)
                    editUser = remittance.Remittance.Inspector;
                else
                    editUser = (RUser)ScriptState.User;
                return editUser;
            }
        }

        /// <summary>
        /// Сервис, к которому относится перевод
        /// </summary>
        public RAnyService Service
        {
            get { return Remittance.TypicalService; }
        }

        #region Переопределённые методы
        protected override void OnInitialize()
        {
            base.OnInitialize();
            try
            {
                // A resolution failure records error U0001 with the requested type name and
                // terminates the activity.
                messageboxService = ServiceLocator.Instance.Resolve<IMessageBoxService>();
            }
            catch (ResolutionFailedException ex)
            {
                ScriptState.AddError("U0001", ex.RequestedTypeName);
                Activity.Terminate();
            }
        }
        #endregion

        /// <summary>
        /// Проверяет заполнение причины редактирования
        /// </summary>
        private void Validate()
        {
            RErrorCollection errorCollection = new RErrorCollection();

            // Null and empty strings are both rejected. A reason made only of spaces passes this
            // check.
            if (EditReason == null || EditReason == string.Empty)
                errorCollection.Add(new RGeneralException("Не задана причина редактирования"));

            // All collected errors are thrown together as one RGeneralException. OnOkCommand
            // catches it and shows the errors to the user.
            if (!errorCollection.IsEmpty)
                throw new RGeneralException(errorCollection);
        }


        /// <summary>
        /// OK is always enabled. Validation and confirmation happen inside OnOkCommand instead.
        /// </summary>
        protected override bool OnCanOkCommand()
        {
            return true;
        }
        /// <summary>
        /// Сохраняет перевод после подтверждения пользователем
        /// </summary>
        protected override void OnOkCommand()
        {
            bool closeWindow = false; // Закрываем ли окно после завершения операции

            // Saving is attempted only when the remittance reports changes. Otherwise the user is
            // only asked whether to close the form without saving.
            if (Remittance.NeedToSave)
            {
                try
                {
                    // Runs before the confirmation dialog, so a missing reason shows errors
                    // without asking the user to confirm.
                    Validate();

                    if (messageboxService.Show("Сохранить перевод?", "Внимание", MessageBoxServiceButton.YesNo,
                        MessageBoxServiceImage.Question) == MessageBoxServiceResult.Yes)
                    {
                        using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
                        {
                            try
                            {
                                // The field assignments below and Save share this transaction, so
                                // a failure at any step is undone together by Rollback.
                                saveProvider.BeginTransaction(ScriptState);

                                // The reason, inspector and fundamental document ID must be
                                // assigned before Save so they are included in what is written.
                                // The document ID comes from ScriptState.SEID.
                                Remittance.New = true;
                                Remittance.Remittance.ErrorMessage = editReason;                                
                                remittance.Remittance.Inspector = editUser;                                
                                Remittance.FundamentalDocumentID = ScriptState.SEID;

                                Remittance.Save(saveProvider);

                                saveProvider.Commit();

                                closeWindow = true;
                            }
                            catch (RGeneralException ex)
                            {
                                // Errors from the business layer keep their own collection. Any
                                // other exception below is rolled back the same way and shown as a
                                // single error built from its ToString text.
                                saveProvider.Rollback();
                                ShowErrors(ex.ErrorCollection);
                            }
                            catch (Exception ex)
                            {
                                saveProvider.Rollback();
                                ShowErrors(new RGeneralException(ex.ToString()).ErrorCollection);
                            }
                        }
                    }
                }
                catch (RGeneralException ex)
                {
                    ShowErrors(ex.ErrorCollection);
                }
            }
            else
                if (messageboxService.Show("В процессе редактирования параметры перевода не изменились, " +
                "закрыть форму редактирования?", "Внимание",
                MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question) == MessageBoxServiceResult.Yes)
                    closeWindow = true;

            // The base OK handling, which closes the window, runs only after a successful commit
            // or when the user agrees to close an unchanged form. Validation errors, save failures
            // and a "No" answer all leave the window open.
            if (closeWindow)
                base.OnOkCommand();
        }
    }
}
