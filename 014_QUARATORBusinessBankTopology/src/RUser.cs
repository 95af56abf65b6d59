using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Business.BankTopology.Services;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using System.Linq.Expressions;
using QUARATOR.Unity.Core;
using QUARATOR.Unity;
using QUARATOR.Unity.Core.Attributes;
using QUARATOR.Business.Money;

namespace QUARATOR.Business.BankTopology
{
	/// \addtogroup Business
	/// @{
	/// \addtogroup QUARATOR_Business_BankTopology
	/// \ingroup Business
	// @{
	[RLoadProcedure("REGSUBJ.User_GetCRS", AutoAddErrorParam = false)]
	[RSavedProcedure("REGSUBJ.User_Save", AutoAddErrorParam = true, CallLoad = false, ThisOnly = true)]
	[RBusinessFactoryCacheable]
	[RDeleteProcedure("REGSUBJ.User_Delete")]
	// Область видимости ID сотрудника
	[RSavedClassProperty("p_nEMID", "p_nEMID", "ID",
		LoadOraType = DbParameterType.oraNumber, LoadDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.oraNumber, SavedDirection = System.Data.ParameterDirection.InputOutput)]
	// Область видимости Имени сотрудника
	[RSavedClassProperty("t25name", "p_sNAME", "Name")]
	// Область видимости состояния шаблона определяющего состояние видимости и значения для передачи в функции обработки базы
	[RSavedClassProperty("p_nNew", "p_nNew", "New")]
	// Область видимости состояния деления сотрудников (0-Фронтоффис, 1-бекофис)
	[RSavedClassProperty("t25scde", "p_nSCDE", "ApplicationStateID")]
    public class RUser : RBusinessObject, IUser
	{
		private IList<RObjectAccessRight> m_InitialUserRolesInner = new List<RObjectAccessRight>();
		private IList<RUserJob> m_InitialUserJobsInner = new List<RUserJob>();
		private IList<RAvailableWorkingDepartment> m_InitialUserDepartmentsInner = new List<RAvailableWorkingDepartment>();

		#region Конструкторы 
		public RUser()
		{
		}

		/// <summary>
		/// Функция инициализирует поле bNew возможности идентификации нового или не нового объекта
		/// </summary>
		/// <param name="bNew">Состояние сотрудника новый-старый</param>
		public RUser(bool bNew)
			: this()
		{
			New = bNew;
		}

		/// <summary>
		/// Конструктор заполняющий все поля класса RUser
		/// </summary>
		/// <param name="Id">Идентификатор</param>
		/// <param name="name">Имя</param>
		/// <param name="userType">Тип сотрудника</param>
		/// <param name="sBankCode">Код банка</param>
		public RUser(decimal Id, string name, RUserType userType, string sBankCode)
			: base(Id, name)
		{
			UserType = userType;
			// The field is set directly, so the value set here stays in m_sCode.
			m_sCode = sBankCode;
		}
		#endregion

		#region Методы

		/// <summary>
		/// Возвращает объект сотрудника функцией GetObject на основании объекта фабрики RBusinessObjectFactory получившим идентификатор Id  
		/// </summary>
		/// <param name="nEMID">Идентификатор Employee (сотрудник)</param>
		/// <returns>Объект сотрудника</returns>
		public static IUser GetUser(decimal nEMID)
		{
			IUser user = null;

			// Returns null if the factory's object is not an IUser.
			user = RBusinessObjectFactory.Current.GetObject(nEMID, typeof(IUser)) as IUser;

			return user;
		}

		/// <summary>
		/// Инициализация с помощью функции SetTypeID(110), которая устанавливает значение 110 в константе TypeID
		/// Бизнес объекта сотрудника Пользователя
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			SetTypeID(RObjectStandardTypes.Employee);
			// Set after base.Initialize, so every new object starts with ApplicationStateID 1.
			ApplicationStateID = 1;
		}

