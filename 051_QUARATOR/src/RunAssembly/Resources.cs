/*
 * Strongly typed access to the string table embedded under the base name RunAssembly.Resources. A
 * ResourceManager is created on first use and cached in a static field. Each string property
 * fetches the entry whose key equals the property's own name, using the culture in Culture or,
 * while that is null, the calling thread's current UI culture. RunDll reads the same table through
 * ResourceManager, passing the names of its RunDllResourceCodes members as keys, so those names
 * and the keys in the table must stay in step. A key that is absent from the table comes back as
 * null rather than throwing.
 */
#pragma warning disable 1591

namespace RunAssembly
{
    using System.Reflection;
    using System.Runtime.CompilerServices;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        /// <summary>
        /// Filled on the first read of ResourceManager. The null check and the assignment in that
        /// getter take no lock, so two threads arriving together can each build a manager, and the
        /// later write wins. RunDll.GetResourceString puts its own lock around every lookup it
        /// makes.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Stays null unless Culture is set, and a null culture makes every lookup use the calling
        /// thread's CurrentUICulture. RunDll's helper calls GetString without a culture argument,
        /// so setting Culture here does not change the text that helper receives.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the manifest resource name compiled into this
                    // assembly. A mismatch does not fail here; it surfaces as
                    // MissingManifestResourceException on the first GetString call.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RunAssembly.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        /// Every property below follows one pattern: the key passed to GetString is the property's
        /// own name. Renaming a property without renaming the entry in the table makes that
        /// property return null.
        /// </summary>
        internal static string GUPTA_SQLINI {
            get {
                return ResourceManager.GetString("GUPTA_SQLINI", resourceCulture);
            }
        }
        
        internal static string GUPTA_LOADIMAGES {
            get {
                return ResourceManager.GetString("GUPTA_LOADIMAGES", resourceCulture);
            }
        }
        
        internal static string GUPTA_INITIALIZE {
            get {
                return ResourceManager.GetString("GUPTA_INITIALIZE", resourceCulture);
            }
        }
        
        internal static string GUPTA_CONFIGUSING {
            get {
                return ResourceManager.GetString("GUPTA_CONFIGUSING", resourceCulture);
            }
        }
        
        internal static string GUPTA_GCMODE {
            get {
                return ResourceManager.GetString("GUPTA_GCMODE", resourceCulture);
            }
        }
        
        internal static string GUPTA_NOPARAMETER_INCONFIG {
            get {
                return ResourceManager.GetString("GUPTA_NOPARAMETER_INCONFIG", resourceCulture);
            }
        }
        
        internal static string GUPTA_INIT_OK {
            get {
                return ResourceManager.GetString("GUPTA_INIT_OK", resourceCulture);
            }
        }
        
        internal static string GUPTA_CONNECTIONPOOL_INIT {
            get {
                return ResourceManager.GetString("GUPTA_CONNECTIONPOOL_INIT", resourceCulture);
            }
        }
        
        internal static string GUPTA_TNSNAME {
            get {
                return ResourceManager.GetString("GUPTA_TNSNAME", resourceCulture);
            }
        }
        
        internal static string GUPTA_CONNECTIONPOOL_INIT_OK {
            get {
                return ResourceManager.GetString("GUPTA_CONNECTIONPOOL_INIT_OK", resourceCulture);
            }
        }
        
        internal static string GUPTA_CLOSING {
            get {
                return ResourceManager.GetString("GUPTA_CLOSING", resourceCulture);
            }
        }
        
        internal static string GUPTA_LOADEDIMAGES {
            get {
                return ResourceManager.GetString("GUPTA_LOADEDIMAGES", resourceCulture);
            }
        }
        
        internal static string GUPTA_DIRPICTURES_INVALID {
            get {
                return ResourceManager.GetString("GUPTA_DIRPICTURES_INVALID", resourceCulture);
            }
        }
        
        internal static string GUPTA_CLEARLOCALOPERDATE {
            get {
                return ResourceManager.GetString("GUPTA_CLEARLOCALOPERDATE", resourceCulture);
            }
        }
        
        internal static string GUPTA_NEWMESSAGE {
            get {
                return ResourceManager.GetString("GUPTA_NEWMESSAGE", resourceCulture);
            }
        }
        
        internal static string GUPTA_NEWOPERATIONMESSAGE {
            get {
                return ResourceManager.GetString("GUPTA_NEWOPERATIONMESSAGE", resourceCulture);
            }
        }
        
        /// <summary>
        /// The two memory entries are format strings filled by RunDll.CollectGarbageObjects: the
        /// before-collection one receives the byte count and a newline, the after-collection one
        /// only the byte count.
        /// </summary>
        internal static string GUPTA_MEM_BEFORE_GC {
            get {
                return ResourceManager.GetString("GUPTA_MEM_BEFORE_GC", resourceCulture);
            }
        }
        
        internal static string GUPTA_MEM_AFTER_GC {
            get {
                return ResourceManager.GetString("GUPTA_MEM_AFTER_GC", resourceCulture);
            }
        }
        
        internal static string GUPTA_EMPTYWORKINGSET {
            get {
                return ResourceManager.GetString("GUPTA_EMPTYWORKINGSET", resourceCulture);
            }
        }
        
        internal static string GUPTA_OPERATIONEVENT {
            get {
                return ResourceManager.GetString("GUPTA_OPERATIONEVENT", resourceCulture);
            }
        }
        
        /// <summary>
        /// The four phase-result entries are format strings filled by RunDll.GetRezult. The first
        /// takes a phase id and an operation id; the second, third and fourth each take a text
        /// followed by its length.
        /// </summary>
        internal static string GUPTA_PHASERESULT_1 {
            get {
                return ResourceManager.GetString("GUPTA_PHASERESULT_1", resourceCulture);
            }
        }
        
        internal static string GUPTA_PHASERESULT_2 {
            get {
                return ResourceManager.GetString("GUPTA_PHASERESULT_2", resourceCulture);
            }
        }
        
        internal static string GUPTA_PHASERESULT_3 {
            get {
                return ResourceManager.GetString("GUPTA_PHASERESULT_3", resourceCulture);
            }
        }
        
        internal static string GUPTA_PHASERESULT_4 {
            get {
                return ResourceManager.GetString("GUPTA_PHASERESULT_4", resourceCulture);
            }
        }
        
        internal static string GUPTA_PHASESTART {
            get {
                return ResourceManager.GetString("GUPTA_PHASESTART", resourceCulture);
            }
        }
        
        internal static string GUPTA_ACTIVITYSTART {
            get {
                return ResourceManager.GetString("GUPTA_ACTIVITYSTART", resourceCulture);
            }
        }
    }
}
#pragma warning restore 1591
