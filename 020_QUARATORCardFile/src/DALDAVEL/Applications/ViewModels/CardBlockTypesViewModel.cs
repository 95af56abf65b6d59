/*
 * Lets the user browse and edit card block types: the list of types, the block codes each type
 * holds, and its name, comment, rank, default ISRS items and minimum block period. CBTcoll loads a
 * collection from RCardBlockTypeCollectionPull on first read, chosen by the activity's
 * CollectionType, and selects the lowest-ranked type if none is selected. CBTobj holds the
 * selection, and every Temp property reads or writes straight through to it, so setting CBTobj
 * raises change notifications for all of them. The add, delete and code-edit commands change the
 * collection in memory and set _isedit. Saving writes the collection through the provider, then
 * Clear drops it and refreshes the pool so the next read reloads it. In view mode, chosen from the
 * activity's working mode in the constructor, the commands and fields are disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Input;

using QUARATOR.Core;
using QUARATOR.Business.Card;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.CardFile.DALDAVEL.Applications.Activities;
using QUARATOR.Business.CardFile;
using QUARATOR.Collection;

namespace QUARATOR.CardFile.DALDAVEL.Applications.ViewModels
{
    internal class CardBlockTypesViewModel:RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Set by Add and when a type is marked deleted. Together with the collection's Changed
        /// flag it enables OK and blocks Close. Clear resets it.
        /// </summary>
        bool _isedit;
        CardBlockTypesActivity _activity;
        QUARATOR.Card.CheckDeleteAdapter _checkadapter;
        QUARATOR.View.Core.IMessageBoxService _messageBox;
        /// <summary>
        /// Loaded on the first read of CBTcoll. Clear sets it to null, which forces a reload on the
        /// next read.
        /// </summary>
        QUARATOR.Card.RCardBlockTypeCollection _CBTcoll;
        QUARATOR.Card.RCardBlockType _CBTobj;
        /// <summary>
        /// This and the next field keep one collection instance each, refilled in their getters, so
        /// a bound view keeps the same collection object.
        /// </summary>
        QUARATOR.Card.Model.Implementation.RCardStatusCodeCollection _TempBlockCodes;
        QUARATOR.Card.Model.Implementation.RCardStatusCodeCollection _AccesibleBlockCodes;
        #region Constructor

        public CardBlockTypesViewModel(QUARATOR.Activity.Core.IActivity activity)
            : base(activity)
        {
            _activity = (CardBlockTypesActivity)activity;
            // WorkingMode EditAndView gives EditObject; any other mode gives View, which ViewOnly
            // reports.
            EditMode = _activity.WorkingMode == QUARATOR.Core.RBusinessObjectWorkingMode.EditAndView
                ? ViewModelEditMode.EditObject : ViewModelEditMode.View;

            _isedit = false;
        }

        #endregion Constructor

        #region Public Property
        /// <summary>
        /// Holds the issuer-available status codes whose ExceptionIndicator is not "00". It is
        /// filled only on the first read of TempBlockCodes. AccesibleBlockCodes reads it without
        /// filling it, so it needs TempBlockCodes to have been read first, in the order the CBTobj
        /// setter raises them.
        /// </summary>
        IEnumerable<ICardStatusCode> _AvaiableCodes;
        /// <summary>
        /// Коллекция типов блокировок
        /// </summary>
        public IOrderedEnumerable<QUARATOR.Card.RCardBlockType> CBTcoll
        {
            get
            {
                if (_CBTcoll==null)
                {
                    // WithoutDefaultType takes the available types and removes DefaultBlockType
                    // from that collection. AllBlockTypes and any unlisted value both load all
                    // types.
                    switch (this._activity.CollectionType)
                    {
                        case CardBlockTypesCollectionType.WithoutDefaultType:
                            _CBTcoll = QUARATOR.Card.RCardBlockTypeCollectionPull.AvaiableBlockTypes;
                            _CBTcoll.Remove(QUARATOR.Card.RCardBlockTypeCollectionPull.DefaultBlockType);
                            break;
                        case CardBlockTypesCollectionType.OnlyAvaiableBlockTypes:
                            _CBTcoll = QUARATOR.Card.RCardBlockTypeCollectionPull.AvaiableBlockTypes;
                            break;
                        case CardBlockTypesCollectionType.AllBlockTypes:
                        default:
                            _CBTcoll = QUARATOR.Card.RCardBlockTypeCollectionPull.AllBlockTypes;
                            break;
                    }
                    this.RaisePropertyChanged(() => CBTcoll);
                }

                // The list is sorted on every read, so a rank change shows once CBTcoll is raised
                // again. Example: ranks 3, 1, 2 come back as 1, 2, 3, and with nothing selected
                // the type of rank 1 becomes CBTobj, which raises all the dependent notifications.
                var newCBTcoll = _CBTcoll.OrderBy(o => o.Rang);
                if (_CBTobj == null && _CBTcoll.Count() > 0)
                {
                    CBTobj = newCBTcoll.First();
                }
                return newCBTcoll;
            }
        }        
        /// <summary>
        /// Выбранный
        /// </summary>
        public QUARATOR.Card.RCardBlockType CBTobj
        {
            get
            {
                return _CBTobj;
            }
            set
            {
                _CBTobj = value;
                this.RaisePropertyChanged(() => CBTobj);
                this.RaisePropertyChanged(() => TempBlockCodes);
                this.RaisePropertyChanged(() => AccesibleBlockCodes);
                this.RaisePropertyChanged(() => TempRang); 
                this.RaisePropertyChanged(() => TempComment);
                this.RaisePropertyChanged(() => TempName);
                this.RaisePropertyChanged(() => EditReg);
                this.RaisePropertyChanged(() => TempDefaultSetISRS);
                this.RaisePropertyChanged(() => TempDefaultClearISRS);

                this.RaisePropertyChanged(() => TempMinBlockPeriod);
                // Reading TempMinBlockPeriod may store a None period on the type. The check box
                // starts ticked only when a real period code is stored. The backing field is
                // assigned, not the property, so the setter's period reset does not run.
                if (_CBTobj != null)
                {
                    this._TempUseMinBlockPeriod = (TempMinBlockPeriod.PeriodTypeCode != QUARATOR.Core.RPeriodCode.None);
                }
                else
                {
                    this._TempUseMinBlockPeriod = false;
                }
                this.RaisePropertyChanged(() => TempUseMinBlockPeriod);
                
                this.RaisePropertyChanged(() => TempReadOnly);
            }
        }        
        /// <summary>
        /// Коллекция реальных кодов в текущем типе блокировок
        /// </summary>
        public QUARATOR.Card.Model.Implementation.RCardStatusCodeCollection TempBlockCodes
        {
            get { 
                if (_AvaiableCodes == null)
                    {
                        _AvaiableCodes = QUARATOR.Card.Model.Implementation.RCardStatusCodeCollectionPull.IssuerAvailableStatusCodes.Where(o => o.ExceptionIndicator != "00");
                    }

                _TempBlockCodes = _TempBlockCodes == null ? new QUARATOR.Card.Model.Implementation.RCardStatusCodeCollection() : _TempBlockCodes;
                if (_CBTobj != null)
                {
                    _TempBlockCodes.Clear();

                    // Each stored code string is mapped to the available status codes with the
                    // same ExceptionIndicator. A string with no match adds nothing, and the result
                    // follows the order of BlockCodes. With no type selected, the previous
                    // contents are returned unchanged.
                    foreach (var str in _CBTobj.BlockCodes)
                    {
                        _TempBlockCodes.AddRange(_AvaiableCodes.Where(o => o.ExceptionIndicator == str));
                    }
                }

                return _TempBlockCodes;
            }
        }
        /// <summary>
        /// Коллекция реальных кодов доступных к добавлению в текущем типе блокировок
        /// </summary>
        public QUARATOR.Card.Model.Implementation.RCardStatusCodeCollection AccesibleBlockCodes
        {
            get
            {
                _AccesibleBlockCodes = _AccesibleBlockCodes == null ? new QUARATOR.Card.Model.Implementation.RCardStatusCodeCollection() : _AccesibleBlockCodes;
                     
                if (_CBTobj != null)
                {
                    _AccesibleBlockCodes.Clear();
                    // Starts from every available code and removes one match per code string of
                    // the selected type. Example: available A, B, C and BlockCodes ["B"] gives A,
                    // C.
                    _AccesibleBlockCodes.AddRange(_AvaiableCodes);

                    foreach (var str in _CBTobj.BlockCodes)
                    {
                        IEnumerable<ICardStatusCode> tmp = _AccesibleBlockCodes.Where(o => o.ExceptionIndicator == str);
                        if (tmp.Count() > 0)
                        {
                            _AccesibleBlockCodes.Remove(tmp.First());
                        }
                    }                    
                }

                return _AccesibleBlockCodes;
            }
        }

        /// <summary>
        /// Текущая причина (отображения категории)
        /// </summary>
        public QUARATOR.Card.Model.Implementation.RCardStatusCode CurrentBC { get; set; }
        /// <summary>
        /// Новая причина (добавления категорию)
        /// </summary>
        public QUARATOR.Card.Model.Implementation.RCardStatusCode NewReason { get; set; }


        /// <summary>
        /// Имя
        /// </summary>
        public String TempName
        {
            get
            {
                if (_CBTobj != null)
                    return _CBTobj.Name;
                return String.Empty;
            }
            set
            {
                // The setters of TempName, TempComment, TempRang and the ISRS and period
                // properties write to _CBTobj without a null check, so they need a selected type.
                // TempReadOnly keeps the fields disabled while nothing is selected.
                _CBTobj.Name = value;
            }
        }
        /// <summary>
        /// Комментарий
        /// </summary>
        public String TempComment
        {
            get
            {
                if (_CBTobj != null)
                    return _CBTobj.Comment;
                return String.Empty;
            }
            set
            {
                _CBTobj.Comment = value;
            }
        }
        /// <summary>
        /// Ранг
        /// </summary>
        public Int32 TempRang
        {
            get
            {
                if (_CBTobj != null)
                    return _CBTobj.Rang;
                return 0;
            }
            set
            {
                _CBTobj.Rang = value;
                // Raises CBTcoll so the list is sorted again by the new rank.
                this.RaisePropertyChanged(() => CBTcoll);
            }
        }

        /// <summary>
        /// Доступна только для просмотра
        /// </summary>
        public bool ViewOnly
        {
            get
            {
                return EditMode == ViewModelEditMode.View;
            }
        }
        /// <summary>
        /// Поля недоступны для редактирования
        /// </summary>
        public bool TempReadOnly
        {
            get
            {
                // Fields are read-only when nothing is selected, when the type IsStandart, or in
                // view mode; EditReg is the inverse.
                if (_CBTobj == null)
                    return true;

                if (_CBTobj.IsStandart || ViewOnly)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// поля доступны для редактирования
        /// </summary>
        public bool EditReg
        {
            get { return !TempReadOnly; }
        }

        QUARATOR.Collection.RStandardCollectionItem _EmptyISRS;
        /// <summary>
        /// Пустой ISRS
        /// </summary>
        QUARATOR.Collection.RStandardCollectionItem EmptyISRS
        {
            get
            {
                if (_EmptyISRS == null)
                {
                    // Placeholder item with ID 0, created once. The same instance is stored on
                    // types whose default ISRS is null and is also placed in ISRSList.
                    _EmptyISRS = new RStandardCollectionItem(0, "0", "0", "<Не задан>");
                }
                return _EmptyISRS;
            }
        }

        RStandardCollection _ISRSList;
        public RStandardCollection ISRSList
        {
            get
            {
                if (_ISRSList == null)
                {
                    // Built once from only IDs 1 and 2 of the EmbossingRequestISRSTypes
                    // collection, plus EmptyISRS. Sorting by ID puts the placeholder (ID 0) first.
                    RStandardCollection isrsEnum = new RStandardCollection(RStandardCollectionPull.
                        GetStandardCollection(RStandardCollectionTypes.EmbossingRequestISRSTypes).Where(v => v.ID == 1 || v.ID == 2));
                   isrsEnum.Add(EmptyISRS);
                    _ISRSList = new RStandardCollection(isrsEnum.OrderBy(o => o.ID));
                }
                return _ISRSList;
            }
        }
        public QUARATOR.Collection.RStandardCollectionItem TempDefaultSetISRS
        {
            get
            {
                if (_CBTobj != null)
                    {
                        // A null default is replaced by EmptyISRS on the business object itself,
                        // so just reading this property changes the selected type. It returns null
                        // when nothing is selected.
                        if (_CBTobj.DefaultSetISRS==null)
                        {
                            _CBTobj.DefaultSetISRS = EmptyISRS;
                        }
                    return _CBTobj.DefaultSetISRS;
                    }
                    return null;
            }
            set
            {
                _CBTobj.DefaultSetISRS = value;
            }
        }
        public QUARATOR.Collection.RStandardCollectionItem TempDefaultClearISRS
        {
            get
            {
                if (_CBTobj != null)
                {
                    // Applies the same substitution as TempDefaultSetISRS, for the clear default.
                    if (_CBTobj.DefaultClearISRS == null)
                    {
                        _CBTobj.DefaultClearISRS = EmptyISRS;
                    }
                    return _CBTobj.DefaultClearISRS;
                }
                return null;
            }
            set
            {
                _CBTobj.DefaultClearISRS = value;
            }
        }
        Boolean _TempUseMinBlockPeriod;
        public Boolean TempUseMinBlockPeriod
        {
            get { return _TempUseMinBlockPeriod; }
            set
            {
                _TempUseMinBlockPeriod = value;
                // Unticking resets the period to None; ticking leaves the stored period as it is.
                if (!_TempUseMinBlockPeriod)
                {
                    TempMinBlockPeriod = new QUARATOR.Common.RDatePeriodDuration(QUARATOR.Core.RPeriodCode.None, null, null);
                }
                this.RaisePropertyChanged(() => TempUseMinBlockPeriod);
            }
        }
        public QUARATOR.Common.RDatePeriodDuration TempMinBlockPeriod
        {
            get
            {
                if (_CBTobj != null)
                {
                    // A null period is replaced by a None period stored on the type. This way the
                    // CBTobj setter always finds a value whose PeriodTypeCode it can test.
                    if (_CBTobj.MinBlockPeriod == null)
                    {
                        _CBTobj.MinBlockPeriod = new QUARATOR.Common.RDatePeriodDuration(QUARATOR.Core.RPeriodCode.None, null, null);
                    }
                    return _CBTobj.MinBlockPeriod;
                }
                return null;
            }
            set
            {
                _CBTobj.MinBlockPeriod = value;
                this.RaisePropertyChanged(() => TempMinBlockPeriod);
            }
        }

        #endregion Public Property

        #region Protected Method

        protected override void OnInitialize()
        {
            UseStandardUserConfirmFramework = true;
            try
            {
                base.OnInitialize();
            }
            catch (QUARATOR.Common.RGeneralException e)
            {
               ShowErrors(e.ErrorCollection);
               ScriptState.ErrorCollection.AddRange(e.ErrorCollection);
                Activity.Terminate();
            }
        }

        protected override void VirtOnSave(QUARATOR.Common.IRSaveProvider provider, object commandParam)
        {
            // The collection is saved through the same provider before the base save. Clear then
            // drops it and refreshes the pool, so the next read reloads it.
            _CBTcoll.Save(provider);
            base.VirtOnSave(provider, commandParam);
            Clear();
        }
        protected override void OnOkCommand()
        {
        }

        protected override void OnOkCommand(object command)
        {
            InternalStandardUserConfirmFramework(null);
        }
        protected override bool OnCanOkCommand(object okCommandParam)
        {
            // OK is enabled outside view mode when a command set _isedit or the collection reports
            // Changed.
            return !ViewOnly && (_isedit ||  _CBTcoll.Changed);
        }

        protected override bool OnCanCloseCommand()
        {
            // && binds tighter than ||: closing is allowed in view mode, or when neither _isedit
            // nor Changed is set.
            return ViewOnly || !_isedit && !_CBTcoll.Changed;
        }

        #endregion Protected Method

        #region Public Commands        

        public ICommand AddBCCommand
        {
            get
            {
                // Each read of a command property builds a new RDelegateCommand. Its can-execute
                // delegate checks the current state each time it runs.
                return new RDelegateCommand(
                    delegate(object curItem)
                    {
                        AddBC();
                    },
                    (curItem) => canAddBC(curItem)
                    );
            }
        }

        void AddBC()
        {
            if (NewReason != null)
            {
                List<String> tmpcodes = new List<string>();
                // Builds a new list and assigns it, rather than appending in place, then raises
                // both code lists so the added code moves from the accessible list to the type's
                // list. It needs a selected type.
                tmpcodes.AddRange(_CBTobj.BlockCodes);
                tmpcodes.Add(NewReason.ExceptionIndicator);
                _CBTobj.BlockCodes = tmpcodes;
                this.RaisePropertyChanged(() => TempBlockCodes);
                this.RaisePropertyChanged(() => AccesibleBlockCodes);
            }
        }
        bool canAddBC(object curItem)
        {
            return (NewReason != null) && !ViewOnly;
        }        
        public ICommand DeleteBCCommand
        {
            get
            {
                return new RDelegateCommand(
                    delegate(object curItem)
                    {
                        deleteBC();
                    },
                    (curItem) => canDeleteBC(curItem)
                    );
            }
        }

        void deleteBC()
        {
            if (CurrentBC != null)
            {
                List<String> tmpcodes = new List<string>();
                tmpcodes.AddRange(_CBTobj.BlockCodes);
                // List.Remove drops only the first matching string, so one duplicate is removed
                // per call.
                tmpcodes.Remove(CurrentBC.ExceptionIndicator);
                _CBTobj.BlockCodes = tmpcodes;
                this.RaisePropertyChanged(() => TempBlockCodes);
                this.RaisePropertyChanged(() => AccesibleBlockCodes);
            }
        }
        bool canDeleteBC(object curItem)
        {
            return (CurrentBC != null) && !ViewOnly;
        }

        public ICommand AddCommand
        {
            get
            {
                return new RDelegateCommand(
                    delegate(object curItem)
                    {
                        Add();
                    },
                    (curItem) => canAdd(curItem)
                    );
            }
        }

        void Add()
        {
            // The object comes from the business factory with type number 928. Marking it New lets
            // Del remove it outright. It goes to the end of the collection, CBTcoll sorts it by
            // rank, and the selection does not change.
            QUARATOR.Card.RCardBlockType newObj = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.CreateObject(928L) as QUARATOR.Card.RCardBlockType; 
            newObj.New = true;
            newObj.Name = "Новый";
            _CBTcoll.Add(newObj);
            this._isedit = true;
            this.RaisePropertyChanged(() => CBTcoll);
        }

        bool canAdd(object curItem)
        {
            return !ViewOnly;
        }

        public ICommand DelCommand
        {
            get
            {
                return new RDelegateCommand(
                    delegate(object curItem)
                    {
                        Del();
                    },
                    (curItem) => canDel(curItem)
                    );
            }
        }

        void Del()
        {
            if (_CBTobj != null)
            {
                // Unsaved types are removed outright. Reselection takes the first item, or clears
                // the selection if the list is now empty.
                if (_CBTobj.New)
                {
                    _CBTcoll.Remove(_CBTobj);
                    CBTobj = CBTcoll.FirstOrDefault();
                    this.RaisePropertyChanged(() => CBTcoll);
                    return;
                }
                // Deleting a type that is already marked clears the mark, so for stored types the
                // command toggles deletion.
                if (_CBTobj.Deleted)
                {
                    _CBTobj.Deleted = false;
                    return;
                }
                // The adapter checks the stored type by its ID. An empty RetValue lets the type be
                // marked Deleted; any other text is shown to the user and nothing changes. The
                // adapter and the message box are each created once and reused.
                if (_checkadapter == null)
                {
                  _checkadapter  = new QUARATOR.Card.CheckDeleteAdapter();
                }
                _checkadapter.POBID = _CBTobj.ID ;
                _checkadapter.Execute();
                String mess = _checkadapter.RetValue;
                if (String.IsNullOrEmpty(mess))
                {
                    _CBTobj.Deleted = true;
                    this._isedit = true;
                }
                else
                {
                    if (_messageBox == null)
                    {
                        _messageBox = Unity.Core.ServiceLocator.Instance.Resolve<QUARATOR.View.Core.IMessageBoxService>();
                    }
                    _messageBox.Show(mess);                    
                }
            }
        }

       
        bool canDel(object curitem)
        {

            // Deletion is disabled in view mode, with no selection, and for standard types.
            if (ViewOnly || _CBTobj ==null || _CBTobj.IsStandart)
            {
                return false;
            }

            return true;
            
        }

        public ICommand ClearCommand
        {
            get
            {
                // ClearCommand uses the same enable rule as OK, so it is enabled only when there
                // are unsaved changes outside view mode.
                return new RDelegateCommand(
                    delegate(object curItem)
                    {
                        Clear();
                    },
                    (curItem) => this.OnCanOkCommand(curItem)
                    );
            }
        }
        void Clear()
        {
            // Empties and drops the collection, the selection and the edit flag, and refreshes the
            // pool. Raising CBTcoll makes the view read it again, which reloads it and selects the
            // lowest-ranked type.
            _CBTcoll.Clear();
            _CBTcoll = null;
            _CBTobj = null;
            QUARATOR.Card.RCardBlockTypeCollectionPull.refresh();
            _isedit = false;
            this.RaisePropertyChanged(() => CBTcoll);
        }
#endregion Public Commands
    }
}
