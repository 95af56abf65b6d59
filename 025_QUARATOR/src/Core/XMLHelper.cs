using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using System.Security;
using System.Text;
using System.Xml;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core.Extensions;
using QUARATOR.Protocol.Core;

namespace QUARATOR.Core
{
    /// <summary>
    /// Чтение и запись значений в XML-узлах при выгрузке и загрузке объектов.
    /// A path is an XPath relative to the node; a document stands for its root element.
    /// </summary>
    public static class XMLHelper
    {
        private static XmlNode Root(XmlNode node)
        {
            XmlDocument doc = node as XmlDocument;
            return (doc != null && doc.DocumentElement != null) ? doc.DocumentElement : node;
        }

        /// <summary>
        /// Текст дочернего узла; null, если узла нет
        /// </summary>
        public static string GetValueSafety(XmlNode node, string path)
        {
            if (node == null)
                return null;
            XmlNode child = Root(node).SelectSingleNode(path);
            return child == null ? null : child.InnerText;
        }

        /// <summary>
        /// Значение атрибута узла; null, если атрибута нет
        /// </summary>
        public static string GetAttrSafety(XmlNode node, string name)
        {
            if (node == null)
                return null;
            XmlAttributeCollection attributes = Root(node).Attributes;
            XmlAttribute attr = attributes == null ? null : attributes[name];
            return attr == null ? null : attr.Value;
        }

        /// <summary>
        /// Число из текста дочернего узла; 0, если узла нет или он пуст
        /// </summary>
        public static decimal GetValueDecimal(XmlNode node, string path)
        {
            return ParseDecimal(GetValueSafety(node, path), 0);
        }

        /// <summary>
        /// Число из атрибута узла; defaultValue, если атрибута нет или он пуст
        /// </summary>
        public static decimal GetAttrDecimal(XmlNode node, string name, decimal defaultValue)
        {
            return ParseDecimal(GetAttrSafety(node, name), defaultValue);
        }

        private static decimal ParseDecimal(string text, decimal defaultValue)
        {
            if (string.IsNullOrWhiteSpace(text))
                return defaultValue;
            return decimal.Parse(text.Trim().Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture);
        }

        public static bool Exist(XmlAttributeCollection attributes, string name)
        {
            return attributes != null && attributes[name] != null;
        }

        /// <summary>
        /// Записать текст в дочерний узел, создав его при отсутствии
        /// </summary>
        public static void SetText(XmlNode node, string path, string value)
        {
            XmlNode root = Root(node);
            XmlNode child = root.SelectSingleNode(path) ?? CreateXmlNode(root, path);
            child.InnerText = value ?? string.Empty;
        }

        /// <summary>
        /// Writes the value to the child element of that name (inElement) or to the node's attribute
        /// </summary>
        public static void SetValueToWay(XmlNode node, string name, string value, bool inElement)
        {
            if (inElement)
                SetText(node, name, value);
            else
                SetOrCreateAttr(node, name, value);
        }

        /// <summary>
        /// Записать значение в существующий атрибут узла
        /// </summary>
        public static void SetAttr(XmlNode node, string name, string value)
        {
            XmlAttributeCollection attributes = Root(node).Attributes;
            XmlAttribute attr = attributes == null ? null : attributes[name];
            if (attr != null)
                attr.Value = value;
        }

        /// <summary>
        /// Записать значение в атрибут, если узел и значение заданы
        /// </summary>
        public static void SetAttrSafety(XmlNode node, string name, string value)
        {
            if (node != null && value != null)
                SetOrCreateAttr(node, name, value);
        }

        /// <summary>
        /// Записать значение в атрибут узла, создав его при отсутствии
        /// </summary>
        public static void SetOrCreateAttr(XmlNode node, string name, string value)
        {
            XmlNode root = Root(node);
            XmlAttribute attr = root.Attributes[name];
            if (attr == null)
            {
                attr = root.OwnerDocument.CreateAttribute(name);
                root.Attributes.Append(attr);
            }
            attr.Value = value;
        }

        /// <summary>
        /// Создать элемент и добавить его в родительский узел (в пустой документ - как корень)
        /// </summary>
        public static XmlNode CreateXmlNode(XmlNode parent, string name)
        {
            XmlDocument doc = parent as XmlDocument ?? parent.OwnerDocument;
            XmlElement element = doc.CreateElement(name);
            Root(parent).AppendChild(element);
            return element;
        }

