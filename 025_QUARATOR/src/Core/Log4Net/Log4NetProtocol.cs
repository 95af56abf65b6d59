/*
 * Writes the program's protocol messages through log4net, set up either from a configuration file
 * named in the protocol section (Log4Net.config when none is named) or from a built-in default.
 * The default logs to a .ucp file in code page 866, plus an optional trace appender. The
 * constructor chooses which setup runs and stores the logger to use for messages without a
 * context. Each message goes through VirtPutMessage, which picks a logger, then PutMessage, which
 * fills the layout's properties and writes only when ShouldLog allows the level.
 */
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using log4net.Util;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using QUARATOR.Common;
using QUARATOR.Configuration.Core;
using QUARATOR.Protocol.Core;


namespace QUARATOR.Core.Log4Net
{
	public class Log4NetProtocol : RBaseProtocol
	{
		/// <summary>
		/// Для указанного файла ищет подуатчик, записывающий лог в файл
		/// </summary>
		/// <param name="fileName">Имя файла для вывода в лог</param>
		public void SetFileName(string fileName)
		{
			// Only the first FileAppender in the repository is renamed. When there is none, a new
			// file appender with the default pattern and code page 866 is added through
			// BasicConfigurator, alongside any appenders already configured.
			bool success = false;
			//ищем апендер протоколирующий в файл
			foreach (IAppender app in LogManager.GetRepository().GetAppenders())
			{
				if (app is FileAppender)
				{
					//и правим имя
					FileAppender fApp = app as FileAppender;
					fApp.File = fileName;
					success = true;
					break;
				}
			}
			if (!success)
			{
				//если такой апендер не найден, то создаем его
				PatternLayout patternLay = new PatternLayout();

				patternLay.ConversionPattern = "%property{levelShort}  %date{HH:mm:ss} %property{TreadId} %message%newline";
				patternLay.ActivateOptions();
				BasicConfigurator.Configure(new FileAppender(patternLay, fileName) { Encoding = Encoding.GetEncoding(866) });
			}
		}

		/// <summary>
		/// With createDef the configuration file is never read: the default setup uses
		/// protFileName, or a generated name when it is empty, and Name becomes "DefaultConfig";
		/// otherwise init loads the file. This form writes through the logger named by an empty
		/// string.
		/// </summary>
		public Log4NetProtocol(bool createDef, string protFileName = null, bool addTriceAppender = true)
		{
			_logger = LogManager.GetLogger(string.Empty);
			if (createDef)
			{
				CreateDefaultConfig(protFileName, addTriceAppender);
				Name = "DefaultConfig";
			}
			else
				init();
		}

		public string Name { get; set; }


		#region private fields 

		private ILog _logger;

		private ILog GetLogger()
		{
			return _logger;
		}
		#endregion private fields 

		#region constructor
		/// <summary>
		/// Always reads configuration through init, and writes through the logger named "ps" when a
		/// message has no context.
		/// </summary>
		public Log4NetProtocol()
		{
			_logger = LogManager.GetLogger("ps");
			init();
		}
		#endregion constructor

