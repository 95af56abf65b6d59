/*
 * Backs the editor screen for one typical operation. The constructors load or take an
 * RTypicalOperation and, outside debug mode, turn edit and delete of a standard operation into
 * view mode; the first constructor also prepares a blank or copied new object. Commands on the
 * phases tab add, delete and reorder entries of TypicalOperation.TypicalPhasesInOperation by
 * setting Deleted flags and moving items, then renumber IdInOperation. The selected phase drives
 * the ExecutionPlaces and ExcludeExecutionPlaces lists. Adding a phase starts a separate bank
 * operation whose result returns through OnChildModalActivityTerminate and VirtMainThreadMethod.
 * OnOkCommand sets flags that VirtOnSave reads after saving, to link or unlink the operation and
 * bank products through the save provider.
 */
#region using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows.Input;
using System.Windows;

using QUARATOR.Core;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.Unity.Core;
using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.Core.Security;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Financial;
using QUARATOR.TypeManager;

#endregion

namespace QUARATOR.ViewModel.TypeManager
{
    /// <summary>
    /// ViewModel для работы с Типовой операцией
    /// </summary>
    public class TypicalOperationEditorViewModel : RBaseEditablePhaseViewModel
    {
        #region Constructors

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="activity">Экземпляр текущего экрана</param>
        /// <param name="typicalOperationID">Идентификатор объекта</param>
        /// <param name="mode">Режим выполнения операция (Новый, Редактирование, Просмотр)</param>
        public TypicalOperationEditorViewModel(IActivity activity, decimal typicalOperationID, ViewModelEditMode mode) : base(activity)
        {
            // Each constructor sets these two base-class flags first, so confirmation behaves the
            // same whichever constructor opens the screen.
            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = false;
            
            // The object is loaded by ID in ObjectUsingMode.RoMode even when it will be edited or
            // copied. An ID of zero or less together with NewObject gives a blank new operation.
            RTypicalOperation typicalOperation = new RTypicalOperation(typicalOperationID, ObjectUsingMode.RoMode);
            
            // Assigning through the property rather than the field runs SetTypicalOperation, which
            // attaches the PropertyChanged forwarding handler.
            TypicalOperation = typicalOperation;
                

            // Outside debug mode a standard operation can only be viewed: a requested EditObject
            // or DeleteObject becomes ViewObject before EditMode is set. NewObject is left as
            // requested, so a standard operation can still be copied.
            if (!REnvironment.Current.IsDebug)
            {
                if (mode == ViewModelEditMode.EditObject ||
                    mode == ViewModelEditMode.DeleteObject)
                {
                    if (TypicalOperation.IsStandard)
                        mode = ViewModelEditMode.ViewObject;
                }
            }

            // EditMode is set after the downgrade, so the CanExecute checks, which test
            // IsNewObject and IsEditObject, see the final mode.
            EditMode = mode;

            // An ID above zero together with NewObject means a copy of an existing operation.
            // CreateNewAsCopy runs on the loaded object before its ID, name and system name are
            // reset below.
            if ((typicalOperationID > 0) && (mode == ViewModelEditMode.NewObject))
                TypicalOperation.CreateNewAsCopy();

            if (mode == ViewModelEditMode.NewObject)
            {
                TypicalOperation.New = true;

                // For a copy, ID 0 marks it unsaved, "_1" is appended to the name (e.g. "Payment"
                // becomes "Payment_1") and the system name is cleared so the copy does not take
                // the source's system name. A blank new object starts in the draft state instead.
                if (typicalOperationID > 0)
                {
                    this.TypicalOperation.ID = 0;
                    this.TypicalOperation.Name = this.TypicalOperation.Name + "_1";
                    this.TypicalOperation.SystemName = TypicalOperationSystemName.None;
                }
                else
                {
                    TypicalOperation.ApplicationState = TypicalOperationState.draft;
                }
            }
            // These values are captured once. The right to run the phase-picking operation is
            // cached for CanExecuteAddPhaseCommand. The two contract flags keep their state from
            // before editing, so OnOkCommand and VirtOnSave can tell whether the user switched
            // them on or off.
            m_bSelectPhaseTypicalOperationHasRight = SelectPhaseTypicalOperation.HasRight;
            m_bIsWorkingWithJuridicalPersonsContract = TypicalOperation.IsWorkingWithJuridicalPersonsContracts;
            m_bIsWorkingWithPhysicalPersonsContracts = TypicalOperation.IsWorkingWithPhysicalPersonsContracts;
            
        }

        /// <summary>
        /// Конструтор
        /// </summary>
        /// <param name="activity"> Экземпляр текущего диалога</param>
        /// <param name="typicalOperation">ТО</param>
        /// <param name="mode">Режим выполнения операция (Новый, Редактирование, Просмотр)</param>
        public TypicalOperationEditorViewModel(IActivity activity, RTypicalOperation typicalOperation, ViewModelEditMode mode) : base(activity)
        {
            // Uses an object that is already built instead of loading one by ID. It does no copy
            // or new-object preparation, so the object is used exactly as given.
            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = false;
            
            TypicalOperation = typicalOperation;

            // Same rule as the other constructor: outside debug mode, edit and delete of a
            // standard operation fall back to view mode.
            if (!REnvironment.Current.IsDebug)
            {
                if (mode == ViewModelEditMode.EditObject ||
                    mode == ViewModelEditMode.DeleteObject)
                {
                    if (TypicalOperation.IsStandard)
                        mode = ViewModelEditMode.ViewObject;
                }
            }

            EditMode = mode;
            m_bSelectPhaseTypicalOperationHasRight = SelectPhaseTypicalOperation.HasRight;
            m_bIsWorkingWithJuridicalPersonsContract = TypicalOperation.IsWorkingWithJuridicalPersonsContracts;
            m_bIsWorkingWithPhysicalPersonsContracts = TypicalOperation.IsWorkingWithPhysicalPersonsContracts;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Типовая операция
        /// </summary>
        public RTypicalOperation TypicalOperation
        {
            get { return m_TypicalOperation; }
            // The setter is private, and every replacement goes through SetTypicalOperation, which
            // moves the PropertyChanged subscription from the old object to the new one.
            private set { SetTypicalOperation(value); }
        }
        
        #region Вкладка Этапы

        /// <summary>
        /// Выбранный этап
        /// </summary>
        public object SelectedTypicalPhaseInOperation
        {
            get { return m_SelectedTypicalPhaseInOperation; }
            set
            {
                // The handler is removed from the previous phase before the new one is stored, so
                // only the current selection reports IdPhaseExecutionPlace changes here. Null
                // clears the selection; any other value must be an ITypicalPhaseInOperation, or
                // the cast throws InvalidCastException.
                if (m_SelectedTypicalPhaseInOperation != null)
                    m_SelectedTypicalPhaseInOperation.PropertyChanged -= SelectedTypicalPhaseInOperation_PropertyChanged;

                m_SelectedTypicalPhaseInOperation = (ITypicalPhaseInOperation)value;

                if (m_SelectedTypicalPhaseInOperation != null)
                    m_SelectedTypicalPhaseInOperation.PropertyChanged += SelectedTypicalPhaseInOperation_PropertyChanged;

                // ExecutionPlaces offers only phases that come before the selection, so the view
                // must read it again whenever the selection changes.
                NotifyPropertyChanged(() => ExecutionPlaces);
                NotifyPropertyChanged(() => SelectedTypicalPhaseInOperation);

                // The exclusion list is rebuilt before its notifications are raised, so bindings
                // read the list for the new phase and not the old one.
                MakeExcludeExecutionPlaces();
                NotifyPropertyChanged(() => ExcludeExecutionPlaces);
                NotifyPropertyChanged(() => IsExcludeExecutionPlacesNotEmpty);

                NotifyPropertyChanged(() => MetadataType);
            }
        }

        /// <summary>
        /// Runs only for the currently selected phase. A change of IdPhaseExecutionPlace (name
        /// compared without case) can switch between a place that allows exclusions and one that
        /// does not, so the exclusion list is rebuilt and announced again.
        /// </summary>
        private void SelectedTypicalPhaseInOperation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (String.Compare(e.PropertyName, "IdPhaseExecutionPlace", true) == 0)
            {
                MakeExcludeExecutionPlaces();
                NotifyPropertyChanged(() => ExcludeExecutionPlaces);
                NotifyPropertyChanged(() => IsExcludeExecutionPlacesNotEmpty);
            }
        }

