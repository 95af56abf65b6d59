/*
 * Wraps an Oracle data reader behind IRDataReader, returning .NET values and DataTables in a fixed
 * column layout. On first need the Oracle schema table becomes an empty etalon DataTable with
 * upper-cased columns, and per-column type flags drawn from it drive GetValue and GetValues, which
 * intern strings per column and round or widen large decimals. FetchInDataTable fills a clone of
 * that layout through Read and GetValues; reading past the last row logs debug timing, fires
 * OnFetchCompleted and clears its handlers. NextResult drops layout, flags and caches for
 * rebuilding, and Disposing returns the connection use and open-reader count taken in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;
using System.Diagnostics;

using Oracle.DataAccess.Client;
using Oracle.DataAccess.Types;

using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Protocol.Core;

/*********************************************************************
 * FileId: 6040
 * 
 *  Содержит класс CYDALIXDataReader
 *  
 * $Id$ 
 *********************************************************************/

namespace QUARATOR.CYDALIX
{
    /// <summary>
    ///  Класс SQL-чтения данных
    /// </summary>
    internal class CYDALIXDataReader : RDisposableObject, IRDataReader
    {
        /// <summary>
        /// DataColumn that also carries the Oracle precision and scale as typed properties, so
        /// GetDecimal and PrepareColumnTypeInfo can read the scale directly; every column of the
        /// etalon table is built as this type, which their casts to RDataColumn rely on.
        /// </summary>
        private class RDataColumn : System.Data.DataColumn
        {
            public RDataColumn() : base()
            {
            }

            public RDataColumn(string columnName, System.Type dataType) : base(columnName, dataType)
            {
            }

            /// <summary>
            /// Явно заданная (в атрибуте) точность поля (числового)
            /// </summary>
            public int NumericPrecision { get; set; }

            /// <summary>
            /// Явно заданная (в атрибуте) точность поля знаков после запятой (числового)
            /// </summary>
            public int NumericScale { get; set; }
        }

        /// <summary>
        /// Кэш чтения строк
        /// </summary>
        private class RStringCacheReader
        {
            /// <summary>
            /// Признак того, что чтение строк ведется с малой выборкой получаемых значений
            /// </summary>
            private bool m_bLowSelectivity;

            /// <summary>
            /// Кэш строк
            /// </summary>
            private Dictionary<string, string> m_Cache;

            public RStringCacheReader()
            {
                m_bLowSelectivity = true;

                m_Cache = new Dictionary<string, string>(1000);
            }

            /// <summary>
            /// Returns the first string instance seen with this content, so equal values read from
            /// one column share one object; e.g. the same three-letter code read in 10 000 rows is
            /// held once. The cache only grows, until NextResult replaces the column caches or
            /// Disposing drops them.
            /// </summary>
            public string GetString(string val)
            {
                string result = val;

                // When found, TryGetValue writes the cached instance into result; when not found,
                // the incoming value becomes the canonical instance for later reads.
                if (!m_Cache.TryGetValue(val, out result))
                {
                    result = val;
                    m_Cache.Add(val, val);
                }

                return result;
            }
        }

        /// <summary>
        /// Объявление структуры для хранения инфоррмации о типе данных колонок
        /// </summary>
        private struct RColumnTypeInfo
        {
            /// <summary>
            /// Тип колонки является строкой
            /// </summary>
            public bool IsString;

            /// <summary>
            /// Тип колонки является числом с плавающей запятой
            /// </summary>
            public bool IsDouble;

            /// <summary>
            /// Тип колонки является числом с фиксированной точкой
            /// </summary>
            public bool IsDecimal;

            /// <summary>
            /// Специфичная информация для типа - точность чисел
            /// </summary>
            public int NumericScale;
        }

        /// <summary>
        /// Общий клиент, который поддерживает открытое соединение
        /// </summary>
        private CYDALIXConnection m_Provider;

