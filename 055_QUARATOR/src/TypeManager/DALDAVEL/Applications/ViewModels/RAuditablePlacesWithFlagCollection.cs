/*
 * Loads every object of one type together with its audit flag. It wraps the type's own object
 * query in an outer SQL query and reads the rows into RAuditablePlaceWithFlag items through the
 * base Load(reader). A collection built without a type ID has TypeID 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows;
using System.Windows.Markup;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Localization;
using QUARATOR.DataAccess;
using QUARATOR.Interfaces;
using QUARATOR.Money;
using QUARATOR.Utility;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels
{
    [RReadCollection("EMPTY", ThisOnly = true)]
	public class RAuditablePlacesWithFlagCollection : RBaseObjectCollection<RAuditablePlaceWithFlag>
    {

		public RAuditablePlacesWithFlagCollection() : base()
		{
			this.m_TypeID = 0;
		}

		public RAuditablePlacesWithFlagCollection(decimal typeID)
			: this()
		{
			this.m_TypeID = typeID;
		}

		private decimal m_TypeID;
		[RServicePropertyAttribute("p_TypeID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
		public virtual decimal TypeID
		{
			get { return m_TypeID; }
			set { m_TypeID = value; }
		}

		public override void Load()
		{
			RType type = new RType(this.m_TypeID, false);
			List<IAttribute> attributes = new List<IAttribute>();
			bool nameRoleFound = false;
			// Collects the identifier, type, name and state role attributes for the inner query.
			// Each of them needs at least one realization, and a name-role attribute is required;
			// otherwise RGeneralException is thrown before any SQL runs.
			foreach (IAttribute attribute in type.Attributes)
			{
				if (attribute.IsIdentifierRole || attribute.IsTypeRole || attribute.IsNameRole || attribute.IsStateRole)
				{
					if (attribute.Realizations == null || attribute.Realizations.Count == 0)
						throw new RGeneralException("Неправильная настройка метаданных: отсутствует реализация для атрибута " + attribute.Name);
					attributes.Add(attribute);
					if (attribute.IsNameRole)
						nameRoleFound = true;
				}
			}
			if (!nameRoleFound)
				throw new RGeneralException("Неправильная настройка метаданных: отсутствует атрибут с ролью наименования.");
			string sql = type.GetSQL_SelectObjectsQuery(attributes);
			// The outer query renames the columns to those RAuditablePlaceWithFlag maps and takes
			// the state name from p04 by state code and type. FLAG is 1 when a17 has a row for the
			// object and type with a17stat = 1. Type 616 also gets R04RNSM as SHORT_NAME, added by
			// rewriting the inner select; other types get a null short name. Rows come ordered by
			// object ID.
			if (this.m_TypeID == 616)
			{
				sql = "select a.SHORT_NAME as SHORT_NAME, a.TypeID as TYPE_ID, a.ObjectID as OBJECT_ID, " +
					" a.ObjectName as OBJECT_NAME, p04name as STATE, " +
					" case when exists(select * from a17 where a17obid = ObjectID and a17obtp = TypeID and a17stat = 1) then 1 else 0 end as FLAG from (" + sql.Replace("select ", "select R04RNSM as SHORT_NAME, ") + ") a, " +
					" p04 where p04scde = StateID and p04tpid = TypeID order by ObjectID asc";
			}
			else
			{
				sql = "select null as SHORT_NAME, a.TypeID as TYPE_ID, a.ObjectID as OBJECT_ID, " +
					" a.ObjectName as OBJECT_NAME, p04name as STATE, " +
					" case when exists(select * from a17 where a17obid = ObjectID and a17obtp = TypeID and a17stat = 1) then 1 else 0 end as FLAG from (" + sql + ") a, " +
					" p04 where p04scde = StateID and p04tpid = TypeID order by ObjectID asc";
			}
			// The provider and the reader are both disposed once the rows are read.
			using (IRSaveProvider saveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
			{
				RBaseCommand command = new RBaseCommand(sql);
				IDataReader reader = saveProvider.ExecuteReader(command.SQL, command.Parameters);
				using (reader)
				{
					this.Load(reader);
				}
			}
		}
    }
}
