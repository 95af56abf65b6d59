/*
 * Sends a whole text value together with its id. LargeObjectID travels both ways through p_STRF,
 * so RLargeStringObject.VirtSave reads the id back after Execute, and Value goes in p_CLOB as a
 * long string.
 */
using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Common.Internal.Service
{
	[RServiceName("XLOB.Clob_Insert", AutoAddErrorParam=false)]
	class RXLOBInsertService : RExecServiceAdapter
	{
		private decimal m_nLargeObjectID;
		private string m_sValue;

		public RXLOBInsertService()
		{
		}

		[RServiceProperty("p_STRF", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Decimal)]
		public decimal LargeObjectID
		{
			get { return m_nLargeObjectID; }
			set { m_nLargeObjectID = value; }
		}


        [RServiceProperty("p_CLOB", OutDbType = DbParameterType.LongString)]
		public string Value
		{
			get { return m_sValue; }
			set { m_sValue = value; }
		}
	}
}
