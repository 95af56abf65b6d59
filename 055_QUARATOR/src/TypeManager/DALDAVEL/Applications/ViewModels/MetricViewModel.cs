/*
 * Edits a single metric record and its list of analytical signs, then saves or deletes it in one
 * transaction on a save provider. The constructor reads the mode flags from the metric activity
 * before anything touches CurrentItem, because the lazy CurrentItem getter depends on IsNewMode
 * and the stored ids. Analytical signs move between two lists: AvailableAnaliticSigns, the
 * candidates for the metric type, and CurrentItemFunctionAnaliticalSigns, the signs shown as
 * attached. The choice tree is picked through a child operation whose callback updates the item.
 * The tree and query flags mostly keep those two sources apart. A successful save or delete writes
 * the metric id back to the activity and closes through the base OK command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Activity.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.PresentationCore.ViewModels;
using QUARATOR.TypeManager.Common;
using System.Windows.Input;
using QUARATOR.Core;
using QUARATOR.TypeManager.DALDAVEL.Applications.Activities;
using QUARATOR.Data.Core;
using QUARATOR.ReportGeneration;
using QUARATOR.TypeManager.Report;
using QUARATOR.Business.Core;
using QUARATOR.Collection;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Windows;
using System.ComponentModel;
using QUARATOR.Expression;
using System.Windows.Xps.Packaging;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.TypeManager;
using QUARATOR.Financial;
using QUARATOR.Categorization;
using QUARATOR.ViewModel.Core;
using QUARATOR.Financial.TypicalAnaliticalFeatures;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// The hosting activity must implement IMetricActivity, which the constructor casts to. Saving
    /// and deleting also cast it to MetricActivity to publish the resulting id.
    /// </summary>
    public class MetricViewModel : ContextMenuViewModel
    {
        #region Constructors
        public MetricViewModel(IActivity activity)
            : base(activity)
        {
            #region инициализируем признаки типовой операции.
            m_provider = REnvironment.Current.SaveProviderPool.GetProvider();

            IMetricActivity mActivity = ((IMetricActivity)base.Activity);
            // An absent or null IdMetric falls back to -1, so the factory is asked for id -1.
            Decimal key = (mActivity.IdMetric != null && mActivity.IdMetric.Value != null) ? mActivity.IdMetric.Value.Value : -1;
            m_itemId = key;
            Decimal keyMetricType = (mActivity.MetricTypeId != null && mActivity.MetricTypeId.Value != null) ? mActivity.MetricTypeId.Value.Value : -1;
            m_itemTypeId = keyMetricType;

            // Each optional mode value is treated as a flag: any value above zero means on, and
            // absent means -1, which is off.
            Decimal predicateForDelete = (mActivity.DeleteMode != null && mActivity.DeleteMode.Value.HasValue) ? mActivity.DeleteMode.Value.Value : -1;
            Decimal predicateForNew = (mActivity.NewMode != null && mActivity.NewMode.Value != null) ? mActivity.NewMode.Value.Value : -1;
            Decimal predicateIsSaveAsCopyMode = (mActivity.SaveAsCopyMode != null && mActivity.SaveAsCopyMode.Value.HasValue) ? mActivity.SaveAsCopyMode.Value.Value : -1;
            IsReadOnly = mActivity.IsReadOnlyMode != null && mActivity.IsReadOnlyMode.Value.HasValue ? mActivity.IsReadOnlyMode.Value.Value : false;
            IsSaveAsCopyMode = predicateIsSaveAsCopyMode > 0 ? true : false;
            // Each mode setter overwrites EditMode only when its flag is true, so the last true
            // flag wins. If DeleteMode and NewMode are both set, EditMode ends as New. Either one
            // replaces the Browse mode set by IsReadOnly above.
            DeleteMode = predicateForDelete > 0 ? true : false;
            IsNewMode = predicateForNew > 0 ? true : false;
            #endregion

            // && binds tighter than ||. The tree is enabled for any unsaved item (ID <= 0), or for
            // a saved item that already has a tree with a positive ID. For example, ID 12 with a
            // tree ID of 0 gives false.
            IsTreeEnabled = CurrentItem.ID > 0 && CurrentItem.ChoiceTree.ID > 0 || CurrentItem.ID <= 0 ? true : false;
            // For a saved item, the query is enabled only when CheckQuery differs from
            // String.Empty; an unsaved item always qualifies.
            IsQueryEnabled = CurrentItem.ID > 0 && CurrentItem.CheckQuery != String.Empty || CurrentItem.ID <= 0 ? true : false;
            // A saved item with neither a tree nor a query would otherwise lock both editors, so
            // both are reopened.
            if (!IsTreeEnabled && !IsQueryEnabled)
            {
                IsTreeEnabled = true;
                IsQueryEnabled = true;
            }

            // The title comes from the typical operation name when a script state exists, with a
            // fixed caption otherwise.
            Title = (this.ScriptState!=null) ? this.ScriptState.BankOperation.TypicalOperation.Name : "Метрика.";
            if (!IsNewMode && !IsSaveAsCopyMode)
            {
                Title += " - \"" + CurrentItem.Name + "\"";
                // Only the text before the first '.' of the id is shown, so "42.00" is displayed
                // as "42".
                Title += " (" + m_itemId.ToString().Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries)[0] + ")";
            }

            ErrorCollection.Clear();

            // Both sign lists load lazily here, and signs already attached to the metric are
            // removed from the candidates.
            CleanAvailableAnaliticSignsCollection();
        }
        #endregion

        #region Properties
        private bool _isReadOnly = false;
        /// <summary>
        /// Setting true forces Browse mode; setting false leaves EditMode unchanged. A notification
        /// is raised only when the value actually changes.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return _isReadOnly;
            }
            set
            {
                if (_isReadOnly != value)
                {
                    _isReadOnly = value;
                    base.EditMode = _isReadOnly ? ViewModelEditMode.Browse : base.EditMode;
                    base.RaisePropertyChanged(() => IsReadOnly);
                }

            }
        }
               
        /// <summary>
        /// Taken once from the pool in the constructor. It is shared by saveItem and deleteItem for
        /// begin, commit and rollback.
        /// </summary>
        private IRSaveProvider m_provider = null;

        //признак удаления объекта.
        private bool m_DeleteMode = false;
        /// <summary>
        /// The setter raises a notification on every assignment. Clearing the flag does not restore
        /// the previous EditMode.
        /// </summary>
        public bool DeleteMode
        {
            get { return m_DeleteMode; }
            set { m_DeleteMode = value; EditMode = m_DeleteMode ? ViewModelEditMode.Delete : base.EditMode; RaisePropertyChanged("DeleteMode"); }
        }

        private bool m_IsSaveAsCopyMode = false;
        /// <summary>
        /// When set, saveItem turns the loaded record into a new one with ID -1, so Save writes a
        /// copy.
        /// </summary>
        public bool IsSaveAsCopyMode
        {
            get { return m_IsSaveAsCopyMode; }
            set { m_IsSaveAsCopyMode = value; RaisePropertyChanged("IsSaveAsCopyMode"); }
        }

        private bool m_NewMode = false;
        /// <summary>
        /// Besides EditMode, this flag also decides whether the lazy CurrentItem load marks the
        /// object as new.
        /// </summary>
        public bool IsNewMode
        {
            get { return m_NewMode; }
            set { m_NewMode = value; EditMode = m_NewMode ? ViewModelEditMode.New : base.EditMode; RaisePropertyChanged("NewMode"); }
        }

        private bool m_enableFind = true;
        /// <summary>
        /// Cleared while the tree-choice child operation is running and set again in its
        /// termination callback, whatever the result.
        /// </summary>
        public bool EnableFind
        {
            get { return m_enableFind; }
            set

            {
                m_enableFind = value;
                RaisePropertyChanged(() => EnableFind);
            }
        }

        private bool m_IsQueryEnabled;
        /// <summary>
        /// Changed by the tree-choice callback: it turns false once an existing tree is chosen and
        /// true for an empty one.
        /// </summary>
        public bool IsQueryEnabled
        {
            get { return m_IsQueryEnabled; }
            set { m_IsQueryEnabled = value; RaisePropertyChanged("IsQueryEnabled"); }
        }

        /// <summary>
        /// Recomputed by ProcedureTextChange: it is false while either query text is non-empty.
        /// </summary>
        private bool m_IsTreeEnabled;
        public bool IsTreeEnabled
        {
            get { return m_IsTreeEnabled; }
            set { m_IsTreeEnabled = value; RaisePropertyChanged("IsTreeEnabled"); }
        }

        //идентификатор записи:
        private Decimal m_itemId;


        //объект		
        private RMetric m_CurrentItem = null;
        //текущий объект представления:
        public RMetric CurrentItem
        {
            // Loads on first read through the business object factory using m_itemId. In new mode
            // the object is flagged New and given the type id; the Int64 cast drops any fraction
            // of m_itemTypeId.
            get
            {
                if (this.m_CurrentItem == null)
                {
                    //создание нового объекта требуется в разных случаях:
                    this.m_CurrentItem = RBusinessObjectFactory.Current.GetObject(this.m_itemId, typeof(RMetric)) as RMetric;
                    if (this.IsNewMode)
                    {
                        this.m_CurrentItem.New = true;
                        this.m_CurrentItem.TypeID = (Int64)m_itemTypeId;
                    }

                }
                return this.m_CurrentItem;
            }
            set
            {
                // Raises a notification even when the same instance is assigned again; the tree
                // callback relies on this to refresh bindings.
                this.m_CurrentItem = value;
                RaisePropertyChanged("CurrentItem");
            }
        }

        private RStandartMetricProcedure m_CurrentStandartProcedure = null;
        public RStandartMetricProcedure CurrentStandartProcedure
        {
            get
            {
                return this.m_CurrentStandartProcedure;
            }
            set
            {
                this.m_CurrentStandartProcedure = value;
                // Picking a standard procedure copies its Name into CheckQuery. Picking null keeps
                // whatever text is already there.
                CurrentItem.CheckQuery = CurrentStandartProcedure != null ? CurrentStandartProcedure.Name : CurrentItem.CheckQuery;
                RaisePropertyChanged("CurrentStandartProcedure");
            }
        }

        private RStandartMetricProcedure m_CurrentAvailableValuesStandartProcedure = null;
        public RStandartMetricProcedure CurrentAvailableValuesStandartProcedure
        {
            get
            {
                return this.m_CurrentAvailableValuesStandartProcedure;
            }
            set
            {
                this.m_CurrentAvailableValuesStandartProcedure = value;
                // Works the same way as CurrentStandartProcedure, but fills AvailableResultsQuery.
                CurrentItem.AvailableResultsQuery = CurrentAvailableValuesStandartProcedure != null ? CurrentAvailableValuesStandartProcedure.Name : CurrentItem.AvailableResultsQuery;
                RaisePropertyChanged("CurrentAvailableValuesStandartProcedure");
            }
        }

        private RStandartMetricProceduresCollection m_StandartMetricProceduresCollection = null;
        public RStandartMetricProceduresCollection StandartMetricProceduresCollection
        {
            get
            {
                // The procedure list is created and loaded once per view model, on first read.
                if (m_StandartMetricProceduresCollection == null)
                {
                    m_StandartMetricProceduresCollection = new RStandartMetricProceduresCollection();
                    m_StandartMetricProceduresCollection.Load();
                }
                return m_StandartMetricProceduresCollection;
            }
            set
            {
                m_StandartMetricProceduresCollection = value;
                RaisePropertyChanged("RStandartMetricProceduresCollection");
            }
        }

        private RStandartResultsMetricListProceduresCollection m_AvailableValuesProceduresCollection = null;
        public RStandartResultsMetricListProceduresCollection AvailableValuesProceduresCollection
        {
            get
            {
                // Loaded once on first read, like the standard procedure list.
                if (m_AvailableValuesProceduresCollection == null)
                {
                    m_AvailableValuesProceduresCollection = new RStandartResultsMetricListProceduresCollection();
                    m_AvailableValuesProceduresCollection.Load();
                }
                return m_AvailableValuesProceduresCollection;
            }
            set
            {
                m_AvailableValuesProceduresCollection = value;
                RaisePropertyChanged("AvailableValuesProceduresCollection");
            }
        }

        //идентификатор записи:
        private Decimal m_itemTypeId;

        private RMetricTypeAvailableAnaliticSignsForFunctionCollection m_AvailableAnaliticSigns = null;
        public RMetricTypeAvailableAnaliticSignsForFunctionCollection AvailableAnaliticSigns
        {
            get
            {
                if (m_AvailableAnaliticSigns == null)
                {
                    // The activity's type id is used when it is positive, otherwise the loaded
                    // item's TypeID. For example, an activity without MetricTypeId (-1) and an
                    // item with TypeID 5 loads candidates for type 5.
                    Decimal keymetrictype = m_itemTypeId > 0 ? m_itemTypeId : CurrentItem.TypeID;
                    m_AvailableAnaliticSigns = new RMetricTypeAvailableAnaliticSignsForFunctionCollection(keymetrictype);
                    m_AvailableAnaliticSigns.Load();
                }
                return m_AvailableAnaliticSigns;
            }
            set
            {
                m_AvailableAnaliticSigns = value;
                RaisePropertyChanged(() => AvailableAnaliticSigns);
            }
        }

        private RFunctionAnaliticalSign m_CurrentAnaliticalSign;
        public RFunctionAnaliticalSign CurrentAnaliticalSign
        {
            get
            {
                return m_CurrentAnaliticalSign;
            }
            set
            {
                // IsByHandAnaliticalSignUpdateAvailable depends on this selection, so its
                // notification is raised as well.
                m_CurrentAnaliticalSign = value;
                RaisePropertyChanged(() => CurrentAnaliticalSign);
                RaisePropertyChanged(() => IsByHandAnaliticalSignUpdateAvailable);
            }
        }

        private RMetricFunctionAnaliticalSign m_CurrentFunctionAnaliticalSign;
        public RMetricFunctionAnaliticalSign CurrentFunctionAnaliticalSign
        {
            get
            {
                return m_CurrentFunctionAnaliticalSign;
            }
            set
            {
                m_CurrentFunctionAnaliticalSign = value;
                // The sign's fields are copied into the edit properties. Because the backing field
                // is already set, each of those setters writes the same value back into the sign.
                // NewASDataType is reset to 0 and then overwritten by the CurrentSetOfValue setter
                // with the set's ID, or null. Assigning null leaves the edit fields as they were.
                if (m_CurrentFunctionAnaliticalSign != null)
                {
                    NewASName = m_CurrentFunctionAnaliticalSign.Description;
                    NewASCode = m_CurrentFunctionAnaliticalSign.Name;
                    NewASDataType = 0;
                    CurrentSetOfValue = m_CurrentFunctionAnaliticalSign.DataTypeAvailableValues;
                }
                RaisePropertyChanged(() => CurrentFunctionAnaliticalSign);
                RaisePropertyChanged(() => IsByHandAnaliticalSignUpdateAvailable);
            }
        }
        public Boolean IsByHandAnaliticalSignUpdateAvailable
        {
            get
            {
                // True only for a new attached sign while no candidate is selected. This is the
                // state AddAnaliticalSign creates for a manually entered sign.
                return CurrentFunctionAnaliticalSign != null && CurrentFunctionAnaliticalSign.New == true && CurrentAnaliticalSign == null;
            }
        }

        private SetsOfValuesCollection m_AnaliticSignEnumSets;
        public SetsOfValuesCollection AnaliticSignEnumsSets
        {
            get
            {
                if (m_AnaliticSignEnumSets == null)
                {
                    m_AnaliticSignEnumSets = new SetsOfValuesCollection();
                    m_AnaliticSignEnumSets.Load();
                    // After loading, a new placeholder set is inserted at index 0 so the user can
                    // pick no set of values.
                    m_AnaliticSignEnumSets.Insert(0, new SetOfValues() { New = true, Name = "<Пусто>" });
                }
                return m_AnaliticSignEnumSets;
            }
            set
            {
                m_AnaliticSignEnumSets = value;
                RaisePropertyChanged(() => AnaliticSignEnumsSets);
            }
        }

        private SetOfValues m_CurrentSetOfValue;
        public SetOfValues CurrentSetOfValue
        {
            get
            {
                return m_CurrentSetOfValue;
            }
            set
            {
                m_CurrentSetOfValue = value;
                // The set's ID becomes the data type; a null set gives null, which the
                // NewASDataType setter stores on the sign as 0.
                NewASDataType = m_CurrentSetOfValue != null ? m_CurrentSetOfValue.ID : (Decimal?)null;
                // The set is attached to the selected sign only when both exist.
                if (CurrentFunctionAnaliticalSign != null && value != null)
                {
                    CurrentFunctionAnaliticalSign.DataTypeAvailableValues = value;
                    CurrentFunctionAnaliticalSign.DataTypeAvailableValues.Name = CurrentFunctionAnaliticalSign.DataTypeAvailableValues.Name;
                }
                RaisePropertyChanged(() => CurrentSetOfValue);
            }
        }

        #endregion

        #region Commands
        /// <summary>
        /// Each read of a command property builds a new RDelegateCommand around the matching
        /// handler.
        /// </summary>
        public ICommand СloseFormCommand
        {
            get
            {
                return new RDelegateCommand
                (
                    delegate()
                    {
                        this.OnCloseCommand();
                    }
                );
            }
        }

        /// <summary>
        /// The command parameter is passed through, but deleteItem always deletes CurrentItem.
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return new RDelegateCommand
                (
                    delegate(object curItem)
                    {
                        this.deleteItem(curItem);
                    }
                );
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                return new RDelegateCommand
                (
                    delegate()
                    {
                        this.OnOkCommand();
                    }
                );
            }
        }

        public ICommand ChooseNamedTreeOfChoiceCommand
        {
            get
            {
                return new RDelegateCommand
                (
                    delegate()
                    {
                        this.ChooseNamedTreeOfChoice();
                    }
                );
            }
        }

        /// <summary>
        /// Runs when the tree-choice child operation ends. A result value of 0 leaves the tree
        /// unchanged. After the user confirms, a positive value loads that tree and disables the
        /// query, and a negative value attaches a new empty tree and re-enables the query. For
        /// example, a result of 17 yields new RNamedListOfChoice(17).
        /// </summary>
        void FindMetricActivity_Terminated(IActivity sender)
        {
            if (sender.Result.Status == ActivityResultStatus.Ok)
            {
                Decimal keyTree = Convert.ToDecimal(((IBankOperationResult)sender.Result.ResultObject).Value);
                if (keyTree != 0)
                {
                    //обработка подтверждения.
                    MessageBoxResult result = MessageBox.Show("Вы действительно хотите заменить дерево выбора?", "Изменение дерева выбора", MessageBoxButton.YesNo);
                    if (result == MessageBoxResult.Yes)
                    {
                        if (keyTree > 0)
                        {
                            CurrentItem.ChoiceTree = new RNamedListOfChoice(keyTree);
                            IsQueryEnabled = false;
                        }
                        else
                        {
                            RNamedListOfChoice tree = new RNamedListOfChoice();
                            tree.New = true;
                            CurrentItem.ChoiceTree = tree;
                            IsQueryEnabled = true;
                        }
                        // Re-assigning CurrentItem on the UI dispatcher raises its change
                        // notification, so bindings to the item refresh after the tree is
                        // replaced.
                        System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
                                                                {
                                                                    CurrentItem = CurrentItem;
                                                                }));
                    }
                }
            }
            // Runs for every result status, cancellation included, so the find button is enabled
            // again.
            EnableFind = true;
        }

        /// <summary>
        /// Builds the argument list for the child operation: a flag requesting object selection,
        /// the current tree id only when one exists, and a value of 1 under the ISEMPTYENABLED key.
        /// Find is disabled only when the operation actually starts. Errors are shown and not
        /// rethrown.
        /// </summary>
        private void ChooseNamedTreeOfChoice()
        {
            if (CurrentItem != null)
            {
                //готовим структуру:
                try
                {
                    RNamedNullableValueListBase arg = new RNamedNullableValueList();
                    RNamedNullableValue argString = new RNamedNullableValue("ВыбиратьОбъект", new BoolWrapper(true));
                    arg.Add(argString);
                    if (CurrentItem.ChoiceTree != null && CurrentItem.ChoiceTree.ID > 0)
                    {
                        RNamedNullableValue treeIdValue = new RNamedNullableValue("Идентификатор", new NumberWrapper(CurrentItem.ChoiceTree.ID));
                        arg.Add(treeIdValue);
                    }
                    RNamedNullableValue emptyEnabledValue = new RNamedNullableValue("ISEMPTYENABLED", new NumberWrapper(1));
                    arg.Add(emptyEnabledValue);

                    // FindMetricActivity_Terminated receives the outcome when the child operation
                    // ends.
                    Boolean res = this.StartChildOperation(TypicalOperationSystemName.ClassListOfChoiceFromBankDayCard, FindMetricActivity_Terminated, arg);
                    if (res == true) EnableFind = false;
                }
                catch (RGeneralException generalException)
                {
                    base.ShowErrors(generalException.ErrorCollection);
                }
                catch (Exception ex)
                {
                    base.ShowErrors(new RGeneralException(ex.ToString()).ErrorCollection);
                }
            }
        }

        public ICommand ProcedureTextChangeCommand
        {
            get
            {
                return new RDelegateCommand
                (
                    delegate()
                    {
                        this.ProcedureTextChange();
                    }
                );
            }
        }

        public ICommand AddAnaliticalSignCommand
        {
            get
            {
                return new RDelegateCommand
                (
                    delegate()
                    {
                        this.AddAnaliticalSign();
                    }
                );
            }
        }

        public ICommand DeleteAnaliticalSignCommand
        {
            get
            {
                return new RDelegateCommand
                (
                    delegate()
                    {
                        this.DeleteAnaliticalSign();
                    }, delegate()
                    {
                        return this.CanDeleteAnaliticalSign();
                    }
                );
            }
        }
        /// <summary>
        /// With a candidate selected, an attached sign of the same Name is reused and undeleted;
        /// otherwise a new one is created. The candidate then moves to the attached list. If the
        /// duplicate check throws, only the displayed list is reverted. With no candidate selected,
        /// a blank manual sign is created and made current for editing.
        /// </summary>
        private void AddAnaliticalSign()
        {

            if (CurrentAnaliticalSign != null)
            {
                // Matching by Name lets a sign that was deleted earlier in this session be revived
                // instead of added twice.
                RMetricFunctionAnaliticalSign analiticalSign = CurrentItem.FunctionAnaliticalSigns.FirstOrDefault(cur=>cur.Name==CurrentAnaliticalSign.Name);
                if (analiticalSign == null)
                {
                    analiticalSign = new RMetricFunctionAnaliticalSign(CurrentItem, CurrentAnaliticalSign);
                    analiticalSign.New = true;
                    CurrentItem.FunctionAnaliticalSigns.Add(analiticalSign);
                }
                analiticalSign.Deleted = false;
                AvailableAnaliticSigns.Remove(CurrentAnaliticalSign);
                CurrentItemFunctionAnaliticalSigns.Add(analiticalSign);
                try
                {
                    checkAnaliticalSignForDuplicateInCode();
                }
                catch (RGeneralException ex)
                {
                    CurrentItemFunctionAnaliticalSigns.Remove(analiticalSign);
                    ShowErrors(ex);
                }
            }
            else
            {
                RFunctionAnaliticalSign sign = new RFunctionAnaliticalSign();
                sign.New = true;
                // The sign is kept in memory only; it reaches the database when the metric is
                // saved.
                sign.SignType = 1003;

                //сохраняем аналитический признак в коллекции, но не в БД до тех пор, пока не произойдет SAVE.
                m_CurrentFunctionAnaliticalSign = new RMetricFunctionAnaliticalSign(CurrentItem, sign);
                m_CurrentFunctionAnaliticalSign.New = true;

                // Self-assignment runs the property setter: it copies the blank sign into the edit
                // fields and raises the notifications.
                CurrentFunctionAnaliticalSign = CurrentFunctionAnaliticalSign;
                CurrentItem.FunctionAnaliticalSigns.Add(CurrentFunctionAnaliticalSign);
                CurrentItemFunctionAnaliticalSigns.Add(CurrentFunctionAnaliticalSign);
                // Runs after the setter, so the data type of the fresh sign ends at 0 whatever the
                // setter applied.
                m_CurrentFunctionAnaliticalSign.SignDataType = 0;
            }
        }

        /// <summary>
        /// The sign is only marked Deleted and stays in CurrentItem.FunctionAnaliticalSigns, so
        /// Save can see the removal. It is returned to the candidates by Name unless one already
        /// exists; the rebuilt candidate carries CurrentItem.ID and 0. It is then removed from the
        /// displayed list.
        /// </summary>
        private void DeleteAnaliticalSign()
        {
            if (CurrentFunctionAnaliticalSign != null)
            {
                CurrentFunctionAnaliticalSign.Deleted = true;
                RFunctionAnaliticalSign analiticalSign = AvailableAnaliticSigns.FirstOrDefault(cur=>cur.Name == CurrentFunctionAnaliticalSign.Name);
                if (analiticalSign == null)
                {
                    analiticalSign = new RFunctionAnaliticalSign(CurrentFunctionAnaliticalSign.Name,
                        CurrentFunctionAnaliticalSign.Description,
                        CurrentFunctionAnaliticalSign.ServiceAttribute,
                        CurrentItem.ID,
                        0,
                        CurrentFunctionAnaliticalSign.SignType);
                    analiticalSign.New = true;
                    //сохраняем аналитический признак в коллекции, но не в БД до тех пор, пока не произойдет SAVE.
                    AvailableAnaliticSigns.Add(analiticalSign);
                }
                CurrentItemFunctionAnaliticalSigns.Remove(CurrentFunctionAnaliticalSign);
            }
        }

        private ObservableCollection<RMetricFunctionAnaliticalSign> m_CurrentItemFunctionAnaliticalSigns;
        public ObservableCollection<RMetricFunctionAnaliticalSign> CurrentItemFunctionAnaliticalSigns
        {
            get
            {
                // On first read, every entry of CurrentItem.FunctionAnaliticalSigns is copied into
                // an observable list for binding. Later changes to either list are mirrored by
                // hand in the add and delete methods.
                if (m_CurrentItemFunctionAnaliticalSigns == null)
                {
                    m_CurrentItemFunctionAnaliticalSigns = new ObservableCollection<RMetricFunctionAnaliticalSign>();
                    foreach (RMetricFunctionAnaliticalSign cur in CurrentItem.FunctionAnaliticalSigns)
                    {
                        m_CurrentItemFunctionAnaliticalSigns.Add(cur);
                    }
                }
                return m_CurrentItemFunctionAnaliticalSigns;
            }
            set
            {
                m_CurrentItemFunctionAnaliticalSigns = value;
                RaisePropertyChanged(() => CurrentItemFunctionAnaliticalSigns);
            }
        }

        private void CleanAvailableAnaliticSignsCollection()
        {
            // The loop indexes the live collection. After a removal, i-- makes the next pass
            // revisit the same index, because the following element has shifted into it. For
            // example, with three candidates, removing index 1 moves the third one to index 1, and
            // the loop checks it next.
            for (int i = 0; i < AvailableAnaliticSigns.Count; i++)
            {
                RFunctionAnaliticalSign sign = AvailableAnaliticSigns[i];
                var analiticalSign = CurrentItemFunctionAnaliticalSigns.FirstOrDefault(cur => cur.Name == sign.Name);
                if (analiticalSign != null)
                {
                    AvailableAnaliticSigns.Remove(sign);
                    i--;
                }
            }
        }

        private bool CanDeleteAnaliticalSign()
        {
            // The delete command is enabled only while an attached sign is selected.
            return CurrentFunctionAnaliticalSign != null;
        }

        private String m_NewASCode;
        /// <summary>
        /// Edits are written straight into the selected sign's Name.
        /// </summary>
        public String NewASCode
        {
            get
            {
                return m_NewASCode;
            }
            set
            {
                m_NewASCode = value;
                if (CurrentFunctionAnaliticalSign != null)
                {
                    CurrentFunctionAnaliticalSign.Name = value;
                }
                RaisePropertyChanged(() => NewASCode);
            }
        }

        private String m_NewASName;
        /// <summary>
        /// Edits are written straight into the selected sign's Description.
        /// </summary>
        public String NewASName
        {
            get
            {
                return m_NewASName;
            }
            set
            {
                m_NewASName = value;
                if (CurrentFunctionAnaliticalSign != null)
                {
                    CurrentFunctionAnaliticalSign.Description = value;
                }
                RaisePropertyChanged(() => NewASName);
            }
        }

        private Decimal? m_NewASDataType;
        /// <summary>
        /// A null value is stored on the selected sign as data type 0.
        /// </summary>
        public Decimal? NewASDataType
        {
            get
            {
                return m_NewASDataType;
            }
            set
            {
                m_NewASDataType = value;
                if (CurrentFunctionAnaliticalSign != null)
                {
                    CurrentFunctionAnaliticalSign.SignDataType = value.HasValue ? value.Value : 0;
                }
                RaisePropertyChanged(() => NewASDataType);
            }
        }

        private void closeForm()
        {
            base.OnCloseCommand();
        }

        /// <summary>
        /// OK saves first; saveItem calls the base OK handler only after a successful commit.
        /// </summary>
        protected override void OnOkCommand()
        {
            this.saveItem();
        }

        /// <summary>
        /// Closing does not save; it goes straight to the base close handler.
        /// </summary>
        protected override void OnCloseCommand()
        {
            this.closeForm();
        }

        /// <summary>
        /// Compares every pair of displayed signs by Name and throws on the first pair of distinct
        /// instances that share a Name while the outer entry is not marked deleted. For example,
        /// two signs both named "A" raise the error.
        /// </summary>
        private void checkAnaliticalSignForDuplicateInCode()
        {
            foreach (var cur in CurrentItemFunctionAnaliticalSigns)
            {
                foreach (var other in CurrentItemFunctionAnaliticalSigns)
                {
                    if (cur.Name == other.Name && !cur.Deleted && !cur.Deleted && cur != other)
                    {
                        throw new RGeneralException("Невозможно ввести аналитический признак с уже существующим кодом: " + cur.Name);
                    }
                }
            }
        }
        /// <summary>
        /// Each displayed sign becomes current in turn. Its Name and Description must both be
        /// non-empty, or the save is aborted. Because the setter copies Name into NewASCode, the
        /// feature built for each sign uses that sign's own Name. The last sign stays selected
        /// afterwards.
        /// </summary>
        private void additionalInitializeForFunctionalAnaliticalSigns()
        {
            foreach (RMetricFunctionAnaliticalSign cur in CurrentItemFunctionAnaliticalSigns)
            {
                CurrentFunctionAnaliticalSign = cur;
                if (String.IsNullOrEmpty(CurrentFunctionAnaliticalSign.Name) ||
                    String.IsNullOrEmpty(CurrentFunctionAnaliticalSign.Description))
                {
                    throw new RGeneralException("Аналитический признак " + CurrentFunctionAnaliticalSign.Name +
                        ", введённый вручную не может быть введён. Заполнены не все параметры");
                }
                cur.TypicalAnaliticFeature = new RTypicalAnaliticalFeature(1003, 0, NewASCode);
            }
        }

        /// <summary>
        /// Steps run in this order: copy-mode reset, begin transaction, duplicate and completeness
        /// checks, a standard-metric prompt and a name check for new or copied metrics, save,
        /// commit, publish the id, close. Any exception rolls the transaction back and shows
        /// errors, and the form stays open. The copy-mode reset is not undone, so the item remains
        /// New with ID -1 after a failure.
        /// </summary>
        private void saveItem()
        {
            try
            {
                if (IsSaveAsCopyMode)
                {
                    CurrentItem.New = true;
                    CurrentItem.ID = -1;
                }
                m_provider.BeginTransaction(ScriptState);
                checkAnaliticalSignForDuplicateInCode();
                this.additionalInitializeForFunctionalAnaliticalSigns();

                //если сохраняем как стандартную процедуру.
                if (this.IsNewMode || this.IsSaveAsCopyMode)
                {
                    MessageBoxResult res = MessageBox.Show("Сохранить метрику как стандартную?", "Сохранение метрики", MessageBoxButton.YesNo);

                    if (res == MessageBoxResult.Yes)
                    {
                        CurrentItem.IsStandart = true;
                    }

                    //проверяем на дубликат наименования.
                    RCheckMetricNameExistsAdapter checkAdapter = new RCheckMetricNameExistsAdapter(CurrentItem.Name);
                    checkAdapter.Execute();
                    // A result of 1 means another metric already uses this name, so the save
                    // aborts before anything is written.
                    if (checkAdapter.IsExists == 1)
                    {
                        throw new RGeneralException("Метрика с наименованием: " + CurrentItem.Name + " - уже существует.");
                    }

                }
                CurrentItem.Save(m_provider);
                // The id is published only after the commit, so the caller receives the id of the
                // stored record, which includes the new id of a fresh or copied metric.
                m_provider.Commit();
                (base.Activity as MetricActivity).IdMetricResult.Value = CurrentItem.ID;
                // The base handler closes the view with an OK result.
                base.OnOkCommand();
            }
            catch (RGeneralException ex)
            {
                m_provider.Rollback();
                base.ShowErrors(ex.ErrorCollection);
            }
            catch (Exception ex)
            {
                m_provider.Rollback();
                RGeneralException loEx = new RGeneralException(String.Empty, ex);
                base.ShowErrors(loEx.ErrorCollection);
            }
        }
        /// <summary>
        /// Deletes the loaded metric in its own transaction and publishes its id before closing. On
        /// failure it rolls back and shows the errors, leaving the form open.
        /// </summary>
        private void deleteItem(object curItem)
        {
            try
            {
                m_provider.BeginTransaction(ScriptState);
                CurrentItem.Delete(m_provider);
                m_provider.Commit();
                (base.Activity as MetricActivity).IdMetricResult.Value = CurrentItem.ID;
                base.OnOkCommand();
            }
            catch (RGeneralException ex)
            {
                m_provider.Rollback();
                base.ShowErrors(ex.ErrorCollection);
            }
            catch (Exception ex)
            {
                m_provider.Rollback();
                RGeneralException loEx = new RGeneralException(String.Empty, ex);
                base.ShowErrors(loEx.ErrorCollection);
            }
        }

        /// <summary>
        /// The tree picker is disabled while either query text is non-null and non-empty, and
        /// enabled again once both are cleared.
        /// </summary>
        private void ProcedureTextChange()
        {
            if ((CurrentItem.CheckQuery != String.Empty && CurrentItem.CheckQuery != null) || (CurrentItem.AvailableResultsQuery != String.Empty && CurrentItem.AvailableResultsQuery != null))
            {
                IsTreeEnabled = false;
                return;
            }
            IsTreeEnabled = true;
        }

        #endregion

        #region Methods
        /// <summary>
        /// Routes through the overridden close handler, so closing never saves.
        /// </summary>
        private void CloseView()
        {
            this.OnCloseCommand();
        }

        /// <summary>
        /// Routes through the overridden OK handler, which runs the full save.
        /// </summary>
        private void AcceptView()
        {
            this.OnOkCommand();
        }
        #endregion
    }
}
