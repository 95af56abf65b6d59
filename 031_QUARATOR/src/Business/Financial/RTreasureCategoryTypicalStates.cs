using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using QUARATOR.Common;

namespace QUARATOR.Business.Financial
{
	/// <summary>типизированные состояния ценности, соответствующей классу ценности</summary>
	[RReadCollection("TREASUREREG.TreasureCategoryTypStates_Get", AutoAddErrorParam=false)]
	public class RTreasureCategoryTypicalStates : RBaseObjectCollection<RTreasureCategoryTypicalState>
	{
		/// <summary>Конструктор.</summary>
		public RTreasureCategoryTypicalStates() : base() {}
		
		/// <summary>Конструктор, заполняющий коллекцию объектами из заданной коллекции.</summary>
		/// <param name="coll">Коллекция типизированных состояний ценности.</param>
		public RTreasureCategoryTypicalStates(IEnumerable<RTreasureCategoryTypicalState> coll) : base(coll) {}

		/// <summary>Извлекает из полного списка состояний ценности, набор состояний, соответствующий заданному классу ценности.</summary>
		/// <param name="p_nTreasureCategory">Класс ценности.</param>
		/// <returns>Результирующий набор состояний ценности.</returns>
		public RTreasureCategoryTypicalStates GetStatesForCategoty(QUARATOR.Collection.RStandardCollectionItem p_nTreasureCategory)
		{
			// Filters by the category reference, so only states whose TreasureCategory is that
			// same item match; an unknown category yields an empty collection, not null.
			IEnumerable<RTreasureCategoryTypicalState> objIntermediateResult = this.Where(entry => entry.TreasureCategory == p_nTreasureCategory);
			return new RTreasureCategoryTypicalStates(objIntermediateResult);
		}

		/// <summary>Ищет заданный объект в коллекции. Возвращает null, если объект не найден.</summary>
		/// <param name="p_nTreasureCategory">Класс ценности, по которому производится поиск.</param>
		/// <param name="p_nTypicalStateID">Идентификатор типизированного состояния.</param>
		public RTreasureCategoryTypicalState Find(QUARATOR.Collection.RStandardCollectionItem p_nTreasureCategory, decimal p_nTypicalStateID)
		{
			RTreasureCategoryTypicalState objResult;
			try {
				// First throws when nothing matches, and the catch turns that into null; it also
				// swallows any other exception raised by the predicate, so a failing comparison
				// reads as "not found".
				objResult = this.First(p => ((p.TreasureCategory == p_nTreasureCategory) && (p.StateID == p_nTypicalStateID)));
			} catch {
				objResult = null;
			}
			return objResult;
		}	}
}
