using System.Collections;
using System.Collections.Generic;

using QUARATOR.Common;

namespace QUARATOR.Business.Financial
{
	/// <summary>список купюр или монетных номиналов конкретной типизированной ценности</summary>
	[RReadCollection("TREASUREREG.TypicalTreasureNominals_GetCRS", AutoAddErrorParam=false)]
	public class RTypicalTreasureNominals : RBaseObjectCollection<RTypicalTreasureNominal>
	{
		private RTypicalTreasure objTypicalTreasure;

		/// <summary>Конструктор.</summary>
		public RTypicalTreasureNominals(RTypicalTreasure p_objTypicalTreasure) : base() { TypicalTreasure = p_objTypicalTreasure; }

		/// <summary>Конструктор, заполняющий коллекцию объектами из заданной коллекции.</summary>
		/// <param name="coll">Коллекция купюр или монетных номиналов.</param>
		public RTypicalTreasureNominals(IEnumerable<RTypicalTreasureNominal> coll) : base(coll) {}
		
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
	}
}
