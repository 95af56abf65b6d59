/*
 * Asks for the length of one large object. The id given to the constructor goes in as p_nSTRF, and
 * after Execute the length arrives in LargeObjectID's sibling LargeObjectLength through the output
 * p_nSize.
 */
using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Common.Internal.Service
{
	[RServiceName("XLOB.GetClobLength", AutoAddErrorParam=false)]
	class RGetXLOBLengthService : RExecServiceAdapter
	{
		private decimal m_nLargeObjectID;
		/// <summary>
		/// Remains null until Execute fills it; RPortionLargeStringLoader.GetClobLength returns it
		/// as is.
		/// </summary>
		private decimal? m_nLargeObjectLength;

		public RGetXLOBLengthService(decimal largeObjectID)
		{
			m_nLargeObjectID = largeObjectID;
		}

		[RServiceProperty("p_nSTRF")]
		public decimal LargeObjectID { get { return m_nLargeObjectID; } }

		[RServiceProperty("p_nSize", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Decimal)]
		public decimal? LargeObjectLength
		{
			get { return m_nLargeObjectLength; }
			set { m_nLargeObjectLength = value; }
		}
	}
}
