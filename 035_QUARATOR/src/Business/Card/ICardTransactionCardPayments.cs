using System;
using QUARATOR.Business.Core;
using QUARATOR.Data.Core;
using QUARATOR.Core;
using QUARATOR.Business.Money;

namespace QUARATOR.Business.Card
{
	/// <summary>
	/// Card payment transaction record. Property names follow the stored field codes as they stand;
	/// several are read-only, so those values come only from the implementation.
	/// </summary>
	public interface ICardTransactionCardPayments
        : IBaseObject
	{
		#region Properties

		/// <summary>
		/// InitialProperty of P002
		/// </summary>		
		string P002
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of P012
		/// </summary>		
		DateTime? P012
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of P038
		/// </summary>		
		string P038
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of MTID
		/// </summary>		
		int? MTID
		{
			// Nullable here, while the clearing cycle record uses a non-nullable int MTID;
			// converting between the two needs a null check.
			get;
		}
		
		/// <summary>
		/// InitialProperty of P032
		/// </summary>		
		decimal? P032
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of AP12
		/// </summary>		
		DateTime? AP12
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of A003
		/// </summary>		
		int? A003
		{
			get;
		}
		
		/// <summary>
		/// InitialProperty of P003
		/// </summary>		
		decimal? P003
		{
			get;
		}
		
		/// <summary>
		/// InitialProperty of P041
		/// </summary>		
		string P041
		{
			get;
		}
		
		/// <summary>
		/// InitialProperty of P037
		/// </summary>		
		string P037
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of ASTR
		/// </summary>		
		decimal? ASTR
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of COTA
		/// </summary>		
		ISum COTA
		{
			// Amounts are ISum and currencies ICurrency, held as separate properties; keep each
			// amount consistent with its paired currency when setting.
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of OTCC
		/// </summary>		
		ICurrency OTCC
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of CLAM
		/// </summary>		
		ISum CLAM
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of CCRC
		/// </summary>		
		ICurrency CCRC
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of SCDE
		/// </summary>		
		decimal SCDE
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of SEID
		/// </summary>		
		decimal SEID
		{
			// Read-only, unlike the settable SCDE above.
			get;
		}
		
		/// <summary>
		/// InitialProperty of ACDT
		/// </summary>		
		DateTime? ACDT
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of P004
		/// </summary>		
		ISum P004
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of P049
		/// </summary>		
		ICurrency P049
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of CDAM
		/// </summary>		
		ISum CDAM
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of CTFA
		/// </summary>		
		ISum CTFA
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of CCFA
		/// </summary>		
		ISum CCFA
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of CSUM
		/// </summary>		
		ISum CSUM
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of OVDR
		/// </summary>		
		ISum OVDR
		{
			get;
			set;
		}		
		
		/// <summary>
		/// InitialProperty of AGID
		/// </summary>		
		decimal? AGID
		{
			get;
			set;
		}
		#endregion // Properties
	}
}
