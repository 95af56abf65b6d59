/*
 * Drives the edit form for one client identification document type. The constructor reads the
 * read-only flag and an optional type ID from the activity. It then either creates a new type with
 * the next free non-standard ID or loads the existing one, and the bound properties read and write
 * that object directly. OK and Delete each ask for confirmation and run one save-provider
 * transaction. They call the base OK handler only after a commit, so the form stays open when
 * saving or deleting fails. Both commands use the message box service resolved in the constructor.
 */
using System;
using System.Windows;

using QUARATOR.Activity.Core;
using QUARATOR.Business.Address;
using QUARATOR.Business.Client;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Client.DALDAVEL.Applications.Activities;

namespace QUARATOR.Client.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Класс, отвечающий за взаимодействие с представлением "Параметры документов для идентификации клиента (редактирование)"
    /// </summary>
    public class ClientIdentDocTypesEditViewModel : RBaseEditablePhaseViewModel
    {
        private IMessageBoxService messageboxService;
        private bool isReadOnly;

        /// <summary>
        /// The object that every bound property reads and writes; it is set once in the
        /// constructor, then saved or deleted by the commands.
        /// </summary>
        private RClientIdentDocType clientIdentDocType;

        /// <summary>
        /// Новый документ
        /// </summary>
        private bool newDocument;

        public ClientIdentDocTypesEditViewModel(IActivity activity)
            : base(activity)
        {
            // ReadOnlyMode is unwrapped with .Value.Value, so that activity parameter must be set;
            // ClientIdentDocTypeID below may be null.
            IsReadOnly = ((ClientIdentDocTypesEditActivity)this.Activity).ReadOnlyMode.Value.Value;

            decimal? docTypeID = ((ClientIdentDocTypesEditActivity)this.Activity).ClientIdentDocTypeID.Value;
            // A missing ID means create mode; NewDocument stays false for every loaded type.
            if (docTypeID == null)
            {
                NewDocument = true;
            }

            if (newDocument == true)
            {
                this.ClientIdentDocType = new RClientIdentDocType(true);
                // Setting IsStandard to false assigns the ID through GetNextID, so a new type gets
                // an ID above 100; for example, with existing custom IDs 100 and 104 it gets 105.
                this.IsStandard = false;
            }
            else
            {
                // The decimal ID is cast to int for this constructor; the fields are filled only
                // by the Load call that follows.
                this.ClientIdentDocType = new RClientIdentDocType((int)docTypeID, 0);
                this.ClientIdentDocType.Load();
            }

            try
            {
                messageboxService = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<IMessageBoxService>();
            }
            catch (QUARATOR.Unity.Core.ResolutionFailedException e)
            {
                // If the service can't be resolved, error U0001 is recorded with the requested
                // type name and the activity is ended, since both commands call the service.
                this.ScriptState.AddError("U0001", e.RequestedTypeName);
                this.Activity.Terminate();
            }
        }
        
        #region ==================  P r o p e r t i e s  ==================

        public bool NewDocument
        {
            get
            {
                return this.newDocument;
            }
            set
            {
                this.newDocument = value;
                this.RaisePropertyChanged("NewDocument");
            }
        }
        
        public bool IsReadOnly
        {
            get
            {
                return this.isReadOnly;
            }
            set
            {
                this.isReadOnly = value;
                this.RaisePropertyChanged("IsReadOnly");
            }
        }

        public RClientIdentDocType ClientIdentDocType
        {
            get
            {
                return this.clientIdentDocType;
            }
            set
            {
                this.clientIdentDocType = value;
                this.RaisePropertyChanged("ClientIdentDocType");
            }
        }

        /// <summary>
        /// Standard and custom types are told apart only by ID: below 100 is standard. The setter
        /// doesn't store the flag; it replaces the ID with the next one in the chosen range, and
        /// the getter then reports the range of that ID.
        /// </summary>
        public bool IsStandard
        {
            get 
            {
                bool result = false;
                if (this.ClientIdentDocType.ID < 100)
                {
                    result = true;
                }
                return result;
            }
            set   
            {
                bool isStandard = value;
                this.ClientIdentDocType.ID = this.GetNextID(isStandard);
                this.RaisePropertyChanged("IsStandard");
            }    
        }

        public bool ForClientIdent
        {
            get
            {
                return this.ClientIdentDocType.ForClientIdent;
            }
            set
            {
                this.ClientIdentDocType.ForClientIdent = value;
                // ForMakeAgree is written together with ForClientIdent, so editing through this
                // property keeps both flags equal.
                this.ClientIdentDocType.ForMakeAgree = value;

                this.RaisePropertyChanged(() => ForClientIdent);
            }
        }
        #endregion

        #region ==================  M E T H O D S  ==================

        /// <summary>
        /// Scans every known type, takes the highest ID in the requested range and adds one.
        /// Standard IDs 3 and 7 give 8, and no standard IDs give 1. Custom IDs 100 and 104 give
        /// 105, and an empty custom range starts from 100, giving 101.
        /// </summary>
        private decimal GetNextID(bool isStandard)
        {
            RClientIdentDocTypeCollection list = RClientIdentDocTypeCollection.ClientIdentDocTypeCollection;
            decimal max = 0;

            foreach (RClientIdentDocType ident in list)
            {
               if (isStandard && ident.ID < 100 && ident.ID > max)
               {
                   max = ident.ID;
               }
               else if (!isStandard && ident.ID >= 100 && ident.ID > max)
               {
                   max = ident.ID;
               }
            }
            if (!isStandard && max == 0)
            {
                max = 100;
            }
            return max += 1;
        }
        #endregion

        #region  ==================  C O M M A N D S  ==================

        /// <summary>
        /// Может ли отработать команда Ok (это по умолчанию следует переопределять, чтобы команда Ok была доступной, если данные помещенные в форму, можно сохранить)
        /// </summary>
        protected override bool OnCanOkCommand()
        {
            // OK is available whenever the form isn't read-only, whether or not anything was
            // changed.
            return !IsReadOnly;
        }

        /// <summary>
        /// Команда Ok
        /// сохранить
        /// </summary>
        protected override void OnOkCommand()
        {
            // Set only after a commit; at the end it decides whether the base OK handler runs.
            bool applyOnOK = false;

            if (messageboxService.Show("Сохранить параметры документа?", "Внимание", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question) == MessageBoxServiceResult.Yes)
            {
                using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    try
                    {
                        saveProvider.BeginTransaction(this.ScriptState);

                        // Every type saved here loses IsEditable unless it is an internal service
                        // document.
                        if (ClientIdentDocType.IsEditable && !ClientIdentDocType.IsInternalServiceDocument)
                        {
                            ClientIdentDocType.IsEditable = false;
                        }

                        // A serial or number that isn't used has its input mask and validation
                        // pattern blanked before saving.
                        if (ClientIdentDocType.IsSerialNotUsed)
                        {
                            ClientIdentDocType.SerialInputMask = String.Empty;
                            ClientIdentDocType.SerialValidationRegex = String.Empty;
                        }

                        if (ClientIdentDocType.IsNumberNotUsed)
                        {
                            ClientIdentDocType.NumberInputMask = String.Empty;
                            ClientIdentDocType.NumberValidationRegex = String.Empty;
                        }
                        // A type used for client identification must be linked to at least one
                        // residency kind: non-resident, resident or stateless. Otherwise the
                        // thrown RGeneralException reaches the handler below before anything is
                        // saved.
                        if (ClientIdentDocType.ForClientIdent == true && 
                            ClientIdentDocType.IsForClientNonResident == false && 
                            ClientIdentDocType.IsForClientResident == false &&
                            ClientIdentDocType.IsForStateLessClient == false)
                        {
                            throw new RGeneralException("Для документов удостоверяющих личность, не указана связь с резидентностью клиента");
                        }

                        this.ClientIdentDocType.Save(saveProvider);
                        saveProvider.Commit();
                        applyOnOK = true;
                    }
                    catch (RGeneralException err)
                    {
                        if (saveProvider.IsTransactionActive)
                        {
                            saveProvider.Rollback();
                        }
                        // When ShowErrors returns true, the save is repeated once in a new
                        // transaction. The preparation steps and the residency check above are not
                        // run again.
                        bool warningAccepted = this.ShowErrors(err.ErrorCollection);
                        if (warningAccepted)
                        {
                            try
                            {
                                saveProvider.BeginTransaction(this.ScriptState);
                                this.ClientIdentDocType.Save(saveProvider);
                                saveProvider.Commit();
                                applyOnOK = true;
                            }
                            catch (RGeneralException e)
                            {
                                // On the retry, a failure that holds no error entries doesn't undo
                                // the save: an open transaction is committed, and the form can
                                // close.
                                if (e.ErrorCollection.GetOnlyErrorsCollection.Count > 0)
                                {
                                    if (saveProvider.IsTransactionActive)
                                    {
                                        saveProvider.Rollback();
                                    }
                                    this.ScriptState.ErrorCollection.Add(e);
                                    this.ShowErrors(e.ErrorCollection);
                                }
                                else
                                {
                                    if (saveProvider.IsTransactionActive)
                                    {
                                        saveProvider.Commit();
                                        applyOnOK = true;
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                if (saveProvider.IsTransactionActive)
                                {
                                    saveProvider.Rollback();
                                }
                                this.ScriptState.ErrorCollection.Add(e);
                                this.ShowErrors(e);
                            }
                        }
                    }
                    catch (Exception err)
                    {
                        // Any other exception rolls back an open transaction and is recorded in
                        // the script state and shown; applyOnOK stays false.
                        if (saveProvider.IsTransactionActive)
                        {
                            saveProvider.Rollback();
                        }
                        this.ScriptState.ErrorCollection.Add(err);
                        this.ShowErrors(err);
                    }
                }
            }

            if (applyOnOK)
            {
                base.OnOkCommand();
            }
        }

        private void DeleteDocument()
        {
            bool applyOnOK = false;

            // Deletion asks for its own confirmation; after a commit it closes the form through
            // the base OK handler, the same way a save does.
            if (messageboxService.Show("Удалить тип документа?", "Внимание", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question) == MessageBoxServiceResult.Yes)
            {
                using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    try
                    {
                        saveProvider.BeginTransaction(this.ScriptState);
                        this.ClientIdentDocType.Delete(saveProvider);
                        saveProvider.Commit();
                        applyOnOK = true;
                    }
                    catch (RGeneralException err)
                    {
                        saveProvider.Rollback();
                        this.ShowErrors(err.ErrorCollection);
                    }
                    catch (Exception err)
                    {
                        saveProvider.Rollback();
                        // An exception that isn't an RGeneralException is turned into text and
                        // wrapped in one, so ShowErrors can display it as an error collection.
                        this.ShowErrors(new RGeneralException(err.ToString()).ErrorCollection);
                    }
                }
            }

            if (applyOnOK)
            {
                base.OnOkCommand();
            }
        }

        private bool CanDeleteDocument()
        {
            // Delete follows the same read-only rule as OK.
            return !IsReadOnly;
        }

        /// <summary>
        /// Команда Delete
        /// </summary>
        public System.Windows.Input.ICommand DeleteCommand
        {
            // A new command object is built on every read; both of its delegates act on this
            // instance.
            get { return new RDelegateCommand(() => this.DeleteDocument(), () => this.CanDeleteDocument()); }
        }

        #endregion
    }
}
