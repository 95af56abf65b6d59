/*
 * Describes a multi-value restriction defined by an SQL text. It lists the parameter attributes it
 * depends on and has flags for caching and default sorting.
 */
namespace QUARATOR.Core.Metadata {
    using System.Security;
    using System.Security.Permissions;
    using System.Security.Principal;
    using QUARATOR.Business.TypeManager;
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Common;
    using QUARATOR.Business.Core;

    public interface ISQLRestriction : IMultiValueRestriction, IHavePossibleValues {
        string SQL { get;}
        IParameterAttributeCollection DependsFrom { get;}
        bool IsCacheable{get;}
        bool IsDefaultSort { get;}
    }
}
