/*
 * Wraps one typical phase parameter and adds the data of a single execution: a value, a bind name
 * and an operation parameter name, which callers set after construction. Name, Type and IsOutput
 * are read straight from the wrapped parameter on every call, so they always match it.
 * GetWrapStringValue picks a wrapper class by Type, casts Value to it and returns the wrapped
 * value as text.
 */
using System;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core;

namespace QUARATOR.Core.OperationEngine
{
    /// <summary>
    /// класс хранит набор индексов на параметры банковской операции
    /// и параметры телаэтапа на котором выполняется операция
    /// </summary>
    internal class RExecutingPhaseParam
    {
        private ITypicalPhaseParameter m_PhaseParameter;

        private IDataWrapper m_value;

        private string m_nameOperParameter;

        /// <summary>
        /// Bind-имя выходного параметра
        /// </summary>
        private string m_BindName;

        /// <summary>
        /// The argument is not checked here, so a null phaseParameter only shows up later, as a
        /// NullReferenceException when Name, Type or IsOutput is read.
        /// </summary>
        public RExecutingPhaseParam(ITypicalPhaseParameter phaseParameter)
        {
            m_PhaseParameter = phaseParameter;
        }

        public ITypicalPhaseParameter PhaseParameter
        {
            get { return m_PhaseParameter; }
        }

        public String Name
        {
            get { return PhaseParameter.Name; }
        }

        public String BindName
        {
            get { return m_BindName; }
            set { m_BindName = value; }
        }

        public IDataWrapper Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public string NameOperParameter
        {
            get { return m_nameOperParameter; }
            set { m_nameOperParameter = value; }
        }

        public TypeOfParameter Type
        {
            get { return PhaseParameter.Type; }
        }

        public bool IsOutput
        {
            get { return PhaseParameter.IsOutput; }
        }

        public string GetWrapStringValue()
        {
            string result = string.Empty;
            // Value must hold the wrapper class that matches Type. Any other class throws
            // InvalidCastException, and a null Value throws NullReferenceException.
            switch (Type)
            {
                case TypeOfParameter.String:
                    result = ((StringWrapper)Value).Value.ToString();
                    break;
                case TypeOfParameter.Numeric:
                    result = ((NumberWrapper)Value).Value.ToString();
                    break;
                case TypeOfParameter.Date:
                    result = ((DateWrapper)Value).Value.ToString();
                    break;
                // Every Type other than Numeric and Date falls back to the string cast, so these
                // types also need a StringWrapper in Value.
                default:
                    result = ((StringWrapper)Value).Value.ToString();
                    break;
            }
            return result;
        }

    }
}
