/*
 * Holds one row of a product correction set: an attribute, the minimum agreement term, currency
 * and sum it applies to, an interest rate correction, a constant-sum correction and a comment.
 * VirtLoad fills the item from a data record. Through INamedValue it shows the rate correction as
 * its value. VirtSave copies the current values into SaveBancProductOptionsItemAdapter and runs
 * it, and VirtDelete takes the same path with Deleted set. The owning RProductOptionsSet supplies
 * the set ID, the possible agreement terms used to build the name, and the product currency used
 * when none is stored.
 */
using System;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.BankProduct.ProductOptions
{
    public class RProductOptionsItem : RBaseViewObject, INamedValue
    {        
        /// <summary>
        /// The constructor reads this parent's ID straight away, so a null parent throws there.
        /// </summary>
        private RProductOptionsSet _parentOptionSet = null;
        /// <summary>
        /// Starts as the parent set's ID and is replaced by column M42CSID when a loaded record
        /// carries a value.
        /// </summary>
        private decimal _correctionSetId = 0;

        private decimal _agreeCurrencyCode = 0;
        private decimal _agreementMinDuration = 0;
        private decimal agreementSumMinValue = 0;
        private string _attrNam = null;
        private string _attrValue = null;
        private decimal _interestRateCorrection = 0;
        private decimal _interestConstantSumCorrection = 0;
        private string correctionComment = null;

        /// <summary>
        /// Built once and cached in base.Name. If no term matches, setName returns null, nothing is
        /// cached, and the lookup runs again on the next read.
        /// </summary>
        public string Name
        {
            get
            {
                if (base.Name == null)
                {
                    base.Name = setName();
                }
                return base.Name;
            }
        }

        /// <summary>
        /// Matches by text: each possible term value and AgreementMinDuration are turned into
        /// strings and compared exactly, and the first match wins. For example, a duration of 12
        /// matches a term whose value prints as 12.
        /// </summary>
        private string setName()
        {
            foreach (var possibleAgreeTerm in _parentOptionSet.AgreeTermAttr.PossibleValues)
                if (possibleAgreeTerm.Value.ToString() == this.AgreementMinDuration.ToString())
                    return CommonExt.GetValidName(possibleAgreeTerm.Name);
            return null;
        }

/// <summary>
/// Exposes InterestRateCorrection as the INamedValue value. The setter parses the text form with
/// decimal.TryParse in the current culture; null or text that does not parse gives 0, so "abc" sets
/// the correction to 0.
/// </summary>
public object Value
        {
            get
            {                
                return InterestRateCorrection;
            }
            set
            {
                decimal numericValue = 0;
                if (value != null)
                    decimal.TryParse(value.ToString(), out numericValue);
                InterestRateCorrection = numericValue;
            }
        }

        public decimal CorrectionSetId { get { return _correctionSetId; } }
        [RSavedProperty("", "AgreeCurrencyCode")]
        public decimal AgreeCurrencyCode
        {
            get
            {
                CheckLoad();
                // A stored 0 is replaced by the product's currency, and that code is kept in the
                // field, so later reads return it without asking the product again.
                if (_agreeCurrencyCode == 0)
                    _agreeCurrencyCode = _parentOptionSet.Product.CurrencyID; // бывает еще, что валюта не задана. тогда 0!
                return _agreeCurrencyCode;
            }
            set
            {
                _agreeCurrencyCode = value;
                NotifyPropertyChanged(() => AgreeCurrencyCode);
                NotifyPropertyChanged("Changed");
            }
        }

        public decimal AgreementMinDuration
        {
            get
            {
                return _agreementMinDuration;
            }
            set
            {
                _agreementMinDuration = value;
                NotifyPropertyChanged(() => AgreementMinDuration);
                NotifyPropertyChanged("Changed");

            }
        }

        [RSavedProperty("", "AgreementSumMinValue")]
        public decimal AgreementSumMinValue
        {
            get
            {
                CheckLoad();
                return agreementSumMinValue;
            }
            set
            {
                agreementSumMinValue = value;
                NotifyPropertyChanged(() => AgreementSumMinValue);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("", "AttrNam")]
        public string AttrNam
        {
            get
            {
                return _attrNam;
            }
            set
            {
                _attrNam = value;
                NotifyPropertyChanged(() => AttrNam);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("", "AttributeValue")]
        public string AttributeValue
        {
            get
            {
                CheckLoad();
                return _attrValue;
            }
            set
            {
                _attrValue = value;
                NotifyPropertyChanged(() => AttributeValue);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("", "InterestRateCorrection")]
        public decimal InterestRateCorrection
        {
            get
            {
                CheckLoad();
                return _interestRateCorrection;
            }
            set
            {
                _interestRateCorrection = value;
                NotifyPropertyChanged(() => InterestRateCorrection);
                // Value is raised as well because its getter reads this property.
                NotifyPropertyChanged(() => Value);
                NotifyPropertyChanged("Changed");
            }
        }

        [RSavedProperty("", "InterestConstantSumCorrection")]
        public decimal InterestConstantSumCorrection
        {
            get
            {
                return _interestConstantSumCorrection;
            }
            set
            {
                // Unlike every other setter here, this one raises no change notification, so bound
                // views are not told when this value changes.
                _interestConstantSumCorrection = value;               
            }
        }

        [RSavedProperty("", "CorrectionComment")]
        public string CorrectionComment
        {
            get
            {
                CheckLoad();
                return correctionComment;
            }
            set
            {
                correctionComment = value;
                NotifyPropertyChanged(() => CorrectionComment);
                NotifyPropertyChanged("Changed");
            }
        }

        public RProductOptionsItem(RProductOptionsSet parentOption) : base()
        {
            _parentOptionSet = parentOption;
            _correctionSetId = parentOption.ID;
        }

        /// <summary>
        /// Deletion is a save with Deleted set to true: the adapter passes the flag to the same
        /// service call.
        /// </summary>
        protected override void VirtDelete(IRSaveProvider provider)
        {
            Deleted = true;
            VirtSave(provider);
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // The adapter copies the values when it is built. It reads getters that call CheckLoad
            // and may fill in the currency from the product, so the service receives that fallback
            // code rather than 0.
            var service = new SaveBancProductOptionsItemAdapter(this);
            service.Execute(pConnection);
        }

        protected override void VirtLoad(System.Data.IDataRecord row)
        {
            // A column holding DBNull leaves the field at its current value. The first three
            // columns are written straight to fields; the rest go through setters, which raise
            // change notifications during the load.
            var val = row["M42CSID"];
            if (val != System.DBNull.Value) _correctionSetId = Convert.ToDecimal(val);

            val = row["M42AGMD"];
            if (val != System.DBNull.Value) _agreementMinDuration = Convert.ToDecimal(val);

            val = row["M42ANAM"];
            if (val != System.DBNull.Value) _attrNam = val.ToString();

            val = row["M42AGCC"];
            if (val != System.DBNull.Value) AgreeCurrencyCode = Convert.ToDecimal(val);

            val = row["M42ASMV"];
            if (val != System.DBNull.Value) AgreementSumMinValue = Convert.ToDecimal(val);

            val = row["M42AVAL"];
            if (val != System.DBNull.Value) AttributeValue = val.ToString();

            val = row["M42IRTC"];
            if (val != System.DBNull.Value) 
            {
                InterestRateCorrection = Convert.ToDecimal(val);
            }

            val = row["M42ICSC"];
            if (val != System.DBNull.Value)
            {
                InterestConstantSumCorrection = Convert.ToDecimal(val);
            }
            
            val = row["M42CCOM"];
            if (val != System.DBNull.Value) CorrectionComment = val.ToString();

            // Runs only after every column has been applied, so the item counts as stored and
            // SetDinProp sees the complete set of loaded values.
            New = false;

            SavedPropColl.SetDinProp(this);
        }

        public override string ToString()
        {
            // The attribute name is returned as it is.
            return this.AttrNam;
        }
    }
}
