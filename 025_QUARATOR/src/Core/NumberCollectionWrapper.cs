/*
 * Wraps a list of decimals as a number array value of the DataTypeWrapper family. It is built from
 * nothing, one number or ';'-separated text, or filled later through Assign, which unwraps other
 * wrappers first. Serialize turns it back into ';'-separated text, and a null list and an empty
 * list both count as null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUARATOR.Core;

namespace QUARATOR.Core
{
    /// <summary>
    /// Класс-обертка для простого типа <b>number array</b>.
    /// </summary>
    /// <remarks>
    /// <para><b>История изменений</b></para>
    /// <list type="table">
    /// <listheader>
    /// <term>№</term>
    /// <description>Описание изменения</description>
    /// </listheader>
    /// <item>
    /// <term>83089</term>
    /// <description>Создание. Введение понятия простые типы данных.</description>
    /// </item>
    /// </list>
    /// </remarks>
    public class NumberCollectionWrapper : DataTypeWrapper
    {
        #region Private fields
        /// <summary>
        /// Holds the list as given, whether null or empty; IsNull treats both the same.
        /// </summary>
        private IList<decimal> m_Value;
        #endregion

        #region Ctor's
        public NumberCollectionWrapper()
        {
            Value = null;
        }

        /// <summary>
        /// Starts with a one-element list, so the value 4 becomes [4].
        /// </summary>
        public NumberCollectionWrapper(decimal value)
        {
            Value = new List<decimal>();
            Value.Add(value);
        }

        /// <summary>
        /// Each ';'-separated piece goes through Convert.ToDecimal with the current culture, so
        /// "3;7" gives [3, 7], while an empty piece, as in "3;;7", makes the conversion throw.
        /// </summary>
        public NumberCollectionWrapper(string val)
        {
            if (!string.IsNullOrEmpty(val))
            {
                string[] values = val.Split(';');
                Value = new List<decimal>();
                foreach (string strVal in values)
                {
                    Value.Add(Convert.ToDecimal(strVal));
                }
            }
            else
                Value = null;
        }
        #endregion

        /// <summary>
        /// The setter keeps the reference it receives, and GetValue returns that same list, so
        /// changes made by callers show up here.
        /// </summary>
        public IList<decimal> Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                m_Value = value;
            }
        }

        /// <summary>
        /// Присвоение значения.
        /// </summary>
        /// <value>Значение типа <b>string</b>, <b>IList&lt;decimal&gt;</b>, <b>IEnumerable</b></value>
        public override void Assign(object val)
        {
            // A source wrapper is replaced by its inner value before the type checks below.
            object sourceObj = val;
            // Starts as an empty list, so a null source or empty text leaves an empty list rather
            // than null; IsNull still reports it as null.
            IList<decimal> value = new List<decimal>();

            DataTypeWrapper wrapper = val as DataTypeWrapper;
            if (wrapper != null) sourceObj = wrapper.GetValue();

            if (sourceObj != null)
            {
                // A string source is split on ';' as in the string constructor; other
                // IEnumerable sources are converted item by item.
                string strVal = sourceObj as string;
                // The string check must come first, because a string is also IEnumerable and would
                // otherwise be read char by char.
                IEnumerable enumVal = sourceObj as IEnumerable;
                if (strVal != null)
                {
                    if (strVal.Length > 0)
                        value = new NumberCollectionWrapper(strVal).Value;
                }
                else if (enumVal != null)
                {
                    foreach (object obj in enumVal)
                    {
                        value.Add(Convert.ToDecimal(obj));
                    }
                }
                else
                    value.Add(Convert.ToDecimal(sourceObj));
            }

            Value = value;
            return;
        }

        public override object GetValue()
        {
            return Value;
        }

        public override bool IsNull
        {
            get
            {
                return Value == null || Value.Count == 0;
            }
        }

        /// <summary>
        /// Gives "" when IsNull; otherwise each item goes through OracleToChar, joined with ';', so
        /// [3, 7] is written as the two texts joined by a single ';'.
        /// </summary>
        public override string Serialize()
        {
            System.Globalization.NumberFormatInfo numFmt = new System.Globalization.NumberFormatInfo();
            numFmt.NumberDecimalSeparator = ".";
            StringBuilder result = new StringBuilder();
            if (!IsNull)
            {
                for (int i = 0; i < Value.Count; i++)
                {
                    if (i > 0)
                        result.Append(';');
                    decimal val = Value[i];
                    result.Append(val.OracleToChar());
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// DataType always returns Number, so this is always true.
        /// </summary>
        public override bool IsNumber
        {
            get
            {
                return DataType == TypeOfParameter.Number;
            }
        }

        public override bool IsArray
        {
            get
            {
                return true;
            }
        }

        public override TypeOfParameter DataType
        {
            get
            {
                return TypeOfParameter.Number;
            }
        }

        /// <summary>
        /// Two wrappers match when base.Equals already says so, or when both lists are non-null
        /// with the same count and equal items in order: [1, 2] matches [1, 2], but [1, 2] against
        /// [2, 1] fails at index 0. If either list is null, the result stays at whatever
        /// base.Equals gave.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool result = base.Equals(obj);
            if (!result)
            {
                NumberCollectionWrapper w = obj as NumberCollectionWrapper;
                if (w != null)
                {
                    if (Value != null && w.Value != null)
                        result = Value.Count == w.Value.Count;
                    if (result)
                    {
                        for (int i = 0; i < Value.Count; i++)
                        {
                            result = Value[i] == w.Value[i];
                            if (!result)
                                break;
                        }
                    }
                }
            }
            return result;
        }
    }
}
