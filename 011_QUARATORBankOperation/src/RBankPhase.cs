using System;
using System.Linq;
using System.Linq.Expressions;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.PrintedForm;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.BankOperation.Service;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.BankOperation
{
	/// <summary>
	/// Class for working with stages bank operations.
	/// </summary>
	internal class RBankPhase :
		RBaseObject,
		IBankPhase
	{
		#region Fields

		/// <summary>
		/// Mask of switches.
		/// </summary>
		BankPhaseFlags m_bankPhaseMask;
		/// <summary>
		/// Operations.
		/// </summary>
		RBankOperation m_BankOperation;
		/// <summary>
		/// Start date of the step.
		/// </summary>
		private DateTime? m_timeBegin;
		/// <summary>
		/// End date of the step.
		/// </summary>
		private DateTime? m_timeEnd;
		/// <summary>
		/// The serial number of the stage in operation.
		/// </summary>
		private int m_idPhaseInOperation;
		/// <summary>
		/// The state of the stage of a bank operation.
		/// </summary>
		private int m_phaseState;

		/// <summary>
		/// Previous stage.
		/// </summary>
		private int m_idPreviousPhase;
		/// <summary>
		/// Workplace.
		/// </summary>
		private Int64? m_workPlaceID;
		/// <summary>
		/// Owner's department.
		/// </summary>
		private Int64? m_ownerDivisionID;
		/// <summary>
		/// Run operation.
		/// </summary>
		private Int64? m_personID;
		/// <summary>
		/// Type stage.
		/// </summary>
		private Int64 m_TypicalPhaseID;
		/// <summary>
		/// Identifiers bank operations.
		/// </summary>
		private long m_OperationID;
		/// <summary>
		/// Comments.
		/// </summary>
		private string m_comment;
		/// <summary>
		/// Errors.
		/// </summary>
		private string m_ErrorCode;
		/// <summary>
		/// Errors.
		/// </summary>
		private string m_ErrorParams;

		#endregion //Fields

		#region Constructor

		/// <summary>
		/// The phase is bound to its owning operation, which supplies the operation ID and state
		/// used when the phase is loaded.
		/// </summary>
		public RBankPhase(RBankOperation bankOperation)
		{
			this.m_BankOperation = bankOperation;
		}
		
		/// <summary>
		/// Without an operation, BankOperation is null, so loading through a provider, Name and
		/// Protocol cannot be used until an operation is known.
		/// </summary>
		public RBankPhase() { }

		/// <summary>
		/// The phase number becomes the key that, together with the operation, selects the row when
		/// the phase is loaded.
		/// </summary>
		public RBankPhase(
			RBankOperation bankOperation, Int32 phaseNumber)
		{
			this.m_BankOperation = bankOperation;
			m_idPhaseInOperation = phaseNumber;
		}

		#endregion // Constructor

		#region Public properties

		/// <summary>
		/// Typed phase.
		/// </summary>
		public ITypicalPhase TypicalPhase
		{
			get
			{
				CheckLoad();

				// The typical phase is resolved by the ID read at load, so this triggers loading
				// first.
				return RTypicalPhase.GetTypicalPhase(m_TypicalPhaseID);
			}
		}

		/// <summary>
		/// The state of the stage of a bank operation.
		/// </summary>
		public BankPhaseState State
		{
			get
			{
				this.CheckLoad();
				return (BankPhaseState)this.m_phaseState;
			}

			set
			{
				// The value is only kept in memory and is not reloaded over, because the getter
				// loads first.
				this.m_phaseState = (int)value;
			}
		}

		/// <summary>
		/// The serial number of the stage in operation.
		/// </summary>
		public int OrderNumber
		{
			get
			{
				this.CheckLoad();
				return this.m_idPhaseInOperation;
			}
		}

		
		/// <summary>
		/// Sequence number of the previous stage (N04_PHPV).
		/// </summary>
		[RSavedProperty("N04PHPV", "p_nPHPV")]
		public int PreviousOrderNumber
		{
			get
			{
				CheckLoad();
				return this.m_idPreviousPhase;
			}
			private set
			{
				m_idPreviousPhase = value;
			}
		}
		
		/// <summary>
		/// Previous stage of the operation.
		/// </summary>
		public IBankPhase GetPreviousPhase()
		{
			IBankPhase result = null;

			// Zero or a negative number means there is no previous phase, and null is returned
			// without searching the operation's phases.
			if (this.PreviousOrderNumber > 0)
			{
				result = this.BankOperation.BankPhases.FindByOrderNumber(this.PreviousOrderNumber);
			}

			return result;
		}

		/// <summary>
		/// Previous stage of the operation.
		/// </summary>
		public IBankPhase PreviousPhase
		{
			get { return GetPreviousPhase(); }
		}
		
		/// <summary>
		/// Identificator of the employee (N04_EMID).
		/// </summary>
		[RSavedProperty("N04EMID", "p_nEMID")]
		public long? UserID
		{
			get
			{
				CheckLoad();
				return m_personID;
			}
			private set
			{
				m_personID = value;
			}
		}

		/// <summary>
		/// Identifier occupation (N04_OFID).
		/// </summary>
		[RSavedProperty("N04OFID", "p_nOFID")]
		public long? WorkPlaceID
		{
			get
			{
				CheckLoad();
				return m_workPlaceID;
			}
			private set
			{
				m_workPlaceID = value;
			}
		}

		protected override void OnRefresh()
		{
			base.OnRefresh();

			// Protocol is computed from the operation's protocol on each read, so a refresh must
			// announce it explicitly for bound views to re-read it.
			RaisePropertyChanged<IOperationProtocol>(() => this.Protocol);
		}

		/// <summary>
		/// Identifier of the responsible division (N04_OWID).
		/// </summary>
		[RSavedProperty("N04OWID", "p_nOWID")]
		public long? OwnerDivisionID
		{
			get
			{
				CheckLoad();
				return m_ownerDivisionID;
			}
			private set
			{
				m_ownerDivisionID = value;
			}
		}

		/// <summary>
		/// Executing the operation.
		/// </summary>
		public IUser User
		{
			get
			{
				// A null UserID is passed on to the factory as is; unlike WorkPlace and
				// OwnerDivision, there is no empty-object fallback.
				return RBusinessObjectFactory.Current.GetObject((decimal?)this.UserID, typeof(IUser)) as
					IUser;
			}
		}

		/// <summary>
		/// Identifier occupation.
		/// </summary>
		public IWorkstation WorkPlace
		{
			get
			{
				// The empty workstation is the result when the ID is null or 0; the factory is
				// only asked for a real object otherwise.
				IWorkstation workPlace = (IWorkstation)RBusinessObjectFactory.Current.GetEmptyObject(typeof(IWorkstation));
				if (WorkPlaceID != null)
				{
					if (WorkPlaceID.Value != 0)
					{
						workPlace = RBusinessObjectFactory.Current.GetObject((decimal?)this.WorkPlaceID, typeof(IWorkstation)) as IWorkstation;
					}
				}
				return workPlace;
			}
		}

		/// <summary>
		/// Identifier of the responsible division.
		/// </summary>
		public IDepartment OwnerDivision
		{
			get
			{
				IDepartment ownerDivision = null;
				if (OwnerDivisionID != null)
				{
					if (OwnerDivisionID.Value != 0)
					{
						ownerDivision = RBusinessObjectFactory.Current.GetObject((decimal?)this.OwnerDivisionID, typeof(IDepartment)) as IDepartment;
					}
				}
				// The empty department is returned both when there is no ID and when the lookup
				// gives no IDepartment, so callers never receive null here.
				if (ownerDivision == null)
					ownerDivision = (IDepartment)RBusinessObjectFactory.
						Current.GetEmptyObject(typeof(IDepartment));
				return ownerDivision;
			}
		}

		/// <summary>
		/// mask of switches.
		/// </summary>
		[RSavedProperty("N04FLAG", "p_nFLAG")]
		internal BankPhaseFlags IntBankPhaseMask
		{
			get
			{
				this.CheckLoad();
				return this.m_bankPhaseMask;
			}

			set { this.m_bankPhaseMask = value; }
		}

		/// <summary>
		/// Comments.
		/// </summary>
		[RSavedProperty("N04COMM", "p_sCOMM", SavedOraType = DbParameterType.Varchar2, SavedDirection = System.Data.ParameterDirection.Output)]
		public string Comment
		{
			get
			{
				this.CheckLoad();
				return this.m_comment;
			}

			set { this.m_comment = value; }
		}

		/// <summary>
		/// Errors.
		/// </summary>
		public string Errors
		{
			get
			{
				CheckLoad();
				return m_ErrorCode;
			}
			private set
			{
				m_ErrorCode = value;
				this.RaisePropertyChanged(() => this.Errors);
			}
		}

		/// <summary>
		/// Params errors
		/// </summary>
		public string ErrorParams
		{
			get
			{   
				CheckLoad();
				return m_ErrorParams;
			}
			private set
			{
				m_ErrorParams = value;
				this.RaisePropertyChanged(() => this.ErrorParams);
			}
		}

		/// <summary>
		/// Gets the time of the beginning.
		/// </summary>
		[RSavedProperty("N04STDT", "")]
		public DateTime? TimeBegin
		{
			get
			{
				this.CheckLoad();
				return this.m_timeBegin;
			}

			set { this.m_timeBegin = value; }
		}
		/// <summary>
		/// Identifiers bank operations.
		/// </summary>
		public long OperationID
		{
			get
			{
				this.CheckLoad();
				return this.m_OperationID;
			}
		}

		/// <summary>
		/// Time completion.
		/// </summary>
		[RSavedProperty("N04EDDT", "")]
		public DateTime? TimeEnd
		{
			get
			{
				this.CheckLoad();
				return this.m_timeEnd;
			}

			set { this.m_timeEnd = value; }
		}

		/// <summary>
		/// Phase in operations.
		/// </summary>
		public ITypicalPhaseInOperation TypicalPhaseInOperation
		{
			get
			{
				return GetPhaseInOperation();
			}
		}      

		/// <summary>
		/// Gets the phase operation associated with this bank phase.
		/// </summary>
		/// <returns></returns>
		private ITypicalPhaseInOperation GetPhaseInOperation()
		{
			ITypicalPhaseInOperation result = null;

			ITypicalOperation typicalOperation = BankOperation.TypicalOperation;

			// The phase template is found by this phase's order number within the operation's
			// typical operation, so the order number ties a phase to its template.
			result = typicalOperation.TypicalPhasesInOperation.Find(OrderNumber);

			return result;
		}

		/// <summary>
		/// Bank bank makes out the operation.
		/// </summary>
		public IBankOperation BankOperation
		{
			get { return m_BankOperation; }
		}
		#endregion //Public properties

		#region Public methods

		public string Name
		{
			get
			{
				//Если имя этапа в операции задано явно, то возвращаем его.
				//В противном случае возвращаем имя этапа из базовых классов   
				ITypicalPhaseInOperation phase = TypicalPhaseInOperation;
				// An explicit name set for the phase within the operation wins; a blank or
				// whitespace-only name falls back to the typical phase name.
				if (!string.IsNullOrWhiteSpace(phase.DescriptionPhaseInOperation))
				{
					   return phase.DescriptionPhaseInOperation;
				}
				return TypicalPhase.Name;
			}
		}

		/// <summary>
		/// Perform the loading of this object.
		/// Method that retrieves the data from a data source.
		/// </summary>
		/// <param name="reader"></param>
		/// <returns></returns>
		protected override void VirtLoad(System.Data.IDataRecord reader)
		{
			// Type, flag, operation, order number, previous phase and state columns are converted
			// directly with no DBNull check, so each must hold a value in the row.
			this.m_TypicalPhaseID = Convert.ToInt64(reader["N04PHTP"]);
			this.m_bankPhaseMask = (BankPhaseFlags)Convert.ToInt32(reader["N04FLAG"]);
			this.m_OperationID = Convert.ToInt64(reader["N04OPID"]);
			object rvalue;
			rvalue = reader["N04STDT"];
			this.m_timeBegin = rvalue == System.DBNull.Value ? null :
				(DateTime?)Convert.ToDateTime(rvalue);
			rvalue = reader["N04EDDT"];
			this.m_timeEnd = rvalue == System.DBNull.Value ? null :
				(DateTime?)Convert.ToDateTime(rvalue);
			this.m_idPhaseInOperation = Convert.ToInt32(reader["N04PHID"]);
			this.m_idPreviousPhase = Convert.ToInt32(reader["N04PHPV"]);
			this.m_phaseState = Convert.ToInt32(reader["N04STAT"]);
			rvalue = reader["N04OFID"];
			this.m_workPlaceID = rvalue == System.DBNull.Value ? null :
				(Int64?)Convert.ToInt64(rvalue);
			rvalue = reader["N04OWID"];
			this.m_ownerDivisionID = rvalue == System.DBNull.Value ? null :
				(Int64?)Convert.ToInt64(rvalue);
			rvalue = reader["N04EMID"];
			this.m_personID = rvalue == System.DBNull.Value ? null :
				(Int64?)Convert.ToInt64(rvalue);
			rvalue = reader["N04COMM"];
			// A missing comment, error code or error parameters value becomes an empty string,
			// never null.
			this.m_comment = rvalue == System.DBNull.Value ? String.Empty :
				Convert.ToString(rvalue);
			rvalue = reader["N04ERRS"];
			// Errors and ErrorParams go through their setters, so loading raises PropertyChanged
			// for them, unlike the other fields.
			this.Errors = rvalue == System.DBNull.Value ? String.Empty :
				Convert.ToString(rvalue);
			rvalue = reader["N04ERRP"];
			this.ErrorParams = rvalue == System.DBNull.Value ? String.Empty :
				Convert.ToString(rvalue);
		}
		/// <summary>
		/// Perform the loading of this object.
		/// Method that retrieves the data from a data source.
		/// </summary>
		/// <param name="provider"></param>
		/// <returns></returns>
		protected override void VirtLoad(IRSaveProvider provider)
		{
			long operationID = (long)this.BankOperation.ID;
			// The row is looked up by operation ID, this phase's order number and the operation's
			// current state, so both the owning operation and the order number must be set before
			// loading.
			var service = new RLoadBankOperationPhaseByPHIDService(operationID, this.m_idPhaseInOperation, (int)this.BankOperation.State);
			using (var reader = service.GetDataReader(provider))
			{
				if (reader.Read())
				{
					VirtLoad(reader);
				}
				else
				{
					// No matching row is an error rather than an empty phase, so callers never get
					// a phase with default field values from this path.
					throw new RBankOperationPhaseNotFoundException(operationID, this.m_idPhaseInOperation);
				}
			}
		}

		#endregion //Public methods

		/// <summary>
		/// Gets operation protocol
		/// </summary>
		public IOperationProtocol Protocol
		{
			get
			{
				// A new collection is built on every read, keeping only records whose PhaseNumber
				// equals this phase's order number; adding to it does not change the operation's
				// protocol.
				OperationProtocol result = new OperationProtocol();
				IOperationProtocol protocol = this.BankOperation.Protocol;
				foreach (IOperationProtocolRecord record in protocol)
				{
					if (record.PhaseNumber == this.OrderNumber)
					{
						result.Add(record);
					}
				}

				return result;
			}
		}

		#region History of the object Modifications

		/// <summary>
		/// gets history of operating processed objects
		/// </summary>
		/// <returns></returns>
		private ICutOfHistoryCollection GetHistoryProcessedObjectsCollection()
		{
			CutOfHistoryCollection result = new CutOfHistoryCollection();
			ICutOfHistory item;
			using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
			{
				// The database is queried on every call, with a provider taken from the pool and
				// disposed at the end; an operation or phase with no history gives an empty
				// collection.
				string sql = "select * from table(cast(OBJECT_HISTORY.GetHistoryForOperation(:opid, :phid) as M10_T))";
				RBaseCommand command = new RBaseCommand(sql);
				command.Parameters.Add("opid", this.OperationID);
				command.Parameters.Add("phid", this.OrderNumber);
				using (var reader = provider.ExecuteReader(command.SQL, command.Parameters))
				{
					while (reader.Read())
					{
						item = new RCutOfHistory();
						item.Load(reader);
						result.Add(item);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// History of operating processed objects
		/// </summary>
		public ICutOfHistoryCollection HistoryProcessedObjectsCollection
		{
			get
			{
				// Each read runs the history query again; store the result if it is used more than
				// once.
				return GetHistoryProcessedObjectsCollection();
			}
		}

		#endregion //History of the object Modifications

		#region Flags

		/// <summary>
		/// Flag manual execution of stage.
		/// </summary>
		public bool IsNoAutostart
		{
			get
			{
				// A flag is set only when its bit is present in the mask loaded from N04FLAG.
				return (this.IntBankPhaseMask & BankPhaseFlags.NoAutostart) == BankPhaseFlags.NoAutostart;
			}

			set
			{
				if (value)
				{
					// The setters change only the in-memory mask; it is persisted through
					// IntBankPhaseMask, which is saved as N04FLAG.
					this.m_bankPhaseMask |= BankPhaseFlags.NoAutostart;
				}
				else
				{
					this.m_bankPhaseMask &= ~BankPhaseFlags.NoAutostart;
				}
			}
		}

		/// <summary>
		/// Flag of automatic launch of the stage.
		/// </summary>
		public bool IsAutoStart
		{
			get
			{
				// Always the inverse of IsNoAutostart; there is no separate bit for automatic
				// start.
				if (IsNoAutostart)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
		}   
		
		/// <summary>
		/// Flag SQL-trace for the phase execution.
		/// </summary>
		public bool IsSQLTrace
		{
			get
			{
				// Read-only here; the bit can only come from the stored mask or from
				// IntBankPhaseMask.
				return IntBankPhaseMask.BitGet(BankPhaseFlags.SQLTrace);
			}
		}

		/// <summary>
		/// The flag begins a new set of stages.
		/// </summary>
		public bool IsNewGroup
		{
			get
			{
				return (this.IntBankPhaseMask & BankPhaseFlags.NewGroup) == BankPhaseFlags.NewGroup;
			}

			set
			{
				if (value)
				{
					this.m_bankPhaseMask |= BankPhaseFlags.NewGroup;
				}
				else
				{
					this.m_bankPhaseMask &= ~BankPhaseFlags.NewGroup;
				}
			}
		}

		/// <summary>
		/// The flag, prohibits or allows rollback of a stage.
		/// </summary>
		public bool IsRollbackDenied
		{
			get
			{
				return (this.IntBankPhaseMask & BankPhaseFlags.RollbackDenied) ==
					BankPhaseFlags.RollbackDenied;
			}

			set
			{
				if (value)
				{
					this.m_bankPhaseMask |= BankPhaseFlags.RollbackDenied;
				}
				else
				{
					this.m_bankPhaseMask &= ~BankPhaseFlags.RollbackDenied;
				}
			}
		}

		/// <summary>
		/// Flag disables/enables the check performed in the phase rights to the objects behind
		/// it.
		/// </summary>
		public bool IsNotCheckPrivilegesToObjects
		{
			get
			{
				return (this.IntBankPhaseMask & BankPhaseFlags.NotCheckPrivilegesToObjects) ==
					BankPhaseFlags.NotCheckPrivilegesToObjects;
			}

			set
			{
				if (value)
				{
					this.m_bankPhaseMask |= BankPhaseFlags.NotCheckPrivilegesToObjects;
				}
				else
				{
					this.m_bankPhaseMask &= ~BankPhaseFlags.NotCheckPrivilegesToObjects;
				}
			}
		}

		/// <summary>
		/// The flag that defines the need for scripts call logging.
		/// </summary>
		public bool IsLogging
		{
			get
			{
				return (this.IntBankPhaseMask & BankPhaseFlags.Logging) ==
					BankPhaseFlags.Logging;
			}

			set
			{
				if (value)
				{
					this.m_bankPhaseMask |= BankPhaseFlags.Logging;
				}
				else
				{
					this.m_bankPhaseMask &= ~BankPhaseFlags.Logging;
				}
			}
		}

		/// <summary>
		/// Read-only stage.
		/// </summary>
		public bool IsReadOnly
		{
			get
			{
				return (this.IntBankPhaseMask & BankPhaseFlags.ReadOnly) ==
					BankPhaseFlags.ReadOnly;
			}

			set
			{
				if (value)
				{
					this.m_bankPhaseMask |= BankPhaseFlags.ReadOnly;
				}
				else
				{
					this.m_bankPhaseMask &= ~BankPhaseFlags.ReadOnly;
				}
			}
		}

		/// <summary>
		/// The prohibition of execution of the stage time of the operational execution of the
		/// profile.
		/// </summary>
		public bool IsOnOperationalPerfDenied
		{
			get
			{
				return (this.IntBankPhaseMask & BankPhaseFlags.OnOperationalPerfDenied) ==
					BankPhaseFlags.OnOperationalPerfDenied;
			}

			set
			{
				if (value)
				{
					this.m_bankPhaseMask |= BankPhaseFlags.OnOperationalPerfDenied;
				}
				else
				{
					this.m_bankPhaseMask &= ~BankPhaseFlags.OnOperationalPerfDenied;
				}
			}
		}

		/// <summary>
		/// Flag creating a management document.
		/// </summary>
		public bool IsCreateOperationalDoc
		{
			get
			{
				return (this.IntBankPhaseMask & BankPhaseFlags.CreateOperationalDoc) ==
					BankPhaseFlags.CreateOperationalDoc;
			}

			set
			{
				if (value)
				{
					this.m_bankPhaseMask |=
						BankPhaseFlags.CreateOperationalDoc;
				}
				else
				{
					this.m_bankPhaseMask &=
						~BankPhaseFlags.CreateOperationalDoc;
				}
			}
		}

		/// <summary>
		/// Check flag possibility of exclusive processing mode of objects in the
		/// operation.
		/// </summary>
		public bool IsCheckPossibilityExclusiveMode
		{
			get
			{
				return (this.IntBankPhaseMask & BankPhaseFlags.CheckPossibilityExclusiveMode) ==
					BankPhaseFlags.CheckPossibilityExclusiveMode;
			}

			set
			{
				if (value)
				{
					this.m_bankPhaseMask |= BankPhaseFlags.CheckPossibilityExclusiveMode;
				}
				else
				{
					this.m_bankPhaseMask &= ~BankPhaseFlags.CheckPossibilityExclusiveMode;
				}
			}
		}

		/// <summary>
		/// Flag support partial rollback operation.
		/// </summary>
		public bool IsSupportsPartialRollback
		{
			// Taken from the typical phase, not from this phase's own mask.
			get { return TypicalPhase.IsSupportsPartialRollback; }
		}

		/// <summary>
		/// Flag ban on the exclusion from the operation document of another operation.
		/// </summary>
		public bool IsExcludingOperationDocumentsToOtherOperationDenied
		{
			get
			{
				// Read-only here; the bit is changed only through IntBankPhaseMask.
				return IntBankPhaseMask.BitGet(BankPhaseFlags.ExcludingOperDocsToOtherOperationDenied);
			}
		}

		/// <summary>
		/// Flag prohibit performance step with the possibility of rollback in it.
		/// </summary>
		public bool IsRepeatedPerfWithoutRollbackDenied
		{
			get
			{
				return (this.IntBankPhaseMask & BankPhaseFlags.RepeatedPerfWithoutRollbackDenied) ==
					BankPhaseFlags.RepeatedPerfWithoutRollbackDenied;
			}

			set
			{
				if (value)
				{
					this.m_bankPhaseMask |= BankPhaseFlags.RepeatedPerfWithoutRollbackDenied;
				}
				else
				{
					this.m_bankPhaseMask &= ~BankPhaseFlags.RepeatedPerfWithoutRollbackDenied;
				}
			}
		}

		#endregion Flags

		/// <summary>
		/// Each value is a single bit, so the values combine. For example, NoAutostart and ReadOnly
		/// together give 0x101, which is stored in N04FLAG as the integer 257.
		/// </summary>
		[Flags]
		internal enum BankPhaseFlags
		{
			None = 0x00,
			NoAutostart = 0x01,
			NewGroup = 0x02,
			RollbackDenied = 0x04,
			NotCheckPrivilegesToObjects = 0x20,
			Logging = 0x80,
			ReadOnly = 0x100,
			OnOperationalPerfDenied = 0x200,
			CreateOperationalDoc = 0x400,
			CheckPossibilityExclusiveMode = 0x800,
			ExcludingOperDocsToOtherOperationDenied = 0x1000,
			CreateAndWaitChildOperation = 0x2000,
			RepeatedPerfWithoutRollbackDenied = 0x4000,
			SQLTrace = 0x8000,
			CallNextPhaseRollbackScriptOnRollback = 0x10000


		}
	}
}
