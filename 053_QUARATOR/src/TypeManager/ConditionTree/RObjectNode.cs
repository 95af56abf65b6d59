using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;

namespace QUARATOR.TypeManager.ConditionTree
{
    /// <summary>
    /// Leaf of a condition tree: the object the tree returns when the branch is reached
    /// </summary>
    public class RObjectNode : RBaseConditionTreeNode
    {
        private IBDObjectReference _nodeObject;
        private decimal _objectID;
        private long _objectType;

        public RObjectNode(RConditionTree tree, RConditionNode parentNode, bool isNew)
            : base(tree, parentNode, isNew)
        {
            SetTypeID(-700);
        }

        /// <summary>
        /// A new node of the given object, added to the branch that the else node stands for
        /// </summary>
        public RObjectNode(RElseNode branch, IBDObjectReference nodeObject)
            : this(branch.ParentTree, branch.BaseNode, true)
        {
            IsIf = branch.IsIf;
            NodeObject = nodeObject;
            branch.ChildNodes.Add(this);
        }

        /// <summary>
        /// Reads the ID, Order, IsIf, ObjectID and ObjectType attributes of an ObjectNode element
        /// </summary>
        public RObjectNode(XmlNode xml, RConditionTree tree, RConditionNode parentNode)
            : this(tree, parentNode, true)
        {
            ID = Convert.ToDecimal(xml.Attributes["ID"].Value, CultureInfo.InvariantCulture);
            Order = Convert.ToInt32(xml.Attributes["Order"].Value, CultureInfo.InvariantCulture);
            IsIf = xml.Attributes["IsIf"].Value == "1";
            _objectID = Convert.ToDecimal(xml.Attributes["ObjectID"].Value, CultureInfo.InvariantCulture);
            _objectType = Convert.ToInt64(xml.Attributes["ObjectType"].Value, CultureInfo.InvariantCulture);
        }

        [RSavedProperty("", "ObjectID")]
        public decimal ObjectID
        {
            get { return _objectID; }
            set
            {
                _objectID = value;
                NotifyPropertyChanged("ObjectID");
            }
        }

        [RSavedProperty("", "ObjectType")]
        public long ObjectType
        {
            get { return _objectType; }
            set
            {
                _objectType = value;
                NotifyPropertyChanged("ObjectType");
            }
        }

        /// <summary>
        /// The object of the node. Each read takes it from the tree's available objects when they
        /// hold it, else loads it by ObjectID and ObjectType.
        /// </summary>
        public IBDObjectReference NodeObject
        {
            get
            {
                ICollection<IBDObjectReference> available = ParentTree == null ? null : ParentTree.AvailableObjects;
                IBDObjectReference found = available == null ? null
                    : available.FirstOrDefault(o => o != null && o.ID == _objectID && o.TypeID == _objectType);
                if (found != null)
                    _nodeObject = found;
                else if ((_nodeObject == null || _nodeObject.ID != _objectID || _nodeObject.TypeID != _objectType) && _objectID != 0)
                    _nodeObject = RBusinessObjectFactory.Current.GetObject(_objectID, _objectType) as IBDObjectReference;
                return _nodeObject;
            }
            set
            {
                _nodeObject = value;
                _objectID = value == null ? 0 : value.ID;
                _objectType = value == null ? 0 : value.TypeID;
                NotifyPropertyChanged("NodeObject");
                NotifyPropertyChanged("ObjectID");
                NotifyPropertyChanged("ObjectType");
            }
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            if (New || Changed)
                SavedPropColl.SetDinProp(this);
            base.VirtSave(pConnection);
        }

        /// <summary>
        /// A node whose object was copied along with its owner is pointed at the copy
        /// </summary>
        public override void RecoveryUsedObjects(IList<RecoveryObjectStruct> allLoadedObjects, IRSaveProvider prov)
        {
            foreach (RecoveryObjectStruct recovery in allLoadedObjects)
            {
                IBDObjectReference previous = recovery.PrevObjectRef as IBDObjectReference;
                if (previous != null && previous.ID == _objectID && previous.TypeID == _objectType)
                {
                    NodeObject = recovery.NewObjectRef as IBDObjectReference;
                    break;
                }
            }
        }

        public override bool SimpleEquals(object obj)
        {
            RObjectNode node = obj as RObjectNode;
            return node != null && node.ObjectID == ObjectID && node.ObjectType == ObjectType && node.Order == Order;
        }

        public override string ToString()
        {
            IBDObjectReference obj = _nodeObject;
            return obj != null ? obj.ToString() : String.Format(CultureInfo.InvariantCulture, "{0}:{1}", _objectType, _objectID);
        }
    }
}
