/*
 * Backs a dialog where the user picks classifier entries from a loaded tree into a grid, marks
 * some as basic, and writes the grid back to the owning SWLoadDataOKVDActivity as one string. The
 * constructor parses the activity's GridItems string through SearchWordValue.ItemsGridParent.
 * SaveCollectionsGrid builds the same format back: codes of basic rows, then the other rows, then
 * the basic count. Search terms go into the static SearchWordValue, which the tree converters
 * read, so a search reassigns TreeOKVD to get the tree redrawn. Collection and item events keep
 * SaveButtonIsEnabled and the basic-status menu header current.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Legal.Applications.Activities;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Legal.Applications.ViewModels
{
    //Главный класс обработки ресурса для диалогового окна SWLoadDataOKVDForms

    public class SWLoadDataOKVDViewModel : RBaseEditablePhaseViewModel
    {
        //**************** [Fields]
        private RHierarchicalStructure m_TreeOKVD ;
        /// <summary>
        /// Tree item the user has selected. Its ID is compared with the grid rows, so the same
        /// entry cannot be added twice.
        /// </summary>
        private RHierarchicalStructureItem m_CurrentMenuItem;
        /// <summary>
        /// Grid row the user has selected. The remove and basic-status context menu commands act on
        /// it.
        /// </summary>
        private SWMenuItem m_CurrentGridItem;
        private string m_parameter;
        /// <summary>
        /// Grid contents in the activity's string format, for example "01.1 02.10 1": codes
        /// separated by spaces, with the number of leading basic codes as the last token. It is
        /// read once in the constructor and rebuilt by SaveCollectionsGrid.
        /// </summary>
        private string m_GridItemsIn;
        private ObservableCollection<SWMenuItem> m_MenuItemsCollection;
        private bool m_isEnable;
        /// <summary>
        /// Holds both the save button's enabled state and the result of the last
        /// SaveCollectionsGrid validation.
        /// </summary>
        private bool b_saveOk;
        string m_Exp = "";
       
        public string IsExp
        {
            get
            {
                return m_Exp;
            }
            set
            {
                // Any assignment, even of the same value, adds the selected tree item to the grid
                // through addItemToCollection.
                m_Exp = value;
                RaisePropertyChanged( "IsExp" );
                addItemToCollection();
            }
        }
      
        public SWLoadDataOKVDViewModel(IActivity activity)
            : base(activity)
        {
            this.Title = "ОБЩЕРОССИЙСКИЙ КЛАССИФИКАТОР ВИДОВ ЭКОНОМИЧЕСКОЙ ДЕЯТЕЛЬНОСТИ";
            var locActivity = (SWLoadDataOKVDActivity)this.Activity;
            // The activity's stored selection is read as text. ItemsGridParent resolves its codes
            // against the tree loaded below.
            m_GridItemsIn = locActivity.GridItems.Value.ToString();
            //задаем параметры для поиска на странице ввода
            SearchWordValue.Value = WordSearch;
            // WordSearch is still empty here, so FlagParameter2 yields 0. With that,
            // SWBackgroundConverter paints every node white and SWExpandedItemConverter expands
            // none.
            SearchWordValue.Param = SearchWordValue.FlagParameter2(WordSearch);

            //Создаем объект структуру дерева и загружаем его содержимое
            TreeOKVD = new RHierarchicalStructure(1) {New = false} ;
            // The tree must be loaded before ItemsGridParent runs, because ItemsGrid looks codes
            // up in TreeOKVD's items.
            TreeOKVD.Load();
            
            //заселим основную таблицу
            int flagRunNone;
            // For example, "01.1 01.2 02.10 2" gives rows for 01.1, 01.2 and 02.10, and
            // flagRunNone is 2. A null result makes the getter hand out a new empty collection.
            MenuItemsCollection = SearchWordValue.ItemsGridParent(m_TreeOKVD, m_GridItemsIn, out flagRunNone);
            
            // ItemsGridParent puts basic entries first, so the first flagRunNone rows are flagged
            // basic. flagRunNone stays 0 when the stored string is empty or its last token is not
            // a number.
            for (int i = 0; i < flagRunNone; i++)
            {
                MenuItemsCollection[i].FlagBasic = "1";
            }
            
            if (MenuItemsCollection == null)
            {
                MenuItemsCollection = new ObservableCollection<SWMenuItem>();
            }
            
            // Rows loaded from the activity are subscribed here directly. Rows added later are
            // subscribed by MenuItemsCollectionOnCollectionChanged.
            foreach (var item in MenuItemsCollection)
            {
                item.PropertyChanged += ItemOnPropertyChanged;
            }

            MenuItemsCollection.CollectionChanged += MenuItemsCollectionOnCollectionChanged;

            // The context menu is offered only when the grid has at least one row.
            if (MenuItemsCollection != null && MenuItemsCollection.Count > 0)
            {
                IsEnableContextMenu = true;
            }
            
            //Очистка коллекции ошибок в момент первичеой загрузки формы
            ErrorCollection.Clear();
        }

        #region Для кнопки ОК
        //*********** [Properties]

         public bool SaveButtonIsEnabled
        {
            get { return b_saveOk; }
            // SaveCollectionsGrid writes b_saveOk directly without raising this notification. Any
            // change to the grid or to a row sets it back to true.
            set
            {
                b_saveOk = value;
                RaisePropertyChanged(() => SaveButtonIsEnabled);
            }
        }

        #endregion

        
         #region Для контектного меню Основной грид

      

         /// <summary>
         /// Статус Определяющий Есть ли еще наборы в контекстном меню
         /// </summary>
         public bool IsEnableContextMenu
         {
             get { return m_isEnable; }
             set
             {
                 m_isEnable = value;
                 RaisePropertyChanged( "IsEnableContextMenu" );
             }
         }
         #endregion

        #region Для кнопки добавить
      

         public bool AddButtonIsEnabled
         {
             get
             {
                 // True only when a tree item is selected, its Name is a code (FlagParameter2
                 // returns 2, e.g. "01.11"), and no grid row has the same ID. addItemToCollection
                 // applies the same test.
                 return (CurrentMenuItem != null) && (SearchWordValue.FlagParameter2(CurrentMenuItem.Name) == 2)
                        && (MenuItemsCollection.FirstOrDefault(
                            e => e.ID == CurrentMenuItem.ID)
                            == null);
             }
         }
         #endregion


         #region Для кнопки Удалить
       
         /// <summary>
         /// статус влияет на активность кнопки Удалить в главной таблице
         /// </summary>
         public bool RemoveButtonIsEnabled
         {
             // Remove is allowed whenever a grid row is selected.
             get { return m_CurrentGridItem != null; }
         }
         #endregion

         #region Для кнопки Сброр условий

         /// <summary>
         /// статус влияет на активность кнопки Сброр условий в разделе условии поиска
         /// </summary>
         public bool ResetShearchButtonIsEnabled
         {
             
             // Reset is enabled as soon as any search text is typed, even before a search has run.
             get { return !String.IsNullOrEmpty(WordSearch);}
         }

         #endregion

        
        #region Свойства для органичения условии поиска, основной вопрос, поиск по Имени иль по Описанеию
        //========Property

        /// <summary>
        /// привязка к TexBox для поиска в дереве Описания или имени строки
        /// </summary>
        public string WordSearch
        {
            get
            {
                // A null value reads as an empty string, so FlagParameter2 never gets null from
                // WordSearch.
                if ( m_parameter == null ) return "" ;
                return m_parameter ;
            }

            set
            {
                // Typing only stores the text. The tree is filtered only when shearchItem copies
                // it into SearchWordValue.
                m_parameter = value ;
              
                RaisePropertyChanged(() => WordSearch);
                RaisePropertyChanged(() => ResetShearchButtonIsEnabled);
            }
        }
        #endregion 

        #region Свойства для древовидной структуры классификатора

        /// <summary>
        /// Дерево классификатора
        /// </summary>
        public RHierarchicalStructure TreeOKVD
        {
            get { return m_TreeOKVD; }
            set
            {
                m_TreeOKVD = value;
                // Assigning a new tree raises this notification; shearchItem relies on it to make
                // the view rebuild the tree.
                RaisePropertyChanged(() => TreeOKVD);
                
            }
        }

        /// <summary>
        /// текущее значение в меню
        /// </summary>
        public RHierarchicalStructureItem CurrentMenuItem
        {
            get { return m_CurrentMenuItem; }
            set 
            { 
                m_CurrentMenuItem = value;
                RaisePropertyChanged(() => CurrentMenuItem);
                // The add button's state depends on the selection, so it is re-raised together
                // with it.
                RaisePropertyChanged(() => AddButtonIsEnabled);
            }
        }

        #endregion 

        #region Свойства для таблицы

        /// <summary>
        /// текущее значение в выборочной таблице
        /// </summary>
        public SWMenuItem CurrentGridItem
        {
            get { return m_CurrentGridItem; }
            set
            {
                m_CurrentGridItem = value;
                RaisePropertyChanged(() => CurrentGridItem);
                // The context menu header and the remove button both depend on the selected row.
                RaisePropertyChanged(() => MenuItemGridBasicHeader);
                RaisePropertyChanged(() => RemoveButtonIsEnabled);
            }
        }


        /// <summary>
        /// Вспомагательная коллекция для таблицы в MainWindow c контектными кнопками
        /// </summary>
        public ObservableCollection<SWMenuItem> MenuItemsCollection
        {
            get
            {
                // The getter creates the collection lazily and never returns null. Calls such as
                // Count and FirstOrDefault elsewhere rely on this.
                if (m_MenuItemsCollection == null)
                {
                    m_MenuItemsCollection = new ObservableCollection<SWMenuItem>();
                }
                return m_MenuItemsCollection;
            }
            set
            {
                // Replacing the instance drops the old CollectionChanged subscription. Callers
                // (the constructor and contextMenuGridBasic) subscribe the new collection again.
                m_MenuItemsCollection = value;
                RaisePropertyChanged("MenuItemsCollection");
            }
        }

        /// <summary>
        /// Заголовок для Установить основным
        /// </summary>
        public string MenuItemGridBasicHeader
        {
            get
            {
                // The header shows the action a click would take for the selected row's current
                // status. With nothing selected it shows a neutral default.
                if (CurrentGridItem != null)
                {
                    if (CurrentGridItem.FlagBasic == "1")
                    {
                        return "Снять статус \"Основной\"";
                    }
                    else
                    {
                        return "Установить статус \"Основной\"";
                    }
                }
                return "Установить основным";
            }
        }
        #endregion
        

        #region Вспомогательные команды для кнопок и контекстного меню

        #region Контекстное меню
        public ICommand ContextMenuGridRemove
        {
            get
            {
                // Each read of a command property creates a new RDelegateCommand that calls the
                // matching private method.
                return new RDelegateCommand( () => contextMenuGridRemove() );
            }
        }

        public ICommand ContextMenuGridBasic
        {
            get
            {
                return new RDelegateCommand( () => contextMenuGridBasic() );
            }
        }
        #endregion Контекстное меню

        
        #region Команда для кнопки Добавить

        public ICommand AddItemToCollection
        {
            get
            {
                return new RDelegateCommand( () => addItemToCollection() );
            }
        }
        #endregion

        #region Поиск и Сброс условии в выборке поиска дерева классификатора

        public ICommand ShearchItem
        {
            get
            {
                return new RDelegateCommand( () => shearchItem() );
            }
        }

        public ICommand ResetItem
        {
            get
            {
                return new RDelegateCommand( () => resetItem() );
            }
        }

        #endregion

        #region ok and cancel button

        /// <summary>
        /// Команда для кнопки ОК
        /// </summary>
        public ICommand SaveFormCommand
        {
            get
            {
                return new RDelegateCommand( () => saveForm() );
            }
        }
        /// <summary>
        /// Команда для кнопки Закрыть
        /// </summary>
        public ICommand СloseFormCommand
        {
            get
            {
                return new RDelegateCommand( () => closeForm() );
            }
        }

        #endregion
        #endregion Вспомогательные команды для кнопок и контекстного меню

        #region Логика работы методов для команд


        /// <summary>
        /// Удалить фомарт строки из таблице
        /// </summary>
        private void contextMenuGridRemove()
        {
            // Only the first row whose ID matches the selected row is removed.
            if ( m_CurrentGridItem != null )
            {
                foreach ( var item in MenuItemsCollection )
                {
                    if (m_CurrentGridItem.ID == item.ID)
                    {
                        MenuItemsCollection.Remove(item);
                        // Leaving the loop right after Remove is required, because continuing to
                        // enumerate a modified ObservableCollection throws. The removal itself
                        // fires CollectionChanged, which unsubscribes the row and enables saving.
                        break;
                    }
                }
            }
            //определим отображать ли контектное меню
            if (MenuItemsCollection.Count == 0 )
            {
                // With the last row gone, the context menu is switched off.
                IsEnableContextMenu = false;
            }
            else
            {
                IsEnableContextMenu = true;
            }

        }


        /// <summary>
        /// устиновить основным или необходимым
        /// </summary>
        private void contextMenuGridBasic()
        {
            if ( m_CurrentGridItem != null )
            {
                // Toggles between "1" and "0". Any value other than "1" becomes "1".
                if ( m_CurrentGridItem.FlagBasic == "1" )
                {
                    m_CurrentGridItem.FlagBasic = "0";
                }
                else
                {
                    m_CurrentGridItem.FlagBasic = "1";
                }
            }

            // The grid is rebuilt from copies so that replacing MenuItemsCollection raises a
            // change and the grid rebinds to every row with its new status.
            var menus = new ObservableCollection<SWMenuItem>();

            foreach ( var item in MenuItemsCollection )
            {
                menus.Add( new SWMenuItem( item.ID ,
                                           item.Name ,
                                           item.Description ,
                                           item.FlagBasic ) );
            }

            MenuItemsCollection = menus;
            
            foreach ( var item in MenuItemsCollection )
            {
                // The copies are new objects, so the item and collection handlers must be attached
                // again.
                item.PropertyChanged += ItemOnPropertyChanged;
            }

            MenuItemsCollection.CollectionChanged += MenuItemsCollectionOnCollectionChanged;
            // Saving is enabled explicitly, because building the new collection does not go
            // through the CollectionChanged handler.
            SaveButtonIsEnabled = true;

        }

        /// <summary>
        /// Добавить в Основный грид элемент из дерева классификатора
        /// </summary>
        private void addItemToCollection()
        {
            // Only tree items whose Name is a code can be added. Group nodes with other names are
            // ignored.
            if ((CurrentMenuItem != null) && (SearchWordValue.FlagParameter2(CurrentMenuItem.Name) == 2))
            {
                SWMenuItem existingItem = MenuItemsCollection.FirstOrDefault(e => e.ID == CurrentMenuItem.ID);
                if (existingItem == null)
                {
                    // The first row added to an empty grid becomes basic, so a single entry never
                    // fails the save check.
                    if (MenuItemsCollection.Count == 0)
                    {
                        MenuItemsCollection.Add(new SWMenuItem(CurrentMenuItem.ID, CurrentMenuItem.Name, CurrentMenuItem.Description,"1"));    
                    }
                    else
                    {
                        // Later rows are added as non-basic through the three-argument
                        // constructor. The Add raises CollectionChanged, which subscribes the row
                        // and enables saving.
                        MenuItemsCollection.Add(new SWMenuItem(CurrentMenuItem.ID, CurrentMenuItem.Name, CurrentMenuItem.Description));    
                    }
                    
                }
            }
            //определим отображать ли контектное меню
            IsEnableContextMenu = !( MenuItemsCollection == null || MenuItemsCollection.Count == 0 ) ;
            // The selected item may now be in the grid, so the add button state is recomputed.
            RaisePropertyChanged( () => AddButtonIsEnabled );
            
        }


        /// <summary>
        /// параметры для выборки дерева 
        /// WordSearch и Parameter (изначально думал параметр должен определять по какому полу искать описание (name) или описание (Text) справочника оспринимается как ошибочноя логика
        /// </summary>
        private void shearchItem()
        {
            //задаем параметры для поиска по 
            SearchWordValue.Value = WordSearch;
            // For example, "01.11" gives 2 (an exact match on Name), "farming" gives 1 (a
            // substring of Description), and "" gives 0.
            SearchWordValue.Param = SearchWordValue.FlagParameter2(WordSearch);

            //Создаем объект структуру дерева и загружаем его содержимое ,Хотя все произойдет само RaisePropertyChanged сработает
            TreeOKVD = new RHierarchicalStructure(1) {New = false} ;
            // The converters get only the tree item and read the search from the static
            // SearchWordValue. A fresh tree is therefore loaded and assigned, so they run again
            // against the new Value and Param.
            TreeOKVD.Load();
            
        }



        /// <summary>
        /// сбросить условии в поиске
        /// </summary>
        private void resetItem()
        {
            // Clearing WordSearch alone would leave the old search in SearchWordValue. Calling
            // shearchItem resets Param to 0 and reloads the tree.
            WordSearch = "";
            shearchItem();
        }

        /// <summary>
        /// закрыть окно ввода форму
        /// </summary>
        private void closeForm()
        {
            // Closes through the same OnOkCommand as a successful save, but without
            // SaveCollectionsGrid, so the activity's GridItems is not written.
            OnOkCommand() ;
        }

        /// <summary>
        ///  сохранить изменения и закрыть окно ввода форму
        /// </summary>
        private void saveForm()
        {
            // SaveCollectionsGrid sets b_saveOk. The dialog stays open when validation fails.
            SaveCollectionsGrid();
            if ( b_saveOk )
            {
                OnOkCommand() ;
            }
            
        }

        #region сохранение Основного грида
        /// <summary>
        /// сохранение Основного грида в находящихся в нем данных
        /// </summary>
        private void SaveCollectionsGrid()
        {
            //разные классы для разных статусов в Грид таблице
            var itemBasic = new ObservableCollection<SWMenuItem>();
            // Rows are split by status so basic codes can be written first, as ItemsGridParent
            // expects when reading them back.
            var itemNotBasic = new ObservableCollection<SWMenuItem>();
            // Always true, since the getter never returns null.
            if (MenuItemsCollection != null)
            {
                foreach (var itemMenu in MenuItemsCollection)
                {
                    // Only "1" counts as basic. Every other value goes to the non-basic list.
                    if (itemMenu.FlagBasic == "1")
                        itemBasic.Add(itemMenu);
                    else
                        itemNotBasic.Add(itemMenu);
                }

                //Проверка на колличество основных срганизаций
                if ((itemNotBasic.Count > 0) && (itemBasic.Count == 0))
                {
                    // Fails only when there are rows but none is basic. An empty grid passes.
                    MessageBox.Show("Не выбран основной вид экономической деятельности!",
                                    "Ошибка сохранения!", MessageBoxButton.OKCancel, MessageBoxImage.Warning);
                    b_saveOk = false;
                }
                else
                {
                    b_saveOk = true;
                }

                //заполним основные потом остальные
                m_GridItemsIn = "";
                foreach (var item in itemBasic)
                {
                    m_GridItemsIn = m_GridItemsIn + item.Name + ' ';
                }
                foreach (var item in itemNotBasic)
                {
                    m_GridItemsIn = m_GridItemsIn + item.Name + ' ';
                }
                // The count of basic codes is appended last. For example, basic A with others B
                // and C gives "A B C 1"; an empty grid gives "0".
                m_GridItemsIn = m_GridItemsIn + itemBasic.Count.ToString();
                // Trim is a guard for the string's ends; the count is always the last token after
                // the trailing space of the code list.
                m_GridItemsIn = m_GridItemsIn.Trim();
            }

            //если все нормально то сохраняем данные 

            if ( b_saveOk )
            {
                // The activity is updated only when validation passed. The string built above is
                // otherwise discarded.
                var rs = this.Activity as SWLoadDataOKVDActivity;
                rs.GridItems.Value = m_GridItemsIn ;
            }

            }
        #endregion сохранение Основного грида

        #endregion Логика работы методов для команд

        #region ItemPropertiFindDescription

        /// <summary>
        /// Keeps the PropertyChanged subscriptions in step with the collection. Added rows are
        /// subscribed and removed rows unsubscribed, so status changes on rows in the grid reach
        /// ItemOnPropertyChanged.
        /// </summary>
        private void MenuItemsCollectionOnCollectionChanged(object sender ,
                                                            NotifyCollectionChangedEventArgs MenuItems)
        {
            if ( MenuItems.NewItems != null )
            {
                foreach ( SWMenuItem item in MenuItems.NewItems )
                {
                    item.PropertyChanged += ItemOnPropertyChanged;
                }
            }

            if ( MenuItems.OldItems != null )
            {
                foreach ( SWMenuItem item in MenuItems.OldItems )
                {
                    item.PropertyChanged -= ItemOnPropertyChanged;
                }
            }
            
            //сохранить включить
            SaveButtonIsEnabled = true;


        }

        /// <summary>
        /// Runs when a grid row changes, in practice its FlagBasic or IsBasic. It enables saving
        /// and refreshes the context menu header, which shows the selected row's status.
        /// </summary>
        private void ItemOnPropertyChanged( object sender , PropertyChangedEventArgs arg )
        {

            //сохранить включить
            SaveButtonIsEnabled = true;

            RaisePropertyChanged(() => MenuItemGridBasicHeader);


        }
        #endregion ItemPropertiFindDescription
        
        #region Предикаты

        /// <summary>
        /// Matches a row to the selected tree item by ID. It requires CurrentMenuItem to be set.
        /// </summary>
        private bool aw( SWMenuItem item )
        {
            return item.ID == CurrentMenuItem.ID;
        }

        #endregion Предикаты
    }
}
