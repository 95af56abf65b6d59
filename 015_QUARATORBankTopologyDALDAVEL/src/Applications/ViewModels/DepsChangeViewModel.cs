/*
 * A WPF view model for a workflow step where the operator picks a department and confirms, which
 * runs an RGetTypicalTreasureListByReg23 request for that department inside a save-provider
 * transaction. On first read, the Departments property checks whether the user holds values. If
 * that check fails or finds values, it shows a message and closes the step; otherwise it loads a
 * two-level department tree. SelectedDepartment drives both the ChangeDep command, which is
 * enabled only while a department is selected, and the context menu. The context menu is rebuilt
 * on every opening from business-object transitions and report transitions, with redundant
 * separators dropped.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Xml.XPath;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.BankTopology.DALDAVEL.Controls;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Common.Services;
using QUARATOR.Core.Event;
using QUARATOR.Legal.Services;
using QUARATOR.Money;
using QUARATOR.Money.Services;
using QUARATOR.PresentationCore;
using QUARATOR.PresentationCore.Services;
using QUARATOR.PresentationCore.ViewModels;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Этап для изменения подразделения операциониста
    /// </summary>
    internal class DepsChangeViewModel : ContextMenuViewModel
    {

        #region Данные/Поля/Члены

        /// <summary>
        /// Нажатие кнопки Выбрать
        /// </summary>
        ICommand _ChangeDep;

        /// <summary>
        /// Стилизатор
        /// </summary>
        private TreeSkyStyleSelector _StyleSelector;

        /// <summary>
        /// Коллекция внутренних подразделений
        /// </summary>
        private RDepsChildCollection _departments;

        /// <summary>
        /// Выбранное подразделение
        /// </summary>
        private RDepartment _selectedDepartment;

        /// <summary>
        /// Контекстное меню подразделений
        /// </summary>
        private ContextMenu _depContextMenu;

        #endregion

        #region Properties /Свойства

        
        /// <summary>
        /// The command is created once, on first read, and cached; its CanExecute delegate is
        /// CanChangeDepExecute, so availability follows SelectedDepartment.
        /// </summary>
        public ICommand ChangeDep
        {
            get
            {
                if (_ChangeDep == null)
                    _ChangeDep = new RDelegateCommand(ChangeDepExecute, CanChangeDepExecute);
                return _ChangeDep;
            }
        }

        public bool CanChangeDepExecute(object param)
        {
            
            // The command parameter is ignored; the only condition is that some department is
            // selected.
            if (SelectedDepartment == null)
                return false;
            return true;
        }
        /// <summary>
        /// Проверка наличия ценностей у пользователя
        /// </summary>
        private decimal CheckRgetOperValues()
        {
            // Any exception from creating or executing the request becomes -1, which the
            // Departments getter treats as a start-up error. This keeps it apart from a positive
            // amount (values held) and zero (step allowed).
            try
            {
                RgetOperValues getOperValues = new RgetOperValues();
                getOperValues.Execute();

                // Возвращаем рассчитанное значение
                return getOperValues.p_rVal;
            }
            catch (Exception)
            {
                return -1;
            }
        }
        /// <summary>
        /// Механизм выбора подразделения
        /// </summary>
        private void ChangeDepExecute(object param)
        {
            // The provider comes from a shared pool and is disposed when the using block ends; the
            // lock serializes work on this provider instance with any other code locking the same
            // object.
            using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (saveProvider)
                {
                    try
                    {
                        // The transaction is bound to the step's script state, and the request is
                        // built from the selected department's ID; CanChangeDepExecute keeps that
                        // selection non-null for command invocations.
                        saveProvider.BeginTransaction(base.ScriptState);
                        RGetTypicalTreasureListByReg23 rGetTypicalTreasureListByReg23= new RGetTypicalTreasureListByReg23(SelectedDepartment.ID);
                        rGetTypicalTreasureListByReg23.Execute(saveProvider);
                        saveProvider.Commit();

                        // The ObjectAdded event, with a null source and zero arguments, is created
                        // and posted only after Commit returns, so a failed commit never raises
                        // it.
                        IEvent evt = REnvironment.Current.EventManager.CreateEvent(
                                          null, REventType.ObjectAdded, 0, 0, 0);
                        REnvironment.Current.EventManager.BeginSetEvent(evt, null, null);
                    }
                    catch (Exception)
                    {
                        // After rollback the exception is swallowed; this method shows the user no
                        // error.
                        saveProvider.Rollback();
                    }
                }
            }
        }

        /// <summary>
        /// Конструктор DepsChangeViewModel
        /// </summary>
        /// <param name="activity">Этап</param>
        public DepsChangeViewModel(IActivity activity)
            : base(activity)
        {
            // The title comes from the typical operation of the bank operation in the step's
            // script state.
            Title = ScriptState.BankOperation.TypicalOperation.Name;

            ErrorCollection.Clear();

            RResourceDictionary.Init();
        }
        /// <summary>
        /// Стилизатор
        /// </summary>
        public TreeSkyStyleSelector StyleSelector
        {
            get
            {
                // Every read creates a new selector and stores it in the field before returning
                // it.
                _StyleSelector = new TreeSkyStyleSelector();
                return _StyleSelector;
            }
            set
            {
                _StyleSelector = value;

            }
        }
        /// <summary>
        /// Загружает подразделения
        /// </summary>
        public RDepsChildCollection Departments
        {
            get
            {
                // Loading runs only while the field is null. When the check blocks the step, the
                // field stays null, so the getter returns null and a later read runs the check
                // again.
                if (_departments == null)
                {
                    decimal GetOperValuesResult = CheckRgetOperValues();
                    // Worked cases: -1 shows the error message and closes; 2.5 shows the values
                    // message and closes; 0 loads the tree. Any other negative value, such as -3,
                    // also falls through to loading.
                    if (GetOperValuesResult == -1)
                    {
                        System.Windows.MessageBox.Show("Ошибка запуска этапа! Обратитесь к администратору");
                        OnCloseCommand();
                    }
                    else if (GetOperValuesResult > 0)
                    {
                        System.Windows.MessageBox.Show("У пользователя есть ценности, работа с этапом невозможна!");
                        OnCloseCommand();
                    }
                    else
                    {
                        // The root collection has a null parent, and its adapter and skyFlag are
                        // set before Load is called.
                        _departments = new RDepsChildCollection(null);
                        _departments.Adapter = RSpecAdapterSky.GetAdapter(-1);
                        _departments.skyFlag = true;
                        _departments.Load();
                        // Children of each top-level department are loaded eagerly, so both levels
                        // are in memory when the getter returns.
                        foreach (RDepartment department in _departments)
                        {
                            department.Departments.Load();
                        }
                    }
                }
                return _departments;
            }
            set
            {
                _departments = value;
            }
        }

        

        /// <summary>
        /// Выбранное подразделение
        /// </summary>
        public RDepartment SelectedDepartment
        {
            get { return _selectedDepartment; }
            set
            {
                // Notification fires only when a different reference is assigned; assigning the
                // same instance again raises nothing.
                if (_selectedDepartment != value)
                {
                    _selectedDepartment = value;
                    RaisePropertyChanged(() => SelectedDepartment);
                } // if (_selectedDepartment != value)
            }
        } // public RDepartment SelectedDepartment

        /// <summary>
        /// Определяем - приложение запущено в режиме отладки
        /// </summary>
        public bool IsDebugMode
        {
            // Read from the environment on every access rather than cached.
            get { return REnvironment.Current.IsDebug; }
        }

        #endregion

        #region BaseViewModel

        /// <summary>
        /// Контекстное меню подразделений
        /// </summary>
        public ContextMenu DepContextMenu
        {
            get
            {
                // The menu and its Opened handler are created once; item content is produced
                // later, on each opening, so it reflects the selection at that moment.
                if (_depContextMenu == null)
                {
                    _depContextMenu = new ContextMenu();

                    _depContextMenu.Opened += _depContextMenu_Opened;
                }

                return _depContextMenu;
            }
        }

        /// <summary>
        /// Обработчик события открытия контекстного меню подразделений
        /// </summary>
        /// <param name="sender">Объект вызвавший событие</param>
        /// <param name="e">Параметры события</param>
        void _depContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            ContextMenu contextMenu = sender as ContextMenu;
            if (contextMenu == null)
                return;

            // Items from the previous opening are removed first so they do not accumulate.
            contextMenu.Items.Clear();

            List<Object> metaDataMenuItems = _GetMenuItemsFromMetaData();

            // lastItem spans both loops, so any separator directly followed by another is skipped;
            // this covers a metadata list ending in a separator followed by report items, which
            // always start with one. As a result, no two separators end up adjacent.
            Object lastItem = null;
            foreach (Object obj in metaDataMenuItems)
            {
                if (lastItem != null && lastItem is Separator && obj is Separator)
                    continue;
                lastItem = obj;

                contextMenu.Items.Add(obj);
            }

            // Report transitions are added only when a department is selected.
            if (SelectedDepartment != null)
            {
                List<Object> reportItems = _GetMenuItemsFromReportTransitions();

                foreach (Object obj in reportItems)
                {
                    if (lastItem != null && lastItem is Separator && obj is Separator)
                        continue;
                    lastItem = obj;

                    contextMenu.Items.Add(obj);
                }
            }

            // At most one separator can remain at each end, so a single check per end is enough.
            // For example, [Sep, A, Sep] becomes [A], and a lone [Sep] becomes empty because the
            // second check sees a count of zero.
            if (contextMenu.Items.Count > 0 && contextMenu.Items[0] is Separator)
                contextMenu.Items.Remove(contextMenu.Items[0]);
            if (contextMenu.Items.Count > 0 && contextMenu.Items[contextMenu.Items.Count - 1] is Separator)
                contextMenu.Items.Remove(contextMenu.Items[contextMenu.Items.Count - 1]);
        }

        /// <summary>
        /// Получить список элементов меню из метаданных из соответствующего метода
        /// </summary>
        /// <returns>Список элементов меню</returns>
        private List<Object> _GetMenuItemsFromMetaData()
        {
            // The base-class selection list is reused and cleared on each call, so only the
            // current department, or nothing, is passed into the base call below together with
            // type ID 728.
            if (m_SelectedObjectsForContextMenu == null)
                m_SelectedObjectsForContextMenu = new List<IBDObjectReference>();
            m_SelectedObjectsForContextMenu.Clear();
            m_CurrentBaseTypeID = 728;

            if (SelectedDepartment != null)
                m_SelectedObjectsForContextMenu.Add(SelectedDepartment);

            ObservableCollection<IViewModelMenuItem> metaDataMenuItems = GetBusinessObjectTransitionsContextMenuItems();

            List<Object> menuItems = new List<object>();
            // Each model item, including nested children, is converted into a WPF element in the
            // order the base class returned them.
            foreach (IViewModelMenuItem itm in metaDataMenuItems)
            {
                menuItems.Add(_GetMenuItemFromViewModelMenuItem(itm));
            }

            return menuItems;
        }

        /// <summary>
        /// Получить элементы меню из массива отчетов переходов на узлы
        /// </summary>
        /// <returns>Список сгенерированных элементов меню</returns>
        private List<Object> _GetMenuItemsFromReportTransitions()
        {
            List<Object> menuItems = new List<object>();

            if (SelectedDepartment != null)
            {
                try
                {
                    // The DepartmentTransitions report is filled with the selected department's
                    // ID, and its rows and parameters are turned into menu models by the base
                    // class.
                    CydaLixReport report = CydaLixReport.GetReport("DepartmentTransitions") as CydaLixReport;
                    CYDALIXCollection reportData = new CYDALIXCollection(report);
                    reportData.Parameters["ID"].Value = SelectedDepartment.ID;
                    reportData.Fill();

                    ObservableCollection<IViewModelMenuItem> reportTransitions = GetReportTransitionsContextMenuItems(report, reportData, reportData.Parameters);
                    // A leading separator is added only when at least one transition exists, so an
                    // empty report contributes nothing.
                    if (reportTransitions != null && reportTransitions.Count > 0)
                    {
                        menuItems.Add(new Separator());
                        foreach (IViewModelMenuItem itm in reportTransitions)
                        {
                            menuItems.Add(_GetMenuItemFromViewModelMenuItem(itm));
                        }
                    }
                }
                catch (Exception)
                {
                    // При ошибке получения данных/создания объектов
                    // возвращаем уже собранные элементы меню
                    return menuItems;
                }
            }

            return menuItems;
        }

        /// <summary>
        /// Получить соответсвующий элемент меню из элемента модели
        /// </summary>
        /// <param name="itm">Элемент модели</param>
        /// <returns>Соответствующий элемент меню</returns>
        private Object _GetMenuItemFromViewModelMenuItem(IViewModelMenuItem itm)
        {
            // Separator models become WPF Separators; other models become MenuItems whose header,
            // enabled state, command and parameter are copied as is.
            if (itm.IsSeparator)
            {
                return new Separator();
            }
            else
            {
                System.Windows.Controls.MenuItem menuItem = new System.Windows.Controls.MenuItem();

                menuItem.Header = itm.Header;
                menuItem.IsEnabled = itm.Enabled;
                menuItem.Command = itm.ItemCommand;
                menuItem.CommandParameter = itm.ItemCommandParameter;

                // Children are converted recursively, depth first, into the item's own Items; a
                // null or empty child list yields a leaf item.
                if (itm.ChildrenItems != null && itm.ChildrenItems.Count > 0)
                {
                    foreach (IViewModelMenuItem ch in itm.ChildrenItems)
                    {
                        menuItem.Items.Add(_GetMenuItemFromViewModelMenuItem(ch));
                    }
                }

                return menuItem;
            }
        }

        #endregion
    }

}
