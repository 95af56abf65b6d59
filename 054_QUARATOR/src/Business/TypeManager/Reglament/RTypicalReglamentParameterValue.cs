using System;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.TypeManager.Reglament
{
    /// <summary>
    /// Описывает экземпляр параметра типового регламента
    /// </summary>
    public class RTypicalReglamentParameterValue : ObservableObject
    {
        #region TypicalOperationParameter
        /// <summary>
        /// тип параметра операции
        /// </summary>
        public RTypicalOperationParameter TypicalOperationParameter
        {
            get
            {
                return m_TypicalOperationParameter;
            }
        }
        private RTypicalOperationParameter m_TypicalOperationParameter;
        #endregion

        #region Value
        /// <summary>
        /// Значение
        /// </summary>
        public object Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                m_Value = value;
                this.RaisePropertyChanged(() => Value);
            }
        }
        private object m_Value;
        #endregion 

        #region конструкторы
        /// <summary>
        /// Initializes an <see cref="RTypicalReglamentParameterValue"/> instance.
        /// </summary>
        /// <param name="typicalOperationParameter">The typical operation parameter.</param>
        /// <param name="value">The value.</param>
        public RTypicalReglamentParameterValue(RTypicalOperationParameter typicalOperationParameter, Object value)
        {
            m_TypicalOperationParameter = typicalOperationParameter;
            m_Value = value;
            // A null typicalOperationParameter throws here. The name is copied once, so it does
            // not follow later renames of the parameter.
            m_sName = typicalOperationParameter.Name;
        }
        /// <summary>
        /// Initializes an <see cref="RTypicalReglamentParameterValue"/> instance.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        public RTypicalReglamentParameterValue(string name, Object value)
        {
            // This overload has no operation parameter, so TypicalOperationParameter stays null.
            m_Value = value;
            m_sName = name;
        }
        #endregion

        #region Name
        /// <summary>
        /// Наименование
        /// </summary>
        public string Name
        {
            get { return m_sName; }
        }
        private string m_sName;
        #endregion
    }
}
