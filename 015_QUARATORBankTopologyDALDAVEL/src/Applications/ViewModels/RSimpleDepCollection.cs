/*
 * An observable collection of RSimpleDep that loads the department structure through a stored
 * procedure and also serves as a process-wide tree cache. The static AllDepartments holds every
 * department. GetChilds filters it by ParentId into per-parent collections and keeps them in a
 * static dictionary, which RSimpleDep's Departments and GetParent also use. Each instance's view
 * runs any filter already on it, then its own filter that hides Deleted and Blocked departments
 * unless the matching flag is on. Setting a flag passes it to each item's children, so it spreads
 * down the tree. RefreshAllDepartments drops both caches.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using QUARATOR.Business.BankTopology;
using QUARATOR.Common;
using QUARATOR.Collection;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    [RReadCollectionAttribute("Division.GetDepartmentStructure", AutoAddErrorParam = false, Method = RReadMethod.Procedure, ColID = "t28owid")]
    public class RSimpleDepCollection : ObservableCollectionAdv<RSimpleDep>
    {
        /// <summary>
        /// The constructors are private, so instances come only from AllDepartments and GetChilds.
        /// </summary>
        RSimpleDepCollection()
        {

        }

        RSimpleDepCollection(IEnumerable<RSimpleDep> colDeps)
            : this()
        {
            if (colDeps != null)
	        {
                this.AddRange(colDeps);
	        }
        }
        public override void Load()
        {
            IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider();
            this.Load(saveProvider);
        }

        public override void Load(IRSaveProvider provider)
        {
            // Clears first, then adds one department per reader row through Load(IDataReader).
            this.Clear();
            RSimpleDepLoadService loadService = new RSimpleDepLoadService();
            using (IRDataReader reader = loadService.GetDataReader(provider))
            {
                while (reader.Read())
                {
                    this.Load(reader);
                }
            }
        }

        public override void Load(System.Data.IDataReader reader)
        {
            RSimpleDep dep = new RSimpleDep();
            dep.Load(reader);
            this.Add(dep);
        }

        bool _isShowDeleted = false;
        public bool IsShowDeleted
        {
            get
            {
                return _isShowDeleted;
            }
            set
            {
                if (_isShowDeleted != value)
                {
                    _isShowDeleted = value;
                    // Each item's Departments is its cached child collection, so this setter
                    // recurses down the whole subtree. On the way it creates and caches empty
                    // collections for leaves.
                    foreach (RSimpleDep dep in this)
                    {
                        dep.Departments.IsShowDeleted = _isShowDeleted;
                    }
                    ViewRefresh();
                }
            }
        }

        bool _isShowBlocked = false;
        public bool IsShowBlocked
        {
            get
            {
                return _isShowBlocked;
            }
            set
            {
                if (_isShowBlocked != value)
                {
                    _isShowBlocked = value;
                    foreach (RSimpleDep dep in this)
                    {
                        dep.Departments.IsShowBlocked = _isShowBlocked;
                    }
                    ViewRefresh();
                }
            }
        }

        ICollectionView _view;
        Predicate<object> _oldFilter;

        /// <summary>
        /// The view is created once per instance. Any filter the base view already had is kept in
        /// _oldFilter, and FilterDeletedAndBlocked calls it before its own checks.
        /// </summary>
        protected override ICollectionView VirtCreateView()
        {
            if (_view == null)
            {
                _view = base.VirtCreateView();
                _oldFilter = _view.Filter;
                _view.Filter = FilterDeletedAndBlocked;
            }
            return _view;
        }

        public void ViewRefresh()
        {
            ICollectionView view = this.CreateView();
            view.Refresh();
        }

        /// <summary>
        /// Worked case with both flags off and a Blocked department: it passes the Deleted check,
        /// then fails the Blocked check and is hidden. A non-RSimpleDep item is hidden whenever
        /// either flag is off. With both flags on, only the earlier filter decides.
        /// </summary>
        private bool FilterDeletedAndBlocked(object o)
        {
            bool r = true;
            // Для корректной работы со всплывающим списком ранее 
            // установленный фильтр должен быть вызван первым
            if (_oldFilter != null)
            {
                r = _oldFilter(o);
            }
            // Затем применяем собственный фильтр
            if (r)
            {
                if (!_isShowDeleted || !_isShowBlocked)
                {
                    RSimpleDep dep = o as RSimpleDep;
                    if (dep != null)
                    {
                        if (!_isShowDeleted)
                        {
                            r = (dep.State != RDepartmentState.Deleted);
                        }
                        if (r)
                        {
                            if (!_isShowBlocked)
                            {
                                r = (dep.State != RDepartmentState.Blocked);
                            }
                        }
                    }
                    else
                        r = false;
                }
            }
            
            return r;
        }

        static RSimpleDepCollection _allDepartments = null;

        public static RSimpleDepCollection AllDepartments
        {
            get
            {
                // The first access loads every department through a pooled provider. The result is
                // shared by all callers until RefreshAllDepartments.
                if (_allDepartments == null)
                {
                    _allDepartments = new RSimpleDepCollection();
                    _allDepartments.Load();
                }
                return _allDepartments;
            }
        }

        /// <summary>
        /// The next AllDepartments read reloads, and each GetChilds call rebuilds. Child
        /// collections already handed out stay with their holders but are no longer cached.
        /// </summary>
        public static void RefreshAllDepartments()
        {
            _allDepartments = null;
            _colDict.Clear();
        }

        static Dictionary<decimal, RSimpleDepCollection> _colDict = new Dictionary<decimal, RSimpleDepCollection>();

        /// <summary>
        /// The first GetChilds(10) filters AllDepartments for ParentId 10 and stores the result
        /// under key 10. Later calls return that same instance, unless refresh is true, which
        /// replaces the entry with a new collection.
        /// </summary>
        public static RSimpleDepCollection GetChilds(decimal idParent, bool refresh = false)
        {
            RSimpleDepCollection childs;
            if (_colDict.ContainsKey(idParent) && !refresh)
            {
                childs = _colDict[idParent];
            }
            else
            {
                var dep = AllDepartments;
                childs = new RSimpleDepCollection(dep
                    .Where(itm => itm.ParentId == idParent)
                    .OrderBy(itm => itm.Name)
                    .OrderBy(itm => itm.Status)
                    .OrderByDescending(itm => itm.State));
                _colDict.Remove(idParent);
                _colDict.Add(idParent, childs);
            }
            return childs;
        }

        /// <summary>
        /// The attribute names the stored procedure, and Load(provider) reads its rows through this
        /// adapter's GetDataReader.
        /// </summary>
        [RReadCollection("Division.GetDepartmentStructure", Method = RReadMethod.Procedure)]
        internal class RSimpleDepLoadService : RCollectionServiceAdapter
        {

        }
    }
}
