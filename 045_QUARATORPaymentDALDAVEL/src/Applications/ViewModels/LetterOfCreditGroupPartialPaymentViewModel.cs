/*
 * Edits the partial payment condition groups of a letter of credit in a dialog. On first access
 * the groups are cloned from LC.PartialPaymentGroups into a working collection. Adding groups,
 * soft-deleting them through the Deleted flag and assigning document names all act on that
 * collection. OnOkCommand validates the non-deleted groups and clones the collection back into LC
 * only when no errors arise. A filtered view hides deleted groups, and new groups are renumbered
 * after each add or delete. The list of documents offered for the selected group is a cache,
 * cleared whenever the selection or a group's documents change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Controls;
using QUARATOR.Core;
using QUARATOR.Payment.LetterOfCredit;
using QUARATOR.ViewModel.Core;
namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    internal class LetterOfCreditGroupPartialPaymentViewModel : RBaseEditableViewModel
    {
        #region Fields

        private RLetterCredit _lC;
        private Boolean _isReadOnly;
        private RPartialPaymentConditionGroupCollection _conditionGroups;
        private ObservableCollection<Object> _gridToolBarItems;
        private ICommand _addGroupCommand;
        private ICommand _deleteGroupCommand;
        private RPartialPaymentConditionGroup _selectedGroup;
        /// <summary>
        /// Cache of the document names still free to assign. Null means it must be rebuilt on the
        /// next read.
        /// </summary>
        private List<String> _selectedGroupAllDocuments;
        /// <summary>
        /// Cache of every document name in LC.DocList, built on first use and kept afterwards.
        /// </summary>
        private List<String> _allDocuments;
        private String _selectedGroupSelectedDocument;
        private String _allDocumentsSelectedDocument;
        private ICommand _deleteDocumentCommand;
        private ICommand _addDocumentCommand;
        private ICollectionView _conditionGroupsToShow;
        private QUARATOR.Business.Money.ICurrency _baseSummCurrency;

        #endregion

        #region Ctor

        /// <summary>
        /// LC is assigned before anything reads ConditionGroups, because the lazy clone needs a
        /// non-null LC. IsReadOnly must be set before GridToolBarItems is first read, since the
        /// toolbar is built only when editing is allowed.
        /// </summary>
        public LetterOfCreditGroupPartialPaymentViewModel(IActivity activity, RLetterCredit lC, Boolean isReadOnly, String title)
            : base(activity)
        {
            Title = title;
            LC = lC;
            IsReadOnly = isReadOnly;
        }

        #endregion

        #region Properties

        public RLetterCredit LC
        {
            get
            {
                return _lC;
            }
            set
            {
                _lC = value;
                RaisePropertyChanged(() => LC);                
                // Besides storing the credit, the setter publishes the currency of the credit's
                // sum as BaseSummCurrency, or null when the credit is cleared.
                BaseSummCurrency = _lC != null ? _lC.Summ.Currency : null;
            }
        }

        public Boolean IsReadOnly
        {
            get
            {
                return _isReadOnly;
            }
            set
            {
                _isReadOnly = value;
                RaisePropertyChanged(() => IsReadOnly);
            }
        }
        
        public RPartialPaymentConditionGroupCollection ConditionGroups
        {
            get
            {
                // Built once from LC. While LC is null this returns null, and a later read tries
                // again.
                if (_conditionGroups == null && LC != null)
                {
                    _conditionGroups = new RPartialPaymentConditionGroupCollection();
                    LC.PartialPaymentGroups.CloneTo(_conditionGroups, false);
                }
                return _conditionGroups;
            }
        }

        public ICollectionView ConditionGroupsToShow
        {
            get
            {
                // Changing a group's Deleted flag does not re-run the filter by itself, so
                // DeleteGroup refreshes the view after a soft delete.
                if (_conditionGroupsToShow == null)
                {
                    _conditionGroupsToShow = ConditionGroups.CreateView();
                    _conditionGroupsToShow.Filter = GroupsFilter;
                }

                return _conditionGroupsToShow;
            }
        }
        /// <summary>
        /// Accepts only condition groups not marked deleted and rejects any other object.
        /// </summary>
        private bool GroupsFilter(object o)
        {
            Boolean _result = false;
            var _clientRecord = o as RPartialPaymentConditionGroup;
            _result = (_clientRecord != null && !_clientRecord.Deleted);
            return _result;
        }

        public RPartialPaymentConditionGroup SelectedGroup
        {
            get
            {
                return _selectedGroup;
            }
            set
            {
                _selectedGroup = value;
                // Clearing the cache and raising its change makes the bound list recompute the
                // free documents. Both document selections are reset so that neither document
                // command stays enabled for the previous group.
                _selectedGroupAllDocuments = null;
                RaisePropertyChanged(() => SelectedGroupAllDocuments);
                SelectedGroupSelectedDocument = null;
                AllDocumentsSelectedDocument = null;
                RaisePropertyChanged(() => SelectedGroup);
                // IsPercentMethod reads through to the new group, so its binding has to be
                // refreshed too.
                RaisePropertyChanged(() => IsPercentMethod);
            }
        }

        public Boolean IsPercentMethod
        {
            get
            {
                // With no selection this reports true. The setter then only raises the
                // notification, so the value is not stored anywhere.
                if (SelectedGroup == null)
                {
                    return true;
                }
                else
                {
                    return SelectedGroup.IsPercentMethod;
                }
            }
            set
            {
                if (SelectedGroup != null)
                {
                    SelectedGroup.IsPercentMethod = value;
                }
                RaisePropertyChanged(() => IsPercentMethod);
            }
        }

        public ObservableCollection<Object> GridToolBarItems
        {
            get
            {
                // In read-only mode nothing is built and null is returned. Once the list is built
                // for an editable dialog, it is reused.
                if (_gridToolBarItems == null
                    && !IsReadOnly)
                {
                    _gridToolBarItems
                        = new ObservableCollection<object>()
                        {
                            new RViewModelMenuItem()
                            {
                                Icon = Images.Plus32X32BitmapImage,
                                Header = "Добавить",
                                ToolTip = "Добавить группу условий",
                                ItemCommand = AddGroupCommand
                            },
                            new RViewModelMenuItem()
                            {
                                Icon = Images.Delete32X32BitmapImage,
                                Header = "Удалить",
                                ToolTip = "Удалить группу условий",
                                ItemCommand = DeleteGroupCommand
                            }
                        };
                }
                return _gridToolBarItems;
            }
        }
        private List<String> AllDocuments
        {
            get
            {
                if (_allDocuments == null
                    && LC != null)
                {
                    _allDocuments = new List<String>();
                    foreach (var item in LC.DocList)
                    {
                        _allDocuments.Add(item.Name);
                    }
                }
                return _allDocuments;
            }
        }

        public List<String> SelectedGroupAllDocuments
        {
            get
            {

                // Free documents are those in LC.DocList that no non-deleted group names, the
                // selected group included. Example: DocList A, B, C, with one group holding A and
                // the selected group holding B, gives C. Except also drops duplicate names. With
                // no group selected the list is empty.
                if (_selectedGroupAllDocuments == null)
                {
                    _selectedGroupAllDocuments = new List<String>();
                    if (SelectedGroup != null)
                    {
                        List<String> usedDoc = new List<string>();
                        foreach (var _group in ConditionGroups.Where(p => !p.Deleted))
                        {
                            usedDoc.AddRange(_group.DocumentNameList);
                        }
                        var leftDoc = AllDocuments.Except(usedDoc);
                        _selectedGroupAllDocuments.AddRange(leftDoc);
                    }
                }

                return _selectedGroupAllDocuments;
            }
        }

        public String SelectedGroupSelectedDocument
        {
            get
            {
                return _selectedGroupSelectedDocument;
            }
            set
            {
                _selectedGroupSelectedDocument = value;
                RaisePropertyChanged(() => SelectedGroupSelectedDocument);
            }
        }

        public String AllDocumentsSelectedDocument
        {
            get
            {

                return _allDocumentsSelectedDocument;
            }
            set
            {
                _allDocumentsSelectedDocument = value;
                RaisePropertyChanged(() => AllDocumentsSelectedDocument);
            }
        }

        public QUARATOR.Business.Money.ICurrency BaseSummCurrency
        {
            get
            {
                return _baseSummCurrency;
            }
            set
            {
                _baseSummCurrency = value;
                RaisePropertyChanged(() => BaseSummCurrency);
            }
        }
        #endregion

        #region Overrides

        protected override void OnClose()
        {
            base.OnClose();
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
        }

        /// <summary>
        /// All non-deleted groups are validated and their errors gathered. Any error keeps the
        /// dialog open and shows the errors. Only a fully valid set is cloned back into
        /// LC.PartialPaymentGroups before the base OK handling runs.
        /// </summary>
        protected override void OnOkCommand()
        {
            Boolean _isValid = true;
            IErrorCollection _errors = new RErrorCollection();
            if (LC != null)
            {

                foreach (var _group in ConditionGroups.Where(p => !p.Deleted))
                {
                    _errors.AddRange(_group.Validate());
                }

                if (_errors.Count > 0)
                {
                    _isValid = false;
                }
            }
            if (_isValid)
            {
                ConditionGroups.CloneTo(LC.PartialPaymentGroups, true);
                base.OnOkCommand();
            }
            else
            {
                ShowErrors(_errors);
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// The new group is appended to the working collection and selected, which resets the
        /// document lists, and RemakeID then gives it an ID.
        /// </summary>
        private void AddGroup()
        {
            if (CanAddGroup())
            {
                RPartialPaymentConditionGroup group = new RPartialPaymentConditionGroup(true);
                ConditionGroups.Add(group);
                SelectedGroup = group;
                RemakeID();
            }
        }
        /// <summary>
        /// Created once on first read. It pairs AddGroup with CanAddGroup, so the command's
        /// availability follows the read-only flag.
        /// </summary>
        public ICommand AddGroupCommand
        {
            get
            {
                if (_addGroupCommand == null)
                {
                    _addGroupCommand = new RDelegateCommand(() => AddGroup(),
                                                                () => CanAddGroup());
                }

                return _addGroupCommand;
            }
        }
        private Boolean CanAddGroup()
        {
            return !IsReadOnly;
        }

        private void DeleteGroup()
        {
            if (CanDeleteGroup())
            {
                // Deletion selects the nearest earlier visible group. Example: with G0, G1
                // (deleted) and G2, deleting G2 at index 2 searches G0 and G1 and selects G0.
                RPartialPaymentConditionGroup group = SelectedGroup;
                // The index is taken over the full collection, deleted groups included, so the
                // search below skips deleted, hidden groups.
                Int32 _endIndex = ConditionGroups.IndexOf(group);
                // The group stays in ConditionGroups with Deleted set, and Refresh makes the
                // filtered view drop it.
                group.Deleted = true;
                ConditionGroupsToShow.Refresh();
                // Deleting the first visible group leaves nothing selected rather than
                // selecting another group.
                SelectedGroup = ConditionGroups.Take(_endIndex).LastOrDefault(p => !p.Deleted);
                // IDs are recomputed so the remaining new groups stay numbered without a gap.
                RemakeID();
            }
        }
        public ICommand DeleteGroupCommand
        {
            get
            {
                if (_deleteGroupCommand == null)
                {
                    _deleteGroupCommand = new RDelegateCommand(() => DeleteGroup(),
                                                             () => CanDeleteGroup());
                }
                return _deleteGroupCommand;
            }
        }
        /// <summary>
        /// Deletion needs an editable dialog and a selected group.
        /// </summary>
        private Boolean CanDeleteGroup()
        {
            return !IsReadOnly
                   && SelectedGroup != null;
        }



        /// <summary>
        /// Gives the new, non-deleted groups consecutive IDs in collection order. Numbering starts
        /// one above the largest ID of any saved (non-new) group, deleted ones included, or at 1
        /// when no saved group exists. Example: saved IDs 3 and 7 with new groups N1, N2 (deleted)
        /// and N3 give N1 = 8 and N3 = 9, while N2 keeps whatever ID it had.
        /// </summary>
        private void RemakeID()
        {
            Decimal _id = 0;
            foreach (RPartialPaymentConditionGroup _group in ConditionGroups)
            {
                if (!_group.New
                    && _group.ID > _id)
                {
                    _id = _group.ID;
                }
            }
            _id++;

            foreach (RPartialPaymentConditionGroup _group in ConditionGroups)
            {
                if (_group.New
                    && !_group.Deleted)
                {
                    _group.ID = _id;
                    _id++;
                }
            }
        }


        /// <summary>
        /// Removes the selected name from the group, which returns it to the free list once the
        /// cache is rebuilt. Both selections are then cleared, disabling both document commands
        /// until the user picks again.
        /// </summary>
        private void DeleteDocument()
        {
            if (CanDeleteDocument())
            {
                SelectedGroup.DocumentNameList.Remove(SelectedGroupSelectedDocument);
                _selectedGroupAllDocuments = null;
                RaisePropertyChanged(() => SelectedGroupAllDocuments);
                SelectedGroupSelectedDocument = null;
                AllDocumentsSelectedDocument = null;
            }
        }
        public ICommand DeleteDocumentCommand
        {
            get
            {
                if (_deleteDocumentCommand == null)
                {
                    _deleteDocumentCommand = new RDelegateCommand(() => DeleteDocument(),
                                                                () => CanDeleteDocument());
                }
                return _deleteDocumentCommand;
            }
        }
        /// <summary>
        /// Enabled whenever a name is selected in the group's document list.
        /// </summary>
        private Boolean CanDeleteDocument()
        {
            return !String.IsNullOrEmpty(SelectedGroupSelectedDocument);
        }
        /// <summary>
        /// The chosen free name moves into the selected group's list. After the cache reset it no
        /// longer appears among the free documents, so the same name is not offered to a second
        /// non-deleted group.
        /// </summary>
        private void AddDocument()
        {
            if (CanAddDocument())
            {
                SelectedGroup.DocumentNameList.Add(AllDocumentsSelectedDocument);
                _selectedGroupAllDocuments = null;
                RaisePropertyChanged(() => SelectedGroupAllDocuments);
                SelectedGroupSelectedDocument = null;
                AllDocumentsSelectedDocument = null;
            }
        }
        public ICommand AddDocumentCommand
        {
            get
            {
                if (_addDocumentCommand == null)
                {
                    _addDocumentCommand = new RDelegateCommand(() => AddDocument(),
                                                                () => CanAddDocument());
                }
                return _addDocumentCommand;
            }
        }
        private Boolean CanAddDocument()
        {
            return !String.IsNullOrEmpty(AllDocumentsSelectedDocument);
        }
        #endregion

    }
}
