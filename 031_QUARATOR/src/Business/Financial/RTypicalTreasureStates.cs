using System.Collections;
using System.Collections.Generic;
using System.Linq;

using QUARATOR.BusinessFactory;
using QUARATOR.Common;

namespace QUARATOR.Business.Financial
{
	/// <summary>коллекция состояний типизированных ценностей конкретной типизированной ценности</summary>
	[RReadCollection(@"TREASUREREG.TypicalTreasureStates_GetCRS", AutoAddErrorParam=false)]
	public class RTypicalTreasureStates : RBaseObjectCollection<RTypicalTreasureState>
	{
		private RTypicalTreasure objTypicalTreasure;

		/// <summary>Конструктор.</summary>
		public RTypicalTreasureStates(RTypicalTreasure p_objTypicalTreasure) : base() { TypicalTreasure = p_objTypicalTreasure; }

		/// <summary>Конструктор, заполняющий коллекцию объектами из заданной коллекции.</summary>
		/// <param name="coll">Коллекция состояний типизированных ценностей.</param>
		public RTypicalTreasureStates(IEnumerable<RTypicalTreasureState> coll) : base(coll) {}
		
		/// <summary>Типизированная ценность.</summary>
		public RTypicalTreasure TypicalTreasure
		{
			get { return objTypicalTreasure; }
			set { objTypicalTreasure = value; }
		}
		
		/// <summary>Идентификатор ТЗО ценности.</summary>
		[RServiceProperty("p_nTRID")]
		private decimal TypicalTreasureId
		{
			// Throws if the collection was built from an enumerable without a TypicalTreasure, so
			// loading such a collection from the database is not possible.
			get { return TypicalTreasure.ID; }
		}
		
		/// <summary>
		/// Ищет заданный объект в коллекции. Возвращает null, если объект не найден.
		/// </summary>
		/// <param name="p_nTypicalStateID">Идентификатор типизированного состояния, по которому производится поиск.</param>
		public RTypicalTreasureState Find(decimal p_nTypicalStateID)
		{
			RTypicalTreasureState objResult;
			try {
				// Compares by treasure ID and state ID rather than by reference; any exception,
				// including a null TypicalState, is turned into null.
				objResult = this.First(p => ((p.TypicalTreasure.ID == TypicalTreasure.ID) && (p.TypicalState.StateID == p_nTypicalStateID)));
			} catch {
				objResult = null;
			}
			return objResult;
		}
	}
}
