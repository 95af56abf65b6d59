using System;
using System.Security.Cryptography;
using QUARATOR.Common;
using QUARATOR.Core;


#region Утилиты для работы с битовыми полями

namespace QUARATOR.Core
{
    /// <summary>
    /// Утилиты для работы с битовыми полями
    /// </summary>
    public static class BitUtility
    {
        /// <summary>
        /// Проверяет значение бита
        /// </summary>
        /// <typeparam name="T">Тип</typeparam>
        /// <param name="val">Проверяемая переменная</param>
        /// <param name="mask">Маска проверяемого бита</param>
        /// <returns>Истина, если бит установлен</returns>
        public static Boolean BitGet<T>(this T val, T mask) where T : IConvertible
        {
            // Both values are widened to UInt64 so one routine serves every integral type and
            // enum; a negative signed value throws here.
            UInt64 value = val.ToUInt64(null);
            UInt64 m = mask.ToUInt64(null);

            UInt64 vm = value & m;

            // True only if every bit of the mask is set: for val 0b0110, mask 0b0100 gives true
            // and mask 0b0101 gives false.
            return vm == m;

        }

        /// <summary>
        /// Проверяет значение бита
        /// </summary>
        /// <param name="val">Проверяемая переменная</param>
        /// <param name="mask">Маска проверяемого бита</param>
        /// <returns>Истина, если бит установлен</returns>
        public static Boolean BitGet(Int64 val, Int64 mask)
        {

            // Same all-bits rule for Int64 without the unsigned conversion, so negative values are
            // accepted.
            return (val & mask) == mask;

        }



        /// <summary>
        /// Устанавливает в переменной бит mask в 1
        /// </summary>
        public static T BitSet<T>(this T val, T mask) where T : IConvertible
        {
            UInt64 value = val.ToUInt64(null);
            UInt64 m = mask.ToUInt64(null);

            UInt64 vm = value | m;

            // Enum.ToObject only accepts enum types, so BitSet and BitClear work only when T is an
            // enum.
            Object res = Enum.ToObject(typeof(T), vm);

            return (T)res;
        }

        /// <summary>
        /// Устанавливает в переменной бит mask в 0
        /// </summary>
        public static T BitClear<T>(this T val, T mask) where T : IConvertible
        {
            UInt64 value = val.ToUInt64(null);
            UInt64 m = mask.ToUInt64(null);

            // XOR with all ones inverts the mask: mask 0b0100 keeps every bit except bit 2.
            UInt64 vm = value & (UInt64.MaxValue ^ m);

            Object res = Enum.ToObject(typeof(T), vm);

            return (T)res;
        }


        /// <summary>
        /// Sets the mask bits when value is true and clears them otherwise; T must be an enum.
        /// </summary>
        public static T SetFlag<T>(this T flags, T mask, Boolean value) where T : IConvertible
        {
            if (value)
                return BitSet<T>(flags, mask);
            else
                return BitClear<T>(flags, mask);
        }
    }
}
#endregion
