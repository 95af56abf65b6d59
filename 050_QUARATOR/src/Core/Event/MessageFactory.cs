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
	[OracleCustomTypeMapping( "MESSAGE_REC" )]
	internal class MessageFactory : IOracleCustomTypeFactory
	{
		/// <summary>
		/// Возвращает новый экземпляр класса.
		/// </summary>
		/// <returns></returns>
		public IOracleCustomType CreateObject()
		{
			// ODP.NET calls this to build a Message whenever a MESSAGE_REC is read, as in the
			// payload dequeued by QueueActivity.
			return new Message();
		}
	} 
}
