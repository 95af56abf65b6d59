/*
 * Supplies derived classes with the assemblies referenced by the assembly that contains this
 * class. It also builds a block of using directives from the public, non-nested types' namespaces
 * in those assemblies, minus a list of excluded namespace fragments. The three results are built
 * lazily in a chain: UsingText comes from the namespaces, and the namespaces come from the
 * assemblies. Each is cached in a static field, so all instances and derived classes share one
 * copy that is computed on first use and never rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.CodeDom.Compiler;
using Microsoft.CSharp;
using QUARATOR.Common;

namespace QUARATOR.Core.OperationEngine
{
    /// <summary>
    /// Класс для специфических условий выполнения операций
    /// </summary>
    /// <remarks>
    /// Чтобы отследить собственно компиляцию, смотрите CSharpDynamicExecution.Compile
    /// </remarks>
    public abstract class UserDynamicCompiling
    {
        /// <summary>
        /// A null cache means not yet built. Each getter fills its field only after a full build,
        /// so a build that throws leaves the field null and the next access retries.
        /// </summary>
        private static HashSet<string> m_NamespacesOfReferencedAssemblies;
        private static HashSet<Assembly> m_ReferencedAssemblies;
        private static string m_UsingText;

        public UserDynamicCompiling()
        {
        }

        private string GetUsingText()
        {
            string result = m_UsingText;

            if (result == null)
            {
                var usingText = new StringBuilder();
                foreach (string strUsing in NamespacesOfReferencedAssemblies)
                {
                    if (!string.IsNullOrEmpty(strUsing))
                        usingText.Append("using " + strUsing + ";");
                }
                usingText.AppendLine(string.Empty);

                result = usingText.ToString();
                m_UsingText = result;
            }

            return result;
        }

        /// <summary>
        /// Группа заголовков using, для всех добавленных классов
        /// </summary>
        public string UsingText
        {
            get
            {
                // The first read triggers the whole chain, including loading every referenced
                // assembly and scanning all its types.
                return GetUsingText();
            }
        }

        private HashSet<string> GetNamespacesOfReferencedAssemblies()
        {
            var result = m_NamespacesOfReferencedAssemblies;

            if (result == null)
            {
                result = new HashSet<string>();

                foreach (Assembly assemblyCur in ReferencedAssemblies)
                {
                    // GetTypes throws ReflectionTypeLoadException when any type in the assembly
                    // cannot be loaded, which stops the whole build.
                    Type[] ts = assemblyCur.GetTypes();
                    foreach (Type type in ts)
                    {
                        // type.Namespace is null for types in the global namespace; such types
                        // are skipped.
                        if (!type.IsNested && !type.IsNotPublic && type.Namespace != null && type.Namespace.IndexOf("System.Runtime") <= -1
                            && type.Namespace.IndexOf("System.Security") <= -1
                            && type.Namespace.IndexOf("System.Windows") <= -1
                            && type.Namespace.IndexOf("System.IO") <= -1
                            && type.Namespace.IndexOf("System.Data") <= -1
                            && type.Namespace.IndexOf("System.Net") <= -1
                            && type.Namespace.IndexOf("System.Xml") <= -1
                            && type.Namespace.IndexOf("System.Diagnostics") <= -1
                            && type.Namespace.IndexOf("System.Deployment") <= -1
                            && type.Namespace.IndexOf("System.Web") <= -1
                            && type.Namespace.IndexOf("System.Configuration") <= -1
                            && type.Namespace.IndexOf("System.CodeDom") <= -1
                            && type.Namespace.IndexOf("System.Media") <= -1
                            && type.Namespace.IndexOf("System.ComponentModel") <= -1
                            && type.Namespace.IndexOf("System.Threading") <= -1
                            && type.Namespace.IndexOf("System.Timers") <= -1
                            && type.Namespace.IndexOf("QUARATOR.View") <= -1
                            && type.Namespace.IndexOf("QUARATOR.Unity") <= -1
                            && type.Namespace.IndexOf("QUARATOR.Gupta") <= -1
                            && type.Namespace.IndexOf("QUARATOR.Event") <= -1
                            && type.Namespace.IndexOf("QUARATOR.Composite") <= -1
                            && type.Namespace.IndexOf("QUARATOR.Controls") <= -1
                            && type.Namespace.IndexOf("QUARATOR.CYDALIX") <= -1
                            && !(type.Namespace.IndexOf("QUARATOR.") > -1 && type.Namespace.IndexOf(".Service") > -1)
                            && type.Namespace.IndexOf("Oracle") <= -1
                            && type.Namespace.IndexOf("XamlGeneratedNamespace") <= -1
                            && type.Namespace.IndexOf("Microsoft.") <= -1)
                        {
                            // The filter tests for substrings anywhere in the namespace with
                            // IndexOf, so System.IO also drops System.IO.Compression and any
                            // namespace that merely contains that text. A namespace containing
                            // QUARATOR. is dropped if it also contains .Service anywhere:
                            // QUARATOR.Core.Services is excluded while QUARATOR.Core is kept. The
                            // HashSet keeps each surviving namespace once, however many types
                            // share it.
                            result.Add(type.Namespace);
                        }
                    }
                }

                m_NamespacesOfReferencedAssemblies = result;
            }

            return result;
        }

        private HashSet<Assembly> GetReferencedAssemblies()
        {
            HashSet<Assembly> result = m_ReferencedAssemblies;

            if (result == null)
            {
                result = new HashSet<Assembly>();
                // Only the direct references recorded in this assembly's metadata are loaded; this
                // assembly itself and the references of those assemblies are not added.
                // Assembly.Load throws if a referenced assembly cannot be found.
                var _assembly = Assembly.GetExecutingAssembly();
                AssemblyName[] assemblies = _assembly.GetReferencedAssemblies();
                foreach (AssemblyName item in assemblies)
                {
                    var refAssembly = Assembly.Load(item);
                    result.Add(refAssembly);
                }

                m_ReferencedAssemblies = result;
            }

            return result;
        }

        /// <summary>
        /// Группа пространств имен всех добавленных в компиляцию сборок
        /// </summary>
        protected HashSet<string> NamespacesOfReferencedAssemblies
        {
            get
            {
                return GetNamespacesOfReferencedAssemblies();
            }
        }

        /// <summary>
        /// Ссылки на все добавленные в компиляцию сборки.
        /// </summary>
        /// <remarks>Эти сборки необходимо добавить в параметры компилируемого класса.</remarks>
        protected HashSet<Assembly> ReferencedAssemblies
        {
            get
            {
                return GetReferencedAssemblies();
            }
        }
    }
}
