/*
 * Lets the user pick categories from a tree, then refills attributes on a background thread,
 * either for one type or for the child types returned for it. CategoryViewModel nodes form the
 * tree that FillCategories builds from database rows, and each node's effective check state
 * depends on its ancestors. AutoFillDopInfoAttributesViewModel holds the type ID, the chosen
 * category filter and the worker thread. OnOkCommand stores the checked category IDs in
 * m_CategoriesFilter before starting LoadingThread, which reads them. The worker reports progress
 * through CurrentType, ProgressText and PercentageOfCompletion, and between types it checks
 * m_bInterrupt, which InterruptCommand sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core;
using QUARATOR.ViewModel.TypeManager.Internal.Services;
using QUARATOR.Common;
using System.Threading;
using QUARATOR.TypeManager;
using System.Windows.Input;
using System.Data;
using QUARATOR.Business.Core;

namespace QUARATOR.ViewModel.TypeManager
{
    /// <summary>
    /// A node in the category tree. The constructor links it to its parent, so a node can only be
    /// created after its parent.
    /// </summary>
    class CategoryViewModel : ObservableObject
    {
        private bool m_IsChecked;
        /// <summary>
        /// Registers itself in the parent's Children and listens to the parent's PropertyChanged,
        /// so this node re-raises IsChecked and IsEnabled whenever the parent's check state
        /// changes.
        /// </summary>
        internal CategoryViewModel(CategoryViewModel parent, int incd, string name, bool isChecked, int crnt)
        {
            Parent = parent;
            CategoryID = incd;
            CRNT = crnt;
            Name = name;
            m_IsChecked = isChecked;
            Children = new List<CategoryViewModel>();
            if (Parent != null)
            {
                Parent.Children.Add(this);
                Parent.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Parent_PropertyChanged);
            }
        }
        /// <summary>
        /// Row key from the loaded data; FillCategories matches a child row's parent key against
        /// this value.
        /// </summary>
        public Int32 CRNT
        {
            get;
            private set;
        }
        public IList<CategoryViewModel> Children
        {
            get;
            private set;
        }
        /// <summary>
        /// The parent's IsChecked feeds both this node's effective IsChecked and its IsEnabled, so
        /// both are re-raised. The compare ignores case. This node's own raise reaches its children
        /// in turn, so the change cascades down the tree.
        /// </summary>
        void Parent_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (String.Compare(e.PropertyName, GetPropertyName(() => IsChecked), true) == 0)
            {
                RaisePropertyChanged(() => IsChecked);
                RaisePropertyChanged(() => IsEnabled);
            }
        }
        /// <summary>
        /// Writes the stored flag on this node and on every descendant, whereas the IsChecked
        /// setter touches only this node.
        /// </summary>
        public void SetIsCheckedForChildren(Boolean val)
        {
            IsChecked = val;
            foreach (CategoryViewModel child in Children)
            {
                child.SetIsCheckedForChildren(val);
            }
        }
        public IList<Int32> GetCheckedCategories()
        {
            var checkedCategories = new List<Int32>();
            FillCheckedCategories(checkedCategories);
            return checkedCategories;
        }
        /// <summary>
        /// Adds this node's ID and recurses only while the effective IsChecked is true, so an
        /// unchecked subtree is skipped entirely. IDs come out parent before children.
        /// </summary>
        private void FillCheckedCategories(IList<Int32> fillingColl)
        {
            if (IsChecked)
            {
                fillingColl.Add(CategoryID);
                foreach (CategoryViewModel child in Children)
                {
                    child.FillCheckedCategories(fillingColl);
                }
            }
        }
        /// <summary>
        /// Top-level nodes are always enabled; a child is enabled only while its parent's effective
        /// check state is true.
        /// </summary>
        public Boolean IsEnabled
        {
            get
            {
                Boolean res = true;
                if (Parent != null)
                {
                    res = Parent.IsChecked;
                }
                return res;
            }
        }
        public Boolean IsUserDefined
        {
            get
            {
                // True when CategoryID is 100 or more.
                return CategoryID >= 100;
            }
        }
        public Boolean IsChecked
        {
            // The effective state is the stored flag ANDed with the parent's effective state. A
            // child therefore reads false whenever any ancestor is unchecked, yet its stored flag
            // is kept and shows again once the ancestor is checked.
            get
            {
                Boolean isChecked = m_IsChecked;
                if (isChecked && (Parent != null))
                {
                    isChecked = Parent.IsChecked;
                }
                return isChecked;
            }
            set
            {
                // Raises only when the stored flag changes; a change in an ancestor is reported
                // through Parent_PropertyChanged instead.
                if (m_IsChecked != value)
                {
                    m_IsChecked = value;
                    RaisePropertyChanged(() => IsChecked);
                }
            }
        }
        public CategoryViewModel Parent
        {
            get;
            private set;
        }
        public Int32 CategoryID
        {
            get;
            private set;
        }
        public String Name
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Drives the auto-fill dialog. With includeChildTypes, OnInitialize starts the worker at once;
    /// otherwise the category tree is loaded and OnOkCommand starts the work.
    /// </summary>
    class AutoFillDopInfoAttributesViewModel : RBaseEditablePhaseViewModel
    {
        public AutoFillDopInfoAttributesViewModel(IActivity activity, IType typeDecl, Boolean includeChildTypes)
            : base(activity)
        {
            m_TypeID = (Int64)typeDecl.ID;
            m_bIncludeChildTypes = includeChildTypes;
            // A Thread can be started only once. OnOkCommand reuses this object while the field is
            // non-null and creates a new one after LoadingThread has cleared the field.
            m_LoadingThread = new Thread(LoadingThread);
            Title = "Автозаполнение атрибутов на основе категорий доп. информации";
        }
        protected override void OnInitialize()
        {
            base.OnInitialize();
            // In child-types mode no category tree is loaded, so m_Categories stays null and
            // m_CategoriesFilter is still unset when the worker starts.
            if (m_bIncludeChildTypes)
            {
                m_LoadingThread.Start();
            }
            else
            {
                // Roots are sorted by Name, while children keep the order in which their rows
                // arrived.
                m_Categories = new List<CategoryViewModel>(FillCategories().OrderBy(p => p.Name));
                CurrentType = RTypePull.GetTypeDeclaration(m_TypeID);
            }
        }


        #region Categories
        public IList<CategoryViewModel> Categories
        {
            get
            {
                return m_Categories; 
            }
        }

        /// <summary>
        /// Builds the tree from rows that must arrive grouped by LEVEL, each level right after its
        /// parent level. When LEVEL changes, the finished level becomes the pool searched for
        /// parents. Example: rows (LEVEL 1, key 5, parent 0) and (LEVEL 2, key 7, parent 5) give a
        /// root 5 with child 7. A row whose parent key is not found in the previous level becomes a
        /// root. Only roots are returned, and every node starts checked.
        /// </summary>
        private List<CategoryViewModel> FillCategories()
        {
            var res = new List<CategoryViewModel>();
            Int32 currentLevel = 0;
            List<CategoryViewModel> prevCategories = new List<CategoryViewModel>();
            List<CategoryViewModel> curCategories = new List<CategoryViewModel>();
            using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                var service = new RFillAutoDopInfoAttributesLoadService(m_TypeID);
                using (IDataReader dataReader = service.GetDataReader(saveProvider))
                {
                    while (dataReader.Read())
                    {
                        Int32 CRNT = Convert.ToInt32(dataReader["B87CRNT"]);
                        Int32 PRNT = Convert.ToInt32(dataReader["B87PRNT"]);
                        Int32 incd = Convert.ToInt32(dataReader["B87INCD"]);
                        String indx = Convert.ToString(dataReader["B87INDS"]);
                        Int32 level = Convert.ToInt32(dataReader["LEVEL"]);
                        // Starts a new level; the parent pool is only the immediately preceding
                        // level, not all earlier ones.
                        if (level != currentLevel)
                        {
                            prevCategories = curCategories;
                            curCategories = new List<CategoryViewModel>();
                            currentLevel = level;
                        }
                        CategoryViewModel par = null;
                        if (PRNT != 0)
                        {
                            // Matches on the row key CRNT, not on CategoryID; if several rows
                            // share a key, the first one wins.
                            par = prevCategories.FirstOrDefault(p => p.CRNT == PRNT);
                        }
                        var cur = new CategoryViewModel(par, incd, indx, true, CRNT);
                        curCategories.Add(cur);
                        if (cur.Parent == null)
                        {
                            res.Add(cur);
                        }
                    }
                }
            }
            return res;
        }
        
        #endregion Categories

        #region Progress

        /// <summary>
        /// The setter also raises ProgressText, which sends no notification of its own, so
        /// ProgressText must be assigned before this property.
        /// </summary>
        public Int32 PercentageOfCompletion
        {
            get
            {
                return m_PercentageOfCompletion;
            }
            private set
            {
                m_PercentageOfCompletion = value;
                RaisePropertyChanged(() => PercentageOfCompletion);
                RaisePropertyChanged(() => ProgressText);
            }
        }
        public String ProgressText
        {
            get;
            private set;
        }
        /// <summary>
        /// Set from the worker thread for each processed type, so the view can show which type is
        /// being filled.
        /// </summary>
        public IType CurrentType
        {
            get
            {
                return m_CurrentType;
            }
            set
            {
                m_CurrentType = value;
                RaisePropertyChanged(() => CurrentType);
            }
        }

        #endregion Progress

        private Thread m_LoadingThread;
        private Int64 m_TypeID;
        private Int32 m_PercentageOfCompletion;
        private Boolean m_bIncludeChildTypes;
        private IType m_CurrentType;

        private RDelegateCommand m_InterruptCommand;
        private RDelegateCommand m_CheckOnCommand;
        private RDelegateCommand m_CheckOffCommand;
        /// <summary>
        /// Set by InterruptCommand and read by the worker before each type. Nothing in this class
        /// resets it, so one interrupt lasts for the view model's lifetime.
        /// </summary>
        private Boolean m_bInterrupt;
        private List<CategoryViewModel> m_Categories;
        /// <summary>
        /// Category IDs chosen in OnOkCommand; LoadingThread passes them to
        /// FillAutoDopInfoAttributes.
        /// </summary>
        private IList<Int32> m_CategoriesFilter;

        /// <summary>
        /// Worker body. It gathers the target type IDs, then refills each type inside one
        /// transaction on a single provider, so all types are committed together or none are. An
        /// interrupt or an error rolls back the whole batch.
        /// </summary>
        private void LoadingThread()
        {
            IRSaveProvider saveProvider = null;
            Boolean bTerminateActivity = true;
            try
            {
                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    var typesIDs = new List<Int64>();
                    if (m_bIncludeChildTypes)
                    {
                        RGetChildTypesWithDopInfoLoadService service = new RGetChildTypesWithDopInfoLoadService(m_TypeID);
                        using (IDataReader dataReader = service.GetDataReader(provider))
                        {
                            while (dataReader.Read())
                            {
                                // Only the first column is read, as a 64-bit type ID.
                                typesIDs.Add(dataReader.GetInt64(0));
                            }
                        }

                    }
                    else
                    {
                        typesIDs.Add(m_TypeID);
                    }
                    // Holds the provider's lock for the entire batch, so other code locking the
                    // same provider waits until commit or rollback.
                    lock ((saveProvider = provider))
                    {
                        provider.BeginTransaction(ScriptState, true);
                        try
                        {
                            for (Int32 i = 0; i < typesIDs.Count; i++)
                            {
                                // Checked between types, so after an interrupt the current type
                                // finishes before the loop stops.
                                if (m_bInterrupt)
                                {
                                    break;
                                }
                                // For each type: clean up, load fresh, publish as CurrentType,
                                // fill from the category filter, then save. All steps use the same
                                // provider and transaction.
                                var service = new RAttributeRealizationCleanUpService(typesIDs[i]);
                                service.Execute(provider);
                                RType decl = new RType(typesIDs[i], true);
                                decl.Load(provider);
                                CurrentType = decl;
                                decl.FillAutoDopInfoAttributes(provider, m_CategoriesFilter);
                                decl.Save(provider);
                                // Example: with 3 types, after the first one the text is "1 из 3"
                                // and the percentage is 33 (1/3*100 rounded). After the second
                                // type it is 67.
                                ProgressText = String.Format("{0} из {1}", i + 1, typesIDs.Count);
                                PercentageOfCompletion = Convert.ToInt32((double)(i + 1) / typesIDs.Count * 100);
                            }
                            if (!m_bInterrupt)
                            {
                                provider.Commit();
                            }
                            else
                            {
                                // An interrupt also discards the types already saved earlier in
                                // this batch.
                                provider.Rollback();
                            }
                        }
                        catch (Exception)
                        {
                            provider.Rollback();
                            throw;
                        }
                    }
                    // Reached both after a commit and after an interrupt rollback.
                    PercentageOfCompletion = 100;
                }
            }
            catch (Exception error)
            {
                m_LoadingThread = null;
                ShowErrors(error);
                // For a single type, the dialog stays open after an error so the user can retry;
                // in child-types mode it is terminated.
                if (!m_bIncludeChildTypes)
                {
                    bTerminateActivity = false;
                }
            }
            finally
            {
                // Clearing the field allows closing, disables interrupt, and makes OnOkCommand
                // create a fresh thread next time.
                m_LoadingThread = null;
                if (bTerminateActivity)
                {
                    Activity.Terminate();
                }
                else
                {
                    IsLongAction = false;
                }
            }
        }
        protected override Boolean OnCanCloseCommand()
        {
            // Single-type mode can always close; child-types mode waits until the worker has
            // finished and cleared the thread field.
            return !m_bIncludeChildTypes || (m_bIncludeChildTypes && (m_LoadingThread == null));
        }
        protected override void OnClose()
        {
            base.OnClose();
        }
        
        /// <summary>
        /// Collects checked IDs across all roots; a null tree, as in child-types mode, yields an
        /// empty list.
        /// </summary>
        private IList<Int32> GetCheckedCategories()
        {
            var res = new List<Int32>();
            foreach (CategoryViewModel cat in m_Categories ?? new List<CategoryViewModel>())
            {
                res.AddRange(cat.GetCheckedCategories());
            }
            return res;
        }
        protected override bool OnCanOkCommand()
        {
            IList<Int32> checkedCategories = GetCheckedCategories();
            // OK stays disabled until at least one category is effectively checked.
            return base.OnCanOkCommand() && checkedCategories.Count > 0;
        }
        protected override void OnOkCommand()
        {
            IList<Int32> checkedCategories = GetCheckedCategories();
            if (checkedCategories.Count > 0)
            {
                // The filter is stored before the thread starts because the worker reads it from
                // this field.
                m_CategoriesFilter = checkedCategories;
                IsLongAction = true;
                if (m_LoadingThread == null)
                {
                    m_LoadingThread = new Thread(LoadingThread);
                }
                m_LoadingThread.Start();
            }
        }
        public ICommand InterruptCommand
        {
            get
            {
                if (m_InterruptCommand == null)
                {
                    m_InterruptCommand = new RDelegateCommand(ExecuteInterruptCommand, CanExecuteInterruptCommand);
                }
                return m_InterruptCommand;
            }
        }
        public ICommand CheckOnCommand
        {
            get
            {
                if (m_CheckOnCommand == null)
                {
                    m_CheckOnCommand = new RDelegateCommand(ExecuteCheckOnCommand);
                }
                return m_CheckOnCommand;
            }
        }
        void ExecuteCheckOnCommand(Object param)
        {
            SetChecked(true);
        }
        public ICommand CheckOffCommand
        {
            get
            {
                if (m_CheckOffCommand == null)
                {
                    m_CheckOffCommand = new RDelegateCommand(ExecuteCheckOffCommand);
                }
                return m_CheckOffCommand;
            }
        }
        void ExecuteCheckOffCommand(Object param)
        {
            SetChecked(false);
        }

        /// <summary>
        /// Sets only the roots' stored flags; descendants follow through their effective IsChecked
        /// and keep their own flags.
        /// </summary>
        void SetChecked(Boolean val)
        {
            foreach (CategoryViewModel cat in m_Categories)
            {
                cat.IsChecked = val;
            }
        }

        /// <summary>
        /// Only commands that already exist are notified, since each one is built lazily on first
        /// access.
        /// </summary>
        protected override void ValidateCommands()
        {
            base.ValidateCommands();
            if (m_InterruptCommand != null)
            {
                m_InterruptCommand.RaiseCanExecuteChanged();
            }
            if (m_CheckOnCommand != null)
            {
                m_CheckOnCommand.RaiseCanExecuteChanged();
            }
            if (m_CheckOffCommand != null)
            {
                m_CheckOffCommand.RaiseCanExecuteChanged();
            }
        }
        Boolean CanExecuteInterruptCommand(Object param)
        {
            // Interrupt is available while a thread object exists and no interrupt is pending.
            return (m_LoadingThread != null) && !m_bInterrupt;
        }

        void ExecuteInterruptCommand(Object param)
        {
            if (CanExecuteInterruptCommand(param))
            {
                // Only raises the flag; the worker stops at its next check.
                m_bInterrupt = true;
            }
        }
    }
}