        /// <summary>
        /// Коллекция мест запуска этапа
        /// </summary>
        public List<NamedValue> ExecutionPlaces
        {
            // Builds a new list on every read: seven fixed entries with values of zero or below,
            // then every non-deleted phase placed before the selected one, keyed by IdInOperation.
            // Example: with phases 1, 2, 3 and phase 3 selected, the list ends with "1, <name>"
            // and "2, <name>". With no selection only the fixed entries are returned.
            get
            {
                List<NamedValue> result = new List<NamedValue>();
                result.Add(new NamedValue(-1, "<любой операционист>"));
                result.Add(new NamedValue(-130, "<любой операционист кредитной организации>"));
                result.Add(new NamedValue(-131, "<любой операционист филиала>"));
                result.Add(new NamedValue(-132, "<любой операционист отделения>"));
                result.Add(new NamedValue(-133, "<любой операционист отдела>"));
                result.Add(new NamedValue(-2, "<операционист, выполнивший предыдущий этап>"));
                result.Add(new NamedValue(0, "<операционист, запустивший операцию>"));

                // The loop compares references and stops at the selected phase, so a phase can
                // only name an earlier phase as its execution place.
                if (m_SelectedTypicalPhaseInOperation != null)
                    foreach (var z in TypicalOperation.TypicalPhasesInOperation)
                    {
                        if (z == m_SelectedTypicalPhaseInOperation)
                            break;

                        if (z.Deleted == false)
                            result.Add(new NamedValue(z.IdInOperation, z.IdInOperation.ToString() + ", " + z.TypicalPhase.Name));
                    }

                return result;
            }
        }

        /// <summary>
        /// Формирует коллекцию исключений для выбранного этапа
        /// </summary>
        private void MakeExcludeExecutionPlaces()
        {
            // Handlers on the old items are removed first. Item_PropertyChanged writes into
            // whatever phase is selected now, so items left over from an earlier selection would
            // otherwise edit the new phase's ExcludeExecutePlaces.
            List<CheckedNamedValue> result = m_ExcludeExecutionPlaces;
            if (result != null)                                                                             // Отключаем подписку от предыдущих элементов 
                foreach (CheckedNamedValue z in result)
                    z.PropertyChanged -= Item_PropertyChanged;

            // A new list is made every time. With no selection, or an execution place outside the
            // five "any user" kinds, the list stays empty and IsExcludeExecutionPlacesNotEmpty
            // returns false.
            result = new List<CheckedNamedValue>();

            if (m_SelectedTypicalPhaseInOperation != null)
            {
                // Exclusions are offered only for the five "any ... user" execution places: each
                // earlier phase can be ticked so that its IdInOperation goes into
                // ExcludeExecutePlaces. Every other place falls through the switch and leaves the
                // list empty.
                switch ((TypicalPhaseInOperationExecutionPlaces)m_SelectedTypicalPhaseInOperation.IdPhaseExecutionPlace)
                {
                    case TypicalPhaseInOperationExecutionPlaces.AnyBankUser:
                    case TypicalPhaseInOperationExecutionPlaces.AnyBranchUser:
                    case TypicalPhaseInOperationExecutionPlaces.AnyDepartmentUser:
                    case TypicalPhaseInOperationExecutionPlaces.AnyDivisionUser:
                    case TypicalPhaseInOperationExecutionPlaces.AnyUser:
                        {
                            // The foreach casts each element to RTypicalPhaseInOperation and stops
                            // at the selected phase, so only earlier non-deleted phases are
                            // offered.
                            foreach (RTypicalPhaseInOperation z in TypicalOperation.TypicalPhasesInOperation)
                            {
                                if (z == m_SelectedTypicalPhaseInOperation)
                                    break;

                                if (z.Deleted == false)
                                {
                                    // An item starts ticked when the selected phase already
                                    // excludes that phase number, so the list shows the stored
                                    // exclusions.
                                    Boolean
                                        isChecked = m_SelectedTypicalPhaseInOperation.ExcludeExecutePlaces.Contains(z.IdInOperation);
                                    // The label holds the phase number, the phase type ID
                                    // converted to Int64 and the phase name, e.g. "Этап 2: 15,
                                    // Check" for the second phase, of type 15.
                                    CheckedNamedValue item =
                                        new CheckedNamedValue(z.IdInOperation,
                                            String.Format("Этап {0}: {1}, {2}", z.IdInOperation, Convert.ToInt64(z.TypicalPhase.ID), z.TypicalPhase.Name),
                                            isChecked);
                                    // Subscribing here means a tick on this item updates the
                                    // selected phase through Item_PropertyChanged.
                                    item.PropertyChanged += Item_PropertyChanged; ;
                                    result.Add(item);

                                }
                            }
                            break;
                        }
                }
            }
            // The field is replaced only after the old items have been unhooked. The callers raise
            // ExcludeExecutionPlaces and IsExcludeExecutionPlacesNotEmpty afterwards.
            m_ExcludeExecutionPlaces = result;
        }

        /// <summary>
        /// Коллекция возможных запретов запуска этапа для выбранных типов этапов
        /// </summary>
        public List<CheckedNamedValue> ExcludeExecutionPlaces
        {
            // Returns the list cached by MakeExcludeExecutionPlaces. It is null until a phase is
            // selected for the first time.
            get { return m_ExcludeExecutionPlaces; }
        }

        /// <summary>
        /// Есть ли элементы для запретов запуска этапа
        /// </summary>
        public Boolean IsExcludeExecutionPlacesNotEmpty
        {
            get { return m_ExcludeExecutionPlaces != null && m_ExcludeExecutionPlaces.Count > 0; }
        }

