using QUARATOR.Business.Core;
using QUARATOR.Business.BankTopology;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// Интерфейс менеджера типовых объектов
    /// </summary>
    public interface ITypicalObjectsManager
    {
        /// <summary>
        /// возвращает операцию 
        /// </summary>
        /// <param name="optp">код</param>
        /// <returns></returns>
        ITypicalOperation GetTypicalOperation(long optp);
        /// <summary>
        /// Looks an operation up by its system name instead of by its numeric code.
        /// </summary>
        ITypicalOperation GetTypicalOperation(TypicalOperationSystemName systemName);
        /// <summary>
        /// Looks a typical phase up by its ID.
        /// </summary>
        ITypicalPhase GetTypicalPhase(long typicalPhaseID);
    }
}
