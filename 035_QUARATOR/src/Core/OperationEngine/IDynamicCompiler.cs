/*
 * Compiles source code for a given namespace, class name and assembly list, and returns the result
 * as an object.
 */
namespace QUARATOR.Core.OperationEngine {
    using QUARATOR.Core;
    using QUARATOR.Core.EventChannel;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Common;

    public interface IDynamicCompiler {
        object Compile(string code, string namespaceName, string className, string[] assemblies);
    }
}
