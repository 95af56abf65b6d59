/*
 * Abstract base for a parameter that exposes its owning bank operation, the phase number that
 * assigned its value, and the value as a named nullable value, all read-only.
 */
using QUARATOR.Common;
using QUARATOR.Business.BankOperation;
using QUARATOR.Core;

namespace QUARATOR.BankOperation
{
    public abstract class RBankOperationParameterNew : RObject, IBankOperationParameterNew
    {
        #region Fields
        private IBankOperation m_BankOperation;
        private RNamedNullableValue m_Value;
        private int m_PhaseNumberAssignedValue;
        #endregion

        /// <summary>
        /// Protected, so only subclasses can be created.
        /// </summary>
        protected RBankOperationParameterNew()
        {
        }

        public IBankOperation BankOperation
        {
            get { return m_BankOperation; }
        }

        public int PhaseNumberAssignedValue
        {
            get { return m_PhaseNumberAssignedValue; }
        }

        /// <summary>
        /// Exposes the concrete RNamedNullableValue field through its interface type.
        /// </summary>
        public INamedNullableValue Value
        {
            get { return m_Value; }
        }
    }
}