        /// <summary>
        /// Глобальный счетчик SQLDataReader'ов в открытом состоянии
        /// </summary>
        private static int g_nTotalSQLDataReaderCount;

        /// <summary>
        /// Number of readers whose constructor has run and whose Oracle reader has not yet been
        /// released in Disposing; read without synchronisation, so it is only a snapshot.
        /// </summary>
        internal static int TotalSQLDataReaderCount
        {
            get
            {
                return g_nTotalSQLDataReaderCount;
            }
        }

        /// <summary>
        /// Базовый DataReader
        /// </summary>
        private OracleDataReader m_OracleDataReader;

        /// <summary>
        /// Empty table describing the current result set, built lazily by ApplyEtalonDataTable and
        /// cleared by NextResult; m_EtalonColumns is kept in step with it so GetOrdinal can look
        /// names up without going through the property.
        /// </summary>
        private System.Data.DataTable m_EtalonDataTable;

        private System.Data.DataColumnCollection m_EtalonColumns;

        /// <summary>
        /// Формирует эталонный DataTable по схеме данных
        /// </summary>
        private void ApplyEtalonDataTable()
        {
            // Built at most once per result set; NextResult sets the table back to null so the
            // next access rebuilds it from the new schema.
            if (m_EtalonDataTable == null)
            {
                System.Data.DataTable etalon = new System.Data.DataTable();

                // Uses the private overload with trimming off; only the public GetSchemaTable
                // applies the trim.
                System.Data.DataTable dtSchema = this.GetSchemaTable(false);
                if (dtSchema != null)
                {
                    foreach (DataRow row in dtSchema.Rows)
                    {
                        string columnName = Convert.ToString(row["ColumnName"]);
                        Type dataType = row["DataType"] as Type;

                        // Names are upper-cased, so the etalon and every table cloned from it
                        // expose e.g. Amount as AMOUNT.
                        RDataColumn dc = new RDataColumn(columnName.ToUpper(), dataType);
                        object val;
                        if (dataType == typeof(string))
                        {
                            // String columns take their maximum length from the schema's
                            // ColumnSize.
                            int columnSize = Convert.ToInt32(row["ColumnSize"]);
                            dc.MaxLength = columnSize;
                        }
                        else if (dataType != typeof(DateTime))
                        {
                            // Every type that is neither string nor DateTime reaches this branch,
                            // not only numbers; a missing precision or scale stays 0.
                            Int16 precision = 0;
                            Int16 scale = 0;

                            val = row["NumericPrecision"];
                            if (val != DBNull.Value)
                            {
                                precision = Convert.ToInt16(val);
                            }

                            val = row["NumericScale"];
                            if (val != DBNull.Value)
                            {
                                scale = Convert.ToInt16(val);
                            }

                            if (precision == 38)
                            {
                                dc.DataType = typeof(double);
                            }

                            dc.NumericPrecision = precision;
                            dc.NumericScale = scale;
                            // Precision and scale are also stored in the column's
                            // ExtendedProperties, alongside the typed properties.
                            dc.ExtendedProperties.Add("NumericPrecision", precision);
                            dc.ExtendedProperties.Add("NumericScale", scale);
                        }

                        // Nullability is always taken from the schema; uniqueness only when the
                        // schema gives a value.
                        dc.AllowDBNull = Convert.ToBoolean(row["AllowDBNull"]);

                        val = row["IsUnique"];
                        if (val != DBNull.Value)
                        {
                            dc.Unique = Convert.ToBoolean(val);
                        }

                        etalon.Columns.Add(dc);
                    }
                }

                // Assigned only after all columns are added, so m_EtalonColumns always belongs to
                // a complete table.
                m_EtalonDataTable = etalon;
                m_EtalonColumns = etalon.Columns;
            }
        }

