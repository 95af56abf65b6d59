using QUARATOR.Business.Core;


using QUARATOR.Collection;

namespace QUARATOR.Core
{
    /// <summary>
    /// Интерфейс перехода.
    /// </summary>
    public interface IBaseTransition:IObject
    {
        /// <summary>
        /// Признак стандартного перехода.
        /// </summary>
        bool IsStandard { get; }

        /// <summary>
        /// Whether the transition is hidden instead of shown when it is not available.
        /// </summary>
        bool HideWhenDisabled { get; }

    }
}
