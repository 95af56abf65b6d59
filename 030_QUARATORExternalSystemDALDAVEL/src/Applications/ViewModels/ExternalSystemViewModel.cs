/*
 * Backs a form that shows one external system and, in edit mode, lets the user change its flags,
 * protocols, subscribed objects and constant name. The system object is created lazily from the
 * first operation document's primary object. The checkbox lists are built once from the shared
 * catalogues, ticked where the object already has a matching selection. On OK, the three Save
 * helpers copy the checkbox states back into the object, adding new entries or marking removed
 * ones Deleted, and the user confirms. VirtOnSave then writes the object through the save
 * provider, and outside edit mode nothing is copied or saved.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using QUARATOR.Activity.Core;
using QUARATOR.Business;
using QUARATOR.Business.Core;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.ExternalSystem.DALDAVEL.Presentation.Objects;
using QUARATOR.ViewModel.Core;
using QUARATOR.CoreActivities;

using QUARATOR.Core;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    class ExternalSystemViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Backs IsEditMode; while false the form is read-only and OK neither copies checkbox
        /// states nor saves the object.
        /// </summary>
        private Boolean bIsEditMode;
        /// <summary>
        /// Created on first read of ExternalSystem and then reused, so every list and Save helper
        /// works on this same object.
        /// </summary>
        private RExternalSystem objExternalSystem = null;
        private RStandardCollection objConstantNamesList;

        /// <summary>
        /// These three checkbox lists are built on first read and cached, so the Save helpers read
        /// the very instances the form has edited.
        /// </summary>
        private List<CheckedItem> objExternalSystemProperties;
        private List<CheckedItem> objExternalSystemProtocols;
        private List<CheckedItem> objSubscribedObjects;

        #region Конструктор

        /// <summary>
        /// The standard confirm framework stays on, but its own question on OK is turned off while
        /// OnOkCommand shows its own yes/no question.
        /// </summary>
        public ExternalSystemViewModel(IActivity activity) : base(activity)
        {
            this.UseStandardUserConfirmFramework = true;
            this.ConfirmQuestionOnOk = false;
        }

        #endregion

        #region Свойства

        public Boolean IsEditMode
        {
            get
            {
                return this.bIsEditMode;
            }

            // Only IsEditMode is announced; IsReadOnly, IsEnabled and CancelButtonText are
            // computed from it but raise no change notification of their own here.
            set
            {
                this.bIsEditMode = value;
                this.RaisePropertyChanged("IsEditMode");
            }
        }

        /// <summary>
        /// Выбранная внешняя система
        /// </summary>
        public RExternalSystem ExternalSystem
        {
            get
            {
                // Only ID and TypeID are set here, taken from the first operation document, which
                // must exist; this getter fills in none of the object's other data.
                if (this.objExternalSystem == null)
                {
                    this.objExternalSystem = new RExternalSystem();
                    this.objExternalSystem.ID = this.ScriptState.OperationDocuments[0].PrimaryObjectID;
                    this.objExternalSystem.TypeID = this.ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
                }

                return this.objExternalSystem;
            }
        }

        /// <summary>
        /// Доступна ли панель только для чтения
        /// </summary>
        public Boolean IsReadOnly
        {
            get
            {
                return !this.IsEditMode;
            }
        }

        /// <summary>
        /// Доступна ли панель для работы
        /// </summary>
        public Boolean IsEnabled
        {
            get
            {
                return (this.IsReadOnly == false);
            }
        }

        /// <summary>
        /// Можно ли показывать при разаработке параметры
        /// </summary>
        public Boolean IsDebugMode
        {
            get
            {
                return QUARATOR.Common.REnvironment.Current.IsDebug;
            }
        }

        /// <summary>
        /// Текст на кнопке Отмена
        /// </summary>
        public String CancelButtonText
        {
            get
            {
                if (this.IsReadOnly == true)
                {
                    return "Закрыть";
                }
                else
                {
                    return "Отменить";
                }
            }
        }

        public String ID
        {
            get
            {
                // The custom format of digit placeholders prints the integer part with no group
                // separators and no fraction, so an ID of 188671 shows as 188671.
                return this.ExternalSystem.ID.ToString("#########");
            }
        }

        public RStandardCollection ConstantNameList
        {
            get
            {
                // The names are loaded once through ConstantNameAdapter, keyed by this system's
                // ID, and the loaded collection is reused afterwards.
                if (this.objConstantNamesList == null)
                {
                    this.objConstantNamesList = new RStandardCollection();
                    ConstantNameAdapter constantNameAdapter = new ConstantNameAdapter(this.ExternalSystem.ID);
                    this.objConstantNamesList.Load(constantNameAdapter);

                }

                return this.objConstantNamesList;
            }
        }

        public int ConstantNameId
        {
            get
            {
                // A missing constant name is reported as 0, the same value the setter treats as
                // clearing it.
                if (this.ExternalSystem.ConstantName == null)
                {
                    return 0;
                }
                else
                {
                    return this.ExternalSystem.ConstantName.ID;
                }
            }

            set
            {
                // Zero clears the constant name, which mirrors how the getter reports a missing
                // one.
                if (value == 0)
                {
                    this.ExternalSystem.ConstantName = null;
                    return;
                }

                // Linear search of the loaded name list; when no item has the given ID, the
                // current constant name is left unchanged.
                foreach (IStandardCollectionItem item in (List<IStandardCollectionItem>)this.ConstantNameList)
                {
                    if (item.ID == value)
                    {
                        this.ExternalSystem.ConstantName = item;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The transport list, read from RExternalSystem.
        /// </summary>
        public RUserCollection TransportList
        {
            get
            {
                return RExternalSystem.TransportList;
            }
        }

        public List<CheckedItem> ExternalSystemProperties
        {
            get
            {
                // The order of these three items is fixed, because SaveProperties reads them back
                // by index 0, 1 and 2, so adding or reordering entries must be matched there. The
                // enabled flag of each item is taken from IsEnabled only once, when the list is
                // built.
                if (this.objExternalSystemProperties == null)
                {
                    this.objExternalSystemProperties = new List<CheckedItem>();

                    this.objExternalSystemProperties.Add(new CheckedItem("Внешняя система является провайдером услуг", this.IsEnabled, this.ExternalSystem.IsProvider));
                    this.objExternalSystemProperties.Add(new CheckedItem("Операционистская внешняя система", this.IsEnabled, this.ExternalSystem.IsTellersSystem));
                    this.objExternalSystemProperties.Add(new CheckedItem("Используется для взаимодействия в рамках кор. отношений", this.IsEnabled, this.ExternalSystem.IsInterBankingFCS));

                }

                return this.objExternalSystemProperties;
            }
        }

        public List<CheckedItem> ExternalSystemProtocols
        {
            get
            {
                if (this.objExternalSystemProtocols == null)
                {
                    this.objExternalSystemProtocols = new List<CheckedItem>();

                    // использование новых типовых классов протоколов

                    RExternalSystemProtocol objExternalSystemProtocol;
                    Boolean bChecked;
                    CheckedItem item;

                    // One item per protocol in the shared ProtocolsAll catalogue, ticked when the
                    // system already has a selected protocol with the same ID; that ID is carried
                    // in the item for SaveProtocols.
                    foreach (RTypicalExternalSystemProtocol objTypicalExternalSystemProtocol in RExternalSystem.ProtocolsAll)
                    {
                        objExternalSystemProtocol = this.ExternalSystem.ProtocolsSelected.FindById(objTypicalExternalSystemProtocol.ID);
                        bChecked = (objExternalSystemProtocol != null);
                        item = new CheckedItem(objTypicalExternalSystemProtocol.Name, this.IsEnabled, bChecked, objTypicalExternalSystemProtocol.ID);
                        this.objExternalSystemProtocols.Add(item);

                    }
                }

                return this.objExternalSystemProtocols;
            }
        }

        public List<CheckedItem> SubscribedObjects
        {
            get
            {
                if (this.objSubscribedObjects == null)
                {
                    this.objSubscribedObjects = new List<CheckedItem>();

                    IExternalSystemSubscribeObject objExternalSystemSubscribeObject;
                    Boolean bChecked;
                    CheckedItem item;
                    // Same scheme as the protocol list, but matching is by member ID against the
                    // already selected subscriptions; for example, a catalogue entry with ID 5 is
                    // ticked only if FindByMemberId(5) returns an object.
                    foreach (RStandardCollectionItem objStandardCollectionItem in RExternalSystem.SubscribeObjectsAll)
                    {
                        objExternalSystemSubscribeObject = this.ExternalSystem.SubscribeObjectsSelected.FindByMemberId(objStandardCollectionItem.ID);
                        bChecked = (objExternalSystemSubscribeObject != null);
                        item = new CheckedItem(objStandardCollectionItem.Name, this.IsEnabled, bChecked, objStandardCollectionItem.ID);
                        this.objSubscribedObjects.Add(item);
                    }
                }

                return objSubscribedObjects;
            }
        }

        public RStandardCollection LogLevelList
        {
            get
            {
                // Fetched from the shared pool on every read, not cached in this view model.
                return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TFS137075_LogLevels, true);
            }
        }

        #endregion

        #region Методы

        /// <summary>
        /// Сохранение объектов подписки в связи с автоматическим запросом класса 
        /// The 'DetailedClassName' property cannot be null.
        /// </summary>
        private void SaveSubscribeObjects()
        {
            RExternalSystemSubscribeObject objExternalSystemSubscribeObject;
            // For each checkbox, an existing subscription that was unticked is marked Deleted
            // rather than removed from the list. A ticked one with no subscription gets a new
            // object added, and any other combination leaves the selection as it is.
            foreach (CheckedItem item in this.SubscribedObjects)
            {
                objExternalSystemSubscribeObject = (RExternalSystemSubscribeObject)this.ExternalSystem.SubscribeObjectsSelected.FindByMemberId(item.ID);

                if (objExternalSystemSubscribeObject != null && item.Checked == false)
                {
                    objExternalSystemSubscribeObject.Deleted = true;
                }
                else if (objExternalSystemSubscribeObject == null && item.Checked == true)
                {
                    objExternalSystemSubscribeObject = new RExternalSystemSubscribeObject();
                    // New subscriptions always get the action type with ID 98 from
                    // the object type collection.
                    objExternalSystemSubscribeObject.Create(this.ExternalSystem, item.ID, RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ObjectType).FindByID(98));

                    this.ExternalSystem.SubscribeObjectsSelected.Add(objExternalSystemSubscribeObject);
                }
            }
        }

        /// <summary>
        /// Сохранение в массиве внешней системы объектов, соотвествующих выбранным пользователю значениям 
        /// из массива protocols (в параметрах и при работе в режиме редактирования).
        /// </summary>
        private void SaveProtocols()
        {
            RExternalSystemProtocol objExternalSystemProtocol;
            // Same reconciliation as SaveSubscribeObjects but keyed by protocol ID; a new protocol
            // is created from the matching entry of ProtocolsAll.
            foreach (CheckedItem item in ExternalSystemProtocols)
            {
                objExternalSystemProtocol = this.ExternalSystem.ProtocolsSelected.FindById(item.ID);
                if (objExternalSystemProtocol != null && item.Checked == false)
                {
                    objExternalSystemProtocol.Deleted = true;
                }
                else if (objExternalSystemProtocol == null && item.Checked == true)
                {
                    objExternalSystemProtocol = new RExternalSystemProtocol();
                    objExternalSystemProtocol.Create(this.ExternalSystem, RExternalSystem.ProtocolsAll.FindById(item.ID));
                    this.ExternalSystem.ProtocolsSelected.Add(objExternalSystemProtocol);
                }
            }
        }

        /// <summary>
        /// Сохранение свойств признаков внешней системы.
        /// </summary>
        private void SaveProperties()
        {
            // The indexes match the order in which ExternalSystemProperties adds its items.
            this.ExternalSystem.IsProvider = this.ExternalSystemProperties[0].Checked;
            this.ExternalSystem.IsTellersSystem = this.ExternalSystemProperties[1].Checked;
            this.ExternalSystem.IsInterBankingFCS = this.ExternalSystemProperties[2].Checked;
        }

        #region Переопределение методов RBaseEditablePhaseViewModel

        protected override void OnOkCommand()
        {
            bool bSave = true;

            // The checkbox states are copied into the object before NeedToSave is tested, so
            // changed ticks alone are enough to bring up the question.
            if (this.IsEditMode == true)
            {
                SaveProperties();
                SaveProtocols();
                SaveSubscribeObjects();
                if (this.ExternalSystem.NeedToSave == true)
                {
                    MessageBoxResult res = MessageBox.Show("Сохранить изменения во внешней системе?", "Подтверждение операции", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                    // Answering No, which is the default button, skips base.OnOkCommand, yet the
                    // changes already copied into the object stay in memory.
                    if (res == MessageBoxResult.No)
                    {
                        bSave = false;
                    }
                }
            }

            if (bSave == true)
            {
                base.OnOkCommand();
            }
        }

        protected override void VirtOnSave(QUARATOR.Common.IRSaveProvider provider, Object okCommandParam)
        {
            // Only edit mode writes the object; the base call runs in either mode.
            if (this.IsEditMode == true)
            {
                this.ExternalSystem.Save(provider);
            }

            base.VirtOnSave(provider, okCommandParam);
        }

        #endregion

        #region Вспомогательные реализации

        #region ConstantNameAdapter

        /// <summary>
        /// Reads the collection through the named service method in pull mode; the only call
        /// parameter is the ID property below.
        /// </summary>
        [RReadCollectionAttribute("EXTERNAL_SYSTEM.FreeConstantNameList", Method = RReadMethod.Pull)]
        internal class ConstantNameAdapter : RCollectionServiceAdapter
        {
            #region Переменные

            private Decimal _id;

            #endregion

            #region Конструктор

            public ConstantNameAdapter(Decimal id)
            {
                _id = id;
            }

            #endregion

            #region Параметры вызова метода службы

            /// <summary>
            /// Sent to the service as p_nMBID; its value is fixed by the system ID passed to the
            /// constructor.
            /// </summary>
            [RServiceProperty("p_nMBID")]
            public Decimal ID
            {
                get
                {
                    return this._id;
                }
            }

            #endregion
        }

        #endregion

        #endregion
        #endregion

    }
}
