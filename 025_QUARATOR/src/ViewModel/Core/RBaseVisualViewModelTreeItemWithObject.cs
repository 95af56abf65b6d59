/*
 * Tree node that wraps an RHierarchicalObject: its ID and Header read and write the object's ID
 * and Name, so node and object stay in step. A node is built empty, around an object, or as a copy
 * of another tree node, taking over that node's wrapped object when it has one.
 */
using QUARATOR.Common;
using QUARATOR.Utils;

namespace QUARATOR.ViewModel.Core
{
    public class RBaseVisualViewModelTreeItemWithObject : RBaseVisualViewModelTreeItem
    {
        public RBaseVisualViewModelTreeItemWithObject()
        {
            
        }
        /// <summary>
        /// Copies state from newM; the child collection is assigned by reference, so both nodes
        /// share one ChildrenItems instance and a change to it shows in both.
        /// </summary>
        public RBaseVisualViewModelTreeItemWithObject(RBaseVisualViewModelTreeItem newM) : this()
        {
            RBaseVisualViewModelTreeItemWithObject model = newM as RBaseVisualViewModelTreeItemWithObject;
            if (null != model)
            {
                this.m_Item = model.Item;
            }
            Checked = newM.Checked;
            ChildrenItems = newM.ChildrenItems;
            HotKeyText = null == newM.HotKeyText ? string.Empty : newM.HotKeyText;
            Icon = newM.Icon;
            IsBroughtIntoView = newM.IsBroughtIntoView;
            IsExpanded = newM.IsExpanded;
            IsSelected = newM.IsSelected;
            ItemCommand = newM.ItemCommand;
            ItemCommandParameter = newM.ItemCommandParameter;
            // Key and Modifier only take effect when this node already has a Gesture, and this
            // constructor does not copy one.
            Key = newM.Key;
            Modifier = newM.Modifier;
            // Header writes through to m_Item.Name, so it is copied only when the source wraps an
            // object.
            if (null != m_Item)
            {
                Header = null == newM.Header ? string.Empty : newM.Header;
            }
            OrdinalNumber = newM.OrdinalNumber;
            Parent = newM.Parent;
            Separator = newM.Separator;
            ToolTip = null == newM.ToolTip ? string.Empty : newM.ToolTip;
            ImageName = newM.ImageName;
        }
        public RBaseVisualViewModelTreeItemWithObject(RHierarchicalObject mi)
        {                        
            m_Item = mi;
        }

        #region PROPERTIES

            protected RHierarchicalObject m_Item;

            /// <summary>
            /// ID and Header dereference m_Item, so after the parameterless constructor Item must
            /// be set before either is read or written.
            /// </summary>
            public virtual decimal ID
            {
                get { return m_Item.ID; }
                set
                {
                    m_Item.ID = value;
                    RaisePropertyChanged(()=>ID);
                }
            }

            public virtual RHierarchicalObject Item
            {
                get { return m_Item; }
                set
                {
                    m_Item = value;
                    RaisePropertyChanged("Item");
                }
            }

            public override string Header
            {
                get
                {
                    return m_Item.Name;
                }
                set
                {
                    m_Item.Name = value;
                    RaisePropertyChanged("Header");
                }
            }


        #endregion

    }
}
