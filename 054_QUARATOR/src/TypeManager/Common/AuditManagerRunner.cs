/*
 * Runs one audit call as an activity. An RAuditManager creates it, calls one Initialize overload
 * and starts it; when the activity terminates it calls back the matching AuditInActivity overload
 * on that manager. The overload chosen sets the mode and which inputs are held. OnTerminating then
 * picks the call from the mode and from which of the report, report collection or link list are
 * non-null. Initialize must run before Start, because OnTerminating uses the stored manager.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.TypeManager.Common
{
    /// <summary>
    /// RAuditManager casts these values to decimal and sends them as the audit type of the saved
    /// fact; the activity also uses them to choose its branch. No Initialize overload here sets
    /// SingleObjectAudit.
    /// </summary>
    internal enum RAuditTypes
    {
        SingleObjectAudit = 792,
        MultiObjectAuditInReport = 793,
        MultiObjectAuditInTypicalPhase = 794,
        AuditWithoutObjects =795
    }

    internal class RAuditManagerActivity : RBaseActivity
    {
        private object m_Object;
        private IRCollection m_ReportCollection;
        private IReport m_Report;
        private IScriptState m_ExternalScriptState;
        private RAuditManager m_AuditManager;
        private RAuditTypes m_Mode;
        private IList<IBDObjectReference> m_ObjectLinksCollection = null;
        private string m_Expression;
        private string m_ParametersString;

        public RAuditManagerActivity() {}

        internal void Initialize(RAuditManager manager, IScriptState externalScriptState)
        {
            m_AuditManager = manager;
            m_ExternalScriptState = externalScriptState;
            // Base overload: every other overload calls it first and then replaces this default
            // mode.
            m_Mode = RAuditTypes.AuditWithoutObjects;
        }

        internal void Initialize(RAuditManager manager, object obj, IScriptState externalScriptState)
        {
            Initialize(manager, externalScriptState);
            m_Object = obj;
            // No report is stored, so OnTerminating takes the object-or-sequence branch for this
            // mode.
            m_Mode = RAuditTypes.MultiObjectAuditInTypicalPhase;
        }

        internal void Initialize(RAuditManager manager, IRCollection reportCollection, IReport report,
            IScriptState externalScriptState, RAuditTypes auditType = RAuditTypes.MultiObjectAuditInReport)
        {
            Initialize(manager, externalScriptState);
            m_Report = report;
            m_ReportCollection = reportCollection;
            // Passing MultiObjectAuditInTypicalPhase here also stores a report. OnTerminating then
            // routes to the report-collection audit with true as isAuditPlaceTypicalPhase.
            m_Mode = auditType;
        }

        internal void Initialize(RAuditManager manager, IList<IBDObjectReference> objectLinksCollection, IReport report,
            IScriptState externalScriptState, string expression, string parameters)
        {
            Initialize(manager, externalScriptState);
            m_Report = report;
            m_ObjectLinksCollection = objectLinksCollection;
            // Leaves the report collection null, which makes OnTerminating fall through to the
            // object-link audit.
            m_Mode = RAuditTypes.MultiObjectAuditInReport;
            m_Expression = expression;
            m_ParametersString = parameters;
        }

        protected override void OnFinallyStarted()
        {
            // Ends the activity at once, so the audit itself runs from OnTerminating.
            Terminate();
        }

        protected override void OnTerminating()
        {
            try
            {
                if (m_Mode == RAuditTypes.AuditWithoutObjects)
                {
                    m_AuditManager.AuditInActivity(m_ExternalScriptState);
                }
                else if (m_Mode == RAuditTypes.MultiObjectAuditInTypicalPhase)
                {
                    if (m_Report == null)
                        m_AuditManager.AuditInActivity(m_Object, m_ExternalScriptState);
                    else
                        m_AuditManager.AuditInActivity(m_ReportCollection,m_Report,m_ExternalScriptState,true);
                }
                else if (m_Mode == RAuditTypes.MultiObjectAuditInReport)
                {
                    // The report collection wins when both inputs are set; if neither is set,
                    // nothing is audited.
                    if (m_ReportCollection != null)
                        m_AuditManager.AuditInActivity(m_ReportCollection, m_Report, m_ExternalScriptState);
                    else if (m_ObjectLinksCollection != null)
                        m_AuditManager.AuditInActivity(m_ObjectLinksCollection, m_Report, m_ExternalScriptState, m_Expression, m_ParametersString);

                }
            }
            catch(System.Threading.ThreadAbortException)
            {
                // Cancels the abort so the thread keeps running and the references below are still
                // cleared; other exceptions are not caught here.
                System.Threading.Thread.ResetAbort();
            }
            // Drops the collection inputs once the audit is done; the other fields keep their
            // references.
            m_ReportCollection = null;
            m_ObjectLinksCollection = null;
            base.OnTerminating();
        }
    }
}
