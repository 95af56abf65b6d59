/*
 * Tree node view model built on a menu item. It adds selection, expansion, bring-into-view,
 * ordinal and image state, each raising a property change when set, and reads its key and modifier
 * out of the item's Gesture. The copying constructor rebuilds a whole menu hierarchy as tree
 * nodes, recursing into each child and pointing the child's Parent at the new node, then copies
 * the display and command properties. ChildrenItems is created on first read, so a node always has
 * a collection to add to.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using QUARATOR.Utils;

namespace QUARATOR.ViewModel.Core
{
    public class RBaseVisualViewModelTreeItem : RViewModelMenuItem, IViewModelMenuItem
    {
        public RBaseVisualViewModelTreeItem() {

        }

        /// <summary>
        /// Each child in mi.ChildrenItems must be an RViewModelMenuItem, since the foreach casts
        /// every element and throws InvalidCastException otherwise.
        /// </summary>
        public RBaseVisualViewModelTreeItem(IViewModelMenuItem mi) :this()
        {                        
            if (null != mi.ChildrenItems && 0 < mi.ChildrenItems.Count)
            {
                RBaseVisualViewModelTreeItem cChild;
                foreach (RViewModelMenuItem itemChild in mi.ChildrenItems)
                {
                    cChild = new RBaseVisualViewModelTreeItem(itemChild);
                    // Each copied child points back at this node rather than at mi, so the new
                    // tree is linked only within itself.
                    cChild.Parent = this;
                    this.ChildrenItems.Add(cChild);
                }
            }

            Header = mi.Header;
            Checked = mi.Checked;
            Enabled = mi.Enabled;
            Gesture = mi.Gesture;
            HotKeyBinding = mi.HotKeyBinding;
            HotKeyText = mi.HotKeyText;
            Icon = mi.Icon;
            // IsSeparator on the source becomes the settable Separator here, which IsSeparator
            // then reads back.
            Separator = mi.IsSeparator;
            ItemCommand = mi.ItemCommand;
            ItemCommandParameter = mi.ItemCommandParameter;
            Enabled = mi.Enabled;
            Checked = mi.Checked;
            ItemCommand = mi.ItemCommand;
            ItemCommandParameter = mi.ItemCommandParameter;
        }

        #region PROPERTIES

            protected bool m_IsBroughtIntoView;
            protected decimal m_OrdinalNumber;
            protected bool m_IsExpanded;
            protected bool m_IsSelected;
            protected string m_imageName;
            protected ObservableCollection<IViewModelMenuItem> m_childrenItems;

            public virtual decimal OrdinalNumber
            {
                get { return m_OrdinalNumber; }
                set
                {
                    m_OrdinalNumber = value;
                    RaisePropertyChanged("OrdinalNumber");
                }
            }

            public bool IsBroughtIntoView
            {
                get { return m_IsBroughtIntoView; }
                set
                {
                    m_IsBroughtIntoView = value;
                    RaisePropertyChanged("IsBroughtIntoView");

                }
            }

            public virtual bool IsSelected
            {
                get
                {
                    return m_IsSelected;
                }
                set
                {
                    m_IsSelected = value;
                    RaisePropertyChanged("IsSelected");
                }
            }

            public virtual bool IsExpanded
            {
                get
                {
                    return m_IsExpanded;
                }
                set
                {
                    m_IsExpanded = value;
                    RaisePropertyChanged("IsExpanded");
                }
            }

            /// <summary>
            /// Modifier and Key are views into Gesture: the getters give None when there is no
            /// gesture, and the setters build a new KeyGesture from the kept part and the new
            /// value. With no gesture the new value is dropped, though the change is still raised.
            /// </summary>
            public ModifierKeys Modifier
            {
                get
                {
                    ModifierKeys modKeys = ModifierKeys.None;
                    if (null != Gesture)
                    {
                        modKeys = Gesture.Modifiers;
                    }
                    return modKeys;
                }
                set
                {
                    if (null != Gesture)
                    {
                        Gesture = new KeyGesture(Gesture.Key, value);
                    }
                    RaisePropertyChanged(() => Modifier);
                }
            }

            public Key Key
            {
                get
                {
                    Key key = Key.None;
                    if (null != Gesture)
                    {
                        key = Gesture.Key;
                    }
                    return key;
                }
                set
                {
                    if (null != Gesture)
                    {
                        Gesture = new KeyGesture(value, Gesture.Modifiers);
                    }
                    RaisePropertyChanged(() => Key);
                }
            }

            public virtual bool Separator
            {
                get;
                set;
            }

            public bool IsSeparator
            {
                get
                {
                    return Separator;
                }
            }

            public bool SimpleElement
            {
                get
                {
                    // A node is simple when it has no children and is not a separator, and a group
                    // when it has children; a childless separator is neither.
                    return (null == ChildrenItems || 0 == ChildrenItems.Count) && !Separator;
                }
            }

            public bool GroupElement
            {
                get
                {
                    return !(null == ChildrenItems || 0 == ChildrenItems.Count);
                }

            }

            public virtual string ImageName
            {
                get
                {
                    return this.m_imageName;
                }
                set
                {
                    this.m_imageName = value;
                    RaisePropertyChanged(() => ImageName);
                }
            }


            /// <summary>
            /// The backing collection is created on the first read, so even after ChildrenItems is
            /// set to null the next read returns a new empty collection rather than null. This lazy
            /// creation raises no property change.
            /// </summary>
            public override ObservableCollection<IViewModelMenuItem> ChildrenItems
            {
                get {
                    if (null == this.m_childrenItems)
                    {
                        this.m_childrenItems = new ObservableCollection<IViewModelMenuItem>();
                    }
                return this.m_childrenItems; }
                set { this.m_childrenItems = value;
                RaisePropertyChanged("ChildrenItems"); }
            }

        #endregion

    }

}
