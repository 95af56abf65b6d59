/*
 * Runs one phase of a bank operation for a single operation document. The constructor builds a
 * ScriptState from the operation, rollback flag, user, workstation, department and document ID.
 * The ScriptState shares the phase parameter list and an internal error collection. OnStarting
 * copies the phase's declared parameters from the incoming list, attaches a parentless activity to
 * the shell, and blocks the operation document in a transaction. OnStarted then picks the phase
 * body, creates its activity, adds it as a child and starts it with the parameter list. The
 * document is unblocked when a child terminates, or in OnStarted when no child could be started;
 * failures go into the error collection and end in Terminate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.BankOperation;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.GuptaInterop;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Protocol.Core;

namespace QUARATOR.Activity.OperationEngine
{
    /// <summary>
    /// управляющая активность запуска облегченного обработчика операций
    /// </summary>
    internal class ROperationEngineLightActivity : RBaseActivity
    {
        private ScriptState m_ScriptState = null;
        private bool m_bRollback = false;
        /// <summary>
        /// Set in OnStarted once a phase activity exists and is about to be attached. While it is
        /// false, a failed start unblocks the document in OnStarted itself.
        /// </summary>
        private bool m_bSuccessfullStarted = false;
        /// <summary>
        /// The phase activity as created, before any monitor wrapping.
        /// </summary>
        IActivity m_PhaseActivity = null;
        /// <summary>
        /// Filled in OnStarting from the declared phase parameters, then extended by CreateActivity
        /// and GetPhaseActivity, and finally passed to the phase's Start.
        /// </summary>
        private ActivityParameters m_PhaseActivityParameters = null;
        private IBankOperation m_ParentOperation = null;
        private RObject m_OperationDocument = null;
        /// <summary>
        /// Collects exceptions from start-up and from unblocking. It is also assigned as the
        /// ScriptState's error collection.
        /// </summary>
        private RErrorCollection m_InternalErrorCollection = null;

        public ROperationEngineLightActivity(IBankOperation bankOperation, bool rollback,
        IUser user, IWorkstation workstation, IDepartment department, decimal seid)
        {
            this.Initialize(bankOperation, rollback, user, workstation, department, seid);
        }

        private void Initialize(IBankOperation bankOperation,
         bool rollback, IUser user, IWorkstation workstation, IDepartment department,
         decimal seid)
        {
            if (bankOperation == null)
            {
                throw new ArgumentNullException("bankOperation");
            }
            m_InternalErrorCollection = new RErrorCollection();
            m_bSuccessfullStarted = false;
            // The second RObject argument takes the opposite sign for rollback: 115 for forward
            // execution and -115 for rollback.
            long c = rollback ? -115L : 115L;
            m_OperationDocument = new RObject(seid, c, string.Empty, true);

            m_PhaseActivityParameters = new ActivityParameters();
            // The parameter list handed to the ScriptState here is the same list object that
            // OnStarting fills later.
            m_ScriptState = new ScriptState((IBankOperation)(bankOperation as RBankOperation), rollback, user, workstation, department,
                (INamedNullableValueList)m_PhaseActivityParameters, false, seid);
            m_ScriptState.ErrorCollection = m_InternalErrorCollection;
            this.m_bRollback = rollback;
            this.m_ParentOperation = null;
        }

        /// <summary>
        /// языки вычисления, которые совместимы с данной активностью выполнения
        /// </summary>
        private static ICollection<LanguagesOfScript> CompatibleLanguages
        {
            get
            {
                // Built anew on each read, so the Gupta language is included only while
                // GuptaInteropHelper.WorkInGupta is true at that moment. GetExecutionScript
                // rejects a chosen body whose language is not in this list.
                List<LanguagesOfScript> compatibles = new List<LanguagesOfScript>();
                compatibles.Add(LanguagesOfScript.ssDotNetAssembly);

                compatibles.Add(LanguagesOfScript.ssPLSQLScript);
                if (GuptaInteropHelper.WorkInGupta)
                {
                    compatibles.Add(LanguagesOfScript.ssGuptaScript);
                }
                return compatibles;
            }
        }

        /// <summary>
        /// Операционные документы вычисляемой операции
        /// </summary>
        private IObject OperationDocument
        {
            get
            {
                return this.m_OperationDocument;
            }
        }

        /// <summary>
        /// Состояние вычисляемой операции
        /// </summary>
        public IScriptState ScriptState
        {
            get
            {
                return this.m_ScriptState;
            }
        }

        public bool IsRollback
        {
            get
            {
                return this.m_bRollback;
            }
        }

        protected override void OnStarting(IActivityParameters parameters)
        {
            try
            {
                // With null parameters no declared parameters are copied. The list then holds only
                // what CreateActivity and GetPhaseActivity add later.
                if (parameters != null)
                {
                    // The declared parameters come from the phase that matches ScriptState.PHID.
                    ITypicalPhaseInOperation phase = this.CurrentTypicalPhaseInOperation;
                    ITypicalPhase typicalPhase = phase.TypicalPhase;
                    for (int i = 0; i < typicalPhase.PhaseParameters.Count; i++)
                    {
                        ITypicalPhaseParameter param = typicalPhase.PhaseParameters[i];
                        // A parameter declared by the phase but absent from the incoming list
                        // gets an empty value of the declared type.
                        INamedNullableValue val = ((INamedNullableValueList)parameters)[param.Name];
                        DataTypeWrapper wrapper = ROperationEngineBase.GetDataTypeWrapper(val != null && val.Value != null ?
                            val.Value.GetValue() : null, param.Type);
                        RNamedNullableValue newParam = new RNamedNullableValue(param.Name, wrapper);
                        this.m_PhaseActivityParameters.Add(newParam);
                    }
                }

                // An activity started without a parent is attached as a child of the shell visual
                // activity, if one is registered.
                if (this.Parent == null)
                {
                    IActivity shell = RActivityFactory.Current.AllActivities.GetActivity<IShellVisualActivity>();
                    if (shell != null)
                    {
                        shell.AddChildActivity(this);
                    }
                }

                // Blocking runs in its own transaction on a pooled provider, locked against other
                // code locking the same provider. On failure the transaction is rolled back and
                // the exception passes to the outer handler.
                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    lock (provider)
                    {
                        provider.BeginTransaction(null);
                        try
                        {
                            this.ScriptState.BlockObject(this.OperationDocument, provider);
                            provider.Commit();
                        }
                        catch (Exception)
                        {
                            provider.Rollback();
                            throw;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any start-up failure is recorded and the activity terminates, but
                // base.OnStarting still runs afterwards.
                m_InternalErrorCollection.AddRange(new RErrorCollection(e));
                Terminate();
            }
            base.OnStarting(parameters);
        }

        protected override void OnStarted()
        {
            bool terminate = false;
            IActivity phase = null;
            try
            {
                phase = this.GetPhaseActivity();
                // A null phase is handled the same way as an exception: the start counts as
                // failed.
                if (phase == null)
                {
                    terminate = true;
                }
                else
                {
                    m_bSuccessfullStarted = true;
                    this.AddChildActivity(phase);
                    // The phase is attached as a child first, then started with the shared
                    // parameter list.
                    phase.Start(this.m_PhaseActivityParameters);
                }
            }
            catch (Exception e)
            {
                m_InternalErrorCollection.AddRange(new RErrorCollection(e));
                terminate = true;
            }
            if (terminate)
            {
                // This step unblocks only when no phase was attached. Once m_bSuccessfullStarted
                // is set, unblocking is left to OnTerminatingChildActivity.
                if (!m_bSuccessfullStarted)
                {
                    try
                    {
                        using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                        {
                            lock (provider)
                            {
                                provider.BeginTransaction(null);
                                try
                                {
                                    this.ScriptState.UnblockObject(this.OperationDocument, provider);
                                    provider.Commit();
                                }
                                catch (Exception)
                                {
                                    provider.Rollback();
                                    throw;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An unblock failure is recorded but not rethrown, so Terminate and
                        // base.OnStarted still run.
                        m_InternalErrorCollection.AddRange(new RErrorCollection(ex));
                    }
                }
                this.Terminate();
            }
            base.OnStarted();
        }

        protected override void OnTerminating()
        {
            base.OnTerminating();
        }

        protected override void OnTerminatingChildActivity(IActivity cont)
        {
            // Unblocks the operation document for each terminating child. If the unblock fails,
            // the exception propagates and base.OnTerminatingChildActivity is not called.
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (provider)
                {
                    provider.BeginTransaction(null);
                    try
                    {
                        this.ScriptState.UnblockObject(this.OperationDocument, provider);
                        provider.Commit();
                    }
                    catch (Exception)
                    {
                        provider.Rollback();
                        throw;
                    }
                }
            }
            base.OnTerminatingChildActivity(cont);
        }

        private List<RExecutingPhaseParam> FormInitPhaseParameters(bool rollback)
        {
            List<RExecutingPhaseParam> list = new List<RExecutingPhaseParam>();
            ITypicalPhaseInOperation phase = this.CurrentTypicalPhaseInOperation;
            ITypicalPhase typicalPhase = phase.TypicalPhase;
            int paramsCount = typicalPhase.PhaseParameters.Count;
            // The loop uses the smaller of the typical phase's parameter count and the operation's
            // execution parameter count, and logs an error on mismatch. With 5 declared and 3
            // configured, only the first 3 declared parameters are produced; with 3 declared and 5
            // configured, all 3 are.
            if (phase.ExecutionPhaseParameters.Count != paramsCount)
            {
                RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Error, string.Format(
                    "OperationEngine: Несоответствие количества параметров типового этапа и настройки типовой операции" +
                    "\nТиповой этап {0} имеет {1} параметров\nТиповая операция {2} для этапа {3} имеет {4} параметров",
                    typicalPhase.ID, typicalPhase.PhaseParameters.Count, phase.TypicalOperation.ID, phase.IdInOperation,
                                phase.ExecutionPhaseParameters.Count));
                if (phase.ExecutionPhaseParameters.Count < paramsCount)
                {
                    paramsCount = phase.ExecutionPhaseParameters.Count;
                }
            }
            for (int i = 0; i < paramsCount; i++)
            {
                ITypicalPhaseParameter param = typicalPhase.PhaseParameters[i];
                // Values are looked up by name in the list OnStarting filled. A missing name
                // yields an empty value of the declared type, and every entry gets an empty
                // NameOperParameter.
                INamedNullableValue val = ((RNamedNullableValueListBase)m_PhaseActivityParameters)[param.Name];
                RExecutingPhaseParam newParam = new RExecutingPhaseParam(param);
                newParam.NameOperParameter = String.Empty;
                if (val != null)
                {
                    newParam.Value = val.Value;
                }
                else
                {
                    newParam.Value = ROperationEngineBase.GetDataTypeWrapper(null, param.Type);
                }
                list.Add(newParam);
            }
            return list;
        }

        /// <summary>
        /// Выполняемый в текущий момент этап
        /// </summary>
        protected ITypicalPhaseInOperation CurrentTypicalPhaseInOperation
        {
            get
            {
                ITypicalOperation operation = this.ScriptState.BankOperation.TypicalOperation;
                // Looked up on every read, by the ScriptState PHID, among the typical operation's
                // phases.
                return operation.TypicalPhasesInOperation.Find(this.ScriptState.PHID);
            }
        }

        private IActivity GetPhaseActivity()
        {
            IActivity phase = null;
            ITypicalOperation operation = this.ScriptState.BankOperation.TypicalOperation;
            ITypicalPhaseInOperation ph = this.CurrentTypicalPhaseInOperation;
            phase = CreateActivity(ph);
            // Keeps the unwrapped phase activity, before any monitor wrapping below.
            m_PhaseActivity = phase;

            if (phase is RPLSQLPhaseActivity)
            {
                // PL/SQL phases receive the formed parameters as one object-wrapped value named
                // PhaseParameters. It is added after the SQLPhaseScript value that CreateActivity
                // already put in.
                List<RExecutingPhaseParam> phaseParams = this.FormInitPhaseParameters(this.IsRollback);
                RNamedNullableValue phaseParamsValues = new RNamedNullableValue("PhaseParameters", new ObjectWrapper(phaseParams));
                m_PhaseActivityParameters.Add(phaseParamsValues);
            }

            // A visible non-interface phase is placed under an RFlyPapersActivity showing the
            // script title and phase name. The monitor is returned instead, so OnStarted attaches
            // and starts the monitor.
            if (phase is INonInterfacePhaseActivity && ((INonInterfacePhaseActivity)phase).Visible)
            {
                RFlyPapersActivity monitor = new RFlyPapersActivity(ScriptState);
                monitor.Title = new StringWrapper(ScriptState.Title);
                monitor.PhaseDescription = new StringWrapper(ph.TypicalPhase.Name);

                monitor.AddChildActivity(phase);
                phase = monitor;
            }

            return phase;
        }


        private IExecutionScript GetExecutionScript(ITypicalPhaseInOperation typicalPhaseInOperation, bool rollback)
        {
            ITypicalPhase typicalPhase = typicalPhaseInOperation.TypicalPhase;
            IExecutionScript script = null;

            // Only bodies that match the rollback direction and have a language set are
            // candidates. If several share a language, the last one wins.
            List<ITypicalPhaseBody> bodies = new List<ITypicalPhaseBody>();
            foreach (ITypicalPhaseBody body in typicalPhase.Realizations)
            {
                if (rollback == body.IsRollback && body.Language != LanguagesOfScript.ssNone)
                {
                    bodies.Add(body);
                }
            }
            if (bodies.Count > 0)
            {
                ITypicalPhaseBody dotNetBody = null;
                ITypicalPhaseBody plsqlBody = null;
                ITypicalPhaseBody guptaBody = null;
                foreach (ITypicalPhaseBody body in bodies)
                {
                    if (body.Language == LanguagesOfScript.ssDotNetAssembly)
                    {
                        dotNetBody = body;
                    }
                    else if (body.Language == LanguagesOfScript.ssPLSQLScript)
                    {
                        plsqlBody = body;
                    }
                    else if (body.Language == LanguagesOfScript.ssGuptaScript)
                    {
                        guptaBody = body;
                    }
                }
                // Selection order is PL/SQL first when the phase marks it as priority, otherwise
                // .NET assembly, then PL/SQL, then Gupta script.
                if (plsqlBody != null && typicalPhaseInOperation.IsPLSQLRealizationPriority)
                {
                    script = plsqlBody;
                }
                if (script == null)
                {
                    script = dotNetBody;
                }
                if (script == null)
                {
                    script = plsqlBody;
                }
                if (script == null)
                {
                    script = guptaBody;
                }

                // The chosen body's language must be in CompatibleLanguages, so a Gupta body
                // chosen outside Gupta throws.
                if (script != null && !CompatibleLanguages.Contains(script.Language))
                {
                    throw new RWrongExecutionLanguageException(script.Language.ToString());
                }
                // When candidates exist but none has one of the three known languages, the first
                // candidate's language is reported in the exception.
                if (script == null)
                {
                    foreach (ITypicalPhaseBody body in bodies)
                    {
                        throw new RWrongExecutionLanguageException(body.Language.ToString());
                    }
                }
            }


            // This swap comes after the compatibility check. A PL/SQL body is replaced by the
            // long-procedure script in long-procedure mode, or for forward execution with more
            // than one thread on a phase that supports parallel runs.
            if (script != null && script.Language == LanguagesOfScript.ssPLSQLScript)
            {
                if (typicalPhaseInOperation.IsLongProcedureMode)
                {
                    script = ROperationEngineActivity.PLSQLPhaseLongProcedureScript;
                }
                else if (!rollback && typicalPhaseInOperation.ThreadsCount > 1 && typicalPhase.IsParallelSupported)
                {
                    script = ROperationEngineActivity.PLSQLPhaseLongProcedureScript;
                }
            }
            // With no candidate body, the result is a script with no language, which
            // CreateActivity turns into an empty phase.
            if (script == null)
            {
                script = new RExecutionScript();
                (script as RExecutionScript).Language = LanguagesOfScript.ssNone;
            }
            return script;
        }

        /// <summary>
        /// Describes PLSQLPhaseLongProcedureActivity as a .NET assembly script: the assembly's
        /// simple name plus ".dll" and the type's full name.
        /// </summary>
        private static RExecutionScript PLSQLPhaseLongProcedureScript
        {
            get
            {
                RExecutionScript script = new RExecutionScript();
                script.Language = LanguagesOfScript.ssDotNetAssembly;
                Type t = typeof(PLSQLPhaseLongProcedureActivity);
                System.Reflection.AssemblyName asname = t.Assembly.GetName(false);
                script.AssemblyName = asname.Name + ".dll";
                script.ClassName = t.FullName;
                return script;
            }
        }

        public RollbackOptions RollbackOptions
        {
            get
            {
                // Returns NewOperationDocument on every read.
                return RollbackOptions.NewOperationDocument;
            }
        }

        /// <summary>
        /// Создание активности выполнения этапа операции
        /// </summary>
        private IActivity CreateActivity(ITypicalPhaseInOperation typicalPhaseInOperation)
        {
            IActivity phase = null;
            IExecutionScript script = this.GetExecutionScript(typicalPhaseInOperation, this.IsRollback);
            if (script.Language == LanguagesOfScript.ssNone)
            {
                phase = new REmptyPhaseActivity(this.ScriptState);
            }
            else if (script.Language == LanguagesOfScript.ssPLSQLScript)
            {
                // The PL/SQL body's MethodName is passed to the phase as the SQLPhaseScript
                // parameter.
                RNamedNullableValue scriptParam = new RNamedNullableValue("SQLPhaseScript", new StringWrapper(script.MethodName));
                m_PhaseActivityParameters.Add(scriptParam);
                phase = new RPLSQLPhaseActivity(this.ScriptState);
            }
            else if (script.Language == LanguagesOfScript.ssGuptaScript)
            {
                // The Gupta phase takes the operation ID, document ID and phase ID from the
                // ScriptState. SEID.Value requires the document ID to be set.
                phase = new RGuptaOperationEngineLightActivity((long)this.ScriptState.OPID,
                        (long)this.ScriptState.SEID.Value, this.ScriptState.PHID, this.IsRollback);
            }
            else
            {
                Type type = null;
                string assemblyName = script.AssemblyName;
                string className = script.ClassName;
                // Without an assembly name, the class is looked up in the entry assembly. GetType
                // throws if the name is not found and ignores case.
                System.Reflection.Assembly assembly = System.Reflection.Assembly.GetEntryAssembly();
                if (!String.IsNullOrEmpty(assemblyName))
                {
                    assembly = AssemblyHelper.LoadFrom(assemblyName);
                }
                type = assembly.GetType(className, true, true);
                // The class needs a public constructor taking exactly one IScriptState, and the
                // created object must implement IActivity. Otherwise an ApplicationException is
                // thrown.
                System.Reflection.ConstructorInfo con = type.GetConstructor(new Type[] { typeof(IScriptState) });
                if (con == null)
                {
                    throw new ApplicationException("Не найден общедоступный конструктор с параметром типа IScriptState в классе " + type.FullName);
                }
                phase = con.Invoke(new object[] { this.ScriptState }) as IActivity;
                if (phase == null)
                {
                    throw new ApplicationException("Класс " + type.FullName + " не реализует интерфейс IActivity");
                }

            }
            return phase;
        }
    }
}