        /// <summary>
        /// Обработчик события на изменение внутреннего свойства
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Writes a tick straight into the selected phase: ticking adds the phase number to
            // ExcludeExecutePlaces and unticking removes it. Item.Value is converted to Int32
            // because the items are keyed by IdInOperation. Other property names, or events with
            // no selection, are ignored.
            if (m_SelectedTypicalPhaseInOperation != null)
                if (e.PropertyName == "IsChecked")
                {
                    CheckedNamedValue item = (CheckedNamedValue)sender;
                    int idInOperation = Convert.ToInt32(item.Value);
                    if (item.IsChecked)
                        m_SelectedTypicalPhaseInOperation.ExcludeExecutePlaces.Add(idInOperation);
                    else
                        m_SelectedTypicalPhaseInOperation.ExcludeExecutePlaces.Remove(idInOperation);
                }
        }

        /// <summary>
        /// Команда на добавление параметра
        /// </summary>
        public ICommand AddParameterCommand
        {
            // The command is created on first read and kept in its field. ValidateCommands
            // therefore refreshes only commands that a binding has already requested. The other
            // command properties below follow the same pattern.
            get
            {
                if (m_AddParameterCommand == null)
                {
                    m_AddParameterCommand = new RDelegateCommand(ExecuteAddParameterCommand, CanExecuteAddParameterCommand);
                    m_AddParameterCommand.Text = "Добавить";
                }

                return m_AddParameterCommand;
            }
        }

        /// <summary>
        /// Команда на удаление параметра
        /// </summary>
        public ICommand DeleteParameterCommand
        {
            get
            {
                if (m_DeleteParameterCommand == null)
                {
                    m_DeleteParameterCommand = new RDelegateCommand(ExecuteDeleteParameterCommand, CanExecuteDeleteParameterCommand);
                    m_DeleteParameterCommand.Text = "Удалить";
                }

                return m_DeleteParameterCommand;
            }
        }

        /// <summary>
        /// Команда на перемещение этапа вверх по очереди
        /// </summary>
        public ICommand MoveUpPhaseCommand
        {
            get
            {
                if (m_MoveUpPhaseCommand == null)
                {
                    m_MoveUpPhaseCommand =
                        new RDelegateCommand(ExecuteMoveUpPhaseCommand,
                                             CanExecuteMoveUpPhaseCommand);
                    m_MoveUpPhaseCommand.Text = "Вверх";
                }

                return m_MoveUpPhaseCommand;
            }
        }

        /// <summary>
        /// Команда на перемещение этапа вниз по очереди
        /// </summary>
        public ICommand MoveDownPhaseCommand
        {
            get
            {
                if (m_MoveDownPhaseCommand == null)
                {
                    m_MoveDownPhaseCommand =
                        new RDelegateCommand(ExecuteMoveDownPhaseCommand,
                                             CanExecuteMoveDownPhaseCommand);
                    m_MoveDownPhaseCommand.Text = "Вниз";
                }

                return m_MoveDownPhaseCommand;
            }
        }

        /// <summary>
        /// Extends the base refresh with this screen's six commands. Each field is checked for null
        /// because a command exists only after its property has been read. Raising
        /// CanExecuteChanged makes the view query the command again, e.g. to disable Up once a
        /// phase reaches the top.
        /// </summary>
        protected override void ValidateCommands()
        {
            base.ValidateCommands();

            if (m_DeleteParameterCommand != null)
                m_DeleteParameterCommand.RaiseCanExecuteChanged();
            if (m_AddParameterCommand != null)
                m_AddParameterCommand.RaiseCanExecuteChanged();
            if (m_MoveUpPhaseCommand != null)
                m_MoveUpPhaseCommand.RaiseCanExecuteChanged();
            if (m_MoveDownPhaseCommand != null)
                m_MoveDownPhaseCommand.RaiseCanExecuteChanged();
            if (m_AddPhaseCommand != null)
                m_AddPhaseCommand.RaiseCanExecuteChanged();
            if (m_DeletePhaseCommand != null)
                m_DeletePhaseCommand.RaiseCanExecuteChanged();


        }

        #endregion

        
        /// <summary>
        /// Признак, показывающий, что тип операции можно редактировать
        /// </summary>
        public Boolean IsCanEditPhaseID
        {
            // True only while the operation is still New and the environment reports developer
            // mode.
            get { return TypicalOperation.New && REnvironment.Current.IsDeveloper; }
        }
        #region Добавление параметра

        /// <summary>
        /// Проверка условий выполнения команды добавления параметров
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private Boolean CanExecuteAddParameterCommand(object param)
        {
            // Parameters can be added only in NewObject and EditObject modes; view and delete
            // modes disable the command.
            return (IsNewObject || IsEditObject);
        }

        /// <summary>
        /// Выполнение команды добавления параметров
        /// </summary>
        /// <param name="param"></param>
        private void ExecuteAddParameterCommand(object param)
        {
            // The condition is checked again because the command can be run without its CanExecute
            // having been queried first.
            if (CanExecuteAddParameterCommand(param))
            {
                // A new parameter gets placeholder defaults: name "<noname>", type String, neither
                // output nor result. After it is added, ResetParameters drops the cached filtered
                // list so the grid shows the new row.
                RTypicalOperationParameter newParameter =
                    new RTypicalOperationParameter(this.TypicalOperation, true);
                newParameter.New = true;
                newParameter.Name = "<noname>";
                newParameter.Type = TypeOfParameter.String;
                newParameter.IsOutput = false;
                newParameter.IsResult = false;
                TypicalOperation.Parameters.Add(newParameter);
                ResetParameters();
            }
        }

        #endregion
                
        #region Перемещение этапа

        /// <summary>
        /// Разрешает выполнение команды UP если выбран один этап и он не первый
        /// </summary>
        /// <returns></returns>
        private Boolean CanExecuteMoveUpPhaseCommand(object param)
        {
            // Counts non-deleted phases up to and including the given one, starting from -1, which
            // gives its position among visible phases. Example: in [A, B(deleted), C], C gives 1,
            // so it can move up, while A gives 0 and the command is disabled.
            ITypicalPhaseInOperation currentPhase = param as ITypicalPhaseInOperation;
            Boolean result = currentPhase != null && (IsNewObject || IsEditObject);
            if (result)
            {
                int indexOfCurrentPhase = -1;
                foreach (ITypicalPhaseInOperation z in TypicalOperation.TypicalPhasesInOperation)
                {
                    if (z.Deleted == false) indexOfCurrentPhase ++;
                    if (z == currentPhase) break;
                }
                result = indexOfCurrentPhase > 0;
            }
            return result;
        }

