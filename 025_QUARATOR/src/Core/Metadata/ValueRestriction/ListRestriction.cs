/*
 * Holds a fixed list of named values for an attribute and serves it as the set of possible values,
 * with each entry carrying an MCOD number. The List collection is created lazily with a change
 * handler. Any later change to it drops the cached possible values and gives every entry whose
 * MCOD is 0 a new number above the current maximum. Loading from XML detaches that handler while
 * it adds entries, numbers them once, then reattaches it. Saving writes each entry back with its
 * id, name and, for MCOD entries, its mcod.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using System.Xml;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.TypeManager;

namespace QUARATOR.Core.Metadata.ValueRestriction
{
    internal class ListRestriction : MultiValueRestriction, IListRestriction
    {
        /// <summary>
        /// Backing store for List; it stays null until List is first read.
        /// </summary>
        private ObservableCollection<INamedValue> m_List = null;

        internal ListRestriction(IAttribute attribute)
            : base(attribute)
        {
        }

        /// <summary>
        /// Builds the possible values from List and caches them in the shared m_PossibleValues
        /// field using a double-checked lock. In edit mode the cache is discarded on every call, so
        /// each call rebuilds it from the current List. The parameters argument is not used.
        /// </summary>
        public override INamedValueCollection GetPossibleValues(ICollection<INamedValue> parameters)
        {
            // При режиме редактирования сбрасывается список PossibleValues, чтобы при загрузке данных можно было модифицировать пункты в списке List
            // А также при загрузке метаданных можно было бы убрать результирующее удаление MCOD Значений в LoadMetadata3V2
            // Правда свойство PossibleValues есть в инт-фейсе и его возможно где-то используют, видимо ставить в режим редактирования и получать PossibleValues недопустимо
            // так как значения нужные надо добавлять в List а не через PossibleValues
            // Но на всякий случай
            if (Attribute.IsEditMode)
                this.m_PossibleValues = null;

            // The field is read once into a local, so the null check and the return use the same
            // reference even if another thread clears the field at the same moment.
            INamedValueCollection retPossibleValues = this.m_PossibleValues;

            if (retPossibleValues == null)
            {
                using (Lock())
                {
                    retPossibleValues = this.m_PossibleValues;
                    // Checked again under the lock because another thread may have built the
                    // collection while this one was waiting.
                    if (retPossibleValues == null)
                    {
                        retPossibleValues = new NamedValueCollection();
                        foreach (INamedValue val in List)
                        {
                            // An empty name falls back to the value's string form. For example,
                            // value 5 with name "" becomes name "5". A null value with an empty
                            // name keeps the empty name.
                            string Name = val.Name;
                            if (string.IsNullOrEmpty(Name) && val.Value != null)
                                Name = val.Value.ToString();
                            NamedValue nv = new AttributeNamedValue(this.Attribute, val.Value, Name);
                            retPossibleValues.Add(nv);
                        }
                        // The collection is stored only after it is completely filled, so
                        // lock-free readers never see a half-built list.
                        this.m_PossibleValues = retPossibleValues;
                    }
                 }
            }

            return retPossibleValues;
        }

        public IList<INamedValue> List
        {
            get
            {
                // Lazy creation with a double check under the lock. The handler is attached before
                // the list is stored, so no change to a visible list goes unobserved.
                if (this.m_List == null)
                {
                    using (Lock())
                    {
                        if (this.m_List == null)
                        {
                            ObservableCollectionAdv<INamedValue> list = new ObservableCollectionAdv<INamedValue>();
                            list.CollectionChanged += new NotifyCollectionChangedEventHandler(CollectionChanged);
                            this.m_List = list;
                        }
                    }
                }
                return this.m_List;
            }
        }

        /// <summary>
        /// Runs for any add, remove or replace on List. Clearing the cache makes the next
        /// GetPossibleValues call rebuild from the changed list, and the renumbering gives new
        /// entries an MCOD.
        /// </summary>
        private void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Если коллекция возможных значений была сформирована, то при изменении коллекции значений вызывается 
            // пересоздание коллекции возможных значений. Ну. заодно и происходит вычисление MCOD для не иметших
            m_PossibleValues = null;

            ReCalculateMCODs();
        }

        /// <summary>
        /// Two passes over List. The first finds the largest MCOD. The second hands out the next
        /// numbers, in list order, to entries whose MCOD is 0. For example, MCODs 3,0,7,0 become
        /// 3,8,7,9, and 0,0 becomes 1,2. Entries that are not MCODNamedValue are ignored.
        /// </summary>
        private void ReCalculateMCODs()
        {
            Int64 maxMCod = 0;
            foreach (INamedValue val in List)
                if (val is MCODNamedValue)
                    maxMCod = Math.Max(maxMCod, (val as MCODNamedValue).MCOD);
           
            foreach(INamedValue val in List)
            { 
                MCODNamedValue mval = val as MCODNamedValue; 
                if(mval!=null && mval.MCOD == 0)
                {   maxMCod++; mval.MCOD = maxMCod; }
            }
        
        }


        /// <summary>
        /// Writes a List element under the node built by the base class, with one Value element per
        /// entry in list order.
        /// </summary>
        protected override XmlNode VirtAppendToXML(XmlNode parent)
        {
            XmlNode me = base.VirtAppendToXML(parent);

            XmlDocument doc = parent.OwnerDocument;
            XmlAttribute curAttr = null;

            XmlElement valuesNode = doc.CreateElement("List");
            me.AppendChild(valuesNode);

            foreach (INamedValue val in List)
            {
                // Если это создалось при первоначальном создании параметра, то может быть null
                string Value = val.Value != null ? val.Value.ToString().Trim() : string.Empty;

                XmlElement value = doc.CreateElement("Value");

                curAttr = doc.CreateAttribute("id");
                curAttr.Value = Value;
                value.Attributes.Append(curAttr);

                curAttr = doc.CreateAttribute("name");
                curAttr.Value = val.Name;
                value.Attributes.Append(curAttr);

                // Only MCOD entries get an mcod attribute, so plain named values round-trip
                // without one.
                if (val is MCODNamedValue)
                {
                    curAttr = doc.CreateAttribute("mcod");
                    curAttr.Value = Convert.ToString(Convert.ToInt64((val as MCODNamedValue).MCOD));
                    value.Attributes.Append(curAttr);
                }

                valuesNode.AppendChild(value);
            }

            return me;
        }

        /// <summary>
        /// Reads the Value children of the node's first child, which is where VirtAppendToXML puts
        /// the List element. Attribute names are compared after upper-casing, so "Name", "name" and
        /// "NAME" all match. Values are kept as the strings read from XML. New entries are appended
        /// to whatever List already holds.
        /// </summary>
        protected override void VirtLoadFromXML(XmlNode node)
        {
            base.VirtLoadFromXML(node);

            XmlNamespaceManager ns = new XmlNamespaceManager(node.OwnerDocument.NameTable);
            XmlNode valuesNode = node.FirstChild;
            XmlNodeList values = valuesNode.SelectNodes("Value", ns);

            // Отключить обработку изменения колекции списков 
            // - чтобы она не очистилась в начале и при добавлении каждого элемена не пересоздавалась
            ((ObservableCollection<INamedValue>)this.List).CollectionChanged -= new NotifyCollectionChangedEventHandler(CollectionChanged);
            // The finally block reattaches the handler even when a bad mcod makes Convert.ToInt64
            // throw. While the handler is detached, these additions do not clear m_PossibleValues.
            try
            {
                foreach (XmlNode valueNode in values)
                {
                    MCODNamedValue val = new MCODNamedValue(Attribute);

                    foreach (XmlAttribute attr in valueNode.Attributes)
                    {
                        string nam = attr.Name.ToUpper();
                        if (nam == "NAME")
                            val.Name = attr.Value;
                        else if (nam == "ID")
                            val.Value = attr.Value;
                        else if (nam == "MCOD")
                            val.MCOD = Convert.ToInt64(attr.Value);
                    }
                    this.List.Add(val);
                }
                // With the handler detached, this numbers every entry that was loaded with MCOD 0
                // once, for the whole batch.
                ReCalculateMCODs();
            }
            finally
            {
                ((ObservableCollection<INamedValue>)this.List).CollectionChanged += new NotifyCollectionChangedEventHandler(CollectionChanged);
            }
        }

        /// <summary>
        /// True when any entry's value is null, empty or whitespace-only in string form. An empty
        /// List gives false.
        /// </summary>
        public bool IsContainsNULLValue
        {
            get
            {
                bool retVal = false;
                foreach (INamedValue obj in this.List)
                {
                    string val = obj.Value != null ? obj.Value.ToString() : String.Empty;
                    if (String.IsNullOrWhiteSpace(val))
                    {
                        retVal = true;
                        break;
                    }
                }
                return retVal;
            }
        }

        /// <summary>
        /// Returns the MCOD of the first entry whose value equals val, where null matches null, or
        /// 0 when no entry matches. Each entry is taken as MCODNamedValue by the loop's cast.
        /// </summary>
        internal decimal FindMCODForValue(object val)
        {
            decimal MCOD = new decimal(0);

            IList<INamedValue> ul = List;
            foreach (MCODNamedValue lst in ul)
            {
                if (lst.Value == null && val == null)
                {
                    MCOD = lst.MCOD;
                    break;
                }

                // Equality uses the stored value's Equals. Values loaded from XML are strings, so
                // "5" does not match an integer 5.
                if ((lst.Value != null) && lst.Value.Equals(val))
                {
                    MCOD = lst.MCOD;
                    break;
                }
            }

            return MCOD;
        }
    }
}
