using System;
using QUARATOR.BankOperation.Service;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.FinCalc.Adapter;
using QUARATOR.Common;

namespace QUARATOR.BankOperation
{
	/// <summary>
	/// Exception of phase of bank operation not responding
	/// </summary>
	public class RBankOperationPhaseNotFoundException : RGeneralException
	{
		/// <summary>
		/// The message arguments join the operation ID and the phase number, for example 15 and 3
		/// give "15 - 3".
		/// </summary>
		public RBankOperationPhaseNotFoundException(long id, int phid)
			: base("SM005", id.ToString() + " - " + phid.ToString())
		{
		}
	}
}