        /// <summary>
        /// The getter builds the layout on demand; the private setter, used by NextResult with
        /// null, clears the table and the cached column collection together without disposing the
        /// old table.
        /// </summary>
        public System.Data.DataTable EtalonDataTable 
        {
            get 
            {
                ApplyEtalonDataTable();
                return m_EtalonDataTable;
            }
            private set
            {
                m_EtalonDataTable = value;
                m_EtalonColumns = (value != null) ? value.Columns : null;
            }
        }

        /// <summary>
        /// Секундомер для измерения времени заполнения, выполняется только в режиме отладки
        /// </summary>
        private Stopwatch m_StopWatch;

        /// <summary>
        /// Количество полученных записей
        /// </summary>
        private int m_RowsFetched;

        /// <summary>
        /// Кэш строк для ускорения обработки результатов запросов с повторным возвращением
        /// одинаковых значений. Наиболее эффективен для
        /// кода валюты, поставки, политики сопровождения и т.д.
        /// </summary>
        private RStringCacheReader[] m_StringCache;

        /// <summary>
        /// Информация о типах колонок
        /// </summary>
        private RColumnTypeInfo[] m_ColumnTypeInfo;

        /// <summary>
        /// Key under which OnFetchCompleted handlers are stored in the inherited Events list.
        /// </summary>
        private static readonly object EVENT_ONFETCHCOMPLETED = new object();
        public event EventHandler OnFetchCompleted
        {
            add { Events.AddHandler(EVENT_ONFETCHCOMPLETED, value); }
            remove { Events.RemoveHandler(EVENT_ONFETCHCOMPLETED, value); }
        }

        // Для свойства IsEOF не определяется ReflectionPermission (внутренний доступ)
        private static PropertyInfo m_IsEOFPropertyInfo;

        /// <summary>
        /// Конструктор класса SQL-чтения данных
        /// </summary>
        static CYDALIXDataReader()
        {
            Type type = typeof(OracleDataReader);
            // The non-public IsEOF instance property is looked up once for all instances; if it is
            // not found the field stays null and IsEOF reports false.
            m_IsEOFPropertyInfo = type.GetProperty("IsEOF", BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.NonPublic);
        }

        /// <summary>
        /// Конструктор класса SQL-чтения данных
        /// </summary>
        public CYDALIXDataReader(CYDALIXConnection provider, OracleDataReader reader, long commandRowSize)
        {
            // Both arguments are checked before the connection's use count is touched, so a
            // throwing constructor takes no use.
            if (reader == null)
                throw new ArgumentNullException();

            if (provider == null)
                throw new ArgumentNullException();

            // Takes one use of the shared connection; Disposing gives it back through
            // provider.Dispose.
            provider.IncrementUseCount();

            m_Provider = provider;
            // One cache slot per column, each filled lazily by GetStringNoNull.
            m_StringCache = new RStringCacheReader[reader.FieldCount];
            m_OracleDataReader = reader;

            // commandRowSize is only logged, and only in debug mode when it is positive.
            if (commandRowSize > 0 && RProtocolManager.Current.DebugMode)
            {
                RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Debug, String.Format("---- CYDALIXDataReader: RowSize = {0}", commandRowSize));
            }

            // Interlocked keeps the static count correct when readers are created on several
            // threads; Disposing decrements it only when an Oracle reader is still held.
            System.Threading.Interlocked.Increment(ref g_nTotalSQLDataReaderCount);

            if (RProtocolManager.Current.DebugMode)
            {
                int nCurrentCount = g_nTotalSQLDataReaderCount;
                REnvironment.Current.Protocol.PutDebugMessage(String.Format("SQL: Текущее количество открытых курсоров: {0}", nCurrentCount));
            }
        }

