namespace QUARATOR.Business.Core.AdditionalInfo
{
    /// <summary>
    /// Двоичное значение атрибута
    /// </summary>
    public interface IAttributeBinaryValue : IAttributeSingleValue
    {
        /// <summary>
        /// Имя файла
        /// </summary>
        string FileName { get; set; }
    }
}
