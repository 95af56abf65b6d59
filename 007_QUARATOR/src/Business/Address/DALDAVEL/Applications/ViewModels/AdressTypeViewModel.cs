/*
 * Backs the screen that views, edits or creates an address type. AddressType lazily creates the
 * RAddressType and wires its change events. When editing, it takes the ID from the first operation
 * document. When creating, it tries to seed OwnerType from a data grid whose filter rows all share
 * one MBST value. The field-mode rows, owner types, access and edit groups and system names are
 * built from that object on first read and cached, and a change to OwnerType drops only the
 * system-name cache. IsNew and IsEditMode must be set before these properties are first read,
 * because the constructor arguments and cached lists depend on them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;

using QUARATOR.Activity.Core;
using QUARATOR.Business.Address;
using QUARATOR.Controls.Xaml;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Address.DALDAVEL.Applications.ViewModels
{
    class AdressTypeViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Создает экземпляр класса <see cref="QUARATOR.Address.RWS.Applications.ViewModels.AdressTypeViewModel"/>.
        /// </summary>
        public AdressTypeViewModel(IActivity activity)
            : base(activity)
        {
            this.UseStandardUserConfirmFramework = true;

            this.ConfirmQuestionOnOk = false;
        }
        List<AdressStruct> _AdressStructs = null;
        public List<AdressStruct> AdressStructs
        {
            get
            {
                // The rows are built once, so later changes to IsEditMode do not update their last
                // argument. For a new type, the country mode is set to LoadFromPost before the
                // rows are created.
                if(this._AdressStructs == null)
                {
                    if(this.IsNew == true)
                    {
                        this.AddressType.FillModeCountry = AddressFieldFillingMode.LoadFromPost;
                    }
                    this._AdressStructs = new List<AdressStruct>();

                    // The country row always gets false as its last argument, while the other
                    // fifteen rows get !IsReadOnly.
                    this._AdressStructs.Add(new AdressStruct(this.AddressType, "Страна", "FillModeCountry", false));
                    this._AdressStructs.Add(new AdressStruct(this.AddressType, "Индекс", "FillModePostCode", !this.IsReadOnly));
                    this._AdressStructs.Add(new AdressStruct(this.AddressType, "Код региона", "FillModeRegion", !this.IsReadOnly));
                    this._AdressStructs.Add(new AdressStruct(this.AddressType, "Район", "FillModeArea", !this.IsReadOnly));
                    this._AdressStructs.Add(new AdressStruct(this.AddressType, "Название города", "FillModeCity", !this.IsReadOnly));
                    this._AdressStructs.Add(new AdressStruct(this.AddressType, "Название нас. пункта", "FillModePopulationAggregate", !this.IsReadOnly));
                    this._AdressStructs.Add(new AdressStruct(this.AddressType, "Тип улицы", "FillModeStreet", !this.IsReadOnly));
                    this._AdressStructs.Add(new AdressStruct(this.AddressType, "Планировочная структура", "FillModePlan", !this.IsReadOnly));
                    this._AdressStructs.Add(new AdressStruct(this.AddressType, "Название улицы", "FillModeStreetName", !this.IsReadOnly));
                    this._AdressStructs.Add(new AdressStruct(this.AddressType, "Дом", "FillModeHouse", !this.IsReadOnly));
                    this._AdressStructs.Add(new AdressStruct(this.AddressType, "Корпус/строение", "FillModeBuilding", !this.IsReadOnly));
                    this._AdressStructs.Add(new AdressStruct(this.AddressType, "Квартира", "FillModeApartment", !this.IsReadOnly));
                    this._AdressStructs.Add(new AdressStruct(this.AddressType, "Код ОКАТО", "FillModeOKATOCode", !this.IsReadOnly));
                    this._AdressStructs.Add(new AdressStruct(this.AddressType, "Код КЛАДР", "FillModeKLADRCode", !this.IsReadOnly));
                    this._AdressStructs.Add(new AdressStruct(this.AddressType, "Код ФИАС", "FillModeFIASCode", !this.IsReadOnly));
                    this._AdressStructs.Add(new AdressStruct(this.AddressType, "Код ОКТМО", "FillModeOKTMOCode", !this.IsReadOnly));

                }
                return this._AdressStructs;
            }

        }
     
        OwnerTypes _OwnerTypeList = null;
        public OwnerTypes OwnerTypeList
        {
            get
            {
                // The owner types are fetched once and reused for the life of the view model.
                if (this._OwnerTypeList == null)
                {
                    this._OwnerTypeList = OwnerTypes.GetOwnerTypes();
                }
                return _OwnerTypeList;
            }
        }

        private IUserCollection _AdressTypeAccessGroups = null;
        public IUserCollection AdressTypeAccessGroups
        {
            get
            {
                if (this._AdressTypeAccessGroups == null)
                {
                    // Because the collection is cached, the placeholder below is inserted only on
                    // the first read.
                    this._AdressTypeAccessGroups = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.AdressTypeAccessGroup);

                    // пустую строку делаем первой
                    RStandardCollectionItem obj = new RStandardCollectionItem(0, "", "", "<Не задано>");
                    this._AdressTypeAccessGroups.Insert(0, obj);
                }
                return _AdressTypeAccessGroups;
            }
        }

        private IUserCollection _AdressTypeEditGroups = null;
        public IUserCollection AdressTypeEditGroups
        {
            get
            {
                if (this._AdressTypeEditGroups == null)
                {
                    // Because the collection is cached, the placeholder below is inserted only on
                    // the first read.
                    this._AdressTypeEditGroups = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.AdressTypeEditGroup);
                    // пустую строку делаем первой
                    RStandardCollectionItem obj = new RStandardCollectionItem(0, "", "", "<Не задано>");
                    this._AdressTypeEditGroups.Insert(0, obj);
                }
                return _AdressTypeEditGroups;
            }
        }

        List<AddressSystemName> _SystemNameList = null;
        public List<AddressSystemName> SystemNameList
        {
            get
            {
                // Outside edit mode every system name is offered. In edit mode, names already used
                // by types of the same owner type are dropped, except the name this type already
                // has.
                if(this._SystemNameList == null)
                {
                    this._SystemNameList = new List<AddressSystemName>();
                    AddressSystemNames SystemNames = new AddressSystemNames();

                    if (this.IsEditMode == false)
                    {
                        foreach (AddressSystemName item in SystemNames)
                        {
                            this._SystemNameList.Add(item);
                        }
                    }
                    else
                    {
                        // Если включен режим редактирования, то нужно получить список толко для того типа
                        // так как одна и та же внутренняя система не должна быть привязна к нескольким типам
                        // В выделенный тип уже включен той системы но она не должна быть не активной
                        // (чтобы можно было выбрать/переключиться на другой на той же системе)
                        AddressSystemNamesUseByOwnerType useSystemNames = new AddressSystemNamesUseByOwnerType(this.AddressType.OwnerType);
                        // Names are deduplicated here, so a name used by several types appears
                        // once in the exclusion list.
                        List<string> alsoUseSystemNames = new List<string>();
                        foreach (ShortAddressSystemName item in useSystemNames)
                        {
                            if (alsoUseSystemNames.Contains(item.Name) == false)
                            {
                                alsoUseSystemNames.Add(item.Name);
                            }
                        }

                        foreach (AddressSystemName item in SystemNames)
                        {
                            // For example, system names X, Y, Z, used names X, Y and own name Y
                            // give the list Y, Z. X is dropped as used elsewhere, and Y is kept as
                            // this type's own.
                            if (this.AddressType.SystemName != null && item.Name == this.AddressType.SystemName)
                            {
                                this._SystemNameList.Add(item);
                            }
                            else
                            {
                                if (alsoUseSystemNames.Contains(item.Name) == false)
                                {
                                    this._SystemNameList.Add(item);
                                }
                            }
                        }
                    }
                 }
                return this._SystemNameList;
            }
        }

        public decimal? ID
        {
            get
            {
                return this.AddressType.ID;
            }
            set
            {
                // Writing null stores 0 in the address type's ID.
                if (value == null)
                {
                    this.AddressType.ID = 0;
                }
                else
                {
                    this.AddressType.ID = (decimal)value;
                }
            }
        }

        bool bIsNew = false;
        /// <summary>
        /// Получает или задает состояние поля
        /// </summary>
        /// <term><c>true</c> - создание нового типа</term>
        /// <term><c>false</c> - выбирается для редактирования существующего типа</term>
        /// <remarks>По умолчанию возвращает значение <c>false</c></remarks>
        public bool IsNew
        {
            // Setting IsNew after AddressType or AdressStructs has been read does not rebuild
            // them.
            get { return bIsNew; }
            set
            {
                bIsNew = value;
                this.RaisePropertyChanged("IsNew");
            }
        }

        bool bIsEditMode= false;
        public bool IsEditMode
        {
            get { return bIsEditMode; }
            set
            {
                // Only IsEditMode is announced here, even though IsReadOnly, IsEnabled and
                // CancelButtonText are all derived from it.
                bIsEditMode = value;
                this.RaisePropertyChanged("IsEditMode");
            }
        }

        /// <summary>
        /// Получает активность таблицы, связанную с текущей операцией
        /// </summary>
        DataGridActivity GetDataGridActivity()
        {
            // With no operation document, this returns the first grid whose Report_Name is
            // "AdressTypeList". Otherwise it returns the first grid with exactly one selected row
            // whose Name and Value match the document's primary object type ID and primary object
            // ID, compared as ToString text. It returns null when nothing matches.
            ReadOnlyActivityCollection activities = RActivityFactory.Current.GetAllActivities<DataGridActivity>();

            if(this.ScriptState.OperationDocuments.Count == 0)
            {
                foreach (IActivity item in activities)
                {
                    DataGridActivity dataGridAct = (DataGridActivity)item;
                    if (dataGridAct.Report_Name == "AdressTypeList")
                    {
                        return dataGridAct;
                    }
                }
                return null;
            }
            else
            {
                foreach (IActivity item in activities)
                {
                    DataGridActivity dataGridAct = (DataGridActivity)item;

                    DataGridViewModel vm = dataGridAct.ViewModel as DataGridViewModel;

                    if (vm.SelectedItems.Count == 1)
                    {
                        CYDALIXDataRowWrapper row = vm.SelectedItems[0] as CYDALIXDataRowWrapper;
                        if (row.Name == this.ScriptState.OperationDocuments[0].PrimaryObjectTypeID.ToString())
                        {
                            if (row.Value.ToString() == this.ScriptState.OperationDocuments[0].PrimaryObjectID.ToString())
                            {
                                return dataGridAct;
                            }
                        }
                    }
                }
                return null;
            }
        }

        private RAddressType objAddressType = null;
        /// <summary>
        /// Получает экземпляр объекта типа адресного объекта
        /// </summary>
        public RAddressType AddressType
        {
            get
            {
                if (this.objAddressType == null)
                {
                    // The object is created once, and its constructor receives the current IsNew.
                    this.objAddressType = new RAddressType(this.IsNew);
                    // The handler resets the system-name list whenever OwnerType changes.
                    this.objAddressType.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(objAddressType_PropertyChanged);

                    if (this.IsNew == false)
                    {
                        // Editing reads the ID and type ID from the first operation document, so
                        // one must exist by the first read.
                        this.objAddressType.ID = this.ScriptState.OperationDocuments[0].PrimaryObjectID;
                        this.objAddressType.TypeID = this.ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
                    }
                    else
                    {
                        // Режим создания нового субъекта доступа. Нужно заранее получить код субъекта доступа
                        // передать его в объект

                        DataGridActivity act = this.GetDataGridActivity();

                        if (act != null)
                        {
                            DataGridViewModel vm = (DataGridViewModel)act.ViewModel;

                            ParameterViewModelBase filter = vm.FilterViewModel;

                            // With no filter rows, OwnerType is left unset.
                            if (filter.SqlCollection.Count > 0)
                            {

                                int MBST_pos = filter.SqlCollection.ResultTable.Columns.IndexOf("MBST");

                                // The MBST value is read from the first filter row as a long, and
                                // every other row is compared against it.
                                long MBST = (long)filter.SqlCollection[0].Row.ItemArray[MBST_pos];

                                // Получим все не выделенные строки из таблицы
                                IList<CYDALIXDataRowWrapper> rows = filter.SqlCollection;
                                // restRows holds the rows whose MBST differs from the first row's.
                                // For example, MBST values 5, 5, 5 leave it empty and set
                                // OwnerType to 5, while 5, 5, 7 leave OwnerType unset.
                                var restRows = rows.Where(o => (long)o.Row.ItemArray[MBST_pos] != MBST);

                                // Если код субъекта доступа совпадает во всех выделенных строках передадим объекту код типа субъекта доступа
                                if (restRows.Count() == 0)
                                {
                                    // The long is turned into a decimal by formatting it as text
                                    // and parsing it back.
                                    this.objAddressType.OwnerType = decimal.Parse(MBST.ToString());
                                }
                            }
                        }
                   }
                }
                return this.objAddressType;
            }
        }

        void objAddressType_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Clearing the cache and raising SystemNameList makes the next read rebuild the list
            // with the new owner type's used names.
            if (e.PropertyName == "OwnerType")
            {
                this._SystemNameList = null;
                this.RaisePropertyChanged("SystemNameList");
            }
        }

        /// <summary>
        /// Получает состояние поля
        /// </summary>
        /// <term><c>true</c> - элемент управления запрещен для редактирования</term>
        /// <term><c>false</c> - элемент управления разрешен для редактирования</term>
        /// <remarks>По умолчанию возвращает значение <c>false</c></remarks>
        public bool IsReadOnly
        {
            // The screen is read-only exactly when it is not in edit mode, and IsEnabled is the
            // inverse of this.
            get { return !IsEditMode; }
        }

        public bool IsEnabled
        {
            get { return !IsReadOnly; }
        }

        public bool IsDebugMode
        {
            get { return REnvironment.Current.IsDebug; }
        }

        public string CancelButtonText
        {
            // The caption is "Закрыть" (close) when read-only and "Отменить" (cancel) when
            // editable.
            get
            {
                if(this.IsReadOnly)
                    return "Закрыть";
                else
                    return "Отменить";
            }
        }

        protected override void OnOkCommand()
        {
            bool BSave = true;
            // For a new type, the question only decides Purvey: No clears it, Yes leaves it as it
            // is, and saving goes ahead either way.
            if(this.IsNew == true)
            {
                MessageBoxResult vRes = MessageBox.Show("Сохранить тип адреса как стандартно-поставляемый?", "Сохранение типа адреса", MessageBoxButton.YesNo, MessageBoxImage.Question, System.Windows.MessageBoxResult.No);
                if(vRes == MessageBoxResult.No)
                {
                    this.AddressType.Purvey = false;
                }
            }
            else
            {
                // For an existing type, the question appears only in edit mode with unsaved
                // changes. No skips base.OnOkCommand entirely, and both dialogs default to No.
                if(this.IsEditMode == true && this.AddressType.NeedToSave == true)
                {
                    MessageBoxResult vRes = MessageBox.Show("Сохранить изменения?", "Подтверждение операции", MessageBoxButton.YesNo, MessageBoxImage.Question, System.Windows.MessageBoxResult.No);
                    if(vRes == MessageBoxResult.No)
                    {
                        BSave = false;
                    }
                }
                
            }

            if(BSave == true)
            {
                base.OnOkCommand();
            }
        }

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            // The address type is written only in edit mode with an ID other than -1, while
            // base.VirtOnSave runs in every case.
            if (this.IsEditMode == true && this.AddressType.ID != -1)
            {
                this.AddressType.Save(provider);
            }
            base.VirtOnSave(provider, okCommandParam);
        }

    }
}
