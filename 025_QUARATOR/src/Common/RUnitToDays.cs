using System;

using QUARATOR.Collection;
using QUARATOR.Core;

namespace QUARATOR.Common
{
	/// <summary>
	/// Converts a period unit between its symbol (the string code of a period duration item) and
	/// its RPeriodCode (the numeric identifier of the same item).
	/// </summary>
	public static class RUnitToDays
	{
		/// <summary>
		/// Code of the period unit with the given symbol; None for an empty or unknown symbol.
		/// </summary>
		public static RPeriodCode Symbol2Number(this string symbol)
		{
			if (String.IsNullOrEmpty(symbol))
				return RPeriodCode.None;
			IStandardCollectionItem item = PeriodTypes.FindByID(symbol);
			return item == null ? RPeriodCode.None : (RPeriodCode)item.ID;
		}

		/// <summary>
		/// Symbol of the period unit with the given code; null for an unknown code.
		/// </summary>
		public static string Number2Symbol(this RPeriodCode code)
		{
			IStandardCollectionItem item = PeriodTypes.FindByID((int)code);
			return item == null ? null : item.StringID;
		}

		private static RStandardCollection PeriodTypes
		{
			get { return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.PeriodDuration, true); }
		}
	}
}
