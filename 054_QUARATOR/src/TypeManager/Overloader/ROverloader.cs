/*
 * Manages a stored package of objects: the package's own fields are read with an SQL select and
 * written or deleted through a stored-service adapter, and the package holds a flat item
 * collection and a tree of nodes that refer to those items. Both collections are created and
 * loaded lazily on first access. XML export writes the header, the items and the tree, and XML
 * import reads the same layout back. Import then recomputes which items are needed, logs conflict
 * resolution for every item and validates the items, after which SaveObjects saves the loaded
 * objects in several passes. The four conflict-resolution choices are packed into one four-letter
 * string that is cached and rebuilt when any of them changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;

using QUARATOR.Data.DBManager;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.Business.Core;
using QUARATOR.Protocol.Core;
using QUARATOR.ViewModel.Core;
using System.Data;
using System.Linq.Expressions;

using QUARATOR.Business.TypeManager.Report;

namespace QUARATOR.TypeManager.Overloader
{
    /// <summary>
    /// The attribute maps ApplicationStateID to the O20SCDE column, which VirtLoad(IDataRecord)
    /// also reads into ApplicationStateID.
    /// </summary>
    [RSavedClassProperty("O20SCDE", "ApplicationStateID")]
    public class ROverloader : RBusinessObject
    {
        /// <summary>
        /// Mode gates behaviour: name validation runs only in New mode, XML import requires Load or
        /// NotInterfaseLoad, and SaveObjects switches to View when it finishes.
        /// </summary>
        private OverloaderMode _mode;
        private string _serverSource;
        private DateTime? _createTime;
        private string _desctiption;
        private string _autor;
        /// <summary>
        /// Default depth of 5, kept until a non-null O20DEEP value is loaded.
        /// </summary>
        private int _deep = 5;

        private GuidConflictResolveMethods _guidConflictResolve;
        private IdentifierConflictResolveMethods _identifierConflictResolve;
        private NameResolveConflictMethods _nameConflictResolve;
        private SystemNameConflictResolveMethods _systemNameConflictResolve;
        private DateTime _date;
        private ROverloaderItemCollection _itemCollection;
        private ROverloaderTreeItemCollection _treeCollection;
        private ROverloaderTreeNode _rootTreeNode;
        /// <summary>
        /// Null means conflicts have not been computed yet; the HasConflict getter fills it on
        /// first read.
        /// </summary>
        private bool? _hasConflict;
        private bool _loadStandart;
        private string _loadProtocol;
        private int _itemsCount;
        /// <summary>
        /// Cached four-letter code with one letter each for guid, identifier, name and system-name
        /// resolution, in that order; null means the getter rebuilds it from the enum fields. The
        /// initial value is not parsed into the enum fields, so until a setter clears it the getter
        /// returns "OOHO" whatever those fields hold.
        /// </summary>
        private string _resolveConflictMethods = "OOHO";

        /// <summary>
        /// Collects every message passed to SendProtocolMessage; SaveObjects copies the full text
        /// into LoadProtocol, and nothing here clears it between runs.
        /// </summary>
        private StringBuilder _allProtocol = new StringBuilder();

        /// <summary>
        /// Протокол выполнения задания
        /// </summary>
        public IProtocol Protocol { get; set; }

        public OverloaderMode Mode
        {
            get { return _mode; }
            set 
            { 
                _mode = value;
                RaisePropertyChanged(() => Mode);
            }
        }

        /// <summary>
        /// Set only by XML import, from the attribute written by VirtAppendToXML.
        /// </summary>
        public string ServerSourсe
        {
            get { return _serverSource; }
            private set 
            { 
                _serverSource = value;
                RaisePropertyChanged(() => ServerSourсe);
            }
        }

        public DateTime? CreateTime
        {
            get { return _createTime; }
            private set 
            { 
                _createTime = value;
                RaisePropertyChanged(() => CreateTime);
            }
        }
        /// <summary>
        /// Hides the base Name so that reading calls CheckLoad first and the stored value is loaded
        /// before it is returned.
        /// </summary>
        [RSavedProperty("", "Name")]
        public new string Name
        {
            get
            {
                CheckLoad();
                return base.Name;
            }
            set
            {
                base.Name = value;
                NotifyPropertyChanged(() => Name);
            }
        }

        /// <summary>
        /// Name checks apply only in New mode. They test the current Name rather than propValue: a
        /// 151-character name adds a length error, an empty or null name adds a required error, and
        /// ROverloadList.ExistName reports a duplicate for this ID.
        /// </summary>
        protected override QUARATOR.Core.IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection errors = base.VirtCheckValue(propName, propValue);
            if (propName == "Name" && Mode == OverloaderMode.New)
            {
                if (Name != null && Name.Length > 150)
                    errors.Add(new RError("Имя не может быть длинее 250 символов"));
                if (string.IsNullOrEmpty(Name))
                    errors.Add(new RError("Имя не может быть не заполненным"));
                if (ROverloadList.ExistName(base.Name, ID))
                    errors.Add(new RError("Не уникальное имя"));
            }
            return errors;
        }

        /// <summary>
        /// Runs the same checks as VirtCheckValue but writes them to the per-property error store.
        /// RemoveError runs first so that errors from an earlier name do not remain.
        /// </summary>
        private void TestName()
        {
            if (Mode == OverloaderMode.New)
            {
                RemoveError("Name");
                if (Name != null && Name.Length > 150)
                    AddError("Name", new RError("Имя не может быть длинее 250 символов"));
                if (string.IsNullOrEmpty(Name))
                    AddError("Name", new RError("Имя не может быть не заполненным"));
                if (ROverloadList.ExistName(base.Name, ID))
                    AddError("Name", new RError("Не уникальное имя"));
            }
        }

        [RSavedProperty("", "Desctiption")]
        public string Description
        {
            get
            {
                CheckLoad();
                return _desctiption;
            }
            set
            {
                _desctiption = value;
                NotifyPropertyChanged(() => Description);
            }
        }
        [RSavedProperty("", "Autor")]
        public string Autor
        {
            get
            {
                CheckLoad();
                return _autor;
            }
            set
            {
                _autor = value;
                NotifyPropertyChanged(() => Autor);
            }
        }
        /// <summary>
        /// Saved under the "Deep" key and sent to the service as Deep.
        /// </summary>
        [RSavedProperty("", "Deep")]
        public int DefaultDeep
        {
            get
            {
                CheckLoad();
                return _deep;
            }
            set 
            { 
                _deep = value;
                NotifyPropertyChanged(() => DefaultDeep);
            }
        }

        /// <summary>
        /// Plain flag with no change notification, unlike most other properties here.
        /// </summary>
        public bool LoadStandart
        {
            get { return _loadStandart; }
            set { _loadStandart = value; }
        }

        /// <summary>
        /// Each of the four enum setters clears the cached code so that the next
        /// ResolveConflictMethods read rebuilds it; these setters raise no notification of their
        /// own.
        /// </summary>
        public GuidConflictResolveMethods GuidConflictResolve
        {
            get { return _guidConflictResolve; }
            set
            {
                _guidConflictResolve = value;
                _resolveConflictMethods = null;
            }
        }

        /// <summary>
        /// Integer view of IdentifierConflictResolve; the value is cast to the enum without a range
        /// check.
        /// </summary>
        public int IdentifierConflictResolveID
        {
            get {  return (int)_identifierConflictResolve; }
            set { IdentifierConflictResolve = (IdentifierConflictResolveMethods)value; }
        }

        public IdentifierConflictResolveMethods IdentifierConflictResolve
        {
            get { return _identifierConflictResolve; }
            set
            {
                _identifierConflictResolve = value;
                _resolveConflictMethods = null;
            }
        }

        public NameResolveConflictMethods NameConflictResolve
        {
            get { return _nameConflictResolve; }
            set
            {
                _nameConflictResolve = value;
                _resolveConflictMethods = null;
            }
        }

        public SystemNameConflictResolveMethods SystemNameConflictResolve
        {
            get { return _systemNameConflictResolve; }
            set
            {
                _systemNameConflictResolve = value;
                _resolveConflictMethods = null;
            }
        }

        /// <summary>
        /// The getter rebuilds the code from the first letter of each enum's name. For example,
        /// Reload, Change, Reload and Overload give "RCRO".
        /// </summary>
        [RSavedProperty("", "ResolveConflictMethods")]
        public string ResolveConflictMethods
        {
            get
            {
                CheckLoad();
                if (_resolveConflictMethods == null)
                {
                    string guidss = GuidConflictResolve.ToString().Substring(0, 1);
                    string indss = IdentifierConflictResolve.ToString().Substring(0, 1);
                    string namess = NameConflictResolve.ToString().Substring(0, 1);
                    string systss = SystemNameConflictResolve.ToString().Substring(0, 1);
                    _resolveConflictMethods = string.Format("{0}{1}{2}{3}", guidss, indss, namess, systss);
                }
                return _resolveConflictMethods;
            }
            // The string is stored as given and then parsed into the four fields. A null value
            // throws when ParseConflictMetodFlag reads its Length.
            set {
                _resolveConflictMethods = value;
                ParseConflictMetodFlag(_resolveConflictMethods, out _guidConflictResolve, out _identifierConflictResolve, out _nameConflictResolve, out _systemNameConflictResolve);
                NotifyPropertyChanged(() => ResolveConflictMethods);
                NotifyPropertyChanged(() => IdentifierConflictResolve);
                NotifyPropertyChanged(() => NameConflictResolve);
                NotifyPropertyChanged(() => SystemNameConflictResolve);
            }

        }

        /// <summary>
        /// Starts from the defaults Reload, Change, Reload and Overload, then lets each position
        /// that exists override its field. Missing positions and unknown letters keep the default,
        /// and characters after the fourth are ignored. For example, "MI" gives MadeNew and Ignore,
        /// and name and system name stay at Reload and Overload.
        /// </summary>
        internal static void ParseConflictMetodFlag(string resolveConflictMethods, out GuidConflictResolveMethods guid, 
            out IdentifierConflictResolveMethods identifier, out NameResolveConflictMethods name, 
            out SystemNameConflictResolveMethods systemName)
        {
            guid = GuidConflictResolveMethods.Reload;
            identifier = IdentifierConflictResolveMethods.Change;
            name = NameResolveConflictMethods.Reload;
            systemName = SystemNameConflictResolveMethods.Overload;
            char guidss;
            char indss;
            char nss;
            char syss;

            if (resolveConflictMethods.Length > 0)
            {
                guidss = resolveConflictMethods[0];
                switch (guidss)
                {
                    case 'C':
                        guid = GuidConflictResolveMethods.Change;
                        break;
                    case 'H':
                        guid = GuidConflictResolveMethods.Hand;
                        break;
                    case 'I':
                        guid = GuidConflictResolveMethods.Ignore;
                        break;
                    case 'M':
                        guid = GuidConflictResolveMethods.MadeNew;
                        break;
                    case 'R':
                        guid = GuidConflictResolveMethods.Reload;
                        break;
                }
            }
            if (resolveConflictMethods.Length > 1)
            {
                indss = resolveConflictMethods[1];
                switch (indss)
                {
                    case 'C':
                        identifier = IdentifierConflictResolveMethods.Change;
                        break;
                    case 'H':
                        identifier = IdentifierConflictResolveMethods.Hand;
                        break;
                    case 'I':
                        identifier = IdentifierConflictResolveMethods.Ignore;
                        break;
                    case 'M':
                        identifier = IdentifierConflictResolveMethods.MadeNew;
                        break;
                    case 'R':
                        identifier = IdentifierConflictResolveMethods.Reload;
                        break;
                }
            }
            // The name position uses its own letters: 'B' maps to Reload, so an 'R' produced by
            // the getter for Reload matches no case and keeps the default, which is also Reload.
            if (resolveConflictMethods.Length > 2)
            {
                nss = resolveConflictMethods[2];
                switch (nss)
                {
                    case 'A':
                        name = NameResolveConflictMethods.AutoRename;
                        break;
                    case 'B':
                        name = NameResolveConflictMethods.Reload;
                        break;
                    case 'C':
                        name = NameResolveConflictMethods.Change;
                        break;
                    case 'H':
                        name = NameResolveConflictMethods.Hand;
                        break;
                    case 'I':
                        name = NameResolveConflictMethods.Ignore;
                        break;
                }
            }
            if (resolveConflictMethods.Length > 3)
            {
                syss = resolveConflictMethods[3];
                switch (syss)
                {
                    case 'H':
                        systemName = SystemNameConflictResolveMethods.Hand;
                        break;
                    case 'I':
                        systemName = SystemNameConflictResolveMethods.Ignore;
                        break;
                    case 'O':
                        systemName = SystemNameConflictResolveMethods.Overload;
                        break;
                }
            }
        }

        [RSavedProperty("", "Date")]
        public DateTime Date
        {
            get
            {
                CheckLoad();
                return _date;
            }
            set 
            { 
                _date = value;
                NotifyPropertyChanged(() => Date);
            }
        }

        /// <summary>
        /// Created and loaded from storage on first access, even for a new object, unlike
        /// TreeCollection.
        /// </summary>
        public ROverloaderItemCollection ItemCollection
        {
            get
            {
                if (_itemCollection == null)
                {
                    _itemCollection = new ROverloaderItemCollection(this);
                    _itemCollection.Load();
                }
                return _itemCollection;
            }
        }

        /// <summary>
        /// Loads from storage only when the object is not New; a new object starts with an empty
        /// tree collection.
        /// </summary>
        internal ROverloaderTreeItemCollection TreeCollection
        {
            get
            {
                if (_treeCollection == null)
                {
                    _treeCollection = new ROverloaderTreeItemCollection(this);
                    if(!New) _treeCollection.Load();
                }
                return _treeCollection;
            }
        }

        /// <summary>
        /// Only blocks the calling thread for 200 ms.
        /// </summary>
        void ResetAll()
        {
            Thread.Sleep(200);
        }

        /// <summary>
        /// Built on first access with ParentId 0 from TreeCollection, so reading it also creates,
        /// and may load, the tree collection.
        /// </summary>
        public ROverloaderTreeNode RootTreeNode
        {
            get
            {
                if (_rootTreeNode == null)
                {
                    _rootTreeNode = new ROverloaderTreeNode(this) { ParentId = 0 };
                    _rootTreeNode.MadeTreeFromLoadedCollection(TreeCollection);
                }
                return _rootTreeNode;
            }
        }

        /// <summary>
        /// Checks the base flag first, then items, then tree nodes, stopping at the first true.
        /// Reading the collections can trigger their lazy load.
        /// </summary>
        public override bool NeedToSave
        {
            get
            {
                bool need = base.NeedToSave;
                if (!need)
                    need = ItemCollection.Changed;
                if(!need)
                    need = TreeCollection.Changed;
                return need;
            }
        }

        public bool HasConflict
        {
            get
            {
                // Computed once; later changes are not picked up unless the setter stores a new
                // value.
                if (!_hasConflict.HasValue)
                {
                    _hasConflict = FindConflicts();
                }
                return _hasConflict.Value;
            }
            set
            {
                _hasConflict = value;
                NotifyPropertyChanged(() => HasConflict);
            }
        }

        public string LoadProtocol
        {
            get { return _loadProtocol; }
            set { _loadProtocol = value;
            RaisePropertyChanged(() => LoadProtocol);
            }
        }

        #region методы

        protected override void Initialize()
        {
            base.Initialize();
            SetTypeID(RObjectStandardTypes.tpOverloader);
        }

        /// <summary>
        /// Children are marked deleted and saved before the header. The tree collection is forced
        /// to load first so that stored nodes are included. The adapter then runs with Deleted set
        /// to true.
        /// </summary>
        protected override void VirtDelete(IRSaveProvider pConnection)
        {
			foreach (ROverloaderItem item in ItemCollection)
                item.Deleted = true;
            ItemCollection.Save(pConnection);

            if (!TreeCollection.IsLoad) TreeCollection.Load();
            foreach (ROverloaderTreeNode node in TreeCollection)
                node.Deleted = true;
             TreeCollection.Save(pConnection);
            Deleted = true;
            SaveOverloadObjectAdapter adapter = new SaveOverloadObjectAdapter(this);
            adapter.Execute(pConnection);
        }

        /// <summary>
        /// Reads one row for the current ID with sSQL. If no row is found, RReportNotFoundException
        /// is raised; otherwise the row is applied and the object stops being New.
        /// </summary>
        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            RBaseCommand cm = new RBaseCommand(sSQL);
            cm.Parameters.Add("ID", ID);
            using (IDataReader reader = pConnection.ExecuteReader(cm.SQL, cm.Parameters))
            {
                if (reader.Read())
                {
                    Load(reader);
                    New = false;
                }
                else
                    throw new RReportNotFoundException(ID);
            }
        }

        /// <summary>
        /// The header is saved first and the ID returned by the adapter is copied back before items
        /// and nodes are saved, so they see the stored ID. Save is called only on the root's direct
        /// children, and nodes flagged Deleted are then pruned from the tree in memory.
        /// </summary>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            SaveOverloadObjectAdapter adapter = new SaveOverloadObjectAdapter(this);
            adapter.Execute(pConnection);
            ID = adapter.ID;
            ItemCollection.Save(pConnection);
            foreach (ROverloaderTreeNode node in RootTreeNode.ChildCollection)
            {
                node.Save(pConnection);
            }

            DeleteDeletedNodes();
        }

        /// <summary>
        /// Each column is applied only when it is not DBNull, so null columns keep the current
        /// values. Values go through the property setters, so the O20REZL code is parsed into the
        /// four enum fields here.
        /// </summary>
        protected override void VirtLoad(IDataRecord row)
        {
            object val = row["O20OLID"];
            if (val != DBNull.Value)
                ID = Convert.ToDecimal(val);
            val = row["O20NAME"];
            if (val != DBNull.Value)
                Name = val.ToString();
            val = row["O20DESC"];
            if (val != DBNull.Value)
                Description = val.ToString();
            val = row["O20SCDE"];
            if (val != DBNull.Value)
                ApplicationStateID = Convert.ToInt32(val);
            val = row["O20AUTH"];
            if (val != DBNull.Value)
                Autor = val.ToString();
            val = row["O20DEEP"];
            if (val != DBNull.Value)
                DefaultDeep = Convert.ToInt32(val);
            val = row["O20REZL"];
            if (val != DBNull.Value)
                ResolveConflictMethods = (val.ToString());
            val = row["O20DATE"];
            if (val != DBNull.Value)
                Date = Convert.ToDateTime(val);
            if (IsEditMode)
                SavedPropColl.SetDinProp(this);
        }
		#endregion

        #region Save/Load

        /// <summary>
        /// Writes an "Overloader" element whose ServerSourсe and CreateTime attributes hold the
        /// current server and the current time, not stored values. The properties and items follow,
        /// then a RootTreeNode wrapper with the tree; VirtLoadFromXML reads this same layout.
        /// </summary>
        protected override XmlNode VirtAppendToXML(XmlNode parent)
        {
            XmlDocument doc = parent.OwnerDocument;
            XmlElement node = doc.CreateElement("Overloader");
            node.SetAttribute("ServerSourсe", REnvironment.Current.Server);
            node.SetAttribute("CreateTime", DateTime.Now.ToString());
            parent.AppendChild(node);
            AppendToXMLVGKProperties(node, null, false);

            XMLHelper.AppendCollection(node, () => ItemCollection);

            XmlElement nodeTree = doc.CreateElement("RootTreeNode");
            node.AppendChild(nodeTree);
            RootTreeNode.AppendToXML(nodeTree);
            return node;
        }



        /// <summary>
        /// True while VirtLoadFromXML is applying XML.
        /// </summary>
        internal bool Loading { get; private set; }

        public int ItemsCount
        {
            get { return _itemsCount; }
            set
            {
                _itemsCount = value;
                RaisePropertyChanged(() => ItemsCount);
            }
        }

        /// <summary>
        /// Clears items and tree before reading, and reading ItemCollection here may first load it
        /// from storage. CreateTime changes only when the attribute parses as a date. The tree is
        /// looked up under the RootTreeNode wrapper as a child named after the root node's runtime
        /// type. The follow-up steps run in order: ResetNeed, a success message, FindConflicts and
        /// ValidateItems. The FindConflicts result is not stored in HasConflict.
        /// </summary>
        protected override void VirtLoadFromXML(XmlNode node)
        {
            Loading = true;
            if (Mode != OverloaderMode.Load && Mode != OverloaderMode.NotInterfaseLoad)
                throw new Exception("Для загрузки надо установить режим=OverloaderMode.Load ");

            LoadProtocol = String.Empty;
            ItemCollection.Clear();
            RootTreeNode.ChildCollection.Clear();
            LoadPropertiesFromXml(node, false);

            ServerSourсe = XMLHelper.GetAttrSafety(node, "ServerSourсe");
            string c = XMLHelper.GetAttrSafety(node, "CreateTime");
            DateTime dc;
            if (DateTime.TryParse(c, out dc))
            {
                _createTime = dc;
                RaisePropertyChanged(() => CreateTime);
            }

            XMLHelper.LoadCollection(node, () => ItemCollection, typeof(ROverloaderItem), this);

            var treeRoot = node.SelectSingleNode("RootTreeNode/" + RootTreeNode.GetType().Name);
            RootTreeNode.LoadFromXML(treeRoot);

            Loading = false;
            ResetNeed();
            SendProtocolMessage("Загрузка XML успешно");
            FindConflicts();
            ValidateItems();
        }

        /// <summary>
        /// Every message is appended to the buffer and sent as a Debug message, to Protocol when it
        /// is set and otherwise to the environment's protocol.
        /// </summary>
        public void SendProtocolMessage(string protocol)
        {
            _allProtocol.AppendLine(protocol);
            IProtocolMessage mm = new RProtocolMessage(RProtocolMessageTypes.Debug, protocol);
            if (Protocol != null)
            {
                Protocol.PutMessage(mm);
            }
            else
                REnvironment.Current.Protocol.PutMessage(mm);
        }

        /// <summary>
        /// Switches the items to include each object's own XML only while the string is built;
        /// finally switches it back even if GetXmlString throws, and the exception is rethrown.
        /// </summary>
        public string GetResultXML()
        {
            string xml = string.Empty;;
            ItemCollection.SetCreateXmlWithObjectXml(true);
            try
            {
                xml = this.GetXmlString();
            }
            catch 
            {
                throw;
            }
            finally
            {
                ItemCollection.SetCreateXmlWithObjectXml(false);
           
            }
            return xml;
        }
        #endregion Save/Load

        public void AddObject(IOverloadedObject ob)
        {
            RootTreeNode.AddObject(ob);
        }

        /// <summary>
        /// Same as AddObject(ob), but also appends the text returned by RootTreeNode.AddObject to
        /// the caller's builder.
        /// </summary>
        public void AddObject(IOverloadedObject ob, StringBuilder portokol)
        {
            portokol.AppendLine(RootTreeNode.AddObject(ob));
        }
        #region Обработка заполнения дерева
       

        /// <summary>
        /// Works in passes over all items. First it reads ObjectNeedToSave for each item and
        /// discards the value. Then it lets each object record used objects into one shared
        /// recovery list, then saves and logs each item. If any object still needs saving,
        /// ReSaveObject runs for every item and only those returning true are logged. Finally the
        /// whole accumulated log goes to LoadProtocol and Mode becomes View.
        /// </summary>
        public void SaveObjects(IRSaveProvider pConnection, RBaseEditableViewModel viewModel)
        {
            List<RecoveryObjectStruct> recoveryObjectStructs = new List<RecoveryObjectStruct>(ItemCollection.Count);
            foreach (ROverloaderItem item in ItemCollection)
            {
                bool dd = item.ObjectNeedToSave;
            }

            foreach (ROverloaderItem item in ItemCollection)
            {
                item.ItemObject.RecoveryUsedObjects(recoveryObjectStructs, pConnection);
            }


            foreach (ROverloaderItem item in ItemCollection)
            {
                item.SaveObject(pConnection, viewModel);
                SendProtocolMessage(String.Format("{0} id=«{1}» typeId=«{2}» {3}", item.ItemObject.MetadataObject.Name, item.ItemObjectShortName, item.InitialObjectReference.TypeID, item.SaveProtocol));
            }

            if (ItemCollection.AnyObjectNeedToSave)
            {
                foreach (ROverloaderItem item in ItemCollection)
                {
                    if(item.ReSaveObject(pConnection, viewModel))
                        SendProtocolMessage(String.Format("{0} id=«{1}» typeId=«{2}» {3}", item.ItemObject.MetadataObject.Name, item.ItemObjectShortName, item.InitialObjectReference.TypeID, " повторно сохранен для восстановления ссылок"));
                }
            }

            LoadProtocol = _allProtocol.ToString();
            Mode = OverloaderMode.View;
        }

        public bool FindConflicts()
        {
            bool has = false;
            if (Mode != OverloaderMode.New || Mode != OverloaderMode.View)
            {
                string resolve;
                // For each item, FindConflictsAndAutoResolve runs and either the item's Error,
                // when it is not blank, or the returned resolution text is logged.
                foreach (ROverloaderItem item in ItemCollection)
                {
                    resolve = item.FindConflictsAndAutoResolve();
                    if (!string.IsNullOrWhiteSpace(item.Error))
                    {
                        SendProtocolMessage(string.Format(item.Error));
                    }
                    else
                    {
                        SendProtocolMessage(String.Format("объект id=«{0}» typeId=«{1}»  {2}", item.ItemObjectShortName, item.InitialObjectReference.TypeID, resolve));
                    }
                }
            }
            return has;
        }

        internal void ValidateItems()
        {
            foreach (ROverloaderItem item in ItemCollection)
            {
                item.ValidateProp();
            }
        }

        /// <summary>
        /// Recomputes the need flags only around items marked Disabled.
        /// </summary>
        internal void ResetNeed()
        {
            foreach (ROverloaderItem item in ItemCollection)
            {
                if (item.Disabled)
                    ResetNeed(item);
            }
        }

        /// <summary>
        /// Collects the item plus the direct child items of every node that holds it, drops nulls
        /// and duplicates, then resets every node holding each collected item. An item stays needed
        /// if any of its nodes is still needed. For example, an item in two nodes, one still INeed,
        /// ends with INeed true.
        /// </summary>
        internal void ResetNeed(ROverloaderItem item)
        {
            List<ROverloaderItem> listItem = new List<ROverloaderItem> { item };
            List<ROverloaderTreeNode> nodes = FindNodeContainsItem(item, RootTreeNode.ChildCollection);
            foreach(ROverloaderTreeNode node in nodes)
            {
                listItem.AddRange(AllItemsInChaildNodes(node).Where(i => i != null));
            }
            foreach(ROverloaderItem itemDis in listItem.Distinct())
            {
                bool needItem = false;
                List<ROverloaderTreeNode> nodess = FindNodeContainsItem(itemDis, RootTreeNode.ChildCollection);
                foreach (ROverloaderTreeNode node in nodess)
                {
                    node.ResetNeed();
                    if (node.INeed) needItem = true;
                }
                itemDis.INeed = needItem;
            }
        }

        /// <summary>
        /// Depth-first search using Equals. A node with a null Item is skipped together with its
        /// subtree, and once a node matches, its own children are not searched.
        /// </summary>
        internal static List<ROverloaderTreeNode> FindNodeContainsItem(ROverloaderItem item, IEnumerable<ROverloaderTreeNode> childCollection)
        {
            List<ROverloaderTreeNode> nodes = new List<ROverloaderTreeNode>();
            List<ROverloaderTreeNode> nodesq;
            foreach(ROverloaderTreeNode node in childCollection)
            {
                if (node.Item == null) continue;
                if (node.Item.Equals(item))
                {
                    nodes.Add(node);
                }
                else
                {
                    nodesq = FindNodeContainsItem(item, node.ChildCollection);
                    nodes.AddRange(nodesq);
                }
            }
            return nodes;
        }

        public void DeleteDeletedNodes()
        {
            DeleteDeletedNodes(RootTreeNode);
        }

        /// <summary>
        /// Post-order: children are cleaned first, and deleted nodes are collected and removed
        /// after the loop so the collection is not changed while it is being enumerated. Removing a
        /// node drops its whole subtree.
        /// </summary>
        static private void DeleteDeletedNodes(ROverloaderTreeNode item)
        {
 
            List<ROverloaderTreeNode> treeToDeleti = new List<ROverloaderTreeNode>();
            foreach (ROverloaderTreeNode node in item.ChildCollection)
            {
                DeleteDeletedNodes(node);
                if (node.Deleted) treeToDeleti.Add(node);
            }

            foreach (ROverloaderTreeNode nodeDel in treeToDeleti)
            {
                item.ChildCollection.Remove(nodeDel);
            }
        }

        /// <summary>
        /// Returns only direct children's items, including null ones, in child order.
        /// </summary>
        public static List<ROverloaderItem> AllItemsInChaildNodes(ROverloaderTreeNode treeNode)
        {
            List<ROverloaderItem> listItem = new List<ROverloaderItem>();
            foreach (ROverloaderTreeNode node in treeNode.ChildCollection)
            {
                listItem.Add(node.Item);
            }
            return listItem;
        }

        public event EventHandler ObjectAdded;

        /// <summary>
        /// The added object is passed as the event sender with empty arguments.
        /// </summary>
        public void RiseObjectAdded(IOverloadedObject ob)
        {
            if (ObjectAdded != null)
            {
                ObjectAdded(ob, EventArgs.Empty);
            }
        }

        #endregion Обработка заполнения дерева
        /// <summary>
        /// Parameter :ID is bound to the current ID in VirtLoad.
        /// </summary>
        private static string sSQL = "Select * from o20 where O20OLID=:ID";
        
    }

    /// <summary>
    /// Maps the package header onto the service parameters. AutoAddErrorParam is set on the service
    /// attribute. VirtSave and VirtDelete both run this adapter.
    /// </summary>
    [RServiceName("export_object_xml.Save_OverloadObject", AutoAddErrorParam = true)]
    class SaveOverloadObjectAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// InputOutput, so the service can return a stored ID, which VirtSave reads back after
        /// Execute.
        /// </summary>
        [RServiceProperty("ID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Numeric)]
        public Decimal ID { get; private set; }
        [RServiceProperty("Name")]
        public string Name { get; private set; }
        [RServiceProperty("Desctiption")]
        public string Desctiption { get; private set; }
        [RServiceProperty("State")]
        public int State { get; private set; }
        [RServiceProperty("Autor")]
        public string Autor { get; private set; }
        [RServiceProperty("Deep")]
        public int Deep { get; private set; }
        [RServiceProperty("ResolveConflictMethods")]
        public string ResolveConflictMethods { get; private set; }
        [RServiceProperty("Date")]
        public DateTime Date { get; private set; }

        [RServiceProperty("New")]
        public bool New { get; private set; }

        [RServiceProperty("Deleted")]
        public bool Deleted { get; private set; }

        /// <summary>
        /// Takes a snapshot at construction, so later changes to the object are not sent. Reading
        /// Name, Description and the other getters calls CheckLoad, and ResolveConflictMethods may
        /// rebuild its code here.
        /// </summary>
        public SaveOverloadObjectAdapter(ROverloader overloader)
        {
            ID = overloader.ID;
            Name = overloader.Name;
            Desctiption = overloader.Description;
            State = overloader.ApplicationStateID;
            Autor = overloader.Autor;
            Deep = overloader.DefaultDeep;
            ResolveConflictMethods = overloader.ResolveConflictMethods;
            Date = overloader.Date;
            New = overloader.New;
            Deleted = overloader.Deleted;
        }
    }

   
}
