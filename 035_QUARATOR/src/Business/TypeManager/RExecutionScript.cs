/*
 * Holds the parts of a script as properties that raise change notifications: language, .NET
 * assembly, class and method, the expression flag, and the written text. The OriginalScript setter
 * copies its value into MethodName. VirtAppendToXML adds the parts to the node built by the base
 * class. The ICustomTypeDescriptor members hand every query to TypeDescriptor's default
 * reflection-based description.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// A script to run: its language and, for a .NET realization, the assembly, class and method;
    /// for a script or an expression, its text in MethodName. OriginalScript is the text as it was
    /// written; setting it makes it the text to run.
    /// </summary>
    public class RExecutionScript : RBaseObject, IExecutionScript
    {
        /// <summary>
        /// Fields start as None and empty strings, so a new script has no language and no target.
        /// </summary>
        private LanguagesOfScript m_Language = LanguagesOfScript.None;
        private string m_AssemblyName = string.Empty;
        private string m_ClassName = string.Empty;
        private string m_MethodName = string.Empty;
        private string m_OriginalScript = string.Empty;
        private bool m_IsExpression;

        public RExecutionScript()
        {
        }

        protected RExecutionScript(ObjectUsingMode usingMode)
            : base(usingMode)
        {
        }

        /// <summary>
        /// Language, AssemblyName, ClassName and IsExpression keep their defaults here. Only
        /// OriginalScript is set and, through its setter, MethodName.
        /// </summary>
        public RExecutionScript(string originalScript)
            : this()
        {
            OriginalScript = originalScript;
        }

        public LanguagesOfScript Language
        {
            get { return m_Language; }
            set
            {
                m_Language = value;
                NotifyPropertyChanged(() => Language);
            }
        }

        public string AssemblyName
        {
            get { return m_AssemblyName; }
            set
            {
                m_AssemblyName = value;
                NotifyPropertyChanged(() => AssemblyName);
            }
        }

        public string ClassName
        {
            get { return m_ClassName; }
            set
            {
                m_ClassName = value;
                NotifyPropertyChanged(() => ClassName);
            }
        }

        public string MethodName
        {
            get { return m_MethodName; }
            set
            {
                m_MethodName = value;
                NotifyPropertyChanged(() => MethodName);
            }
        }

        /// <summary>
        /// True when MethodName holds an expression to evaluate rather than a name.
        /// </summary>
        public bool IsExpression
        {
            get { return m_IsExpression; }
            set
            {
                m_IsExpression = value;
                NotifyPropertyChanged(() => IsExpression);
            }
        }

        /// <summary>
        /// XmlSerializer skips this property. After a serializer round trip only MethodName carries
        /// the text, and OriginalScript is the empty string set by the field initializer.
        /// </summary>
        [XmlIgnore]
        public string OriginalScript
        {
            get { return m_OriginalScript; }
            set
            {
                // A null is stored as empty, so this setter never leaves OriginalScript or
                // MethodName null. For "x + 1" both properties hold "x + 1".
                m_OriginalScript = value ?? string.Empty;
                // Going through the MethodName setter raises its PropertyChanged before the one
                // for OriginalScript. Setting MethodName directly later does not change
                // OriginalScript.
                MethodName = m_OriginalScript;
                NotifyPropertyChanged(() => OriginalScript);
            }
        }
    

        public object Clone()
        {
            // Fields, including those of the base class, are copied shallowly. The string fields
            // are immutable, so sharing them between copies is harmless.
            return MemberwiseClone();
        }

        /// <summary>
        /// The script's parts are written as elements of the object's node, which LoadFromXML reads
        /// back; they carry no saved-property attributes of their own.
        /// </summary>
        protected override System.Xml.XmlNode VirtAppendToXML(System.Xml.XmlNode parent)
        {
            System.Xml.XmlNode node = base.VirtAppendToXML(parent);
            // The names list the properties whose values are added under the node returned by the
            // base call.
            AppendToXMLVGKProperties(node, new[] { "Language", "IsRollback", "AssemblyName", "ClassName", "MethodName", "IsExpression" });
            return node;
        }

        #region ICustomTypeDescriptor

        /// <summary>
        /// Passing true for noCustomTypeDesc makes TypeDescriptor ignore this object's own
        /// ICustomTypeDescriptor, which would otherwise call straight back into these methods.
        /// </summary>
        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return TypeDescriptor.GetProperties(this, true);
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return TypeDescriptor.GetProperties(this, attributes, true);
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            // Every property descriptor describes this object itself, so it is the owner for all
            // of them.
            return this;
        }

        #endregion
    }
}
