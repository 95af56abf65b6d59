// Stand-in for the enumerations of Oracle.DataAccess.Client, the Oracle client.
namespace Oracle.DataAccess.Client
{
    public enum OracleDbType
    {
        BFile = 101,
        Blob = 102,
        Byte = 103,
        Char = 104,
        Clob = 105,
        Date = 106,
        Decimal = 107,
        Double = 108,
        Long = 109,
        LongRaw = 110,
        Int16 = 111,
        Int32 = 112,
        Int64 = 113,
        IntervalDS = 114,
        IntervalYM = 115,
        NClob = 116,
        NChar = 117,
        NVarchar2 = 119,
        Raw = 120,
        RefCursor = 121,
        Single = 122,
        TimeStamp = 123,
        TimeStampLTZ = 124,
        TimeStampTZ = 125,
        Varchar2 = 126,
        XmlType = 127
    }

    public enum OracleCollectionType
    {
        None,
        PLSQLAssociativeArray
    }

    /// <summary>
    /// ODP.NET also has NullInsert and Truncation, which this stub does not define.
    /// </summary>
    public enum OracleParameterStatus
    {
        Success,
        NullFetched
    }
}
