/*
 * Edits the ordered list of contact-information types that belong to one owner type, in a dialog
 * whose view holds a DataGrid. An existing document loads its owner type and list from the first
 * operation document, while a new one starts empty and offers only owner types not yet used. Up,
 * down, add and delete commands change SortOrder values in the shared ContactInfoTypeCollection,
 * and most of them rebind the grid. Deletions of saved rows wait in ContactsToDelete until OK
 * validates the list; then, in edit mode, VirtOnSave saves the changed rows and deletes the
 * pending ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Core;
using QUARATOR.Collection;
using QUARATOR.Settings;
using QUARATOR.View.Core;
using QUARATOR.View.XamlControls.Dialogs;
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.XamlControls.DocumentWindows;
using QUARATOR.Common;
using QUARATOR.Check;
using QUARATOR.Exchange.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.BusinessHelper.BankApi;
using QUARATOR.BusinessApi.BookkeeperService;
using QUARATOR.BusinessApi.FMONet.OperUtilService;
using QUARATOR.BusinessApi.FMONet.ObjectModel;
using System.Windows.Input;
using System.Windows.Markup;
using QUARATOR.TypeManager;
using System.Windows.Controls;

namespace QUARATOR.Business.Address.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Several properties cache their value on first read, and that value depends on IsNew, so
    /// IsNew must be set before the collection, list or selection properties are first read.
    /// </summary>
    internal class ContactTypeViewModel : RBaseEditablePhaseViewModel
    {
        public ContactTypeViewModel(QUARATOR.Activity.Core.IActivity activity) : base(activity)
        {
            // Sets the base class's standard confirmation handling, with no question asked when OK
            // is pressed.
            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = false;
        }

        private RDelegateCommand m_UpCommand;
        private RDelegateCommand m_DownCommand;
        private RDelegateCommand m_AddTypeCommand;
        private RDelegateCommand m_DeleteTypeCommand;

        /// <summary>
        /// Holds saved types that the delete command flagged as Deleted; UndoRemove restores them,
        /// and VirtOnSave deletes them through the provider and then empties the list.
        /// </summary>
        private List<RContactInfoType> ContactsToDelete = new List<RContactInfoType>();

        /// <summary>
        /// Looked up again on each access by casting the activity and its view and finding the
        /// first DataGrid inside it. Both casts require a ContactTypeActivity whose view is a
        /// ContactTypeView.
        /// </summary>
        private DataGrid dataGrid
        {
            get
            {
                QUARATOR.Business.Address.DALDAVEL.Applications.Activities.ContactTypeActivity contactTypeActivity = base.Activity as QUARATOR.Business.Address.DALDAVEL.Applications.Activities.ContactTypeActivity;
                QUARATOR.Business.Address.DALDAVEL.Applications.Presentation.ContactTypeView view = contactTypeActivity.View as QUARATOR.Business.Address.DALDAVEL.Applications.Presentation.ContactTypeView;
                return QUARATOR.View.Core.Helper.FindFirstChildElement<DataGrid>(view);
            }
        }

        public ICommand UpCommand
        {
            get
            {
                // Each command is created once, on first read; the second null check inside the
                // lock stops two threads that passed the first check from each creating one.
                if (m_UpCommand == null)
                {
                    lock (SyncObject)
                    {
                        if (m_UpCommand == null)
                            m_UpCommand = new RDelegateCommand(() => { OnUpCommand(); });
                    }
                }
                return m_UpCommand;
            }
        }

        public ICommand DownCommand
        {
            get
            {
                if (m_DownCommand == null)
                {
                    lock (SyncObject)
                    {
                        if (m_DownCommand == null)
                            m_DownCommand = new RDelegateCommand(() => { OnDownCommand(); });
                    }
                }
                return m_DownCommand;
            }
        }

        public ICommand AddTypeCommand
        {
            get
            {
                if (m_AddTypeCommand == null)
                {
                    lock (SyncObject)
                    {
                        if (m_AddTypeCommand == null)
                            m_AddTypeCommand = new RDelegateCommand(() => { OnAddTypeCommand(); });
                    }
                }
                return m_AddTypeCommand;
            }
        }

        public ICommand DeleteTypeCommand
        {
            get
            {
                if (m_DeleteTypeCommand == null)
                {
                    lock (SyncObject)
                    {
                        if (m_DeleteTypeCommand == null)
                            m_DeleteTypeCommand = new RDelegateCommand(() => { OnDeleteTypeCommand(); });
                    }
                }
                return m_DeleteTypeCommand;
            }
        }


        private RContactInfoTypeShort _SelectedContactInfo;
        /// <summary>
        /// Read only while IsNew is true; for an existing document the owner type comes from the
        /// operation document instead.
        /// </summary>
        private decimal _OwnerTypeID;

        private RContactInfoTypeCollection _ContactInfoTypeCollection;

        private List<OwnerType> _OwnerTypeList;

        public RContactInfoTypeShort SelectedContactInfo
        {
            get
            {
                // For an existing document this is built once from the primary object ID of the
                // first operation document; for a new one it stays null.
                if (_SelectedContactInfo == null && IsNew == false)
                {
                    _SelectedContactInfo = new RContactInfoTypeShort(ScriptState.OperationDocuments[0].PrimaryObjectID);
                }
                return _SelectedContactInfo;
            }
        }

        public decimal OwnerTypeID
        {
            get
            {
                if (!IsNew)
                {
                    // When the primary object type ID is 1194, the primary object ID itself is the
                    // owner type ID. Otherwise the owner type is read from the contact info type
                    // that SelectedContactInfo loads.
                    if (ScriptState.OperationDocuments[0].PrimaryObjectTypeID == 1194)
                    {
                        return ScriptState.OperationDocuments[0].PrimaryObjectID;
                    }
                    else
                    {
                        return SelectedContactInfo.OwnerTypeID;
                    }
                }
                else
                {
                    return _OwnerTypeID;
                }
            }
            set
            {
                // The stored value only matters while IsNew is true, because the getter ignores it
                // for existing documents.
                _OwnerTypeID = value;
                NotifyPropertyChanged("OwnerTypeID");
            }
        }

        public RContactInfoTypeCollection ContactInfoTypeCollection
        {
            get
            {
                // Loaded on first read: the owner's types for an existing document, or an empty
                // collection for a new one. The setter raises no change notice, so each caller
                // that replaces the collection also reassigns the grid's ItemsSource.
                if (_ContactInfoTypeCollection == null)
                {
                    if (!IsNew)
                    {
                        _ContactInfoTypeCollection = RAddressCollectionPull.GetContactInfoTypeCollection_2(OwnerTypeID);
                    }
                    else
                    {
                        _ContactInfoTypeCollection = RAddressCollectionPull.GetEmptyContactInfoTypeCollection();
                    }
                }
                return _ContactInfoTypeCollection;
            }
            set
            {
                _ContactInfoTypeCollection = value;
            }
        }

        public List<OwnerType> OwnerTypeList
        {
            get
            {
                // Cached on first read. For a new document, owner types whose IDs appear in
                // UsedOwnerTypes are left out. For an existing document every owner type is
                // listed, which lets GetOwnerType find the current owner's name.
                if (_OwnerTypeList == null)
                {
                    _OwnerTypeList = new List<OwnerType>();
                    OwnerTypes entries = OwnerTypes.GetOwnerTypes();
                    if (IsNew)
                    {
                        UsedOwnerTypes usedOwnerTypes = new UsedOwnerTypes();
                        List<decimal> usedIDs = usedOwnerTypes.GetIds();
                        foreach (OwnerType el in entries)
                        {
                            if (!usedIDs.Contains(el.ID))
                            {
                                _OwnerTypeList.Add(el);
                            }
                        }
                    }
                    else
                    {
                        foreach (OwnerType el in entries)
                        {
                            _OwnerTypeList.Add(el);
                        }
                    }
                }
                return _OwnerTypeList;
            }
        }

        private bool bIsNew = false;
        public bool IsNew
        {
            get { return bIsNew; }
            set { bIsNew = value; RaisePropertyChanged("IsNew"); }
        }

        private bool bIsEditMode = false;
        public bool IsEditMode
        {
            get { return this.bIsEditMode; }
            set
            {
                bIsEditMode = value;
                RaisePropertyChanged("IsEditMode");
            }
        }

        public bool IsReadOnly
        {
            // Derived from IsEditMode on every read, together with IsEnabled and CancelButtonText.
            get { return !IsEditMode; }
        }

        public bool IsEnabled
        {
            get { return !IsReadOnly; }
        }

        public bool IsDebugMode
        {
            get { return QUARATOR.Common.REnvironment.Current.IsDebug; }
        }

        public string CancelButtonText
        {
            get
            {
                // The caption reads close in read-only mode and cancel while editing.
                if (IsReadOnly)
                {
                    return "Закрыть";
                }
                return "Отменить";
            }
        }

        /// <summary>
        /// Moves the selected row up one place by swapping its SortOrder with the row above, then
        /// rebuilds the collection through ReOrderContactInfoTypeCollection and rebinds the grid.
        /// For example, if the row at index 2 has order 3 and the row above has order 2, they swap
        /// to 2 and 3. Without a selection nothing happens, and on the first row the grid only gets
        /// focus back.
        /// </summary>
        private void OnUpCommand()
        {
            if (dataGrid.SelectedIndex == -1)
            {
                return;
            }
            if (dataGrid.SelectedIndex == 0)
            {
                dataGrid.Focus();
                return;
            }
            RContactInfoType selItem = (RContactInfoType)dataGrid.SelectedItem;
            // The grid's selected index is used directly on the collection, which holds as long as
            // the grid stays bound to ContactInfoTypeCollection.
            RContactInfoType prevItem = ContactInfoTypeCollection[dataGrid.SelectedIndex - 1];

            decimal? tmp = selItem.SortOrder;
            selItem.SortOrder = prevItem.SortOrder;
            prevItem.SortOrder = tmp;

            dataGrid.ItemsSource = ContactInfoTypeCollection = RAddressCollectionPull.ReOrderContactInfoTypeCollection(ContactInfoTypeCollection, OwnerTypeID);
            // Reselects the moved row, so that pressing the command again keeps moving the same
            // row.
            dataGrid.SelectedItem = selItem;
            dataGrid.Focus();
        }

        /// <summary>
        /// Mirrors OnUpCommand, with the last row, checked against the collection count, as the
        /// boundary.
        /// </summary>
        private void OnDownCommand()
        {
            if (dataGrid.SelectedIndex == -1)
            {
                return;
            }
            if (dataGrid.SelectedIndex == ContactInfoTypeCollection.Count - 1)
            {
                dataGrid.Focus();
                return;
            }
            RContactInfoType selItem = (RContactInfoType)dataGrid.SelectedItem;
            RContactInfoType nextItem = ContactInfoTypeCollection[dataGrid.SelectedIndex + 1];

            decimal? tmp = selItem.SortOrder;
            selItem.SortOrder = nextItem.SortOrder;
            nextItem.SortOrder = tmp;

            dataGrid.ItemsSource = ContactInfoTypeCollection = RAddressCollectionPull.ReOrderContactInfoTypeCollection(ContactInfoTypeCollection, OwnerTypeID);
            dataGrid.SelectedItem = selItem;
            dataGrid.Focus();
        }

        /// <summary>
        /// Creates a type for the current owner and inserts it at index 1, just below the first
        /// row, or adds it alone to an empty list. It then renumbers every row from 1: rows A and B
        /// become A, new, B with orders 1, 2 and 3. Unlike the move commands, it does not rebind
        /// the grid.
        /// </summary>
        private void OnAddTypeCommand()
        {
            RContactInfoType newItem = new RContactInfoType();

            newItem.Create(OwnerTypeID);
            if (ContactInfoTypeCollection.Count == 0)
            {
                ContactInfoTypeCollection.Add(newItem);
            }
            else
            {
                ContactInfoTypeCollection.Insert(1, newItem);
            }

            for (int i = 0; i < ContactInfoTypeCollection.Count; i++)
            {
                ContactInfoTypeCollection[i].SortOrder = i + 1;
            }

            dataGrid.SelectedItem = newItem;
            dataGrid.Focus();
        }

        /// <summary>
        /// Rows with ID 0 are removed at once and the rest are renumbered, with no prompt and no
        /// entry in ContactsToDelete. Any other row needs a confirmation, and a second one when
        /// RContactInfoTypeUsedCount reports the type in use. The row is then flagged, queued and
        /// the collection is rebuilt for the grid.
        /// </summary>
        private void OnDeleteTypeCommand()
        {
            if (dataGrid.SelectedIndex == -1)
            {
                return;
            }
            RContactInfoType selItem = (RContactInfoType)dataGrid.SelectedItem;
            if (selItem.ID == 0)
            {
                ContactInfoTypeCollection.Remove(selItem);
                for (int i = 0; i < ContactInfoTypeCollection.Count; i++)
                {
                    ContactInfoTypeCollection[i].SortOrder = i + 1;
                }

                return;
            }
            MessageBoxServiceResult result = ShowMessageWindow("Вы действительно хотите удалить этот тип контактной информации?", "Удаление типа контактной информации", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question);
            if (result == MessageBoxServiceResult.No)
            {
                dataGrid.Focus();
                return;
            }
            RContactInfoTypeUsedCount RContactInfoTypeUsedCount = new RContactInfoTypeUsedCount(selItem.ID);
            RContactInfoTypeUsedCount.Execute();
            if (RContactInfoTypeUsedCount.Count > 0)
            {
                result = ShowMessageWindow(string.Format("Удаляемый тип контактной информации присутствует {0} раз в регистрации адресов объектов! Продолжить удаление?", RContactInfoTypeUsedCount.Count), "Удаление типа контактной информации", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question);
                if (result == MessageBoxServiceResult.No)
                {
                    dataGrid.Focus();
                    return;
                }
            }
            // The row is flagged rather than removed here, and queued so that UndoRemove can
            // restore it or VirtOnSave can delete it.
            selItem.Deleted = true;
            ContactsToDelete.Add(selItem);
            dataGrid.ItemsSource = ContactInfoTypeCollection = RAddressCollectionPull.ReOrderContactInfoTypeCollection(ContactInfoTypeCollection, OwnerTypeID);
        }

        /// <summary>
        /// Gives the owner type's name for messages, or an empty string when no owner type is set.
        /// First throws unless OwnerTypeList contains the ID.
        /// </summary>
        private string GetOwnerType()
        {
            if (OwnerTypeID == 0)
            {
                return "";
            }
            OwnerType ownerType = this.OwnerTypeList.First(p => p.ID == OwnerTypeID);
            return ownerType.Name;
        }

        /// <summary>
        /// Drops every pending deletion: it clears the Deleted flags, appends the rows to the end
        /// of the collection, renumbers all rows from 1 and rebinds the grid.
        /// </summary>
        private void UndoRemove()
        {
            foreach (RContactInfoType ct in ContactsToDelete)
            {
                ct.Deleted = false;
                ContactInfoTypeCollection.Add(ct);
            }
            ContactsToDelete.Clear();
            for (int i = 0; i < ContactInfoTypeCollection.Count; i++)
            {
                ContactInfoTypeCollection[i].SortOrder = i + 1;
            }
            dataGrid.ItemsSource = ContactInfoTypeCollection = RAddressCollectionPull.ReOrderContactInfoTypeCollection(ContactInfoTypeCollection, OwnerTypeID);
        }

        /// <summary>
        /// Validates before handing over to the base OK handling. A new list needs an owner type,
        /// which is then copied to every row, and the list must not be empty. Errors are gathered
        /// so that all of them are shown together, and base.OnOkCommand runs only when there are
        /// none.
        /// </summary>
        protected override void OnOkCommand()
        {
            bool bAllowSave = true;
            RErrorCollection errorList = new RErrorCollection();

            if (IsNew)
            {
                if (this.OwnerTypeID == 0)
                {
                    errorList.Add(new RError("", "Не указан статус объекта"));
                }
                else
                {
                    foreach (RContactInfoType ct in ContactInfoTypeCollection)
                    {
                        // Rows added before the owner type was changed still carry the old ID, so
                        // every row gets the final choice here.
                        ct.OwnerTypeID = OwnerTypeID;
                    }
                }
            }

            if (ContactInfoTypeCollection.Count == 0)
            {
                errorList.Add(new RError("", "Не задан ни один из типов контактной информации"));
            }

            // Queued deletions are checked again at OK time in a standard message box whose
            // default is No. A single refusal undoes every pending deletion, not just this one,
            // and stops without saving or showing errors.
            foreach (RContactInfoType ct in ContactsToDelete)
            {
                RContactInfoTypeUsedCount RContactInfoTypeUsedCount = new RContactInfoTypeUsedCount(ct.ID);
                RContactInfoTypeUsedCount.Execute();
                if (RContactInfoTypeUsedCount.Count > 0)
                {
                    string ctrlMsg = string.Format("Подтвердите удаление уже заведённых значений типа контактной информации '{0}' для объекта '{1}'", ct.Name, GetOwnerType());
                    System.Windows.MessageBoxResult ctrlResult =
                    System.Windows.MessageBox.Show(
                        ctrlMsg, "Удаление типа контактной информации", System.Windows.MessageBoxButton.YesNo,
                        System.Windows.MessageBoxImage.Question,
                        System.Windows.MessageBoxResult.No);
                    if (ctrlResult == System.Windows.MessageBoxResult.No)
                    {
                        UndoRemove();
                        return;
                    }
                }
            }

            // Names must be present and unique across all rows, and among rows marked
            // ForNotification each TTYP may appear only once. For example, a third notification
            // row that repeats the first row's TTYP adds one error. Empty values are reported as
            // missing and are never counted as duplicates.
            List<string> systemTypes = new List<string>();
            List<string> systemNames = new List<string>();
            foreach (RContactInfoType ct in ContactInfoTypeCollection)
            {
                if (ct.TTYP == null || ct.TTYP == "")
                {
                    errorList.Add(new RError("", "Не задан тип информации"));
                }
                if (ct.Name == null || ct.Name == "")
                {
                    errorList.Add(new RError("", "Не задано название информации"));
                }
                if (ct.Name != null && ct.Name != "")
                {
                    if (systemNames.Contains(ct.Name))
                    {
                        errorList.Add(new RError("", "Зарегистрированы два одинаковых названия"));
                    }
                    else
                    {
                        systemNames.Add(ct.Name);
                    }
                }
                if (ct.TTYP != null && ct.TTYP != "" && ct.ForNotification)
                {
                    if (systemTypes.Contains(ct.TTYP))
                    {
                        errorList.Add(new RError("", "Указано более одного типа для использования в системе уведомлений с одним системным именем: " + ct.TTYP));
                    }
                    else
                    {
                        systemTypes.Add(ct.TTYP);
                    }
                }
            }

            if (errorList.Count > 0)
            {
                // если есть ошибки - сообщаем и отменяем сохранение
                ShowErrors(errorList);
                return;
            }

            if (bAllowSave)
            {
                base.OnOkCommand();
            }
        }
        
        /// <summary>
        /// Writes only in edit mode: rows with NeedToSave are saved through the provider, then each
        /// queued type is deleted and the queue emptied so that a later save does not repeat the
        /// deletions. The base save runs in either mode.
        /// </summary>
        protected override void VirtOnSave(QUARATOR.Common.IRSaveProvider provider, object okCommandParam)
        {
            if (IsEditMode)
            {
                foreach (RContactInfoType ct in ContactInfoTypeCollection)
                {
                    if (ct.NeedToSave)
                    {
                        ct.Save(provider);
                    }
                }

                foreach (RContactInfoType ct in ContactsToDelete)
                {
                    ct.Delete(provider);
                }
                ContactsToDelete.Clear();
            }
        
            base.VirtOnSave(provider, okCommandParam);
        }
    }
}