		/// <summary>
		/// Собирает ошибки методом Add объекта errors: если PositionID равно 2, имя пользователя не указано, если пользователь с соответствующим входным именем уже есть,
		/// не задано подразделение регистрации или входное имя, есть ошибки в счетах или дублированные счета.
		/// Если пользователь новый то объекту userNameExistanceChecker присваивается имя и входное имя пользователя Login, 
		/// если пользователь не новый то к предыдущим параметрам добавляется значение объекта ID
		/// </summary>
		/// <param name="provider">Объект RSaveProvider содержащий методы доступа к данным</param>
		/// <returns>Возвращает массив ошибок</returns>
		protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
		{
			IErrorCollection errors = base.VirtValidateBeforeSaving(provider);
			// A PositionID of 2 is rejected outright, whatever the rest of the data.
			if (PositionID == 2)
			{
				errors.Add(new RError("TEXT", "Тип Сотрудник нельзя менять на Роль"));
			}
			if (string.IsNullOrEmpty(Name))
			{
				RError e = new RError("TEXT", "Не задано имя пользователя");
				errors.Add(e);
			}
			UserNameExistanceCheckerService userNameExistanceChecker;
			// A new user has no ID yet, so the login check runs without one. An existing user
			// passes its ID, presumably so its own record is not counted as a duplicate.
			if (New)
			{
				userNameExistanceChecker = new UserNameExistanceCheckerService(Name, Login);
			}
			else
			{
				userNameExistanceChecker = new UserNameExistanceCheckerService(Name, Login, ID);
			}
			userNameExistanceChecker.Execute();
			if (userNameExistanceChecker.IsLoginExists)
			{
				RError e = new RError("TEXT", "Пользователь с таким входным именем уже существует");
				errors.Add(e);
			}
			if (DepartmentID == 0 || RegistrationDepartment == null)
			{
				RError e = new RError("TEXT", "Не задано подразделение регистрации пользователя");
				errors.Add(e);
			}
			// External users may have an empty or blank login. All other types must have one.
			if (UserType != RUserType.External && string.IsNullOrWhiteSpace(Login))
			{
				RError e = new RError("TEXT", "Не задано входное имя пользователя");
				errors.Add(e);
			}
			// A single provider from the pool is shared by all account validations and returned
			// when the using block ends.
			using (var p = REnvironment.Current.SaveProviderPool.GetProvider())
			{
				foreach (IAccount a in Accounts)
				{
					// Accounts flagged Deleted are not validated.
					if (a.Deleted == false)
						errors.AddRange(((IBaseAccount)a).Validate(p));
				}
			}

			// Accounts with the same account type, currency and metric value count as duplicates,
			// and each such group adds one error. For example, two accounts of one type in the
			// same currency with metric 0 give one error.
			var groupedByCurrencyTypesAccounts =
				Accounts.GroupBy(acc => new { acc.AccountType, acc.Currency, acc.MetricValue })
					.Where(group => group.Count() > 1);
			if (groupedByCurrencyTypesAccounts.Count() > 0)
			{
				foreach (var group in groupedByCurrencyTypesAccounts)
				{
					RError e = new RError("TEXT",
						string.Format("Дублированные счета c групповым именем '{0}' в валюте {1} и метрикой {2}", group.Key.AccountType.Name,
							group.Key.Currency.ShortName, group.Key.MetricValue));
					errors.Add(e);
				}
			}

			return errors;
		}

		/// <summary>
		/// Функция сохраняет объект методом Save
		/// </summary>
		/// <param name="provider">Объект RSaveProvider содержащий методы доступа к данным</param>
		private void SaveJobs(IRSaveProvider provider)
		{
			if (UserJobsInner != null && UserJobsInner.Changed)
			{
				UserJobsInner.Save(provider);
			}
		}

		/// <summary>
		/// Функция сохраняет доступные отделы, передавая провайдер в метод сохранения отделов объекта UserDepartmentsInner
		/// </summary>
		/// <param name="provider">Определяет провайдер данных</param>
		private void SaveAvailableDepartments(IRSaveProvider provider)
		{
			if (UserDepartmentsInner != null && UserDepartmentsInner.Changed)
			{
				UserDepartmentsInner.Save(provider);
			}
		}

		/// <summary>
		/// Функция сохраняет объект
		/// </summary>
		/// <param name="provider">Определяет провайдер данных</param>
		private void SaveRoles(IRSaveProvider provider)
		{
			if (UserRolesInner != null && UserRolesInner.Changed)
			{
				UserRolesInner.Save(provider);
			}
		}

		/// <summary>
		/// Функция сохраняет переданные параметры(провайдер), при необходимости, объекта через метод Save
		/// </summary>
		/// <param name="provider">Объект RSaveProvider содержащий методы доступа к данным</param>
		private void SaveAccounts(IRSaveProvider provider)
		{
			if (Accounts != null && Accounts.Changed)
			{
				Accounts.Save(provider);
			}
		}

