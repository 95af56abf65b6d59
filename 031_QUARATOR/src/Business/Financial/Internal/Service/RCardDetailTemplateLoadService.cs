using System;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Core.Metadata.Reflection;

namespace QUARATOR.Business.Financial.Internal.Service
{
	/// <summary>
	/// Сервис загрузки шаблонов формирования реквизитов карточек выписки по карте
	/// </summary>
	[RReadCollection("FINANCIALSHEMA.GetCardDetailTemplates")]
	internal class RCardDetailTemplatesLoadService : RCollectionServiceAdapter
	{
		private decimal m_IDTP;

		public RCardDetailTemplatesLoadService(decimal nIDTP)
		{
			// Scheme identifier that selects which templates are read.
			m_IDTP = nIDTP;
		}

		[RServiceProperty("p_nIDTP")]
		public decimal IDTP
		{
			get
			{
				return m_IDTP;
			}
		}
	}
	/// <summary>
	/// Получение SQL аналитического признака
	/// </summary>
	[RServiceName("FF.GetSQL", AutoAddErrorParam = false)]
	internal class RGetAnalyticalSignSQL : RExecServiceAdapter
	{
		public RGetAnalyticalSignSQL()
		{

		}

		/// <summary>
		/// Системный идентификатор аналитического признака
		/// </summary>
		[RServiceProperty("PIDTP")]
		public Int64 IDTP
		{
			get;
			set;
		}

		/// <summary>
		/// Результат выполнения, SQL-выражение для получения значения признака
		/// </summary>
		[RServiceProperty("ret", Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Varchar2, Size = 32000)]
		public string SQL
		{
			get;
			set;
		}
	}
}
