/*
 * Holds an arbitrary object as the object-typed member of the DataTypeWrapper family, returning it
 * unchanged from GetValue. ToString and Serialize both give an empty string for null and the
 * object's own ToString text otherwise.
 */
using System;
using QUARATOR.Core;

namespace QUARATOR.Core
{
    /// <summary>
    /// Класс-обертка для простого типа <b>object</b>.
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
    public class ObjectWrapper : DataTypeWrapper
    {
        #region Private fields
        private object m_Value;
        #endregion

        #region Ctor's

        /// <summary>
        /// Конструктор создает объект с переданным значением.
        /// </summary>
        /// <param name="val">Значение типа <b>object</b>.</param>
        public ObjectWrapper(object val)
        {
            // Stored as given with no conversion, so the wrapper holds the same reference the
            // caller passed.
            Value = val;
        }
        #endregion

        public object Value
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

        public override object GetValue()
        {
            return Value;
        }

        public override bool IsNull
        {
            get
            {
                return Value == null;
            }
        }

        public override string ToString()
        {
            if (IsNull)
                return string.Empty;
            else
                return Value.ToString();
        }

        public override string Serialize()
        {
            if(IsNull)
                return string.Empty;
            else
                return Value.ToString();
        }

        public override bool IsObject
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
                return TypeOfParameter.Object;
            }
        }

        /// <summary>
        /// The == here compares object references, so new ObjectWrapper(5) and another new
        /// ObjectWrapper(5) box 5 separately and do not match at this step. In that case the result
        /// comes from base.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            ObjectWrapper objWrapper = obj as ObjectWrapper;
            if (objWrapper != null)
            {
                if (Value == objWrapper.Value)
                    return true;
            }
            return base.Equals(obj);
        }
    }
}
