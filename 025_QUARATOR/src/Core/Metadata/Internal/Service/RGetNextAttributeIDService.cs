/*
 * Requests the next attribute ID from TYPE_MANAGER.Attribute_GetNextID. It passes the standard
 * flag as 1 or 0 and reads the new ID from the decimal FieldID output.
 */
using System;
using System.Data;
using QUARATOR.Common;
namespace QUARATOR.Core.Metadata.Internal.Service
{
	[RServiceName("TYPE_MANAGER.Attribute_GetNextID", AutoAddErrorParam=false)]
	internal class RGetNextAttributeIDService: RExecServiceAdapter
	{
		int m_nStandard;
		public RGetNextAttributeIDService( bool standard ) :base()
		{
			m_nStandard = standard? 1 : 0;
		}
		[RServiceProperty("p_nStandard")]
		public int Standard
		{
			get { return m_nStandard; }
		}

		[RServicePropertyAttribute("p_nP02APID", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Decimal)]
		public decimal FieldID {get;set;}
	}
}
