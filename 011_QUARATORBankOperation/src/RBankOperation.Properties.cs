/*
 * Holds the state of one bank operation and the data loaded around it: phases, parameters,
 * operation documents, the protocol and child operations. VirtLoad(IDataRecord) fills the scalar
 * fields from one row of N01* columns, and the property getters call CheckLoad before returning a
 * field. The collections are fetched on first access through a pooled IRSaveProvider and a load
 * service, several of them under double-checked locking on SyncObject. They are cached in fields
 * that OnRefresh and the Reset methods clear. The current phase comes from the loaded phase
 * collection when there is one; otherwise it is queried alone and cached until CurrentPhaseNumber
 * changes, the object is reloaded or it is refreshed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankTopology;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.BankOperation.Service;

namespace QUARATOR.BankOperation {
	[RSavedProcedure("RMON.CreateOperationExNew2", ThisOnly = true)]
	public partial class RBankOperation : RObject, IBankOperation {
		/// <summary>
		/// LoadWithCurrentPhase and VirtLoad(IRSaveProvider) cast this to BankOperationState and
		/// store it as the state just before throwing RBankOperationNotFoundException, so the
		/// object records that its ID matched no row.
		/// </summary>
		private const int OperationNotFoundByID = -2;

		/// <summary>
		/// Backing store for SingleOperationDocumentID, kept as long while the property exposes
		/// decimal.
		/// </summary>
		private long? m_nSingleOperationDocumentID;
		private long m_workPlaceID;
		private long m_ownerDivisionID;
		private long m_personID;
		/// <summary>
		/// Cache for Parameters, filled by GetParameters and cleared by ResetParameters; OnRefresh
		/// leaves it in place.
		/// </summary>
		private RBankOperationParametersCollection m_operationParameters;
		/// <summary>
		/// Cache for BankPhases; while it is set, GetCurrentPhase searches it instead of querying
		/// the database.
		/// </summary>
		private RBankOperationPhasesCollection m_bankPhases;
		/// <summary>
		/// Phase cached by GetCurrentPhase when no phase collection is loaded; cleared when the
		/// phase number changes, on refresh, on reload and when the phase collection gets loaded.
		/// </summary>
		private IBankPhase m_CurrentPhase;

		public RBankOperation() {
		}

		/// <summary>
		/// Binds the instance to an existing ID without reading anything; the row is read later,
		/// when a getter calls CheckLoad or a load method runs.
		/// </summary>
		internal RBankOperation(decimal id) {
			SetID(id);
		}

		private int m_CurrentPhaseNumber = default(int);
		[RSavedProperty("N01CPHI", "")]
		public int CurrentPhaseNumber {
			get {
				CheckLoad();
				return m_CurrentPhaseNumber;
			}
			set {
				// Moving to a lower phase number drops the cached phase collection so the next
				// BankPhases read reloads it; going from 3 to 1 resets it, from 1 to 3 keeps it.
				if (value < m_CurrentPhaseNumber) ResetPhases();
				// Without this, GetCurrentPhase would keep returning the phase cached for the
				// previous number.
				if (value != m_CurrentPhaseNumber) m_CurrentPhase = null;
				m_CurrentPhaseNumber = value;
				RaisePropertyChanged(() => CurrentPhaseNumber);
			}
		}

		public bool IsDeniedUnlink {
			// The DeniedUnlink bit counts only for a child operation; on a root operation this is
			// false whatever the mask holds.
			get { return (IsChildOperation && IntBankOperationMask.BitGet(BankOperationFlags.DeniedUnlink)); }
		}

		/// <summary>
		/// Builds an unsaved document stamped with the current phase, copying the draft's object
		/// IDs and any parameters it has.
		/// </summary>
		public ROperationDocument CreateOperationDocument(IDraftOperationDocument document) {
			ROperationDocument nd = new ROperationDocument(this);
			nd.New = true;
			nd.CreatedPhase = this.CurrentPhaseNumber;
			nd.PrimaryObjectID = document.PrimaryObjectID;
			nd.PrimaryObjectBaseTypeID = document.PrimaryObjectBaseTypeID;
			nd.PrimaryObjectDivisionID = document.PrimaryObjectDivisionID;
			nd.SecondaryObjectID = document.SecondaryObjectID;
			nd.SecondaryObjectBaseTypeID = document.SecondaryObjectBaseTypeID;
			nd.SecondaryObjectDivisionID = document.SecondaryObjectDivisionID;
			nd.SourceDocumentID = document.SourceDocumentID;
			nd.TypicalOperationDocumentID = document.TypicalOperationDocumentID;
			if (document.Parameters != null) {
				foreach (QUARATOR.Core.INamedNullableValue value in document.Parameters) {
					nd.Parameters.Add(value);
				}
			}
			// When the document list is already cached, the new document is added to it and the
			// count is synced, so OperationDocuments shows it without a reload; otherwise neither
			// the list nor OpDocumentCount changes here.
			if (this.IsOperationDocumentsLoaded) {
				this.m_OperationDocuments.Add(nd);
				this.OpDocumentCount = this.m_OperationDocuments.Count;
			}
			return nd;
		}

		/// <summary>
		/// The new parameter is stamped with the current phase and returned to the caller; it is
		/// not added to the Parameters collection.
		/// </summary>
		public IBankOperationParameter CreateOperationParameter(string name, QUARATOR.Core.TypeOfParameter type, string value) {
			RBankOperationParameter p = new RBankOperationParameter(this);
			p.New = true;
			p.PhaseNumberAssignedValue = this.CurrentPhaseNumber;
			p.Name = name;
			p.Type = type;
			p.Value = value;
			return p;
		}

		/// <summary>
		/// No database access happens here; an unknown ID only surfaces when a getter triggers the
		/// load.
		/// </summary>
		public static IBankOperation GetOperation(long operationID) {
			RBankOperation op = null;
			op = new RBankOperation(operationID);
			return op;
		}

		/// <summary>
		/// Reads the operation row and its current phase in one query; throws
		/// RBankOperationNotFoundException when the ID has no row.
		/// </summary>
		public static IBankOperation GetOperationAndCurrentPhase(long operationID) {
			RBankOperation op = null;
			op = new RBankOperation(operationID);
			op.LoadWithCurrentPhase();
			return op;
		}

		[RSavedProperty("N01SEID", "")]
		public decimal? SingleOperationDocumentID {
			get {
				CheckLoad();
				return (m_nSingleOperationDocumentID.HasValue ? new decimal?(m_nSingleOperationDocumentID.Value) : null);
			}
			set {
				// The explicit decimal-to-long cast drops any fraction and throws
				// OverflowException when the value is outside the long range.
				m_nSingleOperationDocumentID = (value.HasValue ? (long?)value.Value : (long?)null);
				RaisePropertyChanged(() => SingleOperationDocumentID);
			}
		}

		/// <summary>
		/// Stored as N01GRFL, and GetOperationDocuments overwrites it with the number of rows
		/// actually loaded.
		/// </summary>
		int m_opDocumentCount;
		[RSavedProperty("N01GRFL", "")]
		public int OpDocumentCount {
			get {
				CheckLoad();
				return m_opDocumentCount;
			}
			set {
				m_opDocumentCount = value;
				RaisePropertyChanged(() => OpDocumentCount);
			}
		}

		/// <summary>
		/// Resolves the phase whose OrderNumber matches the current phase number, either from the
		/// loaded collection or by a single-phase query that is then cached.
		/// </summary>
		IBankPhase GetCurrentPhase() {
			IBankPhase bph = null;
            int phaseNumber = CurrentPhaseNumber;
            // Technological operations always resolve phase 1, whatever CurrentPhaseNumber holds.
            if (IsVirtual) {
                phaseNumber = 1;
            }
			// With the collection loaded this is a linear search; no match gives null, and the
			// result is not cached.
			if (this.m_bankPhases != null) {
				foreach (IBankPhase ph in this.BankPhases) {
					if (ph.OrderNumber == phaseNumber) {
						bph = ph;
						break;
					}
				}
			} else {
				bph = this.m_CurrentPhase;
				if (bph == null) {
					// Double-checked: a second thread that waited on the lock reuses the phase the
					// first one loaded instead of querying again.
					lock (this.SyncObject) {
						bph = this.m_CurrentPhase;
						if (bph == null) {
                            IRSaveProvider provider = QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider();
                            try {
                                RLoadBankOperationPhaseByPHIDService cmd = new RLoadBankOperationPhaseByPHIDService((long)this.ID, phaseNumber, this.IntStateOfBankOperation);
                                using (IRDataReader r = cmd.GetDataReader(provider)) {
                                    // If the query returns several rows, the last one wins; if it
                                    // returns none, bph stays null, so nothing is cached and the
                                    // next call queries again.
                                    while (r.Read()) {
                                        bph = new RBankPhase(this);
                                        bph.Load(r);
                                    }
                                }
                            }
                            finally {
                                if (provider != null) {
                                    provider.Dispose();
                                }
                            }
							this.m_CurrentPhase = bph;
						}
					}
				}
			}
			return bph;
		}

		/// <summary>
		/// There is no setter; the phase is changed by assigning CurrentPhaseNumber.
		/// </summary>
		public IBankPhase CurrentPhase {
			get {
				return GetCurrentPhase();
			}
		}

		/// <summary>
		/// Each member is a distinct power of two, so several can be combined in the single value
		/// stored as N01FLAG.
		/// </summary>
		[Flags]
		enum BankOperationFlags {
			None = 0,
			CreatedWaitingEndOfParentOperation = 1,
			HideUserInterface = 2,
			ExecutedInExclusiveMode = 4,
			ProcessOperationDocumentsWithoutTerminating = 8,
			ProcessingQueriesExternalSystem = 16,
			AutoRollbackOnError = 32,
			ErrorHandler = 64,
			DeniedUnlink = 128
		}

		/// <summary>
		/// The one field behind BankOperationMask, IntBankOperationMask and every Is* flag
		/// property.
		/// </summary>
		BankOperationFlags m_bankOperationMask;

		/// <summary>
		/// Integer view of the same mask; the setter replaces all bits at once and raises no change
		/// notification.
		/// </summary>
		public int BankOperationMask {
			get {
				CheckLoad();
				return (int)m_bankOperationMask;
			}
			set {
				m_bankOperationMask = (BankOperationFlags)value;
			}
		}

		/// <summary>
		/// A linked collection that is separate from m_OperationDocuments, the list used by
		/// OperationDocuments and CreateOperationDocument.
		/// </summary>
		ROperationDocumentsCollection m_operationDocuments;
		[RLinkCollectionProperty("OperationId", "ID")]
		public ROperationDocumentsCollection OperationDocumentsColl {
			get {
				CheckLoad();
				m_operationDocuments = (ROperationDocumentsCollection)StdGet(m_operationDocuments, "OperationDocumentsColl");
				return m_operationDocuments;
			}
			set {
				m_operationDocuments = value;
				// A non-null collection is loaded as soon as it is assigned.
				if (m_operationDocuments != null)
                    m_operationDocuments.Load();
			}
		}

		/// <summary>
		/// Clears the cached documents, phases, current phase and protocol so the next reads query
		/// again; the parameter cache and OperationDocumentsColl are left as they are. The
		/// notifications tell bound views to re-read.
		/// </summary>
		protected override void OnRefresh() {
			m_OperationDocuments = null;
			m_bankPhases = null;
			m_CurrentPhase = null;
			m_OperationProtocol = null;
			RaisePropertyChanged(() => this.CurrentPhase);
			RaisePropertyChanged(() => this.Protocol);
        }

		public IOperationProtocol Protocol {
			get {
				return GetOperationProtocol();
			}
		}

		/// <summary>
		/// Caches the full, unbounded protocol on first read, using double-checked locking on
		/// SyncObject.
		/// </summary>
		private IOperationProtocol GetOperationProtocol() {
			IOperationProtocol protocol = this.m_OperationProtocol;
			if (protocol == null) {
				lock (this.SyncObject) {
					protocol = this.m_OperationProtocol;
					if (protocol == null) {
						protocol = GetOperationProtocol(null, null);
						m_OperationProtocol = protocol;
					}
				}
			}
			return protocol;
		}

		/// <summary>
		/// Queries the records afresh on every call, without caching, and keeps only rows with
		/// IsSystem = 0. For example, start 10 with no finish appends "and RECORD_NUMBER &gt;=
		/// :startREC" with startREC = 10, returning record 10 onward.
		/// </summary>
		public IOperationProtocol GetOperationProtocol(long? startRecordNumber, long? finishRecordNumber) {
			IOperationProtocol protocol = new OperationProtocol();
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider()) {
                RBaseCommand cmd = new RBaseCommand();
                string sql = "select * from table(OPERATION_RUNNER.GetProtocol(:nOPID)) where IsSystem = 0";
                if (startRecordNumber != null && startRecordNumber.HasValue) {
                    sql = sql + " and RECORD_NUMBER >= :startREC";
                    cmd.Parameters.Add("startREC", startRecordNumber.Value);
                }
                if (finishRecordNumber != null && finishRecordNumber.HasValue) {
                    sql = sql + " and RECORD_NUMBER <= :finishREC";
                    cmd.Parameters.Add("finishREC", finishRecordNumber.Value);
                }
                cmd.SQL = sql;
                cmd.Parameters.Add("nOPID", ID);
                using (IDataReader reader = provider.ExecuteReader(cmd.SQL, cmd.Parameters)) {
                    while (reader.Read()) {
                        OperationProtocolRecord record = new OperationProtocolRecord();
                        record.Load(reader);
                        protocol.Add(record);
                    }
                }
            }
			return protocol;
		}

		/// <summary>
		/// Cache behind OperationDocuments and IsOperationDocumentsLoaded, cleared by OnRefresh.
		/// </summary>
		List<IDraftOperationDocument> m_OperationDocuments;
		private List<IDraftOperationDocument> GetOperationDocuments() {
			List<IDraftOperationDocument> docs = m_OperationDocuments;
			if (docs == null) {
				// The capacity is sized from the stored document count, except for technological
				// operations, which start at 0.
				docs = new List<IDraftOperationDocument>(IsVirtual ? 0 : OpDocumentCount);
                using (IRSaveProvider provider = QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider()) {
                    RLoadOperationDocumentsService cmd = new RLoadOperationDocumentsService(this.ID);
                    using (IRDataReader rdr = cmd.GetDataReader(provider)) {
                        while (rdr.Read()) {
                            ROperationDocument operDoc = new ROperationDocument(this);
                            operDoc.Load(rdr);
                            docs.Add(operDoc);
                        }
                    }
                }
				m_OperationDocuments = docs;
				// Replaces the stored count with the number of rows actually read.
				this.OpDocumentCount = docs.Count;
			}
			return docs;
		}

		private RBankOperationPhasesCollection GetOperationPhases() {
			RBankOperationPhasesCollection phases = this.m_bankPhases;
			if (phases == null) {
				lock (this.SyncObject) {
					phases = this.m_bankPhases;
					if (phases == null) {
						phases = new RBankOperationPhasesCollection();
                        using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider()) {
                            RLoadBankOperationPhasesService cmd = new RLoadBankOperationPhasesService(this.ID);
                            using (IRDataReader rdr = cmd.GetDataReader(provider)) {
                                while (rdr.Read()) {
                                    RBankPhase bankOperPhase = new RBankPhase(this);
                                    bankOperPhase.Load(rdr);
                                    phases.Add(bankOperPhase);
                                }
                            }
                        }
						// The collection is stored before m_CurrentPhase is cleared, so the next
						// CurrentPhase read searches the collection.
						this.m_bankPhases = phases;
						m_CurrentPhase = null;
					}
				}
				// Raised outside the lock whenever this call found the cache empty, even if
				// another thread filled it in the meantime.
				RaisePropertyChanged(() => this.CurrentPhase);
			}
			return phases;
		}

		/// <summary>
		/// Loads every child row on each call and filters by N01PHID here, with 0 meaning all
		/// phases. For rows with phases 1, 2 and 2, asking for phase 2 gives two children and phase
		/// 0 gives three. Each child is loaded from the same row.
		/// </summary>
		public IBankOperationCollection GetChildOperationsForPhase(int phaseNumber) {
			RBankOperationCollection childOperations = new RBankOperationCollection();
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider()) {
                RLoadChildBankOperationsService cmd = new RLoadChildBankOperationsService((long)this.ID);
                using (IRDataReader rdr = cmd.GetDataReader(provider)) {
                    while (rdr.Read()) {
                        int iPhaseNumber = Convert.ToInt32(rdr["N01PHID"]);
                        if (phaseNumber == 0 || iPhaseNumber == phaseNumber) {
                            RBankOperation childOperation = new RBankOperation();
                            childOperation.Load(rdr);
                            childOperations.Add(childOperation);
                        }
                    }
                }
            }
			return childOperations;
		}

		public IBankOperationCollection ChildOperations {
			get {
				// Runs a new query on every read; nothing is cached.
				return GetChildOperationsForPhase(0);
			}
		}

		public System.Collections.ObjectModel.ReadOnlyCollection<IDraftOperationDocument> OperationDocuments {
			get {
                // Wraps the cached list rather than copying it, so documents that
                // CreateOperationDocument adds later show through this wrapper.
                return new System.Collections.ObjectModel.ReadOnlyCollection<IDraftOperationDocument>(GetOperationDocuments());
			}
		}

		public bool IsOperationDocumentsLoaded {
			get {
				// True only after OperationDocuments has been read since construction or the last
				// refresh.
				return m_OperationDocuments != null;
			}
		}

		public IBankOperationParametersCollection Parameters {
			get {
				return GetParameters();
			}
		}

		/// <summary>
		/// Loads parameters once under double-checked locking; Normalize runs before the collection
		/// is stored in the cache.
		/// </summary>
		IBankOperationParametersCollection GetParameters() {
			RBankOperationParametersCollection ops = this.m_operationParameters;
			if (ops == null) {
				lock (this.SyncObject) {
					ops = this.m_operationParameters;
					if (ops == null) {
						ops = new RBankOperationParametersCollection();
                        using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider()) {
                            RLoadBankOperationParametersService cmd = new RLoadBankOperationParametersService(this.ID);
                            using (IRDataReader rdr = cmd.GetDataReader(provider)) {
                                while (rdr.Read()) {
                                    RBankOperationParameter param = new RBankOperationParameter(this);
                                    param.Load(rdr);
                                    ops.Add(param);
                                }
                            }
                        }
						ops.Normalize();
						this.m_operationParameters = ops;
					}
				}
			}
			return ops;
		}

		internal void ResetParameters() {
			this.m_operationParameters = null;
			// The next Parameters read reloads from the database, and listeners are told to
			// re-read.
			this.NotifyPropertyChanged(() => this.Parameters);
		}

        /// <summary>
        /// Drops the phase collection without a notification and without touching m_CurrentPhase.
        /// </summary>
        internal void ResetPhases() {
            this.m_bankPhases = null;
        }

		public IBankOperationPhasesCollection BankPhases {
			get {
				return GetOperationPhases();
			}
		}

		#region Properties

		[RSavedProperty("N01PHID", "p_nPHID")]
		public int ParentPhaseNumber {
			get {
				CheckLoad();
				return m_nParentOperationPhaseID;
			}
			private set {
				m_nParentOperationPhaseID = value;
			}
		}

		[RSavedProperty("N01FLAG", "p_nFLAG", SavedDirection = ParameterDirection.Output, SavedOraType = DbParameterType.Decimal)]
		BankOperationFlags IntBankOperationMask {
			get {
				CheckLoad();
				return m_bankOperationMask;
			}
			set {
				m_bankOperationMask = value;
			}
		}

		[RSavedProperty("N01EMID", "p_nEMID")]
		public long UserID {
			get {
				CheckLoad();
				return m_personID;
			}
			set {
				m_personID = value;
			}
		}

		[RSavedProperty("N01OFID", "p_nOFID")]
		public long WorkPlaceID {
			get {
				CheckLoad();
				return m_workPlaceID;
			}
			set {
				m_workPlaceID = value;
			}
		}

		[RSavedProperty("N01OWID", "p_nOWID")]
		public long OwnerDivisionID {
			get {
				CheckLoad();
				return m_ownerDivisionID;
			}
			set {
				m_ownerDivisionID = value;
			}
		}

		IWorkstation m_workPlace;
		/// <summary>
		/// Fetched through the business object factory on first read and cached. A null result,
		/// including one of the wrong type under the as cast, isn't cached, so the next read tries
		/// again. The cached object stays even if WorkPlaceID is later changed.
		/// </summary>
		public IWorkstation WorkPlace {
			get {
				IWorkstation ws = m_workPlace;
				if (ws == null) {
					ws = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(WorkPlaceID, typeof(IWorkstation)) as IWorkstation;
					m_workPlace = ws;
				}
				return ws;
			}
		}

		IDepartment m_ownerDivision;
		/// <summary>
		/// Same lazy lookup and caching as WorkPlace, keyed on OwnerDivisionID.
		/// </summary>
		public IDepartment OwnerDivision {
			get {
				IDepartment dev = m_ownerDivision;
				if (dev == null) {
					dev = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(OwnerDivisionID, typeof(IDepartment)) as IDepartment;
					m_ownerDivision = dev;
				}
				return dev;
			}
		}

		IUser m_person;
		/// <summary>
		/// Same lazy lookup and caching as WorkPlace, keyed on UserID.
		/// </summary>
		public IUser User {
			get {
				IUser p = m_person;
				if (p == null) {
					p = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(UserID, typeof(IUser)) as IUser;
					m_person = p;
				}
				return p;
			}
		}

		DateTime m_operDate;
		[RSavedProperty("N01ODDT", "p_dtOperDate")]
		public DateTime OperDate {
			get {
				CheckLoad();
				return m_operDate;
			}
			set {
				m_operDate = value;
			}
		}

		DateTime m_calendarDate;
		[RSavedProperty("N01OPDT", "p_dtOPDT", SavedDirection = ParameterDirection.Output, SavedOraType = DbParameterType.Date)]
		public DateTime CreateDate {
			get {
				CheckLoad();
				return m_calendarDate;
			}
			set {
				m_calendarDate = value;
			}
		}

		int m_operationState;
		[RSavedProperty("N01STAT", "p_nSTAT", SavedDirection = ParameterDirection.Output, SavedOraType = DbParameterType.Decimal)]
		public int IntStateOfBankOperation {
			get {
				CheckLoad();
				return m_operationState;
			}
			set {
				m_operationState = value;
			}
		}

		[RSavedProperty("", "p_nAutoStart")]
		public int IsAutoStart {
			get {
				return IsExecutedWithoutOperator ? 1 : 0;
			}
			set {
				// Only 1 sets the bit; 0, 2 and -1 all clear it.
				IsExecutedWithoutOperator = (value == 1) ? true : false;
			}
		}

		public bool IsChildOperation {
			// Any nonzero parent ID counts as a child here, while ParentBankOperation resolves
			// only positive IDs.
			get { return ParentOperationID != 0; }
		}

		public bool IsExcludingOperationDocumentsToOtherOperationDenied {
			// Loads the phases and stops at the first phase that denies; with no phases the result
			// is false.
			get {
				bool result = false;
				IBankOperationPhasesCollection phases = this.BankPhases;
				foreach (IBankPhase phase in phases) {
					result = phase.IsExcludingOperationDocumentsToOtherOperationDenied;
					if (result) break;
				}
				return result;
			}
		}

		long m_nParentOperationID;
		[RSavedProperty("N01PRID", "p_nPRID")]
		public long ParentOperationID {
			get {
				CheckLoad();
				return m_nParentOperationID;
			}
			set {
				m_nParentOperationID = value;
			}
		}

		/// <summary>
		/// Backing field for ParentPhaseNumber.
		/// </summary>
		int m_nParentOperationPhaseID = 0;

		RBankOperation m_ParentOperation;
		/// <summary>
		/// Null when ParentOperationID is not positive; otherwise builds an unloaded instance bound
		/// to that ID and caches it, and the cache is kept if ParentOperationID is later changed.
		/// </summary>
		public IBankOperation ParentBankOperation {
			get {
				IBankOperation parentOperation = null;
				if (ParentOperationID > 0) {
					parentOperation = m_ParentOperation;
					if (parentOperation == null) {
						parentOperation = new RBankOperation(ParentOperationID);
						m_ParentOperation = parentOperation as RBankOperation;
					}
				}
				return parentOperation;
			}
		}

		long m_TypicalOperationID;
		[RSavedProperty("N01OPTP", "p_nOPTP")]
		public long TypicalOperationID {
			get {
				CheckLoad();
				return m_TypicalOperationID;
			}
			set {
				m_TypicalOperationID = value;
			}
		}

		long? m_TypicalOperationDocumentID;
		[RSavedProperty("N01IDTP", "p_nIDTP")]
		public decimal? TypicalOperationDocumentID {
			get {
				CheckLoad();
				return (m_TypicalOperationDocumentID.HasValue ? new decimal?(m_TypicalOperationDocumentID.Value) : null);
			}
			set {
				// A null assignment stores 0, not null, so the getter then returns 0; ID 0 still
				// resolves to the empty typical document, and callers reading .Value get 0.
				m_TypicalOperationDocumentID = value.HasValue ? (long?)value.Value : 0;
			}
		}

		/// <summary>
		/// Класс операции
		/// </summary>
		public QUARATOR.Business.Financial.ITypicalOperationDocument TypicalOperationDocument {
			get {
				// The setter never stores null, so the Empty fallback applies only while the field
				// has never been assigned.
				if (TypicalOperationDocumentID != null)
					return QUARATOR.Business.Financial.RTypicalOperationDocument.GetTypicalOperationDocument(TypicalOperationDocumentID.Value);
				return QUARATOR.Business.Financial.RTypicalOperationDocument.Empty;
			}
		}

		long m_HistoryTypicalOperationID;
		/// <summary>
		/// Тип операции
		/// </summary>
		public QUARATOR.Business.TypeManager.ITypicalOperation TypicalOperation {
			// Not cached: each read looks the type up again, using the versioned overload when a
			// nonzero history ID was loaded from N01HTID, and Empty when TypicalOperationID is not
			// positive.
			get {
				QUARATOR.Business.TypeManager.ITypicalOperation typOper = null;
				if (TypicalOperationID > 0) {
					if (m_HistoryTypicalOperationID != 0) typOper = QUARATOR.Business.TypeManager.RTypicalOperation.GetOperation(TypicalOperationID, m_HistoryTypicalOperationID);
					else typOper = QUARATOR.Business.TypeManager.RTypicalOperation.GetOperation(TypicalOperationID);
				} else
					typOper = QUARATOR.Business.TypeManager.RTypicalOperation.Empty;
				return typOper;
			}
		}

        public bool IsVirtual {
            // Evaluated on every read, so each call goes through TypicalOperation and its
            // GetOperation lookup.
            get { return this.TypicalOperation.IsTechnologicalOperation; }
        }
		/// <summary>
		/// Same field as IntStateOfBankOperation, cast without a range check, so the not-found
		/// value comes back as (BankOperationState)-2.
		/// </summary>
		public BankOperationState State {
			get {
				CheckLoad();
				return (BankOperationState)m_operationState;
			}
            set {
                m_operationState = (int)value;
            }
		}

		/// <summary>
		/// The setter changes only its own bit and writes the field without CheckLoad; for example,
		/// a mask of 4 becomes 5 when set to true and stays 4 when set to false.
		/// </summary>
		public bool IsCreatedWaitingEndOfParentOperation {
			get {
				return (IntBankOperationMask.BitGet(BankOperationFlags.CreatedWaitingEndOfParentOperation));
			}
			set {
				if (value == true) m_bankOperationMask = m_bankOperationMask | BankOperationFlags.CreatedWaitingEndOfParentOperation;
				else m_bankOperationMask = m_bankOperationMask & ~BankOperationFlags.CreatedWaitingEndOfParentOperation;
			}
		}

		public bool IsExecutedWithoutOperator {
			get {
				return IntBankOperationMask.BitGet(BankOperationFlags.HideUserInterface);
			}
			set {
				if (value == true) m_bankOperationMask = m_bankOperationMask | BankOperationFlags.HideUserInterface;
				else m_bankOperationMask = m_bankOperationMask & ~BankOperationFlags.HideUserInterface;
			}
		}

        /// <summary>
        /// Read-only; the ErrorHandler bit can only arrive through loading or the integer mask
        /// setter.
        /// </summary>
        public bool IsErrorHandler {
            get { return IntBankOperationMask.BitGet(BankOperationFlags.ErrorHandler); }
        }

		public bool IsExecutedInExclusiveMode {
			get {
				return IntBankOperationMask.BitGet(BankOperationFlags.ExecutedInExclusiveMode);
			}
			set {
				if (value == true) m_bankOperationMask = m_bankOperationMask | BankOperationFlags.ExecutedInExclusiveMode;
				else m_bankOperationMask = m_bankOperationMask & ~BankOperationFlags.ExecutedInExclusiveMode;
			}
		}

		/// <summary>
		/// Обработка операционных документов в режиме продолжения после возникновения ошибки
		/// </summary>
		[RSavedProperty("", "p_nProcessOperDocsOk")]
		public bool IsProcessOperationDocumentsWithoutTerminating {
			// Read-only; the bit comes from the loaded mask or from BankOperationMask.
			get {
				return IntBankOperationMask.BitGet(BankOperationFlags.ProcessOperationDocumentsWithoutTerminating);
			}
		}

		/// <summary>
		/// Обработка запросов к внешним системам
		/// </summary>
		public bool IsProcessingQueriesExternalSystem {
			get {
				// Tests the bit with an AND-and-compare instead of BitGet; for a single bit it
				// gives the same answer.
				return (IntBankOperationMask & BankOperationFlags.ProcessingQueriesExternalSystem)
					== BankOperationFlags.ProcessingQueriesExternalSystem;
			}
			set {
				// Goes through IntBankOperationMask, so its getter's CheckLoad runs before the bit
				// is changed.
				if (value == true) IntBankOperationMask = IntBankOperationMask | BankOperationFlags.ProcessingQueriesExternalSystem;
				else IntBankOperationMask = IntBankOperationMask & ~BankOperationFlags.ProcessingQueriesExternalSystem;
			}
		}

		#endregion

		/// <summary>
		/// Cache for Protocol, filled by GetOperationProtocol() and cleared by OnRefresh.
		/// </summary>
		private IOperationProtocol m_OperationProtocol;

		public IBankOperationResult Result {
			get {
				// Builds a new result object bound to this ID on every read.
				return new RBankOperationResult(this.ID);
			}
		}

		internal void LoadWithCurrentPhase() {
			using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider()) {
				RBankOperationAndCurrentPhaseLoadService cmd = new RBankOperationAndCurrentPhaseLoadService(System.Convert.ToInt64(this.ID));
				using (IRDataReader rdr = cmd.GetDataReader(provider)) {
					// The operation fields and the phase fields are both read from the same joined
					// row.
					if (rdr.Read()) {
						this.Load(rdr);
						RBankPhase phase = new RBankPhase(this);
						phase.Load(rdr);
						// Assigned after this.Load, because VirtLoad(IDataRecord) clears
						// m_CurrentPhase whenever it runs.
						m_CurrentPhase = phase;
					}
					else {
						// Marks the state as not found before throwing, so a caller holding the
						// instance can see the failure.
						this.State = (BankOperationState)OperationNotFoundByID;
						throw new RBankOperationNotFoundException(this.ID);
					}
				}
			}
		}

		/// <summary>
		/// Запрещает отвязывание дочерней операции.
		/// </summary>
		internal void SetUnlinkDenied(IRSaveProvider provider) {
			// Writes the change straight through the given provider; the in-memory mask is left as
			// it is, so IsDeniedUnlink shows the old value until a reload.
			RChangeOperationFlagsService cmd = new RChangeOperationFlagsService(System.Convert.ToInt64(this.ID), 7, true);
			cmd.Execute(provider);
		}

		/// <summary>
		/// Reads the single row for this ID and hands it to the record overload; no row marks the
		/// state as not found and throws.
		/// </summary>
		protected override void VirtLoad(IRSaveProvider provider) {
			RBankOperationLoadService cmd = new RBankOperationLoadService(this.ID);
			using (IRDataReader rdr = cmd.GetDataReader(provider)) {
				if (rdr.Read()) {
					this.VirtLoad((IDataRecord)rdr);
				} else {
					this.State = (BankOperationState)OperationNotFoundByID;
					throw new RBankOperationNotFoundException(this.ID);
				}
			}
		}

		protected override void VirtLoad(IDataRecord reader) {
			// Assigns every saved field from one row through the property setters, so setter side
			// effects such as phase resetting apply during loading too.
			SetID(System.Convert.ToInt64(reader["N01OPID"]));
			TypicalOperationID = System.Convert.ToInt64(reader["N01OPTP"]);
			CreateDate = System.Convert.ToDateTime(reader["N01OPDT"]);
			OperDate = System.Convert.ToDateTime(reader["N01ODDT"]);
			UserID = System.Convert.ToInt64(reader["N01EMID"]);
			WorkPlaceID = System.Convert.ToInt64(reader["N01OFID"]);
			OwnerDivisionID = System.Convert.ToInt64(reader["N01OWID"]);
			IntStateOfBankOperation = System.Convert.ToInt32(reader["N01STAT"]);
			object docID = reader["N01IDTP"];
			// DBNull becomes null and passes through the setter, which stores 0 for it.
			TypicalOperationDocumentID = (docID != DBNull.Value) ? new decimal?(System.Convert.ToInt64(docID)) : null;
			object hTypID = reader["N01HTID"];
			// A missing history ID becomes 0, which makes TypicalOperation use its unversioned
			// lookup.
			m_HistoryTypicalOperationID = (hTypID != DBNull.Value) ? System.Convert.ToInt64(hTypID) : 0;
			ParentOperationID = System.Convert.ToInt64(reader["N01PRID"]);
			ParentPhaseNumber = System.Convert.ToInt32(reader["N01PHID"]);
			object cPhID = reader["N01CPHI"];
			// A null phase column becomes 0; because this goes through the setter, a number lower
			// than the one held before also drops the cached phase collection.
			CurrentPhaseNumber = (cPhID != DBNull.Value) ? System.Convert.ToInt32(cPhID) : 0;
			OpDocumentCount = System.Convert.ToInt32(reader["N01GRFL"]);
			IntBankOperationMask = (BankOperationFlags)System.Convert.ToInt32(reader["N01FLAG"]);
			object sedID = reader["N01SEID"];
			SingleOperationDocumentID = (sedID != DBNull.Value) ? new decimal?(System.Convert.ToInt64(sedID)) : null;
			// Cleared last, because the setter clears it only when the number changes, and a
			// reload with the same number must not keep a stale phase.
			m_CurrentPhase = null;
		}

		protected override string VirtGetName() {
			// Uses the typical operation's name, which comes from the Empty type when
			// TypicalOperationID is not positive.
			return TypicalOperation.Name;
		}

		/// <summary>
		/// Находит в дереве дочерних операций операцию (в том числе и дочернюю от дочерней)
		/// </summary>
		/// <param name="typicalOperation">Типовой тип дочерней операции</param>
		/// <returns></returns>
		public IBankOperation FindChildOperation(QUARATOR.Business.TypeManager.ITypicalOperation typicalOperation) {
			// typicalOperation must not be null, since its ID is read directly. The service does
			// the tree search; a null or 0 answer returns null, and any other ID returns an
			// unloaded instance from GetOperation.
			IBankOperation result = null;

			RFindChildOperationService cmd = new RFindChildOperationService(this.ID, typicalOperation.ID);
			cmd.Execute();
			if (cmd.ChildOperationID != null) {
				if (cmd.ChildOperationID != 0) {
					result = GetOperation((long)cmd.ChildOperationID);
				}
			}

			return result;
		}
	}
}
