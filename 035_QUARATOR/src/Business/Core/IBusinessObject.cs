using QUARATOR.Business.TypeManager;

namespace QUARATOR.Business.Core
{
    /// <summary>
    /// Интерфейс бизнес обьекта
    /// </summary>
    public interface IBusinessObject : IObject
    {
        /// <summary>
        /// State is the untyped current state; the generic IBusinessObject&lt;T&gt; variants used
        /// by links, routes and groups carry a typed state enum.
        /// </summary>
        IState State { get; }
    }
}
