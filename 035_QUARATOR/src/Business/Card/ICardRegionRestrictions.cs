using QUARATOR.Business.Core;
using QUARATOR.Data.Core;
using QUARATOR.Core;
using QUARATOR.Core.DocBase.Library;

namespace QUARATOR.Business.Card
{
	/// <summary>
	/// Region and currency restrictions; every member is read-only here.
	/// </summary>
	public interface ICardRegionRestrictions
        : IBaseObject
	{
		#region Properties

		/// <summary>
		/// InitialProperty of AQUIRER_NET
		/// </summary>		
		CardOnlineAquirerNetTypes AquirerNet
		{
			get;
		}
		
		/// <summary>
		/// InitialProperty of PERMIT_CARD_CURR
		/// </summary>		
		bool PermitCardCurrency
		{
			get;
		}
		
		/// <summary>
		/// InitialProperty of PERMIT_COUNTRY_CURR
		/// </summary>		
		bool PermitCountryCurrency
		{
			get;
		}
		
		/// <summary>
		/// InitialProperty of PERMIT_ALIEN_CURRENCY
		/// </summary>		
		bool PermitAlienCurrency
		{
			get;
		}
		#endregion // Properties
	}
}
