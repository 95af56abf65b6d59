/*
 * An attribute value that can hold an optional typed scalar "header" value together with a
 * collection of child attribute values that is built on demand. The constructor picks the header's
 * type from the attribute's domain. Value reads, writes, loading and serialization go to the
 * header when one exists; otherwise most of them fall back to the base class. Search, visibility,
 * validation, merge, XML, delete and save combine the base behaviour with a pass over the
 * children. Saving writes the header first and the children second, both under this value's RECN
 * and PRCN, and the children are also exposed as a tree model and as dynamic property descriptors.
 */
using System;
using System.Data;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Xml;

using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core.Metadata.Reflection;

namespace QUARATOR.Business.Core.AdditionalInfo
{
    class AttributeSingleValueStructure : AttributeSingleValue, ITreeModel, IAttributeStructureValue, IAttributeBinaryValue
    {
        #region To save values

        /// <summary>
        /// Stays null until AttributeValues is first read, so NeedToSave, VirtDelete and VirtSave,
        /// which test this field directly, ignore children that were never built.
        /// </summary>
        protected AttributeValueCollection m_Children;

        internal override AttributeValueCollection AttributeValues
        {
            get
            {
                // Double-checked locking. The outer test skips the lock once the collection
                // exists, and the inner test keeps two threads that both saw null from building
                // two collections; the collection is built from Attribute.ChildrenAttributes with
                // this value as parent.
                if (m_Children == null)
                {
                    lock (SyncObject)
                    {
                        if (m_Children == null)
                            m_Children = new AttributeValueCollection(Owner, Attribute.ChildrenAttributes, this);
                    }
                }
                return m_Children;
            }
        }

        /// <summary>
        /// Typed header chosen in the constructor; it stays null when the attribute is null or its
        /// domain is none of the five kinds tested there.
        /// </summary>
        private AttributeUserValue m_SingleValue;

        public override bool IsEmpty
        {
            get
            {
                bool res = false;
                // Only a binary header is loaded before its emptiness is read; any other header,
                // or none, uses base.IsEmpty.
                IAttributeBinaryValue bin = m_SingleValue as IAttributeBinaryValue;
                if (bin != null)
                {
                    CheckLoad();
                    res = bin.IsEmpty;
                }
                else
                    res = base.IsEmpty;
                return res;
            }
        }
        #endregion

        #region Binary
        protected internal override object CurrentValue
        {
            get
            {
                object res = null;
                if (m_SingleValue != null)
                    res = m_SingleValue.CurrentValue;
                else
                    res = base.CurrentValue;
                return res;
            }
        }

        public string FileName
        {
            get
            {
                string res = null;
                IAttributeBinaryValue bin = m_SingleValue as IAttributeBinaryValue;
                if (bin != null)
                {
                    CheckLoad();
                    res = bin.FileName;
                }
                return res;
            }
            // The setter works only for a binary header and throws InvalidOperationException
            // otherwise, while the getter just returns null in that case.
            set
            {
                IAttributeBinaryValue bin = m_SingleValue as IAttributeBinaryValue;
                if (bin != null)
                {
                    bin.FileName = value;
                    NotifyPropertyChanged(() => FileName);
                }
                else
                    throw new InvalidOperationException();
            }
        }
        #endregion
        
        /// <summary>
        /// True for a header of any kind, not just a binary one.
        /// </summary>
        public bool IsHasHeader
        {
            get { return m_SingleValue != null; }
        }

        internal AttributeSingleValueStructure(IObjectReference owner, IAttribute attribute, AttributeValue parentAttributeValue):base(owner, attribute,parentAttributeValue)
        {
            if (attribute != null)
            {
                // The domain is tested in the order number, binary, date, string, boolean, and the
                // first match wins; no match leaves m_SingleValue null.
                if (Attribute.Domain.IsNumber)
                    m_SingleValue = new AttributeSingleValueNumber(Owner, attribute, this);
                else if (Attribute.Domain.IsBinary)
                    m_SingleValue = new AttributeSingleValueBinary(Owner, attribute, this);
                else if (Attribute.Domain.IsDate)
                    m_SingleValue = new AttributeSingleValueDate(Owner, attribute, this);
                else if (Attribute.Domain.IsString)
                    m_SingleValue = new AttributeSingleValueString(Owner, attribute, this);
                else if (Attribute.Domain.IsBoolean)
                    m_SingleValue = new AttributeSingleValueBoolean(Owner, attribute, this);

            }

        }

