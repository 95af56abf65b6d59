/*
 * Supplies the checklist items used for tariff types. HelperClassSchema holds an ID, a name and a
 * checked flag, and remembers the flag it was created with so GetChanged can report how the user
 * changed it. ExtraListTariffsSchema is a list of these items that renders the checked names as
 * one string. HelperClassSchemaComparer matches standard collection items by ID alone.
 */
using System.Collections.Generic;
using QUARATOR.Agree.Agree;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;

namespace QUARATOR.Agree.DALDAVEL.ViewModels
{
    public class HelperClassSchema : ObservableObject
    {
        public HelperClassSchema(decimal _ID, string _Name, bool _IsChecked)
        {
            ID = _ID;
            Name = _Name;
            IsChecked = _IsChecked;
            // Baseline for GetChanged; setting IsChecked later never updates it.
            _isCheckedOld = _IsChecked;
        }

        private decimal _id;
        private string _name;
        private bool _isCheckedOld = false;
        private bool _isChecked = false;

        public decimal ID
        {
            get { return _id; }
            set
            {
                _id = value;
                NotifyPropertyChanged(() => ID);
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                NotifyPropertyChanged(() => Name);
            }
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                NotifyPropertyChanged(() => IsChecked);
            }
        }

        /// <summary>
        /// Returns 1 for unchecked to checked, -1 for checked to unchecked, and 0 when the flag
        /// matches the baseline, including after toggling twice.
        /// </summary>
        public decimal GetChanged()
        {
            decimal result = 0;
            if (_isCheckedOld != IsChecked)
            {
                if (_isCheckedOld && !IsChecked)
                {
                    result = -1;
                }
                else
                {
                    result = 1;
                }
            }
            return result;
        }
    }

    public class HelperClassSchemaComparer : System.Collections.Generic.EqualityComparer<IStandardCollectionItem>
    {
        public override bool Equals(IStandardCollectionItem x, IStandardCollectionItem y)
        {
            // Names and other fields are ignored, so two items with ID 4 are equal.
            return x.ID == y.ID;
        }
        public override int GetHashCode(IStandardCollectionItem obj)
        {
            return obj.ID.GetHashCode();
        }
    }

    public class ExtraListTariffsSchema : List<HelperClassSchema>
    {
        public string NamesTypeTariffs
        {
            get
            {
                return ToString();
            }
        }

        /// <summary>
        /// Joins the names of checked items in list order with " || ": checked "A" and "C" give "A
        /// || C", and no checked items give an empty string.
        /// </summary>
        public override string ToString()
        {
            string s = string.Empty;
            foreach (HelperClassSchema tarif in this)
            {
                if (tarif.IsChecked)
                    s = string.IsNullOrEmpty(s) ? tarif.Name : s + " || " + tarif.Name;
            }
            return s;
        }

    }
}
