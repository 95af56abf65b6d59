using QUARATOR.Business.Core;
using QUARATOR.Data.Core;
using QUARATOR.Core;
using QUARATOR.Core.Security;
using QUARATOR.Business.Core.AdditionalInfo;
using  QUARATOR.Business.Card.Packets;
using QUARATOR.Business.Money;

namespace QUARATOR.Business.Card
{
	/// <summary>
	/// Card program contract. Each property maps to a stored column named in its summary; setters
	/// write back to that column.
	/// </summary>
	public interface ICardProgram
        : QUARATOR.Business.Core.IBaseObject
	{
		#region Properties

		/// <summary>
		/// InitialProperty of ID
		/// </summary>		
		string ID
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of PROCCENTER_ID
		/// </summary>		
		decimal ProcCenterId
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of PAYMENT_SYSTEM
		/// </summary>		
		string PaymentSystem
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of PROC_CLASS_DESCRIPT
		/// </summary>		
		string ProcClassDescript
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of CURR_CODE
		/// </summary>		
		decimal CurrCode
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of AMOUNT_TR_MAX
		/// </summary>		
		decimal AmountTrMax
		{
			// Paired with AmountExponentMax; what the pair means is not fixed by this contract.
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of AMOUNT_EXPONENT_MAX
		/// </summary>		
		decimal AmountExponentMax
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of SERV_TIME_CONDITION
		/// </summary>		
		string ServTimeCondition
		{
			get;
			set;
		}
		#endregion // Properties
	}
}