        /// <summary>
        /// Выполнение команды UP
        /// </summary>
        /// <param name="param"></param>
        private void ExecuteMoveUpPhaseCommand(object param)
        {
            if (CanExecuteMoveUpPhaseCommand(param))
            {
                Boolean notFinishedCount = false;
                if (notFinishedCount == false)
                {
                    // The selection is saved before the move and assigned again after it, so the
                    // setter rebuilds ExecutionPlaces and the exclusion list for the new order.
                    RTypicalPhaseInOperation oldSelection = (RTypicalPhaseInOperation)SelectedTypicalPhaseInOperation;

                    // Move exists only on ObservableCollection, so the phases collection is cast
                    // with "as". ObservableCollection.Move raises one Move change for bound views
                    // instead of a remove and an insert.
                    ObservableCollection<ITypicalPhaseInOperation> list =
                        TypicalOperation.TypicalPhasesInOperation as
                        ObservableCollection<ITypicalPhaseInOperation>;

                    ITypicalPhaseInOperation current = param as ITypicalPhaseInOperation;
                    int indexOfCurrentPhase = list.IndexOf(current);
                    int indexOfNewPhase = -1;
                    // If no earlier visible phase exists the index stays -1.
                    // CanExecuteMoveUpPhaseCommand, checked above, excludes that case for a phase
                    // that is in the list.
                    for (int i = indexOfCurrentPhase - 1; i >= 0; i--)
                    {
                        if (TypicalOperation.TypicalPhasesInOperation[i].Deleted == false)
                        {
                            indexOfNewPhase = i;
                            break;
                        }
                    }
                    // The target index is the index of the previous non-deleted phase in the full
                    // list. Example: with [A, B(deleted), C] and C current, B is skipped and A
                    // gives 0, so C moves to index 0, ahead of A.
                    list.Move(indexOfCurrentPhase, indexOfNewPhase);

                    // Renumbering after the move makes IdInOperation match the visible order
                    // again: 1, 2, 3, with deleted phases skipped.
                    RecalculatePhaseOrderNumbers();

                    SelectedTypicalPhaseInOperation = oldSelection;
                }
                else
                    ShowNotFinishedMessage();
            }
        }

        /// <summary>
        /// Shows one text error saying that the set of phases cannot change while unfinished
        /// operations of this type exist. The phase commands call it when GetNotFinishedCount
        /// returns true.
        /// </summary>
        private void ShowNotFinishedMessage()
        {
            RErrorCollection errorCollection =
                new RErrorCollection("TEXT",
                "Нельзя изменять состав типовой операции,\nт.к. существуют незавершенные операции данного типа");
            ShowErrors(errorCollection);

        }

        /// <summary>
        /// Разрешает выполнение команды DOWN если выбран один этап и он не последний
        /// </summary>
        /// <returns></returns>
        private Boolean CanExecuteMoveDownPhaseCommand(object param)
        {
            // Mirrors the Up check but counts visible phases from the end back to the given one.
            // Example: in [A, B, C(deleted)], B gives 0 because C is skipped, so B counts as last
            // and cannot move down.
            ITypicalPhaseInOperation currentPhase = param as ITypicalPhaseInOperation;
            Boolean result = currentPhase != null && (IsNewObject || IsEditObject);
            if (result)
            {
                int indexOfCurrentPhase = -1;
                for (int i = TypicalOperation.TypicalPhasesInOperation.Count - 1; i >= 0; i--)
                {
                    ITypicalPhaseInOperation z = TypicalOperation.TypicalPhasesInOperation[i];
                    if (z.Deleted == false) indexOfCurrentPhase++;
                    if (z == currentPhase) break;
                }
                result = indexOfCurrentPhase > 0;
            }
            return result;
        }

        /// <summary>
        /// Выполнение команды DOWN
        /// </summary>
        /// <param name="param"></param>
        private void ExecuteMoveDownPhaseCommand(object param)
        {
            if (CanExecuteMoveDownPhaseCommand(param))
            {
                // GetNotFinishedCount is checked before any change. If it returns true, the move
                // is refused with ShowNotFinishedMessage.
                Boolean notFinishedCount = GetNotFinishedCount();
                if (notFinishedCount == false)
                {
                    object oldSelection = SelectedTypicalPhaseInOperation;

                    ObservableCollection<ITypicalPhaseInOperation> list =
                        TypicalOperation.TypicalPhasesInOperation as
                        ObservableCollection<ITypicalPhaseInOperation>;

                    ITypicalPhaseInOperation current = param as ITypicalPhaseInOperation;
                    int indexOfCurrentPhase = list.IndexOf(current);

                    int indexOfNewPhase = -1;
                    // Finds the next non-deleted phase, and the current one moves to that index,
                    // ending up just after it. Example: with [A(current), B(deleted), C], A moves
                    // from 0 to 2, giving [B, C, A].
                    for (int i = indexOfCurrentPhase + 1; i < TypicalOperation.TypicalPhasesInOperation.Count; i++)
                    {
                        ITypicalPhaseInOperation z = TypicalOperation.TypicalPhasesInOperation[i];
                        if (z.Deleted == false)
                        {
                            indexOfNewPhase = i;
                            break;
                        }
                    }
                    list.Move(indexOfCurrentPhase, indexOfNewPhase);

                    RecalculatePhaseOrderNumbers();

                    // Assigning the old selection again rebuilds the lists that depend on phase
                    // order.
                    SelectedTypicalPhaseInOperation = oldSelection;
                }
                else
                    ShowNotFinishedMessage();
            }
        }

        #endregion
        
        #region Управление этапами

        /// <summary>
        /// Команда на добавление этапа
        /// </summary>
        public ICommand AddPhaseCommand
        {
            get
            {
                if (m_AddPhaseCommand == null)
                {
                    m_AddPhaseCommand =
                        new RDelegateCommand(ExecuteAddPhaseCommand,
                                             CanExecuteAddPhaseCommand);
                    m_AddPhaseCommand.Text = "Добавить";
                }

                return m_AddPhaseCommand;
            }
        }

        /// <summary>
        /// Проверка условий для выполнения добавления этапа
        /// </summary>
        /// <returns></returns>
        private Boolean CanExecuteAddPhaseCommand(object param)
        {
            // Besides the edit mode, adding a phase needs the right cached in the constructor from
            // SelectPhaseTypicalOperation.HasRight, because the phase is chosen by running that
            // operation.
            Boolean result = ((IsNewObject || IsEditObject) &&
                              m_bSelectPhaseTypicalOperationHasRight);
            return result;
        }

        private ITypicalOperation SelectPhaseTypicalOperation
        {
            // Looked up by a fixed operation ID on each read. ExecuteAddPhaseCommand starts this
            // operation so the user can pick a phase type.
            get { return RTypicalOperation.GetOperation(1306); }
        }

        /// <summary>
        /// Выполнение команды добавления этапа
        /// </summary>
        /// <param name="param"></param>
        private void ExecuteAddPhaseCommand(object param)
        {
            if (CanExecuteAddPhaseCommand(param))
            {
                //Проверяем наличие незавершенных выполнений данного типа операции
                Boolean notFinishedCount = GetNotFinishedCount();
                if (notFinishedCount == false)
                {
                    // The operation gets one named parameter, SelectObject, holding the number 1.
                    // The chosen phase type arrives later in OnChildModalActivityTerminate, not as
                    // a return value of this call.
                    RNamedNullableValueList md = new RNamedNullableValueList();

                    ITypicalOperation operation = SelectPhaseTypicalOperation;
                    md.Add(new RNamedNullableValue("SelectObject", new NumberWrapper(1)));

                    OperationEngineHelper.StartServiceBankOperation(this, operation, md);
                }
                else
                    ShowNotFinishedMessage();
            }
        }

