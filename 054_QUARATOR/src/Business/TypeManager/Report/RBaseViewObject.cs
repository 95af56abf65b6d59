using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.TypeManager.Report
{
    /// <summary>
    /// Объект, редактируемый в окне: проверяет поля перед сохранением (ошибки хранятся по
    /// именам свойств, см. RBaseObjectDataErrorInfo) и загружается из XML, где свойства
    /// записаны атрибутами узла, а вложенные коллекции - дочерними узлами.
    /// </summary>
    public class RBaseViewObject : RBaseObjectDataErrorInfo
    {
        public RBaseViewObject()
        {
        }

        public RBaseViewObject(bool isNew)
            : base(isNew)
        {
        }

        public RBaseViewObject(decimal id)
            : base(id)
        {
        }

        public RBaseViewObject(decimal id, string name)
            : base(id, name)
        {
        }

        /// <summary>
        /// Тот же самый экземпляр: в отличие от Equals, объекты с одинаковым ID не совпадают
        /// </summary>
        public bool TrueEquals(object obj)
        {
            return ReferenceEquals(this, obj);
        }

        #region Режим редактирования

        private bool _forEdit;
        /// <summary>
        /// Объект открыт для редактирования; проверки полей выполняются только в этом режиме.
        /// </summary>
        public virtual bool ForEdit
        {
            get { return _forEdit; }
            set { _forEdit = value; }
        }

        #endregion

        #region Проверка

        /// <summary>
        /// Проверяет свойства и заполняет ErrorsDictionry.
        /// </summary>
        public virtual void ValidateProp()
        {
        }

        /// <summary>
        /// Истина, когда у объекта нет ошибок (предупреждения не мешают).
        /// </summary>
        public virtual bool OldValidate()
        {
            foreach (RErrorCollection errors in ErrorsDictionry.Values)
            {
                bool warning;
                if (errors.HasError(out warning))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Проверяет строковое свойство fieldName: длину не больше len и, если checkOther,
        /// уникальность среди неудаленных объектов коллекции.
        /// </summary>
        public virtual void TestField<T>(string fieldName, RBaseViewObjCollection<T> collection, bool checkOther, int len)
            where T : RBaseViewObject
        {
            TestField(fieldName, collection, checkOther, len, true);
        }

        /// <summary>
        /// То же; checkEmpty - пустое значение считается ошибкой.
        /// </summary>
        public void TestField<T>(string fieldName, RBaseViewObjCollection<T> collection, bool checkOther, int len, bool checkEmpty)
            where T : RBaseViewObject
        {
            if (!ForEdit)
                return;
            PropertyInfo property = GetType().GetProperty(fieldName);
            string value = Convert.ToString(property.GetValue(this, null));
            if (checkEmpty && String.IsNullOrEmpty(value))
                AddError(fieldName, "Empty", true, "Значение не может быть пустым");
            else
                RemoveError(fieldName, "Empty");

            if (value != null && value.Length > len)
                AddError(fieldName, "Length", true, String.Format("Значение не может быть длиннее {0} символов", len));
            else
                RemoveError(fieldName, "Length");

            bool unique = true;
            if (checkOther && collection != null && !String.IsNullOrEmpty(value))
            {
                foreach (T item in collection)
                {
                    if (ReferenceEquals(item, this) || item.Deleted)
                        continue;
                    if (value == Convert.ToString(property.GetValue(item, null)))
                    {
                        unique = false;
                        break;
                    }
                }
            }
            if (unique)
                RemoveError(fieldName, "Unique");
            else
                AddError(fieldName, "Unique", true, "Значение должно быть уникальным");
        }

        #endregion

        #region Загрузка из XML

        /// <summary>
        /// Загружает объект из узла: атрибуты - значения свойств с теми же именами, дочерние
        /// узлы - вложенные объекты (SetNodes). Свойство, тип которого не приводится из строки
        /// (перечисления, шаблоны), передается в SetSpecialAttribute.
        /// </summary>
        public virtual void LoadFromXmlNode(XmlNode root)
        {
            if (root.Attributes != null)
            {
                foreach (XmlAttribute attribute in root.Attributes)
                {
                    PropertyInfo property = GetType().GetProperty(attribute.Name,
                        BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (property == null || !property.CanWrite)
                        continue;
                    Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                    if (type == typeof(string) || (type.IsPrimitive || type == typeof(decimal) || type == typeof(DateTime)))
                    {
                        if (type != typeof(string) && String.IsNullOrEmpty(attribute.Value))
                            continue;
                        property.SetValue(this, ObjectHelper.ConvertType(type, attribute.Value), null);
                    }
                    else
                    {
                        SetSpecialAttribute(attribute.Name, type.Name, attribute.Value);
                    }
                }
            }
            foreach (XmlNode node in root.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element)
                    SetNodes(node);
            }
        }

        /// <summary>
        /// Устанавливает свойство, значение которого не приводится из строки.
        /// </summary>
        protected virtual void SetSpecialAttribute(string name, string typeName, string val)
        {
        }

        /// <summary>
        /// Загружает вложенные объекты из дочернего узла.
        /// </summary>
        protected virtual void SetNodes(XmlNode node)
        {
        }

        #endregion
    }
}