        public static string XmlEscape(this string text)
        {
            return text == null ? null : SecurityElement.Escape(text);
        }

        /// <summary>
        /// Отформатировать XML с отступами; текст, который не разбирается, возвращается без изменений
        /// </summary>
        public static string FormatXml(string xml)
        {
            string error;
            return FormatXml(xml, out error);
        }

        public static string FormatXml(string xml, out string error)
        {
            error = null;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xml);
                StringBuilder sb = new StringBuilder();
                XmlWriterSettings settings = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true };
                using (XmlWriter writer = XmlWriter.Create(sb, settings))
                {
                    doc.Save(writer);
                }
                return sb.ToString();
            }
            catch (XmlException ex)
            {
                error = ex.Message;
                return xml;
            }
        }

        /// <summary>
        /// Тип элементов типизированной коллекции; null, если коллекция не типизирована
        /// </summary>
        public static Type GetGenericType(IList collection)
        {
            if (collection == null)
                return null;
            for (Type type = collection.GetType(); type != null; type = type.BaseType)
            {
                if (type.IsGenericType && type.GetGenericArguments().Length == 1)
                    return type.GetGenericArguments()[0];
            }
            foreach (Type itf in collection.GetType().GetInterfaces())
            {
                if (itf.IsGenericType && itf.GetGenericTypeDefinition() == typeof(System.Collections.Generic.IList<>))
                    return itf.GetGenericArguments()[0];
            }
            return null;
        }

        /// <summary>
        /// Выгрузить коллекцию в элемент с именем свойства; каждый элемент коллекции выгружает себя сам
        /// </summary>
        public static void AppendCollection(XmlNode parent, string name, object collection)
        {
            XmlNode collNode = CreateXmlNode(parent, name);
            IEnumerable items = collection as IEnumerable;
            if (items == null)
                return;
            foreach (object item in items)
            {
                IXmlSerialaze serializable = item as IXmlSerialaze;
                if (serializable != null)
                    AppendItem(collNode, serializable);
            }
        }

        /// <summary>
        /// Writes the object into an element named after its type. An object that writes itself into the node it
        /// is given fills that element; an object that makes its own element takes the element's place;
        /// a deleted object writes nothing and the element is dropped. Returns the object's element.
        /// </summary>
        private static XmlNode AppendItem(XmlNode parent, IXmlSerialaze item)
        {
            XmlNode itemNode = CreateXmlNode(parent, item.GetType().Name);
            XmlNode written = item.AppendToXML(itemNode);
            if (written == null)
            {
                itemNode.ParentNode.RemoveChild(itemNode);
                return null;
            }
            if (written != itemNode && written.ParentNode == itemNode && itemNode.ChildNodes.Count == 1)
            {
                itemNode.ParentNode.ReplaceChild(written, itemNode);
                return written;
            }
            return itemNode;
        }

        /// <summary>
        /// Загрузить коллекцию из элемента с именем свойства. Each item is made by the owner's
        /// factory method, which receives the item's node, or else by the item type's constructor
        /// and then loaded from the node.
        /// </summary>
        public static void LoadCollection(XmlNode node, object owner, Type itemType, MethodInfo factoryMethod, IList collection, string name, object[] constructorParameters)
        {
            XmlNode collNode = Root(node).SelectSingleNode(name);
            if (collNode == null || collection == null)
                return;
            collection.Clear();
            foreach (XmlNode itemNode in collNode.ChildNodes)
            {
                if (itemNode.NodeType != XmlNodeType.Element)
                    continue;
                object item;
                if (factoryMethod != null)
                {
                    item = factoryMethod.Invoke(owner, new object[] { itemNode });
                }
                else
                {
                    Type type = ItemTypeByName(itemType, itemNode.Name);
                    item = constructorParameters != null ? type.GetInstance(constructorParameters) : type.GetInstance();
                    IXmlSerialaze serializable = item as IXmlSerialaze;
                    if (serializable != null)
                        serializable.LoadFromXML(itemNode);
                }
                if (item != null)
                    collection.Add(item);
            }
        }

        /// <summary>
        /// An abstract item type stands for the item types derived from it: the element name, which
        /// AppendCollection writes as the item's type name, picks the one to build.
        /// </summary>
        private static Type ItemTypeByName(Type itemType, string elementName)
        {
            if (itemType == null || !itemType.IsAbstract || itemType.Name == elementName)
                return itemType;
            foreach (Type type in itemType.Assembly.GetTypes())
            {
                if (type.Name == elementName && !type.IsAbstract && itemType.IsAssignableFrom(type))
                    return type;
            }
            return itemType;
        }

        /// <summary>
        /// Writes the collection given by a property, () =&gt; Collection, into an element named after the property
        /// </summary>
        public static void AppendCollection<T>(this XmlNode parent, Expression<Func<T>> collectionProperty)
        {
            AppendCollection(parent, collectionProperty.PropertyName(), collectionProperty.Compile()());
        }

        /// <summary>
        /// Loads the collection given by a property from the element named after the property. Without an item type
        /// the collection's own item type is built; the constructor parameters are handed to each item.
        /// </summary>
        public static void LoadCollection<T>(this XmlNode node, Expression<Func<T>> collectionProperty, Type itemType = null, params object[] constructorParameters)
        {
            IList collection = collectionProperty.Compile()() as IList;
            if (itemType == null)
                itemType = GetGenericType(collection);
            if (constructorParameters != null && constructorParameters.Length == 0)
                constructorParameters = null;
            LoadCollection(node, null, itemType, null, collection, collectionProperty.PropertyName(), constructorParameters);
        }

        /// <summary>
        /// Writes an object for the overloader into an XmlWrapper element: Object with the object's Guid,
        /// TypeID and ID and its own XML, then UsedObjects with an ObjectRef for each used object
        /// (a reference tag, such as an object link, is written inside its ObjectRef). Returns the wrapper.
        /// </summary>
        public static XmlNode AppendXmlWrapper(this IOverloadedObject obj, XmlNode parent, IProtocol protocol = null)
        {
            XmlNode wrapper = CreateXmlNode(parent, "XmlWrapper");
            XmlNode objectNode = CreateXmlNode(wrapper, "Object");
            SetOrCreateAttr(objectNode, "Guid", obj.Guid ?? string.Empty);
            SetOrCreateAttr(objectNode, "TypeID", obj.TypeID.ToString(CultureInfo.InvariantCulture));
            SetOrCreateAttr(objectNode, "ID", Convert.ToInt64(obj.ID).ToString(CultureInfo.InvariantCulture));
            AppendItem(objectNode, obj);

            XmlNode usedNode = CreateXmlNode(wrapper, "UsedObjects");
            foreach (IBDObjectReference reference in obj.GetReferencesOnUsedObjects())
            {
                XmlNode refNode = CreateXmlNode(usedNode, "ObjectRef");
                SetOrCreateAttr(refNode, "TypeID", reference.TypeID.ToString(CultureInfo.InvariantCulture));
                SetOrCreateAttr(refNode, "ID", Convert.ToInt64(reference.ID).ToString(CultureInfo.InvariantCulture));
                CutObject cut = reference as CutObject;
                try
                {
                    string guid = cut != null && !string.IsNullOrEmpty(cut.Guid)
                        ? cut.Guid
                        : ObjectHelper.GuidServ.GetGuid(reference.ID, reference.TypeID);
                    SetOrCreateAttr(refNode, "Guid", guid ?? string.Empty);
                }
                catch (Exception ex)
                {
                    // The loader reports a reference written with an error and does not restore it.
                    SetText(refNode, "GuidError", ex.Message);
                    if (protocol != null)
                        protocol.PutMessage(RProtocolMessageTypes.Error, string.Format("Guid объекта ID={0} TypeID={1}: {2}", reference.ID, reference.TypeID, ex.Message));
                    continue;
                }
                IXmlSerialaze tag = cut == null ? null : cut.TagObject as IXmlSerialaze;
                if (tag != null)
                    AppendItem(refNode, tag);
            }
            if (protocol != null)
                protocol.PutDebugMessage(string.Format("Выгружен объект ID={0} TypeID={1}", obj.ID, obj.TypeID));
            return wrapper;
        }
    }
}
