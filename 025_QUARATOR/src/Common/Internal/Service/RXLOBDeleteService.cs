/*
 * Service call run by RPortionLargeStringWriter.DeleteClob and RLargeStringObject.VirtDelete with
 * one object id as input PPTR. The routine's return value lands in Result through ROWC, which
 * neither caller reads.
 */
using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Common.Internal.Service
{
	[RServiceName("XLOB.DELETECLOB", AutoAddErrorParam=false)]
	class RXLOBDeleteService : RExecServiceAdapter
	{
		private decimal m_nLargeObjectID;

		public RXLOBDeleteService()
		{
		}

		[RServiceProperty("PPTR")]
		public decimal LargeObjectID 
		{
			get { return m_nLargeObjectID; }
			set { m_nLargeObjectID = value; }
		}

		[RServiceProperty("ROWC", Direction=ParameterDirection.ReturnValue, OutDbType=DbParameterType.Decimal)]
		public decimal Result { get; set; }
	}
}
