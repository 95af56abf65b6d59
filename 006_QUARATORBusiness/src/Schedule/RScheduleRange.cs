/*
 * Maps one schedule range, a span of weekdays with begin and end times belonging to a schedule,
 * onto the database procedures named in its attributes. The private properties SRDA, FRDA and STID
 * carry the saved column values and stay in step with the public StartRangeDay, FinishRangeDay and
 * ScheduleType: setting either side writes the other side's backing field directly. Static helpers
 * supply a fixed default date and weekday display names from lazily built caches.
 */
using System;

using QUARATOR.BusinessFactory;
using QUARATOR.Core;
using QUARATOR.Collection;
using QUARATOR.Common;

using QUARATOR.Business;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Schedule
{
	[RLoadProcedure("OBJECT_SCHEDULE.ScheduleRange_GetCRS", AutoAddErrorParam = false)]
	[RSavedProcedure("OBJECT_SCHEDULE.ScheduleRange_Save", CallLoad = false)]
	[RDeleteProcedure("OBJECT_SCHEDULE.ScheduleRange_Delete")]
	[RSavedClassProperty("p_nOBID", "p_nOBID", "ID", DeleteName = "p_nOBID",
	     LoadOraType = DbParameterType.Number, LoadDirection = System.Data.ParameterDirection.Input,
	     SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.InputOutput)]
	[RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.Input)]
	public class RScheduleRange : RObject, IScheduleRange
	{
		private DateTime? beginTime;
		private DateTime? endTime;
		private decimal? sTID;
		private IScheduleType scheduleType;
		private RWeekDays startRangeDay;
		private RWeekDays finishRangeDay;
		private int? sRDA;
		private int? fRDA;
		private decimal sHID;

		private static DateTime? defaultDate = null;

		#region Constructors

		public RScheduleRange(decimal id)
			: base(id)
		{
		}

		public RScheduleRange(bool isNew)
			: base(isNew)
		{
		}

		public RScheduleRange()
			: base()
		{
		}

		#endregion

		protected override void Initialize()
		{
			base.Initialize();
			// Tags the object with the schedule range type, whichever constructor created it.
			this.SetTypeID(RObjectStandardTypes.ScheduleRange);
		}

		#region Mapped Properties

		[RSavedProperty("C17BEGT", "p_dtBEGT")]
		public DateTime? BeginTime
		{
			get
			{
				CheckLoad();
				return beginTime;
			}
			set
			{
				beginTime = value;
				RaisePropertyChanged(() => BeginTime);
			}
		}

		[RSavedProperty("C17ENDT", "p_dtENDT")]
		public DateTime? EndTime
		{
			get
			{
				CheckLoad();
				return endTime;
			}
			set
			{
				endTime = value;
				RaisePropertyChanged(() => EndTime);
			}
		}

		[RSavedProperty("C17SRDA", "p_nSRDA")]
		private int? SRDA
		{
			get
			{
				CheckLoad();
				return sRDA;
			}
			set
			{
				sRDA = value;
				// The stored number is cast straight to RWeekDays; the notification names
				// StartRangeDay, the public side of this pair.
				startRangeDay = (RWeekDays)sRDA.Value;
				RaisePropertyChanged(() => StartRangeDay);
			}
		}

		public RWeekDays StartRangeDay
		{
			get
			{
				CheckLoad();
				return startRangeDay;
			}
			set
			{
				startRangeDay = value;
				// Writes sRDA directly rather than through SRDA, so only one notification fires
				// and the saved column follows; for example, a day whose enum value is 3 saves 3.
				sRDA = (int)startRangeDay;
				RaisePropertyChanged(() => StartRangeDay);
			}
		}

		[RSavedProperty("C17FRDA", "p_nFRDA")]
		private int? FRDA
		{
			get
			{
				CheckLoad();
				return fRDA;
			}
			set
			{
				fRDA = value;
				// Same pairing as SRDA: the loaded number becomes the enum field and
				// FinishRangeDay is reported as changed.
				finishRangeDay = (RWeekDays)fRDA.Value;
				RaisePropertyChanged(() => FinishRangeDay);
			}
		}

		public RWeekDays FinishRangeDay
		{
			get
			{
				CheckLoad();
				return finishRangeDay;
			}
			set
			{
				finishRangeDay = value;
				fRDA = (int)finishRangeDay;
				RaisePropertyChanged(() => FinishRangeDay);
			}
		}

		[RSavedProperty("C17SHID", "p_nSHID")]
		public decimal ScheduleID
		{
			get
			{
				CheckLoad();
				return sHID;
			}
			set
			{
				sHID = value;
				RaisePropertyChanged(() => ScheduleID);
			}
		}

		[RSavedProperty("C17STID", "p_nSTID")]
		private decimal? STID
		{
			get
			{
				CheckLoad();
				return sTID;
			}
			set
			{
				sTID = value;
				if (sTID.HasValue)
				{
					// Resolves the id through the business object factory; a result that is not an
					// RScheduleType leaves scheduleType null.
					scheduleType = RBusinessObjectFactory.Current.GetObject(sTID.Value, typeof(RScheduleType)) as RScheduleType;
				}
				else
				{
					scheduleType = null;
				}

				RaisePropertyChanged(() => ScheduleType);
			}
		}

		#endregion

		/// <summary>
		/// Тип используемого графика расписания
		/// </summary>
		public IScheduleType ScheduleType
		{
			get
			{
				CheckLoad();
				return scheduleType;
			}
			set
			{
				scheduleType = value;
				// Keeps the saved id in step without a factory lookup; a null type saves a null
				// id.
				sTID = scheduleType == null ? (decimal?)null : scheduleType.ID;
				RaisePropertyChanged(() => ScheduleType);
			}
		}

		public static DateTime DefaultDateTime
		{
			get
			{
				// Built once and reused for every later call.
				if (defaultDate == null)
				{
					defaultDate = new DateTime(2008, 01, 01, 0, 0, 0);
				}
				return defaultDate.Value;
			}
		}

		/// <summary>
		/// Наименования дней недели
		/// </summary>
		private static System.Collections.Generic.IDictionary<RWeekDays, string> weekDays = null;
		private static System.Collections.Generic.IDictionary<RWeekDays, string> WeekDays
		{
			get
			{
				if (weekDays == null)
				{
					// Built once from RWeekDays by EnumUtility and reused by every GetWeekDayName
					// call.
					weekDays = QUARATOR.Core.EnumUtility.GetDictionary<RWeekDays>();
				}

				return weekDays;
			}
		}

		/// <summary>
		/// Названия дней недели для периода расписания
		/// </summary>
		public static string GetWeekDayName(RWeekDays day)
		{
			string ret = string.Empty;
			// A day with no entry yields an empty string rather than null.
			if (!WeekDays.TryGetValue(day,out ret))
			{
				ret = string.Empty;
			}

			return ret;
		}

		/// <summary>
		/// Copies only the weekday span and the times; ScheduleID, ScheduleType and the identity of
		/// this range stay as they were, and each assignment goes through a setter, so change
		/// notifications fire.
		/// </summary>
		public void CloneFrom(RScheduleRange from)
		{
			StartRangeDay = from.StartRangeDay;
			FinishRangeDay = from.FinishRangeDay;
			BeginTime = from.BeginTime;
			EndTime = from.EndTime;
		}

	}
}
