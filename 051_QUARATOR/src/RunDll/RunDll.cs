/*
 * Exposes to a COM host a bridge that builds, starts and reports on .NET screens and activities
 * inside the host's process. InitializeGupta2NetBridge2 must run first: it prepares the WPF
 * Application, turns the sectioned config file into configuration sections, registers services and
 * starts the application activity. InitializeSQLSession then opens the connection pool on a
 * separate STA thread, and StartForm waits for that thread before it builds a phase from an
 * assembly, class and method named by the caller. GetRezult returns the phase's output values and
 * errors as delimited strings, and Dispose ends the phase. Static fields hold process-wide state
 * shared by all instances, while the per-phase fields belong to one instance.
 */
namespace RunDll
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using System.Windows.Markup;
    using System.Configuration;
    using System.IO;
    using QUARATOR.Common;
    using QUARATOR.Activity.OperationEngine;
    using QUARATOR.Activity.Core;
    using System.Security.Permissions;
    using System.Windows.Media;
    using System.Windows.Interop;
    using System.Text.RegularExpressions;
    using System.Drawing;
    using QUARATOR.Protocol.Core;
    using QUARATOR.Core.Extensions;
    using QUARATOR.BankOperation;
    using System.Security.Cryptography;
    using System.Runtime;
    using QUARATOR.Business.BankTopology;
    using QUARATOR.Business.BankOperation;
    using System.Diagnostics;
    using QUARATOR.Activity.Application;
    using QUARATOR.Application;
    using QUARATOR.Configuration.Core;
    using QUARATOR.WindowsAPI;
    using QUARATOR.Activity.Event;
    using QUARATOR.Common.CRDRReport;
    using QUARATOR.Controls;
    using QUARATOR.Core;
    using QUARATOR.Core.Event;
    using QUARATOR.Core.EXE;
    using QUARATOR.Core.GuptaInterop;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Core.Security;
    using QUARATOR.Orm.Reports.Core;
    using QUARATOR.CYDALIX;
    using QUARATOR.SaveProvider.Core;
    using QUARATOR.Security.Core;
    using QUARATOR.Unity.Core;

    /// <summary>
    /// Класс, предназначенный для запуска .Net-кода Gupta-модулями
    /// </summary>
    [ComDefaultInterface(typeof(IRunDllInterfase)),
     Guid("20061964-1380-0070-0000-111111111111")]
    public class RunDll : IRunDllInterfase
    {
        /// <summary>
        /// Only the member names matter: GetResourceString passes code.ToString() as the lookup
        /// key, so each name must equal a key in the embedded string table, and the numeric values
        /// are never used.
        /// </summary>
        enum RunDllResourceCodes : int
        {
            GUPTA_SQLINI,
            GUPTA_LOADIMAGES,
            GUPTA_INITIALIZE,
            GUPTA_CONFIGUSING,
            GUPTA_GCMODE,
            GUPTA_NOPARAMETER_INCONFIG,
            GUPTA_INIT_OK,
            GUPTA_CONNECTIONPOOL_INIT,
            GUPTA_TNSNAME,
            GUPTA_CONNECTIONPOOL_INIT_OK,
            GUPTA_CLOSING,
            GUPTA_LOADEDIMAGES,
            GUPTA_DIRPICTURES_INVALID,
            GUPTA_CLEARLOCALOPERDATE,
            GUPTA_NEWMESSAGE,
            GUPTA_NEWOPERATIONMESSAGE,
            GUPTA_MEM_BEFORE_GC, 
            GUPTA_MEM_AFTER_GC,
            GUPTA_EMPTYWORKINGSET,
            GUPTA_OPERATIONEVENT,
            GUPTA_PHASERESULT_1,
            GUPTA_PHASERESULT_2,
            GUPTA_PHASERESULT_3,
            GUPTA_PHASERESULT_4,
            GUPTA_PHASESTART,
            GUPTA_ACTIVITYSTART,
            GUPTA_LOGOPATH,
            GUPTA_TERMINALSESSION
        }

        /// <summary>
        /// Delimits the name and value pieces parsed in StartForm and the values written by
        /// GetRezult. It is three broken-bar characters, built anew on every read.
        /// </summary>
        private static string ParamSeparator
        {
            get 
            { 
                return new string('¦', 3);
            }
        }

        /// <summary>
        /// Written by GetRezult in place of a parameter whose value is null or serializes to an
        /// empty string, so the caller still receives one slot per parameter.
        /// </summary>
        private static string ParameterEmptyValue
        {
            get 
            { 
                return new string('~', 3);
            }
        }

        /// <summary>
        /// Set to true only at the end of a StartForm call that raised no exception. GetRezult and
        /// Dispose branch on it, and Start returns it.
        /// </summary>
        private bool m_bStarted;
        /// <summary>
        /// Error code and message captured by StartForm's catch block; GetRezult hands them back
        /// when the phase did not start.
        /// </summary>
        private string m_sError;
        private string m_sErrorParams;

        /// <summary>
        /// Set only on the method-invocation path, for a class that does not implement IActivity;
        /// Dispose disposes it.
        /// </summary>
        private IRVisualPhase m_PhaseObject;

        /// <summary>
        /// The activity-based phase while it runs. PhaseActivity_Terminated swaps it to null
        /// atomically, and Dispose polls for that null as its sign that termination has finished.
        /// </summary>
        private IActivity m_PhaseActivityObject;
        /// <summary>
        /// Parameters parsed from the caller's string in StartForm. On the activity path they also
        /// receive the activity's property values when it terminates, and GetRezult serializes them
        /// back in the same order.
        /// </summary>
        private RNamedNullableValueListBase m_PhaseActivityParameters;
        /// <summary>
        /// The exact delegate subscribed to Terminated is kept so that the same instance can be
        /// unsubscribed later.
        /// </summary>
        private TerminateEventHandler m_PhaseActivityTerminated;
        /// <summary>
        /// Hidden placeholder control created for activity phases. StartForm returns its handle,
        /// and PhaseActivity_Terminated disposes it on the WPF dispatcher thread.
        /// </summary>
        private System.Windows.Forms.Control m_ActivityPhaseWindow;


        /// <summary>
        /// Script state of the current phase, built by StartForm from the operation string.
        /// GetRezult reads its errors, and PhaseActivity_Terminated closes it.
        /// </summary>
        private ScriptState m_SS;
        /// <summary>
        /// Taken from the ParametersAsCollectionAttribute on the invoked method. True passes the
        /// whole parameter list as the second argument; false passes one value per parameter.
        /// </summary>
        private bool m_bAsParametersCollection;

        /// <summary>
        /// Static and created at most once per process, by InitializeSQLSession. StartForm joins
        /// it. SetSQLTrace, SetOperationEvent and SetOperationDocumentEvent test it for null to
        /// learn whether session setup has at least been started.
        /// </summary>
        private static Thread m_InitializeSQLSessionThread;
        /// <summary>
        /// Application-level activity started by InitializeGupta2NetBridge2. CloseGupta2NetBridge
        /// clears it, and the garbage-collection timer does nothing while it is null.
        /// </summary>
        private static IActivity m_ApplicationActivity;

        /// <summary>
        /// Set through SetSQLTrace. When it is true before the connection section is built,
        /// InitConnectionParametersSection forces SQL tracing on, whatever the config says.
        /// </summary>
        private static bool m_SQLTrace;

        /// <summary>
        /// Reflection handles into private fields of the dispatcher operation and into the
        /// unload-broadcast method. Hooks_OperationPosted looks them up once and reuses them for
        /// every later operation.
        /// </summary>
        private static FieldInfo g_fi_method;
        private static MethodInfo g_miBroadcastUnloadedEvent;
        private static FieldInfo g_fi_args;

        /// <summary>
        /// Fires every 30 seconds on a thread-pool thread. SetOperationEvent requests a pass
        /// through the flag below, and CloseGupta2NetBridge waits on the finished flag for a
        /// running pass to end.
        /// </summary>
        private static System.Threading.Timer g_GarbageCollectorTimer;
        private static bool g_NeedGarbageCollect;
        /// <summary>
        /// False only while a collection pass runs. Its default is false, and
        /// InitializeGupta2NetBridge2 is what first sets it to true, so CloseGupta2NetBridge must
        /// follow a successful initialization or its wait loop never ends.
        /// </summary>
        private static bool g_GarbageCollectFinished;

        /// <summary>
        /// Объект приложения WPF
        /// </summary>
        private static System.Windows.Application m_Application;
        /// <summary>
        /// Current directory captured on the first initialization. StartForm restores it when the
        /// process directory has changed in the meantime.
        /// </summary>
        private static string m_ApplicationDirectory;

        /// <summary>
        /// Reader over the config file passed to InitializeGupta2NetBridge2.
        /// InitConnectionParametersSection reads from it, and the session thread sets it to null
        /// once the pool is up, so the connection section can be built only once per
        /// initialization.
        /// </summary>
        private static QUARATOR.Core.GuptaInterop.RConfigFileReader m_ConfigReader;

        /// <summary>
        /// Resolved once, from the ids in the first operation string StartForm receives, and reused
        /// for every later phase in the process.
        /// </summary>
        private static IUser g_User;
        private static IWorkstation g_WorkPlace;
        private static IDepartment g_OwnerDivision;

        static RunDll()
        {
            // Runs once, before the first use of the class. When the application base directory is
            // on a network drive, or its root is one that DriveInfo rejects with ArgumentException
            // (a UNC share root, for example), shadow copying is switched on for the domain.
            // Assemblies loaded after that point then execute from cached copies instead of the
            // original files.
            bool isDriveError = false;
            AppDomain currentDomain = AppDomain.CurrentDomain;
            string baseDirectory = currentDomain.BaseDirectory;
            string pathRoot = Path.GetPathRoot(baseDirectory);
            try
            {
                DriveInfo di = new DriveInfo(pathRoot);
                if (di.DriveType == DriveType.Network)
                {
                    isDriveError = true;
                }
            }
            catch (ArgumentException)
            {
                isDriveError = true;
            }
            if (isDriveError == true)
            {
                currentDomain.SetShadowCopyFiles();
            }
        }

        private static void CurrentDomain_AssemblyLoaded(object sender, AssemblyLoadEventArgs args)
        {
            // Subscribed only in debug mode. For each loaded assembly whose simple name contains
            // the project's namespace prefix, compared without regard to case, it logs the name,
            // the file path and the file version.
            string name = args.LoadedAssembly.GetName().Name;
            if (name.Contains("QUARATOR", StringComparison.InvariantCultureIgnoreCase))
            {
                FileVersionInfo fileInfo = FileVersionInfo.GetVersionInfo(args.LoadedAssembly.Location);
                StringBuilder messageBuilder = new StringBuilder();
                messageBuilder.AppendLine(string.Format("Загружена сборка: {0}", name));
                messageBuilder.AppendLine(string.Format("Путь к файлу: {0}", args.LoadedAssembly.Location));
                messageBuilder.AppendLine(string.Format("Версия файла: {0}", fileInfo.FileVersion));
                REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.DEBUG, messageBuilder.ToString());
            }
        }

        /// <summary>
        /// Конструктор объекта DLL для серверов БД
        /// </summary>
        public RunDll()
        {
            // Instances reset only the per-phase fields; all environment state lives in statics
            // prepared by the initialization methods.
            m_bStarted = false;

            m_PhaseObject = null;
            m_bAsParametersCollection = false;
        }

        /// <summary>
        /// Получение строкового ресурса
        /// </summary>
        /// <param name="code">Код ресурса для загрузки</param>
        /// <returns>Загруженное строковое представление ресурса</returns>
        private static string GetResourceString(RunDllResourceCodes code)
        {
            string resourceString = null;

            // The lock on the type object serializes lookups coming from the caller's thread, the
            // session thread and the timer thread, all of which log through this helper.
            lock (typeof(RunDll))
            {
                resourceString = RunAssembly.Resources.ResourceManager.GetString(code.ToString());
                // ReleaseAllResources closes the manager's open resource sets after every read, so
                // each lookup loads the set again. The string already fetched stays valid.
                RunAssembly.Resources.ResourceManager.ReleaseAllResources();
            }

            // Null when the key is missing. Callers that pass the result to string.Format or to
            // new Uri then throw ArgumentNullException.
            return resourceString;
        }

        public bool InitializeGupta2NetBridge(string sConfigFile, string login, int nGuptaMDI, int nGuptaMDIClient, string dbName, string udpGroupAddress)
        {
            // Keeps UDP event handling enabled by passing "N" as the disable flag.
            return InitializeGupta2NetBridge2(sConfigFile, login, nGuptaMDI, nGuptaMDIClient, dbName, udpGroupAddress, "N");
        }

        /// <summary>
        /// Process-wide initialization. Only the WPF setup block is guarded by m_Application. The
        /// configuration, service registrations, application activity, event subscription,
        /// exception handler and timer that follow run again on every call.
        /// </summary>
        public bool InitializeGupta2NetBridge2(string sConfigFile, string login, int nGuptaMDI, int nGuptaMDIClient, string dbName, string udpGroupAddress, string disableUDPMessages)
        {
            // Dependency-property metadata can be overridden only once per type, and a second
            // OverrideMetadata for the same type throws, so this block must run a single time.
            if (m_Application == null)
            {
                m_ApplicationDirectory = Environment.CurrentDirectory;
                // Only one Application may exist in an AppDomain, so an existing one is reused
                // instead of constructing another.
                if (System.Windows.Application.Current == null)
                {
                    m_Application = new System.Windows.Application();
                }
                else
                {
                    m_Application = System.Windows.Application.Current;
                }

                // With explicit shutdown the Application stays alive when its last WPF window
                // closes; nothing in this class calls Shutdown.
                m_Application.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                // WPF elements default to en-US for formatting in bindings. Overriding
                // LanguageProperty on FrameworkElement makes every element use the current
                // culture's IETF tag instead.
                XmlLanguage lang = XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
                FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(lang));

                // Установка общего стиля для всех элементов управления
                Uri errorTemplateUri = new Uri("/QUARATOR.Core;Component/Resources/ErrorTemplate.xaml", UriKind.Relative);
                ResourceDictionary errorTemplateDictionary = (ResourceDictionary)System.Windows.Application.LoadComponent(errorTemplateUri);
                System.Windows.Controls.ControlTemplate errorTemplate = (System.Windows.Controls.ControlTemplate)errorTemplateDictionary["DefaultErrorTemplate"];
                // Sealing makes the template immutable, so this one instance can serve as the
                // default Validation.ErrorTemplate of every element.
                if (errorTemplate != null)
                {
                    errorTemplate.Seal();
                    System.Windows.Controls.Validation.ErrorTemplateProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(errorTemplate));
                }

                // Иконка для кастомных форм
                Uri logoUri = new Uri(GetResourceString(RunDllResourceCodes.GUPTA_LOGOPATH), UriKind.RelativeOrAbsolute);
                // The logo URI text comes from the string table. Freezing the loaded frame makes
                // it usable from threads other than the one that created it, before it is stored
                // as the LogoImage application resource.
                System.Windows.Media.Imaging.BitmapFrame logoBitmapFrame = System.Windows.Media.Imaging.BitmapFrame.Create(logoUri);
                logoBitmapFrame.Freeze();
                m_Application.Resources.Add("LogoImage", logoBitmapFrame);
                // Большая разница в производительности с включенным кэшированием
                RenderOptions.CachingHintProperty.OverrideMetadata(typeof(DrawingBrush), new UIPropertyMetadata(CachingHint.Cache));
                RenderOptions.CachingHintProperty.OverrideMetadata(typeof(VisualBrush), new UIPropertyMetadata(CachingHint.Cache));
                RenderOptions.CachingHintProperty.OverrideMetadata(typeof(ImageBrush), new UIPropertyMetadata(CachingHint.Cache));
            }

            try
            {
                string errorMessage = null;

                AppDomain hostDomain = AppDomain.CurrentDomain;
                AppDomainSetup hostDomainInfo = hostDomain.SetupInformation;

                System.Windows.Forms.Application.EnableVisualStyles();

                // A missing application config file only produces a message box, and
                // initialization continues. The settings below are read from sConfigFile, not from
                // this file.
                FileInfo fileInfo = new FileInfo(hostDomainInfo.ConfigurationFile);
                if (!fileInfo.Exists)
                {
                    errorMessage = "Не найден конфигурационный файл " + hostDomainInfo.ConfigurationFile;
                    System.Windows.Forms.MessageBox.Show(errorMessage, "Ошибка запуска", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                m_ConfigReader = new QUARATOR.Core.GuptaInterop.RConfigFileReader();
                QUARATOR.Core.GuptaInterop.RConfigFileReader reader = m_ConfigReader;
                // Load must succeed before any GetValue call. A failure here lands in the catch
                // below, which shows and logs the message and rethrows it to the caller.
                reader.Load(sConfigFile);
                RProtocolSection protocolSection = null;
                if (protocolSection == null)
                {
                    // A missing FILE_PROTOCOL defaults to "Y" and a missing DIR_PROTOCOL to the
                    // application base directory. The section reaches the configuration manager
                    // before the first protocol message below is written.
                    protocolSection = new RProtocolSection();
                    protocolSection.FileProtocol = reader.GetValue("PROTOCOL", "FILE_PROTOCOL");
                    protocolSection.DebugProtocol = reader.GetValue("PROTOCOL", "DEBUG_PROTOCOL");
                    protocolSection.Path = reader.GetValue("PROTOCOL", "DIR_PROTOCOL");
                    protocolSection.UseOuterLogger = reader.GetValue("PROTOCOL", "USE_OUTER_LOGGER");
                    protocolSection.LogConfigFileName = reader.GetValue("PROTOCOL", "LOG_CONFIG_FILENAME");

                    if (string.IsNullOrEmpty(protocolSection.FileProtocol))
                    {
                        protocolSection.FileProtocol = "Y";
                    }

                    if (string.IsNullOrEmpty(protocolSection.Path))
                    {
                        protocolSection.Path = AppDomain.CurrentDomain.BaseDirectory;
                    }

                    RConfigurationManager.SetProtocolSection(protocolSection);
                }

                // Three directory sections are built from the config sections Dirs, Reports and
                // COMMON. InitConnectionParametersSection later looks up the DirPICTURES entry in
                // the first of them.
                RApplicationDirectoriesSection directoriesSection = CreateApplicationDirectoriesSection("Dirs", reader);
                RConfigurationManager.SetApplicationDirectoriesSection(directoriesSection);

                directoriesSection = CreateApplicationDirectoriesSection("Reports", reader);
                RConfigurationManager.SetRepotSection(directoriesSection);

                directoriesSection = CreateApplicationDirectoriesSection("COMMON", reader);
                RConfigurationManager.SetCommonSection(directoriesSection);

                UnityRun unityRun = new UnityRun();
                unityRun.Run();

                if (string.Compare(disableUDPMessages, "Y", true) == 0)
                {
                    // Регистрируем фиктивный объект поставщика событий, который ничего не делает
                    // и не приводит к созданию объекта сетевого интерфейса
                    ServiceLocator.Instance.RegisterInstance<IEventManager>(new RBaseEventManager());
                }

                // The one environment object is registered under both interfaces, so resolving
                // either interface yields the same instance.
                REnvironment env = REnvironment.Current;
                ServiceLocator.Instance.RegisterInstance<IEnvironment>(env);
                ServiceLocator.Instance.RegisterInstance<IEnvironmentInitiaizer>(env);

                env.ConfigFile = new FileInfo(sConfigFile);

                try
                {
                    // Если уже до этого был зарегистрирован поставщик событий
                    // Сделано так специально для отладки программ в среде MS VS
                    // Для запуска ОС ПС&T из этой среды следует зарегистрировать 
                    // RTestEventManager в конфигурационном файле ServicePool
                    ServiceLocator.Instance.Resolve<IEventManager>();
                }
                catch (ResolutionFailedException)
                {
                    // If nothing was registered earlier, the same do-nothing manager is installed
                    // here, so an event manager is registered before the application activity
                    // starts.
                    ServiceLocator.Instance.RegisterInstance<IEventManager>(new RBaseEventManager());
                }

                // The theme name is compared without regard to case, and only "AeroLite" adds a
                // dictionary. Because it is appended to MergedDictionaries, its keys take
                // precedence over those of earlier merged dictionaries.
                if (string.Compare(REnvironment.Current.ThemeName, "AeroLite", true) == 0)
                {
                    Uri uri = new Uri("/QUARATOR.Core;Component/Resources/AeroLiteResources.xaml", UriKind.Relative);
                    ResourceDictionary dictionary = (ResourceDictionary)System.Windows.Application.LoadComponent(uri);
                    m_Application.Resources.MergedDictionaries.Add(dictionary);
                }


                REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.DEBUG, GetResourceString(RunDllResourceCodes.GUPTA_INITIALIZE));
                RProtocolManager.Current.PutMessage(RProtocolMessageTypes.DEBUG, string.Format("Security: Приложение запущено в режиме: {0}", AppDomain.CurrentDomain.IsFullyTrusted ? "FullTrust" : "PartialTrust"));
                // The presence of a fixed marker file switches the environment to debug mode.
                // IsDebug can also already be true from the environment itself; in either case
                // only assemblies loaded after the next subscription are logged.
                fileInfo = new FileInfo(@"C:\ps&t_debug.set");
                if (fileInfo.Exists)
                {
                    env.IsDebug = true;
                }
                if (env.IsDebug == true)
                {
                    AppDomain.CurrentDomain.AssemblyLoad += new AssemblyLoadEventHandler(CurrentDomain_AssemblyLoaded);
                }
                if (string.Compare(disableUDPMessages, "Y", true) == 0)
                {
                    REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.INFORMATION, "Event Manager: Обработка UDP-сообщений запрещена");
                }
                REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.INFORMATION, string.Format(GetResourceString(RunDllResourceCodes.GUPTA_CONFIGUSING), sConfigFile));

                // In a remote session, deferred scrolling is turned on for every DataGrid, so the
                // grid's content is updated when the scroll thumb is released rather than
                // continuously while it is dragged.
                if (REnvironment.Current.IsRemoteMachine == true)
                {
                    REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.DEBUG, GetResourceString(RunDllResourceCodes.GUPTA_TERMINALSESSION));
                    ScrollViewer.IsDeferredScrollingEnabledProperty.OverrideMetadata(typeof(System.Windows.Controls.DataGrid), new FrameworkPropertyMetadata(true));
                }

                // Every operation posted to the WPF dispatcher now passes through
                // Hooks_OperationPosted, which can abort certain unload broadcasts before they
                // run.
                m_Application.Dispatcher.Hooks.OperationPosted += Hooks_OperationPosted;

                if (env.IsDebug == true)
                {
                    GraphicRenderCapability capability = REnvironment.Current.RenderCapability;
                    // Debug only: the render capability is turned into display text through a
                    // lookup built from the enum, and a value missing from that dictionary makes
                    // the indexer throw, which aborts initialization.
                    IDictionary<GraphicRenderCapability, string> dictionary = EnumUtility.GetDictionary<GraphicRenderCapability>();                    
                    REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.DEBUG, string.Format("Gupta: Графические возможности системы: {0}", dictionary[capability]));
                }
                REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.DEBUG, string.Format(GetResourceString(RunDllResourceCodes.GUPTA_GCMODE),
                    System.Runtime.GCSettings.LatencyMode, System.Runtime.GCSettings.IsServerGC));
                // A zero or negative MDI handle skips the interop setup. DispatchMessage2RWS later
                // uses GuptaInteropHelper.GuptaMDI and GuptaMDIClient as its target.
                if (nGuptaMDI > 0)
                {
                    GuptaInteropHelper.InitializeGupta(new IntPtr(nGuptaMDI), new IntPtr(nGuptaMDIClient));
                }

                // Parameters handed to the application activity. A missing HOST is only logged as
                // an error; the parameter is still added with whatever the reader returned.
                ActivityParameters activityParameters = new ActivityParameters();
                RNamedNullableValue namedParam = null;

                string valueData = reader.GetValue("GLASSFISH", "HOST");
                if (string.IsNullOrWhiteSpace(valueData))
                {
                    REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.ERROR, string.Format(GetResourceString(RunDllResourceCodes.GUPTA_NOPARAMETER_INCONFIG), "HOST", "GLASSFISH"));
                }
                namedParam = new RNamedNullableValue("HOST", new StringWrapper(valueData));
                activityParameters.Add(namedParam);

                // A missing JMS_PORT falls back to 7676 and logs a warning. A present value is
                // passed as text to NumberWrapper, which does the parsing.
                valueData = reader.GetValue("GLASSFISH", "JMS_PORT");
                if (string.IsNullOrWhiteSpace(valueData))
                {
                    namedParam = new RNamedNullableValue("PORT", new NumberWrapper(7676m));
                    REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.WARNING, string.Format(GetResourceString(RunDllResourceCodes.GUPTA_NOPARAMETER_INCONFIG), "JMS_PORT", "GLASSFISH"));
                }
                else
                {
                    namedParam = new RNamedNullableValue("PORT", new NumberWrapper(valueData));
                }
                activityParameters.Add(namedParam);

                // TOPIC and QUEUE are fixed literals, not config values.
                namedParam = new RNamedNullableValue("TOPIC", new StringWrapper("topic"));
                activityParameters.Add(namedParam);

                namedParam = new RNamedNullableValue("QUEUE", new StringWrapper("RSJ_TOPIC0"));
                activityParameters.Add(namedParam);

                // BASE_CREATOR is uppercased and used for both BASE_CREATOR and SCHEMA.
                namedParam = new RNamedNullableValue("BASE_CREATOR", new StringWrapper(reader.GetValue("BASE_CREATOR").ToUpper()));
                activityParameters.Add(namedParam);

                namedParam = new RNamedNullableValue("LOGIN", new StringWrapper(login));
                activityParameters.Add(namedParam);

                namedParam = new RNamedNullableValue("SCHEMA", new StringWrapper(reader.GetValue("BASE_CREATOR").ToUpper()));
                activityParameters.Add(namedParam);

                namedParam = new RNamedNullableValue("DBNAME", new StringWrapper(dbName));
                activityParameters.Add(namedParam);
                // The multicast group parameter is added only when a non-blank address was passed.
                if (string.IsNullOrWhiteSpace(udpGroupAddress) == false)
                {
                    namedParam = new RNamedNullableValue("UDP_MULTICAST_GROUP_NAME", new StringWrapper(udpGroupAddress));
                    activityParameters.Add(namedParam);
                }

                RActivityFactory factory = RActivityFactory.Current;
                // The reference is kept statically for CloseGupta2NetBridge, which terminates it,
                // and for the garbage-collection timer, which checks it.
                m_ApplicationActivity = factory.CreateActivity<RApplicationActivity>();
                m_ApplicationActivity.Start(activityParameters);

                string memoryProtocol = protocolSection.MemoryProtocol;
                if (memoryProtocol.ToUpper() == "Y")
                {
                }
                // The handler forwards the XML of each event that is not an enquiry request to the
                // host window through DispatchMessage2RWS.
                IEventManager eventManager = ServiceLocator.Instance.Resolve<IEventManager>();
                eventManager.OnEvent += OnEvent;

                REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.DEBUG, string.Format("Gupta: Путь к временным файлам: {0}", Path.GetTempPath()));
                REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.DEBUG, GetResourceString(RunDllResourceCodes.GUPTA_INIT_OK));
            }
            catch (Exception ex)
            {
                // Errors are shown and logged, then rethrown, so the COM caller sees the failure,
                // and the handler, the timer and the service resolution after this block are not
                // set up.
                System.Windows.Forms.MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.ERROR, ex.Message);
                throw ex;
            }

            // Marks dispatcher exceptions as handled, so an exception in WPF code is reported
            // without ending the host process; see Current_DispatcherUnhandledException.
            System.Windows.Application.Current.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(Current_DispatcherUnhandledException);

            // Set before the timer starts, so CloseGupta2NetBridge does not wait for a pass that
            // never began.
            g_GarbageCollectFinished = true;
            // Таймер сборки мусора
            g_GarbageCollectorTimer = new System.Threading.Timer(new TimerCallback(RunDll.CollectGarbageObjects), null, 0, 30000);

            // The resolved instance is not kept; the call only makes the container resolve the
            // service during initialization.
            ServiceLocator.Instance.Resolve<QUARATOR.Business.TypeManager.Report.IXAMLParsingService>();
            return true;
        }

        private static RApplicationDirectoriesSection CreateApplicationDirectoriesSection(string name, QUARATOR.Core.GuptaInterop.RConfigFileReader configReader)
        {
            // Copies every key and value of the named config section into directory elements with
            // absolute paths. A null section yields an empty section object, and an entry whose
            // assignment raises ConfigurationErrorsException is skipped while the remaining
            // entries are still added.
            RApplicationDirectoriesSection result = new RApplicationDirectoriesSection();
            IDictionary<string, string> sectionValues = configReader.GetSectionValues(name, false);
            if (sectionValues != null)
            {
                foreach (var item in sectionValues)
                {
                    RDirectoryConfigurationElement element = new RDirectoryConfigurationElement();
                    try
                    {
                        element.Name = item.Key;
                        element.Path = item.Value;
                        element.IsRelative = false;
                        result.Directories.Add(element);
                    }
                    catch (ConfigurationErrorsException)
                    {
                        continue;
                    }
                }                
            }
            return result;
        }

        private static void Hooks_OperationPosted(object sender, DispatcherHookEventArgs e)
        {
            // Runs for every operation posted to the WPF dispatcher. The priority test comes
            // first, so the reflection work happens only for Loaded-priority operations.
            DispatcherOperation op = e.Operation;

            Delegate method = null;
            FieldInfo fi = null;

            if (op.Priority == System.Windows.Threading.DispatcherPriority.Loaded)
            {
                // подавление MissingMethodException
                // при закрытии пользовательских форм (не работает при закрыти форм, созданных в коде)

                // Проверка для исключения ситуации MissingMethodException при закрытии формы

                #region Проверка

                // Вручную в методом BroadcastEventHelper.BroadcastUnloadedEvent отправляется событие Unloaded объекту,
                // на диспетчере которого сейчас происходит закрытие формы. В объекте ObjectDC по полю _methodAndArgs определяется,
                // что отправлять и при не нулевом значении формируется вызов, который приводит к ошибке в результате
                // несоответствия аргументов, если тип приемника не Visual.
                // К сожалению, нельзя установить ограничения на отправку RoutedEvent (как возможной причины проблемы) с неподходящим типом с помощью
                // перегруженного метода SetRoutedEventObjectValidator, т.к. тип объекта (второй аргумент метода SetRoutedEventObjectValidator) 
                // ограничен сверху классом DependencyObject, а по обработке Unloaded DependencyObject не имеет такого механизма
                #endregion
                if (g_fi_method == null)
                {
                    // The private field names are those of the framework's DispatcherOperation.
                    // They are looked up once and cached in statics; if a field is absent,
                    // GetField returns null and the GetValue call that follows throws.
                    Type type = op.GetType();
                    g_fi_method = type.GetField("_method", BindingFlags.Instance | BindingFlags.NonPublic);
                }
                fi = g_fi_method;

                method = (Delegate)fi.GetValue(op);

                // The unload-broadcast method is recognized by its declaring type and method name
                // the first time one is posted. Later operations are compared by reference against
                // that cached MethodInfo, and the first sighting matches in the same call.
                if (g_miBroadcastUnloadedEvent == null &&
                    method.Method.DeclaringType.Name == "BroadcastEventHelper" &&
                    method.Method.Name == "BroadcastUnloadedEvent")
                {
                    g_miBroadcastUnloadedEvent = method.Method;
                }

                if (method.Method == g_miBroadcastUnloadedEvent)
                {
                    if (g_fi_args == null)
                    {
                        Type type = op.GetType();
                        g_fi_args = type.GetField("_args", BindingFlags.Instance | BindingFlags.NonPublic);
                    }
                    FieldInfo fi_args = g_fi_args;

                    object obj = fi_args.GetValue(op);
                    if (obj != null)
                    {
                        // Only unload broadcasts whose argument is a TextBlock or a Border are
                        // aborted; every other element still receives Unloaded.
                        if (obj is TextBlock || obj is Border)
                        {
                            op.Abort();
                        }
                    }
                }


            }
        }

        private static bool g_DispatcherUnhandledExceptionStarted;
        private static void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Handled is set first, so WPF keeps running even if reporting fails. The static flag
            // prevents nested message boxes: a modal box keeps pumping messages, so a further
            // exception can reach this handler while one box is open, and that exception is then
            // only logged. CurrentDomain_UnhandledException shares the flag.
            Exception ex = e.Exception;
            try
            {
                e.Handled = true;
                string message = ex.Message + "\n\nStack Trace:\n" + ex.StackTrace;
                if (ex.InnerException != null)
                {
                    message += "\n" + ex.InnerException.Message + "\n\nStack Trace:\n" + ex.InnerException.StackTrace;
                }

                REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.ERROR, message);
                if (g_DispatcherUnhandledExceptionStarted == false)
                {
                    try
                    {
                        g_DispatcherUnhandledExceptionStarted = true;
                        System.Windows.MessageBox.Show(message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    finally
                    {
                        g_DispatcherUnhandledExceptionStarted = false;
                    }
                }
            }
            catch (Exception reportingError)
            {
                // If logging or the WPF box fails, that failure is logged, and the original
                // exception's message is shown in a WinForms box instead, under the same
                // reentrancy guard.
                REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.ERROR, "Необработанная ошибка: " + reportingError.ToString());

                if (g_DispatcherUnhandledExceptionStarted == false)
                {
                    try
                    {
                        g_DispatcherUnhandledExceptionStarted = true;
                        System.Windows.Forms.MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    finally
                    {
                        g_DispatcherUnhandledExceptionStarted = false;
                    }
                }
            }
        }

        private static void OnEvent(IEvent e)
        {
            // Enquiry-request events are skipped. Any other event that offers an XML presentation
            // is forwarded to the host window, and events without one are dropped.
            if (e.ObjectTypeID != (long)EnumObjectTypes.REnquiryRequest)
            {
                IXMLPresentation xmlPresentation = e as IXMLPresentation;
                if (xmlPresentation != null)
                {
                    string xmlText = xmlPresentation.XMLString;
                    DispatchMessage2RWS(xmlText);
                }
            }
        }

        private static void DispatchMessage2RWS(string message)
        {
            // Hands the text to the host window synchronously. The byte count of the ANSI copy is
            // (length + 1) times the system's maximum DBCS character size; for example, 10
            // characters with a 2-byte maximum give 22. The structure is marshalled into unmanaged
            // memory, and its pointer goes as the last SendMessage argument, with the MDI client
            // handle as the one before it.
            IntPtr memPtr = IntPtr.Zero;
            NativeMethods.COPYDATASTRUCT copyData = new NativeMethods.COPYDATASTRUCT();
            try
            {
                copyData.cbData = (message.Length + 1) * Marshal.SystemMaxDBCSCharSize;
                copyData.lpData = Marshal.StringToHGlobalAnsi(message);

                memPtr = Marshal.AllocHGlobal(Marshal.SizeOf(copyData));
                Marshal.StructureToPtr(copyData, memPtr, false);

                NativeMethods.SendMessage(GuptaInteropHelper.GuptaMDI, 74, GuptaInteropHelper.GuptaMDIClient, memPtr);
            }
            finally
            {
                // Both unmanaged blocks are freed after SendMessage has returned. lpData is still
                // zero if the failure came before the string was allocated, and DestroyStructure
                // releases anything the marshaller allocated for the structure's fields before the
                // block itself is freed.
                if (copyData != null && copyData.lpData != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(copyData.lpData);
                    copyData.lpData = IntPtr.Zero;
                }
                if (memPtr != IntPtr.Zero)
                {
                    Marshal.DestroyStructure(memPtr, typeof(NativeMethods.COPYDATASTRUCT));
                    Marshal.FreeHGlobal(memPtr);
                }
            }
        }

        /// <summary>
        /// Инициализация "прослойки" между Gupta и Net
        /// </summary>
        /// <param name="sConfigFile">Путь к конфигурационному файлу</param>
        public bool InitializeSQLSession(string sConfigFile, string login, string password, int nWaitInitializeFinish)
        {
            bool bRetVal = true;

            // Session setup starts at most once per process: the thread object is static and, once
            // created, is never replaced, so later calls can only wait on it. The STA apartment is
            // set before Start, the last moment it can be set. The arguments travel as an
            // ArrayList in the order config file, login, password, which
            // InitializeSQLSessionThread reads by index.
            if (m_InitializeSQLSessionThread == null)
            {
                m_InitializeSQLSessionThread = new Thread(InitializeSQLSessionThread);
                ArrayList Params = new ArrayList();
                Params.Add(sConfigFile);
                Params.Add(login);
                Params.Add(password);

                m_InitializeSQLSessionThread.Name = "Установка соединения с сервером";
                m_InitializeSQLSessionThread.SetApartmentState(ApartmentState.STA);
                m_InitializeSQLSessionThread.Start(Params);
            }

            // A non-zero wait flag blocks until the pool is ready. A failure on the thread is
            // reported there and does not reach this caller, and the method always returns true.
            if (nWaitInitializeFinish != 0)
            {
                m_InitializeSQLSessionThread.Join();
            }

            return bRetVal;
        }

        public void InitializeSQLSessionThread(object obj)
        {
            // Thread body. It builds the connection section from the reader prepared at
            // initialization and opens the pool. An expiry-date warning is only logged and setup
            // continues as on success; any other failure shows a message and returns before the
            // bridge and queue activities are created, and StartForm's Join still returns
            // normally.
            ArrayList arrParams = obj as ArrayList;

            string sConfigFile = (string)arrParams[0];
            string login = (string)arrParams[1];
            string password = (string)arrParams[2];

            RConnectionParametersSection connectSection;
            try
            {                
                connectSection = InitConnectionParametersSection();

                SaveProviderPoolManager.Initialize(login, password, connectSection.SqlDatabase, true);

                REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.DEBUG, GetResourceString(RunDllResourceCodes.GUPTA_CONNECTIONPOOL_INIT_OK));

                // Clearing the reader marks the config as consumed, so a later call to
                // InitConnectionParametersSection fails on the null reader. An attempt that fails
                // leaves the reader in place.
                m_ConfigReader = null;
            }
            catch (RExpiryDateWarningException warnEx)
            {
                REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.INFORMATION, warnEx.Message);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.ERROR, ex.Message);
                return;
            }

            // Получаем корневую активность            
            IActivity rootActivity = RActivityFactory.Current.RootActivity;
            // The message-bridge activity becomes a child of the root activity and starts with the
            // root activity's own parameter set.
            IActivity jmsBridgeActivity = RActivityFactory.Current.CreateActivity<JMSBridgeActivity>(rootActivity);
            jmsBridgeActivity.Start(rootActivity.Parameters);

            // Предваряющее создание активности менеджера очередей
            IActivity queueActivity = RActivityFactory.Current.CreateActivity<QUARATOR.Activity.Event.IQueueActivity>(rootActivity);
            queueActivity.Start(null);
        }

        public static RConnectionParametersSection InitConnectionParametersSection()
        {
            // Requires m_ConfigReader from InitializeGupta2NetBridge2, not yet cleared by the
            // session thread. It loads images from the DirPICTURES directory, resolves the
            // database name through sql.ini, normalizes the numeric settings, and registers the
            // resulting section before returning it.
            QUARATOR.Core.GuptaInterop.RConfigFileReader configReader = m_ConfigReader;
            RApplicationDirectoriesSection directories = RConfigurationManager.Instance.GetApplicationDirectoriesSection();
            // Without a DirPICTURES entry, image loading is skipped.
            RDirectoryConfigurationElement element = directories.Directories["DirPICTURES"];
            if (element != null)
            {
                RunDll.InitializeImages(element.Path);
            }

            REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.DEBUG, GetResourceString(RunDllResourceCodes.GUPTA_CONNECTIONPOOL_INIT));
            RConnectionParametersSection connectSection = new RConnectionParametersSection();

            // Имя соединения с базой данных
            string sqlDatabase = configReader.GetValue("SQLDATABASE").ToUpper();
            // sql.ini is looked for first in the current directory and then in each PATH entry in
            // order, and the first file that exists wins. If none exists, fileInfo ends on the
            // last candidate, whose Exists is false, and the alias lookup below is skipped.
            FileInfo fileInfo = new FileInfo("sql.ini");
            if (fileInfo.Exists == false)
            {
                string val = System.Environment.GetEnvironmentVariable("Path");
                if (string.IsNullOrWhiteSpace(val) == false)
                {
                    string[] pathes = val.Split(';');
                    foreach (string p in pathes)
                    {
                        string path = p;
                        if (path.EndsWith("\\") == false)
                        {
                            path += "\\";
                        }
                        path += "sql.ini";
                        fileInfo = new FileInfo(path);
                        if (fileInfo.Exists == true)
                        {
                            break;
                        }
                    }
                }
            }

            if (fileInfo.Exists)
            {
                REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.DEBUG, string.Format(GetResourceString(RunDllResourceCodes.GUPTA_SQLINI),
                    fileInfo.FullName));
                QUARATOR.Core.GuptaInterop.RConfigFileReader sqlConfigFileReader = new QUARATOR.Core.GuptaInterop.RConfigFileReader();
                sqlConfigFileReader.Load(fileInfo.FullName);
                var values = sqlConfigFileReader.GetSectionValues("oragtwy", true);
                if (values != null)
                {
                    // Each value is split on commas and its first two fields trimmed. The first
                    // entry whose first field equals the configured name, ignoring case, replaces
                    // that name with its second field stripped of '@' and uppercased. For example,
                    // SQLDATABASE "bank" and an entry "BANK, @TNS1" give "TNS1". With no match,
                    // the uppercased configured name is kept.
                    foreach (var value in values.Values)
                    {
                        string[] arrValue = value.Split(',');
                        if (arrValue.Length >= 2)
                        {
                            arrValue[0] = arrValue[0].Trim();
                            arrValue[1] = arrValue[1].Trim();
                            if (string.Compare(arrValue[0], sqlDatabase, true) == 0)
                            {
                                sqlDatabase = arrValue[1].Trim('@').ToUpper();
                                break;
                            }
                        }
                    }
                }
            }

            REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.DEBUG, string.Format(GetResourceString(RunDllResourceCodes.GUPTA_TNSNAME), sqlDatabase));

            connectSection.SqlDatabase = sqlDatabase;
            connectSection.BaseCreator = configReader.GetValue("BASE_CREATOR").ToUpper();
            // ENCRYPT_VERSION 0 becomes 1, while negative values pass through. SESSION_POOL_SIZE
            // of 0 or below becomes 1, and a LIVE_TIME_UNUSED_CONNECTION below 0 becomes 0.
            int valueData = configReader.GetNumberValue("ENCRYPT_VERSION");
            valueData = valueData == 0 ? 1 : valueData;
            connectSection.EncryptVersion = valueData;

            valueData = configReader.GetNumberValue("SESSION_POOL_SIZE");
            valueData = (valueData <= 0) ? 1 : valueData;
            connectSection.SessionPoolSize = valueData;

            valueData = configReader.GetNumberValue("LIVE_TIME_UNUSED_CONNECTION");
            valueData = (valueData < 0) ? 0 : valueData;
            connectSection.LiveTimeUnusedConnection = valueData;
            // A trace switched on earlier through SetSQLTrace overrides the config; otherwise
            // SQL_TRACING is used uppercased.
            connectSection.SqlTracing = m_SQLTrace ? "Y" : configReader.GetValue("SQL_TRACING").ToUpper();

            valueData = configReader.GetNumberValue("WORKSTATION_IDENTIFICATION_TYPE");
            // WORKSTATION_IDENTIFICATION_TYPE is stored as read, without a range check.
            connectSection.WorkstationIdentificationType = valueData;

            RConfigurationManager.SetConnectionParametersSection(connectSection);
            return connectSection;
        }

        private static void InitializeImages(string dirPictures)
        {
            // The list holds at most one directory, the one passed in, and an empty or null
            // argument loads nothing.
            List<string> arrPath = new List<string>();
            if (!string.IsNullOrEmpty(dirPictures))
            {
                arrPath.Add(dirPictures);
            }

            if (arrPath.Count > 0)
            {
                REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.DEBUG, GetResourceString(RunDllResourceCodes.GUPTA_LOADIMAGES));
            }

            foreach (string strPath in arrPath)
            {
                if (System.IO.Directory.Exists(strPath + @"\"))
                {
                    int nImgCount = 0;
                    string[] strArrFileEntries = System.IO.Directory.GetFiles(strPath + @"\");
                    foreach (string strFileName in strArrFileEntries)
                    {
                        // The pattern is case-sensitive and anchored at the end, so "logo.png"
                        // matches while "logo.PNG" and "logo.png.bak" do not.
                        if (Regex.IsMatch(strFileName, ".+\\.bmp$|.+\\.jpg$|.+\\.png$|.+\\.gif$|.+\\.ico$|.+\\.tiff$"))
                        {
                            try
                            {
                                // Each image is copied into a GDI bitmap and turned into a frozen
                                // WPF bitmap stored under the file name without its extension. A
                                // second file with the same name makes Resources.Add throw, and it
                                // is then skipped as if it were a bad file. The HBITMAP the
                                // conversion goes through is released.
                                Bitmap bitmap = new Bitmap(System.Drawing.Image.FromFile(strFileName));
                                ImageSource wpfBitmap = QUARATOR.Controls.Utils.BitmapToBitmapSource.ToBitmapSource(bitmap);
                                wpfBitmap.Freeze();
                                string fileName = System.IO.Path.GetFileNameWithoutExtension(strFileName);

                                System.Windows.Application.Current.Resources.Add(fileName, wpfBitmap);
                                nImgCount++;
                            }
                            catch (Exception ex)
                            {
                                // Неверный формат файла, пропускаем
                                REnvironment.Current.Protocol.PutExceptionMessage(ex);
                            }
                        }
                    }
                    // The count includes only the images that were added successfully, and the
                    // directory is logged uppercased.
                    REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.DEBUG,
                        string.Format(GetResourceString(RunDllResourceCodes.GUPTA_LOADEDIMAGES), strPath.ToUpper(), nImgCount));
                }
                else
                {
                    // A configured directory that does not exist is reported as a warning, and
                    // initialization continues.
                    REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.WARNING, GetResourceString(RunDllResourceCodes.GUPTA_DIRPICTURES_INVALID));
                }
            }
        }

        public void CloseGupta2NetBridge()
        {
            // Waits for a garbage-collection pass on the timer thread to finish, processing
            // WinForms messages on the calling thread every 10 ms meanwhile.
            if (g_GarbageCollectFinished == false)
            {
                while (!g_GarbageCollectFinished)
                {
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(10);
                }
            }

            REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.DEBUG, GetResourceString(RunDllResourceCodes.GUPTA_CLOSING));

            // The atomic swap lets the termination run once even if Close is called twice, and
            // with the field null the garbage-collection timer stops doing work.
            IActivity app = Interlocked.Exchange(ref m_ApplicationActivity, null);
            if (app != null)
            {
                app.Terminate();
                int i;
                // Waits for the Terminated state with i counting from 300 down to 0: at most 301
                // rounds of 100 ms, about 30 seconds, after which shutdown goes on regardless. The
                // seven rounds that follow add about 0.7 seconds more of message processing.
                for (i = 300; app.State != ActivityState.Terminated && i >= 0; i--)
                {
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(100);
                }

                for (i = 0; i < 7; i++)
                {
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(100);
                }
            }

            IRSaveProviderPool pool = REnvironment.Current.SaveProviderPool;
            // The dispatcher handler is removed before the environment is disposed. The protocol
            // is then read from REnvironment.Current again and disposed separately when it
            // implements IDisposable.
            System.Windows.Application.Current.DispatcherUnhandledException -= Current_DispatcherUnhandledException;
            REnvironment.Current.Dispose();
            IDisposable disposableProtocol = REnvironment.Current.Protocol as IDisposable;
            if (disposableProtocol != null)
            {
                disposableProtocol.Dispose();
            }

            System.Windows.Forms.Application.ThreadException -= OnThreadException;
            AppDomain.CurrentDomain.UnhandledException -= new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
        }

        public void RefreshSQLSession()
        {
            REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.DEBUG, "Gupta: Обновить состояние среды исполнения .Net-этапов");
            // The business object factory is reset before the pool's sessions are refreshed.
            QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.Reset();
            SaveProviderPoolManager.RefreshSessions();
        }

        public void SetSQLTrace(bool value)
        {
            // The value is always stored for the next InitConnectionParametersSection. It reaches
            // the live pool only once the session thread exists, and that does not mean the pool
            // is ready yet.
            m_SQLTrace = value;
            if (m_InitializeSQLSessionThread != null)
            {
                SaveProviderPoolManager.Current.SQLTrace = value;
            }
        }

        /// <summary>
        /// Освобождение ресурсов
        /// </summary>
        public void Dispose()
        {
            try
            {
                // Only a phase that started is shut down, but the per-phase references are cleared
                // in either case.
                if (m_bStarted == true)
                {
                    // Turns off the SQL tracing that StartForm switched on for a phase whose
                    // script state asked for it.
                    if (m_SS.IsSQLTrace)
                    {
                        RBaseConnectionPool pool = REnvironment.Current.SaveProviderPool as RBaseConnectionPool;
                        pool.SQLTrace = false;
                    }

                    // A method-based phase is disposed directly and must implement IDisposable. An
                    // activity phase that is still running is asked to terminate, and the
                    // dispatcher is pumped every 10 ms until PhaseActivity_Terminated clears the
                    // field or the state reaches Terminated.
                    if (m_PhaseObject != null)
                    {
                        ((IDisposable)m_PhaseObject).Dispose();
                    }
                    else if (m_PhaseActivityObject != null && m_PhaseActivityObject.State == ActivityState.Started)
                    {
                        m_PhaseActivityObject.Terminate();
                        while (m_PhaseActivityObject != null && m_PhaseActivityObject.State != ActivityState.Terminated)
                        {
                            System.Windows.Application.Current.Dispatcher.DoEvents();
                            Thread.Sleep(10);
                        }
                    }
                    REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.DEBUG, string.Format(
                        "Gupta: Завершение работы .Net-этапа: OPID={0}, PHID={1}, OPTP={2}, ERRS={3}",
                        m_SS.OPID, m_SS.PHID, m_SS.OPTP, (m_SS.ErrorCollection as RErrorCollection).Errors)
                        );
                }

                m_PhaseObject = null;
                m_PhaseActivityParameters = null;
                m_SS = null;
            }
            catch (Exception ex)
            {
                // Failures are logged and shown, then rethrown to the COM caller.
                REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.ERROR, ex.Message);
                System.Windows.Forms.MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                throw ex;
            }
        }

        private RForm CreateForm(FrameworkElement frw, bool resizeable)
        {
            return RElementHost.CreateSuitableForm(frw, resizeable);
        }

        /// <summary>
        /// Прочитать текущие настройки объекта протоколирования работы ОС ПС&T
        /// </summary>
        /// <param name="isCanChange">Возможна ли модификация настроек протоколирования</param>
        /// <param name="isDebugProtocol">Выполняется ли протоколирование в режиме отладки работы ОС ПС&T</param>
        public void GetDebugProtocolProperties(out bool isCanChange, out bool isDebugProtocol)
        {
            // Both outputs stay false when the protocol is not an IApplicationProtocol.
            isCanChange = false;
            isDebugProtocol = false;

            IApplicationProtocol protocol = REnvironment.Current.Protocol as IApplicationProtocol;
            if (protocol != null)
            {
                isCanChange = protocol.CanChangeDebugMode;
                isDebugProtocol = protocol.SessionDebugMode;
            }
        }

        public void ExchangeDebugProtocolMode()
        {
            // Has no effect unless the protocol is an IApplicationProtocol.
            IApplicationProtocol protocol = REnvironment.Current.Protocol as IApplicationProtocol;
            if (protocol != null)
            {
                protocol.ExchangeDebugMode();
            }
        }

        /// <summary>
        /// Builds and starts one phase and returns the window handle the host should embed, or 0 on
        /// failure. A class that implements IActivity is built through a constructor taking
        /// IScriptState and started as a child activity, with a hidden placeholder control as its
        /// window. Any other class is built through its public parameterless constructor, and the
        /// named method is invoked with the script state plus the parameters, its visual component
        /// supplying the window. Errors are caught and stored for GetRezult.
        /// </summary>
        public int StartForm(string nameDll, string nameClass, string nameMethod,
            string stringSS, string param, out bool bResizeable,
            out int nWidth, out int nHeight)
        {
            int nWindow = 0;
            // Cleared up front, so a failure anywhere below leaves Start and GetRezult reporting
            // the phase as not started.
            m_bStarted = false;

            bResizeable = false;
            nWidth = 0;
            nHeight = 0;

            // Waits for the session thread, so InitializeSQLSession must already have run. This
            // call sits outside the try, and a null thread throws NullReferenceException straight
            // to the caller.
            m_InitializeSQLSessionThread.Join();
            string currentDirectory = Environment.CurrentDirectory;
            // When the process directory has changed, the directory captured at initialization is
            // restored, so relative paths resolved later in the process start from it again.
            if (currentDirectory != m_ApplicationDirectory)
            {
                Environment.CurrentDirectory = m_ApplicationDirectory;
                REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.WARNING, string.Format("Gupta: Произошла смена текущего каталога процесса на {0}", currentDirectory));
                REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.WARNING, string.Format("Gupta: Текущий каталог процесса восстановлен на {0}", m_ApplicationDirectory));
            }

            System.Windows.Forms.Control window = null;
            RGuptaForm guptaForm = null;
            bool printDebugInformation = REnvironment.Current.Protocol.DebugMode;
            string[] parametersSeparators = new string[] { ParamSeparator };
            try
            {
                StringBuilder sb = null;

                if (printDebugInformation == true)
                {
                    sb = new StringBuilder(1000);
                    sb.AppendLine("Gupta:");
                    if (string.IsNullOrWhiteSpace(nameMethod))
                    {
                        sb.AppendLine(string.Format("\tСоздание объекта .Net-этапа: сборка={0}, класс={1}", nameDll, nameClass));
                    }
                    else
                    {
                        sb.AppendLine(string.Format("\tСоздание объекта .Net-этапа: сборка={0}, класс={1}, метод={2}", nameDll, nameClass, nameMethod));
                    }
                    sb.AppendLine(string.Format("\tСериализованное представление операции, полученное из Gupta: {0}", stringSS));
                    sb.AppendLine(string.Format("\tСериализованное представление параметров этапа, полученное из Gupta: {0}", param));
                    REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.DEBUG, sb.ToString());
                }

                // The operation string is split on semicolons and read by position: 0 operation
                // id, 3 phase id, 5 an optional decimal (empty means null), 8 to 10 the user,
                // workstation and department ids, 13 the type flag, 22 a window handle number, 23
                // the dispatch flag. A string with fewer than 24 fields throws
                // IndexOutOfRangeException into the catch.
                string[] SSarrParametrs = stringSS.Split(';');
                long OPID = Convert.ToInt64(SSarrParametrs[0]);
                int PHID = Convert.ToInt32(SSarrParametrs[3]);
                decimal? OPTS = null;
                if (!string.IsNullOrEmpty(SSarrParametrs[5]))
                {
                    OPTS = Convert.ToDecimal(SSarrParametrs[5]);
                }
                // The field is trimmed first, so " 0 " gives false; any other text, including an
                // empty field, gives true.
                bool OPTP = (SSarrParametrs[13].Trim() == "0" ? false : true);
                int nbgWin = int.Parse(SSarrParametrs[22]);

                IntPtr hWnd = new IntPtr(nbgWin);

                // The field is parsed as an integer first, so "0" gives false and any other number
                // true, while text such as "true" fails with FormatException.
                bool isDispatch = Convert.ToBoolean(int.Parse(SSarrParametrs[23]));

                // User, workstation and department are loaded once per process, from the first
                // operation string; the ids in later strings are ignored.
                if (g_User == null)
                {
                    long USID = Convert.ToInt64(SSarrParametrs[8]);
                    long WPID = Convert.ToInt64(SSarrParametrs[9]);
                    long DPID = Convert.ToInt64(SSarrParametrs[10]);
                    g_User = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(USID, typeof(IUser)) as IUser;
                    g_WorkPlace = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(WPID, typeof(IWorkstation)) as IWorkstation;
                    g_OwnerDivision = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(DPID, typeof(IDepartment)) as IDepartment;
                }

                IUser User = g_User;
                IWorkstation WorkPlace = g_WorkPlace;
                IDepartment OwnerDivision = g_OwnerDivision;

                IBankOperation Operation = null;

                // A dispatch call loads only the operation; otherwise the operation is loaded
                // together with its current phase.
                if (isDispatch == true)
                {
                    Operation = RBankOperation.GetOperation((long)OPID);
                }
                else
                {
                    Operation = RBankOperation.GetOperationAndCurrentPhase((long)OPID);
                }

                m_PhaseActivityParameters = new ActivityParameters();
                m_SS = new ScriptState(Operation, PHID, OPTP, User, WorkPlace, OwnerDivision,
                    m_PhaseActivityParameters, isDispatch, OPTS);

                // Tracing switched on here for the phase is switched off again in Dispose.
                if (m_SS.IsSQLTrace)
                {
                    RBaseConnectionPool pool = REnvironment.Current.SaveProviderPool as RBaseConnectionPool;
                    pool.SQLTrace = true;
                }

                ConstructorInfo ctor = null;
                // The class is looked up with throwOnError and ignoreCase both true, so a missing
                // type throws TypeLoadException instead of returning null, and differences in
                // letter case are tolerated.
                Assembly assembly = AssemblyHelper.LoadFrom(nameDll);
                Type type = assembly.GetType(nameClass, true, true);
                if (type.IsRealizeInterface(typeof(IActivity)))
                {
                    if (printDebugInformation == true)
                    {
                        REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.DEBUG, string.Format("Gupta: Этап {0} реализован по концепции Activity", nameClass));
                    }
                    ctor = type.GetConstructor(new Type[] { typeof(IScriptState) });

                    if (ctor == null)
                    {
                        throw new ApplicationException("Не найден общедоступный конструктор с параметром типа IScriptState в классе " + nameClass);
                    }

                    // The parameter text alternates names and typed values separated by
                    // ParamSeparator. The first character of a value picks the wrapper (N number,
                    // S string, D date, B boolean, in any case), and the rest is its text. For
                    // example, "SUM¦¦¦N100¦¦¦NOTE¦¦¦Sabc" yields SUM as NumberWrapper("100") and
                    // NOTE as StringWrapper("abc"). An odd number of pieces, an empty value or an
                    // unknown type letter throws.
                    if (param != string.Empty)
                    {
                        sb = new StringBuilder(1000);
                        try
                        {
                            string[] values = param.Split(parametersSeparators, StringSplitOptions.None);
                            for (int i = 0; i < values.Length; i += 2)
                            {
                                string paramName = values[i];
                                string paramValue = values[i + 1];

                                string paramType = paramValue.Substring(0, 1).ToUpper();
                                paramValue = paramValue.Substring(1);
                                DataTypeWrapper value = null;

                                if (printDebugInformation == true)
                                {
                                    sb.AppendLine(string.Format("Gupta: Передан параметр: {0} = {1}, тип {2}", paramName, paramValue, paramType));
                                }
                                switch (paramType)
                                {
                                    case "N":
                                        value = new NumberWrapper(paramValue);
                                        break;
                                    case "S":
                                        value = new StringWrapper(paramValue);
                                        break;
                                    case "D":
                                        value = new DateWrapper(paramValue);
                                        break;
                                    case "B":
                                        value = new BoolWrapper(paramValue);
                                        break;
                                    default:
                                        throw new ApplicationException(string.Format("Неизвестный тип параметра '{0}'", paramType));
                                }

                                m_PhaseActivityParameters.Add(new RNamedNullableValue(paramName, value));
                            }
                        }
                        finally
                        {
                            // The collected debug lines are written even when parsing stops
                            // part-way.
                            if (printDebugInformation == true)
                            {
                                REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.DEBUG, sb.ToString());
                            }
                        }
                    }

                    // The activity is constructed with only the script state. Its parameters reach
                    // it later through Start, after it has been attached to its parent.
                    m_PhaseActivityObject = ctor.Invoke(new object[] { m_SS }) as IActivity;
                    m_PhaseActivityTerminated = PhaseActivity_Terminated;
                    m_PhaseActivityObject.Terminated += m_PhaseActivityTerminated;
                    // The hidden placeholder gives the host a handle for an activity phase.
                    // StartForm recognizes it further down by reference and reports a size of 0 by
                    // 0.
                    window = new System.Windows.Forms.Control();
                    window.Visible = false;
                    m_ActivityPhaseWindow = window;
                }
                else
                {
                    // Only a public constructor without parameters qualifies, and the first one
                    // found is used.
                    foreach (ConstructorInfo ci in type.GetConstructors())
                    {
                        if (ci.IsPublic)
                        {
                            ParameterInfo[] parameters = ci.GetParameters();
                            if (parameters.Length == 0)
                            {
                                ctor = ci;
                                break;
                            }
                        }
                    }

                    if (ctor == null)
                    {
                        throw new ApplicationException("Не найден общедоступный конструктор без параметров в классе " + nameClass);
                    }

                    // Only a public instance method with exactly this name is accepted. If the
                    // name is overloaded, GetMethod throws AmbiguousMatchException.
                    MethodInfo mi = type.GetMethod(nameMethod, BindingFlags.Instance | BindingFlags.Public);
                    if (mi == null)
                    {
                        throw new ApplicationException(string.Format("Не найден общедоступный метод {0} в классе {1}", nameMethod, nameClass));
                    }

                    // When the attribute is present, its AsCollection value decides whether the
                    // method receives all parameters as one collection or one argument per
                    // parameter.
                    object[] customAttributes = mi.GetCustomAttributes(typeof(ParametersAsCollectionAttribute), false);
                    if (customAttributes.Length > 0)
                    {
                        ParametersAsCollectionAttribute attribute = customAttributes[0] as ParametersAsCollectionAttribute;
                        m_bAsParametersCollection = attribute.AsCollection;
                    }

                    if (m_bAsParametersCollection)
                    {
                        REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.DEBUG, "Gupta: Параметры передаются как коллекция");
                    }
                    else
                    {
                        REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.DEBUG, "Gupta: Параметры передаются позиционно");
                    }


                    ParameterInfo[] miParameters = mi.GetParameters();
                    REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.DEBUG, string.Format("Gupta: Метод {0} имеет параметры:", mi.Name));
                    for (int i = 0; i < miParameters.Length; i++)
                    {
                        REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.DEBUG, string.Format("Gupta: Параметр {0} типа {1}", miParameters[i].Name, miParameters[i].ParameterType));
                    }

                    // Same format as on the activity path, except that every parameter is logged
                    // here regardless of debug mode.
                    if (param != string.Empty)
                    {
                        string[] values = param.Split(parametersSeparators, StringSplitOptions.None);
                        for (int i = 0; i < values.Length; i += 2)
                        {
                            string paramName = values[i];
                            string paramValue = values[i + 1];

                            string paramType = paramValue.Substring(0, 1).ToUpper();
                            paramValue = paramValue.Substring(1);
                            DataTypeWrapper value = null;

                            REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.DEBUG, string.Format("Gupta: Передан параметр: {0} = {1}, тип {2}", paramName, paramValue, paramType));
                            switch (paramType)
                            {
                                case "N":
                                    value = new NumberWrapper(paramValue);
                                    break;
                                case "S":
                                    value = new StringWrapper(paramValue);
                                    break;
                                case "D":
                                    value = new DateWrapper(paramValue);
                                    break;
                                case "B":
                                    value = new BoolWrapper(paramValue);
                                    break;
                                default:
                                    throw new ApplicationException(string.Format("Неизвестный тип параметра '{0}'", paramType));
                            }

                            m_PhaseActivityParameters.Add(new RNamedNullableValue(paramName, value));
                        }
                    }

                    // The first argument is always the script state. Collection mode requires
                    // exactly two method parameters; positional mode requires one more than the
                    // number parsed, so three parsed parameters need a method with four.
                    if (m_bAsParametersCollection)
                    {
                        if (miParameters.Length != 2)
                        {
                            throw new ApplicationException(string.Format("Количество параметров в функции '{0}' в классе '{1}' в сборке '{2}' не равно 2", nameMethod, nameClass, nameDll));
                        }
                    }
                    else
                    {
                        if (miParameters.Length != m_PhaseActivityParameters.Count + 1)
                        {
                            throw new ApplicationException(string.Format("Количество параметров в функции '{0}' в классе '{1}' в сборке '{2}' не совпадает с количеством переданных параметров", nameMethod, nameClass, nameDll));
                        }
                    }

                    object[] objects = new object[miParameters.Length];
                    objects[0] = m_SS;
                    if (m_bAsParametersCollection)
                    {
                        objects[1] = m_PhaseActivityParameters;
                    }
                    else
                    {
                        // Positional arguments are the wrapper values in the order they appeared
                        // in the string; they are not matched by name.
                        for (int i = 0; i < m_PhaseActivityParameters.Count; i++)
                        {
                            objects[i + 1] = m_PhaseActivityParameters[i].Value;
                        }
                    }

                    // Each argument's runtime type must implement an interface parameter, or equal
                    // or derive from a class parameter. A null argument makes GetType throw.
                    for (int i = 0; i < objects.Length; i++)
                    {
                        Type pt = objects[i].GetType();
                        Type parameterType = miParameters[i].ParameterType;
                        if (parameterType.IsInterface)
                        {
                            if (pt.IsRealizeInterface(parameterType) == false)
                            {
                                throw new ApplicationException(string.Format("Тип параметра '{0}' функции '{1}' не соответствует типу входного параметра этапа", parameterType.FullName, nameMethod));
                            }
                        }
                        else if (pt != parameterType && pt.IsSubclassOf(parameterType) == false)
                        {
                            throw new ApplicationException(string.Format("Тип параметра '{0}' функции '{1}' не соответствует типу входного параметра этапа", parameterType.FullName, nameMethod));
                        }
                    }

                    // The object must implement IRVisualPhase; otherwise the cast gives null and
                    // invoking the instance method on it throws. The method runs before the visual
                    // component is read, so that component is whatever the method left in place.
                    m_PhaseObject = ctor.Invoke(null) as IRVisualPhase;
                    mi.Invoke(m_PhaseObject, objects);
                    bResizeable = m_PhaseObject.IsResizeable;
                    window = m_PhaseObject.VisualComponent as RForm;
                    // Приоритет WinForms-форме
                    guptaForm = m_PhaseObject.VisualComponent as RGuptaForm;
                }


                if (window != null)
                {
                    // The activity placeholder is returned with a zero size. Any other window is
                    // treated as a Form: it is stripped of its border, taskbar entry, icon and
                    // control box, and its current size is reported before its handle is forced
                    // into existence.
                    if (object.ReferenceEquals(m_ActivityPhaseWindow, window))
                    {
                        nWidth = 0;
                        nHeight = 0;
                        window.CreateControl();
                        nWindow = window.Handle.ToInt32();
                    }
                    else
                    {
                        Form form = window as Form;
                        form.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
                        form.ShowInTaskbar = false;
                        form.ShowIcon = false;
                        form.ControlBox = false;

                        nWidth = window.Size.Width;
                        nHeight = window.Size.Height;
                        window.CreateControl();
                        nWindow = window.Handle.ToInt32();
                    }
                }
                else if (guptaForm != null)
                {
                    // A host-style form is shown here and reports a zero size; its handle exists
                    // once it has been shown.
                    nWidth = 0;
                    nHeight = 0;
                    ((System.Windows.Forms.Control)guptaForm).Show();
                    nWindow = ((System.Windows.Forms.Control)guptaForm).Handle.ToInt32();
                }

                if (printDebugInformation == true)
                {
                    REnvironment.Current.Protocol.PutMessage(
                        RProtocolMessageTypes.DEBUG, string.Format(GetResourceString(RunDllResourceCodes.GUPTA_PHASESTART),
                        Convert.ToInt64(m_SS.OPID), m_SS.PHID, m_SS.OPTP)
                        );
                }

                // The activity is attached under the operation-engine activity whose operation id
                // matches this phase's, falling back to the root activity when none matches. Only
                // then is it started with the parsed parameters.
                if (m_PhaseActivityObject != null)
                {
                    RActivityFactory factory = RActivityFactory.Current;
                    IActivity parent = factory.RootActivity;
                    IActivityCollection allActivity = factory.AllActivities;
                    foreach (IActivity item in allActivity)
                    {
                        IGuptaOperationEngineActivity operActivity = item as IGuptaOperationEngineActivity;
                        if (operActivity != null)
                        {
                            if(operActivity.OperationID == OPID)
                            {
                                parent = operActivity;
                                break;
                            }
                        }
                    }
                    parent.AddChildActivity(m_PhaseActivityObject);

                    if (printDebugInformation == true)
                    {
                        REnvironment.Current.Protocol.PutMessage(
                            RProtocolMessageTypes.DEBUG, string.Format(GetResourceString(RunDllResourceCodes.GUPTA_ACTIVITYSTART),
                            Convert.ToInt64(m_SS.OPID), m_SS.PHID, m_SS.OPTP)
                            );
                    }

                    m_PhaseActivityObject.Start(m_PhaseActivityParameters as ActivityParameters);
                }
                m_bStarted = true;
            }
            catch (Exception ex)
            {
                // Any failure above, including parsing, loading and invocation errors, is logged
                // and its code and message stored; the 0 handle tells the host that nothing was
                // created.
                RError error = new RError(ex);
                REnvironment.Current.Protocol.PutExceptionMessage(ex);
                m_sError = error.Code;
                m_sErrorParams = ex.Message;
                nWindow = 0;
            }
            return nWindow;
        }

        public bool Start(string nameDll, string nameClass, string nameMetod, string stringSS, string param)
        {
            // Non-visual entry point: the window handle and size are discarded, and only whether
            // the phase started is returned.
            bool bResizeable = false;
            int nWidth = 0;
            int nHeight = 0;

            StartForm(nameDll, nameClass, nameMetod, stringSS, param, out bResizeable, out nWidth, out nHeight);

            return m_bStarted;
        }

        private void PhaseActivity_Terminated(IActivity activity)
        {
            // Runs when the phase activity ends, on whichever thread raises Terminated. The atomic
            // swap lets only the first call copy the results back; a re-entry through the
            // dispatcher finds the field already null and only disposes the placeholder window.
            IActivity phaseActivity = Interlocked.Exchange(ref m_PhaseActivityObject, null);
            if (phaseActivity != null)
            {
                if (m_SS != null)
                {
                    m_SS.Close();
                }
                // Output values are copied back into the same list GetRezult serializes. For each
                // parameter, a property of the same name is sought (ignoring case, and including
                // non-public and inherited properties), then a property whose
                // ActivityParameterAttribute carries a matching AlternativeName. A found property
                // must hold a DataTypeWrapper or null, or the cast throws.
                RNamedNullableValueListBase parameters = m_PhaseActivityParameters;

                Type type = phaseActivity.GetType();
                for (int i = 0; i < parameters.Count; i++)
                {
                    PropertyInfo pi = type.GetProperty(parameters[i].Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.IgnoreCase | BindingFlags.FlattenHierarchy);
                    if (pi == null)
                    {
                        PropertyInfo[] properties = type.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
                        for (int j = 0; j < properties.Length; j++)
                        {
                            object[] attributes = properties[j].GetCustomAttributes(typeof(ActivityParameterAttribute), true);
                            foreach (object obj in attributes)
                            {
                                ActivityParameterAttribute pa = obj as ActivityParameterAttribute;
                                if (string.Compare(pa.AlternativeName, parameters[i].Name, true) == 0)
                                {
                                    pi = properties[j];
                                    break;
                                }
                            }
                            if(pi != null)
                            {
                                break;
                            }
                        }
                    }
                    if(pi != null)
                    {
                        object data = pi.GetValue(phaseActivity, null);
                        parameters[i].Value = (DataTypeWrapper)data;
                    }
                }

                phaseActivity.Terminated -= m_PhaseActivityTerminated;
                m_PhaseActivityTerminated = null;
            }

            // The placeholder is disposed only on the WPF dispatcher thread. From any other thread
            // the handler calls itself there synchronously, and that second call disposes the
            // window and clears the field.
            System.Windows.Forms.Control window = m_ActivityPhaseWindow;
            if (window != null)
            {
                System.Windows.Application current = System.Windows.Application.Current;
                if (current != null)
                {
                    if (current.CheckAccess() == true)
                    {
                        window.Dispose();
                        m_ActivityPhaseWindow = null;
                    }
                    else
                    {
                        current.Dispatcher.Invoke(new TerminateEventHandler(PhaseActivity_Terminated), new object[] { activity });
                    }
                }
            }
        }

        /// <summary>
        /// Получение результатов последней выполненной операции
        /// </summary>
        /// <param name="outputParam1">Выходные параметры операции</param>
        /// <param name="error1">Код ошибки операции</param>
        /// <param name="errorParams1">Параметры ошибки операции</param>
        /// <returns>Успешно ли получение результатов выполнения операции</returns>
        public bool GetRezult(ref string outputParam1, ref string error1, ref string errorParams1)
        {
            // Always returns true; failures travel in the strings.
            StringBuilder sb = new StringBuilder(100);
            string outputParams = string.Empty;
            string error = string.Empty;
            string errorParams = string.Empty;

            try
            {
                if (m_bStarted == true)
                {
                    // Получаем ошибки
                    m_SS.GetErrors(out outputParams, out error);

                    // For a started phase, the error pair comes from the script state, and the
                    // third string lists each parameter's serialized value in list order,
                    // separated by ParamSeparator, with ParameterEmptyValue for null or empty
                    // ones. Names are not included. For example, values that serialize to "12" and
                    // null give "12¦¦¦~~~".
                    RNamedNullableValueListBase parameters = m_PhaseActivityParameters;
                    for (int i = 0; i < parameters.Count; i++)
                    {
                        DataTypeWrapper value = (parameters[i].Value as DataTypeWrapper);
                        if (i > 0)
                        {
                            sb.Append(ParamSeparator);
                        }

                        string serializedValue = null;
                        if (value != null)
                        {
                            serializedValue = value.Serialize();
                        }
                        if (string.IsNullOrEmpty(serializedValue))
                        {
                            serializedValue = ParameterEmptyValue;
                        }
                        sb.Append(serializedValue);
                    }
                    errorParams = sb.ToString();
                }
                else
                {
                    // A phase that never started reports the code and message that StartForm
                    // stored.
                    errorParams = string.Empty;
                    outputParams = m_sError;
                    error = m_sErrorParams;
                }
            }
            catch (Exception ex)
            {
                REnvironment.Current.Protocol.PutExceptionMessage(ex);
                errorParams = string.Empty;
                // A failure while collecting results is reported with the fixed code SYS_ERROR.
                outputParams = "SYS_ERROR";
                error = ex.Message;
            }

            // Nulls become empty strings, so the length logging and the truncation below cannot
            // fail on them.
            outputParams = outputParams ?? string.Empty;
            error = error ?? string.Empty;
            errorParams = errorParams ?? string.Empty;

            if (REnvironment.Current.Protocol.DebugMode == true)
            {
                sb = new StringBuilder(500);
                if (m_SS != null)
                {
                    sb.AppendLine(string.Format(GetResourceString(RunDllResourceCodes.GUPTA_PHASERESULT_1), m_SS.PHID, Convert.ToInt64(m_SS.OPID)));
                }
                sb.AppendLine(string.Format(GetResourceString(RunDllResourceCodes.GUPTA_PHASERESULT_2), outputParams, outputParams.Length));
                sb.AppendLine(string.Format(GetResourceString(RunDllResourceCodes.GUPTA_PHASERESULT_4), error, error.Length));
                sb.AppendLine(string.Format(GetResourceString(RunDllResourceCodes.GUPTA_PHASERESULT_3), errorParams, errorParams.Length));
                REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.DEBUG, sb.ToString());
            }

            // Each reference argument is capped at 999 characters. The string assembled from the
            // parameters reaches the caller through outputParam1, while the two strings from
            // GetErrors go to error1 and errorParams1, in that order.
            error1 = outputParams.Substring(0, Math.Min(outputParams.Length, 999));
            errorParams1 = error.Substring(0, Math.Min(error.Length, 999));
            outputParam1 = errorParams.Substring(0, Math.Min(errorParams.Length, 999));

            sb = null;
            return true;
        }


        public void SetOperationEvent(double opid, double prid, int phaseNumber, int operationState,
            int phaseState, bool stopped, string error, string errorParams)
        {
            // Convert.ToInt64 rounds a double to the nearest integer, taking halves to even,
            // rather than truncating it.
            long op = Convert.ToInt64(opid);
            BankOperationState state = (BankOperationState)operationState;
            // A finished or stopped operation requests a garbage-collection pass, which the timer
            // picks up on its next tick, within 30 seconds.
            if (state == BankOperationState.Finished || stopped == true)
            {
                g_NeedGarbageCollect = true;
            }

            if (RProtocolManager.Current.DebugMode)
            {
                REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.DEBUG,
                string.Format(GetResourceString(RunDllResourceCodes.GUPTA_OPERATIONEVENT), op, phaseNumber, stopped, error)
                );
            }

            // Events are published only once InitializeSQLSession has created its thread. The send
            // is started asynchronously without a callback or state, and its completion is not
            // awaited.
            if (m_InitializeSQLSessionThread != null)
            {
                // The integer states are cast to the enums without checks, so a value with no
                // named member passes through as is.
                ROperationEvent evt = new ROperationEvent(Convert.ToInt64(opid), Convert.ToInt64(prid), phaseNumber, state, (BankPhaseState)phaseState, stopped, new RErrorCollection(error, errorParams));
                REnvironment.Current.EventManager.BeginSetEvent(evt, null, null);
            }
        }

        public void SetOperationDocumentEvent(double opid, double seid)
        {
            long op = Convert.ToInt64(opid);
            if (RProtocolManager.Current.DebugMode)
            {
                REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.DEBUG, string.Format("Gupta: Событие по операционному документу: OPID={0}, SEID={1}", op, Convert.ToInt64(seid)));
            }

            // Same gate and the same asynchronous send as in SetOperationEvent.
            if (m_InitializeSQLSessionThread != null)
            {
                IOperationDocumentEvent evt = new ROperationDocumentEvent(Convert.ToInt64(opid), Convert.ToInt64(seid));
                REnvironment.Current.EventManager.BeginSetEvent(evt, null, null);
            }
        }

        /// <summary>
        /// Сборка мусора по событию
        /// </summary>
        /// <param name="stateInfo">null, не используется</param>
        private static void CollectGarbageObjects(object stateInfo)
        {
            // Timer callback on a thread-pool thread. It does work only while the application
            // activity exists and a pass has been requested. The request flag is cleared before
            // collecting, so a request arriving during a pass causes another pass on a later tick,
            // and the finished flag stays false for the duration so that CloseGupta2NetBridge
            // waits.
            if (m_ApplicationActivity != null && g_NeedGarbageCollect == true)
            {
                g_NeedGarbageCollect = false;
                g_GarbageCollectFinished = false;

                try
                {
                    // Освобождаем неиспользуемую память
                    if (REnvironment.Current.Protocol.DebugMode == true)
                    {
                        long currentUsage = System.GC.GetTotalMemory(false);
                        REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.DEBUG, string.Format(GetResourceString(RunDllResourceCodes.GUPTA_MEM_BEFORE_GC),
                            currentUsage, Environment.NewLine));
                    }

                    // Four collections (i from 0 to 3), each followed by a 100 ms pause, so a pass
                    // takes at least 400 ms.
                    for (int i = 0; i <= 3; i++)
                    {
                        System.GC.Collect();
                        Thread.Sleep(100);
                    }

                    if (REnvironment.Current.Protocol.DebugMode == true)
                    {
                        long currentUsage = System.GC.GetTotalMemory(false);
                        REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.DEBUG, string.Format(GetResourceString(RunDllResourceCodes.GUPTA_MEM_AFTER_GC), currentUsage));
                    }

                    // Перемещаем находящиеся в оперативной памяти страницы процесса клиента в файл подкачки
                    if (REnvironment.Current.IsRemoteMachine == true)
                    {
                        using (Process currentProcess = Process.GetCurrentProcess())
                        {
                            // Passing -1 as both the minimum and the maximum size is the
                            // documented request to trim the working set as far as possible.
                            IntPtr negOne = new IntPtr(-1);
                            NativeMethods.SetProcessWorkingSetSize(currentProcess.Handle, negOne, negOne);
                        }
                        REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.DEBUG, GetResourceString(RunDllResourceCodes.GUPTA_EMPTYWORKINGSET));
                    }
                }
                finally
                {
                    g_GarbageCollectFinished = true;
                }
            }
        }

        public string GetSAPWPFViewerVersion()
        {
            string retVal = string.Empty;

            try
            {
                // The assembly is loaded by partial name. When it is not found the result is null
                // and the Location access throws, so the method logs the error and returns "N/A".
                Assembly bo = Assembly.LoadWithPartialName("SAPBusinessObjects.WPF.Viewer");
                FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(bo.Location);
                retVal = fileVersionInfo.FileVersion;
            }
            catch (Exception ex)
            {
                retVal = "N/A";
                REnvironment.Current.Protocol.PutExceptionMessage(ex);
            }

            return retVal;
        }

        public string CalculateMD5Hash(string str, ref string errorMessage)
        {
            errorMessage = string.Empty;
            string retVal = string.Empty;

            try
            {
                using (MD5 md5Hash = MD5.Create())
                {
                    // ASCII encoding replaces every character outside 0 to 127 with '?', so
                    // strings that differ only in such characters give the same hash. A null input
                    // throws here, and the method then returns an empty string along with the
                    // message.
                    byte[] data = Encoding.ASCII.GetBytes(str);
                    byte[] hashBytes = md5Hash.ComputeHash(data);

                    // Create a new Stringbuilder to collect the bytes
                    // and create a string.
                    StringBuilder sBuilder = new StringBuilder();

                    // Loop through each byte of the hashed data 
                    // and format each one as a hexadecimal string.
                    for (int i = 0; i < hashBytes.Length; i++)
                    {
                        // Each byte becomes two lowercase hex digits (for example, 10 becomes
                        // "0a"), so a successful result is always 32 characters long.
                        sBuilder.Append(hashBytes[i].ToString("x2"));
                    }

                    // Return the hexadecimal string.
                    retVal = sBuilder.ToString();
                }
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
            }

            return retVal;
        }

        public void SetLocalOperDate(DateTime operDate)
        {
            REnvironment.Current.SetLocalOperDate(operDate);
            REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.INFORMATION, string.Format("Gupta: Установлен опердень рабочего места: {0}", operDate));
        }

        public void ClearLocalOperDate()
        {
            REnvironment.Current.ClearLocalOperDate();
            REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.INFORMATION, GetResourceString(RunDllResourceCodes.GUPTA_CLEARLOCALOPERDATE));
        }

        public void SendUDPMessage(string message)
        {
            REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.DEBUG, string.Format(GetResourceString(RunDllResourceCodes.GUPTA_NEWMESSAGE), message));
            // The message is logged first and then handed to the event manager asynchronously; the
            // call returns without waiting.
            REnvironment.Current.EventManager.BeginSendMessage(message, null, null);
        }

        public void SendUDPOperationsMessage(string message)
        {
            REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.DEBUG, string.Format(GetResourceString(RunDllResourceCodes.GUPTA_NEWOPERATIONMESSAGE), message));
            REnvironment.Current.EventManager.BeginSendOperationMessage(message, null, null);
        }

        /// <summary>
        /// Перехватчик ошибок формы
        /// </summary>
        [System.Security.SecurityCritical]
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public static void OnThreadException(object sender, ThreadExceptionEventArgs t)
        {
            // Handler for exceptions on WinForms UI threads. The attributes let its catch block
            // also receive corrupted-state exceptions. If reporting fails, that failure is shown
            // and Application.Exit closes the WinForms windows and ends their message loops.
            try
            {
                Exception ex = t.Exception;
                string message = ex.Message + "\n\nStack Trace:\n" + ex.StackTrace;
                if (ex.InnerException != null)
                {
                    message += "\n" + ex.InnerException.Message + "\n\nStack Trace:\n" + ex.InnerException.StackTrace;
                }
                REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.ERROR, message);
                System.Windows.Forms.MessageBox.Show(message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception reportingError)
            {
                System.Windows.Forms.MessageBox.Show(reportingError.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                System.Windows.Forms.Application.Exit();
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        [System.Security.SecurityCritical]
        private static void CurrentDomain_UnhandledException(object sender,
            UnhandledExceptionEventArgs e)
        {
            // The cast assumes the thrown object is an Exception. This handler can only report;
            // the event has no way to mark the exception handled. It shares the reentrancy flag
            // with the dispatcher handler, so only one of the two shows a box at a time.
            Exception ex = (System.Exception)e.ExceptionObject;
            try
            {
                string message = ex.Message + "\n\nStack Trace:\n" + ex.StackTrace;
                if (ex.InnerException != null)
                {
                    message += "\n" + ex.InnerException.Message + "\n\nStack Trace:\n" + ex.InnerException.StackTrace;
                }

                REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.ERROR, message);
                if (g_DispatcherUnhandledExceptionStarted == false)
                {
                    try
                    {
                        g_DispatcherUnhandledExceptionStarted = true;
                        System.Windows.Forms.MessageBox.Show(message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    finally
                    {
                        g_DispatcherUnhandledExceptionStarted = false;
                    }
                }
            }
            catch (Exception reportingError)
            {
                REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.ERROR, "Необработанная ошибка: " + reportingError.ToString());

                if (g_DispatcherUnhandledExceptionStarted == false)
                {
                    try
                    {
                        g_DispatcherUnhandledExceptionStarted = true;
                        System.Windows.Forms.MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    finally
                    {
                        g_DispatcherUnhandledExceptionStarted = false;
                    }
                }
            }
        }
    }
}
