/*
 * Parameter set for one service call. The caller fills ObjectID and EventType, while the addressee
 * parameters are fixed. All four are input parameters declared with the character database type.
 */
using QUARATOR.Common;

namespace QUARATOR.Core.Event.Internal.Service
{
    /// <summary>
    /// Сервис для работы с пользовательскими событиями R-Server
    /// </summary>
	[RServiceName("RSERV.clnSendEvnt", AutoAddErrorParam=false)]
	class RAddRServEventService : RExecServiceAdapter
	{
        /// <summary>
        /// If left unset, EventType goes out as 0 and ObjectID as null.
        /// </summary>
        private int m_EventType;

        private decimal? m_nObjectID;


		
		/// <summary>
		/// Пользователи
		/// </summary>
		[RServiceProperty("userTo", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Character)]
		public string UserTo
		{
			// Read-only with a constant, so every call is addressed to userTo "ALL" with compTo
			// null, and callers cannot change the addressee.
			get { return "ALL"; }
		}

        /// <summary>
		/// Компьютеры
		/// </summary>
		[RServiceProperty("compTo", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Character)]
		public string CompTo
		{
			get { return null; }
		}

        /// <summary>
		/// Код объекта
		/// </summary>
		[RServiceProperty("evtLpar", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Character)]
		public decimal? ObjectID
		{
            get { return m_nObjectID; }
            set { m_nObjectID = value; }
		}
		
		/// <summary>
		/// Тип объекта
		/// </summary>
		[RServiceProperty("evtType", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Character)]
		public int EventType
		{
            get { return m_EventType; }
            set { m_EventType = value; }
		}
        		
	}
}
