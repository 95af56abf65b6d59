/*
 * Edit view model for a single RAnyService record, identified by the ID and system type given to
 * the constructor. The record is loaded lazily on first access to Service. TreeID reads and writes
 * the service's STRE field when the system type is "MIGOM" and its TREE field otherwise. The OK
 * command is enabled only for a loaded, changed and valid service. It saves inside one
 * transaction, then commits and terminates the owning activity, or rolls back and leaves the
 * editor open.
 */
using QUARATOR.External_System;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using System;
using System.Linq.Expressions;
using QUARATOR.Core;
using QUARATOR.Protocol.Core;

namespace QUARATOR.ExternalSystem.Service
{
    /// <summary>
    /// Модель вида редактирования 
    /// </summary>
    public class EditServiceModel : RBaseEditableViewModel
    {
        decimal treeID = 0;
        decimal serviceId;
        string systemType;

        /// <summary>
        /// ID TREE
        /// </summary>
        public decimal TreeID
        {
            get
            {
                // Zero counts as "not read yet", so while the value is 0 every get reads it from
                // Service again. That value also matches the "Не задано" entry in TreeList.
                if (treeID == 0)
                {
                    if (systemType == "MIGOM")
                        treeID = Service.STRE;
                    else
                        treeID = Service.TREE;
                }
                return treeID;
            }
            set
            {
                treeID = value;
                // A value is always written back to the field chosen by the system type. For
                // example, choosing "Не задано" writes 0, so the next get reads the field again.
                if (systemType == "MIGOM")
                    Service.STRE = treeID;
                else
                    Service.TREE = treeID;
                RaisePropertyChanged(() => TreeID);
            }
        }
        /// <summary>
        /// Тип системы
        /// </summary>
        public string SystemType
        {
            get { return systemType; }
        }

        RAnyService service;
        bool serviceLoadFailed;

        /// <summary>
        /// текущая услуга
        /// </summary>
        public RAnyService Service
        {
            get 
            {
                // The record is loaded once. If loading fails, the error is shown once and service
                // stays null.
                if (service == null && !serviceLoadFailed)
                {
                    try
                    {
                        service = new RAnyService(serviceId);
                        // A freshly constructed record is loaded only if it reports that it is not
                        // loaded yet.
                        if (!service.IsLoad)
                            service.Load();
                    }
                    catch (Exception ex)
                    {
                        service = null;
                        // The flag stops the getter from retrying, so the error message is shown
                        // once and Service then returns null.
                        serviceLoadFailed = true;
                        REnvironment.Current.ShowExceptionMessage(
                            new Exception("Ошибка загрузки RAnyService с id=" + serviceId.ToString(), ex));
                    }
                }
                return service; 
            }
            set 
            { 
                service = value;
                RaisePropertyChanged("Service");
                // EnableEdit is recalculated only here: false for a null or deleted service, true
                // otherwise. Lazy loading in the getter leaves it at its initial true.
                if (service == null)
                    enableEdit = false;
                else if (service.Deleted)
                        enableEdit = false;
                     else
                        enableEdit = true;
                RaisePropertyChanged("EnableEdit");
            }
        }


        private RTreeList_Collection treeList = null;
        /// <summary>
        /// список деревьев
        /// </summary>
        public RTreeList_Collection TreeList
        {
            get
            {
                if (treeList == null)
                {
                    treeList = new RTreeList_Collection();
                    // The list starts with a single placeholder entry with ID 0. This matches
                    // TreeID's "not set" value.
                    treeList.Add(new RSimpleObject() { Name = "Не задано", ID = 0});
                }
                return treeList;
            }
        }

        /// <summary>
        /// Включено ли редактирование
        /// </summary>
        public bool EnableEdit
        {
            get
            {
                return enableEdit;
            }
        }

        private bool enableEdit = true;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="serviceID">id услуги</param>
        public EditServiceModel(RBasePhaseActivity Activity, decimal serviceID, string SystemType)
            : base(Activity)
        {
            serviceId = serviceID;
            systemType = SystemType;
            Title = "Редактирование услуги ";
        }

        /// <summary>
        /// Текст последней ошибки сохранения
        /// </summary>
        private string ErrorMessage { get; set; }

        /// <summary>
        /// Сохранение
        /// </summary>
        private void Save()
        {
            using (IRSaveProvider sp = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                sp.BeginTransaction();
                // The error message is cleared so that a failure from an earlier attempt does not
                // block this commit.
                ErrorMessage = String.Empty;
                try
                {
                    Service.Save(sp);
                }
                catch (Exception ex)
                {
                    REnvironment.Current.Protocol.PutMessage(
                        RProtocolMessageTypes.Error, "Ошибка при сохранении RAnyServiceCollection" + "\n" + ex.ToString());
                    ErrorMessage = ex.Message;
                }

                // Success is decided from ErrorMessage, not from a flag. The transaction is either
                // committed or rolled back before the provider is disposed.
                if (String.IsNullOrEmpty(ErrorMessage))
                {
                    sp.Commit();
                    // The activity is closed only after a commit. After a rollback the user stays
                    // in the editor and can try again.
                    Activity.Terminate();
                }
                else
                {
                    sp.Rollback();
                }
            }

        }

        /// <summary>
        /// Сохранить
        /// </summary>
        protected override void OnOkCommand()
        {
            Save();
        }

        /// <summary>
        /// Включена ли кнопка принять
        /// </summary>
        /// <returns></returns>
        protected override bool OnCanOkCommand()
        {
            // Reading Service here can trigger the lazy load. Validate runs only for a loaded,
            // changed record.
            if (this.Service == null)
                return false;
            if (!this.Service.Changed)
                return false;
            return Service.Validate();
        }



    }
}
