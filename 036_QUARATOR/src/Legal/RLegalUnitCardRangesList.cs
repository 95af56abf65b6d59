/*
 * Loads, during construction, the card ranges of one unit from Legal.GetLegalUnitCardRangesCRS,
 * passing the unit's ID as CMPC, and turns each row into a range object.
 */
using System;
using System.Data;
using QUARATOR.Business.Card;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Business.Legal;
using QUARATOR.Core;

namespace QUARATOR.Legal
{
	[RReadCollection("Legal.GetLegalUnitCardRangesCRS")]
	public class RLegalUnitCardRangesList : RBaseObjectCollection<RLegalUnitCardRange>
	{
		#region Properties

		public ILegalUnit UnitOwner { get; set; }

		[RServiceProperty("CMPC")]
		public decimal Cmpc { get { return UnitOwner.ID; } }

		#endregion

		#region Constructors

		public RLegalUnitCardRangesList(ILegalUnit cmpc)
		{
			UnitOwner = cmpc;
			Load();
		}

		#endregion

		/// <summary>
		/// Преобразование строки в диапазон карт
		/// </summary>
		/// <param name="reader">Строка сформированная сервисом</param>
		/// <returns>Диапазон карт</returns>
		protected override RLegalUnitCardRange CreateObject(IDataRecord reader)
		{
			// The range object is looked up by the ID in the row, while the bounds are taken from
			// the row itself. The bounds are set after construction, starting from null, so the
			// loaded range is not marked as changed.
			ICardManager manager =  REnvironment.Current.SystemPreferences.CardManager;
			decimal oid = Convert.ToDecimal(reader["B47IBRC"]);
			ICardRange owner = manager.AllCardRanges.getDataRange(oid);
			RLegalUnitCardRange part =
				new RLegalUnitCardRange(UnitOwner, owner)
				{
					MinRange = Convert.ToString(reader["B47DCRB"]),
					MaxRange = Convert.ToString(reader["B47UCRB"]),
					DisableAutoLoad = true
				};

			return part;
		}
	}
}
