/*
 * Models a report definition: its query text and stored addition, parameters, result columns,
 * transitions, parameter mappings and output forms. These are loaded from the database or from an
 * export XML, validated, and saved through adapters. Running code goes through GetReport, which
 * hands out one shared, cached instance per short name, while editors take a fresh copy from
 * LoadReport; any report event empties the cache. The query expression is built lazily from the
 * query, columns and parameters, and ResetQueryMetadata must be called after they change. Forms
 * are read only on first access to AllForms, so validation, saving and error lists skip forms that
 * were never read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Xml;
using QUARATOR.Business.Core;
using QUARATOR.Collection.Builder;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Event;
using QUARATOR.Core.OperationEngine;
using QUARATOR.TypeManager;
using QUARATOR.Unity.Core;
using QUARATOR.TypeManager.Report;

namespace QUARATOR.Business.TypeManager.Report
{
    /// <summary>
    /// Отчет: SQL-запрос с параметрами, колонками результата, переходами и формами вывода.
    /// Хранится в R04 (сам отчет), R02 (параметры), R08 (колонки), R11 (переходы),
    /// R05 (формы), R03 (отношения параметров); сохраняется процедурами REPORT_MANAGER.
    /// Загруженные для выполнения отчеты кэшируются по короткому имени до события по типу 616.
    /// </summary>
    public class CydaLixReport : RBaseViewObject, IReport
    {
        /// <summary>
        /// Перевод строки в тексте запроса, как он хранится в базе
        /// </summary>
        public const string CenturaNewLine = "\n";
        /// <summary>
        /// Перевод строки в тексте запроса в программе
        /// </summary>
        public const string CSharpNewLine = "\r\n";
        /// <summary>
        /// Разделитель запроса и его дополнения в хранимом тексте
        /// </summary>
        internal const char QuerySeparator = '¤';

        #region Конструкторы

        public CydaLixReport()
        {
        }

        /// <summary>
        /// A new report starts editable, and its forms count as already read, so AllForms never
        /// queries R05 for a report that has no stored ID.
        /// </summary>
        public CydaLixReport(bool isNew)
            : base(isNew)
        {
            if (isNew)
            {
                ForEdit = true;
                _formsLoaded = true;
            }
        }

        /// <summary>
        /// Only sets the ID; the fields stay empty until Load is called, as LoadReport does.
        /// </summary>
        public CydaLixReport(decimal id)
            : base(id)
        {
        }

        /// <summary>
        /// Every instance carries the Report type ID, the same value OnEvent watches for before
        /// dropping the cache.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            SetTypeID(RObjectStandardTypes.Report);
        }

        #endregion

        #region Кэш отчетов

        /// <summary>
        /// Guards _cache and _eventSubscribed; every read and write of both happens under this
        /// lock.
        /// </summary>
        private static readonly object _cacheLock = new object();
        /// <summary>
        /// Keyed by the short name exactly as passed, with the default case-sensitive comparer, so
        /// "rep" and "REP" would be two entries, each loaded separately.
        /// </summary>
        private static Dictionary<string, CydaLixReport> _cache = new Dictionary<string, CydaLixReport>();
        private static bool _eventSubscribed;

        /// <summary>
        /// Отчет по короткому имени из кэша; при первом обращении загружается из базы.
        /// </summary>
        public static CydaLixReport GetReport(string shortName)
        {
            // A blank name fails with RReportNotFoundException before the lock is taken, so
            // nothing is loaded or cached.
            if (string.IsNullOrWhiteSpace(shortName))
                throw new RReportNotFoundException(shortName);
            lock (_cacheLock)
            {
                // The first lookup of any kind subscribes to environment events once for the
                // class; after that, ResetCache runs on every report event.
                SubscribeOnEvents();
                CydaLixReport report;
                // On a miss the load runs inside the lock, so other callers wait. If the load
                // throws, nothing is cached and the next call tries again.
                if (!_cache.TryGetValue(shortName, out report))
                {
                    report = LoadReport(shortName);
                    // LoadReport leaves the report editable. The shared copy is switched to
                    // ForEdit false before other callers can see it, so its ShortName setter skips
                    // the edit checks.
                    report.ForEdit = false;
                    _cache[shortName] = report;
                }
                return report;
            }
        }

        /// <summary>
        /// Отчет по идентификатору
        /// </summary>
        public static CydaLixReport GetReport(decimal id)
        {
            lock (_cacheLock)
            {
                // The cache is keyed by name, so a lookup by ID scans it. On a miss, the name is
                // resolved outside the lock and the name path locks again.
                foreach (CydaLixReport cached in _cache.Values)
                {
                    if (cached.ID == id)
                        return cached;
                }
            }
            return GetReport(RReportsList.GetShortName(id));
        }

        /// <summary>
        /// Отчет по ссылке: короткому имени, идентификатору или ссылке на объект.
        /// </summary>
        public static CydaLixReport GetReport(object obj)
        {
            // The checks run in this order. A report object is returned as it is, without going
            // through the cache. An object that is both an IReportReference and an
            // IBDObjectReference is looked up by short name.
            CydaLixReport report = obj as CydaLixReport;
            if (report != null)
                return report;
            IReportReference reportReference = obj as IReportReference;
            if (reportReference != null)
                return GetReport(reportReference.ShortName);
            IBDObjectReference reference = obj as IBDObjectReference;
            if (reference != null)
                return GetReport(reference.ID);
            string shortName = obj as string;
            if (shortName != null)
                return GetReport(shortName);
            // Only these four numeric types count as IDs: 12 as an int and 12.0 as a double both
            // become 12m. Anything else, null included, throws with its text, which is empty for
            // null.
            if (obj is decimal || obj is int || obj is long || obj is double)
                return GetReport(Convert.ToDecimal(obj));
            throw new RReportNotFoundException(Convert.ToString(obj));
        }

        /// <summary>
        /// Загружает отчет из базы заново, мимо кэша (для редактирования).
        /// </summary>
        public static CydaLixReport LoadReport(string shortName)
        {
            // Each call builds a new instance that is never put in the cache. ForEdit is set
            // before Load so that the loaded parameters, columns and transitions are created
            // editable too.
            decimal id = RReportsList.GetID(shortName);
            CydaLixReport report = new CydaLixReport(id);
            report.ForEdit = true;
            report.Load();
            return report;
        }

        /// <summary>
        /// Загружает отчет из текста выгрузки (XML отчета).
        /// </summary>
        public static CydaLixReport LoadReportFromRSF(string content)
        {
            // The isNew constructor marks the report editable with its forms already read, so the
            // XML's forms are the only ones it holds.
            CydaLixReport report = new CydaLixReport(true);
            report.GetFromXml(content);
            return report;
        }

        /// <summary>
        /// Очищает кэш отчетов; следующее обращение загрузит отчеты заново.
        /// </summary>
        public static void ResetCache()
        {
            lock (_cacheLock)
            {
                // A new dictionary replaces the old one. Reports already handed out stay usable
                // but are not returned again, and the event subscription is kept.
                _cache = new Dictionary<string, CydaLixReport>();
            }
        }

        private static void SubscribeOnEvents()
        {
            if (_eventSubscribed)
                return;
            _eventSubscribed = true;
            REnvironment.Current.EventManager.OnEvent += OnEvent;
        }

        private static void OnEvent(IEvent e)
        {
            // Any report event, whichever report it concerns, empties the whole cache.
            if (e.ObjectType == RObjectStandardTypes.Report)
                ResetCache();
        }

        #endregion

        #region Строка параметров

        /// <summary>
        /// Строка параметров отчета вида "ИМЯ=значение;ИМЯ2=значение", в которой
        /// значения-списки перечисляются через запятую.
        /// </summary>
        public static string GetParameterString(IEnumerable<INamedValue> parameters)
        {
            // Example: A=1, then a null entry, then B holding the list {x, y}, then C with a null
            // value give "A=1;B=x,y;C=". Null entries add nothing, not even a separator, and null
            // values become empty.
            StringBuilder result = new StringBuilder();
            if (parameters == null)
                return string.Empty;
            foreach (INamedValue parameter in parameters)
            {
                if (parameter == null)
                    continue;
                if (result.Length > 0)
                    result.Append(';');
                result.Append(parameter.Name).Append('=').Append(ValueToString(parameter.Value));
            }
            return result.ToString();
        }

        private static string ValueToString(object value)
        {
            if (value == null || value == DBNull.Value)
                return string.Empty;
            // Strings are handled before IEnumerable because a string enumerates its characters,
            // so "abc" would otherwise come out as "a,b,c".
            if (value is string)
                return (string)value;
            IEnumerable values = value as IEnumerable;
            if (values != null)
            {
                List<string> items = new List<string>();
                // Items go through ValueToString again, so nested lists flatten: {{1, 2}, 3} gives
                // "1,2,3".
                foreach (object item in values)
                    items.Add(ValueToString(item));
                return string.Join(",", items);
            }
            if (value is DateTime)
                return ((DateTime)value).ToString("dd.MM.yyyy HH:mm:ss");
            // The invariant culture keeps the decimal point whatever the user's settings: 1234.5m
            // gives "1234.5", never "1234,5".
            return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Колонки результата запроса, видимые по инструкциям табличной формы, в порядке инструкций.
        /// </summary>
        public static List<DataColumn> GetVisibleColumns(IEnumerable<RXamlBildingInstruction<RReportColumn>> instructions, IEnumerable columns)
        {
            List<DataColumn> result = new List<DataColumn>();
            // If either argument is null, the result is an empty list rather than an exception.
            if (instructions == null || columns == null)
                return result;
            List<DataColumn> all = columns.OfType<DataColumn>().ToList();
            // Only instructions that are both visible and in use count, ordered by Order; OrderBy
            // is stable, so ties keep the instructions' order. Names are matched ignoring case. An
            // instruction with no result column of that name adds nothing, and result columns
            // without an instruction are left out.
            foreach (RXamlBildingInstruction<RReportColumn> instruction in instructions.Where(i => i.IsVisible && i.Using).OrderBy(i => i.Order))
            {
                DataColumn column = all.FirstOrDefault(c => string.Equals(c.ColumnName, instruction.Name, StringComparison.OrdinalIgnoreCase));
                if (column != null)
                    result.Add(column);
            }
            return result;
        }

        #endregion

        #region Свойства отчета

        private string _shortName = string.Empty;
        /// <summary>
        /// Короткое имя, уникальный ключ отчета
        /// </summary>
        [RSavedProperty("", "ShortName")]
        public string ShortName
        {
            get { return _shortName; }
            set
            {
                // Null is stored as empty. The empty and uniqueness checks run only for an
                // editable report, and the uniqueness query excludes the report's own ID, or -1
                // while the report is new. VirtLoad writes _shortName directly to avoid these
                // checks, and ValidateProp reassigns the property to run them again.
                _shortName = value ?? string.Empty;
                if (ForEdit)
                {
                    if (string.IsNullOrWhiteSpace(_shortName))
                        AddError("ShortName", "Empty", true, "Краткое имя отчета не может быть пустым");
                    else
                        RemoveError("ShortName", "Empty");
                    if (RReportsList.ExistShortName(_shortName, New ? -1 : ID))
                        AddError("ShortName", "Unique", true, "Отчет с таким кратким именем уже есть");
                    else
                        RemoveError("ShortName", "Unique");
                }
                NotifyPropertyChanged("ShortName");
            }
        }

        /// <summary>
        /// Короткое имя, под которым отчет был загружен
        /// </summary>
        public string InitialShortName { get; private set; }

        private string _query = string.Empty;
        /// <summary>
        /// Текст SQL-запроса
        /// </summary>
        [RSavedProperty("", "Query")]
        public string Query
        {
            get { return _query; }
            set
            {
                _query = value ?? string.Empty;
                // Changing the query drops the built expression and the last result columns; both
                // are rebuilt on demand.
                ResetQueryMetadata();
                NotifyPropertyChanged("Query");
            }
        }

        private string _queryAddition = string.Empty;
        /// <summary>
        /// Дополнение запроса, хранимое вместе с ним после разделителя
        /// </summary>
        public string queryAddition
        {
            get { return _queryAddition; }
            // Unlike Query, setting the addition does not reset the query metadata.
            set { _queryAddition = value ?? string.Empty; }
        }

        [RSavedProperty("", "Author")]
        public string Author { get; set; }

        [RSavedProperty("", "GroupName")]
        public string GroupName { get; set; }

        [RSavedProperty("", "Version")]
        public string Version { get; set; }

        [RSavedProperty("", "Tag")]
        public long Tag { get; set; }

        [RSavedProperty("", "Description")]
        public string Description { get; set; }

        private RReportFlags _flags;
        [RSavedProperty("", "Flags")]
        public RReportFlags Flags
        {
            get { return _flags; }
            set
            {
                _flags = value;
                NotifyPropertyChanged("Flags");
                // IsStandard is read from _flags, so it is announced with every Flags change.
                NotifyPropertyChanged("IsStandard");
            }
        }

        /// <summary>
        /// Стандартный отчет (поставляется с системой)
        /// </summary>
        public bool IsStandard
        {
            get { return (_flags & RReportFlags.IsStandard) != 0; }
            set
            {
                // Goes through Flags so that both notifications fire. Other bits are kept: setting
                // false clears only the IsStandard bit.
                Flags = value ? _flags | RReportFlags.IsStandard : _flags & ~RReportFlags.IsStandard;
            }
        }

        [RSavedProperty("", "ReportType")]
        public RReportType ReportType { get; set; }

        /// <summary>
        /// Тип объектов, которые возвращает отчет
        /// </summary>
        [RSavedProperty("", "BaseTypeID")]
        public decimal BaseTypeID { get; set; }

        /// <summary>
        /// Дерево выбора форм
        /// </summary>
        [RSavedProperty("", "FormTreeID")]
        public decimal FormTreeID { get; set; }

        /// <summary>
        /// Ограничение количества строк выборки; null - без ограничения
        /// </summary>
        [RSavedProperty("", "FetchCount")]
        public int? FetchCount { get; set; }

        /// <summary>
        /// Колонка, по значению которой результат делится на файлы
        /// </summary>
        public string FileDivisionColumnName
        {
            get
            {
                // The first non-deleted column marked IsFileName wins. With none, the name is
                // empty and FileDivisionEnabled is false.
                RReportColumn column = Columns.FirstOrDefault(c => !c.Deleted && c.IsFileName);
                return column == null ? string.Empty : column.Name;
            }
        }

        /// <summary>
        /// Whether a column marks the file each row of the result goes to
        /// </summary>
        public bool FileDivisionEnabled
        {
            get { return !string.IsNullOrEmpty(FileDivisionColumnName); }
        }

        /// <summary>
        /// Пары [псевдоним, заглавие] колонок, заглавия которых повторяются
        /// </summary>
        public Dictionary<string, string> PairsNamesColumnsCollection
        {
            get
            {
                Dictionary<string, string> result = new Dictionary<string, string>();
                List<RReportColumn> columns = Columns.Where(c => !c.Deleted).ToList();
                foreach (RReportColumn column in columns)
                {
                    // Example: non-deleted columns A and B captioned "Sum" and C captioned "Date"
                    // give {A: Sum, B: Sum}. Deleted columns neither count nor appear.
                    if (columns.Count(c => c.Caption == column.Caption) > 1)
                        result[column.Name] = column.Caption;
                }
                return result;
            }
        }

        /// <summary>
        /// Отчет загружается; пока это так, дочерние объекты не проверяют поля.
        /// </summary>
        public bool IsLoading { get; private set; }

        /// <summary>
        /// Право пользователя на выполнение отчета
        /// </summary>
        public bool HasRight
        {
            // Asked anew on every read; nothing is cached.
            get { return QUARATOR.Core.Security.RightsHelper.HasRight(this); }
        }

        private IObjectContextMenues _reportContextMenues;
        /// <summary>
        /// Контекстные меню строк результата; читаются при первом обращении.
        /// </summary>
        public IObjectContextMenues ReportContextMenues
        {
            get
            {
                if (_reportContextMenues == null)
                {
                    // Built on the first read and then kept. Its ObjectID is the report ID at that
                    // moment, so menus read while the report is new keep that ID after a later
                    // save, and a new report's menus are never loaded from the database.
                    IObjectContextMenues menues = ServiceLocator.Instance.Resolve<IObjectContextMenues>();
                    menues.ObjectID = ID;
                    menues.ObjectTypeID = (decimal)(long)RObjectStandardTypes.Report;
                    if (!New)
                        menues.Load();
                    _reportContextMenues = menues;
                }
                return _reportContextMenues;
            }
        }

        #endregion

        #region Дочерние коллекции

        private RBaseViewObjCollection<RReportParameter> _parameters;
        /// <summary>
        /// Each child collection is created on first read and is never null afterwards; the other
        /// collection getters work the same way.
        /// </summary>
        public RBaseViewObjCollection<RReportParameter> Parameters
        {
            get
            {
                if (_parameters == null)
                    _parameters = new RBaseViewObjCollection<RReportParameter>();
                return _parameters;
            }
        }

        private RBaseViewObjCollection<RReportColumn> _columns;
        public RBaseViewObjCollection<RReportColumn> Columns
        {
            get
            {
                if (_columns == null)
                    _columns = new RBaseViewObjCollection<RReportColumn>();
                return _columns;
            }
        }

        private RBaseViewObjCollection<RReportTransition> _transitions;
        public RBaseViewObjCollection<RReportTransition> Transitions
        {
            get
            {
                if (_transitions == null)
                    _transitions = new RBaseViewObjCollection<RReportTransition>();
                return _transitions;
            }
        }

        private RBaseViewObjCollection<RReportReportMapping> _reportParamMappingCollection;
        /// <summary>
        /// Маппинги параметров отчета - результата запроса
        /// </summary>
        public RBaseViewObjCollection<RReportReportMapping> ReportParamMappingCollection
        {
            get
            {
                if (_reportParamMappingCollection == null)
                    _reportParamMappingCollection = new RBaseViewObjCollection<RReportReportMapping>();
                return _reportParamMappingCollection;
            }
        }

        private bool _formsLoaded;
        /// <summary>
        /// Формы уже прочитаны из базы
        /// </summary>
        internal bool formsLoaded
        {
            get { return _formsLoaded; }
        }

        private RReporFormCollection _forms;
        /// <summary>
        /// Все формы отчета; читаются из базы при первом обращении.
        /// </summary>
        public RReporFormCollection AllForms
        {
            get
            {
                if (_forms == null)
                    _forms = new RReporFormCollection(this);
                if (!_formsLoaded && !New)
                {
                    // _formsLoaded is set before LoadForms runs, so a read of AllForms during
                    // loading does not start a second load, and a failed load is not retried. New
                    // reports have no stored forms to read.
                    _formsLoaded = true;
                    LoadForms();
                }
                return _forms;
            }
        }

        /// <summary>
        /// Неудаленные формы отчета
        /// </summary>
        public List<RReportForm> Forms
        {
            // Builds a new list on each read, so adding to or removing from it does not change the
            // report's forms.
            get { return AllForms.Where(f => !f.Deleted).ToList(); }
        }

        #endregion

        #region Запрос

        private CydaLixQueryExpression _sqlExpression;
        /// <summary>
        /// Запрос отчета с метаданными параметров и колонками объекта
        /// </summary>
        public ISqlQueryExpression SqlExpression
        {
            get
            {
                if (_sqlExpression == null)
                {
                    // Built from the current Query, Name and BaseTypeID, the first non-deleted
                    // columns marked IsObjectID and IsObjectType, and the non-deleted parameters
                    // in OrderNumber order. Edits made directly to those objects are not seen
                    // until ResetQueryMetadata or ResetParameterMetadata clears the cache.
                    CydaLixQueryExpression expression = new CydaLixQueryExpression(Query);
                    expression.Name = Name;
                    expression.BaseTypeID = (long)BaseTypeID;
                    RReportColumn idColumn = Columns.FirstOrDefault(c => !c.Deleted && c.IsObjectID);
                    if (idColumn != null)
                        expression.ObjectIDColumnName = idColumn.Name;
                    RReportColumn typeColumn = Columns.FirstOrDefault(c => !c.Deleted && c.IsObjectType);
                    if (typeColumn != null)
                        expression.TypeIDColumnName = typeColumn.Name;
                    foreach (RReportParameter parameter in Parameters.Where(p => !p.Deleted).OrderBy(p => p.OrderNumber))
                        expression.Parameters.Add(parameter.ParameterMetaData);
                    _sqlExpression = expression;
                }
                return _sqlExpression;
            }
        }

        /// <summary>
        /// Сбрасывает построенный запрос; он строится заново при следующем обращении.
        /// </summary>
        public void ResetQueryMetadata()
        {
            _sqlExpression = null;
            _sqlQueryColumnCollection = null;
        }

        /// <summary>
        /// Перестраивает метаданные всех параметров по их выражениям.
        /// </summary>
        public void ResetParameterMetadata()
        {
            // Deleted parameters are rebuilt as well; only SqlExpression leaves them out.
            foreach (RReportParameter parameter in Parameters)
                parameter.SetParameterMetadata();
            ResetQueryMetadata();
        }

        private DataColumnCollection _sqlQueryColumnCollection;
        /// <summary>
        /// Колонки результата запроса, полученные при последнем его выполнении
        /// </summary>
        public DataColumnCollection SqlQueryColumnCollection
        {
            // Null until a successful UpdateSqlColumnCollection, and null again after any
            // ResetQueryMetadata.
            get { return _sqlQueryColumnCollection; }
        }

        /// <summary>
        /// Коллекция последнего выполнения запроса
        /// </summary>
        public QUARATOR.Collection.CYDALIXCollection CollDiscr { get; private set; }

        public bool UpdateSqlColumnCollection(bool showError, bool resetMetadata)
        {
            // Runs the query with a fresh collection and withDefaultValues false.
            return UpdateSqlColumnCollection(showError, resetMetadata, new QUARATOR.Collection.CYDALIXCollection(this), false);
        }

        /// <summary>
        /// Выполняет запрос коллекцией collection и запоминает колонки результата. Ложь - запрос
        /// пуст или не выполнился (исключение остается в collection.FillException).
        /// </summary>
        public bool UpdateSqlColumnCollection(bool showError, bool resetMetadata, QUARATOR.Collection.CYDALIXCollection collection, bool withDefaultValues)
        {
            if (resetMetadata)
            {
                // Metadata is rebuilt first so the run uses the current parameter expressions;
                // this also clears the columns kept from the last run.
                ResetParameterMetadata();
            }
            if (string.IsNullOrWhiteSpace(Query))
            {
                // An empty query leaves CollDiscr as it was and clears the columns.
                _sqlQueryColumnCollection = null;
                return false;
            }
            // CollDiscr is set before the run, so after a failure it still holds the collection
            // that failed, with its FillException.
            CollDiscr = collection;
            try
            {
                XamlBuilder.SetCollectionCollumn(collection, !showError);
            }
            catch (Exception ex)
            {
                if (showError)
                    REnvironment.Current.ShowExceptionMessage(ex);
                // On an exception, the columns from an earlier run stay as they were unless
                // resetMetadata cleared them above.
                return false;
            }
            if (collection.FillException != null)
            {
                if (showError)
                    REnvironment.Current.ShowExceptionMessage(collection.FillException);
                return false;
            }
            _sqlQueryColumnCollection = collection.Columns;
            // True only when the collection came back with a column collection, which then becomes
            // SqlQueryColumnCollection.
            return _sqlQueryColumnCollection != null;
        }

        /// <summary>
        /// Добавляет колонки для полей результата, которых еще нет среди колонок отчета.
        /// </summary>
        public void AutoGenerateColumns(QUARATOR.Collection.CYDALIXCollection collection)
        {
            if (collection == null)
            {
                collection = new QUARATOR.Collection.CYDALIXCollection(this);
            }
            // Errors are always shown here; if the run fails, no columns are added.
            if (!UpdateSqlColumnCollection(true, false, collection, true))
                return;
            // AddColumn resets the query metadata and so sets _sqlQueryColumnCollection to null.
            // The loop is unaffected because foreach already holds the collection, but after any
            // addition SqlQueryColumnCollection reads null.
            foreach (DataColumn dataColumn in _sqlQueryColumnCollection)
            {
                // A result field is skipped when a non-deleted column already has its name,
                // ignoring case; a deleted column of the same name does not stop a new one.
                if (Columns.Any(c => !c.Deleted && string.Equals(c.Name, dataColumn.ColumnName, StringComparison.OrdinalIgnoreCase)))
                    continue;
                RReportColumn column = AddColumn(Columns.Count);
                column.Name = dataColumn.ColumnName;
                column.Caption = dataColumn.ColumnName;
                // Only DateTime and string are told apart; every other type, bool included,
                // becomes Number.
                if (dataColumn.DataType == typeof(DateTime))
                    column.ColumnType = CydaLixType.Date;
                else if (dataColumn.DataType == typeof(string))
                    column.ColumnType = CydaLixType.String;
                else
                    column.ColumnType = CydaLixType.Number;
            }
        }

        #endregion

        #region Редактирование состава

        /// <summary>
        /// Добавляет новый параметр в позицию index и перенумеровывает параметры.
        /// </summary>
        public RReportParameter AddParameter(int index)
        {
            RReportParameter parameter = new RReportParameter(this);
            parameter.ForEdit = ForEdit;
            // The index is clamped: with four parameters, -3 inserts first and 99 appends at
            // position 4. The parameter takes the report's ForEdit, and the query metadata is
            // reset so SqlExpression picks it up.
            Parameters.Insert(Math.Max(0, Math.Min(index, Parameters.Count)), parameter);
            Parameters.ReorderObjects();
            ResetQueryMetadata();
            return parameter;
        }

        /// <summary>
        /// Добавляет общий параметр (параметр отчета 0) с идентификатором generalId.
        /// </summary>
        public RReportParameter AddGeneralParameter(decimal generalId)
        {
            // Appended after all existing parameters, then flagged as general with its ID.
            RReportParameter parameter = AddParameter(Parameters.Count);
            parameter.GeneralId = generalId;
            parameter.IsGeneral = true;
            return parameter;
        }

        /// <summary>
        /// Добавляет новую колонку в позицию index и перенумеровывает колонки.
        /// </summary>
        public RReportColumn AddColumn(int index)
        {
            RReportColumn column = new RReportColumn(this);
            column.ForEdit = ForEdit;
            // Uses the same clamping as AddParameter; passing Columns.Count appends, as
            // AutoGenerateColumns does.
            Columns.Insert(Math.Max(0, Math.Min(index, Columns.Count)), column);
            Columns.ReorderObjects();
            ResetQueryMetadata();
            return column;
        }

        public void AddForm(RReportForm form)
        {
            // Going through AllForms reads the stored forms first, so SetDefaultForm sees the
            // whole set.
            AllForms.Add(form);
            AllForms.SetDefaultForm();
        }

        /// <summary>
        /// Назначает формы по умолчанию вместо удаленных.
        /// </summary>
        public void AnyFormDeleted()
        {
            AllForms.SetDefaultForm();
        }

        /// <summary>
        /// Снимает ошибки проверки с удаленных параметров и колонок: их проверки больше не
        /// действуют.
        /// </summary>
        public void DeleteCheckers()
        {
            // Only deleted children lose their errors; non-deleted ones keep theirs until they are
            // validated again. The notification makes views reread AllErrorsAndWarnings.
            foreach (RReportParameter parameter in Parameters.Where(p => p.Deleted))
                parameter.ErrorsDictionry.Clear();
            foreach (RReportColumn column in Columns.Where(c => c.Deleted))
                column.ErrorsDictionry.Clear();
            NotifyPropertyChanged("AllErrorsAndWarnings");
        }

        /// <summary>
        /// Marks deleted the mappings whose report parameter is no longer one of the report's
        /// parameters, and puts the others under their parameters, where the editor and the
        /// running report look for them; the report's own collection is the one saved.
        /// </summary>
        public void RefreshReportMapping()
        {
            // Iterates over a copy because mappings are marked deleted along the way. Example: a
            // mapping whose parameter is deleted, or is not among Parameters at all, is marked
            // deleted and then left out of every parameter's list.
            foreach (RReportReportMapping mapping in ReportParamMappingCollection.ToList())
            {
                if (!mapping.Deleted && !Parameters.Any(p => !p.Deleted && p == mapping.Parameter))
                    mapping.Deleted = true;
            }
            // Each parameter's list is rebuilt from scratch. Deleted parameters are included and
            // get an empty list; parameters without a list are skipped.
            foreach (RReportParameter parameter in Parameters.Where(p => p.ReportParamMappingCollection != null))
            {
                parameter.ReportParamMappingCollection.Clear();
                parameter.ReportParamMappingCollection.AddRange(ReportParamMappingCollection.Where(m => !m.Deleted && m.Parameter == parameter));
            }
            NotifyPropertyChanged("ReportParamMappingCollection");
        }

        /// <summary>
        /// Оповещает об изменении групп параметров.
        /// </summary>
        public void RefrechParameterGroupCollection()
        {
            // Only raises the notification; nothing is recomputed here.
            NotifyPropertyChanged("ParameterGroupCollection");
        }

        /// <summary>
        /// Объединяет переходы отчета с переходами отчета source: переходы source, которых
        /// в отчете нет (по имени и цели), копируются в отчет. В result попадает каждый переход
        /// отчета с признаком: есть в обоих, только в отчете или взят из source.
        /// </summary>
        public void MergeTransitions(CydaLixReport source, List<Tuple<RMergingResultFlag, RReportTransition, decimal?, string>> result)
        {
            // With no source, nothing is added to result; otherwise result must not be null.
            if (source == null)
                return;
            List<RReportTransition> matched = new List<RReportTransition>();
            foreach (RReportTransition transition in Transitions.Where(t => !t.Deleted).ToList())
            {
                // matched stops one source transition from pairing twice. With two "Go"
                // transitions to the same target here and one in source, the first is NoDif and
                // the second FromXml.
                RReportTransition same = source.Transitions.FirstOrDefault(t => !t.Deleted && !matched.Contains(t)
                    && t.Name == transition.Name && t.Target == transition.Target);
                if (same != null)
                {
                    matched.Add(same);
                    result.Add(Tuple.Create(RMergingResultFlag.NoDif, transition, (decimal?)same.ID, transition.Name));
                }
                else
                {
                    result.Add(Tuple.Create(RMergingResultFlag.FromXml, transition, (decimal?)null, transition.Name + ": нет в базе"));
                }
            }
            foreach (RReportTransition transition in source.Transitions.Where(t => !t.Deleted && !matched.Contains(t)))
            {
                // Each transition type must have a constructor that takes this report. The copy is
                // made by writing the source transition to XML and reading it back, and it is
                // marked New so that it is inserted on save.
                RReportTransition copy = (RReportTransition)Activator.CreateInstance(transition.GetType(), this);
                copy.LoadFromXML(transition.AppendToXML(null));
                copy.New = true;
                Transitions.Add(copy);
                // The tuple holds the copy in this report together with the source transition's
                // ID.
                result.Add(Tuple.Create(RMergingResultFlag.FromBase, copy, (decimal?)transition.ID, transition.Name + ": взят из базы"));
            }
            // Renumbers after the copies were appended at the end.
            Transitions.ReorderObjects();
        }

        #endregion

        #region Формы

        private void LoadForms()
        {
            // Uses a pooled provider of its own, disposed at the end, because forms are read
            // outside Load.
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                RBaseCommand command = new RBaseCommand("select * from R05 where R05RTCD = :ID order by R05NAME");
                command.Parameters.Add("ID", ID);
                using (IDataReader reader = provider.ExecuteReader(command.SQL, command.Parameters))
                {
                    while (reader.Read())
                    {
                        // Forms arrive in R05NAME order, and CreateForm picks each form's kind
                        // from R05FLAG. Each form is added to _forms directly; AllForms creates
                        // _forms before calling this method.
                        RReportForm form = CreateForm(RReportForm.getMask(reader["R05FLAG"]));
                        form.ForEdit = ForEdit;
                        form.Load(reader);
                        _forms.Add(form);
                    }
                }
            }
        }

        /// <summary>
        /// Форма того вида, который задан флагами
        /// </summary>
        internal RReportForm CreateForm(RReportFormFlags flags)
        {
            // Bits are tested in this fixed order and the first match wins, so flags with both
            // XamlTable and WordTemplate make a table form. With none of the tested bits set,
            // NoBits included, an RReportOpenOfficeTemplateForm is made.
            if ((flags & RReportFormFlags.XamlTable) != 0)
                return new RReportTableForm(this);
            if ((flags & RReportFormFlags.XamlForm) != 0)
                return new RReportFormForm(this);
            if ((flags & RReportFormFlags.XamlFilter) != 0)
                return new RReportFilterForm(this);
            if ((flags & RReportFormFlags.WordTemplate) != 0)
                return new RReportWordTemplateForm(this);
            if ((flags & RReportFormFlags.CrystalTemplate) != 0)
                return new RReportCrystalTemplateForm(this);
            if ((flags & RReportFormFlags.ExcelTemplate) != 0)
                return new RReportExcelTemplateForm(this);
            if ((flags & RReportFormFlags.GuptaTemplate) != 0)
                return new RReportGuptaTemplateForm(this);
            return new RReportOpenOfficeTemplateForm(this);
        }

        /// <summary>
        /// The kind bits; GetFormsEnabled ignores every other bit of its flags argument when
        /// filtering by kind.
        /// </summary>
        private const RReportFormFlags FormKindFlags = RReportFormFlags.XamlTable | RReportFormFlags.XamlFilter |
            RReportFormFlags.XamlForm | RReportFormFlags.FileTemplate | RReportFormFlags.WordTemplate |
            RReportFormFlags.CrystalTemplate | RReportFormFlags.ExcelTemplate | RReportFormFlags.GuptaTemplate |
            RReportFormFlags.OpenOfficeTemplate;

        /// <summary>
        /// The report's enabled forms (not deleted, active and, where the report has a form
        /// selection tree, chosen by it, also by the parameters given), the default ones first.
        /// </summary>
        public IList<RReportForm> GetFormsEnabled(IScriptState scriptState, bool forTest, IEnumerable<INamedValue> parameters)
        {
            // Passes NoBits, so forms of every kind are returned.
            return GetFormsEnabled(scriptState, forTest, RReportFormFlags.NoBits, parameters);
        }

        /// <summary>
        /// The same, the form selection tree given no parameters; where flags hold form kinds,
        /// only forms of those kinds.
        /// </summary>
        public IList<RReportForm> GetFormsEnabled(IScriptState scriptState, bool forTest, RReportFormFlags flags)
        {
            // Passes null parameters, so the tree sees only the user, script and IsDebug values.
            return GetFormsEnabled(scriptState, forTest, flags, null);
        }

        private RReportFormSelector _formSelector;

        /// <summary>
        /// The same; where the report has a form selection tree, only the forms it chooses by the
        /// user, the script's operation and phase, the debug flag (a test run) and the parameters.
        /// </summary>
        private IList<RReportForm> GetFormsEnabled(IScriptState scriptState, bool forTest, RReportFormFlags flags, IEnumerable<INamedValue> parameters)
        {
            IList<IBDObjectReference> chosen = null;
            if (FormTreeID != 0)
            {
                // The caller's values are copied, never changed. The user, the script's operation
                // and phase IDs and types (when there is a script state) and IsDebug are added
                // under fixed names for the tree's conditions.
                List<INamedValue> values = parameters == null ? new List<INamedValue>() : parameters.ToList();
                values.Add(new NamedValue(REnvironment.Current.User.ID, "User"));
                if (scriptState != null)
                {
                    values.Add(new NamedValue(scriptState.OPID, "OPID"));
                    values.Add(new NamedValue(scriptState.OPTP, "OPTP"));
                    values.Add(new NamedValue(scriptState.PHTP, "PHTP"));
                    values.Add(new NamedValue(scriptState.PHID, "PHID"));
                }
                values.Add(new NamedValue(forTest, "IsDebug"));
                // The selector is created on first use and reused for later calls.
                if (_formSelector == null)
                    _formSelector = new RReportFormSelector(this);
                chosen = _formSelector.ConditionTree.Execute(values);
            }
            // Example: flags of XamlFilter keep only forms whose Flags include XamlFilter, while
            // NoBits, or flags with only non-kind bits, keep every kind.
            RReportFormFlags kinds = flags & FormKindFlags;
            List<RReportForm> result = new List<RReportForm>();
            foreach (RReportForm form in AllForms)
            {
                // Deleted and inactive forms are always dropped; the tree's choice applies only
                // when FormTreeID is set.
                if (form.Deleted || form.IsInactive || (chosen != null && !chosen.Contains(form)))
                    continue;
                if (kinds != RReportFormFlags.NoBits && (form.Flags & kinds) == 0)
                    continue;
                // Default forms are put at the front one by one, so several defaults come out in
                // reverse: A (default), B, C (default) in AllForms give C, A, B.
                if (form.IsDefault)
                    result.Insert(0, form);
                else
                    result.Add(form);
            }
            return result;
        }

        /// <summary>
        /// Действующая форма вида flags: по умолчанию, иначе первая; null, если таких нет.
        /// </summary>
        public RReportForm GetDefaultOrFirstPresentetionForm(IScriptState scriptState, bool forTest, RReportFormFlags flags, IEnumerable<INamedValue> parameters)
        {
            // Defaults sort first in GetFormsEnabled, so this is a default form whenever one is
            // enabled.
            return GetFormsEnabled(scriptState, forTest, flags, parameters).FirstOrDefault();
        }

        /// <summary>
        /// Форма вывода по имени; без имени - табличная форма по умолчанию.
        /// </summary>
        public RReportForm GetPresentationFrom(string name, IScriptState scriptState, RReportFormFlags flags)
        {
            // A blank name returns the first enabled ReportTable form for the given script state,
            // not as a test run and with no parameters, or null. A named lookup ignores IsInactive
            // and the selection tree, and throws when no non-deleted form has exactly that name.
            if (string.IsNullOrWhiteSpace(name))
                return GetDefaultOrFirstPresentetionForm(scriptState, false, RReportFormFlags.ReportTable, null);
            RReportForm form = AllForms.FirstOrDefault(f => !f.Deleted && f.Name == name);
            if (form == null)
                throw new Exception(string.Format("В отчете \"{0}\" не найдена форма с именем \"{1}\".", ShortName, name));
            return form;
        }

        /// <summary>
        /// XAML фильтра с именем name
        /// </summary>
        public string GetFilterXaml(string name)
        {
            // Throws when there is no such filter or when the form found is not an
            // RReportXamlForm.
            RReportXamlForm form = FormHelper.FindByNameAndType(AllForms, name, RReportFormFlags.XamlFilter) as RReportXamlForm;
            if (form == null)
                throw new Exception(string.Format("В отчете \"{0}\" не найден фильтр с именем \"{1}\".", ShortName, name));
            return form.Xaml;
        }

        /// <summary>
        /// Действующий фильтр отчета: по умолчанию, иначе первый; null, если фильтров нет.
        /// </summary>
        public RReportXamlForm GetDefaultFilterForm()
        {
            return AllForms.ByType(RReportFormFlags.XamlFilter).FirstOrDefault() as RReportXamlForm;
        }

        /// <summary>
        /// The enabled filter form: the default one, else the first; null if there is none.
        /// </summary>
        public RReportForm GetDefaultOrFirstFilterForm(IScriptState scriptState, bool forTest)
        {
            return GetFormsEnabled(scriptState, forTest, RReportFormFlags.XamlFilter).FirstOrDefault();
        }

        /// <summary>
        /// The enabled parameter input form: the default one, else the first; null if there is none.
        /// </summary>
        public RReportForm GetDefaultOrFirstInputForm(IScriptState scriptState, bool forTest, IEnumerable<INamedValue> parameters)
        {
            return GetFormsEnabled(scriptState, forTest, RReportFormFlags.XamlForm, parameters).FirstOrDefault();
        }

        /// <summary>
        /// Фильтр с именем name; null, если его нет.
        /// </summary>
        public RReportXamlForm GetFilterForm(string name)
        {
            return AllForms.FindByNameAndType(name, RReportFormFlags.XamlFilter) as RReportXamlForm;
        }

        /// <summary>
        /// Действующая форма ввода параметров: по умолчанию, иначе первая; null, если форм нет.
        /// </summary>
        public RReportXamlForm GetDefaultInputForm()
        {
            return AllForms.ByType(RReportFormFlags.XamlForm).FirstOrDefault() as RReportXamlForm;
        }

        /// <summary>
        /// Форма ввода параметров с именем name; null, если ее нет.
        /// </summary>
        public RReportXamlForm GetInputForm(string name)
        {
            return AllForms.FindByNameAndType(name, RReportFormFlags.XamlForm) as RReportXamlForm;
        }

        /// <summary>
        /// XAML фильтра, построенный по параметрам отчета
        /// </summary>
        public string GetDefaultFilterXAML()
        {
            // Deleted parameters are left out; the second argument is the only difference from
            // GetDefaultFormXAML.
            return XamlBuilder.XamlFilterContent(Parameters.Where(p => !p.Deleted).Cast<IReportParameter>(), true);
        }

        /// <summary>
        /// XAML формы ввода, построенный по параметрам отчета
        /// </summary>
        public string GetDefaultFormXAML()
        {
            return XamlBuilder.XamlFilterContent(Parameters.Where(p => !p.Deleted).Cast<IReportParameter>(), false);
        }

        /// <summary>
        /// XAML таблицы, построенный по колонкам отчета
        /// </summary>
        public string GetDefaultTableFormXAML()
        {
            // The layout comes from a new table form that is never added to the report.
            return XamlBuilder.CreateXamlTable(new RReportTableForm(this));
        }

        private string GetXamlOfDefault(RReportFormFlags kind, Func<string> byDefault)
        {
            // Only the first form of the kind is looked at. When it is inactive or its XAML is
            // blank, XAML generated from the parameters or columns is returned, even if a later
            // form of that kind would do.
            RReportXamlForm form = FormHelper.FindFirstByType(AllForms, kind) as RReportXamlForm;
            if (form != null && !form.IsInactive && !string.IsNullOrWhiteSpace(form.Xaml))
                return form.Xaml;
            return byDefault();
        }

        public string AnyFilterXAML
        {
            get { return GetXamlOfDefault(RReportFormFlags.XamlFilter, GetDefaultFilterXAML); }
        }

        public string AnyFormXAML
        {
            get { return GetXamlOfDefault(RReportFormFlags.XamlForm, GetDefaultFormXAML); }
        }

        public string AnyTableFormXAML
        {
            get { return GetXamlOfDefault(RReportFormFlags.XamlTable, GetDefaultTableFormXAML); }
        }

        #endregion

        #region Проверка

        /// <summary>
        /// Ошибки и предупреждения отчета и всех его частей
        /// </summary>
        public List<RErrorData> AllErrorsAndWarnings
        {
            get
            {
                List<RErrorData> result = GetErrorsAndWarnings();
                result.AddRange(Parameters.ErrorsAndWarnings);
                result.AddRange(Columns.ErrorsAndWarnings);
                result.AddRange(Transitions.ErrorsAndWarnings);
                // Forms count only once they have been read, so this getter never triggers a read
                // of R05.
                if (_forms != null)
                    result.AddRange(_forms.ErrorsAndWarnings);
                return result;
            }
        }

        public override void ValidateProp()
        {
            // Name is checked on every validation, whatever ForEdit says.
            if (string.IsNullOrWhiteSpace(Name))
                AddError("Name", "Empty", true, "Имя отчета не может быть пустым");
            else
                RemoveError("Name", "Empty");
            // Reassigning runs the setter again, which repeats the empty and uniqueness checks for
            // an editable report and raises PropertyChanged.
            ShortName = ShortName;
            foreach (RReportParameter parameter in Parameters.Where(p => !p.Deleted))
                parameter.ValidateProp();
            foreach (RReportColumn column in Columns.Where(c => !c.Deleted))
                column.ValidateProp();
        }

        public override bool OldValidate()
        {
            ValidateProp();
            bool result = base.OldValidate();
            // &= does not short-circuit, so every collection is validated and reports its errors
            // even after an earlier one has failed.
            result &= Parameters.Validate();
            result &= Columns.Validate();
            result &= Transitions.Validate();
            if (_forms != null)
                result &= _forms.Validate();
            return result;
        }

        #endregion

        #region Загрузка

        protected override void VirtLoad(IRSaveProvider provider)
        {
            // IsLoading stays true while the children load too, and finally clears it even when
            // loading throws.
            IsLoading = true;
            try
            {
                RBaseCommand command = new RBaseCommand("select * from R04 where R04RTCD = :ID");
                command.Parameters.Add("ID", ID);
                using (IDataReader reader = provider.ExecuteReader(command.SQL, command.Parameters))
                {
                    // A missing R04 row throws, with the ID as text.
                    if (!reader.Read())
                        throw new RReportNotFoundException(ID.ToString());
                    VirtLoad(reader);
                }
                // The children are read after the report row's reader is closed.
                LoadChildren(provider);
            }
            finally
            {
                IsLoading = false;
            }
        }

        protected override void VirtLoad(IDataRecord row)
        {
            // Fields are assigned directly or through plain setters; _shortName and _flags bypass
            // the edit checks and notifications of their properties.
            SetID(Convert.ToDecimal(row["R04RTCD"]));
            Name = GetString(row, "R04NAME");
            _shortName = GetString(row, "R04RNSM");
            InitialShortName = _shortName;
            Author = GetString(row, "R04CRET");
            GroupName = GetString(row, "R04RTYP");
            Version = GetString(row, "R04LMDF");
            object value = row["R04TAGO"];
            // A NULL in Tag, Flags, ReportType, BaseTypeID, FetchCount or FormTreeID leaves that
            // property as it was rather than resetting it to a default.
            if (value != DBNull.Value)
                Tag = Convert.ToInt64(value);
            value = row["R04FLAG"];
            if (value != DBNull.Value)
                _flags = (RReportFlags)(uint)Convert.ToInt64(value);
            value = row["R04TYPE"];
            if (value != DBNull.Value)
                ReportType = (RReportType)Convert.ToInt32(value);
            value = row["R04MBID"];
            if (value != DBNull.Value)
                BaseTypeID = Convert.ToDecimal(value);
            value = row["R04FNCN"];
            if (value != DBNull.Value)
                FetchCount = Convert.ToInt32(value);
            value = row["R04TREE"];
            if (value != DBNull.Value)
                FormTreeID = Convert.ToDecimal(value);
            Description = GetString(row, "R04DESC");
            SetStoredQuery(GetString(row, "R04QURY"));
            // New false tells VirtSave not to take an ID from the adapter.
            New = false;
        }

        private static string GetString(IDataRecord row, string column)
        {
            object value = row[column];
            // NULL becomes an empty string, so these text fields are never null after a load.
            return value == DBNull.Value ? string.Empty : Convert.ToString(value);
        }

        /// <summary>
        /// Разбирает хранимый текст "запрос¤дополнение".
        /// </summary>
        internal void SetStoredQuery(string stored)
        {
            // Both line endings become CRLF without doubling: "a\r\nb\nc" turns into "a\nb\nc" and
            // then into "a\r\nb\r\nc".
            string text = (stored ?? string.Empty).Replace(CSharpNewLine, CenturaNewLine).Replace(CenturaNewLine, CSharpNewLine);
            int separator = text.IndexOf(QuerySeparator);
            // Only the first ¤ splits: "select 1¤x¤y" gives the query "select 1" and the addition
            // "x¤y". Without a ¤, the addition is empty.
            if (separator < 0)
            {
                _query = text;
                _queryAddition = string.Empty;
            }
            else
            {
                _query = text.Substring(0, separator);
                _queryAddition = text.Substring(separator + 1);
            }
            // The query is written to _query directly, so the Query setter's notification is not
            // raised; the metadata is reset here instead.
            ResetQueryMetadata();
        }

        private void LoadChildren(IRSaveProvider provider)
        {
            // Each child collection is cleared before it is filled, so a reload replaces its
            // contents rather than adding to them.
            Parameters.Clear();
            // The self-join finds the general parameter (report 0) with the same name and passes
            // its R02PRID as parId (0 when there is none) and its name as GenName. The p.R02RTCD
            // <> 0 condition keeps report 0's own parameters from joining to themselves.
            RBaseCommand command = new RBaseCommand(
                "select p.*, nvl(g.R02PRID, 0) as parId, g.R02NAME as GenName from R02 p " +
                "left join R02 g on g.R02RTCD = 0 and g.R02NAME = p.R02NAME and p.R02RTCD <> 0 " +
                "where p.R02RTCD = :ID order by p.R02ORDN");
            command.Parameters.Add("ID", ID);
            using (IDataReader reader = provider.ExecuteReader(command.SQL, command.Parameters))
            {
                while (reader.Read())
                {
                    RReportParameter parameter = new RReportParameter(this);
                    parameter.ForEdit = ForEdit;
                    parameter.Load(reader);
                    Parameters.Add(parameter);
                }
            }

            Columns.Clear();
            // Columns and transitions come in their stored order, by R08ORDN and R11ORDN.
            command = new RBaseCommand("select * from R08 where R08RTCD = :ID order by R08ORDN");
            command.Parameters.Add("ID", ID);
            using (IDataReader reader = provider.ExecuteReader(command.SQL, command.Parameters))
            {
                while (reader.Read())
                {
                    RReportColumn column = new RReportColumn(this);
                    column.ForEdit = ForEdit;
                    column.Load(reader);
                    Columns.Add(column);
                }
            }

            Transitions.Clear();
            command = new RBaseCommand("select * from R11 where R11PTID = :ID order by R11ORDN");
            command.Parameters.Add("ID", ID);
            using (IDataReader reader = provider.ExecuteReader(command.SQL, command.Parameters))
            {
                while (reader.Read())
                {
                    RReportTransition transition;
                    // An R11TYPE of ToOperation gives an operation transition; any other value
                    // gives a report-to-report one.
                    if (Convert.ToInt32(reader["R11TYPE"]) == (int)RTransitionType.ToOperation)
                        transition = new RReport2OperationTransition(this);
                    else
                        transition = new RReport2ReportTransition(this);
                    transition.ForEdit = ForEdit;
                    transition.Load(reader);
                    Transitions.Add(transition);
                }
            }

            // Parameters must be loaded before this, because LoadRelatations finds them by ID. The
            // query takes rows under the report itself and rows under any of its parameters.
            ReportParamMappingCollection.Clear();
            command = new RBaseCommand("select * from R03 where R03PTID = :ID or R03PTID in (select R02PRID from R02 where R02RTCD = :ID)");
            command.Parameters.Add("ID", ID);
            using (IDataReader reader = provider.ExecuteReader(command.SQL, command.Parameters))
                LoadRelatations(reader);
        }

        /// <summary>
        /// Puts the parameter relations (R03) on the loaded parameters. A parameter's label (type 1)
        /// stands under the report (R03PTID), with the parameter in R03PRID; so does a report
        /// parameter's mapping (transition 0), with the parameter named in R03TOKN, and it goes
        /// under that parameter too; a dependency (types 2 to 5, no transition) stands under the
        /// parameter that depends, with the one it depends on in R03PRID. Transitions read their
        /// own mappings.
        /// </summary>
        internal void LoadRelatations(IDataReader reader)
        {
            while (reader.Read())
            {
                object transition = reader["R03TRID"];
                decimal parentID = Convert.ToDecimal(reader["R03PTID"]);
                if (transition != DBNull.Value)
                {
                    if (Convert.ToDecimal(transition) != 0 || parentID != ID)
                        continue;
                    RReportReportMapping mapping = new RReportReportMapping(this);
                    mapping.Load(reader);
                    // A mapping joins the report's collection even when its parameter is not
                    // found; it joins a parameter's list only when that parameter and its list
                    // exist.
                    ReportParamMappingCollection.Add(mapping);
                    if (mapping.Parameter != null && mapping.Parameter.ReportParamMappingCollection != null)
                        mapping.Parameter.ReportParamMappingCollection.Add(mapping);
                    continue;
                }
                RParameterRelatationType type = (RParameterRelatationType)Convert.ToInt32(reader["R03TYPE"]);
                RReportParameter parameter = Parameters.FindByID(Convert.ToDecimal(reader["R03PRID"]));
                if (type == RParameterRelatationType.ReportRelatation)
                {
                    // Rows whose parameter is not among the loaded ones are dropped silently, both
                    // here and for dependencies.
                    if (parameter == null || parentID != ID)
                        continue;
                    RReportParameterLabel label = new RReportParameterLabel(parameter, false);
                    label.Load(reader);
                    parameter.ParameterLabelCollection.Add(label);
                }
                else
                {
                    // Example: a row with R03PTID P2, R03PRID P1 and type DependsMinKey adds a
                    // label saying P2 depends on P1 to P2's MinDependsOnParametersCollection. Any
                    // type other than the min, max and default kinds goes to
                    // DependsOnParametersCollection.
                    RReportParameter dependent = Parameters.FindByID(parentID);
                    if (dependent == null || parameter == null)
                        continue;
                    RDependedParameterLabel label = new RDependedParameterLabel(dependent, parameter, string.Empty, string.Empty, string.Empty, type);
                    label.Load(reader);
                    (type == RParameterRelatationType.DependsMinKey ? dependent.MinDependsOnParametersCollection
                        : type == RParameterRelatationType.DependsMaxKey ? dependent.MaxDependsOnParametersCollection
                        : type == RParameterRelatationType.DefaultDepends ? dependent.DefaultDependsOnParametersCollection
                        : dependent.DependsOnParametersCollection).Add(label);
                }
            }
        }

        /// <summary>
        /// Reads the transitions from their node of the report's XML, in place of those it holds.
        /// </summary>
        public void LoadTransitionsFromXml(XmlNode node)
        {
            Transitions.Clear();
            foreach (XmlNode child in node.ChildNodes.OfType<XmlElement>())
            {
                // Only element children count, so comments and text nodes are skipped; an element
                // with any name other than RReport2OperationTransition becomes a report-to-report
                // transition.
                RReportTransition transition = child.Name == "RReport2OperationTransition"
                    ? (RReportTransition)new RReport2OperationTransition(this)
                    : new RReport2ReportTransition(this);
                // Transitions take the report's ForEdit, like every child created while loading.
                transition.ForEdit = ForEdit;
                transition.LoadFromXmlNode(child);
                Transitions.Add(transition);
            }
        }

        /// <summary>
        /// Загружает отчет из XML-строки выгрузки.
        /// </summary>
        public void GetFromXml(string xml)
        {
            XmlDocument document = new XmlDocument();
            // Malformed XML makes LoadXml throw an XmlException before any field changes.
            document.LoadXml(xml);
            LoadFromXmlNode(document.DocumentElement);
        }

        public override void LoadFromXmlNode(XmlNode root)
        {
            IsLoading = true;
            try
            {
                // Forms are marked read and _forms is created before the base walks the nodes.
                // This lets the Forms node fill _forms, and a later read of AllForms does not add
                // the stored forms from R05.
                _formsLoaded = true;
                if (_forms == null)
                    _forms = new RReporFormCollection(this);
                base.LoadFromXmlNode(root);
                // InitialShortName takes the name from the XML, so it matches ShortName right
                // after loading.
                InitialShortName = _shortName;
            }
            finally
            {
                IsLoading = false;
            }
            // Runs after IsLoading is cleared and only if loading succeeded, so the metadata is
            // built once over the complete parameter list.
            ResetParameterMetadata();
        }

        protected override void SetSpecialAttribute(string name, string typeName, string val)
        {
            if (typeName == "RReportFlags")
                _flags = (RReportFlags)Enum.Parse(typeof(RReportFlags), val);
            else if (typeName == "RReportType")
                ReportType = (RReportType)Enum.Parse(typeof(RReportType), val);
            else if (name == "FetchCount")
                FetchCount = string.IsNullOrEmpty(val) ? (int?)null : Convert.ToInt32(val);
        }

        protected override void SetNodes(XmlNode node)
        {
            switch (node.Name)
            {
                case "Query":
                    // The XML query text goes through the same split and line-ending handling as
                    // the database column.
                    SetStoredQuery(node.InnerText);
                    break;
                case "Parameters":
                    Parameters.Clear();
                    foreach (XmlNode child in node.ChildNodes.OfType<XmlElement>())
                    {
                        RReportParameter parameter = new RReportParameter(this);
                        parameter.ForEdit = ForEdit;
                        parameter.LoadFromXmlNode(child);
                        Parameters.Add(parameter);
                    }
                    break;
                case "Columns":
                    Columns.Clear();
                    foreach (XmlNode child in node.ChildNodes.OfType<XmlElement>())
                    {
                        RReportColumn column = new RReportColumn(this);
                        column.ForEdit = ForEdit;
                        column.LoadFromXmlNode(child);
                        Columns.Add(column);
                    }
                    break;
                case "Transitions":
                    LoadTransitionsFromXml(node);
                    break;
                case "Forms":
                    _forms.Clear();
                    foreach (XmlNode child in node.ChildNodes.OfType<XmlElement>())
                    {
                        XmlAttribute flags = child.Attributes["Flags"];
                        // A form without a Flags attribute is taken as FileTemplate; unless that
                        // value shares a bit with a kind CreateForm tests, it becomes an
                        // RReportOpenOfficeTemplateForm.
                        RReportForm form = CreateForm(flags == null
                            ? RReportFormFlags.FileTemplate
                            : (RReportFormFlags)Enum.Parse(typeof(RReportFormFlags), flags.Value));
                        form.ForEdit = ForEdit;
                        form.LoadFromXmlNode(child);
                        _forms.Add(form);
                    }
                    break;
            }
        }

        #endregion

        #region Сохранение

        protected override void VirtSave(IRSaveProvider provider)
        {
            // New is captured before the adapter runs. Only a new report takes its ID from the
            // adapter, and it does so before any child collection is saved.
            bool isNew = New;
            SaveReportAdapter adapter = new SaveReportAdapter(this);
            adapter.Execute(provider);
            if (isNew)
                SetID(adapter.ReportID);
            // Parameters are saved before their dependency collections, which are saved only for
            // non-deleted parameters.
            Parameters.Save(provider);
            foreach (RReportParameter parameter in Parameters.Where(p => !p.Deleted))
            {
                parameter.DependsOnParametersCollection.Save(provider);
                parameter.MinDependsOnParametersCollection.Save(provider);
                parameter.MaxDependsOnParametersCollection.Save(provider);
                parameter.DefaultDependsOnParametersCollection.Save(provider);
            }
            Columns.Save(provider);
            Transitions.Save(provider);
            ReportParamMappingCollection.Save(provider);
            // Forms that were never read have nothing to save and are skipped.
            if (_forms != null)
                _forms.Save(provider);
            new UpdateReportTreeIdAdapter(this).Execute(provider);
            // After everything is written, the tree ID is updated and the report cache reset
            // service runs. InitialShortName moves to the new name last, so a failure at any
            // earlier step leaves the old name.
            new RResetReportCacheService().Execute(provider);
            InitialShortName = ShortName;
        }

        protected override void VirtDelete(IRSaveProvider provider)
        {
            // Deletion is one adapter call with Deleted set, followed by the cache reset service;
            // the child collections are not touched here.
            SaveReportAdapter adapter = new SaveReportAdapter(this);
            adapter.Deleted = true;
            adapter.Execute(provider);
            new RResetReportCacheService().Execute(provider);
        }

        public override bool NeedToSave
        {
            get
            {
                // True when the report or any child collection has changed; forms count only once
                // they have been read.
                return base.NeedToSave || Parameters.Changed || Columns.Changed || Transitions.Changed
                    || ReportParamMappingCollection.Changed || (_forms != null && _forms.Changed);
            }
        }

        #endregion

        #region IReport

        IList<IReportParameter> IReport.Parameters
        {
            // Each of these members builds a new list of the non-deleted items on every read. Only
            // Parameters is sorted, by OrderNumber; the others keep collection order.
            get { return Parameters.Where(p => !p.Deleted).OrderBy(p => p.OrderNumber).Cast<IReportParameter>().ToList(); }
        }

        ICollection<IReportTransition> IReport.Transitions
        {
            get { return Transitions.Where(t => !t.Deleted).Cast<IReportTransition>().ToList(); }
        }

        ICollection<IReportColumn> IReport.Columns
        {
            get { return Columns.Where(c => !c.Deleted).Cast<IReportColumn>().ToList(); }
        }

        ICollection<IReportReportMapping> IReport.ReportParamMappingCollection
        {
            get { return ReportParamMappingCollection.Where(m => !m.Deleted).Cast<IReportReportMapping>().ToList(); }
        }

        int? IReport.FetchCount
        {
            get { return FetchCount; }
        }

        #endregion

        public override string ToString()
        {
            // Example: Name "Balance" and ShortName "BAL01" give "Balance (BAL01)".
            return string.Format("{0} ({1})", Name, ShortName);
        }
    }
}
