/*
 * Wraps database service calls for audit objects. Each class names a service through RServiceName
 * and exposes its arguments as properties marked with RServiceProperty, which gives the parameter
 * name, direction and database type. Callers fill the inputs through the constructor or the
 * setters and then execute the adapter. The two count adapters declare p_Count as an output, and
 * RAuditableObjectsWithFlagCollection.Load reads Count after Execute. Boolean constructor
 * arguments reach the service as the number 1 or 0, and SQL text and report inputs are declared as
 * long strings with Size 50000.
 */
using System;
using System.Data;
using System.Data.Common;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using QUARATOR.Interfaces;

namespace QUARATOR.Common
{
  /// <summary>
  /// Saves the flag and the name of one object, identified by its object ID and type ID.
  /// </summary>
  [RServiceName("AUDIT_OBJECTS.SaveAuditObject", AutoAddErrorParam = true)]
  public class RSaveAuditObjectAdapter : RExecServiceAdapter
  {
    private decimal m_AuditObjectID;

    private decimal m_AuditObjectTypeID;

    private decimal m_AuditFlag;

    private string m_AuditObjectName;

    /// <summary>
    /// Инициализация обработчика
    /// </summary>
    public RSaveAuditObjectAdapter(decimal objectID, decimal objectTypeID, string objectName, bool auditFlag)
    {
      m_AuditObjectID = objectID;
      m_AuditObjectTypeID = objectTypeID;
      // The bool is stored as 1 or 0 at construction. Afterwards the AuditFlag setter accepts any
      // decimal unchanged.
      m_AuditFlag = auditFlag ? 1 : 0;
      m_AuditObjectName = objectName;
    }

