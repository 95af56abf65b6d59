/*
 * View model for an editing form for one typical treasure (a RTypicalTreasure): it exposes the
 * treasure's category, currency, nominals and states to bindings, plus toolbar commands that add
 * and remove rows. The treasure object is built lazily on first access to Treasure, either empty
 * or keyed to the primary object of the first operation document in ScriptState, and every
 * collection property reads from it. Rows that already exist are only flagged Deleted, while rows
 * added in this session are removed outright, and the filtered views hide flagged rows. OK asks
 * for its own save confirmation, and saving writes the treasure only in edit mode.
 */
using System;
using QUARATOR.Core;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Content.Core;
using System.Collections.ObjectModel;
using System.Linq;
using QUARATOR.Common;
using System.Windows;
using System.Windows.Threading;
using QUARATOR.Collection;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Financial;
using QUARATOR.Client;
using QUARATOR.OpenActivityFramework;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Money;
using QUARATOR.Business.BankTopology;
using QUARATOR.Client.DALDAVEL;
using QUARATOR.Activity.Helpers;
using QUARATOR.Activity.Core.Results;
using System.Windows.Input;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    ///<summary>Модель представления экранной формы 'Типовая ценность'</summary>
    internal class TypicalTreasureViewModel : QUARATOR.ViewModel.Core.RBaseEditablePhaseViewModel
    {
        #region Инициализация и свойства
        public TypicalTreasureViewModel(QUARATOR.Activity.Core.IActivity activity) : base(activity)
        {
            // The base confirmation on OK is switched off because OnOkCommand below asks its own
            // "save changes?" question.
            UseStandardUserConfirmFramework = true; ConfirmQuestionOnOk = false;
        }

        private bool bIsNew;
        ///<summary>Признак создания нового Типовой ценности</summary>
        public bool IsNew { get { return bIsNew; } set { bIsNew = value; RaisePropertyChanged(() => IsNew); } }

        private bool bIsEditMode;
        ///<summary>Признак редактирования Типовой ценности</summary>
        public bool IsEditMode { get { return bIsEditMode; } set { bIsEditMode = value; RaisePropertyChanged(() => IsEditMode); } }

        ///<summary>Признак только для чтения</summary>
        public bool IsReadOnly { get { return !IsEditMode; } }

        ///<summary>Признак доступности элементов управления</summary>
        public bool IsEnabled { get { return !IsReadOnly; } }

        ///<summary>Признак режима отладки</summary>
        public bool IsDebugMode { get { return QUARATOR.Common.REnvironment.Current.IsDebug; } }

        ///<summary>Текст для кнопки Закрыть</summary>
        public string CancelButtonText { get { return IsReadOnly ? "Закрыть" : "Отменить"; } }

        private QUARATOR.Business.Financial.RTypicalTreasure objTreasure;
        ///<summary>Типовая ценность</summary>
        public QUARATOR.Business.Financial.RTypicalTreasure Treasure
        {
            get
            {
                if (objTreasure == null)
                {
                    // IsNew is read only at this point, so it must be set before Treasure is first
                    // read; changing it later does not rebuild the cached object.
                    objTreasure = new RTypicalTreasure(IsNew);

                    if (!IsNew)
                    {
                        // An existing treasure takes its ID from the first operation document,
                        // cast to IDraftOperationDocument, and its TypeID from the same document;
                        // this expects ScriptState to hold at least one document.
                        objTreasure.ID = ((QUARATOR.Business.BankOperation.IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID;
                        objTreasure.TypeID = ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
                    }
                }

                return objTreasure;
            }
        }

        public QUARATOR.Collection.RStandardCollectionItem Category
        {
            get
            {
                // Reads the field, not Treasure, so binding to Category before the treasure exists
                // yields null instead of creating the object.
                return objTreasure == null ? null : objTreasure.Category;
            }

            set
            {
                // The setter uses objTreasure directly, so it relies on Treasure having been read
                // first to create the object.
                QUARATOR.Collection.RStandardCollectionItem origValue;

                // A confirmation is needed only when the category really changes and the treasure
                // already has states, because states belong to a category and would no longer
                // match.
                if (objTreasure.Category != value && Treasure.States.Count > 0)
                {
                    var result = MessageBox.Show("Для данной категории ценности заполнены состояния ценности! При смене категории ценности состояния ценности будут удалены. Продолжить?",
                                                                                     "Подтверждение операции",
                                                                                     MessageBoxButton.YesNo,
                                                                                     MessageBoxImage.Question,
                                                                                     MessageBoxResult.No);
                    if (result == MessageBoxResult.Yes)
                    {
                        // On Yes the states are cleared, and both state lists are refreshed so the
                        // available-state choices follow the new category.
                        objTreasure.Category = value;
                        Treasure.States.Clear();
                        RaisePropertyChanged(() => StatesCollection);
                        RaisePropertyChanged(() => TypicalTreasureStates);
                    }
                    else
                    {
                        // On No the original category is saved so the selection can be rolled
                        // back.
                        origValue = objTreasure.Category;                        

                        // The new value is assigned first and the original is restored later at
                        // ContextIdle priority, after the current binding update has run, so the
                        // raised Category notification makes the bound control show the original
                        // category again.
                        objTreasure.Category = value;

                        System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, (Action)(() =>
                        {
                            objTreasure.Category = origValue;
                            RaisePropertyChanged(() => Category);
                        }));
                    }
                }
                else
                {
                    // With no states to lose the category changes silently; only the
                    // available-state list depends on it, so only StatesCollection is refreshed.
                    objTreasure.Category = value;
                    RaisePropertyChanged(() => StatesCollection);
                }
            }
        }

        public QUARATOR.Business.Money.RCurrencyCollection CurrencyCollection
        {
            get
            {
                // Every view model shares the same static currency collection; the form does not
                // filter it.
                return QUARATOR.Business.Money.RCurrencyCollection.CurrencyServicingCollection;
            }
        }

        public QUARATOR.Business.Money.ICurrency Currency
        {
            get
            {
                return Treasure.Currency;
            }

            set
            {
                // Writes straight through to the treasure, whose getter creates it if needed.
                Treasure.Currency = value;
                RaisePropertyChanged(() => Currency);
            }
        }

        private ITypicalOperation m_ReportSelectOperation;
        public ITypicalOperation ReportSelectOperation
        {
            get
            {
                // The operation is looked up once per view model by its fixed identifier and then
                // cached.
                if (m_ReportSelectOperation == null)
                {
                    m_ReportSelectOperation = RTypicalOperation.GetOperation(1152L);
                }

                return m_ReportSelectOperation;
            }
        }
        #endregion

        #region Коллекции

        public RStandardCollection CategoryCollection
        {
            get
            {
                // Each access asks RStandardCollectionPull for the collection of the given type;
                // TreasureUnits and TreasureMaterials below follow the same pattern.
                return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TreasureCategory);
            }
        }

        public RStandardCollection UnitsCollection
        {
            get
            {
                return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TreasureUnits);
            }
        }

        public RStandardCollection MaterialsCollection
        {
            get
            {
                return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TreasureMaterials);
            }
        }

        public bool IsTemplateEditable
        {
            get
            {
                // Nominal fields can be edited only while a nominal row is selected and the form
                // is not read-only.
                return (CurrentTreasureNominal != null) && !IsReadOnly;
            }
        }

        private RTypicalTreasureNominal objCurrentTreasureNominal;
        public RTypicalTreasureNominal CurrentTreasureNominal
        {
            get
            {
                return objCurrentTreasureNominal;
            }

            set
            {
                objCurrentTreasureNominal = value;
                RaisePropertyChanged(() => CurrentTreasureNominal);
                // IsTemplateEditable depends on the selection, so it is raised together with it.
                RaisePropertyChanged(() => IsTemplateEditable);
            }
        }

        public RTypicalTreasureNominals TypicalTreasureNominals
        {
            get
            {
                // Each read builds a new collection holding only nominals not flagged Deleted; the
                // getter never changes Treasure.Nominals, and the setter replaces that whole list.
                return new RTypicalTreasureNominals(Treasure.Nominals.Where(item => !item.Deleted));
            }

            set
            {
                Treasure.Nominals = value;
            }
        }

        ///<summary> Элементы панели инструментов таблицы номиналов</summary>
        public ObservableCollection<object> TepmlateGridToolBarItems
        {
            get
            {
                // A fresh item list is built on every read; the Add and Delete items are bound to
                // the nominal commands below.
                return new ObservableCollection<object>()
                {
                    RViewModelSeparator.Empty,
                    new RViewModelMenuItem()
                    {
                        Header = "Добавить",
                        Icon = Controls.Images.Plus16X16BitmapImage,
                        ToolTip = "Добавить",
                        ItemCommand = AddElementCommand,
                    },
                    new RViewModelMenuItem()
                    {
                        Header = "Удалить",
                        Icon = Controls.Images.Delete16X16BitmapImage,
                        ToolTip = "Удалить",
                        ItemCommand = DeleteElementCommand,
                    },
                };
            }
        }

        #region Команды
        /// <summary>
        /// A new command object is created on each read, and it can run only when the form is
        /// editable.
        /// </summary>
        public ICommand AddElementCommand { get { return new RDelegateCommand(() => addNewElement(), () => AddElementCommandCanExecute()); } }

        private void addNewElement()
        {
            // The new NominalID is one more than the current maximum, counting rows flagged
            // Deleted too because the unfiltered list is scanned. For example, IDs 3 and 5 give 6;
            // an empty list starts from 1 and gives 2.
            decimal newId = 1;

            if (Treasure.Nominals != null && Treasure.Nominals.Count > 0)
            {
                newId = Treasure.Nominals.Max(p => p.NominalID);
            }

            var item = new RTypicalTreasureNominal();
            item.New = true;
            item.TypicalTreasure = Treasure;
            item.NominalID = (newId + 1);
            // The row is added to the unfiltered list, so TypicalTreasureNominals is raised to
            // rebuild the filtered view that the grid shows.
            Treasure.Nominals.Add(item);

            RaisePropertyChanged(() => TypicalTreasureNominals);

            // The new row is looked up by its ID and made current, which also enables the delete
            // command and template editing.
            CurrentTreasureNominal = Treasure.Nominals.Where(p => p.NominalID == item.NominalID).First();
        }

        private bool AddElementCommandCanExecute()
        {
            return !IsReadOnly;
        }

        public ICommand DeleteElementCommand { get { return new RDelegateCommand(curItem => deleteElement(curItem), curItem => DeleteElementCommandCanExecute()); } }

        /// <summary>
        /// The curItem argument is not used; the row to delete is always CurrentTreasureNominal.
        /// </summary>
        private void deleteElement(object curItem)
        {
            var result = MessageBox.Show("Удалить строку?",
                                                            "Подтверждение операции",
                                                            MessageBoxButton.YesNo,
                                                            MessageBoxImage.Question,
                                                            MessageBoxResult.No);
            if (result == MessageBoxResult.Yes)
            {
                // A row created in this session is dropped from the list, while an existing row is
                // only flagged Deleted so it disappears from the filtered view but stays in
                // Treasure.Nominals.
                if (CurrentTreasureNominal.New)
                {
                    Treasure.Nominals.Remove(CurrentTreasureNominal);
                }
                else
                {
                    CurrentTreasureNominal.Deleted = true;
                }

                RaisePropertyChanged(() => TypicalTreasureNominals);
            }
        }

        private bool DeleteElementCommandCanExecute()
        {
            return (CurrentTreasureNominal != null) && !IsReadOnly;
        }
        #endregion Команды
        #endregion Коллекции

        #region Состояния ценности

        /// <summary>
        /// The state picked in the list of available states; addNewState reads its StateID.
        /// </summary>
        public RTreasureCategoryTypicalState CurrentState { get; set; }

        private RTreasureCategoryTypicalStates pTreasureCategoryTypicalStates;
        public RTreasureCategoryTypicalStates StatesCollection
        {
            get
            {
                // The list of all category states is loaded once per view model and kept for later
                // reads.
                if (pTreasureCategoryTypicalStates == null)
                {
                    pTreasureCategoryTypicalStates = new RTreasureCategoryTypicalStates();
                    pTreasureCategoryTypicalStates.Load();
                }

                // Returns a new list of the current category's states minus those already used by
                // a non-deleted treasure state. For example, if the category has states 10, 11 and
                // 12 and the treasure holds 11, the list is 10 and 12; if 11 is flagged Deleted it
                // appears again.
                return new RTreasureCategoryTypicalStates(
                    pTreasureCategoryTypicalStates.GetStatesForCategoty(Treasure.Category).Where(item =>
                        !Treasure.States.Any(p => p.TreasureCategoryStateID == item.StateID && !p.Deleted)));
            }
        }

        private RTypicalTreasureState objCurrentTypicalTreasureState;
        public RTypicalTreasureState CurrentTypicalTreasureState
        {
            get
            {
                return objCurrentTypicalTreasureState;
            }

            set
            {
                objCurrentTypicalTreasureState = value;
                RaisePropertyChanged(() => CurrentTypicalTreasureState);
            }
        }

        public RTypicalTreasureStates TypicalTreasureStates
        {
            get
            {
                // Same pattern as TypicalTreasureNominals: a filtered copy on each read, with the
                // setter replacing Treasure.States.
                return new RTypicalTreasureStates(Treasure.States.Where(item => !item.Deleted));
            }

            set
            {
                Treasure.States = value;
            }
        }

        ///<summary> Элементы панели инструментов таблицы состояний</summary>
        public ObservableCollection<object> StatesGridToolBarItems
        {
            get
            {
                // Built anew on each read, with the Add and Delete items bound to the state
                // commands.
                return new ObservableCollection<object>()
                {
                    RViewModelSeparator.Empty,
                    new RViewModelMenuItem()
                    {
                        Header = "Добавить",
                        Icon = Controls.Images.Plus16X16BitmapImage,
                        ToolTip = "Добавить",
                        ItemCommand = AddStateCommand,
                    },
                    new RViewModelMenuItem()
                    {
                        Header = "Удалить",
                        Icon = Controls.Images.Delete16X16BitmapImage,
                        ToolTip = "Удалить",
                        ItemCommand = DeleteStateCommand,
                    },
                };
            }
        }

        #region Команды
        public ICommand AddStateCommand { get { return new RDelegateCommand(() => addNewState(), () => AddStateCommandCanExecute()); } }

        private void addNewState()
        {
            // A state can be added only after one is chosen in the list of available states.
            if (CurrentState != null)
            {
                var item = new RTypicalTreasureState();
                item.New = true;
                item.TypicalTreasure = Treasure;
                item.TreasureCategoryStateID = CurrentState.StateID;
                // The new state is tied to the treasure and to the chosen category state;
                // refreshing StatesCollection then removes that state from the choices so it
                // cannot be added twice.
                Treasure.States.Add(item);

                RaisePropertyChanged(() => TypicalTreasureStates);
                RaisePropertyChanged(() => StatesCollection);
                // The last row flagged New is the one just added, since Add appends to the end.
                CurrentTypicalTreasureState = Treasure.States.Where(p => p.New).Last();
            }
            else
            {
                // With nothing selected the message depends on whether the category has any unused
                // states left.
                if (StatesCollection != null && StatesCollection.Count > 0)
                {
                    MessageBox.Show("Выберите значение из списка 'Состояния'", 
                                    "Добавление состояния");
                }
                else
                {
                    MessageBox.Show("Нет доступных состояний!", 
                                    "Добавление состояния");
                }
            }
        }

        private bool AddStateCommandCanExecute()
        {
            return !IsReadOnly;
        }

        public ICommand DeleteStateCommand { get { return new RDelegateCommand(curItem => deleteState(curItem), curItem => DeleteStateCommandCanExecute()); } }

        private void deleteState(object curItem)
        {
            var result = MessageBox.Show("Удалить строку?",
                                                            "Подтверждение операции",
                                                            MessageBoxButton.YesNo,
                                                            MessageBoxImage.Question,
                                                            MessageBoxResult.No);
            if (result == MessageBoxResult.Yes)
            {
                // Same rule as for nominals: new rows are removed, existing rows are flagged
                // Deleted, and then both state views are refreshed so the freed state returns to
                // the choices.
                if (CurrentTypicalTreasureState.New)
                {
                    Treasure.States.Remove(CurrentTypicalTreasureState);
                }
                else
                {
                    CurrentTypicalTreasureState.Deleted = true;
                }

                RaisePropertyChanged(() => TypicalTreasureStates);
                RaisePropertyChanged(() => StatesCollection);
            }
        }

        private bool DeleteStateCommandCanExecute()
        {
            // Deleting needs a selected treasure state and an editable form.
            return (CurrentTypicalTreasureState != null) && !IsReadOnly;
        }

        #endregion Команды

        #endregion Состояния ценности

        #region Признаки отчета

        /// <summary>
        /// Static, so the loaded collection is shared by all instances of this view model.
        /// </summary>
        private static QUARATOR.Business.Financial.RAccountTypeGroupeNamesCodeCollection objAccountGroupeNamesCode;

        public static QUARATOR.Business.Financial.RAccountTypeGroupeNamesCodeCollection AccountGroupeNamesCode
        {
            get
            {
                // Loaded on first access and never reloaded afterwards.
                if (objAccountGroupeNamesCode == null)
                {
                    objAccountGroupeNamesCode = new RAccountTypeGroupeNamesCodeCollection();
                    objAccountGroupeNamesCode.Load();
                }

                return objAccountGroupeNamesCode;
            }
        }

        public ICommand AddAccountCommand { get { return new RDelegateCommand(() => addNewAccount()); } }

        /// <summary>
        /// Called when the child dictionary activity ends; it reads the activity's result status.
        /// </summary>
        private void ActivityDictionary_Terminated(IActivity sender)
        {
            var result = sender.Result.Status;
        }

        private void addNewAccount()
        {
            // Builds the named parameters passed to the child account dictionary operation: a New
            // flag of 1, the listMBST string list and an ACGN value of 0.
            RNamedNullableValueList pars = new RNamedNullableValueList();
            RNamedNullableValue nvPatentOperationKind = new RNamedNullableValue("New", new NumberWrapper(1));
            pars.Add(nvPatentOperationKind);

            RNamedNullableValue nvMBSTList = new RNamedNullableValue("listMBST", new StringWrapper("130,131,132,133,100,110,136,137,120,138,135"));
            pars.Add(nvMBSTList);

            RNamedNullableValue nvAccountTypeGroupeNamesCode = new RNamedNullableValue("ACGN", new NumberWrapper(0));
            pars.Add(nvAccountTypeGroupeNamesCode);

            // The child operation runs separately; when it ends, ActivityDictionary_Terminated is
            // called.
            StartChildOperation(TypicalOperationSystemName.eAccountDictionaryControlled, ActivityDictionary_Terminated, pars);
        }
        #endregion

        protected override void OnOkCommand()
        {
            bool Save = true;
            // The question is asked only in edit mode when the treasure reports unsaved changes;
            // in every other case OK goes straight on to the base handling.
            if (IsEditMode && Treasure.NeedToSave)
            {
                // No is the default button, so dismissing the dialog without a choice cancels the
                // OK.
                var result = MessageBox.Show("Сохранить изменения?",
                                                            "Подтверждение операции",
                                                            MessageBoxButton.YesNo,
                                                            MessageBoxImage.Question,
                                                            MessageBoxResult.No);
                // Answering No skips base.OnOkCommand, which keeps the form open and saves
                // nothing.
                if (result == MessageBoxResult.No)
                {
                    Save = false;
                }
            }

            if (Save)
            {
                base.OnOkCommand();
            }
        }

        protected override void VirtOnSave(QUARATOR.Common.IRSaveProvider provider, object okCommandParam)
        {
            // In read-only mode the treasure is not written, but the base save still runs in both
            // modes.
            if (IsEditMode)
            {
                Treasure.Save(provider);
            }
            base.VirtOnSave(provider, okCommandParam);
        }
    }
}
