/*
 * Holds one phase parameter as plain in-memory values; every setter raises a change notification,
 * even when the value is unchanged.
 */
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// A parameter of a typical phase: its name, kind of value and direction. The phase keeps its
    /// parameters as one text (<see cref="RTypicalPhaseParametersList"/>).
    /// </summary>
    public class RTypicalPhaseParameter : RBaseObject, ITypicalPhaseParameter
    {
        private string m_Name = string.Empty;
        /// <summary>
        /// A new parameter is a String that is neither input nor output. Unlike an operation
        /// parameter, it has no Result direction and no flags field.
        /// </summary>
        private TypeOfParameter m_Type = TypeOfParameter.String;
        private bool m_IsInput;
        private bool m_IsOutput;

        public RTypicalPhaseParameter()
        {
        }

        public string Name
        {
            get { return m_Name; }
            set
            {
                m_Name = value;
                NotifyPropertyChanged(() => Name);
            }
        }

        public TypeOfParameter Type
        {
            get { return m_Type; }
            set
            {
                m_Type = value;
                NotifyPropertyChanged(() => Type);
            }
        }

        public bool IsInput
        {
            get { return m_IsInput; }
            set
            {
                m_IsInput = value;
                NotifyPropertyChanged(() => IsInput);
            }
        }

        public bool IsOutput
        {
            get { return m_IsOutput; }
            set
            {
                m_IsOutput = value;
                NotifyPropertyChanged(() => IsOutput);
            }
        }
    }
}
