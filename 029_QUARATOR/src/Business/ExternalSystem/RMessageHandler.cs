/*
 * Binds one message request type, held in Name, to how it is handled: PL/SQL code, a typical
 * operation, an application server procedure, a gateway, a protocol and technological-cancellation
 * handlers. Private ID properties carry the RSavedProperty mappings and call CheckLoad. The public
 * object properties turn those IDs into objects through RBusinessObjectFactory or shared
 * collections and cache the result until the matching ID setter clears it. Handling options live
 * in one decimal flag word mirrored by an RHandlerFlags value, which the boolean properties edit
 * bit by bit. VirtCheckValue reports clashing flag and handler choices, and VirtSave throws on
 * broken rules before handing the write to the base class.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.ExternalSystem.Service;
using QUARATOR.Common.Metadata;
using QUARATOR.BusinessFactory;
using QUARATOR.Core.Metadata.Reflection;
using System.Linq.Expressions;
using System.Collections.ObjectModel;
using QUARATOR.Core.Collection;

namespace QUARATOR.Business.ExternalSystem
{
	/// <summary>класс описывает связку "Cообщение-Обработчик"</summary>
	/// <remarks></remarks>
	[RSavedProcedure("EXTERNAL_SYSTEM.MessageHandler_Save")]
	[RDeleteProcedure("EXTERNAL_SYSTEM.MessageHandler_Delete", AutoAddErrorParam = false)]
	[RLoadProcedure("EXTERNAL_SYSTEM.MessageHandler_GetCRS", AutoAddErrorParam = false)]
    [RSavedClassProperty("i27rqtp", "p_sRQTP", "Name")]
    [RSavedClassProperty("p_nOBID", "p_nOBID", "ID", LoadOraType = DbParameterType.Number, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Number, SavedDirection = ParameterDirection.InputOutput)]
    [RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.Number, SavedDirection = ParameterDirection.Input)]
    public class RMessageHandler : RObject
    {

        #region Fields (77)

        /// <summary>
        /// Each ID field below is paired with a cached object field: the ID is what gets saved, and
        /// the object is built from it on demand.
        /// </summary>
        private decimal nSystemID;
        private RExternalSystem objExternalSystem;

        private decimal? nOperationHandlerID;
        private RTypicalOperation objOperationHandler;

        private decimal nFlags;
        private RHandlerFlags enumHandlerFlags;

        private string sHandler;

        private RStandardCollectionItem objAppServer;
        private String sAppServerProcedure;

        private decimal nTypicalExternalSystemProtocolID;
        private RTypicalExternalSystemProtocol objTypicalExternalSystemProtocol;

        private decimal? nGatewayID;
        private RExternalSystemGateway objGateway;

        private decimal? nWaitTime;
        
        private string sTechnologicalCancelationHandler;
        private decimal? nTechnologicalCancelationOperationHandlerID;
        private RTypicalOperation objTechnologicalCancelationOperationHandler;

        private RUserCollection objMessageList;

        #endregion Fields

        #region Constructors (1)

        public RMessageHandler()
            : base(false)
        {
            Initialization();
        }

        #endregion Constructors

        #region Properties (41)

        [RSavedProperty("i27syid", "p_nSYID")]
        private decimal SystemID
        {
            get
            {
                CheckLoad();
                return nSystemID;
            }
            set
            {
                nSystemID = value;
                // Clearing the cache makes the ExternalSystem getter fetch the object for the new
                // ID on its next read.
                objExternalSystem = null;
                NotifyPropertyChanged("ExternalSystem");
            }
        }
        public RExternalSystem ExternalSystem
        {
            get
            {
                // CheckLoad runs through the SystemID getter. An ID of zero or less yields null
                // and nothing is fetched.
                if (objExternalSystem == null && SystemID > 0)
                {
                    objExternalSystem = RBusinessObjectFactory.Current.GetObject(SystemID, typeof(RExternalSystem)) as RExternalSystem;
                }
                
                return objExternalSystem;
            }
            set
            {
                if (objExternalSystem != value)
                {
                    objExternalSystem = value;
                    if (objExternalSystem != null)
                    {
                        // Only a non-null assignment writes nSystemID, so the saved ID follows the
                        // object that was assigned.
                        nSystemID = objExternalSystem.ID;
                    }
                    NotifyPropertyChanged("ExternalSystem");
                }
            }
        }

        [RSavedProperty("i27optp", "p_nOPTP")]
        private decimal? OperationHandlerID
        {
            get
            {
                CheckLoad();
                return nOperationHandlerID;
            }
            set
            {
                nOperationHandlerID = value;
                objOperationHandler = null;
                NotifyPropertyChanged("OperationHandler");
            }
        }
        public RTypicalOperation OperationHandler
        {
            get
            {
                if (objOperationHandler == null)
                {
                    // A null or non-positive ID leaves the handler null. Once an object is
                    // fetched, it is kept until OperationHandlerID is set again.
                    if (OperationHandlerID.HasValue)
                    {
                        if (OperationHandlerID > 0)
                        {
                            objOperationHandler = RBusinessObjectFactory.Current.GetObject(OperationHandlerID, typeof(RTypicalOperation)) as RTypicalOperation;
                        }
                    }
                }
                return objOperationHandler;
            }
            set
            {
                if (objOperationHandler != value)
                {
                    objOperationHandler = value;
                    if (objOperationHandler != null)
                    {
                        nOperationHandlerID = objOperationHandler.ID;
                    }
                    else
                    {
                        // Clearing the operation also clears its ID, so the record is saved with
                        // no operation handler.
                        nOperationHandlerID = null;
                    }
                    NotifyPropertyChanged("OperationHandler");
                }
            }
        }


		/// <summary>
		/// битовое поле доп. установок обработки:
		/// 0 - НЕ СИНХРОННО
		/// 1 - ПО ПОЧТЕ
		/// 2 - НА ЛЕТУ
		/// 3 - ТОЛЬКО ПРИЕМ
		/// 4 - ПО ЗАТЯГИВАНИЮ
		/// 5 - ПО ПЯТНИЦАМ
		/// 6 - СООБЩЕНИЕ БЕЗ КВИТАНЦИИ
		/// 7 - сообщение записывается без преобразования в триинг
		/// </summary>
		/// <remarks></remarks>
		[RSavedProperty("i27flag", "p_nFLAG")]
		private decimal Flags
		{
			get
			{
				CheckLoad();
				return nFlags;
			}
			set
			{
				nFlags = value;
				// The enum copy must match nFlags because every flag getter reads
				// enumHandlerFlags, not nFlags.
				enumHandlerFlags = (RHandlerFlags)nFlags;
				NotifyPropertyChanged("IsSynchronousHandling");
				NotifyPropertyChanged("IsHandlingByApplicationServer");
			}
		}

		/// <summary>обрабатывать на лету ?</summary>
		/// <remarks></remarks>
		[RValidateProperty]
		public bool IsHandlingOnTheFly
		{
			get
			{
				CheckLoad();
				// A bit test on the enum copy. CheckLoad runs first so the copy reflects the
				// loaded record.
				return enumHandlerFlags.BitGet(RHandlerFlags.HandlingOnTheFly);
			}
			set
			{
				if (value)
				{
					enumHandlerFlags = enumHandlerFlags.BitSet(RHandlerFlags.HandlingOnTheFly);
				}
				else
				{
					enumHandlerFlags = enumHandlerFlags.BitClear(RHandlerFlags.HandlingOnTheFly);
				}
				// The edited enum is written back into nFlags, so the Flags property saved as
				// p_nFLAG carries the changed bit.
				nFlags = (int)enumHandlerFlags;
				NotifyPropertyChanged("IsHandlingOnTheFly");
				// IsHandlingThroughCLOB is notified as well because VirtCheckValue forbids having
				// both options on, so its validation state depends on this bit.
				NotifyPropertyChanged(() => IsHandlingThroughCLOB);
			}
		}

		/// <summary>обрабатывать сервером приложений?</summary>
		/// <remarks></remarks>
		public bool IsHandlingByApplicationServer
		{
			get
			{
				CheckLoad();
				return enumHandlerFlags.BitGet(RHandlerFlags.HandlingByApplicationServer);
			}
			set
			{
				if (value)
				{
					enumHandlerFlags = enumHandlerFlags.BitSet(RHandlerFlags.HandlingByApplicationServer);
				}
				else
				{
					enumHandlerFlags = enumHandlerFlags.BitClear(RHandlerFlags.HandlingByApplicationServer);
				}
				nFlags = (int)enumHandlerFlags;
				NotifyPropertyChanged("IsHandlingByApplicationServer");
			}
		}

		/// <summary>обрабатывать сообщение без преобразования в XMLTYPE?</summary>
		/// <remarks></remarks>
		[RValidateProperty]
		public bool IsHandlingThroughCLOB
		{
			get
			{
				CheckLoad();
				return enumHandlerFlags.BitGet(RHandlerFlags.HandlingThroughCLOB);
			}
			// Only this class and derived classes can change this bit.
			protected set
			{
				if (value)
				{
					enumHandlerFlags = enumHandlerFlags.BitSet(RHandlerFlags.HandlingThroughCLOB);
				}
				else
				{
					enumHandlerFlags = enumHandlerFlags.BitClear(RHandlerFlags.HandlingThroughCLOB);
				}
				nFlags = (int)enumHandlerFlags;
				NotifyPropertyChanged(() => IsHandlingThroughCLOB);
				NotifyPropertyChanged(() => IsHandlingOnTheFly);
				// Handler is re-notified because a non-empty Handler is invalid while this bit is
				// set.
				NotifyPropertyChanged(() => Handler);
			}
		}

		/// <summary>PL/SQL код обработчик сообщения</summary>
		/// <remarks></remarks>
		[RValidateProperty, RSavedProperty("i27proc", "p_sPROC")]
		public string Handler
		{
			get
			{
				CheckLoad();
				// Null becomes empty and is stored, so VirtCheckValue's
				// String.IsNullOrEmpty(Handler) check sees an empty string for records with no
				// PL/SQL code.
				if (sHandler == null)
				{
					sHandler = String.Empty;
				}
				return sHandler;
			}
			set
			{
				sHandler = value;
				NotifyPropertyChanged("Handler");
				NotifyPropertyChanged(() => IsHandlingThroughCLOB);
			}
		}

		/// <summary>сервер приложений обрабатывающий сообщение</summary>
		/// <remarks></remarks>
		public RStandardCollectionItem AppServer
		{
			get
			{
				// The server is found by its procedure string in
				// RExternalSystem.ApplicationServers. If the name is unknown, the field is nulled.
				// The next AppServerProcedure read then returns empty, so the lookup is not
				// retried and VirtSave's length check fails when application-server handling is
				// on.
				if ((objAppServer == null) && (AppServerProcedure != null) && (AppServerProcedure.Length > 0))
				{
					objAppServer = RExternalSystem.ApplicationServers.FindByID(AppServerProcedure);
					if (objAppServer == null)
					{
						sAppServerProcedure = null;
					}
				}
				return objAppServer;
			}
			set
			{
				if (objAppServer != value)
				{
					objAppServer = value;
					if (objAppServer != null)
					{
						// Assigning null leaves sAppServerProcedure as it was, so only a non-null
						// server changes what is saved.
						sAppServerProcedure = objAppServer.StringID;
					}
					NotifyPropertyChanged("AppServer");
				}
			}
		}

		/// <summary>процедура в сервере приложений обрабатывающая сообщение</summary>
		/// <remarks></remarks>
		[RSavedProperty("i27aspr", "p_sASPR")]
		private string AppServerProcedure
		{
			get
			{
				CheckLoad();
				if (sAppServerProcedure == null)
				{
					sAppServerProcedure = String.Empty;
				}
				return sAppServerProcedure;
			}
			set
			{
				sAppServerProcedure = value;
				NotifyPropertyChanged("AppServerProcedure");
			}
		}

		/// <summary>типовой протокол обработки</summary>
		/// <remarks></remarks>
		[RSavedProperty("i27ptid", "p_nPTID")]
		private decimal TypicalExternalSystemProtocolID
		{
			get
			{
				CheckLoad();
				return nTypicalExternalSystemProtocolID;
			}
			set
			{
				nTypicalExternalSystemProtocolID = value;
				objTypicalExternalSystemProtocol = null;
				NotifyPropertyChanged("TypicalExternalSystemProtocol");
			}
		}
		public RTypicalExternalSystemProtocol TypicalExternalSystemProtocol
		{
			get
			{
				// The protocol is fetched once for a positive ID and cached until
				// TypicalExternalSystemProtocolID is set again.
				if (objTypicalExternalSystemProtocol == null && TypicalExternalSystemProtocolID > 0)
				{
					objTypicalExternalSystemProtocol = RBusinessObjectFactory.Current.GetObject(TypicalExternalSystemProtocolID, typeof(RTypicalExternalSystemProtocol)) as RTypicalExternalSystemProtocol;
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
						nTypicalExternalSystemProtocolID = objTypicalExternalSystemProtocol.ID;
					}
					NotifyPropertyChanged("TypicalExternalSystemProtocol");
				}
			}
		}

		/// <summary>шлюз на котором обработывается сообщение</summary>
		/// <remarks></remarks>
		[RSavedProperty("i27gtid", "p_nGTID")]
		private decimal? GatewayID
		{
			get
			{
				CheckLoad();
				return nGatewayID;
			}
			set
			{
				nGatewayID = value;
				objGateway = null;
				NotifyPropertyChanged("Gateway");
			}
		}
		public RExternalSystemGateway Gateway
		{
			get
			{
				// A lookup happens only for a positive ID, and it searches
				// RExternalSystem.ExternalSystemGateways. When no gateway has that ID, nGatewayID
				// is nulled, so VirtSave then throws because Gateway is null.
				if (objGateway == null && GatewayID.HasValue && (GatewayID.HasValue && GatewayID.Value > 0))
				{
					objGateway = RExternalSystem.ExternalSystemGateways.Find(GatewayID.Value);
					if (objGateway == null)
					{
						nGatewayID = null;
					}
				}
				return objGateway;
			}
			set
			{
				if (objGateway != value)
				{
					objGateway = value;
					if (objGateway != null)
					{
						nGatewayID = objGateway.ID;
					}
					NotifyPropertyChanged("Gateway");
				}
			}
		}


		/// <summary>целое число - время в секундах</summary>
		/// <remarks></remarks>
		[RSavedProperty("i27wait", "p_nWAIT")]
		public decimal? WaitTime
		{
			// A number of seconds per the summary. Null is stored and saved as is, with no default
			// applied.
			get
			{
				CheckLoad();
				return nWaitTime;
			}
			set
			{
				nWaitTime = value;
				NotifyPropertyChanged("WaitTime");
			}
		}

		/// <summary>Процедура обработки технической отмены сообщения</summary>
		/// <remarks></remarks>
		[RSavedProperty("i27bprc", "p_sBPRC")]
		public string TechnologicalCancelationHandler
		{
			get
			{
				CheckLoad();
				// Null becomes empty so VirtSave can test the procedure with String.IsNullOrEmpty.
				if (sTechnologicalCancelationHandler == null)
				{
					sTechnologicalCancelationHandler = String.Empty;
				}
				return sTechnologicalCancelationHandler;
			}
			set
			{
				sTechnologicalCancelationHandler = value;
				NotifyPropertyChanged("TechnologicalCancelationHandler");
			}
		}

		/// <summary>Операция обработки технической отмены сообщения</summary>
		/// <remarks></remarks>
		[RSavedProperty("i27rbop", "p_nRBOP")]
		private decimal? TechnologicalCancelationOperationHandlerID
		{
			get
			{
				CheckLoad();
				return nTechnologicalCancelationOperationHandlerID;
			}
			set
			{
				nTechnologicalCancelationOperationHandlerID = value;
				objTechnologicalCancelationOperationHandler = null;
				NotifyPropertyChanged("TechnologicalCancelationOperationHandler");
			}
		}

		/// <summary>Операция обработки технической отмены сообщения</summary>
		/// <remarks></remarks>
		public RTypicalOperation TechnologicalCancelationOperationHandler
		{
			get
			{
				if (objTechnologicalCancelationOperationHandler == null)
				{
					// Same lazy pattern as OperationHandler: a missing or non-positive ID gives
					// null, and a fetched object stays cached until the ID setter clears it.
					if (TechnologicalCancelationOperationHandlerID.HasValue)
					{
						if (TechnologicalCancelationOperationHandlerID > 0)
						{
							objTechnologicalCancelationOperationHandler = RBusinessObjectFactory.Current.GetObject(TechnologicalCancelationOperationHandlerID, typeof(RTypicalOperation)) as RTypicalOperation;
						}
					}
				}
				return objTechnologicalCancelationOperationHandler;
			}
			set
			{
				if (objTechnologicalCancelationOperationHandler != value)
				{
					objTechnologicalCancelationOperationHandler = value;
					if (objTechnologicalCancelationOperationHandler != null)
					{
						nTechnologicalCancelationOperationHandlerID = objTechnologicalCancelationOperationHandler.ID;
					}
					else
					{
						nTechnologicalCancelationOperationHandlerID = null;
					}
					NotifyPropertyChanged("TechnologicalCancelationOperationHandler");
				}
			}
		}

		/// <summary>
		/// Является ли запись включенной
		/// </summary>
		public bool IsEnabled
		{
			get
			{
				// The record counts as enabled when it has been saved (ID not 0) or is marked New,
				// and is not Deleted. For example, ID 5 not deleted gives true, ID 0 with New true
				// gives true, and ID 0 with New false gives false.
				if ((ID == 0 && !New) || Deleted)
					return false;

				return true;
			}

			// Enabling sets New, which makes VirtSave pass the record to base.VirtSave. Disabling
			// clears New and sets Deleted, which makes the getter return false.
			set
			{
				if (value)
				{
					New = true;
					Deleted = false;
				}
				else
				{
					New = false;
					Deleted = true;
				}
				NotifyPropertyChanged("IsEnabled");
			}
		}

		/// <summary>Возвращает описание сообщения</summary>
		public RStandardCollectionItem Message
		{
			get
			{
				// The message list is loaded once per handler through TypicalMessageListService.
				// Each read then looks up the entry whose ID equals this handler's Name.
				if (objMessageList == null)
				{
					objMessageList = new RUserCollection(false);

					TypicalMessageListService objTypicalMessageListService = new TypicalMessageListService();

					objMessageList.Load(objTypicalMessageListService);
				}

				return (RStandardCollectionItem)objMessageList.FindByID(this.Name);
			}
		}

		#endregion Properties

        #region Methods (5)

        // Public Methods (4) 
		/// <summary>сравнивает два обработчика на равенство</summary>
		/// <remarks></remarks>
		public override bool Equals(object p_objMessageHandler)
		{
			if (p_objMessageHandler == null) return false;
			RMessageHandler objOtherHandler = p_objMessageHandler as RMessageHandler;
			if (objOtherHandler == null) return false;
			// Two distinct handlers are equal only when they share a non-zero ID, so two unsaved
			// handlers with ID 0 differ unless they are the same reference.
			if (object.ReferenceEquals(this, objOtherHandler)) return true;

			bool bOwnDisableAutoLoad = DisableAutoLoad;
			bool bOtherDisableAutoLoad = objOtherHandler.DisableAutoLoad;
			// Auto-load is switched off on both objects so that reading ID does not trigger
			// loading. Each object's earlier setting is restored on both return paths.
			DisableAutoLoad = true;
			objOtherHandler.DisableAutoLoad = true;
			if (ID == objOtherHandler.ID && ID != 0)
			{
				DisableAutoLoad = bOwnDisableAutoLoad;
				objOtherHandler.DisableAutoLoad = bOtherDisableAutoLoad;
				return true;
			}
			DisableAutoLoad = bOwnDisableAutoLoad;
			objOtherHandler.DisableAutoLoad = bOtherDisableAutoLoad;
			return false;
		}

		/// <summary>инициализировать объект</summary>
		/// <remarks></remarks>
		private void Initialization()
		{
			// Runs from the constructor, before any load, and keeps a TypeID that is already
			// non-zero.
			if (TypeID == 0)
			{
				TypeID = 21;
			}
		}

		/// <summary>
		/// проверить данные
		/// </summary>
		/// <param name="propName"></param>
		/// <param name="propValue"></param>
		/// <returns></returns>
		protected override IErrorCollection VirtCheckValue(string propName, object propValue)
		{
			// Base errors are kept and handler rules are appended. propName is compared
			// case-insensitively, so "handler" matches "Handler".
			IErrorCollection objErrorCollection = base.VirtCheckValue(propName, propValue);
			if (String.Compare(propName, "IsHandlingThroughCLOB", true) == 0)
			{
				// The on-the-fly clash is checked first, so at most one of these two errors is
				// added for the CLOB property. For example, with CLOB on, on-the-fly off and
				// Handler "x", only the second error is added.
				if (IsHandlingThroughCLOB && IsHandlingOnTheFly)
				{
					objErrorCollection.Add(new RError("TEXT", "Обработка без преобразования в XMLTYPE не возможна 'На лету'"));
				}
				else if (IsHandlingThroughCLOB && !String.IsNullOrEmpty(Handler))
				{
					objErrorCollection.Add(new RError("TEXT", "Обработка без преобразования в XMLTYPE возможна только в случае обработчика-операции"));
				}
			}
			else if (String.Compare(propName, "IsHandlingOnTheFly", true) == 0)
			{
				if (IsHandlingOnTheFly && IsHandlingThroughCLOB)
				{
					objErrorCollection.Add(new RError("TEXT", "Обработка 'На лету' невозможна без преобразования в XMLTYPE"));
				}
			}
			else if (String.Compare(propName, "Handler", true) == 0)
			{
				// This mirrors the CLOB-side check, so the same clash is reported whichever of the
				// two properties was changed.
				if (!String.IsNullOrEmpty(Handler) && IsHandlingThroughCLOB)
				{
					objErrorCollection.Add(new RError("TEXT", "PL/SQL обработчик не может использоваться без преобразования в XMLTYPE"));
				}
			}
            return objErrorCollection;
		}

        /// <summary>
        /// сохранить
        /// </summary>
        /// <param name="p_objConnection"></param>
        protected override void VirtSave(IRSaveProvider p_objConnection)
        {
            // Collects warnings from the base save so they can be raised after the save has gone
            // through.
            RErrorCollection objErrorCollection = new RErrorCollection();

            // Only one technological-cancellation handler may be set: the PL/SQL procedure or the
            // operation, not both.
            if (!String.IsNullOrEmpty(TechnologicalCancelationHandler))
            {
                if (TechnologicalCancelationOperationHandler != null)
                {
                    throw new RGeneralException("Для сообщения '" + this.Name + " должен быть указан только один обработчик технологической отмены: операция или PL/SQL процедура");
                }
            }
            // Gateway can become null even with a stored ID, when the ID no longer matches a
            // gateway in the shared list.
            if (Gateway == null)
            {
                throw new RGeneralException("Для сообщения '" + this.Name + " не выбран шлюз");
            }

            if (IsHandlingOnTheFly)
            {
                if (OperationHandler != null)
                {
                    throw new RGeneralException("Для сообщения '" + this.Name + " установлен признак обработки \"на лету\". Такое сообщение должно обрабатываться только PL/SQL процедурой");
                }
            }
            if (IsHandlingByApplicationServer)
            {
                // AppServerProcedure never returns null, so Length is safe to read here.
                if (AppServerProcedure.Length == 0)
                {
                    throw new RGeneralException("Для сообщения '" + this.Name + " установлен признак обработки сервером приложений но не выбран сервер приложений");
                }
            }

            // All the rule checks above run even when nothing changed. The base write happens only
            // for new or changed records.
            if (New || Changed)
            {
                try
                {
                    base.VirtSave(p_objConnection);
                }
                catch (RGeneralException e)
                {
                    // An exception holding only warnings is kept and the save is treated as done.
                    // Any real error is rethrown at once.
                    if (e.ErrorCollection.ContainsOnlyWarnings)
                    {
                        objErrorCollection.AddRange(e.ErrorCollection);
                    }
                    else
                    {
                        throw e;
                    }
                }
            }

            // A save that succeeded with warnings still ends in an exception, which carries just
            // those warnings.
            if (objErrorCollection.Count > 0)
            {
                throw new RGeneralException(objErrorCollection);
            }

        }
		#endregion Methods

		#region Protocols (3) (assign type info id (8))

		#region ForHandlerSetting (8)

		private decimal? nPlHandlerExecuteFormatID;
		private QUARATOR.Collection.RStandardCollection objParsingAvailableVersions;
		private QUARATOR.Collection.RStandardCollection objGenerateAvailableVersions;

		/// <summary>
		/// описание формата обрабатываемого сообщения
		/// </summary>
		/// <returns></returns>
		[RSavedProperty("i27prct", "p_nPRCT")]
		private decimal? PlHandlerExecuteFormatID
		{
			get
			{
				CheckLoad();
				return nPlHandlerExecuteFormatID;
			}
			set
			{
				nPlHandlerExecuteFormatID = value;
				NotifyPropertyChanged("PlHandlerExecuteFormatID");
				NotifyPropertyChanged("PlHandlerExecuteFormat");
			}
		}
		/// <summary>Отображаемое значение</summary>
		/// <remarks></remarks>
		public RStandardCollectionItem PlHandlerExecuteFormat
		{
			get
			{
				// This is not cached: each read looks the format up again in the
				// PlHandlerExecuteFormats collection.
				if (PlHandlerExecuteFormatID != null)
				{
					// The format comes from the PlHandlerExecuteFormats collection, looked up by the stored
					// ID converted to an integer.
					return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.PlHandlerExecuteFormats)
						.FindByID(Convert.ToInt32(PlHandlerExecuteFormatID.Value));
				}

				return null;
			}
			set
			{
				// The item's ID is stored as a decimal. Only the field changes here, so the
				// PlHandlerExecuteFormatID setter's notifications are raised directly below.
				if (value != null)
					nPlHandlerExecuteFormatID = (decimal)value.ID;
				else
					nPlHandlerExecuteFormatID = null;
				NotifyPropertyChanged("PlHandlerExecuteFormat");
				NotifyPropertyChanged("PlHandlerExecuteFormatID");
			}
		}

		/// <summary>Оператор преварительного разбора сообщения</summary>
		/// <remarks></remarks>
        
        private decimal? nSqlForParseID;
		[RSavedProperty("i27sqlp", "p_nSQLP")]
		public decimal? SqlForParseID
		{
			get
			{
				CheckLoad();
				return nSqlForParseID;
			}
			set
			{
				nSqlForParseID = value;
				NotifyPropertyChanged("SqlForParseID");
			}
		}

		/// <summary>Оператор генерации сообщения</summary>
		/// <remarks></remarks>
		private decimal? nSqlForGenID;
		[RSavedProperty("i27sqlg", "p_nSQLG")]
		public decimal? SqlForGenID
		{
			get
			{
				CheckLoad();
				return nSqlForGenID;
			}
			set
			{
				nSqlForGenID = value;
				NotifyPropertyChanged("SqlForGenID");
			}
		}

		/// <summary>
		/// Доступные версии для разбора
		/// </summary>
		public QUARATOR.Collection.RStandardCollection ParsingAvailableVersions
		{
			get
			{
				IOrderedEnumerable<IStandardCollectionItem> objOrderedResult;
				// The list is built once and then cached for this handler.
				if (objParsingAvailableVersions == null)
				{
					var objSourceList = RExternalSystemCollectionPull.MessageHandlerQueryXmlList;
					// Because && binds tighter than ||, an entry passes if its ID is 0, or if it
					// has a non-empty StringID, matches Name on all but the last character and has
					// ShortName "3". For example, Name "ABC1" matches StringID "ABC2" because both
					// prefixes are "ABC". Name must be non-empty when a non-zero entry is tested,
					// since Substring(0, -1) throws. Results are ordered by Name + "_" + ID.
					objOrderedResult = objSourceList.Where(entry => (entry.ID == 0) 
						|| (entry.StringID.Length > 0) 
							&& (entry.StringID.Substring(0, entry.StringID.Length - 1) == Name.Substring(0, Name.Length - 1))
							&& (entry.ShortName == "3")
						).OrderBy(entry => entry.Name + "_" + entry.ID.ToString());

					objParsingAvailableVersions = new QUARATOR.Collection.RStandardCollection(objOrderedResult);
				}

				return objParsingAvailableVersions;
			}
		}
		/// <summary>
		/// Доступные версии для генерации сообщения
		/// </summary>
		public QUARATOR.Collection.RStandardCollection GenerateAvailableVersions
		{
			get
			{
				IOrderedEnumerable<IStandardCollectionItem> objOrderedResult;
				if (objGenerateAvailableVersions == null)
				{
					var objSourceList = RExternalSystemCollectionPull.MessageHandlerQueryXmlList;
					// Same filter and ordering as ParsingAvailableVersions, except that entries
					// must have ShortName "2". This list is cached separately.
					objOrderedResult = objSourceList.Where(entry => (entry.ID == 0)
						|| (entry.StringID.Length > 0)
							&& (entry.StringID.Substring(0, entry.StringID.Length - 1) == Name.Substring(0, Name.Length - 1))
							&& (entry.ShortName == "2")
						).OrderBy(entry => entry.Name + "_" + entry.ID.ToString());

					objGenerateAvailableVersions = new QUARATOR.Collection.RStandardCollection(objOrderedResult);
				}

				return objGenerateAvailableVersions;
			}
		}
		#endregion
		#endregion 

    } // class RMessageHandler
} //namespace QUARATOR.Business.ExternalSystem
