namespace QUARATOR.Common
{
    /// <summary>
    /// Типы параметров транспорта УФР
    /// </summary>
    public enum TransportTypes
    {
        /// <summary>
        /// Numbering starts at 1, so a default value of 0 matches none of these members.
        /// </summary>
        NULL = 1,
        INT = 2,
        UINT = 3,
        SHORT = 4,
        DOUBLE = 5,
        LONG = 6,
        ULONG = 7,
        DECIMAL = 8,
        DATETIME = 9,
        /// <summary>
        /// These values are wire codes, so existing numbers must not change.
        /// </summary>
        STRING = 10,

        // Other names of the same codes, as the transport of parameter types uses them.
        Null = NULL,
        Int = INT,
        UInt = UINT,
        Short = SHORT,
        Double = DOUBLE,
        Long = LONG,
        ULong = ULONG,
        Decimal = DECIMAL,
        Date = DATETIME,
        String = STRING,

        /// <summary>
        /// Not one of the regular codes: the type of a parameter that has not been set for transport.
        /// </summary>
        NotRegular = 0,
    }
}
