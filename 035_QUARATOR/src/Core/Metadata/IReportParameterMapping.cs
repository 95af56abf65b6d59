/*
 * Pairs one report parameter with one attribute, so each mapping links a single report input to a
 * single attribute.
 */
namespace QUARATOR.Core.Metadata {
    using System;
    using System.Security;
    using System.Security.Permissions;
    using System.Security.Principal;
    using QUARATOR.Business.TypeManager;
    using QUARATOR.Business.TypeManager.Report;
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Common;
    using QUARATOR.Business.Core;

    public interface IReportParameterMapping {
        IReportParameter ReportParameter { get;}
        IAttribute Attribute { get;}
    }
}
