/*
 * Models a user role that is loaded and saved through the stored procedures named in its
 * attributes, together with its nested roles, the users who own it and its access rights. Callers
 * edit plain outer lists (Roles, Users, Rights), while private inner collections of access rights
 * are loaded lazily from the database, with a snapshot copy kept for rollback. On save, VirtSave
 * writes the base properties and reconciles outer lists against inner collections, turning
 * differences into new or deleted rights. It then saves nested roles, owners and rights, and
 * raises an add or modify event. Rollback restores the inner collections from their snapshots, and
 * OnRefresh drops cached lists so the next read reloads them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using QUARATOR.Address;
using QUARATOR.Business.BankTopology.Services;
using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.BankTopology
{
    /// <summary>
    /// Роль пользователя системы.
    /// </summary>
	[RLoadProcedure("REGSUBJ.User_GetCRS", AutoAddErrorParam = false)]
	[RSavedClassProperty("p_nEMID", "p_nEMID", "ID", LoadDirection = ParameterDirection.Input, LoadOraType = DbParameterType.Number, SavedDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.Number)]
	[RSavedProcedure("REGSUBJ.Role_Save", AutoAddErrorParam = true, ThisOnly = true, CallLoad = false)]
	[RSavedClassProperty("t25name", "p_sNAME", "Name")]
	[RSavedClassProperty("t25scde", "p_nSCDE", "ApplicationStateID")]
	[RSavedClassProperty("", "p_nNew", "New")]
    [RBusinessFactoryCacheable]
	public class RUserRole : RBusinessObject, IUserRole
	{
		#region Fields

		/// <summary>
		/// Backing value of PositionID, which also carries the user type through the UserType
		/// property.
		/// </summary>
		private decimal m_nUserPositionID;
		private DateTime m_dtRegistrationDate;
		private decimal m_nRegistrationDepartmentID;
		/// <summary>
		/// Snapshot of RoleRolesInner, filled on first load and again at each save; VirtOnRollback
		/// copies it back.
		/// </summary>
		private RUserAccessRightsOnRoles m_InitialRoleRolesInner;
		private RRoleOwners m_InitialRoleOwnersInner;
		/// <summary>
		/// Rights linking this role to nested roles, created on first access of RoleRolesInner.
		/// </summary>
		private RUserAccessRightsOnRoles m_RoleRolesInner;
		/// <summary>
		/// Outer list of nested roles, built from RoleRolesInner or set by callers; compared with
		/// the inner rights on save.
		/// </summary>
		private IList<IUserRole> m_Roles;
		private RRoleOwners m_RoleOwnersInner;
		/// <summary>
		/// Outer list of owning users, built from RoleOwnersInner by owner ID.
		/// </summary>
		private IList<IUser> m_Users;
		/// <summary>
		/// Plain copy of AccessRights, so adding to or removing from it leaves AccessRights itself
		/// unchanged.
		/// </summary>
		private IList m_Rights;
		private RUserAccessRights m_AccessRights;
		private RAllAccessRightsCollection m_PrivateAllRights;
		private IList m_AllRights;

		#endregion

		#region Constructors

		/// <summary>
		/// Инициализация объекта RUserRole
		/// </summary>
		public RUserRole()
            :base()
		{
			// Setting UserType writes PositionID, so a fresh role stores the Role value there;
			// validation rejects any other type.
			UserType = RUserType.Role;
		}

		/// <summary>
		/// Создает новый объект RUserRole, и помечает его как новый.
		/// </summary>        		
		/// <param name="bNew">Определяет должен ли быть новый объект помечен как новый</param>		
		public RUserRole(bool bNew)
            : this()
		{
			// New is set after the parameterless constructor runs, and the lazy getters read it
			// later to decide whether to load from the database.
			New = bNew;
		}

        /// <summary>
        /// Инициализирует новый объект RUserRole на основе существующего.
        /// </summary>
        /// <param name="bNew">Объект RUserRole на основе которого создается новый</param>
        public RUserRole(RUserRole bNew)
            : base(bNew.ID, bNew.Name)
        {
        }

        /// <summary>
        /// Инициализирует записанный в БД объект заданного типа по идентификатору и имени.
        /// </summary>
        /// <param name="Id">Идентификатор объекта</param>
        /// <param name="name">Наименование объекта</param>
        public RUserRole(decimal Id, string name)
            : base(Id, name)
        {
        }

		/// <summary>
		/// Функция вызывается при замене объектов при сохранении.
		/// </summary>
		/// <param name="allLoadedObjects">Список объектов, загруженных с сервера перед сохранением. </param>
		/// <param name="prov">Провайдер, через который происходит сохранение. </param>
		public override void RecoveryUsedObjects(IList<RecoveryObjectStruct> allLoadedObjects, IRSaveProvider prov)
		{
			// Each recovered pair maps an old object reference to a new one; rights and nested
			// roles pointing at the old ID and type are moved to the new ID.
			base.RecoveryUsedObjects(allLoadedObjects, prov);
			foreach (RecoveryObjectStruct st in allLoadedObjects)
			{
				// Deleted rights are skipped, and the break means only the first matching right
				// per pair is retargeted.
				foreach (RObjectAccessRight objAccessRight in Rights)
				{
					if (objAccessRight.Deleted == false && objAccessRight.LinkedObjectID == st.PrevObjectRef.ID && objAccessRight.LinkedObjectTypeID == st.PrevObjectRef.TypeID)
					{
						objAccessRight.LinkedObjectID = (decimal)(long)st.NewObjectRef.ID;
						break;
					}
				}

				foreach (IUserRole role in Roles)
				{
					if (role.Deleted == false && role.ID == st.PrevObjectRef.ID && role.TypeID == st.PrevObjectRef.TypeID)
					{
						// New is forced to true around the ID assignment and then restored, so the
						// nested role keeps its own New state afterwards.
						bool IsNew = (role as IBaseObject).New;
						(role as IBaseObject).New = true;
						role.ID = (decimal)(long)st.NewObjectRef.ID;
						(role as IBaseObject).New = IsNew;
						break;
					}
				}
			}
		}

		/// <summary>
        /// Перегрузка метода GetReferencesOnUsedObjects. Возвращает список ссылок на используемые объекты. 
        /// </summary>
        /// <returns>Возвращает список ссылок на используемые объекты.</returns>
        public override IList<IBDObjectReference> GetReferencesOnUsedObjects()
        {
            // Nested roles and every right's linked object are added to the base references,
            // including deleted entries, which RecoveryUsedObjects skips.
            IList<IBDObjectReference> lst = base.GetReferencesOnUsedObjects();
            IBDObjectReference objr;

			foreach (IUserRole user in Roles)
			{
				objr = new RLightWeightObjectRefernce(user.ID, user.TypeID);
				lst.Add(objr);
			}

			foreach (RObjectAccessRight objAccessRight in Rights)
			{
				// For linked type 616 the reference is built from the linked ID alone; other
				// rights keep both ID and type.
				if (objAccessRight.LinkedObjectTypeID == 616)
				{
					objr = new RLightRepotRefernce(objAccessRight.LinkedObjectID);
				}
				else
				{
					objr = new RLightWeightObjectRefernce(objAccessRight.LinkedObjectID, objAccessRight.LinkedObjectTypeID);
				}
				lst.Add(objr);
			}

            return lst;
        }
        /// <summary>
        /// Проверяет корректность роли перед сохранением.
        /// </summary>
        /// <param name="provider">Провайдер через который происходит сохранение.</param>
        /// <returns>Возвращает список ошибок.</returns>
        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            // Errors are collected rather than returned early, so one call reports every problem
            // found.
            IErrorCollection err = base.VirtValidateBeforeSaving(provider);

            if (UserType != RUserType.Role)
            {
                err.Add(new RError("TEXT", "Тип объекта нельзя менять"));
            }

            if (string.IsNullOrEmpty(Name))
            {
                RError error = new RError("Не задано имя роли");
                err.Add(error);
            }

            //Проверяем существует ли роль с таким же именем
            UserNameExistanceCheckerService checker;
            // A new role has no stored ID yet, so only the name is passed; an existing role passes
            // its ID as well.
            if (New == true)
            {
                checker = new UserNameExistanceCheckerService(Name);
            }
            else
            {
                checker = new UserNameExistanceCheckerService(Name, ID);
            }
            // The name lookup runs on every validation, before the department check.
            checker.Execute();

            if (checker.IsNameExists == true)
            {
                RError nameExistsError = new RError("TEXT", "Роль с таким именем уже существует");
                err.Add(nameExistsError);
            }

            // A department ID of 0 fails, and so does a department the factory does not return as
            // IDepartment.
            if (DepartmentID == 0 || RegistrationDepartment == null)
            {
                RError departmentError = new RError("Не задано подразделение регистрации роли");
                err.Add(departmentError);
            }
            return err;
        }

		/// <summary>
		/// Проверяет, изменялся ли данный объект. 
		/// </summary>
		/// <param name="fullpropname">Имя проверяемого свойства.</param>
		/// <returns>Возвращает True, если объект был изменен и False - если не был.</returns>
		public override bool IsChanged(string fullpropname)
		{
			// RegistrationDepartment has no backing field of its own; its changes are tracked
			// through DepartmentID, which carries the saved-property attribute.
			switch (fullpropname)
			{
				case "RegistrationDepartment":
					fullpropname = "DepartmentID";
					break;
			}

			return base.IsChanged(fullpropname);
		}
        #endregion

        #region Static

        /// <summary>
        /// Создает полный объект RUserRole или ссылочный 
        /// объект в зависимости от переданного идентификатора
        /// </summary>
        /// <param name="nEMID">Идентификатор объекта в БД</param>
        /// <returns>Объект основан на IUserRole </returns>
        public static IUserRole GetUserRole(decimal nEMID)
        {
            IUserRole resRole = null;
            // The factory is asked for an IUserRole; anything else it returns becomes null through
            // the as cast.
            resRole = RBusinessObjectFactory.Current.CreateObject(nEMID, typeof(IUserRole)) as IUserRole;
            return resRole;
        }
        #endregion
        
		/// <summary>
		/// Инициалиазация объекта
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
            // The type stays EmployeeRole on the role itself, while SaveAccessRights rewrites the
            // owner type on rights to Employee.
            SetTypeID((long)RObjectStandardTypes.EmployeeRole);
			// Every role starts as NotAccepted; VirtSave resets this again before saving.
			ApplicationStateID = (int)RObjectAcceptState.NotAccepted;
		}

		/// <summary>
		/// Сохранение пользовательских ролей.
		/// </summary>		
		/// <param name="provider"><see cref="IRSaveProvider" /> через который сохраняется объект</param>
        private void SaveRoles(IRSaveProvider provider)
        {
            // Saving is skipped when the collection was never built or reports no change.
            if (RoleRolesInner != null && RoleRolesInner.Changed)
            {
                RoleRolesInner.Save(provider);
            }
        }
        /// <summary>
        /// Сохранение пользователей владельцев роли
        /// </summary>
        /// <param name="provider">Провайдер через который происходит сохранение объекта</param>
        private void SaveRoleOwners(IRSaveProvider provider)
        {
            if (RoleOwnersInner != null && RoleOwnersInner.Changed)
            {
                RoleOwnersInner.Save(provider);
            }
        }

		/// <summary>
		/// Сохраняет права доступа роли.
		/// </summary>
		/// <param name="provider"><see cref="IRSaveProvider"/> через который сохраняется объект.</param>
		private void SaveAccessRights(IRSaveProvider provider)
		{
			if (Rights != null)
			{
				foreach (RObjectAccessRight objAccessRight in Rights)
				{
					// When the role itself is new, all of its rights are marked new so they are
					// written as inserts.
					if (New == true)
						objAccessRight.New = true;
					// Owner type EmployeeRole is stored as Employee, matching the rights built in
					// SynchronizeOuterAndInnerLists, which use Employee on both sides.
					if (objAccessRight.OwnerTypeID == (long)RObjectStandardTypes.EmployeeRole)
						objAccessRight.OwnerTypeID = (long)RObjectStandardTypes.Employee;
				}

                // The adapter receives the whole list, including rights that were not changed.
                RSaveAccessRightsCollectionAdapter saver = new RSaveAccessRightsCollectionAdapter(Rights as List<RObjectAccessRight>);
                saver.Execute();
			}
		}

		/// <summary>
		/// Функция для заполнения полей класса по узлу XML.
		/// </summary>
		/// <param name="node">Узел XML.</param>
		protected override void VirtLoadFromXML(XmlNode node)
		{
			// Each element is optional; a missing one leaves the current value untouched. Convert
			// parses with the current culture.
			XmlNode subNode = node.SelectSingleNode("ID");
			if (subNode != null)
				ID = Convert.ToDecimal(subNode.InnerText);
			subNode = node.SelectSingleNode("Name");
			if (subNode != null)
				Name = Convert.ToString(subNode.InnerText);
			subNode = node.SelectSingleNode("DepartmentID");
			if (subNode != null)
				DepartmentID = Convert.ToDecimal(subNode.InnerText);
			subNode = node.SelectSingleNode("RegistrationDate");
			if (subNode != null)
				RegistrationDate = Convert.ToDateTime(subNode.InnerText);
			subNode = node.SelectSingleNode("PositionID");
			if (subNode != null)
				PositionID = Convert.ToDecimal(subNode.InnerText);
			subNode = node.SelectSingleNode("ApplicationStateID");
			if (subNode != null)
				ApplicationStateID = Convert.ToInt32(subNode.InnerText);

            // Clearing goes through the lazy getters, so a collection not yet built is created
            // first, and for the inner collections possibly loaded, before it is emptied.
            PrivateAllRights.Clear();

			AccessRights.Clear();
			AllRights.Clear();
			AllRoles.Clear();
			PrivateAllRights.Clear();
			Rights.Clear();
			RoleOwnersInner.Clear();
			RoleRolesInner.Clear();
			Roles.Clear();
			Users.Clear();

			subNode = node.SelectSingleNode("Rights");
			// Rights is replaced by a fresh list, so rights loaded from XML do not share a list
			// with AccessRights.
			Rights = new List<RObjectAccessRight>();
			if (subNode != null)
			{
				foreach (XmlNode innerNode in subNode.SelectNodes("RObjectAccessRight"))
				{
					RObjectAccessRight res = new RObjectAccessRight();
					res.LoadFromXML(innerNode);
					// Loaded rights and nested roles are marked New so a later save inserts them.
					res.New = true;
					Rights.Add(res);
				}
			}

			subNode = node.SelectSingleNode("Roles");
			if (subNode != null)
			{
				foreach (XmlNode innerNode in subNode.SelectNodes("RUserRole"))
				{
					// Nested roles are read by the same method recursively, so their own rights
					// and roles come from their XML too.
					RUserRole res = new RUserRole();
					res.LoadFromXML(innerNode);
					res.New = true;
					Roles.Add(res);
				}
			}
		}

		/// <summary>
		/// Накладывает данные одного объекта на другой.
		/// </summary>
		/// <param name="source">Накладываемый объект.</param>
		protected override void VirtMerge(IBaseObject source, MergeMode mode)
		{
			// The name is always copied; roles and rights are merged only in KeepUsersMetadata
			// mode.
			RUserRole obj = source as RUserRole;
			Name = obj.Name;

			//Если сливается обычная роль, то вливаем её роли.
			if (mode == MergeMode.KeepUsersMetadata && obj != null)
			{
				// Each current nested role is marked deleted unless the source has one with the
				// same ID and type, and each such removal also appends a deleted right from this
				// role to that role.
				foreach (RUserRole role in Roles)
				{
					role.Deleted = true;
					foreach (RUserRole objRole in obj.Roles)
					{
						if (objRole.ID == role.ID && objRole.TypeID == role.TypeID)
						{
							role.Deleted = false;
						}
					}
					if (role.Deleted == true)
					{
						RObjectAccessRight objAR = new RObjectAccessRight(ID, TypeID, role.ID, (long)RObjectStandardTypes.Employee);
						objAR.Deleted = true;
						Rights.Add(objAR);
					}
				}

				// Source roles missing here are added as new, each with a new right. Example: here
				// {A,B}, source {B,C} gives A deleted with a deleted right, and C added with a new
				// right.
				foreach (RUserRole objRole in obj.Roles)
				{
					bool bFind = true;
					foreach (RUserRole role in Roles)
					{
						if (role.ID == objRole.ID && role.TypeID == objRole.TypeID)
						{
							bFind = false;
						}
					}
					if (bFind == true)
					{
						objRole.New = true;
						RObjectAccessRight objNewAR = new RObjectAccessRight(ID, TypeID, objRole.ID, (long)RObjectStandardTypes.Employee);
						objNewAR.New = true;
						Rights.Add(objNewAR);
						Roles.Add(objRole);
					}
				}

				// This pass also covers the rights appended by the two loops above, so each of
				// them stays undeleted only if the source Rights has one with the same linked ID
				// and type.
				foreach (RObjectAccessRight objAR in Rights)
				{
					objAR.Deleted = true;
					foreach (RObjectAccessRight objARNew in obj.Rights)
					{
						if (objARNew.LinkedObjectID == objAR.LinkedObjectID && objARNew.LinkedObjectTypeID == objAR.LinkedObjectTypeID)
						{
							objAR.Deleted = false;
						}
					}
				}

				// Unmatched source rights are added as the same objects, not copies, and are
				// marked New on the source's instance.
				foreach (RObjectAccessRight objARNew in obj.Rights)
				{
					bool bFind = true;
					foreach (RObjectAccessRight objAR in Rights)
					{
						if (objAR.LinkedObjectID == objARNew.LinkedObjectID && objAR.LinkedObjectTypeID == objARNew.LinkedObjectTypeID)
						{
							bFind = false;
						}
					}
					if (bFind == true)
					{
						objARNew.New = true;
						Rights.Add(objARNew);
					}
				}
			}
		}

		/// <summary>
		/// Сохранение объекта.
		/// </summary>
		/// <param name="pConnection"><see cref="IRSaveProvider"/>, через который сохраняется объект.</param>
		protected override void VirtSave(IRSaveProvider pConnection)
		{
			//при сохранении объект должен быть действующим
			ApplicationStateID = (int)RObjectAcceptState.NotAccepted;

			//сохраняем свойства

			base.VirtSave(pConnection);
            // Reconciliation runs after base.VirtSave, and any right it creates takes this role's
            // ID at that moment.
            SynchronizeOuterAndInnerLists();

			// Roles are saved first, then owners, then access rights.
			SaveRoles(pConnection);
			SaveRoleOwners(pConnection);
			SaveAccessRights(pConnection);

			pConnection.HistoryObjects.Add(this);

			// New decides between the add and modify event.
			if (New == true)
            {
                SetEvent_AddObject(pConnection, ID, TypeID);
            }
            else
			{
				SetEvent_ModifyObject(pConnection, ID, TypeID);
			}
		}

		/// <summary>
		/// Lets other code raise the modify event for this role without saving it.
		/// </summary>
		public void RaiseModifyEvent(IRSaveProvider prov)
		{
			SetEvent_ModifyObject(prov, ID, TypeID);
		}


		/// <summary>
		/// Удаляет объект из БД.
		/// </summary>
		/// <param name="provider">Провайдер, через который происходит удаление.</param>
		protected override void VirtDelete(IRSaveProvider provider)
		{
			base.VirtDelete(provider);

			// Owner rights and the role's access rights are each deleted through the same provider
			// before the role is recorded in history.
			if (RoleOwnersInner != null)
			{
                foreach (RObjectAccessRight objAccessRight in RoleOwnersInner)
				{
					objAccessRight.Delete(provider);
				}
			}

			if (Rights != null)
			{
				foreach (RObjectAccessRight objAccessRight in Rights)
				{
					objAccessRight.Delete(provider);
				}
			}

			provider.HistoryObjects.Add(this);
		}

		/// <summary>
		/// Обратить все несохранённые изменения.
		/// </summary>
		protected override void VirtOnRollback()
		{
			base.VirtOnRollback();

			// Reading RoleRolesInner first creates the snapshot if it is still null, so the loop
			// below always has a collection to enumerate.
			RoleRolesInner.Clear();
			// The snapshot holds the same right objects as the live collection, so membership is
			// restored but field edits on those rights are not undone.
			foreach (RObjectAccessRight accessRight in m_InitialRoleRolesInner)
				RoleRolesInner.Add(accessRight);

			// RoleOwnersInner's getter likewise creates m_InitialRoleOwnersInner before it is
			// read.
			RoleOwnersInner.Clear();
			foreach (RObjectAccessRight accessRight in m_InitialRoleOwnersInner)
				RoleOwnersInner.Add(accessRight);
		}

		/// <summary>
		/// Обновление данных в объекте с Сервера.
		/// </summary>
		protected override void OnRefresh()
		{
			// The cached rights and role lists are dropped so the next read rebuilds them after
			// the base refresh.
			m_AccessRights = null;
			m_AllRights = null;
			m_PrivateAllRights = null;
			m_Rights = null;
			m_Roles = null;
			base.OnRefresh();
		}

		/// <summary>
		/// Синхронизация внешних списоком с внутренним
		/// </summary>
		private void SynchronizeOuterAndInnerLists()
		{
			//Синхронизация ролей

            if (m_InitialRoleRolesInner == null)
            {
                // The snapshot is taken before reconciliation, so a later rollback returns to the
                // inner contents as they were before rights were added here.
                m_InitialRoleRolesInner = new RUserAccessRightsOnRoles(this);
            }
            else
            {
                m_InitialRoleRolesInner.Clear();
            }

			foreach (RObjectAccessRight objAccessRight in RoleRolesInner)
            {
				m_InitialRoleRolesInner.Add(objAccessRight);
            }

			//Синхронизация пользователей-владельцев роли.

            if (m_InitialRoleOwnersInner == null)
            {
                m_InitialRoleOwnersInner = new RRoleOwners(this);
            }
            else
            {
                m_InitialRoleOwnersInner.Clear();
            }

            foreach (RObjectAccessRight objAccessRight in RoleOwnersInner)
            {
				m_InitialRoleOwnersInner.Add(objAccessRight);
            }

			// Example: Roles {5,7} against inner rights linking {5,9} adds a new Employee-typed
			// right for 7.
			foreach (IUserRole role in Roles)
			{
				if (RoleRolesInner.Where(objAccessRight => objAccessRight.LinkedObjectID == role.ID &&
					objAccessRight.LinkedObjectTypeID == (long)RObjectStandardTypes.Employee).Count() == 0)
				{
					RObjectAccessRight newRoleRight = new RObjectAccessRight(ID, (long)RObjectStandardTypes.Employee, role.ID, (long)RObjectStandardTypes.Employee);
					newRoleRight.New = true;
					RoleRolesInner.Add(newRoleRight);
				}
			}

			// Only rights already stored are checked; in the same example the right for 9 has no
			// matching role and is marked deleted, while the new right for 7 is skipped.
			foreach (RObjectAccessRight objAccessRight in RoleRolesInner.Where(obj => !obj.New))
			{
				if (Roles.Where(role => role.ID == objAccessRight.LinkedObjectID &&
					(long)objAccessRight.LinkedObjectTypeID == (long)RObjectStandardTypes.Employee).Count() == 0)
					objAccessRight.Deleted = true;
			}

			// Owners are matched by OwnerID, and a missing owner gets a new right from that user
			// to this role.
			foreach (IUser User in Users)
			{
				if (RoleOwnersInner.Where(objAccessRight => objAccessRight.OwnerID == User.ID &&
					objAccessRight.LinkedObjectTypeID == (long)RObjectStandardTypes.Employee).Count() == 0)
				{
					RObjectAccessRight newOwnerRight = new RObjectAccessRight(User.ID, (long)RObjectStandardTypes.Employee, ID, (long)RObjectStandardTypes.Employee);
					newOwnerRight.New = true;
					RoleOwnersInner.Add(newOwnerRight);
				}
			}

			// A stored owner right whose OwnerID matches no user in Users is marked deleted.
			foreach (RObjectAccessRight objAccessRight in RoleOwnersInner.Where(obj => !obj.New))
			{
				if (Users.Where(user => user.ID == objAccessRight.OwnerID &&
					objAccessRight.LinkedObjectTypeID == (long)RObjectStandardTypes.Employee).Count() == 0)
					objAccessRight.Deleted = true;
			}
		}

		#region Properties

		/// <summary>
		/// Идентификатор подразделения регистрации роли.
		/// </summary>
		[RSavedProperty("t25owid", "p_nOWID")]
		private decimal DepartmentID
		{
			// Private, so it is reached only through RegistrationDepartment and the saved-property
			// attribute.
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

		/// <summary>
		/// Подразделение регистрации роли.
		/// </summary>
		public IDepartment RegistrationDepartment
		{
			get
			{
				CheckLoad();
				if (DepartmentID == 0)
				{
					// An ID of 0 yields the factory's empty department rather than null.
					return RBusinessObjectFactory.Current.GetEmptyObject(typeof(IDepartment)) as IDepartment;
				}
				return RBusinessObjectFactory.Current.GetObject(DepartmentID, typeof(IDepartment)) as IDepartment;
			}
			set
			{
				DepartmentID = value.ID;
			}
		}

		/// <summary>
		/// Тип пользователя.
		/// </summary>
		public RUserType UserType
		{
			get
			{
				CheckLoad();
				// PositionID is truncated to int before the cast to RUserType, so any fractional
				// part is dropped.
				return (RUserType)(int)PositionID;
			}
			set
			{
				PositionID = (int)value;
			}
		}

		/// <summary>
		/// Идентификатор должности (хранит тип пользователя).
		/// </summary>
		[RSavedProperty("t25fadm", "")]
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

		/// <summary>
		/// Дата регистрации роли.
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

		/// <summary>
		/// Внутренний список прав на вложенные роли.
		/// </summary>
		private RUserAccessRightsOnRoles RoleRolesInner
		{
			get
			{
				CheckLoad();
				// A new role starts with empty inner and snapshot collections and is not loaded; a
				// stored role loads once and copies the loaded rights into the snapshot.
				if (m_RoleRolesInner == null)
				{
					m_InitialRoleRolesInner = new RUserAccessRightsOnRoles(this);
					m_RoleRolesInner = new RUserAccessRightsOnRoles(this);
					if (!New)
					{
						m_RoleRolesInner.Load();
						foreach (RObjectAccessRight accessRight in m_RoleRolesInner)
							m_InitialRoleRolesInner.Add(accessRight);
					}
				}
				return m_RoleRolesInner;
			}
		}

		/// <summary>
		/// Роли, входящие в данную роль.
		/// </summary>
		[LoadedCollection("$this")]
		public IList<IUserRole> Roles
		{
			get
			{
				CheckLoad();
				if (m_Roles == null)
				{
					// Each inner right becomes a role through GetUserRole using its linked ID; the
					// linked type is not checked here.
					m_Roles = new List<IUserRole>(RoleRolesInner.Select(uar => GetUserRole(uar.LinkedObjectID)));
				}
				return m_Roles;
			}
			set
			{
				m_Roles = value;
			}
		}

		/// <summary>
		/// Права доступа роли.
		/// </summary>
		public RUserAccessRights AccessRights
		{
			get
			{
				CheckLoad();
				// Only stored roles load their rights; a new role starts with an empty collection.
				if (m_AccessRights == null)
				{
					m_AccessRights = new RUserAccessRights(this);
					if (!New)
					{
						m_AccessRights.Load();
					}
				}
				return m_AccessRights;
			}
			set
			{
				m_AccessRights = value;
			}
		}

		/// <summary>
		/// Список прав доступа роли.
		/// </summary>
		[LoadedCollection("$this")]
		public IList Rights
		{
			get
			{
				CheckLoad();
				if (m_Rights == null)
				{
					// Items are copied into a plain list, and VirtLoadFromXML and VirtMerge work
					// on this list.
					m_Rights = new List<RObjectAccessRight>();
					foreach (RObjectAccessRight accessRight in AccessRights)
					{
						m_Rights.Add(accessRight);
					}
				}
				return m_Rights;
			}
			set
			{
				m_Rights = value;
			}
		}

		/// <summary>
		/// Внутренняя коллекция всех прав доступа.
		/// </summary>
		private RAllAccessRightsCollection PrivateAllRights
		{
			get
			{
				CheckLoad();
				if (m_PrivateAllRights == null)
				{
					// The collection is loaded on first access whether or not the role is new.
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

		/// <summary>
		/// Все права доступа роли.
		/// </summary>
		public IList AllRights
		{
			get
			{
				CheckLoad();
				if (m_AllRights == null)
				{
					// Built once from PrivateAllRights and cached until OnRefresh clears it.
					m_AllRights = new List<RObjectAccessRight>();
					foreach (RObjectAccessRight accessRight in PrivateAllRights)
					{
						m_AllRights.Add(accessRight);
					}
				}
				return m_AllRights;
			}
		}

		/// <summary>
		/// Внутренний список пользователей-владельцев роли.
		/// </summary>
		private RRoleOwners RoleOwnersInner
		{
			get
			{
				CheckLoad();
				if (m_RoleOwnersInner == null)
				{
					// Unlike RoleRolesInner, the owners are loaded even for a new role.
					GetRoleOvner();
				}
				return m_RoleOwnersInner;
			}
		}

		/// <summary>
		/// Загружает пользователей-владельцев роли.
		/// </summary>
		private void GetRoleOvner()
		{
			// The snapshot holds the same right objects as the loaded collection.
			m_InitialRoleOwnersInner = new RRoleOwners(this);
			m_RoleOwnersInner = new RRoleOwners(this);
			m_RoleOwnersInner.Load();
			foreach (RObjectAccessRight accessRight in m_RoleOwnersInner)
				m_InitialRoleOwnersInner.Add(accessRight);
		}

		/// <summary>
		/// Пользователи, которым назначена роль.
		/// </summary>
		public IList<IUser> Users
		{
			get
			{
				CheckLoad();
				// There is no setter, so callers change owners by editing this list in place.
				if (m_Users == null)
				{
					// Users are taken from OwnerID, the same ID that synchronization matches them on.
					m_Users = new List<IUser>(RoleOwnersInner.Select(roleOwner => RUser.GetUser(roleOwner.OwnerID)));
				}
				return m_Users;
			}
		}

		/// <summary>
		/// Признак необходимости сохранения объекта.
		/// </summary>
		public override bool NeedToSave
		{
			get
			{
				CheckLoad();
				// Checks run in order and the first true result wins.
				if (base.NeedToSave)
				{
					return true;
				}

				if (Rights != null && Rights.Count > 0)
				{
					foreach (RObjectAccessRight accessRight in Rights)
					{
						if (accessRight.NeedToSave)
						{
							return true;
						}
					}
				}

				if (Roles != null && Roles.Count > 0)
				{
					foreach (IUserRole role in Roles)
					{
						if (role.NeedToSave)
						{
							return true;
						}
					}
				}

				// IDs are compared as sets with Except, ignoring type and duplicates; inner {5,9}
				// against roles {5,7} differs both ways and returns true.
				if (RoleRolesInner != null)
				{
					IEnumerable<decimal> innerRoleIDs = RoleRolesInner.Select(objAccessRight => objAccessRight.LinkedObjectID);
					IEnumerable<decimal> roleIDs = Roles.Select(role => role.ID);
					if (innerRoleIDs.Except(roleIDs).Count() != 0 || roleIDs.Except(innerRoleIDs).Count() != 0)
					{
						return true;
					}
				}

				if (RoleOwnersInner != null)
				{
					// The same set comparison is made between owner IDs and user IDs.
					IEnumerable<decimal> ownerIDs = RoleOwnersInner.Select(objAccessRight => objAccessRight.OwnerID);
					IEnumerable<decimal> userIDs = Users.Select(user => user.ID);
					if (ownerIDs.Except(userIDs).Count() != 0 || userIDs.Except(ownerIDs).Count() != 0)
					{
						return true;
					}
				}

				// Rights that are New also count here, even when they do not report NeedToSave
				// themselves.
				foreach (RObjectAccessRight accessRight in Rights)
				{
					if (accessRight.NeedToSave || accessRight.New)
					{
						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Все роли, входящие в данную роль, включая вложенные.
		/// </summary>
		public IList<IUserRole> AllRoles
		{
			get
			{
				// The list is rebuilt on every read by walking nested roles recursively; each item
				// in Roles must be an RUserRole because of the foreach cast.
				CheckLoad();
				IList<IUserRole> result = new List<IUserRole>();
				foreach (RUserRole role in Roles)
				{
					// Contains prevents a role reached through several branches from being added
					// twice.
					if (!result.Contains(role))
					{
						result.Add(role);
					}
					foreach (RUserRole innerRole in role.AllRoles)
					{
						if (!result.Contains(innerRole))
						{
							result.Add(innerRole);
						}
					}
				}
				return result;
			}
		}

		#endregion
	}
}