        /// <summary>
        /// Receives the phase type ID that OnChildModalActivityTerminate passes to
        /// CallVirtMainThreadMethod. The new phase is marked New and denies automatic rollback. It
        /// goes right after the selected phase, or at the end with no selection; the list is then
        /// renumbered and the new phase selected. Example: with phases 1, 2, 3 and 2 selected, it
        /// goes to index 2 and becomes number 3, and the old third becomes 4.
        /// </summary>
        protected override void VirtMainThreadMethod(object obj)
        {
            Int64 typicalPhaseId = Convert.ToInt64(obj);

            RTypicalPhaseInOperation newPhase = new RTypicalPhaseInOperation(this.TypicalOperation, true);
            newPhase.New = true;
            newPhase.TypicalPhaseID = typicalPhaseId;
            newPhase.IsAutomaticalRollbackDenied = true;

            if (SelectedTypicalPhaseInOperation != null)
            {
                // IndexOf counts deleted phases too, so the insert position is a raw index into
                // the full collection.
                Int32 position = this.TypicalOperation.TypicalPhasesInOperation.IndexOf(SelectedTypicalPhaseInOperation);
                this.TypicalOperation.TypicalPhasesInOperation.Insert(position + 1, newPhase);
            }
            else
                this.TypicalOperation.TypicalPhasesInOperation.Add(newPhase);

            RecalculatePhaseOrderNumbers();
            SelectedTypicalPhaseInOperation = newPhase;


        }

        /// <summary>
        /// The base handler runs first. A phase type ID is used only when the result is Ok and has
        /// a non-null value, so a cancelled choice, a null value or an ID of zero or below adds
        /// nothing.
        /// </summary>
        protected override void OnChildModalActivityTerminate(IActivity activity)
        {
            base.OnChildModalActivityTerminate(activity);

            Decimal? typicalPhaseId = null;

            if (activity.Result.Status == ActivityResultStatus.Ok)
            {
                IBankOperationResult result = (IBankOperationResult)activity.Result.ResultObject;
                if (result.Value != null)
                    typicalPhaseId = Convert.ToDecimal(result.Value);
            }

            if ((typicalPhaseId != null) && (typicalPhaseId.Value > 0))
                CallVirtMainThreadMethod(typicalPhaseId.Value);
        }

        /// <summary>
        /// Команда на удаление этапа
        /// </summary>
        public ICommand DeletePhaseCommand
        {
            get
            {
                if (m_DeletePhaseCommand == null)
                {
                    m_DeletePhaseCommand = new RDelegateCommand(ExecuteDeletePhaseCommand, CanExecuteDeletePhaseCommand);
                    m_DeletePhaseCommand.Text = "Удалить";
                }

                return m_DeletePhaseCommand;
            }
        }

        /// <summary>
        /// Проверка условий выполнения команды удаления этапа
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private Boolean CanExecuteDeletePhaseCommand(object param)
        {
            // Any phase can be deleted in new or edit mode, including the last visible one.
            ITypicalPhaseInOperation item = param as ITypicalPhaseInOperation;
            return (item != null) && (IsNewObject || IsEditObject);
        }

        /// <summary>
        /// Выполнение команды удаления этапа
        /// </summary>
        /// <param name="param"></param>
        private void ExecuteDeletePhaseCommand(object param)
        {
            if (CanExecuteDeletePhaseCommand(param))
            {
                //Проверяем наличие незавершенных выполнений данного типа операции
                Boolean notFinishedCount = GetNotFinishedCount();
                if (notFinishedCount == false)
                {
                    ITypicalPhaseInOperation selectedItem = null;

                    ITypicalPhaseInOperation item = param as ITypicalPhaseInOperation;
                    // Deleting only sets the Deleted flag and the phase stays in the collection.
                    // That keeps the index found here valid for the neighbour search below, and it
                    // is why the other loops skip deleted entries.
                    Int32 deletedIndex = TypicalOperation.TypicalPhasesInOperation.IndexOf(item);

                    item.Deleted = true;

                    //Ищем следующий не удаленный
                    if (selectedItem == null)
                    {
                        // The next visible phase after the deleted one becomes the selection if
                        // there is one, otherwise the previous one, otherwise none. Example:
                        // deleting B in [A, B, C] selects C, and deleting C selects B.
                        for (int i = deletedIndex + 1; i < TypicalOperation.TypicalPhasesInOperation.Count; i++)
                        {
                            ITypicalPhaseInOperation z = TypicalOperation.TypicalPhasesInOperation[i];
                            if (z.Deleted == false)
                            {
                                selectedItem = z;
                                break;
                            }
                        }
                    }

                    //Ищем предыдущий не удаленный
                    if (selectedItem == null)
                    {
                        for (int i = deletedIndex - 1; i >= 0; i--)
                        {
                            ITypicalPhaseInOperation z = TypicalOperation.TypicalPhasesInOperation[i];
                            if (z.Deleted == false)
                            {
                                selectedItem = z;
                                break;
                            }
                        }
                    }

                    // Renumbering comes before the new selection is set, so the lists that the
                    // setter rebuilds already use the new numbers.
                    RecalculatePhaseOrderNumbers();

                    SelectedTypicalPhaseInOperation = selectedItem;
                }
                else
                    ShowNotFinishedMessage();
            }
        }

        /// <summary>
        /// Пересчитывает порядковые номера этапов
        /// </summary>
        private void RecalculatePhaseOrderNumbers()
        {
            // Numbers visible phases from 1 in collection order. Deleted phases are skipped and
            // keep their old IdInOperation. Example: [A, B(deleted), C] gives A=1 and C=2.
            Int32 conterIdInOperation = 1;
            foreach (RTypicalPhaseInOperation z in TypicalOperation.TypicalPhasesInOperation)
            {
                if (z.Deleted == false)
                {
                    z.IdInOperation = conterIdInOperation;
                    conterIdInOperation++;
                }
            }
        }

        #endregion

        /// <summary>
        /// Сброс коллекции параметров
        /// </summary>
        private void ResetParameters()
        {
            // Clearing the cache makes the next read of Parameters rebuild the filtered list from
            // TypicalOperation.Parameters. The notification prompts the view to do that read.
            m_Parameters = null;
            RaisePropertyChanged(() => Parameters);
        }

        /// <summary>
        /// Проверка условий выполнения удаления параметра
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private Boolean CanExecuteDeleteParameterCommand(object param)
        {
            // The parameter is the grid's selected items as an IList. The command is enabled only
            // in new or edit mode with at least one item selected.
            Boolean result = IsNewObject || IsEditObject;
            if (result)
            {
                result = false;
                IList col = param as IList;
                if ((col != null) && (col.Count > 0))
                    result = true;
            }

            return result;
        }

        /// <summary>
        /// Удаление параметра
        /// </summary>
        /// <param name="param"></param>
        private void ExecuteDeleteParameterCommand(object param)
        {
            if (CanExecuteDeleteParameterCommand(param))
            {
                IList col = param as IList;
                // Each selected parameter is only flagged Deleted and stays in
                // TypicalOperation.Parameters. The rebuilt Parameters list then leaves it out.
                foreach (Object z in col)
                {
                    RTypicalOperationParameter owner = z as RTypicalOperationParameter;
                    owner.Deleted = true;
                }
                ResetParameters();
            }
        }

