/*
 * Drives a screen that shows correspondent account positions for the department in the current
 * script state. The constructor builds a tree of department, balancing designations and
 * correspondent accounts from two lookup queries, and preselects an account whose formatted number
 * starts with 30102. Choosing an account node through CurrentCorrAccount calls Reload, which
 * fetches that account's position and the department total. Setting either position also announces
 * its colour index. The remaining members hold search state: the entered text, the results, the
 * selected result and a result count from which the many/none flags are derived.
 */
namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows.Input;
    using QUARATOR.Activity.Core;
    using QUARATOR.Business.Financial.Services;
    using QUARATOR.Business.Money;
    using QUARATOR.Business.Oper;
    using QUARATOR.Common;
    using QUARATOR.Controls.Xaml;
    using QUARATOR.Core;
    using QUARATOR.PresentationCore.ViewModels;
    
    public class CorrAccountPositionViewModel : ContextMenuViewModel
    {
        public CorrAccountPositionViewModel(IActivity activity)
            : base(activity)
        {
            // The window title comes from the typical operation of the bank operation in the
            // script state, and the error collection is emptied before the tree is built.
            this.Title = base.ScriptState.BankOperation.TypicalOperation.Name;
            base.ErrorCollection.Clear();

            // Заполняем структуру дерева ("Подразделение"-"Активный балансовый счет 2-го порядка (826, 816)"-"Назначение счета")
            CurrentDepartment = new TreeItemViewer() { Name = base.ScriptState.Department.Name, ID = base.ScriptState.Department.ID, Type = TreeItemType.Correspondent };
            // Each named value returned for the department becomes a second-level node; its Value
            // is converted to decimal and used, together with the department ID, to query the
            // accounts below it.
            RCorrespondentsByDepartment correspondentsByDepartment = new RCorrespondentsByDepartment(CurrentDepartment.ID);
            foreach(INamedValue balancingDesignation in correspondentsByDepartment)
            {
                TreeItemViewer corrAccount = new TreeItemViewer { Name = balancingDesignation.Name, Parent = CurrentDepartment, Type = TreeItemType.Correspondent };
                RCorrAccountsByCorrespondent correspondents = new RCorrAccountsByCorrespondent(CurrentDepartment.ID, Convert.ToDecimal(balancingDesignation.Value));
                foreach(INamedValue correspondent in correspondents)
                {
                    // Account nodes take the account number from the lookup Name, laid out by a
                    // 20-digit mask, and take the lookup Value as ID, which Reload later passes to
                    // the position service; for example 30102810000000000123 becomes
                    // 30102-810-0-0000-0000123.
                    TreeItemViewer correspondent_item = new TreeItemViewer { Name = string.Format("{0:00000-000-0-0000-0000000}",Convert.ToDecimal(correspondent.Name)), ID =Convert.ToDecimal(correspondent.Value), Parent = corrAccount, Type = TreeItemType.CorrAccount};
                    corrAccount.Items.Add(correspondent_item);
                }
                CurrentDepartment.Items.Add(corrAccount);
            }

            // Open corr account - 30102
            foreach (TreeItemViewer corrAccount in CurrentDepartment.Items)
            {
                foreach(TreeItemViewer correspondent in corrAccount.Items)
                {
                    // The mask always yields at least 24 characters, so Substring(0, 5) has enough
                    // text. Every account node is checked, so when several start with 30102 the
                    // last one found stays selected. Assigning it runs Reload through the setter,
                    // and when none matches nothing is loaded.
                    if (correspondent.Name.Substring(0, 5) == "30102")
                    {
                        CurrentCorrAccount = correspondent;
                    }
                }
            }
        }

        private TreeItemViewer currentDepartment = null;
        public TreeItemViewer CurrentDepartment 
        {
            get 
            {
                return this.currentDepartment;
            }
            set 
            {
                this.currentDepartment = value;
                this.RaisePropertyChanged(() => this.CurrentDepartment);
            } 
        }

        /// <summary>
        /// Wraps the department node in a new single-item collection on each read, giving the tree
        /// one root; the CurrentDepartment setter raises only CurrentDepartment, not ItemViewer.
        /// </summary>
        public CorrespondentCollection ItemViewer 
        {
            get 
            {
                return new CorrespondentCollection { this.currentDepartment };
            }
        }

        private TreeItemViewer currentCorrAccount = null;
        public TreeItemViewer CurrentCorrAccount
        {
            get 
            {
                return this.currentCorrAccount;
            }
            set 
            {
                // Only account leaves are accepted: null, department and designation nodes are
                // ignored, and the previous selection and its loaded positions are kept.
                if (value != null && value.Type == TreeItemType.CorrAccount)
                {
                    this.currentCorrAccount = value;
                    this.RaisePropertyChanged(() => this.CurrentCorrAccount);
                    this.Reload();
                }
            }
        }

        private RCorrAccountPositionService corrAccountPosition = null;
        public RCorrAccountPositionService CorrAccountPosition 
        {
            get 
            {
                return this.corrAccountPosition;
            }
            set 
            {
                this.corrAccountPosition = value;
                this.RaisePropertyChanged(()=>this.CorrAccountPosition);
                // The colour index is derived from the position, so it is announced together with
                // it.
                this.RaisePropertyChanged(() => this.CorrAccountPositionColorIndex);
            } 
        }

        private RTotalCorrAccountPositionService totalCorrAccountPosition = null;
        public RTotalCorrAccountPositionService TotalCorrAccountPosition
        {
            get 
            {
                return this.totalCorrAccountPosition;
            }
            set 
            {
                this.totalCorrAccountPosition = value;
                this.RaisePropertyChanged(()=>this.TotalCorrAccountPosition);
                this.RaisePropertyChanged(() => this.TotalCorrAccountPositionColorIndex);
            } 
        }

        /// <summary>
        /// Отрицательное значение положения. Т.е. дефицит 0
        /// Положительное значение положения. Т.е. профицит +  
        /// </summary>
        public int CorrAccountPositionColorIndex 
        {
            get 
            {
                // Returns 1 for a zero or positive amount and 2 for a negative or null one, so 0
                // gives 1 and −10 gives 2. CorrAccountPosition and its Position must already be
                // loaded.
                if (this.CorrAccountPosition.Position.Amount >= 0 && this.CorrAccountPosition.Position.Amount!=null)
                {
                    return 1;
                }

                return 2;
            }
        }

        public int TotalCorrAccountPositionColorIndex
        {
            get
            {
                // Same rule as CorrAccountPositionColorIndex, applied to the department total.
                if (this.TotalCorrAccountPosition.Position.Amount >= 0 && this.TotalCorrAccountPosition.Position.Amount != null)
                {
                    return 1;
                }

                return 2;
            }
        }

        #region Commands

        #region RefreshCommand

        private ICommand _RefreshCommand;
        public ICommand RefreshCommand
        {
            get
            {
                if (_RefreshCommand == null)
                {
                    // Created on first read; the command reruns Reload with the current selection.
                    _RefreshCommand = new RDelegateCommand(this.Reload);
                }

                return _RefreshCommand;
            }
        }

        private void Reload()
        {
            // Both a department and an account must be chosen. Each call creates new service
            // objects, the account position from the account node ID and the total from the
            // department ID, and their property setters notify the view.
            if (this.currentDepartment != null && this.currentCorrAccount!=null)
            {
                CorrAccountPosition = new RCorrAccountPositionService(this.CurrentCorrAccount.ID);
                TotalCorrAccountPosition = new RTotalCorrAccountPositionService(this.currentDepartment.ID);
            }

        }

        private string findText;
        /// <summary>
        /// представляет функцию, возвращающую значение для заполнения поля "Поиск подразделения" 
        /// </summary>
        public string FindText
        {
            get
            {
                return findText;
            }

            set
            {
                // The text is stored trimmed, so " abc " becomes "abc".
                findText = value.Trim();
                this.RaisePropertyChanged(() => this.FindText);
            }
        }

        private List<RFindObjectData> findCollection = null;
        public List<RFindObjectData> FindCollection
        {
            get
            {
                if (findCollection == null)
                {
                    findCollection = new List<RFindObjectData>();
                }

                return findCollection;
            }

            set
            {
                findCollection = value;
                this.RaisePropertyChanged(() => this.FindCollection);
            }
        }

        private RFindObjectData selectFindObject = null;
        public RFindObjectData SelectFindObject
        {
            get
            {
                return selectFindObject;
            }

            set
            {
                selectFindObject = value;
                this.RaisePropertyChanged(() => this.SelectFindObject);

                if (selectFindObject != null)
                {
                    // Choosing a result copies its name into the search text, which the FindText
                    // setter trims.
                    FindText = selectFindObject.Name;
                    this.RaisePropertyChanged(() => this.FindText);
                }
            }
        }

        private int findCollectionCount;
        public int FindCollectionCount
        {
            get
            {
                return findCollectionCount;
            }

            set
            {
                findCollectionCount = value;
                this.RaisePropertyChanged(() => this.FindCollectionCount);
                // FindedMany and FindedManyOrNull are computed from the count, so they are raised
                // with it.
                this.RaisePropertyChanged(() => this.FindedMany);
                this.RaisePropertyChanged(() => this.FindedManyOrNull);
            }
        }

        public bool FindedMany
        {
            get
            {
                return FindCollectionCount > 1;
            }
        }

        public bool FindedManyOrNull
        {
            get
            {
                // True for zero results or more than one, false only for exactly one; count 3
                // gives true, count 1 gives false.
                return FindedMany || findCollectionCount == 0 ;
            }
        }

        /// <summary>
        /// Состояние поисковой строки
        /// </summary>
        private bool _isSearchOpen;
        public bool IsSearchOpen
        {
            get { return _isSearchOpen; }
            set
            {
                _isSearchOpen = value;
                this.RaisePropertyChanged(() => this.IsSearchOpen);
                // Both opening and closing reset the count to 1, which makes FindedMany and
                // FindedManyOrNull false.
                FindCollectionCount = 1;
            }
        }

        private ICommand _SearchCloseCommand;
        public ICommand SearchrCloseCommand
        {
            get
            {
                if (_SearchCloseCommand == null)
                {
                    _SearchCloseCommand = new RDelegateCommand(() => this.SearchCloseCommandExecute());
                }

                return _SearchCloseCommand;
            }
        }

        private void SearchCloseCommandExecute()
        {
            // Closing goes through IsSearchOpen, so it also resets the result count.
            this.IsSearchOpen = false;
        }
        #endregion RefreshCommand

        #endregion Commands
    }

    /// <summary>
    /// Коллекция структуры дерева
    /// </summary>
    public class CorrespondentCollection : RObjectCollection<TreeItemViewer>
    {
    }

    /// <summary>
    /// Класс для структуры дерева
    /// </summary>
    public class TreeItemViewer: RHierarchicalObject
    {
        private string name;
        private decimal id;
        private TreeItemType type;
        private RBaseObject parent;
        private ObservableCollection<RBaseObject> items;

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                this.RaisePropertyChanged(() => this.Name);
            }
        }

        public decimal ID 
        {
            get { return id; }
            set
            {
                id = value;
                this.RaisePropertyChanged(() => this.ID);
            }
        }

        public TreeItemType Type
        {
            get { return type; }
            set
            {
                type = value;
                this.RaisePropertyChanged(() => this.Type);
            }
        }

        public RBaseObject Parent 
        {
            get
            {
                return parent;
            }
            set 
            {
                parent = value;
                RaisePropertyChanged(() => Parent);
            }
        }

        public ObservableCollection<RBaseObject> Items 
        {
            get 
            {
                // The getter creates an empty collection when none is set, so reading Items never
                // returns null.
                if (items == null)
                {
                    items = new ObservableCollection<RBaseObject>();
                }

                return items;
            }
            set 
            {
                items = value;
                this.RaisePropertyChanged(() => this.Items);
            }
        }

        /// <summary>
        /// Two nodes are equal when both are TreeItemViewer objects with the same Name. ID, Type
        /// and Parent are ignored, so accounts with equal formatted numbers under different
        /// designations compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var temp = obj as TreeItemViewer;
            if (temp != null && this.Name == temp.Name)
              return true;
            return false;
        }
    }
}
