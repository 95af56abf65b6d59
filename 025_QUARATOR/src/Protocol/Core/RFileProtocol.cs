using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Diagnostics;
using QUARATOR.Protocol.Core;
using QUARATOR.Configuration.Core;
using QUARATOR.Common;

namespace QUARATOR.Protocol.Core
{
	/// <summary>
	/// Объект записи сообщений протокола в файл
	/// </summary>
	public class RFileProtocol : RBaseProtocol
	{
		/// <summary>
		/// Resolved once and cached in _enable; only a positive answer is cached, so while the
		/// setting reads "no" the configuration is read again on every access.
		/// </summary>
		private bool EnableToFile
		{
			get
			{
				if (_enable == null)
				{
					var section = RConfigurationManager.Instance.GetProtocolSection();
					//Если файл отсутствует или параметр не определен, то записываем сообщения в файл
					if (section == null || section.FileProtocol.ToUpper() == "Y")
					{
						_enable = true;
					}
				}

				// A null here means the section exists and its FileProtocol value is not "Y", so
				// file output stays off.
				return _enable ?? false;
			}
		}
		private bool? _enable;

		public RFileProtocol(string sProtFileName, bool bDebugMode)
			: base(bDebugMode)
		{
			// Вызов метода создания файла протокола
			ProtocolToFile(sProtFileName);
		}
		/// <summary>
		/// An explicit enable value is stored before ProtocolToFile runs, so the configuration is
		/// never consulted for this instance.
		/// </summary>
		public RFileProtocol(string sProtFileName, bool bDebugMode, bool enable)
			: base(bDebugMode)
		{
			_enable = enable;
			// Вызов метода создания файла протокола
			ProtocolToFile(sProtFileName);
		}


		/// <summary>
		/// Конструктор класса создает имя файла протокола по умолчанию
		/// </summary>
		public RFileProtocol()
		{
			bool isCorrectFile = true;
			string warnMessageList = string.Empty;
			m_ProtocolWriter = null;

			RProtocolSection section = null;

			// A failure while reading configuration is swallowed and treated like a missing
			// section, so the constructor still produces a protocol file.
			try
			{
				section = RConfigurationManager.Instance.GetProtocolSection();
			}
			catch (Exception)
			{
			}

			DirectoryInfo di;

			//Если секция отсутствует
			if (section == null)
			{
				di = new DirectoryInfo(Environment.CurrentDirectory);
			}
			else
			{
				di = new DirectoryInfo(section.Path);
			}

			// This branch is only reached with a section present, because the current directory
			// used when there is none normally exists; section.Path below relies on that.
			if (!di.Exists)
			{
				isCorrectFile = false;
				di = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
				warnMessageList = String.Format("Protocol Manager: В конфигурационном файле значение параметра '{0}' указывает на несуществующий каталог {1}, поэтому файл протокола будет создан в каталоге запуска приложения {2}", "Path", section.Path, AppDomain.CurrentDomain.BaseDirectory);
			}

			// The name is one file per day, machine and process, e.g. "20240115-HOST1-4321.ucp",
			// and FileMode.Append means a restarted process with the same id continues that file.
			string fileName = string.Format("{0}\\{1}-{2}-{3}.ucp", di.FullName, DateTime.Now.ToString("yyyyMMdd"), Environment.MachineName, System.Diagnostics.Process.GetCurrentProcess().Id);

			ProtocolToFile(fileName);

			// The warning is written only after ProtocolToFile, because before that no writer
			// exists to receive it.
			if (!isCorrectFile)
			{
				PutMessage(RProtocolMessageTypes.Warning, warnMessageList);
			}
		}

		/// <summary>
		/// Метод создания файла протокола
		/// </summary>
		/// <param name="protFileName"></param>
		public void ProtocolToFile(string protFileName)
		{

			// The name is recorded even when file output is disabled, so ProtocolFileName does not
			// show whether a file was actually opened.
			ProtocolFileName = protFileName;

			//Если нужно записать в файл
			if (EnableToFile)
			{
				// FileShare.ReadWrite lets other processes read, and write to, the same file while
				// this writer holds it open.
				FileStream fs = new FileStream(protFileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
				// Code page 866 must match what log readers expect; the log4net path uses the same
				// encoding.
				m_ProtocolWriter = new StreamWriter(fs, Encoding.GetEncoding(866));
			}

			StringBuilder sb = new StringBuilder();
			sb.Append('*', 6);
			sb.Append(' ');
			sb.Append("ОТКРЫТИЕ ПРОТОКОЛА");
			sb.Append(' ');
			sb.Append('*', 6);
			PutMessage(RProtocolMessageTypes.Information, sb.ToString());
		}

		/// <summary>
		/// Закрывает текстовый файл, связанный с записью и освобождает связанные с ним ресурсы
		/// </summary>
		/// <param name="bDirectlyDispose">
		/// истина, если  происходит явное вызов метода Dispose().<br>
		/// Если  значение параметра истина, объект освобождает  захваченные им  управляемые и неуправляемые ресурсы.<b>
		/// Если  значение параметра  ложь  объект освобождает плько неуправляемые  ресурсы.</b></param>
		protected override void Disposing(bool bDirectlyDispose)
		{
			// Closing markers are written only on an explicit Dispose; finalizer-driven disposal
			// does not touch the managed writer.
			if (bDirectlyDispose == true)
			{
				lock (SyncObject)
				{
					// Запись сообщения об окончании записи протокола
					if(m_ProtocolWriter!=null)
					{
						StringBuilder sb = new StringBuilder();
						sb.Append('*', 6);
						sb.Append(' ');
						sb.Append("ЗАКРЫТИЕ ПРОТОКОЛА");
						sb.Append(' ');
						sb.Append('*', 6);
						PutMessage(RProtocolMessageTypes.Information, sb.ToString());

						// A second marker line follows the closing one so that the closing line is
						// not the last line in the file.
						sb.Clear();
						sb.Append('*', 6);
						sb.Append(' ');
						sb.Append("LogView.exe последнюю строку не показывает");
						sb.Append(' ');
						sb.Append('*', 6);
						PutMessage(RProtocolMessageTypes.Information, sb.ToString());

						// Закрытие файла протокола
						m_ProtocolWriter.Close();
						// Освобождение объекта
						m_ProtocolWriter = null;
					}
				}
			}
			base.Disposing(bDirectlyDispose);
		}

		public override void VirtPutMessage(IProtocolMessage mess)
		{
			// Если задано имя файала протокола
			if (m_ProtocolWriter != null)
			{
				// Checked again under the lock because Disposing may null the writer between the
				// outer check and acquiring the lock.
				lock (SyncObject)
				{
					// Запись сообщения в файл протокола
					// Повторная проверка, потому что файл мог быть закрыт объектом пока текущий 
					// поток ожидал запись объекта в файл
					if (m_ProtocolWriter != null)
					{
						//Пишем информацию в поток
						mess.WriteTo(m_ProtocolWriter);
						// Flushing after every message keeps the file current for readers sharing
						// it, at the cost of one write per message.
						m_ProtocolWriter.Flush();
					}
				}
			}
			base.VirtPutMessage(mess);
		}

		#region private fields 
		private StreamWriter m_ProtocolWriter;
		#endregion

	}
}