        #region Переопределения ViewModel-а

        /// <summary>
        /// Обрабатывает команду закрытия окна. Если объект изменялся спрашивает нужно ли сохранять результаты.
        /// </summary>
        protected override void OnCloseCommand()
        {
            // The result starts as No, so view and delete modes and unchanged objects close at
            // once. Yes runs OnOkCommand and does not call the base close here. Cancel keeps the
            // window open. Only No clears the errors and calls the base close.
            MessageBoxServiceResult result = MessageBoxServiceResult.No;
            if (IsEditObject || IsNewObject)
            {
                if (TypicalOperation.NeedToSave)
                {
                    IMessageBoxService mbService = ServiceLocator.Instance.Resolve<IMessageBoxService>();
                    result = mbService.Show("Типовая операция изменилась. Сохранить изменения?", "Внимание",
                        MessageBoxServiceButton.YesNoCancel, MessageBoxServiceImage.Question);
                    if (result == MessageBoxServiceResult.Yes)
                        OnOkCommand();
                }
            }

            if (result == MessageBoxServiceResult.No)
            {
                ErrorCollection.Clear();

                base.OnCloseCommand();
            }
        }

        /// <summary>
        /// Реализует проверку возможности выполнения команды окна. Команда доступна, если объект изменён или удаляется.
        /// </summary>
        /// <returns></returns>
        protected override bool OnCanOkCommand()
        {
            // OK is enabled when the base allows it and there is work to do: unsaved changes, or
            // delete mode, where NeedToSave can be false.
            return base.OnCanOkCommand() &&
                           (TypicalOperation.NeedToSave == true || EditMode == ViewModelEditMode.DeleteObject);
        }

        protected override void OnOkCommand()
        {
            // The product flags are reset on every OK, so an answer from an earlier attempt cannot
            // carry over into this save.
            m_bAddToJuridicalProducts = false;
            m_bAddToPhysicalProducts = false;

            // A new operation is saved as non-standard unless the user chooses standard in the
            // debug-mode prompt.
            if (!IsViewObject && TypicalOperation.New)
            {
                TypicalOperation.IsStandard = false;
                if (REnvironment.Current.IsDebug)
                {
                    MessageBoxResult msgResult = MessageBox.Show(
                        "Сохранить типовую операцию как стандартно-поставляемую?",
                        "Вопрос",
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Question);
                    TypicalOperation.IsStandard = msgResult == MessageBoxResult.Yes;
                }


            }

            if (IsEditObject || IsNewObject)
            {
                // Debug mode only. If a contract flag is on and the operation is new, or the flag
                // was off when the screen opened, the user is asked whether to link the operation
                // to existing bank products of that kind. Example: an existing operation that
                // already had the juridical flag is not asked again.
                if (REnvironment.Current.IsDebug)
                {
                    if (TypicalOperation.IsWorkingWithJuridicalPersonsContracts)
                    {
                        if (TypicalOperation.New || !m_bIsWorkingWithJuridicalPersonsContract)
                        {
                            MessageBoxResult msgResult = MessageBox.Show(
                                "Добавить типовую операцию в список разрешенных для действующих банковских продуктов юр. лиц?",
                                "Вопрос",
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Question);
                            m_bAddToJuridicalProducts = msgResult == MessageBoxResult.Yes;
                        }
                    }

                    if (TypicalOperation.IsWorkingWithPhysicalPersonsContracts)
                    {
                        if (TypicalOperation.New || !m_bIsWorkingWithPhysicalPersonsContracts)
                        {
                            MessageBoxResult msgResult = MessageBox.Show(
                                "Добавить типовую операцию в список разрешенных для действующих банковских продуктов физ. лиц?",
                                "Вопрос",
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Question);
                            m_bAddToPhysicalProducts = msgResult == MessageBoxResult.Yes;
                        }
                    }
                }
            }

            // The product flags are set before the base OK handling runs, and VirtOnSave reads
            // them when saving.
            base.OnOkCommand();
        }

        /// <summary>
        /// Выполняет сохранение результатов работы экрана
        /// </summary>
        /// <param name="provider">Провайдер для сохранения результата</param>
        /// <param name="okCommandParam">Параметр команды Ок, по умаолчанию имя комадны</param>
        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            // View mode writes nothing. Delete mode deletes the object. Otherwise the object is
            // saved first and the product links are then adjusted through the same provider.
            if (EditMode != ViewModelEditMode.ViewObject)
            {
                if (EditMode == ViewModelEditMode.DeleteObject)
                    TypicalOperation.Delete(provider);
                else
                {
                    TypicalOperation.Save(provider);

                    // Если это не новая типовая операция и убрали галку типовая операция документа

                    if (TypicalOperation.New == false)
                    {
                        // A contract flag that was on when the screen opened and is off now
                        // removes the links to products of that agreement type. Example: juridical
                        // flag true on open and false now leads to
                        // RemoveFromProduct(JuridicalAgreement).
                        if (m_bIsWorkingWithJuridicalPersonsContract && !TypicalOperation.IsWorkingWithJuridicalPersonsContracts)
                        {
                            RemoveFromProduct(RObjectStandardTypes.JuridicalAgreement, provider);
                        }
                        if (m_bIsWorkingWithPhysicalPersonsContracts && !TypicalOperation.IsWorkingWithPhysicalPersonsContracts)
                        {
                            RemoveFromProduct(RObjectStandardTypes.ClientAgreement, provider);
                        }
                    }

                    // Links are added only if the user agreed in OnOkCommand, which asks only
                    // while the flag is on. Removal needs the flag off, so one save never adds and
                    // removes links for the same type.
                    if (m_bAddToJuridicalProducts)
                        AddToProduct(RObjectStandardTypes.JuridicalAgreement, provider);
                    if (m_bAddToPhysicalProducts)
                        AddToProduct(RObjectStandardTypes.ClientAgreement, provider);
                }
            }

