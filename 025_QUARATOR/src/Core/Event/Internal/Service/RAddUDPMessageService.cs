/*
 * Carries four input values for one service call: the event type, the object type, the object id
 * and the parent object id. Each property is a plain field with no checks, so an unset one goes
 * out at its default.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Core.Event;

namespace QUARATOR.Core.Event.Internal.Service
{
    /// <summary>
    /// Сервис записи в список отсылки уведомлений
    /// </summary>
	[RServiceName("EVENT.AddUDPMessage", AutoAddErrorParam=false)]
	internal class RAddUDPMessageService : RExecServiceAdapter
	{
        /// <summary>
        /// REventType is bound with the integer database type, so the call receives the enum's
        /// numeric value.
        /// </summary>
        private REventType m_EventType;

		private decimal m_nObjectTypeID;

        private decimal m_nObjectID;

        /// <summary>
        /// The field is non-nullable, so a missing parent can only be sent as a number, which is 0
        /// unless set.
        /// </summary>
        private decimal m_nParentObjectID;

		/// <summary>
		/// Тип события
		/// </summary>
		[RServiceProperty("p_nEventType", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Integer)]
		public REventType EventType
		{
            get { return m_EventType; }
            set { m_EventType = value; }
		}

		/// <summary>
		/// Код типа объекта
		/// </summary>
		[RServiceProperty("p_nObjectType", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
		public decimal ObjectTypeID
		{
            get { return m_nObjectTypeID; }
            set { m_nObjectTypeID = value; }
		}
		
		/// <summary>
		/// Код объекта
		/// </summary>
		[RServiceProperty("p_nObjectID", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
		public decimal ObjectID
		{
            get { return m_nObjectID; }
            set { m_nObjectID = value; }
		}
        
        /// <summary>
        /// Код родительского объекта
        /// </summary>
		[RServiceProperty("p_nParentObjectID", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
		public decimal ParentObjectID
		{
            get { return m_nParentObjectID; }
            set { m_nParentObjectID = value; }
        }
	}
}
