/*
 * Process-wide environment for the client: one instance, made on first read of Current, gives the
 * save provider pool, protocol, business object factory and services from the service locator,
 * plus the operator's session data and facts about the workstation. Services other than the
 * factory and the bank config reader are looked up again on every read. Initialize stores the
 * session IDs under the base class's SyncObject and drops any cached business objects. The User,
 * Bank and similar getters then build each object from its ID on first read. OperDate prefers a
 * workstation-local day over the session day, and Disposing releases the bank config reader.
 */
using System;
using System.IO;
using System.Reflection;

using QUARATOR.Application;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Core;
using QUARATOR.Core.Event;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Protocol.Core;
using QUARATOR.Unity.Core;
using QUARATOR.View.Core;

namespace QUARATOR.Common
{
	/// <summary>
	/// Окружение приложения: пул соединений, протокол, данные сессии оператора и общие службы.
	/// Данные сессии заполняются при подключении к базе через <see cref="IEnvironmentInitiaizer"/>
	/// </summary>
	public class REnvironment : RDisposableObject, IEnvironment, IEnvironmentInitiaizer
	{
		/// <summary>
		/// The single instance handed out by Current; g_SyncRoot guards its creation and the
		/// creation of the business object factory.
		/// </summary>
		private static REnvironment m_Current;
		private static readonly object g_SyncRoot = new object();

		/// <summary>
		/// Session IDs written only by Initialize; zero means not set, and the lazy getters below
		/// then return null.
		/// </summary>
		private long m_OperatorID;
		private long m_WorkstationID;
		private long m_DepartmentID;
		private long m_BankID;
		private long m_SettlementBankID;
		private long m_ExternalSystemID;
		private DateTime m_OperDate;
		/// <summary>
		/// Null means no workstation-local operating day, so OperDate falls back to m_OperDate.
		/// </summary>
		private DateTime? m_LocalOperDate;

		private IUser m_User;
		private IWorkstation m_Workstation;
		private IDepartment m_Department;
		private IBank m_Bank;
		private IBank m_SettlementBank;
		private IExternalSystem m_ExternalSystem;
		private RConfigBankReader m_BankConfigReader;
		private RBusinessObjectFactory m_BusinessObjectFactory;

		/// <summary>
		/// Окружение процесса; создаётся при первом обращении
		/// </summary>
		public static REnvironment Current
		{
			get
			{
				// Double-checked locking: the outer test skips the lock once the instance exists,
				// and the inner test stops two threads that both passed the outer test from each
				// creating one.
				if (m_Current == null)
				{
					lock (g_SyncRoot)
					{
						if (m_Current == null)
						{
							m_Current = new REnvironment();
						}
					}
				}

				return m_Current;
			}
		}

		/// <summary>
		/// Debug mode: switched on by the start when the debug marker file is present.
		/// </summary>
		public bool IsDebug { get; set; }

		/// <summary>
		/// Protected, so instances come from Current or a subclass; ThemeName starts empty rather
		/// than null.
		/// </summary>
		protected REnvironment()
		{
			ThemeName = string.Empty;
		}

		#region Службы

		public IRSaveProviderPool SaveProviderPool
		{
			get { return QUARATOR.SaveProvider.Core.SaveProviderPoolManager.Current; }
		}

		public IProtocol Protocol
		{
			get { return RProtocolManager.Current; }
		}

		/// <summary>
		/// The process's business object factory; made on first use
		/// </summary>
		public IBusinessObjectFactory BusinessObjectFactory
		{
			get
			{
				// Same double-checked pattern as Current, on the shared g_SyncRoot.
				if (m_BusinessObjectFactory == null)
				{
					lock (g_SyncRoot)
					{
						if (m_BusinessObjectFactory == null)
							m_BusinessObjectFactory = new RBusinessObjectFactory();
					}
				}
				return m_BusinessObjectFactory;
			}
		}

		public IEventManager EventManager
		{
			get { return ServiceLocator.Instance.Resolve<IEventManager>(); }
		}

		public IOperationEngineHelper OperationEngineHelper
		{
			get { return ServiceLocator.Instance.Resolve<IOperationEngineHelper>(); }
		}

		public ISystemPreferences SystemPreferences
		{
			get { return ServiceLocator.Instance.Resolve<ISystemPreferences>(); }
		}

		public RConfigBankReader BankConfigReader
		{
			get
			{
				// Created on first read and kept until Disposing releases it.
				if (m_BankConfigReader == null)
				{
					m_BankConfigReader = new RConfigBankReader();
				}

				return m_BankConfigReader;
			}
		}

		#endregion

