/*
 * Describes a call to OES.OesID_Get that passes a document identifier string and an object type,
 * and declares the routine's return value as Result.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.FinancialMonitoring.Oes.Services
{
	[RServiceName("OES.OesID_Get", AutoAddErrorParam = false)]
	public class OesIDGetter : RExecServiceAdapter
	{
		public OesIDGetter(string sSEID, RObjectStandardTypes OesType)
		{
			SEID = sSEID;
			// The enum is cast to long and then widened to decimal, so the parameter carries the
			// enum's underlying number.
			OETP = (long)OesType;
		}

		[RServiceProperty("p_sSEID")]
		private string SEID { get; set; }

		[RServiceProperty("p_nOETP")]
		private decimal OETP { get; set; }		

		[RServiceProperty(Direction = System.Data.ParameterDirection.ReturnValue, 
			OutDbType = DbParameterType.Int32)]		
		public decimal Result { get; private set; }
	}
}
