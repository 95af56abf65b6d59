using QUARATOR.Business.Core;
using QUARATOR.Data.Core;
using QUARATOR.Core;
using QUARATOR.Core.DocBase.Library;
using System.ComponentModel;

namespace QUARATOR.Business.Card
{
	/// <summary>
	/// Card status code contract. Description and StatusFlag are read-only; only ExceptionIndicator
	/// is settable.
	/// </summary>
	public interface ICardStatusCode
        : IBaseObject
	{
		#region Properties

		/// <summary>
		/// InitialProperty of DESCRIPTION
		/// </summary>		
        string Description
		{
			get;
		}
		
		/// <summary>
		/// InitialProperty of EXCEPTION_INDICATOR
		/// </summary>		
		string ExceptionIndicator
		{
			get;
			set;
		}
		
		/// <summary>
		/// InitialProperty of STAT_FLAG
		/// </summary>		
		CardStatusFlags StatusFlag
		{
			get;
		}
		#endregion // Properties
	}
}