		#region Данные сессии

		/// <summary>
		/// Сессия с базой данных открыта и окружение заполнено
		/// </summary>
		public bool IsSQLInitialized { get; private set; }

		/// <summary>
		/// Same value as IsSQLInitialized under a second name.
		/// </summary>
		public bool SQLInitialized
		{
			get { return IsSQLInitialized; }
		}

		public string Server { get; private set; }

		public string UserLogin { get; private set; }

		public bool IsDeveloper { get; private set; }

		public long WorkstationID
		{
			get { return m_WorkstationID; }
		}

		public long MenuID { get; private set; }

		public long ReportMenuID { get; private set; }

		public string SchemaName { get; private set; }

		public string DBName { get; private set; }

		public IUser User
		{
			get
			{
				// Built once from the operator ID; while the ID is 0 this returns null. Initialize
				// resets m_User, so the first read after a new session loads the new operator.
				if (m_User == null && m_OperatorID != 0)
				{
					m_User = RBusinessObjectFactory.Current.CreateObject<IUser>(m_OperatorID);
				}

				return m_User;
			}
		}

		public IWorkstation Workstation
		{
			get
			{
				if (m_Workstation == null && m_WorkstationID != 0)
				{
					m_Workstation = RBusinessObjectFactory.Current.CreateObject<IWorkstation>(m_WorkstationID);
				}

				return m_Workstation;
			}
		}

		public IDepartment Department
		{
			get
			{
				if (m_Department == null && m_DepartmentID != 0)
				{
					m_Department = RBusinessObjectFactory.Current.CreateObject<IDepartment>(m_DepartmentID);
				}

				return m_Department;
			}
		}

		public IBank Bank
		{
			get
			{
				if (m_Bank == null && m_BankID != 0)
				{
					m_Bank = RBusinessObjectFactory.Current.CreateObject<IBank>(m_BankID);
				}

				return m_Bank;
			}
		}

		public IBank SettlementBank
		{
			get
			{
				if (m_SettlementBank == null && m_SettlementBankID != 0)
				{
					m_SettlementBank = RBusinessObjectFactory.Current.CreateObject<IBank>(m_SettlementBankID);
				}

				return m_SettlementBank;
			}
		}

		public IExternalSystem ExternalSystem
		{
			get
			{
				if (m_ExternalSystem == null && m_ExternalSystemID != 0)
				{
					m_ExternalSystem = RBusinessObjectFactory.Current.CreateObject<IExternalSystem>(m_ExternalSystemID);
				}

				return m_ExternalSystem;
			}
		}

		/// <summary>
		/// Операционный день: установленный на рабочем месте, иначе день сессии
		/// </summary>
		public DateTime OperDate
		{
			// Example: session day A with SetLocalOperDate(B) gives B; after ClearLocalOperDate it
			// gives A again. GetSessionOperDate always returns A.
			get { return m_LocalOperDate ?? m_OperDate; }
		}

		public DateTime? LocalOperDate
		{
			get { return m_LocalOperDate; }
		}

		public DateTime GetSessionOperDate()
		{
			return m_OperDate;
		}

		public void SetLocalOperDate(DateTime operDate)
		{
			m_LocalOperDate = operDate;
		}

		public void ClearLocalOperDate()
		{
			m_LocalOperDate = null;
		}

		public void Initialize(IRSaveProvider provider, string server, long operatorID, long workstationID, long departmentID,
			long branchID, long bankID, long settlementBankID, long depositoryID, long operCalendarID, long workCalendarID,
			long menuID, long reportMenuID, DateTime operDate, string login, bool isDeveloperDB, long externalSystemID,
			string schemaName, string dbName)
		{
			// All session fields change inside one lock so they are replaced as a set.
			lock (SyncObject)
			{
				Server = server;
				m_OperatorID = operatorID;
				m_WorkstationID = workstationID;
				m_DepartmentID = departmentID;
				m_BankID = bankID;
				m_SettlementBankID = settlementBankID;
				m_ExternalSystemID = externalSystemID;
				MenuID = menuID;
				ReportMenuID = reportMenuID;
				m_OperDate = operDate;
				UserLogin = login;
				IsDeveloper = isDeveloperDB;
				SchemaName = schemaName;
				DBName = dbName;

				// Cached objects belong to the old IDs; clearing them makes the next read of each
				// getter rebuild it from the new IDs.
				m_User = null;
				m_Workstation = null;
				m_Department = null;
				m_Bank = null;
				m_SettlementBank = null;
				m_ExternalSystem = null;

				// Set last, after every session value is in place.
				IsSQLInitialized = true;
			}
		}

