/*
 * Describes a call to REGISTR.CreateB88Trigger that takes no inputs. Its only values are two
 * output strings, Errors and ErrorParameters, each sized to hold up to 32000 characters.
 */
namespace QUARATOR.Core.Metadata.Internal.Service
{
	using System;
	using QUARATOR.Common;
	using System.Data;

	[RServiceName("REGISTR.CreateB88Trigger", AutoAddErrorParam = false)]
	internal class RMakeB88TriggerService : RExecServiceAdapter
	{
		public RMakeB88TriggerService()
		{
		}

		[RServiceProperty("p_sError", Direction = ParameterDirection.Output, OutDbType = DbParameterType.String, Size = 32000)]
		public string Errors { get; set; }

		[RServiceProperty("p_sErrorParameters", Direction = ParameterDirection.Output, OutDbType = DbParameterType.String, Size = 32000)]
		public string ErrorParameters { get; set; }
	}
}
