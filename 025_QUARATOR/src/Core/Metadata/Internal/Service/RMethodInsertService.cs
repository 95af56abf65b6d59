/*
 * Extends the delete service's in/out MethodID and error handling with the input fields of a
 * method row. RMethod.VirtSave fills these fields; ForwardToChildren is 1 when the method is not
 * merged and 0 otherwise.
 */
using System;
using QUARATOR.Common;

namespace QUARATOR.Core.Metadata.Internal.Service
{
	[RServiceName("TYPE_MANAGER.Method_Insert", AutoAddErrorParam = false)]
	internal class RMethodInsertService : RMethodDeleteService
	{
		public RMethodInsertService()
		{
		}

		[RServiceProperty("p_nP08PRID")]
		public decimal ParentMethodID { get; set; }

		[RServiceProperty("p_sP08NAME")]
		public string Name { get; set; }

		[RServiceProperty("p_nP08TPID")]
		public decimal TypeDeclarationID { get; set; }

		[RServiceProperty("p_nP08FLAG")]
		public int Flags { get; set; }

		[RServiceProperty("p_nP08OPTP")]
		public decimal TypicalOperationID { get; set; }

		[RServiceProperty("p_nP08TYPE")]
		public decimal TypeID { get; set; }

		[RServiceProperty("p_nForwardToChildren")]
		public decimal ForwardToChildren { get; set; }
	}
}
