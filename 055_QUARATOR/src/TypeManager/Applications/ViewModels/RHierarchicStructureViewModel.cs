/*
 * Edits a menu tree for a WPF window. The constructor picks create, update or delete mode from the
 * activity's parameters, then either builds a new structure with one root item or loads an
 * existing one by type ID. The bound commands act on CurrentMenuItem, which the move and delete
 * operations read and then reset, and they always reach the root as CurrentMenu.Items[0]. Removed
 * items are kept in a separate collection and written together with the whole structure in one
 * save-provider transaction. Closing checks the deletion flag and each item's NeedToSave, and
 * offers to save before the base close runs.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using QUARATOR.Common;
using System.Windows.Input;
using QUARATOR.Common.Component.Security;
using QUARATOR.Common.Component.Calendar;
using System.Windows.Controls;
using QUARATOR.TypeMetadata;
using QUARATOR.TypeManager.Applications.Activities;
using QUARATOR.Office;
using QUARATOR.Core;


namespace QUARATOR.TypeManager.Applications.ViewModels
{
    /// <summary>
    /// Типовое меню
    /// </summary>
    public class RHierarchicStructureViewModel : QUARATOR.PresentationCore.ViewModels.ContextMenuViewModel
    {

        /// <summary>
        /// ID of the structure to load in modes 1 and 2. It is -1 when the activity supplied none,
        /// and only values above 0 are loaded.
        /// </summary>
        private long m_hierarchicalStructureTypeID;
        private RHierarchicalStructure m_currentMenu;
        private RHierarchicalStructureItem m_currentMenuItem;
        /// <summary>
        /// Work mode taken from the activity: 0 creates, 1 updates and 2 deletes. The value -1
        /// means none was supplied and makes the constructor fail. A successful save switches the
        /// mode to 1.
        /// </summary>
        private decimal m_DecWorkMode = -1;
        private ICollectionView view;

        /// <summary>
        /// Set by deleteElement and cleared after a save. A removed item is no longer in the tree,
        /// so its own NeedToSave is never visited, and this flag alone marks the menu as changed.
        /// </summary>
        private bool m_IsSomeMenuItemtWasDeleted = false;


        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="activity">Активность</param>
        public RHierarchicStructureViewModel(QUARATOR.Activity.Core.IActivity activity)
            : base(activity)
        {
            RHierarchicStructureActivity hierarchicStructureActivity = Activity as RHierarchicStructureActivity;

            // Each parameter error below is raised as RGeneralException and reaches the outer
            // catch. That catch shows the errors, copies them into the script state and terminates
            // the activity.
            try
            {
                // Both parameters are optional wrappers. A missing wrapper or an empty value gives
                // -1, which the mode checks below reject.
                m_DecWorkMode = hierarchicStructureActivity.WorkMode != null && hierarchicStructureActivity.WorkMode.Value.HasValue ? hierarchicStructureActivity.WorkMode.Value.Value : -1;

                m_hierarchicalStructureTypeID = hierarchicStructureActivity.HierarchicalStructureTypeID != null && hierarchicStructureActivity.HierarchicalStructureTypeID.Value.HasValue ? (long)hierarchicStructureActivity.HierarchicalStructureTypeID.Value.Value : -1;

                // In create mode the structure is new and gets a single placeholder root item.
                // Selecting that item gives addNewElement a parent to add children to straight
                // away.
                if (m_DecWorkMode == 0)
                { //---Если работаем в режиме добавления нового меню--
                    RHierarchicalStructure structureObject = new RHierarchicalStructure();
                    structureObject.New = true;
                    CurrentMenu = structureObject;
                    RHierarchicalStructureItems items = CurrentMenu.Items;
                    RHierarchicalStructureItem item = new RHierarchicalStructureItem();
                    item.New = true;
                    item.Name = "Новый элемент";
                    items.Add(item);
                    CurrentMenuItem = CurrentMenu.Items.First();
                }
                else
                    if ((m_DecWorkMode == 1) || (m_DecWorkMode == 2))
                    { //--------Если работаем в режиме редактирования типового меню----
                        if (m_hierarchicalStructureTypeID > 0)
                        { //--загружаем выбранное типовое меню
                            try
                            {
                                // Assigned to the field, not the property, so no change
                                // notification for CurrentMenu is raised here.
                                m_currentMenu = new RHierarchicalStructure(m_hierarchicalStructureTypeID);

                                m_currentMenu.New = false;

                                m_currentMenu.Load();
                                
                                // The first top-level item is taken as the root, then selected and
                                // expanded.
                                CurrentMenuItem = CurrentMenu.Items.First();
                                CurrentMenuItem.IsExpanded = true;

                                
                            }
                            catch (RDBNotFoundException)
                            {
                                // The not-found case is reported with the requested ID and then
                                // handled like the parameter errors: shown, copied into the script
                                // state, and the activity terminated.
                                RDBNotFoundException de = new RDBNotFoundException("Иерархической структуры с TPID=" +
                                    m_hierarchicalStructureTypeID.ToString("#") + " нет в системе.");

                                this.ShowErrors(de);
                                this.ScriptState.ErrorCollection.AddRange(de.ErrorCollection);

                                Activity.Terminate();
                            }
                        }
                        else
                        {
                            // A type ID of 0 or below in modes 1 and 2 ends in the outer catch.
                            throw new RGeneralException("Не задан параметр: HierarchicalStructureTypeID - Идентификатор типа иерархической структуры (T80CTYP=270)");
                        }

                    }
                    else
                    {
                        throw new RGeneralException("Не задан параметр: WorkMode - Режим работы");
                    }
            }
            catch (RGeneralException gx)
            {
                this.ShowErrors(gx.ErrorCollection);
                this.ScriptState.ErrorCollection.AddRange(gx.ErrorCollection);

                Activity.Terminate();
            }

        }

        /// <summary>
        /// Типовое меню
        /// </summary>
        public RHierarchicalStructure CurrentMenu
        {
            get
            {
                // Creates an empty structure on first read, so CurrentMenu is never null and
                // callers such as SomeMenuItemNeedToSave can use it directly.
                if (m_currentMenu == null)
                {
                    m_currentMenu = new RHierarchicalStructure();
                }

                return m_currentMenu;
            }
            set
            {
                m_currentMenu = value;

                RaisePropertyChanged(() => this.CurrentMenu);
            }
        }

        /// <summary>
        /// Пункты типового меню
        /// </summary>
        public RHierarchicalStructureItems CurrentMenuItems
        {
            get
            {
                return CurrentMenu.Items;
            }
            set
            {
                // Replacing the items also raises CurrentMenuItem, although the selected item
                // itself is not changed here.
                CurrentMenu.Items = value;

                RaisePropertyChanged(() => this.CurrentMenuItems);
                RaisePropertyChanged(() => this.CurrentMenuItem);

            }
        }

        /// <summary>
        /// Выбранный пункт меню
        /// </summary>
        public RHierarchicalStructureItem CurrentMenuItem
        {
            get
            {
                return m_currentMenuItem;
            }
            set
            {
                // The three UI rule flags depend only on the selected item. They are raised on
                // every selection change, including the ones made by the move and delete
                // operations.
                m_currentMenuItem = value;

                RaisePropertyChanged(() => this.IsCurrentMenuItemChoosed);
                RaisePropertyChanged(() => this.IsCurrentMenuItemRedact);
                RaisePropertyChanged(() => this.HasCurrentItemNoChildren);

                RaisePropertyChanged(() => this.CurrentMenuItem);

            }
        }

        /// <summary>
        /// Признак создания
        /// </summary>
        public bool IsCreateMode
        {
            get
            {
                return m_DecWorkMode == 0;
            }
        }

        /// <summary>
        /// Признак обновления
        /// </summary>
        public bool IsUpdateMode
        {
            get
            {
                return m_DecWorkMode == 1;
            }
        }

        /// <summary>
        /// Признак удаления
        /// </summary>
        public bool IsDeleteMode
        {
            get
            {
                return m_DecWorkMode == 2;
            }
        }


        /// <summary>
        /// Доступность не удаления
        /// </summary>
        public bool IsNotDeleteMode
        {
            get
            {
                // True also for mode -1, not only for modes 0 and 1.
                return m_DecWorkMode != 2;
            }
        }

        #region UI Rules

        /// <summary>
        /// Признак выбора пункта меню
        /// </summary>
        public bool IsCurrentMenuItemChoosed
        {
            get
            {
                return CurrentMenuItem != null;
            }
        }

        /// <summary>
        /// Признак активности для редактирования
        /// </summary>
        public bool IsCurrentMenuItemRedact
        {
            get
            {
                return CurrentMenuItem != null;
            }
            set
            {
                // The setter ignores the value; any assignment only asks the view to read the
                // getter again.
                RaisePropertyChanged(() => this.IsCurrentMenuItemRedact);
            }
        }

        public bool HasCurrentItemNoChildren
        {
            get
            {
                // True only for a selected leaf, where a null Items collection counts the same as
                // an empty one.
                return CurrentMenuItem != null && (CurrentMenuItem.Items == null || CurrentMenuItem.Items.Count == 0);
            }
        }

        #endregion

        #region Обработка команд


        /// <summary>
        /// Команда добавления в типовое меню
        /// </summary>
        public ICommand AddElementCommand
        {
            get
            {
                // Each read of a command property builds a new RDelegateCommand, so the view gets
                // a fresh instance on every read.
                return new RDelegateCommand(() => { addNewElement(); });
            }
        }

        /// <summary>
        /// Команда удаления из типового меню
        /// </summary>
        public ICommand DeleteElementCommand
        {
            get
            {
                // No can-execute check is attached, because deleteElement itself returns early
                // when the selected item has no parent.
                return new RDelegateCommand(() => { deleteElement(); });
            }
        }


        /// <summary>
        /// Deletes the whole stored structure in its own transaction and then closes the window.
        /// </summary>
        public ICommand DeleteMenuCommand
        {
            get
            {
                return new RDelegateCommand((curItem) => { deleteMenu(curItem); });
            }
        }


        /// <summary>
        /// Команда перемещения вниз
        /// </summary>
        public ICommand MoveElementDownCommand
        { get { return new RDelegateCommand(() => { moveElementDown(); }, () => { return canMoveElementDown(); }); } }


        /// <summary>
        /// Команда перемещения вверх
        /// </summary>
        public ICommand MoveElementUpCommand
        { get { return new RDelegateCommand(() => { moveElementUp(); }, () => { return canMoveElementUp(); }); } }



        /// <summary>
        /// Команда перемещения левее
        /// </summary>
        public ICommand MoveElementLeftCommand
        { get { return new RDelegateCommand(() => { moveElementLeft(); }, () => { return canMoveElementLeft(); }); } }

        /// <summary>
        /// Команда перемещения правее
        /// </summary>
        public ICommand MoveElementRightCommand
        {
            get
            {
                return new RDelegateCommand((curItem) => { moveElementRight(); },
                    (curItem) => { return canMoveElementRight(); });
            }
        }



        /// <summary>
        /// Команда Сохранить меню
        /// </summary>
        public ICommand SaveMenuCommand
        {
            get
            {
                // Can-execute uses the same check as closing, so Save is enabled only while the
                // deletion flag is set or some node reports NeedToSave.
                return new RDelegateCommand((cur) => { saveMenu(); },
                    (cur) => { return SomeMenuItemNeedToSave(); }
                    );
            }
        }

        /// <summary>
        /// Команда выход
        /// </summary>
        public ICommand ExitCommand
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    // Goes through the overridden OnCloseCommand, so exiting prompts about unsaved
                    // changes in the same way as the window's close button.
                    this.OnCloseCommand();
                });
            }
        }

        #endregion

        #region Введеный текст НАИМЕНОВАНИЕ ПУНКТА МЕНЮ

        /// <summary>
        /// Команда. Обработка изменения наименования пункта меню
        /// </summary>
        public ICommand CurrentItemNameChangeCommand
        {
            get
            {
                return new RDelegateCommand(() => { CurrentItemNameChange(); });
            }
        }

        #endregion

        #region Перемещение элементов меню

        /// <summary>
        /// Переместить элемент меню вниз
        /// </summary>
        private void moveElementDown()
        {
            // The parent is looked up from the root item. If none is found, the tree is left
            // unchanged.
            RHierarchicalStructureItem parentMenuItem = CurrentMenu.Items[0].GetItem(CurrentMenuItem.ParentID);
            if (parentMenuItem != null)
            {
                // Example: siblings A, B, C with B at index 1. Move(1, 2) gives A, C, B, and index
                // 2 selects B again. canMoveElementDown keeps the last item from reaching this
                // point.
                int i = parentMenuItem.Items.IndexOf(CurrentMenuItem);
                parentMenuItem.Items.Move(i, ++i);
                CurrentMenuItem = parentMenuItem.Items[i];
            }
        }

        /// <summary>
        /// Переместить элемент меню вверх
        /// </summary>
        private void moveElementUp()
        {
            RHierarchicalStructureItem parentMenuItem = CurrentMenu.Items[0].GetItem(CurrentMenuItem.ParentID);
            if (parentMenuItem != null)
            {
                int i = parentMenuItem.Items.IndexOf(CurrentMenuItem);
                // Example: siblings A, B, C with B at index 1. Move(1, 0) gives B, A, C, and index
                // 0 selects B. canMoveElementUp rules out index 0.
                parentMenuItem.Items.Move(i, --i);
                CurrentMenuItem = parentMenuItem.Items[i];
            }
        }

        /// <summary>
        /// Возможность перемещения вниз
        /// </summary>
        /// <returns></returns>
        private bool canMoveElementDown()
        {
            // Items with ParentID 0 never move. Any other item may move unless it is already last
            // among its parent's children.
            if (CurrentMenuItem != null && CurrentMenuItem.ParentID != 0)
            {
                RHierarchicalStructureItem parentMenuItem = CurrentMenu.Items[0].GetItem(CurrentMenuItem.ParentID);
                if (parentMenuItem != null)
                {
                   int i =  parentMenuItem.Items.IndexOf(CurrentMenuItem);
                   // The incremented index is compared with Count. Index 2 of 3 gives 3 == 3, so
                   // the last item gets false.
                   return (++i != parentMenuItem.Items.Count());

                }
            }
            return false;
        }


        /// <summary>
        /// Возможность перемещения вверх
        /// </summary>
        /// <returns></returns>
        private bool canMoveElementUp()
        {
            // Allowed unless ParentID is 0, the parent cannot be found, or the item is already
            // first.
            if (CurrentMenuItem != null && CurrentMenuItem.ParentID !=0)
            {
                RHierarchicalStructureItem parentMenuItem = CurrentMenu.Items[0].GetItem(CurrentMenuItem.ParentID);
                if (parentMenuItem != null)
                {
                    int i = parentMenuItem.Items.IndexOf(CurrentMenuItem);
                    return (i != 0);
                }
            }
            return false;
        }

        /// <summary>
        /// Возможность перемещения влево
        /// </summary>
        /// <returns></returns>
        private bool canMoveElementLeft()
        {
            // Moving left needs a grandparent: the item's parent must exist and must not be the
            // root item, so the root's direct children stay where they are.
            return (CurrentMenuItem != null && CurrentMenuItem.ParentID != 0 && CurrentMenuItem.ParentID != CurrentMenu.Items[0].ID);
            
        }

        /// <summary>
        /// Переместить элемент меню влево
        /// </summary>
        private void moveElementLeft()
        {
            RHierarchicalStructureItem parentMenuItem = CurrentMenu.Items[0].GetItem(CurrentMenuItem.ParentID);
            if (parentMenuItem != null)
            {
                // The item is re-parented to the grandparent and appended as its last child. It is
                // added before it is removed from the old parent, and Last() then selects it.
                RHierarchicalStructureItem grandParent = CurrentMenu.Items[0].GetItem(parentMenuItem.ParentID);
                CurrentMenuItem.ParentID = grandParent.ID;
                grandParent.Items.Add(CurrentMenuItem);
                parentMenuItem.Items.Remove(CurrentMenuItem);
                CurrentMenuItem = grandParent.Items.Last();
            }
        }

        /// <summary>
        /// Возможность перемещения вправо
        /// </summary>
        /// <returns></returns>
        private bool canMoveElementRight()
        {
            // Checks the item's own ID rather than its ParentID, and requires an earlier sibling,
            // which will become the new parent.
            if (CurrentMenuItem != null && CurrentMenuItem.ID != 0)
            {
                RHierarchicalStructureItem parentMenuItem = CurrentMenu.Items[0].GetItem(CurrentMenuItem.ParentID);
                if (parentMenuItem != null)
                {
                    int i = parentMenuItem.Items.IndexOf(CurrentMenuItem);
                    return (i > 0);
                }
            }
            return false;
        }

        /// <summary>
        /// Переместить элемент меню вправо
        /// </summary>
        private void moveElementRight()
        {
            RHierarchicalStructureItem parentMenuItem = CurrentMenu.Items[0].GetItem(CurrentMenuItem.ParentID);
            if (parentMenuItem != null)
            {
                int i = parentMenuItem.Items.IndexOf(CurrentMenuItem);
                // Example: siblings A, B, C with B at index 1. A becomes B's parent and B is
                // appended after A's own children. The old parent keeps A and C, and B stays
                // selected.
                RHierarchicalStructureItem brother = parentMenuItem.Items[--i];
                CurrentMenuItem.ParentID = brother.ID;
                brother.Items.Add(CurrentMenuItem);
                parentMenuItem.Items.Remove(CurrentMenuItem);
                CurrentMenuItem = brother.Items.Last();
            }
        }


        #endregion

        /// <summary>
        /// Добавление нового типового меню / элемента типового меню
        /// </summary>
        private void addNewElement()
        {
            // The new element becomes a child of the selected item, not a sibling, and takes the
            // menu's TypeID. The selection stays on the parent, which is expanded so the new child
            // shows.
            RHierarchicalStructureItems items = CurrentMenuItem.Items;
            RHierarchicalStructureItem item = new RHierarchicalStructureItem();
            item.TypeID = CurrentMenu.TypeID;

            item.New = true;
            item.Name = "Новый элемент";
            items.Add(item);
            CurrentMenuItem.IsExpanded = true;
        }


        /// <summary>
        /// Удаление элемента типового меню
        /// </summary>
        private void deleteElement()
        {
            // The root has no parent in the tree, so it is not deleted.
            RHierarchicalStructureItem parentMenuItem = CurrentMenu.Items[0].GetItem(CurrentMenuItem.ParentID);
            if (parentMenuItem == null)
            {
                return;
            }

            // The index is taken before removal so that a neighbour can be selected afterwards.
            int i = parentMenuItem.Items.IndexOf(CurrentMenuItem);
            // The item leaves the tree, so it is flagged and kept in DeleteCollection.
            // SaveMenuElem saves it from there before saving the menu itself.
            CurrentMenuItem.Deleted = true;
            DeleteCollection.Add(CurrentMenuItem);
            parentMenuItem.Items.Remove(CurrentMenuItem);

            // Example: siblings A, B, C. Deleting B (i = 1) selects A at index 0; deleting A (i =
            // 0) selects the parent.
            if  (i>0)
            {
            CurrentMenuItem = parentMenuItem.Items[--i];
            }
            else
            {
                CurrentMenuItem=parentMenuItem;
            }
            m_IsSomeMenuItemtWasDeleted = true;
        }

        /// <summary>
        /// Items removed from the tree since the window opened; the property below creates the
        /// collection on first use.
        /// </summary>
        private RHierarchicalStructureItems deleteCollection;
        private RHierarchicalStructureItems DeleteCollection
        {
            get
            {
                if (deleteCollection == null)
                {
                    deleteCollection = new RHierarchicalStructureItems();
                }
                return deleteCollection;
            }
            set { deleteCollection = value; }
        }

        /// <summary>
        /// Удаление типового меню
        /// </summary>
        private void deleteMenu(object curItem)
        {
            // Runs the delete in its own transaction on a pooled save provider and closes the
            // window through OnCloseCommand after the commit.
            IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
            provider.BeginTransaction(ScriptState);
            CurrentMenu.Delete(provider);
            provider.Commit();
            OnCloseCommand();
        }

        /// <summary>
        /// Сохранить типовое меню
        /// </summary>
        private void saveMenu()
        {
            // Only a Yes answer saves; No leaves everything unchanged.
            MessageBoxResult result = MessageBox.Show("Вы действительно хотите сохранить типовое меню?", "Сохранение", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                SaveMenuElem();

            }

        }


        /// <summary>
        /// Сохранение типового меню
        /// </summary>
        /// 
        private void SaveMenuElem()
        {
            try
            {
                // An empty or null menu name stops the save before any transaction starts; the
                // catch below shows the error.
                if (CurrentMenu.Name == String.Empty || CurrentMenu.Name == null)
                {
                    throw new RGeneralException("Для типового меню не задано название.");
                }
                IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
                provider.BeginTransaction(ScriptState);
                // Deleted items are saved first and the structure after them, all in one
                // transaction that is committed at once. Only items still flagged Deleted are
                // saved.
                foreach(RHierarchicalStructureItem item in DeleteCollection)
                {
                    if (item.Deleted)
                    {
                        item.Save(provider);
                    }
                }
                CurrentMenu.Save(provider);
                provider.Commit();

                // After the commit the menu counts as stored. Create mode turns into update mode
                // and the deletion flag is cleared, then OnOkCommand runs.
                CurrentMenu.New = false;
                m_DecWorkMode = 1;
                m_IsSomeMenuItemtWasDeleted = false;

                OnOkCommand();

            }
            catch (RGeneralException gx)
            {
                // Only RGeneralException is caught here. Its errors are shown and the window stays
                // open; other exceptions propagate to the caller.
                ShowErrors(gx.ErrorCollection);
            }
        }


        /// <summary>
        /// Вызов метода когда пользователь нажал крестик окна
        /// </summary>
        protected override void OnCloseCommand()
        {
            exitForm();
        }

        #region Обработки закрытия формы

        /// <summary>
        /// Закрытие формы
        /// </summary>
        private void exitForm()
        {
           // The user is asked only when something is unsaved. A successful save closes the
           // window itself; a failed one shows its error and keeps the window open.
           if (SomeMenuItemNeedToSave())
           {
               MessageBoxResult result = MessageBox.Show("Меню было изменено. Сохранить?", "Выход", MessageBoxButton.YesNo);
               if (result == MessageBoxResult.Yes)
               {
                   SaveMenuElem();
                   return;
               }
           }
                

           base.OnCloseCommand();
        }


        private bool SomeMenuItemNeedToSave()
        {
            // True when the deletion flag is set, when the structure itself reports NeedToSave, or
            // when any item at any depth does.
            bool result = CurrentMenu.NeedToSave;

            result = m_IsSomeMenuItemtWasDeleted || result || SomeMenuItemNeedToSave(CurrentMenu.Items);
            return result;
        }


        private bool SomeMenuItemNeedToSave(RHierarchicalObjectCollection<RHierarchicalStructureItem> coll)
        {
            bool result = false;
            // Searches the tree depth-first. The first item that needs saving, or that has such a
            // descendant, ends the search.
            foreach (RHierarchicalStructureItem _item in coll)
            {
                if (_item.NeedToSave || SomeMenuItemNeedToSave(_item.Items))
                {
                    result = true;;
                    break;
                }
            }
            return result;
        }


        #endregion

        /// <summary>
        /// CurrentItem Name Change handler
        /// </summary>
        private void CurrentItemNameChange()
        {
        }


        #region исследование (Тестовый режим)
        private void ff()
        {
            OnCloseCommand();
            return ;
        }

        #endregion
    }

}
