/*
 * Persisted object linking one external system to one typical protocol, loaded, saved and deleted
 * through the stored procedures named in its attributes. Each link is kept twice: as a numeric ID
 * that is persisted, and as a cached object that the getter fetches from the business object
 * factory on first read. Setting an ID clears the cached object, and setting a non-null object
 * copies its ID. Handlers are built from both linked objects and loaded on first access. Delete
 * marks every handler deleted and saves them before the base delete, then raises all warning-only
 * errors from both steps as one exception.
 */
using System.Collections.Generic;

using QUARATOR.Common;

namespace QUARATOR.Business.ExternalSystem
{
	/// <summary>
	/// The New flag goes to the save procedure as input parameter p_bNew, so the New = true set by
	/// Create reaches that procedure.
	/// </summary>
	[RLoadProcedure("EXTERNAL_SYSTEM.Protocol_GetCRS", AutoAddErrorParam = false)]
	[RSavedProcedure("EXTERNAL_SYSTEM.Protocol_Save")]
	[RDeleteProcedure("EXTERNAL_SYSTEM.Protocol_Delete", AutoAddErrorParam = false)]
	[RSavedClassProperty("", "p_bNew", "New", SavedOraType = QUARATOR.Common.DbParameterType.Number,
		SavedDirection = System.Data.ParameterDirection.Input)]
	public class RExternalSystemProtocol : RBaseObject
	{
		#region Поля

		/// <summary>
		/// Persisted ID of the external system; objExternalSystem caches the object for it and is
		/// reset whenever this ID is assigned through SystemID.
		/// </summary>
		private decimal nSystemID;
		private RExternalSystem objExternalSystem = null;

		/// <summary>
		/// Persisted ID of the typical protocol, cached in objTypicalExternalSystemProtocol in the
		/// same way.
		/// </summary>
		private decimal nTypicalProtocolID;
		private RTypicalExternalSystemProtocol objTypicalExternalSystemProtocol = null;

		/// <summary>
		/// Created on the first read of Handlers and never reset afterwards, so later changes to
		/// either linked object do not reach it.
		/// </summary>
		private RMessageHandlerList objHandlers = null;

		#endregion

		#region Конструкторы

		public RExternalSystemProtocol() :
			base(/*объект не только для чтения */ false)
		{
			Initialization();
		}

		public RExternalSystemProtocol(RExternalSystem p_objExternalSystem, 
										RTypicalExternalSystemProtocol p_objTypicalExternalSystemProtocol) :
			base(/*объект не только для чтения */ false)
		{
			Initialization();

			ExternalSystem = p_objExternalSystem;
			TypicalExternalSystemProtocol = p_objTypicalExternalSystemProtocol;
		}

		private void Initialization()
		{
		}

		#endregion

		/// <summary>
		/// Reuses an instance as a new record, so later saves send New = true; each setter raises
		/// its notification only when the object actually changes.
		/// </summary>
		public void Create(RExternalSystem p_objExternalSystem, RTypicalExternalSystemProtocol p_objTypicalExternalSystemProtocol)
		{
			this.New = true;
			ExternalSystem = p_objExternalSystem;
			TypicalExternalSystemProtocol = p_objTypicalExternalSystemProtocol;
		}

		#region Свойства

		#region SystemID

		/// <summary>
		/// Bound to i36syid and to parameter p_nSYID for save and delete, and also passed as a
		/// numeric input when loading.
		/// </summary>
		[RSavedProperty("i36syid", "p_nSYID", DeleteName = "p_nSYID")]
		[RSavedProperty("p_nSYID", "", LoadOraType = QUARATOR.Common.DbParameterType.Number,
			 LoadDirection = System.Data.ParameterDirection.Input)]
		private decimal SystemID
		{
			get {
				CheckLoad();

				return nSystemID; 
			}
			set
			{
				nSystemID = value;
				// Dropping the cached object makes the next ExternalSystem read fetch the one for
				// the new ID; for example, setting 5 after 3 yields system 5 lazily.
				objExternalSystem = null;

				NotifyPropertyChanged("ExternalSystem");
			}
		}

		#endregion

		#region ExternalSystem