		private void init()
		{
			string sFileCfg = string.Empty;
			RProtocolSection section = RConfigurationManager.Instance.GetProtocolSection();
			//Если секция определена
			if (section != null)
			{
				sFileCfg = section.LogConfigFileName;

				// The trailing separator lets a path be joined directly to a file name, e.g.
				// "C:\Logs" becomes "C:\Logs/". It is stored as the dir property of the logical
				// thread context before Configure runs, so the configuration can refer to it.
				string dir = section.Path;
				if (!dir.EndsWith("/") && !dir.EndsWith("\\"))
					dir += "/";
				LogicalThreadContext.Properties["dir"] = dir;
			}

			if (string.IsNullOrWhiteSpace(sFileCfg))
				sFileCfg = "Log4Net.config";

			// Any failure while loading the file falls back to the default setup and logs the
			// original exception, wrapped in a new one; if the fallback throws too, that error is
			// only shown in a message box.
			try
			{
				if (File.Exists(sFileCfg))
				{
					FileInfo pdf_conf = new FileInfo(sFileCfg);

					XmlConfigurator.Configure(pdf_conf);
					Name = sFileCfg;
				}
				else
					CreateDefaultConfig();

			}
			catch (Exception ex)
			{
				try
				{
					CreateDefaultConfig();
					//Если произошло исключение, то записываем исходнок исключение в протокол, а не исключение обработки в файле Log4Net
					this.PutExceptionMessage(new Exception("Ошибка инициализации Log4Net.config", ex));
				}
				catch(Exception e)
				{
					MessageBox.Show(e.ToString());
				}
			}

			//Условие если не инициализирован в блоке try
			if (!LogManager.GetRepository().Configured)
			{
				CreateDefaultConfig();
				this.PutExceptionMessage(new Exception("Ошибка инициализации Log4Net.config"));
			}
		}
		/// <summary>
		/// Создает конфигурацию для работы Лога по умолчанию
		/// </summary>
		private void CreateDefaultConfig(string protFileName = null, bool addTriceAppender = true)
		{
			// Keeps only the last problem found. It is logged after the appenders exist, so the
			// warning lands in the new file.
			string warnMessageList = null;
			PatternLayout pattern = new PatternLayout();
			pattern.ConversionPattern = "%property{levelShort}  %date{HH:mm:ss} %property{TreadId} %message%newline";

			pattern.ActivateOptions();

			string path = string.Empty;

			// A missing section makes reading section.Path throw; that becomes a warning and path
			// stays empty, which later selects the Log subfolder of the working directory.
			try
			{
				var section = RConfigurationManager.Instance.GetProtocolSection();
				path = section.Path;
			}
			catch(Exception)
			{
				warnMessageList = "В конфиг файле не найден путь для лога.";
			}
			// A relative path starting with ".." is anchored to the working directory, e.g.
			// "..\logs" becomes the working directory, a separator and "..\logs".
			if (path.StartsWith(".."))
				path = FileHelper.WorkingDirectory() + Path.DirectorySeparatorChar + path;

			DirectoryInfo di;
			if (!string.IsNullOrWhiteSpace(path))
			{
				try
				{
					di = new DirectoryInfo(path);
				}
				catch (Exception)
				{
					warnMessageList = "В конфиг файле определен не существующий путь для лога. " + path;
					di = new DirectoryInfo(Environment.CurrentDirectory);
				}
			}
			else
			{
				di = new DirectoryInfo(FileHelper.WorkingDirectory() + Path.DirectorySeparatorChar + "Log");
			}

			// The generated name holds the directory, start time to the second, machine name and
			// process id, so processes sharing a directory get separate files.
			if (string.IsNullOrWhiteSpace(protFileName))
				protFileName = string.Format("{0}\\{1}-{2}-{3}.ucp", di.FullName, DateTime.Now.ToString("yyyy_MM_dd-HH_mm_ss"), Environment.MachineName, System.Diagnostics.Process.GetCurrentProcess().Id);


			ProtocolFileName = protFileName;
			
			//Добавляем  FileAppender
			BasicConfigurator.Configure(new FileAppender(pattern, protFileName) { Encoding = Encoding.GetEncoding(866) });
			// Code page 866 is set on every FileAppender in the repository, including ones
			// configured earlier, not only the one just added.
			foreach (IAppender appender in LogManager.GetRepository().GetAppenders())
			{
				var appFil = appender as FileAppender;
				if (appFil != null)
				{
					appFil.Encoding = Encoding.GetEncoding(866);
					continue;
				}
			}

			if (addTriceAppender)
			{
				TraceAppender trc = new TraceAppender();

				trc.Layout = pattern;

				trc.Layout = pattern;
				BasicConfigurator.Configure(trc);
			}

			if (!string.IsNullOrWhiteSpace(warnMessageList))
				this.PutExceptionMessage(new Exception(warnMessageList)); 
		}
		/// <summary>
		/// Освобождение ресурсов объекта
		/// </summary>
		/// <param name="bDirectlyDispose">истина, если происходит явный вызов Dispose()</param>
		protected override void Disposing(bool bDirectlyDispose)
		{
			// Only an explicit Dispose shuts log4net down; LogManager.Shutdown closes the
			// appenders of the whole log4net system, so other loggers in the process stop writing
			// as well.
			if (bDirectlyDispose)
			{
				_logger = null;
				LogManager.Shutdown();
			}
			base.Disposing(bDirectlyDispose);
		}

