/*
 * Long-running financial phases built on LongPhase. GroupFinPhase passes the name
 * "FF.GROUP_PHASE"; MakeFinDoc, ActualFinDoc and FinPhase share FinPhases, which passes
 * "FF.FIN_PHASE" and differs only in the type code "0", "1" or "2". Each OnStarting clears the
 * incoming parameters, rebuilds the list and only then calls the base OnStarting.
 */
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.Core.LongProcedure;
using QUARATOR.Common;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    public sealed class GroupFinPhase : LongPhase
    {
        public GroupFinPhase(IScriptState scriptState) :
        base(scriptState, "FF.GROUP_PHASE", "FINANCIAL_PHASE")
        { }

        #region Implementation

        [ActivityParameter(AlternativeName = "SwodWork")]
        public NumberWrapper SwodWork { get; set; }

        protected override void OnStarting(IActivityParameters parameters)
        {
            // Any parameters passed in are dropped, so pswod is the only value that reaches the
            // base phase.
            parameters.Clear();

            // pswod is "0" only when SwodWork holds exactly zero. A null value or any other
            // number, such as 5 or -1, gives "1". The SwodWork wrapper itself is read without a
            // null check.
            string PSWOD = (SwodWork.Value.HasValue) ? ((decimal.Compare((decimal)SwodWork.Value, 0) == 0) ? "0" : "1") : "1";
            parameters.Add(new RNamedNullableValue("pswod", new StringWrapper(PSWOD)));

            base.OnStarting(parameters);
        }

        #endregion
    }

    public class FinPhases : LongPhase
    {
        /// <summary>
        /// The constructor is protected, so instances come only from subclasses, each with a fixed
        /// type code.
        /// </summary>
        protected FinPhases(IScriptState scriptState, string typefase) :
        base(scriptState, "FF.FIN_PHASE", "FINANCIAL_PHASE")
        {
            _typephase = typefase;
        }

        private string _typephase;
        #region Implementation

        [ActivityParameter(AlternativeName = "SwodWork")]
        public NumberWrapper SwodWork { get; set; }

        protected override void OnStarting(IActivityParameters parameters)
        {
            parameters.Clear();

            // debug mirrors the script state's logging flag as "1" or "0".
            string debug = (ScriptState.Logging) ? "1" : "0";
            parameters.Add(new RNamedNullableValue("typefase", new StringWrapper(_typephase)));
            parameters.Add(new RNamedNullableValue("debug", new StringWrapper(debug)));
            // Same rule as in GroupFinPhase: "0" only for an exact zero, otherwise "1".
            string PSWOD = (SwodWork.Value.HasValue) ? ((decimal.Compare((decimal)SwodWork.Value, 0) == 0) ? "0" : "1") : "1";
            parameters.Add(new RNamedNullableValue("pswod", new StringWrapper(PSWOD)));
            base.OnStarting(parameters);
        }

        #endregion
    }

    // Активность для создания проводок по документу операции
    public sealed class MakeFinDoc : FinPhases
    {
        /// <summary>
        /// Sends "0" as typefase.
        /// </summary>
        public MakeFinDoc(IScriptState scriptState) :
                                   base(scriptState, "0")
        { }

    }

    // Активность для актуализации проводок по документу операции
    public sealed class ActualFinDoc : FinPhases
    {
        /// <summary>
        /// Sends "1" as typefase.
        /// </summary>
        public ActualFinDoc(IScriptState scriptState) : base(scriptState, "1")
        { }
    }

    public sealed class FinPhase : FinPhases
    {
        /// <summary>
        /// Sends "2" as typefase.
        /// </summary>
        public FinPhase(IScriptState scriptState) : base(scriptState, "2")
        { }
    }

}
