namespace QUARATOR.Business.Core.AdditionalInfo
{
    /// <summary>
    /// Списочное значение атрибута
    /// </summary>
    public interface IAttributeListValue : IAttributeValue
    {
        /// <summary>
        /// Creates a new list element and returns it for filling.
        /// </summary>
        IAttributeValue AddNewItem();
    }
}
