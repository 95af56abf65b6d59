/*
 * Runs a bank operation phase by phase as a tree of activities. The constructors prepare either an
 * existing operation (Initialize) or a typical operation that still has to be created
 * (InitializeTypical). OnStarting creates or resumes the operation inside save-provider
 * transactions, and OnStarted starts the first phase activity as a child. Each time a phase child
 * terminates, OnTerminatingChildActivity completes that phase through ROperationEngine and starts
 * the next one, in the execute or rollback direction. Execute, Rollback, RollbackTo and
 * ExecuteBySingleOperationDocument set the direction and rollback options before calling Start.
 * The script state, the engine, the reused phase parameter list and the internal error collection
 * carry state between these steps, and OnTerminating shows collected errors in an error list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Diagnostics;

using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Controls.TextForm;

using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core.OperationEngine.Internal.Service;
using QUARATOR.Core.GuptaInterop;

using QUARATOR.Business.TypeManager;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankTopology;
using QUARATOR.BankOperation;
using QUARATOR.Unity.Core;

namespace QUARATOR.Activity.OperationEngine {
	/// <summary>
	/// Оболочка движка операций
	/// </summary>
	public class ROperationEngineActivity : RBaseActivity, IOperationEngineActivity {
		/// <summary>
		/// Error code, compared without regard to case, that a finished execute phase can report to
		/// switch this activity into rollback down to the phase number held in the error's
		/// Parameters.
		/// </summary>
		private const string ERR_ROLLBACK_TO_PHASE = "ROLLBACK_TO_PHASE";
		/// <summary>
		/// Context shared with the engine and every phase activity. Only Initialize creates it, so
		/// after InitializeTypical alone it stays null until OnStarting creates the operation and
		/// reruns Initialize.
		/// </summary>
		private QUARATOR.Core.OperationEngine.ScriptState m_ScriptState;
		/// <summary>
		/// Direction of the phase loop: true rolls phases back, false executes them. Later changes
		/// go through IsRollback so that the script state receives the same value.
		/// </summary>
		private bool m_bRollback;
		/// <summary>
		/// Set when OnStarted has added a first phase activity. OnTerminating releases an
		/// in-progress phase or passes the operation result only when this is true.
		/// </summary>
		private bool m_bSuccessfullStarted;
		private IUser m_User;
		private IWorkstation m_Workstation;
		private IDepartment m_Department;
		/// <summary>
		/// Execute-phase activity created last. Its properties are read back into the output
		/// parameters after it ends, and then it is cleared. Rollback phases never set it.
		/// </summary>
		private IActivity m_PhaseActivity;
		/// <summary>
		/// A single list instance reused for every phase. Initialize hands it to the script state,
		/// and each Get...PhaseActivity call clears and refills it before the phase starts.
		/// </summary>
		private ActivityParameters m_PhaseActivityParameters;
		private ROperationEngine m_OperationEngine;
		/// <summary>
		/// True while another phase is about to start. It keeps the activity alive when a child
		/// ends and stops that child's result from becoming this activity's result.
		/// </summary>
		private bool m_bStartNextPhase;
		private RollbackOptions m_RollbackOptions;
		private ITypicalOperation m_TypicalOperation;
		private IBankOperation m_ParentOperation;
		private DateTime m_OperDate;
		/// <summary>
		/// Draft documents and parameters for creating an operation from a typical operation.
		/// Initialize sets them to null because an existing operation needs neither.
		/// </summary>
		private List<IDraftOperationDocument> m_OperDocuments;
		private RNamedNullableValueList m_OperationParameters;
		/// <summary>
		/// Collects failures from starting, from phase completion and from phase release.
		/// Initialize also assigns it as the script state's error collection, and OnTerminating
		/// shows it when it is not empty.
		/// </summary>
		private RErrorCollection m_InternalErrorCollection;

		/// <summary>
		/// Every other constructor chains here, so the error collection exists before Initialize
		/// links it to the script state.
		/// </summary>
		public ROperationEngineActivity() {
			m_InternalErrorCollection = new RErrorCollection();
			m_bSuccessfullStarted = false;
		}

		/// <summary>
		/// Runs an existing operation for an explicit user, workstation and department, with the
		/// rollback direction chosen by the caller.
		/// </summary>
		public ROperationEngineActivity(IBankOperation bankOperation, bool rollback, IUser user, IWorkstation workstation, IDepartment department)
			: this() {
			this.Initialize(bankOperation, rollback, user, workstation, department);
		}

		public ROperationEngineActivity(IBankOperation bankOperation, IUser user, IWorkstation workstation, IDepartment department) 
			: this() {
			this.Initialize(bankOperation, false, user, workstation, department);
		}

		public ROperationEngineActivity(IBankOperation bankOperation)
			: this() {
			this.Initialize(bankOperation, false, REnvironment.Current.User, REnvironment.Current.Workstation, REnvironment.Current.Department);
		}

		public ROperationEngineActivity(IBankOperation bankOperation, Boolean rollback)
			: this() {
			this.Initialize(bankOperation, rollback, REnvironment.Current.User, REnvironment.Current.Workstation, REnvironment.Current.Department);
		}

		/// <summary>
		/// The decimal id is cast to Int64, which drops any fraction and throws on overflow. The
		/// loaded operation is then run forward for the current environment's user, workstation and
		/// department.
		/// </summary>
		public ROperationEngineActivity(Decimal opid)
			: this() {
			IBankOperation opr = RBankOperation.GetOperation((Int64)opid);
			this.Initialize(opr, false, REnvironment.Current.User, REnvironment.Current.Workstation, REnvironment.Current.Department);
		}

		/// <summary>
		/// Each id is resolved through the business object factory before Initialize runs: emid
		/// gives the user, ofid the workstation and owid the department.
		/// </summary>
		public ROperationEngineActivity(Decimal opid, Decimal emid, Decimal ofid, Decimal owid, Boolean rollback)
			: this() {
			IWorkstation of = (IWorkstation)QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(ofid, typeof(IWorkstation));
			IUser em = (IUser)QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(emid, typeof(IUser));
			IDepartment ow = (IDepartment)QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(owid, typeof(IDepartment));
			IBankOperation opr = RBankOperation.GetOperation((Int64)opid);
			this.Initialize(opr, rollback, em, of, ow);
		}

		/// <summary>
		/// Prepares an operation that does not exist yet. Only InitializeTypical runs here, so the
		/// engine has no bank operation, and OnStarting creates one under parentOperation.
		/// </summary>
		public ROperationEngineActivity(ITypicalOperation typicalOperation, IBankOperation parentOperation, IUser user, IWorkstation workstation, IDepartment department, DateTime operDate, List<IDraftOperationDocument> operDocuments, RNamedNullableValueList parameters)
			: this() {
			this.InitializeTypical(typicalOperation, parentOperation, user, workstation, department, operDate, operDocuments, parameters);
		}

		/// <summary>
		/// The typical operation is loaded by optp, and the operation is prepared with no parent
		/// and no draft documents.
		/// </summary>
		public ROperationEngineActivity(Decimal optp, Decimal emid, Decimal ofid, Decimal owid, DateTime operDate, RNamedNullableValueList parameters)
			: this() {
			IWorkstation of = (IWorkstation)QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(ofid, typeof(IWorkstation));
			IUser em = (IUser)QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(emid, typeof(IUser));
			IDepartment ow = (IDepartment)QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(owid, typeof(IDepartment));
			ITypicalOperation typicalOperation = RTypicalOperation.GetOperation((Int64)optp);
			this.InitializeTypical(typicalOperation, null, em, of, ow, operDate, null, parameters);
		}

		/// <summary>
		/// Rebuilds the phase parameter list, the script state and the engine around the given
		/// operation, and clears the inputs used only for creation. OnStarting calls it again after
		/// creating or resuming, which replaces the script state and engine created earlier.
		/// </summary>
		internal void Initialize(IBankOperation bankOperation, bool rollback, IUser user, IWorkstation workstation, IDepartment department) {
			if (bankOperation == null)
				throw new ArgumentNullException("bankOperation");
			m_PhaseActivityParameters = new ActivityParameters();
			m_ScriptState = new QUARATOR.Core.OperationEngine.ScriptState(bankOperation as QUARATOR.BankOperation.RBankOperation, false, user, workstation, department, m_PhaseActivityParameters, false, null);
			m_ScriptState.ErrorCollection = m_InternalErrorCollection;
			m_OperationEngine = new ROperationEngine(m_ScriptState, bankOperation as QUARATOR.BankOperation.RBankOperation, user, workstation, department);
			m_bRollback = rollback;
			m_User = user;
			m_Workstation = workstation;
			m_Department = department;
			m_OperationParameters = null;
			m_OperDocuments = null;
			m_ParentOperation = null;
			m_TypicalOperation = bankOperation.TypicalOperation;
		}

		/// <summary>
		/// Keeps the inputs needed to create the operation later and builds an engine with no
		/// operation. Parameters that are not an RNamedNullableValueList, or are null, become an
		/// empty list. Direction is forced to execute, and the script state is left as it is.
		/// </summary>
		private void InitializeTypical(ITypicalOperation typicalOperation, IBankOperation parentOperation, IUser user, IWorkstation workstation, IDepartment department, DateTime operDate, List<IDraftOperationDocument> operDocuments, INamedNullableValueList parameters) {
			m_OperationParameters = parameters as RNamedNullableValueList;
			if (m_OperationParameters == null)
				m_OperationParameters = new RNamedNullableValueList();
			m_OperDate = operDate;
			m_OperDocuments = operDocuments;
			m_ParentOperation = parentOperation;
			m_TypicalOperation = typicalOperation;
			m_bRollback = false;
			m_User = user;
			m_Workstation = workstation;
			m_Department = department;
			m_OperationEngine = new ROperationEngine(user, workstation, department);
			m_PhaseActivityParameters = new ActivityParameters();
		}

		/// <summary>
		/// Контекст запущенного движка
		/// </summary>
		public IScriptState ScriptState { get { return m_ScriptState; } }

		/// <summary>
		/// Операция выполняется по откату
		/// </summary>
		public Boolean IsRollback {
			get {
				return m_bRollback;
			}
			private set {
				m_bRollback = value;
				// The flag is also set on the script state once Initialize has created it.
				if (m_ScriptState != null)
					m_ScriptState.Rollback = value;
			}
		}

		/// <summary>
		/// Выполняется откат до заданного этапа (номер этапа)
		/// </summary>
		private int RollbackToPHID { get; set; }

		/// <summary>
		/// Набор флагов для опций отката
		/// </summary>
		public RollbackOptions RollbackOptions {
			get {
				return m_RollbackOptions;
			}
			private set {
				m_RollbackOptions = value;
			}
		}

		/// <summary>
		/// Пользователь, от лица которого запущен движок
		/// </summary>
		public IUser User { get { return m_User; } }

		/// <summary>
		/// Рабочее место, на котором запущен движок
		/// </summary>
		public IWorkstation Workstation { get { return m_Workstation; } }

		/// <summary>
		/// Подразделение, на котором запущен движок
		/// </summary>
		public IDepartment Department { get { return m_Department; } }

		/// <summary>
		/// Может ли невыполненная операция быть остановлена при запросе о завершении сессии
		/// </summary>
		public Boolean CanTerminateByQueryEndSession {
			// True when no typical operation is known or when the typical operation is flagged as
			// technological.
			get {
				return m_TypicalOperation == null || m_TypicalOperation.IsTechnologicalOperation;
			}
		}

		/// <summary>
		/// Действия перед началом работы
		/// </summary>
		/// <param name="parameters"></param>
		protected override void OnStarting(IActivityParameters parameters) {
			this.RegisterOperationEventSubscriber();
			try {
				// A top-level engine is attached as a child of the shell visual activity when one
				// exists.
				if (this.Parent == null) {
					IActivity shellVisual = RActivityFactory.Current.AllActivities.GetActivity<IShellVisualActivity>();
					if (shellVisual != null)
						shellVisual.AddChildActivity(this);
				}
				// The pooled provider is disposed when this block ends. Creation and resume each
				// run in their own transaction on it, under a lock.
				using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider()) {
					bool needResume = false;
					// No operation yet means a typical-operation start. The operation is created
					// and committed first, and on failure the transaction is rolled back and the
					// exception reaches the outer catch.
					if (m_OperationEngine.BankOperation == null) {
						needResume = true;
						lock (provider)
						{
							provider.BeginTransaction(null);
							try
							{
								m_OperationEngine.CreateBankOperation(provider, this.m_ParentOperation, this.m_OperDate, this.m_TypicalOperation, this.m_OperDocuments, this.m_OperationParameters, StartBankOperationOptions.Default);
								provider.Commit();
							}
							catch (Exception exc)
							{
								provider.Rollback();
								throw;
							}
						}
					}
					else if (m_OperationEngine.BankOperation.State == BankOperationState.Paused) {
						// A paused operation is also resumed. Operations in any other state skip
						// the resume and go straight to phase selection in OnStarted.
						needResume = true;
					}
					if (needResume) {
						lock (provider)
						{
							provider.BeginTransaction(null);
							try
							{
								// Initialize is rerun with the new or paused operation so the
								// script state and engine are built around it; the rollback flag
								// is kept.
								bool rollback = m_bRollback;
								Initialize(m_OperationEngine.BankOperation, rollback, m_User, m_Workstation, m_Department);
								// Reassigned through the property because the setter copies the
								// flag to the new script state, while Initialize only sets the
								// field.
								IsRollback = rollback;
								// Resume runs in a second transaction. A failure is logged to the
								// protocol, rolled back and rethrown to the outer catch.
								m_OperationEngine.ResumeBankOperation(provider);
								provider.Commit();
							}
							catch (Exception exc)
							{
								provider.Rollback();
								REnvironment.Current.Protocol.PutExceptionMessage(exc);
								throw;
							}
						}
					}
				}
			} catch (Exception exc) {
				// Any start failure is recorded and the activity is terminated. base.OnStarting
				// still runs afterwards.
				m_InternalErrorCollection.AddRange(new RErrorCollection(exc));
				Terminate();
			}
			base.OnStarting(parameters);
		}

		/// <summary>
		/// Выполняется после наступления события визуализации последнего элемента 
		/// </summary>
		protected override void OnStarted() {
			// The direction decides which phase activity is prepared first. A null result (for
			// example after a rollback deletes an operation that never started) or an exception
			// ends the activity instead.
			bool needTerminate = false;
			IActivity phaseActivity = null;
			try {
				using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider()) {
					if (IsRollback)
						phaseActivity = GetRollbackPhaseActivity(provider);
					else
						phaseActivity = GetExecutePhaseActivity(provider);
				}
				if (phaseActivity == null) {
					needTerminate = true;
				} else {
					m_bSuccessfullStarted = true;
					AddChildActivity(phaseActivity);
					// The shared parameter list that GetExecutePhaseActivity or
					// GetRollbackPhaseActivity just filled is passed to the phase.
					phaseActivity.Start(this.m_PhaseActivityParameters);
				}
			} catch (Exception exc) {
				m_InternalErrorCollection.AddRange(new RErrorCollection(exc));
				needTerminate = true;
			}
			if (needTerminate) 
				Terminate();
			base.OnStarted();
		}

		/// <summary>
		/// Действия перед заключительным этапом
		/// </summary>
		protected override void OnTerminating() {
			// ScriptState is null when no operation was ever attached, for example when creation
			// failed in OnStarting. In that case only the base handling runs.
			if (this.ScriptState != null) {
				try {
					if (m_bSuccessfullStarted) {
						// Virtual operations and those awaiting an external commit are not
						// released; instead the operation result is passed as this activity's
						// result, unless the activity already holds another outcome than the
						// Ok it starts with (a cancel or an error).
						if (m_OperationEngine.BankOperation.IsVirtual || m_OperationEngine.BankOperation.State == BankOperationState.ExternalNeedCommit) { 
							// если задан результирующий тип, нужно его установить
							IActivityResult ar = this.GetResult();
							if (ar.Status == ActivityResultStatus.Ok && m_OperationEngine.BankOperation.TypicalOperation.ResultParameter != null)
								this.SetResult(new RActivityResult(ActivityResultStatus.Ok, m_OperationEngine.BankOperation.Result));
						} else if (m_OperationEngine.BankOperation.State == BankOperationState.WorkInProgress) {
							// Looks for the phase to release in three places: the engine's working
							// phase, then the operation's current phase, then the current phase
							// after a refresh.
							RBankPhase currentPhase = m_OperationEngine.WorkingPhase;
							if (currentPhase == null)
								currentPhase = m_OperationEngine.BankOperation.CurrentPhase as RBankPhase;
							if (currentPhase == null) {
								m_OperationEngine.BankOperation.Refresh();
								currentPhase = m_OperationEngine.BankOperation.CurrentPhase as RBankPhase;
							}
							// Only a phase still marked in progress or rollback in progress is
							// released. The release service receives the previous department,
							// user, workstation and phase state recorded by the engine.
							if (currentPhase.State == BankPhaseState.WorkInProgress || currentPhase.State == BankPhaseState.RollbackInProgress) {
								using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider()) {
									lock (provider)
									{
										provider.BeginTransaction(null);
										try
										{
											new RPhaseReleaseService
											{
												OperationID = m_OperationEngine.BankOperation.ID,
												PhaseNumber = (Int32)m_OperationEngine.BankOperation.CurrentPhaseNumber,
												PreviousDepartmentID = m_OperationEngine.PreviousDepartmentID,
												PreviousIUserID = m_OperationEngine.PreviousUserID,
												PreviousWorkstationID = m_OperationEngine.PreviousWorkstationID,
												PreviousPhaseState = m_OperationEngine.PreviousPhaseState
											}.Execute(provider);
											provider.Commit();
										}
										catch (Exception exc)
										{
											// A failed release is recorded rather than thrown, so
											// it appears in the error list shown below.
											provider.Rollback();
											m_InternalErrorCollection.AddRange(new RErrorCollection(exc));
										}
									}
								}
							}
						}
					}
					// The error list is shown whenever errors were collected, even if no phase
					// started. The flag passed depends on whether the operation is virtual.
					if (m_InternalErrorCollection.Count > 0)
						this.StartErrorListActivity(this.m_InternalErrorCollection, !this.m_OperationEngine.BankOperation.IsVirtual);
				} catch (RBankOperationNotFoundException) {
					// After Execute form closing!
				} catch (Exception exc) {
					// Any other failure is logged and rethrown, so base.OnTerminating does not run
					// in that case.
					REnvironment.Current.Protocol.PutExceptionMessage(exc);
					throw;
				}
			}
			base.OnTerminating();
		}

		/// <summary>
		/// Возможно ли окончание движка при получении сообщения об окончании работы дочернего подэлемента
		/// </summary>
		/// <param name="activity"></param>
		/// <returns></returns>
		protected override bool CanTerminateOnTerminateChildActivity(IActivity activity) {
			// Returns false while a next phase is pending, so the end of one phase does not end
			// the whole engine.
			return m_bStartNextPhase ? false : true;
		}

		/// <summary>
		/// Запуск движка
		/// </summary>
		/// <param name="typicalOperation">Новая операция для запуска</param>
		/// <param name="parameters">Окружение последнего обработанного движком элемента</param>
		public void Start(ITypicalOperation typicalOperation, INamedNullableValueList parameters) {
			// Re-prepares this instance for a new typical operation with the current environment
			// and its operation date. Start(null) then leads to OnStarting, which creates the
			// operation.
			IUser user = REnvironment.Current.User;
			IWorkstation ws = REnvironment.Current.Workstation;
			IDepartment dep = REnvironment.Current.Department;
			this.InitializeTypical(typicalOperation, null, user, ws, dep, REnvironment.Current.OperDate, null, parameters as RNamedNullableValueList);
			this.Start(null);
		}

		/// <summary>
		/// Процедура запуска обработчика ошибок
		/// </summary>
		private void StartErrorHandler() {
			// Runs only when the typical operation names an error-handler typical operation with a
			// nonzero ID.
			ITypicalOperation errTPOD = this.m_TypicalOperation.ErrorHandlerTypicalOperation;
			if (errTPOD != null && errTPOD.ID != 0) {
				string errors = this.ScriptState.ErrorCollection.Errors ?? string.Empty;
				string errparams = this.ScriptState.ErrorCollection.ErrorParams;
				// When the collected errors contain one of these codes, the script has a nonzero
				// SEID and there are operation documents, the first document's errors and
				// parameters replace the collected ones. This happens only if that document's
				// error text is not blank.
				if ((errors.Contains("SM013") || errors.Contains("NOT_ALL_ELEMENTS_ROLLBACKED") || errors.Contains("ELEMENTS_HAVE_ERRORS")) &&
						this.ScriptState.SEID != null && this.ScriptState.SEID != 0 && this.ScriptState.OperationDocuments.Count > 0) {
					IOperationDocument opd = this.ScriptState.OperationDocuments[0];
					IErrorCollection errs = opd.Errors;
					if (errs != null && !string.IsNullOrWhiteSpace(errs.Errors)) {
						errors = errs.Errors;
						errparams = errs.ErrorParams;
					}
				}
				// The handler starts as a virtual error operation. It receives the failed
				// operation id as OPID and the error text and parameters as ERROR and ERROR_PARAM.
				IOperationEngineHelper helper = ServiceLocator.Instance.Resolve<IOperationEngineHelper>();
				RNamedNullableValueList listValue = new RNamedNullableValueList();
				listValue.Add(new RNamedNullableValue("OPID", new NumberWrapper(this.ScriptState.OPID)));
				listValue.Add(new RNamedNullableValue("ERROR", new StringWrapper(errors)));
				listValue.Add(new RNamedNullableValue("ERROR_PARAM", new StringWrapper(errparams)));
				helper.StartBankOperation(this.ScriptState.ODDT, errTPOD, null, listValue, null, StartBankOperationOptions.IsVirtual | StartBankOperationOptions.IsError);
			}
		}

		private void StartErrorListActivity(RErrorCollection errColl, Boolean showRollbackButton) {
			// Полная отмена или разрыв не вносятся в список ошибок
			RErrorCollection userErrColl = new RErrorCollection();
			// User break and user cancel are filtered out. A collection that holds only
			// USER_CANCEL therefore opens no window.
			foreach (RError err in errColl) {
				if (err.Code != RError.USER_BREAK.Code && err.Code != RError.USER_CANCEL.Code)
					userErrColl.Add(err);
			}
			if (userErrColl.Count > 0) {
				RErrorListActivity errListAc = RActivityFactory.Current.CreateActivity<RErrorListActivity>();
				errListAc.Errors = userErrColl;
				errListAc.RollbackButtonText = String.Empty;
				// Header lines name the operation and its phase, using the working phase first and
				// the current phase second. The title changes only for rollback.
				if (ScriptState != null) {
					if (IsRollback)
						errListAc.Title = "Ошибки отката операции";
					errListAc.FirstRowText = String.Format("Операция: {0}, {1}", m_OperationEngine.BankOperation.ID, m_OperationEngine.BankOperation.TypicalOperation.Name);
					IBankPhase bp = m_OperationEngine.ScriptState.WorkingPhase;
					if (bp == null)
						bp = m_OperationEngine.ScriptState.BankOperation.CurrentPhase;
					if (bp != null)
						errListAc.SecondRowText = String.Format("Этап: {0}, {1}", bp.OrderNumber, bp.TypicalPhase.Name);
					else
						errListAc.SecondRowText = String.Empty;
				}
				errListAc.Start(null);
			}
		}

		/// <summary>
		/// Этап дочернего элемента завершен
		/// </summary>
		/// <param name="cont">Дочерний подэлемент, окончание которого требуется обработать</param>
		protected override void OnTerminatingChildActivity(IActivity cont) {
			bool needErrorActivity = false;
			// Two kinds of child end here. An RGuptaOperationEngineActivity ran the operation
			// itself, so no next phase follows and only the operation is refreshed. Any other
			// child is a phase whose completion is processed below.
			RGuptaOperationEngineActivity gupta = cont as RGuptaOperationEngineActivity;
			// Single-document mode covers only one phase. It is switched off as soon as any child
			// ends, so later phases are created normally.
			this.IsExecuteBySingleOperationDocumentMode = false;
			if (gupta != null) {
				m_bStartNextPhase = false;
				if (!m_OperationEngine.BankOperation.IsVirtual)
					m_OperationEngine.BankOperation.Refresh();
			} else {
				IActivity phaseActivity = null;
				IErrorCollection errCol = ScriptState.ErrorCollection.GetOnlyErrorsCollection;
				try {
					using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider()) {
						// Закрываем вкладки и страницы скрипта, для того чтобы скрипт завершил выполнение, 
						// например, для того чтобы автоматически закрылось окно с сообщением SM001.
						m_ScriptState.Close();
						if (IsRollback) {
							// In rollback the engine decides whether another phase follows. With a
							// RollbackTo target, the loop also stops once the working phase number
							// is at or below it. For example, with a target of 3, working phase 4
							// continues and working phase 3 stops.
							m_bStartNextPhase = m_OperationEngine.CompleteRollbackingPhase(provider, errCol, RollbackOptions);
							if (m_bStartNextPhase && RollbackToPHID > 0) {
								IBankPhase bp = m_OperationEngine.WorkingPhase;
								if (bp.OrderNumber <= RollbackToPHID)
									m_bStartNextPhase = false;
							}
						} else {
							#region if (m_PhaseActivity != null && errcol.Count == 0)
							// Output parameters are copied back only after an error-free phase.
							// Each one is looked up as a property on the phase activity by name,
							// ignoring case, so "SUM" matches "Sum". If that fails, the lookup
							// uses ActivityParameterAttribute.AlternativeName. The value is
							// written into the parameter's wrapper before CompleteExecutingPhase
							// reads the list.
							if (m_PhaseActivity != null && errCol.Count == 0) {
								Type phaseType = m_PhaseActivity.GetType();
								foreach (RExecutingPhaseParam par in m_OperationEngine.ParametersList) {
									if (par.IsOutput) {
										// необходимо найти свойство в фазе и установить в него значение
										System.Reflection.PropertyInfo pi = phaseType.GetProperty(par.Name, System.Reflection.BindingFlags.Public |
											System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.FlattenHierarchy | System.Reflection.BindingFlags.IgnoreCase);
										// если не нашли, ищем по атрибуту
										if (pi == null) {
											System.Reflection.PropertyInfo[] pis = phaseType.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.FlattenHierarchy);
											for (int k = 0; k < pis.Length; k++) {
												foreach (object attr in pis[k].GetCustomAttributes(typeof(ActivityParameterAttribute), true)) {
													ActivityParameterAttribute atr = attr as ActivityParameterAttribute;
													if (String.Compare(atr.AlternativeName, par.Name, true) == 0) {
														pi = pis[k];
														break;
													}
												}
												if (pi != null)
													break;
											}
										}
										if (pi != null) { // установка значения
											Object val = pi.GetValue(m_PhaseActivity, null);
											IDataWrapper dw = par.Value;
											dw.Assign(val);
										}
									}
								}
							}
							#endregion

							// Cleared before completion so the next execute phase starts without a
							// stale reference.
							m_PhaseActivity = null;
							m_bStartNextPhase = m_OperationEngine.CompleteExecutingPhase(provider, errCol);
							// A rollback request is searched for only when real errors exist, not
							// when the collection holds warnings only.
							if (errCol != null && errCol.Count > 0 && !errCol.ContainsOnlyWarnings) {
								// ошибка с запросом отката до заданного этапа
								int rollbackToPhase = 0;
								foreach (IError err in errCol) {
									if (String.Compare(err.Code, ERR_ROLLBACK_TO_PHASE, true) == 0) {
										// A non-numeric Parameters value throws here, and the
										// catch below turns it into a recorded error that stops
										// the engine.
										rollbackToPhase = Int32.Parse(err.Parameters);
										m_bStartNextPhase = true;
										// Switches the engine into rollback mode with a target
										// phase. For example, Parameters "2" rolls back phases
										// until the working phase number is 2 or lower.
										IsRollback = true;
										RollbackToPHID = rollbackToPhase;
										RollbackOptions |= RollbackOptions.CreateRollbackOperation | RollbackOptions.InModeRollbackTo;
										break;
									}
								}
								// Only a positive target drops the errors, so the rollback
								// proceeds without the error handler. A target of 0 still switches
								// to rollback but keeps the errors.
								if (rollbackToPhase > 0)
									errCol = null;
							}
							if (errCol != null && errCol.Count > 0 && !errCol.ContainsOnlyWarnings) {
								needErrorActivity = true;
							}
						}
						// определяем новую активность
						if (m_bStartNextPhase) {
							if (IsRollback) {
								phaseActivity = GetRollbackPhaseActivity(provider);
								if (phaseActivity == null)
									m_bStartNextPhase = false;
							}
							else
								phaseActivity = GetExecutePhaseActivity(provider);
							if (phaseActivity != null) {
								AddChildActivity(phaseActivity);
								phaseActivity.Start(this.m_PhaseActivityParameters);
							}
						}
					}
				} catch (Exception exc) {
					// A failure while completing or starting a phase stops the loop. The error
					// handler starts only when executing, not when rolling back.
					m_InternalErrorCollection.AddRange(new RErrorCollection(exc));
					m_bStartNextPhase = false;
					if (!IsRollback)
						needErrorActivity = true;
				}
			}
			// The child's result becomes this activity's result only when no further phase
			// follows.
			if(!m_bStartNextPhase)
				this.SetResult(cont.Result);
			if (needErrorActivity)
				this.StartErrorHandler();
			base.OnTerminatingChildActivity(cont);
		}

		/// <summary>
		/// Начало процедуры выполнения нужного этапа. По сути это процедура подготовки элементов, необходимых для работы
		/// исполняемой процедуры этапа. После подготовки она запускает исполняемую процедуру этапа и после окончания вызывает
		/// процедуру CompleteExecutingPhase, в которой происходят действия после выполнения этапа (например, поиск ошибок,
		/// а если все в порядке, определение необходимости перехода к следующему этапу).
		/// </summary>
		/// <param name="provider">Провайдер сохранения</param>
		/// <returns></returns>
		private IActivity GetExecutePhaseActivity(IRSaveProvider provider) {
			// The steps must run in this order: mark the execute phase, build its parameters, let
			// the engine start it, then create the activity and fill the shared parameter list
			// from the engine's parameters.
			IActivity ret = null;
			// Cleared first so that values from the previous phase do not reach this one.
			// CreateActivity may add SQLPhaseScript to it afterwards.
			m_PhaseActivityParameters.Clear();
			ITypicalOperation typicalOperation = m_OperationEngine.BankOperation.TypicalOperation;
			bool forceP = false; // возможно Гупта уже ушла работать с операцией и оставила её в необходимом состоянии.
			// Because forceP is false here, the branch depends only on
			// GuptaInteropHelper.WorkInGupta.
			if (!GuptaInteropHelper.WorkInGupta || forceP) {
				IBankOperation prevop = m_OperationEngine.BankOperation;
				// ! Здесь в фазу уже передаются параметры наследования - .ParametersList 
				// т.к. в форму init передается emptyPhase со своими пустыми параметрами.
				// Если убрать windows добавление этих параметров, исчезнут чекбоксы наследования внутри emptyPhase.
				m_OperationEngine.SetExecutePhase();
				m_OperationEngine.ParametersList = m_OperationEngine.FormInitPhaseParameters(provider, false);
				m_OperationEngine.ExecutePhase(provider, this.User, this.Workstation, this.Department);
				RBankPhase bph = m_OperationEngine.WorkingPhase;
				ITypicalPhase typicalPhase = bph.TypicalPhaseInOperation.TypicalPhase;
				try {
					ret = this.CreateActivity(bph.TypicalPhaseInOperation);
					this.m_PhaseActivity = ret;
					// A PL/SQL phase receives the whole parameter list as one object named
					// PhaseParameters. Every other phase receives one entry per parameter, by
					// name.
					if (ret is RPLSQLPhaseActivity) {
						RNamedNullableValue nnv = new RNamedNullableValue("PhaseParameters", (IDataWrapper)new ObjectWrapper(m_OperationEngine.ParametersList));
						this.m_PhaseActivityParameters.Add(nnv);
					}
					else
					{
						foreach (RExecutingPhaseParam par in m_OperationEngine.ParametersList)
						{
							RNamedNullableValue nnv = new RNamedNullableValue(par.Name, par.Value);
							this.m_PhaseActivityParameters.Add(nnv);
						}
					}
					INonInterfacePhaseActivity terminalActivity = ret as INonInterfacePhaseActivity;
					// A non-interface phase that is visible, and runs while the user interface is
					// not hidden, is wrapped in an RFlyPapersActivity that shows the operation
					// title and phase name.
					if (terminalActivity != null && !ScriptState.IsHideUserInterface && terminalActivity.Visible) {
						RFlyPapersActivity fp = new RFlyPapersActivity(ScriptState);
						fp.Title = new StringWrapper(ScriptState.Title);
						fp.PhaseDescription = new StringWrapper(typicalPhase.Name);
						fp.AddChildActivity(ret);
						ret = fp;
					}
				} catch (Exception) {
					// If activity creation fails, the phase is completed as cancelled by the user
					// before the exception is rethrown, so it is not left running.
					m_OperationEngine.CompleteExecutingPhase(provider, new RErrorCollection(RError.USER_CANCEL));
					throw;
				}
			} else {
				// The operation id, the rollback options and the single-document flag are passed
				// to the RGuptaOperationEngineActivity, which works on the operation itself.
				ret = new RGuptaOperationEngineActivity((Int64)m_OperationEngine.BankOperation.ID, RollbackOptions, IsExecuteBySingleOperationDocumentMode);
			}
			return ret;
		}

		/// <summary>
		/// Начало процедуры выполнения отката нужного этапа. По сути это процедура подготовки элементов, необходимых для 
		/// работы исполняемой процедуры этапа. После подготовки она запускает исполняемую процедуру этапа и после окончания 
		/// вызывает процедуру CompleteRollbackPhase, в которой происходят действия после выполнения этапа 
		/// (например, поиск ошибок, а если все в порядке, определение необходимости перехода к следующему этапу).
		/// </summary>
		/// <param name="provider">Провайдер сохранения</param>
		/// <returns></returns>
		private IActivity GetRollbackPhaseActivity(IRSaveProvider provider) {
			IActivity ret = null;
			RBankOperation op = this.m_OperationEngine.BankOperation;
			RBankPhase cpN = op.CurrentPhase as RBankPhase;
			if (cpN.State == BankPhaseState.NotStarted && cpN.PreviousOrderNumber == 0) {  // этап не запускался и является первым, весь процесс операции нужно удалить
				// No activity is returned, so OnStarted terminates the engine and
				// OnTerminatingChildActivity stops the loop.
				m_OperationEngine.DeleteBankOperation(provider);
			} else {
				ITypicalOperation typicalOperation = op.TypicalOperation;
				m_PhaseActivityParameters.Clear();
				bool forceP = false; // возможно Гупта уже ушла работать с операцией и оставила её в необходимом состоянии.
				if (!GuptaInteropHelper.WorkInGupta || forceP) {
					// Rollback skips SetExecutePhase and asks for rollback parameters (true)
					// before the engine starts rolling the phase back.
					m_OperationEngine.ParametersList = m_OperationEngine.FormInitPhaseParameters(provider, true);
					m_OperationEngine.RollbackPhase(provider, this.User, this.Workstation, this.Department);
					ITypicalPhase typicalPhase = m_OperationEngine.WorkingPhase.TypicalPhaseInOperation.TypicalPhase;
					try {
						ret = this.CreateActivity(m_OperationEngine.WorkingPhase.TypicalPhaseInOperation);
						if (ret is RPLSQLPhaseActivity) {
							RNamedNullableValue nnv = new RNamedNullableValue("PhaseParameters", (IDataWrapper)new ObjectWrapper(m_OperationEngine.ParametersList));
							this.m_PhaseActivityParameters.Add(nnv);
						}
						else
						{
							foreach (RExecutingPhaseParam par in m_OperationEngine.ParametersList)
							{
								RNamedNullableValue nnv = new RNamedNullableValue(par.Name, par.Value);
								this.m_PhaseActivityParameters.Add(nnv);
							}
						}
						INonInterfacePhaseActivity terminalActivity = ret as INonInterfacePhaseActivity;
						if (terminalActivity != null && terminalActivity.Visible) {
							RFlyPapersActivity fp = new RFlyPapersActivity(ScriptState);
							fp.Title = new StringWrapper(ScriptState.Title);
							fp.PhaseDescription = new StringWrapper(typicalPhase.Name);
							fp.AddChildActivity(ret);
							ret = fp;
						}
					} catch (Exception exc) {
						// A creation failure completes the rollback phase as cancelled by the
						// user, using the current options, then rethrows.
						m_OperationEngine.CompleteRollbackingPhase(provider, new RErrorCollection(RError.USER_CANCEL), RollbackOptions);
						throw;
					}
				} else {
					ret = new RGuptaOperationEngineActivity((Int64)m_OperationEngine.BankOperation.ID, RollbackOptions, IsExecuteBySingleOperationDocumentMode);
				}
			}
			return ret;
		}

		/// <summary>
		/// Chooses the phase body for the given direction, skipping bodies whose language is None.
		/// PL/SQL wins only when the phase prefers it; otherwise C# is taken if present, then
		/// PL/SQL. For example, C# and PL/SQL bodies without the preference give C#. Bodies in any
		/// other language throw with the first one's language. A phase with no usable body gets an
		/// empty script of language None.
		/// </summary>
		private IExecutionScript GetExecutionScript(ITypicalPhaseInOperation typicalPhaseInOperation, Boolean rollback) {
			ITypicalPhase typicalPhase = typicalPhaseInOperation.TypicalPhase;
			IExecutionScript retval = null;
			List<ITypicalPhaseBody> availPhases = new List<ITypicalPhaseBody>();
			foreach (ITypicalPhaseBody trbe in typicalPhase.Realizations) {
				if (rollback == trbe.IsRollback && trbe.Language != LanguagesOfScript.None)
					availPhases.Add(trbe);
			}
			if (availPhases.Count > 0) {
				IExecutionScript necc = null;
				IExecutionScript plsql = null;
				foreach (ITypicalPhaseBody exs in availPhases) {
					if (exs.Language == LanguagesOfScript.CSharp)
						necc = exs;
					else if (exs.Language == LanguagesOfScript.PLSQL)
						plsql = exs;
				}
				if (plsql != null && typicalPhaseInOperation.IsPLSQLRealizationPriority)
					retval = plsql;
				if (retval == null)
					retval = necc;
				if (retval == null)
					retval = plsql;
				if (retval == null)
				{
					foreach (ITypicalPhaseBody wrongRealization in availPhases)
						throw new RWrongExecutionLanguageException(wrongRealization.Language.ToString());
				}
			}
			// A PL/SQL body is replaced by PLSQLPhaseLongProcedureScript in long-procedure mode,
			// or in parallel mode with more than one thread for the current direction (for example
			// 4 execute threads with IsParallelMode).
			if (retval != null && retval.Language == LanguagesOfScript.PLSQL) {
				if (typicalPhaseInOperation.IsLongProcedureMode)
					retval = PLSQLPhaseLongProcedureScript;
				else if (!rollback && typicalPhaseInOperation.ThreadsCount > 1 && typicalPhaseInOperation.IsParallelMode)
					retval = PLSQLPhaseLongProcedureScript;
				else if (rollback && typicalPhaseInOperation.RollbackThreadsCount > 1 && typicalPhaseInOperation.IsRollbackParallelMode)
					retval = PLSQLPhaseLongProcedureScript;
			}
			if (retval == null) {
				retval = new RExecutionScript();
				(retval as RExecutionScript).Language = LanguagesOfScript.None;
			}
			return retval;
		}

		/// <summary>
		/// Returns a new C# script on each access. It points to PLSQLPhaseLongProcedureActivity by
		/// full type name and by its assembly's name with ".dll" appended.
		/// </summary>
		internal static RExecutionScript PLSQLPhaseLongProcedureScript {
			get {
				RExecutionScript ret = new RExecutionScript();
				ret.Language = LanguagesOfScript.CSharp;
				Type type = typeof(PLSQLPhaseLongProcedureActivity);
				System.Reflection.AssemblyName an = type.Assembly.GetName(false);
				ret.AssemblyName = an.Name + ".dll";
				ret.ClassName = type.FullName;
				return ret;
			}
		}

		/// <summary>
		/// Builds the phase activity from the chosen script. Single-document mode always yields a
		/// documents monitor, whatever the script is. A None script yields an empty phase, and a
		/// PL/SQL script yields an RPLSQLPhaseActivity that receives the method name as
		/// SQLPhaseScript.
		/// </summary>
		private IActivity CreateActivity(ITypicalPhaseInOperation typicalPhaseInOperation) {
			IActivity ret = null;
			if (this.IsExecuteBySingleOperationDocumentMode) {
				ret = new OperationDocumentsMonitorActivity(this.ScriptState);
			} else {
				IExecutionScript exScr = this.GetExecutionScript(typicalPhaseInOperation, IsRollback);
				if (exScr.Language == LanguagesOfScript.None)
				{
					ret = new REmptyPhaseActivity(this.ScriptState);
				}
				else if (exScr.Language == LanguagesOfScript.PLSQL)
				{
					RNamedNullableValue ppNnv = new RNamedNullableValue("SQLPhaseScript", (IDataWrapper)new StringWrapper(exScr.MethodName));
					this.m_PhaseActivityParameters.Add(ppNnv);
					ret = new RPLSQLPhaseActivity(this.ScriptState);
				}
				else
				{
					Type typeScript = null;
					String assemblyPath = exScr.AssemblyName;
					String className = exScr.ClassName;
					// Without an assembly name the class is looked up in the entry assembly. The
					// lookup throws when the class is missing and ignores case.
					System.Reflection.Assembly assemb = System.Reflection.Assembly.GetEntryAssembly();
					if (!String.IsNullOrEmpty(assemblyPath)) {
						assemb = AssemblyHelper.LoadFrom(assemblyPath);
					}
					typeScript = assemb.GetType(className, true, true);
					// The class needs a public constructor that takes only IScriptState and must
					// implement IActivity. Otherwise an ApplicationException is thrown.
					System.Reflection.ConstructorInfo ci = typeScript.GetConstructor(new Type[] { typeof(IScriptState) });
					if (ci == null)
						throw new ApplicationException("Не найден общедоступный конструктор с параметром типа IScriptState в классе " + typeScript.FullName);
					ret = ci.Invoke(new Object[] { ScriptState }) as IActivity;
					if (ret == null)
						throw new ApplicationException("Класс " + typeScript.FullName + " не реализует интерфейс IActivity");
				}
			}
			return ret;
		}

		/// <summary>
		/// Выполнение типовой операции до конца
		/// </summary>
		public void Execute() {
			// Resets the direction and clears all rollback options before starting.
			this.IsRollback = false;
			this.RollbackOptions = 0;
			this.Start(null);
		}

		private Boolean IsExecuteBySingleOperationDocumentMode { get; set; }

		/// <summary>
		/// Выполнение (или откат) операции, которые уже находится в процессе выполнения только с одним созданным, но еще не обработанным элементом обработки.
		/// В этом случае следует использовать только одно окно для обработки текущего элемента.
		/// После окончания обработки выполнение останавливается, вне зависимости от того, существуют ли еще необработанные элементы обработки.
		/// </summary>
		public void ExecuteBySingleOperationDocument() {
			// Works on the already-initialized script state's current phase. Cancelled,
			// rolled-back and running phases are rejected. A completed phase is rolled back with
			// CreateRollbackOperation, and any other state is executed.
			IBankPhase curPhase = this.ScriptState.BankOperation.CurrentPhase;
			if (curPhase.State == BankPhaseState.Canceled || curPhase.State == BankPhaseState.Rollbacked || curPhase.State == BankPhaseState.WorkInProgress || curPhase.State == BankPhaseState.RollbackInProgress)
				throw new InvalidOperationException("Состояние этапа не соответствует запрошенной операции");
			this.IsExecuteBySingleOperationDocumentMode = true;
			if (curPhase.State == BankPhaseState.Complete)
			{
				this.IsRollback = true;
				this.RollbackOptions = RollbackOptions.CreateRollbackOperation;
			}
			else
			{
				this.IsRollback = false;
			}
			this.Start(null);
		}

		/// <summary>
		/// Выполнение отката операции
		/// </summary>
		public void Rollback() {
			// A plain rollback uses CreateRollbackOperation as its only option.
			this.Rollback(RollbackOptions.CreateRollbackOperation);
		}

		/// <summary>
		/// Выполнение отката операции c указанием опций отката операции
		/// </summary>
		public void Rollback(RollbackOptions options) {
			this.RollbackOptions = options;
			this.IsRollback = true;
			this.Start(null);
		}

		/// <summary>
		/// Выполнение отката операции к указанному этапу
		/// </summary>
		public void RollbackTo(Int32 phaseNumber) {
			// The phase number becomes the limit that OnTerminatingChildActivity checks after each
			// rolled-back phase.
			this.RollbackOptions = RollbackOptions.CreateRollbackOperation | RollbackOptions.InModeRollbackTo;
			this.IsRollback = true;
			this.RollbackToPHID = phaseNumber;
			this.Start(null);
		}
	}
}
