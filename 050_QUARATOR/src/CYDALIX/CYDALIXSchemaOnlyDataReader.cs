/*
 * Serves the shape of a result set without any rows: it is given a schema table and answers column
 * names, types and ordinals from it, while every value accessor throws InvalidOperationException.
 * The column layout is built lazily from that schema table with upper-cased names, using string
 * when no type is given, and the property hands out a fresh clone on each access. Read always
 * returns false and fires OnFetchCompleted, so FetchInDataTable yields an empty table with the
 * schema's columns. It reports itself closed and at end of data, and disposing releases only the
 * built layout.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.IO;

using Oracle.DataAccess.Client;

using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Protocol.Core;

/******************************************************************
 * FileId: 37389
 * FileDescription:
 *  Класс SQLSchemaOnlyDataReader
 *****************************************************************/
namespace QUARATOR.CYDALIX
{
    /// <summary>
    /// Пустой DataReader, возвращает информацию о структуре данных,
    /// без реальной выборки самих данных из БД
    /// </summary>
    internal class CYDALIXSchemaOnlyDataReader : RDisposableObject, IRDataReader
    {
        /// <summary>
        /// Key under which OnFetchCompleted handlers are stored in the inherited Events list.
        /// </summary>
        private static readonly object EVENT_ONFETCHCOMPLETED = new object();

        /// <summary>
        /// Built once from the schema table; the getter never hands out this instance itself, only
        /// clones of it.
        /// </summary>
        private DataTable m_EtalonDataTable;
        public DataTable EtalonDataTable
        {
            get
            {
                // A null schema table leaves the layout without columns, so FieldCount is 0.
                if (m_EtalonDataTable == null)
                {
                    m_EtalonDataTable = new DataTable();

                    DataTable dtEtalon = this.GetSchemaTable();
                    if (dtEtalon != null)
                    {
                        foreach (DataRow row in dtEtalon.Rows)
                        {
                            string columnName = Convert.ToString(row["ColumnName"]);
                            Type dataType = row["DataType"] as Type;

                            // Missing type information falls back to string, which then also takes
                            // ColumnSize as the maximum length.
                            if (dataType == null)
                            {
                                dataType = typeof(string);
                            }

                            // Names are upper-cased as in CYDALIXDataReader, so GetName and
                            // GetOrdinal see e.g. AMOUNT for a column named Amount.
                            DataColumn dc = new DataColumn(columnName.ToUpper(), dataType);
                            object val;
                            if (dataType == typeof(string))
                            {
                                int columnSize = Convert.ToInt32(row["ColumnSize"]);
                                dc.MaxLength = columnSize;
                            }
                            else if (dataType != typeof(DateTime))
                            {
                                // Unlike CYDALIXDataReader, precision 38 is not switched to double
                                // here; precision and scale are only stored in ExtendedProperties,
                                // as 0 when missing.
                                Int16 scale = 0;
                                Int16 precision = 0;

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

                                dc.ExtendedProperties.Add("NumericPrecision", precision);
                                dc.ExtendedProperties.Add("NumericScale", scale);
                            }

                            dc.AllowDBNull = Convert.ToBoolean(row["AllowDBNull"]);

                            val = row["IsUnique"];
                            if (val != DBNull.Value)
                            {
                                dc.Unique = Convert.ToBoolean(val);
                            }

                            m_EtalonDataTable.Columns.Add(dc);
                        }
                    }
                }

                // Each get returns a new clone, so callers cannot change the cached layout, and
                // every FieldCount, GetFieldType, GetName or GetOrdinal call costs one clone.
                return m_EtalonDataTable.Clone();
            }
            set
            {
                // Setting null makes the next get rebuild the layout from the schema table.
                m_EtalonDataTable = value;
            }
        }

        public event EventHandler OnFetchCompleted
        {
            add { Events.AddHandler(EVENT_ONFETCHCOMPLETED, value); }
            remove { Events.RemoveHandler(EVENT_ONFETCHCOMPLETED, value); }
        }

        public CYDALIXSchemaOnlyDataReader(DataTable schemaDataTable)
        {
            // The schema table is kept as given and returned unchanged by GetSchemaTable.
            m_SchemaDataTable = schemaDataTable;
        }

        /// <summary>
        /// Заполняет DataTable
        /// </summary>
        /// <param name="maxRows">Максимум записей для получения</param>
        /// <returns>Заполненный DataTable</returns>
        public DataTable FetchInDataTable(int maxRows)
        {
            // EtalonDataTable already returns a clone, so this is a second copy of the layout.
            DataTable dt = EtalonDataTable.Clone();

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

                dt.BeginLoadData();
                // Read always returns false, so the loop body never runs and the result has
                // columns but no rows; with maxRows above 0, the count 0 < maxRows then also
                // reaches the event call below.
                while ((row < maxRows) && this.Read())
                {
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

                if (dt.Rows.Count < maxRows)
                {
                    this.RaiseOnFetchCompleted();
                }
            }

            return dt;
        }

        private void RaiseOnFetchCompleted()
        {
            // Invokes all subscribed handlers and then removes them, so each subscription fires at
            // most once.
            EventHandler handler = Events[EVENT_ONFETCHCOMPLETED] as EventHandler;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
                Events[EVENT_ONFETCHCOMPLETED] = null;
            }
        }

        #region IDataReader Members

        /// <summary>
        /// Nothing to release; this reader holds no connection or provider reader.
        /// </summary>
        public void Close()
        {
        }

