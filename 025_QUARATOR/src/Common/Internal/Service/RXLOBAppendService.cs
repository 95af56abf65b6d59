/*
 * Sends one piece of text as a long string through p_CB, with no object id.
 * RPortionLargeStringWriter creates one in OpenClob and sets Value before each Execute in
 * InsertPart.
 */
using QUARATOR.Common;

namespace QUARATOR.Common.Internal.Service
{
	[RServiceName("XLOB.WRITECLOB", AutoAddErrorParam=false)]
	class RXLOBAppendService : RExecServiceAdapter
	{
		private string m_sValue;

		public RXLOBAppendService()
		{
		}

		public RXLOBAppendService(string value)
			: this()
		{
			Value = value;
		}

		[RServiceProperty("p_CB", OutDbType = DbParameterType.LongString)]
		public string Value
		{
			get { return m_sValue; }
			set { m_sValue = value; }
		}
	}
}
