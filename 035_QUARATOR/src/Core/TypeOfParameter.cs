namespace QUARATOR.Core
{
    /// <summary>
    /// Тип параметра
    /// </summary>
    public enum TypeOfParameter
    {
        /// <summary>
        /// Тип параметра неопределен
        /// </summary>
        Unknown,

        /// <summary>
        /// Строковый тип
        /// </summary>
        String,

        /// <summary>
        /// Номер
        /// </summary>
        Number,

        /// <summary>
        /// Дата и время
        /// </summary>
        DateTime,

        /// <summary>
        /// Логический тип
        /// </summary>
        Boolean,

        /// <summary>
        /// Является объектом
        /// </summary>
        Object,

        // A parameter that holds an object's identifier
        Guid = Object,

        // The same kinds under the other names that the callers use
        STR = String, STRING = String, Str = String,
        NUM = Number, NUMBER = Number, Num = Number, Numeric = Number, DECIMAL = Number,
        DATE = DateTime, DATETIME = DateTime, Date = DateTime, Datetime = DateTime,
        BOOL = Boolean, Bool = Boolean, Logical = Boolean,
        SHORTSTRING = String, DOUBLE = Number, Float = Number,
        // A parameter the operation reads as the arguments of a function, written as text
        Function = String,
        // A data parameter of the operation, its value written as text
        DataParameter = String,
        // The kinds by the tables of the operation parameters that hold their values: N01 text, N02 numbers, N03 dates
        Type_N01 = String, Type_N02 = Number, Type_N03 = DateTime,

        // A long (memo) string, told apart from a short one by the analytical signs; its code is not given in the code
        LONGSTRING = Object + 1,

        // The kinds that the operation parameter input gives a number: a single value (protocol) or a list of values
        // (variable); their codes are not given in the code
        Protocol = -27200,
        Variable = -27201,

        // A parameter of the operation document that a retail phase saves with the document (the exchange rate
        // kind, the third party and the beneficiary); its code is not given in the code
        ParOperationDocument = -22906
    }
}
