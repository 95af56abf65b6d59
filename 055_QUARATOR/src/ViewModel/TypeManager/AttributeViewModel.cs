/*
 * Wraps a business attribute for display in an attribute tree, passes an attribute to exclude down
 * to every level of children, and bases equality on the wrapped attribute.
 */
using QUARATOR.TypeManager;

namespace QUARATOR.ViewModel.TypeManager
{
    public class AttributeViewModel : QUARATOR.Core.ObservableObject
    {
        private QUARATOR.Business.TypeManager.IAttribute m_Attribute;
        private QUARATOR.TypeManager.RField m_ExcludeAttribute;

        internal AttributeViewModel(QUARATOR.Business.TypeManager.IAttribute attribute, QUARATOR.TypeManager.RField excludeAttribute)
        {
            m_Attribute = attribute;
            m_ExcludeAttribute = excludeAttribute;
        }

        public System.Collections.ICollection Children
        {
            get { 
                // A new collection is built on every read from the attribute's current children,
                // so nothing is cached between reads.
                QUARATOR.ViewModel.TypeManager.AttributeEditorViewModel.AttributeViewModelCollection childAttributes = new QUARATOR.ViewModel.TypeManager.AttributeEditorViewModel.AttributeViewModelCollection(m_Attribute.ChildrenAttributes,m_ExcludeAttribute);
                return childAttributes;
            }
        }

        public override bool Equals(object obj)
        {
            // Objects of other types fall back to base equality. Two wrappers match when their
            // attributes are equal, and GetHashCode uses the attribute's hash to stay consistent
            // with this.
            bool result = base.Equals(obj);
            if (obj is AttributeViewModel)
            {
                result = m_Attribute.Equals((obj as AttributeViewModel).Attribute);
            }
            return result;
        }

        public override int GetHashCode()
        {
            int result = m_Attribute.GetHashCode();
            return result;
        }

        public QUARATOR.Business.TypeManager.IAttribute Attribute
        {
            get
            {
                return m_Attribute;
            }
        }
    }
}
