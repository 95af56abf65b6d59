/*
 * Runs a phase's PL/SQL text as one anonymous block through a child query activity and carries the
 * results back into the phase. OnStarting takes a save provider and binds each matching phase
 * parameter, or else each activity parameter, as :A0, :A1 and so on. It wraps the rewritten text
 * in a block that initializes a script state and returns its error fields, then starts the child.
 * When the child ends, OnTerminatingChildActivity disposes the provider, reports errors to
 * ScriptState or copies outputs back, using the fields OnStarting filled.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using System.Text;
using System.Diagnostics;

using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Common;
using QUARATOR.Interfaces;

using QUARATOR.Activity.Core;

using QUARATOR.Protocol.Core;


namespace QUARATOR.Activity.OperationEngine
{
    internal class RPLSQLPhaseActivity: RBaseActivity, INonInterfacePhaseActivity
    {
        private IScriptState m_ScriptState;
        private bool m_bVisible;
        private StringWrapper m_sSQLPhaseScript;
        /// <summary>
        /// Taken from the shared pool in OnStarting, handed to the child query and released in
        /// OnTerminatingChildActivity.
        /// </summary>
        private IRSaveProvider m_Provider;
        private ObjectWrapper m_PhaseParameters;
        /// <summary>
        /// Bind list for the whole block: what FormScriptState returns, plus one A-n entry per
        /// matched parameter, plus the two error outputs; output values are looked up in it by bind
        /// name after the query.
        /// </summary>
        private RSavedParamCollection m_ScriptParamList;
        /// <summary>
        /// Kept as fields, together with m_ErrorParams, because they are the objects placed in the
        /// bind list and their values are read after the child has finished.
        /// </summary>
        private RSavedParam m_Error;
        private RSavedParam m_ErrorParams;

        public RPLSQLPhaseActivity(IScriptState scriptState)
        {
            if (scriptState == null)
            {
                // A missing script state is only written to the protocol; construction goes on and
                // ScriptState is then null.
                RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Error, "Activity: " + ToString() + " - не передан ScriptState");
            }
            m_ScriptState = scriptState;
            // Visible starts as true; its setter is protected, so only derived classes change it.
            Visible = true;
        }
        public bool Visible
        {
            get
            {
                return m_bVisible;
            }
            protected set
            {
                m_bVisible = value;
            }
        }
        public IScriptState ScriptState
        {
            get
            {
                return m_ScriptState;
            }
        }
        public StringWrapper SQLPhaseScript
        {
            get
            {
                return m_sSQLPhaseScript;
            }
            set
            {
                m_sSQLPhaseScript = value;
                RaisePropertyChanged(() => this.SQLPhaseScript);
            }
        }
        /// <summary>
        /// When this or its Value is null, OnStarting binds the activity parameters instead and
        /// nothing is copied back at the end.
        /// </summary>
        private ObjectWrapper PhaseParameters
        {
            get
            {
                return m_PhaseParameters;
            }
            set
            {
                m_PhaseParameters = value;
                RaisePropertyChanged(() => this.PhaseParameters);
            }
        }

        protected override void OnStarting(IActivityParameters parameters)
        {
            // The provider is taken before the child exists and is passed to it below; it is
            // disposed when the child terminates.
            m_Provider = REnvironment.Current.SaveProviderPool.GetProvider();
            m_ScriptParamList = SavedParametersListSSFormer.FormScriptState(ScriptState);
            String sConvertedSQL = SQLPhaseScript.Value;
            // Bind counter; it grows only when a name matches, so the binds run A0, A1, … without
            // gaps, in the order the matches are found.
            int i = 0;

            {
                List<RExecutingPhaseParam> phaseParameters = null;
                if (PhaseParameters != null && PhaseParameters.Value != null)
                {
                    phaseParameters = (List<RExecutingPhaseParam>)PhaseParameters.Value;
                    // Example: parameters P1 and P10 with text "pkg.run(P10, P1)"; P10 comes first
                    // and becomes :A0, giving "pkg.run(:A0, P1)", then P1 becomes :A1, giving
                    // "pkg.run(:A0, :A1)".
                    foreach (RExecutingPhaseParam phaseParameter in phaseParameters.OrderByDescending(p => p.Name.Length))
                    {
                        // Only parameters whose name occurs somewhere in the text, ignoring case,
                        // get a bind; the others are left out of the list.
                        if (sConvertedSQL.IndexOf(phaseParameter.Name, StringComparison.InvariantCultureIgnoreCase) != -1)
                        {
                            RSavedParam param = new RSavedParam();
                            param.Name = "A" + i.ToString();
                            // The bind name is stored on the phase parameter so
                            // OnTerminatingChildActivity can find its output value in
                            // m_ScriptParamList.
                            phaseParameter.BindName = param.Name;

                            // Date maps to DateTime and Number to Decimal; every other type is
                            // bound as a string, and only string outputs get a 32000-character
                            // buffer.
                            switch (phaseParameter.Type)
                            {
                                case TypeOfParameter.Date:
                                    param.OraType = DbParameterType.Date;
                                    param.TypeVal = typeof(DateTime);
                                    break;
                                case TypeOfParameter.Number:
                                    param.OraType = DbParameterType.Number;
                                    param.TypeVal = typeof(Decimal);
                                    break;
                                default:
                                    param.OraType = DbParameterType.Varchar2;
                                    param.TypeVal = typeof(String);
                                    if (phaseParameter.PhaseParameter.IsOutput)
                                    {
                                        param.Size = 32000;
                                    }
                                    break;
                            }
                            // Direction comes from the two flags; a parameter marked neither input
                            // nor output gets no direction assigned here.
                            if (phaseParameter.PhaseParameter.IsInput && phaseParameter.PhaseParameter.IsOutput)
                            {
                                param.Direct = System.Data.ParameterDirection.InputOutput;
                            }
                            else if (phaseParameter.PhaseParameter.IsInput)
                            {
                                param.Direct = System.Data.ParameterDirection.Input;
                            }
                            else if (phaseParameter.PhaseParameter.IsOutput)
                            {
                                param.Direct = System.Data.ParameterDirection.Output;
                            }

                            // задаём значение параметра на запись
                            if (phaseParameter.PhaseParameter.IsInput)
                            {
                                {
                                    // Only input parameters are given a value; a null date or
                                    // number wrapper is sent as a null value, while a string is
                                    // passed as its wrapped value.
                                    switch (phaseParameter.Type)
                                    {
                                        case TypeOfParameter.Date:
                                            var dVal = phaseParameter.Value as DateWrapper;
                                            if (dVal.IsNull)
                                            {
                                                param.Value = null;
                                            }
                                            else
                                            {
                                                param.Value = dVal.Value.Value;
                                            }
                                            break;
                                        case TypeOfParameter.Number:
                                            var nVal = phaseParameter.Value as NumberWrapper;
                                            if (nVal.IsNull)
                                            {
                                                param.Value = null;
                                            }
                                            else
                                            {
                                                param.Value = nVal.Value.Value;
                                            }
                                            break;
                                        default:
                                            var sVal = phaseParameter.Value as StringWrapper;
                                            param.Value = sVal.Value;
                                            break;
                                    }
                                }
                            }
                            m_ScriptParamList.Add(param);
                            // Plain text replacement: a name that is part of a longer name, such
                            // as P1 inside P10, is replaced there too, so longer names are
                            // replaced first.
                            sConvertedSQL = sConvertedSQL.Replace(
                                phaseParameter.Name,
                                ":" + param.Name);
                            i++;
                        }
                    }
                }
                else if (parameters != null)
                {
                    foreach (INamedNullableValue activityVal in parameters.OrderByDescending(p => p.Name.Length))
                    {
                        if (sConvertedSQL.IndexOf(activityVal.Name, StringComparison.InvariantCultureIgnoreCase) != -1)
                        {
                            RSavedParam param = new RSavedParam();
                            param.Name = "A" + i.ToString();

                            switch (activityVal.Value.DataType)
                            {
                                case TypeOfParameter.Date:
                                    param.OraType = DbParameterType.Date;
                                    param.TypeVal = typeof(DateTime);
                                    break;
                                case TypeOfParameter.Number:
                                    param.OraType = DbParameterType.Number;
                                    param.TypeVal = typeof(Decimal);
                                    break;
                                default:
                                    param.OraType = DbParameterType.Varchar2;
                                    param.TypeVal = typeof(String);
                                    break;
                            }
                            param.Direct = System.Data.ParameterDirection.Input;

                            // задаём значение параметра на запись
                            switch (activityVal.Value.DataType)
                            {
                                case TypeOfParameter.Date:
                                    var dVal = activityVal.Value as DateWrapper;
                                    if (dVal.IsNull)
                                    {
                                        param.Value = null;
                                    }
                                    else
                                    {
                                        param.Value = dVal.Value.Value;
                                    }
                                    break;
                                case TypeOfParameter.Number:
                                    var nVal = activityVal.Value as NumberWrapper;
                                    if (nVal.IsNull)
                                    {
                                        param.Value = null;
                                    }
                                    else
                                    {
                                        param.Value = nVal.Value.Value;
                                    }
                                    break;
                                default:
                                    var sVal = activityVal.Value as StringWrapper;
                                    param.Value = sVal.Value;
                                    break;
                            }
                            m_ScriptParamList.Add(param);
                            sConvertedSQL = sConvertedSQL.Replace(
                                activityVal.Name,
                                ":" + param.Name);
                            i++;
                        }
                    }
                }
            }

            {
                // The block is built in a fixed order: declare a script state, initialize it, run
                // the phase text, then copy the state's error fields into output binds.
                var sbBlock = new StringBuilder(200);
                sbBlock.AppendLine("declare ");
                sbBlock.AppendLine("   SS fcScriptState;");
                sbBlock.AppendLine("begin");
                // No parameter for :OPID or the other binds on this line is added in this method,
                // so they rely on the list built from ScriptState.
                sbBlock.AppendLine("   RMON.Init_SSNew2(SS,:OPID,:PRID,0,:PHID,:PHPV,:SEID,:OPDT,:ODDT,:EMID,:OFID,:OWID,:IDTP,:GRFL,:ROLLBACK,:OPTP,:OPID_EMID,:OPID_OWID,:OPID_OFID,0,0);");
                // The rewritten phase text runs after the script state is initialized and before
                // its error fields are read; a semicolon is appended to it.
                sbBlock.AppendLine("   " + sConvertedSQL + ";");
                sbBlock.AppendLine("   :sError := SS.m_sError;");
                sbBlock.AppendLine("   :sErrorParams := SS.m_sErrorParams;");
                sbBlock.Append("end;");

                String sScript = sbBlock.ToString();

                // Both error outputs are strings with a 32000-character buffer and are added after
                // the phase binds, so they come last in the list.
                m_Error = new RSavedParam();
                m_Error.Name = "sError";
                m_Error.OraType = DbParameterType.Varchar2;
                m_Error.TypeVal = typeof(String);
                m_Error.Size = 32000;
                m_Error.Direct = System.Data.ParameterDirection.Output;
                m_ScriptParamList.Add(m_Error);

                m_ErrorParams = new RSavedParam();
                m_ErrorParams.Name = "sErrorParams";
                m_ErrorParams.OraType = DbParameterType.Varchar2;
                m_ErrorParams.TypeVal = typeof(String);
                m_ErrorParams.Size = 32000;
                m_ErrorParams.Direct = System.Data.ParameterDirection.Output;
                m_ScriptParamList.Add(m_ErrorParams);

                // The child query is created for this activity, and its end is handled in
                // OnTerminatingChildActivity.
                var sqlActivity = RActivityFactory.Current.CreateActivity<RPLSQLQueryActivity>(this);
                sqlActivity.AutonomuosTransaction = true;
                sqlActivity.SQL = sScript;
                sqlActivity.SQLParameters = m_ScriptParamList;
                sqlActivity.Provider = m_Provider;
                // The child is started without activity parameters; everything it needs travels in
                // SQL, SQLParameters and Provider.
                sqlActivity.Start(null);

                base.OnStarting(parameters);
            }
        }

        protected override void OnTerminatingChildActivity(IActivity childActivity)
        {
            // Interlocked.Exchange takes the provider and leaves null behind, so it is disposed at
            // most once even if this runs again. It is released before the result is checked, so a
            // failed query releases it too.
            var provider = Interlocked.Exchange(ref m_Provider, null);
            if (provider != null) provider.Dispose();

            // A failed query is reported as SQL_ERROR with the exception message, and the block's
            // own error outputs are not read.
            if (childActivity.Result.Status == ActivityResultStatus.Error)
            {
                ScriptState.AddError(
                    "SQL_ERROR",
                    childActivity.Result.ActivityException.Message);
            }
            else
            {
                var sErr = m_Error.Value as String;
                var sErrParam = m_ErrorParams.Value as String;
                // A null or empty error text from the block counts as success, and only then are
                // outputs copied back.
                if (String.IsNullOrEmpty(sErr))
                {
                    if (PhaseParameters != null
                        && PhaseParameters.Value != null)
                    { // заливаем значения обратно в параметры
                        // Only output parameters that received a bind name in OnStarting are
                        // copied; parameters whose names were not found in the text have none.
                        List<RExecutingPhaseParam> phaseParameters = (List<RExecutingPhaseParam>)PhaseParameters.Value;
                        foreach (RExecutingPhaseParam phaseParameter in phaseParameters)
                        {
                            if (phaseParameter.PhaseParameter.IsOutput && !String.IsNullOrEmpty(phaseParameter.BindName))
                            {
                                var sqlActivityParam = m_ScriptParamList[phaseParameter.BindName];

                                switch (phaseParameter.Type)
                                {
                                    case TypeOfParameter.Date:
                                        var dVal = phaseParameter.Value as DateWrapper;
                                        // A null date or number from the database is skipped and
                                        // the wrapper keeps its previous value, while a string
                                        // output is assigned even when null.
                                        if (sqlActivityParam.Value == null) continue;
                                        dVal.Value = (DateTime)sqlActivityParam.Value;
                                        break;
                                    case TypeOfParameter.Number:
                                        var nVal = phaseParameter.Value as NumberWrapper;
                                        if (sqlActivityParam.Value == null) continue;
                                        nVal.Value = (Decimal)sqlActivityParam.Value;
                                        break;
                                    default:
                                        var sVal = phaseParameter.Value as StringWrapper;
                                        sVal.Value = sqlActivityParam.Value as String;
                                        break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A non-empty error text from the block goes to the script state together with
                    // its error parameters, and no outputs are copied.
                    ScriptState.AddError(sErr, sErrParam);
                }
            }

            // The base handling runs only after the result has been recorded in ScriptState and
            // the parameters.
            base.OnTerminatingChildActivity(childActivity);
        }        

        protected override bool CanTerminateOnTerminateChildActivity(IActivity activity)
        {
            // Answers true for every child, whatever its result.
            return true;
        }
    }
}
