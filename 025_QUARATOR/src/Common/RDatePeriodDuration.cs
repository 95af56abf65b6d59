/*
 * Holds a period duration as a period-type item from a lookup collection, plus a nullable period
 * count and nullable extra days, and raises change notifications for each. PeriodType,
 * PeriodTypeCode and PeriodTypeStringID are three views of one stored item. Setting the code or
 * string ID looks the item up in the lazily loaded collection and then goes through the PeriodType
 * setter, which notifies all three. Static helpers pick Russian word forms for a unit, by count or
 * in the prepositional case. The finish date is computed by a database function from the start
 * date, count, unit string ID, extra days and two flags.
 */
using System;
using System.Linq.Expressions;

using QUARATOR.Collection;
using QUARATOR.Core;

namespace QUARATOR.Common
{
	/// <summary>
	/// Периоды.
	/// </summary>
	public class RDatePeriodDuration : ObservableObject, IDatePeriodDuration
	{
		/// <summary>
		/// Backing item; the getter fills it lazily with the RPeriodCode.None entry when it is
		/// null, including after null is assigned.
		/// </summary>
		private IStandardCollectionItem periodType;
		private decimal? additionDays;
		private decimal? numberOfPeriods;
		/// <summary>
		/// Cached lookup collection, loaded on first access through AllPeriodTypes.
		/// </summary>
		private RStandardCollection allPeriodTypes;

		/// <summary>
		/// Период.
		/// </summary>
		public RDatePeriodDuration()
		{
			// The default is the None entry, with no count and no extra days.
			PeriodType = AllPeriodTypes.FindByID((int)(RPeriodCode.None));
			NumberOfPeriods = null;
			AdditionDays = null;
		}

		/// <summary>
		/// Период.
		/// </summary>
		/// <param name="periodType">Тип периода.</param>
		/// <param name="numberOfPeriod">Количество периодов.</param>
		/// <param name="additionDays">Дополнительные дни.</param>
		public RDatePeriodDuration(IStandardCollectionItem periodType, decimal? numberOfPeriod, decimal? additionDays)
		{
			PeriodType = periodType;
			NumberOfPeriods = numberOfPeriod;
			AdditionDays = additionDays;
		}

		/// <summary>
		/// Период.
		/// </summary>
		/// <param name="periodType">Тип периода.</param>
		/// <param name="numberOfPeriod">Количество периодов.</param>
		/// <param name="additionDays">Дополнительные дни.</param>
		public RDatePeriodDuration(RPeriodCode periodType, decimal? numberOfPeriod, decimal? additionDays)
		{
			// Goes through the code setter, which finds the matching collection item and falls
			// back to the None entry when no item has that symbol.
			PeriodTypeCode = periodType;
			NumberOfPeriods = numberOfPeriod;
			AdditionDays = additionDays;
		}

		/// <summary>
		/// Тип периода(индекс из справочника).
		/// </summary>
		public IStandardCollectionItem PeriodType
		{
			get
			{
				if (periodType == null)
				{
					periodType = AllPeriodTypes.FindByID((int)RPeriodCode.None);
				}
				return periodType;
			}
			set
			{
				periodType = value;
				// Code and string ID are derived from this field, so bindings to them are notified
				// here as well.
				this.RaisePropertyChanged(() => PeriodType);
				this.RaisePropertyChanged(() => PeriodTypeCode);
				this.RaisePropertyChanged(() => PeriodTypeStringID);
			}
		}

		/// <summary>
		/// Тип периода.
		/// </summary>
		public RPeriodCode PeriodTypeCode
		{
			// Recomputed from the item's StringID on every read; no code is stored separately.
			get { return RUnitToDays.Symbol2Number(PeriodType.StringID); }
			set
			{
				RPeriodCode curCode = value;
				IStandardCollectionItem setPeriodType = null;
				// None is looked up by its integer value, while every other code is looked up by
				// its symbol.
				if (curCode == RPeriodCode.None)
				{
					setPeriodType = AllPeriodTypes.FindByID((int)RPeriodCode.None);
				}
				else
				{
					setPeriodType = AllPeriodTypes.FindByID(RUnitToDays.Number2Symbol(curCode));
					// An unknown symbol falls back to the None entry instead of leaving the item
					// null.
					if (setPeriodType == null)
					{
						setPeriodType = AllPeriodTypes.FindByID((int)RPeriodCode.None);
					}
				}
				PeriodType = setPeriodType;
			}
		}

