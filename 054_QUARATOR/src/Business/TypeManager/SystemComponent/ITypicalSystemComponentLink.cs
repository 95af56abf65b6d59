using QUARATOR.Business.Core;

namespace QUARATOR.Business.TypeManager.SystemComponent
{
    /// <summary>
    /// Зависимость типового объекта системы от другого объекта (LinkedComponent).
    /// </summary>
    public interface ITypicalSystemComponentLink : IBaseObject
    {
        ITypicalSystemComponent LinkedComponent { get; }

        decimal LinkedComponentID { get; }

        /// <summary>
        /// Зависимость действует
        /// </summary>
        bool IsEnabled { get; }

        bool IsGroup { get; }

        bool IsStandard { get; }
    }
}
