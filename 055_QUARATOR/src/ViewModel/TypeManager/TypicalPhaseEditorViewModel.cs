/*
 * Backs a WPF editor for one typical phase: its parameters, its forms, its condition tree and its
 * execute and rollback implementations in four script languages. One of three constructors loads
 * the phase by ID, takes a given object or builds one from an XML node, then assigns it through
 * SetTypicalPhase. That step copies the phase's implementation bodies into flat string fields for
 * the implementations tab. Every implementation setter writes those strings back through
 * MakeRealizations, which finds or creates the matching bodies. Commands for parameters and forms
 * are created lazily and act only on new or editable objects. OnInitialize, OnOkCommand,
 * VirtOnSave and OnCloseCommand plug condition-tree checks, standard-phase rules, saving and
 * unsaved-change prompts into the base editable view model's lifecycle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

using QUARATOR.Core;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Unity.Core;
using QUARATOR.Data.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.BankTopology;
using System.Xml;

namespace QUARATOR.ViewModel.TypeManager
{
    /// <summary>
    /// Adds typical-phase specifics to RBaseEditablePhaseViewModel; the base class supplies
    /// EditMode, the IsNewObject/IsEditObject/IsViewObject checks, the error collection and the
    /// Ok/Close flow that the overrides here extend.
    /// </summary>
    public class TypicalPhaseEditorViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// The phase being edited, assigned only through SetTypicalPhase so that its
        /// PropertyChanged subscription stays in step; OnClose sets it to null, and members that
        /// dereference it must not run after that.
        /// </summary>
        private RTypicalPhase m_TypicalPhase = null;
        /// <summary>
        /// Cache for States, filled on the first read from the phase's TypeID and never refreshed
        /// afterwards.
        /// </summary>
        private IStateCollection m_StateList = null;

        /// <summary>
        /// Command fields stay null until their property is first read; ValidateCommands refreshes
        /// only those that have been created.
        /// </summary>
        private RDelegateCommand m_AddParameterCommand = null;
        private RDelegateCommand m_DeleteParameterCommand = null;
        private RDelegateCommand m_MoveUpParameterCommand = null;
        private RDelegateCommand m_MoveDownParameterCommand = null;
        private RDelegateCommand m_AddFormCommand = null;
        private RDelegateCommand m_DeleteFormCommand = null;

        /// <summary>
        /// Set when the linked condition tree can't be found; it switches the UI from the tree
        /// selector to the error panel.
        /// </summary>
        private bool m_bIsConditionTreeDestroyed = false;
        private string m_sErrorMessage = String.Empty;

        // Свойства для вкладки с реализациями
        private string m_sExecuteCSharpAssembly = String.Empty;
        /// <summary>
        /// Each string mirrors the AssemblyName, ClassName or MethodName of one implementation
        /// body, for example m_sRollbackPLSQLScript holds the MethodName of the PL/SQL rollback
        /// body; SetTypicalPhase fills these fields and MakeRealizations writes them back.
        /// </summary>
        private string m_sExecuteCSharpClassName = String.Empty;
        private string m_sExecuteCSharpMethod = String.Empty;
        private string m_sExecutePLSQLScript = String.Empty;
        private string m_sExecuteGuptaScript = String.Empty;
        private string m_sExecuteSilverLightScript = String.Empty;
        private string m_sRollbackCSharpAssembly = String.Empty;
        private string m_sRollbackCSharpClassName = String.Empty;
        private string m_sRollbackCSharpMethod = String.Empty;
        private string m_sRollbackPLSQLScript = String.Empty;
        private string m_sRollbackGuptaScript = String.Empty;
        private string m_sRollbackSilverLightScript = String.Empty;
        /// <summary>
        /// Form currently selected on the forms tab; IsFormEditorEnabled and IsStandardFormEnabled
        /// are computed from it.
        /// </summary>
        private ITypicalPhaseForm m_SelectedForm = null;
        /// <summary>
        /// Records only whether the forms tab is shown; setting it to true also resets the XAML of
        /// default forms.
        /// </summary>
        private bool m_IsFormsTabVisible = false;
        #region Конструкторы

        /// <summary> 
        /// Конструктор класса TypicalPhaseEditorViewModel принимающий в качестве параметра объект <c>ITypicalPhase</c>
        /// </summary>
        /// <param name="activity">Интерфейсная ссылка на активность, внутри которой создаётся данная модель представления</param>
        /// <param name="typicalPhaseID">Идентификатор объекта типового этапа</param>
        /// <param name="mode">Режим доступа к представлению</param>
        public TypicalPhaseEditorViewModel(
            IActivity activity,
            decimal typicalPhaseID,
            ViewModelEditMode mode)
            : base(activity)
        {
            // All three constructors set these two base-class flags the same way before the phase
            // is assigned.
            this.UseStandardUserConfirmFramework = true;
            this.ConfirmQuestionOnOk = false;

            RTypicalPhase typicalPhase = null;
            // Сначала определяем - либо это новый типовой этап, либо его нужно загрузить
            if (typicalPhaseID > 0)
            {
                // A positive ID loads an existing phase in Read mode; zero or a negative ID starts
                // a blank phase marked as new.
                typicalPhase = new RTypicalPhase(typicalPhaseID, ObjectUsingMode.Read);
            }
            else
            {
                typicalPhase = new RTypicalPhase();
                typicalPhase.New = true;
            }

            // Затем разбираемся с настройкой доступа
            // Для стандартно-поставляемых этапов смотрим - может ли данный пользователь их изменять
            if (!REnvironment.Current.IsDebug)
            {
                // Outside debug mode, a request to edit or delete a standard phase is downgraded
                // to View, so a user can open such a phase but not change it; Copy and other modes
                // pass through unchanged.
                if (mode == ViewModelEditMode.Delete || mode == ViewModelEditMode.Edit)
                {
                    if (typicalPhase.IsStandard)
                    {
                        mode = ViewModelEditMode.View;
                    }
                }
            }

            this.EditMode = mode;

            // Copying needs an existing phase: CreateNewAsCopy runs only when an ID was given,
            // while the block below resets New and ID for every Copy request, including one made
            // with ID 0.
            if (typicalPhaseID > 0 && mode == ViewModelEditMode.Copy)
            {
                typicalPhase.CreateNewAsCopy();

                this.EditMode = ViewModelEditMode.Copy;
            }

            if (mode == ViewModelEditMode.Copy)
            {
                typicalPhase.New = true;
                // Clearing the ID makes the later Save treat the copy as a new record rather than
                // overwrite the source.
                typicalPhase.ID = 0;
                
            }

            // ScriptState has to be on the phase before the assignment below, because the
            // TypicalPhase setter immediately reads the phase's Realizations.
            typicalPhase.ScriptState = this.ScriptState;
            // Goes through SetTypicalPhase, which fills the implementation fields and subscribes
            // to the phase's change notifications.
            this.TypicalPhase = typicalPhase;
        }

        /// <summary>
        /// Конструктор класса TypicalPhaseEditorViewModel
        /// </summary>
        /// <param name="activity">Интерфейсная ссылка на активность, внутри которой создаётся данная модель представления</param>
        /// <param name="typicalPhase">Объект типового этапа</param>
        /// <param name="mode">Режим доступа к представлению</param>
        public TypicalPhaseEditorViewModel(IActivity activity, RTypicalPhase typicalPhase, ViewModelEditMode mode)
            : base(activity)
        {
            this.UseStandardUserConfirmFramework = true;
            this.ConfirmQuestionOnOk = false;

            // Here the given phase is always marked as new whatever the mode, and the
            // standard-phase downgrade and the ScriptState copy done by the ID constructor are not
            // applied.
            typicalPhase.New = true;
            this.EditMode = mode;

            this.TypicalPhase = typicalPhase;
        }

        /// <summary>
        /// Конструктор класса TypicalPhaseEditorViewModel
        /// </summary>
        /// <param name="activity">Интерфейсная ссылка на активность, внутри которой создаётся данная модель представления</param>
        /// <param name="xmlNode">Узел с данными о типовом этапе</param>
        /// <param name="mode">Режим доступа к представлению</param>
        public TypicalPhaseEditorViewModel(IActivity activity, XmlNode xmlNode, ViewModelEditMode mode)
            : base(activity)
        {
            this.UseStandardUserConfirmFramework = true;
            this.ConfirmQuestionOnOk = false;

            // Builds the phase from the XML node and then marks it as new, so saving it creates a
            // record rather than updating one.
            RTypicalPhase typicalPhase = new RTypicalPhase(xmlNode, false);
            typicalPhase.New = true;
            this.EditMode = mode;
            
            this.TypicalPhase = typicalPhase;
        }
        #endregion

        #region Свойства ViewModel
        /// <summary>
        /// Свойство предоставляет доступ к TypicalPhase
        /// </summary>
        public RTypicalPhase TypicalPhase
        {
            get
            {
                return m_TypicalPhase;
            }

            // Private so that only the constructors can replace the phase, always through
            // SetTypicalPhase.
            private set
            {
                this.SetTypicalPhase(value);
            }
        }
        #endregion

        #region Переопределённые методы RBaseEditablePhaseViewModel
        /// <summary>
        /// The tree check runs before base initialization so that any downgrade from Edit to View
        /// is already in EditMode when the base class initializes.
        /// </summary>
        protected override void OnInitialize()
        {
            this.CheckConditionTree();

            base.OnInitialize();
        }
        /// <summary>
        /// Метод выполняет проверку дерева выбора, присоединённого к типовому этапу. 
        /// Поскольку типовой этап может быть присоединён к любой операции, которая хранится в справочнике банка, 
        /// во время работы системы может быть так, что именно дерево выбора, привязанное к типовому этапу, может быть где-то удалено  
        /// </summary>
        private void CheckConditionTree()
        {
            // Проверяем - есть ли ссылка на дерево выбора вообще, и, если есть - не удалено ли оно
            if (this.TypicalPhase.ConditionTreeID != 0)
            {
                // Only reached when ConditionTreeID is non-zero; a null ConditionTree object is
                // then silently skipped.
                var conditionTree = this.TypicalPhase.ConditionTree;
                if (conditionTree != null)
                {
                    try
                    {
                        // A tree that is new in this session has nothing stored to load, so only
                        // stored trees are reloaded; that reload is where a deleted tree shows up
                        // as RConditionTreeNotFoundException.
                        if (!conditionTree.New)
                        {
                            conditionTree.Load();
                        }
                    }
                    catch (QUARATOR.TypeManager.ConditionTree.RConditionTreeNotFoundException)
                    {
                        // The message reads the tree's ID before the next line clears
                        // ConditionTree, so these two steps must keep this order; the decimal ID
                        // is shown as a whole number.
                        this.ErrorMessage = String.Format("Не найдено дерево выбора с идентификатором {0}", 
                            Convert.ToInt64(this.TypicalPhase.ConditionTree.ID));
                        // Detaches the missing tree from the phase, so a later save does not carry
                        // the broken link.
                        this.TypicalPhase.ConditionTree = null;

                        // Only Edit is downgraded to View; a new or copied phase keeps its mode
                        // and lets the user pick another tree.
                        if (this.EditMode == ViewModelEditMode.Edit)
                        {
                            this.EditMode = ViewModelEditMode.View;
                        }

                        // Set last, so that the views react only after the message and EditMode
                        // are already updated.
                        this.IsConditionTreeDestroyed = true;
                    }
                }
            }
        }

        /// <summary>
        /// The visibility properties read the backing field directly, so the setter must raise
        /// their notifications as well as its own.
        /// </summary>
        private bool IsConditionTreeDestroyed
        {
            get
            {
                return m_bIsConditionTreeDestroyed;
            }

            set
            {
                m_bIsConditionTreeDestroyed = value;

                this.RaisePropertyChanged(() => this.IsConditionTreeDestroyed);
                this.RaisePropertyChanged(() => this.IsErrorConditionTreeVisible);
                this.RaisePropertyChanged(() => this.IsConditionTreeVisible);
            }
        }

        /// <summary>
        /// Created on first read; its can-execute check allows adding whenever the object is new or
        /// being edited.
        /// </summary>
        public ICommand AddParameterCommand
        {
            get
            {
                if (m_AddParameterCommand == null)
                {
                    m_AddParameterCommand = new RDelegateCommand(
                        param => this.ExecuteAddParameterCommand(param), param => this.CanExecuteAddParameterCommand(param));
                    m_AddParameterCommand.Text = "Добавить";
                }

                return m_AddParameterCommand;
            }
        }

        public ICommand DeleteParameterCommand
        {
            get
            {
                if (m_DeleteParameterCommand == null)
                {
                    m_DeleteParameterCommand = new RDelegateCommand(
                        param => this.ExecuteDeleteParameterCommand(param), param => this.CanExecuteDeleteParameterCommand(param));
                    m_DeleteParameterCommand.Text = "Удалить";
                }

                return m_DeleteParameterCommand;
            }
        }

        /// <summary>
        /// Метод определяет - можно ли выполнять команду добавления параметра
        /// </summary>
        /// <returns>true - если новый, или редактируемый объект</returns>
        private bool CanExecuteAddParameterCommand(object param)
        {
            // The command parameter is ignored; only the edit state matters.
            return (this.IsNewObject || this.IsEditObject);
        }

        /// <summary>
        /// Метод выполняет извлечение одного выделенного параметра типового этапа
        /// </summary>
        /// <param name="param">Входной параметр исполняемой команды</param>
        /// <returns></returns>
        private ITypicalPhaseParameter GetSingleParameter(object param)
        {
            // Accepts either one parameter object or a selection list with exactly one item; a
            // list of two or more items, an empty list, or a single item of another type all give
            // null.
            ITypicalPhaseParameter parameter = param as ITypicalPhaseParameter;
            if (parameter == null)
            {
                IList list = param as IList;
                if (list != null)
                {
                    if (list.Count == 1)
                    {
                        parameter = list[0] as ITypicalPhaseParameter;
                    }
                }
            }

            return parameter;
        }

        public ICommand MoveDownParameterCommand
        {
            get
            {
                if (m_MoveDownParameterCommand == null)
                {
                    m_MoveDownParameterCommand = new RDelegateCommand(
                        param => this.ExecuteMoveDownParameterCommand(param), param => this.CanExecuteMoveDownParameterCommand(param));
                    m_MoveDownParameterCommand.Text = "Вниз";
                }

                return m_MoveDownParameterCommand;
            }
        }

        /// <summary>
        /// Метод определяет - можно ли выполнять команду переноса вниз параметра
        /// </summary>
        /// <param name="param">Параметр, переданный при выполнении команды</param>
        /// <returns>true - если можно выполнить команду, посылается Binding-ом из View</returns>
        private bool CanExecuteMoveDownParameterCommand(object param)
        {
            ITypicalPhaseParameter parameter = this.GetSingleParameter(param);
            // Moving down needs exactly one selected parameter, an editable object and a following
            // item: with three parameters, index 1 gives 1 < 2 and is allowed, while index 2 gives
            // 2 < 2 and is refused.
            bool blnIsSingleSelected = parameter != null && (this.IsNewObject || this.IsEditObject);
            if (blnIsSingleSelected)
            {
                int nIndex = this.TypicalPhase.PhaseParameters.IndexOf(parameter);
                blnIsSingleSelected = nIndex < this.TypicalPhase.PhaseParameters.Count - 1;
            }

            return blnIsSingleSelected;
        }

        /// <summary>
        /// Метод выполняет перенос вниз параметра
        /// </summary>
        /// <param name="param">Параметр, переданный при выполнении команды</param>
        private void ExecuteMoveDownParameterCommand(object param)
        {
            // The check is repeated because the command can be invoked without the UI having asked
            // CanExecute first.
            if (this.CanExecuteMoveDownParameterCommand(param))
            {
                ITypicalPhaseParameter parameter = this.GetSingleParameter(param);
                // The interface collection is cast to the concrete list type, which provides Move.
                RTypicalPhaseParametersList parametersList = this.TypicalPhase.PhaseParameters as RTypicalPhaseParametersList;
                int nIndex = parametersList.IndexOf(parameter);

                // Move(n, n + 1) swaps the parameter with its successor, which changes parameter
                // order without removing or re-adding it.
                parametersList.Move(nIndex, nIndex + 1);
            }
        }

        public ICommand MoveUpParameterCommand
        {
            get
            {
                if (m_MoveUpParameterCommand == null)
                {
                    m_MoveUpParameterCommand = new RDelegateCommand(
                        param => this.ExecuteMoveUpParameterCommand(param), param => this.CanExecuteMoveUpParameterCommand(param));
                    m_MoveUpParameterCommand.Text = "Вверх";
                }

                return m_MoveUpParameterCommand;
            }
        }

        /// <summary>
        /// Метод определяет - можно ли выполнять команду переноса вверх параметра
        /// </summary>
        /// <param name="param">Параметр</param>
        /// <returns></returns>
        private bool CanExecuteMoveUpParameterCommand(object param)
        {
            ITypicalPhaseParameter parameter = this.GetSingleParameter(param);
            bool blnIsSingleSelected = parameter != null && (this.IsNewObject || this.IsEditObject);
            if (blnIsSingleSelected)
            {
                int nIndex = this.TypicalPhase.PhaseParameters.IndexOf(parameter);
                // Index 0 is already first and cannot move up; with a single selected parameter at
                // index 2, the command moves it to index 1.
                blnIsSingleSelected = nIndex > 0;
            }

            return blnIsSingleSelected;
        }

        /// <summary>
        /// Метод выполняет перенос вверх параметра
        /// </summary>
        /// <param name="param"></param>
        private void ExecuteMoveUpParameterCommand(object param)
        {
            if (this.CanExecuteMoveUpParameterCommand(param))
            {
                ITypicalPhaseParameter parameter = this.GetSingleParameter(param);
                RTypicalPhaseParametersList parametersList = this.TypicalPhase.PhaseParameters as RTypicalPhaseParametersList;
                int nIndex = parametersList.IndexOf(parameter);

                // Mirror of the move-down step: Move(n, n - 1) swaps the parameter with its
                // predecessor.
                parametersList.Move(nIndex, nIndex - 1);
            }
        }
        #endregion

        #region Свойства RBaseEditablePhaseViewModel
        /// <summary>
        /// Свойство определяет - должна ли быть видна панель с выбором дерева условий вообще.
        /// Если дерево условий выбора в типовом этапе было уничтожено, и пользователь собирается его сделать текущим на открывающемся этапе,
        /// то в этом случае - соответствующий компонент будет скрыт
        /// </summary>
        public Visibility IsConditionTreeVisible
        {
            get
            {
                // Always the inverse of IsErrorConditionTreeVisible, so exactly one of the two
                // panels is shown at a time.
                Visibility retVisibility = Visibility.Collapsed;

                if (!m_bIsConditionTreeDestroyed)
                {
                    retVisibility = Visibility.Visible;
                }

                return retVisibility;
            }
        }

        /// <summary>
        /// Свойство определяет - должна ли быть видна панель с выбором нового дерева условий вместо предыдущего
        /// </summary>
        public Visibility IsErrorConditionTreeVisible
        {
            get
            {
                Visibility retVisibility = Visibility.Collapsed;

                if (m_bIsConditionTreeDestroyed)
                {
                    retVisibility = Visibility.Visible;
                }

                return retVisibility;
            }
        }

        /// <summary>
        /// Set only by CheckConditionTree; its private setter notifies the view so the message
        /// appears without a reload.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return m_sErrorMessage;
            }

            private set
            {
                m_sErrorMessage = value;

                this.RaisePropertyChanged(() => this.ErrorMessage);
            }
        }

        /// <summary>
        /// Метод выполняет добавление нового параметра для формы Input или Output
        /// </summary>
        /// <param name="param">Специальный параметр</param>
        private void ExecuteAddParameterCommand(object param)
        {
            if (this.CanExecuteAddParameterCommand(param))
            {
                // A new parameter starts as an input of type String with a placeholder name, and
                // the user is expected to rename it in the grid.
                RTypicalPhaseParameter parameter = new RTypicalPhaseParameter();
                parameter.Name = "<noname>";
                parameter.Type = TypeOfParameter.String;
                parameter.IsInput = true;

                this.TypicalPhase.PhaseParameters.Add(parameter);
            }
        }

        /// <summary>
        /// Метод определяет - можно ли выполнять команду удаления параметров
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private bool CanExecuteDeleteParameterCommand(object param)
        {
            // Deleting needs an editable object and a non-empty selection list; unlike the move
            // commands, a single parameter object passed on its own is not accepted.
            bool bCanDelete = this.IsNewObject || this.IsEditObject;
            if (bCanDelete)
            {
                bCanDelete = false;

                var list = param as IList;  // В любом случае - я получу именно список колонок выбранных в DataGrid-е

                if (list != null)
                {
                    if (list.Count > 0)
                    {
                        bCanDelete = true;
                    }
                }
            }

            return bCanDelete;
        }

        /// <summary>
        /// Команда удаления параметров типового этапа
        /// </summary>
        /// <param name="param">Параметр</param>
        private void ExecuteDeleteParameterCommand(object param)
        {
            if (this.CanExecuteDeleteParameterCommand(param))
            {
                var list = param as IList;
                // The selection is copied to a separate list first, so the removal loop does not
                // enumerate a list that may change as parameters are removed.
                var lstDeletedParameters = new List<RTypicalPhaseParameter>();

                foreach (var parameter in list)
                {
                    lstDeletedParameters.Add(parameter as RTypicalPhaseParameter);
                }

                foreach (var parameter in lstDeletedParameters)
                {
                    this.TypicalPhase.PhaseParameters.Remove(parameter);
                }
            }
        }

        /// <summary>
        /// The prompt appears only for a new or edited phase with unsaved changes, so in View mode
        /// result stays No and the editor closes at once. Yes saves through OnOkCommand and skips
        /// the close below. Cancel does nothing, so the editor stays open. No discards the changes
        /// and closes.
        /// </summary>
        protected override void OnCloseCommand()
        {
            // Если что-то изменилось в типовом этапе - нужно сохранить.
            // Для сложных объектов - конечно определить в полном объёме - изменялся объект или нет
            // весьма сложно, но в данном случае - можно
            var result = MessageBoxServiceResult.No;
            if (this.IsEditObject || this.IsNewObject)
            {
                if (this.TypicalPhase.NeedToSave)
                {
                    var messageBoxService = ServiceLocator.Instance.Resolve<IMessageBoxService>();
                    result = messageBoxService.Show(
                        "Типовой этап изменился. Сохранить изменения?",
                        "Внимание",
                        MessageBoxServiceButton.YesNoCancel,
                        MessageBoxServiceImage.Question);

                    // Если пользователь выбирает сохранение изменений - вызываем режим save
                    if (result == MessageBoxServiceResult.Yes)
                    {
                        this.OnOkCommand();
                    }
                }
            }

            if (result == MessageBoxServiceResult.No)
            {
                // Errors are cleared first so that leftover validation errors do not block or
                // clutter the base close sequence.
                this.ErrorCollection.Clear();

                // Запускаем метод Close у базового класса для остального - согласно сценарию завершения Editable-объекта 
                base.OnCloseCommand();
            }

        }

        /// <summary>
        /// No change notification is raised here; the view is expected to push the value in when
        /// the tab is shown.
        /// </summary>
        public bool IsFormsTabVisible
        {
            set
            {
                m_IsFormsTabVisible = value;
                if(value)
                {
                    // Each time the tab becomes visible, every non-deleted default form of the
                    // concrete default type gets its XAML reset; other forms are left alone.
                    foreach (ITypicalPhaseForm form in this.TypicalPhase.Forms)
                    {
                        if(!form.Deleted && form.IsDefault)
                        {
                            RTypicalPhaseFormDefault defForm = form as RTypicalPhaseFormDefault;
                            if (defForm != null)
                            {
                                defForm.ResetXAML();
                            }
                        }
                    }
                }
            }

            get
            {
                return m_IsFormsTabVisible;
            }
        }

        /// <summary>
        /// Метод определяет - можно ли производить команду Ok над Editable-объектом типового этапа
        /// </summary>
        /// <returns>true если выполнение команды возможно</returns>
        protected override bool OnCanOkCommand()
        {
            // Ok needs the base conditions and either unsaved changes or Delete mode, because a
            // delete has nothing to save but must still be confirmable.
            return base.OnCanOkCommand() &&
                ((this.TypicalPhase != null && this.TypicalPhase.NeedToSave) || this.EditMode == ViewModelEditMode.Delete);
        }

        protected override void OnOkCommand()
        {
            // Отработка особенности системы - под отладкой пользователь может задавать признак "стандартно-поставляемый" в типовом
            // этапе, при этом должна быть возможность не только сохранить этот признак, но и вообще позволить его СОЗДАВАТЬ
            // Только при создании объекта я позволяю пользователю сделать его "стандартно-поставляемым"
            if (!IsViewObject)
            {
                if (this.TypicalPhase != null && this.TypicalPhase.New)
                {
                    // Makes sure all eight execute and rollback bodies exist and hold the current
                    // field values before the base Ok flow saves the phase.
                    this.MakeRealizations();
                    this.TypicalPhase.IsStandard = false;

                    // Если мы на отладке - спросим - стандартно-поставляемый - или нет
                    if (REnvironment.Current.IsDebug)
                    {
                        // In debug mode the standard flag is asked for through the WPF MessageBox
                        // directly rather than through IMessageBoxService; any answer other than
                        // Yes leaves the phase non-standard.
                        var result = System.Windows.MessageBox.Show(
                            "Сохранить типовой этап как стандартно-поставляемый?",
                            "Вопрос",
                            MessageBoxButton.YesNo,
                            MessageBoxImage.Question);
                        this.TypicalPhase.IsStandard = (result == MessageBoxResult.Yes);
                    }
                }
            }

            base.OnOkCommand();
        }

        /// <summary>
        /// Let me validate me
        /// </summary>
        protected override void ValidateCommands()
        {
            // Base commands are refreshed first; command fields that were never read are null and
            // are skipped, since no view is bound to them yet.
            base.ValidateCommands();

            // Validate specific commands
            if (m_DeleteParameterCommand != null)
            {
                m_DeleteParameterCommand.RaiseCanExecuteChanged();
            }

            if (m_AddParameterCommand != null)
            {
                m_AddParameterCommand.RaiseCanExecuteChanged();
            }

            if (m_AddFormCommand != null)
            {
                m_AddFormCommand.RaiseCanExecuteChanged();
            }

            if (m_DeleteFormCommand != null)
            {
                m_DeleteFormCommand.RaiseCanExecuteChanged();
            }

            if (m_MoveUpParameterCommand != null)
            {
                m_MoveUpParameterCommand.RaiseCanExecuteChanged();
            }

            if (m_MoveDownParameterCommand != null)
            {
                m_MoveDownParameterCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion

        /// <summary>
        /// Метод непосредственно выполняет запись или удаление типового этапа
        /// </summary>
        /// <param name="provider"></param>
        /// <param name="okCommandParam">Параметры выполняемой команды Ok</param>
        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            // View mode writes nothing; Delete removes the phase and every other mode saves it,
            // both through the shared provider, and the base save always runs afterwards.
            if (this.EditMode != ViewModelEditMode.View)
            {
                if (this.EditMode == ViewModelEditMode.Delete)
                {
                    this.TypicalPhase.Delete(provider);
                }
                else
                {
                    this.TypicalPhase.Save(provider);
                }
            }

            // Lets call base(!) onSave
            base.VirtOnSave(provider, okCommandParam);
        }

        #region specific implementation

        /// <summary>
        /// Returns the shared list kept on RTypicalPhase, not a copy made for this editor.
        /// </summary>
        public System.Collections.Generic.List<string> Authors
        {
            get
            {
                return RTypicalPhase.AuthorsList;
            }
        }

        /// <summary>
        /// Cписок состояний для Combobox
        /// Выбирается тип этапа и из него получается список состояний
        /// </summary>
        public IStateCollection States
        {
            get
            {
                var retval = m_StateList;
                if (retval == null)
                {
                    // Resolves the type from the phase's TypeID on first access and caches its
                    // ApplicationStates, so later changes to TypeID are not reflected here.
                    var type = QUARATOR.TypeManager.RType.GetType((decimal)this.TypicalPhase.TypeID);
                    retval = type.ApplicationStates;
                    m_StateList = retval;
                }

                return retval;
            }
        }

        public System.Collections.Generic.List<string> Groups
        {
            get
            {
                return RTypicalPhase.GroupsList;
            }
        }


        /// <summary>
        /// Unsubscribes from any previous phase before switching. It then copies each non-deleted
        /// body into the fields for its direction and language: C# fills assembly, class and
        /// method, while the others fill only the script kept in MethodName. If two bodies share a
        /// language and direction, the later one wins, and fields whose body is missing keep their
        /// current value. Finally it subscribes to the new phase.
        /// </summary>
        private void SetTypicalPhase(RTypicalPhase typicalPhase)
        {
            if (m_TypicalPhase != null)
            {
                m_TypicalPhase.PropertyChanged -= TypicalPhase_PropertyChanged;
            }

            m_TypicalPhase = typicalPhase;
            foreach (RTypicalPhaseBody realization in typicalPhase.Realizations)
            {
                if (realization.Deleted)
                {
                    continue;
                }

                // Rollback bodies fill the Rollback fields and then skip the execute switch below
                // through continue.
                if (realization.IsRollback)
                {
                    switch (realization.Language)
                    {
                        case LanguagesOfScript.CSharp:
                            m_sRollbackCSharpAssembly = realization.AssemblyName;
                            m_sRollbackCSharpClassName = realization.ClassName;
                            m_sRollbackCSharpMethod = realization.MethodName;
                            break;
                        case LanguagesOfScript.PLSql:
                            m_sRollbackPLSQLScript = realization.MethodName;
                            break;

                        case LanguagesOfScript.SilverLight:
                            m_sRollbackSilverLightScript = realization.MethodName;
                            break;

                        case LanguagesOfScript.Gupta:
                            m_sRollbackGuptaScript = realization.MethodName;
                            break;
                    }

                    continue;
                }

                switch (realization.Language)
                {
                    case LanguagesOfScript.CSharp:
                        m_sExecuteCSharpAssembly = realization.AssemblyName;
                        m_sExecuteCSharpClassName = realization.ClassName;
                        m_sExecuteCSharpMethod = realization.MethodName;
                        break;
                    case LanguagesOfScript.PLSql:
                        m_sExecutePLSQLScript = realization.MethodName;
                        break;

                    case LanguagesOfScript.SilverLight:
                        m_sExecuteSilverLightScript = realization.MethodName;
                        break;

                    case LanguagesOfScript.Gupta:
                        m_sExecuteGuptaScript = realization.MethodName;
                        break;
                }

            }
            m_TypicalPhase.PropertyChanged += TypicalPhase_PropertyChanged;
        }

        /// <summary>
        /// Re-raises each phase property change under the same name, so view bindings to same-named
        /// editor properties such as Flags or CommentState refresh.
        /// </summary>
        private void TypicalPhase_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RaisePropertyChanged(e.PropertyName);
        }

        protected override void OnClose()
        {
            // Interlocked.Exchange takes the reference and nulls the field in one step, so the
            // handler is detached at most once even if close runs twice.
            var typicalPhase = System.Threading.Interlocked.Exchange(ref m_TypicalPhase, null);
            if (typicalPhase != null)
            {
                typicalPhase.PropertyChanged -= TypicalPhase_PropertyChanged;
            }
            // Dropping these command references lets the next property read build fresh commands
            // instead of reusing the old ones.
            m_DeleteParameterCommand = null;
            m_AddParameterCommand = null;
            m_AddFormCommand = null;
            m_DeleteFormCommand = null;

            base.OnClose();
        }

        /// <summary>
        /// Keeps the phase's bodies in step with the eight string fields: for each of four
        /// languages it looks up the execute body, with false, and the rollback body, with true. A
        /// missing body is created as new, added to Realizations and given the matching IsRollback,
        /// then overwritten from the fields. On a phase with no bodies, the first call therefore
        /// creates all eight, even if only one field was set.
        /// </summary>
        private void MakeRealizations()
        {
            var typicalPhase = m_TypicalPhase;
            var realizations = typicalPhase.Realizations as RTypicalPhaseBodyList;
            var realization = realizations.FindBodyWithDeleted(LanguagesOfScript.CSharp, false) as RTypicalPhaseBody;
            
            if(realization == null)
            {
                // The created body is marked New so that the phase's save inserts it rather than
                // updates it.
                realization = new RTypicalPhaseBody(typicalPhase, true);
                realization.New = true;
                realization.Language = LanguagesOfScript.CSharp;
                typicalPhase.Realizations.Add(realization);
            }
            realization.AssemblyName = this.ExecuteCSharpAssembly;
            realization.ClassName = this.ExecuteCSharpClassName;
            realization.MethodName = this.ExecuteCSharpMethod;

            realization = realizations.FindBodyWithDeleted(LanguagesOfScript.PLSql, false) as RTypicalPhaseBody;
            if (realization == null)
            {
                realization = new RTypicalPhaseBody(typicalPhase, true);
                realization.New = true;
                realization.Language = LanguagesOfScript.PLSql;
                typicalPhase.Realizations.Add(realization);
            }
            realization.MethodName = this.ExecutePLSQLScript;

            realization = realizations.FindBodyWithDeleted(LanguagesOfScript.Gupta, false) as RTypicalPhaseBody;
            if (realization == null)
            {

                realization = new RTypicalPhaseBody(typicalPhase, true);
                realization.New = true;
                realization.Language = LanguagesOfScript.Gupta;
                typicalPhase.Realizations.Add(realization);
            }
            realization.MethodName = this.ExecuteGuptaScript;

            realization = realizations.FindBodyWithDeleted(LanguagesOfScript.SilverLight, false) as RTypicalPhaseBody;
            if (realization == null)
            {
                realization = new RTypicalPhaseBody(typicalPhase, true);
                realization.New = true;
                realization.Language = LanguagesOfScript.SilverLight;
                typicalPhase.Realizations.Add(realization);
            }
            realization.MethodName = this.ExecuteSilverLightScript;

            realization = realizations.FindBodyWithDeleted(LanguagesOfScript.CSharp, true) as RTypicalPhaseBody;
            if (realization == null)
            {
                realization = new RTypicalPhaseBody(typicalPhase, true);
                realization.New = true;
                realization.IsRollback = true;
                realization.Language = LanguagesOfScript.CSharp;
                typicalPhase.Realizations.Add(realization);
            }
            // Rollback C# mirrors the execute C# case: three fields go to AssemblyName, ClassName
            // and MethodName.
            realization.AssemblyName = this.RollbackCSharpAssembly;
            realization.ClassName = this.RollbackCSharpClassName;
            realization.MethodName = this.RollbackCSharpMethod;
            
            realization = realizations.FindBodyWithDeleted(LanguagesOfScript.PLSql, true) as RTypicalPhaseBody;
            if (realization == null)
            {
                realization = new RTypicalPhaseBody(typicalPhase, true);
                realization.New = true;
                realization.IsRollback = true;
                realization.Language = LanguagesOfScript.PLSql;
                typicalPhase.Realizations.Add(realization);
            }

            realization.MethodName = this.RollbackPLSQLScript;

            realization = realizations.FindBodyWithDeleted(LanguagesOfScript.Gupta, true) as RTypicalPhaseBody;
            if (realization == null)
            {
                realization = new RTypicalPhaseBody(typicalPhase, true);
                realization.New = true;
                realization.IsRollback = true;
                realization.Language = LanguagesOfScript.Gupta;
                typicalPhase.Realizations.Add(realization);
            }
            realization.MethodName = this.RollbackGuptaScript;

            realization = realizations.FindBodyWithDeleted(LanguagesOfScript.SilverLight, true) as RTypicalPhaseBody;
            if (realization == null)
            {
                realization = new RTypicalPhaseBody(typicalPhase, true);
                realization.New = true;
                realization.IsRollback = true;
                realization.Language = LanguagesOfScript.SilverLight;
                typicalPhase.Realizations.Add(realization);
            }
            realization.MethodName = this.RollbackSilverLightScript;
            // Forms editing depends on a non-deleted execute C# body, which may have just been
            // created above.
            this.RaisePropertyChanged(() => IsCanEditForms);
        }

        /// <summary>
        /// True only when an execute C# body exists and is not marked deleted; it uses FindBody and
        /// then checks Deleted on the result itself.
        /// </summary>
        public bool IsCanEditForms
        {
            get
            {
                var typicalPhase = m_TypicalPhase;
                var realizations = typicalPhase.Realizations as RTypicalPhaseBodyList;

                var realization = realizations.FindBody(LanguagesOfScript.CSharp, false);

                return realization != null && !realization.Deleted;
            }
        }

        #region Виды доступа к полям ввода для типового этапа

        /// <summary>
        /// Идентификатор объекта типового этапа
        /// </summary>
        public decimal ID
        {
            get
            {
                return m_TypicalPhase.ID;
            }
            // The ID can be changed only while the phase is new; the view enables this through
            // IsCanEditPhaseID.
            set
            {
                if (!IsNewObject)
                {
                    throw new InvalidOperationException("Устанавливать идентификатор можно только для нового объекта");
                }

                this.m_TypicalPhase.ID = value;
            }
        }

        /// <summary>
        /// Комментарий к состоянию типового этапа для ТЕКУЩЕГО состояния этапа
        /// </summary>
        public String CommentState
        {
            get 
            { 
                return m_TypicalPhase.CommentState; 
            }
            set
            {
                m_TypicalPhase.CommentState = value;
            }
        }

        /// <summary>
        /// Дата последнего обновления этапа
        /// </summary>
        public DateTime? LastModifiedDate
        {
            get
            {
                return this.m_TypicalPhase.LastDate;
            }
        }

        /// <summary>
        /// Текущее состояние типового этапа
        /// </summary>
        public Int32 State
        {
            // Converts between the enum and Int32 so that the state combo box can bind to a plain
            // integer.
            get
            {
                return (Int32)m_TypicalPhase.ApplicationState;
            }
            set
            {
                m_TypicalPhase.ApplicationState = (TypicalPhaseState)value;
            }
        }

        public PhaseFlags Flags
        {
            get { return m_TypicalPhase.Flags; }

            set { m_TypicalPhase.Flags = value; }
        }

        /// <summary>
        /// Exposes the live parameter collection as Object, so the grid edits the same list that
        /// the commands add to, remove from and reorder.
        /// </summary>
        public Object Parameters
        {
            get { return m_TypicalPhase.PhaseParameters; }
        }

        // Свойства для вкладки с реализациями
        public string ExecuteCSharpAssembly
        {
            get
            {
                return m_sExecuteCSharpAssembly;
            }

            // Every implementation setter below follows this pattern: store the value, notify the
            // view, then call MakeRealizations so the phase's bodies hold the new text at once,
            // creating any missing bodies.
            set
            {
                m_sExecuteCSharpAssembly = value;

                this.RaisePropertyChanged(() => this.ExecuteCSharpAssembly);
                this.MakeRealizations();
            }
        }
        public string ExecuteCSharpClassName
        {
            get
            {
                return m_sExecuteCSharpClassName;
            }

            set
            {
                m_sExecuteCSharpClassName = value;

                this.RaisePropertyChanged(() => this.ExecuteCSharpClassName);
                this.MakeRealizations();
            }
        }
        public string ExecuteCSharpMethod
        {
            get
            {
                return m_sExecuteCSharpMethod;
            }

            set
            {
                m_sExecuteCSharpMethod = value;

                this.RaisePropertyChanged(() => this.ExecuteCSharpMethod);
                this.MakeRealizations();
            }
        }
        public string ExecutePLSQLScript
        {
            get
            {
                return m_sExecutePLSQLScript;
            }

            set
            {
                m_sExecutePLSQLScript = value;

                this.RaisePropertyChanged(() => this.ExecutePLSQLScript);
                this.MakeRealizations();
            }
        }
        public string ExecuteGuptaScript
        {
            get
            {
                return m_sExecuteGuptaScript;
            }

            set
            {
                m_sExecuteGuptaScript = value;

                this.RaisePropertyChanged(() => this.ExecuteGuptaScript);
                this.MakeRealizations();
            }
        }
        public string ExecuteSilverLightScript
        {
            get
            {
                return m_sExecuteSilverLightScript;
            }

            set
            {
                m_sExecuteSilverLightScript = value;

                this.RaisePropertyChanged(() => this.ExecuteSilverLightScript);
                this.MakeRealizations();
            }
        }

        /// <summary>
        /// Rollback setters work like the execute ones and likewise rebuild all eight bodies on
        /// each change.
        /// </summary>
        public string RollbackCSharpAssembly
        {
            get
            {
                return m_sRollbackCSharpAssembly;
            }

            set
            {
                m_sRollbackCSharpAssembly = value;

                this.RaisePropertyChanged(() => this.RollbackCSharpAssembly);
                this.MakeRealizations();
            }
        }
        public string RollbackCSharpClassName
        {
            get
            {
                return m_sRollbackCSharpClassName;
            }

            set
            {
                m_sRollbackCSharpClassName = value;

                this.RaisePropertyChanged(() => this.RollbackCSharpClassName);
                this.MakeRealizations();
            }
        }
        public string RollbackCSharpMethod
        {
            get
            {
                return m_sRollbackCSharpMethod;
            }

            set
            {
                m_sRollbackCSharpMethod = value;

                this.RaisePropertyChanged(() => this.RollbackCSharpMethod);
                this.MakeRealizations();
            }
        }
        public string RollbackPLSQLScript
        {
            get
            {
                return m_sRollbackPLSQLScript;
            }

            set
            {
                m_sRollbackPLSQLScript = value;

                this.RaisePropertyChanged(() => this.RollbackPLSQLScript);
                this.MakeRealizations();
            }
        }

        public string RollbackGuptaScript
        {
            get
            {
                return m_sRollbackGuptaScript;
            }

            set
            {
                m_sRollbackGuptaScript = value;

                this.RaisePropertyChanged(() => this.RollbackGuptaScript);
                this.MakeRealizations();
            }
        }

        public string RollbackSilverLightScript
        {
            get
            {
                return m_sRollbackSilverLightScript;
            }

            set
            {
                m_sRollbackSilverLightScript = value;

                this.RaisePropertyChanged(() => this.RollbackSilverLightScript);
                this.MakeRealizations();
            }
        }

        /// <summary>
        /// A new dictionary is built on each read; only C# and SilverLight are offered as form
        /// languages, unlike the four used for implementations.
        /// </summary>
        public IDictionary<LanguagesOfScript, string> FormRealizations
        {
            get
            {
                return new Dictionary<LanguagesOfScript, string>
                {
                    {LanguagesOfScript.CSharp, "C#"},
                    {LanguagesOfScript.SilverLight, "SilverLight"}
                };
            }
        }

        #endregion Виды доступа к полям ввода для типового этапа

        /// <summary>
        /// The ID is editable only for an unsaved phase and only in developer mode.
        /// </summary>
        public bool IsCanEditPhaseID
        {
            get
            {
                return m_TypicalPhase.New && REnvironment.Current.IsDeveloper;
            }
        }

        /// <summary>
        /// The standard-form option is enabled only for a newly added form, a developer, and a
        /// phase that is itself standard; for example, a developer adding a form to a non-standard
        /// phase gets false.
        /// </summary>
        public bool IsStandardFormEnabled
        {
            get
            {
                bool bResult = false;
                ITypicalPhaseForm form = this.SelectedForm;
                if (form != null)
                {
                    if (form.New)
                    {
                        bResult = REnvironment.Current.IsDeveloper;
                        if(bResult)
                        {
                            if(!(TypicalPhase.IsStandard))
                            {
                                bResult = false;
                            }
                        }
                    }
                }

                return bResult;
            }
        }

        /// <summary>
        /// The form editor is enabled for any selected form not marked as deleted.
        /// </summary>
        public bool IsFormEditorEnabled
        {
            get
            {
                bool bResult = false;
                ITypicalPhaseForm form = this.SelectedForm;
                if (form != null)
                {
                    if (!form.Deleted)
                    {
                        bResult = true;
                    }
                }

                return bResult;
            }
        }

        public ITypicalPhaseForm SelectedForm
        {
            // Both enable flags depend on the selection, so all three notifications are raised
            // together.
            set
            {
                m_SelectedForm = value;
                this.RaisePropertyChanged(() => this.SelectedForm);
                this.RaisePropertyChanged(() => this.IsFormEditorEnabled);
                this.RaisePropertyChanged(() => this.IsStandardFormEnabled);
            }
            get
            {
                return m_SelectedForm;
            }
        }

        public ICommand DeleteFormCommand
        {
            get
            {
                if (m_DeleteFormCommand == null)
                {
                    m_DeleteFormCommand = new RDelegateCommand(
                        param => this.ExecuteDeleteFormCommand(param), param => this.CanExecuteDeleteFormCommand(param));
                    m_DeleteFormCommand.Text = "Удалить";
                }

                return m_DeleteFormCommand;
            }
        }

        /// <summary>
        /// Default forms can never be deleted. Developers may delete any other form, and other
        /// users may do so unless both the phase and the form are standard: a non-standard form on
        /// a standard phase is allowed, a standard form on a standard phase is refused.
        /// </summary>
        private bool CanExecuteDeleteFormCommand(object param)
        {
            bool canDelete = (TypicalPhase != null && (this.IsNewObject || this.IsEditObject));
            if (canDelete)
            {
                canDelete = false;

                var form = param as ITypicalPhaseForm;
                if (form != null)
                {
                    if (!form.IsDefault)
                    {
                        if (REnvironment.Current.IsDeveloper)
                        {
                            canDelete = true;
                        }
                        else
                        {
                            canDelete = (!TypicalPhase.IsStandard || ((TypicalPhase.IsStandard) && (!form.IsStandard)));
                        }
                    }
                }
            }

            return canDelete;
        }

        private void ExecuteDeleteFormCommand(object param)
        {
            if (this.CanExecuteDeleteFormCommand(param))
            {
                var form = param as ITypicalPhaseForm;

                // The form is only flagged Deleted and stays in the Forms list; the other form
                // members skip or disable deleted forms.
                form.Deleted = true;
            }
        }

        public ICommand AddFormCommand
        {
            get
            {
                if (m_AddFormCommand == null)
                {
                    // Unlike the other commands, this one receives no can-execute check, and
                    // ExecuteAddFormCommand itself does not look at the edit mode.
                    m_AddFormCommand = new RDelegateCommand(() => this.ExecuteAddFormCommand());
                    m_AddFormCommand.Text = "Новый";
                }

                return m_AddFormCommand;
            }
        }

        private void ExecuteAddFormCommand()
        {
            // New forms start as C# forms with a placeholder name, marked New so that saving the
            // phase inserts them.
            RTypicalPhaseForm form = new RTypicalPhaseForm(m_TypicalPhase, true);
            form.New = true;
            form.IsCSharp = true;
            form.Name = "<Noname>";
            // A new form is standard only when the phase is standard and the user is a developer,
            // which is the same pairing that IsStandardFormEnabled checks.
            form.IsStandard = (TypicalPhase.IsStandard && REnvironment.Current.IsDeveloper);
            m_TypicalPhase.Forms.Add(form);
        }
        #endregion
    }
}
