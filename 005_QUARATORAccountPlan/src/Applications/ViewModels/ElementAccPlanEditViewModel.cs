/*
 * Drives the dialog that creates, edits, views or deletes one account plan element
 * (RAccountingPlanAccount). The activity sets WorkMode, CreateElemLevel and IdAccountingPlan
 * before SelectedElement is first read. On that first read it either builds a new element under a
 * parent or at plan level, or loads the document's primary object. Captions and button states
 * follow WorkMode. OK confirms per mode, and delete is refused while open child elements remain.
 * VirtOnSave then saves or deletes according to WorkMode.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using QUARATOR.ACFramework;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Local;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Financial;
using QUARATOR.ModuleInteractionFramework;
using QUARATOR.PresentationCore.Commands;
using QUARATOR.PresentationCore.ViewModels;
using QUARATOR.Query.Interfaces;
using QUARATOR.XamlControls;


using QUARATOR.AccountPlan.Applications.Activities;
using QUARATOR.AccountPlan.Models;

namespace QUARATOR.AccountPlan.Applications.ViewModels
{
    public class ElementAccPlanEditViewModel : ContextMenuViewModel
    {
        private ElementAccPlanEditActivity _activity;
        /// <summary>
        /// Defaults to Edit until the activity assigns the mode from its parameters.
        /// </summary>
        private WorkMode _mode = WorkMode.Edit;
        private bool _deleteMode;
        private bool _isSaveAsCopyMode;
        private bool _newMode;

        /// <summary>
        /// Element level for creation. Level 1 means a top-level element with no parent, and any
        /// other level is placed under the document's object.
        /// </summary>
        private int _CreateElemLevel;
        private decimal _idAccountingPlan;
        
        public ElementAccPlanEditViewModel(IActivity activity) : base(activity)
        {
            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = false;
            // The cast requires an ElementAccPlanEditActivity, whose ScriptState and Terminate are
            // used when loading fails.
            _activity = (ElementAccPlanEditActivity)Activity;
        }

        public WorkMode WorkMode {
            get{ return _mode; }
            set
            {
                _mode = value;
                RaisePropertyChanged(() => Caption);
                RaisePropertyChanged(() => CancelButtonCaption);
                RaisePropertyChanged(() => OkButtonVisibility);
            }
        }

        public int CreateElemLevel { get{ return _CreateElemLevel; } set { _CreateElemLevel = value;} }

        public decimal IdAccountingPlan { get{ return _idAccountingPlan; } set { _idAccountingPlan = value;} }

        #region SelectedElement

        private RAccountingPlanAccount _selectedElement;

        public RAccountingPlanAccount SelectedElement {
            get {
                // Built or loaded on first read and then cached, so WorkMode and CreateElemLevel
                // must already be set by then.
                if (_selectedElement == null)
                {
                    if (WorkMode == WorkMode.Create)
                    {
                        _selectedElement = _InitNewElement();
                    }
                    else
                    {
                        _selectedElement = _LoadElemFromSS();
                    }
                }
                return _selectedElement;
            }
            set {
                if(_selectedElement != value)
                {
                    _selectedElement = value;
                    RaisePropertyChanged(() => IsReadOnlySelectedElement);
                    RaisePropertyChanged(() => SelectedElement);
                }
            }
        }

        /// <summary>
        /// Always loads the first operation document's primary object. It is used both for editing
        /// and for finding the parent of a new element.
        /// </summary>
        private RAccountingPlanAccount _LoadElemFromSS()
        {
            RAccountingPlanAccount result = null;
            try
            {
                result = new RAccountingPlanAccount();
                result.ID = ScriptState.OperationDocuments[0].PrimaryObjectID;
                result.TypeID = ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
                result.Load();
            }
            catch (Exception)
            {
                _activity.ScriptState.AddError("GL001",ScriptState.OperationDocuments[0].PrimaryObjectID.ToString());
                _activity.Terminate();
            }
            return result;
        }

        /// <summary>
        /// Creates an unsaved element with status 1, beginning on the current operation date, at
        /// level CreateElemLevel.
        /// </summary>
        private RAccountingPlanAccount _InitNewElement()
        {
            RAccountingPlanAccount result = new RAccountingPlanAccount();
            result.New = true;
            result.IntAccountStatus = 1;
            result.AccountNodeBeginDate = REnvironment.Current.OperDate;
            result.IntElementLevel = CreateElemLevel;
            // Example: level 1 with plan 5 gives ParentAccountId -1 and AccountingPlanId 5. Level
            // 3 takes both the parent ID and the plan from the document's element.
            if (CreateElemLevel == 1)
            {
                result.ParentAccountId = -1;
                result.AccountingPlanId = IdAccountingPlan;
            }
            else
            {
                // Loads a separate instance of the document's element only to read its ID and
                // plan. If that load fails, the activity has already been terminated.
                RAccountingPlanAccount parentElement = _LoadElemFromSS();
                result.ParentAccountId = parentElement.ID;
                result.AccountingPlanId = parentElement.AccountingPlanId;
            }
            return result;
        }

        #endregion

        #region Views and Properties

        public bool DeleteMode
        {
            get { return _deleteMode; }
            set
            {
                _deleteMode = value;
                RaisePropertyChanged("DeleteMode");
            }
        }

        public bool IsSaveAsCopyMode
        {
            get { return _isSaveAsCopyMode; }
            set
            {
                _isSaveAsCopyMode = value;
                RaisePropertyChanged("IsSaveAsCopyMode");
            }
        }

        public bool IsNewMode
        {
            get { return _newMode; }
            set
            {
                _newMode = value;
                RaisePropertyChanged("NewMode");
            }
        }

        public bool IsNewOrSaveAsCopy { get{ return IsNewMode || IsSaveAsCopyMode; } }

        /// <summary>
        /// Unlike the group name dialog, the element's number and name are appended in every mode,
        /// including Create. For example, Edit gives "Редактирование. " followed by
        /// AccountNumberAndName.
        /// </summary>
        public string Caption
        {
            get{
                var str = new StringBuilder();
                switch(WorkMode){
                    case WorkMode.Create: str.Append("Создание. "); break;
                    case WorkMode.Delete: str.Append("Удаление. "); break;
                    case WorkMode.Edit: str.Append("Редактирование. "); break;
                    case WorkMode.Read: str.Append("Просмотр. "); break;
                }
                if(SelectedElement != null) str.Append(SelectedElement.AccountNumberAndName);
                return str.ToString();
            }    
        }

        public bool IsReadOnlySelectedElement {
            get{
                // Editable only in Edit or Create mode, and only when an element exists.
                return SelectedElement == null || (WorkMode != WorkMode.Edit && WorkMode != WorkMode.Create);
            }
        }
        
        public bool IsDebug { get{ return REnvironment.Current.IsDebug; } }

        #region Buttons

        public string OkButtonCaption
        {
            get{
                var result = 
                    WorkMode == WorkMode.Create?"Создать":
                    WorkMode == WorkMode.Delete?"Удалить":
                    "Сохранить";
                return result;
            }
        }

        public Visibility OkButtonVisibility
        {
            get
            {
                return WorkMode == WorkMode.Read ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        protected override bool OnCanOkCommand()
        {
            // Delete needs only an element. Edit and Create also need unsaved changes.
            bool result = base.OnCanOkCommand() && SelectedElement != null;
            if(WorkMode != WorkMode.Delete)
            {
                result = result && SelectedElement.NeedToSave;
            }
            return result;
        }

        public string CancelButtonCaption
        {
            get{
                return (WorkMode == WorkMode.Read) ? "Закрыть" : "Отмена";
            }
        }

        protected override void OnCloseCommand()
        {
            bool needToClose = true;
            // Only the editing modes can hold unsaved changes, so Read and Delete close without
            // asking.
            if (WorkMode == WorkMode.Edit || WorkMode == WorkMode.Create)
            {
                if (SelectedElement != null && SelectedElement.NeedToSave)
                {
                    // No is the default answer, and choosing it keeps the dialog open.
                    var mbr = MessageBox.Show("Есть не сохраненные изменения. Вы действительно хотите прервать редактирование?",
                                            "Подтверждение операции",
                                            MessageBoxButton.YesNo,
                                            MessageBoxImage.Question,
                                            MessageBoxResult.No);
                    if (mbr == MessageBoxResult.No)
                        needToClose = false;
                }
            }
            if(needToClose)
            {
                base.OnCloseCommand();
            }
        }

        /// <summary>
        /// Errors are cleared in OnClose, so they are dropped on every close path that reaches it,
        /// not only on the close command.
        /// </summary>
        protected override void OnClose()
        {
            ErrorCollection.Clear();
            base.OnClose();
        }

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            if(SelectedElement != null)
            {
                // Read mode writes nothing, but the base save still runs in every mode.
                switch(WorkMode)
                {
                    case WorkMode.Edit:
                    case WorkMode.Create:
                        SelectedElement.Save(provider);
                        break;
                    case WorkMode.Delete:
                        SelectedElement.Delete(provider);
                        break;
                }
            }
            base.VirtOnSave(provider, okCommandParam);
        }

        protected override void OnOkCommand()
        {
            // Stays false unless the user confirms, so the base OK runs only after a Yes.
            bool needToClose = false;
            if(SelectedElement != null)
            {
                string str = string.Empty;
                MessageBoxResult mbr = MessageBoxResult.None;
                switch(WorkMode)
                {
                    case WorkMode.Edit:
                        if(SelectedElement.NeedToSave)
                        {
                            str = "Вы действительно хотите сохранить изменения Элемента плана счетов?";
                            mbr = MessageBox.Show(str,
                                            "Подтверждение операции",
                                            MessageBoxButton.YesNo,
                                            MessageBoxImage.Question,
                                            MessageBoxResult.No);
                            needToClose = mbr == MessageBoxResult.Yes;
                        }
                        break;
                    case WorkMode.Create:
                        if(SelectedElement.NeedToSave)
                        {
                            str = "Вы действительно хотите создать новый Элемент плана счетов?";
                            mbr = MessageBox.Show(str,
                                            "Подтверждение операции",
                                            MessageBoxButton.YesNo,
                                            MessageBoxImage.Question,
                                            MessageBoxResult.No);
                            needToClose = mbr == MessageBoxResult.Yes;
                        }
                        break;
                    case WorkMode.Delete:
                        // Counts child elements with status 1, the status _InitNewElement gives
                        // new elements. One such child blocks the delete.
                        int opened = SelectedElement.Elements.Count(elem => elem.IntAccountStatus == 1);
                        if (opened != 0)
                        {
                            str = string.Format("Невозможно удалить элемент плана счетов \"{0}\". Существуют открытые дочерние элементы плана счетов.", SelectedElement.AccountNumberAndName);
                            MessageBox.Show(str,
                                            "Ошибка удаления элемента плана счетов",
                                            MessageBoxButton.OK,
                                            MessageBoxImage.Error);
                            // Switching to Read collapses the OK button and relabels Cancel as
                            // "Закрыть" through the WorkMode setter's notifications. The dialog
                            // stays open.
                            WorkMode = WorkMode.Read;
                        }
                        else
                        {
                            str = "Вы действительно хотите удалить Элемент плана счетов?";
                            mbr = MessageBox.Show(str,
                                            "Подтверждение операции",
                                            MessageBoxButton.YesNo,
                                            MessageBoxImage.Question,
                                            MessageBoxResult.No);
                            needToClose = mbr == MessageBoxResult.Yes;
                        }
                        break;
                }
            }
            // The blocked delete path leaves this false, so nothing is saved or deleted.
            if (needToClose)
                base.OnOkCommand();
        }

        #endregion

        #endregion
    }
}
