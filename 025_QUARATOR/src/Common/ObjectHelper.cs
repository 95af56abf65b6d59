/*
 * GetObjectSubItem is the central reader. The GetSubItem overloads and the comparison and merge
 * code go through it, and SetSubItem mirrors its dotted-path walk for writing. Row wrappers bypass
 * reflection and use their indexer and their table's columns. Field access, method calls,
 * constructor lookup and value conversion are thin reflection wrappers that throw when a member is
 * missing. Two services are resolved lazily from ServiceLocator and cached in static fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Text;
using QUARATOR.Business.Core;
using QUARATOR.Collection;
using System.Windows.Media;
using System.Windows.Shapes;
using QUARATOR.Unity.Core;
using System.Xml;
using System.Linq;

namespace QUARATOR.Common
{
    /// <summary>
    /// Reflection helpers that read and set properties and fields by name, with dotted paths and
    /// special handling for CYDALIXDataRowWrapper rows, plus value conversion and XML helpers.
    /// </summary>
    public static class ObjectHelper
    {


        private static IMetaDataObjectService _metaDataObjectService;
        /// <summary>
        /// Resolved from ServiceLocator on first access and cached for later calls.
        /// </summary>
        public static IMetaDataObjectService MetaDataObjectService
        {
            get
            {
                if (_metaDataObjectService == null)
                {
                    _metaDataObjectService = ServiceLocator.Instance.Resolve<IMetaDataObjectService>();
                }
                return _metaDataObjectService;
            }
        }

        private static IGuidService _serv;
        /// <summary>
        /// Uses the same lazy resolution as MetaDataObjectService, here for IGuidService.
        /// </summary>
        public static IGuidService GuidServ
        {
            get
            {
                if (_serv == null)
                {
                    _serv = ServiceLocator.Instance.Resolve<IGuidService>();
                }
                return _serv;
            }
        }

        /// <summary>
        /// Вывод публичных свойств класса в Xml 
        /// </summary>
        /// <returns></returns>
        public static void AppendToXMLCLRProperties(object thisO, XmlNode parent)
        {
            // Only public instance properties whose type is a value type or string, and that lack
            // XmlIgnore, are written, each as a child element named after the property. Null
            // values produce no element. parent must belong to a document, because elements are
            // created through its OwnerDocument.
            XmlDocument doc = parent.OwnerDocument;
            Type T = thisO.GetType();
            PropertyInfo[] pis = T.GetProperties(BindingFlags.Instance | BindingFlags.Public);
            foreach (PropertyInfo pi in pis)
            {
                if (pi.PropertyType.IsValueType || pi.PropertyType == typeof(string))
                {
                    var aXmlIgnore = pi.GetCustomAttributes(typeof(System.Xml.Serialization.XmlIgnoreAttribute), true);
                    if (aXmlIgnore.Length == 0)
                    {
                        SetPropertyValueToXml(thisO, parent, doc, pi);
                    }
                }
            }
        }

        private static void SetPropertyValueToXml(this object thisO, XmlNode parent, XmlDocument doc, PropertyInfo pi)
        {
            object val = pi.GetValue(thisO, null);
            if (val != null)
            {
                // Convert.ToString follows the current culture, so the decimal separator may be
                // ',' or '.', and both are checked below.
                string id = Convert.ToString(val);
                if (CommonExt.IsNumericType(pi.PropertyType))
                {
                    // Numeric text with a separator loses trailing zeros and then a bare
                    // separator: "12.500" becomes "12.5" and "3.0" becomes "3". Exponent forms are
                    // excluded because trimming "1.5E+20" would give "1.5E+2". Integers such as
                    // "100" have no separator and stay intact.
                    if ((id.Contains(',') || id.Contains('.')) && !id.Contains('E') && !id.Contains('e'))
                    { 
                        id = id.TrimEnd(new char[]{'0'}).TrimEnd(new char[] { ',' }).TrimEnd(new char[] { '.' }); 
                    }       
                }                        
                 
                    
                XmlElement element = doc.CreateElement(pi.Name);
                XmlText text = doc.CreateTextNode(id);
                element.AppendChild(text);
                parent.AppendChild(element);
            }
        }

        /// <summary>
        /// Index access works only for CYDALIXDataRowWrapper; any other object gives null.
        /// </summary>
        public static object GetSubItem(object obj, int place)
        {
            CYDALIXDataRowWrapper cydaLixRowWrapper = obj as CYDALIXDataRowWrapper;
            if (cydaLixRowWrapper != null)
            {
                return cydaLixRowWrapper[place];
            }
            return null;
        }

        public static object GetSubItem(this object obj, string Name)
        {
            Type type;
            return GetSubItem(obj, Name, out type);
        }

        /// <summary>
        /// For a row wrapper, the value comes from its indexer, and retType is the runtime type of
        /// a non-null value, otherwise null. Other objects go through GetObjectSubItem with public
        /// instance binding, which also resolves dotted paths.
        /// </summary>
        public static object GetSubItem(this object obj, string name, out Type retType)
        {

            object ret = null;
            retType = null;
            CYDALIXDataRowWrapper cydaLixRowWrapper = obj as CYDALIXDataRowWrapper;
            if (cydaLixRowWrapper != null)
            {
                ret = cydaLixRowWrapper[name];
                if (ret != null)
                {
                    retType = ret.GetType();
                }
            }
            else
            {
                ret = obj.GetObjectSubItem(name, out retType, BindingFlags.Instance | BindingFlags.Public);
            }
            return ret;
        }


        /// <summary>
        /// Reports the declared type without reading the value. For a row wrapper this is the
        /// column's DataType, or null if the row, table or column is missing; otherwise it is the
        /// property's type. Unlike GetObjectSubItem, the name is not split on dots.
        /// </summary>
        public static Type GetSubItemType(this object obj, string name, BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.Instance)
        {
            Type retType = null;
            CYDALIXDataRowWrapper cydaLixRowWrapper = obj as CYDALIXDataRowWrapper;
            if (cydaLixRowWrapper != null)
            {
                if (cydaLixRowWrapper.Row != null)
                    if (cydaLixRowWrapper.Row.Table != null)
                        if (cydaLixRowWrapper.Row.Table.Columns.Contains(name))
                        {
                            var dc = cydaLixRowWrapper.Row.Table.Columns[name];
                            if (dc != null)
                                retType = dc.DataType;
                        }
            }
            else
            {
                Type wrt = obj.GetType();
                PropertyInfo pip = wrt.GetProperty(name, bindingFlags);
                if (pip != null)
                {
                    retType = pip.PropertyType;
                }
            }
            return retType;
        }

        public static object GetObjectSubItem(this object obj, string name)
        {
            Type retType;
            BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.Instance;
            return GetObjectSubItem(obj, name, out retType, bindingFlags);
        }

        public static object GetObjectSubItem(this object obj, string name, BindingFlags bindingFlags)
        {
            Type retType;
            return GetObjectSubItem(obj, name, out retType, bindingFlags);
        }

        /// <summary>
        /// Returns null for a null obj, a missing property, or a property without a getter.
        /// ret_type is still set when the property exists but cannot be read. Lookup failures, such
        /// as an ambiguous name, and getter exceptions are rethrown with the property and type
        /// names.
        /// </summary>
        public static object GetObjectSubItem(this object obj, string name, out Type ret_type, BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.Instance)
        {
            ret_type = null;
            if (obj == null) return null;
            Type objtype = obj.GetType();
            string subobj = string.Empty;
            // A dotted path is split at its first dot: "Owner.Address.City" reads Owner, then
            // resolves "Address.City" on it. The first segment always uses public instance
            // binding, whatever bindingFlags says. A null intermediate value ends the walk with
            // null. A leading dot is not split on but trimmed below.
            int istproppos = name.IndexOf('.');
            if (istproppos > 0)
            {
                string firstname = name.Substring(0, istproppos);
                object firstItem = GetObjectSubItem(obj, firstname);
                subobj = name.Substring(istproppos + 1);
                return GetObjectSubItem(firstItem, subobj, out ret_type, bindingFlags);
            }
            name = name.Trim();
            name = name.Trim(new char[] { '.' });
            try
            {
                PropertyInfo pi = objtype.GetProperty(name, bindingFlags);
                if (pi != null)
                {
                    ret_type = pi.PropertyType;
                    if (pi.CanRead)
                    {
                        object objr = null;
                        try
                        {
                            objr = pi.GetValue(obj, null);
                        }
                        catch (Exception ex)
                        {
                            throw new Exception(string.Format("Ошибка получения свойства \"{0}\" у типа\"{1}\"", name, objtype.Name), ex);
                        }
                        return objr;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Ошибка получения свойства \"{0}\" у типа\"{1}\"", name, objtype.Name), ex);
            }
            return null;

        }

        /// <summary>
        /// For a row wrapper, null is stored as DBNull.Value, and indexer errors are rethrown with
        /// the message text only. For other objects, dotted paths are walked as in
        /// GetObjectSubItem, except that the first segment uses bindingFlags. The final property
        /// must exist and be writable, or an exception is thrown; when it is not found, the
        /// exception lists every property. Returns true whenever it does not throw.
        /// </summary>
        public static bool SetSubItem(this object obj, string name, object val, BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.Instance)
        {
            CYDALIXDataRowWrapper cydaLixRowWrapper = obj as CYDALIXDataRowWrapper;
            if (cydaLixRowWrapper != null)
            {
                try
                {
                    if (val == null)
                        val = DBNull.Value;
                    cydaLixRowWrapper[name] = val;
                }
                catch (Exception ex)
                {

                    throw new Exception("Ошибка установки свойства " + name + Environment.NewLine + ex.Message);
                }
            }
            else
            {
                Type wrt = obj.GetType();
                int istproppos = name.IndexOf('.');
                if (istproppos > 0)
                {
                    string firstname = name.Substring(0, istproppos);
                    object firstItem = GetObjectSubItem(obj, firstname, bindingFlags);
                    string subobj = name.Substring(istproppos + 1);
                    SetSubItem(firstItem, subobj, val, bindingFlags);
                }
                else
                {
                    PropertyInfo pip = wrt.GetProperty(name, bindingFlags);
                    if (pip != null)
                    {
                        if (pip.CanWrite)
                        {
                            // The public setter is preferred, and a non-public one is used only
                            // when no public setter exists.
                            MethodInfo mi = pip.GetSetMethod();
                            if (mi != null)
                            {
                                mi = pip.GetSetMethod();
                            }
                            else
                            {
                                mi = pip.GetSetMethod(true);
                            }
                            mi.Invoke(obj, new object[] { val });
                        }
                        else
                        {
                            throw new Exception("Свойство " + name + " обьекта " + obj.ToString() + " ReadOnly");
                        }
                    }
                    else
                    {
                        var pis = wrt.GetProperties(bindingFlags);
                        StringBuilder sb = new StringBuilder();
                        foreach (var item in pis)
                        {
                            sb.AppendFormat("{0}({1}){2}", item.Name, item.PropertyType, Environment.NewLine);

                        }
                        throw new Exception(
                          "Свойство " + name + " не найдено у обьекта " + obj.ToString() + Environment.NewLine
                          + "Properties" + Environment.NewLine + sb);

                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Defaults to non-public instance fields and throws when the field is not found.
        /// </summary>
        public static void SetField(this object obj, string name, object val, BindingFlags bindingFlags = BindingFlags.NonPublic | BindingFlags.Instance)
        {
            System.Type type = obj.GetType();
            type.SetField(obj, name, val, bindingFlags);
        }

        public static void SetField(this System.Type T, object obj, string name, object val, BindingFlags bindingFlags = BindingFlags.NonPublic | BindingFlags.Instance)
        {
            // With non-public binding, GetField does not return private fields declared on a base
            // class, so T must be the declaring type for those.
            FieldInfo pi = T.GetField(name, bindingFlags);
            if (pi != null)
            {
                pi.SetValue(obj, val);
                return;
            }
            else
                throw new Exception(string.Format("У объекта {0} не найдено поле {1}", T, name));
        }

        /// <summary>
        /// Reads a field by name under the same lookup rules as SetField, and throws when none is
        /// found.
        /// </summary>
        public static object GetField(this object obj, string name, BindingFlags bindingFlags = BindingFlags.NonPublic | BindingFlags.Instance)
        {
            System.Type type = obj.GetType();
            FieldInfo pi = type.GetField(name, bindingFlags);
            if (pi != null)
            {
                return pi.GetValue(obj);
            }
            else
                throw new Exception(string.Format("У объекта {0} не найдено поле {1}", type, name));

        }

        /// <summary>
        /// Looks the method up by name alone, so that name must be unique among the matched
        /// methods, or GetMethod throws an AmbiguousMatchException. parameters are passed as given.
        /// </summary>
        public static object ExecuteMethod(this object obj, string methodName, object[] parameters, BindingFlags bindingFlags = BindingFlags.NonPublic | BindingFlags.Instance)
        {
            var typ = obj.GetType();
            var mi = typ.GetMethod(methodName, bindingFlags);
            return mi.Invoke(obj, parameters);
        }

        public static bool IsNullableType(this Type theType)
        {
            return (theType.IsGenericType && theType.GetGenericTypeDefinition().Equals
              (typeof(Nullable<>)));
        }


        /// <summary>
        /// Searches public properties for an exact, case-sensitive name. A null type or no match
        /// gives null.
        /// </summary>
        public static Type GetSubType(Type typ, string propertyName)
        {

            if (typ != null)
            {
                PropertyInfo[] pis = typ.GetProperties();
                foreach (var item in pis)
                {
                    if (item.Name == propertyName)
                        return item.PropertyType;

                }
            }
            return null;
        }

        /// <summary>
        /// Chooses the constructor from the runtime types of the non-null arguments, in order. With
        /// no arguments, the parameterless constructor is used. Null arguments add no type to the
        /// signature. Throws, listing the argument type names, when no constructor matches.
        /// </summary>
        public static Object GetInstance(this Type sourceType, params Object[] constructorParameters)
        {
            List<Type> itParamType = new List<Type>();

            if (constructorParameters != null)
            {
                foreach (var item in constructorParameters)
                {
                    if (item != null)
                    {
                        itParamType.Add(item.GetType());
                    }
                }
            }

            object objtyp = null;
            var mi = sourceType.GetConstructor(itParamType.ToArray());
            
            if (mi == null)
            {
                var sb = new StringBuilder();
                foreach (var item in constructorParameters)
                {
                    if (item != null)
                    {
                        sb.AppendLine(item.GetType().Name);
                    }
                }
                throw new Exception("Для типа \"" + sourceType.Name + "\"   не найден конструктор с  параметрами " + sb + " ");

            }
            else
            {
                objtyp = mi.Invoke(constructorParameters);
                if (objtyp == null)
                {
                    throw new Exception("Для типа \"" + sourceType.Name + "\"   не найден конструктор с  " + constructorParameters.Length + " параметрами");
                }
                return objtyp;
            }
        }
        /// <summary>
        /// Returns T from the first IEnumerable&lt;T&gt; interface that the list's runtime type
        /// implements, for example int for a List&lt;int&gt;. Non-generic lists such as ArrayList
        /// give null.
        /// </summary>
        public static System.Type GetGenericType(this IEnumerable enumerable)
        {
            Type ret = null;
            Type[] types = enumerable.GetType().GetInterfaces();
            foreach (Type ty in types)
            {
                if (ty.IsGenericType && ty.GetGenericTypeDefinition().Equals(typeof(IEnumerable<>)))
                {
                    ret = ty.GetGenericArguments()[0];
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// A null value stays null. Nullable targets convert to the underlying type, so
        /// ConvertType(typeof(int?), "5") returns 5. A bool is true only for "true" in any case or
        /// for "1", so "yes" gives false. Enums parse names case-insensitively, and a blank string
        /// gives null. Everything else goes through Convert.ChangeType, which uses the current
        /// culture.
        /// </summary>
        public static object ConvertType(System.Type typ, object val)
        {
            object ret = null;
            if (val != null)
            {
                if (typ.IsGenericType && typ.GetGenericTypeDefinition() == typeof(System.Nullable<>))
                {
                    Type genTyp = typ.GetGenericArguments()[0];
                    ret = ConvertType(genTyp, val);
                }
                else if (typ == typeof(bool))
                {
                    if (val.ToString().ToUpper() == "TRUE" || val.ToString() == "1")
                        ret = true;
                    else
                        ret = false;
                }
                else if (typ.IsEnum)
                {
                    if (!string.IsNullOrWhiteSpace(val.ToString()))
                    {
                        ret = Enum.Parse(typ, val.ToString(), true);
                    }
                }
                else
                {
                    ret = Convert.ChangeType(val, typ);
                }
            }
            return ret;
        }

        /// <summary>
        /// The brush is assigned to a throwaway Ellipse's Fill and read back. Only a
        /// SolidColorBrush yields its own color; any other brush, or null, gives the gray
        /// 150,150,150.
        /// </summary>
        public static System.Windows.Media.Color ConvertBruchToColor(this System.Windows.Media.Brush brush)
        {
            Ellipse ellipse = new Ellipse();
            ellipse.Fill = brush;
            System.Windows.Media.SolidColorBrush b = ellipse.Fill as SolidColorBrush;
            if (b != null)
            {
                return b.Color;
            }
            return System.Windows.Media.Color.FromRgb(150, 150, 150);
        }

        /// <summary>
        /// Parses the string and passes the document element to the object's own LoadFromXML. Parse
        /// errors and errors raised while loading are both wrapped in one exception.
        /// </summary>
        public static void LoadFromXML(this IBaseObject baseObject, string xml)
        {
            XmlDocument doc = new System.Xml.XmlDocument();
            try
            {
                doc.LoadXml(xml);
                baseObject.LoadFromXML(doc.DocumentElement);
            }
            catch (Exception ex)
            {
                throw new Exception("Ошибка разбора xml при загрузке объекта ", ex);
            }
        }

        public static string GetXmlString(this IBaseObject baseObject)
        {
            // Serializes through AppendToXML with no parent node and returns the resulting node's
            // outer XML.
            return baseObject.AppendToXML(null).OuterXml;
        }
        /// <summary>
        /// Saves each item flagged Deleted through pConnection, then removes those items from coll.
        /// Removal happens in a second pass because changing coll while enumerating it would break
        /// the foreach. Every item must be an RBaseObject.
        /// </summary>
        public static void DeleteAndRemoveDeleted<Tc>(IRSaveProvider pConnection, IList<Tc> coll) where Tc : class
        {
            List<RBaseObject> deleteedItem = new List<RBaseObject>();
            foreach (var item in coll)
            {
                RBaseObject bitem = item as RBaseObject;
                if (bitem.Deleted)
                {
                    bitem.Save(pConnection);
                    deleteedItem.Add(bitem);
                }
            }
            foreach (var item in deleteedItem)
            {
                coll.Remove(item as Tc);
            }

        }

    }
}