		/// <summary>
		/// Метод сохраняет права доступа используя методы класса RSaveAccessRightsCollectionAdapter для превращения объекта Rights в отдельный список
		/// </summary>
		/// <param name="provider">Определяет провайдер данных</param>
		private void SaveAccessRights(IRSaveProvider provider)
		{
			// Rights is always built as a List<RObjectAccessRight>, so the cast here matches it.
			if (Rights != null)
			{
				RSaveAccessRightsCollectionAdapter saveAccessRightsCollectionAdapter =
					new RSaveAccessRightsCollectionAdapter(Rights as List<RObjectAccessRight>);
				saveAccessRightsCollectionAdapter.Execute();
			}
		}

		/// <summary>
		/// Хранит Inner списки ролей, рабочих отделов и должностей с помошью методов Clear и Add 
		/// </summary>
		private void SynchronizeOuterAndInnerLists()
		{
			m_InitialUserRolesInner.Clear();
			foreach (RObjectAccessRight objAccessRight in UserRolesInner)
			{
				m_InitialUserRolesInner.Add(objAccessRight);
			}
			m_InitialUserDepartmentsInner.Clear();
			foreach (RAvailableWorkingDepartment department in UserDepartmentsInner)
			{
				m_InitialUserDepartmentsInner.Add(department);
			}
			m_InitialUserJobsInner.Clear();
			foreach (RUserJob job in UserJobsInner)
			{
				m_InitialUserJobsInner.Add(job);
			}
			// A role link is kept only if it points to a role still in Roles and its linked type
			// code is 110; any other link is flagged Deleted.
			foreach (RObjectAccessRight objAccessRight in UserRolesInner)
			{
				if (Roles.Where(role => role.ID == objAccessRight.LinkedObjectID && (decimal)objAccessRight.LinkedObjectTypeID == 110m).Count() == 0)
				{
					objAccessRight.Deleted = true;
				}
			}
			foreach (IUserRole role in Roles)
			{
				if (UserRolesInner.Where(objAccessRight => objAccessRight.LinkedObjectID == role.ID
				                                           && objAccessRight.LinkedObjectTypeID == 110).Count() == 0)
				{
					// Both type arguments are 110, matching the type code checked above, so this
					// link passes the same test on the next save.
					RObjectAccessRight objAccessRight = new RObjectAccessRight(ID, 110, role.ID, 110);
					objAccessRight.New = true;
					UserRolesInner.Add(objAccessRight);
				}
			}
			foreach (RUserJob oldJob in UserJobsInner)
			{
				if (Jobs.Where(newJob => newJob.ID == oldJob.JobID).Count() == 0)
				{
					oldJob.Deleted = true;
				}
			}
			foreach (IUserCollectionItem job in Jobs)
			{
				if (UserJobsInner.Where(oldJob => oldJob.JobID == job.ID).Count() == 0)
				{
					RUserJob oldJob = new RUserJob(ID, job.ID)
						{
							New = true
						};
					UserJobsInner.Add(oldJob);
				}
			}
			foreach (RAvailableWorkingDepartment oldAvailableDepartment in UserDepartmentsInner)
			{
				// Departments are compared by reference, so this only matches when both lists hold
				// the same IDepartment instance.
				if (AvailableWorkingDepartments.Where(newDepartment => newDepartment == oldAvailableDepartment.Department).Count() == 0)
				{
					oldAvailableDepartment.Deleted = true;
				}
			}
			foreach (IDepartment department in AvailableWorkingDepartments)
			{
				if (UserDepartmentsInner.Where(oldDepartment => oldDepartment.Department == department).Count() == 0)
				{
					RAvailableWorkingDepartment availableDepartment = new RAvailableWorkingDepartment(ID, TypeID, department.ID)
						{
							New = true
						};
					UserDepartmentsInner.Add(availableDepartment);
				}
			}
		}

