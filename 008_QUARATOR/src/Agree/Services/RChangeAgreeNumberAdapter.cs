/*
 * Builds the parameter set for the "Agreend.MakeAgreeNumber" service call: the constructor fills
 * the date, variable list, template and optional cache value, and after the call the result and
 * error texts come back through the output-mapped properties, with P_ERROR and P_ERROR_PARAM
 * declared here while AutoAddErrorParam is false.
 */
using System;
using System.Data;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.Source;
using QUARATOR.Common;
using QUARATOR.Common.Abstractions;
using QUARATOR.Common.Reflection;

namespace QUARATOR.Agree.Services
{
	[RServiceName("Agreend.MakeAgreeNumber", AutoAddErrorParam = false)]
	public class RChangeAgreeNumberAdapter : RExecServiceAdapter
	{
		public RChangeAgreeNumberAdapter(DateTime? operDate, string varList, string template, string cacheSEQ = null)
		{
			dOperDate = operDate;
			sVarList = varList;
			sTemplate = template;
			sCacheSEQ = cacheSEQ;
		}

		[RServiceProperty("dOperDate")]
		public DateTime? dOperDate { get; set; }

		[RServiceProperty("sVarList")]
		public string sVarList { get; set; }

		[RServiceProperty("sTemplate")]
		public string sTemplate { get; set; }

		/// <summary>
		/// Output only, so the constructor never sets it; it holds text only after the call, capped
		/// at 32000 characters.
		/// </summary>
		[RServiceProperty("sOut", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Char, Size = 32000)]
		public string sOut { get; set; }

		/// <summary>
		/// InputOutput, so the constructor's value, null by default, is sent and then replaced by
		/// whatever the service returns.
		/// </summary>
		[RServiceProperty("sCacheSEQ", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Char, Size = 32000)]
		public string sCacheSEQ { get; set; }

		[RServiceProperty("P_ERROR", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Char, Size = 32000)]
		public string P_ERROR { get; set; }

		[RServiceProperty("P_ERROR_PARAM", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Char, Size = 32000)]
		public string P_ERROR_PARAM { get; set; }
	}
}
