using System.Reflection.Emit;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.Core.OperationEngine
{
    /// <summary>
    /// Реализация класса для передачи параметров, при построении функции в методе "ConstructExecuteOperationMethod" в движке операций.
    /// </summary>
    public class ExecuteOperationParameters : ObservableObject, IExecuteOperationParameters
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        public ExecuteOperationParameters()
        {
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="typicalOperation">Типовая операция.</param>
        public ExecuteOperationParameters(ITypicalOperation typicalOperation) : this(typicalOperation, null)
        {
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="typicalOperation">Типовая операция.</param>
        /// <param name="parameters">Параметры выполнения операции.</param>
        public ExecuteOperationParameters(ITypicalOperation typicalOperation, INamedNullableValueList parameters)
        {
            // Assigning through the properties raises change notifications here too; the
            // single-argument constructor leaves Parameters null.
            this.TypicalOperation = typicalOperation;
            this.Parameters = parameters;
        }

        private ITypicalOperation m_TypicalOperation;
        /// <summary>
        /// Типовая операция.
        /// </summary>
        public ITypicalOperation TypicalOperation
        {
            get
            {
                return m_TypicalOperation;
            }
            set
            {
                // Notifies on every assignment, even when the same operation is set again.
                m_TypicalOperation = value;
                // The string must match the property name, or listeners watching by name miss the
                // change after a rename.
                RaisePropertyChanged("TypicalOperation");
            }
        }

        private INamedNullableValueList m_Parameters;
        /// <summary>
        /// Параметры выполнения операции.
        /// </summary>
        public INamedNullableValueList Parameters
        {
            get
            {
                return m_Parameters;
            }
            set
            {
                m_Parameters = value;
                // Same rule as above: keep this name in step with the property.
                RaisePropertyChanged("Parameters");
            }
        }
    }
}
