using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Common;
using System.Linq.Expressions;

namespace QUARATOR.Business.Core
{
    /// <summary>
    /// Коллекция сообщений об ошибках. Для доступа к сообщению - используйте индексатор.
    /// </summary>
	[RReadCollection("ERROR.ErrorLevel_GetAllCRS", RReadMethod.Procedure)]								public class RFunctionalityErrorLevelCollection : RBaseObjectCollection<RFunctionalityErrorLevel>
	{
		public RFunctionalityErrorLevelCollection()
		{}
		
		public RFunctionalityErrorLevelCollection(IEnumerable<RFunctionalityErrorLevel> coll)
			: base(coll)
		{ }

		/// <summary>
		/// Поиск сообщения об ошибке
		/// </summary>
		/// <param name="functionalityType">Тип функциональности</param>
		/// <param name="code">Код сообщения</param>
		/// <returns>Найденный объект</returns>
		public RFunctionalityErrorLevel Find(RFunctionalityTypes functionalityType, string code)
		{
            // Returns the first match, or null when none exists; the code comparison is
            // case-sensitive.
            return this.Where(i => i.FunctionalityType == functionalityType && i.Code.Equals(code)).FirstOrDefault();
			
		}
	}

	/// <summary>
	/// Внутренний (пловающий пул) коллекций уведомлений о событиях.
	/// </summary>
	public class RFunctionalityErrorLevelCollectionPull
	{
		/// <summary>
		/// A static cache shared by every instance and thread, with no locking around Find and Add.
		/// </summary>
		private static RFunctionalityErrorLevelCollection colls = new RFunctionalityErrorLevelCollection();

		/// <summary>
		/// An instance method, yet it replaces the shared static cache for all callers.
		/// </summary>
		public void Reset()
		{
			colls = new RFunctionalityErrorLevelCollection();
		}

		/// <summary>
		/// Получить уровень ошибок
		/// </summary>
		/// <param name="functionalityType">Тип функциональности</param>
		/// <param name="code">Код ошибки</param>
		/// <returns></returns>
		public static RFunctionalityErrorLevel Get(RFunctionalityTypes functionalityType, string code)
		{
            // Looks in the cache first, so each type and code pair is read from the database once.
            RFunctionalityErrorLevel level = colls.Find(functionalityType, code);

            if(level == null)
            {
                try
                {
                    level = new RFunctionalityErrorLevel(functionalityType, code);
                    level.Load();
                    colls.Add(level);
                }
                catch(RDBNotFoundException )
                {
                    level = null;
                }
            }

            return level;
		}
	}
}
