using QUARATOR.Core;

namespace QUARATOR.Core
{
    /// <summary>
    /// Интерфейс XML-представления объекта
    /// </summary>
    public interface IXMLPresentation
    {
        /// <summary>
        /// XML-представление объекта
        /// </summary>
        string XMLString { get; }
    }
}
