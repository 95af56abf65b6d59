using System;
using QUARATOR.Common;

namespace QUARATOR.Application
{
	/// <summary>
	/// Заполняет окружение данными сессии, полученными при подключении к базе
	/// </summary>
	public interface IEnvironmentInitiaizer
	{
		void Initialize(IRSaveProvider provider, string server, long operatorID, long workstationID, long departmentID,
			long branchID, long bankID, long settlementBankID, long depositoryID, long operCalendarID, long workCalendarID,
			long menuID, long reportMenuID, DateTime operDate, string login, bool isDeveloperDB, long externalSystemID,
			string schemaName, string dbName);
	}
}