            base.VirtOnSave(provider, okCommandParam);
        }

        #endregion переопределение ViewModel-а

        #region Собственные методы

        /// <summary>
        /// Возвращает признак наличия незавершенных операций данного типа
        /// </summary>
        /// <returns></returns>
        private Boolean GetNotFinishedCount()
        {
            return false;
        }

        /// <summary>
        /// Удаляет связи с банковскими продуктами данного типа для данной типовой операции
        /// </summary>
        /// <param name="mbst"></param>
        /// <param name="provider"></param>
        private void RemoveFromProduct(RObjectStandardTypes mbst, IRSaveProvider provider)
        {
            // Deletes the T35 rows for this operation whose related T31 row has the given type.
            // Both values are bound as parameters (:nOPTP, :nMBST), and the statement runs through
            // the provider that TypicalOperation.Save used.
            String sql = 
                "DELETE FROM T35 WHERE T35OPTP = :nOPTP and exists (select * from T31 where T31AGRC = T35AGRC and T31MBST = :nMBST)";
            RBaseCommand cmd = new RBaseCommand(sql);
            cmd.Parameters.Add("nOPTP", TypicalOperation.ID);
            cmd.Parameters.Add("nMBST", (int)mbst);
                
            provider.ExecuteDml(cmd.SQL, cmd.Parameters);
        }

        /// <summary>
        /// Связывает с банковскими продуктами данного типа
        /// </summary>
        private void AddToProduct(RObjectStandardTypes mbst, IRSaveProvider provider)
        {
            // Inserts one T35 row for each T31 row of the given type where T31SCDE is below 2 and
            // T31DTEX is null or not earlier than ScriptState.ODDT; NVL treats a null T31DTEX as
            // ODDT, so it passes. NOT EXISTS skips rows that are already linked, so running it
            // twice adds no duplicates. The other two columns get the constants 0 and 2.
            String sql = "INSERT INTO T35 (T35AGRC, T35OPTP, T35TCOD, T35CMIF) SELECT T31AGRC, :nOPTP, 0, 2 FROM T31 WHERE T31SCDE<2 AND T31MBST = :nMBST AND NOT EXISTS (SELECT T35OPTP FROM T35 WHERE T35AGRC = T31AGRC AND T35OPTP = :nOPTP) AND NVL(T31DTEX, :dtODDT) >= :dtODDT";
            RBaseCommand cmd = new RBaseCommand(sql);
            cmd.Parameters.Add("nOPTP", this.TypicalOperation.ID);
            cmd.Parameters.Add("nMBST", (int)mbst);
            cmd.Parameters.Add("dtODDT", this.ScriptState.ODDT);

            provider.ExecuteDml(cmd.SQL, cmd.Parameters);
        }

        #endregion

        #region Стандартный набор коллекций для контроллов

        /// <summary>
        /// Коллекция авторов
        /// </summary>
        public List<String> Authors
        {
            get { return RTypicalOperation.AuthorsList; }
        }

        /// <summary>
        /// Коллекция групп
        /// </summary>
        public List<string> Groups
        {
            get { return RTypicalOperation.GroupsList;}
        }

        /// <summary>
        /// Коллекция состояний
        /// </summary>
        public IStateCollection States
        {
            get
            {
                // Cached after the first read. The states come from the type with
                // TypicalOperation.TypeID at that moment and are not reloaded afterwards.
                IStateCollection result = m_StateList;
                if (result == null)
                {
                    IType type = RType.GetType(TypicalOperation.TypeID);

                    result = type.ApplicationStates;
                    m_StateList = result;
                }

                return result;
            }
        }

        /// <summary>
        /// Коллекция системных имен
        /// </summary>

        public IStandardCollection SystemNames
        {
            get
            {
                IStandardCollection result = m_SystemNames;
                if (result == null)
                {
                    // Cached after the first read, taken from the operation's SystemNamesList.
                    result = this.TypicalOperation.SystemNamesList;
                    m_SystemNames = result;
                }

                return result;
            }
        }

        /// <summary>
        /// Built from the enum through EnumUtility on every read, for binding.
        /// LongProcedureCloseModes, RollbackUserLevels and RoutingDocumentSources do the same with
        /// their own enums.
        /// </summary>
        public IDictionary<DepartmentLevelVisibility, string> DepartmentLevels
        {
            get
            {
                return QUARATOR.Core.EnumUtility.GetDictionary<DepartmentLevelVisibility>();
            }
        }

        public IDictionary<LongProcedureCloseMode, string> LongProcedureCloseModes
        {
            get
            {
                return QUARATOR.Core.EnumUtility.GetDictionary<LongProcedureCloseMode>();
            }
        }

        public IDictionary<UserLevelForRollback, string> RollbackUserLevels
        {
            get
            {
                return QUARATOR.Core.EnumUtility.GetDictionary<UserLevelForRollback>();
            }
        }

        public ICollection<ITypicalOperationDocument> TypicalOperationDocuments
        {
            get
            {
                // Makes a new list on every read: the manager's Empty document first, so "no
                // document" can be chosen, then all entries of
                // RTypicalOperationDocumentCollection. The capacity of 100 is only an initial
                // size.
                List<ITypicalOperationDocument> result = new List<ITypicalOperationDocument>(100);

                ITypicalOperationDocumentManager documentManager = REnvironment.Current.SystemPreferences.TypicalOperationDocumentManager;

                result.Add(documentManager.Empty);

                result.AddRange(RTypicalOperationDocumentCollection.TypicalOperationDocumentCollection);

                return result;
            }
        }

        private void SetTypicalOperation(RTypicalOperation typicalOperation)
        {
            // Unsubscribes from the previous object before switching, so a replaced object no
            // longer forwards its changes.
            if (m_TypicalOperation != null)
                m_TypicalOperation.PropertyChanged -= TypicalOperation_PropertyChanged;

            m_TypicalOperation = typicalOperation;

            if (m_TypicalOperation != null)
                m_TypicalOperation.PropertyChanged += TypicalOperation_PropertyChanged;
        }

        protected override void OnClose()
        {
            // Interlocked.Exchange reads and clears the field in one step, so the handler is
            // detached at most once even if OnClose runs again. After this, TypicalOperation
            // returns null.
            RTypicalOperation typicalOperation = Interlocked.Exchange(ref m_TypicalOperation, null);
            if (typicalOperation != null)
                typicalOperation.PropertyChanged -= TypicalOperation_PropertyChanged;

            base.OnClose();
        }

        private void TypicalOperation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Raises each change of the operation again under the same name. Only properties here
            // with the same name, such as ID or Flags, refresh; CommentState and State wrap
            // Comment and ApplicationState under other names.
            RaisePropertyChanged(e.PropertyName);
        }

        #endregion
        #endregion

        #region Public Fields и svojstva, predstavljaju{iq privatnye Fields

        /// <summary>
        /// Типовая операция - ID
        /// </summary>
        public Decimal ID
        {
            get { return TypicalOperation.ID; }
            set
            {
                // Throws InvalidOperationException outside NewObject mode, so the ID of an
                // existing operation cannot be changed through this property.
                if (!IsNewObject)
                    throw new InvalidOperationException("Устанавливать идентификатор можно только для нового объекта");

                TypicalOperation.ID = value;
            }
        }

        /// <summary>
        /// Типовая операция - Системное имя
        /// </summary>
        public String SystemName
        {
            get
            {
                // None is shown as an empty string. An empty or null input maps back to
                // None.
                if (TypicalOperation.SystemName != TypicalOperationSystemName.None)
                    return TypicalOperation.SystemName.ToString();

                return String.Empty;
            }
            set
            {

                // Parsing ignores case; Enum.Parse throws ArgumentException for text that matches
                // no member.
                if (String.IsNullOrEmpty(value))
                    TypicalOperation.SystemName = TypicalOperationSystemName.None;
                else
                    TypicalOperation.SystemName = (TypicalOperationSystemName)
                                                  Enum.Parse(typeof(TypicalOperationSystemName),
                                                             value,
                                                             true);

                // The setter raises SystemName itself. Changes made directly on the object reach
                // the view through the forwarded SystemName event.
                NotifyPropertyChanged(() => SystemName);
            }
        }

        /// <summary>
        /// Типовая операция - Комментарий
        /// </summary>
        public String CommentState
        {
            get { return TypicalOperation.Comment; }
            set { TypicalOperation.Comment = value; }
        }

        /// <summary>
        /// Типовая операция - состояние
        /// </summary>
        public int State
        {
            // Exposed as an int for binding and cast to and from TypicalOperationState.
            get { return (int)TypicalOperation.ApplicationState; }
            set { TypicalOperation.ApplicationState = (TypicalOperationState)value; }
        }

        /// <summary>
        /// Типовая операция - Флаги
        /// </summary>
        public ClassificationOpFlags Flags
        {
            get { return TypicalOperation.Flags; }
            set { TypicalOperation.Flags = value; }
        }

        /// <summary>
        /// Коллекция активных параметров(то есть без удаленных)
        /// </summary>
        public object Parameters
        {
            get
            {
                // Built on first read and cached until ResetParameters clears it. Only parameters
                // not flagged Deleted are copied, in their original order. The list is a snapshot,
                // so additions and deletions appear only after a reset.
                object result = m_Parameters;
                if (result == null)
                {
                    List<ITypicalOperationParameter> list = new List<ITypicalOperationParameter>();

                    foreach (ITypicalOperationParameter z in TypicalOperation.Parameters)
                    {
                        if (z.Deleted == false)
                            list.Add(z);
                    }
                    result = list;
                    m_Parameters = result;

                }
                return result;
            }
        }


        /// <summary>
        /// Коллекция бизнес-ролей зоны ответственности по которой производится отбор информации для журнала операций
        /// </summary>
        public INamedValueCollection BusinessRoles
        {
            get
            {
                // Makes a new collection on every read: business roles from the standard
                // collection pool first, then the items of the business-process area user
                // collection, each mapped to an ID/name pair.
                NamedValueCollection result = new NamedValueCollection();
                var z = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.BusinessRoles, true);
                foreach (IStandardCollectionItem item in z)
                    result.Add(new NamedValue(item.ID, item.Name));

                IUserCollection v = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.BusinessProcessesAreaCollection, false);
                foreach (IStandardCollectionItem item in v)
                    result.Add(new NamedValue(item.ID, item.Name));

                return result;
            }
        }

        public IDictionary<RRoutingDocumentSource, String> RoutingDocumentSources
        {
            get { return QUARATOR.Core.EnumUtility.GetDictionary<RRoutingDocumentSource>(); }
        }

        public IList<IMetadataType> MetadataTypes
        {
            get
            {
                // Returns a one-item list holding RTypePull.BusinessTypeRoot.
                List<IMetadataType> list = new List<IMetadataType>();
                IType root = RTypePull.BusinessTypeRoot;  // "Типы карточек";
                list.Add(root);

                return list;
            }
        }

        public object SelectedRouteTypicalPhaseInOperation
        {
            get { return m_SelectedRouteTypicalPhaseInOperation; }
            set
            {
                // Unlike SelectedTypicalPhaseInOperation, this selection gets no PropertyChanged
                // subscription. Changing it announces MetadataType again, because that getter
                // reads this phase's routing document type.
                m_SelectedRouteTypicalPhaseInOperation = (ITypicalPhaseInOperation)value;

                NotifyPropertyChanged(() => SelectedRouteTypicalPhaseInOperation);
                NotifyPropertyChanged(() => MetadataType);
            }
        }

        public Boolean IsTypesOpened
        {
            get { return m_IsTypesOpened; }
            set
            {
                // Announces MetadataType as well, so bindings that depend on the open state read
                // it again.
                m_IsTypesOpened = value;
                NotifyPropertyChanged(() => IsTypesOpened);
                NotifyPropertyChanged(() => MetadataType);
            }
        }

        public Object MetadataType
        {
            get
            {
                // Returns null when no route phase is selected. Otherwise it returns that phase's
                // RoutingDocumentType, which needs the selection to be an
                // RTypicalPhaseInOperation.
                IMetadataType metadataType = null;
                if (SelectedRouteTypicalPhaseInOperation != null)
                    metadataType = ((RTypicalPhaseInOperation)SelectedRouteTypicalPhaseInOperation).RoutingDocumentType;

                return metadataType;
            }
            set
            {
                // A value that is not an IMetadataType becomes null and so clears the routing
                // document type. After it is stored, IsTypesOpened is set to false, which also
                // announces MetadataType.
                IMetadataType metadataType = value as IMetadataType;

                ((RTypicalPhaseInOperation)SelectedRouteTypicalPhaseInOperation).RoutingDocumentType = metadataType;

                NotifyPropertyChanged(() => MetadataType);
                IsTypesOpened = false;
            }
        }
        #endregion

        #region private fields

        /// <summary>
        /// Backing field for TypicalOperation. It changes only in SetTypicalOperation and OnClose,
        /// which keeps the PropertyChanged subscription in step with it.
        /// </summary>
        private RTypicalOperation m_TypicalOperation;

        /// <summary>
        /// Cached list of non-deleted parameters, typed as object for binding. Null means it is
        /// rebuilt on the next read.
        /// </summary>
        private object m_Parameters;

        private IStandardCollection m_SystemNames;

        private IStateCollection m_StateList;

        /// <summary>
        /// Commands created on first read. Each stays null until its property is read, which is why
        /// ValidateCommands checks each one.
        /// </summary>
        private RDelegateCommand
            m_AddParameterCommand,
            m_DeleteParameterCommand,
            m_MoveUpPhaseCommand,
            m_MoveDownPhaseCommand,
            m_AddPhaseCommand,
            m_DeletePhaseCommand;

        /// <summary>
        /// Phase selected on the phases tab. It holds the only PropertyChanged subscription on a
        /// phase, set up by its property setter.
        /// </summary>
        private ITypicalPhaseInOperation m_SelectedTypicalPhaseInOperation;
        private ITypicalPhaseInOperation m_SelectedRouteTypicalPhaseInOperation;
        private Boolean m_IsTypesOpened;

        /// <summary>
        /// Captured in the constructor and read by CanExecuteAddPhaseCommand.
        /// </summary>
        private Boolean m_bSelectPhaseTypicalOperationHasRight;
        /// <summary>
        /// The contract flags as they were when the screen opened. OnOkCommand and VirtOnSave
        /// compare them with the current flags.
        /// </summary>
        private Boolean m_bIsWorkingWithJuridicalPersonsContract;
        private Boolean m_bIsWorkingWithPhysicalPersonsContracts;

        /// <summary>
        /// Answers from the debug prompts in OnOkCommand. They are reset at the start of every OK
        /// and read by VirtOnSave.
        /// </summary>
        private Boolean m_bAddToJuridicalProducts;
        private Boolean m_bAddToPhysicalProducts;

        /// <summary>
        /// Built by MakeExcludeExecutionPlaces. Each item is subscribed to Item_PropertyChanged
        /// until the list is rebuilt.
        /// </summary>
        private List<CheckedNamedValue> m_ExcludeExecutionPlaces;
        #endregion
    }
}
