/*
 * Wraps two RRAM_HANDLER database services, HandlingMessageStart and UniMessHandler, as service
 * adapters that RExternalSystemRequest creates in StartHandling and Process. Each adapter holds
 * the request, passes its ID as p_nSTRF, and exposes p_sError and p_sErrorParams as output
 * properties. After Execute, the request checks these outputs and throws RGeneralException when
 * Error is not empty.
 */
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Business.ExternalSystem.Service
{
	/// <summary>
	/// Стартуем обработку запроса
	/// </summary>
	[RServiceNameAttribute("RRAM_HANDLER.HandlingMessageStart", AutoAddErrorParam = false)]
	internal class RHandlingMessageStart : RExecServiceAdapter
	{
		#region Поля
		/// <summary>
		/// Запрос
		/// </summary>
		private RExternalSystemRequest objRequest;
		private string sError;
		private string sErrorParams;
		#endregion

		#region Конструкторы
		/// <summary>
		/// Конструктор
		/// </summary>
		public RHandlingMessageStart(RExternalSystemRequest p_objRequest)
		{
			// The request is kept by reference, so RequestID reads the request's ID at the moment
			// RequestID itself is read.
			objRequest = p_objRequest;
		}
		#endregion

		#region Параметры сервиса
		/// <summary>
		/// Ссылка, на запуск обработчика
		/// </summary>
		[RNonServicePropertyAttribute]
		public RExternalSystemRequest Request
		{
			get { return objRequest; }
		}

		/// <summary>
		/// CID запроса
		/// </summary>
		[RServicePropertyAttribute("p_nSTRF")]
		public decimal? RequestID
		{
			// A null request passes a null p_nSTRF rather than failing.
			get { return (Request != null) ? Request.ID : (decimal?)null; }
		}
		/// <summary>
		/// Output only and set privately; the value comes back from the service call, and callers
		/// treat null or empty text as success.
		/// </summary>
		[RServicePropertyAttribute("p_sError", Direction = ParameterDirection.Output, OutDbType = DbParameterType.NChar, Size= 4000)]
		public string Error
		{
			get { return sError; }
			private set { sError = value; }
		}
		[RServicePropertyAttribute("p_sErrorParams", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.NChar, Size = 32000)]
		public string ErrorParams
		{
			get { return sErrorParams; }
			private set { sErrorParams = value; }
		}
		#endregion
	}
	/// <summary>
	/// Обработка запроса, в зависимости от типа - реакция на импорт СЦАР и проведение операций на основании запроса
	/// </summary>
	[RServiceNameAttribute("RRAM_HANDLER.UniMessHandler", AutoAddErrorParam = false)]
	internal class RRequestProcess : RExecServiceAdapter
	{
		#region Поля
		/// <summary>
		/// Запрос
		/// </summary>
		private RExternalSystemRequest objRequest;
		private string sError;
		private string sErrorParams;
		#endregion

		#region Конструкторы
		/// <summary>
		/// Конструктор
		/// </summary>
		public RRequestProcess(RExternalSystemRequest p_objRequest)
		{
			// Same shape as RHandlingMessageStart and differs only in the service name; Process
			// treats any error it returns as fatal.
			objRequest = p_objRequest;
		}
		#endregion

		#region Параметры сервиса
		/// <summary>
		/// Ссылка, на запуск обработчика
		/// </summary>
		[RNonServicePropertyAttribute]
		public RExternalSystemRequest Request
		{
			get { return objRequest; }
		}

		/// <summary>
		/// CID запроса
		/// </summary>
		[RServicePropertyAttribute("p_nSTRF")]
		public decimal? RequestID
		{
			get { return (Request != null) ? Request.ID : (decimal?)null; }
		}
		/// <summary>
		/// Filled by the call just as in RHandlingMessageStart, and an empty value is the only
		/// outcome that Process does not throw on.
		/// </summary>
		[RServicePropertyAttribute("p_sError", Direction = ParameterDirection.Output, OutDbType = DbParameterType.NChar, Size = 4000)]
		public string Error
		{
			get { return sError; }
			private set { sError = value; }
		}
		[RServicePropertyAttribute("p_sErrorParams", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.NChar, Size = 32000)]
		public string ErrorParams
		{
			get { return sErrorParams; }
			private set { sErrorParams = value; }
		}
		#endregion
	}
}
