using System.Data;
using System.Xml;
using QUARATOR.Business.Core;
using QUARATOR.Common;

namespace QUARATOR.Business.ExternalSystem.Internal.Service
{
	#region Class RSerializeSubscribeObjectListToXMLService
	/// <summary>
	/// Сервис сериализации подписки на объект в XML формат для коллекции
	/// </summary>
	[RServiceName("EXTERNAL_SYSTEM.Subscribe_SerializeListToXML", AutoAddErrorParam = true)]
	internal class RSerializeSubscribeObjectListToXMLService : RExecServiceAdapter
	{
		private IObject owner;
		private string subscribeListString;
		private XmlDocument subscribeListXml;

		/// <summary>
		/// Конструктор класса
		/// </summary>
		/// <param name="p_objOwner">Объект для получения подписки на него</param>
		public RSerializeSubscribeObjectListToXMLService(IObject p_objOwner)
		{
			// The owner is fixed at construction; a null owner sends null ID and type parameters
			// to the procedure.
			Owner = p_objOwner;
		}

		/// <summary>
		/// Объект для получения подписки на него
		/// </summary>
		[RNonServiceProperty]
		public IObject Owner
		{
			get { return this.owner; }
			private set { this.owner = value; }
		}

		/// <summary>
		/// Идентификатор владельца
		/// </summary>
		[RServiceProperty("p_nMBID")]
		public decimal? OwnerID { get { return this.Owner != null ? this.Owner.ID : (decimal?) null; } }

		/// <summary>
		/// Тип владельца
		/// </summary>
		[RServiceProperty("p_nMBST")]
		public decimal? OwnerTypeID { get { return this.Owner != null ? (decimal?)this.Owner.TypeID : (decimal?) null; } }

		/// <summary>
		/// Таблица подписки объекта(XML)
		/// </summary>
		[RServiceProperty("p_sSubscribeList", Direction = ParameterDirection.Output, OutDbType = DbParameterType.OBJECT)]
		public string ObjectSubscribeListString
		{
			get { return this.subscribeListString; }
			// Filled from the procedure's output parameter after execution.
			private set { this.subscribeListString = value; }
		}

		/// <summary>
		/// XML-представление подписки
		/// </summary>
		[RNonServiceProperty]
		public XmlDocument SubscribeListXML
		{
			get
			{
				// Parsed only once and only for a non-empty string; before execution or on an
				// empty result this returns null. Malformed XML makes LoadXml throw.
				if (this.subscribeListXml == null
					&& !string.IsNullOrEmpty(this.ObjectSubscribeListString))
				{
					// Created after the null check so a failed parse leaves no half-loaded
					// document cached.
					this.subscribeListXml = new XmlDocument();
					this.subscribeListXml.LoadXml(this.ObjectSubscribeListString);
				}
				return this.subscribeListXml;
			}
		}
	}
	#endregion

	#region Class RRestoreSubscribeObjectListXMLService
	/// <summary>
	/// Сервис десериализации данных подписки
	/// </summary>
	[RServiceName("EXTERNAL_SYSTEM.Subscribe_RestoreFromXML", AutoAddErrorParam = true)]
	internal class RRestoreSubscribeObjectListXMLService : RExecServiceAdapter
	{
		private string subscribeObjectListXML;
		private decimal? mbID;
		private decimal? mbSt;
		private decimal? opID;
		private decimal? seID;
		private decimal? phID;
		private decimal? emID;
		private string protocol;

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="p_sSubscribeObjectListXML">XML, содержащий список рассылок</param>
		/// <param name="p_nMBID">Идентификатор объекта рассылок(прикладной объект)</param>
		/// <param name="p_nMBST">Тип объекта рассылки(прикладной объект)</param>
		/// <param name="p_nOPID">Идентификатор операции</param>
		/// <param name="p_nSEID">Идентификатор сессии</param>
		/// <param name="p_nPHID">Идентификатор телефона</param>
		/// <param name="p_nEMID">Идентификатор email</param>
		public RRestoreSubscribeObjectListXMLService(
			string p_sSubscribeObjectListXML,
			decimal p_nMBID, decimal p_nMBST,
			decimal? p_nOPID, decimal? p_nSEID,
			decimal? p_nPHID, decimal? p_nEMID)
		{
			// Object and type IDs are required by the constructor, while operation, session, phone
			// and email IDs may be null and are passed through as such.
			SubscribeObjectListString = p_sSubscribeObjectListXML;
			MBID = p_nMBID;
			MBST = p_nMBST;
			OPID = p_nOPID;
			SEID = p_nSEID;
			PHID = p_nPHID;
			EMID = p_nEMID;
		}

		/// <summary>
		/// XML, содержащий список рассылок
		/// </summary>
		[RServiceProperty("p_sSubscribeList", Direction = ParameterDirection.Input, OutDbType = DbParameterType.OBJECT)]
		public string SubscribeObjectListString 
		{
			get { return this.subscribeObjectListXML; }
			private set { this.subscribeObjectListXML = value; }
		}

		/// <summary>
		/// Идентификатор объекта рассылок(прикладной объект)
		/// </summary>
		[RServiceProperty("p_nMBID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.NUMBER)]
		public decimal? MBID 
		{
			get { return this.mbID; }
			private set { this.mbID = value; }
		}

		/// <summary>
		/// Тип объекта рассылки(прикладной объект)
		/// </summary>
		[RServiceProperty("p_nMBST", Direction = ParameterDirection.Input, OutDbType = DbParameterType.NUMBER)]
		public decimal? MBST 
		{
			get { return this.mbSt; }
			private set { this.mbSt = value; }
		}

		/// <summary>
		/// Идентификатор операции
		/// </summary>
		[RServiceProperty("p_nOPID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.NUMBER)]
		public decimal? OPID 
		{
			get { return this.opID; }
			private set { this.opID = value; }
		}

		/// <summary>
		/// Идентификатор сессии
		/// </summary>
		[RServiceProperty("p_nSEID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.NUMBER)]
		public decimal? SEID 
		{
			get { return this.seID; }
			private set { this.seID = value; }
		}

		/// <summary>
		/// Идентификатор телефона
		/// </summary>
		[RServiceProperty("p_nPHID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.NUMBER)]
		public decimal? PHID 
		{
			get { return this.phID; }
			private set { this.phID = value; }
		}

		/// <summary>
		/// Идентификатор email
		/// </summary>
		[RServiceProperty("p_nEMID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.NUMBER)]
		public decimal? EMID 
		{
			get { return this.emID; }
			private set { this.emID = value; }
		}

		/// <summary>
		/// Протокол рассылки
		/// </summary>
		[RServiceProperty("p_sProtocol", Direction = ParameterDirection.Output, OutDbType = DbParameterType.OBJECT)]
		public string Protocol 
		{
			get { return this.protocol; }
			// Set from the procedure's output parameter after the restore runs.
			private set { this.protocol = value; }
		}
	}
	#endregion
}
