using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager
{
    /// <summary>
    /// A typical menu item that carries the object it stands for in the menu tree.
    /// </summary>
    public class RTypicalMenuItemWithObject : RTypicalMenuItem
    {
        private RObject m_ItemInNode;

        /// <summary>
        /// The object represented by the item.
        /// </summary>
        public RObject ItemInNode
        {
            get { return m_ItemInNode; }
            set
            {
                m_ItemInNode = value;
                NotifyPropertyChanged(() => ItemInNode);
            }
        }
    }
}
