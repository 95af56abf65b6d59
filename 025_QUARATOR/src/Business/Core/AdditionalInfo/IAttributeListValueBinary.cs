namespace QUARATOR.Business.Core.AdditionalInfo
{
    /// <summary>
    /// Списочное значение атрибута бинарного типа ("объект в XML").
    /// </summary>
    public interface IAttributeListValueBinary : IAttributeListValue
    {
    }
}
