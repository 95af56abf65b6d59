using System;
using System.Reflection;
using System.Windows.Resources;
using QUARATOR.Common;

namespace QUARATOR.Core
{
    /// <summary>
    /// Класс методов расширения для типа System.Object, позволяющий преобразовывать из объявленного типа DBNull в NULL указанного типа 
    /// </summary>
    public static class RParamConverter
    {

        /// <summary>
        /// Преобразование из объявленного типа System.DBNull в эквивалент null указанного типа
        /// </summary>
        /// <remarks>Для каждого типа в .NET имеется свое значение NULL, для значений нессылочного типа NULL эквивалентен 0. 
        /// Однако, в отличии от значений нессылочных типов, число DBNull эквивалентно NULL для любого типа данных.
        /// В связи с тем, что некоторые методы (например, ExecuteScale, CommandScaleReport) для заполнения параметра DataParameter используют тип System.Object, данный метод позволяет преобразовать его в соответствующий тип</remarks>
        public static object nvl
        (System.Type t)
        {
            // Returns the value used in place of DBNull for a supported type; unsupported types
            // throw rather than return null.
            object ob = null;
            if (t == typeof(Int32))
            {
                ob = Convert.ToInt32(0);
            }
            else if (t == typeof(Decimal))
            {
                ob = Convert.ToDecimal(0);
            }
            else if (t == typeof(String))
            {
                ob = String.Empty;
            }
            else if (t == typeof(Int64))
            {
                ob = Convert.ToInt64(0);
            }
            else if (t == typeof(Int16))
            {
                ob = Convert.ToInt16(0);
            }
            else if (t == typeof(uint))
            {
                ob = Convert.ToUInt32(0);
            }
            else if (t == typeof(Double))
            {
                ob = Convert.ToDouble(0);
            }
            else if (t == typeof(Single))
            {
                ob = Convert.ToSingle(0);
            }
            else if (t == typeof(ulong))
            {
                ob = Convert.ToUInt64(0);
            }
            else if (t == typeof(DateTime))
            {
                // DateTime has no zero, so MinValue stands for a database null.
                ob = Convert.ToDateTime(DateTime.MinValue);
            }
            else if (t == typeof(Byte[]))
            {
                // Byte arrays are a reference type, so null is kept as their empty value.
                ob = null;
            }
            else
            {
                throw new RGeneralException("Невозможно преобразовать " + t);
            }

            return ob;
        }
        
        /// <summary>
        /// Converts to type t; values that are not IConvertible are returned as is, without any
        /// check against t.
        /// </summary>
        public static object ToObject(object ob, System.Type t)
        {
            object dbo = null;

            //--  Если преобразуемый объект не реализует перечисление IConvertible,             
            //--  то преобразование через Convert.ChangeType вызовит ошибку. 
            //--  Такие объекты присваиваем значению целевого объекта без изменений. 

            IConvertible itest = ob as IConvertible;
            if (itest == null)
                dbo = ob;
            else
                dbo = Convert.ChangeType(ob, t);


            // Convert.ChangeType returns null for a null input, so a null ob ends up here and
            // throws.
            if (dbo == null)
                throw new RGeneralException("Невозможно преобразовать " + t);

            return dbo;
        }


        /// <summary>
        /// Преобразование из объявленного типа System.DBNull в эквивалент null указанного типа
        /// </summary>
        /// <remarks>Для каждого типа в .NET имеется свое значение NULL, для значений нессылочного типа NULL эквивалентен 0. Однако, в отличии от значений нессылочных типов, число DBNull эквивалентно NULL для любого типа данных.
        /// В связи с тем, что некоторые методы (например, ExecuteScale, CommandScaleReport) для заполнения параметра DataParameter используют тип System.Object, данный метод позволяет преобразовать его в соответствующий тип</remarks>
        public static T Nvl<T>(object ob) where T : IConvertible {
            Type t = typeof(T);

            // DBNull is swapped for the type's default first, so e.g. Nvl<int>(DBNull.Value)
            // yields 0 and Nvl<string> yields an empty string.
            if ((object)ob == (object)DBNull.Value)
                ob = nvl(t);

            T dbo;

            IConvertible itest = ob as IConvertible;

            // Reached for null input or a non-convertible object; also reached for byte arrays,
            // whose default is null.
            if (itest == null)
                throw new System.ArgumentException("Переданный объект ob не реализует интерфейс IConvertible");

            dbo = (T)Convert.ChangeType(ob, t);

            if ((object)dbo == null)
                throw new RGeneralException("Невозможно преобразовать " + t);

            return dbo;
        }

        /// <summary>
        /// Преобразование из объявленного типа System.DBNull в эквивалент null указанного типа
        /// </summary>
        /// <remarks>Для каждого типа в .NET имеется свое значение NULL, для значений нессылочного типа NULL эквивалентен 0. Однако, в отличии от значений нессылочных типов, число DBNull эквивалентно NULL для любого типа данных.
        /// В связи с тем, что некоторые методы (например, ExecuteScale, CommandScaleReport) для заполнения параметра DataParameter используют тип System.Object, данный метод позволяет преобразовать его в соответствующий тип</remarks>
        public static object nvl(this object ob, System.Type obtype) {
            // Any generic type is treated as Nullable<T>; its first type argument is used as the
            // target type.
            Boolean isNullable = obtype.IsGenericType;

            if(ob == DBNull.Value) {
                // A nullable target keeps the null instead of getting a zero default, so int?
                // gives null but int gives 0.
                if(isNullable)
                    return null;

                return nvl(obtype);
            }

            Type type = isNullable ? obtype.GetGenericArguments()[0] : obtype;

            return ToObject(ob, type);
        }
    }
}
