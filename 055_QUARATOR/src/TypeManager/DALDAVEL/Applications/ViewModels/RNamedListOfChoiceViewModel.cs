/*
 * Edits one named list of choice: a tree of nodes, where each node has a branch-entry condition,
 * an analytical-sign column and one or more results, together with the list's type, its two
 * reports and its set of checked results. The constructor reads the list id and the delete, new
 * and save-as-copy flags from the activity, then builds the menu lazily through
 * CurrentActionedList and pushes bound values through their setters so that validation runs.
 * Selecting a node through CurrentNamedListItem drives the node-level properties, while commands
 * edit caret-separated condition strings, move nodes and toggle results. saveMenu writes deleted
 * nodes, the menu and the result set in that order, and TestNamedList queries a list that has
 * already been stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.TypeManager.Report;
using QUARATOR.TypeManager.Common;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.ViewModel.Core;
using QUARATOR.Collection;
using QUARATOR.Activity.Core;
using QUARATOR.TypeManager.DALDAVEL.Applications.Activities;
using QUARATOR.Core;
using System.Windows.Input;
using System.Collections.ObjectModel;
using QUARATOR.Controls;
using System.Windows;
using QUARATOR.PresentationCore.ViewModels;
using QUARATOR.PresentationCore;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Модель представления пользовательского именованного списка.
    /// </summary>
    public class RNamedListOfChoiceViewModel : ContextMenuViewModel
    {
        #region ********************  ПОЛЯ  ********************

        /// <summary>
        /// Провайдер сохранения.
        /// </summary>
        private IRSaveProvider m_provider;

        /// <summary>
        /// Флаг режима удаления именованного списка.
        /// </summary>
        private bool m_DeleteMode;

        /// <summary>
        /// Флаг режима "Сохранить как".
        /// </summary>
        private bool m_IsSaveAsCopyMode;

        /// <summary>
        /// Флаг режима добавления именованного списка.
        /// </summary>
        private bool m_NewMode;

        /// <summary>
        /// Показывает, выбран ли вариант формы с результатом, как объект класса RNamedListOfChoiceResultAvailableValue.
        /// </summary>
        private bool m_IsResultsFormWithReport;

        /// <summary>
        /// Показывает, что вариант формы с результатом из отчёта не выбран.
        /// </summary>
        private bool m_IsNotResultsFormWithReport;

        /// <summary>
        /// Показывает, доступно ли тестирование.
        /// </summary>
        private bool m_IsTestAvailable;

        /// <summary>
        /// Индикаотр, что текущее значение для аналитического признака изменилось.
        /// </summary>
        private bool m_IsAnaliticalSignOfCurrentNamedListItemChanged;

        /// <summary>
        /// Индикаотр, что текущее значение для графы с результатом изменилось.
        /// </summary>
        private bool m_IsCurrentNamedListItemResultColumnChanged;

        /// <summary>
        /// Индикаотр, что текущее значение для типа условия перехода в ветку изменилось.
        /// </summary>
        private bool m_IsCurrentTypeOfBranchEnterConditionChanged;

        /// <summary>
        /// Показывает, отображается ли панель добавления значения.
        /// </summary>
        private bool m_IsAddedAvailableValuePanelOpened;

        /// <summary>
        /// Показывает, отображается ли панель редактирования значения.
        /// </summary>
        private bool m_IsUpdatedAvailableValuePanelOpened;

        /// <summary>
        /// Показывает, отображается ли панель, позволяющая задать множество результатов для перехода в ветку дерева.
        /// </summary>
        private bool m_IsMoreThenOneResultPanelOpened;

        /// <summary>
        /// Поле для свойства-обертки CollectionOfTypicalNamedListOfChoice. 
        /// </summary>
        private RCollectionOfTypicalNamedListOfChoice m_CollectionOfTypicalNamedListOfChoice;

        /// <summary>
        /// Идентификатор именованного списка.
        /// </summary>
        private decimal m_NamedListOfChoiceId;

        /// <summary>
        /// Поле для свойства-обертки CurrentActionedList.
        /// </summary>
        private RNamedListActionedMenu m_CurrentActionedList;

        /// <summary>
        /// Поле свойства-обертки CurrentNamedListItem.
        /// </summary>
        private RNamedListActionedMenuItem m_CurrentNamedListItem;

        /// <summary>
        /// Поле свойства-обертки SelectedAnaliticSignReportColumn. 
        /// </summary>
        private RNamedListOfChoiceReportQueryColumn m_SelectedAnaliticSignReportColumn;

        /// <summary>
        /// Поле для свойства-обертки CurrentAnaliticSignReportColumnAvailableValue.
        /// </summary>
        private RNamedListOfChoiceReportQueryColumnAvailableValue m_CurrentAnaliticSignReportColumnAvailableValue;

        /// <summary>
        /// Поле для свойства-обертки CurrentResultInList. 
        /// </summary>
        private RNamedListOfChoiceResultAvailableValue m_CurrentResultInList;

        /// <summary>
        /// Поле для свойства-обертки SelectedAnaliticSignReportColumnAvailableValues. 
        /// </summary>
        private RNamedListOfChoiceReportQueryColumnAvailableValueCollection m_SelectedAnaliticSignReportColumnAvailableValues;

        /// <summary>
        /// Поле для свойства-обертки к коллекции CurrentNamedListOfChoiceReportQueryColumnsWithSelectedAvailableValue.
        /// </summary>
        private ObservableCollection<RNamedListOfChoiceReportQueryColumnWithSelectedAvailableValue> m_CurrentNamedListOfChoiceReportQueryColumnsWithSelectedAvailableValue;

        /// <summary>
        /// Поле для свойства-обертки CurrentNamedListOfChoiceReportQueryColumnWithSelectedAvailableValue.
        /// </summary>
        private RNamedListOfChoiceReportQueryColumnWithSelectedAvailableValue m_CurrentNamedListOfChoiceReportQueryColumnWithSelectedAvailableValue;

        /// <summary>
        /// Поле для свойства-обертки TestResults.
        /// </summary>
        private RNamedListOfChoiceResultAvailableValuesCollection m_TestResults;

        /// <summary>
        /// Поле свойства-обертки CurrentResultInNodeResultsList.
        /// </summary>
        public RNamedListOfChoiceResultAvailableValue m_CurrentResultInNodeResultsList;

        /// <summary>
        /// Поле свойства-обертки CurrentResultInUsedResultsList.
        /// </summary>
        public RNamedListOfChoiceResultAvailableValue m_CurrentResultInUsedResultsList;

        /// <summary>
        /// Значение для условия перехода в ветку дерева в новом значении.
        /// </summary>
        private string m_NewElementBranchEnterCondition;

        /// <summary>
        /// Поле для свойства-обертки MenuElementRedactFormVisIndex.
        /// </summary>
        private int m_MenuElementRedactFormVisIndex;

        /// <summary>
        /// Поле для свойства-обертки MainTreeMargin.
        /// </summary>
        private Thickness m_MainTreeMargin;

        /// <summary>
        /// Поле для свойства-обертки ButtonUpMargin.
        /// </summary>
        private Thickness m_ButtonUpMargin;

        /// <summary>
        /// Поле для свойства-обертки LabelMainTreeMargin.
        /// </summary>
        private Thickness m_LabelMainTreeMargin;

        /// <summary>
        /// Поле для свойства-обертки MoveUpButtonMargin.
        /// </summary>
        private Thickness m_MoveUpButtonMargin;

        /// <summary>
        /// Поле для свойства-обертки MoveDownButtonMargin.
        /// </summary>
        private Thickness m_MoveDownButtonMargin;

        /// <summary>
        /// Поле для свойства-обертки MoveRightButtonMargin.
        /// </summary>
        private Thickness m_MoveRightButtonMargin;

        /// <summary>
        /// Поле для свойства-обертки MoveLeftButtonMargin.
        /// </summary>
        private Thickness m_MoveLeftButtonMargin;

        /// <summary>
        /// Поле для свойства-обертки DeleteButtonMargin.
        /// </summary>
        private Thickness m_DeleteButtonMargin;

        /// <summary>
        /// Поле для свойства-обертки AddButtonMargin.
        /// </summary>
        private Thickness m_AddButtonMargin;

        /// <summary>
        /// Поле для свойства-обертки к коллекции NullableActionedListSetOfCheckedResultsCollection.
        /// </summary>
        private RNamedListOfChoiceCheckedResultAvailableValuesCollection m_NullableActionedListSetOfCheckedResultsCollection;

        /// <summary>
        /// Поле для свойства-обертки к коллекции NullableActionedListOfReportWithAnaliticalSignsSetCollection.
        /// </summary>
        private RNamedListOfChoiceReportQueryColumnsCollection m_NullableActionedListOfReportWithAnaliticalSignsSetCollection;

        /// <summary>
        /// Поле для свойства-обертки к коллекции NullableAnaliticalSignsAvailableValuesSetCollection.
        /// </summary>
        private RNamedListOfChoiceReportQueryColumnAvailableValueCollection m_NullableAnaliticalSignsAvailableValuesSetCollection;

        /// <summary>
        /// Флаг для свойства IsExpanded2.
        /// </summary>
        private bool m_IsExpanded2;

        /// <summary>
        /// Коллекция пар "удалённый элемент именованного списка - его бывший родитель".
        /// </summary>
        private Dictionary<RNamedListOfChoiceItem, RNamedListOfChoiceItem> m_DeletedNamedListOfChoiceItems;

        /// <summary>
        /// Коллекция системных названий для исполнительных классов именованных списков.
        /// </summary>
        private RStandardCollection m_NamedListOfChoiceSystemNames;

        /// <summary>
        /// Текущий элемент CurrentSystemName.
        /// </summary>
        private RStandardCollectionItem m_CurrentSystemName;

        /// <summary>
        /// Первоначальная коллекция всех допустимых результатов. 
        /// </summary>
        private RNamedListOfChoiceResultAvailableValuesCollection m_EthalonResultsCollection;

        #endregion

        #region ********************  КОНСТРУКТОР  ********************

        /// <summary>
        /// Конструктор класса RNamedListOfChoiceViewModel. 
        /// </summary>
        /// <param name="activity"> Активность, связанная с моделью представления </param>
        public RNamedListOfChoiceViewModel(IActivity activity)
            : base(activity)
        {
            // -1 means the node editing panel is hidden; ShowHiddenPart flips this value between
            // -1 and 1 and moves the tree controls to match.
            m_MenuElementRedactFormVisIndex = -1;

            // Maps each node removed from the tree to the node it hung under. saveMenu saves the
            // recorded nodes and only after its commit removes each one from its former parent's
            // Items.
            m_DeletedNamedListOfChoiceItems = new Dictionary<RNamedListOfChoiceItem, RNamedListOfChoiceItem>();
            // This single provider serves every transaction opened in saveMenu, both the one for
            // deleted nodes and the one for the result set.
            this.m_provider = REnvironment.Current.SaveProviderPool.GetProvider();

            // The cast assumes the view model is always created for an RNamedListOfChoiceActivity;
            // any other activity type throws InvalidCastException here.
            RNamedListOfChoiceActivity curNamedListOfChoiceActivity = (RNamedListOfChoiceActivity)base.Activity;

            // The id must be set before anything reads CurrentActionedList, because that getter
            // builds the menu from m_NamedListOfChoiceId on first access. A missing wrapper or a
            // missing value yields -1.
            this.m_NamedListOfChoiceId = curNamedListOfChoiceActivity.IdNamedListOfChoice == null || curNamedListOfChoiceActivity.IdNamedListOfChoice.Value == null ? -1 : (decimal)curNamedListOfChoiceActivity.IdNamedListOfChoice.Value;

            // Each mode arrives as a nullable decimal. A missing wrapper or value becomes -1, and
            // only a value above zero turns the mode on, so 1 enables it while 0 or -1 leaves it
            // off.
            decimal deleteMode = curNamedListOfChoiceActivity.DeleteMode == null || curNamedListOfChoiceActivity.DeleteMode.Value == null ? -1 : (decimal)curNamedListOfChoiceActivity.DeleteMode.Value;
            decimal newMode = curNamedListOfChoiceActivity.NewMode == null || curNamedListOfChoiceActivity.NewMode.Value == null ? -1 : (decimal)curNamedListOfChoiceActivity.NewMode.Value;
            decimal saveAsCopyMode = curNamedListOfChoiceActivity.SaveAsCopyMode == null || curNamedListOfChoiceActivity.SaveAsCopyMode.Value == null ? -1 : (decimal)curNamedListOfChoiceActivity.SaveAsCopyMode.Value;

            this.IsSaveAsCopyMode = saveAsCopyMode > 0;
            this.DeleteMode = deleteMode > 0;
            this.IsNewMode = newMode > 0;
            // Errors are cleared before the self-assignments below run their validators, so
            // afterwards the collection holds only what those checks report for the loaded list.
            base.ErrorCollection.Clear();

            InitializeMargins();

            // AddTreeElement and LinkedObjectsToolBarItems fetch images through
            // RResourceDictionary, so it is initialised before the root node is added in new mode.
            RResourceDictionary.Init();

            // Assigning a property to itself runs its setter, which raises PropertyChanged. This
            // line is also the first read of CurrentActionedList, so the menu object is created
            // here.
            this.CurrentResultReportShortName = this.CurrentResultReportShortName;

            // Testing starts enabled. IsItemCollectionChanged and
            // IsAvailableResultsCollectionChanged turn it off once they find a change, and a
            // successful save turns it back on.
            this.m_IsTestAvailable = true;

            this.IsAddedAvailableValuePanelOpened = false;
            this.IsAddedAvailableValuePanelOpened = false;
            this.IsMoreThenOneResultPanelOpened = false;

            // Both flags come from the same test, so they start out complementary: a non-empty
            // results report name selects the report-based variant. The fields are written
            // directly because the setters would clear the report name and reload the results.
            this.m_IsResultsFormWithReport = this.CurrentActionedList.Menu.ShortNameOfReportWithResultsSet != null && this.CurrentActionedList.Menu.ShortNameOfReportWithResultsSet != string.Empty;
            this.m_IsNotResultsFormWithReport = this.CurrentActionedList.Menu.ShortNameOfReportWithResultsSet == null || this.CurrentActionedList.Menu.ShortNameOfReportWithResultsSet == string.Empty;

            // Builds the test rows from the analytical-sign report columns. It runs after the menu
            // exists because a column already attached to a tree node is reused in place of the
            // report's own column.
            ReInitializeReportQueryColumnsWithSelectedAvailableValue();

            // The set is sorted before the snapshot below is taken, so the snapshot follows the
            // same order.
            OrderCurrentActionedListSetOfCheckedResultsCollection();

            // For an existing list named Q with id 42, the title becomes the operation name
            // followed by  - "Q" (42). The decimal id is cast to int for display, and new lists
            // and copies get only the operation name.
            this.Title = ScriptState.BankOperation.TypicalOperation.Name;

            if (!IsNewMode && !IsSaveAsCopyMode)
            {
                this.Title += " - \"" + this.CurrentActionedList.Menu.Name + "\"";
                this.Title += " (" + (int)m_NamedListOfChoiceId + ")";
            }

            // A new list starts with a single root node. AddTreeElement with no parent selects the
            // node it creates, so CurrentNamedListItem is the root when its header is set.
            if (this.IsNewMode)
            {
                this.AddTreeElement(null);
                this.CurrentNamedListItem.Header = "Корневая ветвь";
                NamedTreeChanged();
            }

            // A copy keeps the tree and its settings but drops the system name, so the lookup
            // below falls back to the placeholder item.
            if (this.IsSaveAsCopyMode)
            {
                NamedTreeChanged();
                this.CurrentActionedList.Menu.SystemName = null;
            }

            // The system name is matched by StringID. When nothing matches, the placeholder with
            // ID -1, which NamedListOfChoiceSystemNames inserts at index 0, is chosen instead, and
            // the CurrentSystemName setter writes that item's StringID back into the menu.
            this.CurrentSystemName = NamedListOfChoiceSystemNames.FirstOrDefault(cur => cur.StringID == CurrentActionedList.Menu.SystemName) as RStandardCollectionItem;
            if (this.CurrentSystemName == null)
            {
                this.CurrentSystemName = NamedListOfChoiceSystemNames.FirstOrDefault(cur => cur.ID == -1) as RStandardCollectionItem;
            }

            // These self-assignments run the setters' validators, so a list that lacks a type, an
            // analytical-sign report or a name shows its form errors as soon as it loads.
            this.CurrentTypicalNamedListOfChoice = this.CurrentTypicalNamedListOfChoice;
            this.CurrentAnaliticalSignsReportShortName = this.CurrentAnaliticalSignsReportShortName;
            this.CurrentActionedListMenuName = this.CurrentActionedListMenuName;

            m_EthalonResultsCollection = new RNamedListOfChoiceResultAvailableValuesCollection();
            //Эталонная коллекция доступных результатов - это результаты, которые были изначально отмечены в типовом списке результатов. Её заполняем 1 раз, чтобы потом при сохранении у нас была возможность понять, какие результаты были у пользователя удалены.
            foreach (RNamedListOfChoiceResultAvailableValue curValue in CurrentActionedListSetOfCheckedResultsCollection.Where(cur => true))
            {
                // The snapshot is filled only here, after a save, and in the save-as-copy and new
                // branches of saveMenu. IsAvailableResultsCollectionChanged compares it with the
                // checked set by Code, and saveMenu uses Except against it to find results to
                // delete.
                m_EthalonResultsCollection.Add(curValue);
            }

        }

        /// <summary>
        /// Метод для начального определения границ для элементов управления представления, их начальное положение.
        /// </summary>
        private void InitializeMargins()
        {
            MenuElementRedactFormVisIndex = -1;

            // These offsets are the collapsed layout. ShowHiddenPart adds 328 to each Top when the
            // panel opens and subtracts it on close, so MainTreeMargin's Top goes 135, then 463,
            // then 135. The six tree buttons share one row and differ only in the third value, the
            // right margin, in steps of 30.
            MainTreeMargin = new Thickness(6, 135, 5, 32);
            ButtonUpMargin = new Thickness(6, 85, 3, 0);
            LabelMainTreeMargin = new Thickness(10, 115, 0, 0);
            MoveUpButtonMargin = new Thickness(250, 105, 6, 0);
            MoveDownButtonMargin = new Thickness(250, 105, 36, 0);
            MoveLeftButtonMargin = new Thickness(250, 105, 66, 0);
            MoveRightButtonMargin = new Thickness(250, 105, 96, 0);
            AddButtonMargin = new Thickness(250, 105, 126, 0);
            DeleteButtonMargin = new Thickness(250, 105, 156, 0);
        }

        #endregion

        #region ********************  СВОЙСТВА  ********************

        #region ********************  ДЛЯ ФОРМЫ  ********************

        /// <summary>
        /// Свойство-обертка для поля m_DeleteMode.
        /// </summary>
        public bool DeleteMode
        {
            get { return m_DeleteMode; }

            set
            {
                m_DeleteMode = value;
                this.RaisePropertyChanged("DeleteMode");
            }
        }

        /// <summary>
        /// Свойство-обертка для поля m_IsSaveAsCopyMode.
        /// </summary>
        public bool IsSaveAsCopyMode
        {
            get { return m_IsSaveAsCopyMode; }

            set
            {
                m_IsSaveAsCopyMode = value;
                this.RaisePropertyChanged("IsSaveAsCopyMode");
            }
        }

        /// <summary>
        /// Свойство-обёртка для поля m_NewMode.
        /// </summary>
        public bool IsNewMode
        {
            get { return m_NewMode; }

            set
            {
                m_NewMode = value;
                // IsEditListEnabled depends on IsNewMode, so the self-assignment raises its change
                // notification whenever the mode changes.
                IsEditListEnabled = IsEditListEnabled;
                this.RaisePropertyChanged("NewMode");
            }
        }

        /// <summary>
        /// Свойство-обертка для поля m_IsResultsFormWithReport.
        /// </summary>
        public bool IsResultsFormWithReport
        {
            get { return m_IsResultsFormWithReport; }

            set
            {
                m_IsResultsFormWithReport = value;
                // Turning the report variant off clears the stored report name. Turning it on
                // leaves the name empty until the report picker fills it.
                if (!value)
                {
                    this.CurrentActionedList.Menu.ShortNameOfReportWithResultsSet = string.Empty;
                }

                this.RaisePropertyChanged(() => this.IsResultsFormWithReport);
            }
        }

        /// <summary>
        /// Свойство-обертка для поля m_IsNotResultsFormWithReport.
        /// </summary>
        public bool IsNotResultsFormWithReport
        {
            get { return m_IsNotResultsFormWithReport; }

            set
            {
                m_IsNotResultsFormWithReport = value;
                // Choosing the variant without a report clears the name first, so
                // ChangeResultsReport takes its empty-name branch and reloads results from the
                // type's own query. That call also clears the checked result set.
                if (value)
                {
                    this.CurrentActionedList.Menu.ShortNameOfReportWithResultsSet = string.Empty;
                    ChangeResultsReport();
                    // Writing the name again through the property raises its notification for the
                    // bound picker.
                    this.CurrentResultReportShortName = string.Empty;
                }
                this.RaisePropertyChanged(() => this.IsNotResultsFormWithReport);
            }
        }

        /// <summary>
        /// Свойство-флаг, вычисляющее, выбран ли текущий элемент именованного списка (CurrentNamedListItem !=null).
        /// </summary>
        public bool IsCurrentMenuItemChoosed
        {
            // The value is computed from the current node. The setter ignores its value and only
            // raises the notification, so any assignment refreshes the binding; IsEditListEnabled,
            // IsNotExpression and IsSetOfResultsOnNode follow the same pattern.
            get { return !(this.m_CurrentNamedListItem == null); }

            set
            {
                this.RaisePropertyChanged("IsCurrentMenuItemChoosed");
            }
        }

        /// <summary>
        /// Свойство, показывающее, доступно ли редактирование списка.
        /// </summary>
        public bool IsEditListEnabled
        {
            // Editing is allowed while a node is selected, and always in new mode, where the root
            // node is created before any selection exists.
            get { return m_CurrentNamedListItem != null || IsNewMode; }

            set
            {
                this.RaisePropertyChanged("IsEditListEnabled");
            }
        }

        /// <summary>
        /// Свойство-обертка для условия перехода. 
        /// </summary>
        public bool IsNotExpression
        {
            get
            {
                // With no node selected, the view keeps the non-expression editor.
                if (this.CurrentNLItem == null)
                    return true;

                return this.CurrentNLItem.TypeOfBranchEnterCondition != RTypesBranchEnterCondition.Expression;
            }

            set
            {
                this.RaisePropertyChanged(() => IsNotExpression);
            }
        }

        /// <summary>
        /// Свойство-обертка для поля m_IsTestAvailable.
        /// </summary>
        public bool IsTestAvailable
        {
            get { return m_IsTestAvailable; }

            set
            {
                m_IsTestAvailable = value;
                this.RaisePropertyChanged(() => IsTestAvailable);
            }
        }

        /// <summary>
        /// Свойство-обертка для поля m_IsAddedAvailableValuePanelOpened.
        /// </summary>
        public bool IsAddedAvailableValuePanelOpened
        {
            get { return m_IsAddedAvailableValuePanelOpened; }

            set
            {
                m_IsAddedAvailableValuePanelOpened = value;
                this.RaisePropertyChanged(() => IsAddedAvailableValuePanelOpened);
            }
        }

        /// <summary>
        /// Свойство-обертка для поля m_IsUpdatedAvailableValuePanelOpened.
        /// </summary>
        public bool IsUpdatedAvailableValuePanelOpened
        {
            get { return m_IsUpdatedAvailableValuePanelOpened; }

            set
            {
                m_IsUpdatedAvailableValuePanelOpened = value;
                this.RaisePropertyChanged(() => IsUpdatedAvailableValuePanelOpened);
            }
        }

        /// <summary>
        /// Свойство, показывающее, допускает ли тип списка несколько результатов на ветке дерева.
        /// </summary>
        public bool IsSetOfResultsOnNode
        {
            get
            {
                // The result stays false when the menu or its type is absent. Otherwise the type
                // decides whether one node may carry several results.
                bool isMore = false;
                if (this.CurrentActionedList.Menu != null)
                {
                    if (this.CurrentActionedList.Menu.TypicalNamedListOfChoice != null)
                    {
                        isMore = CurrentActionedList.Menu.TypicalNamedListOfChoice.IsMoreThenOneValueOnBranchTree;
                    }
                }
                return isMore;
            }

            set
            {
                this.RaisePropertyChanged(() => IsSetOfResultsOnNode);
            }
        }

        /// <summary>
        /// Свойство-обертка для поля m_IsMoreThenOneResultPanelOpened.
        /// </summary>
        public bool IsMoreThenOneResultPanelOpened
        {
            get { return m_IsMoreThenOneResultPanelOpened; }

            set
            {
                m_IsMoreThenOneResultPanelOpened = value;
                this.RaisePropertyChanged(() => IsMoreThenOneResultPanelOpened);
            }
        }

        /// <summary>
        /// Свойство-обертка для поля m_IsExpanded2.
        /// </summary>
        public bool IsExpanded2
        {
            get { return m_IsExpanded2; }

            set
            {
                m_IsExpanded2 = value;
                // ShowHiddenPart flips the layout on every call and does not read value, so each
                // assignment here moves the controls once. ExpanderLabelText is raised again
                // because it is derived from this flag.
                ShowHiddenPart();
                this.RaisePropertyChanged(() => IsExpanded2);
                this.RaisePropertyChanged(() => ExpanderLabelText);
            }
        }

        /// <summary>
        /// Свойство, показывающее, является ли текущий узел корневым.
        /// </summary>
        public bool IsRootNodeSelected
        {
            get
            {
                // The root is the node with no parent. With nothing selected this is false, so
                // IsNotRootNodeSelected is true.
                return CurrentNamedListItem != null && CurrentNamedListItem.Parent == null;
            }
        }

        /// <summary>
        /// Свойство, показывающее, что текущий узел не является корневым.
        /// </summary>
        public bool IsNotRootNodeSelected
        {
            get { return !IsRootNodeSelected; }
        }

        /// <summary>
        /// Свойство, возвращающее список отчётов для аналитических признаков из кэша.
        /// </summary>
        public ObservableCollection<cutReport> AnaliticalSignsReportsCollection
        {
            get
            {
                // A new collection is built on every read: the reports of analytical-sign type
                // from RReportsList, sorted by name.
                ObservableCollection<cutReport> result = new ObservableCollection<cutReport>();
                foreach (cutReport curReport in RReportsList.Reports.Where(param => (param.Type == RReportType.AnaliticalSignReport)).OrderBy((param) => param.Name).ToList())
                {
                    result.Add(curReport);
                }
                return result;
            }
        }

        /// <summary>
        /// Свойство, возвращающее список отчётов для доступных вариантов результата из кэша.
        /// </summary>
        public ObservableCollection<cutReport> ResultsReportsCollection
        {
            get
            {
                ObservableCollection<cutReport> result = new ObservableCollection<cutReport>();
                // Built the same way as AnaliticalSignsReportsCollection, but from reports of the
                // ListsNamed type.
                foreach (cutReport curReport in RReportsList.Reports.Where(param => (param.Type == RReportType.ListsNamed)).OrderBy((param) => param.Name).ToList())
                {
                    result.Add(curReport);
                }
                return result;
            }
        }

        /// <summary>
        /// Свойство-обертка для поля CollectionOfTypicalNamedListOfChoice.
        /// </summary>
        public RCollectionOfTypicalNamedListOfChoice CollectionOfTypicalNamedListOfChoice
        {
            get
            {
                // The typical list types are loaded on first read and kept for the life of the
                // view model.
                if (m_CollectionOfTypicalNamedListOfChoice == null)
                {
                    m_CollectionOfTypicalNamedListOfChoice = new RCollectionOfTypicalNamedListOfChoice();
                    this.m_CollectionOfTypicalNamedListOfChoice.Load();
                }

                return m_CollectionOfTypicalNamedListOfChoice;
            }
        }

        /// <summary>
        /// Свойство-обертка для поля NamedListOfChoiceSystemNames.
        /// </summary>
        public RStandardCollection NamedListOfChoiceSystemNames
        {
            get
            {
                if (m_NamedListOfChoiceSystemNames == null)
                {
                    // A new RStandardCollection is built from the pulled collection, and a
                    // placeholder with ID -1 is put at index 0. The constructor falls back to this
                    // placeholder when no system name matches.
                    RStandardCollection CSharpSystemNames = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.NamedListOfChoiceSystemNames);
                    m_NamedListOfChoiceSystemNames = new RStandardCollection(CSharpSystemNames);
                    m_NamedListOfChoiceSystemNames.Insert(0, new RStandardCollectionItem(-1, string.Empty, string.Empty, "<Не задано>"));
                }

                return m_NamedListOfChoiceSystemNames;
            }
        }

        #endregion

        #region ********************  ОСТАЛЬНЫЕ  ********************

        /// <summary>
        /// Свойство-обертка для поля CurrentActionedListMenuName.
        /// </summary>
        public string CurrentActionedListMenuName
        {
            get
            {
                return CurrentActionedList.Menu.Name;
            }

            set
            {
                // The name is written straight into the menu and then validated, so the form error
                // appears or clears as the user types. saveMenu checks the same condition again
                // before saving.
                CurrentActionedList.Menu.Name = value;
                checkCurrentActionedListMenuName();
                this.RaisePropertyChanged(() => this.CurrentActionedListMenuName);
            }
        }

        /// <summary>
        /// Свойство-обертка для поля m_CurrentActionedList.
        /// </summary>
        public RNamedListActionedMenu CurrentActionedList
        {
            get
            {
                // First access builds the menu from m_NamedListOfChoiceId, so that id must already
                // be assigned, as the constructor does. The setter is used so the notification is
                // raised.
                if (m_CurrentActionedList == null)
                {
                    this.CurrentActionedList = new RNamedListActionedMenu(m_NamedListOfChoiceId, null);
                }

                return m_CurrentActionedList;
            }

            set
            {
                this.m_CurrentActionedList = value;
                this.RaisePropertyChanged(() => CurrentActionedList);
            }
        }

        /// <summary>
        /// Свойство-обертка для FormWithResultsReportShortName.
        /// </summary>
        public string CurrentResultReportShortName
        {
            get
            {
                return this.CurrentActionedList.Menu.ShortNameOfReportWithResultsSet;
            }

            set
            {
                this.CurrentActionedList.Menu.ShortNameOfReportWithResultsSet = value;
                this.RaisePropertyChanged(() => this.CurrentResultReportShortName);
            }
        }

        /// <summary>
        /// Свойство-обертка для AnaliticalSignsReportShortName.
        /// </summary>
        public string CurrentAnaliticalSignsReportShortName
        {
            get
            {
                return this.CurrentActionedList.Menu.ShortNameOfReportWithAnaliticalSignsSet;
            }

            set
            {
                // Validation runs after the write, so the error for an empty report name tracks
                // the current value.
                this.CurrentActionedList.Menu.ShortNameOfReportWithAnaliticalSignsSet = value;
                checkAnaliticalSignReport();
                this.RaisePropertyChanged(() => this.CurrentAnaliticalSignsReportShortName);
            }
        }

        /// <summary>
        /// Свойство-обертка для поля CurrentTypicalNamedListOfChoice. 
        /// </summary>
        public RTypicalNamedListOfChoice CurrentTypicalNamedListOfChoice
        {
            get
            {
                // An RDBNotFoundException from either read is swallowed. If it comes from reading
                // the type, the result is null; if it comes from reading
                // QueryWithSetOfAnaliticalSigns, the type object is still returned.
                RTypicalNamedListOfChoice tnloc = null;
                try
                {
                    tnloc = CurrentActionedList.Menu.TypicalNamedListOfChoice;
                    string x = tnloc.QueryWithSetOfAnaliticalSigns;
                }
                catch (RDBNotFoundException)
                {
                }
                return tnloc;
            }

            set
            {
                // IsSetOfResultsOnNode is recomputed for the new type, and validation flags a null
                // type or a type whose ID is 0.
                CurrentActionedList.Menu.TypicalNamedListOfChoice = value;
                IsSetOfResultsOnNode = IsSetOfResultsOnNode;
                checkTypicalListNamedOfChoice();
                this.RaisePropertyChanged(() => CurrentTypicalNamedListOfChoice);
            }
        }

        /// <summary>
        /// Свойство-обертка для поля m_CurrentNamedListItem.
        /// </summary>
        public RNamedListActionedMenuItem CurrentNamedListItem
        {
            get
            {
                return m_CurrentNamedListItem;
            }

            set
            {
                this.m_CurrentNamedListItem = value;

                if (m_CurrentNamedListItem != null)
                {
                    // Each selected node is linked to the current menu, so its sign column and
                    // results resolve against this list.
                    m_CurrentNamedListItem.NamedListOfChoice = this.CurrentActionedList.Menu;
                }

                // These assignments only raise notifications; the values they carry come from
                // computed getters.
                IsCurrentMenuItemChoosed = true;
                IsEditListEnabled = true;
                CurrentNamedListItemName = this.CurrentNamedListItemName;
                // Resetting the three flags means that the first assignment
                // SelectedAnaliticSignReportColumn, CurrentNamedListItemResultColumn or
                // CurrentTypeOfBranchEnterCondition receives after a new selection skips
                // NamedTreeChanged and only arms its flag. Later assignments call it.
                m_IsAnaliticalSignOfCurrentNamedListItemChanged = false;
                m_IsCurrentNamedListItemResultColumnChanged = false;
                m_IsCurrentTypeOfBranchEnterConditionChanged = false;
                this.RaisePropertyChanged(() => CurrentNamedListItem);
                this.RaisePropertyChanged(() => IsRootNodeSelected);
                this.RaisePropertyChanged(() => IsNotRootNodeSelected);
                this.RaisePropertyChanged(() => CurrentNodeExpression);
                this.RaisePropertyChanged(() => CurrentTypeOfBranchEnterCondition);
                this.RaisePropertyChanged(() => IsNotExpression);
            }
        }

        /// <summary>
        /// Свойство-обертка для CurrentNLItem.
        /// </summary>
        public RNamedListOfChoiceItem CurrentNLItem
        {
            get
            {
                RNamedListOfChoiceItem retItem = null;
                if (m_CurrentNamedListItem != null)
                {
                    // The as cast gives null when Item is not an RNamedListOfChoiceItem, so this
                    // reads null both with no node and with another item type. The setter does
                    // nothing when no node is selected.
                    retItem = m_CurrentNamedListItem.Item as RNamedListOfChoiceItem;
                }

                return retItem;
            }

            set
            {
                if (m_CurrentNamedListItem != null)
                {
                    m_CurrentNamedListItem.Item = value;
                }
            }
        }

        /// <summary>
        /// Свойство-обертка для поля SelectedAnaliticSignReportColumn.
        /// </summary>
        public RNamedListOfChoiceReportQueryColumn SelectedAnaliticSignReportColumn
        {
            get { return m_SelectedAnaliticSignReportColumn; }

            set
            {
                this.m_SelectedAnaliticSignReportColumn = value;
                // On the first set after a selection the flag is still false, so only the arming
                // below happens.
                if (m_IsAnaliticalSignOfCurrentNamedListItemChanged)
                {
                    NamedTreeChanged();
                }
                m_IsAnaliticalSignOfCurrentNamedListItemChanged = true;
                this.RaisePropertyChanged(() => SelectedAnaliticSignReportColumn);
            }
        }

        /// <summary>
        /// Свойтсво-обертка для поля CurrentAnaliticSignReportColumnAvailableValue.
        /// </summary>
        public RNamedListOfChoiceReportQueryColumnAvailableValue CurrentAnaliticSignReportColumnAvailableValue
        {
            get { return m_CurrentAnaliticSignReportColumnAvailableValue; }

            set
            {
                this.m_CurrentAnaliticSignReportColumnAvailableValue = value;
                this.RaisePropertyChanged(() => CurrentAnaliticSignReportColumnAvailableValue);
            }
        }

        /// <summary>
        /// Свойство-обертка для поля CurrentResultInList.
        /// </summary>
        public RNamedListOfChoiceResultAvailableValue CurrentResultInList
        {
            get { return m_CurrentResultInList; }

            set
            {
                this.m_CurrentResultInList = value;
                this.RaisePropertyChanged(() => CurrentResultInList);
            }
        }

        /// <summary>
        /// Свойство-обертка для условия перехода. 
        /// </summary>
        public RTypesBranchEnterCondition CurrentTypeOfBranchEnterCondition
        {
            get
            {
                // ClosedInterval is reported when no node or no node item is present, and the
                // setter writes only when both exist.
                RTypesBranchEnterCondition retValue = RTypesBranchEnterCondition.ClosedInterval;
                if (m_CurrentNamedListItem != null && m_CurrentNamedListItem.Item != null)
                {
                    retValue = m_CurrentNamedListItem.TypeOfBranchEnterCondition;
                }

                return retValue;
            }

            set
            {
                if (m_CurrentNamedListItem != null && m_CurrentNamedListItem.Item != null)
                {
                    m_CurrentNamedListItem.TypeOfBranchEnterCondition = value;
                }

                // Switching the type refreshes the expression flag and text.
                // FindUsedAvailableValues then marks again which sign values the node's condition
                // lists, because for every type except Expression the condition string holds
                // codes.
                IsNotExpression = IsNotExpression;
                CurrentNodeExpression = CurrentNodeExpression;

                if (m_IsCurrentTypeOfBranchEnterConditionChanged)
                {
                    NamedTreeChanged();
                }
                m_IsCurrentTypeOfBranchEnterConditionChanged = true;
                FindUsedAvailableValues();
                this.RaisePropertyChanged(() => CurrentTypeOfBranchEnterCondition);
            }
        }

        /// <summary>
        /// Свойство-обертка для поля SelectedAnaliticSignReportColumnAvailableValues.
        /// </summary>
        public RNamedListOfChoiceReportQueryColumnAvailableValueCollection SelectedAnaliticSignReportColumnAvailableValues
        {
            get { return m_SelectedAnaliticSignReportColumnAvailableValues; }

            set
            {
                this.m_SelectedAnaliticSignReportColumnAvailableValues = value;

                // The list is also written into the selected column, so the column and this
                // property hold the same list.
                if (SelectedAnaliticSignReportColumn != null)
                {
                    SelectedAnaliticSignReportColumn.AvailableValues = m_SelectedAnaliticSignReportColumnAvailableValues;
                }

                this.RaisePropertyChanged(() => SelectedAnaliticSignReportColumnAvailableValues);
            }
        }

        /// <summary>
        /// Свойство-обертка для CurrentNodeExpression.
        /// </summary>
        public string CurrentNodeExpression
        {
            get
            {
                string result = string.Empty;

                // Only Expression nodes expose BranchEnterCondition as free text. For other types
                // it holds caret-separated codes and reads here as empty, and writes are ignored
                // apart from the notification.
                if (m_CurrentNamedListItem != null && m_CurrentNamedListItem.TypeOfBranchEnterCondition == RTypesBranchEnterCondition.Expression)
                {
                    result = m_CurrentNamedListItem.BranchEnterCondition;
                }

                return result;
            }

            set
            {
                if (m_CurrentNamedListItem != null)
                {
                    if (m_CurrentNamedListItem.TypeOfBranchEnterCondition == RTypesBranchEnterCondition.Expression)
                    {
                        m_CurrentNamedListItem.BranchEnterCondition = value;
                        NamedTreeChanged();
                    }
                    this.RaisePropertyChanged(() => CurrentNodeExpression);
                }
            }
        }

        /// <summary>
        /// Свойство-обертка для свойства CurrentNamedListOfChoiceResultsCollection.
        /// </summary>
        public RNamedListOfChoiceResultAvailableValuesCollection CurrentNamedListOfChoiceResultsCollection
        {
            get
            {
                //Записываем в каждый результат команду ChangeAvailableResultsCommand.
                foreach (RNamedListOfChoiceResultAvailableValue curResult in CurrentActionedList.Menu.ReportWithResultsSetCollection)
                {
                    curResult.CheckUncheckCommand = ChangeAvailableResultsCommand;
                }

                return CurrentActionedList.Menu.ReportWithResultsSetCollection;
            }

            set
            {
                CurrentActionedList.Menu.ReportWithResultsSetCollection = value;
                this.RaisePropertyChanged(() => CurrentNamedListOfChoiceResultsCollection);
            }
        }

        /// <summary>
        /// Свойство-обертка для коллекции аналитических признаков из отчёта текущего именованного списка.
        /// </summary>
        public RNamedListOfChoiceReportQueryColumnsCollection CurrentActionedListOfReportWithAnaliticalSignsSetCollection
        {
            get { return CurrentActionedList.Menu.ReportWithAnaliticalSignsSetCollection; }

            set
            {
                CurrentActionedList.Menu.ReportWithAnaliticalSignsSetCollection = value;
                this.RaisePropertyChanged(() => CurrentActionedListOfReportWithAnaliticalSignsSetCollection);
            }
        }

        /// <summary>
        /// Свойство-обертка для поля m_CurrentNamedListOfChoiceReportQueryColumnsWithSelectedAvailableValue.
        /// </summary>
        public ObservableCollection<RNamedListOfChoiceReportQueryColumnWithSelectedAvailableValue> CurrentNamedListOfChoiceReportQueryColumnsWithSelectedAvailableValue
        {
            get
            {
                if (m_CurrentNamedListOfChoiceReportQueryColumnsWithSelectedAvailableValue == null)
                {
                    // The collection is created on first read, so
                    // ReInitializeReportQueryColumnsWithSelectedAvailableValue can clear and
                    // refill it without a null check.
                    m_CurrentNamedListOfChoiceReportQueryColumnsWithSelectedAvailableValue = new ObservableCollection<RNamedListOfChoiceReportQueryColumnWithSelectedAvailableValue>();
                }

                return m_CurrentNamedListOfChoiceReportQueryColumnsWithSelectedAvailableValue;
            }

            set
            {
                m_CurrentNamedListOfChoiceReportQueryColumnsWithSelectedAvailableValue = value;
                this.RaisePropertyChanged(() => CurrentNamedListOfChoiceReportQueryColumnsWithSelectedAvailableValue);
            }
        }

        /// <summary>
        /// Свойство-обертка для поля CurrentNamedListOfChoiceReportQueryColumnWithSelectedAvailableValue.
        /// </summary>
        public RNamedListOfChoiceReportQueryColumnWithSelectedAvailableValue CurrentNamedListOfChoiceReportQueryColumnWithSelectedAvailableValue
        {
            get { return m_CurrentNamedListOfChoiceReportQueryColumnWithSelectedAvailableValue; }

            set
            {
                // When the user moves away from a test row whose typed value is empty, hand mode
                // is switched off for that row, so TestNamedList falls back to the row's selected
                // value.
                if (m_CurrentNamedListOfChoiceReportQueryColumnWithSelectedAvailableValue != null && m_CurrentNamedListOfChoiceReportQueryColumnWithSelectedAvailableValue != value)
                {
                    if (m_CurrentNamedListOfChoiceReportQueryColumnWithSelectedAvailableValue.SelectedAvailableValueByHand == string.Empty || m_CurrentNamedListOfChoiceReportQueryColumnWithSelectedAvailableValue.SelectedAvailableValueByHand == null)
                    {
                        m_CurrentNamedListOfChoiceReportQueryColumnWithSelectedAvailableValue.IsSelectedAvailableValueByHand = false;
                    }
                }
                m_CurrentNamedListOfChoiceReportQueryColumnWithSelectedAvailableValue = value;
                this.RaisePropertyChanged(() => CurrentNamedListOfChoiceReportQueryColumnWithSelectedAvailableValue);
            }
        }

        /// <summary>
        /// Свойство-обертка для коллекции отмеченных результатов текущего именованного списка.
        /// </summary>
        public RNamedListOfChoiceCheckedResultAvailableValuesCollection CurrentActionedListSetOfCheckedResultsCollection
        {
            get { return CurrentActionedList.Menu.SetOfCheckedResultsCollection; }

            set
            {
                // Replacing the checked set also raises the notification for
                // NullableActionedListSetOfCheckedResultsCollection, the list with placeholders
                // that is bound alongside it.
                CurrentActionedList.Menu.SetOfCheckedResultsCollection = value;
                this.RaisePropertyChanged(() => CurrentActionedListSetOfCheckedResultsCollection);
                this.RaisePropertyChanged(() => NullableActionedListSetOfCheckedResultsCollection);
            }
        }

        /// <summary>
        /// Свойство-обертка для поля TestResults. 
        /// </summary>
        public RNamedListOfChoiceResultAvailableValuesCollection TestResults
        {
            get
            {
                if (m_TestResults == null)
                {
                    m_TestResults = new RNamedListOfChoiceResultAvailableValuesCollection();
                }
                return m_TestResults;
            }

            set
            {
                m_TestResults = value;
                this.RaisePropertyChanged(() => TestResults);
            }
        }

        /// <summary>
        /// Свойство-обертка для имени текущего элемента именованного списка.
        /// </summary>
        public string CurrentNamedListItemName
        {
            get
            {
                string currentItemName = string.Empty;
                if (CurrentNamedListItem != null)
                {
                    currentItemName = CurrentNamedListItem.Name;
                }
                return currentItemName;
            }

            set
            {
                if (CurrentNamedListItem != null)
                {
                    // Only a name that differs calls NamedTreeChanged, so pushing the same name
                    // again from the CurrentNamedListItem setter does not.
                    if (CurrentNamedListItem.Name != value)
                    {
                        NamedTreeChanged();
                    }

                    CurrentNamedListItem.Name = value;
                }
                this.RaisePropertyChanged(() => CurrentNamedListItemName);
            }
        }

        /// <summary>
        /// Свойство-обертка для нового значения в свойстве CurrentItemResultColumn.
        /// </summary>
        public RNamedListOfChoiceResultAvailableValue CurrentNamedListItemResultColumn
        {
            get
            {
                RNamedListOfChoiceResultAvailableValue currentItemResultColumn = null;
                if (m_CurrentNamedListItem != null)
                {
                    currentItemResultColumn = m_CurrentNamedListItem.ResultColumn;
                }

                return currentItemResultColumn;
            }

            set
            {
                // The previous result is read before the write so the arming test below can tell
                // an initial empty binding from a real edit. Example: old null and a new value
                // that is null or has no code leaves the flag unarmed, while old null and a new
                // result with code 3 arms it.
                RNamedListOfChoiceResultAvailableValue currentItemResultColumn = null;
                if (m_CurrentNamedListItem != null)
                {
                    currentItemResultColumn = m_CurrentNamedListItem.ResultColumn;
                }
                if (m_CurrentNamedListItem != null)
                {
                    m_CurrentNamedListItem.ResultColumn = value;
                }
                if (m_IsCurrentNamedListItemResultColumnChanged)
                {
                    NamedTreeChanged();
                }
                //При первоначальном связывании свойств (пустое новое значение и пустое прежнее) флаг изменения не выставляется.
                if ((value != null && value.Code != null && value.Code != string.Empty) || currentItemResultColumn != null)
                {
                    m_IsCurrentNamedListItemResultColumnChanged = true;
                }

                this.RaisePropertyChanged(() => CurrentNamedListItemResultColumn);
            }
        }

        /// <summary>
        /// Свойство-обертка для поля NewElementBranchEnterCondition.
        /// </summary>
        public string NewElementBranchEnterCondition
        {
            get { return m_NewElementBranchEnterCondition; }

            set
            {
                this.m_NewElementBranchEnterCondition = value;
                this.RaisePropertyChanged(() => NewElementBranchEnterCondition);
            }
        }

        /// <summary>
        /// Свойство-обертка для поля CurrentResultInNodeResultsList.
        /// </summary>
        public RNamedListOfChoiceResultAvailableValue CurrentResultInNodeResultsList
        {
            get { return m_CurrentResultInNodeResultsList; }

            set
            {
                this.m_CurrentResultInNodeResultsList = value;
                this.RaisePropertyChanged(() => CurrentResultInNodeResultsList);
            }
        }

        /// <summary>
        /// Свойство-обертка для поля CurrentResultInUsedResultsList.
        /// </summary>
        public RNamedListOfChoiceResultAvailableValue CurrentResultInUsedResultsList
        {
            get { return m_CurrentResultInUsedResultsList; }

            set
            {
                this.m_CurrentResultInUsedResultsList = value;
                this.RaisePropertyChanged(() => CurrentResultInUsedResultsList);
            }
        }

        /// <summary>
        /// Свойство-обертка для поля m_CurrentSystemName.
        /// </summary>
        public RStandardCollectionItem CurrentSystemName
        {
            get
            {
                return m_CurrentSystemName;
            }

            set
            {
                m_CurrentSystemName = value;
                // A null selection leaves the menu's system name unchanged; any other item's
                // StringID becomes the menu's SystemName.
                if (m_CurrentSystemName != null)
                {
                    CurrentActionedList.Menu.SystemName = m_CurrentSystemName.StringID;
                }
                this.RaisePropertyChanged(() => CurrentSystemName);
            }
        }

        /// <summary>
        /// Свойство-обертка для поля MenuElementRedactFormVisIndex.
        /// </summary>
        public int MenuElementRedactFormVisIndex
        {
            get { return m_MenuElementRedactFormVisIndex; }

            set
            {
                m_MenuElementRedactFormVisIndex = value;
                this.RaisePropertyChanged("MenuElementRedactFormVisIndex");
            }
        }

        /// <summary>
        /// Свойство-обертка для моего поля MainTreeMargin. 
        /// </summary>
        public Thickness MainTreeMargin
        {
            get { return m_MainTreeMargin; }

            set
            {
                // Thickness is a struct, so ShowHiddenPart changes the backing fields directly and
                // then assigns each property to itself to raise the notification these setters
                // send.
                m_MainTreeMargin = value;

                this.RaisePropertyChanged("MainTreeMargin");
            }
        }

        /// <summary>
        /// Свойство-обертка для моего поля ButtonUpMargin.
        /// </summary>
        public Thickness ButtonUpMargin
        {
            get { return m_ButtonUpMargin; }

            set
            {
                m_ButtonUpMargin = value;

                this.RaisePropertyChanged("ButtonUpMargin");
            }

        }

        /// <summary>
        /// Свойство-обертка для моего поля LabelMainTreeMargin. 
        /// </summary>
        public Thickness LabelMainTreeMargin
        {
            get { return m_LabelMainTreeMargin; }

            set
            {
                m_LabelMainTreeMargin = value;

                this.RaisePropertyChanged("LabelMainTreeMargin");
            }
        }

        /// <summary>
        /// Свойство-обертка для моего поля MoveUpButtonMargin.
        /// </summary>
        public Thickness MoveUpButtonMargin
        {
            get { return m_MoveUpButtonMargin; }

            set
            {
                m_MoveUpButtonMargin = value;

                this.RaisePropertyChanged("MoveUpButtonMargin");
            }

        }

        /// <summary>
        /// Свойство-обертка для моего поля MoveDownButtonMargin.
        /// </summary>
        public Thickness MoveDownButtonMargin
        {
            get { return m_MoveDownButtonMargin; }

            set
            {
                m_MoveDownButtonMargin = value;

                this.RaisePropertyChanged("MoveDownButtonMargin");
            }
        }

        /// <summary>
        /// Свойство-обертка для моего поля MoveRightButtonMargin.
        /// </summary>
        public Thickness MoveRightButtonMargin
        {
            get { return m_MoveRightButtonMargin; }

            set
            {
                m_MoveRightButtonMargin = value;

                this.RaisePropertyChanged("MoveRightButtonMargin");
            }
        }

        /// <summary>
        /// Свойство-обертка для моего поля MoveLeftButtonMargin.
        /// </summary>
        public Thickness MoveLeftButtonMargin
        {
            get { return m_MoveLeftButtonMargin; }

            set
            {
                m_MoveLeftButtonMargin = value;

                this.RaisePropertyChanged("MoveLeftButtonMargin");
            }

        }

        /// <summary>
        /// Свойство-обертка для поля DeleteButtonMargin.
        /// </summary>
        public Thickness DeleteButtonMargin
        {
            get { return m_DeleteButtonMargin; }

            set
            {
                m_DeleteButtonMargin = value;

                this.RaisePropertyChanged("DeleteButtonMargin");
            }
        }

        /// <summary>
        /// Свойство-обертка для поля AddButtonMargin.
        /// </summary>
        public Thickness AddButtonMargin
        {
            get { return m_AddButtonMargin; }

            set
            {
                m_AddButtonMargin = value;

                this.RaisePropertyChanged("AddButtonMargin");
            }
        }

        /// <summary>
        /// Свойство-обертка для поля m_NullableActionedListSetOfCheckedResultsCollection.
        /// </summary>
        public RNamedListOfChoiceCheckedResultAvailableValuesCollection NullableActionedListSetOfCheckedResultsCollection
        {
            get
            {
                if (m_NullableActionedListSetOfCheckedResultsCollection == null)
                {
                    // Built once on first read with two placeholders: <Не задано>, which has no
                    // code, and <Не выбирается>, which has code "-1". No real results are added
                    // here.
                    m_NullableActionedListSetOfCheckedResultsCollection = new RNamedListOfChoiceCheckedResultAvailableValuesCollection();
                    RNamedListOfChoiceResultAvailableValue CollectionResultNull = new RNamedListOfChoiceResultAvailableValue { New = true, Name = "<Не задано>" };
                    RNamedListOfChoiceResultAvailableValue CollectionResultNotSelected = new RNamedListOfChoiceResultAvailableValue { New = true, Code = "-1", Name = "<Не выбирается>" };

                    m_NullableActionedListSetOfCheckedResultsCollection.Add(CollectionResultNull);
                    m_NullableActionedListSetOfCheckedResultsCollection.Add(CollectionResultNotSelected);
                }
                return m_NullableActionedListSetOfCheckedResultsCollection;
            }

            set
            {
                m_NullableActionedListSetOfCheckedResultsCollection = value;
                this.RaisePropertyChanged(() => NullableActionedListSetOfCheckedResultsCollection);
            }
        }

        /// <summary>
        /// Свойство-обертка для поля m_NullableActionedListOfReportWithAnaliticalSignsSetCollection.
        /// </summary>
        public RNamedListOfChoiceReportQueryColumnsCollection NullableActionedListOfReportWithAnaliticalSignsSetCollection
        {
            get
            {
                if (m_NullableActionedListOfReportWithAnaliticalSignsSetCollection == null)
                {
                    // Built once with a single placeholder column that has only New set.
                    m_NullableActionedListOfReportWithAnaliticalSignsSetCollection = new RNamedListOfChoiceReportQueryColumnsCollection();
                    RNamedListOfChoiceReportQueryColumn CollectionReportQueryColumnNull = new RNamedListOfChoiceReportQueryColumn { New = true };

                    m_NullableActionedListOfReportWithAnaliticalSignsSetCollection.Add(CollectionReportQueryColumnNull);
                }
                return m_NullableActionedListOfReportWithAnaliticalSignsSetCollection;
            }

            set
            {
                m_NullableActionedListOfReportWithAnaliticalSignsSetCollection = value;
                this.RaisePropertyChanged(() => NullableActionedListOfReportWithAnaliticalSignsSetCollection);
            }
        }

        /// <summary>
        /// Свойство-обертка для поля m_NullableAnaliticalSignsAvailableValuesSetCollection.
        /// </summary>
        public RNamedListOfChoiceReportQueryColumnAvailableValueCollection NullableAnaliticalSignsAvailableValuesSetCollection
        {
            get
            {
                if (m_NullableAnaliticalSignsAvailableValuesSetCollection == null)
                {
                    // Built once with a single placeholder value that has only New set.
                    m_NullableAnaliticalSignsAvailableValuesSetCollection = new RNamedListOfChoiceReportQueryColumnAvailableValueCollection();
                    RNamedListOfChoiceReportQueryColumnAvailableValue CollectionAvValueNull = new RNamedListOfChoiceReportQueryColumnAvailableValue { New = true };

                    m_NullableAnaliticalSignsAvailableValuesSetCollection.Add(CollectionAvValueNull);
                }
                return m_NullableAnaliticalSignsAvailableValuesSetCollection;
            }

            set
            {
                m_NullableAnaliticalSignsAvailableValuesSetCollection = value;
                this.RaisePropertyChanged(() => NullableAnaliticalSignsAvailableValuesSetCollection);
            }
        }

        /// <summary>
        /// Свойство, возвращающее элементы панели инструментов для значений аналитического признака. 
        /// </summary>
        public ObservableCollection<object> LinkedObjectsToolBarItems
        {
            get
            {
                // A new set of items is built on every read: a separator, then add, delete and
                // edit buttons. Their commands' can-execute checks gate them: add needs a selected
                // sign column with a name, and delete and edit need a current value.
                ObservableCollection<object> toolBarItems = new ObservableCollection<object>();

                toolBarItems.Add(RViewModelSeparator.Empty);

                toolBarItems.Add(new RViewModelMenuItem()
                {
                    Icon = RResourceDictionary.GetImageSource("add16_3"),
                    ToolTip = "Добавить",
                    ItemCommand = ShowAddNewAvailableValuePopupCommand
                });

                toolBarItems.Add(new RViewModelMenuItem()
                {
                    Icon = RResourceDictionary.GetImageSource("Delete1"),
                    ToolTip = "Удалить",
                    ItemCommand = DeleteAvailableValueCommand
                });

                toolBarItems.Add(new RViewModelMenuItem()
                {
                    Icon = Images.Edit32X32BitmapImage,
                    ToolTip = "Редактировать",
                    ItemCommand = ShowUpdateAvailableValuePopupCommand
                });

                return toolBarItems;
            }
        }

        /// <summary>
        /// Свойство-обертка для поля ExpanderLabelText.
        /// </summary>
        public string ExpanderLabelText
        {
            get
            {
                if (m_IsExpanded2 == false)
                {
                    return "Показать параметры именованного списка";
                }
                else
                {
                    return "Скрыть параметры именованного списка";
                }
            }
        }

        #endregion

        #endregion

        #region ********************  КОМАНДЫ  ********************

        #region ********************  ДЛЯ ФОРМЫ  ********************

        /// <summary>
        /// Свойство-обертка и обработчик команды ShowHiddenPart.
        /// </summary>
        public ICommand ShowHiddenPartCommand
        {
            get
            {
                // Each command getter returns a new RDelegateCommand on every read. The delegates
                // only forward to private methods, so nothing is held between reads.
                return new RDelegateCommand(
                     () =>
                     {
                         ShowHiddenPart();
                     }
                 );
            }
        }

        /// <summary>
        /// Свойство-обертка для команды MoveElementDown.
        /// </summary>
        public ICommand MoveElementDownCommand
        {
            get
            {
                return new RDelegateCommand(
                    (object curItem) =>
                    {
                        moveElementDown(curItem);
                    }
                );
            }
        }

        /// <summary>
        /// Свойство-обертка для команды MoveElementUp.
        /// </summary>
        public ICommand MoveElementUpCommand
        {
            get
            {
                return new RDelegateCommand(
                    (object curItem) =>
                    {
                        moveElementUp(curItem);
                    }
                );
            }
        }

        /// <summary>
        /// Свойство-обертка для команды MoveElementLeft.
        /// </summary>
        public ICommand MoveElementLeftCommand
        {
            get
            {
                return new RDelegateCommand(
                    (object curItem) =>
                    {
                        moveElementLeft(curItem);
                    }
                );
            }
        }

        /// <summary>
        /// Свойство-обертка для команды MoveElementRight.
        /// </summary>
        public ICommand MoveElementRightCommand
        {
            get
            {
                return new RDelegateCommand(
                    (object curItem) =>
                    {
                        moveElementRight(curItem);
                    }
                );
            }
        }

        /// <summary>
        /// Свойство-обертка для команды DeleteElement.
        /// </summary>
        public ICommand DeleteTreeElementCommand
        {
            get
            {
                return new RDelegateCommand(
                    (object curItem) =>
                    {
                        DeleteTreeElement(curItem);
                    }
                );
            }
        }

        /// <summary>
        /// Свойство-обертка для команды AddElement.
        /// </summary>
        public ICommand AddTreeElementCommand
        {
            get
            {
                return new RDelegateCommand(
                    (object curItem) =>
                    {
                        AddTreeElement(curItem);
                    }
                );
            }
        }

        /// <summary>
        /// Свойство-обертка для команды SaveMenu.
        /// </summary>
        public ICommand SaveMenuCommand
        {
            get
            {
                // Save is enabled only while canSaveMenu finds a change, and evaluating it can
                // also set IsTestAvailable to false.
                return new RDelegateCommand(
                    () =>
                    {
                        saveMenu();
                    },

                    () =>
                    {
                        return canSaveMenu();
                    }
                );
            }
        }

        /// <summary>
        /// Свойство-обертка для команды DeleteMenu.
        /// </summary>
        public ICommand DeleteMenuCommand
        {
            get
            {
                return new RDelegateCommand(
                    (object curItem) =>
                    {
                        deleteMenu();
                    }
                );
            }
        }

        /// <summary>
        /// Свойство-обертка для команды Exit.
        /// </summary>
        public ICommand ExitCommand
        {
            get
            {
                return new RDelegateCommand(
                    (object curItem) =>
                    {
                        exit();
                    }
                );
            }
        }

        #endregion

        #region ********************  ОСТАЛЬНЫЕ  ********************

        /// <summary>
        /// Свойство-обертка и обработчик команды FindUsedAvailableValues. 
        /// </summary>
        public ICommand FindUsedAvailableValuesCommand
        {
            get
            {
                return new RDelegateCommand(
                    () =>
                    {
                        FindUsedAvailableValues();
                    }
                 );
            }
        }

        /// <summary>
        /// Свойство-обертка и обработчик команды ChangeAvailableValuesForSelectedNode. 
        /// </summary>
        public ICommand ChangeAvailableValuesForSelectedNodeCommand
        {
            get
            {
                return new RDelegateCommand(
                    () =>
                    {
                        ChangeAvailableValuesForSelectedNode();
                    }
                );
            }
        }

        /// <summary>
        /// Свойство-обертка и обработчик команды ChangeAvailableResults. 
        /// </summary>
        public ICommand ChangeAvailableResultsCommand
        {
            get
            {
                return new RDelegateCommand(
                    () =>
                    {
                        ChangeAvailableResults();
                    }
                );
            }
        }

        /// <summary>
        /// Свойство-обертка и обработчик команды ChangeResultsReport.
        /// </summary>
        public ICommand ChangeResultsReportCommand
        {
            get
            {
                return new RDelegateCommand(
                     () =>
                     {
                         ChangeResultsReport();
                     }
                 );
            }
        }

        /// <summary>
        /// Свойство-обертка и обработчик команды ChangeAnaliticSignsReport.
        /// </summary>
        public ICommand ChangeAnaliticSignsReportCommand
        {
            get
            {
                return new RDelegateCommand(
                     () =>
                     {
                         ChangeAnaliticSignsReport();
                     }
                 );
            }
        }

        /// <summary>
        /// Свойство-обертка и обработчик команды ChangeTypicalNamedListOfChoiceCommand. 
        /// </summary>
        public ICommand ChangeTypicalNamedListOfChoiceCommand
        {
            get
            {
                return new RDelegateCommand(
                    () =>
                    {
                        ChangeTypicalNamedListOfChoice();
                    }
                );
            }
        }

        /// <summary>
        /// Свойство-обертка и обработчик команды для поля TestNamedListOfChoiceCommand. 
        /// </summary>
        public ICommand TestNamedListCommand
        {
            get
            {
                return new RDelegateCommand(
                    () =>
                    {
                        TestNamedList();
                    }
                );
            }
        }

        /// <summary>
        /// Свойство-обертка и обработчик команды AddNewAvailableValue.
        /// </summary>
        public ICommand AddNewAvailableValueCommand
        {
            get
            {
                return new RDelegateCommand(
                    () =>
                    {
                        AddNewAvailableValue();
                    }
                );
            }
        }

        /// <summary>
        /// Свойство-обертка и обработчик команды DeleteAvailableValue.
        /// </summary>
        public ICommand DeleteAvailableValueCommand
        {
            get
            {
                return new RDelegateCommand(
                    () =>
                    {
                        DeleteAvailableValue();
                    },

                    () =>
                    {
                        return canDeleteAvailableValue();
                    }
                 );
            }
        }

        /// <summary>
        /// Свойство-обертка и обработчик команды UpdateAvailableValue.
        /// </summary>
        public ICommand UpdateAvailableValueCommand
        {
            get
            {
                return new RDelegateCommand(
                    () =>
                    {
                        UpdateAvailableValue();
                    }
                 );
            }
        }

        /// <summary>
        /// Свойство-обертка и обработчик команды ShowAddNewAvailableValuePopup.
        /// </summary>
        public ICommand ShowAddNewAvailableValuePopupCommand
        {
            get
            {
                return new RDelegateCommand(
                    () =>
                    {
                        ShowAddNewAvailableValuePopup();
                    },

                    () =>
                    {
                        return canAddAvailableValue();
                    }
                 );
            }
        }

        /// <summary>
        /// Свойство-обертка и обработчик команды ShowUpdateAvailableValuePopup.
        /// </summary>
        public ICommand ShowUpdateAvailableValuePopupCommand
        {
            get
            {
                return new RDelegateCommand(
                    () =>
                    {
                        ShowUpdateAvailableValuePopup();
                    },
                    () =>
                    {
                        return canUpdateAvailableValue();
                    }
                 );
            }
        }

        /// <summary>
        /// Свойство-обертка и обработчик команды ChangeIsMoreThenOneResultPanelOpenFlag.
        /// </summary>
        public ICommand ChangeIsMoreThenOneResultPanelOpenFlagCommand
        {
            get
            {
                return new RDelegateCommand(
                    () =>
                    {
                        ChangeIsMoreThenOneResultPanelOpenFlag();
                    }
                 );
            }
        }

        /// <summary>
        /// Свойство-обертка и обработчик команды MoveResultInUsedCollectionCommand.
        /// </summary>
        public ICommand MoveResultInUsedCollectionCommand
        {
            get
            {
                return new RDelegateCommand(
                     () =>
                     {
                         MoveResultInUsedCollection();
                     }
                 );
            }
        }

        /// <summary>
        /// Свойство-обертка и обработчик команды MoveResultFromResultCollectionCommand.
        /// </summary>
        public ICommand MoveResultFromResultCollectionCommand
        {
            get
            {
                return new RDelegateCommand(
                     () =>
                     {
                         MoveResultFromResultCollection();
                     }
                 );
            }
        }

        /// <summary>
        /// Свойство-обертка и обработчик команды EnableWriteByHandAvailableValueForTest.
        /// </summary>
        public ICommand EnableWriteByHandAvailableValueForTestCommand
        {
            get
            {
                return new RDelegateCommand(
                     () =>
                     {
                         EnableWriteByHandAvailableValueForTest();
                     }
                 );
            }
        }

        #endregion

        #endregion 

        #region ********************  МЕТОДЫ  ********************

        /// <summary>
        ///  Обработчик команды ChangeAvailableResults. 
        /// </summary>
        private void ChangeAvailableResults()
        {
            // With no result selected, the first result in the list is taken. The result's IsUsed
            // flag, set by its check box, decides the action: a used result that is absent by Code
            // is added, and an unused result that is present has its stored entry removed.
            // Example: checking code 4 when the set holds 1 and 2 adds it.
            if (CurrentResultInList == null && CurrentNamedListOfChoiceResultsCollection != null && CurrentNamedListOfChoiceResultsCollection.Count > 0)
            {
                CurrentResultInList = CurrentNamedListOfChoiceResultsCollection[0];
            }
            RNamedListOfChoiceResultAvailableValue isExist = CurrentActionedListSetOfCheckedResultsCollection.FirstOrDefault(val => val.Code == CurrentResultInList.Code);
            bool contains = isExist != null;
            if (CurrentResultInList.IsUsed && !contains)
            {
                CurrentActionedListSetOfCheckedResultsCollection.Add(CurrentResultInList);
            }

            else
            {
                if (!CurrentResultInList.IsUsed)
                {
                    if (contains)
                    {
                        CurrentActionedListSetOfCheckedResultsCollection.Remove(isExist);
                    }
                }
            }
            // The set is sorted again after every toggle, so an added code takes its sorted place
            // rather than going to the end.
            OrderCurrentActionedListSetOfCheckedResultsCollection();
            NamedTreeChanged();
        }

        /// <summary>
        /// Метод, сортирующий коллекцию доступных результатов для конкретного пользовательского именованного списка по номеру кода.
        /// </summary>
        private void OrderCurrentActionedListSetOfCheckedResultsCollection()
        {
            // Codes are strings and are compared as strings, so codes 2, 10 and 1 come out as 1,
            // 10, 2.
            IOrderedEnumerable<RNamedListOfChoiceResultAvailableValue> ordCol = this.CurrentActionedListSetOfCheckedResultsCollection.OrderBy(val => val.Code);
            RNamedListOfChoiceCheckedResultAvailableValuesCollection _tempColl = new RNamedListOfChoiceCheckedResultAvailableValuesCollection();
            foreach (RNamedListOfChoiceResultAvailableValue curRes in ordCol)
            {
                _tempColl.Add(curRes);
            }
            // The sorted set replaces the old collection through the setter, which raises
            // notifications for both bound lists.
            CurrentActionedListSetOfCheckedResultsCollection = _tempColl;
        }

        /// <summary>
        /// Обработчик выпадающего списка для комбо-бокса ChangeResultsReport.
        /// </summary>
        private void ChangeResultsReport()
        {
            // An empty report name loads results from the query of the list's type by its ID.
            // Otherwise the results come from the named report.
            if (this.CurrentResultReportShortName == null || this.CurrentResultReportShortName == string.Empty)
            {
                this.CurrentNamedListOfChoiceResultsCollection.Adapter = new RResultsCollectionFromQueryOfTypicalNamedListOfChoiceAdapter(this.CurrentTypicalNamedListOfChoice.ID);
                try
                {
                    // The self-assignment raises the change notifications for the checked set and
                    // its placeholder list before the results load.
                    CurrentActionedListSetOfCheckedResultsCollection = this.CurrentActionedListSetOfCheckedResultsCollection;
                    this.CurrentNamedListOfChoiceResultsCollection.Load();
                }
                catch (Exception)
                {
                    // Only this branch catches load failures and shows them as an error. A failing
                    // load from a chosen report passes its exception on to the caller.
                    this.ShowErrors(new RErrorCollection("Тип не содержит запроса на получение списка результатов или обнаружена ошибка в запросе", CurrentTypicalNamedListOfChoice.Name + ". ID: " + this.CurrentTypicalNamedListOfChoice.ID));
                }
            }
            else
            {
                this.CurrentNamedListOfChoiceResultsCollection.Adapter = new RResultsCollectionFromChangedResultsReport(this.CurrentResultReportShortName);
                CurrentActionedListSetOfCheckedResultsCollection = this.CurrentActionedListSetOfCheckedResultsCollection;
                this.CurrentNamedListOfChoiceResultsCollection.Load();
            }
            // The checked set is cleared in both branches, so after a change of source no result
            // is checked until the user picks one again.
            CurrentActionedList.Menu.SetOfCheckedResultsCollection.Clear();
            NamedTreeChanged();
        }

        /// <summary>
        /// Обработчик выпадающего списка для комбо-бокса ChangeTypicalNamedListOfChoice. 
        /// </summary>
        private void ChangeTypicalNamedListOfChoice()
        {
            // The ID and the type object are both written to the menu. The results then reload
            // from the new type's query or from the chosen report, which also clears the checked
            // set.
            CurrentActionedList.Menu.IdTypicalNamedListOfChoice = CurrentTypicalNamedListOfChoice.ID;
            CurrentActionedList.Menu.TypicalNamedListOfChoice = CurrentTypicalNamedListOfChoice;
            ChangeResultsReport();
            NamedTreeChanged();
        }

        /// <summary>
        /// Обработчик команды MoveResultInUsedCollection.
        /// </summary>
        private void MoveResultInUsedCollection()
        {
            if (CurrentResultInNodeResultsList != null)
            {
                // The result is added only when the node does not already hold one with the same
                // CodeAndName.
                if (!CheckContainsResultAvailableValue(CurrentResultInNodeResultsList))
                {
                    CurrentNamedListItem.ResultsCollection.Add(CurrentResultInNodeResultsList);
                    // Reassigning the collection to itself raises its change notification, and the
                    // node item's New flag is set after each move.
                    CurrentNamedListItem.ResultsCollection = CurrentNamedListItem.ResultsCollection;
                    CurrentNamedListItem.Item.New = true;
                }
            }
        }

        /// <summary>
        /// Обработчик команды MoveResultFromResultCollection.
        /// </summary>
        private void MoveResultFromResultCollection()
        {
            if (CurrentNamedListItem != null && CurrentResultInUsedResultsList != null)
            {
                // Removal follows the same check as adding, so a result missing from the node's
                // list is left alone.
                if (CheckContainsResultAvailableValue(CurrentResultInUsedResultsList))
                {
                    CurrentNamedListItem.ResultsCollection.Remove(CurrentResultInUsedResultsList);
                    CurrentNamedListItem.ResultsCollection = CurrentNamedListItem.ResultsCollection;
                    CurrentNamedListItem.Item.New = true;
                }
            }
        }

        /// <summary>
        /// Метод для проверки наличия добавляемого результата в SortedList дочерних результатов.
        /// </summary>
        /// <param name="val"> Добавляемый результат </param>
        /// <returns></returns>
        private bool CheckContainsResultAvailableValue(RNamedListOfChoiceResultAvailableValue val)
        {
            // The node's first result is looked up by Code and Name in the list's current results.
            // If it is not found, the node's results are cleared and the method returns false.
            // Otherwise the node's results are scanned for a matching CodeAndName, and New is set
            // on each result visited up to the match. Example: with node results 1 A and 2 B both
            // still listed, checking 2 B returns true.
            bool isAdded = false;
            if (CurrentNamedListItem.ResultsCollection.Count > 0)
            {
                CurrentNamedListItem.ResultsCollection[0].New = true;
                RNamedListOfChoiceResultAvailableValue resultInResults = CurrentNamedListOfChoiceResultsCollection.FirstOrDefault(availableValue => availableValue.Code == CurrentNamedListItem.ResultsCollection[0].Code && availableValue.Name == CurrentNamedListItem.ResultsCollection[0].Name);
                if (resultInResults == null)
                {
                    CurrentNamedListItem.ResultsCollection.Clear();
                }

                else
                {
                    foreach (RNamedListOfChoiceResultAvailableValue res in CurrentNamedListItem.ResultsCollection)
                    {
                        res.New = true;
                        if (res.CodeAndName == val.CodeAndName)
                        {
                            isAdded = true;
                            break;
                        }
                    }
                }
            }
            return isAdded;
        }

        /// <summary>
        /// Обработчик выпадающего списка для комбо-бокса ChangeAnaliticSignsReport. 
        /// </summary>
        private void ChangeAnaliticSignsReport()
        {
            // A new column collection is created and loaded for the chosen report, replacing the
            // old one rather than clearing it.
            CurrentActionedListOfReportWithAnaliticalSignsSetCollection = new RNamedListOfChoiceReportQueryColumnsCollection();
            CurrentActionedListOfReportWithAnaliticalSignsSetCollection.ReportShortName = this.CurrentAnaliticalSignsReportShortName;
            CurrentActionedListOfReportWithAnaliticalSignsSetCollection.Load();

            // The selected node is linked to the menu again so its sign column resolves against
            // the new columns.
            if (m_CurrentNamedListItem != null)
            {
                m_CurrentNamedListItem.NamedListOfChoice = this.CurrentActionedList.Menu;
            }

            // The test rows are rebuilt from the new columns, and the self-assignment raises the
            // column collection again for the view.
            ReInitializeReportQueryColumnsWithSelectedAvailableValue();
            CurrentActionedListOfReportWithAnaliticalSignsSetCollection = CurrentActionedListOfReportWithAnaliticalSignsSetCollection;

            NamedTreeChanged();
        }

        /// <summary>
        /// Обработчик команды FindUsedAvailableValues.
        /// </summary>
        private void FindUsedAvailableValues()
        {
            string[] usedAvValues = null;
            if (m_CurrentNamedListItem != null && m_CurrentNamedListItem.Item != null)
            {
                // This reads the field, so the menu must already exist. Every current caller runs
                // after the constructor has created it.
                m_CurrentNamedListItem.NamedListOfChoice = m_CurrentActionedList.Menu;
                if (m_CurrentNamedListItem.ShortNameOfAnaliticalSign != string.Empty && m_CurrentNamedListItem.ShortNameOfAnaliticalSign != null)
                {
                    // A node that has a sign name shows that column's values; without one, the
                    // list becomes null.
                    m_SelectedAnaliticSignReportColumnAvailableValues = m_CurrentNamedListItem.AnaliticSignReportQueryColumn.AvailableValues;
                }
                else
                {
                    m_SelectedAnaliticSignReportColumnAvailableValues = null;
                }
                if (m_CurrentNamedListItem.BranchEnterCondition != null && m_CurrentNamedListItem.TypeOfBranchEnterCondition != RTypesBranchEnterCondition.Expression)
                {
                    // Split on '^' keeps empty entries, so "^A^C^" gives "", "A", "C", "". Each
                    // value is marked used when its Code equals one of the pieces. Example: values
                    // A, B and C against that string leave A and C used and B unused.
                    usedAvValues = m_CurrentNamedListItem.BranchEnterCondition.Split('^');
                    if (SelectedAnaliticSignReportColumn != null && m_SelectedAnaliticSignReportColumnAvailableValues != null)
                    {
                        foreach (RNamedListOfChoiceReportQueryColumnAvailableValue curValue in m_SelectedAnaliticSignReportColumnAvailableValues)
                        {
                            curValue.IsUsed = false;
                            for (int j = 0; j < usedAvValues.Length; j++)
                            {
                                if (usedAvValues[j] == curValue.Code)
                                {
                                    curValue.IsUsed = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // The self-assignment writes the list into the selected column and raises the
            // notification, also when it was set to null above.
            SelectedAnaliticSignReportColumnAvailableValues = SelectedAnaliticSignReportColumnAvailableValues;
        }

        /// <summary>
        /// Обработчик команды ChangeAvailableValuesForSelectedNode.
        /// </summary>
        private void ChangeAvailableValuesForSelectedNode()
        {
            // The condition is rebuilt from the values marked used and replaces the old string.
            // Example: with values A, B and C and only A and C used, it becomes "^A^C^"; with none
            // used, it is "^".
            string expr = "^";
            if (SelectedAnaliticSignReportColumn != null)
            {
                foreach (RNamedListOfChoiceReportQueryColumnAvailableValue cur in SelectedAnaliticSignReportColumn.AvailableValues)
                {
                    if (cur.IsUsed)
                    {
                        expr += (cur.Code + "^");
                    }
                }

                m_CurrentNamedListItem.BranchEnterCondition = expr;
                NamedTreeChanged();
            }
        }

        /// <summary>
        /// Обработчик команды AddNewAvailableValue.
        /// </summary>
        private void AddNewAvailableValue()
        {
            if (m_CurrentNamedListItem != null)
            {
                // The new code is appended to the existing string: "^A^" plus X gives "^A^X^".
                // This needs the string to end in '^', which holds for the starting value "^" that
                // AddTreeElement assigns.
                m_CurrentNamedListItem.BranchEnterCondition += (NewElementBranchEnterCondition + "^");
                FindUsedAvailableValues();
                CurrentNodeExpression = CurrentNodeExpression;
                // ShowAddNewAvailableValuePopup opened the panel, so toggling here closes it after
                // the value is added.
                IsAddedAvailableValuePanelOpened = !IsAddedAvailableValuePanelOpened;
            }
        }

        /// <summary>
        /// Обработчик команды DeleteAvailableValue.
        /// </summary>
        private void DeleteAvailableValue()
        {
            if (m_CurrentNamedListItem != null)
            {
                // Only hand-made values can be removed; a value that comes from the report
                // produces an error message instead.
                if (m_CurrentAnaliticSignReportColumnAvailableValue.IsHandmade)
                {
                    // RemoveEmptyEntries drops the edge pieces, and the string is rebuilt from "^"
                    // without the deleted code. Example: deleting X from "^A^X^" gives "^A^".
                    // Every piece equal to the code is dropped.
                    string[] usedAvValues = m_CurrentNamedListItem.BranchEnterCondition.Split(new char[] { '^' }, StringSplitOptions.RemoveEmptyEntries);
                    string res = "^";
                    for (int i = 0; i < usedAvValues.Length; i++)
                    {
                        if (usedAvValues[i] != CurrentAnaliticSignReportColumnAvailableValue.Code)
                        {
                            res += (usedAvValues[i] + "^");
                        }
                    }
                    m_CurrentNamedListItem.BranchEnterCondition = res;
                    FindUsedAvailableValues();
                    CurrentNodeExpression = CurrentNodeExpression;
                }
                else
                {
                    ShowErrors(new RErrorCollection("Нельзя удалить значение, так как оно задано отчётом. ", CurrentAnaliticSignReportColumnAvailableValue.CodeAndName));
                }
            }
        }

        /// <summary>
        /// Обработчик команды UpdateAvailableValue.
        /// </summary>
        private void UpdateAvailableValue()
        {
            if (m_CurrentNamedListItem != null)
            {
                if (m_CurrentAnaliticSignReportColumnAvailableValue.IsHandmade)
                {
                    // The string is rebuilt the same way as in DeleteAvailableValue, but each
                    // piece equal to the current code is replaced by the edited text. Example:
                    // updating X to Y in "^A^X^" gives "^A^Y^".
                    string[] usedAvValues = m_CurrentNamedListItem.BranchEnterCondition.Split(new char[] { '^' }, StringSplitOptions.RemoveEmptyEntries);
                    string res = "^";
                    for (int i = 0; i < usedAvValues.Length; i++)
                    {
                        if (usedAvValues[i] != CurrentAnaliticSignReportColumnAvailableValue.Code)
                        {
                            res += (usedAvValues[i] + "^");
                        }

                        else
                        {
                            res += (NewElementBranchEnterCondition + "^");
                        }
                    }
                    m_CurrentNamedListItem.BranchEnterCondition = res;
                    FindUsedAvailableValues();
                    CurrentNodeExpression = CurrentNodeExpression;
                }
                else
                {
                    ShowErrors(new RErrorCollection("Нельзя изменить значение, так как оно задано отчётом. ", CurrentAnaliticSignReportColumnAvailableValue.CodeAndName));
                }
            }
            // The update panel is toggled even when no node is selected or the value is rejected.
            IsUpdatedAvailableValuePanelOpened = !IsUpdatedAvailableValuePanelOpened;
        }

        /// <summary>
        /// Обработчик для проверки команды DeleteAvailableValue.
        /// </summary>
        /// <returns></returns>
        private bool canDeleteAvailableValue()
        {
            // Delete and edit need a current value in the list, and both handlers read it without
            // a further null check.
            return CurrentAnaliticSignReportColumnAvailableValue != null;
        }

        /// <summary>
        /// Обработчик для проверки команды UpdateAvailableValue.
        /// </summary>
        /// <returns></returns>
        private bool canUpdateAvailableValue()
        {
            return CurrentAnaliticSignReportColumnAvailableValue != null;
        }

        /// <summary>
        /// Обработчик для проверки команды AddAvailableValue.
        /// </summary>
        /// <returns></returns>
        private bool canAddAvailableValue()
        {
            // Adding needs a selected sign column that has a name.
            return SelectedAnaliticSignReportColumn != null && SelectedAnaliticSignReportColumn.Name != null;
        }

        /// <summary>
        /// Инициализирует CurrentNamedListOfChoiceReportQueryColumnsWithSelectedAvailableValue.
        /// </summary>
        private void ReInitializeReportQueryColumnsWithSelectedAvailableValue()
        {
            // For each column of the analytical-sign report, the column object already attached to
            // a tree node with the same name is used when one exists; otherwise the report's own
            // column is used. One row is added per report column, in report order.
            CurrentNamedListOfChoiceReportQueryColumnsWithSelectedAvailableValue.Clear();
            foreach (RNamedListOfChoiceReportQueryColumn column in CurrentActionedList.Menu.ReportWithAnaliticalSignsSetCollection)
            {
                RNamedListOfChoiceReportQueryColumn col = FoundReportQueryColumnInNamedListOfChoice(column.Name, CurrentActionedList.ObservableMenu);
                RNamedListOfChoiceReportQueryColumnWithSelectedAvailableValue reportQueryColumn = null;
                if (col != null)
                {
                    reportQueryColumn = new RNamedListOfChoiceReportQueryColumnWithSelectedAvailableValue(col);
                }
                else
                {
                    reportQueryColumn = new RNamedListOfChoiceReportQueryColumnWithSelectedAvailableValue(column);
                }
                CurrentNamedListOfChoiceReportQueryColumnsWithSelectedAvailableValue.Add(reportQueryColumn);
            }
        }

        /// <summary>
        /// Метод для поиска аналитического признака с определённым именем в коллекции. 
        /// </summary>
        /// <param name="rnlocrqcName"> Имя столбца для отчёта </param>
        /// <param name="coll"> Коллекция, в которой мы ищем </param>
        /// <returns></returns>
        private RNamedListOfChoiceReportQueryColumn FoundReportQueryColumnInNamedListOfChoice(string rnlocrqcName, ObservableCollection<IViewModelMenuItem> coll)
        {
            RNamedListOfChoiceReportQueryColumn retValue = null;
            // The search is depth-first and checks each node before its children, so the first
            // match in tree order wins. The foreach cast requires every item in the collection to
            // be an RNamedListActionedMenuItem.
            foreach (RNamedListActionedMenuItem curMenuElement in coll)
            {
                if (curMenuElement.ShortNameOfAnaliticalSign != null && curMenuElement.ShortNameOfAnaliticalSign != string.Empty && curMenuElement.AnaliticSignReportQueryColumn.Name == rnlocrqcName)
                {
                    retValue = curMenuElement.AnaliticSignReportQueryColumn;
                    break;
                }
                retValue = FoundReportQueryColumnInNamedListOfChoice(rnlocrqcName, curMenuElement.ChildrenItems);
                if (retValue != null)
                {
                    break;
                }
            }
            return retValue;
        }

        /// <summary>
        /// Обработчик команды для TestNamedListOfChoice. 
        /// </summary>
        private void TestNamedList()
        {
            // Results are cleared first. Each row adds its column short name to the tags and a
            // value to the values, both ending in '^'. A non-empty typed value wins; otherwise the
            // selected value's code is used, unless hand mode is on. Example: row S1 typed 5 and
            // row S2 with selected code B give "S1^S2^" and "5^B^". A row in hand mode with empty
            // text adds nothing.
            TestResults.Clear();
            string arrayTags = string.Empty;
            string arrayValues = string.Empty;
            foreach (RNamedListOfChoiceReportQueryColumnWithSelectedAvailableValue cur in CurrentNamedListOfChoiceReportQueryColumnsWithSelectedAvailableValue)
            {
                if (cur.SelectedAvailableValueByHand != null && cur.SelectedAvailableValueByHand != string.Empty)
                {
                    arrayTags += (cur.Column.ShortName + "^");
                    arrayValues += (cur.SelectedAvailableValueByHand + "^");
                }

                else
                {
                    if (!cur.IsSelectedAvailableValueByHand)
                    {
                        if (cur.SelectedAvailableValue != null)
                        {
                            arrayTags += (cur.Column.ShortName + "^");
                            arrayValues += (cur.SelectedAvailableValue.Code + "^");
                        }
                    }
                }
            }
            // Testing needs a stored list, so when the menu ID is not positive no query runs and
            // TestResults stays empty.
            if (CurrentActionedList.Menu.ID > 0)
            {
                RTestNamedListOfChoiceAdapter testAdapters;
                testAdapters = new RTestNamedListOfChoiceAdapter(CurrentActionedList.Menu.ID, arrayTags, arrayValues);
                testAdapters.Execute();
                // A positive node id from the test query becomes results through AddTestResult;
                // otherwise a single <Не определено> placeholder with code "-1" is shown.
                if (testAdapters.IdNodeOdNamedListOfChoice > 0)
                {
                    AddTestResult(testAdapters.IdNodeOdNamedListOfChoice);
                }
                else
                {
                    RNamedListOfChoiceResultAvailableValue res = new RNamedListOfChoiceResultAvailableValue { New = true };
                    res.Code = "-1";
                    res.Name = "<Не определено>";
                    TestResults.Add(res);
                }
            }
        }

        /// <summary>
        /// Добавляет результат в тестовый именованный список дерева.
        /// </summary>
        /// <param name="id">Id тестового результата</param>
        private void AddTestResult(decimal id)
        {
            // The node is loaded from id + 1 and the menu ID. For types with one result per node,
            // the node's current result is shown only when its number is among the checked codes.
            // For multi-result types, all the node's results are shown whenever the number is not
            // -1.
            RNamedListOfChoiceItem resitem = new RNamedListOfChoiceItem(id + 1, CurrentActionedList.Menu.ID);
            resitem.Load();
            if (!resitem.NamedListOfChoice.TypicalNamedListOfChoice.IsMoreThenOneValueOnBranchTree)
            {
                if (resitem.EnabledResultNumber != -1 && CurrentActionedListSetOfCheckedResultsCollection.FirstOrDefault(it => it.Code == resitem.EnabledResultNumber.ToString()) != null)
                {
                    TestResults.Add(resitem.CurrentResultColumn);
                    return;
                }
            }
            else if (resitem.EnabledResultNumber != -1)
            {
                foreach (RNamedListOfChoiceResultAvailableValue curRes in resitem.ResultsCollection)
                {
                    TestResults.Add(curRes);
                }
                return;
            }

            // Every other case ends here. A number that is not -1 but is not among the checked
            // codes, for example 7, becomes a placeholder with code "7" and a not-in-list name; -1
            // becomes <Не определено>.
            RNamedListOfChoiceResultAvailableValue res = new RNamedListOfChoiceResultAvailableValue { New = true };
            if (resitem.EnabledResultNumber != -1)
            {
                res.Code = resitem.EnabledResultNumber.ToString();
                res.Name = "<Результат не присутствует в списке допустимых результатов>";
            }
            else
            {
                res.Code = "-1";
                res.Name = "<Не определено>";
            }
            TestResults.Add(res);
        }

        /// <summary>
        /// Обработчик команды EnableWriteByHandAvailableValueForTest.
        /// </summary>
        private void EnableWriteByHandAvailableValueForTest()
        {
            // The row selected in the test grid switches to a typed value. The row setter switches
            // it back when the user leaves the row with the text still empty.
            CurrentNamedListOfChoiceReportQueryColumnWithSelectedAvailableValue.IsSelectedAvailableValueByHand = true;

        }

        /// <summary>
        /// Обработчик команды MoveElementLeft.
        /// </summary>
        private void moveElementLeft(object curItem)
        {
            // Moving left is allowed only when the current node has a grandparent, so a direct
            // child of the root stays in place. The check reads CurrentNamedListItem, but the move
            // acts on the item passed in from the view.
            if (CurrentNamedListItem.Parent != null)
            {
                if (CurrentNamedListItem.Parent.Parent != null)
                {
                    CurrentActionedList.MoveElementLeft(curItem);
                    NamedTreeChanged();
                }
            }
        }

        /// <summary>
        /// Обработчик команды MoveElementRight.
        /// </summary>
        private void moveElementRight(object curItem)
        {
            // Moving right, down and up is handled entirely by CurrentActionedList, which receives
            // the item the view passes rather than CurrentNamedListItem.
            CurrentActionedList.MoveElementRight(curItem);
            NamedTreeChanged();
        }

        /// <summary>
        /// Обработчик команды MoveElementDown.
        /// </summary>
        private void moveElementDown(object curItem)
        {
            CurrentActionedList.MoveElementDown(curItem);
            NamedTreeChanged();
        }

        /// <summary>
        /// Обработчик команды MoveElementUp.
        /// </summary>
        private void moveElementUp(object curItem)
        {
            CurrentActionedList.MoveElementUp(curItem);
            NamedTreeChanged();
        }

        /// <summary>
        /// Обработчик команды AddTreeElement.
        /// </summary>
        private void AddTreeElement(object curItem)
        {
            // The new node is added under CurrentNamedListItem, or as the root when nothing is
            // selected. It gets its New flag set, parent value 0, a folder icon and the condition
            // "^", which later appends build on.
            RBaseVisualViewModelTreeItem curNewItem = CurrentActionedList.AddNewElement(CurrentNamedListItem);
            (curNewItem as RBaseVisualViewModelTreeItemWithObject).Item.New = true;
            ((curNewItem as RNamedListActionedMenuItem).Item as RNamedListOfChoiceItem).IdParentNamedListOfChoiceItemPlusOne = 0;
            curNewItem.Icon = RResourceDictionary.ImagesDictionary["Folder"];
            (curNewItem as RNamedListActionedMenuItem).BranchEnterCondition = "^";
            // For the first node of a new menu, the list is assigned to itself so the bound tree
            // is notified.
            if (CurrentActionedList.Menu.New && CurrentActionedList.Menu.Items.Count == 1)
            {
                CurrentActionedList = CurrentActionedList;
            }
            // Selecting the new node runs the CurrentNamedListItem setter, which links it to the
            // menu and resets the edit flags.
            CurrentNamedListItem = curNewItem as RNamedListActionedMenuItem;
        }

        /// <summary>
        /// Обработчик команды DeleteTreeElement. 
        /// </summary>
        private void DeleteTreeElement(object curItem)
        {
            // The root has no parent and cannot be deleted. Any other node is recorded with its
            // former parent for saveMenu, and Dictionary.Add throws if the same node is recorded
            // twice.
            if (CurrentNamedListItem.Parent != null)
            {
                m_DeletedNamedListOfChoiceItems.Add(this.CurrentNamedListItem.Item as RNamedListOfChoiceItem, (this.CurrentNamedListItem.Parent as RNamedListActionedMenuItem).Item as RNamedListOfChoiceItem);
                // The selection moves to whatever node DeleteElement returns.
                CurrentNamedListItem = CurrentActionedList.DeleteElement(CurrentNamedListItem) as RNamedListActionedMenuItem;
            }
        }

        /// <summary>
        /// Walks every item depth-first and reads each item's ResultsCollection. saveMenu runs this
        /// before saving a copy of a list whose type allows several results per node.
        /// </summary>
        private void LoadAllResultsForAllBranchesInMultipleResultsTree(RNamedListOfChoiceItemsStructure items)
        {
            foreach (RNamedListOfChoiceItem childItem in items)
            {
                RNamedListOfChoiceResultAvailableValuesCollection results = childItem.ResultsCollection;
                LoadAllResultsForAllBranchesInMultipleResultsTree(childItem.Items);
            }
        }

        /// <summary>
        /// Depth-first search that stops at the first item needing a save, in any subtree. Finding
        /// one also sets IsTestAvailable to false, so a changed tree disables testing until the
        /// next save.
        /// </summary>
        private bool IsItemCollectionChanged(RNamedListOfChoiceItemsStructure col)
        {
            bool isChanged = false;
            foreach (RNamedListOfChoiceItem curItem in col)
            {
                if (curItem.NeedToSave || IsItemCollectionChanged(curItem.Items))
                {
                    isChanged = true;
                    IsTestAvailable = false;
                    break;
                }
            }
            return isChanged;
        }

        /// <summary>
        /// Walks the whole tree and checks every Expression node. Failures are collected in
        /// exceptions and the walk continues, so all bad conditions are reported together, and the
        /// result is false when any check failed.
        /// </summary>
        private bool checkNamedListOfChoiseNodesWithExpressionsOnCorrect(RErrorCollection exceptions, RNamedListOfChoiceItemsStructure elementsCollection)
        {
            bool isChanged = true;
            foreach (RNamedListOfChoiceItem curItem in elementsCollection)
            {
                if (curItem.TypeOfBranchEnterCondition == RTypesBranchEnterCondition.Expression)
                {
                    try
                    {
                        // Each # is replaced by (NULL) before the expression is checked. Any
                        // RGeneralException is wrapped with the node's condition text and
                        // collected; other exception types are not caught here.
                        RCheckAnalyticalSignExpressionAdapter check = new RCheckAnalyticalSignExpressionAdapter(curItem.BranchEnterCondition.Replace("#", "(NULL)"));
                        check.Execute();
                    }
                    catch (RGeneralException exs)
                    {
                        exceptions.Add(new RGeneralException("Ошибка в условии узла: " + curItem.BranchEnterCondition, exs));
                        isChanged = false;
                    }
                }
                if (curItem.Items != null && curItem.Items.Count > 0)
                {
                    // The &= keeps a failure found in a subtree, even when every node at this
                    // level passed.
                    isChanged &= checkNamedListOfChoiseNodesWithExpressionsOnCorrect(exceptions, curItem.Items);
                }
            }
            return isChanged;
        }

        /// <summary>
        /// Checks both directions by Code: a snapshot code missing from the current set, then a
        /// current code missing from the snapshot. Example: snapshot 1 and 2 against current 1 and
        /// 3 reports a change at code 2, while equal code sets report none. A change also sets
        /// IsTestAvailable to false.
        /// </summary>
        private bool IsAvailableResultsCollectionChanged()
        {
            bool isChanged = false;
            foreach (RNamedListOfChoiceResultAvailableValue res in m_EthalonResultsCollection)
            {
                RNamedListOfChoiceResultAvailableValue exist = CurrentActionedListSetOfCheckedResultsCollection.FirstOrDefault(cur => cur.Code == res.Code);
                if (exist == null)
                {
                    isChanged = true;
                    IsTestAvailable = false;
                    break;
                }
            }

            if (!isChanged)
            {
                foreach (RNamedListOfChoiceResultAvailableValue res in CurrentActionedListSetOfCheckedResultsCollection)
                {
                    RNamedListOfChoiceResultAvailableValue exist = m_EthalonResultsCollection.FirstOrDefault(cur => cur.Code == res.Code);
                    if (exist == null)
                    {
                        isChanged = true;
                        IsTestAvailable = false;
                        break;
                    }
                }
            }

            return isChanged; ;
        }

        /// <summary>
        /// Обработчик для проверки команды SaveMenu.
        /// </summary>
        /// <returns>Изменены ли данные</returns>
        private bool canSaveMenu()
        {
            // The || short-circuits: once the tree reports a change, the menu flag and the result
            // comparison are not evaluated. Any of the three makes saving possible.
            return IsItemCollectionChanged(CurrentActionedList.Menu.Items) || this.CurrentActionedList.Menu.NeedToSave || IsAvailableResultsCollectionChanged(); ;
        }

        /// <summary>
        /// Обработчик команды SaveMenu.
        /// </summary>
        private void saveMenu()
        {
            MessageBoxResult result;
            // Nothing happens unless the user confirms. Each failed check below throws an
            // RGeneralException that the outer catch shows as errors.
            result = MessageBox.Show("Вы действительно хотите сохранить именованный список?", "Сохранение", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                // Form errors from validation stop the save before anything is written.
                OnValidate();
                IErrorCollection validErrors = GetTemporaryErrors;
                if (validErrors.Count > 0)
                {
                    ShowErrors(GetTemporaryErrors);
                    return;
                }
                try
                {
                    // An empty tree, an invalid expression or an empty name each stop the save
                    // before the first transaction.
                    if (CurrentActionedList.ObservableMenu == null || CurrentActionedList.ObservableMenu.Count == 0)
                    {
                        throw new RGeneralException("В дереве именованного списка нет ни одного элемента.");
                    }

                    RErrorCollection checkCorrectExceptions = new RErrorCollection();
                    if (!checkNamedListOfChoiseNodesWithExpressionsOnCorrect(checkCorrectExceptions, this.CurrentActionedList.Menu.Items))
                    {
                        throw new RGeneralException("В дереве присутствуют некорректные условия.", checkCorrectExceptions);
                    }

                    if (CurrentActionedList.Menu.Name == string.Empty || CurrentActionedList.Menu.Name == null)
                    {
                        throw new RGeneralException("Для именованного списка не задано название.");
                    }

                    try
                    {
                        // First transaction: recorded deleted nodes whose ID is -1 are saved.
                        // Nodes are removed from their former parents only after the commit, so a
                        // rollback leaves the tree as it was.
                        this.m_provider.BeginTransaction(null);
                        foreach (KeyValuePair<RNamedListOfChoiceItem, RNamedListOfChoiceItem> pairedItem in m_DeletedNamedListOfChoiceItems)
                        {
                            // Only keys with ID -1 are saved in this step, but entries with any ID
                            // are removed from their parents below.
                            if (pairedItem.Key.ID == -1)
                            {
                                pairedItem.Key.Save(m_provider);
                            }
                        }

                        m_provider.Commit();

                        foreach (KeyValuePair<RNamedListOfChoiceItem, RNamedListOfChoiceItem> pairedItem in m_DeletedNamedListOfChoiceItems)
                        {
                            pairedItem.Value.Items.Remove(pairedItem.Key);
                        }
                    }
                    catch (Exception ex)
                    {
                        // On failure the transaction is rolled back and the error is wrapped, so
                        // the outer catch shows it and the later steps are skipped.
                        m_provider.Rollback();
                        throw new RGeneralException("Ошибка сохранения удалённых документов.", ex);
                    }

                    // A copy is saved as a new menu and leaves copy mode; a new list is saved with
                    // New set; an existing list is saved in place. The first two branches also
                    // take a new snapshot of the checked results.
                    if (IsSaveAsCopyMode)
                    {
                        CurrentActionedList.Menu.New = true;
                        if (this.CurrentActionedList.Menu.TypicalNamedListOfChoice.IsMoreThenOneValueOnBranchTree)
                        {
                            // For multi-result types, every node's results are read before the
                            // copy is saved.
                            LoadAllResultsForAllBranchesInMultipleResultsTree(this.CurrentActionedList.Menu.Items);
                        }
                        CurrentActionedList.SaveMenuAsCopy();
                        IsSaveAsCopyMode = false;
                        m_EthalonResultsCollection = CopyCheckedResults();
                    }
                        
                    else if (IsNewMode)
                    {
                        CurrentActionedList.Menu.New = true;
                        CurrentActionedList.SaveMenu();
                        m_EthalonResultsCollection = CopyCheckedResults();
                    }
                    else
                    {
                        CurrentActionedList.SaveMenu();
                    }

                    // Second transaction: each checked result is saved with the menu ID and New
                    // set. Each snapshot entry not in the checked set is then saved with Deleted
                    // set. In the copy and new branches the snapshot was just taken from the
                    // checked set, so the delete loop finds nothing there.
                    try
                    {
                        m_provider.BeginTransaction(null);
                        foreach (RNamedListOfChoiceResultAvailableValue curValue in CurrentActionedList.Menu.SetOfCheckedResultsCollection)
                        {
                            curValue.IdNamedListOfChoice = CurrentActionedList.Menu.ID;
                            curValue.New = true;
                            curValue.Save(this.m_provider);
                        }

                        // Except uses the results' default equality to compare the snapshot with
                        // the current set.
                        foreach (RNamedListOfChoiceResultAvailableValue curValue in m_EthalonResultsCollection.Except(CurrentActionedList.Menu.SetOfCheckedResultsCollection))
                        {
                            curValue.IdNamedListOfChoice = CurrentActionedList.Menu.ID;
                            curValue.Deleted = true;
                            curValue.Save(this.m_provider);
                        }

                        m_provider.Commit();
                        // After the commit, the snapshot matches the stored set, so canSaveMenu
                        // stops reporting a result change until the user toggles one again.
                        m_EthalonResultsCollection = CopyCheckedResults();
                        IsTestAvailable = true;
                    }
                    catch (Exception ex)
                    {
                        m_provider.Rollback();
                        throw new RGeneralException("Ошибка сохранения списка допустимых результатов.", ex);
                    }

                    IsTestAvailable = true;
                }
                catch (RGeneralException exs)
                {
                    // All failures raised as RGeneralException, including the wrapped transaction
                    // errors, are shown and leave the form open.
                    ShowErrors(exs.ErrorCollection);
                }
            }

        }

        /// <summary>
        /// Обработчик команды DeleteMenu.
        /// </summary>
        private void deleteMenu()
        {
            try
            {
                // The form closes only after a successful delete; on error the message is shown
                // and the form stays open.
                CurrentActionedList.DeleteMenu();
                CloseCommand.Execute(null);
            }
            catch (RGeneralException exs)
            {
                this.ShowErrors(exs.ErrorCollection);
            }
        }

        private void exit()
        {
            // IsTestAvailable is false after canSaveMenu has seen an unsaved change, so the prompt
            // then warns about leaving without saving.
            string mes = IsTestAvailable ? "Вы действительно хотите выйти?" : "Вы действительно хотите выйти без сохранения?";
            MessageBoxResult result = MessageBox.Show(mes, "Выход", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                CloseCommand.Execute(null);
            }
            else
            { return; }
        }

        /// <summary>
        /// Обработчик команды ShowHiddenPart.
        /// </summary>
        private void ShowHiddenPart()
        {
            // Each call flips the panel state, so two calls bring the layout back to where it
            // started.
            MenuElementRedactFormVisIndex = (MenuElementRedactFormVisIndex == -1) ? 1 : -1;

            double shiftMargin = 328; //Высота, на которую раздвигается форма

            if (MenuElementRedactFormVisIndex == 1)
            {
                // Opening adds 328 to each Top. Example: MainTreeMargin's Top goes from 135 to
                // 463, and closing subtracts the same 328.
                m_MainTreeMargin.Top += shiftMargin;
                m_ButtonUpMargin.Top += shiftMargin;
                m_LabelMainTreeMargin.Top += shiftMargin;
                m_MoveUpButtonMargin.Top += shiftMargin;
                m_MoveDownButtonMargin.Top += shiftMargin;
                m_MoveLeftButtonMargin.Top += shiftMargin;
                m_MoveRightButtonMargin.Top += shiftMargin;
                m_AddButtonMargin.Top += shiftMargin;
                m_DeleteButtonMargin.Top += shiftMargin;
            }

            else if (MenuElementRedactFormVisIndex == -1)
            {
                m_MainTreeMargin.Top -= shiftMargin;
                m_ButtonUpMargin.Top -= shiftMargin;
                m_LabelMainTreeMargin.Top -= shiftMargin;
                m_MoveUpButtonMargin.Top -= shiftMargin;
                m_MoveDownButtonMargin.Top -= shiftMargin;
                m_MoveLeftButtonMargin.Top -= shiftMargin;
                m_MoveRightButtonMargin.Top -= shiftMargin;
                m_AddButtonMargin.Top -= shiftMargin;
                m_DeleteButtonMargin.Top -= shiftMargin;
            }

            // Assigning each margin to itself raises the notification that the direct field edits
            // above did not.
            this.MainTreeMargin = this.MainTreeMargin;
            this.ButtonUpMargin = this.ButtonUpMargin;
            this.LabelMainTreeMargin = this.LabelMainTreeMargin;
            this.MoveUpButtonMargin = this.MoveUpButtonMargin;
            this.MoveDownButtonMargin = this.MoveDownButtonMargin;
            this.MoveLeftButtonMargin = this.MoveLeftButtonMargin;
            this.MoveRightButtonMargin = this.MoveRightButtonMargin;
            this.AddButtonMargin = this.AddButtonMargin;
            this.DeleteButtonMargin = this.DeleteButtonMargin;
        }

        /// <summary>
        /// Обработчик команды ShowAddNewAvailableValuePopup.
        /// </summary>
        private void ShowAddNewAvailableValuePopup()
        {
            // The text box is cleared before the add panel is toggled, so AddNewAvailableValue
            // appends only what the user types.
            NewElementBranchEnterCondition = string.Empty;
            IsAddedAvailableValuePanelOpened = !IsAddedAvailableValuePanelOpened;
        }

        private void ShowUpdateAvailableValuePopup()
        {
            // The edit panel is toggled and prefilled with the code of the current value, which
            // UpdateAvailableValue then replaces.
            if (CurrentAnaliticSignReportColumnAvailableValue != null)
            {
                IsUpdatedAvailableValuePanelOpened = !IsUpdatedAvailableValuePanelOpened;
                NewElementBranchEnterCondition = CurrentAnaliticSignReportColumnAvailableValue.Code;
            }
        }

        /// <summary>
        /// Обработчик команды ChangeIsMoreThenOneResultPanelOpenFlag.
        /// </summary>
        private void ChangeIsMoreThenOneResultPanelOpenFlag()
        {
            // Each call flips the panel between open and closed.
            IsMoreThenOneResultPanelOpened = !IsMoreThenOneResultPanelOpened;
        }

        /// <summary>
        /// Метод, проверяющий CurrentTypicalNamedListOfChoice на корректность. 
        /// </summary>
        private void checkTypicalListNamedOfChoice()
        {
            // Errors are keyed by the bound property's name, so AddError and RemoveError set and
            // clear the message shown for that field.
            if (CurrentTypicalNamedListOfChoice == null || CurrentTypicalNamedListOfChoice.ID == 0)
            {
                AddError("CurrentTypicalNamedListOfChoice", "Не выбран тип именованного списка");
            }
            else
            {
                RemoveError("CurrentTypicalNamedListOfChoice");
            }
        }

        private void checkAnaliticalSignReport()
        {
            // An empty or null report name adds the error; any other value removes it.
            if (CurrentAnaliticalSignsReportShortName == null || CurrentAnaliticalSignsReportShortName == string.Empty)
            {
                AddError("CurrentAnaliticalSignsReportShortName", "Не выбран отчёт для начитки аналитических признаков");
            }
            else
            {
                RemoveError("CurrentAnaliticalSignsReportShortName");
            }
        }

        private void checkCurrentActionedListMenuName()
        {
            // The same rule as the name check in saveMenu, applied on every edit.
            if (CurrentActionedList.Menu.Name == null || CurrentActionedList.Menu.Name == string.Empty)
            {
                AddError("CurrentActionedListMenuName", "Для именованного списка не задано название.");
            }
            else
            {
                RemoveError("CurrentActionedListMenuName");
            }
        }

        private void NamedTreeChanged()
        {
        }

        private RNamedListOfChoiceResultAvailableValuesCollection CopyCheckedResults()
        {
            // The new collection has the same membership as the checked set at call time. Later
            // adds and removes on the checked set do not change it, which lets saveMenu find
            // removed results by difference.
            RNamedListOfChoiceResultAvailableValuesCollection copy = new RNamedListOfChoiceResultAvailableValuesCollection();
            foreach (RNamedListOfChoiceResultAvailableValue curValue in CurrentActionedListSetOfCheckedResultsCollection)
            {
                copy.Add(curValue);
            }
            return copy;
        }
        #endregion
    }
}
