/*
 * Edits the object groups of one typical link and the member links of the selected group. Choosing
 * a typical link, either through SelectedTypeLinkID or fixed by the activity's PLinkId, resets the
 * group collection. OGCollection then reloads it lazily and selects its first group, and that
 * selection drives the member grid through ObjectCollection. Toolbar commands change only
 * in-memory state (new, deleted, closed, reopened); adding a member runs a child find operation
 * whose result arrives in FindClient_Terminated. Saving passes the group collection to the save
 * provider; in read-only mode, EnterCommand writes the selected group's ID into the activity and
 * terminates it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using QUARATOR.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Core;
using QUARATOR.Transport.Ajax.Xml;
using QUARATOR.Transport.Core;
using QUARATOR.Collection;
using QUARATOR.Unity.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Transport;
using QUARATOR.ViewModel.Core;
using QUARATOR.Framework.Core;
using QUARATOR.Util;
using QUARATOR.Documents.DALDAVEL.Applications.Activities;
using QUARATOR.View.Core;
using QUARATOR.Business.BankOperation;
using System.Windows;
using QUARATOR.Activity.Core;
using QUARATOR.Controls;
using QUARATOR.XamlControls.DataGrid;

namespace QUARATOR.Documents.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Класс представляет модель представления объектных групп.
    /// </summary>
    public class ObjectGroupViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Activity cast from the constructor argument; the source of the working mode, the fixed
        /// link ID, the member, the operational date and the user.
        /// </summary>
        private ObjectGroupActivity _activity;


        /// <summary>
        /// Working mode captured once at construction; IsReadOnly and every CanExecute check read
        /// this copy, so a later change to the activity's mode has no effect on this view model.
        /// </summary>
        private ViewModelEditMode workmode;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="activity">активити</param>
        public ObjectGroupViewModel(IActivity activity)
            : base(activity)
        {
            // Direct cast: any activity of another type throws InvalidCastException here.
            _activity = (ObjectGroupActivity)activity;
            workmode = _activity.WorkingMode;
            // In Edit mode the view flag starts false; in any other mode it starts true, and
            // ViewGroup toggles it afterwards.
            bViewGroup = !IsReadOnly;

            // Routes OK through the standard confirm flow that OnOkCommand calls; OnInitialize
            // sets it again before base initialization.
            UseStandardUserConfirmFramework = true;

            // When the activity supplies a link ID, the link is set directly and the link picker
            // is disabled; assigning through the setter also drops any loaded groups.
            if (!TypeLinkEnabled)
                SelectedTypeLink = new RTypicalLink(_activity.PLinkId.Value);
        }

        /// <summary>
        /// Дата операционного дня.
        /// </summary>
        public DateTime OPDT
        {
            get
            {
                // Operational date taken from the script state via Trunc; used as the creation
                // date of new groups and the end date of closed groups and links.
                return _activity.ScriptState.OPDT.Trunc();
            }
        }

        /// <summary>
        /// Признак возможности работы с полем "Типовая связь".
        /// </summary>
        public bool TypeLinkEnabled { get { return !_activity.PLinkId.HasValue; } }
        /// <summary>
        /// Признак возможности работы с полем "Объектная группа".
        /// </summary>
        public bool IsEnabled { get { return !IsReadOnly; } }

        /// <summary>
        /// Признак режима "Только чтение".
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                // Any mode other than Edit counts as read-only, including unknown modes.
                return workmode != ViewModelEditMode.Edit;
            }
        }

        // Выбранная типовая связь.
        private ObjectGroupType _SelectedTypeLinkID;
        /// <summary>
        /// Индентификатор выбранной типовой связи.
        /// </summary>
        public ObjectGroupType SelectedTypeLinkID
        {
            get { return _SelectedTypeLinkID; }
            set
            {
                // A null selection is turned into an RTypicalLink built without an ID, so
                // SelectedTypeLink is never null after this setter.
                _SelectedTypeLinkID = value;
                if (_SelectedTypeLinkID != null)
                    SelectedTypeLink = new RTypicalLink(_SelectedTypeLinkID.Id);
                else
                    SelectedTypeLink = new RTypicalLink();

                // Raised last, after the SelectedTypeLink setter has already reset the groups and
                // the toolbar.
                RaisePropertyChanged(() => SelectedTypeLinkID);
            }
        }

        // Выбранная типовая связь.
        private ITypicalLink _SelectedTypeLink;
        /// <summary>
        /// Выбранная типовая связь.
        /// </summary>
        public ITypicalLink SelectedTypeLink
        {
            get
            {
                // Lazy creation means readers such as OGCollection and the CanExecute checks can
                // read ID without a null check.
                if (_SelectedTypeLink == null)
                    _SelectedTypeLink = new RTypicalLink();

                return _SelectedTypeLink;
            }
            set
            {
                _SelectedTypeLink = value;

                // Clearing and nulling the cache makes the next read of OGCollection rebuild it
                // for the new link; clearing the selected group also empties the member grid.
                if (_OGCollection != null)
                    _OGCollection.Clear();

                _OGCollection = null;
                SelectedObjectGroup = null;


                RaisePropertyChanged(() => SelectedTypeLink);
                // These notifications make bound grids read OGCollection again, which triggers the
                // reload, and rebuild the member toolbar from the new link's members.
                RaisePropertyChanged(() => OGCollection);
                RaisePropertyChanged(() => ObjectCollectionGridToolBarItems);
            }
        }

        // Обьектные группы данной типовой связи.
        private ObjectGroupTypeCollection _OGTList;
        /// <summary>
        /// Обьектные группы данной типовой связи.
        /// </summary>
        public ObjectGroupTypeCollection OGTList
        {
            get
            {
                // Created empty on first read and never filled or reloaded by this class.
                if (_OGTList == null)
                    _OGTList = new ObjectGroupTypeCollection();
                return _OGTList;

            }
        }

        // Обьектные группы данной типовой связи.
        private RObjectGroupCollection _OGCollection;
        /// <summary>
        /// Обьектные группы данной типовой связи.
        /// </summary>
        public IList<IObjectGroup> OGCollection
        {
            get
            {
                if (_OGCollection == null)
                {
                    // ID 0 means no link is chosen: the collection is empty and the object type is
                    // 0, and AddObjectGroupCommandCanExecute stays false because it requires ID >
                    // 0.
                    if (SelectedTypeLink.ID == 0)
                    {
                        _OGCollection = new RObjectGroupCollection();
                        tempobtp = 0;
                    }
                    else {
                        _OGCollection = new RObjectGroupCollection(SelectedTypeLink, null, _activity.Member);
                        // The collection's object type is cached in tempobtp, and
                        // addNewObjectGroup passes it to each new group.
                        tempobtp = (long)(_OGCollection).OBTP;
                        if (tempobtp == 0)
                        {
                            // A zero object type for a non-empty link is reported as an error on
                            // SelectedTypeLink, but loading still continues.
                            AddError("SelectedTypeLink", new RError("TEXT", "Некорректная типовая связь!"));
                        }


                        _OGCollection.Load();
                    }

                    // Whenever the collection is rebuilt and is not empty, its first group becomes
                    // selected, which refreshes the member grid and its toolbar.
                    if (_OGCollection.Count() > 0)
                        SelectedObjectGroup = (RObjectGroup)_OGCollection.First();
                }
                return _OGCollection;
            }
        }

        // Тип объекта объектных групп.
        private long tempobtp;
        // Обьектная группа.
        private RObjectGroup _SelectedObjectGroup;

        /// <summary>
        /// Выбранная обьектная группа.
        /// </summary>
        public RObjectGroup SelectedObjectGroup
        {
            get
            {
                return _SelectedObjectGroup;
            }
            set
            {
                // Raising ObjectCollection makes the member grid read the new group's links; the
                // close and open commands reassign the same group only to fire these
                // notifications.
                _SelectedObjectGroup = value;
                RaisePropertyChanged(() => SelectedObjectGroup);
                RaisePropertyChanged(() => ObjectCollection);
            }
        }


        /// <summary>
        /// Панель инструментов для коллекции обьектных групп.
        /// </summary>
        public ObservableCollection<object> ObjectGroupGridToolBarItems
        {
            get
            {
                // A new list with new command objects is built on every read; there is no caching.
                return new ObservableCollection<object>() {
                    new RViewModelMenuItem() { 
                        Header = "Добавить",
                        Icon = Images.Plus16X16BitmapImage,                        
                        ToolTip = "Добавить",                        
                        ItemCommand = this.AddObjectGroupCommand
                    },
                    new RViewModelMenuItem() {
                        Header = "Закрыть",
                        Icon = Images.Block16X16BitmapImage,                        
                        ToolTip = "Закрыть",                        
                        ItemCommand = this.CloseObjectGroupCommand
                    },
                    new RViewModelMenuItem() {
                        Header = "Открыть",
                        Icon = Images.Ok16X16BitmapImage,                        
                        ToolTip = "Открыть",                        
                        ItemCommand = this.OpenObjectGroupCommand
                    },
                    new RViewModelMenuItem() {
                        Header = "Удалить",
                        Icon =  Images.Delete16X16BitmapImage,
                        ToolTip = "Удалить",                        
                        ItemCommand = this.DeleteObjectGroupCommand
                    }
                };
            }
        }

        /// <summary>
        /// Команда добавить обьектную группу.
        /// </summary>
        public ICommand AddObjectGroupCommand
        {
            get
            {
                // Each read returns a new command; its CanExecute delegate reads current state
                // each time it is evaluated.
                return new RDelegateCommand(
                    () => addNewObjectGroup(),
                    () => AddObjectGroupCommandCanExecute());
            }
        }
        /// <summary>
        /// Добавляет новую обьектную группу.
        /// </summary>
        private void addNewObjectGroup()
        {
            // Uses the current link and the object type cached by OGCollection, and adds to
            // _OGCollection directly, so OGCollection must have been read beforehand.
            var item = new RObjectGroup(SelectedTypeLink, tempobtp);
            // The New flag lets deleteObjectGroup remove the group from the list instead of
            // marking it deleted.
            item.New = true;
            item.CreateDate = OPDT;
            item.Creator = _activity.ScriptState.User;
            item.ApplicationState = RObjectGroupState.Activ;

            _OGCollection.Add(item);

            RaisePropertyChanged(() => OGCollection);
        }

        /// <summary>
        /// Возвращает булевое значение доступности команды добавить обьектную группу.
        /// </summary>
        /// <returns></returns>
        private bool AddObjectGroupCommandCanExecute()
        {
            // Requires Edit mode and a chosen link (ID above 0).
            return !IsReadOnly && SelectedTypeLink.ID > 0;
        }


        /// <summary>
        /// Команда удалить обьектную группу.
        /// </summary>
        public ICommand DeleteObjectGroupCommand
        {
            get
            {
                return new RDelegateCommand(
                    (curItem) => deleteObjectGroup(curItem),
                    (curItem) => DeleteObjectGroupCommandCanExecute());
            }
        }
        /// <summary>
        /// Удаляет выбранную обьектную группу.
        /// </summary>
        /// <param name="curItem">обьектная группа</param>
        private void deleteObjectGroup(object curItem)
        {
            // Acts on the selected group; the command parameter is not used.
            RObjectGroup objectGroup = _SelectedObjectGroup;

            // Four cases: unsaved groups are removed from the list; groups already marked deleted
            // are restored, so the command toggles; saved active groups are marked only after a
            // Yes; closed groups are marked at once. Marked groups stay in the collection.
            if (objectGroup.New)
                _OGCollection.Remove(objectGroup);
            else if (objectGroup.Deleted)
                objectGroup.Deleted = false;
            else if (objectGroup.ApplicationState == RObjectGroupState.Activ)
            {
                var result = MessageBox.Show("Группа не закрыта! Удалять ?",
                                                 "Предупреждение",
                                                 MessageBoxServiceButton.YesNo,
                                                 MessageBoxServiceImage.Question);

                if (result == MessageBoxServiceResult.Yes)
                    objectGroup.Deleted = true;
            }
            else
            {
                objectGroup.Deleted = true;
            }

            RaisePropertyChanged(() => OGCollection);
        }

        /// <summary>
        /// Возвращает булевое значение доступности команды удалить обьектную группу.
        /// </summary>
        /// <returns></returns>
        private bool DeleteObjectGroupCommandCanExecute()
        {
            // A group can be deleted only when its member count is 0. For example, a group with
            // Count 2 needs two DeleteLink calls, each subtracting 1, before this returns true.
            return !IsReadOnly && _SelectedObjectGroup != null && _SelectedObjectGroup.Count == 0;
        }


        /// <summary>
        /// Команда закрыть обьектную группу.
        /// </summary>
        public ICommand CloseObjectGroupCommand
        {
            get
            {
                return new RDelegateCommand(
                    (curItem) => CloseObjectGroup(curItem),
                    (curItem) => CloseObjectGroupCommandCanExecute());
            }
        }
        /// <summary>
        /// Закрывает выбранную обьектную группу.
        /// </summary>
        /// <param name="curItem">обьектная группа</param>
        private void CloseObjectGroup(object curItem)
        {
            RObjectGroup objectGroup = _SelectedObjectGroup;

            // Closing stamps the operational date and the user's ID; OpenObjectGroup clears both.
            objectGroup.ApplicationState = RObjectGroupState.Close;
            objectGroup.EndDate = OPDT;
            objectGroup.EndEmid = _activity.ScriptState.User.ID;

            // Reassigning the same object fires the setter's notifications, so bindings and
            // command states refresh.
            SelectedObjectGroup = objectGroup;
        }

        /// <summary>
        /// Возвращает булевое значение доступности команды закрыть обьектную группу.
        /// </summary>
        /// <returns></returns>
        private bool CloseObjectGroupCommandCanExecute()
        {
            // Close is available only for active groups that are not marked deleted; Open needs
            // the opposite state, Close.
            return !IsReadOnly && _SelectedObjectGroup != null
                && !_SelectedObjectGroup.Deleted &&
                   _SelectedObjectGroup.ApplicationState == RObjectGroupState.Activ;
        }



        /// <summary>
        /// Команда открыть обьектную группу.
        /// </summary>
        public ICommand OpenObjectGroupCommand
        {
            get
            {
                return new RDelegateCommand(
                    (curItem) => OpenObjectGroup(curItem),
                    (curItem) => OpenObjectGroupCommandCanExecute());
            }
        }
        /// <summary>
        /// Открывает выбранную обьектную группу.
        /// </summary>
        /// <param name="curItem">обьектная группа</param>
        private void OpenObjectGroup(object curItem)
        {
            // Acts on the selected group; the command parameter is not used.
            RObjectGroup objectGroup = _SelectedObjectGroup;

            objectGroup.ApplicationState = RObjectGroupState.Activ;
            objectGroup.EndDate = null;
            objectGroup.EndEmid = null;

            SelectedObjectGroup = objectGroup;
        }

        /// <summary>
        /// Возвращает булевое значение доступности команды открыть обьектную группу.
        /// </summary>
        /// <returns></returns>
        private bool OpenObjectGroupCommandCanExecute()
        {
            return !IsReadOnly && _SelectedObjectGroup != null
                && !_SelectedObjectGroup.Deleted &&
                    _SelectedObjectGroup.ApplicationState == RObjectGroupState.Close;
        }

        /// <summary>
        /// Членство обьектной группы.
        /// </summary>
        public IObjectLinkCollection ObjectCollection
        {
            get
            {
                // Groups without a positive ID expose no member collection, so the grid is empty
                // and AddLinkCommandCanExecute, which also checks ID > 0, is false.
                if (_SelectedObjectGroup != null && _SelectedObjectGroup.ID > 0)
                    return _SelectedObjectGroup.ObjectLinkCollection;
                else
                    return null;
            }
        }

        // Выбранная связь.
        private RObjectLink _SelectedLink;
        /// <summary>
        /// Выбранная связь.
        /// </summary>
        public RObjectLink SelectedLink
        {
            get
            {
                // Reads as null while the selected group has no positive ID, even though the field
                // may still hold an earlier link.
                if (_SelectedObjectGroup != null && _SelectedObjectGroup.ID > 0)
                    return _SelectedLink;
                else
                    return null;
            }
            set
            {
                _SelectedLink = value;
                RaisePropertyChanged(() => SelectedLink);
            }
        }

        /// <summary>
        /// Панель инструментов для члентства обьектных групп.
        /// </summary>
        public ObservableCollection<object> ObjectCollectionGridToolBarItems
        {
            get
            {
                ObservableCollection<object> itemlist = new ObservableCollection<object>();

                // Without a selected group or a chosen link, the toolbar is empty.
                if (_SelectedObjectGroup == null || SelectedTypeLink.ID == 0)
                    return itemlist;

                    var items = new ObservableCollection<IViewModelMenuItem>();
                    // One submenu entry per member of the typical link. Each entry is titled with
                    // the member's type for the group's type ID and carries the member as the
                    // parameter that AddLink receives.
                    foreach (var item in SelectedTypeLink.MemberCollection)
                    {

                        RTypicalLinkMember member = (RTypicalLinkMember)item;

                        items.Add(new RViewModelMenuItem()
                        {
                            Header = member.GetMemberType(_SelectedObjectGroup.TypeID).Name,
                            ItemCommand = this.AddLinkCommand,
                            ItemCommandParameter = member
                        });
                    }

                    // The add button has no command of its own; it only opens the submenu of
                    // member entries.
                    var plusIconViewModel = new RAdvansedMenuItemViewModel()
                    {
                        ItemTemplateName = "ButtonWithMenuItems",
                        Header = "Добавить",
                        Icon = Images.Plus16X16BitmapImage,
                        ToolTip = "Добавить",
                        ItemCommand = null
                    };

                    plusIconViewModel.ChildrenItems.AddRange(items);

                    itemlist.Add(plusIconViewModel);

                // Close, Open and Delete follow the add menu and act on SelectedLink.
                itemlist.Add(new RViewModelMenuItem()
                    {
                        Header = "Закрыть",
                        Icon = Images.Block16X16BitmapImage,
                        ToolTip = "Закрыть",
                        ItemCommand = this.CloseLinkCommand
                    });
                    itemlist.Add(new RViewModelMenuItem()
                    {
                        Header = "Открыть",
                        Icon = Images.Ok16X16BitmapImage,
                        ToolTip = "Открыть",
                        ItemCommand = this.OpenLinkCommand
                    });
                    itemlist.Add(new RViewModelMenuItem()
                    {
                        Header = "Удалить",
                        Icon = Images.Delete16X16BitmapImage,
                        ToolTip = "Удалить",
                        ItemCommand = this.DeleteLinkCommand
                    });

                    return itemlist;
            }
        }
        /// <summary>
        /// Команда добавить участника обьектной группы.
        /// </summary>
        public ICommand AddLinkCommand
        {
            get
            {
                return new RDelegateCommand(
                    (o) => AddLink(o),
                    (o) => AddLinkCommandCanExecute());
            }
        }

        // Временный член типовой связи.
        private RTypicalLinkMember TempMember;
        /// <summary>
        /// Добавляет нового учасника обьектной группы.
        /// </summary>
        /// <param name="o">член типовой связи</param>
        private void AddLink(object o)
        {
        
            // The member is kept in a field because FindClient_Terminated runs later as a callback
            // and needs it to resolve the type and build the link.
            TempMember = (RTypicalLinkMember)o;


            RNamedNullableValueList objectList = new RNamedNullableValueList();

            // The member supplies the find operation ID for the group's type and may fill
            // objectList with its parameters; a null result means no operation starts.
            decimal? result = TempMember.GetMemberFindOperationID(_SelectedObjectGroup.TypeID, objectList);

            if (result != null)
            {
                // Runs the find operation as a child; control returns through
                // FindClient_Terminated when it ends.
                this.StartChildOperation((decimal)result, FindClient_Terminated, objectList);
            }
        }

        // Метод вызываемый, когда операция напрвляющая участника обьектной группы завершена.
        private void FindClient_Terminated(IActivity sender)
        {
            // Only a successful child operation is processed; any other status is ignored.
            if (sender.Result.Status == ActivityResultStatus.Succeeded)
            {
                try
                {
                    // The result value is converted to an object ID; 0 or less means nothing was
                    // chosen, and nothing changes.
                    decimal m_PRDCTID = Convert.ToDecimal(((IBankOperationResult)sender.Result.ResultObject).Value);
                    if (m_PRDCTID > 0)
                    {
                        // Loads the chosen object by its ID and by the member type ID that matches
                        // the group's type.
                        var m_product = RBusinessObjectFactory.Current.GetObject(m_PRDCTID, (long)TempMember.GetMemberType(_SelectedObjectGroup.TypeID).ID);

                        // If an active link for the same member and object already exists, it is
                        // not duplicated: a warning is shown, that link is selected and Count
                        // stays unchanged.
                        var existLink = ObjectCollection.FindActiveLink(TempMember.ID, m_product);
                        if (existLink != null)
                        {
                                MessageBox.Show("Объект уже есть в группе!",
                                       "Предупреждение",
                                       MessageBoxServiceButton.OK,
                                       MessageBoxServiceImage.Warning);
                                SelectedLink = (RObjectLink)existLink;
                                return;
                        }
                        else
                        {
                            // Builds the new link starting at the operational date and created by
                            // the current user; the null arguments are passed through as given.
                            var newMember = TempMember.GetLink(_SelectedObjectGroup, m_product, OPDT, null, _activity.ScriptState.User, null);
                                ObjectCollection.Add(newMember);
                        }
                        RaisePropertyChanged(() => ObjectCollection);


                        // Count tracks the number of members so that deleting a group requires it
                        // to be empty; for example, 3 becomes 4 here.
                        decimal kollVo = SelectedObjectGroup.Count;
                        kollVo = kollVo + 1;
                        SelectedObjectGroup.Count = kollVo;
                    }
                }
                catch 
                {
                }
            }
        }

        /// <summary>
        /// Возвращает булевое значение доступности команды добавить участника обьектной группы.
        /// </summary>
        /// <returns></returns>
        private bool AddLinkCommandCanExecute()
        {
            // Adding needs Edit mode and a selected group that is not marked deleted and has a
            // positive ID.
            return !IsReadOnly && _SelectedObjectGroup != null && !_SelectedObjectGroup.Deleted && _SelectedObjectGroup.ID > 0;
        }


        /// <summary>
        /// Команда удалить участника обьектной группы.
        /// </summary>
        public ICommand DeleteLinkCommand
        {
            get
            {
                return new RDelegateCommand(
                    (curItem) => DeleteLink(curItem),
                    (curItem) => DeleteLinkCommandCanExecute());
            }
        }
        /// <summary>
        /// Удаляет выбранного участника обьектной группы.
        /// </summary>
        /// <param name="curItem">участник обьектной группы</param>
        private void DeleteLink(object curItem)
        {
            // Acts on the selected link; the command parameter is not used.
            RObjectLink objectLink = _SelectedLink;

            // Unsaved links are removed from the collection; saved ones are marked deleted and
            // stay in it.
            if (objectLink.New)
                ObjectCollection.Remove(objectLink);
            else
                objectLink.Deleted = true;

            // Count drops in both cases, matching the increment in FindClient_Terminated; for
            // example, 1 becomes 0, which allows the group to be deleted.
            decimal kollVo = SelectedObjectGroup.Count;
            kollVo = kollVo - 1;
            SelectedObjectGroup.Count = kollVo;



            RaisePropertyChanged(() => ObjectCollection);
        }

        /// <summary>
        /// Возвращает булевое значение доступности команды удалить участника обьектной группы.
        /// </summary>
        /// <returns></returns>
        private bool DeleteLinkCommandCanExecute()
        {
            // A link already marked deleted cannot be deleted again, and DeleteLink has no branch
            // that restores it.
            return !IsReadOnly && _SelectedLink != null && !_SelectedLink.Deleted;
        }


        /// <summary>
        /// Команда закрыть участника обьектной группы.
        /// </summary>
        public ICommand CloseLinkCommand
        {
            get
            {
                return new RDelegateCommand(
                    (curItem) => CloseLink(curItem),
                    (curItem) => CloseLinkCommandCanExecute());
            }
        }
        /// <summary>
        /// Закрывает выбранного участника обьектной группы.
        /// </summary>
        /// <param name="curItem">участник обьектной группы</param>
        private void CloseLink(object curItem)
        {
            RObjectLink objectLink = _SelectedLink;

            // Closing sets NotActive and stamps the operational date as the end date; OpenLink
            // clears the end date.
            objectLink.ApplicationState = RTypicalLinkMemberState.NotActive;
            objectLink.EndDate = OPDT;

            SelectedLink = objectLink;
        }

        /// <summary>
        /// Возвращает булевое значение доступности команды закрыть участника обьектной группы.
        /// </summary>
        /// <returns></returns>
        private bool CloseLinkCommandCanExecute()
        {
            // Close is available for any state other than NotActive.
            return !IsReadOnly && _SelectedLink != null
                && !_SelectedLink.Deleted
                && _SelectedLink.ApplicationState != RTypicalLinkMemberState.NotActive;
        }


        /// <summary>
        /// Команда открыть участника обьектной группы.
        /// </summary>
        public ICommand OpenLinkCommand
        {
            get
            {
                return new RDelegateCommand(
                    (curItem) => OpenLink(curItem),
                    (curItem) => OpenLinkCommandCanExecute());
            }
        }
        /// <summary>
        /// Открывает выбранного участника обьектной группы.
        /// </summary>
        /// <param name="curItem">участник обьектной группы</param>
        private void OpenLink(object curItem)
        {
            RObjectLink objectLink = _SelectedLink;

            // Before reopening, looks for another active link with the same member and object; if
            // one exists, it is selected and this link stays closed.
            var existLink = ObjectCollection.FindActiveLink(objectLink.TypicalLinkMember.ID, objectLink.Member);
            if (existLink != null)
            {
                MessageBox.Show("Объект уже есть в группе!",
                   "Предупреждение",
                   MessageBoxServiceButton.OK,
                   MessageBoxServiceImage.Warning);

                SelectedLink = (RObjectLink)existLink;
                return;
            }

            // No duplicate was found, so the link becomes active again without an end date.
            objectLink.ApplicationState = RTypicalLinkMemberState.Active;
            objectLink.EndDate = null;

            SelectedLink = objectLink;
        }

        /// <summary>
        /// Возвращает булевое значение доступности команды открыть участника обьектной группы.
        /// </summary>
        /// <returns></returns>
        private bool OpenLinkCommandCanExecute()
        {
            // Open is available only for NotActive links that are not marked deleted.
            return !IsReadOnly && _SelectedLink != null
                && !_SelectedLink.Deleted
                && _SelectedLink.ApplicationState == RTypicalLinkMemberState.NotActive;
        }

        private IMessageBoxService messageBox;
        protected IMessageBoxService MessageBox
        {
            get
            {
                // The message box service is resolved from the service locator on first use and
                // then cached.
                if (messageBox == null)
                    messageBox = ServiceLocator.Instance.Resolve<IMessageBoxService>();
                return messageBox;
            }
        }

        // Обработчик выполнения задания сохранить объектные группы.
        protected override void VirtOnSave(IRSaveProvider provider, object commandParam)
        {
            // The group collection is saved only in Edit mode; the base save runs in every mode.
            if (!IsReadOnly)
            {
                    _OGCollection.Save(provider);
                RaisePropertyChanged(() => OGCollection);
            }
            base.VirtOnSave(provider, commandParam);
        }

        protected override void OnOkCommand(object param)
        {
            // OK goes through the standard confirm flow with no parameter.
            InternalStandardUserConfirmFramework(null);
        }

        protected override bool OnCanOkCommand(object param)
        {
            // OK is disabled while temporary errors exist; otherwise it is enabled only once the
            // group collection has loaded and reports changes.
            if (GetTemporaryErrors.Count != 0)
                return false;
            else
                return _OGCollection!=null ? _OGCollection.Changed : false;
        }

        protected override void OnInitialize()
        {
            // Set before base initialization so the flag is in place during it.
            UseStandardUserConfirmFramework = true;
              

            try
            {
                // An RGeneralException during initialization is shown, copied to the script
                // state's errors, and ends the activity instead of propagating.
                base.OnInitialize();
            }
            catch (RGeneralException exception)
            {               
                this.ShowErrors(exception.ErrorCollection);
                ScriptState.ErrorCollection.AddRange(exception.ErrorCollection);
                base.Activity.Terminate();
            }
        }

        protected override void OnClose()
        {
            // Errors are cleared before the base close runs.
            ClearErrors();
            base.OnClose();
        }

        protected override void OnValidate()
        {
            // Clearing first stops errors from piling up over repeated validations.
            ClearErrors();
            base.OnValidate();

            if (_OGCollection != null)
            {
                // Only groups not marked deleted are validated, so groups marked deleted add no
                // errors.
                foreach (RObjectGroup item in _OGCollection)
                {
                    if (!item.Deleted)
                        ErrorCollection.AddRange(item.Validate());

                }
            }
        }


        /// <summary>
        /// Команда "Просмотр объектной группы".
        /// </summary>
        public ICommand ViewCommand
        {
            get
            {
                return new RDelegateCommand(
                    (curItem) => ViewGroup(curItem),
                    (curItem) => ViewGroupCanExecute());
            }
        }

        /// <summary>
        /// Признак просмотра объектной группы.
        /// </summary>
        public bool bViewGroup { get; set; }

        /// <summary>
        /// Вызов: Просмотр объектной группы.
        /// </summary>
        private void ViewGroup(object curItem)
        {
            // Flips the flag and notifies the view, which decides what the flag shows.
            bViewGroup = !bViewGroup;
            RaisePropertyChanged(() => bViewGroup);

        }

        /// <summary>
        /// Возвращает булевое значение доступности команды "Просмотр объектной группы".
        /// </summary>
        private bool ViewGroupCanExecute()
        {
            // Available only in read-only mode; EnterGroupCanExecute uses the same condition.
            return IsReadOnly;
        }




        /// <summary>
        /// Команда "Ввод объектной группы".
        /// </summary>
        public ICommand EnterCommand
        {
            get
            {
                return new RDelegateCommand(
                    (curItem) => EnterGroup(curItem),
                    (curItem) => EnterGroupCanExecute());
            }
        }

        /// <summary>
        /// Вызов: Ввод объектной группы.
        /// </summary>
        private void EnterGroup(object curItem)
        {
            // With no selection, null is written to GroupId.
            decimal? testid_OG = null;

            if (SelectedObjectGroup != null)
            {
                testid_OG = SelectedObjectGroup.ID;
                // Script errors are cleared only when a group is chosen.
                ScriptState.ErrorCollection.Clear();
            }

            // The chosen ID goes back through the activity's GroupId, and terminating the activity
            // ends this form.
            _activity.GroupId = testid_OG;
          
            _activity.Terminate();         
        }

        /// <summary>
        /// Возвращает булевое значение доступности команды "Ввод объектной группы".
        /// </summary>
        private bool EnterGroupCanExecute()
        {
            return IsReadOnly;
        }

    }
}
