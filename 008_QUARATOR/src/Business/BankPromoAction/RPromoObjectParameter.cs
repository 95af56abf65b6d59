/*
 * Wraps an errand parameter with a "filled" flag for promo-action editing and raises
 * property-change notifications on every change. PossibleValues loads the parameter's list values
 * on first access, but only when its typical parameter has a standard or user list. SelectedValue
 * converts between the numeric ExpressionNumber and the matching entry in that list. Marking a
 * parameter as filled fills in a missing number automatically when the list has exactly one entry.
 * The collection adds Add overloads that build the wrapper from either an existing or a typical
 * parameter.
 */
using System;
using System.Data;
using System.Linq;

using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.TypeManager;

using System.Linq.Expressions;
using QUARATOR.Business.Errand;

namespace QUARATOR.Business.BankPromoAction
{
	public class RPromoObjectParameter: RBaseObject
	{
		private RErrandParameter parameter;
		private bool isFilled;

		public RPromoObjectParameter(RErrandParameter parameter, bool isFilled)
		{
			// Parameter must be assigned before IsFilled, because the IsFilled setter reads
			// Parameter and would fail on a null one.
			Parameter = parameter;
			IsFilled = isFilled;
		}

		public RPromoObjectParameter(RTypicalErrandParameter typicalParameter, bool isFilled)
		{
			Parameter = new RErrandParameter(typicalParameter);
			// The parameter built from the typical template is flagged as new.
			Parameter.New = true;
			IsFilled = isFilled;
		}

		public RErrandParameter Parameter
		{
			get { return parameter; }
			set 
			{
				parameter = value; 
				RaisePropertyChanged(() => Parameter);
			}
		}

		public bool IsFilled
		{
			get { return isFilled; }
			set
			{
				isFilled = value;
				RaisePropertyChanged(() => IsFilled);
				if (isFilled)
				{
					// This runs only when a number is still missing and the list has exactly one
					// entry, e.g. a single entry with value "5" sets ExpressionNumber to 5. An
					// existing number is kept, and setting the flag to false clears nothing.
					if (!Parameter.ExpressionNumber.HasValue && PossibleValues != null && PossibleValues.Count == 1)
					{
						Parameter.ExpressionNumber = Convert.ToDecimal(PossibleValues.First().Value);
						//это чтобы чекбокс мог обновиться
						RaisePropertyChanged(() => SelectedValue);
					}
				}
			}
		}
		
		public bool HasPossibleValues
		{
			get
			{
				return Parameter.TypicalParameter.IsStandardPossibleListValues ||
					Parameter.TypicalParameter.IsUserPossibleListValues;
			}
		}

		private INamedValueCollection possibleValues;
		/// <summary>
		/// Возможные значения параметра, кэшируемые при первом обращении
		/// </summary>
		public INamedValueCollection PossibleValues
		{
			get 
			{
				// The list is cached once it is loaded. Without a standard or user list it stays
				// null and HasPossibleValues is checked again on each access.
				if (possibleValues == null && HasPossibleValues)
				{
					possibleValues = (NamedValueCollection)Parameter.TypicalParameter.GetPossibleListValues(null, null, null);
				}
				return possibleValues;
			}
		}

		public INamedValue SelectedValue
		{
			get
			{
				INamedValue result = null;
				if (PossibleValues != null)
				{
					if (Parameter.ExpressionNumber.HasValue)
					{
						// Each entry value is converted to decimal and compared with
						// ExpressionNumber. The first match wins, and null is returned when
						// nothing matches.
						result = 
							PossibleValues.
							Where(p => Convert.ToDecimal(p.Value) == Parameter.ExpressionNumber).
							FirstOrDefault();
					}
				}
				return result;
			}
			set
			{
				// Assigning null clears the number, and any other entry stores its value converted
				// to decimal.
				Parameter.ExpressionNumber = value == null ? null : (decimal?)Convert.ToDecimal(value.Value);
				RaisePropertyChanged(() => SelectedValue);
			}
		}
	}

	public class RPromoObjectParameterCollection: RBaseObjectCollection<RPromoObjectParameter>
	{
		public RPromoObjectParameterCollection()
		{
		}

		public void Add(RErrandParameter parameter, bool isFilled)
		{
			RPromoObjectParameter newObject = new RPromoObjectParameter(parameter, isFilled);
			Add(newObject);
		}

		public void Add(RTypicalErrandParameter typicalParameter, bool isFilled)
		{
			RPromoObjectParameter newObject = new RPromoObjectParameter(typicalParameter, isFilled);
			Add(newObject);
		}
	}
}
