/*
 * Drives the dialog that creates, edits, views or deletes one group account name (RAccountType).
 * The activity sets WorkMode first. SelectedAcgn then builds a new object or loads one on first
 * read, and it caches that object along with its original IsSaldo flag. The captions, button
 * states and read-only flag are all derived from WorkMode and SelectedAcgn. OK asks for
 * confirmation per mode and only then calls the base OK. Saving goes through VirtOnSave, which
 * saves or deletes the object according to WorkMode.
 */
using System;
using System.Collections.Generic;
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
using QUARATOR.View.Core;
using QUARATOR.XamlControls;


using QUARATOR.AccountPlan.Applications.Activities;
using QUARATOR.AccountPlan.Models;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.AccountPlan.Applications.ViewModels
{
    public class AcgnEditViewModel : ContextMenuViewModel
    {
        private AcgnEditActivity _activity;
        private RAccountType _selectedAcgn;
        /// <summary>
        /// Member type IDs parsed from the activity's listMBST parameter. It is filled once in the
        /// constructor.
        /// </summary>
        private List<Int64> _listMbst = new List<long>();
        private WorkMode _mode;
        private bool _deleteMode;
        private bool _isSaveAsCopyMode;
        private bool _newMode;
        /// <summary>
        /// IsSaldo as it was when the object was loaded or assigned. OnOkCommand compares it with
        /// the current flag to warn before balance keeping is switched off.
        /// </summary>
        private bool _isSaldoOriginal;
        
        public AcgnEditViewModel(IActivity activity) : base(activity)
        {
            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = false;
            // The cast requires the activity to be an AcgnEditActivity; _initListMBST and the
            // loaders read its parameters through this field.
            _activity = (AcgnEditActivity)Activity;
            _initListMBST();
        }

        public WorkMode WorkMode
        {
            get{ return _mode; }
            // Each assignment notifies the mode-dependent captions and the OK button visibility so
            // the view refreshes them.
            set
            {
                _mode = value;
                RaisePropertyChanged(() => Caption);
                RaisePropertyChanged(() => CancelButtonCaption);
                RaisePropertyChanged(() => OkButtonVisibility);
            }
        }

        #region SelectedParam

        public RAccountType SelectedAcgn
        {
            // Built only once. Because the result is cached, changing WorkMode afterwards neither
            // reloads nor rebuilds the object.
            get
            {
                if (_selectedAcgn == null)
                {
                    if (WorkMode == WorkMode.Create)
                    {
                        _selectedAcgn = _InitNewAcgn();
                    }
                    else
                    {
                        _selectedAcgn = _LoadAcgnFromSS();
                    }
                    // If loading failed, the unloaded instance or null is returned; the flag is read only when present.
                    if (_selectedAcgn != null)
                        _isSaldoOriginal = _selectedAcgn.IsSaldo;
                }
                return _selectedAcgn;
            }
            set
            {
                // Assigning a new object also resets the saldo baseline, so the change warning
                // compares against the assigned object's flag.
                if (_selectedAcgn != value)
                {
                    _selectedAcgn = value;
                    _isSaldoOriginal = _selectedAcgn.IsSaldo;
                    RaisePropertyChanged(() => IsReadOnlySelectedAcgn);
                    RaisePropertyChanged(() => SelectedAcgn);
                }
            }
        }

        /// <summary>
        /// With no operation documents, the ID comes from the ACGN parameter with a fixed type.
        /// Otherwise it comes from the primary object of the first document.
        /// </summary>
        private RAccountType _LoadAcgnFromSS()
        {
            RAccountType result = null;
            var id = 0M;
            var typeId = 0L;
            try
            {
                if ( ScriptState.OperationDocuments.Count == 0 )
                {
                    id = _activity.ACGN.Value.Value;
                    typeId = 920L; // Тип объекта "Групповое имя счета"
                }
                else
                {
                    id = ScriptState.OperationDocuments[0].PrimaryObjectID;
                    typeId = ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
                }
                result = new RAccountType();
                result.ID = id;
                result.TypeID = typeId;
                result.Load();
            }
            catch (Exception )
            {
                _activity.ScriptState.AddError("GN001", id.ToString());
                _activity.Terminate();
            }
            return result;
        }

        /// <summary>
        /// Builds an unsaved, active object. MemberType is copied from Mbst only when that
        /// parameter is present and numeric; otherwise it keeps its default.
        /// </summary>
        private RAccountType _InitNewAcgn()
        {
            RAccountType result = new RAccountType();
            result.New = true;
            result.Sost = RAccountTypeState.Active;
            if (!_activity.Mbst.IsNull && _activity.Mbst.IsNumber)
            {
                result.MemberType = Convert.ToInt64(_activity.Mbst.Value);
            }
            return result;
        }
        #endregion

        #region Views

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

        /// <summary>
        /// Computed only, with no change notification of its own.
        /// </summary>
        public bool IsNewOrSaveAsCopy { get{ return IsNewMode || IsSaveAsCopyMode; } }

        public List<Int64> ListMbst{ get{ return _listMbst; } }

        /// <summary>
        /// Mode prefix, then for non-create modes the name and an optional comment. For example,
        /// Edit with Name "A" and Comment "B" gives "Редактирование. A - B", while an empty comment
        /// omits " - ". Reading this triggers the lazy load of SelectedAcgn.
        /// </summary>
        public string Caption
        {
            get{
                var str = new StringBuilder();
                switch(WorkMode){
                    case WorkMode.Create: str.Append("Создание нового Группового имени."); break;
                    case WorkMode.Delete: str.Append("Удаление. "); break;
                    case WorkMode.Edit: str.Append("Редактирование. "); break;
                    case WorkMode.Read: str.Append("Просмотр. "); break;
                }
                if(SelectedAcgn != null && WorkMode != WorkMode.Create)
                {
                    str.Append(SelectedAcgn.Name);
                    if( ! string.IsNullOrEmpty(SelectedAcgn.Comment) )
                    {
                        str.Append(" - ");
                        str.Append(SelectedAcgn.Comment);
                    }
                }
                return str.ToString();
            }    
        }

        public bool IsReadOnlySelectedAcgn {
            get{
                // Editable only in Edit or Create mode, and only when an object exists.
                return SelectedAcgn == null || (WorkMode != WorkMode.Edit && WorkMode != WorkMode.Create);
            }
        }
        
        public bool IsDebug { get{ return REnvironment.Current.IsDebug; } }

        public string OkButtonCaption
        {
            get{
                // Read mode also falls through to "Сохранить", but the button is collapsed in that
                // mode.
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
            // Delete needs only an object. Edit and Create also need pending changes, so OK stays
            // disabled until something is modified.
            bool result = base.OnCanOkCommand() && SelectedAcgn != null;
            if(WorkMode != WorkMode.Delete)
            {
                result = result && SelectedAcgn.NeedToSave;
            }
            return result;
        }

        public string CancelButtonCaption
        {
            get{
                return (WorkMode == WorkMode.Read) ? "Закрыть" : "Отмена";
            }
        }

        #endregion

        #region MbstList
        
        /// <summary>
        /// Parses a comma-separated listMBST such as "10,,20" into [10, 20], dropping empty
        /// entries. A non-numeric entry makes Convert.ToInt64 throw, leaving the list partly
        /// filled. Every path ends by notifying ListMbst.
        /// </summary>
        private void _initListMBST()
        {
            _listMbst.Clear();
            var listStr = _activity.listMBST.IsNull ? string.Empty : _activity.listMBST.Value;
            if(string.IsNullOrEmpty(listStr))
            {
                NotifyPropertyChanged(() => ListMbst);
                return;
            }
            var mbstStrings = listStr.Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries);
            if( mbstStrings.Length == 0 )
            {
                NotifyPropertyChanged(() => ListMbst);
                return;
            }
            foreach(var mbst in mbstStrings)
            {
                _listMbst.Add(Convert.ToInt64( mbst ));
            }
            NotifyPropertyChanged(() => ListMbst);
        }

        #endregion

        #region OkCancelCommands

        protected override void OnCloseCommand()
        {
            bool needToClose = true;
            // Only the editing modes can hold unsaved changes, so Read and Delete close without
            // asking.
            if (WorkMode == WorkMode.Edit || WorkMode == WorkMode.Create)
            {
                if (SelectedAcgn != null && SelectedAcgn.NeedToSave)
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
                // Errors are cleared only when the dialog actually closes.
                ErrorCollection.Clear();
                base.OnCloseCommand();
            }
        }

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            if(SelectedAcgn != null)
            {
                // Read mode writes nothing, but the base save still runs in every mode.
                switch(WorkMode)
                {
                    case WorkMode.Edit:
                    case WorkMode.Create:
                        SelectedAcgn.Save(provider);
                        break;
                    case WorkMode.Delete:
                        // Deletion goes through DeleteAccountType on the same provider as a save.
                        SelectedAcgn.DeleteAccountType(provider);
                        break;
                }
            }
            base.VirtOnSave(provider, okCommandParam);
        }

        protected override void OnOkCommand()
        {
            // Stays false unless the user confirms. The base OK, which leads to saving, therefore
            // never runs in Read mode or without an object, and in Edit or Create it also needs
            // pending changes.
            bool needToClose = false;
            if(SelectedAcgn != null)
            {
                string str = string.Empty;
                MessageBoxServiceResult mbr = MessageBoxServiceResult.None;
                switch(WorkMode)
                {
                    case WorkMode.Edit:
                        if (SelectedAcgn.NeedToSave)
                        {
                            // Warns only when IsSaldo was originally true and is now false.
                            // Switching it on, or leaving it unchanged, skips this step and goes
                            // straight to the normal confirmation.
                            if (_isSaldoOriginal && _isSaldoOriginal != SelectedAcgn.IsSaldo)
                            {
                                var sqr = this.ShowMessageWindow("Внимание!\nВы поменяли значение флага 'Вести остаток'.\nОстатки и обороты по счетам этого группового имени расчитываться не будут.\nВы уверенны в своих действиях?",
                                                                 "Групповое имя счёта. Расчет оборотов.",
                                                                 MessageBoxServiceButton.YesNo,
                                                                 MessageBoxServiceImage.Warning);
                                needToClose = (sqr == MessageBoxServiceResult.Yes);
                            }
                            else needToClose = true;
                            // A Yes on the warning leads to a second confirmation, and both must
                            // be Yes before the base OK runs.
                            if (needToClose)
                            {
                                str = "Вы действительно хотите сохранить изменения в Групповом имени?";
                                mbr = this.ShowMessageWindow(str,
                                                "Подтверждение операции",
                                                MessageBoxServiceButton.YesNo,
                                                MessageBoxServiceImage.Question);
                                needToClose = mbr == MessageBoxServiceResult.Yes;
                            }
                        }
                        break;
                    case WorkMode.Create:
                        if(SelectedAcgn.NeedToSave)
                        {
                            str = "Вы действительно хотите создать новое Групповое имя?";
                            mbr = this.ShowMessageWindow(str,
                                            "Подтверждение операции",
                                            MessageBoxServiceButton.YesNo,
                                            MessageBoxServiceImage.Question);
                            needToClose = mbr == MessageBoxServiceResult.Yes;
                        }
                        break;
                    case WorkMode.Delete:
                        // Delete asks even when nothing was changed, matching OnCanOkCommand.
                        str = "Вы действительно хотите удалить Групповое имя?";
                        mbr = this.ShowMessageWindow(str,
                                        "Подтверждение операции",
                                        MessageBoxServiceButton.YesNo,
                                        MessageBoxServiceImage.Question);
                        needToClose = mbr == MessageBoxServiceResult.Yes;
                        break;
                }
            }
            if (needToClose)
                base.OnOkCommand();
        }

        #endregion
    }
}
