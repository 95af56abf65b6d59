using QUARATOR.Business.Core;
using QUARATOR.Data.Core;
using QUARATOR.Core;
using QUARATOR.Business.Money;

namespace QUARATOR.Business.Card
{
	/// <summary>
	/// Same as the detailed position link but without TransactionId.
	/// </summary>
	public interface ICardTransactionFormedDetailedPositionLink
        : IBaseObject
	{
		#region Properties

		/// <summary>
		/// InitialProperty of STATE_REFERENCE
		/// </summary>		
		decimal StateRefference
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of DETAILED_POSITIONS_ID
		/// </summary>		
		decimal? DetailedPositionsId
		{
			get;
			set;
		}
		#endregion // Properties
	}
}
