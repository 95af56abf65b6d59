namespace QUARATOR.View.Core
{
    /// <summary>
    /// Tells what the selected item stands for; both cases are treated as an attribute.
    /// </summary>
    public enum SourceObjectType
    {
        /// <summary>
        /// Тип выбранного item в качестве объекта
        /// обычно это IPropertyInfo - значит Attribute
        /// </summary>
        TypeOfProperty = 0,
        /// <summary>
        /// Тип выбранного объекта IReportInfo - значит Atribute
        /// </summary>
        TypeOfReport = 1
    }
}
