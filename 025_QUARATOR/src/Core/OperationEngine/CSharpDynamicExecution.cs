/*
 * Compiles C# source text into an in-memory assembly with CodeDOM, referencing each given assembly
 * by its file location. On success the loaded assembly is returned. Any compiler error becomes an
 * RCompileException that carries the source and the full diagnostic list.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.CodeDom.Compiler;
using Microsoft.CSharp;
using QUARATOR.Common;

namespace QUARATOR.Core.OperationEngine
{
    public class CSharpDynamicExecution
    {
        public CSharpDynamicExecution()
        {
        }

        public Assembly Compile(string code, HashSet<Assembly> assemblies)
        {
            // A null code string or reference set fails at once; an empty set is allowed.
            if (code == null || assemblies == null)
                throw new ArgumentNullException();

            CompilerResults compRes = null;

            using (CSharpCodeProvider provider = new CSharpCodeProvider())
            {
                CompilerParameters compParams = new CompilerParameters();
                compParams.GenerateInMemory = true;
                compParams.IncludeDebugInformation = false;

                foreach (Assembly item in assemblies)
                {
                    compParams.ReferencedAssemblies.Add(item.Location);
                }

                compRes = provider.CompileAssemblyFromSource(compParams, code);
            }

            // HasErrors ignores warnings, so source that produces only warnings still yields an
            // assembly.
            if (compRes.Errors.HasErrors)
                throw new RCompileException(code, compRes.Errors);

            return compRes.CompiledAssembly;
        }

    }
}
