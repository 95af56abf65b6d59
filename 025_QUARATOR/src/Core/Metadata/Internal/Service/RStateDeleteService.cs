/*
 * Calls the State_Delete service with the state ID as a numeric input/output parameter. The insert
 * and update services inherit this parameter.
 */
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Core.Metadata.Internal.Service
{
    [RServiceName("TYPE_MANAGER.State_Delete", AutoAddErrorParam = false)]
	class RStateDeleteService : RErrorExecBaseService
	{
        public RStateDeleteService()        
		{
        
		}
		[RServiceProperty("p_nP04STID", Direction = ParameterDirection.InputOutput
			, OutDbType=DbParameterType.Numeric
			)
		]
		public decimal StateID
		{ 
            get; 
            set;
		}
	}
}
