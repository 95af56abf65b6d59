/*
 * Checks an attribute's values against an optional lower and upper bound, where each bound is
 * itself a single-value restriction. TryCheckValue resolves each bound to a concrete value through
 * GetRestrictionValue and compares every list item against it. GetDependsFromAttributes merges the
 * attributes that both bounds depend on. VirtAppendToXML and VirtLoadFromXML store the bounds as
 * MinValue and MaxValue elements and rebuild them by the name of their first child. Both bound
 * setters raise property-change notifications.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core;
using QUARATOR.Core.Collections;
using QUARATOR.Core.Metadata.MetaObject;
using QUARATOR.Common;
using System.Linq.Expressions;
using QUARATOR.TypeManager;

namespace QUARATOR.Core.Metadata.ValueRestriction
{
    internal class RangeRestriction : MaskedValueRestriction, IRangeValueRestriction
    {
        internal RangeRestriction(IAttribute attribute) : base(attribute) { }

        private IOneValueRestriction m_MinValue;
        public IOneValueRestriction MinValue
        {
            get { return m_MinValue; }
            set
            {
                m_MinValue = value;
                NotifyPropertyChanged<IOneValueRestriction>(() => MinValue);
            }
        }

        private IOneValueRestriction m_MaxValue;

        public IOneValueRestriction MaxValue
        {
            get { return m_MaxValue; }
            set
            {
                m_MaxValue = value;
                NotifyPropertyChanged<IOneValueRestriction>(() => MaxValue);
            }
        }

        /// <summary>
        /// Turns a bound into a comparable value. A constant restriction is wrapped in an
        /// AttributeNamedValue for this attribute and its Value is taken. A multi-value restriction
        /// yields its first possible value for the given context. Any other restriction kind, or an
        /// empty list, gives null, and null makes TryCheckValue skip that bound.
        /// </summary>
        private object GetRestrictionValue(IValueRestriction restriction, IObjectReference contextObject, IAttributeValue attrVal)
        {
            object res = null;
            if (restriction is IConstantValueRestriction)
            {
                NamedValue tmp = new AttributeNamedValue(Attribute, ((IConstantValueRestriction)restriction).Value, string.Empty);
                res = tmp.Value;
            }
            else if (restriction is IMultiValueRestriction)
            {
                var possibleValues = Attribute.GetValuesDependsFromAttributes_PossibleValues(contextObject, attrVal);
                var lst = ((IMultiValueRestriction)restriction).GetPossibleValues(possibleValues);
                if (lst != null && lst.Count > 0)
                {
                    // Only the first element is used; the loop breaks right after reading it.
                    foreach (var v in lst)
                    {
                        res = v.Value;
                        break;
                    }
                }
            }
            // Number attributes are normalised to decimal. For example, a bound of int 10 becomes
            // 10m, so the comparison in TryCheckValue runs on decimals.
            if (res != null && Attribute.IsNumber)
            {
                res = Convert.ToDecimal(res);
            }
            return res;
        }

        /// <summary>
        /// Unions the dependency attributes of both bounds, and the HashSet drops duplicates shared
        /// by min and max. The result is null, not an empty collection, when neither bound has
        /// dependencies. Each bound must be a ValueRestriction, or the casts throw.
        /// </summary>
        internal override IAttributeCollection GetDependsFromAttributes()
        {
            IAttributeCollection res = null;
            HashSet<IAttribute> hs = new HashSet<IAttribute>();
            if (MinValue != null)
            {
                IAttributeCollection tmp = ((ValueRestriction)MinValue).GetDependsFromAttributes();
                if (tmp != null)
                {
                    foreach (var a in tmp)
                    {
                        hs.Add(a);
                    }
                }
            }
            if (MaxValue != null)
            {
                IAttributeCollection tmp = ((ValueRestriction)MaxValue).GetDependsFromAttributes();
                if (tmp != null)
                {
                    foreach (var a in tmp)
                    {
                        hs.Add(a);
                    }
                }
            }
            if (hs.Count > 0)
            {
                res = new RFieldCollection(hs);
            }
            return res;
        }

        /// <summary>
        /// Returns null when lst is null; otherwise it returns a collection that is empty when
        /// every item passes. Null items are skipped. Because each check requires res.Count == 0,
        /// checking stops producing errors after the first one across the whole list, so at most
        /// one error is returned. Bounds are inclusive, and they are resolved again for every item.
        /// </summary>
        public override IErrorCollection TryCheckValue(IObjectReference contextObject, ICollection<INamedValue> possibleValues, System.Collections.IList lst, IAttributeValue attrVal)
        {
            IErrorCollection res = null;
            if (lst != null)
            {
                res = new RErrorCollection();
                foreach (var o in lst)
                {
                    object oo = o;
                    if (oo != null && Attribute.IsSumma)
                    {
                        // Summa values are scaled down by 100 before comparison. For example,
                        // 12345 becomes 123.45.
                        decimal t = Convert.ToDecimal(oo);
                        oo = t / 100;
                    }
                    if (oo != null && MinValue != null && res.Count == 0)
                    {
                        IComparable value = GetRestrictionValue(MinValue, contextObject, attrVal) as IComparable;
                        // The item is converted to the bound's runtime type before comparing. With
                        // a min of 100m and an item of 50, ChangeType gives 50m, and
                        // 100m.CompareTo(50m) > 0 reports "less than minimum". An item of exactly
                        // 100 passes.
                        if (value != null && value.CompareTo(Convert.ChangeType(oo, value.GetType())) > 0)
                        {
                            res.Add(new RError("TEXT", string.Format("Значение {0} меньше минимально допустимого значения {1} для атрибута '{2}' типа метаданных '{3}'", oo, value, ((IName)Attribute).Name, ((IName)Attribute.TypeDeclaration).Name)));
                        }
                    }
                    if (oo != null && MaxValue != null && res.Count == 0)
                    {
                        IComparable value = GetRestrictionValue(MaxValue, contextObject, attrVal) as IComparable;
                        // A negative result means the bound is smaller than the item, so the item
                        // exceeds the maximum.
                        if (value != null && value.CompareTo(Convert.ChangeType(oo, value.GetType())) < 0)
                        {
                            res.Add(new RError("TEXT", string.Format("Значение {0} больше максимально допустимого значения {1} для атрибута '{2}' типа метаданных '{3}'", oo, value, ((IName)Attribute).Name, ((IName)Attribute.TypeDeclaration).Name)));
                        }
                    }

                }
            }
            return res;
        }

        /// <summary>
        /// Extends the base XML with MinValue and MaxValue elements. A bound that is null or equal
        /// to ValueRestriction.Empty is not written, so reloading leaves that bound unset.
        /// </summary>
        protected override System.Xml.XmlNode VirtAppendToXML(System.Xml.XmlNode parent)
        {
            System.Xml.XmlNode res = base.VirtAppendToXML(parent);
            System.Xml.XmlDocument doc = parent.OwnerDocument;
            if (MinValue != null && MinValue != ValueRestriction.Empty)
            {
                System.Xml.XmlElement el = doc.CreateElement("MinValue");
                res.AppendChild(el);
                ValueRestriction vr = MinValue as ValueRestriction;
                vr.AppendToXML(el);
            }
            if (MaxValue != null && MaxValue != ValueRestriction.Empty)
            {
                System.Xml.XmlElement el = doc.CreateElement("MaxValue");
                res.AppendChild(el);
                ValueRestriction vr = MaxValue as ValueRestriction;
                vr.AppendToXML(el);
            }
            return res;
        }

        protected override void VirtLoadFromXML(System.Xml.XmlNode node)
        {
            base.VirtLoadFromXML(node);
            // No namespaces are registered, so the XPath names match unqualified child elements
            // only.
            System.Xml.XmlNamespaceManager nsmgr = new System.Xml.XmlNamespaceManager(node.OwnerDocument.NameTable);
            System.Xml.XmlNode nMinResrictions = node.SelectSingleNode("MinValue", nsmgr);
            System.Xml.XmlNode nMaxResrictions = node.SelectSingleNode("MaxValue", nsmgr);
            // An absent MinValue element leaves the current MinValue unchanged.
            if (nMinResrictions != null)
            {
                ValueRestriction res = null;
                System.Xml.XmlNode nValue = nMinResrictions.FirstChild;
                // Upper-casing makes the element-name match case-insensitive; for example,
                // "ConstantValueRestriction" matches the first branch.
                string nodeName = nValue.Name.ToUpper();
                if (nodeName == "CONSTANTVALUERESTRICTION")
                {
                    res = new ConstantValueRestriction(this.Attribute);
                }
                else if (nodeName == "REPORTRESTRICTION")
                {
                    res = new ReportRestriction(this.Attribute);
                }
                else if (nodeName == "SQLRESTRICTION")
                {
                    res = new SQLRestriction(this.Attribute);
                }
                res.LoadFromXML(nValue);
                // Assigning through the property raises the MinValue change notification.
                MinValue = res as IOneValueRestriction;
            }
            // This mirrors the MinValue branch for the upper bound.
            if (nMaxResrictions != null)
            {
                ValueRestriction res = null;
                System.Xml.XmlNode nValue = nMaxResrictions.FirstChild;
                string nodeName = nValue.Name.ToUpper();
                if (nodeName == "CONSTANTVALUERESTRICTION")
                {
                    res = new ConstantValueRestriction(this.Attribute);
                }
                else if (nodeName == "REPORTRESTRICTION")
                {
                    res = new ReportRestriction(this.Attribute);
                }
                else if (nodeName == "SQLRESTRICTION")
                {
                    res = new SQLRestriction(this.Attribute);
                }
                res.LoadFromXML(nValue);
                MaxValue = res as IOneValueRestriction;
            }
        }
    }
}
