using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Grids;
using QUARATOR.Mvvm.Helpers;
using QUARATOR.TypeManager.Applications.DALDAVEL.Activities;
using QUARATOR.TypeManager.Applications.RWS.Activities;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Модель представления формы 'Подбор ИС' - QUARATOR.TypeManager.Applications.DALDAVEL.RHierarchicStructureItemSelectorFormViewModel.
    /// </summary>
    public class RHierarchicStructureItemSelectorViewModel : RBaseEditablePhaseViewModel
    {
        public RHierarchicStructureItemSelectorViewModel(QUARATOR.Activity.Core.IActivity activity)
            : base(activity)
        {
            try
            {
                var act = (RHierarchicStructureItemSelectorActivity)base.Activity;

                // Свойства активности
                SearchWordValue.Value = WordSearch;
                // Mode 2 allows one selected item at most (see CanAddItem); any other value allows
                // several.
                m_SelectionMode = act.SelectionMode.Value ?? 1; // 1. Множественный выбор | 2. Единичный выбор
                m_hierarchicalStructureTypeID = act.HierarchicalStructureTypeID.Value ?? 0;
                if (m_hierarchicalStructureTypeID != 0)
                {
                    try
                    {
                        Tree = new RHierarchicalStructure((long)m_hierarchicalStructureTypeID);
                        Tree.New = false;
                        Tree.Load();
                    }
                    catch (RDBNotFoundException)
                    {
                        // The "#" format writes nothing for an ID of zero, but zero is rejected
                        // earlier.
                        RDBNotFoundException notFoundError = new RDBNotFoundException("Иерархической структуры с TPID=" + m_hierarchicalStructureTypeID.ToString("#") + " нет в системе.");
                        ShowErrors(notFoundError);
                        ScriptState.ErrorCollection.AddRange(notFoundError.ErrorCollection);
                        // After Terminate, Tree may still be set without a loaded state; the Title
                        // line below still reads Tree.
                        Activity.Terminate();
                    }
                }
                else
                {
                    throw new RGeneralException("Не задан параметр: HierarchicalStructureTypeID - Идентификатор типа иерархической структуры (T80CTYP=270)");
                }
                // This runs only when the tree was created, since a zero ID throws before reaching
                // this line.
                Title = Tree.Name;

                // SelectedItems comes in as a string of item IDs; SaveCollectionsGrid writes it
                // back joined with ';'.
                m_SelectedItemsIn = act.SelectedItems.Value;

                // Количество
                SelectedItemsCollection = SearchWordValue.ItemsGridParent(m_Tree, m_SelectedItemsIn);
                // Смена состояния прихода из активности для разыменования коллекции из активности   
                if (SelectedItemsCollection == null)
                {
                    SelectedItemsCollection = new ObservableCollection<SWMenuItem>();
                }

                foreach (SWMenuItem item in SelectedItemsCollection)
                {
                    // Subscriptions are made so that any edit or add/remove enables the Save
                    // button.
                    item.PropertyChanged += this.ItemOnPropertyChanged;
                }
                SelectedItemsCollection.CollectionChanged += SelectedItemsCollectionOnCollectionChanged;

                if (SelectedItemsCollection != null)
                {
                    if (SelectedItemsCollection.Count > 0)
                    {
                        IsEnableContextMenu = true;
                    }
                }

                // Errors gathered while building the initial selection are cleared so the form
                // opens without them.
                this.ErrorCollection.Clear();

            }
            catch (RGeneralException ex)
            {
                ShowErrors(ex.ErrorCollection);
                this.ScriptState.ErrorCollection.AddRange(ex.ErrorCollection);
                Activity.Terminate();
            }

        }

        string m_Exp = "";
        /// <summary>
        /// Раскрытие дерева (Перевод фокуса с textBox на контекстное меню для кнопки "Добавить объект")
        /// </summary>
        public string IsExp
        {
            get
            {
                return m_Exp;
            }
            set
            {
                m_Exp = value;
                this.RaisePropertyChanged("IsExp");
                // Setting this property from the view also tries to add the current menu item.
                this.addItemToCollection();
            }
        }

        /// <summary>
        /// Cправа на заполнение SelectedItemsCollection в активности
        /// </summary>
        public bool CanAddItem
        {
            get
            {
                // In mode 2 adding is allowed only while the collection is empty.
                return (m_SelectionMode != 2 || SelectedItemsCollection.Count < 1);
            }
        }

        bool b_saveOk;
        /// <summary>
        /// Состояние кнопки "Сохранить и закрыть формы"
        /// </summary>
        public bool SaveButtonIsEnabled
        {
            get
            {
                return this.b_saveOk;
            }
            set
            {
                this.b_saveOk = value;
                RaisePropertyChanged<bool>(() => this.SaveButtonIsEnabled);
            }
        }

        bool m_isEnable;
        /// <summary>
        /// Состояние контекстного меню
        /// </summary>
        public bool IsEnableContextMenu
        {
            get
            {
                return this.m_isEnable;
            }
            set
            {
                this.m_isEnable = value;
                this.RaisePropertyChanged("IsEnableContextMenu");
            }
        }

        /// <summary>
        /// Состояние кнопки "Добавить"
        /// </summary>
        public bool AddButtonIsEnabled
        {
            get
            {//В случае если позиции на дереве нет - кнопка не активна
                // An item already in the collection with the same ID cannot be added again.
                return ((CurrentMenuItem != null) && CanAddItem && SelectedItemsCollection.FirstOrDefault(e => e.ID == CurrentMenuItem.ID) == null);
            }
        }

        /// <summary>
        /// Состояние кнопки "Удалить"
        /// </summary>
        public bool RemoveButtonIsEnabled
        {
            get
            {
                return CurrentGridItem != null;
            }
        }

        /// <summary>
        /// Состояние кнопки "Сбросить"
        /// </summary>
        public bool ResetShearchButtonIsEnabled
        {
            get
            {
                return !String.IsNullOrEmpty(this.WordSearch);
            }
        }

        string m_parameter;
        /// <summary>
        /// Параметр поиска
        /// </summary>
        public string WordSearch
        {
            get
            {
                // Never returns null, so the search code can call Trim and ToUpper on it.
                return (this.m_parameter == null) ? "" : this.m_parameter;
            }
            set
            {
                this.m_parameter = value;
                RaisePropertyChanged<string>(() => this.WordSearch);
                RaisePropertyChanged<bool>(() => this.ResetShearchButtonIsEnabled);
            }
        }

        QUARATOR.Common.RHierarchicalStructure m_Tree;
        /// <summary>
        /// Дерево
        /// </summary>
        public QUARATOR.Common.RHierarchicalStructure Tree
        {
            get
            {
                return m_Tree;
            }
            set
            {
                m_Tree = value;
                RaisePropertyChanged<RHierarchicalStructure>(() => this.Tree);
            }
        }

        private RHierarchicalStructureItem m_CurrentMenuItem;
        /// <summary>
        /// Выбранный пункт в контекстном меню
        /// </summary>
        public RHierarchicalStructureItem CurrentMenuItem
        {
            get
            {
                return m_CurrentMenuItem;
            }
            set
            {
                this.m_CurrentMenuItem = value;
                RaisePropertyChanged<RHierarchicalStructureItem>(() => this.CurrentMenuItem);
                RaisePropertyChanged<bool>(() => this.AddButtonIsEnabled);
            }
        }

        SWMenuItem m_CurrentGridItem;
        /// <summary>
        /// Выбранный пункт грида
        /// </summary>
        public SWMenuItem CurrentGridItem
        {
            get
            {
                return m_CurrentGridItem;
            }
            set
            {
                m_CurrentGridItem = value;
                RaisePropertyChanged<SWMenuItem>(() => this.CurrentGridItem);
                RaisePropertyChanged<bool>(() => this.RemoveButtonIsEnabled);

            }
        }

        string m_SelectedItemsIn;
        decimal m_hierarchicalStructureTypeID;
        decimal m_SelectionMode;
        ObservableCollection<SWMenuItem> m_SelectedItemsCollection;
        /// <summary>
        /// Коллекция, проинициализированная свойствами из активности
        /// </summary>
        public ObservableCollection<SWMenuItem> SelectedItemsCollection
        {
            get
            {
                if (m_SelectedItemsCollection == null)
                {
                    m_SelectedItemsCollection = new ObservableCollection<SWMenuItem>();
                }
                return m_SelectedItemsCollection;
            }
            set
            {
                m_SelectedItemsCollection = value;
                this.RaisePropertyChanged("SelectedItemsCollection");
            }
        }

        // === Команды для выбранного пункта в контекстном меню ===
        /// <summary>
        /// Команда на удаления пункта грида контекстным меню
        /// </summary>
        public ICommand ContextMenuGridRemove
        {
            get
            {
                // Each read returns a new command instance.
                return new RDelegateCommand(() =>
                {
                    contextMenuGridRemove();
                });
            }
        }

        /// <summary>
        /// Команда на добавление пункта грида в первоначальное состояние контекстным меню
        /// </summary>
        public ICommand ContextMenuGridBasic
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    contextMenuGridBasic();
                });
            }
        }

        /// <summary>
        /// Добавление в коллекцию выбранных элементов
        /// </summary>
        public ICommand AddItemToCollection
        {
            get
            {
                return new RDelegateCommand(() =>
                {
                    addItemToCollection();
                });
            }
        }

        /// <summary>
        /// Поиск пункта меню по названию
        /// </summary>
        public ICommand ShearchItem
        {
            get { return new RDelegateCommand(() => shearchItem()); }
        }

        /// <summary>
        /// Сброс поиска
        /// </summary>
        public ICommand ResetItem
        {
            get { return new RDelegateCommand(() => resetItem()); }
        }

        /// <summary>
        /// Сохранить данные
        /// </summary>
        public ICommand SaveFormCommand
        {
            get { return new RDelegateCommand(() => this.saveForm()); }
        }

        /// <summary>
        /// Закрыть форму
        /// </summary>
        public ICommand СloseFormCommand
        {
            get { return new RDelegateCommand(() => this.closeForm()); }
        }

        /// <summary>
        /// Удалить выбранный пункт грида
        /// </summary>
        private void contextMenuGridRemove()
        {
            // Проверка выбранного элемента на пустое значение
            if (CurrentGridItem != null)
            {
                foreach (SWMenuItem item in SelectedItemsCollection)
                {
                    if (CurrentGridItem.ID == item.ID)
                    {// Удаление выбранного элемента из коллекции в случае его
                        // соответствия выбранному элементу
                        SelectedItemsCollection.Remove(item);
                        // The break is required because removing an item while a foreach is
                        // running over the collection would throw.
                        break;
                    }
                }
            }

            if (SelectedItemsCollection.Count == 0)
            {
                this.IsEnableContextMenu = false;
            }
            else
            {
                this.IsEnableContextMenu = true;
            }
        }

        /// <summary>
        /// Обновление коллекции выбранных элементов в случае раскрытия параметров из поиска
        /// </summary>
        private void contextMenuGridBasic()
        {
            ObservableCollection<SWMenuItem> newSelectedItemsCollection = new ObservableCollection<SWMenuItem>();
            foreach (SWMenuItem item in this.SelectedItemsCollection)
            {
                newSelectedItemsCollection.Add(new SWMenuItem(item.ID, item.Name, item.Description));
            }
            // Rebuilding with fresh SWMenuItem copies drops the old handlers; the copies are
            // subscribed again below.
            this.SelectedItemsCollection = newSelectedItemsCollection;

            foreach (SWMenuItem item in SelectedItemsCollection)
            {
                item.PropertyChanged += this.ItemOnPropertyChanged;
            }
            SelectedItemsCollection.CollectionChanged += SelectedItemsCollectionOnCollectionChanged;
            this.SaveButtonIsEnabled = true;
        }

        /// <summary>
        /// Добавление пункта грида в коллекцию выбранных элементов
        /// </summary>
        private void addItemToCollection()
        {
            if (CurrentMenuItem != null && CanAddItem)
            {// Выбран элемент из контекстного меню и можно его добавить для заполнения
                // в коллекцию выбранных элементов - SelectedItemsCollection
                SWMenuItem selectedItem = SelectedItemsCollection.FirstOrDefault(e => e.ID == CurrentMenuItem.ID);

                if (selectedItem == null)
                {// В случае отсутствия дубликата - добавляю его
                    // The casts rely on the tree item also being an RObjectReference and an
                    // RObject.
                    SelectedItemsCollection.Add(new SWMenuItem(((QUARATOR.Common.RObjectReference)CurrentMenuItem).ID, ((QUARATOR.Common.RObject)CurrentMenuItem).Name, CurrentMenuItem.Description));
                }
            }

            // The context menu is enabled only while at least one item is selected.
            this.IsEnableContextMenu = (SelectedItemsCollection == null || SelectedItemsCollection.Count == 0) ? false : true;
            RaisePropertyChanged<bool>(() => this.AddButtonIsEnabled);
        }

        /// <summary>
        /// Выводит список дерева с учётом поиска
        /// </summary>
        private void shearchItem()
        {
            SearchWordValue.Value = WordSearch;
            // The search word is stored in a static value before reloading, because the converters
            // read that value when the new tree is bound.
            Tree = new RHierarchicalStructure((long)m_hierarchicalStructureTypeID);
            Tree.New = false;
            Tree.Load();
        }

        /// <summary>
        /// Выводит список дерева после поиска
        /// </summary>
        private void resetItem()
        {
            this.WordSearch = "";
            this.shearchItem();
        }

        /// <summary>
        /// Закрыл без сохранения
        /// </summary>
        private void closeForm()
        {
            base.OnOkCommand();
        }

        /// <summary>
        /// Сохранить
        /// </summary>
        private void saveForm()
        {
            SaveCollectionsGrid();

            base.OnOkCommand();
        }

        /// <summary>
        /// Передать данные
        /// </summary>
        private void SaveCollectionsGrid()
        {
            m_SelectedItemsIn = "";
            foreach (SWMenuItem item in SelectedItemsCollection)
            {
                // Example: IDs 5 and 12 become "5;12;", and the Trim call removes the trailing
                // ';'.
                m_SelectedItemsIn += item.ID.ToString() + ";";
            }
            m_SelectedItemsIn = m_SelectedItemsIn.Trim(new char[] { ';' });

            ((RHierarchicStructureItemSelectorActivity)base.Activity).SelectedItems.Value = m_SelectedItemsIn;
        }

        /// <summary>
        /// Обработка изменения в коллекции выбранных элементов
        /// </summary>
        /// <param name="sender">Отправитель</param>
        /// <param name="SelectedItems">Коллекция выбранных элементов</param>
        private void SelectedItemsCollectionOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs SelectedItems)
        {
            if (SelectedItems.NewItems != null)
            {
                foreach (SWMenuItem item in SelectedItems.NewItems)
                {
                    item.PropertyChanged += this.ItemOnPropertyChanged;
                }
            }

            if (SelectedItems.OldItems != null)
            {
                foreach (SWMenuItem item in SelectedItems.OldItems)
                {
                    item.PropertyChanged -= this.ItemOnPropertyChanged;
                }
            }
            this.SaveButtonIsEnabled = true;
        }

        /// <summary>
        /// Изменения в выбранном пункте в случае обновления
        /// </summary>
        private void ItemOnPropertyChanged(object sender, PropertyChangedEventArgs arg)
        {
            this.SaveButtonIsEnabled = true;
        }

        /// <summary>
        /// Признак отмены закрытия формы: добавляет ошибку USER_CANCEL
        /// </summary>
        protected override void OnOkCommand()
        {
            // This override does not call the base method, so the form's OK path only records
            // USER_CANCEL; closeForm and saveForm call base.OnOkCommand directly.
            this.ErrorCollection.Add(new RError("USER_CANCEL"));
        }
    }

}
