/*
 * Builds and saves a tree of nodes, stored as rows of table O22, where each node points to an
 * ROverloaderItem of its ROverloader. A tree is built in one of two ways: AddObject adds a child
 * for an object and follows that object's references recursively, or MadeTreeFromLoadedCollection
 * links a flat loaded list by ParentId. Several ID getters prefer the ID of the linked object over
 * the stored field, so a parent saved first hands its new ID to its children. INeed is cached per
 * node and derived from the parent's value, and ResetNeed refreshes it top-down.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Data;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using BSO = QUARATOR.Business.Core;
using QUARATOR.Collection;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core.UpdateAttribute;
using QUARATOR.Business.TypeManager.Report;

namespace QUARATOR.TypeManager.Overloader
{
    /// <summary>
    /// Древовидная структура элементов слоя, отображается в таблице O22
    /// </summary>
    /// <remarks> Метод <see cref="AddObject(IOverloadedObject)" /> добавляет новый объект
    /// и рекурсивно добавляет все дочерние элементы к данному в ObjectCollection
    /// </remarks>
    [DebuggerDisplay("ROverloaderTreeNode {ID} {Item.ItemObject.Name} => {ChildCollection}")]
    public class ROverloaderTreeNode : RBaseViewObject
    {
        private ROverloader _overloader;
        /// <summary>
        /// Сслыка на <see cref="ROverloader">слой</see> родителя.
        /// Устанавливается в конструкторе, высталяется также в дочерних Node.
        /// </summary>
        public ROverloader Overloader
        {
            get
            {
                // Falls back to the linked item's overloader when none was set directly. The Item
                // getter reads the field _overloader, not this property, so the two getters never
                // call each other.
                if (_overloader == null && Item != null)
                {
                    return Item.Overloader;
                }
                return _overloader;
            }
            set { _overloader = value; }
        }

        /// <summary>
        /// AddObject gives each new child this value plus one. A node with Deep 0 is treated as the
        /// root level: new items there get IsRoot, and a second copy of a root item is refused.
        /// </summary>
        public int Deep { get; set; }

        /// <summary>
        /// Идентификатор <see cref="ROverloader">слоя</see> родителя.
        /// Нужен только для правильного заполнения в БД.
        /// </summary>
        [XmlIgnore]
        [RSavedProperty("", "OverLoadId")]
        public decimal OverLoadID
        {
            get 
            {
                // While an overloader is known, its ID wins over the stored value, so a node saved
                // after its overloader sends the overloader's current ID.
                if (this.Overloader != null)
                    return Overloader.ID;
                CheckLoad();
                return _overLoadID; 
            }
            set
            {
                _overLoadID = value;
                NotifyPropertyChanged(() => OverLoadID);
            }
        }

        /// <summary>
        /// Cсылка на <see cref="ROverloaderItem"/>.
        /// </summary>
        public ROverloaderItem Item 
        {
            get
            {
                // Resolves lazily by matching _itemId against the overloader's ItemCollection and
                // caches the first match. If nothing matches, it returns null and searches again
                // on the next read.
                if (_item == null && _overloader != null)
                {
                    foreach (ROverloaderItem item in _overloader.ItemCollection)
                    {
                        if (item.ID == _itemId)
                        {
                            _item = item;
                            break;
                        }
                    }
                }
                return _item;                
            }
            set
            {
                // Also notifies ItemId, because the ItemId getter returns the assigned item's ID
                // rather than the stored field.
                _item = value;
                NotifyPropertyChanged(() => Item);
                NotifyPropertyChanged(() => ItemId);
            }
        }

        /// <summary>
        /// Идентификатор объекта.
        /// </summary>
        [RSavedProperty("", "ItemId")]
        public decimal ItemId
        {
            get
            {
                // Reads the field, not the Item property, so reading ItemId never starts the
                // collection lookup.
                if (_item != null)
                    return _item.ID;
                CheckLoad();
                return _itemId;
            }
            set 
            { 
                _itemId = value;
                NotifyPropertyChanged(() => ItemId);
            }
        }               

        /// <summary>
        /// Флаги.
        /// </summary>
        [RSavedProperty("", "Flag")]
        public ROverloaderTreeNodeFlags Flag 
        { 
            get
            {
                CheckLoad();
                return _flag;
            }
            set 
            { 
                _flag = value;
                NotifyPropertyChanged(() => Flag);
            }
        	
        }

        public bool Disabled 
        { 
            get
            {
                // Reads the field directly without CheckLoad, unlike the Flag getter.
                return _flag.BitGet(ROverloaderTreeNodeFlags.Disabled);
            }
            set 
            { 
                // Goes through the Flag setter, so both the Flag and the Disabled notifications
                // are raised.
                Flag = _flag.SetFlag(ROverloaderTreeNodeFlags.Disabled, value);
                NotifyPropertyChanged(() => Disabled);
            }
        	
        }

        /// <summary>
        /// Сслыка на родителя.
        /// </summary>
        public ROverloaderTreeNode Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        /// <summary>
        /// Идентификатор родителя.
        /// </summary>
        [RSavedProperty("", "ParentId")]
        public decimal ParentId
        {
            get 
            {
                // A linked parent's ID wins, so once the parent is saved and receives its ID, the
                // child reports that new value.
                if (_parent != null)
                    return Parent.ID;
                CheckLoad();
                return _parentId; 
            }
            set 
            { 
                _parentId = value;
                NotifyPropertyChanged(() => ParentId);
            }
        }
        
        /// <summary>
        /// Дочерние элементы.
        /// </summary>
        [LoadedCollection("$this")]
        public ObservableCollection<ROverloaderTreeNode> ChildCollection
        {
            get
            {
                if (_chaidCollection == null)
                {
                    _chaidCollection = new ObservableCollectionWithViewFactory<ROverloaderTreeNode>();
                }
                return _chaidCollection;
            }
        }


        /// <summary>
        /// Rebuilds the children from a flat list of nodes: every node whose ParentId equals this
        /// node's ID becomes a child and is processed the same way, so each level scans the whole
        /// list. Example: rows A, B with ParentId A, and C with ParentId B, called on the node that
        /// A's ParentId names, give A → B → C.
        /// </summary>
        internal void MadeTreeFromLoadedCollection(IList<ROverloaderTreeNode> collection)
        {
            ChildCollection.Clear();
            foreach (var overloaderTreeNode in collection)
            {
                if (overloaderTreeNode.ParentId == ID)
                {
                    // A node whose item cannot be resolved is marked deleted and is not recursed
                    // into, so its whole subtree stays out of the tree.
                    if (overloaderTreeNode.Item == null)
                    {
                        overloaderTreeNode.Deleted = true;
                    }
                    if (!overloaderTreeNode.Deleted)
                    {
                        overloaderTreeNode.Parent = this;
                        ChildCollection.Add(overloaderTreeNode);
                        overloaderTreeNode.MadeTreeFromLoadedCollection(collection);
                    }
                }
            }
        }

        public string AddObject(IOverloadedObject ob)
        {
            // The event is raised before the duplicate check, so it fires even when the call ends
            // by returning a message.
            this.Overloader.RiseObjectAdded(ob);
            ROverloaderItem currectItem = null;
            // Looks for an existing item holding an equal object and uses only the first match; a
            // found item is shared by every node that refers to that object.
            foreach (ROverloaderItem item in this.Overloader.ItemCollection)
            {
                if (item.ItemObject != null && item.ItemObject.Equals(ob))
                {
                    item.ItemObject.Equals(ob);
                    // Returns a message instead of null only when the object is already a root
                    // item and this node is at root level; in that case nothing is added.
                    if (item.IsRoot && this.Deep == 0)
                    {
                        if (ob.MetadataObject != null)
                            return string.Format("{1} {0} уже присутствует на корневом уровне ", ob.Name, ob.MetadataObject.Name);
                        else return string.Format(" {0} oтстутсвуют метаданные ", ob.Name);
                    }
                    currectItem = item;
                    break;
                }
            }

            // IsRoot is set only on a newly created item, so a reused item keeps its current root
            // status.
            if (currectItem == null)
            {
                currectItem = new ROverloaderItem(Overloader) { ItemObject = ob };
                Overloader.ItemCollection.Add(currectItem);
                currectItem.IsRoot = this.Deep == 0;
            }

            // The constructor copies this node as Parent and takes this node's Overloader for the
            // child.
            ROverloaderTreeNode newNode = new ROverloaderTreeNode(this) { Item = currectItem, Deep = this.Deep + 1 };
            ChildCollection.Add(newNode);

            var obj = newNode.Item.ItemObject;

            if (obj != null)
            {
                // Expansion is bounded by DefaultDeep. With DefaultDeep 2, the root (Deep 0) adds
                // a Deep 1 node and expands it, and that node adds Deep 2 nodes and expands them.
                // Those add Deep 3 nodes, which are not expanded because 2 < 2 is false.
                if (this.Deep < Overloader.DefaultDeep)
                {
                    try
                    {
                        IList<IBDObjectReference> lst = obj.GetReferencesOnUsedObjects();
                        // Only at root level is the count stored, so ItemsCount holds the number
                        // of direct references of the object added there.
                        if (Deep < 1)
                        {
                            Overloader.ItemsCount = lst.Count;
                        }

                        foreach (IBDObjectReference p in lst)
                        {
                            if (p.TypeID != 220)
                            {
                                // An object counts as standard when its ID is below 10000, unless
                                // the reference states IsStandard itself through ITypicalObject.
                                // Standard objects are followed only when LoadStandart is set.
                                bool standard = p.ID < 10000;
                                ITypicalObject typObj = p as ITypicalObject;
                                if (typObj != null)
                                    standard = typObj.IsStandard;
                                if (!standard || Overloader.LoadStandart)
                                {
                                    if (p != null)
                                    {
                                        IOverloadedObject obLink;
                                        // Если отчет
                                        if (p.TypeID == 616 && p is RLightRepotRefernce)
                                        {
                                            obLink = CydaLixReport.GetReport((p as RLightRepotRefernce).ShortName);
                                        }
                                        else
                                        {
                                            // В остальных случаях
                                            obLink = BusinessFactory.RBusinessObjectFactory.Current.GetObject(p.ID, p.TypeID) as IOverloadedObject;
                                        }

                                        if (obLink != null)
                                        {
                                            // The return value is ignored, and no message is lost
                                            // by this: the child node's Deep is above 0, so its
                                            // AddObject never returns one.
                                            newNode.AddObject(obLink);
                                        }
                                    }
                                    else
                                    {
                                        REnvironment.Current.Protocol.PutExceptionMessage(new Exception(obj.GetType() + "GetLinks() для одного из объетов  вернула нулл "));
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure while expanding is logged and swallowed. Children added
                        // before the failure stay in the tree, and AddObject still returns null.
                        REnvironment.Current.Protocol.PutExceptionMessage(new Exception("Ошибка получения дочерних объектов ", ex));
                    }
                }
            }
            else
            {
                // An item without an object is flagged instead of expanded.
                newNode.Item.NotOverloadedObject = true;
            }
            
            return null;
        }

        /// <summary>
        /// Cached after the first read; ResetNeed recomputes the value.
        /// </summary>
        public bool INeed
        {
            get
            {
                if (!_iNeed.HasValue)
                    _iNeed = getNeed();
                return _iNeed ?? false;
            }
        }

        private bool getNeed()
        {
            // A node is needed when its item is an enabled root, or when its item is enabled and
            // its parent is needed; a disabled item is never needed. Example: under an enabled
            // root, an enabled non-root child gives true. Once the root's item is disabled and
            // ResetNeed runs, that child gives false, but a child whose own item is an enabled
            // root stays true.
            bool result = this.Item.IsRoot && !this.Item.Disabled;
            if (!result && !this.Item.Disabled)
                result = Parent.INeed;
            return result;
        }

        private ObservableCollection<ROverloaderTreeNode> _chaidCollection;
        /// <summary>
        /// VirtLoad uses this query to read one node by its own ID (column O22TTID).
        /// </summary>
        private static string sSQL = "Select * from O22 where O22TTID=:ID";
        private decimal _overLoadID;
        private ROverloaderItem _item;
        private decimal _itemId;
        private ROverloaderTreeNodeFlags _flag;
        private ROverloaderTreeNode _parent;
        private decimal _parentId;
        private bool? _iNeed;

        internal void ResetNeed()
        {
            // Recomputed top-down, so each child reads its parent's value that was just refreshed.
            // A child without an Item is skipped with everything under it, as FindNodeContainsItem
            // skips it.
            _iNeed = getNeed();
            NotifyPropertyChanged(() => INeed);
            foreach (var child in ChildCollection)
            {
                if (child.Item != null)
                    child.ResetNeed();
            }
        }

        public ROverloaderTreeNode()
        {
        }

        public ROverloaderTreeNode(ROverloader overloader)
        {
            Overloader = overloader;
        }

        /// <summary>
        /// Overloader is read through the parent's property, so a parent without a directly set
        /// overloader passes on its item's overloader.
        /// </summary>
        public ROverloaderTreeNode(ROverloaderTreeNode parent)
        {
            Parent = parent;
            Overloader = parent.Overloader;
        }

        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            RBaseCommand cmd = new RBaseCommand(sSQL);
            cmd.Parameters.Add("ID", ID);
            using (IDataReader reader = pConnection.ExecuteReader(cmd.SQL, cmd.Parameters))
            {
                if (reader.Read())
                {
                    Load(reader);
                }
                else
                {
                    throw new RReportNotFoundException(ID);
                }
            }
        }

        protected override void VirtDelete(IRSaveProvider pConnection)
        {
            // Deleted is set before the adapter is built because the adapter copies the flag when
            // constructed; the service receives the deletion through that flag.
            Deleted = true;
            SaveOverloadedtreeItemAdapter adapter = new SaveOverloadedtreeItemAdapter(this);
            adapter.Execute(pConnection);
            
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            SaveOverloadedtreeItemAdapter adapter = new SaveOverloadedtreeItemAdapter(this);
            
            adapter.Execute(pConnection);
            
            // The returned ID is assigned before the children are saved. Each child's adapter
            // reads ParentId, which takes this node's ID, so the opposite order would send a new
            // parent's old ID.
            ID = adapter.ID;

            foreach (var child in ChildCollection)
            {
                child.Save(pConnection);
            }
        }

        /// <summary>
        /// A null column leaves the current value unchanged. Each assignment goes through the
        /// setters and raises their notifications.
        /// </summary>
        protected override void VirtLoad(System.Data.IDataRecord row)
        {
            object obj = row["O22TTID"];
            if (obj != DBNull.Value)
                ID = Convert.ToDecimal(obj);
            obj = row["O22OLID"];
            if (obj != DBNull.Value)
                OverLoadID = Convert.ToDecimal(obj);
            obj = row["O22ITID"];
            if (obj != DBNull.Value)
                ItemId = Convert.ToDecimal(obj);
            obj = row["O22FLAG"];
            if (obj != DBNull.Value)
                Flag = (ROverloaderTreeNodeFlags)Convert.ToInt32(obj);
            obj = row["O22PRNT"];
            if (obj != DBNull.Value)
                ParentId = Convert.ToDecimal(obj);

            SavedPropColl.SetDinProp(this);
        }


        /// <summary>
        /// The adapter copies the node's values when constructed, so later changes are not sent. ID
        /// is input/output and brings back the ID assigned by the service.
        /// </summary>
        [RServiceName("export_object_xml.Save_OverloadedTreeItem", AutoAddErrorParam = true)]
        private class SaveOverloadedtreeItemAdapter : RExecServiceAdapter
        {
            [RServiceProperty("ID", Direction = ParameterDirection.InputOutput, OutDbType=DbParameterType.Int64)]
            public decimal ID
            {
                get;
                private set;
            }
            [RServiceProperty("OverLoadId")]
            public decimal OverLoadID
            {
                get;
                private set;
            }
            [RServiceProperty("ItemID")]
            public decimal ItemID
            {
                get;
                private set;
            }

            [RServiceProperty("Flag")]
            public int Flag
            {
                get;
                private set;
            }

            [RServiceProperty("Parent")]
            public decimal Parent
            {
                get;
                private set;
            }

            [RServiceProperty("New")]
            public bool New
            {
                get;
                private set;
            }
            [RServiceProperty("Deleted")]
            public bool Deleted
            {
                get;
                private set;
            }

            public SaveOverloadedtreeItemAdapter(ROverloaderTreeNode overloaderTreeNode)
            {
                ID = overloaderTreeNode.ID;
                OverLoadID = overloaderTreeNode.OverLoadID;
                ItemID = overloaderTreeNode.ItemId;
                Flag = (int)overloaderTreeNode.Flag;
                Parent = overloaderTreeNode.ParentId;
                New = overloaderTreeNode.New;
                Deleted = overloaderTreeNode.Deleted;
            }
        }

        protected override XmlNode VirtAppendToXML(XmlNode rootElem)
        {
            return base.VirtAppendToXML(rootElem);
        }

        protected override void VirtLoadFromXML(XmlNode node) { base.VirtLoadFromXML(node); }

        /// <summary>
        /// Deletion spreads only downward and only when set; clearing Deleted does not restore the
        /// children.
        /// </summary>
        protected override void OnDeletedChanged()
        {
            base.OnDeletedChanged();
            if (Deleted)
            {
                foreach (var child in ChildCollection)
                {
                    child.Deleted = true;
                }
            }
        }
    }
}
