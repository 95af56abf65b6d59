/*
 * Holds one contract parameter that a mass promotion action may change, along with its value,
 * display name and an optional list of allowed values, and reports every change through
 * RaisePropertyChanged. Values stored in minimal units are scaled down in the constructor and
 * scaled back up in ValueToSave. Setting IsFilled informs the owning collection, which then clears
 * the flag on items with other codes. The owner is linked only at the end of the constructor, so
 * the initial IsFilled value never reaches the collection.
 */
namespace QUARATOR.Business.BankPromoAction
{
	using System;
	using System.Linq;
	using QUARATOR.Common;
	using QUARATOR.Business.Errand;
	using QUARATOR.Core;

	/// <summary>
	/// Доп.параметр, изменяемый в действии массовой акции.
	/// </summary>
	public class RChangeAgreeParametersTypicalBankPromoAction : 
		QUARATOR.Common.RBaseObject
	{

		#region Fields

		private decimal? value;
		/// <summary>
		/// Cached list of allowed values, filled on the first read of PossibleValues.
		/// </summary>
		private INamedValueCollection possibleValues;
		private bool hasPossibleValues;
		private RTypicalErrandParameter typicalErrandParameter;
		private bool isFilled;
		private string displayName;
		private RChangeAgreeParametersTypicalBankPromoActionCollection ownerCollection;
		
		private int? fractionPart;
		private bool saveInMinimalUnit;
		
		#endregion

		#region Constructors

		/// <summary>
		/// Numeric-parameter form: passes hasPossibleValues as false, so this item never offers a
		/// list of allowed values.
		/// </summary>
		public RChangeAgreeParametersTypicalBankPromoAction(
			RTypicalErrandParameter typicalSpecialParameter, string displayName, int fractionPart, bool saveInMinimalUnit,
			decimal? value, bool isFilled, RChangeAgreeParametersTypicalBankPromoActionCollection ownerCollection)
			: this(typicalSpecialParameter, displayName, fractionPart, saveInMinimalUnit, false, value, isFilled, ownerCollection)
		{ }

		/// <summary>
		/// List-parameter form: leaves FractionPart null and SaveInMinimalUnit false, so the value
		/// is kept as given with no scaling.
		/// </summary>
		public RChangeAgreeParametersTypicalBankPromoAction(
			RTypicalErrandParameter typicalSpecialParameter, string displayName, bool hasPossibleValues,
			decimal? value, bool isFilled, RChangeAgreeParametersTypicalBankPromoActionCollection ownerCollection)
			: this(typicalSpecialParameter, displayName, null, false, hasPossibleValues, value, isFilled, ownerCollection)
		{ }

		public RChangeAgreeParametersTypicalBankPromoAction(
			RTypicalErrandParameter typicalSpecialParameter, string displayName, int? fractionPart, bool saveInMinimalUnit, 
			bool hasPossibleValues, decimal? value, bool isFilled, RChangeAgreeParametersTypicalBankPromoActionCollection ownerCollection)
		{
			this.TypicalErrandParameter = typicalSpecialParameter;
			this.HasPossibleValues = hasPossibleValues;
			this.IsFilled = isFilled;
			this.FractionPart = fractionPart;
			this.SaveInMinimalUnit = saveInMinimalUnit;

			this.Value = value;
			// A value stored in minimal units is divided by 10 to the power of FractionPart; for
			// example, 1234 with FractionPart 2 becomes 12.34. The flags are assigned above
			// because this check reads them.
			if (this.FractionPart != null && this.SaveInMinimalUnit && this.Value != null)
				this.Value = this.Value * (decimal)Math.Pow(10, -1 * (double)this.FractionPart);

			// A null or empty display name falls back to the parameter's Name, which then requires
			// a non-null typical parameter.
			if (!string.IsNullOrEmpty(displayName))
				this.DisplayName = displayName;
			else
				this.DisplayName = this.TypicalErrandParameter.Name;

			// Assigned last, so the IsFilled setter above ran with no owner and did not clear
			// other items' flags.
			this.ownerCollection = ownerCollection;
		}
		#endregion

		#region Properties

		public decimal? Value
		{
			get
			{
				return this.value;
			}
			set
			{
				this.value = value;
				// SelectedValue and ValueToSave are both computed from Value, so bindings on them
				// are refreshed as well.
				RaisePropertyChanged(() => Value);
				RaisePropertyChanged(() => SelectedValue);
				RaisePropertyChanged(() => ValueToSave);
			}
		}

		public decimal? ValueToSave
		{
			get
			{
				decimal? retVal = this.Value;

				// Reverses the constructor scaling: 12.345 with FractionPart 2 gives 1234.5, and
				// the cast to long truncates that to 1234.
				if (this.FractionPart != null && this.SaveInMinimalUnit)
				{
					retVal = this.Value == null ? null : this.Value * (int)Math.Pow(10, (double)this.FractionPart);
					if (retVal != null)
						retVal = (decimal)(long)retVal;
				}

				return retVal;
			}
		}

		public string DisplayName
		{
			get
			{
				return this.displayName;
			}
			set
			{
				this.displayName = value;
				this.RaisePropertyChanged(() => this.DisplayName);
			}
		}

		public bool HasPossibleValues
		{
			get
			{
				return this.hasPossibleValues;
			}
			set
			{
				this.hasPossibleValues = value;
				this.RaisePropertyChanged(() => this.HasPossibleValues);
			}
		}

		public RTypicalErrandParameter TypicalErrandParameter
		{
			get
			{
				return this.typicalErrandParameter;
			}
			set
			{
				this.typicalErrandParameter = value;
				this.RaisePropertyChanged(() => this.TypicalErrandParameter);
				this.RaisePropertyChanged(() => this.PossibleValues);
				this.RaisePropertyChanged(() => this.DisplayName);
			}
		}


		public INamedValueCollection PossibleValues
		{
			get
			{
				// Loaded once on first read and then cached; later changes to HasPossibleValues or
				// TypicalErrandParameter do not reload a list that is already cached.
				if (this.possibleValues == null &&
					this.hasPossibleValues &&
					this.TypicalErrandParameter != null)
				{
					this.possibleValues =
						(NamedValueCollection)
						this.TypicalErrandParameter.GetPossibleListValues(null, null, null);
				}
				return this.possibleValues;
			}
		}

		public INamedValue SelectedValue
		{
			get
			{
				INamedValue retVal = null;
				if (this.PossibleValues != null && this.Value != null)
				{
					// Returns the first allowed value whose Value converts to a decimal equal to
					// Value, or null when nothing matches.
					retVal = this.PossibleValues.Where(p => Convert.ToDecimal(p.Value) == this.Value).FirstOrDefault();
				}
				return retVal;
			}
			set
			{
				// A null selection clears Value; the Value setter already raises SelectedValue, so
				// that notification fires twice.
				this.Value = value == null ? (decimal?)null : System.Convert.ToDecimal(value.Value);
				this.RaisePropertyChanged(() => this.SelectedValue);
			}
		}

		public bool IsFilled
		{
			get
			{
				return this.isFilled;
			}
			set
			{
				this.isFilled = value;
				this.RaisePropertyChanged(() => this.IsFilled);
				// Lets the collection keep only one parameter code filled; with no owner, the flag
				// just changes locally.
				if (this.ownerCollection != null)
				{
					this.ownerCollection.SetFilledFlag(this, this.isFilled);
				}
			}
		}

		public int? FractionPart
		{
			get
			{
				return this.fractionPart;
			}
			set
			{
				this.fractionPart = value;
				this.RaisePropertyChanged(() => this.FractionPart);
			}
		}

		public bool SaveInMinimalUnit
		{
			get
			{
				return this.saveInMinimalUnit;
			}
			set
			{
				this.saveInMinimalUnit = value;
				this.RaisePropertyChanged(() => this.SaveInMinimalUnit);
			}
		}
		#endregion
	}
}
