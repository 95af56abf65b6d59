/*
 * Describes a single-value restriction tied to an editor. It exposes a flag for an external
 * editor, a command line string and a flag for allowing only one instance.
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
    using QUARATOR.Business.Core.AdditionalInfo;

    public interface IEditorValueRestriction : IOneValueRestriction{
        bool IsExternal { get;}
        string CommandLine { get; }
        bool IsOnlyOneInstance { get;}
    }
}
