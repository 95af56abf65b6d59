/*
 * Caches the outcome of a report transition's checker so it is evaluated only on demand. Execute
 * calls Checker.Check only while ReCalculate is set. After a successful call it clears the flag,
 * and later calls return the stored result until a caller sets ReCalculate again. If Check throws,
 * the exception is logged, and the wrapper returns false from then on without calling Check again.
 * A transition with no checker always passes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.CoreActivities.DataGrid
{
    public class RTransionCheckerWrapper
    {
        private RReportTransition _rReportTransition;
        public RReportTransition RReportTransition
        {
            get { return _rReportTransition; }
        }

        /// <summary>
        /// Starts true so that the first Execute evaluates the checker, and callers set it again to
        /// force a fresh check.
        /// </summary>
        public bool ReCalculate { get; set; }
        public RTransionChecker Checker { get; private set; }
        

        public RTransionCheckerWrapper(RReportTransition reportTransition)
        {
            _rReportTransition = reportTransition;
            Checker = reportTransition.TransionChecker;
            ReCalculate = true;
        }

        /// <summary>
        /// Last computed result, which is returned while no recalculation is requested.
        /// </summary>
        private bool _rezult;
        /// <summary>
        /// Latched once Check throws and never reset here. After that, ReCalculate is ignored and
        /// the result stays false.
        /// </summary>
        private bool _error_compile;
        public bool Execute(IList selectedItems, List<ICheckedNamedValue> param, IScriptState scriptState, QUARATOR.Business.Core.IBDObjectReference context)
        {
            if (Checker != null)
            {
                if (ReCalculate && !_error_compile)
                {
                    try
                    {
                        // ReCalculate is cleared only after a successful check, so a check that
                        // throws leaves it set. _error_compile still blocks any retry.
                        _rezult = Checker.Check(selectedItems, param, scriptState, context);
                        ReCalculate = false;
                    }
                    catch (Exception e)
                    {
                        REnvironment.Current.Protocol.PutExceptionMessage(e);
                        _error_compile = true;
                        _rezult = false;
                    }
                }
                return _rezult;
            }
            // With no checker configured, the transition is treated as allowed.
            return true;
        }
    }
}
