/*
 * Backs the type editor dialog over one RType held for the dialog's lifetime. The constructor
 * picks the working declaration, either a new inherited type or a freshly loaded copy, and may
 * downgrade the mode to View. VirtOnSave writes the declaration back unless the mode is View. The
 * enablement properties derive from the declaration and are re-raised on each of its
 * PropertyChanged events. Table and history realizations are edited through the declaration's
 * Realizations collection, which the Realizations view wraps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using QUARATOR.Business.TypeManager;
using System.Windows.Input;
using QUARATOR.Core;
using QUARATOR.Activity.Core;
using System.Windows;
using QUARATOR.UIFramework;
using QUARATOR.Common;
using QUARATOR.TypeManager;
using QUARATOR.ViewModel.Core;
using System.ComponentModel;
using QUARATOR.ViewModel.Services;
using QUARATOR.ViewModel.TypeManager.Internal.Services;
using QUARATOR.Business.Core;

namespace QUARATOR.ViewModel.TypeManager
{
    public class ClassEditorViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Working declaration. OnClose sets it to null, after which the properties that read it
        /// cannot be used.
        /// </summary>
        private RType m_TypeDecl;


        private RDelegateCommand m_AddTableCommand;
        private RDelegateCommand m_DeleteTableCommand;
        private ICollectionView m_Realizations;

        private RTypeHistoryRealization m_HistoryRealization;
        private Boolean m_HistoryRealizationEnabled;

        public ClassEditorViewModel(IActivity activity, ViewModelEditMode editMode, IType typeDecl)
            : base(activity)
        {
            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = false;
            EditMode = editMode;
            try
            {
                // Дабы иметь возможность работать только с одним экземпляром объекта создавать клонированые объекты определенных типов не
                // используя регулятор.
                if (editMode == ViewModelEditMode.New)
                {
                    // In New mode the passed type must be an RType, and it becomes the parent of
                    // the new declaration.
                    m_TypeDecl = (typeDecl as RType).CreateNewInheritedType();
                }
                else
                {
                    // Other modes load a separate metadata instance by ID instead of editing the
                    // passed object.
                    m_TypeDecl = (RType)RTypePull.CreateMetadataType((Int64)typeDecl.ID, true);
                    // Types with an ID of 11000 or more open in View mode, whatever mode was
                    // requested.
                    if (typeDecl.ID >= 11000)
                    {
                        // перевод в просмотр
                        EditMode = ViewModelEditMode.View;
                    }
                }
                // Existing standard types are read-only unless the program is running in debug
                // mode.
                if (!m_TypeDecl.New && m_TypeDecl.IsStandard && !REnvironment.Current.IsDebug)
                {
                    EditMode = ViewModelEditMode.View;
                }
                m_TypeDecl.PropertyChanged += new PropertyChangedEventHandler(TypeDecl_PropertyChanged);
                // Switches on the final mode, so a mode forced to View gets no title here.
                switch (EditMode)
                {
                    case ViewModelEditMode.Edit:
                        Title = "Редактирование типа";
                        break;
                    case ViewModelEditMode.Delete:
                        Title = "Удаление типа";
                        // Delete mode flags the declaration as deleted up front, so the save on OK
                        // carries that flag.
                        m_TypeDecl.Deleted = true;
                        break;
                    case ViewModelEditMode.New:
                        Title = "Создание типа";
                        break;
                }
            }
            catch (Exception e)
            {
                // Errors are shown and then rethrown, so construction fails.
                ShowErrors(e);
                throw;
            }
        }

        protected override void VirtOnSave(IRSaveProvider provider, Object okCommandParam)
        {
            if (EditMode != ViewModelEditMode.View)
            {
                // View mode skips saving the declaration but still runs the base save.
                m_TypeDecl.Save(provider);
            }
            base.VirtOnSave(provider, okCommandParam);
        }

        protected override Boolean OnCanOkCommand()
        {
            // OK requires the declaration to report unsaved changes.
            return base.OnCanOkCommand() && m_TypeDecl.NeedToSave;
        }

        protected override void OnClose()
        {
            // Exchange takes the declaration once, so unsubscribing happens at most once even if
            // OnClose runs again.
            RType prevDecl = Interlocked.Exchange(ref m_TypeDecl, null);
            if (prevDecl != null)
            {
                prevDecl.PropertyChanged -= new PropertyChangedEventHandler(TypeDecl_PropertyChanged);
            }
            base.OnClose();
        }

        /// <summary>
        /// The three enablement values derive from declaration state, so every declaration change
        /// re-raises all three.
        /// </summary>
        void TypeDecl_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(() => IsStandardEnabled);
            RaisePropertyChanged(() => IsIDEnabled);
            RaisePropertyChanged(() => IsSealedEnabled);
        }

        public Object SelectedType
        {
            get
            {
                return m_TypeDecl;
            }
        }

        public Boolean IsStandardEnabled
        {
            get
            {
                return m_TypeDecl.IsStandardEnabled;
            }
        }

        public Boolean IsIDEnabled
        {
            get
            {
                Boolean res = false;
                // Only new types qualify. The ID is editable when the new type is standard, its
                // parent is standard and debug mode is on; for example, a standard type under a
                // non-standard parent gives false.
                if (m_TypeDecl.New)
                {
                    res = m_TypeDecl.IsStandard;
                    if (m_TypeDecl.ParentType.IsStandard == false)
                    {
                        res = false;
                    }
                    else if (REnvironment.Current.IsDebug == false)
                    {
                        res = false;
                    }
                }
                return res;
            }
        }

        public Boolean IsRealizationVisible
        {
            get
            {
                return !m_TypeDecl.IsStructureType;
            }
        }

        public Boolean IsSealedEnabled
        {
            get
            {
                Boolean res = true;
                // Sealed cannot be toggled once the type has child types.
                if (m_TypeDecl.HasChildren)
                {
                    res = false;
                }
                return res;
            }
        }

        #region Commands

        public ICommand AddTableCommand
        {
            get
            {
                if (m_AddTableCommand == null)
                {
                    m_AddTableCommand = new RDelegateCommand(ExecuteAddTableCommand, CanExecuteAddTableCommand);
                    m_AddTableCommand.Text = "Добавить";
                }
                return m_AddTableCommand;
            }
        }

        public ICommand DeleteTableCommand
        {
            get
            {
                if (m_DeleteTableCommand == null)
                {
                    m_DeleteTableCommand = new RDelegateCommand(ExecuteDeleteTableCommand, CanExecuteDeleteTableCommand);
                    m_DeleteTableCommand.Text = "Удалить";
                }
                return m_DeleteTableCommand;
            }
        }

        #endregion Commands

        protected override void ValidateCommands()
        {
            base.ValidateCommands();
            if (m_DeleteTableCommand != null)
            {
                m_DeleteTableCommand.RaiseCanExecuteChanged();
            }
            if (m_AddTableCommand != null)
            {
                m_AddTableCommand.RaiseCanExecuteChanged();
            }
        }

        #region Add Table Command

        Boolean CanExecuteAddTableCommand(Object param)
        {
            return IsNewObject || IsEditObject;
        }

        void ExecuteAddTableCommand(Object param)
        {
            if (CanExecuteAddTableCommand(param))
            {
                var current = new RTypeTableRealization(m_TypeDecl, true);
                current.New = true;
                // The table inherits the declaration's standard flag. Standard tables also become
                // mandatory and get a three-letter initial name; other tables get a four-letter
                // one.
                current.IsStandard = m_TypeDecl.IsStandard;
                 // Установлен признак только для стандартных таблиц
                if (current.IsStandard)
                {
                    current.Name = "XXX";
                    current.IsMandatory = true;
                }
                else
                {
                    current.Name = "XXXX";
                }
                // Adding to the declaration's Realizations collection attaches the table, and the
                // Realizations view is built over that collection.
                m_TypeDecl.Realizations.Add(current);
            }
        }

        #endregion Add Table Command

        #region HistoryRealization

        /// <summary>
        /// Fetched once and cached. When the declaration has none, a new history realization is
        /// created, marked new, given the declaration's standard flag and added to Realizations, so
        /// reading this property can itself change the declaration.
        /// </summary>
        public ITypeHistoryRealization HistoryRealization
        {
            get
            {
                if (m_HistoryRealization == null)
                {
                    m_HistoryRealization = (RTypeHistoryRealization)m_TypeDecl.HistoryRealization;
                    if (m_HistoryRealization == null)
                    {
                        m_HistoryRealization = new RTypeHistoryRealization(m_TypeDecl, true);
                        m_HistoryRealization.New = true;
                        m_HistoryRealization.IsStandard = m_TypeDecl.IsStandard;
                        m_TypeDecl.Realizations.Add(m_HistoryRealization);
                    }
                    // m_HistoryRealization is assigned before this call because the setter reads
                    // HistoryRealization again; the cached field keeps that read from recursing.
                    HistoryRealizationEnabled = !m_HistoryRealization.Deleted;
                }
                return m_HistoryRealization;
            }
        }

        public Boolean HistoryRealizationEnabled
        {
            get
            {
                return m_HistoryRealizationEnabled;
            }
            set
            {
                m_HistoryRealizationEnabled = value;
                // The enabled state is stored as the inverse of the realization's Deleted flag;
                // reading HistoryRealization here may first create the realization.
                HistoryRealization.Deleted = !value;
                RaisePropertyChanged(() => HistoryRealizationEnabled);
            }
        }

        #endregion HistoryRealization

        #region Delete Table Command

        /// <summary>
        /// Requires a non-empty IList of selected items in which every item is a root realization;
        /// a null or empty selection disables the command.
        /// </summary>
        Boolean CanExecuteDeleteTableCommand(Object param)
        {
            Boolean res = IsNewObject || IsEditObject;
            if (res)
            {
                res = false;
                IList collection = param as IList;
                if ((collection != null) && (collection.Count > 0))
                {
                    res = true;
                    foreach (Object obj in collection)
                    {
                        var typeRealization = obj as ITypeRealization;
                        if (typeRealization.IsRoot == false)
                        {
                            res = false;
                            break;
                        }
                    }
                }
            }
            return res;
        }

        void ExecuteDeleteTableCommand(Object param)
        {
            if (CanExecuteDeleteTableCommand(param))
            {
                IList collection = param as IList;
                foreach (var tableObj in collection)
                {
                    var rl = tableObj as RTypeRealization;
                    // Items are only flagged as deleted, not removed; Refresh makes the view
                    // re-evaluate them.
                    rl.Deleted = true;
                }
                Realizations.Refresh();
            }
        }

        #endregion Delete Table Command

        public ICollectionView Realizations
        {
            get
            {
                if (m_Realizations == null)
                {
                    m_Realizations = m_TypeDecl.Realizations.CreateView();
                    // Cleared so that rows appear in collection order.
                    m_Realizations.SortDescriptions.Clear();
                }
                return m_Realizations;
            }
        }
    }
}
