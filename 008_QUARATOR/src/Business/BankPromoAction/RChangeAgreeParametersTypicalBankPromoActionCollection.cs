/*
 * Keeps the changeable parameters of one parameter group, building each item from a code looked up
 * in TypicalParameters, and allows only one parameter code to be filled at a time. Items call
 * SetFilledFlag back from their IsFilled setter.
 */
namespace QUARATOR.Business.BankPromoAction
{
	using System.Linq;
	using QUARATOR.Common;
	using QUARATOR.Business.Errand;

	/// <summary>
	/// Коллекция доп.параметров, изменяемых в действии массовой акции.
	/// </summary>
	public class RChangeAgreeParametersTypicalBankPromoActionCollection :
		RBaseObjectCollection<RChangeAgreeParametersTypicalBankPromoAction>
	{
		#region Constructors

		public RChangeAgreeParametersTypicalBankPromoActionCollection(RTypicalErrandParameterCollection typicalParameters)
			: base()
		{
			this.TypicalParameters = typicalParameters;
		}
		#endregion

		#region Properties

		public RTypicalErrandParameterCollection TypicalParameters { get; set; }

		#endregion

		#region Methods

		public void Add(string code, string displayName, bool hasPossibleValues, decimal? value, bool isFilled)
		{
			// Uses the first typical parameter with a matching code; an unknown code adds nothing
			// and raises no error.
			RTypicalErrandParameter typicalParameter = this.TypicalParameters.Where(p => p.Code == code).FirstOrDefault();
			if (typicalParameter != null)
			{
				RChangeAgreeParametersTypicalBankPromoAction parameter = 
					new RChangeAgreeParametersTypicalBankPromoAction(typicalParameter, displayName, hasPossibleValues, value, 
					isFilled, this);
				this.Add(parameter);
			}
		}

		/// <summary>
		/// Same lookup as above; this overload builds a numeric item whose value may be scaled by
		/// fractionPart.
		/// </summary>
		public void Add(string code, string displayName, int fractionPart, bool saveInMinimalUnit, decimal? value, bool isFilled)
		{
			RTypicalErrandParameter typicalParameter = this.TypicalParameters.Where(p => p.Code == code).FirstOrDefault();
			if (typicalParameter != null)
			{
				RChangeAgreeParametersTypicalBankPromoAction parameter =
					new RChangeAgreeParametersTypicalBankPromoAction(typicalParameter, displayName, fractionPart, saveInMinimalUnit, value, isFilled, this);
				this.Add(parameter);
			}
		}

		public void Add(RTypicalErrandParameter typicalSpecialParameter, decimal? value)
		{
		}

		/// <summary>
		/// Проставляет признак изменения параметра
		/// </summary>
		/// <param name="parameter">Параметр</param>
		/// <param name="isFilled">Признак изменения параметра</param>
		public void SetFilledFlag(RChangeAgreeParametersTypicalBankPromoAction parameter, bool isFilled)
		{
			// Clearing a flag needs no action. Setting one clears the flag on every other filled
			// item whose code differs, so items sharing the same code stay filled. Each cleared
			// item calls back here with false, which returns at once, so the loop does not recurse
			// further.
			if (isFilled)
			{
				foreach (RChangeAgreeParametersTypicalBankPromoAction additionalInfo in this)
				{
					if (additionalInfo.IsFilled 
						&& additionalInfo.TypicalErrandParameter.Code != parameter.TypicalErrandParameter.Code)
					{
						additionalInfo.IsFilled = false;
					}
				}
			}
		}
		#endregion
	}
}
