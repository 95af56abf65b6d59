using System.Data;
using QUARATOR.Common;

namespace QUARATOR.TypeManager.Common
{
    /// <summary>
    /// Адаптер фиксации аудиторского факта
    /// </summary>
    [RServiceName("AUDIT_OBJECTS.SaveAuditFact", AutoAddErrorParam = true)]
    public class RFixAuditFactAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="objectsString">Строка объектов</param>
        /// <param name="OPID">Код контекста</param>
        /// <param name="PHID">Код фазы</param>
        /// <param name="PLSQL">Текст запроса в отчете</param>
        /// <param name="parameters">Параметры запроса в отчете</param>
        /// <param name="comment">Комментарий</param>
        /// <param name="placeTypeID">Код типа типовой фазы/отчета</param>
        /// <param name="placeID">Код типовой фазы/отчета</param>
        /// <param name="auditType">Режим формирования аудита:</param>
        /// <param name="OPTP">Код типа контекста</param>
        /// <param name="PHTP">Код типа фазы</param>
        /// <param name="saveMode">Сохранять в базу объекты в виде текста</param>
        public RFixAuditFactAdapter(string objectsString, decimal OPID, decimal PHID, string PLSQL, string parameters,
            string comment, decimal placeTypeID, decimal placeID, decimal auditType,
             decimal OPTP, decimal PHTP, decimal saveMode)
        {
            m_ObjectsString = objectsString;
            m_OPID = OPID;
            m_PHID = PHID;
            m_PLSQL = PLSQL;
            m_Parameters = parameters;
            m_Comment = comment;
            m_PlaceTypeID = placeTypeID;
            m_PlaceID = placeID;
            m_AuditType = auditType;
            m_OPTP = OPTP;
            m_PHTP = PHTP;
            m_SaveMode = saveMode;
        }
        /// <summary>
        /// Строка объектов
        /// </summary>
        private string m_ObjectsString = null;
        /// <summary>
        /// The object string can be large, so it is sent as a CLOB rather than a bounded text
        /// field.
        /// </summary>
        [RServiceProperty("p_ObjectString", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Clob, Size = 100000000)]
        public string ObjectsString
        {
            get { return m_ObjectsString; }
            set { m_ObjectsString = value; }
        }

        /// <summary>
        /// Текст запроса получения списка объектов
        /// </summary>
        private string m_PLSQL;
        [RServiceProperty("p_PLSQL", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Clob, Size = 100000000)]
        public string PLSQL
        {
            get
            {
                return m_PLSQL;
            }
            set { m_PLSQL = value; }
        }

        /// <summary>
        /// Параметры
        /// </summary>
        private string m_Parameters;
        /// <summary>
        /// Parameters are limited to 3000 characters as Varchar2, unlike the query text, which is
        /// sent as a CLOB.
        /// </summary>
        [RServiceProperty("p_Parameters", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Varchar2, Size = 3000)]
        public string Parameters
        {
            get { return m_Parameters; }
            set { m_Parameters = value; }
        }

        /// <summary>
        /// Комментарий
        /// </summary>
        private string m_Comment;
        [RServiceProperty("p_Comment", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Clob, Size = 100000000)]
        public string Comment
        {
            get
            {
                return m_Comment;
            }
            set
            {
                m_Comment = value;
            }
        }

