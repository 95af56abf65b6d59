/*
 * Exception carrying a fixed error code plus the report identifier's text.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.Report
{
	public class RReportNotFoundException : RGeneralException
	{
		public RReportNotFoundException(object reportID)
			: base("RP002", reportID.ToString())
		{
		}
	}
}
