/*
 * A persistent normative rate with a start date, a value and a rate type. It is loaded, saved and
 * deleted through the NORMARATES procedures named in the class attributes. Each property getter
 * calls CheckLoad before returning its field, and setters raise change notifications. The rate
 * type is stored as a number. RateType resolves that number lazily to an item of either a standard
 * tax rate list or a user list, and caches the result.
 */
using System;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Financial.NormativeRates
{
    [RSavedClassProperty("", "p_New", "New",
       SavedOraType = DbParameterType.Decimal, SavedDirection = System.Data.ParameterDirection.Input)]

    [RLoadProcedure("NORMARATES.NormativeRate_GetCRS", AutoAddErrorParam = false)]
    [RDeleteProcedure("NORMARATES.NormativeRate_Delete")]
    [RSavedProcedure("NORMARATES.NormativeRate_Save")]
    [RSavedClassProperty("p_nOBID", "p_nOBID", "ID",
    LoadOraType = DbParameterType.Decimal, LoadDirection = System.Data.ParameterDirection.Input,
    SavedOraType = DbParameterType.Decimal, SavedDirection = System.Data.ParameterDirection.InputOutput)]
    public class RNormativeRate : RObject, INormativeRate
    {
        private DateTime? _dateStart;
        private decimal? _value;
        private decimal? _typeNumber;
        private IStandardCollectionItem _rateType;

        public RNormativeRate() : base()
        {
            Initialization();
        }

        public RNormativeRate(decimal iD)
            : base(iD)
        {
            Initialization();
        }

        public RNormativeRate(bool isNew)
            : base(isNew)
        {
            Initialization();
        }

        private void Initialization()
        {
            // Every constructor sets the same type identifier.
            TypeID = 901;
        }

        [RSavedProperty("N41DATE", "p_dDATE")]
        public DateTime? DateStart
        {
            get
            {
                CheckLoad();
                return _dateStart;
            }
            set
            {
                _dateStart = value;
                RaisePropertyChanged(() => DateStart);
            }
        }

        [RSavedProperty("N41RREF", "p_nRREF ")]
        public decimal? Value
        {
            get
            {
                CheckLoad();
                return _value;
            }
            set
            {
                _value = value;
                RaisePropertyChanged(() => Value);
            }
        }

        /// <summary>
        /// Private; it persists the type number to N41RTYP and is the input RateType resolves.
        /// </summary>
        [RSavedProperty("N41RTYP", "p_nRTYP")]
        private decimal? TypeNumber
        {
            get
            {
                CheckLoad();
                return _typeNumber;
            }
            set
            {
                _typeNumber = value;
                RaisePropertyChanged(() => TypeNumber);
            }
        }

        public IStandardCollectionItem RateType
        {
            get
            {
                CheckLoad();
                // The resolved item is cached until RateType is set. Changing TypeNumber alone
                // does not clear it.
                if (_rateType == null)
                {
                    // Numbers below 50 are looked up in the standard tax rate types, and all
                    // others in the user list. Example: 12 goes to the standard list and 50 to the
                    // user list. A null number also goes to the user list, where Convert.ToInt32
                    // of the boxed null gives 0.
                    if (TypeNumber < 50 && TypeNumber != null)
                    {
                        _rateType = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.NormativRateTypeForTax).FindByID(Convert.ToInt32(TypeNumber));
                    }
                    else
                    {
                        _rateType = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.NormativeRateTypes).FindByID(Convert.ToInt32(TypeNumber));
                    }
                }
                return _rateType;
            }

            set
            {
                _rateType = value;
                RaisePropertyChanged(() => RateType);
                // The number is written to the field directly, so no TypeNumber notification is
                // raised. A null item stores 0.
                _typeNumber = _rateType != null ? _rateType.ID : 0;
            }
        }
    }
}
