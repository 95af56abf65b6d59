using System;
using System.Linq.Expressions;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.BankTopology.Collections;
using QUARATOR.Business.Core;
using QUARATOR.Business.Utils.Logic;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Business.Client.Services;

namespace QUARATOR.Business.Client
{
	/// <summary>
	/// Исторический идентификационный документ клиента.
	/// </summary>
	[RSavedProcedure("H_IDENTDOC.saveDocument", CallLoad = false, ThisOnly = true)]
	[RDeleteProcedure("H_IDENTDOC.RemoveDocument", ThisOnly = true)]
	[RSavedClassProperty("",
		"p_bNew", "New", 
		SavedDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.RefCursor)]
	[RLoadProcedure("H_IDENTDOC.getDocumentCRS", ThisOnly = true)]
	[RSavedClassProperty("p_nOBID", "ID", LoadDirection = System.Data.ParameterDirection.Input, LoadOraType = DbParameterType.RefCursor,
		SavedDirection = System.Data.ParameterDirection.InputOutput, SavedOraType = DbParameterType.RefCursor)]
	public class RHistoricalClientIdentDoc : RBaseClientIdentDoc
	{
		private decimal nHTID;
		private RHistoricalClient objClient;

		private static ClearVirtualH_N37Service clearSRV;
		#region Конструкторы
		/// <summary>
		/// Создает новый экземпляр объекта <see cref="RHistoricalClientIdentDoc"/>.
		/// </summary>
		public RHistoricalClientIdentDoc()
		{
			Initialization();
		}

		#endregion

		#region Методы
		#region Вспомогательные методы

		/// <summary>
		/// Инициализация данных объекта
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
		}

		/// <summary>
		/// Заполняет объект как вновь создаваемый <see cref="RHistoricalClientIdentDoc"/>.
		/// </summary>
		/// <param name="p_objTypicalIdentDoc">Ссылка на объект типового документа клиента.</param>
		/// <param name="p_bIsActive">Характеризует документ, активный или не активный.</param>
		/// <param name="p_objOwner">Ссылка на объект, которому принадлежит данный исторический идентификационный документ клиента.</param>
		public void Create(RClientIdentDocType p_objTypicalIdentDoc, bool p_bIsActive, RHistoricalClient p_objOwner)
		{
			// The object is marked new first, and the type, active flag and owner are set
			// afterwards.
			New = true;
			Type = p_objTypicalIdentDoc;
			IsActive = p_bIsActive;
			Owner = p_objOwner;
		}
		#endregion

		#endregion

		#region Данные
		/// <summary>
		/// Ссылка на объект, которому принадлежит данный документ. Ну ИД = нет ссылки на объект принадлежности, так что вот она.
		/// </summary>
		[RSavedProperty("n37htid", "p_nHTID", DeleteName = "p_nHTID",
			SavedOraType = DbParameterType.RefCursor, SavedDirection = System.Data.ParameterDirection.InputOutput)]
		internal decimal CutOfHistory
		{
			get
			{
				return nHTID;
			}
			set
			{
				nHTID = value;
			}
		}

		/// <summary>
		/// Владелец исторического идентификационного документа клиента.
		/// </summary>
		public RHistoricalClient Owner
		{
			get
			{
				CheckLoad();
				if (objClient == null)
				{
                    objClient = BusinessFactory.RBusinessObjectFactory.Current.GetObject(CutOfHistory, typeof(RHistoricalClient)) as RHistoricalClient;
                    objClient.IsCreateNewIfLoadFail = true;
				}
				else if(objClient.ID != CutOfHistory)
				{
                    objClient = BusinessFactory.RBusinessObjectFactory.Current.GetObject(CutOfHistory, typeof(RHistoricalClient)) as RHistoricalClient;
                    objClient.IsCreateNewIfLoadFail = true;
				}
				return objClient;
			}
			private set
			{
				objClient = value;
				// The owner's ID is copied into CutOfHistory so that the getter keeps this
				// instance instead of fetching it again.
				CutOfHistory = objClient.ID;
				NotifyPropertyChanged("Owner");
			}
		}
		#endregion

		public void SaveInVirtualTables(IRSaveProvider provider, decimal? HTID)
		{
			// A new service is built on each call for this document and the given HTID.
			SaveVirtualH_N37Service _oSrv = new SaveVirtualH_N37Service(this
				, HTID);
			_oSrv.Execute(provider);
		}

		public static void ClearVirtualTables(IRSaveProvider provider)
		{
			// One service instance is created on first use and shared by every later call in the
			// process.
			if (clearSRV == null)
			{
				clearSRV = new ClearVirtualH_N37Service();
			}
			clearSRV.Execute(provider);
		}
	}
}
