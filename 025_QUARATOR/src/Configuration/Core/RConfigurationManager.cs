/*
 * Supplies the program's configuration sections (connection parameters, protocol, application
 * directories, reports, common) through one shared instance. Each section can be set from code
 * through a static Set method that stores it in a field. The matching Get method returns that
 * stored value first. Otherwise it reads the section from the file named by LocalConfigFileName,
 * and failing that from the running application's own config. Connection, directories and common
 * getters throw when no source has the section, the report getter returns null, and the protocol
 * getter throws only once REnvironment.Current.SQLInitialized is true. GetConfigFileProperty picks
 * one of these getters by section name and reads a single named value from the result.
 */
using System;
using System.Configuration;
using System.Threading;
using QUARATOR.Common;
using System.IO;
namespace QUARATOR.Configuration.Core
{
    public class RConfigurationManager : IRConfigReader
    {
        /// <summary>
        /// Path of an extra config file; while it is null or empty, every getter skips the
        /// mapped-file step and goes straight to the application's own config.
        /// </summary>
        private string m_LocalConfigFileName;
        /// <summary>
        /// Явно определенные секции (определенные в выполняемом приложении вида psrobot.exe.config или местоположение
        /// которого не совпадает с директорией exe-файла 
        /// </summary>
        private RConnectionParametersSection m_GuptaProxyConnectionParametersSection = null;
        /// <summary>
        /// Параметры протоколирования
        /// </summary>
        private RProtocolSection m_GuptaProxyProtocolSection = null;
        /// <summary>
        /// Для хранения секции со справочниками
        /// </summary>
        private RApplicationDirectoriesSection m_GuptaProxyApplicationDirectoriesSection = null;

        /// <summary>
        /// Created lazily by Instance; the static setters write through it, so values they store
        /// are seen by getters called on Instance.
        /// </summary>
        private static RConfigurationManager _instance;
        /// <summary>
        /// Report section set from code; null means the getter falls through to the config files.
        /// </summary>
        private RApplicationDirectoriesSection _reportSection = null;

        /// <summary>
        /// Common section set from code; null means GetCommonSection reads the config files
        /// instead.
        /// </summary>
        private RApplicationDirectoriesSection _commonSection = null;

        /// <summary>
        /// Lock object used only by GetProtocolSection around its file lookup and read.
        /// </summary>
        private object ob = new object();

        /// <summary>
        /// Private, so the only instance is the one handed out by Instance.
        /// </summary>
        private RConfigurationManager() 
        {
            
        }

