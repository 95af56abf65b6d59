using QUARATOR.Business.Core;
using QUARATOR.Data.Core;
using QUARATOR.Core;
using QUARATOR.Core.Security;
using QUARATOR.Business.Core.AdditionalInfo;

namespace QUARATOR.Business.Card
{
	/// <summary>
	/// Processing code with its description, both read-only.
	/// </summary>
	public interface IProcessingCode
        : IBaseObject
	{
		#region Properties

		/// <summary>
		/// InitialProperty of PROC_CODE
		/// </summary>		
		decimal ProcessingCode
		{
			// The code is stored as decimal.
			get;
		}
		
		/// <summary>
		/// InitialProperty of PROC_CODE  _DESCRIPT
		/// </summary>		
		string ProcCodeDescription
		{
			get;
		}
		#endregion // Properties
	}
}
