/*
 * Loads the child accounts of one parent within an accounting plan and layers an optional caller
 * predicate over the default collection view's existing filter. Load captures that earlier filter
 * and installs CustomFilter in its place. Changing IsFiltered or Filter refreshes the view and
 * copies both settings to each row's nested element collection, so nested collections of this kind
 * share one filter.
 */
using System;
using System.Windows.Data;
using QUARATOR.Common;
using System.ComponentModel;

namespace QUARATOR.AccountPlan.Models
{
    [RReadCollection("ACCOUNT_PLAN_CORE.GetElementsAccPlanList", ColID = "F13ANID", ThisOnly = true)]
    public class RElementsAccPlanCollection : RObjectCollection<RAccountingPlanAccount>
    {
        private decimal _idAccPlan;
        private decimal _idParentAcc;
        private bool _isFiltered;
        private ICollectionView _view;
        private Predicate<object> _oldFilter;
        private Predicate<object> _filter;

        /// <summary>
        /// Re-entry guard for _setFilterForChild, cleared while the view refreshes and the children
        /// are updated.
        /// </summary>
        private bool _isset = true;

        public RElementsAccPlanCollection(decimal idAccPlan, decimal idParentAcc)
        {
            this.IdAccPlan = idAccPlan;
            this.IdParentAcc = idParentAcc;
        }

        public override void Load()
        {
            // Restoring the captured filter first keeps _oldFilter from capturing CustomFilter
            // itself on reload and chaining onto it.
            if (_view != null)
            {
                _view.Filter = _oldFilter;
            }

            base.Load();
            _view = CollectionViewSource.GetDefaultView(this);
            _oldFilter = _view.Filter;
            _view.Filter = CustomFilter;
  

            //передадим фильтр дочерним объектам
            _setFilterForChild();
        }

        private bool CustomFilter(object o)
        {
            bool result = true;
            if (_oldFilter != null)
            {
                result = _oldFilter(o);
            }

            // The caller predicate runs only when filtering is on, a predicate is set, and the
            // earlier filter accepted the item; with IsFiltered false, every item the earlier
            // filter accepts stays visible.
            bool turnOnFilter = (_isFiltered && _filter != null);
            if (result)
            {
                if (turnOnFilter)
                {
                    result = _filter(o);
                }
            }

            return result;
        }

        [RServiceProperty("p_AccPlanID")]
        public decimal IdAccPlan
        {
            get { return _idAccPlan; }
            set { _idAccPlan = value; }
        }
        [RServiceProperty("p_ParentAccID")]
        public decimal IdParentAcc
        {
            get { return _idParentAcc; }
            set { _idParentAcc = value; }
        }

        public bool IsFiltered
        {
            get { return _isFiltered; }
            set
            {
                _isFiltered = value;
                _setFilterForChild();
            }
        }
        public Predicate<object> Filter
        {
            get { return _filter; }
            set
            {
                if (_filter != value)
                {
                    _filter = value;

                    _setFilterForChild();
                }
            }
        }

        private void _setFilterForChild()
        {
            // Skipped while IsLoad is false or an update is already under way.
            if (IsLoad && _isset)
            {
                _isset = false;
                _view.Refresh();

                foreach (var item in this)
                {
                    var row = item.GetElementsNotLoad();
                    row.IsFiltered = IsFiltered;
                    row.Filter = Filter;
                }
                _isset = true;
            }
        }

    }
    
}
