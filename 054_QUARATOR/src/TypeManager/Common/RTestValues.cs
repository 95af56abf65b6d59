/*
 * Holds a test's variable values as an observable collection and converts them to and from text:
 * an XML form with one element per variable, and two delimited forms that keep only variables
 * whose names appear in a supplied description list. It also acts as its own type descriptor,
 * exposing each named variable as a property, so values can be read and set by name through
 * GetValue and SetValue. The descriptor set is built on first request and cached, and AddProperty
 * needs that cache to exist.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml;
using QUARATOR.AddInfo;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Expression;
using System.Reflection.Emit;

namespace QUARATOR.TypeManager.Common
{
    public class RTestValues : ObservableCollection<RVariable>, ICustomTypeDescriptor, INotifyPropertyChanged
    {
        /// <summary>
        /// Produces an RTest root with a child element named after each variable and its
        /// XML-escaped value in a Value attribute; a null value becomes an empty attribute, which
        /// the XmlNode constructor then leaves unset.
        /// </summary>
        public string XMLSerialaze()
        {
            StringBuilder s = new StringBuilder();
            s.AppendLine(string.Format("<RTest   >"));
            foreach (RVariable v in this)
            {
                s.AppendLine(String.Format("<{0} Value=\"{1}\" />", v.Name, System.Security.SecurityElement.Escape(Convert.ToString(v.Value))));
            }
            s.AppendLine("</RTest>");
            return s.ToString();
        }


        public string Serialaze(ICollection<IVariableDescription> usingVariables, out string error, LanguagesOfScript language)
        {
            StringBuilder s = new StringBuilder();
            error = string.Empty;
            int i = 0;
            decimal type;
            foreach (RVariable v in this)
            {
                // Names match case-insensitively, and every matching description appends again, so
                // a name listed twice in usingVariables is written twice.
                foreach (IVariableDescription vd in usingVariables)
                {
                    if (vd.Name.ToUpper() == v.Name.ToUpper())
                    {
                        // The counter puts ';' only between entries, e.g. values 5 and x for A and
                        // B give "A:5;B:x"; date values are written as day.month.year.
                        if (i != 0) s.Append(";");
                        type = 2;
                        if (v.VariableDescription.Domain.PrimitiveType == RPrimitiveTypes.Boolean) type = 0;
                        if (v.VariableDescription.Domain.PrimitiveType == RPrimitiveTypes.DateTime)
                        {
                            type = 1;
                            s.Append(String.Format("{0}:{2:dd.MM.yyyy}", v.Name, type, v.Value));
                        }
                        else
                            s.Append(String.Format("{0}:{2}", v.Name, type, v.Value));
                        i++;
                        // A null value is still written, as "Name:", and its name is added to
                        // error on its own line, so error stays empty only if every matched
                        // variable had a value.
                        if (v.Value == null) error += v.Name + "\n";

                    }
                }
            }
            return s.ToString();

        }
        public string SerialazeFin(ICollection<IVariableDescription> usingVariables, out string error, LanguagesOfScript language)
        {
            StringBuilder s = new StringBuilder();
            error = string.Empty;
            int i = 0;
            decimal type;
            foreach (RVariable v in this)
            {
                foreach (IVariableDescription vd in usingVariables)
                {
                    // Unlike Serialaze, names must match exactly, including case.
                    if (vd.Name == v.Name)
                    {
                        // Entries are name, type code and value separated by commas, joined by
                        // ';': code 1 by default, 2 for Boolean, 12 for DateTime, e.g. X=3 and a
                        // Boolean F=True give "X,1,3;F,2,True".
                        if (i != 0) s.Append(";");
                        type = 1;
                        if (v.VariableDescription.Domain.PrimitiveType == RPrimitiveTypes.Boolean) type = 2;
                        if (v.VariableDescription.Domain.PrimitiveType == RPrimitiveTypes.DateTime)
                        {
                            type = 12;
                            s.Append(String.Format("{0},{1},{2:dd.MM.yyyy}", v.Name, type, v.Value));
                        }
                        else
                            s.Append(String.Format("{0},{1},{2}", v.Name, type, v.Value));
                        i++;
                        if (v.Value == null) error += v.Name + "\n";
                    }
                }
            }
            return s.ToString();

        }
        public RTestValues() { }
        /// <summary>
        /// Builds the collection from the children of xmlNode, creating a variable only when a
        /// child's element name exactly matches a description; unmatched children are skipped and
        /// the break keeps a second description of the same name from adding a duplicate.
        /// </summary>
        public RTestValues(XmlNode xmlNode, ICollection<IVariableDescription> variableDescriptioncollection)
        {
            XmlNodeList l = xmlNode.ChildNodes;
            RVariable var;
            foreach (XmlNode n in l)
            {
                foreach (IVariableDescription vd in variableDescriptioncollection)
                {
                    if (n.Name == vd.Name)
                    {
                        var = new RVariable(vd);
                        // A matched child must carry a Value attribute, otherwise this lookup is
                        // null and throws NullReferenceException; an empty attribute leaves the
                        // value as RVariable's constructor set it.
                        if (!string.IsNullOrEmpty(n.Attributes["Value"].Value))
                        {
                            var.Value = n.Attributes["Value"].Value;
                        }
                        this.Add(var);
                        break;
                    }
                }
            }
        }


        #region ICustomTypeDescriptor Members

        public AttributeCollection GetAttributes()
        {
            throw new NotImplementedException();
        }

        public string GetClassName()
        {
            throw new NotImplementedException();
        }

        public string GetComponentName()
        {
            throw new NotImplementedException();
        }

        public TypeConverter GetConverter()
        {
            throw new NotImplementedException();
        }

        public EventDescriptor GetDefaultEvent()
        {
            throw new NotImplementedException();
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            throw new NotImplementedException();
        }

        public object GetEditor(Type editorBaseType)
        {
            throw new NotImplementedException();
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            throw new NotImplementedException();
        }

        public EventDescriptorCollection GetEvents()
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Cache filled by the first GetProperties call and returned from then on, so variables
        /// added to the collection later get no descriptor unless AddProperty is called.
        /// </summary>
        PropertyDescriptorCollection props;
        public PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null);
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            if (props == null)
            {
                props = new PropertyDescriptorCollection(null);
                Type objType = GetType();
                PropertyInfo[] objPropInfos = objType.GetProperties();
                foreach (PropertyInfo pi in objPropInfos)
                {
                    // Looks up public properties on the runtime type and exposes only ones named
                    // Name or Comment, so collection members such as Count stay hidden.
                    if (pi.Name == "Name" || pi.Name == "Comment")
                    {
                        props.Add(new RPropertyDescriptor(pi));
                    }
                }
                foreach (RVariable p in this)
                {
                    // Each variable with a non-blank name becomes a descriptor typed RVariable
                    // that carries the variable itself; variables with blank names cannot be
                    // reached by name.
                    if (!string.IsNullOrWhiteSpace(p.Name))
                    {
                        AddProperty(p.Name, typeof(RVariable), p);
                    }
                }
            }
            return props;
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Получить дискриптор свойства
        /// </summary>
        /// <param name="Name">Имя свойства</param>
        /// <returns>Дискриптор свойства</returns>
        public PropertyDescriptor GetProperty(string Name)
        {
            PropertyDescriptorCollection props = this.GetProperties();
            // Lookup is case-sensitive and returns the first descriptor with that name; a missing
            // name throws a plain Exception with the name in its message.
            PropertyDescriptor pd = props.Find(Name, false);
            if (pd == null) throw new Exception("Не найденно свойство \"" + Name + "\"");
            return pd;
        }

        public void SetValue(string Name, object value)
        {
            PropertyDescriptor pd = this.GetProperty(Name);
            pd.SetValue(this, value);
        }
        public object GetValue(string Name)
        {
            PropertyDescriptor pd = this.GetProperty(Name);
            return pd.GetValue(this);
        }

        /// <summary>
        /// Добавить дискриптор свойства
        /// </summary>
        /// <param name="name">Имя свойства</param>
        /// <param name="type">Тип свойства</param>
        public void AddProperty(string name, Type type)
        {
            AddProperty(name, type, null);
        }
        /// <summary>
        /// Appends to the cached collection, so GetProperties must have run first; before that
        /// props is null and this throws NullReferenceException.
        /// </summary>
        public void AddProperty(string name, Type type, object Value)
        {
            PropertyDescriptor pd = new RPropertyDescriptor(name, type, Value);
            props.Add(pd);
        }


        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion
    }
}
