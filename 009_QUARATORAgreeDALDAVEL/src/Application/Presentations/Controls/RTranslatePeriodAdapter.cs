/*
 * Describes a call to the report5.TranslatePeriod service: attributes map the three
 * constructor-set properties to its input parameters and StrVal to its string return value.
 */
using QUARATOR.Common;
using System.Data;
namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.Controls
{
	[RServiceName("report5.TranslatePeriod", AutoAddErrorParam = false)]
	class RTranslatePeriodAdapter : RExecServiceAdapter
	{
		public RTranslatePeriodAdapter(decimal pNum, string pVal, decimal pAdd = 0)
			: base()
		{
			P_VAL = pVal;
			P_NUM = pNum;
			P_ADD = pAdd;
		}

		[RServiceProperty("P_VAL")]
		public string P_VAL { get; set; }
		
		[RServiceProperty("P_NUM")]
		public decimal P_NUM { get; set; }
		
		[RServiceProperty("P_ADD")]
		public decimal P_ADD { get; set; }
		
		/// <summary>
		/// Size 32000 caps the length of the returned string this parameter can hold.
		/// </summary>
		[RServiceProperty("StrVal", Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.String, Size = 32000)]
		public string StrVal { get; set; }
	}
}
