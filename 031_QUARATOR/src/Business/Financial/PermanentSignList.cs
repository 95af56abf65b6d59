/*
 * Builds, once in the static constructor, a fixed list of variable descriptions that are always
 * available. Each entry has id 0, a short code, a Russian caption, a value domain from RDomainPull
 * and the group "Переменные окружения". Callers read the list through PermanentList. The setter is
 * private, but the List itself can still be changed by anyone holding it.
 */
namespace QUARATOR.Business.Financial
{
	using System.Collections.Generic;
	using QUARATOR.Business.TypeManager;
	using QUARATOR.TypeManager;
	using QUARATOR.TypeManager.Common;

	/// <summary>
	/// Пермменные которые все время сидят
	/// </summary>
	public static class PermanentSignList
	{
		/// <summary>
		/// Filled only by the static constructor; items keep the order in which they are added.
		/// </summary>
		public static List<IVariableDescription> PermanentList { get; private set;}

		static PermanentSignList()
		{
			PermanentList = new List<IVariableDescription>();
			// One local variable is reused for every entry. Each new object is added before the
			// variable is reassigned, so no entry is lost.
			RVariableDescription variable = new RVariableDescription(0, "OPNM", "Типовая операция", RDomainPull.StringDomain) { GroupName = "Переменные окружения" };
			PermanentList.Add(variable);

			// PHID, OPTP and PODR take domain 20 from RDomainPull.GetDomain, while OPID, IDTP and
			// OFID use the shared NumberDomain.
			variable = new RVariableDescription(0, "PHID", "Код текущего этапа", RDomainPull.GetDomain(20)) { GroupName = "Переменные окружения" };
			PermanentList.Add(variable);

			variable = new RVariableDescription(0, "OPID", "Код операции", RDomainPull.NumberDomain) { GroupName = "Переменные окружения" };
			PermanentList.Add(variable);

			variable = new RVariableDescription(0, "IDTP", "Тип операционного документа", RDomainPull.NumberDomain) { GroupName = "Переменные окружения" };
			PermanentList.Add(variable);

			variable = new RVariableDescription(0, "OPTP", "ID Типовой операции", RDomainPull.GetDomain(20)) { GroupName = "Переменные окружения" };
			PermanentList.Add(variable);

			variable = new RVariableDescription(0, "OFID", "Рабочее место начала операции", RDomainPull.NumberDomain) { GroupName = "Переменные окружения" };
			PermanentList.Add(variable);

			// OWID takes domain 6, EMID domain 7 and RESCURR domain 4; these are the only entries
			// using those numbered domains.
			variable = new RVariableDescription(0, "OWID", "Подразделение начала операции", RDomainPull.GetDomain(6)) { GroupName = "Переменные окружения" };
			PermanentList.Add(variable);

			variable = new RVariableDescription(0, "EMID", "Операционист, запустивший операцию", RDomainPull.GetDomain(7)) { GroupName = "Переменные окружения" };
			PermanentList.Add(variable);

			variable = new RVariableDescription(0, "PODR", "Признак  цикла рассмотрения необычной операции", RDomainPull.GetDomain(20)) { GroupName = "Переменные окружения" };
			PermanentList.Add(variable);

			variable = new RVariableDescription(0, "RESCURR", "Код валюты резидента", RDomainPull.GetDomain(4)) { GroupName = "Переменные окружения" };
			PermanentList.Add(variable);

			// ODDT and every entry after it hold dates and use DateDomain.
			variable = new RVariableDescription(0, "ODDT", "Дата опердня начала операции", RDomainPull.DateDomain) { GroupName = "Переменные окружения" };
			PermanentList.Add(variable);

			variable = new RVariableDescription(0, "OWIDODDT", "Дата опердня поразделения исполнения этапа", RDomainPull.DateDomain) { GroupName = "Переменные окружения" };
			PermanentList.Add(variable);

			variable = new RVariableDescription(0, "OFIDODDT", "Дата опердня рабочего места исполнения этапа", RDomainPull.DateDomain) { GroupName = "Переменные окружения" };
			PermanentList.Add(variable);

			variable = new RVariableDescription(0, "OFIDODDT", "Дата опердня рабочего места исполнения этапа", RDomainPull.DateDomain) { GroupName = "Переменные окружения" };
			PermanentList.Add(variable);


			// OPDT, a calendar date and not an operational-day date, is added last and closes the
			// list.
			variable = new RVariableDescription(0, "OPDT", "Календарная дата начала операции", RDomainPull.DateDomain) { GroupName = "Переменные окружения" };
			PermanentList.Add(variable);
		}
	}
}
