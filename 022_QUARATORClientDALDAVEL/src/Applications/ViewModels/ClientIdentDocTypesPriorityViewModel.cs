/*
 * Lets the user reorder client identification document types. The wrappers are built once from the
 * base type collection, and each read of IdentDocTypeList returns a new list of those same
 * wrappers sorted by SortOrder. Up and Down change only WorkPriority and raise a change, so the
 * view reads the list again in its new order. OK writes each changed priority to its type and
 * saves them all in one transaction; if that fails, it puts the old in-memory priorities back. The
 * constructor selects the first entry, and reading the list there builds it.
 */
using System;
using System.Linq;
using System.Windows;

using QUARATOR.Activity.Core;
using QUARATOR.Business.Address;
using QUARATOR.Business.Client;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Client.DALDAVEL.Applications.Activities;

namespace QUARATOR.Client.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Класс, отвечающий за взаимодействие с представлением "Приоритет документов для идентификации клиента"
    /// </summary>
    public class ClientIdentDocTypesPriorityViewModel : RBaseEditablePhaseViewModel
    {
        private RClientIdentDocTypeWorkingCollection identDocTypeList;
        /// <summary>
        /// Keeps the wrappers across reads; identDocTypeList holds only the latest sorted copy,
        /// which Up, Down, OK and their Can checks use.
        /// </summary>
        private RClientIdentDocTypeWorkingCollection tmpList;
        private RClientIdentDocTypeWorking identDocType;
        private IMessageBoxService messageboxService;
        
        public ClientIdentDocTypesPriorityViewModel(IActivity activity)
            : base(activity)
        {
            /// Выбор первого в списке
            IdentDocType = IdentDocTypeList[0];

            try
            {
                messageboxService = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<IMessageBoxService>();
            }
            catch (QUARATOR.Unity.Core.ResolutionFailedException e)
            {
                this.ScriptState.AddError("U0001", e.RequestedTypeName);
                this.Activity.Terminate();
            }
        }

        #region ==================  P r o p e r t i e s  ==================

        public RClientIdentDocTypeWorkingCollection IdentDocTypeList
        {
            get
            {
                if (tmpList == null)
                {
                    tmpList = new RClientIdentDocTypeWorkingCollection();
                    RClientIdentDocTypeCollection list = RClientIdentDocTypeCollection.ClientBaseIdentDocTypeCollection;

                    foreach (RClientIdentDocType identDocType in list)
                    {
                        tmpList.Add(new RClientIdentDocTypeWorking(identDocType));
                    }
                }
                // Sorting runs on every read, so the next read after a WorkPriority change shows
                // the new order.
                var sortable = from entry in tmpList orderby entry.SortOrder select entry;
                identDocTypeList = new RClientIdentDocTypeWorkingCollection(sortable);
                return identDocTypeList;
            }
        }
        
        public RClientIdentDocTypeWorking IdentDocType
        {
            get
            {
                return this.identDocType;
            }
            set
            {
                this.identDocType = value;
                this.RaisePropertyChanged("IdentDocType");
            }
        }
        #endregion
        #region  ==================  C O M M A N D S  ==================

        /// <summary>
        /// Может ли отработать команда Ok (это по умолчанию следует переопределять, чтобы команда Ok была доступной, если данные помещенные в форму, можно сохранить)
        /// </summary>
        protected override bool OnCanOkCommand()
        {
            bool result = false;
            // OK is offered only when some working priority differs from the stored one. Before
            // the list has been read, nothing counts as changed.
            if (identDocTypeList != null)
            {
                foreach (RClientIdentDocTypeWorking ident in identDocTypeList)
                {
                    if (ident.IdentDocType.Priority != ident.WorkPriority) 
                    {
                        result = true;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Команда Ok
        /// сохранить
        /// </summary>
        protected override void OnOkCommand()
        {
            bool applyOnOK = false;

            if (messageboxService.Show("Сохранить установленный приоритет типов документов?", "Внимание", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question) == MessageBoxServiceResult.Yes)
            {
                using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    // Collects one undo step per changed type, so a failed transaction also
                    // restores the old Priority values on the in-memory objects.
                    Action restore = null;
                    try
                    {
                        saveProvider.BeginTransaction(this.ScriptState);

                        foreach (RClientIdentDocTypeWorking ident in identDocTypeList)
                        {
                            if (ident.IdentDocType.Priority != ident.WorkPriority)
                            {
                                // The item and its old priority are captured into locals so that
                                // each undo step restores its own type.
                                RClientIdentDocTypeWorking changed = ident;
                                var oldPriority = changed.IdentDocType.Priority;
                                restore += () => changed.IdentDocType.Priority = oldPriority;
                                ident.IdentDocType.Priority = ident.WorkPriority;
                                ident.IdentDocType.Save(saveProvider);
                            }
                        }

                        saveProvider.Commit();
                        applyOnOK = true;
                    }
                    catch (RGeneralException err)
                    {
                        saveProvider.Rollback();
                        if (restore != null) restore();
                        this.ShowErrors(err.ErrorCollection);
                    }
                    catch (Exception err)
                    {
                        saveProvider.Rollback();
                        if (restore != null) restore();
                        this.ShowErrors(new RGeneralException(err.ToString()).ErrorCollection);
                    }
                }
            }

            if (applyOnOK)
            {
                base.OnOkCommand();
            }
        }

        private bool CanUpPriority()
        {
            // Up is blocked at the top of the list; IndexOf matches by type ID through the
            // wrapper's Equals.
            return (identDocType != null && identDocTypeList.IndexOf(identDocType) != 0);
        }

        private void UpPriority()
        {
            int index = identDocTypeList.IndexOf(identDocType);
            // All items are renumbered 1..n by position, so gaps or nulls in stored
            // priorities are closed. Moving index 3 up: items 0 and 1 get 1 and 2, item 2 gets 4,
            // item 3 gets 3.
            for (int cnt = 0; cnt < identDocTypeList.Count; cnt++)
            {
                identDocTypeList[cnt].WorkPriority = cnt + 1;
            }
            identDocTypeList[index - 1].WorkPriority = index + 1;
            identDocTypeList[index].WorkPriority = index;
            // Clearing the sorted copy and raising the change makes the view read the list again,
            // sorted by the new priorities.
            identDocTypeList = null;
            this.RaisePropertyChanged("IdentDocTypeList");
        }

        private bool CanDownPriority()
        {
            // Down is blocked at the last position.
            return (identDocType != null && identDocTypeList.IndexOf(identDocType) != (identDocTypeList.Count - 1));
        }
        
        private void DownPriority()
        {
            int index = identDocTypeList.IndexOf(identDocType);
            // Moving index 2 down: items 0 and 1 get 1 and 2, item 2 gets 4, item 3 gets 3. Items
            // below the pair are renumbered by position too.
            for (int cnt = 0; cnt < identDocTypeList.Count; cnt++)
            {
                identDocTypeList[cnt].WorkPriority = cnt + 1;
            }
            identDocTypeList[index].WorkPriority = index + 2;
            identDocTypeList[index + 1].WorkPriority = index + 1;
            identDocTypeList = null;
            this.RaisePropertyChanged("IdentDocTypeList");
        }
        
        /// <summary>
        /// Команда Up
        /// </summary>
        public System.Windows.Input.ICommand UpCommand
        {
            // Both commands are created anew on each read and act on the current selection.
            get { return new RDelegateCommand(() => this.UpPriority(), () => this.CanUpPriority()); }
        }

        /// <summary>
        /// Команда Down
        /// </summary>
        public System.Windows.Input.ICommand DownCommand
        {
            get { return new RDelegateCommand(() => this.DownPriority(), () => this.CanDownPriority()); }
        }
        #endregion
    }
}