		/// <summary>
		/// Сохраняет сотрудника и связанные списки, затем оповещает о добавлении нового или изменении существующего объекта
		/// </summary>
		/// <param name="pConnection">Объект сохранения RSaveProvider</param>
		protected override void VirtSave(IRSaveProvider pConnection)
		{
			base.VirtSave(pConnection);
			// Runs after the base save because the link records built next take this user's ID,
			// and for a new user that ID comes back through the InputOutput p_nEMID parameter.
			SynchronizeOuterAndInnerLists();
			// Each list is saved only when its collection reports a change, so an unchanged list
			// sends nothing to the database.
			SaveJobs(pConnection);
			SaveAvailableDepartments(pConnection);
			SaveRoles(pConnection);
			SaveAccounts(pConnection);
			SaveAccessRights(pConnection);

			// Added after all linked lists are saved, so history records the user with its links
			// already written.
			pConnection.HistoryObjects.Add(this);

			// New is still the value from before saving, which picks an add event for a first save
			// and a modify event otherwise.
			if (New)
			{
				SetEvent_AddObject(pConnection, ID, TypeID);
			}
			else
			{
				SetEvent_ModifyObject(pConnection, ID, TypeID);
			}
		}

		/// <summary>
		/// Функция оповещения об изменении
		/// </summary>
		/// <param name="prov">Объект доступа к данным RSaveProvider</param>
		public void RaiseModifyEvent(IRSaveProvider prov)
		{
			SetEvent_ModifyObject(prov, ID, TypeID);
		}

		/// <summary>
		/// Перегрузка функции возврата к первоначальному состоянию при вызове функции канала
		/// </summary>
		protected override void VirtOnRollback()
		{
			base.VirtOnRollback();
			UserRolesInner.Clear();
			foreach (RObjectAccessRight objAccessRight in m_InitialUserRolesInner)
			{
				UserRolesInner.Add(objAccessRight);
			}
			UserDepartmentsInner.Clear();
			foreach (RAvailableWorkingDepartment department in m_InitialUserDepartmentsInner)
			{
				UserDepartmentsInner.Add(department);
			}
			UserJobsInner.Clear();
			foreach (RUserJob job in m_InitialUserJobsInner)
			{
				UserJobsInner.Add(job);
			}
		}

		/// <summary>
		/// Accounts are only flagged Deleted here, while job, department, role and right links are
		/// deleted through the provider at once.
		/// </summary>
		protected override void VirtDelete(IRSaveProvider provider)
		{
			base.VirtDelete(provider);
			foreach (IAccount account in Accounts)
			{
				account.Deleted = true;
			}
			if (UserJobsInner != null)
			{
				foreach (RUserJob job in UserJobsInner)
				{
					job.Delete(provider);
				}
			}
			if (UserDepartmentsInner != null)
			{
				foreach (RAvailableWorkingDepartment availableWorkingDepartment in UserDepartmentsInner)
				{
					availableWorkingDepartment.Delete(provider);
				}
			}
			if (UserRolesInner != null)
			{
				foreach (RObjectAccessRight role in UserRolesInner)
				{
					role.Delete(provider);
				}
			}
			if (Rights != null)
			{
				foreach (RObjectAccessRight right in Rights)
				{
					right.Delete(provider);
				}
			}
			provider.HistoryObjects.Add(this);
		}
		#endregion

		/// <summary>
		/// Функция возвращения собственных полей к исходному состоянию (если поля объекта были изменены)
		/// </summary>
		protected override void OnRefresh()
		{
			REnvironment.Current.Protocol.PutDebugMessage("Вызов метода RUser.OnRefresh()");
			m_AccessRights = null;
			m_AccountsInner = null;
			m_AllRights = null;
			m_AvailableWorkingDepartments = null;
			jobs = null;
			m_PrivateAllRights = null;
			m_Rights = null;
			m_Roles = null;
			m_UserDepartmentsInner = null;
			m_UserJobsInner = null;
			m_UserRolesInner = null;
			base.OnRefresh();
		}

		#region Поля объекта сотрудник

		#region Входное имя пользователя
		private string m_sLogin;
		/// <summary>
		/// Входное имя пользователя
		/// </summary>
		[RSavedProperty("t25logn", "p_sLOGN")]
		public string Login
		{
			get
			{
				CheckLoad();
				// Null is turned into an empty string, so readers never get null. BankCode,
				// BlockReason and Flags do the same.
				if (m_sLogin == null)
				{
					m_sLogin = string.Empty;
				}
				return m_sLogin;
			}
			set
			{
				m_sLogin = value;
			}
		}
		#endregion

		#region Код банка, в котором сотрудник находится
		private string m_sCode;
		/// <summary>
		/// Код банка, в котором сотрудник находится
		/// </summary>
		[RSavedProperty("t25owcd", "p_sOWCD")]
		public string BankCode
		{
			get
			{
				CheckLoad();
				if (m_sCode == null)
				{
					m_sCode = string.Empty;
				}
				return m_sCode;
			}
			set
			{
				m_sCode = value;
			}
		}
		#endregion