        #region Load
        /// <summary>
        /// With a header, the record is read by the header alone and the base load is skipped.
        /// </summary>
        protected override void VirtLoad(IDataRecord reader)
        {
            if (m_SingleValue != null)
                m_SingleValue.Load(reader);
            else
                base.VirtLoad(reader);

        }
        #endregion
        
        #region Working value
        protected sealed override object GetValue()
        {
            // Loads first so the header is filled; returns null when there is no header and does
            // not fall back to the base value.
            CheckLoad();

            object res = null;
            if (m_SingleValue != null)
                res = m_SingleValue.Value;
            return res;
        }

        protected override void SetValue(object val)
        {
            if (m_SingleValue != null)
            {
                m_SingleValue.ValueInternal = val;
                // The FileName change is raised for every header kind, not only binary ones.
                NotifyPropertyChanged(() => FileName);
            }
            else
                base.SetValue(val);
        }
        #endregion

        #region Values work

        /// <summary>
        /// Returns null unless the header is an AttributeSingleValue; the base serializer is never
        /// consulted here.
        /// </summary>
        protected override string GetSerializedValueForValue(object val)
        {
            string res = null;
            AttributeSingleValue single = m_SingleValue as AttributeSingleValue;
            if (single != null)
                res = single.GetSerializedValueForValueInternal(val);
            return res;
        }


        internal override void ResetDefaultValue()
        {
            // The header is reset before the base value.
            if (m_SingleValue != null)
                m_SingleValue.ResetDefaultValue();
            base.ResetDefaultValue();
        }

        internal override AttributeValue FindByAttribute(IAttribute attribute)
        {
            // Looks in the base first and only then descends into the children; reading
            // AttributeValues here builds the child collection if it was not built yet.
            AttributeValue Result = base.FindByAttribute(attribute);
            if (Result == null && AttributeValues != null)
                Result = AttributeValues.FindByAttribute(attribute);
            return Result;
        }

        internal override AttributeValue FindByAttribute(IAttribute attribute, int? recn, int? prcn)
        {
            AttributeValue Result = base.FindByAttribute(attribute, recn, prcn);
            if (Result == null)
                Result = AttributeValues.FindByAttribute(attribute, recn, prcn);
            return Result;
        }

        public override IList<IAttributeValue> FindValuesByAttribute(IAttribute attribute, bool ifLoaded)
        {
            // Child matches are appended to the base's list; a new list is created only when the
            // base returned null and children matched.
            var res = base.FindValuesByAttribute(attribute, ifLoaded);
            if (AttributeValues != null)
            {
                var ch = AttributeValues.FindValuesByAttribute(attribute, ifLoaded);
                if (ch != null && ch.Count > 0)
                {
                    if (res == null)
                        res = new List<IAttributeValue>();
                    foreach (var item in ch)
                    {
                        res.Add(item);
                    }
                }
            }
            return res;
        }

        internal override void ForceLoad()
        {
            // Forces loading of the children only; the header and base are not touched here.
            AttributeValues.ForceLoad();
        }
        #endregion

        #region Visibility

        public override bool GetVisibleDynamic(object context)
        {
            // Visible only if the base says so and then either there are no children or some child
            // lists this attribute in DependsFromAttributes_Visibility. For example, with two
            // children whose lists are null and {Attribute}, the second sets res to true and the
            // loop stops; if no list contains it, the result is false.
            bool res = base.GetVisibleDynamic(context);
            if (res)
            {
                res = AttributeValues.Count == 0;
                if (!res)
                {
                    foreach (AttributeValue value in AttributeValues)
                    {
                        var dependsFrom = value.Attribute.DependsFromAttributes_Visibility;
                        if (dependsFrom != null)
                            res = dependsFrom.Contains(Attribute);
                        if (res)
                            break;
                    }
                }
            }
            return res;

        }

