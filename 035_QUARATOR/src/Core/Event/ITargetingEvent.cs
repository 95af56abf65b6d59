using System.Collections.Generic;

namespace QUARATOR.Core.Event
{
    /// <summary>
    /// Интерфейс адресуемого события.
    /// </summary>
    public interface ITargetingEvent
    {
        /// <summary>
        /// Кому адресовано.
        /// </summary>
        ICollection<string> DestinationLogins { get; }

        /// <summary>
        /// Куда адресовано.
        /// </summary>
        ICollection<string> DestinationComputers { get; }
    }
}