		#region Подразделения сотрудника
		#region ID подразделения сотрудника
		private decimal m_nRegistrationDepartmentID;
		/// <summary>
		/// Идентификатор подразделения сотрудника
		/// </summary>
		[RSavedProperty("t25owid", "p_nOWID")]
		private decimal DepartmentID
		{
			get
			{
				CheckLoad();
				return m_nRegistrationDepartmentID;
			}
			set
			{
				m_nRegistrationDepartmentID = value;
			}
		}
		#endregion

		#region Подразделение регистрации
		/// <summary>
		/// Подразделение регистрации
		/// </summary>
		public IDepartment RegistrationDepartment
		{
			get
			{
				// A DepartmentID of 0 means no department is set, and the factory's empty object
				// is returned for it.
				if (DepartmentID == 0)
				{
					return RBusinessObjectFactory.Current.GetEmptyObject(typeof (IDepartment)) as IDepartment;
				}
				return RBusinessObjectFactory.Current.GetObject(DepartmentID, typeof (IDepartment)) as IDepartment;
			}
			set
			{
				// Assigning null is ignored and keeps the current department.
				if (value != null)
				{
					DepartmentID = value.ID;
				}
			}
		}
		#endregion
		#endregion

		#region Тип пользователя
		/// <summary>
		/// Тип пользователя
		/// </summary>
		public RUserType UserType
		{
			// UserType is stored as the number in PositionID, so changing one changes the other.
			get
			{
				return (RUserType)PositionID;
			}
			set
			{
				PositionID = (int)value;
			}
		}
		#endregion

		#region Является ли пользователь операционистом
		/// <summary>
		/// Является ли пользователь операционистом
		/// </summary>
		public bool IsOperator
		{
			get
			{
				return UserType == RUserType.Operator;
			}
		}
		#endregion

		#region Идентификатор должности сотрудника
		private decimal m_nUserPositionID;

		/// <summary>
		/// Идентификатор должности сотрудника
		/// </summary>
		[RSavedProperty("t25fadm", "p_nFADM")]
		public decimal PositionID
		{
			get
			{
				CheckLoad();
				return m_nUserPositionID;
			}
			set
			{
				m_nUserPositionID = value;
			}
		}
		#endregion

		#region Дата регистрации
		private DateTime m_dtRegistrationDate;
		/// <summary>
		/// Дата регистрации
		/// </summary>
		[RSavedProperty("t25dtst", "p_dDTST")]
		public DateTime RegistrationDate
		{
			get
			{
				CheckLoad();
				return m_dtRegistrationDate;
			}
			set
			{
				m_dtRegistrationDate = value;
			}
		}
		#endregion

		/// <summary>
		/// Причина блокировки
		/// </summary>
		private string m_sBlockReason;

		/// <summary>
		/// Причина блокировки
		/// </summary>
		[RSavedProperty("t25blre", "p_sBLRE")]
		public string BlockReason
		{
			get
			{
				CheckLoad();
				if (m_sBlockReason == null)
				{
					m_sBlockReason = string.Empty;
				}
				return m_sBlockReason;
			}
			set
			{
				m_sBlockReason = value;
			}
		}

		#region Должности
		private RUserJobs m_UserJobsInner;

		/// <summary>
		/// Функция возвращает коллекцию должностей сотрудника(запрет на пустой объект), если объект равен null создает и загружает должности
		/// </summary>
		private RUserJobs UserJobsInner
		{
			get
			{
				// The snapshot is replaced by an empty collection only when the inner list loads,
				// so it stays empty until the next save takes a new snapshot.
				if (m_UserJobsInner == null)
				{
					m_InitialUserJobsInner = new RUserJobs(ID);
					m_UserJobsInner = new RUserJobs(ID);
					m_UserJobsInner.Load();
				}
				return m_UserJobsInner;
			}
		}
		#endregion

		#region Доступные отделы
		private RAvailableDepartments m_UserDepartmentsInner;

		/// <summary>
		/// Функция возвращает коллекцию доступных отделов сотрудника(запрет на пустой объект), если объект равен null создает и загружает отделы
		/// </summary>
		private RAvailableDepartments UserDepartmentsInner
		{
			get
			{
				// Same rule as UserJobsInner: the snapshot is reset each time the inner list
				// loads.
				if (m_UserDepartmentsInner == null)
				{
					m_InitialUserDepartmentsInner = new RAvailableDepartments(this);
					m_UserDepartmentsInner = new RAvailableDepartments(this);
					m_UserDepartmentsInner.Load();
				}
				return m_UserDepartmentsInner;
			}
		}
		#endregion

