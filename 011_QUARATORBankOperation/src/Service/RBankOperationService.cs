/*
 * Describes database routine calls for bank operations as small parameter-holder classes: each
 * class attribute names the routine, and each RServiceProperty maps a property to a named routine
 * parameter. The RReadCollection classes read result rows; for example, RBankPhase.VirtLoad builds
 * RLoadBankOperationPhaseByPHIDService, reads the first row, and throws
 * RBankOperationPhaseNotFoundException when there is none. The RServiceName classes execute a
 * routine and carry input values only. The classes hold no logic beyond storing the constructor
 * arguments.
 */
using System;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Calendars;
using QUARATOR.Business.FinCalc.Adapter;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.BankOperation.Service
{
	/// <summary>
	/// Service to receive a list of bank operation parameters and their current values.
	/// </summary>
	[RReadCollection("RMON.GetBankOperationParameters", Method = RReadMethod.PLSQL)]
	internal class RLoadBankOperationParametersService : RCollectionServiceAdapter
	{
		/// <summary>
		/// Set only by the constructor and read-only afterwards, so the value sent as p_operationId
		/// is the one given at construction.
		/// </summary>
		decimal m_OperationID;

		public RLoadBankOperationParametersService(decimal operationID)
		{
			this.m_OperationID = operationID;
		}

		[RServiceProperty("p_operationId")]
		public decimal OperationID { get { return m_OperationID; } }
	}

	/// <summary>
	/// Service bank operations to load part with the stages of the bank operation.
	/// </summary>
	[RReadCollection("RMON.GetBankOperationPhases", Method = RReadMethod.PLSQL)]
	internal class RLoadBankOperationPhasesService : RCollectionServiceAdapter
	{
		decimal m_OperationID;

		public RLoadBankOperationPhasesService(decimal operationID)
		{
			this.m_OperationID = operationID;
		}

		[RServiceProperty("p_operationId")]
		public decimal OperationID { get { return m_OperationID; } }
	}

	/// <summary>
	/// Phase of bank operation involves the bank operation.
	/// </summary>
	[RReadCollection("RMON.GetBankPhase", Method = RReadMethod.PLSQL)]
	internal class RLoadBankOperationPhaseByPHIDService : RCollectionServiceAdapter
	{
		/// <summary>
		/// RBankPhase passes the operation ID, the stage's order number and the operation state
		/// cast to int, in that order.
		/// </summary>
		long m_OperationID;
		int m_PHID;
		int m_OperationState;

		/// <param name="operationID">Bank operation</param>
		/// <param name="phid">Serial number of the stage of bank operation</param>
		/// <param name="operationState">State of the bank operation <see cref="RBankOperationState"/></param>
		public RLoadBankOperationPhaseByPHIDService(long operationID, int phid, int operationState)
		{
			this.m_OperationID = operationID;
			this.m_PHID = phid;
			this.m_OperationState = operationState;
		}

		[RServiceProperty("p_operationId")]
		public long OperationID { get { return m_OperationID; } }

		[RServiceProperty("p_phaseId")]
		public int PHID { get { return m_PHID; } }

		/// <summary>
		/// An int rather than an enum, because the caller casts BankOperation.State before passing
		/// it.
		/// </summary>
		[RServiceProperty("p_bankOperationState")]
		public int OperationState { get { return m_OperationState; } }
	}

	/// <summary>
	/// Service to load child bank operations
	/// </summary>
	[RReadCollection("RMON.GetChildOperations", Method = RReadMethod.PLSQL)]
	internal class RLoadChildBankOperationsService : RCollectionServiceAdapter
	{
		long m_OperationID;

		public RLoadChildBankOperationsService(long parentOperationID)
		{
			this.m_OperationID = parentOperationID;
		}

		/// <summary>
		/// The property name differs from the parameter name: the parent operation ID is sent as
		/// p_nOperationID.
		/// </summary>
		[RServiceProperty("p_nOperationID")]
		public long ParentOperationID { get { return m_OperationID; } }
	}

	/// <summary>
	/// Used to fill the parameters valid per customer
	/// </summary>
	[RServiceName("RPARAM.BulkFillParameters", AutoAddErrorParam = false)]
	internal class RFillOperationN14Service : RExecServiceAdapter
	{
		/// <summary>
		/// The three string arrays are stored as given; nothing here checks their lengths against
		/// each other or for null.
		/// </summary>
		public RFillOperationN14Service(long opid, int phid, string[] arrPRNM, string[] arrPRTP, string[] arrPRVL)
		{
			this.OperationID = opid;
			this.PHID = phid;
			this.ArrayPRNM = arrPRNM;
			this.ArrayPRTP = arrPRTP;
			this.ArrayPRVL = arrPRVL;
		}

		[RServiceProperty("p_nOPID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Int64)]
		public long OperationID { get; set; }

		/// <summary>
		/// The property is an int, but the parameter is declared with the Decimal database type.
		/// </summary>
		[RServiceProperty("p_nPHID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
		public int PHID { get; set; }

		[RServiceProperty("p_arrPRNM", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Varchar2)]
		public string[] ArrayPRNM { get; set; }

		[RServiceProperty("p_arrPRTP", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Varchar2)]
		public string[] ArrayPRTP { get; set; }

		[RServiceProperty("p_arrPRVL", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Varchar2)]
		public string[] ArrayPRVL { get; set; }
	}

	/// <summary>
	/// Used to fill the parameters valid per customer
	/// </summary>
	[RServiceName("RPARAM.BulkFillParameters", AutoAddErrorParam = false)]
	internal class RFillOperationDocumentsN14Service : RFillOperationN14Service
	{

		/// <summary>
		/// The base constructor stores the ID, phase and three string arrays first, so this class
		/// only adds the long array sent as p_arrSEID to the same routine.
		/// </summary>
		public RFillOperationDocumentsN14Service(long opid, int phid, long[] arrSEID,
			string[] arrPRNM, string[] arrPRTP, string[] arrPRVL) :
			base(opid, phid, arrPRNM, arrPRTP, arrPRVL)
		{
			this.ArraySEID = arrSEID;
		}

		[RServiceProperty("p_arrSEID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
		public long[] ArraySEID { get; set; }
	}

	/// <summary>
	/// Service that typeris operation, or changes its status.
	/// </summary>
	[RServiceName("RMON.SetOperationFlag", AutoAddErrorParam = false)]
	internal class RChangeOperationFlagsService : RExecServiceAdapter
	{
		/// <summary>
		/// The bit number is passed unchanged; only the flag value is converted.
		/// </summary>
		public RChangeOperationFlagsService(long opid, int bitNumber, bool bitValue)
		{
			this.OperationID = opid;
			this.BitNumber = bitNumber;
			// The parameter is Int32, so the bool becomes a number: true is sent as 1 and false as
			// 0.
			this.BitValue = bitValue ? 1 : 0;
		}

		[RServiceProperty("p_nOPID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Int64)]
		public long OperationID { get; set; }

		[RServiceProperty("p_nBitNumber", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Int32)]
		public int BitNumber { get; set; }

		[RServiceProperty("p_nValue", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Int32)]
		public int BitValue { get; set; }
	}
}
