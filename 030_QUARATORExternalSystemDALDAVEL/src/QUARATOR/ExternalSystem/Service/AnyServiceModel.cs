/*
 * Edits the list of services that belong to one provider. Setting ProviderSysName replaces
 * ServiceCollection with a new collection for that provider, and Service holds the entry being
 * edited, with EnableEdit derived from it. Add, Save and Delete handlers each have a CanExecute
 * partner: all require a provider, Delete also requires a selected service, and Save also requires
 * the collection to be changed and valid. Save writes the whole collection inside one transaction
 * from a pooled provider and commits or rolls back depending on ErrorMessage. SaveExecuted raises
 * CloseModel only when that save left no error.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Common;
using System.Windows;
using System.Windows.Input;

using QUARATOR.External_System;

using QUARATOR.Core;
using QUARATOR.Collection;
using QUARATOR.Data.PersistLayer.Core;
using QUARATOR.Funcs;
using System.Data.Common;
using QUARATOR.BankOperation;
using QUARATOR.TypeManager;


namespace QUARATOR.ExternalSystem.Service
{
    public class AnyServiceModel : RBasePhaseViewModel
    {
        /// <summary>
        /// Событие вызывается, если необходимо закрыть модель
        /// </summary>
        public event EventHandler CloseModel;
        
        /// <summary>
        /// Ключ гется из активити
        /// </summary>
        public int Owner;
        
        /// <summary>
        /// Провайдер услуг из тега T99 открытой схемы
        /// </summary>
        private string providerSysName;

        private string errorMessage;
        /// <summary>
        /// Свойство отображения возникшей ошибки
        /// </summary>
        public string ErrorMessage
        {
            get { return errorMessage; }
            set
            {
                errorMessage = value;
                RaisePropertyChanged("ErrorMessage");
            }
        }

        /// <summary>
        /// True only when Owner is zero; any other value gives false.
        /// </summary>
        public bool ShowAsServer
        {
            get
            {
                if (Owner == 0)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Свойство доступа к провайдеру услуг
        /// </summary>
        public string ProviderSysName
        {
            get { return providerSysName; }
            set
            {
                // The warning appears only when a provider was already chosen and its collection
                // reports unsaved changes. It does not cancel anything: the assignment still
                // proceeds and the old collection is replaced.
                if (providerSysName != null && ServiceCollection.Changed)
                {
                    MessageBox.Show("Список услуг провайдера " + providerSysName + " был изменен !\n Изменение провайдера без сохранения сделанных изменений приведет к потере изменений", "!!!!");
                }
                providerSysName = value;
                // A new collection is built on every assignment, even when the same name is
                // assigned again.
                ServiceCollection = new RAnyServiceCollection(providerSysName);
                RaisePropertyChanged("ProviderSysName");
                // ServiceCollection is an auto-property with no notification of its own, so its
                // change is announced here.
                RaisePropertyChanged("ServiceCollection");
            }
        }

        private RStandardCollection typicalServices;

        /// <summary>
        /// Свойство доступа к перечню типов операций для услуг
        /// </summary>
        public RStandardCollection TypicalServices
        {
            get
            {
                if (typicalServices == null)
                {
                    // Loaded on first read and kept in the field, so later reads return the same
                    // instance.
                    typicalServices = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TypicalServices);
                }
                return typicalServices;
            }
        }

        /// <summary>
        /// Свойство доступа к коллекции AnyService, определенных для текущего провайдера
        /// </summary>
        public RAnyServiceCollection ServiceCollection { get; set; }

        private RAnyService service;
        /// <summary>
        /// Свойство доступа к редактируемому сервису
        /// </summary>
        public RAnyService Service
        {
            get { return service; }
            set
            {
                service = value;
                RaisePropertyChanged("Service");
                // Editing is disabled for null or for a service flagged Deleted, and enabled
                // otherwise. EnableEdit has no setter, so this is the only place it changes, and
                // its notification is raised here by hand.
                if (service == null)
                {
                    enableEdit = false;
                }
                else
                    if (service.Deleted)
                        enableEdit = false;
                    else
                        enableEdit = true;
                RaisePropertyChanged("EnableEdit");
            }
        }

        private RTreeList_Collection treeList;

        /// <summary>
        /// Свойство доступа к дереву анализа (ЗАГЛУШКА)
        /// </summary>
        public RTreeList_Collection TreeList
        {
            get
            {
                // Created on first read and reused afterwards.
                if (treeList == null)
                    treeList = new RTreeList_Collection();
                return treeList;
            }
        }
        
        private bool enableEdit;
        public bool EnableEdit
        {
            get { return enableEdit; }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public AnyServiceModel(RBasePhaseActivity Activity)
            : base(Activity)
        {
        }

        #region AddCommand
        internal void AddExecuted(object sender, EventArgs e)
        {
            try
            {
                // Assigning through the property makes the new service current and turns
                // EnableEdit on before New and ProviderSysName are set on it.
                Service = new RAnyService();
                Service.New = true;

                MessageBox.Show("У новой услуги TypeID =0 необходимо вручную поставить необходимый TypeID в таблице J09", "Внимание");
                Service.ProviderSysName = ProviderSysName;
                ServiceCollection.Add(Service);
            }
            catch
            { }
        }

        /// <summary>
        /// Only a chosen provider is required, because choosing one also creates the collection
        /// that Add writes into.
        /// </summary>
        internal void CanAddExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ProviderSysName == null)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = true;
        }
        #endregion

        #region SaveCommand

        internal void SaveExecuted(object sender, EventArgs e)
        {
            Save();
            // Save clears ErrorMessage before it tries anything, so an empty value here means this
            // call succeeded.
            if (string.IsNullOrEmpty(ErrorMessage))
                if (CloseModel != null)
                    CloseModel(this, EventArgs.Empty);
        }

        /// <summary>
        /// Метод сохранения коллекции услуг
        /// </summary>
        private void Save()
        {
            // The provider is disposed when the block ends, after Commit or Rollback has run.
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                provider.BeginTransaction();
                // Cleared before the attempt, so an error left over from an earlier save cannot
                // force a rollback of this one.
                ErrorMessage = string.Empty;

                try
                {
                    ServiceCollection.Save(provider);
                }
                catch (Exception ex)
                {
                    // The full exception text goes to the protocol log, while only the short
                    // message is shown through ErrorMessage.
                    REnvironment.Current.Protocol.PutMessage(QUARATOR.Protocol.Core.RProtocolMessageTypes.Error, "Ошибка при сохранении RAnyServiceCollection\n" + ex.ToString());
                    ErrorMessage = ex.Message;
                }

                // ErrorMessage also serves as the success flag: any non-empty value set in the
                // catch leads to Rollback.
                if (string.IsNullOrEmpty(ErrorMessage))
                {
                    provider.Commit();
                }
                else
                {
                    provider.Rollback();
                }

            }
        }

        /// <summary>
        /// The checks run in order: provider and collection must exist, then the collection must
        /// report changes, and only then is Validate called. An unchanged collection therefore
        /// keeps Save disabled without being validated.
        /// </summary>
        internal void CanSaveExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ProviderSysName == null || ServiceCollection == null)
            {
                e.CanExecute = false;
                return;
            }

            if (!ServiceCollection.Changed)
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = ServiceCollection.Validate();
        }
        #endregion 

        /// <summary>
        /// The service is only flagged Deleted and then deselected. Setting Service to null also
        /// turns EnableEdit off.
        /// </summary>
        internal void DeleteExecuted(object sender, EventArgs e)
        {
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                Service.Deleted = true;
                Service = null;
            }
        }

        /// <summary>
        /// Requires both a chosen provider and a selected service.
        /// </summary>
        internal void CanDeleteExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ProviderSysName == null || Service == null)
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = true;
        }
    }
}
