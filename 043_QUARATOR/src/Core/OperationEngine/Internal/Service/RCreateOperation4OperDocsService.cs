/*
 * Defines the input and output parameters for a call to the RMON.CreateOperation4OperDocs service.
 * Attributed properties bind to named parameters: the source operation, EMID, OFID, OWID, a
 * rollback flag and an array of selected object IDs go in, and the Int64 Result comes back in
 * NewOPID.
 */
using System.Collections.Generic;
using System.Data;
using QUARATOR.Business.Core;
using QUARATOR.Common;

namespace QUARATOR.Core.OperationEngine.Internal.Service
{
	[RServiceName("RMON.CreateOperation4OperDocs", AutoAddErrorParam = false)]
	internal class RCreateOperation4OperDocsService : RExecServiceAdapter
	{
		/// <summary>
		/// Filled once by the constructor and exposed read-only through ObjectsID, so the ID list
		/// is fixed when the service is built.
		/// </summary>
		long[] m_narrID;

		[RServiceProperty("p_nSourceOPID", Direction = ParameterDirection.Input)]
		public long SourceOperationID { get; set; }

		[RServiceProperty("p_nEMID", Direction = ParameterDirection.Input)]
		public long EMID { get; set; }

		[RServiceProperty("p_nOFID", Direction = ParameterDirection.Input)]
		public long OFID { get; set; }

		[RServiceProperty("p_nOWID", Direction = ParameterDirection.Input)]
		public long OWID { get; set; }

		[RServiceProperty("p_nIsRollback", Direction = ParameterDirection.Input)]
		public int IsRollback { get; set; }

		[RServiceProperty("Result", Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Int64)]
		public long NewOPID { get; set; }

		[RServiceProperty("p_arrSEID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.ArrayInt64)]
		public long[] ObjectsID
		{
			get
			{
				return m_narrID;
			}
		}

		public RCreateOperation4OperDocsService(long sourceOPID, long emid, long ofid, long owid,
			bool isRollback, ICollection<IBDObjectReference> selectedObjects)
		{
			SourceOperationID = sourceOPID;
			EMID = emid;
			OFID = ofid;
			OWID = owid;
			// The flag is sent as an integer: true becomes 1 and false becomes 0.
			IsRollback = isRollback ? 1 : 0;

			// The array is sized to the collection count and filled in enumeration order, so an
			// empty selection sends an empty array; a null collection throws here.
			m_narrID = new long[selectedObjects.Count];
			int i = 0;
			foreach (IBDObjectReference item in selectedObjects)
			{
				m_narrID[i] = (long)item.ID;
				i++;
			}
		}
	}
}