		public RExternalSystem ExternalSystem
		{
			get
			{
				// An ID of 0 or below counts as no system, so the getter returns null without
				// calling the factory.
				if (objExternalSystem == null && SystemID > 0)
				{
					objExternalSystem = BusinessFactory.RBusinessObjectFactory.Current.GetObject(SystemID,
																	typeof(RExternalSystem)) as RExternalSystem;
				}

				return objExternalSystem;
			}

			set
			{
				if (objExternalSystem != value)
				{
					objExternalSystem = value;

					// Assigning null leaves nSystemID unchanged, so a later read with the cache
					// empty fetches the previous system again.
					if (objExternalSystem != null)
					{
						nSystemID = objExternalSystem.ID;
					}

					NotifyPropertyChanged("ExternalSystem");
				}
			}
		}

		#endregion

		#region TypicalProtocolID

		[RSavedProperty("i36ptid", "p_nPTID", DeleteName = "p_nPTID")]
		[RSavedProperty("p_nPTID", "", LoadOraType = QUARATOR.Common.DbParameterType.Number,
			 LoadDirection = System.Data.ParameterDirection.Input)]
		private decimal TypicalProtocolID
		{
			get
			{
				CheckLoad();
				return nTypicalProtocolID;
			}
			set
			{
				nTypicalProtocolID = value;
				objTypicalExternalSystemProtocol = null;

				NotifyPropertyChanged("TypicalExternalSystemProtocol");
			}
		}

		#endregion

		#region TypicalExternalSystemProtocol

		public RTypicalExternalSystemProtocol TypicalExternalSystemProtocol
		{
			get
			{
				// As with ExternalSystem, an ID of 0 or below returns null without calling the
				// factory.
				if (objTypicalExternalSystemProtocol == null && TypicalProtocolID > 0)
				{
					objTypicalExternalSystemProtocol = BusinessFactory.RBusinessObjectFactory.Current.GetObject(
						TypicalProtocolID, typeof(RTypicalExternalSystemProtocol)) as RTypicalExternalSystemProtocol;
				}

				return objTypicalExternalSystemProtocol;
			}

			set
			{
				if (objTypicalExternalSystemProtocol != value)
				{
					objTypicalExternalSystemProtocol = value;

					if (objTypicalExternalSystemProtocol != null)
					{
						nTypicalProtocolID = objTypicalExternalSystemProtocol.ID;
					}

					NotifyPropertyChanged("TypicalExternalSystemProtocol");
				}
			}
		}

		#endregion

		public RMessageHandlerList Handlers
		{
			get
			{
				if (objHandlers == null)
				{
					// Building the list reads both linked properties, which can trigger their lazy
					// fetches; Load runs only on this first access.
					objHandlers = new RMessageHandlerList(ExternalSystem, false,
																		TypicalExternalSystemProtocol);
					objHandlers.Load();
				}

				return objHandlers;
			}
		}

		#endregion

		#region Собственные методы

		#region VirtDelete

		/// <summary>
		///  удалить указанный объект.
		/// </summary>
		/// <param name="pConnection">провайдер сохранения </param>
		protected override void VirtDelete(QUARATOR.Common.IRSaveProvider pConnection)
		{
			// Collects warning-only errors from both steps so that neither step stops the other;
			// any error that is more than a warning is rethrown at once.
			RErrorCollection objErrors = new RErrorCollection();

			if (Handlers.Count > 0)
			{
				foreach (RMessageHandler objMessageHandler in Handlers)
				{
					// Handlers are flagged and saved before the base delete, so their records are
					// removed first.
					objMessageHandler.Deleted = true;
				}

				try
				{
					Handlers.Save(pConnection);
				}
				catch (RGeneralException ex)
				{
					// Удаляем все предупреждения
					if (ex.ErrorCollection.ContainsOnlyWarnings)
					{
						objErrors.AddRange(ex.ErrorCollection);
					}
					// Иначе генерируем исключение дальше
					else
					{
						throw ex;
					}
				}
			}

			try
			{
				// Runs even when the handler save raised warnings, because those were only
				// collected.
				base.VirtDelete(pConnection);
			}
			catch (RGeneralException ex)
			{
				// Удаляем все предупреждения
				if (ex.ErrorCollection.ContainsOnlyWarnings)
				{
					objErrors.AddRange(ex.ErrorCollection);
				}
				// Иначе генерируем исключение дальше
				else
				{
					throw ex;
				}
			}

			// Warnings from both steps surface together only after both have run; for example, one
			// warning from the handlers and one from the base delete give a single exception with
			// two entries.
			if (objErrors.Count > 0)
			{
				throw new RGeneralException(objErrors);
			}
		}

		#endregion

		#endregion
	}
}
