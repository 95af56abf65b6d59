/*
 * Drives the editor for one typical menu. It loads or creates the menu tree from the parameters of
 * the hosting TypicalMenuCreatorActivity and exposes the tree and the selected item for binding.
 * User commands become calls on RBaseActionedTypicalMenu that add, delete, move and save items.
 * The selected item, the menu and a work-mode number are shared state read by most properties and
 * commands, and many edits end by reassigning CurrentMenu or CurrentMenuItem to themselves so
 * bound views refresh. Choosing an operation or a report runs a child operation whose termination
 * handler writes the pick into the selected item, and hotkey clashes are checked on adding an
 * element, on closing the item form and before every save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Controls;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.PresentationCore;
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.PresentationCore.ViewModels;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using QUARATOR.PresentationCore.RViewModelResources;
using System.Windows;
using System.Data.SqlClient;
using System.Globalization;
using QUARATOR.Business.TypeManager.Reglament;
using QUARATOR.TypeManager.Report;
using QUARATOR.Legacy;
using QUARATOR.ViewModel.Core;
using QUARATOR.CoreActivities.Visual;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.BusinessFactory;
using QUARATOR.TypeManager.Applications.Activities;

namespace QUARATOR.TypeManager.Applications.ViewModels
{
    /// <summary>
    /// Вью-модель представления которое создаёт меню для операций
    /// </summary>
    public class TypicalMenuCreatorViewModel : ContextMenuViewModel
    {
        #region Поля
        /// <summary>
        /// Идентификатор текущего типового меню 
        /// </summary>
        private decimal m_menuId;

        /// <summary>
        /// Menu type from the activity, -1 when absent; addNewElement and canMoveElementRight
        /// decide by this value, not by the loaded menu's TypeID.
        /// </summary>
        private long m_menuTypeId;

        /// <summary>
        /// Текущее типовое меню 
        /// </summary>
        private RBaseActionedTypicalMenu m_currentMenu;

        /// <summary>
        /// Текущий элемент в типовом меню 
        /// </summary>
        private RActionedMenuItem m_currentMenuItem;

        /// <summary>
        /// Текущий выбранный отчет 
        /// </summary>
        private cutReport m_CurrentReport;

        /// <summary>
        /// Ответственно за вывод первой формы
        /// </summary>
        private bool m_MainFormRange;
        /// <summary>
        /// Ответственно за вывод второй формы
        /// </summary>
        private bool m_SecondFormRange;
        /// <summary>
        /// Index для вторичной формы редактирования, -1 - недоступна, 1 - вторая форма
        /// </summary>
        private int m_MenuElementRedactFormVisIndex;

        /// <summary>
        /// Work mode from the activity, -1 when absent; the mode properties test it against 0, 1,
        /// 2, 3 and 11, and a successful save sets it to 1.
        /// </summary>
        private decimal m_DecWorkMode;

        /// <summary>
        /// Set when an element is added and cleared when the item form is confirmed or the add
        /// fails; while it is set, cancelling the item form deletes the selected element.
        /// </summary>
        private bool m_IsAddCommandExecuted;
        /// <summary>
        /// Список всех доступных изображений для текущего элемента типового меню
        /// </summary>
        private ObservableCollection<Image> m_ImagesPull;

        /// <summary>
        /// Текущее условие для вызова выполняемой свойства
        /// </summary>
        private RExecuteProfileParameterExpression m_CurrentItemCurrentExpression;

        /// <summary>
        /// Был ли удален какой-либо из элементов 
        /// </summary>
        private bool m_IsSomeMenuItemtWasDeleted;

        /// <summary>
        /// Было ли успешно выполнено последнее сохранение меню
        /// </summary>
        private bool m_IsMenuSaved;
        #endregion

        #region Конструктор
        /// <summary>
        /// Конструктор класса TypicalMenuCreatorViewModel
        /// </summary>
        /// <param name="activity">Активность </param>
        public TypicalMenuCreatorViewModel(IActivity activity)
            : base(activity)
        {
            // Starts with the main form visible and the item form unavailable, the same state
            // ShowHiddenMainForm produces.
            m_MainFormRange = true;
            m_MenuElementRedactFormVisIndex = -1;

            // Each of the three activity parameters falls back to -1 when either its wrapper or
            // its value is missing, so -1 means "not given" for the ID, the type and the mode.
            TypicalMenuCreatorActivity curActivity = Activity as TypicalMenuCreatorActivity;

            m_menuId = curActivity.MenuID == null || !curActivity.MenuID.Value.HasValue ? -1 : curActivity.MenuID.Value.Value;
            m_menuTypeId = (long)(curActivity.MenuTypeID == null || !curActivity.MenuTypeID.Value.HasValue ? -1 : curActivity.MenuTypeID.Value.Value);
            m_DecWorkMode = curActivity.WorkMode == null || !curActivity.WorkMode.Value.HasValue ? -1 : curActivity.WorkMode.Value.Value;
            // Self-assignment runs the lazy getter and raises the change notification. This
            // ensures m_currentMenu exists before IsCreateSeparatedMenuMode, IsReportMenu and the
            // other properties that read the field directly.
            CurrentMenu = CurrentMenu;
            if (IsCreateSeparatedMenuMode)
            {
                // In separated-menu mode only the loaded menu's type is overwritten; m_menuTypeId
                // keeps the activity's value, so the add and move rules keyed on it still follow
                // the original type.
                CurrentMenu.Menu.SetTypeID(RObjectStandardTypes.SeparatedMenu);
            }
            // The title joins the operation name, the quoted menu name and the menu ID truncated
            // to int. For example, operation Cards, menu Main and ID 42 give Cards - "Main" (42),
            // and a menu opened without an ID shows (-1). SaveMenuElem rebuilds it after the first
            // save in create mode.
            Title = ScriptState.BankOperation.TypicalOperation.Name;
            Title += " - \"" + CurrentMenu.Menu.Name + "\"";
            Title += " (" + (int)m_menuId + ")";
        }
        #endregion

        #region Свойства
        /// <summary>
        /// Текущее типовое меню
        /// </summary>
        public RBaseActionedTypicalMenu CurrentMenu
        {
            get
            {
                // The menu is built on first read from the activity's menu ID and type ID. When
                // the constructed menu reports no positive TypeID, the activity's type ID is
                // copied in, so the type-dependent properties below have a type to test.
                if (this.m_currentMenu == null)
                {
                    this.m_currentMenu = new RBaseActionedTypicalMenu(this.m_menuId, null, m_menuTypeId);
                    if (this.m_currentMenu.Menu.TypeID <= 0)
                    {
                        this.m_currentMenu.Menu.TypeID = this.m_menuTypeId;
                    }
                    var observable = this.m_currentMenu.ObservableMenu;
                }

                return this.m_currentMenu;
            }
            set
            {
                // Reassigning the same instance is used throughout as a refresh: the field stays
                // the same, but the notification makes bindings read the menu tree again.
                this.m_currentMenu = value;
                RaisePropertyChanged(() => CurrentMenu);
            }
        }

        /// <summary>
        /// Текущий элемент в типовом меню
        /// </summary>
        public RActionedMenuItem CurrentMenuItem
        {
            get
            {
                return this.m_currentMenuItem;
            }
            set
            {
                // For report menus the item's ToolTip holds the chosen report's ShortName, and the
                // matching entry of RReportsList.Reports becomes CurrentReport. An empty ToolTip
                // gives a blank cutReport, while a name with no match gives null.
                this.m_currentMenuItem = value;
                if (IsReportMenu && m_currentMenuItem != null && m_currentMenuItem.Item != null)
                {
                    RTypicalMenuItem mi = m_currentMenuItem.Item as RTypicalMenuItem;
                    cutReport repItem = RReportsList.Reports.FirstOrDefault(cur => cur.ShortName == mi.ToolTip);
                    m_CurrentReport = mi.ToolTip == string.Empty ? new cutReport() : repItem;
                    RaisePropertyChanged(() => CurrentReport);
                }
                // All derived selection properties are raised again on every assignment, which is
                // why CurrentMenuItem is assigned to itself after edits to the item.
                RaisePropertyChanged(() => IsCurrentMenuItemChoosed);
                RaisePropertyChanged(() => IsCurrentMenuItemRedact);
                RaisePropertyChanged(() => IsCurrentMenuItemNotSeparator);
                RaisePropertyChanged(() => HasCurrentItemNoChildren);
                RaisePropertyChanged(() => CurrentMenuItem);
                RaisePropertyChanged(() => CurrentMenuItemExecuteProfileExpressions);
            }
        }

        /// <summary>
        /// Выражения из условиях для вызова смены выполнимого профиля
        /// </summary>
        public ObservableCollection<RExecuteProfileParameterExpression> CurrentMenuItemExecuteProfileExpressions
        {
            get
            {
                // Returns null when nothing is selected; otherwise it returns the expressions of
                // the selected item's execute profile, the collection that addParameter and
                // deleteParameter edit.
                if (CurrentMenuItem == null)
                {
                    return null;
                }
                return (CurrentMenuItem.Item as RTypicalMenuItem).ExecuteProfile.Expressions;
            }
            set
            {
                // With nothing selected the value is dropped, but the notification is still
                // raised.
                if (CurrentMenuItem != null)
                {
                    (CurrentMenuItem.Item as RTypicalMenuItem).ExecuteProfile.Expressions = value;
                }
                RaisePropertyChanged(() => CurrentMenuItemExecuteProfileExpressions);
            }
        }
        /// <summary>
        /// Текущий выбранный отчет
        /// </summary>
        public cutReport CurrentReport
        {
            get
            {
                return m_CurrentReport;
            }
            set
            {
                m_CurrentReport = value;
                RaisePropertyChanged(() => CurrentReport);
            }
        }

        /// <summary>
        /// Список всех доступных изображений для текущего элемента типового меню
        /// </summary>
        public ObservableCollection<Image> ImagesPull
        {
            get
            {
                // The image list is loaded once, and a blank Image is put at index 0;
                // moveElementRight relies on that slot to clear an icon. The setter ignores
                // assigned values.
                if (m_ImagesPull == null)
                {
                    m_ImagesPull = RResourceDictionary.GetImagesList();
                    m_ImagesPull.Insert(0, new Image());
                }
                return m_ImagesPull;
            }
            set
            {
            }
        }
        #region Helper-props
        /// <summary>
        /// Ответственно за вывод первой формы, отсюда её закрытие
        /// </summary>
        public bool MainFormRange
        {
            get
            {
                return this.m_MainFormRange;
            }
            set
            {
                this.m_MainFormRange = value;
                this.RaisePropertyChanged("MainFormRange");
            }
        }
        /// <summary>
        /// Ответственно за вывод второй формы
        /// </summary>
        public bool SecondFormRange
        {
            get
            {
                return this.m_SecondFormRange;
            }
            set
            {
                this.m_SecondFormRange = value;
                this.RaisePropertyChanged("SecondFormRange");
            }
        }

        /// <summary>
        /// Index для вторичной формы редактирования, -1 - недоступна, 1 - вторая форма
        /// </summary>
        public int MenuElementRedactFormVisIndex
        {
            get
            {
                return this.m_MenuElementRedactFormVisIndex;
            }
            set
            {
                this.m_MenuElementRedactFormVisIndex = value;
                this.RaisePropertyChanged("MenuElementRedactFormVisIndex");
            }
        }
        #endregion
        /// <summary>
        /// Является ли текущим меню ОСНОВНЫМ (главным)
        /// </summary>
        public bool IsMainMenu
        {
            get
            {
                // Compares the menu's TypeID with two literal IDs. Like the other type checks
                // below, it reads m_currentMenu directly, which the constructor has already
                // filled.
                return (m_currentMenu.Menu.TypeID == 213 || m_currentMenu.Menu.TypeID == 1195);
            }
        }

        /// <summary>
        /// Является ли текущим меню Отчетом
        /// </summary>
        public bool IsReportMenu
        {
            get
            {
                // The report check uses a single literal type ID; IsNotReportMenu is its exact
                // negation, for bindings.
                return m_currentMenu.Menu.TypeID == 212;
            }
        }

        /// <summary>
        /// НЕ является ли текущим меню Отчетом
        /// </summary>
        public bool IsNotReportMenu
        {
            get
            {
                return m_currentMenu.Menu.TypeID != 212;
            }
        }

        /// <summary>
        /// Признак того, что производим создание
        /// </summary>
        public bool IsCreateMode
        {
            get
            {
                // SaveMenuElem switches m_DecWorkMode to 1 after a successful save. From then on
                // IsCreateMode, IsCreateAsCopyMode and IsCreateSeparatedMenuMode are false and
                // IsUpdateMode is true.
                return m_DecWorkMode == 0;
            }
        }

        /// <summary>
        /// Признак того, что производим обновление
        /// </summary>
        public bool IsUpdateMode
        {
            get
            {
                return m_DecWorkMode == 1;
            }
        }

        /// <summary>
        /// Признак того, что производим удаление
        /// </summary>
        public bool IsDeleteMode
        {
            get
            {
                // IsDeleteMode and IsNotDeleteMode both test mode 2 and are exact opposites.
                return m_DecWorkMode == 2;
            }
        }

        /// <summary>
        /// Признак того, что НЕ производим удаление
        /// </summary>
        public bool IsNotDeleteMode
        {
            get
            {
                return m_DecWorkMode != 2;
            }
        }

        /// <summary>
        /// Признак того, что производим создание копии
        /// </summary>
        public bool IsCreateAsCopyMode
        {
            get
            {
                return m_DecWorkMode == 3;
            }
        }

        /// <summary>
        /// Признак того, что производим создание зачавителного меню
        /// </summary>
        public bool IsCreateSeparatedMenuMode
        {
            get
            {
                // Mode 11 is also tested in SaveMenuElem, where it selects SaveMenuAsCopy together
                // with mode 3.
                return m_DecWorkMode == 11;
            }
        }

        /// <summary>
        /// Признак того, выбран ли текущий элемент меню 
        /// </summary>
        public bool IsCurrentMenuItemChoosed
        {
            get
            {
                return CurrentMenuItem != null;
            }
        }

        /// <summary>
        /// Признак того, что текущий элемент НЕ является сепаратором
        /// </summary>
        public bool IsCurrentMenuItemNotSeparator
        {
            get
            {
                // With nothing selected this reports true, so callers that also need a selection
                // add a null check, as IsCurrentMenuItemRedact does. An item counts as a separator
                // either by its flag or by the literal header "--". The setter stores nothing and
                // only raises the notification again.
                bool result = true;
                if (CurrentMenuItem != null)
                {
                    result = !CurrentMenuItem.IsSeparator && CurrentMenuItem.Header != "--";
                }
                return result;
            }
            set
            {
                RaisePropertyChanged(() => IsCurrentMenuItemNotSeparator);
            }
        }

        /// <summary>
        /// Признак того, что текущий элемент редактируемый - не сепаратор, есть выбор элемента
        /// </summary>
        public bool IsCurrentMenuItemRedact
        {
            get
            {
                return IsCurrentMenuItemNotSeparator && CurrentMenuItem != null;
            }
            set
            {
                RaisePropertyChanged(() => IsCurrentMenuItemRedact);
            }
        }

        /// <summary>
        /// Пустые дочерние элементы типового меню у текущего элемента
        /// </summary>
        public bool HasCurrentItemNoChildren
        {
            get
            {
                // True only when an item is selected and its children collection is null or empty;
                // with no selection it is false.
                return CurrentMenuItem != null && ((CurrentMenuItem.ChildrenItems != null && CurrentMenuItem.ChildrenItems.Count == 0) || CurrentMenuItem.ChildrenItems == null);
            }
        }

        /// <summary>
        /// Признак того, что у типового элемента меню может отсутствовать ТО, его тип, условия
        /// </summary>
        public bool IsMenuItemWithSpecialCommand
        {
            get
            {
                // Unlike the add and move rules, this checks the loaded menu's type, so the
                // SeparatedMenu type set in the constructor counts here. Five standard types
                // qualify; any other type, or a null Menu, gives false.
                bool result = false;
                RTypicalMenu menu = null;
                if (CurrentMenu.Menu != null)
                {
                    menu = CurrentMenu.Menu;
                    result = (menu.TypeID == (long)RObjectStandardTypes.MainMenu || menu.TypeID == (long)RObjectStandardTypes.AdditionalMainMenu || menu.TypeID == (long)RObjectStandardTypes.TypeCatalog || menu.TypeID == (long)RObjectStandardTypes.SeparatedMenu || menu.TypeID == (long)RObjectStandardTypes.ReportMenu);
                }
                return result;
            }
        }

        /// <summary>
        /// The expression currently selected in the conditions list; deleteParameter removes
        /// exactly this instance from the selected item's execute profile.
        /// </summary>
        public RExecuteProfileParameterExpression CurrentItemCurrentExpression
        {
            get
            {
                return m_CurrentItemCurrentExpression;
            }
            set
            {
                m_CurrentItemCurrentExpression = value;
                RaisePropertyChanged(() => CurrentItemCurrentExpression);
            }
        }
        #endregion

        #region Команды
        /// <summary>
        /// Выбор типового действия из списка
        /// </summary>
        public ICommand ChooseTypicalOperationCommand
        {
            get
            {
                // Every command getter builds a new RDelegateCommand on each read. The commands
                // keep no state of their own and work only through the view model's fields.
                return new RDelegateCommand(curItem => ChooseTypicalOperation());
            }
        }

        /// <summary>
        /// Выбор отчета из списка
        /// </summary>
        public ICommand ChooseReportCommand
        {
            get
            {
                return new RDelegateCommand(curItem => ChooseReport());
            }
        }

        /// <summary>
        /// Добавление элемента меню
        /// </summary>
        public ICommand AddElementCommand
        {
            get
            {
                // canAddNewElement always returns true, so this command, and the separator command
                // that delegates to it, is always enabled.
                return new RDelegateCommand(curItem => addNewElement(), curItem => canAddNewElement(curItem));
            }
        }

        /// <summary>
        /// Добавление сепаратора
        /// </summary>
        public ICommand AddSeparatorElementCommand
        {
            get
            {
                return new RDelegateCommand(curItem => addNewSeparatorElement(), curItem => canAddSeparatorElement(curItem));
            }
        }

        /// <summary>
        /// Удаление элемента меню
        /// </summary>
        public ICommand DeleteElementCommand
        {
            get
            {
                // The command parameter is passed straight to deleteElement; a null parameter
                // skips the profile marking but still reaches DeleteElement.
                return new RDelegateCommand(curItem => deleteElement(curItem));
            }
        }

        /// <summary>
        /// Удаление меню
        /// </summary>
        public ICommand DeleteMenuCommand
        {
            get
            {
                return new RDelegateCommand(curItem => deleteMenu(curItem));
            }
        }

        /// <summary>
        /// ALT+Down
        /// </summary>
        public ICommand MoveElementDownCommand
        {
            get
            {
                return new RDelegateCommand(curItem => moveElementDown(curItem));
            }
        }

        /// <summary>
        /// ALT+UP
        /// </summary>
        public ICommand MoveElementUpCommand
        {
            get
            {
                return new RDelegateCommand(curItem => moveElementUp(curItem));
            }
        }

        /// <summary>
        /// ALT+Left
        /// </summary>
        public ICommand MoveElementLeftCommand
        {
            get
            {
                return new RDelegateCommand(curItem => moveElementLeft(curItem));
            }
        }

        /// <summary>
        /// ALT+Right
        /// </summary>
        public ICommand MoveElementRightCommand
        {
            get
            {
                // Only the right move has a guard, canMoveElementRight; the execute side ignores
                // the parameter and always moves CurrentMenuItem.
                return new RDelegateCommand(curItem => moveElementRight(), curItem => canMoveElementRight(curItem));
            }
        }

        /// <summary>
        /// Сохранение меню
        /// </summary>

        public ICommand SaveMenuCommand
        {
            get
            {
                // Save is enabled only while SomeMenuItemNeedToSave finds a pending change in the
                // menu itself, a deletion, or any item of the tree.
                return new QUARATOR.Core.RDelegateCommand(cur => saveMenu(), cur => SomeMenuItemNeedToSave());
            }
        }

        /// <summary>
        /// Открытие второстепенной формы
        /// </summary>
        public ICommand ShowHiddenRedactFormCommand
        {
            get
            {
                // The form toggles take no parameter and only switch the three visibility
                // properties.
                return new RDelegateCommand(() => ShowHiddenRedactForm());
            }
        }

        /// <summary>
        /// Открытие главной формы
        /// </summary>
        public ICommand ShowHiddenRedactMainFormCommand
        {
            get
            {
                return new RDelegateCommand(() => ShowHiddenMainForm());
            }
        }

        /// <summary>
        /// Обнуление типового действия
        /// </summary>
        public ICommand ChangeToNullTypicalOperationCommand
        {
            get
            {
                return new RDelegateCommand(() => ChangeToNullTypicalOperation());
            }
        }

        /// <summary>
        /// Обнуление отчета
        /// </summary>
        public ICommand ChangeToNullReportCommand
        {
            get
            {
                return new RDelegateCommand(() => ChangeToNullReport());
            }
        }

        /// <summary>
        /// Выход без сохранения
        /// </summary>
        public ICommand ExitCommand
        {
            get
            {
                // Exit goes through OnCloseCommand, which offers to save pending changes before
                // closing.
                return new RDelegateCommand(() => OnCloseCommand());
            }
        }

        /// <summary>
        /// Изменение заголовка элемента в TreeViewItem
        /// </summary>
        public ICommand CurrentItemNameChangeCommand
        {
            get
            {
                return new RDelegateCommand(() => CurrentItemNameChange());
            }
        }

        /// <summary>
        /// Показ главной формы с удалением добавленного элемента
        /// </summary>
        public ICommand ShowHiddenRedactMainFormWithDeleteMenuItemCommand
        {
            get
            {
                // Cancels the item form: an element that has just been added is removed before the
                // main form returns.
                return new RDelegateCommand(() => ShowHiddenRedactMainFormWithDeleteMenuItem());
            }
        }

        /// <summary>
        /// Добавляет параметр текущего загружаемого профиля
        /// </summary>
        public ICommand AddParameterCommand
        {
            get
            {
                return new RDelegateCommand(() => addParameter());
            }
        }
        /// <summary>
        /// Убирает параметр текущего загружаемого профиля
        /// </summary>
        public ICommand DeleteParameterCommand
        {
            get
            {
                return new RDelegateCommand(() => deleteParameter());
            }
        }

        public ICommand ShowMenuesListWithSpecialCommandCommand
        {
            get
            {
                // The enabling check queries for hotkey duplicates each time it is evaluated.
                return new RDelegateCommand(cur => showMenuesListWithSpecialCommand(),
                    cur => canShowMenuesListWithSpecialCommand(cur));
            }
        }
        #endregion

        #region Реализация команд
        /// <summary>
        /// Смена текущего элемента на элемент ниже
        /// </summary>
        /// <param name="curItem">Текущий элемент</param>
        private void moveElementDown(object curItem)
        {
            // Each move delegates to CurrentMenu and selects the item the menu returns; a result
            // that is not an RActionedMenuItem clears the selection through the as-cast.
            CurrentMenuItem = CurrentMenu.MoveElementDown(curItem) as RActionedMenuItem;
        }

        /// <summary>
        /// Смена текущего элемента на элемент выше
        /// </summary>
        /// <param name="curItem">Текущий элемент</param>
        private void moveElementUp(object curItem)
        {
            CurrentMenuItem = CurrentMenu.MoveElementUp(curItem) as RActionedMenuItem;
        }

        /// <summary>
        /// Смена текущего элемента на элемент выше
        /// </summary>
        /// <param name="curItem">Текущий элемент</param>
        private void moveElementLeft(object curItem)
        {
            CurrentMenuItem = CurrentMenu.MoveElementLeft(curItem) as RActionedMenuItem;
        }


        /// <summary>
        /// Проводим проверку текущих параметров 
        /// </summary>
        /// <param name="curItem"></param>
        /// <returns></returns>
        private bool canMoveElementRight(Object curItem)
        {
            // Any selected item may move right, except in a menu whose activity type is MainMenu.
            // There, the previous sibling must not carry an operation with a positive ID, because
            // moveElementRight clears the operation of the item's new parent. Example: siblings A
            // (operation 7) and B, with B selected. B's index is 1, so prevMI is A; A's ID 7 > 0,
            // so the move is refused. The first item of a level has no previous sibling and may
            // always move.
            bool result = false;
            if (CurrentMenuItem != null)
            {
                result = true;
                RActionedMenuItem prevMI = null;
                //Для главного меню запрещается перенести элемент вправо, если предыдущий элемент - типовая операция
                if (m_menuTypeId == (int)RObjectStandardTypes.MainMenu)
                {
                    // The previous sibling is looked up in the parent's children, or in the
                    // top-level list when the item has no parent.
                    if (CurrentMenuItem.Parent != null)
                    {
                        int verity = CurrentMenuItem.Parent.ChildrenItems.IndexOf(CurrentMenuItem);
                        prevMI = verity > 0 ? CurrentMenuItem.Parent.ChildrenItems[verity - 1] as RActionedMenuItem : null;
                    }
                    else
                    {
                        int verity = CurrentMenu.ObservableMenu.IndexOf(CurrentMenuItem);
                        prevMI = verity > 0 ? CurrentMenu.ObservableMenu[verity - 1] as RActionedMenuItem : null;
                    }
                    if (prevMI != null && prevMI.TypicalOperation != null && prevMI.TypicalOperation.ID > 0)
                    {
                        result = false;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Смена элемента - добавление его в дочерние к предыдущему относительно текущего
        /// </summary>
        private void moveElementRight()
        {
            // After the move, the item's new parent becomes a pure container. Its gesture, icon
            // (the blank slot 0 of ImagesPull), command, command parameter, typical operation and
            // stored operation ID are cleared, and in report menus its ToolTip with the report
            // name as well.
            CurrentMenuItem = CurrentMenu.MoveElementRight(CurrentMenuItem) as RActionedMenuItem;
            RActionedMenuItem parent = CurrentMenuItem.Parent as RActionedMenuItem;
            if (parent != null)
            {
                parent.Gesture = new KeyGesture(Key.None, ModifierKeys.None);
                parent.Icon = ImagesPull[0];//сброс выбранной карнки
                parent.ItemCommand = null;
                parent.ItemCommandParameter = null;
                parent.TypicalOperation = null;
                if (parent.Item != null)
                {
                    RTypicalMenuItem tmi = parent.Item as RTypicalMenuItem;
                    tmi.OperationID = -1;
                    if (CurrentMenu.Menu.TypeID == (long)RObjectStandardTypes.ReportMenu)
                    {
                        parent.ToolTip = string.Empty; //сброс выбранного отчета
                    }
                }
            }
            // Refreshes the tree binding after the structural change.
            CurrentMenu = CurrentMenu;
        }

        /// <summary>
        /// Проводим проверку текущих параметров 
        /// </summary>
        /// <param name="curItem"></param>
        /// <returns></returns>
        private bool canAddNewElement(Object curItem)
        {
            return true;
        }

        /// <summary>
        /// Добавление нового элемента после текущего
        /// </summary>
        private void addNewElement()
        {
            // In main and additional main menus, adding next to an item that has a typical
            // operation takes a special path that puts the new element directly after that item in
            // the same collection. Every other case uses the plain add.
            bool isAddedAfterOperation = false;
            if (m_menuTypeId == (int)RObjectStandardTypes.MainMenu || m_menuTypeId == (int)RObjectStandardTypes.AdditionalMainMenu)
            {
                if (CurrentMenuItem != null && CurrentMenuItem.TypicalOperation != null && CurrentMenuItem.TypicalOperation.ID > 0)
                {
                    if (CurrentMenuItem.TypicalOperation.ID > 0)
                    {
                        ObservableCollection<IViewModelMenuItem> observable;
                        // The flag is raised before the add, so that cancelling the item form
                        // deletes the new element; it is lowered again if the add throws.
                        m_IsAddCommandExecuted = true;
                        RActionedMenuItem nextMI = CurrentMenuItem;
                        try
                        {
                            // Errors from AddNewElement are shown and the add is abandoned.
                            CurrentMenuItem = CurrentMenu.AddNewElement(CurrentMenuItem) as RActionedMenuItem;
                        }
                        catch (Exception e)
                        {
                            m_IsAddCommandExecuted = false;
                            ShowErrors((new RGeneralException(e.ToString())).ErrorCollection);
                            return;
                        }
                        (CurrentMenuItem.Item as RTypicalMenuItem).MenuType = 1;
                        // The new element is moved one level left, then up one step at a time
                        // until its index is exactly one past the original item's. Example:
                        // original at 2 and new element at 5 after the left move: three up moves
                        // bring it to 3. The collection is taken once, after the left move.
                        moveElementLeft(CurrentMenuItem);
                        observable = CurrentMenuItem.Parent != null ? CurrentMenuItem.Parent.ChildrenItems : CurrentMenu.ObservableMenu;
                        while (observable.IndexOf(nextMI) != observable.IndexOf(CurrentMenuItem) - 1)
                        {
                            moveElementUp(CurrentMenuItem);
                        }
                        ShowHiddenRedactForm();
                        isAddedAfterOperation = true;
                    }
                }
            }
            if (!isAddedAfterOperation)
            {
                m_IsAddCommandExecuted = true;
                try
                {
                    CurrentMenuItem = CurrentMenu.AddNewElement(CurrentMenuItem) as RActionedMenuItem;
                }
                catch (Exception e)
                {
                    m_IsAddCommandExecuted = false;
                    ShowErrors((new RGeneralException(e.ToString())).ErrorCollection);
                    return;
                }
                // MenuType follows the activity's menu type: 1 for main and additional main menus,
                // 2 for report menus, and 3 for OperationCatalog and NumOperationMenu; other types
                // leave MenuType untouched.
                if (m_menuTypeId == (int)RObjectStandardTypes.MainMenu || m_menuTypeId == (int)RObjectStandardTypes.AdditionalMainMenu)
                {
                    (CurrentMenuItem.Item as RTypicalMenuItem).MenuType = 1;
                }
                if (m_menuTypeId == (int)RObjectStandardTypes.ReportMenu)
                {
                    (CurrentMenuItem.Item as RTypicalMenuItem).MenuType = 2;
                }
                if (m_menuTypeId == (int)RObjectStandardTypes.OperationCatalog)
                {
                    (CurrentMenuItem.Item as RTypicalMenuItem).MenuType = 3;
                }
                if (m_menuTypeId == (int)RObjectStandardTypes.NumOperationMenu)
                {
                    (CurrentMenuItem.Item as RTypicalMenuItem).MenuType = 3;
                }
                // The new element and its parent are expanded, so the element is visible in the
                // tree when the item form opens.
                CurrentMenuItem.IsExpanded = true;
                if (CurrentMenuItem.Parent != null)
                {
                    (CurrentMenuItem.Parent as RActionedMenuItem).IsExpanded = true;
                }
                ShowHiddenRedactForm();
            }
            // Both paths end with a hotkey clash check over the whole menu. On a clash the new
            // element is deleted again, which also sets the deletion flag, and the exception goes
            // to the caller instead of being shown here.
            RTypicalMenuItem newMi = CurrentMenuItem.Item as RTypicalMenuItem;
            RTypicalMenuItem existMi = checkMenuElementsForDoubleHotKey(newMi, CurrentMenu.Menu.Items);
            if (existMi != null)
            {
                deleteElement(CurrentMenuItem);
                throw new RGeneralException("Сочетания клавиш элементов: " + existMi.Name + " и " + newMi.Name + " совпадают");
            }
        }
        /// <summary>
        /// Проводим проверку текущих параметров 
        /// </summary>
        /// <param name="curItem"></param>
        /// <returns></returns>
        private bool canAddSeparatorElement(Object curItem)
        {
            return canAddNewElement(curItem);
        }

        /// <summary>
        /// Добавление нового сепаратора после текущего
        /// </summary>
        private void addNewSeparatorElement()
        {
            // Separators skip the MenuType setup, the item form and the hotkey check. The add flag
            // is still set and stays set until ShowHiddenMainForm clears it.
            m_IsAddCommandExecuted = true;
            CurrentMenuItem = CurrentMenu.AddNewSeparatorElement(CurrentMenuItem) as RActionedMenuItem;
        }

        /// <summary>
        /// Удаление элемента после текущего
        /// </summary>
        private void deleteElement(object curItem)
        {
            // The execute profile is flagged as deleted before the item leaves the tree. The
            // menu's return value becomes the new selection, and the deletion flag keeps
            // SomeMenuItemNeedToSave true until the next successful save.
            if (curItem != null)
            {
                (((curItem as RActionedMenuItem).Item) as RTypicalMenuItem).ExecuteProfile.Deleted = true;
            }
            CurrentMenuItem = CurrentMenu.DeleteElement(curItem) as RActionedMenuItem;
            m_IsSomeMenuItemtWasDeleted = true;
        }

        /// <summary>
        /// Удаление меню
        /// </summary>
        private void deleteMenu(object curItem)
        {
            // The menu removes itself using the script state, and then the form closes through
            // OnCloseCommand and its save prompt.
            CurrentMenu.DeleteMenu(ScriptState);
            OnCloseCommand();
        }

        /// <summary>
        /// Поиск всех новых РТиповыхМеню к сохранению
        /// </summary>
        /// <param name="enterCol"></param>
        /// <param name="miCol"></param>
        /// <returns></returns>
        private RTypicalMenuItems findNewMenuItems(RTypicalMenuItems enterCol, RTypicalMenuItems miCol)
        {
            // A depth-first, pre-order walk that appends every new or changed item at any depth to
            // enterCol and returns that same collection. Example: root A (changed) with child B
            // (new) and sibling C (unchanged) yields A, B.
            foreach (RTypicalMenuItem mi in miCol)
            {
                if (mi.New || mi.Changed)
                {
                    enterCol.Add(mi);
                }
                findNewMenuItems(enterCol, mi.ChildrenItems);
            }
            return enterCol;
        }

        /// <summary>
        /// Проверка меню на дупликат горячей клавиши
        /// </summary>
        /// <returns></returns>
        private bool checkMenuElementsForDoubleHotKey()
        {
            // Each new or changed item is checked against the whole menu. The first clash stops
            // the search, its pair is reported, and false is returned so that exitForm skips the
            // save. Unchanged items take part only as the other side of a pair.
            RTypicalMenuItem firstMenuItem = null;
            RTypicalMenuItem secondMenuItem = null;
            RTypicalMenuItems col = new RTypicalMenuItems();
            col = findNewMenuItems(col, CurrentMenu.Menu.Items);
            foreach (RTypicalMenuItem tmi in col)
            {
                firstMenuItem = checkMenuElementsForDoubleHotKey(tmi, CurrentMenu.Menu.Items);
                if (firstMenuItem != null)
                {
                    secondMenuItem = tmi;
                    break;
                }
            }
            if (firstMenuItem != null)
            {
                ShowErrors(new RGeneralException("Ошибка сохранения. Сочетания клавиш элементов: " + firstMenuItem.Name + " и " + secondMenuItem.Name + " совпадают"));
            }
            return firstMenuItem == null;
        }

        /// <summary>
        /// Проверка меню на дупликат горячей клавиши
        /// </summary>
        /// <param name="newMI - новый элемент редактируемого меню"></param>
        /// <param name="miCol - коллекция элементов к проверке"></param>
        /// <returns></returns>
        private RTypicalMenuItem checkMenuElementsForDoubleHotKey(RTypicalMenuItem newMI, RTypicalMenuItems miCol)
        {
            // Searches miCol and every nested level for another item with the same non-empty
            // HotKey, returning the first one found or null. When an item does not match, its
            // children are searched before its next sibling, so newMI's own children are checked
            // too. Example: roots X (no hotkey) and Y (hotkey K), with newMI (K) under X. X does
            // not match, its only child is newMI itself, then Y matches and is returned.
            RTypicalMenuItem result = null;
            foreach (RTypicalMenuItem mi in miCol)
            {
                if ((mi != newMI) && (mi.HotKey == newMI.HotKey) && (!string.IsNullOrEmpty(mi.HotKey)))
                {
                    result = mi;
                }
                else
                {
                    result = checkMenuElementsForDoubleHotKey(newMI, mi.ChildrenItems);
                }
                if (result != null)
                {
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// Можно ли сохранить меню?
        /// </summary>
        /// <param name="cur"></param>
        /// <returns></returns>
        private bool canMenuSave(Object cur)
        {
            // True when any item at any depth has Changed set; unlike SomeMenuItemNeedToSave, it
            // ignores new items, deletions and the menu itself.
            return isMenuItemChildsChanged(CurrentMenu.Menu.Items);
        }
        /// <summary>
        /// Проверка того, что у дочерних элементов есть состояние нуждаемости в обновлении
        /// </summary>
        /// <param name="miColl"></param>
        /// <returns></returns>
        private bool isMenuItemChildsChanged(RTypicalMenuItems miColl)
        {
            bool result = false;
            foreach (RTypicalMenuItem miCur in miColl)
            {
                if (miCur.Changed || isMenuItemChildsChanged(miCur.ChildrenItems))
                {
                    result = true;
                    break;
                }
            }//foreach
            return result;
        }

        /// <summary>
        /// Сохранение типового меню
        /// </summary>
        private void saveMenu()
        {
            // Saving always asks for confirmation first; answering No leaves everything unchanged.
            MessageBoxResult messageBoxResult = MessageBox.Show("Вы действительно хотите сохранить типовое меню?", "Сохранение", MessageBoxButton.YesNo);
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                SaveMenuElem();
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Сохранение типового меню
        /// </summary>
        private void SaveMenuElem()
        {
            try
            {
                // The checks run in order, and each one throws RGeneralException, which the catch
                // below shows, so nothing is saved after the first failed check. Report menus may
                // be saved without a name.
                if ((CurrentMenu.ObservableMenu == null) || (CurrentMenu.ObservableMenu.Count == 0))
                {
                    throw new RGeneralException("Типовое меню пустое.");
                }
                if ((CurrentMenu.Menu.Name == string.Empty || CurrentMenu.Menu.Name == null) &&
                    (IsReportMenu == false))
                {
                    throw new RGeneralException("Для типового меню не задано название.");
                }
                //Проверяем не определена ли горячая клавиша для двух элементов
                checkForNoDuplicateSpecialCommands();
                // Copy mode and separated-menu mode store the menu through SaveMenuAsCopy; create,
                // update and any other mode use SaveMenu.
                if (IsCreateAsCopyMode || IsCreateSeparatedMenuMode)
                {
                    CurrentMenu.SaveMenuAsCopy();
                }
                else
                {
                    CurrentMenu.SaveMenu();
                }
                // Only create mode rebuilds the title, now with the ID the menu received on
                // saving.
                if (m_DecWorkMode == 0)
                {
                    Title = ScriptState.BankOperation.TypicalOperation.Name;
                    Title += " - \"" + CurrentMenu.Menu.Name + "\"";
                    Title += " (" + (int)CurrentMenu.Menu.ID + ")";
                }

                // After a save the editor treats the menu as an update of the stored one. Mode 1
                // makes later saves use SaveMenu rather than a copy, the deletion flag is cleared,
                // and m_IsMenuSaved tells exitForm that the save went through. Any failure skips
                // these lines.
                CurrentMenu.Menu.New = false;
                m_DecWorkMode = 1;
                m_IsSomeMenuItemtWasDeleted = false;
                m_IsMenuSaved = true;
            }
            catch (RGeneralException e)
            {
                // Only RGeneralException is caught here; other exceptions from the save pass on to
                // the caller.
                ShowErrors(e.ErrorCollection);
            }
        }

        /// <summary>
        /// Показ второстепенной формы
        /// </summary>
        private void ShowHiddenRedactForm()
        {
            // The three visibility properties always change together; index 1 selects the item
            // form, and -1 makes it unavailable.
            MainFormRange = false;
            SecondFormRange = true;
            MenuElementRedactFormVisIndex = 1;
        }

        /// <summary>
        /// Показ главной формы и скрытие дополнительной
        /// </summary>
        private void ShowHiddenMainForm()
        {
            MainFormRange = true;
            SecondFormRange = false;
            MenuElementRedactFormVisIndex = -1;
            // Clearing the add flag commits a just-added element, so a later cancel no longer
            // deletes it.
            m_IsAddCommandExecuted = false;
            // Nothing is checked when no item is selected. A hotkey clash is only reported here;
            // the item is kept.
            if (CurrentMenuItem == null)
            {
                return;
            }
            RTypicalMenuItem mi = CurrentMenuItem.Item as RTypicalMenuItem;
            RTypicalMenuItem existMi = checkMenuElementsForDoubleHotKey(mi, CurrentMenu.Menu.Items);
            if (existMi != null)
            {
                ShowErrors(new RGeneralException("Сочетания клавиш элементов: " + existMi.Name + " и " + mi.Name + " совпадают").ErrorCollection);
            }
        }

        /// <summary>
        /// Показ главной формы с удалением добавленного элемента
        /// </summary>
        private void ShowHiddenRedactMainFormWithDeleteMenuItem()
        {
            // The check has to come before ShowHiddenMainForm, which clears the flag. The element
            // deleted is whatever is selected, which after an add is the new element.
            if (m_IsAddCommandExecuted)
            {
                deleteElement(CurrentMenuItem);
            }
            ShowHiddenMainForm();
        }


        /// <summary>
        /// Выход 
        /// </summary>
        protected override void OnCloseCommand()
        {
            exitForm();
        }
        /// <summary>
        /// Выход из формы
        /// </summary>
        private void exitForm()
        {
            // When there are no pending changes, or the user declines, the form closes at once
            // without saving.
            if (SomeMenuItemNeedToSave())
            {
                MessageBoxResult messageBoxResult = MessageBox.Show("Меню было изменено. Сохранить?", "Выход", MessageBoxButton.YesNo);
                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    // Before saving on exit, duplicate hotkeys among new or changed items are
                    // checked; on a clash or a failed save an error is shown and the form stays
                    // open.
                    m_IsMenuSaved = false;
                    if (checkMenuElementsForDoubleHotKey()) SaveMenuElem();
                    if (!m_IsMenuSaved)
                    {
                        return;
                    }
                }
            }
            // Reached when nothing needed saving, the user declined, or the save succeeded.
            base.OnCloseCommand();
        }
        /// <summary>
        /// Проверка состояний об изменении, добавлении и удалении
        /// </summary>
        /// <returns></returns>
        private bool SomeMenuItemNeedToSave()
        {
            // A pending change is the menu's own NeedToSave, a deletion since the last save, or
            // NeedToSave on any item of the visible tree.
            bool result = CurrentMenu.Menu.NeedToSave;
            result = m_IsSomeMenuItemtWasDeleted || result || SomeMenuItemNeedToSave(CurrentMenu.ObservableMenu);
            return result;
        }
        /// <summary>
        /// Для данной коллекции элементов меню проверяются состояния об изменении, добавлении и удалении
        /// </summary>
        /// <param name="coll"></param>
        /// <returns></returns>
        private bool SomeMenuItemNeedToSave(ObservableCollection<IViewModelMenuItem> coll)
        {
            bool result = false;
            foreach (IViewModelMenuItem mi in coll)
            {
                // Each tree entry is cast to RBaseVisualViewModelTreeItemWithObject to reach its
                // item; the walk recurses into ChildrenItems and stops at the first item that
                // needs saving.
                if ((mi as RBaseVisualViewModelTreeItemWithObject).Item.NeedToSave || SomeMenuItemNeedToSave(mi.ChildrenItems))
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Изменение CurrentMenu в связи с изменением имени меню
        /// </summary>
        private void CurrentItemNameChange()
        {
        }


        /// <summary>
        /// Команда выбора операции
        /// </summary>
        private void ChooseTypicalOperation()
        {
            // With nothing selected the command does nothing. The picker runs as a child operation
            // with SelectObject set, and its result arrives later in
            // FindObjectActivity_Terminated.
            if (CurrentMenuItem != null)
            {
                try
                {
                    RNamedNullableValueListBase collection = new RNamedNullableValueList();
                    RNamedNullableValue sqlParametrs = new RNamedNullableValue("SelectObject", new BoolWrapper(true));

                    collection.Add(sqlParametrs);

                    this.StartChildOperation(TypicalOperationSystemName.TypicalMenuSelectTypicalOperation, FindObjectActivity_Terminated, collection);
                }
                catch (RGeneralException rGE)
                {
                    ShowErrors(rGE.ErrorCollection);
                }
                catch (Exception e)
                {
                    ShowErrors((new RGeneralException(e.ToString())).ErrorCollection);
                }
            }
        }

        /// <summary>
        /// Обнуление типового действия
        /// </summary>
        private void ChangeToNullTypicalOperation()
        {
            // Clears both the loaded operation and the stored ID, runs the shared update with -1,
            // and then reassigns the item to refresh every bound property.
            this.CurrentMenuItem.TypicalOperation = null;
            (this.CurrentMenuItem.Item as RTypicalMenuItem).OperationID = -1;
            changeOperationForMenuItem(-1);
            this.CurrentMenuItem = this.CurrentMenuItem;
        }

        /// <summary>
        /// Обработчик завершения активности выбора типового действия
        /// </summary>
        /// <param name="sender">Активность выбора типового действия</param>
        private void FindObjectActivity_Terminated(IActivity sender)
        {
            // Only an Ok result with a nonzero ID acts on the selected item. Replacing an existing
            // positive operation ID needs confirmation, while an item without one takes the new ID
            // at once.
            if (sender.Result.Status == ActivityResultStatus.Ok)
            {
                decimal curOperationID = Convert.ToDecimal((sender.Result.ResultObject as IBankOperationResult).Value);

                if (curOperationID != 0 && this.CurrentMenuItem != null)
                {
                    RTypicalMenuItem curItem = this.CurrentMenuItem.Item as RTypicalMenuItem;
                    if (curItem != null)
                    {
                        if (curItem.OperationID > 0)
                        {
                            MessageBoxResult messageBoxResult = MessageBox.Show("Вы действительно хотите заменить Операцию?", "Изменение типовой операции", MessageBoxButton.YesNo);
                            if (messageBoxResult == MessageBoxResult.Yes)
                            {
                                changeOperationForMenuItem(curOperationID);
                                return;
                            }
                            else if (messageBoxResult == MessageBoxResult.No)
                            {
                                return;
                            }
                        }
                        else
                        {
                            changeOperationForMenuItem(curOperationID);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Замена типовой операции 
        /// </summary>
        /// <param name="ItemID">ID операции</param>
        private void changeOperationForMenuItem(decimal ItemID)
        {
            // The loaded TypicalOperation is cleared, and only the ID is stored. While the header
            // still shows the placeholder text of a new element, it is replaced by the name of the
            // operation loaded through the business object factory.
            this.CurrentMenuItem.TypicalOperation = null;
            (this.CurrentMenuItem.Item as RTypicalMenuItem).OperationID = ItemID;
            if (this.CurrentMenuItem.Header == "<<--Новый элемент-->>")
            {//Если вставляется типовое действие и в заголовке стоит "Новый элемент" то он заменяется на имя вставляемого типового действия
                RTypicalOperation newOper = (RBusinessObjectFactory.Current.GetObject(ItemID, RObjectStandardTypes.TypicalOperation) as RTypicalOperation);
                this.CurrentMenuItem.Header = newOper.Name;
            }
			
            // The refresh runs synchronously on the UI dispatcher. The selected item is kept, the
            // menu is announced again, and the kept item is assigned back, so the selection and
            // all its derived properties are raised again.
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new System.Action(() =>
                        {
                            //Обновляем список, при чем затираем открытый
                            RActionedMenuItem tempAMI = this.CurrentMenuItem;
                            this.CurrentMenu = this.CurrentMenu;
                            this.CurrentMenuItem = tempAMI;
                        })
                    );
        }

        /// <summary>
        /// Команда выбора отчета
        /// </summary>
        private void ChooseReport()
        {
            // Same child-operation pattern as ChooseTypicalOperation, with the result handled in
            // FindReportActivity_Terminated.
            if (CurrentMenuItem != null)
            {
                try
                {
                    RNamedNullableValueListBase collection = new RNamedNullableValueList();
                    RNamedNullableValue sqlParametrs = new RNamedNullableValue("SelectObject", new BoolWrapper(true));

                    collection.Add(sqlParametrs);

                    this.StartChildOperation(TypicalOperationSystemName.REPORTS_LIST_FOR_CHOOSE, FindReportActivity_Terminated, collection);
                }
                catch (RGeneralException rGE)
                {
                    ShowErrors(rGE.ErrorCollection);
                }
                catch (Exception e)
                {
                    ShowErrors((new RGeneralException(e.ToString())).ErrorCollection);
                }
            }
        }

        /// <summary>
        /// Обнуление отчета
        /// </summary>
        private void ChangeToNullReport()
        {
            (this.CurrentMenuItem.Item as RTypicalMenuItem).ToolTip = string.Empty;
            // Self-assignment runs the CurrentMenuItem setter again, which in report menus already
            // turns the empty ToolTip into a blank report; the next line sets a blank report for
            // every menu type.
            this.CurrentMenuItem = this.CurrentMenuItem;
            this.CurrentReport = new cutReport();
        }

        /// <summary>
        /// Обработчик завершения активности выбора отчета
        /// </summary>
        /// <param name="sender">Активность выбора отчета</param>
        private void FindReportActivity_Terminated(IActivity sender)
        {
            if (sender.Result.Status == ActivityResultStatus.Ok)
            {
                // The result value is parsed from its string form, and only IDs above 0 are used.
                // The report object is loaded before the selection is checked, and an existing
                // report name on the item needs confirmation before it is replaced.
                decimal curOperationID = decimal.Parse((sender.Result.ResultObject as IBankOperationResult).Value.ToString());
                if (curOperationID > 0)
                {
                    CydaLixReport rep =
                        RBusinessObjectFactory.Current.GetObject(curOperationID, RObjectStandardTypes.Report) as
                        CydaLixReport;
                    if (this.CurrentMenuItem != null)
                    {
                        RTypicalMenuItem curItem = this.CurrentMenuItem.Item as RTypicalMenuItem;
                        if (curItem != null)
                        {
                            if (curItem.ToolTip != null && curItem.ToolTip != string.Empty)
                            {
                                MessageBoxResult messageBoxResult = MessageBox.Show("Вы действительно хотите заменить Отчёт?", "Изменение отчёта", MessageBoxButton.YesNo);
                                if (messageBoxResult == MessageBoxResult.Yes)
                                {
                                    changeReportForMenuItem(rep);
                                    return;
                                }
                                else if (messageBoxResult == MessageBoxResult.No)
                                {
                                    return;
                                }
                            }
                            else
                            {
                                changeReportForMenuItem(rep);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Замена отчета 
        /// </summary>
        /// <param name="rep">Отчет</param>
        private void changeReportForMenuItem(CydaLixReport rep)
        {
            (this.CurrentMenuItem.Item as RTypicalMenuItem).ToolTip = rep.ShortName;
            // The report is recorded only as its ShortName in the item's ToolTip. CurrentReport is
            // then looked up by that name, giving null when RReportsList.Reports holds no match,
            // and the menu and item are announced again on the UI dispatcher.
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new System.Action(() =>
                {
                    RActionedMenuItem ami = this.CurrentMenuItem;
                    this.CurrentReport = RReportsList.Reports.FirstOrDefault(cur => cur.ShortName == ami.ToolTip);
                    this.CurrentMenu = this.CurrentMenu;
                    this.CurrentMenuItem = ami;
                })
                );
        }

        /// <summary>
        /// Показывает список всех элементов типового меню (ищет по имени - выполняет конечно по содержанию команды)
        /// </summary>
        private void showMenuesListWithSpecialCommand()
        {
            // Passes the selected item's stored hotkey as HOT_KEY to a child operation. No
            // completion handler is given, so nothing here reacts when it ends.
            if (CurrentMenuItem != null)
            {
                try
                {
                    RNamedNullableValueListBase collection = new RNamedNullableValueList();
                    RNamedNullableValue sqlParametrs = new RNamedNullableValue("HOT_KEY", new StringWrapper((CurrentMenuItem.Item as RTypicalMenuItem).HotKey));
                    collection.Add(sqlParametrs);
                    this.StartChildOperation(TypicalOperationSystemName.TypicalMenuFindAllWithSpecialCommand, null, collection);
                }
                catch (RGeneralException rGE)
                {
                    ShowErrors(rGE.ErrorCollection);
                }
                catch (Exception e)
                {
                    ShowErrors((new RGeneralException(e.ToString())).ErrorCollection);
                }
            }
        }

        /// <summary>
        /// Проверка состояния на запрещение/разрешение вызова действия, отображающего список всех элементов меню со спец командами
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool canShowMenuesListWithSpecialCommand(object obj)
        {
            // Enabled only when the selected item shows hotkey text and the adapter, called with
            // the item ID and the stored hotkey, reports IsDuplicate equal to 1. The adapter runs
            // on every evaluation of this check.
            bool result = false;
            if (CurrentMenuItem != null && !string.IsNullOrEmpty(CurrentMenuItem.HotKeyText))
            {
                var rqa = new RDuplicateHotKeyForMenuItemAdapter(CurrentMenuItem.ID, (CurrentMenuItem.Item as RTypicalMenuItem).HotKey);
                rqa.Execute();
                result = rqa.IsDuplicate == 1;
            }
            return result;
        }
        #endregion
        #region Дополнительные методы
        /// <summary>
        /// Добавляет обнуленный список условий для выполняемого профиля
        /// </summary>
        private void addParameter()
        {
            // Adds an empty expression and clears the profile's deleted mark, undoing a mark that
            // deleteParameter or deleteElement may have set.
            if (CurrentMenuItem != null)
            {
                (CurrentMenuItem.Item as RTypicalMenuItem).ExecuteProfile.Expressions.Add(new RExecuteProfileParameterExpression(string.Empty, string.Empty));
                (CurrentMenuItem.Item as RTypicalMenuItem).ExecuteProfile.Deleted = false;
            }
        }
        /// <summary>
        /// Убирает текущее указанное в TextBox условие выполнения для выполняемого профиля
        /// </summary>
        private void deleteParameter()
        {
            // Removes the selected expression; when it is not in the collection, the collection
            // stays as it is.
            if (CurrentMenuItem != null)
            {
                (CurrentMenuItem.Item as RTypicalMenuItem).ExecuteProfile.Expressions.Remove(this.CurrentItemCurrentExpression);
                //если для профиля нет условий - то помечаем на удаление
                if ((CurrentMenuItem.Item as RTypicalMenuItem).ExecuteProfile.Expressions.Count == 0)
                {
                    (CurrentMenuItem.Item as RTypicalMenuItem).ExecuteProfile.Deleted = true;
                }
            }
        }

        /// <summary>
        /// Получение представления горячей клавиши из ее сохраненного строкового значения в БД
        /// </summary>
        /// <param name="hotKey">Значение горячей клавиши</param>
        /// <returns></returns>
        private string convertHotKey(string hotKey)
        {
            // The stored hotkey string is parsed into a KeyGesture and rendered for the current
            // culture, so error texts show the key combination instead of its stored form.
            KeyGesture kg = CommonExt.KeyGestureParse(hotKey);
            return kg.GetDisplayStringForCulture(System.Globalization.CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Формирует строку из имен текущего элемента меню и всех его родителей, разделенных ------->
        /// </summary>
        /// <param name="mi">Текущий элемент меню</param>
        /// <returns></returns>
        private string showAllParentsNames(RTypicalMenuItem mi)
        {
            // Walks up through ParentItemID while it is positive, prepending the name of each
            // parent found by ID in the current menu. Example: C under B under top-level A gives
            // "A -------> B -------> C".
            string result = mi.Name;
            if (mi != null)
            {
                while (mi.ParentItemID > 0)
                {
                    RTypicalMenuItem miPar = CurrentMenu.Menu.FindMenuItemByID(mi.ParentItemID);
                    result = miPar.Name + " -------> " + result;
                    mi = miPar;
                }
            }
            return result;
        }

        /// <summary>
        /// Проверяет меню на  предмент одинаковости горчей клавиши, если обнаруживаются сообщеают информацию о связанным с этими клавишами элементом меню
        /// </summary>
        private void checkForNoDuplicateSpecialCommands()
        {
            // Any entry in the returned dictionary aborts the save with a message listing each
            // hotkey and its items.
            Dictionary<string, List<RTypicalMenuItem>> dict = CurrentMenu.Menu.Items.FindSpecialCommandsDuplicates();
            if (dict.Count > 0)
            {
                string errorString = "Недопустимо совпадение комбинаций горячих клавиш в рамках одного меню: \n";
                string splitString = "\n";
                Dictionary<string, List<RTypicalMenuItem>>.KeyCollection keys = dict.Keys;
                // Each hotkey becomes a block with its display form and the indented parent chains
                // of its items, and the blocks are joined by newlines. The exception is caught in
                // SaveMenuElem, so the save stops before SaveMenu or SaveMenuAsCopy runs.
                string res = errorString + string.Join(splitString,
                    keys.Select(
                        cur => "Горячая клавиша: " + convertHotKey(cur) + "\nЭлементы:\n        " +
                               string.Join("\n        ", dict[cur].Select(bur => showAllParentsNames(bur)))));
                throw new RGeneralException(res);
            }
        }
        #endregion
    }
}
