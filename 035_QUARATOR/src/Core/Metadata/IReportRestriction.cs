/*
 * Describes a multi-value restriction tied to a report. It carries the mappings from report
 * parameters to attributes and flags for caching and default sorting.
 */
namespace QUARATOR.Core.Metadata {
    using System.Security;
    using System.Security.Permissions;
    using System.Security.Principal;
    using QUARATOR.Business.TypeManager;
    using QUARATOR.Business.TypeManager.Report;
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Common;
    using QUARATOR.Business.Core;

    public interface IReportRestriction : IMultiValueRestriction, IHavePossibleValues {
        IReport Report { get;}
        IReportParameterMappingCollection Mappings { get;}
        bool IsCacheable{get;}
        bool IsDefaultSort { get;}
    }
}
