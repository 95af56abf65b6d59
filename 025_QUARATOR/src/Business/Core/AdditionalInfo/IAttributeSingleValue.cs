namespace QUARATOR.Business.Core.AdditionalInfo
{
    /// <summary>
    /// Attribute value that holds a single value, as against a list of values.
    /// </summary>
    public interface IAttributeSingleValue : IAttributeValue
    {
    }
}
