/*
 * Editable view model for a typical activity. The constructor loads an RTypicalActivity by
 * identifier, and in New mode flags it (and, for a positive identifier, its parameters and diagram
 * items) as new with ID reset to 0. Most properties pass straight through to that object, whose
 * PropertyChanged events are re-raised here under the same names. Parameter commands add
 * parameters or flag them Deleted, then drop the cached filtered Parameters list. Selecting a
 * phase rebuilds the execution-place choices and an exclusion checklist whose checkboxes write
 * back into that phase. VirtOnSave deletes or saves through the provider according to EditMode.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.TypicalActivity;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Controls;
using QUARATOR.Core;
using QUARATOR.TypeManager;
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.Core.Editor;
using QUARATOR.ViewModel.Diagram;

namespace QUARATOR.ViewModel.TypeManager
{
    public class TypicalActivityEditorViewModel : RBaseEditablePhaseViewModel
    {

        public TypicalActivityEditorViewModel(IActivity activity, decimal typicalActivityID, ViewModelEditMode mode)
            : base(activity)
        {
            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = false;

            // The object is constructed for every identifier, including 0 when the activity had no
            // identifier parameter.
            RTypicalActivity typicalOperation = new RTypicalActivity(typicalActivityID, ObjectUsingMode.ServerSide);
            // Routed through SetTypicalActivity so event handlers are attached and each diagram
            // item receives this view model.
            TypicalOperation = typicalOperation;
            EditMode = mode;

            // A positive identifier combined with New mode means an existing record is being used
            // as the basis of a new one, so every child parameter and diagram item is flagged New
            // as well.
            if (typicalActivityID > 0 && mode == ViewModelEditMode.New)
            {
                string author = typicalOperation.Author;
                foreach (RTypicalOperationParameter parameter in typicalOperation.Parameters)
                {
                    parameter.New = true;
                }
                foreach (IDiagramItem diagramItem in typicalOperation.Items)
                {
                    diagramItem.New = true;
                }
                EditMode = ViewModelEditMode.New;
            }

            // Runs for both blank and copied objects; resetting ID to 0 happens while IsNewObject
            // holds, which is also the only state in which the ID setter below accepts a value.
            if (mode == ViewModelEditMode.New)
            {
                TypicalOperation.New = true;
                TypicalOperation.ID = 0;
            }
        }

        #region TypicalOperation
        RTypicalActivity m_TypicalOperation;

        public RTypicalActivity TypicalOperation
        {
            get
            {
                return m_TypicalOperation;
            }
            private set
            {
                SetTypicalActivity(value);
            }
        }
        #endregion

        #region AddParameterCommand
        private RDelegateCommand m_AddParameterCommand;
        public ICommand AddParameterCommand
        {
            get
            {
                if (m_AddParameterCommand == null)
                {
                    // Created on first read and cached, so every binding shares one command
                    // instance.
                    m_AddParameterCommand = new RDelegateCommand(ExecuteAddParameterCommand
                        , CanExecuteAddParameterCommand);
                    m_AddParameterCommand.Text = "Добавить";
                }
                return m_AddParameterCommand;
            }
        }

        /// <summary>
        /// True only when the base class reports a new or edited object, so adding is unavailable
        /// in other modes.
        /// </summary>
        private bool CanExecuteAddParameterCommand(object param)
        {
            return IsNewObject || IsEditObject;
        }

        private void ExecuteAddParameterCommand(object param)
        {
            // The check is repeated because Execute can be called without a preceding CanExecute
            // query.
            if (CanExecuteAddParameterCommand(param))
            {
                // A new parameter starts with the placeholder name "<noname>", string type, and is
                // neither an output nor a result.
                RTypicalOperationParameter parameter = new RTypicalOperationParameter(TypicalOperation, true);
                parameter.New = true;
                parameter.Name = "<noname>";
                parameter.Type = TypeOfParameter.String;
                parameter.IsOutput = false;
                parameter.IsResult = false;

                TypicalOperation.Parameters.Add(parameter);
                // The Parameters getter caches its filtered list, so the cache must be cleared
                // before the new parameter can appear.
                ResetParameters();
            }
        }
        #endregion

        #region DeleteParameterCommand
        private RDelegateCommand m_DeleteParameterCommand;
        public ICommand DeleteParameterCommand
        {
            get
            {
                if (m_DeleteParameterCommand == null)
                {
                    m_DeleteParameterCommand = new RDelegateCommand(ExecuteDeleteParameterCommand
                        , CanExecuteDeleteParameterCommand);
                    m_DeleteParameterCommand.Text = "Удалить";
                }
                return m_DeleteParameterCommand;
            }
        }

        /// <summary>
        /// Besides the base commands, both parameter commands re-query CanExecute; a null field
        /// means that command was never requested and has nothing to notify.
        /// </summary>
        protected override void ValidateCommands()
        {
            base.ValidateCommands();
            if (m_DeleteParameterCommand != null)
            {
                m_DeleteParameterCommand.RaiseCanExecuteChanged();
            }
            if (m_AddParameterCommand != null)
            {
                m_AddParameterCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion

        #region GenerateCommand
        private RDelegateCommand m_GenerateCommand;
        public ICommand GenerateCommand
        {
            get
            {
                if (m_GenerateCommand == null)
                {
                    m_GenerateCommand = new RDelegateCommand(OnGenerateCommand
                        , CanGenerateCommand);
                    m_GenerateCommand.Text = "Генерация";
                }
                return m_GenerateCommand;
            }
        }

        /// <summary>
        /// Always true, so generation is available in every edit mode.
        /// </summary>
        private bool CanGenerateCommand(object param)
        {
            return true;
        }

        private String m_GeneratedText;

        public string GeneratedText
        {
            get
            {
                return m_GeneratedText;
            }
            private set
            {
                m_GeneratedText = value;
                RaisePropertyChanged(() => GeneratedText);
            }
        }

        private void OnGenerateCommand(object param)
        {
            if(CanGenerateCommand(param))
            {
                try
                {
                    // Any exception is shown in the text instead of propagating, as its message, a
                    // newline, then its stack trace.
                    GeneratedText = TypicalOperation.Generate();
                }
                catch (Exception e)
                {
                    GeneratedText = e.Message + "\n" + e.StackTrace;
                }
            }
        }

        #endregion

        #region Parameters
        /// <summary>
        /// Cache of non-deleted parameters, filled by the Parameters getter and cleared by
        /// ResetParameters.
        /// </summary>
        private object m_Parameters;

        private void ResetParameters()
        {
            m_Parameters = null;
            RaisePropertyChanged(() => Parameters);
        }

        /// <summary>
        /// Enabled only for a new or edited object and only when the command parameter is an IList
        /// with at least one element; an empty list, null or a non-list parameter disables it.
        /// </summary>
        private bool CanExecuteDeleteParameterCommand(object param)
        {
            bool result = IsNewObject || IsEditObject;
            if (result)
            {
                result = false;
                System.Collections.IList list = param as System.Collections.IList;
                if (list != null && list.Count > 0)
                {
                    result = true;
                }
            }
            return result;
        }

        private void ExecuteDeleteParameterCommand(object param)
        {
            if (CanExecuteDeleteParameterCommand(param))
            {
                System.Collections.IList list = param as System.Collections.IList;
                RTypicalOperationParameter parameter;
                // Parameters are only flagged Deleted and stay in TypicalOperation.Parameters;
                // after the reset below the Parameters getter leaves them out.
                foreach (object o in list)
                {
                    parameter = o as RTypicalOperationParameter;
                    parameter.Deleted = true;
                }
                ResetParameters();
            }
        }

        #endregion

        /// <summary>
        /// OK also requires the object to report NeedToSave, so it stays disabled until something
        /// changes.
        /// </summary>
        protected override bool OnCanOkCommand()
        {
            return base.OnCanOkCommand() && TypicalOperation.NeedToSave;
        }

        protected override void OnOkCommand()
        {
            // For a new object IsStandard defaults to false; only when REnvironment reports a
            // debug run is the user asked, and answering Yes sets it to true. This happens before
            // the base OK handling so the flag is already set when that runs.
            if (!IsViewObject && TypicalOperation.New)
            {
                TypicalOperation.IsStandard = false;
                if (REnvironment.Current.IsDebug)
                {
                    System.Windows.MessageBoxResult result
                        = System.Windows.MessageBox.Show("Сохранить типовую деятельность как стандартно-поставляемую?", "Вопрос", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
                    TypicalOperation.IsStandard = result == System.Windows.MessageBoxResult.Yes;
                }
            }
            base.OnOkCommand();
        }

        /// <summary>
        /// Read from a static list on RTypicalOperation, shared by every editor instance.
        /// </summary>
        public List<string> Authors
        {
            get
            {
                return RTypicalOperation.AuthorsList;
            }
        }

        public List<string> Groups
        {
            get
            {
                return RTypicalOperation.GroupsList;
            }
        }

        private IStateCollection m_StateList;

        /// <summary>
        /// Resolved once from the application type whose identifier is TypicalOperation.TypeID,
        /// then cached; nothing clears the cache, so later TypeID changes do not refresh it.
        /// </summary>
        public IStateCollection States
        {
            get
            {
                IStateCollection stateList = m_StateList;
                if (stateList == null)
                {
                    var applicationType = QUARATOR.TypeManager.RType.GetType((decimal)TypicalOperation.TypeID);
                    stateList = applicationType.ApplicationStates;
                    m_StateList = stateList;
                }
                return stateList;
            }
        }

        private IStandardCollection m_SystemNames;

        public IStandardCollection SystemNames
        {
            get
            {
                // Taken from the object on first read and cached for the lifetime of the view
                // model.
                IStandardCollection systemNames = m_SystemNames;
                if (systemNames == null)
                {
                    systemNames = TypicalOperation.SystemNamesList;
                    m_SystemNames = systemNames;
                }
                return systemNames;
            }
        }


        /// <summary>
        /// Handlers are removed from the previous object before the new one is stored, so a
        /// replaced object no longer forwards events here. Every current diagram item gets this
        /// view model immediately, and again whenever Items changes.
        /// </summary>
        private void SetTypicalActivity(RTypicalActivity typicalActivity)
        {
            if(m_TypicalOperation != null)
            {
                m_TypicalOperation.PropertyChanged -= TypicalActivity_PropertyChanged;
                m_TypicalOperation.Items.CollectionChanged -= Items_CollectionChanged;
            }
            m_TypicalOperation = typicalActivity;
            if(m_TypicalOperation != null)
            {
                m_TypicalOperation.PropertyChanged += TypicalActivity_PropertyChanged;

                foreach (IDiagramItem diagramItem in m_TypicalOperation.Items)
                {
                    diagramItem.ViewModel = this;
                }
                m_TypicalOperation.Items.CollectionChanged += Items_CollectionChanged;
            }
        }

        /// <summary>
        /// Whatever the change action, every item is reassigned this view model, which covers newly
        /// added ones.
        /// </summary>
        void Items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            foreach (IDiagramItem diagramItem in TypicalOperation.Items)
            {
                diagramItem.ViewModel = this;
            }
        }

        /// <summary>
        /// The model's property name is raised unchanged, so a view-model property refreshes only
        /// when its name matches the model property's name, as with Name.
        /// </summary>
        void TypicalActivity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Adds a warning, not an error, when the operation has no phases or all of them are
        /// flagged Deleted; a single non-deleted phase suppresses it.
        /// </summary>
        protected override void OnValidate()
        {
            base.OnValidate();
            bool addWarning = true;
            foreach (var typicalPhase in TypicalOperation.TypicalPhasesInOperation)
            {
                if(!typicalPhase.Deleted)
                {
                    addWarning = false;
                    break;
                }
            }
            if(addWarning)
            {
                ErrorCollection.Add(new RWarning("TEXT", "Для типовой макрооперации не определены этапы"));
            }
        }

        #region ID

        /// <summary>
        /// Changing the identifier is rejected with InvalidOperationException unless the object is
        /// new.
        /// </summary>
        public decimal ID
        {
            get
            {
                return TypicalOperation.ID;
            }
            set
            {
                if (!IsNewObject)
                    throw new InvalidOperationException("Устанавливать идентификатор можно только для нового объекта");
                TypicalOperation.ID = value;
            }
        }
        #endregion

        #region Name
        public string Name
        {
            get
            {
                return TypicalOperation.Name;
            }
            set
            {
                TypicalOperation.Name = value;
            }
        }
        #endregion

        #region Group
        public string Group
        {
            get
            {
                return TypicalOperation.GroupDescription;
            }
            set
            {
                TypicalOperation.GroupDescription = value;
            }
        }
        #endregion

        #region SystemName
        /// <summary>
        /// The enum value None is shown as an empty string, and an empty or null string is stored
        /// as None. Other text is parsed case-insensitively as a TypicalOperationSystemName name;
        /// text naming no member makes Enum.Parse throw.
        /// </summary>
        public string SystemName
        {
            get
            {
                if (TypicalOperation.SystemName != TypicalOperationSystemName.None)
                {
                    return TypicalOperation.SystemName.ToString();
                }
                return string.Empty;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    TypicalOperation.SystemName = TypicalOperationSystemName.None;
                }
                else
                {
                    TypicalOperation.SystemName = (TypicalOperationSystemName)Enum.Parse(typeof(TypicalOperationSystemName), value, true);
                }
                NotifyPropertyChanged(() => SystemName);
            }
        }
        #endregion

        #region Author
        public string Author
        {
            get
            {
                return TypicalOperation.Author;
            }
            set
            {
                TypicalOperation.Author = value;
            }
        }
        #endregion

        #region SelectedTypicalPhaseInOperation
        private ITypicalPhaseInOperation m_SelectedTypicalPhaseInOperation;

        /// <summary>
        /// Declared as object for binding; the setter casts the value to ITypicalPhaseInOperation,
        /// so any other type throws InvalidCastException. It moves the IdPhaseExecutionPlace
        /// listener from the old phase to the new one and rebuilds the exclusion list before
        /// announcing it, so bindings read the fresh list.
        /// </summary>
        public object SelectedTypicalPhaseInOperation
        {
            get
            {
                return m_SelectedTypicalPhaseInOperation;
            }
            set
            {
                if(m_SelectedTypicalPhaseInOperation != null)
                {
                    m_SelectedTypicalPhaseInOperation.PropertyChanged -= SelectedTypicalPhaseInOperation_PropertyChanged;
                }
                m_SelectedTypicalPhaseInOperation = (ITypicalPhaseInOperation) value;
                if(m_SelectedTypicalPhaseInOperation != null)
                {
                    m_SelectedTypicalPhaseInOperation.PropertyChanged += SelectedTypicalPhaseInOperation_PropertyChanged;
                }
                NotifyPropertyChanged(() => ExecutionPlaces);
                NotifyPropertyChanged(() => SelectedTypicalPhaseInOperation);
                MakeExcludeExecutionPlaces();
                NotifyPropertyChanged(() => ExcludeExecutionPlaces);
                NotifyPropertyChanged(() => IsExcludeExecutionPlacesNotEmpty);
            }
        }

        /// <summary>
        /// Only a change to IdPhaseExecutionPlace (name compared case-insensitively) rebuilds the
        /// exclusion list, because that value decides whether the list has any entries.
        /// </summary>
        void SelectedTypicalPhaseInOperation_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if(String.Compare(e.PropertyName, "IdPhaseExecutionPlace", true) == 0)
            {
                MakeExcludeExecutionPlaces();
                NotifyPropertyChanged(() => ExcludeExecutionPlaces);
                NotifyPropertyChanged(() => IsExcludeExecutionPlacesNotEmpty);
            }
        }
        #endregion

        private List<CheckedNamedValue> m_ExcludeExecutionPlaces;

        /// <summary>
        /// False both before any phase has been selected (list still null) and when the list is
        /// empty.
        /// </summary>
        public bool IsExcludeExecutionPlacesNotEmpty
        {
            get
            {
                return m_ExcludeExecutionPlaces != null && m_ExcludeExecutionPlaces.Count > 0;
            }
        }

        public List<CheckedNamedValue> ExcludeExecutionPlaces
        {
            get
            {
                return m_ExcludeExecutionPlaces;
            }
        }

        /// <summary>
        /// Built anew on every read: seven fixed pseudo-places with codes 0 or below, then each
        /// non-deleted phase that precedes the selected one, valued by its IdInOperation. Example:
        /// phases 1, 2 (deleted) and 3 with phase 3 selected yield the seven fixed entries plus "1,
        /// &lt;name&gt;". With no selection only the fixed entries are returned.
        /// </summary>
        public List<NamedValue> ExecutionPlaces
        {
            get
            {
                List<NamedValue> executionPlaces = new List<NamedValue>();
                executionPlaces.Add(new NamedValue(-1, "<любой операционист>"));
                executionPlaces.Add(new NamedValue(-130, "<любой операционист кредитной организации>"));
                executionPlaces.Add(new NamedValue(-131, "<любой операционист филиала>"));
                executionPlaces.Add(new NamedValue(-132, "<любой операционист отделения>"));
                executionPlaces.Add(new NamedValue(-133, "<любой операционист отдела>"));
                executionPlaces.Add(new NamedValue(-2, "<операционист, выполнивший предыдущий этап>"));
                executionPlaces.Add(new NamedValue(0, "<операционист, запустивший операцию>"));
                if (m_SelectedTypicalPhaseInOperation != null)
                {
                    foreach (var typicalPhaseInOperation in TypicalOperation.TypicalPhasesInOperation)
                    {
                        // Stopping at the selected phase limits the choices to phases that come
                        // before it.
                        if (typicalPhaseInOperation == m_SelectedTypicalPhaseInOperation)
                        {
                            break;
                        }
                        if (!typicalPhaseInOperation.Deleted)
                        {
                            executionPlaces.Add(new NamedValue(typicalPhaseInOperation.IdInOperation,
                                string.Format("{0}, {1}", typicalPhaseInOperation.IdInOperation, typicalPhaseInOperation.TypicalPhase.Name)
                                ));
                        }
                    }
                }
                return executionPlaces;
            }
        }

        /// <summary>
        /// Unsubscribes the old checklist items first so stale checkboxes stop writing into the
        /// phase. A list is built only when the selected phase's execution place is one of the five
        /// "any user" values; for every other place, or with no selection, it stays empty.
        /// </summary>
        private void MakeExcludeExecutionPlaces()
        {
            var oldList = m_ExcludeExecutionPlaces;
            if (oldList != null)
            {
                foreach (var item in oldList)
                {
                    item.PropertyChanged -= Item_PropertyChanged;
                }
            }

            List<CheckedNamedValue> excludeExecutionPlaces = new List<CheckedNamedValue>();

            if (m_SelectedTypicalPhaseInOperation != null)
            {
                // The stored IdPhaseExecutionPlace is cast to the enum to pick the case, so codes
                // not named in the switch produce no entries.
                TypicalPhaseInOperationExecutionPlaces idPhaseExec = (TypicalPhaseInOperationExecutionPlaces) m_SelectedTypicalPhaseInOperation.IdPhaseExecutionPlace;
                switch (idPhaseExec)
                {
                    case TypicalPhaseInOperationExecutionPlaces.AnyDepartmentUser:
                    case TypicalPhaseInOperationExecutionPlaces.AnyBankUser:
                    case TypicalPhaseInOperationExecutionPlaces.AnyBranchUser:
                    case TypicalPhaseInOperationExecutionPlaces.AnyDivisionUser:
                    case TypicalPhaseInOperationExecutionPlaces.AnyUser:
                        // As in ExecutionPlaces, only non-deleted phases before the selected one
                        // are offered.
                        foreach (var typicalPhaseInOperation in TypicalOperation.TypicalPhasesInOperation)
                        {
                            if (typicalPhaseInOperation == m_SelectedTypicalPhaseInOperation)
                            {
                                break;
                            }
                            if (!typicalPhaseInOperation.Deleted)
                            {
                                // An entry starts checked when its IdInOperation is already in the
                                // selected phase's ExcludeExecutePlaces.
                                bool isExclude = m_SelectedTypicalPhaseInOperation.ExcludeExecutePlaces.Contains(typicalPhaseInOperation.IdInOperation);
                                CheckedNamedValue item = new CheckedNamedValue(
                                    typicalPhaseInOperation.IdInOperation,
                                    string.Format(
                                        "Этап {0}: {1}, {2}",
                                        typicalPhaseInOperation.IdInOperation,
                                        Convert.ToInt64(typicalPhaseInOperation.TypicalPhase.ID),
                                        typicalPhaseInOperation.TypicalPhase.Name),
                                    isExclude
                                );
                                // Subscribed after construction, so setting the initial check
                                // state is not handled as a change.
                                item.PropertyChanged += Item_PropertyChanged;
                                excludeExecutionPlaces.Add(item);
                            }
                        }
                        break;
                }
            }



            // Replaced whole; callers raise ExcludeExecutionPlaces and
            // IsExcludeExecutionPlacesNotEmpty after this call.
            m_ExcludeExecutionPlaces = excludeExecutionPlaces;
        }

        /// <summary>
        /// Keeps the selected phase's ExcludeExecutePlaces in step with the checklist: checking an
        /// entry whose value is 3 adds 3 to it, and unchecking it removes 3. Other property changes
        /// and events arriving with no selected phase are ignored.
        /// </summary>
        private void Item_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (m_SelectedTypicalPhaseInOperation != null && e.PropertyName == "IsChecked")
            {
                CheckedNamedValue item = (CheckedNamedValue)sender;
                int idInOperation = Convert.ToInt32(item.Value);
                if(item.IsChecked)
                {
                    m_SelectedTypicalPhaseInOperation.ExcludeExecutePlaces.Add(idInOperation);
                }
                else
                {
                    m_SelectedTypicalPhaseInOperation.ExcludeExecutePlaces.Remove(idInOperation);
                }
            }
        }

        #region Description
        public string Description
        {
            get
            {
                return TypicalOperation.Description;
            }
            set
            {
                TypicalOperation.Description = value;
            }
        }
        #endregion

        #region DescriptionState
        /// <summary>
        /// Exposes the model's Comment under the name CommentState.
        /// </summary>
        public string CommentState
        {
            get
            {
                return TypicalOperation.Comment;
            }
            set
            {
                TypicalOperation.Comment = value;
            }
        }
        #endregion

        #region LastModifiedDate
        /// <summary>
        /// Read-only, taken from DateLastChange.
        /// </summary>
        public DateTime? LastModifiedDate
        {
            get
            {
                return TypicalOperation.DateLastChange;
            }
        }
        #endregion

        #region State
        /// <summary>
        /// The state enum is exposed as int for binding and cast back on set, so the bound number
        /// must match a TypicalOperationState value.
        /// </summary>
        public int State
        {
            get
            {
                return (int) TypicalOperation.ApplicationState;
            }
            set
            {
                TypicalOperation.ApplicationState = (TypicalOperationState)value;
            }
        }
        #endregion

        #region Flags
        /// <summary>
        /// Converted between MacroOperationFlags and ClassificationOpFlags by numeric value, so the
        /// two enums must use the same bit values for flags to survive the round trip.
        /// </summary>
        public MacroOperationFlags Flags
        {
            get
            {
                return (MacroOperationFlags)TypicalOperation.Flags;
            }
            set
            {
                TypicalOperation.Flags = (ClassificationOpFlags)value;
            }
        }
        #endregion

        #region Parameters
        /// <summary>
        /// Builds a list of the parameters not flagged Deleted on first read and returns that
        /// cached list until ResetParameters clears it.
        /// </summary>
        public object Parameters
        {
            get
            {
                object parameters = m_Parameters;
                if (parameters == null)
                {
                    List<ITypicalOperationParameter> filteredParameters = new List<ITypicalOperationParameter>();
                    foreach (ITypicalOperationParameter parameter in TypicalOperation.Parameters)
                    {
                        if (!parameter.Deleted)
                        {
                            filteredParameters.Add(parameter);
                        }
                    }
                    parameters = filteredParameters;
                    m_Parameters = parameters;
                }
                return parameters;
            }
        }
        #endregion

        /// <summary>
        /// View mode writes nothing; Delete mode calls Delete and every other mode calls Save, each
        /// with the given provider, before the base save runs.
        /// </summary>
        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            if (EditMode != ViewModelEditMode.View)
            {
                if (EditMode == ViewModelEditMode.Delete)
                {
                    TypicalOperation.Delete(provider);
                }
                else
                {
                    TypicalOperation.Save(provider);
                }
            }
            base.VirtOnSave(provider, okCommandParam);
        }

    }
}
