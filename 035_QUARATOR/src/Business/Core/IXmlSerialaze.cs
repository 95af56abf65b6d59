using System.Xml;

namespace QUARATOR.Business.Core
{
    /// <summary>
    /// Интерфейс Xml сериализации объекта
    /// </summary>
    public interface IXmlSerialaze
    {
        /// <summary>
        /// Добавить в объект
        /// </summary>
        /// <param name="parent">Родительский объект</param>
        XmlNode AppendToXML(XmlNode parent);

        /// <summary>
        /// Загрузить из xml данные об обекте
        /// </summary>
        /// <param name="node">Xml данные</param>
        void LoadFromXML(XmlNode node);

        /// <summary>
        /// Получить XmlDocment
        /// </summary>
        XmlDocument GetXml();
    }
}
