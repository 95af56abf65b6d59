/*
 * Holds the error code sent as the ECOD parameter when the ERROR.GetDescription collection is read
 * as a table.
 */
using QUARATOR.Common;

namespace QUARATOR.TypeManager.Common.Internal.Service
{
	[RReadCollection("ERROR.GetDescription", Method = RReadMethod.Table)]
	internal class RLoadErrorDescriptionService : RCollectionServiceAdapter
	{
		string m_sErrorCode;

		public RLoadErrorDescriptionService(string errorCode)
		{
			m_sErrorCode = errorCode;
		}

		[RServiceProperty("ECOD")]
		public string ErrorCode
		{
			get { return m_sErrorCode; }
		}
	}
}