        protected override void VirtResetVisibility()
        {
            base.VirtResetVisibility();
            // The base visibility is reset first, then each child's; this builds the child
            // collection if needed.
            AttributeValueCollection attributeValues = AttributeValues;
            foreach (AttributeValue value in attributeValues)
            {
                value.ResetVisibility();
            }
        }

        #endregion

        #region Save, validate, delete
        public override bool NeedToSave
        {
            get
            {
                // True if the base, the header or an already built child collection needs saving.
                bool res = base.NeedToSave;
                if (!res && m_SingleValue != null)
                    res = m_SingleValue.NeedToSave;
                if (!res && m_Children != null)
                    res = AttributeValues.NeedToSave;
                return res;
            }
        }

        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            var res = base.VirtValidateBeforeSaving(provider);
            // Children are validated only when this value is not deleted and the owner, cast to
            // RValidateableObject, reports NeedUserValidate.
            if (!Deleted && (Owner as RValidateableObject).NeedUserValidate)
                res.AddRange(AttributeValues.ValidateBeforeSaving_Internal(provider));
            return res;
        }

        protected override IErrorCollection VirtValidateAfterSaving(IRSaveProvider provider)
        {
            var res = base.VirtValidateAfterSaving(provider);
            if (!Deleted && (Owner as RValidateableObject).NeedUserValidate)
                res.AddRange(AttributeValues.ValidateAfterSaving_Internal(provider));
            return res;
        }
        #endregion

        protected override void VirtMerge(IBaseObject source, MergeMode mode)
        {
            // After the base merge, the source is cast to AttributeSingleValueStructure and its
            // child collection is merged into this one with the same mode.
            base.VirtMerge(source, mode);
            AttributeValueCollection values = this.AttributeValues;
            AttributeSingleValueStructure sourceValue = source as AttributeSingleValueStructure;
            AttributeValueCollection sourseValues = sourceValue.AttributeValues;
            values.Merge(sourseValues, mode);
        }

        protected override XmlNode VirtAppendToXML(XmlNode parent)
        {
            XmlDocument doc = parent.OwnerDocument;
            // The base may return null. In that case an element named by MakeXMLTag of Name is
            // created only when the first child is met, so with no children and no base node
            // nothing is appended and null is returned.
            XmlNode Result = base.VirtAppendToXML(parent);

            foreach (AttributeValue attributeValue in AttributeValues)
            {
                if (Result == null)
                    Result = doc.CreateElement(this.Name.MakeXMLTag());

                XmlNode node = attributeValue.AppendToXML(Result);
                if (node != null)
                    Result.AppendChild(node);
            }
            if (Result != null)
                parent.AppendChild(Result);
            return Result;
        }

        protected override bool IsChanged()
        {
            bool res = base.IsChanged();
            // When the base reports no change and the header is binary, the binary header's own
            // change check decides.
            if (!res && m_SingleValue is IAttributeBinaryValue)
                res = (m_SingleValue as AttributeSingleValueBinary).IsChangedInternal();
            return res;
        }

        protected override void VirtDelete(IRSaveProvider pConnection)
        {
            // Deletes only children that were already built; unbuilt ones are not created just to
            // be deleted.
            base.VirtDelete(pConnection);
            AttributeValueCollection values = m_Children;
            if (values != null)
            {
                foreach (IAttributeValue value in values)
                {
                    value.Delete(pConnection);
                }
            }
        }

        protected override void VirtSave(IRSaveProvider provider)
        {
            // The header takes this value's NeedUserValidate before saving. The base VirtSave is
            // not called, and children are saved only if their collection exists.
            if (m_SingleValue != null)
            {
                m_SingleValue.NeedUserValidate = NeedUserValidate;
                m_SingleValue.Save(provider, RECN, PRCN);

            }
            if (m_Children != null)
                AttributeValues.Save(provider, RECN, PRCN);
        }

