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
    }
}
