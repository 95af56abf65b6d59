/*
 * Parameter set whose single InputOutput value carries the object id.
 * RPortionLargeStringWriter.OpenClob sets nothing before Execute, then keeps LargeObjectID as the
 * id it writes to.
 */
using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Common.Internal.Service
{
	[RServiceName("XLOB.OPENCLOB", AutoAddErrorParam=false)]
	class RXLOBOpenService : RExecServiceAdapter
	{
		private decimal? m_nLargeObjectID;

		public RXLOBOpenService()
		{
		}

		[RServiceProperty("p_nSTRF", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Decimal)]
		public Decimal? LargeObjectID
		{
			get { return m_nLargeObjectID; }
			set { m_nLargeObjectID = value; }
		}
	}
}