		/// <summary>
		/// Дополнительные дни.
		/// </summary>
		public decimal? AdditionDays
		{
			get
			{
				return additionDays;
			}
			set
			{
				additionDays = value;
				this.RaisePropertyChanged(() => AdditionDays);
			}
		}

		/// <summary>
		/// Количество периодов.
		/// </summary>
		public decimal? NumberOfPeriods
		{
			get
			{
				return numberOfPeriods;
			}
			set
			{
				numberOfPeriods = value;
				this.RaisePropertyChanged(() => NumberOfPeriods);
			}
		}

		/// <summary>
		/// Тип периода(идентификатор).
		/// </summary>
		public string PeriodTypeStringID
		{
			get
			{
				return RUnitToDays.Number2Symbol(PeriodTypeCode);
			}
			set
			{
				// Converts the symbol to a code, so the stored item is resolved the same way as in
				// the code setter, including the fallback to None.
				PeriodTypeCode = RUnitToDays.Symbol2Number(value);
			}
		}

		/// <summary>
		/// Преобразовать количество и тип единицы периода в строку.
		/// </summary>
		/// <param name="PeriodTypeCode">Тип единицы периода.</param>
		/// <param name="NumberOfPeriods">Количество единиц периода.</param>
		/// <returns></returns>
		public static string PeriodTypeToString(RPeriodCode PeriodTypeCode, decimal? NumberOfPeriods)
		{
			string retVal = string.Empty;
			// Picks the Russian plural form from the last two digits. For example, 21 gives last
			// digit 1 and "день"; 23 gives 3 and "дня"; 112 gives 12, which falls in the teens,
			// and "дней". A null count stays null and takes the first branch.
			decimal? lastTwoNumber = NumberOfPeriods % 100;
			decimal? lastNumber = lastTwoNumber % 10;

			// Numbers 11–19 take the "many" form even though their last digit is 1–4. A code not
			// listed here, such as None, leaves the result empty.
			if (lastNumber == null || lastNumber == 0 || lastNumber >= 5 || lastTwoNumber >= 11 && lastTwoNumber <= 19)
			{
				if (PeriodTypeCode == RPeriodCode.Day)
				{
					retVal = "дней";
				}
				else if (PeriodTypeCode == RPeriodCode.Week)
				{
					retVal = "недель";
				}
				else if (PeriodTypeCode == RPeriodCode.Decade)
				{
					retVal = "декад";
				}
				else if (PeriodTypeCode == RPeriodCode.Halfmonth)
				{
					retVal = "полмесяцев";
				}
				else if (PeriodTypeCode == RPeriodCode.Month)
				{
					retVal = "месяцев";
				}
				else if (PeriodTypeCode == RPeriodCode.Quarter)
				{
					retVal = "кварталов";
				}
				else if (PeriodTypeCode == RPeriodCode.Year)
				{
					retVal = "лет";
				}
			}
			else if (lastNumber == 1)
			{
				if (PeriodTypeCode == RPeriodCode.Day)
				{
					retVal = "день";
				}
				else if (PeriodTypeCode == RPeriodCode.Week)
				{
					retVal = "неделя";
				}
				else if (PeriodTypeCode == RPeriodCode.Decade)
				{
					retVal = "декада";
				}
				else if (PeriodTypeCode == RPeriodCode.Halfmonth)
				{
					retVal = "полмесяц";
				}
				else if (PeriodTypeCode == RPeriodCode.Month)
				{
					retVal = "месяц";
				}
				else if (PeriodTypeCode == RPeriodCode.Quarter)
				{
					retVal = "квартал";
				}
				else if (PeriodTypeCode == RPeriodCode.Year)
				{
					retVal = "год";
				}
			}
			else
			{
				if (PeriodTypeCode == RPeriodCode.Day)
				{
					retVal = "дня";
				}
				else if (PeriodTypeCode == RPeriodCode.Week)
				{
					retVal = "недели";
				}
				else if (PeriodTypeCode == RPeriodCode.Decade)
				{
					retVal = "декады";
				}
				else if (PeriodTypeCode == RPeriodCode.Halfmonth)
				{
					retVal = "полмесяца";
				}
				else if (PeriodTypeCode == RPeriodCode.Month)
				{
					retVal = "месяца";
				}
				else if (PeriodTypeCode == RPeriodCode.Quarter)
				{
					retVal = "квартала";
				}
				else if (PeriodTypeCode == RPeriodCode.Year)
				{
					retVal = "года";
				}
			}
			return retVal;
		}

