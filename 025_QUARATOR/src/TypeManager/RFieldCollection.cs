/*
 * Keeps attributes in an observable list and offers lookups by ID, short name, system name, C#
 * property expression, category, name or realization, each a linear scan. It also acts as a tree
 * model: the collection is the top level and each attribute's ChildrenAttributes are its branches.
 * It can filter itself by type realization into a new collection and supplies views sorted by ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
namespace QUARATOR.TypeManager
{
    internal class RFieldCollection : ObservableCollectionWithViewFactory<IAttribute>, IAttributeCollection
    {
        public RFieldCollection()
        {
        }
        public RFieldCollection(IEnumerable<IAttribute> collection)
            : base(collection)
        {
        }
        public RFieldCollection(List<IAttribute> list)
            : base(list)
        {
        }
        /// <summary>
        /// Returns one shared instance created by the static initializer. Anything added to it is
        /// seen by every caller of Empty.
        /// </summary>
        internal static RFieldCollection Empty
        {
            get
            {
                if (g_Empty == null)
                {
                    lock (typeof (RFieldCollection))
                    {
                        if (g_Empty == null)
                        {
                            g_Empty = new RFieldCollection();
                        }
                    }
                }
                return g_Empty;
            }
        }
        /// <summary>
        /// Each Find method walks the list in order and returns the first match or null, so with
        /// duplicate keys the earliest attribute wins.
        /// </summary>
        public IAttribute FindByID(long id)
        {
            IAttribute attr = null;
            foreach (IAttribute i in this)
            {
                if (i.ID == id)
                {
                    attr = i;
                    break;
                }
            }
            return attr;
        }
        /// <summary>
        /// Compares ignoring case under the current culture. A null shortName matches only
        /// attributes whose ShortName is null, not those with an empty one.
        /// </summary>
        public IAttribute FindByShortName(string shortName)
        {
            IAttribute attr = null;
            foreach (IAttribute i in this)
            {
                if (string.Compare(i.ShortName, shortName, true) == 0)
                {
                    attr = i;
                    break;
                }
            }
            return attr;
        }
        /// <summary>
        /// Rejects AttributeSystemName.None with ArgumentOutOfRangeException before scanning.
        /// </summary>
        public IAttribute FindBySystemName(AttributeSystemName systemName)
        {
            if (systemName == AttributeSystemName.None)
                throw new ArgumentOutOfRangeException("Должно быть передано системное имя");
            IAttribute attr = null;
            foreach (IAttribute i in this)
            {
                if (i.SystemName == systemName)
                {
                    attr = i;
                    break;
                }
            }
            return attr;
        }
        /// <summary>
        /// Only attributes whose C# property realization is an
        /// IAttributeRealizationCSharpTypeProperty are considered. Its Expression must equal
        /// propertyName exactly, case included.
        /// </summary>
        public IAttribute FindByPropertyName(String propertyName)
        {
            if (string.IsNullOrWhiteSpace(propertyName))
                throw new ArgumentOutOfRangeException("Должно быть передано имя свойства");
            IAttribute attr = null;
            foreach (IAttribute i in this)
            {
                var csArttr = i.CSharpPropertyRealization as IAttributeRealizationCSharpTypeProperty;
                if (null != csArttr && csArttr.Expression == propertyName)
                {
                    attr = i;
                    break;
                }
            }
            return attr;
        }
        /// <summary>
        /// Matches on the CategoryID of the attribute's DopInfoRealization and skips attributes
        /// that have none.
        /// </summary>
        public IAttribute FindByINCD(int incd)
        {
            IAttribute attr = null;
            foreach (IAttribute i in this)
            {
                var dopInfoAttr = i.DopInfoRealization;
                if (null != dopInfoAttr && dopInfoAttr.CategoryID == incd)
                {
                    attr = i;
                    break;
                }
            }
            return attr;
        }
        public IAttribute FindByName(string name)
        {
            IAttribute attr = null;
            foreach (IAttribute i in this)
            {
                if (string.Compare(i.Name, name, true) == 0)
                {
                    attr = i;
                    break;
                }
            }
            return attr;
        }
        /// <summary>
        /// Both names are tested for each attribute before moving on, so list order decides. Take A
        /// with a blank ShortName and Name "x", followed by B with ShortName "x":
        /// FindByAnyName("x") returns A. A blank ShortName is never compared.
        /// </summary>
        public IAttribute FindByAnyName(string name)
        {
            IAttribute attr = null;
            foreach (IAttribute i in this)
            {
                if (!string.IsNullOrWhiteSpace(i.ShortName) && string.Compare(i.ShortName, name, true) == 0)
                {
                    attr = i;
                    break;
                }
                else if (string.Compare(i.Name, name, true) == 0)
                {
                    attr = i;
                    break;
                }
            }
            return attr;
        }
        /// <summary>
        /// Returns the first attribute whose Realizations.FindByName finds a realization with the
        /// given name.
        /// </summary>
        public IAttribute FindByExpression(string expression)
        {
            IAttribute attr = null;
            foreach (IAttribute i in this)
            {
                var realization = i.Realizations.FindByName(expression);
                if (null != realization)
                {
                    attr = i;
                    break;
                }
            }
            return attr;
        }
        IAttributeCollection IAttributeCollection.SelectByTypeRealization(ITypeRealization typeRealization)
        {
            return SelectByTypeRealization(typeRealization);
        }
        /// <summary>
        /// A parent that is not an attribute, including null, yields the whole collection as the
        /// top level. An attribute parent yields its ChildrenAttributes.
        /// </summary>
        System.Collections.IEnumerable Core.ITreeModel.GetChildren(object parent)
        {
            System.Collections.IEnumerable result = this;
            var attr = parent as IAttribute;
            if (null != attr)
            {
                result = attr.ChildrenAttributes;
            }
            return result;
        }
        /// <summary>
        /// Only attributes can report children. Null or any other object gives false, even though
        /// GetChildren returns the whole collection for it.
        /// </summary>
        bool Core.ITreeModel.HasChildren(object parent)
        {
            bool result = false;
            var attr = parent as IAttribute;
            if (null != attr)
            {
                result = attr.ChildrenAttributes.Count > 0;
            }
            return result;
        }
        /// <summary>
        /// Builds a new collection, in the original order, of the attributes that have a
        /// realization for typeRealization. Attributes whose Realizations is null are skipped.
        /// </summary>
        public RFieldCollection SelectByTypeRealization(ITypeRealization typeRealization)
        {
            RFieldCollection result = new RFieldCollection();
            foreach (IAttribute i in this)
            {
                var realizations = i.Realizations;
                if (null != realizations)
                {
                    var realization = realizations.FindByTypeRealization(typeRealization);
                    if (null != realization)
                    {
                        result.Add(i);
                    }
                }
            }
            return result;
        }

        static RFieldCollection g_Empty = new RFieldCollection();
        /// <summary>
        /// Views created for this collection sort by the ID property in ascending order.
        /// </summary>
        protected override System.ComponentModel.ICollectionView VirtCreateView()
        {
            var result = new RListCollectionView(this)
            {
                SortDescriptions = { new System.ComponentModel.SortDescription("ID", System.ComponentModel.ListSortDirection.Ascending) }
            };
            return result;
        }
    }
}