        /// <summary>
        /// Only the built layout is disposed; the schema table passed to the constructor is not.
        /// </summary>
        protected override void Disposing(bool bDirectlyDispose)
        {
            if (bDirectlyDispose)
            {
                DataTable dt = System.Threading.Interlocked.Exchange(ref m_EtalonDataTable, null);
                if (dt != null)
                {
                    dt.Dispose();
                }
            }

            base.Disposing(bDirectlyDispose);
        }

        public bool GetBoolean(int i)
        {
            this.RaiseInvalidOperation();
            return false;
        }

        public byte GetByte(int i)
        {
            this.RaiseInvalidOperation();
            return 0;
        }

        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            this.RaiseInvalidOperation();
            return 0;
        }

        public char GetChar(int i)
        {
            this.RaiseInvalidOperation();
            return ' ';
        }

        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            this.RaiseInvalidOperation();
            return 0L;
        }

        public IDataReader GetData(int i)
        {
            this.RaiseInvalidOperation();
            return null;
        }

        public string GetDataTypeName(int i)
        {
            // Returns the .NET type name of the layout column, e.g. String or Decimal, not a
            // database type name.
            System.Type dataType = this.GetFieldType(i);
            return dataType.Name;
        }

        public DateTime GetDateTime(int i)
        {
            this.RaiseInvalidOperation();
            return DateTime.MinValue;
        }

        public decimal GetDecimal(int i)
        {
            this.RaiseInvalidOperation();
            return 0.0M;
        }

        public double GetDouble(int i)
        {
            this.RaiseInvalidOperation();
            return 0.0;
        }

        public System.Type GetFieldType(int i)
        {
            DataColumn dc = this.EtalonDataTable.Columns[i];
            return dc.DataType;
        }

        public float GetFloat(int i)
        {
            this.RaiseInvalidOperation();
            return 0F;
        }

        public Guid GetGuid(int i)
        {
            this.RaiseInvalidOperation();
            return Guid.Empty;
        }

        public System.Int16 GetInt16(int i)
        {
            this.RaiseInvalidOperation();
            return 0;
        }

        public Int32 GetInt32(int i)
        {
            this.RaiseInvalidOperation();
            return 0;
        }

        public Int64 GetInt64(int i)
        {
            this.RaiseInvalidOperation();
            return 0L;
        }

        public string GetName(int i)
        {
            DataColumn dc = this.EtalonDataTable.Columns[i];
            return dc.ColumnName;
        }

        public int GetOrdinal(string columnName)
        {
            // Returns -1 when the name is missing; the string indexer turns that into
            // ArgumentOutOfRangeException.
            int result = -1;

            DataColumn dc = this.EtalonDataTable.Columns[columnName];
            if (dc != null)
            {
                result = dc.Ordinal;
            }

            return result;
        }

        private DataTable m_SchemaDataTable;
        public DataTable GetSchemaTable()
        {
            return m_SchemaDataTable;
        }

        public string GetString(int i)
        {
            this.RaiseInvalidOperation();
            return null;
        }

        public object GetValue(int i)
        {
            this.RaiseInvalidOperation();
            return null;
        }

        public int GetValues(object[] values)
        {
            int count = values.Length;

            // Covers the smaller of the array length and FieldCount, but GetValue throws on the
            // first column, so only an empty array or a layout without columns returns, with 0.
            int nFieldCount = this.FieldCount;
            if (count < nFieldCount)
            {
                nFieldCount = count;
            }

            for (int i = 0; i < nFieldCount; i++)
            {
                values[i] = GetValue(i);
            }

            return nFieldCount;
        }

        private void RaiseInvalidOperation()
        {
            // Shared by every data accessor; it always throws, so the return statements after each
            // call are never reached.
            throw new InvalidOperationException(String.Format("Класс {0} не предназначен для считывания данных", this.GetType()));
        }

        public bool IsDBNull(int i)
        {
            this.RaiseInvalidOperation();
            return true;
        }

        public bool NextResult()
        {
            return false;
        }

        public bool Read()
        {
            // Fires OnFetchCompleted and reports that no row is available.
            this.RaiseOnFetchCompleted();
            return false;
        }

        public int Depth
        {
            // Depth is not available on this reader and throws like the value accessors.
            get { this.RaiseInvalidOperation(); return 0; }
        }

        public int FieldCount
        {
            get { return this.EtalonDataTable.Columns.Count; }
        }

        public bool IsClosed
        {
            // Reported as closed from construction on, since there is no underlying cursor.
            get { return true; }
        }

        /// <summary>
        /// Всегда признак EOF (признак окончания выборки)
        /// </summary>
        public bool IsEOF
        {
            get { return true; }
        }

        public object this[int i]
        {
            get { return GetValue(i); }
        }

        public object this[string columnName]
        {
            get
            {
                int fieldOrdinal = GetOrdinal(columnName);
                if (fieldOrdinal == -1)
                {
                    throw new ArgumentOutOfRangeException(columnName, String.Format("Колонка с именем '{0}' не найдена", columnName));
                }

                return GetValue(fieldOrdinal);
            }
        }

        public int RecordsAffected
        {
            // Nothing is ever executed, so no rows are affected.
            get { return 0; }
        }

        #endregion

        public System.Xml.XmlReader GetXmlReader(int index)
        {
            RaiseInvalidOperation();

            return null;
        }

        public bool IsClob(int index)
        {
            // The CLOB and XMLType checks throw as well, not only the stream getters.
            RaiseInvalidOperation();

            return false;
        }

        public System.IO.Stream GetClobReader(int index)
        {
            RaiseInvalidOperation();

            return null;
        }

        public bool IsXmlType(int index)
        {
            RaiseInvalidOperation();

            return false;
        }

        public System.IO.Stream GetXmlTypeReader(int index)
        {
            RaiseInvalidOperation();

            return null;
        }
    }
}