		/// <summary>
		/// Преобразовать тип единицы периода в строку.
		/// </summary>
		/// <param name="PeriodTypeCode">Тип единицы периода.</param>
		/// <returns></returns>
		public static string PeriodTypeToStringOnPrepositionalCase(RPeriodCode PeriodTypeCode)
		{
			// Returns an empty string for None or any other unlisted code.
			string retVal = string.Empty;
			if (PeriodTypeCode == RPeriodCode.Day)
			{
				retVal = "днях";
			}
			else if (PeriodTypeCode == RPeriodCode.Week)
			{
				retVal = "неделях";
			}
			else if (PeriodTypeCode == RPeriodCode.Decade)
			{
				retVal = "декадах";
			}
			else if (PeriodTypeCode == RPeriodCode.Halfmonth)
			{
				retVal = "полмесяцах";
			}
			else if (PeriodTypeCode == RPeriodCode.Month)
			{
				retVal = "месяцах";
			}
			else if (PeriodTypeCode == RPeriodCode.Quarter)
			{
				retVal = "кварталах";
			}
			else if (PeriodTypeCode == RPeriodCode.Year)
			{
				retVal = "годах";
			}
			return retVal;
		}


		/// <summary>
		/// Коллекция типов периодов.
		/// </summary>
		private RStandardCollection AllPeriodTypes
		{
			get
			{
				if (allPeriodTypes == null)
				{
					allPeriodTypes = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.PeriodDuration, true);
				}
				return allPeriodTypes;
			}
		}

		/// <summary>
		/// Получить дату окончания периода.
		/// </summary>
		/// <param name="startDate">Дата начала периода.</param>
		/// <param name="isForBankYear">Для банковского года.</param>
		/// <returns>Дата окончания периода.</returns>
		public DateTime? GetFinishPeriodDate(DateTime startDate, bool isForBankYear, bool rangeForLastMonthDay)
		{
			DateTime? retDate = null;
			// The provider is disposed when the block ends, also when the query throws.
			using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
			{
				// The finish date is computed in the database by SERV.ConvertUnitToDays through a
				// single-row select from DUAL.
				RBaseCommand command = new RBaseCommand("SELECT SERV.ConvertUnitToDays(:dStartDate, :nCountUnit,  :sTypeUnit, :nAddDay, :nBYFL, :nFLAG ) AS dFinishDate FROM DUAL");
				command.Parameters.Add("dStartDate", startDate);
				command.Parameters.Add("nCountUnit", NumberOfPeriods);
				// The unit is sent as its string ID, not as the numeric code.
				command.Parameters.Add("sTypeUnit", PeriodType.StringID);
				command.Parameters.Add("nAddDay", AdditionDays);
				// Both booleans are sent as 1/0 integer flags.
				command.Parameters.Add("nBYFL", (isForBankYear ? 1 : 0));
				command.Parameters.Add("nFLAG", (rangeForLastMonthDay ? 1 : 0));
				using (IRDataReader dr = provider.ExecuteReader(command.SQL, command.Parameters))
				{
					int colOrd = dr.GetOrdinal("dFinishDate");
					// Returns null when no row comes back or the function yields NULL.
					if (dr.Read())
					{
						if (!dr.IsDBNull(colOrd))
						{
							retDate = Convert.ToDateTime(dr[colOrd]);
						}
					}
				}
			}
			return retDate;
		}

		/// <summary>
		/// Получить дату окончания периода.
		/// </summary>
		/// <param name="startDate">Дата начала периода.</param>
		/// <returns>Дата окончания периода.</returns>
		public DateTime? GetFinishPeriodDate(DateTime startDate)
		{
			// Turns both the bank-year flag and the last-month-day flag off.
			return GetFinishPeriodDate(startDate, false, false);
		}

		/// <summary>
		/// Получить наименование типа периода.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Displays the symbol of the current period type.
			return PeriodTypeStringID;
		}
	}
}
