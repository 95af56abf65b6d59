/*
 * A calendar business object with a name, type, description, a period between two borders and its
 * own stored dates, loaded and saved through the procedures named in its attributes. Days off are
 * stored dates of kind 14 in a lazily built date collection: DaysOff reads them, SetDaysOff flags
 * and adds them, and VirtSave widens the period to whole months, saves the calendar and then any
 * changed dates. IsWorkDay checks those stored dates for a day inside the period and falls back on
 * weekends outside it. Validation lets only one calendar hold the Normal or Work type.
 */
namespace QUARATOR.Address
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using QUARATOR.BusinessFactory;
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.Core.Metadata.Reflection;
    using QUARATOR.ViewModel.Core;

    [RLoadProcedure("CALENDAR.GetCalendar", ThisOnly = true)]
    [RSavedProcedure("CALENDAR.SaveCalendar", ThisOnly = true, CallLoad = false)]
    [RSavedClassProperty("p_T19CAID", "p_nCAID", "ID", LoadDirection = System.Data.ParameterDirection.InputOutput,
                                                       LoadOraType = DbParameterType.VDECIMAL,
                                                       SavedDirection = System.Data.ParameterDirection.InputOutput,
                                                       SavedOraType = DbParameterType.VDECIMAL)]
    [RSavedClassProperty("T19NAME", "p_sNAME", "Name")]
    [RSavedClassProperty("", "p_bNew", "New", SavedDirection = System.Data.ParameterDirection.Input,
                                                   SavedOraType = DbParameterType.VOR70Bool)]
    [RBusinessFactoryCacheable]

    public class RCalendar : RObject
    {
        private static RCalendar _empty;
        private string m_Description;
        private int m_CalendarType;
        private DateTime m_LowPeriodBorder;
        private DateTime m_HighPeriodBorder;
        /// <summary>
        /// Null until HolydaysList is first read or set; the getter fills it once and then keeps
        /// returning the same list.
        /// </summary>
        private List<DateTime> m_HolydaysList;

        /// <summary>
        /// Null until CalendarDateCollection is first read; VirtSave checks this field, not the
        /// property, so a collection never read is neither loaded nor saved.
        /// </summary>
        private RCalendarDateCollection _calendarDateCollection;

        public RCalendar()
        {
        }

        /// <summary>
        /// Takes a long ID and stores it as decimal through SetID.
        /// </summary>
        public RCalendar(long id)
        {
            SetID((decimal)id);
        }
        
        /// <summary>
        /// Defaults to an empty description and the current month as the period: the low border is
        /// the 1st, and the high border is one month later minus one day, so in a 30-day month it
        /// is the 30th.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            SetTypeID(RObjectStandardTypes.Calendar);
            m_Description = string.Empty;
            m_LowPeriodBorder = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            m_HighPeriodBorder = (m_LowPeriodBorder.AddMonths(1)).AddDays(-1);
        }

        /// <summary>
        /// A single shared placeholder built on first use, marked New with ID 0 and calendar type
        /// -1; every caller gets the same instance, so a change made to it is seen by all.
        /// </summary>
        public static RCalendar Empty
        {
            get
            {
                if (_empty == null)
                {
                    _empty = new RCalendar();
                    _empty.New = true;
                    _empty.ID = 0;
                    _empty.CalendarType = -1;
                    _empty.Name = "<нет календаря>";
                    _empty.Description = "<нет календаря>";
                } 

                return _empty;
            }
        }

        [RSavedProperty("T19DESC", "p_sDESC")]
        public string Description
        {
            // As in the other saved properties, the getter calls CheckLoad before reading the
            // field, while the setter only stores the value and raises PropertyChanged.
            get
            {
                CheckLoad();
                return m_Description;
            }
            set
            {
                m_Description = value;
                RaisePropertyChanged(() => Description);
            }
        }
        
        [RValidateProperty]
        [RSavedProperty("T19TYPE", "p_nTYPE")]
        public int CalendarType
        {
            get
            {
                CheckLoad();
                return m_CalendarType;
            }
            set
            {
                m_CalendarType = value;
                RaisePropertyChanged(() => CalendarType);

            }
        }

        [RSavedProperty("T19DTST", "p_dtDTST")]
        public DateTime LowPeriodBorder
        {
            get
            {
                CheckLoad();
                return m_LowPeriodBorder;
            }
            set
            {
                m_LowPeriodBorder = value;
                RaisePropertyChanged(() => LowPeriodBorder);
            }
        }
        
        [RSavedProperty("T19DTEX", "p_dtDTEX")]
        public DateTime HighPeriodBorder
        {
            get
            {
                CheckLoad();
                return m_HighPeriodBorder;
            }
            set
            {
                m_HighPeriodBorder = value;
                RaisePropertyChanged(() => HighPeriodBorder);
            }
        }

        /// <summary>
        /// Read on first access from RCalendarHolydaysAdapter for this calendar's ID, one T82DATE
        /// value per row, through a provider from the environment pool; assigning null makes the
        /// next read query again.
        /// </summary>
        public List<DateTime> HolydaysList
        {
            get
            {
                if (m_HolydaysList == null)
                {
                    m_HolydaysList = new List<DateTime>();
                    RCalendarHolydaysAdapter adapter = new RCalendarHolydaysAdapter(ID);
                    IRSaveProvider cbConnection = REnvironment.Current.SaveProviderPool.GetProvider();
                    using (IRDataReader rdr = adapter.GetDataReader(cbConnection))
                    {
                        while (rdr.Read())
                        {
                            object holyday = rdr["T82DATE"];
                            m_HolydaysList.Add(Convert.ToDateTime(holyday));
                        }
                    }
                }
                return m_HolydaysList;
            }
            set { m_HolydaysList = value; }
        }

        [LoadedCollection(new object[] { "$this" }, ItemType = typeof(RCalendarDate))]
        public RCalendarDateCollection CalendarDateCollection
        {
            get
            {
                // The collection is bound to this calendar; a new calendar has nothing stored, so
                // only a calendar that is not New loads its dates, and only on this first access.
                if (_calendarDateCollection == null)
                {
                    _calendarDateCollection = new RCalendarDateCollection(this);
                    if (!New)
                    {
                        _calendarDateCollection.Load();
                    }
                }
                return _calendarDateCollection;
            }
        }

        /// <summary>
        /// The calendar's days off: its dates of kind 14, which IsWorkDay reads as non-working days.
        /// </summary>
        public List<DateTime> DaysOff
        {
            get
            {
                // Dates flagged Deleted are left out, so days dropped by SetDaysOff vanish here at
                // once, before the calendar is saved.
                return CalendarDateCollection.Where(d => d.DateKind == 14 && !d.Deleted).Select(d => d.Date).ToList();
            }
        }

        /// <summary>
        /// Makes the given days the calendar's days off: a day not yet marked is added, and a marked
        /// day not among them is deleted when the calendar is saved.
        /// </summary>
        public void SetDaysOff(IEnumerable<DateTime> days)
        {
            // Only the date part counts and duplicates collapse, so two times on the same day give
            // one day off.
            HashSet<DateTime> rest = new HashSet<DateTime>(days.Select(d => d.Date));
            foreach (RCalendarDate calendarDate in CalendarDateCollection.Where(d => d.DateKind == 14).ToList())
            {
                // Remove returns true when the day was asked for, which clears Deleted, even on a
                // date deleted earlier; otherwise the date is flagged. Example: stored 1st and
                // 5th, given 5th and 9th: the 1st is flagged and the 5th kept.
                calendarDate.Deleted = !rest.Remove(calendarDate.Date);
            }
            // Days left in the set had no stored date and are added as new ones; in the example
            // above this adds the 9th.
            foreach (DateTime day in rest)
            {
                CalendarDateCollection.Add(new RCalendarDate(day, 14, this) { New = true });
            }
        }

        /// <summary>
        /// Returns an empty date bound to this calendar; the XML node is not read.
        /// </summary>
        private RCalendarDate CalendarDateConstructor(XmlNode arg)
        {
            return new RCalendarDate(this);
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // Before saving, the period is widened to whole months: the low border moves back to
            // the 1st of its month, and the high border moves to the 1st, one month on, then one
            // day back, so the 10th of a 31-day month becomes the 31st.
            LowPeriodBorder = LowPeriodBorder.AddDays(-LowPeriodBorder.Day + 1);
            HighPeriodBorder = HighPeriodBorder.AddDays(-HighPeriodBorder.Day + 1).AddMonths(1).AddDays(-1);

            // Dates are saved only after the calendar itself, and only those reporting NeedToSave.
            base.VirtSave(pConnection);

            // Checking the field avoids building and loading the collection just to find nothing
            // to save.
            if (_calendarDateCollection != null)
            {
                foreach (RCalendarDate calendarDate in CalendarDateCollection)
                {
                    if (calendarDate.NeedToSave)
                    {
                        calendarDate.Save(pConnection);
                    }
                }
            } 
        }

        protected override void VirtLoadFromXML(XmlNode node)
        {
            base.VirtLoadFromXML(node);
        }       

        /// <summary>
        /// Виртуальный метод проверки значения
        /// </summary>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection virtErr = base.VirtCheckValue(propName, propValue);
            // Only CalendarType is checked here: a Normal or Work type may belong to one calendar
            // only. If a T19 row with that type has another ID, that calendar is created through
            // the business object factory so its name can go into the error.
            if (propName == "CalendarType")
            {
                if (CalendarType == (int) CalendarTypeEnum.Normal || CalendarType == (int)CalendarTypeEnum.Work)
                {
                    object id = SqlHelper.ExecuteSelectSimple("Select T19CAID from T19 where T19TYPE=:CalendarType", new NamedValue[]
                                      {new NamedValue(CalendarType, "CalendarType")});
                    if (id != null)
                    {
                        long caId = Convert.ToInt64(id);
                        if (caId != ID)
                        {
                            var cal = RBusinessObjectFactory.Current.CreateObject(caId, TypeID) as RCalendar;
                            virtErr.Add(new RError("TEXT", "Cуществует другой календарь c типом (T19TYPE=" + CalendarType + ") Name=" + cal.Name));
                        }
                    }
                }
            }

            return virtErr;
        }

        public bool IsDateCorrected()
        {
            // True when the borders are in order, and also when they are inverted within one
            // month, such as low on the 20th and high on the 5th, since VirtSave widens both to
            // that whole month.
            if (LowPeriodBorder <= HighPeriodBorder 
                || (LowPeriodBorder.Year == HighPeriodBorder.Year 
                && LowPeriodBorder.Month == HighPeriodBorder.Month))
            {
                return true;
            }
                return false;
        }

        public bool IsWorkDay(DateTime verifiableDate)
        {
            // Inside the period the answer depends on stored dates of kind 14: a successful load
            // of one for this day makes it non-working, and RDBNotFoundException makes it working.
            // Other exceptions pass to the caller.
            if (verifiableDate >= LowPeriodBorder && verifiableDate <= HighPeriodBorder)
            {
                try
                {
                    var data = new RCalendarDate(verifiableDate, 14, this) { DisableAutoLoad = true };
                    data.Load();
                    if (data != null)
                    {
                        return false;
                    }
                }
                catch(RDBNotFoundException)
                {
                    return true;
                }
            }
            else
            {
                // Outside the period, only Saturday and Sunday count as non-working days.
                if (verifiableDate.DayOfWeek == DayOfWeek.Saturday || verifiableDate.DayOfWeek == DayOfWeek.Sunday)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Delegates to GetNextDateAdapter with the start date, calendar ID, day count and a fixed
        /// 1, and returns the adapter's Date, which may be null.
        /// </summary>
        public static DateTime? GetNextWorkDate(DateTime startDate, decimal calendarID, decimal days)
        {
            GetNextDateAdapter service = new GetNextDateAdapter(startDate, calendarID, days, 1);
            service.Execute();

            return service.Date;
        }
    }
}
