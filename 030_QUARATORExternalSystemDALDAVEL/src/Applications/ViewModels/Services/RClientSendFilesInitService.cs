/*
 * Service adapter that sends the script state's identifiers, operation date and logging flag as
 * call parameters. It returns the number of files to send and the first file ID through its two
 * input-output parameters, which the caller reads after Execute.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;


namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels.Services
{
	[RServiceName("FILE_SEND.Client_SendInit", AutoAddErrorParam = false)]
	internal class RClientSendFilesInitService : RExecServiceAdapter
	{
		public RClientSendFilesInitService( IScriptState ss)
		{
			this.SS = ss;
		}

		/// <summary>
		/// Only a source for the parameter getters; it is not sent itself.
		/// </summary>
		[RNonServiceProperty]
		public IScriptState SS { get; set; }

		[RServiceProperty("p_nOPID")]
		private decimal? OPID
		{
			get
			{
				return SS.OPID;
			}
		}

		[RServiceProperty("p_nPHID")]
		private decimal? PHID
		{
			get
			{
				return (decimal)SS.PHID;
			}
		}

		[RServiceProperty("p_nOFID")]
		private decimal? OFID
		{
			get
			{
				return SS.OFID;
			}
		}

		[RServiceProperty("p_nEMID")]
		private decimal? EMID
		{
			get
			{
				return SS.EMID;
			}
		}

		[RServiceProperty("p_nOWID")]
		private decimal? OWID
		{
			get
			{
				return SS.OWID;
			}
		}

		[RServiceProperty("p_dtODDT")]
		private DateTime? ODDT
		{
			get
			{
				return SS.ODDT;
			}
		}

		/// <summary>
		/// The boolean flag is sent as 1 or 0.
		/// </summary>
		[RServiceProperty("p_nLogging")]
		private decimal? Logging
		{
			get
			{
				return SS.Logging ? 1 : 0;
			}
		}

		[RServiceProperty("p_nTotalFiles", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Decimal)]
		public decimal? TotalFiles { get; set; }

		[RServiceProperty("p_nNextFileID", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Decimal)]
		public decimal? NextFileID { get; set; }
	}
}
