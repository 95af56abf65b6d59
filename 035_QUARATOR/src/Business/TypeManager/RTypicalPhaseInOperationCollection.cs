using QUARATOR.Collection;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// Phases of a typical operation, in the order they are loaded; saved with the operation.
    /// </summary>
    public class RTypicalPhaseInOperationCollection : ObservableCollectionWithViewFactory<ITypicalPhaseInOperation>, ITypicalPhaseInOperationCollection
    {
        private readonly ITypicalOperation m_TypicalOperation;

        public RTypicalPhaseInOperationCollection(ITypicalOperation typicalOperation)
        {
            m_TypicalOperation = typicalOperation;
        }

        /// <summary>
        /// The operation the phases belong to.
        /// </summary>
        public ITypicalOperation TypicalOperation
        {
            get { return m_TypicalOperation; }
        }

        /// <summary>
        /// Returns the phase whose number in the operation is phaseNumber, or null.
        /// </summary>
        public ITypicalPhaseInOperation Find(int phaseNumber)
        {
            foreach (ITypicalPhaseInOperation phase in this)
            {
                if (phase.IdInOperation == phaseNumber)
                    return phase;
            }
            return null;
        }

        /// <summary>
        /// Number for a new phase: one more than the greatest number in the operation.
        /// </summary>
        public int GetNextPhaseNumber()
        {
            int result = 0;
            foreach (ITypicalPhaseInOperation phase in this)
            {
                if (phase.IdInOperation > result)
                    result = phase.IdInOperation;
            }
            return result + 1;
        }
    }
}
