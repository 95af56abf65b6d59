/*
 * Declares the configuration section names and two sections that System.Configuration reads from
 * the application configuration. Each property maps to one XML attribute through the indexer, and
 * the attribute name, default, required flag and validator are declared on the property. The
 * framework applies these rules when the section is loaded or a value is set, and throws a
 * configuration error when a value breaks one. Flags are strings with Y or N defaults, not
 * booleans.
 */
using System.Configuration;

namespace QUARATOR.Configuration.Core
{
	public static class RConfigurationSections
	{
		/// <summary>
		/// Section names for the configuration file; these are plain static fields, so assigning
		/// one changes the value every later reader sees.
		/// </summary>
		public static string sectionConnectionParameters = "ConnectionParameters";
        public static string sectionApplicationDirectories = "ApplicationDirectories";
		public static string sectionProtocol = "Protocol";
		public static string sectionCommon = "COMMON";
		public static string sectionReports = "Reports";
	}

	/// <summary>
	/// Параметры для соединения с БД
	/// </summary>
	public class RConnectionParametersSection : ConfigurationSection
	{
		/// <summary>
		/// Required: a missing sqlDatabase attribute makes loading the section fail. The validator
		/// rejects a space and each listed punctuation character, so a value such as db;x is
		/// refused.
		/// </summary>
		[ConfigurationProperty("sqlDatabase", IsRequired = true)]
		[StringValidator( InvalidCharacters = " ~!@#$%^&*()[]{}/;'\"|\\")]
		public string SqlDatabase
		{
			get
			{
				// The indexer returns object, so each getter casts to the property's declared
				// type.
				return (string)this["sqlDatabase"];
			}
			set
			{
				this["sqlDatabase"] = value;
			}
		}

		[StringValidator(InvalidCharacters = " ~!@#$%^&*()[]{}/;'\"|\\")]
		[ConfigurationProperty("baseCreator", IsRequired = true)]
		public string BaseCreator
		{
			get
			{
				return (string)this["baseCreator"];
			}
			set
			{
				this["baseCreator"] = value;
			}
		}

		/// <summary>
		/// Defaults to 1 when the attribute is absent; the validator allows only 1 through 10, so 0
		/// or 11 is rejected.
		/// </summary>
		[ConfigurationProperty("sessionPoolSize", DefaultValue = 1)]
		[IntegerValidator(MinValue = 1, MaxValue = 10)]
		public int SessionPoolSize
		{
			get
			{
				return (int)this["sessionPoolSize"];
			}
			set
			{
				this["sessionPoolSize"] = value;
			}
		}

        /// <summary>
        /// No validator here, so any string is accepted, not just Y or N.
        /// </summary>
        [ConfigurationProperty("sqlTracing", DefaultValue = "N")]
        public string SqlTracing
        {
            get
            {
                return (string)this["sqlTracing"];
            }
            set
            {
                this["sqlTracing"] = value;
            }
        }

		/// <summary>
		/// Only 1 or 2 pass validation; an absent attribute means 1.
		/// </summary>
		[IntegerValidator(MinValue = 1, MaxValue = 2)]
		[ConfigurationProperty("encryptVersion", DefaultValue = 1)]
		public int EncryptVersion
		{
			get
			{
				return (int)this["encryptVersion"];
			}
			set
			{
				this["encryptVersion"] = value;
			}
		}

        /// <summary>
        /// Default 5 with no range check, so zero or negative values are taken as written.
        /// </summary>
        [ConfigurationProperty("expiryDateWarn", DefaultValue = 5)]
        public int ExpiryDateWarn
        {
            get
            {
                return (int)this["expiryDateWarn"];
            }
            set
            {
                this["expiryDateWarn"] = value;
            }
        }

        /// <summary>
        /// Limited to 0 or 1; an absent attribute means 0.
        /// </summary>
        [IntegerValidator(MinValue = 0, MaxValue = 1)]
        [ConfigurationProperty("workstationIdentificationType", DefaultValue = 0)]
        public int WorkstationIdentificationType
        {
            get
            {
                return (int)this["workstationIdentificationType"];
            }
            set
            {
                this["workstationIdentificationType"] = value;
            }
        }

        /// <summary>
        /// Default 0 and unchecked, so any integer is accepted.
        /// </summary>
        [ConfigurationProperty("liveTimeUnusedConnection", DefaultValue = 0)]
        public int LiveTimeUnusedConnection
        {
            get
            {
                return (int)this["liveTimeUnusedConnection"];
            }
            set
            {
                this["liveTimeUnusedConnection"] = value;
            }
        }
	}
	/// <summary>
	/// Все о протоколах
	/// </summary>
	public class RProtocolSection : ConfigurationSection
	{
		/// <summary>
		/// Нужно ли вести файловый протокол
		/// </summary>
		[StringValidator(MaxLength = 1), ConfigurationProperty("fileProtocol", DefaultValue = "Y")]
		public string FileProtocol
		{
			// MaxLength = 1 with the default minimum of zero allows one character or an empty
			// string, so Yes fails while an empty value passes.
			get
			{
				return (string)this["fileProtocol"];
			}
			set
			{
				this["fileProtocol"] = value;
			}
		}

		/// <summary>
		/// Нужно ли вести протокол отладки
		/// </summary>
		[StringValidator(MaxLength = 1), ConfigurationProperty("debugProtocol", DefaultValue = "N")]
		public string DebugProtocol
		{
			get
			{
				return (string)this["debugProtocol"];
			}
			set
			{
				this["debugProtocol"] = value;
			}
		}
    
		/// <summary>
		/// Нужно ли вести протокол в памяти
		/// </summary>
		[StringValidator( MaxLength = 1), ConfigurationProperty("memoryProtocol", DefaultValue = "N")]
		public string MemoryProtocol
		{
			get
			{
				return (string)this["memoryProtocol"];
			}
			set
			{
				this["memoryProtocol"] = value;
			}
		}

		/// <summary>
		/// Путь для файлового протоколирования
		/// </summary>
		[StringValidator( InvalidCharacters =  "*/\"|"), ConfigurationProperty("Path", IsRequired = false)]
		public string Path
		{
			// Forbids *, /, double quote and pipe but not backslash or colon, so a Windows path
			// such as C:\Logs passes; the attribute is optional with no default.
			get
			{
				return (string)this["Path"];
			}
			set
			{
				this["Path"] = value;
			}
		}

        /// <summary>
        /// Использовать ли при необходимости встроенный механизм протоколирования
        /// </summary>
        [ConfigurationProperty("UseOuterLogger", IsRequired = false, DefaultValue = "Y")]
        public string UseOuterLogger
        {
            // Unlike the other protocol flags this one has no length validator, so values of more
            // than one character load without error.
            get
            {
                return (string)this["UseOuterLogger"];
            }
            set
            {
                this["UseOuterLogger"] = value;
            }
        }


        /// <summary>
        /// Путь для log конфигов
        /// </summary>
        [StringValidator(InvalidCharacters = "*/\"|"), ConfigurationProperty("LogConfigFileName", IsRequired = false)]
        public string LogConfigFileName
        {
            get
            {
                return (string)this["LogConfigFileName"];
            }
            set
            {
                this["LogConfigFileName"] = value;
            }
        }
	}

}