    /// <summary>
    /// ИД объекта аудита
    /// </summary>
    [RServiceProperty("p_ObjectID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
    public decimal AuditObjectID
    {
      get { return m_AuditObjectID; }
      set { m_AuditObjectID = value; }
    }

    /// <summary>
    /// ИД типа объекта аудита
    /// </summary>
    [RServiceProperty("p_ObjectTypeID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
    public decimal AuditObjectTypeID
    {
      get { return m_AuditObjectTypeID; }
      set { m_AuditObjectTypeID = value; }
    }

    /// <summary>
    /// Флаг аудита объекта
    /// </summary>
    [RServiceProperty("p_AuditFlag", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
    public decimal AuditFlag
    {
      get { return m_AuditFlag; }
      set { m_AuditFlag = value; }
    }

    /// <summary>
    /// Наименование объекта аудита
    /// </summary>
    [RServiceProperty("p_AuditName", Direction = ParameterDirection.Input, OutDbType = DbParameterType.String)]
    public string AuditObjectName
    {
      get { return m_AuditObjectName; }
      set { m_AuditObjectName = value; }
    }
  }

  /// <summary>
  /// Обработчик "Количество объектов аудита"
  /// </summary>
  [RServiceName("AUDIT_OBJECTS.GetCountOfAuditObjects", AutoAddErrorParam = false)]
  public class RCountAuditObjectsAdapter : RExecServiceAdapter
  {
    /// <summary>
    /// Holds the complete select text sent as p_AuditSQL. Load passes the same text here that it
    /// later executes to read the rows.
    /// </summary>
    private string m_AuditSQL;
    private decimal m_Count;
    /// <summary>
    /// Инициализация обработчика
    /// </summary>
    public RCountAuditObjectsAdapter(string auditSQL)
    {
      m_AuditSQL = auditSQL;
      // Starts at 0 before execution. Load compares the value read after Execute against the
      // maximum.
      m_Count = 0;
    }

    /// <summary>
    /// Выражение фильтрации объектов для получения количества объектов аудита
    /// </summary>
    [RServiceProperty("p_AuditSQL", Direction = ParameterDirection.Input, OutDbType = DbParameterType.LongString, Size = 50000)]
    public string AuditSQL
    {
      get { return m_AuditSQL; }
      set { m_AuditSQL = value; }
    }

    /// <summary>
    /// Количество объектов аудита
    /// </summary>
    [RServiceProperty("p_Count", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Number)]
    public decimal Count
    {
      get { return m_Count; }
      set { m_Count = value; }
    }
  }
  /// <summary>
  /// Обработчик "Сохранение всех объектов аудита по выражению фильтрации"
  /// </summary>
  [RServiceName("AUDIT_OBJECTS.SaveAllAudObjsBySQLExpr", AutoAddErrorParam = true)]
  public class RSaveAllAuditObjectsBySQLAdapter : RExecServiceAdapter
  {
    /// <summary>
    /// The SQL text is sent as p_AuditSQL, and the bool is sent through OnOffFlag as p_OnOffFlag.
    /// </summary>
    private string m_AuditSQL;
    private bool m_OnOffFlag;
    /// <summary>
    /// Инициализация обработчика
    /// </summary>
    public RSaveAllAuditObjectsBySQLAdapter(string auditSQL, bool onOffFlag)
    {
      m_AuditSQL = auditSQL;
      m_OnOffFlag = onOffFlag;
    }

    /// <summary>
    /// Выражение фильтрации объектов аудита
    /// </summary>
    [RServiceProperty("p_AuditSQL", Direction = ParameterDirection.Input, OutDbType = DbParameterType.LongString, Size = 50000)]
    public string AuditSQL
    {
      get { return m_AuditSQL; }
      set { m_AuditSQL = value; }
    }

    /// <summary>
    /// Exposes the bool as a number, so true gives 1 and false gives 0. The setter treats only
    /// exactly 1 as true, so 2 or -1 become false.
    /// </summary>
    [RServiceProperty("p_OnOffFlag", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
    public decimal OnOffFlag
    {
      get { return m_OnOffFlag ? 1 : 0; }
      set { m_OnOffFlag = (value == 1); }
    }
  }

  /// <summary>
  /// Обработчик "Сохранение всех объектов аудита по отчету"
  /// </summary>
  [RServiceName("AUDIT_OBJECTS.SaveAllAudObjsByReport", AutoAddErrorParam = true)]
  public class RSaveAllAuditObjectsByReportAdapter : RExecServiceAdapter
  {
    /// <summary>
    /// The report name, its parameter string and the on/off switch are all passed unchanged to the
    /// service.
    /// </summary>
    private string m_ReportName;
    private string m_Parameters;
    private bool m_OnOffFlag;
    /// <summary>
    /// Инициализация обработчика
    /// </summary>
    public RSaveAllAuditObjectsByReportAdapter(string reportName, string parameters, bool onOffFlag)
    {
      m_ReportName = reportName;
      m_Parameters = parameters;
      m_OnOffFlag = onOffFlag;
    }

    /// <summary>
    /// Имя отчета. Загружается определнный отчет
    /// </summary>
    [RServiceProperty("p_Report", Direction = ParameterDirection.Input, OutDbType = DbParameterType.LongString, Size = 50000)]
    public string ReportName
    {
      get { return m_ReportName; }
      set { m_ReportName = value; }
    }

    /// <summary>
    /// Список параметров отчета через запятую значтком '_'
    /// </summary>
    [RServiceProperty("p_Parameters", Direction = ParameterDirection.Input, OutDbType = DbParameterType.LongString, Size = 50000)]
    public string Parameters
    {
      get { return m_Parameters; }
      set { m_Parameters = value; }
    }

    /// <summary>
    /// Uses the same mapping as the SQL-based adapter: reading yields 1 or 0, and only a set value
    /// of exactly 1 means on.
    /// </summary>
    [RServiceProperty("p_OnOffFlag", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
    public decimal OnOffFlag
    {
      get { return m_OnOffFlag ? 1 : 0; }
      set { m_OnOffFlag = (value == 1); }
    }
  }


  /// <summary>
  /// Обработчик "Количество добавленных объектов аудита"
  /// </summary>
  [RServiceName("AUDIT_OBJECTS.GetCountOfAddedAuditObjects", AutoAddErrorParam = false)]
  public class RCountOfAddedAuditObjectsAdapter : RExecServiceAdapter
  {
    /// <summary>
    /// Unlike RCountAuditObjectsAdapter, this count is scoped by a type ID instead of by SQL text.
    /// </summary>
    private decimal m_TypeID;
    private decimal m_Count;
    /// <summary>
    /// Инициализация обработчика
    /// </summary>
    public RCountOfAddedAuditObjectsAdapter(decimal typeID)
    {
      m_TypeID = typeID;
      // Initial value before the p_Count output is read back.
      m_Count = 0;
    }

    /// <summary>
    /// ИД типа объектов аудита
    /// </summary>
    [RServiceProperty("p_TypeID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
    public decimal TypeID
    {
      get { return m_TypeID; }
      set { m_TypeID = value; }
    }

    /// <summary>
    /// Количество объектов аудита
    /// </summary>
    [RServiceProperty("p_Count", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Number)]
    public decimal Count
    {
      get { return m_Count; }
      set { m_Count = value; }
    }
  }
}
