using QUARATOR.Business.Core;
using QUARATOR.Data.Core;
using QUARATOR.Core;

namespace QUARATOR.Business.Card
{
	/// <summary>
	/// Smart card extension tied to a transaction state through StateRefference.
	/// </summary>
	public interface ICardTransactionSmartExtention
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
		/// InitialProperty of TYPE_REFERENCE
		/// </summary>		
		int? TypeRefference
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of STATE_CODE
		/// </summary>		
		int? StateCode
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of BATCH_MESS_NUMBER
		/// </summary>		
		int? BatchMessageNumber
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of PACKET_RECORD
		/// </summary>		
		string PurseRecord
		{
			get;
			set;
		}
		#endregion // Properties
	}
}
