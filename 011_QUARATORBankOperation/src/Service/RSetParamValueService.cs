/*
 * Defines the calls that write one named parameter value on an operation document. An abstract
 * base holds the shared inputs: operation ID, document ID, parameter name and phase number. Each
 * subclass names its own procedure and adds a value parameter in one form: text, number, date, or
 * a universal text value with a type code. The universal service can be built straight from a bank
 * operation and a data wrapper.
 */
using System;
using System.Data;

using QUARATOR.Data;
using QUARATOR.Common;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.BankOperation.Service
{
	public abstract class RSetParamValueService : RExecServiceAdapter
	{
		private long m_nOperationDocumentID = 0;

		[RServiceProperty("p_nOPID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Int64)]
		public long OperationID { get; set; }

		/// <summary>
		/// It is marked as non-service, so it is not sent itself and only feeds
		/// InternalOperationDocumentID.
		/// </summary>
		[RNonServiceProperty]
		public long OperationDocumentID
		{
			get { return m_nOperationDocumentID; }
			set { m_nOperationDocumentID = value; }
		}

		[RServiceProperty("p_nSEID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Int64)]
		public long InternalOperationDocumentID
		{
			// It sends the document ID when one is set and falls back to the operation ID when it
			// is 0. For example, OperationID 42 with OperationDocumentID 0 sends 42 as p_nSEID.
			get { return OperationDocumentID == 0 ? OperationID : OperationDocumentID; }
		}

		[RServiceProperty("p_sPRNM", Direction = ParameterDirection.Input, OutDbType = DbParameterType.NVarChar)]
		public string Name { get; set; }

		[RServiceProperty("p_nPHID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Int)]
		public int PhaseNumberAssignedValue { get; set; }
    }

	[RServiceName("RPARAM.SetParamExS", AutoAddErrorParam = false)]
	public class RSetParamValueStringService : RSetParamValueService
	{
		[RServiceProperty("p_sPRVL", Direction = ParameterDirection.Input, OutDbType = DbParameterType.NVarChar)]
		public string Value { get; set; }
	}

	[RServiceName("RPARAM.SetParamExN", AutoAddErrorParam = false)]
	public class RSetParamValueNumberService : RSetParamValueService
	{
		[RServiceProperty("p_nVAL", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
		public decimal? Value { get; set; }
	}

	[RServiceName("RPARAM.SetParamExD", AutoAddErrorParam = false)]
	public class RSetParamValueDateService : RSetParamValueService
	{
        [RServiceProperty("p_dtVAL", Direction = ParameterDirection.Input, OutDbType = DbParameterType.DateTime)]
        public DateTime? Value { get; set; }
	}

	/// <summary>
	/// Универсальный сервис для установки параметров. В принципе больше должен использоваться.
	/// </summary>
	[RServiceName("RPARAM.SetParamEx", AutoAddErrorParam = false)]
	public class RSetParamValueUniversalService : RSetParamValueService
	{
		public RSetParamValueUniversalService()
			: base()
		{
		}

		/// <summary>
		/// Создает сервис установки параметра на операции по универсальному формату данных.
		/// </summary>
		public RSetParamValueUniversalService(
			IBankOperation bankOperation,
			string paramName,
			QUARATOR.Core.IDataWrapper value)
			: base()
		{
			// The decimal-to-long cast drops any fractional part and throws OverflowException
			// outside the long range.
			this.OperationID = (long)bankOperation.ID;
			this.PhaseNumberAssignedValue = bankOperation.CurrentPhaseNumber;
			this.Name = paramName;
			this.Value = null;
			// With a null wrapper, the call sends type S and a null value. The checks below test
			// number, date, then boolean, so a wrapper that reports several types gets the first
			// match.
			this.ValueType = "S";

			if (value != null)
			{
				if (value.IsNumber)
					this.ValueType = "N";
				else if (value.IsDate)
					this.ValueType = "D";
				else if (value.IsBoolean)
					this.ValueType = "B";

				// The text comes from the wrapper's Serialize, so a wrapper that refuses to
				// serialise, such as RBankOperationResult, throws here.
				this.Value = value.Serialize();
			}
		}

		[RServiceProperty("p_sPRVL", Direction = ParameterDirection.Input, OutDbType = DbParameterType.NVarChar)]
		public string Value { get; set; }

		[RServiceProperty("p_sPRTP", Direction = ParameterDirection.Input, OutDbType = DbParameterType.NVarChar)]
		public string ValueType { get; set; }

	}
}