        /// <summary>
        /// Код вида места проведения
        /// </summary>
        private decimal m_PlaceTypeID;
        [RServiceProperty("p_PlaceTypeID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal PlaceTypeID
        {
            get { return m_PlaceTypeID; }
            set { m_PlaceTypeID = value; }
        }

        /// <summary>
        /// Код места проведения
        /// </summary>
        private decimal m_PlaceID;
        [RServiceProperty("p_PlaceID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal PlaceID
        {
            get { return m_PlaceID; }
            set { m_PlaceID = value; }
        }

        /// <summary>
        /// Режим
        /// </summary>
        private decimal m_AuditType;
        [RServiceProperty("p_AuditType", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal AuditType
        {
            get { return m_AuditType; }
            set { m_AuditType = value; }
        }

        /// <summary>
        /// OPID 
        /// </summary>
        private decimal m_OPID;
        [RServiceProperty("p_OPID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal OPID
        {
            get { return m_OPID; }
            set { m_OPID = value; }
        }

        /// <summary>
        /// PHID 
        /// </summary>
        private decimal m_PHID;
        [RServiceProperty("p_PHID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal PHID
        {
            get { return m_PHID; }
            set { m_PHID = value; }
        }

        /// <summary>
        /// OPTP 
        /// </summary>
        private decimal m_OPTP;
        [RServiceProperty("p_OPTP", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal OPTP
        {
            get { return m_OPTP; }
            set { m_OPTP = value; }
        }

        /// <summary>
        /// PHTP
        /// </summary>
        private decimal m_PHTP;
        [RServiceProperty("p_PHTP", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal PHTP
        {
            get { return m_PHTP; }
            set { m_PHTP = value; }
        }

        /// <summary>
        /// SaveMode
        /// </summary>
        private decimal m_SaveMode;
        /// <summary>
        /// 1 means every link was resolved through the auditable objects dictionary; 0 means at
        /// least one type fell back to raw type:id pairs.
        /// </summary>
        [RServiceProperty("p_SaveMode", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal SaveMode
        {
            get { return m_SaveMode; }
            set { m_SaveMode = value; }
        }

    }

    /// <summary>
    /// Адаптер проверки подлежит ли объект (место проведения) аудиту
    /// </summary>
    [RServiceName("AUDIT_OBJECTS.IsPlaceAuditable", AutoAddErrorParam = true)]
    public class RIsPlaceAuditableAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="placeID">Код типовой фазы</param>
        /// <param name="placeTypeID">Код вида места проведения</param>
        public RIsPlaceAuditableAdapter(decimal placeID, decimal placeTypeID)
        {
            m_PlaceID = placeID;
            m_PlaceTypeID = placeTypeID;
            // Stays 0 until the service writes the output parameter.
            m_IsEnabled = 0;
        }

        /// <summary>
        /// Для хранения значения свойства PlaceID
        /// </summary>
        private decimal m_PlaceID;
        /// <summary>
        /// Код типовой фазы
        /// </summary>
        [RServiceProperty("p_PlaceID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal PlaceID
        {
            get
            {
                return m_PlaceID;
            }
            set
            {
                m_PlaceID = value;
            }
        }

        /// <summary>
        /// Для хранения значения свойства PlaceTypeID
        /// </summary>
        private decimal m_PlaceTypeID;
        /// <summary>
        /// Код вида места проведения
        /// </summary>
        [RServiceProperty("p_PlaceTypeID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal PlaceTypeID
        {
            get
            {
                return m_PlaceTypeID;
            }
            set
            {
                m_PlaceTypeID = value;
            }
        }

        /// <summary>
        /// Для хранения значения свойства IsEnabled
        /// </summary>
        private decimal m_IsEnabled;
        /// <summary>
        /// Не 0 - если по данному месту проведения подлежит аудиту
        /// </summary>
        [RServiceProperty("p_IsEnabled", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Decimal)]
        public decimal IsEnabled
        {
            // Callers read this only after Execute; 0 means the place is not audited.
            get
            {
                return m_IsEnabled;
            }
            set
            {
                m_IsEnabled = value;
            }
        }
    }

    /// <summary>
    /// Адаптер, проверяющий, хранится ли в БД признак аудита объекта или типа объекта
    /// </summary>
    [RServiceName("AUDIT_OBJECTS.IsObjectAuditable", AutoAddErrorParam = true)]
    public class RIsObjectAuditableAdapter: RExecServiceAdapter 
    {
        /// <summary>
        /// Конструктор адаптера
        /// </summary>
        public RIsObjectAuditableAdapter(decimal objectID, decimal objectTypeID)
        {
            m_ObjectID = objectID;
            m_ObjectTypeID = objectTypeID;
            m_IsEnabled = 0;
        }

        private decimal m_ObjectID;
        /// <summary>
        /// Although the property is named PlaceID, it holds the object ID and is bound to
        /// p_ObjectID.
        /// </summary>
        [RServiceProperty("p_ObjectID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal PlaceID
        {
            get
            {
                return m_ObjectID;
            }
            set
            {
                m_ObjectID = value;
            }
        }

        private decimal m_ObjectTypeID;
        [RServiceProperty("p_ObjectTypeID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal ObjectTypeID
        {
            get
            {
                return m_ObjectTypeID;
            }
            set
            {
                m_ObjectTypeID = value;
            }
        }

        private decimal m_IsEnabled;
        [RServiceProperty("p_IsEnabled", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Decimal)]
        public decimal IsEnabled
        {
            get
            {
                return m_IsEnabled;
            }
            set
            {
                m_IsEnabled = value;
            }
        }
    }
}
