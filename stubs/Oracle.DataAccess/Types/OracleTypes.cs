// Stand-in for Oracle.DataAccess.Types, the value types of the Oracle client: each holds a value or
// the database null, with the conversions that the product's code calls.
using System;
using System.IO;
using System.Text;
using Oracle.DataAccess.Client;

namespace Oracle.DataAccess.Types
{
    /// <summary>A value that may be the database null.</summary>
    public interface INullable
    {
        bool IsNull { get; }
    }

    public struct OracleDecimal : INullable
    {
        /// <summary>
        /// ODP.NET's OracleDecimal keeps up to 38 significant digits; this stub holds a
        /// System.Decimal, so it keeps only 28 to 29.
        /// </summary>
        private readonly decimal m_Value;
        private readonly bool m_HasValue;

        public static readonly OracleDecimal Null = new OracleDecimal();

        public OracleDecimal(decimal value)
        {
            m_Value = value;
            m_HasValue = true;
        }

        public bool IsNull { get { return !m_HasValue; } }

        public decimal Value
        {
            get
            {
                // Reading Value of a null throws InvalidOperationException in these stub types,
                // where ODP.NET throws OracleNullValueException.
                if (!m_HasValue) throw new InvalidOperationException("Value is null");
                return m_Value;
            }
        }

        public double ToDouble()
        {
            return (double)Value;
        }

        public static OracleDecimal Round(OracleDecimal value, int decimalPlaces)
        {
            return value.IsNull ? Null : new OracleDecimal(Math.Round(value.Value, decimalPlaces, MidpointRounding.AwayFromZero));
        }

        public static implicit operator OracleDecimal(decimal value)
        {
            return new OracleDecimal(value);
        }

        public static explicit operator decimal(OracleDecimal value)
        {
            return value.Value;
        }

        public override string ToString()
        {
            return IsNull ? "null" : m_Value.ToString();
        }
    }

    public struct OracleString : INullable
    {
        private readonly string m_Value;

        public static readonly OracleString Null = new OracleString();

        public OracleString(string value)
        {
            m_Value = value;
        }

        public bool IsNull { get { return m_Value == null; } }

        public string Value
        {
            get
            {
                if (m_Value == null) throw new InvalidOperationException("Value is null");
                return m_Value;
            }
        }

        public static implicit operator OracleString(string value)
        {
            return new OracleString(value);
        }

        public static explicit operator string(OracleString value)
        {
            return value.Value;
        }

        public override string ToString()
        {
            return IsNull ? "null" : m_Value;
        }
    }

    public struct OracleDate : INullable
    {
        private readonly DateTime m_Value;
        private readonly bool m_HasValue;

        public static readonly OracleDate Null = new OracleDate();

        public OracleDate(DateTime value)
        {
            // The DATE type keeps whole seconds.
            m_Value = new DateTime(value.Ticks - value.Ticks % TimeSpan.TicksPerSecond, value.Kind);
            m_HasValue = true;
        }

        public bool IsNull { get { return !m_HasValue; } }

        public DateTime Value
        {
            get
            {
                if (!m_HasValue) throw new InvalidOperationException("Value is null");
                return m_Value;
            }
        }

        public override string ToString()
        {
            return IsNull ? "null" : m_Value.ToString();
        }
    }

    /// <summary>A character large object read as a stream of its Unicode bytes.</summary>
    public class OracleClob : MemoryStream, INullable
    {
        private readonly string m_Value;

        internal OracleClob(string value) : base(value == null ? new byte[0] : Encoding.Unicode.GetBytes(value), false)
        {
            m_Value = value;
        }

        public bool IsNull { get { return m_Value == null; } }

        public string Value { get { return m_Value; } }

        /// <summary>Whether the value is a temporary LOB of the session; the values here are not.</summary>
        public bool IsTemporary { get { return false; } }
    }

    public class OracleBlob : MemoryStream, INullable
    {
        private readonly byte[] m_Value;

        internal OracleBlob(byte[] value) : base(value ?? new byte[0], false)
        {
            m_Value = value;
        }

        public bool IsNull { get { return m_Value == null; } }

        public byte[] Value { get { return m_Value; } }

        public bool IsTemporary { get { return false; } }
    }

    /// <summary>The XMLType value, its text and a stream over it.</summary>
    public class OracleXmlType : IDisposable, INullable
    {
        private readonly string m_Value;

        internal OracleXmlType(string value)
        {
            m_Value = value;
        }

        public bool IsNull { get { return m_Value == null; } }

        public string Value { get { return m_Value; } }

        public OracleXmlStream GetStream()
        {
            return new OracleXmlStream(m_Value);
        }

        public void Dispose() { }
    }

    public class OracleXmlStream : MemoryStream
    {
        internal OracleXmlStream(string value) : base(Encoding.Unicode.GetBytes(value ?? string.Empty), false) { }
    }

    /// <summary>A cursor that a stored procedure returns; its reader has the rows that the server sent, none here.</summary>
    public class OracleRefCursor : IDisposable, INullable
    {
        internal OracleRefCursor() { }

        public bool IsNull { get { return false; } }

        public OracleDataReader GetDataReader()
        {
            return new OracleDataReader();
        }

        public void Dispose() { }
    }
}
