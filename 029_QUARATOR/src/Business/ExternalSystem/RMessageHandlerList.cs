using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.Core.Collection;

namespace QUARATOR.Business.ExternalSystem
{
    /// <summary>Список обработчиков транзакций внешней системы</summary>
    [RReadCollection("EXTERNAL_SYSTEM.MessageHandler_GetListCRS", AutoAddErrorParam = false, ColID="i27obid")]
	public class RMessageHandlerList : RObjectCollection<RMessageHandler>
	{
		#region Fields (4) 

		private RExternalSystem objExternalSystem;
		private RTypicalExternalSystemProtocol objTypicalExternalSystemProtocol;
        
        // - Признак заполнения пустыми строками
        private bool bAddEmptyRows;

		#endregion Fields 

		#region Constructors (1) 

		/// <summary>инициализирует объект</summary>
		/// <param name="p_objExternalSystem">система, к которой относятся обработчики</param>
		/// <param name="p_bAddEmptyRows">список нужно дополнить пустыми строками или нет</param>
		/// <param name="p_objTypicalExternalSystemProtocol">типовой протокол внешней системы</param>
		/// <remarks></remarks>
		public RMessageHandlerList(RExternalSystem p_objExternalSystem, bool p_bAddEmptyRows, RTypicalExternalSystemProtocol p_objTypicalExternalSystemProtocol)
		{
			// These values are sent to the read procedure through the RServiceProperty members
			// below.
			this.AddEmptyRows = p_bAddEmptyRows;
			this.ExternalSystem = p_objExternalSystem;
			this.TypicalExternalSystemProtocol = p_objTypicalExternalSystemProtocol;
		}

		#endregion Constructors 

		#region Properties (5) 

		/// <summary>Внешняя система</summary>
		/// <remarks></remarks>
		public RExternalSystem ExternalSystem
		{
			get { return this.objExternalSystem; }
			set { this.objExternalSystem = value; }
		}

		/// <summary>Типовой протокол обмена</summary>
		/// <remarks></remarks>
		public RTypicalExternalSystemProtocol TypicalExternalSystemProtocol
		{
			get { return this.objTypicalExternalSystemProtocol; }
			set { this.objTypicalExternalSystemProtocol = value; }
		}

		/// <summary>внешняя система (для способа чтения [RStoredProc])</summary>
		/// <remarks></remarks>
		[RServiceProperty("p_nSYID")]
		public decimal ExternalSystemId
		{
			// This property requires ExternalSystem to be set; a null system throws here when the
			// list is read.
			get { return ExternalSystem.ID; }
		}

		/// <summary>Типовой протокол обмена (для способа чтения [RStoredProc])</summary>
		/// <remarks>результат может быть null</remarks>
		[RServiceProperty("p_nPTID")]
		public decimal? TypicalExternalSystemProtocolId
		{
			// A missing protocol is passed as a null parameter, not as 0.
			get { return TypicalExternalSystemProtocol == null ? null : (decimal?)TypicalExternalSystemProtocol.ID; }
		}

		/// <summary>признак заполнения пустыми строками</summary>
		/// <remarks></remarks>
		[RServiceProperty("p_bNeedEmptyRows")]
		public bool AddEmptyRows
		{
			get { return bAddEmptyRows; }
			private set { bAddEmptyRows = value; }
		}

		#endregion Properties 

		#region Methods (1) 

		// Public Methods (1) 

		/// <summary>Возвращает первый повторитель по типу запроса и процедуре обработки</summary>
		/// <param name="p_sSystemConstantName"></param>
		/// <param name="p_sRequestType"></param>
		/// <returns></returns>
		public RMessageHandler FindBySystemAndRequestType(string p_sSystemConstantName, string p_sRequestType)
		{
			foreach (RMessageHandler objMessageHandler in this)
			{
				// Only the ConstantName is checked for null here, so every handler in the list
				// must have an ExternalSystem. A disabled entry is skipped, and the first enabled
				// match is returned.
				if (objMessageHandler.ExternalSystem.ConstantName != null
					&& objMessageHandler.Name == p_sRequestType
					&& objMessageHandler.ExternalSystem.ConstantName.StringID == p_sSystemConstantName
					&& objMessageHandler.IsEnabled)
				{
					return objMessageHandler;
				}
			}
			return null;
		}

		#endregion Methods 
    }

} //namespace QUARATOR.Business.ExternalSystem