        public static RConfigurationManager Instance
        {
            get
            {
                // The first access creates the instance and later accesses return that same
                // object.
                if (_instance == null)
                {
                    _instance = new RConfigurationManager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Директория и имя конфигурационного файла для чтения
        /// </summary>
        public string LocalConfigFileName
        {
            // Sections read from files are not stored in fields, so a new value here takes effect
            // on the next Get call; sections set from code still take precedence over it.
            set { m_LocalConfigFileName = value; }
            get
            {
                return m_LocalConfigFileName; 
            }
        }
        


        /// <summary>
        /// Установить параметры соединения из кода программы
        /// </summary>
        public static void SetConnectionParametersSection(RConnectionParametersSection parSec)
        {
            // Delegates to the shared instance, so the section is visible to every caller of
            // Instance.
            Instance.SetConnectionParametersSectionInternal(parSec);
        }
        /// <summary>
        /// Внутренний вариант установки параметров соединения из кода прогр.
        /// </summary>
        internal void SetConnectionParametersSectionInternal(RConnectionParametersSection parSec)
        {
            // Passing null clears the code-set section, and the next
            // GetConnectionParametersSection reads the files again.
            m_GuptaProxyConnectionParametersSection = parSec;
        }

        public static void SetProtocolSection(RProtocolSection parSec)
        {
            Instance.SetProtocolSectionInternal(parSec);
        }
       /// <summary>
       /// Внутренний вариант установки параметров протоколирования из кода прогр.
       /// </summary>
        internal void SetProtocolSectionInternal(RProtocolSection parSec)
        {
            m_GuptaProxyProtocolSection = parSec;
        }

        /// <summary>
        /// Прочитать секцию соединений из файла конфигурации
        /// </summary>
        public RConnectionParametersSection GetConnectionParametersSection()
        {
            RConnectionParametersSection parameters = m_GuptaProxyConnectionParametersSection;
            // Определены ли секцию из кода программы
            if (parameters == null)
            {
                // Lookup order, traced: with no code-set section and LocalConfigFileName
                // "x.config", the section is taken from x.config; if x.config lacks it, the
                // application's own config is tried next; if that also lacks it, the check below
                // throws.
                if (!string.IsNullOrEmpty(LocalConfigFileName))
                {
                    ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
                    fileMap.ExeConfigFilename = LocalConfigFileName;
                    // ConfigurationUserLevel.None opens the mapped file as a plain exe config; the
                    // file is reopened on every call.
                    System.Configuration.Configuration conf = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
                    // The as-cast yields null both when the section is absent and when it has
                    // another type, and either case falls through to the application config.
                    parameters = conf.GetSection(RConfigurationSections.sectionConnectionParameters) as RConnectionParametersSection;
                }

                // Определена ли секция соединения в конфиге?
                if(parameters == null)
                {
                    // ConfigurationManager.GetSection reads the running application's own config
                    // file.
                    parameters = ConfigurationManager.GetSection(RConfigurationSections.sectionConnectionParameters)
                        as RConnectionParametersSection;
                }
            }
            // Null here means neither code nor either config file supplied the section.
            if (parameters == null)
            {
                throw new System.SystemException(
                    string.Format("В конфигурационном файле не определена секция {0}", RConfigurationSections.sectionConnectionParameters));

            }

           return parameters;
          
        }

        public static void SetApplicationDirectoriesSection(RApplicationDirectoriesSection parSec)
        {
            Instance.SetApplicationDirectoriesSectionInternal(parSec);
        }
       /// <summary>
       /// Внутренний вариант установки параметров справочных директорий из кода прогр.
       /// </summary>
        internal void SetApplicationDirectoriesSectionInternal(RApplicationDirectoriesSection parSec)
        {
            m_GuptaProxyApplicationDirectoriesSection = parSec;
        }
        
        public RApplicationDirectoriesSection GetApplicationDirectoriesSection()
        {
            // Follows the same three-step order as GetConnectionParametersSection: the code-set
            // value, then the named file, then the application config.
            RApplicationDirectoriesSection parameters = m_GuptaProxyApplicationDirectoriesSection;

            // Определены ли секцию из кода программы
            if (parameters == null)
            {
                if (!string.IsNullOrEmpty(LocalConfigFileName))
                {
                    // Установлено свойство, указывающее, где искать конфигурационный файл не в директорией выполняемого приложения            
                    ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
                    fileMap.ExeConfigFilename = LocalConfigFileName;

                    System.Configuration.Configuration conf = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
                    parameters = conf.GetSection(RConfigurationSections.sectionApplicationDirectories) as RApplicationDirectoriesSection;
                }

                // Определена ли секция Directories в конфиге?
                if (parameters == null)
                {
                    parameters = ConfigurationManager.GetSection(RConfigurationSections.sectionApplicationDirectories)
                        as RApplicationDirectoriesSection;
                }
            }

            if (parameters == null)
            {
                throw new System.SystemException(
                    string.Format("В конфигурационном файле не определена секция {0}", RConfigurationSections.sectionApplicationDirectories));

            }

            return parameters;

        }
        public static void SetRepotSection(RApplicationDirectoriesSection parSec)
        {
            // Stores the report section on the shared instance, so it takes precedence over both
            // config files.
            Instance.SetRepotSectionInternal(parSec);
        }
        /// <summary>
        /// Внутренний вариант установки секции отчетов из кода прогр.
        /// </summary>
        internal void SetRepotSectionInternal(RApplicationDirectoriesSection parSec)
        {
            _reportSection = parSec;
        }
        public RApplicationDirectoriesSection GetReportSection()
        {
            RApplicationDirectoriesSection parameters = _reportSection;
            // The named file is read only when no report section was set from code. A value set
            // in code takes precedence over the file.
            if (parameters == null && !string.IsNullOrEmpty(LocalConfigFileName))
            {
                // Установлено свойство, указывающее, где искать конфигурационный файл не в директорией выполняемого приложения            
                ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
                fileMap.ExeConfigFilename = LocalConfigFileName;

                System.Configuration.Configuration conf = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
                parameters = conf.GetSection(RConfigurationSections.sectionReports) as RApplicationDirectoriesSection;
            }

            // Определена ли секция Directories в конфиге?
            if (parameters == null)
            {
                parameters = ConfigurationManager.GetSection(RConfigurationSections.sectionReports)
                    as RApplicationDirectoriesSection;
            }
            // Unlike the other directory getters, no exception is thrown here; null is returned
            // when no source has the section, and GetConfigFileProperty then logs the missing
            // section.
            return parameters;

        }
        public static void SetCommonSection(RApplicationDirectoriesSection parSec)
        {
            // Stores the common section on the shared instance, so GetCommonSection skips the
            // config files.
            Instance.SetCommonSectionInternal(parSec);
        }
        /// <summary>
        /// Внутренний вариант установки общей секции из кода прогр.
        /// </summary>
        internal void SetCommonSectionInternal(RApplicationDirectoriesSection parSec)
        {
            _commonSection = parSec;
        }
        public RApplicationDirectoriesSection GetCommonSection()
        {
            // Same order as the other getters, and it throws when the section is absent
            // everywhere.
            RApplicationDirectoriesSection parameters = _commonSection;
            // Определены ли секцию из кода программы
            if (parameters == null)
            {
                if (!string.IsNullOrEmpty(LocalConfigFileName))
                {
                    // Установлено свойство, указывающее, где искать конфигурационный файл не в директорией выполняемого приложения            
                    ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
                    fileMap.ExeConfigFilename = LocalConfigFileName;

                    System.Configuration.Configuration conf = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
                    parameters = conf.GetSection(RConfigurationSections.sectionCommon) as RApplicationDirectoriesSection;
                }

                // Определена ли секция Directories в конфиге?
                if (parameters == null)
                {
                    parameters = ConfigurationManager.GetSection(RConfigurationSections.sectionCommon)
                        as RApplicationDirectoriesSection;
                }
            }

            if (parameters == null)
            {
                throw new System.SystemException(
                    string.Format("В конфигурационном файле не определена секция {0}", RConfigurationSections.sectionCommon));

            }

            return parameters;

        }

        /// <summary>
        /// Простое чтение секции протоколирования
        /// </summary>
        public RProtocolSection GetProtocolSection()
        {
            RProtocolSection parameters = m_GuptaProxyProtocolSection; //для получения протокола секция определяется при инициализации переменной

            // Определена ли секция из кода программы
            if (parameters == null)
            {
                //Когда вызываем протокол из демона и там не окружение УБП не создается
                bool locker = false;
                try
                {
                    // Monitor.Enter sets locker to true only once the lock is actually taken, so
                    // the finally block releases it only in that case. The code-set shortcut above
                    // runs outside the lock.
                    Monitor.Enter(ob, ref locker);
                
                    if (!string.IsNullOrEmpty(LocalConfigFileName))
                    {
                        // Установлено свойство, указывающее, где искать конфигурационный файл не в директорией выполняемого приложения            
                        ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
                        string fileName = LocalConfigFileName;
                        // A name that does not exist relative to the current directory is retried
                        // under FileHelper.WorkingDirectory(). With that directory D and name n,
                        // the second try is D, then the platform separator, then n. If both paths
                        // are missing, an exception naming the second path is thrown.
                        if (!File.Exists(fileName))
                        {
                            fileName = FileHelper.WorkingDirectory() + Path.DirectorySeparatorChar + LocalConfigFileName;
                            if (!File.Exists(fileName))
                            {
                                throw new System.Exception("Не найден конфигурационный файл " + fileName);
                            }

                        }

                        fileMap.ExeConfigFilename = fileName;
                        try
                        {
                            // Any exception from opening or reading the file reaches the caller,
                            // and the outer finally still releases the lock.
                            System.Configuration.Configuration conf = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
                            parameters = conf.GetSection(RConfigurationSections.sectionProtocol) as RProtocolSection;
                        }
                        catch (Exception)
                        {
                            throw;
                        }

                    }

                    // Определена ли секция протоколирования в конфиге?
                    if (parameters == null)
                    {
                        // Used when no file name is set or the named file has no protocol section.
                        parameters = ConfigurationManager.GetSection(RConfigurationSections.sectionProtocol)
                            as RProtocolSection;
                    }
                }
                finally
                {
                    if (locker)
                    {
                        Monitor.Exit(ob);
                    }
                }
            }

            // A missing protocol section is an error only after SQL initialization; before that,
            // null is returned so callers can run without logging settings.
            if (parameters == null && REnvironment.Current.SQLInitialized) //Когда окружение еще не определено, чтение не считается ошибкой
            {
                throw new System.SystemException(
                    string.Format("В конфигурационном файле не определена секция {0}", RConfigurationSections.sectionProtocol));

            }
            return parameters;
        }

        /// <summary>
        /// Returns one value from a named section, or null when the section or value cannot be
        /// found. Lookup failures inside a found section are logged, not thrown.
        /// </summary>
        public static string GetConfigFileProperty(string sectName, string propName)
        {
            string result = null;
            ConfigurationSection sect;
            // Matching is case-insensitive, so "dirs" and "DIRS" both select the directories
            // section. A null sectName throws from ToUpper, and an unknown name throws from the
            // default branch.
            switch (sectName.ToUpper())
            {
                case "COMMON":
                    sect = RConfigurationManager.Instance.GetCommonSection();
                    break;
                case "DIRS":
                    sect = RConfigurationManager.Instance.GetApplicationDirectoriesSection();
                    break;
                case "REPORTS":
                    sect = RConfigurationManager.Instance.GetReportSection();
                    break;
                case "PROTOCOL":
                    sect = RConfigurationManager.Instance.GetProtocolSection();
                    break;
                default: 
                    throw new Exception("Этой функцией можно читать только секции COMMON,DIR,REPORTS");
            }
            // Only the report and protocol getters can return null here; the other three throw
            // before reaching this point.
            if (sect != null)
            {
                // Common, dirs and reports sections are all this type, and their value is the Path
                // of the Directories entry keyed by propName.
                RApplicationDirectoriesSection rSect = sect as RApplicationDirectoriesSection;
                if (rSect != null)
                {
                    try
                    {
                        // Checked before reading .Path so that a missing key is logged instead of
                        // dereferencing null; the catch below logs any failure of the indexer and
                        // leaves the result null.
                        object obj = rSect.Directories[propName];
                        if (obj != null)
                        {
                            result = ((RApplicationDirectoriesSection)sect).Directories[propName].Path;
                            // Logs the value that was read at debug level, so it can be traced
                            // later.
                            REnvironment.Current.Protocol.PutDebugMessage(string.Format("В секции {0} конфигурационного файла прочли свойство {1}={2}", sectName, propName, result));
                        }
                        else
                        {
                           REnvironment.Current.Protocol.PutExceptionMessage(new System.Exception(string.Format("В секции {0} конфигурационного файла не определено свойство {1}", sectName, propName)));
                        }
                    }
                    catch (Exception ex)
                    {
                        REnvironment.Current.Protocol.PutExceptionMessage(new System.Exception(string.Format("В секции {0} конфигурационного файла не определено свойство {1}", sectName, propName), ex));
                    }
                }

                RProtocolSection pSect = sect as RProtocolSection;
                if (pSect != null)
                {
                    // A protocol section is not a directories section, so the block above is
                    // skipped and the value is looked up by property name. The as-cast turns any
                    // non-string value into null.
                    result = ObjectHelper.GetObjectSubItem(pSect, propName) as string;
                }
            } else
            {
                // A missing section is logged rather than thrown, and the method returns null.
                REnvironment.Current.Protocol.PutExceptionMessage(new System.Exception(string.Format("Не найдена секция конфигурационного файла {0} (ищем свойство {1})", sectName, propName)));
            }

            return result;
        }
    }
}
