/*
 * Wraps a property-by-property comparison of two objects for display and filters its difference
 * lists so that equal entries can be hidden. The result is computed lazily on the first read of
 * CompareResalt once both objects are set. That read raises ListCr, whose getter builds a one-item
 * list and raises ShowAllValues, and the ShowAllValues getter applies the filter once. Replacing
 * either object clears the cached result and list and rearms that one-time filtering.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using QUARATOR.Business.Attributes;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Controls.Xaml.SpecialControls
{
    public class RComparePropertyModel : ObservableObject
    {
        private bool _showAllValues;
        public bool ShowAllValues
        {
            get
            {
                // The _first flag makes the filter go on only once per new result; later changes
                // arrive through the setter below.
                if (_first && _compareResalt != null)
                {
                    _compareResalt.SetFilter(Filter);
                    _first = false;
                }
                return _showAllValues;
            }
            set
            {
                // Stored before SetFilter because Refresh re-runs Filter, which reads
                // _showAllValues.
                _showAllValues = value;
                if (CompareResalt != null)
                {
                    CompareResalt.SetFilter(Filter);
                    _first = false;
                }
                RaisePropertyChanged(() => ShowAllValues);
            }
        }

        private RBaseObject _baseObject;
        public RBaseObject BaseObject
        {
            get => _baseObject;
            set
            {
                _baseObject = value;
                // Clearing both caches and raising both properties makes bindings read them again,
                // which recomputes the comparison for the new pair.
                _compareResalt = null;
                _listCr = null;
                _first = true;
                RaisePropertyChanged(() => BaseObject);
                RaisePropertyChanged(() => CompareResalt);
                RaisePropertyChanged(() => ListCr);
            }
        }
        private RBaseObject _comparedObject;

        public RBaseObject ComparedObject
        {
            get => _comparedObject;
            set
            {
                _comparedObject = value;
                _compareResalt = null;
                _listCr = null;
                _first = true;
                RaisePropertyChanged(() => ComparedObject);
                RaisePropertyChanged(() => CompareResalt);
                RaisePropertyChanged(() => ListCr);
            }
        }

        private ICompareResult _compareResalt;
        public ICompareResult CompareResalt
        {
            get
            {
                // On an exception the message is shown and the result stays null, so the next read
                // calls Compare again.
                if (_compareResalt == null && BaseObject != null && ComparedObject != null)
                {
                    try
                    {
                        _compareResalt = BaseObject.Compare(ComparedObject, true);
                    }
                    catch(Exception ex)
                    {
                        MessageBox.Show(ex.ToString());
                    }
                    RaisePropertyChanged(() => ListCr);
                }
                return _compareResalt;
            }
            set
            {
                // Unlike the object setters, this keeps _first as it is, so the next ShowAllValues
                // read filters this result only if no filter was applied since the last object
                // change.
                _compareResalt = value;
                _listCr = null;
                RaisePropertyChanged(() => CompareResalt);
                RaisePropertyChanged(() => ListCr);
            }
        }
        private List<ICompareResult> _listCr;
        public List<ICompareResult> ListCr
        {
            get
            {
                // Wraps the root result as the list's only item; raising ShowAllValues here is
                // what triggers the first filtering.
                if (_listCr == null && CompareResalt != null)
                {
                    _listCr = new List<ICompareResult>() { CompareResalt };
                    RaisePropertyChanged(() => ShowAllValues);
                }
                return _listCr;
            }
        }
        private bool Filter(object obj)
        {
            var cr = obj as RCompareResultBase;
            // With ShowAllValues false, an equal RCompareResultBase is hidden; anything else,
            // including items of other types, passes.
            if (cr != null && !_showAllValues)
            {
                if (cr.AreEqual) return false;
                else return true;
            }
            return true;
        }
        #region private
        private bool _first = true;
        #endregion private
    }
    internal static class CompareResaltExt
    {
        internal static void SetFilter(this ICompareResult compareResalt, Predicate<object> filter)
        {
            // Only an RCompareResalt has a difference list; any other result is left unfiltered.
            var r = (compareResalt as RCompareResalt);
            if (r != null)
            {
                var collView = CollectionViewSource.GetDefaultView(r.DifList);
                // A predicate is attached only when the view has none, so repeated calls don't
                // stack it; Refresh then re-evaluates it against the current ShowAllValues.
                if (collView.Filter == null) collView.Filter += filter;
                collView.Refresh();
                foreach (var al in r.DifList)
                    (al as RCompareResultBase).SetFilter(filter);
            }
        }
    }
    public static class CompareExt
    {
        public static void CompateVisual(this IComparableObject r1, IComparableObject r2)
        {
            // The result reaches the control through its CompareResalt dependency property, and
            // ShowDialog blocks until the window closes.
            var compareResult = r1.Compare(r2, true) as RCompareResalt;
            Window window = new Window();
            window.Title = "Сравнение объектов по свойствам";
            try
            {
                RComparePropertyControl rCompareControl = new RComparePropertyControl();
                rCompareControl.CompareResalt = compareResult;
                window.Content = rCompareControl;
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
    }
}