		private IUserCollection jobs;

		/// <summary>
		/// Функция создает коллекцию должности. В случае если пустая - присваивает новую через оператор join приводя в список соединившиеся элементы
		/// </summary>
		public IUserCollection Jobs
		{
			get
			{
				if (jobs == null)
				{
					// Only jobs that are in the shared t81 collection and have a link record
					// appear here. A link whose JobID is not in t81 is left out.
					var serviceJobs = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.UserJobTypes);
					var joinedItems = serviceJobs.Join(
						UserJobsInner,
						t81item => t81item.ID,
						userjob => userjob.JobID,
						(t81item, userjob) => t81item);
					jobs = new RUserCollection(joinedItems);
				}
				return jobs;
			}
		}

		private IList<IDepartment> m_AvailableWorkingDepartments;
		public IList<IDepartment> AvailableWorkingDepartments
		{
			get
			{
				if (m_AvailableWorkingDepartments == null)
				{
					// This copy can be edited freely. The edits are written to the link list only
					// in SynchronizeOuterAndInnerLists.
					m_AvailableWorkingDepartments = new List<IDepartment>(UserDepartmentsInner.Select(awd => awd.Department));
				}
				return m_AvailableWorkingDepartments;
			}
		}

		#region Код локального подразделения(депозитария)
		private decimal? m_nDepositoryDepartmentID = null;

		/// <summary>
		/// Код локального подразделения(депозитария)
		/// </summary>
		[RSavedProperty("t25dsid", "p_nDSID")]
		private decimal? DepositoryDepartmentID
		{
			get
			{
				CheckLoad();
				return m_nDepositoryDepartmentID;
			}
			set
			{
				m_nDepositoryDepartmentID = value;
			}
		}

		/// <summary>
		/// Локальное подразделение(депозитарий)
		/// </summary>
		public IDepartment DepositoryDepartment
		{
			get
			{
				// A null DepositoryDepartmentID means no department is set, and null is returned
				// for it.
				if(DepositoryDepartmentID != null)
				return RDepartment.GetDepartment((decimal) DepositoryDepartmentID);
				return null;
			}
			// Assigning null clears the stored ID.
			set { DepositoryDepartmentID = value != null ? value.ID : (decimal?)null; }
		}
		#endregion

		/// <summary>
		/// External systems the user is subscribed to
		/// </summary>
		public Object SubscribedExternalSystems { get; set; }

		#region Идентификаторы меню
		#region Идентификатор быстрого меню
		private decimal? m_nTypicalMenuID = null;
		/// <summary>
		/// Идентификатор быстрого меню
		/// </summary>
		[RSavedProperty("t25mntp", "p_nMNTP")]
		public decimal? TypicalMenuID
		{
			get
			{
				CheckLoad();
				return m_nTypicalMenuID;
			}
			set
			{
				m_nTypicalMenuID = value;
			}
		}
		#endregion

		#region Идентификатор меню стандартных отчетов
		private decimal? m_nReportsMenuID = null;
		/// <summary>
		/// Идентификатор меню стандартных отчетов
		/// </summary>
		[RSavedProperty("t25mnrp", "p_nMNRP")]
		public decimal? ReportsMenuID
		{
			get
			{
				CheckLoad();
				return m_nReportsMenuID;
			}
			set
			{
				m_nReportsMenuID = value;
			}
		}
		#endregion

		#region Идентификатор стартового меню
		private decimal? m_nStartMenuID = null;
		/// <summary>
		/// Идентификатор стартового меню
		/// </summary>
		[RSavedProperty("t25astm", "p_nASTM")]
		public decimal? StartMenuID
		{
			get
			{
				CheckLoad();
				return m_nStartMenuID;
			}
			set
			{
				m_nStartMenuID = value;
			}
		}
		#endregion

		#region Идентификатор быстрого архивного меню
		private decimal? m_nTypicalArchiveMenuID = null;
		/// <summary>
		/// Идентификатор быстрого архивного меню
		/// </summary>
		[RSavedProperty("t25amtp", "p_nAMTP")]
		public decimal? TypicalArchiveMenuID
		{
			get
			{
				CheckLoad();
				return m_nTypicalArchiveMenuID;
			}
			set
			{
				m_nTypicalArchiveMenuID = value;
			}
		}
		#endregion

		#region Идентификатор меню архивных стандартных отчетов
		private decimal? m_nReportsArchiveMenuID = null;
		/// <summary>
		/// Идентификатор меню архивных стандартных отчетов
		/// </summary>
		[RSavedProperty("t25amrp", "p_nAMRP")]
		public decimal? ReportsArchiveMenuID
		{
			get
			{
				CheckLoad();
				return m_nReportsArchiveMenuID;
			}
			set
			{
				m_nReportsArchiveMenuID = value;
			}
		}
		#endregion
		#endregion

		#region Флаги заливки оператора

		private string m_sFlags;

		[RSavedProperty("t25emfl", "p_sEMFL")]
		public string Flags
		{
			get
			{
				CheckLoad();
				if (m_sFlags == null)
				{
					m_sFlags = string.Empty;
				}
				return m_sFlags;
			}
			set
			{
				m_sFlags = value;
			}
		}
		#endregion

		#region Флаги сессии ORACLE

		private decimal m_OraSessionFlagsInner;

		/// <summary>
		/// Флаги сессии ORACLE
		/// </summary>
		[RSavedProperty("t25ospr", "p_nOSPR")]
		private decimal OraSessionFlagsInner
		{
			get
			{
				CheckLoad();
				return m_OraSessionFlagsInner;
			}
			set
			{
				// Only a real change to the value raises the notification.
				if (m_OraSessionFlagsInner != value)
				{
					m_OraSessionFlagsInner = value;
					NotifyPropertyChanged(() => SessionFlags);
				}
			}
		}

		/// <summary>
		/// Флаги сессии ORACLE
		/// </summary>
		public UserOracleSessionFlags SessionFlags
		{
			get
			{
				// The flags are stored as a decimal column and cast to the flag enum on each read.
				return (UserOracleSessionFlags)OraSessionFlagsInner;
			}
			set
			{
				OraSessionFlagsInner = (decimal)value;
				RaisePropertyChanged(() => SessionFlags);
			}
		}
		#endregion

		#region Использование BindPeeking
		/// <summary>
		/// Использование BindPeeking
		/// </summary>
		public bool IsBindPeeking
		{
			get
			{
				return BitUtility.BitGet(SessionFlags, UserOracleSessionFlags.BindPeeking);
			}
			set
			{
				// Sets or clears just the IsBindPeeking bit and leaves the other session flags as
				// they are.
				if (value)
				{
					SessionFlags = BitUtility.BitSet(SessionFlags, UserOracleSessionFlags.BindPeeking);
				}
				else
				{
					SessionFlags = BitUtility.BitClear(SessionFlags, UserOracleSessionFlags.BindPeeking);
				}
				RaisePropertyChanged(() => IsBindPeeking);
			}
		}
		#endregion

		#region Счета

		private IAccountCollection m_AccountsInner = null;
		public IAccountCollection Accounts
		{
			get
			{
				if (m_AccountsInner == null)
				{
					// Only opened accounts are loaded, so every check on Accounts sees just those.
					m_AccountsInner = ServiceLocator.Instance.Resolve<IAccountCollection>();
					m_AccountsInner.Owner = this;
					m_AccountsInner.AccountStatus = AccountState.Opened;
					m_AccountsInner.Load();
				}
				return m_AccountsInner;
			}
		}
		#endregion

		#region Права доступа
		#region	Роли пользователя
		private RUserAccessRightsOnRoles m_UserRolesInner = null;
		private RUserAccessRightsOnRoles UserRolesInner
		{
			get
			{
				// Same rule as UserJobsInner: the snapshot is reset each time the inner list
				// loads.
				if (m_UserRolesInner == null)
				{
					m_InitialUserRolesInner = new RUserAccessRightsOnRoles(this);
					m_UserRolesInner = new RUserAccessRightsOnRoles(this);
					m_UserRolesInner.Load();
				}
				return m_UserRolesInner;
			}
			set
			{
				m_UserRolesInner = value;
			}
		}
		#endregion
		#region Индивидуальные права пользователя
		private RUserAccessRights m_AccessRights;
		public RUserAccessRights AccessRights
		{
			get
			{
				if (m_AccessRights == null)
				{
					m_AccessRights = new RUserAccessRights(this);
					m_AccessRights.Load();
				}
				return m_AccessRights;
			}
			set
			{
				m_AccessRights = value;
			}
		}
		#endregion
		#region Все наборы действующих прав
		private RAllAccessRightsCollection m_PrivateAllRights;
		private RAllAccessRightsCollection PrivateAllRights
		{
			get
			{
				if (m_PrivateAllRights == null)
				{
					m_PrivateAllRights = new RAllAccessRightsCollection(this);
					m_PrivateAllRights.Load();
				}
				return m_PrivateAllRights;
			}
			set
			{
				m_PrivateAllRights = value;
			}
		}
		#endregion

		#region Права пользователя
		private IList m_Rights = null;
		public IList Rights
		{
			get
			{
				if (m_Rights == null)
				{
					m_Rights = new List<RObjectAccessRight>();
					foreach(var right in AccessRights)
					{
						m_Rights.Add(right);
					}
				}
				return m_Rights;
			}
		}
		#endregion

		#region Все наборы прав на объекты (пользователь, роли, список рабочих отделов)
		private IList m_AllRights = null;
		public IList AllRights
		{
			get
			{
				if (m_AllRights == null)
				{
					m_AllRights = new List<RObjectAccessRight>();
					foreach (var right in PrivateAllRights)
					{
						m_AllRights.Add(right);
					}
				}
				return m_AllRights;
			}
		}
		#endregion
		#endregion

		#region Роли
		private IList<IUserRole> m_Roles;
		public IList<IUserRole> Roles
		{
			get
			{
				if (m_Roles == null)
				{
					// Built from the loaded role links, so the list can be edited and the changes
					// are applied on the next save.
					m_Roles = new List<IUserRole>(UserRolesInner.Select(uar => RUserRole.GetUserRole(uar.LinkedObjectID)));
				}
				return m_Roles;
			}
		}
		#endregion
		#region Все роли пользователя
		public IList<IUserRole> AllRoles
		{
			get
			{
				// A new list is built on every read. Contains removes duplicates from roles
				// reached through more than one parent.
				IList<IUserRole> allRoles = new List<IUserRole>();
				foreach(RUserRole role in Roles) {
					if(!allRoles.Contains(role)) {
						allRoles.Add(role);
					}
					foreach(RUserRole subRole in role.AllRoles) {
						if(!allRoles.Contains(subRole)) {
							allRoles.Add(subRole);
						}						
					}
				}
				return allRoles;
			}
		}
		#endregion
		#endregion

		#region NeedToSave
		/// <summary>
		/// Перегрузка функции NeedToSave сравнивает списки ролей, отделов и должностей объекта с его внутренним представлением, а также проверяет изменения счетов и прав
		/// </summary>
		public override bool NeedToSave
		{
			get
			{
				if (base.NeedToSave)
				{
					return true;
				}
				// Reading UserRolesInner loads it if needed, so this check is never skipped in
				// practice. The same holds for the two checks below.
				if(UserRolesInner != null)
				{
					IEnumerable<decimal> oldRoleIDs = from objAccessRight in UserRolesInner select objAccessRight.LinkedObjectID;
					IEnumerable<decimal> newRoleIDs = from role in Roles select role.ID;
					if(oldRoleIDs.Except(newRoleIDs).Count() != 0 || newRoleIDs.Except(oldRoleIDs).Count() != 0) {
						return true;
					}
				}
				if (UserDepartmentsInner != null)
				{
					IEnumerable<decimal> oldDepartmentIDs = from department in UserDepartmentsInner select department.Department.ID;
					IEnumerable<decimal> newDepartmentIDs = from department in AvailableWorkingDepartments select department.ID;
					if(oldDepartmentIDs.Except(newDepartmentIDs).Count() != 0 || newDepartmentIDs.Except(oldDepartmentIDs).Count() != 0)
					{
						return true;
					}
				}
				if (UserJobsInner != null)
				{
					var oldJobIDs = from job in UserJobsInner select job.JobID;
					var newJobIDs = from job in Jobs select (decimal)job.ID;
					if (oldJobIDs.Except(newJobIDs).Count() != 0 || newJobIDs.Except(oldJobIDs).Count() != 0)
					{
						return true;
					}
				}
				if (Accounts.Changed) return true;
				// Only the per-user rights are checked here. A right that is new or changed means
				// the object must be saved.
				foreach (RObjectAccessRight objAR in Rights) if (objAR.NeedToSave || objAR.New) return true;
				return false;
			}
		}
		#endregion
	}
}
