/*
 * Links a schedule type to an object type ID, with an optional calendar template and two options
 * packed into one FLAG string. It is loaded, saved and deleted through stored procedures. The
 * private STID, CAID and FLAG properties carry the stored values, while ScheduleType, Calendar,
 * IsMandatory and IsBaseUnnecessary expose them, and each side's setter updates the other. Objects
 * for stored IDs come from RBusinessObjectFactory.Current.
 */
using System;
using System.Collections.Generic;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Address;
using QUARATOR.Business.Address;
using QUARATOR.BusinessFactory;

namespace QUARATOR.Business.Schedule
{
    /// <summary>
    /// Связь типа расписания с классом обекта (справочником). Дата расписания обязательна
    /// </summary>
    [RLoadProcedure("OBJECT_SCHEDULE.ScheduleTypeLink_GetCRS", AutoAddErrorParam = false)]
    [RSavedProcedure("OBJECT_SCHEDULE.ScheduleTypeLink_Save", CallLoad = false)]
    [RDeleteProcedure("OBJECT_SCHEDULE.ScheduleTypeLink_Delete")]

    //Свойства, описывающие Id в объекте и его аргументах для вызова функций Load, Save
    [RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.Input)]
    [RSavedClassProperty("p_nOBID", "p_nOBID", "ID", DeleteName = "p_nOBID", LoadOraType = DbParameterType.Number, LoadDirection = ParameterDirection.Input, SavedDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.Number)]
    
    public class RScheduleTypeLink : RObject, IScheduleTypeLink
    {
        /// <summary>
        /// Конструктор по ID
        /// </summary>    
        /// <param name="id">ID созданного объекта</param>
        public RScheduleTypeLink(decimal id)
            : base(id)
        {
        }
        /// <summary>
        /// Конструктор по новом у созданию экземпляра
        /// </summary>
        /// <param name="isNew">признак создания новой записи в БД</param>
        public RScheduleTypeLink(bool isNew)
            : base(isNew)
        {
        }
        /// <summary>
        /// Конструктор без инициализации
        /// </summary>
        public RScheduleTypeLink()
        {
        }

        /// <summary>
        /// Инициализация класса
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            SetTypeID(156);
        }

        /// <summary>
        /// Stored schedule type ID (C16STID). Setting it resolves the RScheduleType through
        /// RBusinessObjectFactory.Current, and a result of any other type becomes null through the
        /// as cast.
        /// </summary>
        [RSavedProperty("C16STID", "p_nSTID")]
        decimal? STID
        {
            get
            {
                CheckLoad();
                return sTID;
            }
            set
            {
                this.sTID = value;
                if (this.sTID != null)
                    this.scheduleType = RBusinessObjectFactory.Current.GetObject(sTID.Value, typeof(RScheduleType)) as RScheduleType;
                else
                    this.scheduleType = null;
                RaisePropertyChanged(() => ScheduleType);
            }
        }

        RScheduleType scheduleType;

        /// <summary>
        /// Тип расписания
        /// </summary>
        public RScheduleType ScheduleType
        {
            get
            {
                CheckLoad();
                return scheduleType;
            }
            set
            {
                scheduleType = value;
                // This is the reverse direction: a null type clears the ID, otherwise the type's
                // ID is copied into STID.
                this.sTID = (scheduleType == null) ? (decimal?)null : scheduleType.ID;
                RaisePropertyChanged(() => ScheduleType);
            }
        }

        decimal? sTID;

        decimal? objectTypeID;

        /// <summary>
        /// "Вид объекта"
        /// </summary>
        [RSavedProperty("C16MBST", "p_nMBST")]
        public decimal? ObjectTypeID
        {
            get
            {
                CheckLoad();
                return objectTypeID;
            }
            set
            {
                objectTypeID = value;
                RaisePropertyChanged(() => ObjectTypeID);
            }
        }

        string fLAG;

        /// <summary>
        /// Cached decoded values of FLAG. They are refreshed only by the FLAG setter and by their
        /// own setters, which write back into FLAG.
        /// </summary>
        bool isMandatory;

        bool isBaseUnnecessary;

        /// <summary>
        /// Packed option string in C16FLAG. Position 0 holds 'M' for IsMandatory and position 1
        /// holds 'B' for IsBaseUnnecessary; any other character, or a missing position, reads as
        /// false.
        /// </summary>
        [RSavedProperty("C16FLAG", "p_sFLAG")]
        string FLAG
        {
            get
            {
                CheckLoad();
                if (string.IsNullOrEmpty(fLAG))
                    fLAG = string.Empty;
                return fLAG;
            }
            set
            {
                fLAG = value;
                // For example, "MB" sets both flags true, " B" gives IsMandatory false and
                // IsBaseUnnecessary true, and an empty string gives both false because GetFlag
                // returns a space past the end.
                isMandatory = GetFlag(0) == 'M';
                isBaseUnnecessary = GetFlag(1) == 'B';
                RaisePropertyChanged(() => IsMandatory);
                RaisePropertyChanged(() => IsBaseUnnecessary);
            }
        }

        /// <summary>
        /// "Обязательно расписание"
        /// </summary>
        public bool IsMandatory
        {
            get
            {
                CheckLoad();
                return isMandatory;
            }
            set
            {
                isMandatory = value;
                // Clearing writes a space rather than removing the character, so position 1 keeps
                // its place. SetFlag empties the string once every position is a space.
                SetFlag(0, isMandatory ? 'M' : ' ');
                RaisePropertyChanged(() => IsMandatory);
            }
        }

        /// <summary>
        /// "В основании вычислений не используется"
        /// </summary>
        public bool IsBaseUnnecessary
        {
            get
            {
                CheckLoad();
                return isBaseUnnecessary;
            }
            set
            {
                isBaseUnnecessary = value;
                SetFlag(1, isBaseUnnecessary ? 'B' : ' ');
                RaisePropertyChanged(() => IsBaseUnnecessary);
            }
        }

        decimal? cAID;

        /// <summary>
        /// Stored calendar ID (C16CAID), resolved and mirrored with Calendar in the same way that
        /// STID is with ScheduleType.
        /// </summary>
        [RSavedProperty("C16CAID", "p_nCAID")]
        decimal? CAID
        {
            get
            {
                CheckLoad();
                return cAID;
            }
            set
            {
                this.cAID = value;
                if (this.cAID != null)
                    this.calendar = RBusinessObjectFactory.Current.GetObject(cAID.Value, typeof(RCalendar)) as RCalendar;
                else
                    this.calendar = null;
                RaisePropertyChanged(() => Calendar);
            }
        }

        RCalendar calendar;

        /// <summary>
        /// "Шаблон календаря"
        /// </summary>
        public RCalendar Calendar
        {
            get
            {
                CheckLoad();
                return calendar;
            }
            set
            {
                calendar = value;
                this.cAID = (calendar == null) ? (decimal?)null : calendar.ID;
                RaisePropertyChanged(() => Calendar);
            }
        }

        /// <summary>
        /// Writes one character at pos, padding with spaces when the string is shorter. For
        /// example, from an empty flag SetFlag(1, 'B') pads to two spaces and gives " B", and a
        /// later SetFlag(0, 'M') gives "MB". Setting both back to spaces gives two spaces, which
        /// the trim check turns into an empty string. The field is written directly, so no FLAG
        /// notification is raised here.
        /// </summary>
        private void SetFlag(int pos, char val)
        {
            // Reading FLAG instead of fLAG calls CheckLoad and turns a null field into an empty
            // string, so the PadRight and ToCharArray calls below never see null.
            if (FLAG.Length - 1 < pos)
                fLAG = fLAG.PadRight(pos + 1, ' ');
            char[] arr = fLAG.ToCharArray();
            arr[pos] = val;
            fLAG = new string(arr);
            if (fLAG.Trim() == String.Empty)
                fLAG = string.Empty;
        }

        /// <summary>
        /// Returns the character at pos, or a space when the string is too short, so callers need
        /// not check the length.
        /// </summary>
        private char GetFlag(int pos)
        {
            char res = ' ';
            var arr = FLAG.ToCharArray();
            if (arr.Length - 1 >= pos)
                res = arr[pos];
            return res;
        }

        /// <summary>
        /// Adds to the base errors: ObjectTypeID must have a value and ScheduleType must not be
        /// null. Both checks read the current properties rather than propValue, and other property
        /// names add nothing here.
        /// </summary>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection result = base.VirtCheckValue(propName, propValue);
            if (propName == "ObjectTypeID")
            {
                if (!this.ObjectTypeID.HasValue)
                    result.Add(new RError(RError.TEXT, "Не задан тип объекта"));
            }
            else if (propName == "ScheduleType")
                if (this.ScheduleType == null)
                    result.Add(new RError(RError.TEXT, "Не задан тип расписания"));
            return result;
        }

        #region IScheduleTypeLink Members

        /// <summary>
        /// Explicit interface member that returns the same loaded ScheduleType as IScheduleType;
        /// through the interface it is read-only.
        /// </summary>
        IScheduleType IScheduleTypeLink.ScheduleType
        {
            get { return this.ScheduleType; }
        }

        #endregion
    }

    /// <summary>
    /// Коллекция связей типа расписаний
    /// </summary>
    [RReadCollection("OBJECT_SCHEDULE.ScheduleTypeLink_GetCRS", ColID="C16OBID", AutoAddErrorParam=false, Method=RReadMethod.External)]
    public class RScheduleTypeLinkCollection : RObjectCollection<RScheduleTypeLink>
    {
        /// <summary>
        /// Конструктор коллекции 
        /// </summary>
        public RScheduleTypeLinkCollection()
            : base()
        {
        }
        /// <summary>
        /// Конструктор коллекции по списку параметров
        /// </summary>
        /// <param name="col">Список параметров для коллекции</param>
        public RScheduleTypeLinkCollection(IEnumerable<RScheduleTypeLink> col)
            : base(col)
        {
        }
    }
}
