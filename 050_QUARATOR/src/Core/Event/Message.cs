using System;
using Oracle.DataAccess.Client;
using Oracle.DataAccess.Types;

namespace QUARATOR.Core.Event
{
/// <summary>
/// Класс реализующий тип SQL записи MESSAGE_REC
/// </summary>
/// CREATE OR REPLACE TYPE UBPADMIN.MESSAGE_REC IS OBJECT ( 
///  EVENTTYPE            INTEGER,
///  OBJECTID             NUMBER(10),
///  OBJECTTYPEID         INTEGER,
///  PARENTOBJECTID       NUMBER(10),
///  SOURCEWORKSTATIONID  INTEGER,
///  ADDINFO              VARCHAR2(32000),
///  CONSTRUCTOR FUNCTION MESSAGE_REC return SELF as RESULT
///)
///  # REF - referenced in a procedure 
///  CREATE or REPLACE EDITIONABLE TYPE BODY   UBPADMIN.MESSAGE_REC
///  AS
///     CONSTRUCTOR FUNCTION MESSAGE_REC return SELF as RESULT is
///     begin
///        return;
///     end ;
///   end;
	internal class Message : INullable, IOracleCustomType
	{
		/// <summary>
		/// False unless the object comes from Message.Null; ODP.NET checks IsNull to tell a
		/// database NULL from a real record.
		/// </summary>
		private bool m_bIsNull = false;
		private long m_ObjectID;
		private long m_ObjectTypeID;
		private long m_ParentObjectID;
		private string m_AddInfo;

		public virtual bool IsNull
		{
			get { return m_bIsNull; }
		}

		public static Message Null
		{
			get
			{
				Message obj = new Message();
				obj.m_bIsNull = true;
				return obj;
			}
		}

		#region Значения полей объекта
		/// <summary>
		/// тип события
		/// </summary>
		[OracleObjectMapping( "EVENTTYPE" )]
		public int EventType { get; set; }
		/// <summary>
		/// id объекта к которому относится событие
		/// </summary>
		[OracleObjectMapping( "OBJECTID" )]
		public long ObjectID
		{
			get { return m_ObjectID; }
			set { m_ObjectID = value; }

		}
		/// <summary>
		/// id типа объекта к которому относится событие
		/// </summary>
		[OracleObjectMapping( "OBJECTTYPEID" )]
		public long ObjectTypeID
		{
			get { return m_ObjectTypeID; }
			set { m_ObjectTypeID = value; }
		}
		/// <summary>
		/// id родителя объекта
		/// </summary>
		[OracleObjectMapping( "PARENTOBJECTID" )]
		public long ParentObjectID
		{
			get { return m_ParentObjectID; }
			set { m_ParentObjectID = value; }
		}
		/// <summary>
		/// id рабочего места с которого оно возникло
		/// </summary>
		[OracleObjectMapping( "SOURCEWORKSTATIONID" )]
		public long SourceWorkstationID { get; set; }
		/// <summary>
		/// дополнительная (старая) информация о событии
		/// </summary>
		[OracleObjectMapping( "ADDINFO" )]
		public string AddInfo
		{
			get { return m_AddInfo; }
			set { m_AddInfo = value; }
		}
		#endregion

		#region IOracleCustomType Members
		public virtual void FromCustomObject( OracleConnection con, IntPtr pUdt )
		{
			// SOURCEWORKSTATIONID is not written, so outgoing records leave it unset.
			OracleUdt.SetValue( con, pUdt, "EVENTTYPE", this.EventType );
			OracleUdt.SetValue( con, pUdt, "OBJECTID", this.ObjectID );
			OracleUdt.SetValue( con, pUdt, "OBJECTTYPEID", this.ObjectTypeID );
			OracleUdt.SetValue( con, pUdt, "PARENTOBJECTID", this.ParentObjectID );
			// An empty AddInfo is not written, so the attribute stays NULL.
			if ( !String.IsNullOrEmpty( this.AddInfo ) )
				OracleUdt.SetValue( con, pUdt, "ADDINFO", this.AddInfo );
		}

		public virtual void ToCustomObject( OracleConnection con, IntPtr pUdt )
		{
			// All numeric fields go through Convert.
			this.EventType = Convert.ToInt32( OracleUdt.GetValue( con, pUdt, "EVENTTYPE" ) );
			this.ObjectID = Convert.ToInt64( OracleUdt.GetValue( con, pUdt, "OBJECTID" ) );
			this.ObjectTypeID = Convert.ToInt64( OracleUdt.GetValue( con, pUdt, "OBJECTTYPEID" ) );
			this.ParentObjectID = Convert.ToInt64( OracleUdt.GetValue( con, pUdt, "PARENTOBJECTID" ) );
			this.SourceWorkstationID = Convert.ToInt64( OracleUdt.GetValue( con, pUdt, "SOURCEWORKSTATIONID" ) );
			// Convert.ToString turns DBNull into an empty string, which QueueActivity treats as no
			// AddInfo.
			this.AddInfo = Convert.ToString( OracleUdt.GetValue( con, pUdt, "ADDINFO" ) );
		}
		#endregion
	} 
}
