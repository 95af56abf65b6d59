/*
 * Declares what an audit component offers: a flag for whether auditing is on, and a script state
 * that is held as a property and also passed to each call. Entry points record different inputs
 * against that state: a single object, a report collection, object references with an expression
 * and parameters, or nothing.
 */
using System.Collections.Generic;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Collection;

namespace QUARATOR.TypeManager.Common
{
    public interface IAuditManager
    {
        bool IsAuditEnable { get; }

        IScriptState ScriptState { get; set; }

        void Audit(object auditObject, IScriptState scriptState);

        void SetAuditComment(string comment);

        /// <summary>
        /// isTypicalPhaseAudit defaults to false, so callers that omit it get the ordinary report
        /// audit.
        /// </summary>
        void AuditReportCollection(IRCollection reportCollection, IReport report, IScriptState scriptState, bool isTypicalPhaseAudit = false);
        void AuditWithoutObjects(IScriptState scriptState);

        void AuditObjectLinksCollection(IList<IBDObjectReference> objectLinksCollection,
            IReport report,
            IScriptState scriptState, string expression, string parametersString);

        bool IsAuditInReportEnabled(string reportShortName);
    }
}
