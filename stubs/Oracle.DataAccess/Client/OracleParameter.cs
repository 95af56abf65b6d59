// Stand-in for Oracle.DataAccess.Client.OracleParameter and its collection: a named value bound to a
// command, its Oracle type inferred from the value where none is given.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Oracle.DataAccess.Types;

namespace Oracle.DataAccess.Client
{
    public sealed class OracleParameter : DbParameter, IDisposable
    {
        private OracleDbType m_OracleDbType = OracleDbType.Varchar2;
        private bool m_TypeSet;
        private object m_Value;

        public OracleParameter() { }

        public OracleParameter(string parameterName, object obj)
        {
            ParameterName = parameterName;
            Value = obj;
        }

        public OracleParameter(string parameterName, OracleDbType oraType)
        {
            ParameterName = parameterName;
            OracleDbType = oraType;
        }

        public OracleParameter(string parameterName, OracleDbType oraType, int size)
            : this(parameterName, oraType)
        {
            Size = size;
        }

        public OracleParameter(string parameterName, OracleDbType type, object obj, ParameterDirection direction)
            : this(parameterName, type)
        {
            Value = obj;
            Direction = direction;
        }

        public OracleParameter(string parameterName, OracleDbType type, int size, object obj, ParameterDirection direction)
            : this(parameterName, type, obj, direction)
        {
            Size = size;
        }

        public OracleDbType OracleDbType
        {
            get { return m_OracleDbType; }
            set
            {
                m_OracleDbType = value;
                m_TypeSet = true;
            }
        }

        public OracleCollectionType CollectionType { get; set; }

        public OracleParameterStatus Status { get; set; }

        public string UdtTypeName { get; set; }

        public override DbType DbType
        {
            get { return ToDbType(m_OracleDbType); }
            // Setting DbType always throws in this stub, unlike ODP.NET, where it sets the
            // matching OracleDbType.
            set { throw new NotSupportedException(); }
        }

        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;

        public override bool IsNullable { get; set; }

        public override string ParameterName { get; set; }

        public override int Size { get; set; }

        public override string SourceColumn { get; set; }

        public override bool SourceColumnNullMapping { get; set; }

        public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;

        public override object Value
        {
            get { return m_Value; }
            set
            {
                m_Value = value;
                if (!m_TypeSet)
                {
                    m_OracleDbType = Infer(value);
                }
            }
        }

        public override void ResetDbType()
        {
            m_TypeSet = false;
            m_OracleDbType = Infer(m_Value);
        }

        public void Dispose()
        {
            IDisposable disposable = m_Value as IDisposable;
            if (disposable != null && Direction != ParameterDirection.Input)
            {
                disposable.Dispose();
            }
        }

        /// <summary>
        /// Sets what the execution of a command returns for an output parameter that the server left unset:
        /// the null of its Oracle type.
        /// </summary>
        internal void SetUnsetOutput()
        {
            Status = OracleParameterStatus.NullFetched;
            // ODP.NET returns the Oracle type that matches each OracleDbType, such as
            // OracleTimeStamp, OracleBFile, OracleBinary or OracleIntervalDS. This stub folds the
            // time stamps into OracleDate.Null and BFile into an OracleBlob. Raw, the intervals
            // and every other unlisted type become OracleString.Null.
            switch (m_OracleDbType)
            {
                case OracleDbType.RefCursor:
                    m_Value = new OracleRefCursor();
                    Status = OracleParameterStatus.Success;
                    break;
                case OracleDbType.Byte:
                case OracleDbType.Decimal:
                case OracleDbType.Double:
                case OracleDbType.Int16:
                case OracleDbType.Int32:
                case OracleDbType.Int64:
                case OracleDbType.Single:
                    m_Value = OracleDecimal.Null;
                    break;
                case OracleDbType.Date:
                case OracleDbType.TimeStamp:
                case OracleDbType.TimeStampLTZ:
                case OracleDbType.TimeStampTZ:
                    m_Value = OracleDate.Null;
                    break;
                case OracleDbType.Clob:
                case OracleDbType.NClob:
                    m_Value = new OracleClob((string)null);
                    break;
                case OracleDbType.Blob:
                case OracleDbType.BFile:
                    m_Value = new OracleBlob((byte[])null);
                    break;
                case OracleDbType.XmlType:
                    m_Value = new OracleXmlType(null);
                    break;
                default:
                    m_Value = OracleString.Null;
                    break;
            }
        }

        static OracleDbType Infer(object value)
        {
            if (value is Array && !(value is byte[]) && !(value is char[]))
            {
                Type elementType = value.GetType().GetElementType();
                return elementType == typeof(object) ? OracleDbType.Varchar2 : InferType(elementType);
            }
            return value == null || value == DBNull.Value ? OracleDbType.Varchar2 : InferType(value.GetType());
        }