        /// <summary>
        /// Заполняет DataTable данными из reader'а
        /// </summary>
        /// <param name="maxRows">Максимальное количество получаемых записей</param>
        /// <returns>Заполненный DataTable</returns>
        public System.Data.DataTable FetchInDataTable(int maxRows)
        {
            // Each call returns a new empty table with the etalon's columns, so rows never go into
            // the etalon itself.
            System.Data.DataTable dt = EtalonDataTable.Clone();
            // A maxRows of zero or less returns that empty table without reading.
            if (maxRows > 0)
            {
                int row = 0;
                object[] objArray = new object[dt.Columns.Count];
                bool bDebugMode = RProtocolManager.Current.DebugMode;

                Stopwatch stopWatch = null;
                if (bDebugMode)
                {
                    stopWatch = new Stopwatch();
                    stopWatch.Start();
                }

                // BeginLoadData suspends notifications, index upkeep and constraint checks while
                // rows are added; EndLoadData turns them back on.
                dt.BeginLoadData();
                // row < maxRows is tested first, so a full batch stops without calling Read and
                // the next row stays unread for the next call; e.g. maxRows 100 over 250 rows
                // gives batches of 100, 100 and 50.
                while ((row < maxRows) && Read())
                {
                    // objArray is reused for every row; Rows.Add copies its values into the new
                    // row.
                    this.GetValues(objArray);
                    dt.Rows.Add(objArray);
                    row++;
                }
                dt.EndLoadData();

                if (bDebugMode)
                {
                    stopWatch.Stop();
                    TimeSpan timeSpend = stopWatch.Elapsed;
                    RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Debug,
                        String.Format("Получен объект DataTable из {0} записей за {1}", dt.Rows.Count, timeSpend));
                }

                // A count below maxRows means Read returned false, which has already fired the
                // event and cleared the handlers, so this call only reaches handlers subscribed
                // since.
                if (dt.Rows.Count < maxRows)
                {
                    RaiseOnFetchCompleted();
                }
            }