        protected override void VirtLoadFromXML(XmlNode node)
        {
            // A leading text node is treated as the header's serialized value: it is loaded
            // through the base and the header is flagged as loaded from a serialized value.
            if (node.FirstChild is XmlText)
            {
                base.VirtLoadFromXML(node.FirstChild);
                if (m_SingleValue != null)
                    m_SingleValue.SetLoadedFromSerializedValue(true);
            }
            // Element children are indexed by name without regard to case. Dictionary.Add throws
            // ArgumentException if two elements share a name.
            Dictionary<string, XmlNode> Nodes = new Dictionary<string, XmlNode>(StringComparer.InvariantCultureIgnoreCase);

            for (int i = 0; i < node.ChildNodes.Count; i++)
            {
                XmlNode n = node.ChildNodes[i];
                if (n is XmlElement)
                    Nodes.Add(n.Name, n);
            }

            foreach (AttributeValue value in AttributeValues)
            {
                XmlNode xn = null;
                // List values look for their name plus "List", so a list child named Item looks
                // for the tag made from "ItemList". A child with no matching element is left
                // unchanged.
                string nodeName = (value is IAttributeListValue) ? (value.Name + "List") : value.Name;
                nodeName = nodeName.MakeXMLTag();
                if (Nodes.TryGetValue(nodeName, out xn))
                {
                    value.LoadFromXML(xn);
                }
            }
        }

        /// <summary>
        /// The attributes argument is not used. For each child whose attribute has no C# property
        /// realization, a descriptor is added for its short name and one for its name, each only
        /// when not blank. Attributes with possible values also get descriptors named by
        /// MakeCorrectIdentifier of the short name or name plus "_PossibleValues".
        /// </summary>
        protected internal override PropertyDescriptorCollection VirtGetProperties(Attribute[] attributes)
        {
            PropertyDescriptorCollection prop = new PropertyDescriptorCollection(null);
            if (AttributeValues != null)
            {
                foreach (var item in AttributeValues)
                { 
                    if (!item.Attribute.IsHasCSharpPropertyRealization)
                    {
                        if (!String.IsNullOrWhiteSpace(item.Attribute.ShortName))
                        {
                            PropertyDescriptor pd = AttributeShortNamePropertyDescriptor.GetAttributeShortNamePropertyDescriptor(item.Attribute);
                            prop.Add(pd);
                        }
                        if (!String.IsNullOrWhiteSpace(item.Attribute.Name))
                        {
                            PropertyDescriptor pd = AttributeNamePropertyDescriptor.GetAttributeNamePropertyDescriptor(item.Attribute);
                            prop.Add(pd);
                        }
                    }
                    if (item.Attribute.HasPossibleValues)
                    {
                        if (!String.IsNullOrWhiteSpace(item.Attribute.ShortName))
                        {
                            PropertyDescriptor pd = new AttributePossibleValuesPropertyDescriptor(item.Attribute, (item.Attribute.ShortName.MakeCorrectIdentifier(true)) + "_PossibleValues");
                            prop.Add(pd);
                        }
                        if (!String.IsNullOrWhiteSpace(item.Attribute.Name))
                        {
                            PropertyDescriptor pd = new AttributePossibleValuesPropertyDescriptor(item.Attribute, (item.Attribute.Name.MakeCorrectIdentifier(true)) + "_PossibleValues");
                            prop.Add(pd);
                        }
                    }
                }
            }

            return prop;
        }

        #region ITreeModel implementation

        /// <summary>
        /// The parent argument is ignored; the children are always this value's own collection,
        /// built on first use.
        /// </summary>
        System.Collections.IEnumerable ITreeModel.GetChildren(object parent)
        {
            return AttributeValues;
        }

        bool ITreeModel.HasChildren(object parent)
        {
            return AttributeValues.Count > 0;
        }

        #endregion


    }
}
