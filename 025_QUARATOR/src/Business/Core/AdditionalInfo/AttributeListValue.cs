/*
 * Holds a list-valued attribute by keeping each item in two places: an AttributeValueCollection
 * stored as the base Value, created lazily in GetValue, and the SaveValue dictionary keyed by an
 * integer index. Items come from the subclass's CreateItem and enter both places through
 * AddNewItem or FindByAttribute. Enumeration, serialization, validation, merging and XML output
 * walk the collection. Save and VirtDelete walk the dictionary, passing each key to its item. XML
 * written by VirtAppendToXML carries Index and Count attributes, and VirtLoadFromXML reads Index
 * back into the item's RECN.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Xml;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Core.AdditionalInfo
{
    #region AttributeListValue
    internal abstract class AttributeListValue : AttributeUserValue, IAttributeListValue
    {
        /// <summary>
        /// Maps a unique integer key to each item; Save passes that key to the item as its record
        /// number, so keys must not collide.
        /// </summary>
        private Dictionary<int, AttributeValue> m_SaveValue;

        protected abstract AttributeValue CreateItem();

        internal AttributeListValue(IObjectReference owner, IAttribute attribute, AttributeValue parentAttributeValue)
            : base(owner, attribute, parentAttributeValue)
        {
            m_SaveValue = new Dictionary<int, AttributeValue>();
        }

        protected Dictionary<int, AttributeValue> SaveValue
        {
            get { return m_SaveValue; }
        }

        public sealed override bool IsCollection
        {
            get { return true; }
        }

        internal sealed override AttributeValueCollection AttributeValues
        {
            get { return GetListValue(); }
        }

        public sealed override bool NeedToSave
        {
            get
            {
                bool result = base.NeedToSave;
                // The collection is asked only when CurrentValue is non-null; otherwise the result
                // is just the base flag.
                if (!result)
                    if (CurrentValue != null)
                        result = AttributeValues.NeedToSave;
                return result;
            }
        }

        protected override void VirtLoadFromSerializedValue(object val)
        {

        }

        /// <summary>
        /// Returns null for a different attribute, and returns this list itself when no recn is
        /// given. For recn 3 with no key 3, a new item with RECN 3 is stored under key 3 and added
        /// to the list, and a second call with recn 3 reuses it. prcn must have a value whenever
        /// recn does, because prcn.Value is read.
        /// </summary>
        internal override AttributeValue FindByAttribute(IAttribute attribute, int? recn, int? prcn)
        {
            AttributeValue result = null;
            if (this.Attribute.Equals(attribute))
            {
                if (!recn.HasValue)
                    result = this;
                else
                {
                    int index = recn.Value;
                    AttributeValue valueItem;
                    if (!SaveValue.TryGetValue(index, out valueItem))
                    {
                        valueItem = CreateItem();
                        valueItem.RECN = recn.Value;
                        valueItem.PRCN = prcn.Value;
                        SaveValue.Add(index, valueItem);
                        GetListValue().Add(valueItem);
                    }
                    result = valueItem.FindByAttribute(attribute, recn, prcn);
                }
            }
            return result;
        }

        public override IList<IAttributeValue> FindValuesByAttribute(IAttribute attribute, bool ifLoaded)
        {
            IList<IAttributeValue> result = null;
            if (this.Attribute.Equals(attribute))
            {
                result = new List<IAttributeValue>();
                result.Add(this);
            }
            return result;
        }

        public override void Save(IRSaveProvider pConnection, int recn, int prcn)
        {
            foreach (KeyValuePair<int, AttributeValue> pair in SaveValue)
            {
                AttributeValue val = pair.Value;
                // The dictionary key becomes the item's recn and this list's recn becomes the
                // item's parent number.
                val.Save(pConnection, pair.Key, recn); // recn/prcn родителя списка
            }
        }

        protected AttributeValueCollection GetListValue()
        {
            return ((AttributeValueCollection)Value);
        }

        /// <summary>
        /// Joins the SerializedValue of non-deleted items. A separator is added only once the
        /// builder is non-empty, so with separator S the items "a", "", "b" give "aSSb", while "",
        /// "b" gives just "b".
        /// </summary>
        internal sealed override string GetSerializedValue()
        {
            StringBuilder builder = new StringBuilder();
            string item;
            foreach (AttributeValue val in AttributeValues)
            {
                if (!val.Deleted)
                {
                    if (builder.Length > 0)
                        builder.Append(AttributeValue.ValuesSeparator);
                    item = val.SerializedValue;
                    if (!string.IsNullOrEmpty(item))
                        builder.Append(item);
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// On the first read, a collection owned by Owner is stored, then read back through
        /// base.GetValue so the stored instance is what callers get.
        /// </summary>
        protected override object GetValue()
        {
            object val = base.GetValue();
            if (val == null)
            {
                InternalSetValue(new AttributeValueCollection(Owner));
                val = base.GetValue();
            }
            return val;
        }

        internal override void ForceLoad()
        {
            AttributeValues.ForceLoad();
        }

        #region IAttributeListValue

        public IAttributeValue AddNewItem()
        {
            AttributeValue newItem = CreateItem();
            newItem.New = true;
            AttributeValueCollection value = GetListValue();

            // Picks the smallest non-negative integer not yet used as a key: with keys 0, 1 and 3
            // the new key is 2. Each candidate is checked by a linear Contains over the copied
            // keys.
            List<int> reserveKeys = new List<int>(SaveValue.Keys);
            int newKey = -1;
            for (int i = 0; i < int.MaxValue; i++)
            {
                if (!reserveKeys.Contains(i))
                {
                    newKey = i;
                    break;
                }
            }
            // Reached only when every key from 0 up to int.MaxValue - 1 is taken.
            if (newKey == -1)
                throw new System.InvalidOperationException();
            SaveValue.Add(newKey, newItem);
            value.Add(newItem);
            // Reading Value makes the new item set up its value now; the result itself is
            // discarded.
            object val= newItem.Value; // инициализируем значение
            return newItem;
        }
        #endregion

        /// <summary>
        /// Skipped when the list is deleted or when either it or its Owner does not need user
        /// validation; Owner must be an RValidateableObject or the cast throws. Errors from each
        /// non-deleted item are gathered, and a mandatory attribute with no non-deleted items adds
        /// one TEXT error.
        /// </summary>
        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            IErrorCollection errors = new RErrorCollection();
            if (!Deleted && NeedUserValidate)
            {
                if (((RValidateableObject)Owner).NeedUserValidate)
                {
                    int count = 0;
                    foreach (AttributeValue val in this.AttributeValues)
                    {
                        if (!val.Deleted)
                        {
                            count++;
                            IErrorCollection verrors = val.ValidateBeforeSaving_Internal(provider);
                            if (verrors != null)
                                errors.AddRange(verrors);
                        }
                    }
                    if (count == 0)
                    {
                        if (this.Attribute.IsMandatory)
                            errors.Add(new RError("TEXT", string.Format("Для обязательного атрибута '{0}' должно быть установлено значение", this.Attribute.Name)));
                    }
                }
            }
            return errors;
        }

        /// <summary>
        /// Same checks as before saving, but each item runs its after-saving validation.
        /// </summary>
        protected override IErrorCollection VirtValidateAfterSaving(IRSaveProvider provider)
        {
            IErrorCollection errors = new RErrorCollection();
            if (!Deleted && NeedUserValidate)
            {
                if (((RValidateableObject)Owner).NeedUserValidate)
                {
                    int count = 0;
                    foreach (AttributeValue val in this.AttributeValues)
                    {
                        if (!val.Deleted)
                        {
                            count++;
                            var verrors = val.ValidateAfterSaving_Internal(provider);
                            if (verrors != null)
                                errors.AddRange(verrors);
                        }
                    }
                    if (count == 0)
                    {
                        if (this.Attribute.IsMandatory)
                            errors.Add(new RError("TEXT", string.Format("Для обязательного атрибута '{0}' должно быть установлено значение", this.Attribute.Name)));
                    }
                }
            }
            return errors;
        }

        #region ISerializableValue Members

        protected sealed override void VirtLoad(IDataRecord reader)
        {
        }

        protected override void VirtLoadFromXML(XmlNode node)
        {
            foreach (XmlNode itemnode in node.ChildNodes)
            {
                // Each child node becomes a new item through AddNewItem, so it is marked New and
                // stored under the next free key.
                AttributeValue val = AddNewItem() as AttributeValue;
                XmlAttribute attriml = itemnode.Attributes["Index"];
                // A non-blank Index overwrites only the item's RECN, not its dictionary key;
                // int.Parse throws on a non-numeric value.
                if (attriml != null && !string.IsNullOrWhiteSpace(attriml.Value))
                    val.RECN = int.Parse(attriml.Value);
                val.LoadFromXML(itemnode);
            }
        }

        #endregion

        #region IMergeableObject Members

        /// <summary>
        /// Pairs items by position and does nothing when the source is not a list value. If this
        /// list has 2 items and the source has 3, a third item is added through AddNewItem and
        /// merged from the source's third. If this list has 3 and the source has 1, items two and
        /// three are marked Deleted but stay in the list.
        /// </summary>
        protected override void VirtMerge(IBaseObject source, MergeMode mode)
        {
            AttributeListValue lsource = source as AttributeListValue;
            if (lsource != null)
            {
                AttributeValueCollection lvalues = this.AttributeValues;
                AttributeValueCollection lsvalues = lsource.AttributeValues;
                int lcount = lvalues.Count;
                int lscount = lsvalues.Count;
                int maxindex = System.Math.Max(lcount, lscount);
                for (int i = 0; i < maxindex; i++)
                {
                    AttributeValue lval = null;
                    AttributeValue lsval = null;
                    if (i < lcount)
                        lval = lvalues[i] as AttributeValue;
                    else
                        lval = AddNewItem() as AttributeValue;
                    if (i < lscount)
                        lsval = lsvalues[i] as AttributeValue;
                    if (lval != null && lsval != null)
                    {
                        lval.Merge(lsval, mode);
                    }
                    else if (lval != null && lsval == null)
                    {
                        lval.Deleted = true;
                    }
                }
            }
        }

        #endregion

        #region ISerializableValue Members

        protected override XmlNode VirtAppendToXML(XmlNode parent)
        {
            XmlDocument doc = parent.OwnerDocument;
            // The element name is Name plus "List", passed through MakeXMLTag.
            XmlElement node = doc.CreateElement((this.Name + "List").MakeXMLTag());
            AttributeValueCollection lvalues = GetListValue();
            XmlAttribute attr = null;
            int i = 0;
            foreach (AttributeValue lval in lvalues)
            {
                XmlNode itemnode = lval.AppendToXML(node);
                // Index counts only items that produced a node, so written indexes run 0, 1, 2
                // without gaps, and Count equals the number written.
                if (itemnode != null)
                {
                    attr = doc.CreateAttribute("Index");
                    attr.Value = i.ToString();
                    itemnode.Attributes.Append(attr);
                    node.AppendChild(itemnode);
                    i++;
                }
            }
            attr = doc.CreateAttribute("Count");
            attr.Value = i.ToString();
            node.Attributes.Append(attr);
            parent.AppendChild(node);
            return node;
        }
        #endregion

        #region AttributeValue Members

        protected override void VirtDelete(IRSaveProvider pConnection)
        {
            // Every item in the dictionary is deleted with the same provider, in the dictionary's
            // enumeration order.
            foreach (KeyValuePair<int,AttributeValue> lval in SaveValue)
            {
                AttributeValue val = lval.Value;
                val.Delete(pConnection);
            }
        }
        #endregion
    }
    #endregion
}