            return dt;
        }

        /// <summary>
        /// Invokes all subscribed handlers and then removes them, so each subscription fires at
        /// most once; later calls from Read, FetchInDataTable or Disposing find no handler.
        /// </summary>
        private void RaiseOnFetchCompleted()
        {
            EventHandler handler = Events[EVENT_ONFETCHCOMPLETED] as EventHandler;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
                Events[EVENT_ONFETCHCOMPLETED] = null;
            }
        }

        /// <summary>
        /// Базовый DataReader
        /// </summary>
        /// <remarks>Применяется, например, для заполнения схемы DataTable</remarks>
        public OracleDataReader OracleDataReader
        {
            get { return m_OracleDataReader; }
        }

        #region IDataReader Members

        /// <summary>
        /// Closes the Oracle reader under a lock on the connection object, and only while a
        /// connection is still held; once Disposing has taken m_Provider, Close does nothing.
        /// </summary>
        public void Close()
        {
            if (this.OracleDataReader != null)
            {
                CYDALIXConnection provider = m_Provider;
                if (provider != null)
                {
                    lock (provider)
                    {
                        this.OracleDataReader.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Each resource is taken out with Interlocked.Exchange, so a repeated or concurrent call
        /// finds null and releases nothing twice.
        /// </summary>
        protected override void Disposing(bool bDirectlyDispose)
        {
            if (bDirectlyDispose)
            {
                // Pending OnFetchCompleted handlers are fired and debug timing is logged even when
                // the reader was not read to the end.
                this.RaiseOnFetchCompleted();
                this.StopWatch();

                CYDALIXConnection provider = System.Threading.Interlocked.Exchange(ref m_Provider, null);

                System.Data.DataTable dt = System.Threading.Interlocked.Exchange(ref m_EtalonDataTable, null);
                if (dt != null)
                {
                    try
                    {
                        // The connection object's monitor is held during the dispose, so it does
                        // not overlap other code that locks the same connection.
                        if (provider != null)
                            System.Threading.Monitor.Enter(provider.Connection);
                        m_EtalonColumns = null;
                        dt.Dispose();
                    }
                    finally
                    {
                        if (provider != null)
                            System.Threading.Monitor.Exit(provider.Connection);
                    }
                }

                OracleDataReader oraRdr = System.Threading.Interlocked.Exchange(ref m_OracleDataReader, null);
                if (oraRdr != null)
                {
                    try
                    {
                        if (provider != null)
                            System.Threading.Monitor.Enter(provider.Connection);
                        oraRdr.Dispose();
                    }
                    finally
                    {
                        if (provider != null)
                            System.Threading.Monitor.Exit(provider.Connection);
                    }


                    // The open-reader count drops only when an Oracle reader was actually released
                    // here.
                    System.Threading.Interlocked.Decrement(ref g_nTotalSQLDataReaderCount);
                }

                // Уменьшаем использование клиента
                if (provider != null)
                {
                    // Gives back the use taken in the constructor.
                    provider.Dispose();
                }

                m_StringCache = null;
                m_ColumnTypeInfo = null;
            }
            base.Disposing(bDirectlyDispose);
        }

        public bool GetBoolean(int i)
        {
            return m_OracleDataReader.GetBoolean(i);
        }

        public byte GetByte(int i)
        {
            return m_OracleDataReader.GetByte(i);
        }

        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            return m_OracleDataReader.GetBytes(i, fieldOffset, buffer, bufferoffset, length);
        }

        public char GetChar(int i)
        {
            return m_OracleDataReader.GetChar(i);
        }

        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            return m_OracleDataReader.GetChars(i, fieldoffset, buffer, bufferoffset, length);
        }

        public IDataReader GetData(int i)
        {
            return m_OracleDataReader.GetData(i);
        }

        public string GetDataTypeName(int i)
        {
            return m_OracleDataReader.GetDataTypeName(i);
        }

        public DateTime GetDateTime(int i)
        {
            return m_OracleDataReader.IsDBNull(i) ?
                Convert.ToDateTime(DBNull.Value) :
                m_OracleDataReader.GetDateTime(i);
        }

        public decimal GetDecimal(int i)
        {
            decimal result;
            if (m_OracleDataReader.IsDBNull(i))
            {
                result = m_OracleDataReader.GetDecimal(i);
            }
            else
            {
                // Goes by the etalon column type: a precision-38 column, switched to double, is
                // converted from its raw value with Convert.ToDecimal, while a decimal column is
                // read as OracleDecimal and rounded to 19 fractional digits when its scale exceeds
                // 19.
                RDataColumn column = (RDataColumn)this.EtalonDataTable.Columns[i];
                Type fieldType = column.DataType;
                if (fieldType == typeof(decimal))
                {
                    OracleDecimal dec = m_OracleDataReader.GetOracleDecimal(i);
                    if (column.NumericScale > 19)
                    {
                        dec = OracleDecimal.Round(dec, 19);
                    }
                    result = dec.Value;
                }
                else
                {
                    result = Convert.ToDecimal(m_OracleDataReader.GetValue(i));
                }
            }
            return result;
        }

        public double GetDouble(int i)
        {
            return m_OracleDataReader.IsDBNull(i) ?
                Convert.ToDouble(DBNull.Value) :
                m_OracleDataReader.GetDouble(i);
        }

        /// <summary>
        /// Reports the etalon type, so precision-38 numbers show as double rather than the type in
        /// the Oracle schema.
        /// </summary>
        public Type GetFieldType(int i)
        {
            System.Data.DataColumn column = this.EtalonDataTable.Columns[i];
            return column.DataType;
        }

        public float GetFloat(int i)
        {
            return m_OracleDataReader.IsDBNull(i) ?
                Convert.ToSingle(DBNull.Value) :
                m_OracleDataReader.GetFloat(i);
        }

        public Guid GetGuid(int i)
        {
            return m_OracleDataReader.GetGuid(i);
        }

        public System.Int16 GetInt16(int i)
        {
            return m_OracleDataReader.IsDBNull(i) ?
                        Convert.ToInt16(DBNull.Value) :
                        Convert.ToInt16(m_OracleDataReader.GetValue(i));
        }

        public Int32 GetInt32(int i)
        {
            return m_OracleDataReader.IsDBNull(i) ?
                Convert.ToInt32(DBNull.Value) :
                Convert.ToInt32(m_OracleDataReader.GetValue(i));
        }

        public Int64 GetInt64(int i)
        {
            return m_OracleDataReader.IsDBNull(i) ?
                Convert.ToInt64(DBNull.Value) :
                Convert.ToInt64(m_OracleDataReader.GetValue(i));
        }

        public string GetName(int i)
        {
            return m_OracleDataReader.GetName(i);
        }

        /// <summary>
        /// Returns -1 instead of throwing when the name is not found; the string indexer turns that
        /// -1 into ArgumentOutOfRangeException.
        /// </summary>
        public int GetOrdinal(string columnName)
        {
            int result = -1;

            if (m_EtalonDataTable == null)
                this.ApplyEtalonDataTable();

            System.Data.DataColumn column = m_EtalonColumns[columnName];
            if (column != null)
            {
                result = column.Ordinal;
            }

            return result;
        }

        private System.Data.DataTable GetSchemaTable(bool trim)
        {
            System.Data.DataTable dt = OracleDataReader.GetSchemaTable();
            if (trim)
                dt.TrimCapacityOnRows();
            return dt;
        }

        public System.Data.DataTable GetSchemaTable()
        {
            return GetSchemaTable(true);
        }

        /// <summary>
        /// A null value becomes String.Empty rather than null or DBNull; GetValue and GetValues
        /// return the same for string columns.
        /// </summary>
        public string GetString(int i)
        {
            string result = String.Empty;
            if (!m_OracleDataReader.IsDBNull(i))
            {
                result = GetStringNoNull(i);
            }
            return result;
        }

        /// <summary>
        /// The caller must have checked IsDBNull first; the read value is then swapped for the
        /// column cache's shared instance.
        /// </summary>
        private string GetStringNoNull(int i)
        {
            string result = m_OracleDataReader.GetString(i);

            RStringCacheReader sc = m_StringCache[i];
            if (sc == null)
            {
                sc = new RStringCacheReader();
                m_StringCache[i] = sc;
            }

            result = sc.GetString(result);

            return result;
        }

        public object GetValue(int i)
        {
            // Type flags are derived once from the layout and reused for every value until
            // NextResult resets them.
            if (m_ColumnTypeInfo == null)
                this.PrepareColumnTypeInfo();

            object result = null;
            // String columns go through GetString, so a null string comes back as String.Empty,
            // not DBNull.
            if (m_ColumnTypeInfo[i].IsString)
            {
                result = this.GetString(i);
            }
            else
            {
                if (m_OracleDataReader.IsDBNull(i))
                {
                    result = DBNull.Value;
                }
                else
                {
                    if (m_ColumnTypeInfo[i].IsDecimal)
                    {
                        OracleDecimal dec = m_OracleDataReader.GetOracleDecimal(i);
                        // Values with scale above 19 are rounded to 19 places first; e.g. with
                        // scale 25, 1.1234567890123456789012345 becomes 1.1234567890123456789.
                        if (m_ColumnTypeInfo[i].NumericScale > 19)
                        {
                            dec = OracleDecimal.Round(dec, 19);
                        }

                        // If the value still does not fit a .NET decimal, Value throws
                        // OverflowException and the double approximation is returned, so one
                        // column can yield both decimal and double objects.
                        try
                        {
                            result = dec.Value;
                        }
                        catch (OverflowException)
                        {
                            result = dec.ToDouble();
                        }
                    }
                    else if (m_ColumnTypeInfo[i].IsDouble)
                    {
                        // Double-flagged columns are read through OracleDecimal and converted
                        // rather than through GetDouble.
                        result = (m_OracleDataReader.GetOracleDecimal(i)).ToDouble();
                    }
                    else
                    {
                        // Every other type, dates included, comes back as the provider's own
                        // value.
                        result = m_OracleDataReader.GetValue(i);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Подготовка информации о типах колонок
        /// </summary>
        private void PrepareColumnTypeInfo()
        {
            // Flags follow the etalon column types after the precision-38 switch; a type that is
            // none of string, double or decimal leaves all flags false and the readers return the
            // provider value.
            if (m_ColumnTypeInfo == null)
            {
                System.Data.DataColumnCollection dcl = this.EtalonDataTable.Columns;
                int columnCount = dcl.Count;
                m_ColumnTypeInfo = new RColumnTypeInfo[columnCount];

                System.Type stringType = typeof(string);
                System.Type doubleType = typeof(double);
                System.Type decimalType = typeof(decimal);

                for (int i = 0; i < columnCount; i++)
                {
                    m_ColumnTypeInfo[i] = new RColumnTypeInfo();
                    // The cast relies on ApplyEtalonDataTable building every column as an
                    // RDataColumn.
                    RDataColumn dataColumn = (RDataColumn)dcl[i];

                    System.Type fieldType = dataColumn.DataType;
                    if (fieldType == stringType)
                    {
                        m_ColumnTypeInfo[i].IsString = true;
                    }
                    else if (fieldType == doubleType)
                    {
                        m_ColumnTypeInfo[i].IsDouble = true;
                    }
                    else if (fieldType == decimalType)
                    {
                        m_ColumnTypeInfo[i].IsDecimal = true;
                        m_ColumnTypeInfo[i].NumericScale = dataColumn.NumericScale;
                    }
                }
            }
        }

        public int GetValues(object[] values)
        {
            int count = values.Length;

            if (m_ColumnTypeInfo == null)
            {
                this.PrepareColumnTypeInfo();
            }

            // At most one entry per column is filled; e.g. a 10-element array for a 7-column
            // result gets 7 values, its last 3 entries stay unchanged, and 7 is returned.
            if (count > m_ColumnTypeInfo.Length)
            {
                count = m_ColumnTypeInfo.Length;
            }

            for (int i = 0; i < count; i++)
            {
                object result = null;

                // IsDBNull is asked once per column and reused by both the string and the
                // non-string branch.
                bool isDBNull = m_OracleDataReader.IsDBNull(i);
                if (m_ColumnTypeInfo[i].IsString)
                {
                    if (isDBNull)
                    {
                        result = String.Empty;
                    }
                    else
                    {
                        result = GetStringNoNull(i);
                    }
                }
                else
                {
                    if (isDBNull)
                    {
                        result = DBNull.Value;
                    }
                    else
                    {
                        if (m_ColumnTypeInfo[i].IsDouble)
                        {
                            result = (m_OracleDataReader.GetOracleDecimal(i)).ToDouble();
                        }
                        else if (m_ColumnTypeInfo[i].IsDecimal)
                        {
                            OracleDecimal dval = m_OracleDataReader.GetOracleDecimal(i);
                            if (m_ColumnTypeInfo[i].NumericScale > 19)
                            {
                                dval = OracleDecimal.Round(dval, 19);
                            }

                            try
                            {
                                result = dval.Value;
                            }
                            catch (OverflowException)
                            {
                                result = dval.ToDouble();
                            }
                        }
                        else
                        {
                            result = m_OracleDataReader.GetValue(i);
                        }
                    }
                }

                values[i] = result;
            }

            return count;
        }

        public bool IsDBNull(int i)
        {
            return m_OracleDataReader.IsDBNull(i);
        }

        public bool NextResult()
        {
            // Clearing the layout first makes the next access rebuild it from the new result set's
            // schema.
            this.EtalonDataTable = null;

            bool result = OracleDataReader.NextResult();
            m_ColumnTypeInfo = null;
            // The new cache array is sized to the new field count; strings interned for the
            // previous result set go with the old array.
            m_StringCache = new RStringCacheReader[m_OracleDataReader.FieldCount];
            return result;
        }

        public bool Read()
        {
            // Timing starts on the first Read in debug mode; since StopWatch clears the field, a
            // Read after the end starts and logs a new timing.
            if (m_StopWatch == null && RProtocolManager.Current.DebugMode)
            {
                m_StopWatch = new Stopwatch();
                m_StopWatch.Start();
            }

            bool result = m_OracleDataReader.Read();
            if (result)
            {
                // m_RowsFetched is not reset by NextResult, so the logged count covers every row
                // read by this instance.
                m_RowsFetched++;
            }
            else
            {
                // End of data stops timing and fires OnFetchCompleted; Disposing repeats both only
                // when they are still pending.
                StopWatch();
                RaiseOnFetchCompleted();
            }

            return result;
        }

        /// <summary>
        /// Takes the stopwatch out atomically, so each started timing is logged at most once.
        /// </summary>
        private void StopWatch()
        {
            Stopwatch stopWatch = System.Threading.Interlocked.Exchange(ref m_StopWatch, null);
            if (stopWatch != null)
            {
                stopWatch.Stop();
                TimeSpan timeSpend = stopWatch.Elapsed;

                System.Text.StringBuilder sb = new System.Text.StringBuilder(100);
                sb.AppendLine("---- Fetch SQL: ----");
                sb.Append(String.Format("Получено {0} записей за {1}", m_RowsFetched, timeSpend));

                RProtocolManager.Current.PutMessage(RProtocolMessageTypes.Debug, sb.ToString());
            }
        }

        public int Depth
        {
            get { return OracleDataReader.Depth; }
        }

        public int FieldCount
        {
            get { return m_OracleDataReader.FieldCount; }
        }

        public bool IsClosed
        {
            get { return m_OracleDataReader.IsClosed; }
        }

        /// <summary>
        /// Reads the non-public property through reflection on every call; reports false when the
        /// property was not found at type initialisation.
        /// </summary>
        public bool IsEOF
        {
            get
            {
                bool result = false;
                if (m_IsEOFPropertyInfo != null)
                {
                    result = (bool)m_IsEOFPropertyInfo.GetValue(m_OracleDataReader, null);
                }
                return result;
            }
        }

        public object this[int i]
        {
            get { return GetValue(i); }
        }

        public object this[string columnName]
        {
            get
            {
                // GetOrdinal returns -1 for an unknown name, which is turned into an exception
                // here instead of being passed to GetValue.
                int fieldOridal = GetOrdinal(columnName);
                if (fieldOridal == -1)
                {
                    throw new ArgumentOutOfRangeException(columnName, String.Format("Колонка с именем '{0}' не найдена", columnName));
                }

                return GetValue(fieldOridal);
            }
        }

        public int RecordsAffected
        {
            get { return m_OracleDataReader.RecordsAffected; }
        }

        #endregion

        public System.Xml.XmlReader GetXmlReader(int index)
        {
            return this.OracleDataReader.GetXmlReader(index);
        }

        /// <summary>
        /// Case-insensitive match on the provider's type name, so CLOB and Clob both count.
        /// </summary>
        public bool IsClob(int index)
        {
            string fieldType = this.OracleDataReader.GetDataTypeName(index);
            return string.Compare(fieldType, "Clob", true) == 0;
        }

        public System.IO.Stream GetClobReader(int index)
        {
            // OracleClob is itself a Stream and is returned directly; the reader keeps no
            // reference to it.
            OracleClob clob = this.OracleDataReader.GetOracleClob(index);
            return clob;
        }

        public bool IsXmlType(int index)
        {
            string fieldType = this.OracleDataReader.GetDataTypeName(index);
            return string.Compare(fieldType, "XmlType", true) == 0;
        }

        public System.IO.Stream GetXmlTypeReader(int index)
        {
            // Returns the stream of the XMLType value; the reader keeps no reference to either
            // object.
            OracleXmlType xml = this.OracleDataReader.GetOracleXmlType(index);
            Oracle.DataAccess.Types.OracleXmlStream stream = xml.GetStream();
            return stream;
        }
    }
}
