using System;

namespace QUARATOR.Common
{
    /// <summary>
    /// Тип параметра БД СУБД
    /// </summary>
    public enum DbParameterType
    {
        /// <summary>
        /// Нулевое значени
        /// </summary>
        Empty = 0,
        /// <summary>
        /// Внешний файл в БД
        /// </summary>
        BFile = 101,
        /// <summary>
        /// Двоичный большой объект
        /// </summary>
        Blob = 102,
        /// <summary>
        /// Одиночный байт
        /// </summary>
        Byte = 103,
        /// <summary>
        /// Одиночный символ
        /// </summary>
        Char = 104,
        /// <summary>
        /// Большой символьный объект
        /// </summary>
        Clob = 105,
        /// <summary>
        /// Дата
        /// </summary>
        Date = 106,
        /// <summary>
        /// Десятичное
        /// </summary>
        Decimal = 107,
        /// <summary>
        /// Вещественное с длинной точностью
        /// </summary>
        Double = 108,
        /// <summary>
        /// Длинное целочисленное
        /// </summary>
        Long = 109,
        /// <summary>
        /// Fixed-length or variable-length byte or binary string value with a maximum length of 2,147,483,647 bytes.
        /// </summary>
        LongRaw = 110,
        /// <summary>
        /// Целочисленное с маленьким диапазоном
        /// </summary>
        Int16 = 111,
        /// <summary>
        /// Стандартное целочисленное
        /// </summary>
        Int32 = 112,
        /// <summary>
        /// Целочисленное с большим диапазоном
        /// </summary>
        Int64 = 113,
        /// <summary>
        /// Временной интервал в днях и секундах
        /// </summary>
        IntervalDS = 114,
        /// <summary>
        /// Временной интервал в годах и месяцах
        /// </summary>
        IntervalYM = 115,
        /// <summary>
        /// Большой символьный объект с национальным набором символов
        /// </summary>
        NClob = 116,
        /// <summary>
        /// Строка фиксированной длинны с национальным набором символов
        /// </summary>
        NChar = 117,
        /// <summary>
        /// Строка переменной длинны с национальным набором с максимальной длинной 32,767 байтов.
        /// </summary>
        NVarchar2 = 119,
        /// <summary>
        /// Двоичная строка, которая не подлежит конвертации 
        /// </summary>
        Raw = 120,
        /// <summary>
        /// Курсор, обслуживаемый СУБД Oracle
        /// </summary>
        RefCursor = 121,
        /// <summary>
        /// Вещественное с одинарной точностью
        /// </summary>
        Single = 122,
        /// <summary>
        /// Временная метка
        /// </summary>
        TimeStamp = 123,
        /// <summary>
        /// Временная метка с локальным часовым поясом
        /// </summary>
        TimeStampLTZ = 124,
        /// <summary>
        /// Временная метка с часовым поясом
        /// </summary>
        TimeStampTZ = 125,
        /// <summary>
        /// Строка переменной длинны с максимальной длинной 4000 символов
        /// </summary>
        Varchar2 = 126,
        /// <summary>
        /// Тип XML в БД (XMLType)
        /// </summary>
        XmlType = 127,

        // Other names under which the callers use the same types
        Number = Decimal,
        Numeric = Decimal,
        NUMBER = Decimal,
        Money = Decimal,
        RDBDecimal = Decimal,
        udt_decimal = Decimal,
        OracleNumber = Decimal,
        UNumber = Decimal,
        ptNumber = Decimal,
        ntNumeric = Decimal,
        oraNumber = Decimal,
        VDECIMAL = Decimal,
        Oracle_Number = Decimal,
        dbtNumber = Decimal,
        pvc_Number = Decimal,
        pvc_Decimal = Decimal,
        dbDecimal = Decimal,
        ORA_TYPE_NUMBER = Decimal,
        DbDecimal = Decimal,
        DB_NUMBER = Decimal,
        TypeNumber = Decimal,
        DbNumber = Decimal,
        NUMBER_20 = Decimal,
        Currency = Decimal,
        BigInt = Int64,
        ntfLongInt = Int64,
        LongInteger = Int64,
        rtInt64 = Int64,
        OraInt64 = Int64,
        Integer64 = Int64,
        Id = Int64,
        Identifier = Int64,
        Integer = Int32,
        Int = Int32,
        orInteger = Int32,
        OtInt32 = Int32,
        rInt32 = Int32,
        InInt = Int32,
        INTEGER = Int32,
        DataTypeInt = Int32,
        RInteger = Int32,
        OraInteger = Int32,
        ora_Integer = Int32,
        adInteger = Int32,
        ftInteger = Int32,
        INT = Int32,
        AdoInt = Int32,
        ftInt32 = Int32,
        ncshort = Int16,
        rInt16 = Int16,
        Short = Int16,
        OraShort = Int16,
        String = Varchar2,
        VarChar = Varchar2,
        Varchar = Varchar2,
        VarChar2 = Varchar2,
        VARCHAR2 = Varchar2,
        LongString = Varchar2,
        OutString = Varchar2,
        pvc_Varchar2 = Varchar2,
        Text = Varchar2,
        VCHAR = Varchar2,
        STRING = Varchar2,
        RString = Varchar2,
        ORAString = Varchar2,
        OraVarchar2 = Varchar2,
        dbtVarchar = Varchar2,
        RDBString = Varchar2,
        OtString = Varchar2,
        DbVarchar2 = Varchar2,
        DataTypeString = Varchar2,
        LongVarChar = Varchar2,
        LongAnsiString = Varchar2,
        NVarChar = NVarchar2,
        NVarchar = NVarchar2,
        NVarChar2 = NVarchar2,
        UnicodeString = NVarchar2,
        NString = NVarchar2,
        NText = NClob,
        CLOB = Clob,
        CharWithNLS = NChar,
        Character = Char,
        cChar = Char,
        OneChar = Char,
        DateTime = Date,
        DATETIME = Date,
        RDBDate = Date,
        OtDateTime = Date,
        ODate = Date,
        DbDate = Date,
        Float = Double,
        ecmptRefCursor = RefCursor,
        OraCursor = RefCursor,
        ReferenceCursor = RefCursor,
        XML = XmlType,
        SmallXml = XmlType,
        OraXml = XmlType,
        RXMLTYPE = XmlType,
        Binary = Blob,
        PARAM_DB_TYPE_Oracle_BLOB = Blob,
        None = Empty,
        OraNone = Empty,
        Unknown = Empty,
        Auto = Empty,
        Bfile = BFile,
        Nvarchar2 = NVarchar2,
        RUNIXCODE = NVarchar2,
        RowId = Varchar2,
        OLong = Long,
        Timestamp = TimeStamp,
        TimestampTZ = TimeStampTZ,
        TimestampLTZ = TimeStampLTZ,
        VOR70Bool = Decimal,
        // Identifiers of objects and references to them are numbers.
        TypicalObject = Decimal,
        OraReference = Decimal,
        QREF = Decimal,
        BDDECIMALREFERENCE = Decimal,
        // Arrays bind as associative arrays of their element type.
        NumberArray = Decimal,
        ArrayInt64 = Int64,
        // Object parameters take their type from the value, as Auto does.
        Object = Empty,
        OBJECT = Empty,
        RefObject = Empty,
        STANDARD_COLLECTION_ITEM = Empty,
    }
}
