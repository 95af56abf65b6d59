// Stand-in for Oracle.DataAccess.Client.OracleDataReader: the rows that a query or a ref cursor returns.
// No server sends any here, so the reader has no columns and no rows.
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Xml;
using Oracle.DataAccess.Types;

namespace Oracle.DataAccess.Client
{
    public sealed class OracleDataReader : DbDataReader
    {
        private bool m_Closed;
        private bool m_Read;

        internal OracleDataReader() { }

        public override int Depth { get { return 0; } }

        public override int FieldCount { get { return 0; } }

        public override bool HasRows { get { return false; } }

        public override bool IsClosed { get { return m_Closed; } }

        public override int RecordsAffected { get { return -1; } }

        /// <summary>True once a read found no further row.</summary>
        internal bool IsEOF { get { return m_Read; } }

        public override object this[int ordinal] { get { return GetValue(ordinal); } }

        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }

        public override bool Read()
        {
            if (m_Closed)
                throw new InvalidOperationException("The reader is closed");
            m_Read = true;
            return false;
        }

        public override bool NextResult()
        {
            return false;
        }

        public override void Close()
        {
            m_Closed = true;
        }

        /// <summary>
        /// ODP.NET gives one row for each result column and more schema columns than these eight;
        /// this stub's table has only these columns and never any row.
        /// </summary>
        public override DataTable GetSchemaTable()
        {
            DataTable table = new DataTable("SchemaTable");
            table.Columns.Add("ColumnName", typeof(string));
            table.Columns.Add("ColumnOrdinal", typeof(int));
            table.Columns.Add("ColumnSize", typeof(int));
            table.Columns.Add("NumericPrecision", typeof(short));
            table.Columns.Add("NumericScale", typeof(short));
            table.Columns.Add("DataType", typeof(Type));
            table.Columns.Add("ProviderType", typeof(OracleDbType));
            table.Columns.Add("AllowDBNull", typeof(bool));
            return table;
        }

        public override int GetOrdinal(string name)
        {
            throw new IndexOutOfRangeException(name);
        }

        public override string GetName(int ordinal) { throw NoColumn(ordinal); }
        public override string GetDataTypeName(int ordinal) { throw NoColumn(ordinal); }
        public override Type GetFieldType(int ordinal) { throw NoColumn(ordinal); }
        public override object GetValue(int ordinal) { throw NoColumn(ordinal); }
        public override bool IsDBNull(int ordinal) { throw NoColumn(ordinal); }
        public override bool GetBoolean(int ordinal) { throw NoColumn(ordinal); }
        public override byte GetByte(int ordinal) { throw NoColumn(ordinal); }
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { throw NoColumn(ordinal); }
        public override char GetChar(int ordinal) { throw NoColumn(ordinal); }
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { throw NoColumn(ordinal); }
        public override DateTime GetDateTime(int ordinal) { throw NoColumn(ordinal); }
        public override decimal GetDecimal(int ordinal) { throw NoColumn(ordinal); }
        public override double GetDouble(int ordinal) { throw NoColumn(ordinal); }
        public override float GetFloat(int ordinal) { throw NoColumn(ordinal); }
        public override Guid GetGuid(int ordinal) { throw NoColumn(ordinal); }
        public override short GetInt16(int ordinal) { throw NoColumn(ordinal); }
        public override int GetInt32(int ordinal) { throw NoColumn(ordinal); }
        public override long GetInt64(int ordinal) { throw NoColumn(ordinal); }
        public override string GetString(int ordinal) { throw NoColumn(ordinal); }
        public OracleDecimal GetOracleDecimal(int ordinal) { throw NoColumn(ordinal); }
        public OracleClob GetOracleClob(int ordinal) { throw NoColumn(ordinal); }
        public OracleXmlType GetOracleXmlType(int ordinal) { throw NoColumn(ordinal); }
        public XmlReader GetXmlReader(int ordinal) { throw NoColumn(ordinal); }

        public override int GetValues(object[] values)
        {
            return 0;
        }

        public override IEnumerator GetEnumerator()
        {
            return new DbEnumerator(this);
        }

        private static Exception NoColumn(int ordinal)
        {
            return new IndexOutOfRangeException("No column " + ordinal);
        }
    }

    public sealed class OracleDataAdapter : DbDataAdapter
    {
        public OracleDataAdapter(OracleCommand selectCommand)
        {
            SelectCommand = selectCommand;
        }

        public new OracleCommand SelectCommand
        {
            get { return (OracleCommand)base.SelectCommand; }
            set { base.SelectCommand = value; }
        }
    }
}
