/*
 * Reads an Oracle output parameter as the struct T, first replacing a fetched null in op.Value
 * with a default so that the final cast never unboxes null.
 */
using Oracle.DataAccess.Client;

namespace QUARATOR.CYDALIX
{
    internal static class ROraNvl<T> where T : struct
    {
        public static T Nvl(OracleParameter op, T item)
        {
            // The default is written back into op.Value, so the parameter keeps it after the call.
            // T must match the runtime type of op.Value, or the unboxing cast throws.
            op.Value = (op.Status == OracleParameterStatus.NullFetched) ? item : op.Value;
            return (T)op.Value;
        }

        public static T Nvl(OracleParameter op)
        {
            if (op.Status == OracleParameterStatus.NullFetched)
            {
                // The defaults are provider structs: Date gets OracleDate of DateTime.MinValue,
                // the five numeric types get OracleDecimal 0, and any other type gets an empty
                // OracleString. T must be that struct.
                switch (op.OracleDbType)
                {
                    case OracleDbType.Date:
                        //Типы дат чуть иначе - стандарт
                        op.Value = new Oracle.DataAccess.Types.OracleDate(System.DateTime.MinValue);
                        break;
                    case OracleDbType.Int16:
                    case OracleDbType.Int32:
                    case OracleDbType.Int64:
                    case OracleDbType.Double:
                    case OracleDbType.Decimal:
                        op.Value = (Oracle.DataAccess.Types.OracleDecimal)0;
                        break;
                    default:
                        op.Value = (Oracle.DataAccess.Types.OracleString)string.Empty;
                        break;
                }
            }
            return (T)op.Value;
        }
    }
}
