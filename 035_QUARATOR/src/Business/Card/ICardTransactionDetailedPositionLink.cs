using QUARATOR.Business.Core;
using QUARATOR.Data.Core;
using QUARATOR.Core;
using QUARATOR.Business.Money;

namespace QUARATOR.Business.Card
{
	/// <summary>
	/// Link between a transaction state and a detailed position; DetailedPositionsId is nullable
	/// here, so a link can exist without a position.
	/// </summary>
	public interface ICardTransactionDetailedPositionLink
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
		
		/// <summary>
		/// InitialProperty of O115_TYPE?TRANS_ID
		/// </summary>		
		string TransactionId
		{
			get;
			set;
		}
		#endregion // Properties
	}
}