		#endregion

		#region Рабочее место

		public FileInfo ConfigFile { get; set; }

		public string ThemeName { get; set; }

		public bool IsDisableAnimation { get; set; }

		public string ComputerName
		{
			get { return System.Environment.MachineName; }
		}

		public string WorkstationIdentificationName
		{
			get { return ComputerName; }
		}

		/// <summary>
		/// Работа через сеанс удалённого рабочего стола
		/// </summary>
		public bool IsRemoteMachine
		{
			get { return System.Windows.Forms.SystemInformation.TerminalServerSession; }
		}

		/// <summary>
		/// Графические возможности системы: уровень отрисовки WPF на этой машине
		/// </summary>
		public GraphicRenderCapability RenderCapability
		{
			// WPF keeps the rendering tier in the high word of Tier, so shifting by 16 yields the
			// tier number, which is cast to the enum.
			get { return (GraphicRenderCapability)(System.Windows.Media.RenderCapability.Tier >> 16); }
		}

		public string Version
		{
			get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
		}

		private string m_OracleDecimalSeparator;

		/// <summary>
		/// Decimal separator of the Oracle session. It is set from the session's numeric characters
		/// (decimal separator first, then the group separator); until then the current culture's.
		/// </summary>
		public string OracleDecimalSeparator
		{
			// Until a separator is set, the current culture's decimal separator is returned.
			get { return m_OracleDecimalSeparator ?? System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator; }
			// Only the first character is kept, so the session's numeric characters ",." give ",";
			// null or empty falls back to the culture.
			set { m_OracleDecimalSeparator = string.IsNullOrEmpty(value) ? null : value.Substring(0, 1); }
		}

		/// <summary>
		/// Waits the given number of milliseconds; on the dispatcher thread pending work is
		/// processed first, so an activity waited for on that thread can finish.
		/// </summary>
		public void Sleep(int milliseconds)
		{
			var app = System.Windows.Application.Current;
			// Pending dispatcher work runs only when called on the application's UI thread; other
			// threads just sleep.
			if (app != null && Equals(System.Threading.Thread.CurrentThread, app.Dispatcher.Thread))
				QUARATOR.Core.Extensions.DispatcherObjectExtensions.DoEvents(app.Dispatcher);

			System.Threading.Thread.Sleep(milliseconds);
		}

		#endregion

		#region Сообщения

		public void ShowExceptionMessage(Exception ex)
		{
			// A null exception yields an empty message and takes the plain-message branch below.
			ShowExceptionMessage(ex == null ? string.Empty : ex.Message, ex);
		}

		public void ShowExceptionMessage(string message)
		{
			ShowExceptionMessage(message, null);
		}

		/// <summary>
		/// Записывает ошибку в протокол и показывает её пользователю
		/// </summary>
		public void ShowExceptionMessage(string message, Exception ex)
		{
			// An exception is logged in full; without one, the text is logged as an Error message.
			// The dialog is shown in both cases.
			if (ex != null)
			{
				Protocol.PutExceptionMessage(ex);
			}
			else
			{
				Protocol.PutMessage(RProtocolMessageTypes.Error, message);
			}

			ShowMessage(message, "Ошибка", MessageBoxServiceButton.OK, MessageBoxServiceImage.Error);
		}

		/// <summary>
		/// Shows errors to the user in the validation result form; a new provider each time, since
		/// it keeps the error the user selected.
		/// </summary>
		public IShowErrorProvider ValidateResultForm
		{
			get { return ServiceLocator.Instance.Resolve<IShowErrorProvider>(); }
		}

		public MessageBoxServiceResult ShowMessage(string message)
		{
			return ShowMessage(message, string.Empty, MessageBoxServiceButton.OK, MessageBoxServiceImage.Information);
		}

		public MessageBoxServiceResult ShowMessage(string message, string caption, MessageBoxServiceButton button, MessageBoxServiceImage image)
		{
			// Resolved on every call, so the service registered at that moment is used.
			IMessageBoxService service = ServiceLocator.Instance.Resolve<IMessageBoxService>();
			return service.Show(message, caption, button, image);
		}

		#endregion

		protected override void Disposing(bool bDirectlyDispose)
		{
			// Released only on direct disposal; nulling the field means a later read of
			// BankConfigReader makes a new reader.
			if (bDirectlyDispose && m_BankConfigReader != null)
			{
				m_BankConfigReader.Dispose();
				m_BankConfigReader = null;
			}

			// The base class finishes its own disposal after this class has released its reader.
			base.Disposing(bDirectlyDispose);
		}
	}
}