		public override void VirtPutMessage(IProtocolMessage protocolMessage)
		{
			ILog log;
			// A message with a context goes through a logger named after the context's type, so
			// level settings for that type in the configuration apply.
			if (protocolMessage.Context != null)
			{
				log = LogManager.GetLogger(protocolMessage.Context.GetType());
			}
			else
				log = _logger;

			PutMessage(log, protocolMessage.MessageType, protocolMessage.FormatedMessage);
		}

		private void PutMessage(ILog log, RProtocolMessageTypes messageType, object message)
		{

			// These properties feed %property{TreadId} and %property{levelShort}, e.g. thread 26
			// becomes "001A" and Warning becomes "W". The letter is taken by the level's number,
			// since the level's other names (WARN, SQL, ...) may come back from ToString.
			LogicalThreadContext.Properties["TreadId"] = Thread.CurrentThread.ManagedThreadId.ToString("X4");
			LogicalThreadContext.Properties["levelShort"] = "FEWIDST".Substring((int)messageType, 1);

			if (ShouldLog(log, messageType))
			{
				switch (messageType)
				{
					case RProtocolMessageTypes.Fatal:
						log.Fatal(message);
						break;
					// Splash and Trace are logged at Debug level, but ShouldLog returns false for
					// them, so they are never written.
					case RProtocolMessageTypes.Splash:
					case RProtocolMessageTypes.Trace:
						log.Debug(message);
						break;
					case RProtocolMessageTypes.Error:
						log.Error(message);
						break;
					case RProtocolMessageTypes.Warning:
						log.Warn(message);
						break;
					case RProtocolMessageTypes.Information:
						log.Info(message);
						break;
					case RProtocolMessageTypes.Debug:
						log.Debug(message);
						break;
				}
			}
		}

		private static void LogBase(ILog log, RProtocolMessageTypes loggingLevel, string message, object loggingProperties, Exception exception)
		{
			if (ShouldLog(log, loggingLevel))
			{
				PushLoggingProperties(loggingProperties);

				switch (loggingLevel)
				{
					case RProtocolMessageTypes.Debug:
						log.Debug(message, exception);
						break;
					case RProtocolMessageTypes.Information:
						log.Info(message, exception);
						break;
					case RProtocolMessageTypes.Warning:
						log.Warn(message, exception);
						break;
					case RProtocolMessageTypes.Error:
						log.Error(message, exception);
						break;
					case RProtocolMessageTypes.Fatal:
						log.Fatal(message, exception);
						break;
				}
			}
		}

		/// <summary>
		/// Each public instance property with a non-null value is pushed as a string onto the stack
		/// named after it, e.g. new { OrderId = 5 } pushes "5" onto the "OrderId" stack.
		/// </summary>
		private static void PushLoggingProperties(object loggingProperties)
		{
			if (loggingProperties != null)
			{
				var type = loggingProperties.GetType();

				var properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public);
				for (int i = 0; i < properties.Length; i++)
				{
					var value = properties[i].GetValue(loggingProperties, null);
					if (value != null)
					{
						log4net.ThreadContext.Stacks[properties[i].Name].Push(value.ToString());
					}
				}
			}
		}

		/// <summary>
		/// The logger's own enabled check for the level decides, so the configured threshold
		/// applies; a null logger, or any type other than these five, gives false.
		/// </summary>
		private static bool ShouldLog(ILog log, RProtocolMessageTypes loggingLevel)
		{
			if (log == null)
				return false;

			switch (loggingLevel)
			{
				case RProtocolMessageTypes.Debug:
					return log.IsDebugEnabled;
				case RProtocolMessageTypes.Information:
					return log.IsInfoEnabled;
				case RProtocolMessageTypes.Warning:
					return log.IsWarnEnabled;
				case RProtocolMessageTypes.Error:
					return log.IsErrorEnabled;
				case RProtocolMessageTypes.Fatal:
					return log.IsFatalEnabled;
				default:
					return false;
			}
		}
	}
}
