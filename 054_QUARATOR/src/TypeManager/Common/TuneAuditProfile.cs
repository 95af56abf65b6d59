/*
 * Defines the audit profile tuning object and the server-read collections around it. RAuditProfile
 * keeps its report ID and owner type ID as text parameters under fixed XPaths, mapping empty text
 * to 0 and 0 back to empty text. It resolves its report from RReportsList by that ID.
 * RAuditProfilesByTypeCollection loads the profiles for one type passed as p_TypeID.
 * RTypesWithAuditProfileCollection loads the type IDs that have profiles, one RAuditProfileTypeID
 * per row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Common;
using System.Data;
using QUARATOR.TypeManager.Report;
using System.Linq.Expressions;
using QUARATOR.TypeManager.Business;
using QUARATOR.TypeManager.Data;

namespace QUARATOR.TypeManager.Common
{
    /// <summary>
    /// Профиль аудита
    /// </summary>
    public class RAuditProfile : RTuneObject
    {
        private cutReport m_Report;

        /// <summary>
        /// Конструктор
        /// </summary>
        public RAuditProfile()
            : base()
        {
            // Every new profile gets this fixed type ID.
            SetTypeID(936);
        }
        /// <summary>
        /// Xpath параметров профиля аудита
        /// </summary>
        protected string m_ReportIDXpath = "RAuditProfile/ReportID";
        /// <summary>
        /// Both paths are protected, non-readonly fields, so a derived class can change which
        /// parameters the properties use.
        /// </summary>
        protected string m_OwnerTypeIDXpath = "RAuditProfile/OwnerTypeID";

        /// <summary>
        /// ID отчета - профиля аудита
        /// </summary>
        public decimal ReportID
        {
            get
            {
                string val = GetParamValue(m_ReportIDXpath);
                // Empty text reads as 0; any other text must parse as a decimal or the getter
                // throws.
                return val == string.Empty ? 0 : decimal.Parse(val);
            }
            set
            {
                List<string> newVal = new List<string>();
                // Zero is stored as empty text so the getter reads it back as 0; the value is
                // written as a one-element list.
                newVal.Add(value != 0 ? value.ToString() : string.Empty);
                SetParamValues(m_ReportIDXpath, newVal);
            }
        }
        /// <summary>
        /// ID типа - объекта аудита
        /// </summary>
        public decimal OwnerTypeID
        {
            get
            {
                string val = GetParamValue(m_OwnerTypeIDXpath);
                return val == string.Empty ? 0 : decimal.Parse(val);
            }
            set
            {
                List<string> newVal = new List<string>();
                newVal.Add(value != 0 ? value.ToString() : string.Empty);
                SetParamValues(m_OwnerTypeIDXpath, newVal);
            }
        }

        /// <summary>
        /// <see cref="Report"/>.
        /// </summary>
        public cutReport Report
        {
            get
            {
                if (ReportID != 0)
                {
                    // Looked up again on every read while ReportID is non-zero, overwriting the
                    // cached report, so an ID missing from the list yields null. With ReportID 0,
                    // the last assigned report is returned.
                    m_Report = RReportsList.Reports.FirstOrDefault(cur=>cur.ID == ReportID);
                }
                return m_Report;
            }
            set
            {
                m_Report = value;
                // Setting null clears ReportID to 0; ReportName is notified because it is derived
                // from Report.
                ReportID = value != null ? m_Report.ID : 0;
                RaisePropertyChanged(() => ReportName);
            }
        }

      
        /// <summary>
        /// Полное имя отчета
        /// </summary>
        public string ReportName
        {
            get
            {
                // Empty text when no report resolves.
                if (Report == null)
                    return string.Empty;
                return Report.Name;
            }
        }

        /// <summary>
        /// <see cref="LongName"/>.
        /// </summary>
        public string LongName
        {
            get
            {
                // Alias of the base Comment; only the LongName change is raised.
                return Comment;
            }
            set
            {
                Comment = value;
                RaisePropertyChanged(() => LongName);
            }
        }
    }

    /// <summary>
    /// Коллекция профилей аудита
    /// </summary>
    [RReadCollection("AUDIT_OBJECTS.GetAuditProfilesByType", ColID = "P15OBID", AutoAddErrorParam=false)]
    public class RAuditProfilesByTypeCollection : RObjectCollection<RAuditProfile>
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public RAuditProfilesByTypeCollection()
        {
        }

        /// <summary>
        /// Конструктор, наиболее удобный для использования при инициализации
        /// </summary>
        /// <param name="typeId">ID-тип объекта</param>
        public RAuditProfilesByTypeCollection(Decimal typeId)
        {
            // Read through the TypeID property, which the collection sends as input p_TypeID.
            m_TypeID = typeId;
        }

        /// <summary>
        /// ID-тип объекта
        /// </summary>
        private Decimal m_TypeID;

        /// <summary>
        /// ID-тип объекта
        /// </summary>
        [RServiceProperty("p_TypeID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal TypeID
        {
            get { return m_TypeID; }
            set { m_TypeID = value; }
        }
    }

    /// <summary>
    /// Класс, содержащий тип, в котором есть назначенные профили аудита
    /// </summary>
    [RLoadProcedure("Empty")]
    public class RAuditProfileTypeID : RBaseObject
    {
        /// <summary>
        /// Filled from column P01TPID of each row the types collection reads.
        /// </summary>
        private decimal m_TypeID;

        /// <summary>
        /// KOD_BO_OBJEKTA
        /// </summary>
        [RSavedProperty("P01TPID")]
        public decimal TypeID
        {
            get { return m_TypeID; }
            set { m_TypeID = value; }
        }
    }


    /// <summary>
    /// Коллекция KOD_BO_OBJEKTA типов, в которых есть назначеные отчеты
    /// </summary>
    [RReadCollection("AUDIT_OBJECTS.GetAuditProfilesMetaTypes", ColID = "P15OBID", AutoAddErrorParam = false)]
    public class RTypesWithAuditProfileCollection : RBaseObjectCollection<RAuditProfileTypeID>
    {
        public RTypesWithAuditProfileCollection()
        {
        }
    }
}
