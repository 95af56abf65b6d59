using System;
using System.Reflection;
using Oracle.DataAccess.Client;
using Oracle.DataAccess.Types;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.CYDALIX;

namespace QUARATOR.CYDALIX
{
    public static class ROraParamConverter
    {
        /// <summary>
        /// Converts an output parameter to pt. For a generic (Nullable) pt a null becomes null; for
        /// anything else it becomes RParamConverter.nvl's default.
        /// </summary>
        public static object ToObject(OracleParameter op, Type pt)
        {
            object res = null;
            object val = null;

            // Any generic type counts as Nullable here, and its first type argument is treated as
            // the underlying type.
            bool isgen = pt.IsGenericType;

            if ((op.Status == OracleParameterStatus.NullFetched) || (op.Value == null))
            {
                if (isgen)
                {
                    res = null; // не параметр - отсутствие значения!
                }
                else
                {
                    res = RParamConverter.nvl(pt);
                }
            }
            else
            {
                // Nullable parameters for embedded SQL. Для nullable типов (не реализованы или баг в Oracle ODP .Net)
                //            Oracle data type for nullable (i.e. Nullable<long>) shows as OracleParameterStatus.NullFetched when
                //            its value wasn't initialized. This function leads to GPF.
                //                -- pt исходный тип
                //                -- rt тип результата (c удалением при необходимости Nullable<xxx>)
                //                -- isgen - признак generic-типа

                Type rt = 
                    isgen ? pt.GetGenericArguments()[0] : pt;                

                // NUMERIC - число
                if (   rt == typeof(int)   || rt == typeof(uint)
                    || rt == typeof(short) || rt == typeof(double)
                    || rt == typeof(long)  || rt == typeof(ulong)
                    || rt == typeof(decimal)
                   )
                {
                    // The value may come back as some other CLR number, not OracleDecimal, so it
                    // goes through decimal first.
                    OracleDecimal rs = (op.Value.GetType() == typeof(OracleDecimal)) ? (OracleDecimal)op.Value : new OracleDecimal(Convert.ToDecimal(op.Value));
                    res = RParamConverter.ToObject(rs.Value, rt);
                }
                // Обработка DateTime
                else if (rt == typeof(DateTime))
                {
                    // Dates are assumed to arrive as OracleDate; any other representation fails
                    // this cast.
                    res = RParamConverter.ToObject(((OracleDate)op.Value).Value, rt);
                }
                else
                {
                    // STRING - строка
                    if(op.Value != null)
                    {
                        // LOB and XML types each have their own wrapper; every other type is read
                        // as OracleString.
                        switch (op.OracleDbType)
                        {
                            case OracleDbType.Clob:
                                val = ((OracleClob)op.Value).Value;
                                break;
                            case OracleDbType.Blob:
                                val = ((OracleBlob)op.Value).Value;
                                break;
                            case OracleDbType.XmlType:
                                val = ((OracleXmlType)op.Value).Value;
                                break;
                            default:
                                val = (op.Value is OracleDecimal) ? (object)((OracleDecimal)op.Value).Value : ((OracleString)op.Value).Value;
                                break;
                        }
                    }

                    // An inner null, such as a null OracleString, gets the default for rt rather
                    // than null.
                    if (val != null)
                    {
                        res = RParamConverter.ToObject(val, rt);
                    }
                    else
                    {
                        res = RParamConverter.nvl(rt);
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Returns the given value, or a new instance of pt when value is null, set to null when
        /// the parameter fetched a null.
        /// </summary>
        public static object ToObject(OracleParameter op, Type pt, object value)
        {
            bool isgen = pt.IsGenericType;
            bool isnull = (op.Status == OracleParameterStatus.NullFetched);
            object curVal = value;

            // Если значение не задано, то требуется создать класс с помощью конструктора без параметров
            // для указанного типа.
            if (curVal == null)
            {
                // Needed when no value is supplied. A reference type without a parameterless
                // constructor throws.
                ConstructorInfo ci = pt.GetConstructor(Type.EmptyTypes);
                if (ci == null && !pt.IsValueType)
                {
                    throw new Exception("Не существует конструктор без параметров для класса " + pt.ToString());
                }
                curVal = (ci == null) ? Activator.CreateInstance(pt) : ci.Invoke(null);
            }

            // Обработка Nullable (x?)
            curVal = isnull ? null : curVal;

            return curVal;

        }
    }
}