        static OracleDbType InferType(Type type)
        {
            if (type == typeof(byte[])) return OracleDbType.Raw;
            if (type == typeof(byte)) return OracleDbType.Byte;
            if (type == typeof(short)) return OracleDbType.Int16;
            if (type == typeof(int)) return OracleDbType.Int32;
            if (type == typeof(long)) return OracleDbType.Int64;
            if (type == typeof(float)) return OracleDbType.Single;
            if (type == typeof(double)) return OracleDbType.Double;
            if (type == typeof(decimal) || type == typeof(OracleDecimal)) return OracleDbType.Decimal;
            if (type == typeof(DateTime)) return OracleDbType.TimeStamp;
            if (type == typeof(OracleDate)) return OracleDbType.Date;
            if (type == typeof(TimeSpan)) return OracleDbType.IntervalDS;
            if (type == typeof(OracleClob)) return OracleDbType.Clob;
            if (type == typeof(OracleBlob)) return OracleDbType.Blob;
            if (type == typeof(OracleXmlType)) return OracleDbType.XmlType;
            if (type == typeof(OracleRefCursor)) return OracleDbType.RefCursor;
            if (type == typeof(char) || type == typeof(char[])) return OracleDbType.Char;
            return OracleDbType.Varchar2;
        }

        static DbType ToDbType(OracleDbType type)
        {
            switch (type)
            {
                case OracleDbType.Byte: return DbType.Byte;
                case OracleDbType.Int16: return DbType.Int16;
                case OracleDbType.Int32: return DbType.Int32;
                case OracleDbType.Int64: return DbType.Int64;
                case OracleDbType.Single: return DbType.Single;
                case OracleDbType.Double: return DbType.Double;
                case OracleDbType.Decimal: return DbType.Decimal;
                case OracleDbType.Date: return DbType.Date;
                case OracleDbType.TimeStamp:
                case OracleDbType.TimeStampLTZ: return DbType.DateTime;
                case OracleDbType.TimeStampTZ: return DbType.DateTimeOffset;
                case OracleDbType.IntervalDS: return DbType.Time;
                case OracleDbType.Char:
                case OracleDbType.NChar: return DbType.StringFixedLength;
                case OracleDbType.Raw:
                case OracleDbType.LongRaw:
                case OracleDbType.Blob:
                case OracleDbType.BFile: return DbType.Binary;
                case OracleDbType.RefCursor:
                case OracleDbType.IntervalYM: return DbType.Object;
                default: return DbType.String;
            }
        }
    }

    public sealed class OracleParameterCollection : DbParameterCollection
    {
        private readonly List<OracleParameter> m_Items = new List<OracleParameter>();

        public new OracleParameter this[int index]
        {
            get { return m_Items[index]; }
            set { m_Items[index] = value; }
        }

        /// <summary>The parameter of that name, or null where there is none.</summary>
        public new OracleParameter this[string parameterName]
        {
            get
            {
                int index = IndexOf(parameterName);
                return index < 0 ? null : m_Items[index];
            }
            set { m_Items[IndexOf(parameterName)] = value; }
        }

        public OracleParameter Add(OracleParameter param)
        {
            m_Items.Add(param);
            return param;
        }

        public OracleParameter Add(string name, object val)
        {
            return Add(new OracleParameter(name, val));
        }

        public OracleParameter Add(string name, OracleDbType dbType)
        {
            return Add(new OracleParameter(name, dbType));
        }

        public override int Add(object value)
        {
            m_Items.Add((OracleParameter)value);
            return m_Items.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (object value in values) Add(value);
        }

        public override void Clear() { m_Items.Clear(); }

        public override bool Contains(object value) { return m_Items.Contains(value as OracleParameter); }

        public override bool Contains(string value) { return IndexOf(value) >= 0; }

        public override void CopyTo(Array array, int index) { ((ICollection)m_Items).CopyTo(array, index); }

        public override int Count { get { return m_Items.Count; } }

        public override IEnumerator GetEnumerator() { return m_Items.GetEnumerator(); }

        public override int IndexOf(object value) { return m_Items.IndexOf(value as OracleParameter); }

        public override int IndexOf(string parameterName)
        {
            return m_Items.FindIndex(p => string.Equals(p.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase));
        }

        public override void Insert(int index, object value) { m_Items.Insert(index, (OracleParameter)value); }

        public override bool IsFixedSize { get { return false; } }

        public override bool IsReadOnly { get { return false; } }

        public override bool IsSynchronized { get { return false; } }

        public override void Remove(object value) { m_Items.Remove(value as OracleParameter); }

        public override void RemoveAt(int index) { m_Items.RemoveAt(index); }

        public override void RemoveAt(string parameterName) { m_Items.RemoveAt(IndexOf(parameterName)); }

        public override object SyncRoot { get { return m_Items; } }

        protected override DbParameter GetParameter(int index) { return m_Items[index]; }

        protected override DbParameter GetParameter(string parameterName) { return this[parameterName]; }

        protected override void SetParameter(int index, DbParameter value) { m_Items[index] = (OracleParameter)value; }

        protected override void SetParameter(string parameterName, DbParameter value) { this[parameterName] = (OracleParameter)value; }
    }
}
