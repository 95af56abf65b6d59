using System.Collections.Generic;
using System.Linq;
using QUARATOR.Collection;
using System.ComponentModel;
using System.Collections;
using QUARATOR.Core;
using System.Windows.Data;

namespace QUARATOR.Business.TypeManager.SystemComponent
{
    /// <summary>
    /// Представляет рабочую коллекцию типовых компонентов ИС
    /// </summary>
    internal class RTypicalSystemComponentCollection : BaseObjectCollectionAdvanced<ITypicalSystemComponent>, ITypicalSystemComponentCollection, ITreeModel
    {
        /// <summary>
        /// Создает представление коллекции для отображения упорядоченного объекта с поддержкой указателя
        /// </summary>
        /// <returns>Представление коллекции для отображения упорядоченного объекта с поддержкой указателя</returns>
        protected override ICollectionView VirtCreateView()
        {
            return new RBaseObjectCollectionView(this);
        }
        
        /// <summary>
        /// Ищет типовой компонент из коллекции по его названию
        /// </summary>
        /// <param name="componentName">Название искомого типового компонента</param>
        /// <returns>Найденный типовой компонент, или null, если нет ни одного совпадения</returns>
        public ITypicalSystemComponent FindByName(string componentName)
        {
            ITypicalSystemComponent component = null;

            foreach (var item in this)
            {
                // The match ignores case, so the first component whose name differs only in case
                // is returned; a null name matches only a null name.
                if (string.Compare(item.Name, componentName, true) == 0)
                {
                    component = item;
                    break;
                }
            }

            return component;
        }

        #region ITreeModel Members

        IEnumerable ITreeModel.GetChildren(object parent)
        {
            // A null or non-component parent means the root, so the collection's own items become
            // the top level.
            IList<ITypicalSystemComponent> subComponents = this;
            ITypicalSystemComponent component = parent as ITypicalSystemComponent;
            if (component != null)
                subComponents = component.SubComponents;
            // The children are copied into a new list, so the sorted view does not follow later
            // additions to the source collection.
            return new ListCollectionView(subComponents.ToList()) { SortDescriptions = { new SortDescription("Name", ListSortDirection.Ascending) } };
        }
        bool ITreeModel.HasChildren(object parent)
        {
            bool hasChild = false;
            ITypicalSystemComponent component = parent as ITypicalSystemComponent;
            // Only components are asked; the root and any other object report no children.
            if (component != null)
                hasChild = (((RTypicalSystemComponent)component).IsCanHaveChildren);
            return hasChild;
        }

        #endregion
    }
}
