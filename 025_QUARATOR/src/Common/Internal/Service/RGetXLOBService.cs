/*
 * Reads a collection for one large object. The id given to the constructor is bound as ClobID of
 * the read named in the attribute, which runs as a procedure.
 */
using QUARATOR.Common;

namespace QUARATOR.Common.Internal.Service
{
	/// <summary>
	/// Взять CLOB
	/// </summary>
	[RReadCollection("XLOB.GetCLOB", AutoAddErrorParam=false, Method = RReadMethod.Procedure)]
	class RGetXLOBService : RCollectionServiceAdapter
	{
		private decimal m_nLargeObjectID;

		public RGetXLOBService(decimal largeObjectID)
		{
			m_nLargeObjectID = largeObjectID;
		}

		[RServiceProperty("ClobID")]
		public decimal LargeObjectID { get { return m_nLargeObjectID; } }
	}
}
