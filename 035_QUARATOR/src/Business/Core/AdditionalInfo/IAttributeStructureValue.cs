namespace QUARATOR.Business.Core.AdditionalInfo
{
    /// <summary>
    /// Структурное значение атрибута
    /// </summary>
    public interface IAttributeStructureValue : IAttributeSingleValue
    {
        /// <summary>
        /// True when the structure value has a header.
        /// </summary>
        bool IsHasHeader { get; }
    }
}
