/*
 * Backs a view that lists the objects of a trust management agreement in four category tabs and
 * lets the user run each object's authorities as bank operations. The agreement is loaded lazily
 * from the primary object of the first operation document. An RTrustAgreeObjCollection built from
 * it is cached, and every category list and context menu queries that collection. Selecting a row
 * in a tab raises notifications that rebuild that tab's context menu, whose items carry the
 * authority object as their command parameter. Categories 1 and 2 start an operation directly,
 * while categories 3 and 4 save the operation and its documents in one transaction and execute it
 * after commit; category 4 also saves a payment template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Collections.ObjectModel;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.BankOperation;
using QUARATOR.BankOperation;
using QUARATOR.Core;
using QUARATOR.Business.Client;
using QUARATOR.Business.Payment;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.Business.Money;
using QUARATOR.Business.Legal;
using QUARATOR.Collection;

namespace QUARATOR.Documents.DALDAVEL.TrustAgree.ViewModels
{
    /// <summary>
    /// Holds caches for the agreement, the object collection and the tab index, each computed on
    /// first read and then kept. The category lists and context menus are recomputed on every read.
    /// </summary>
    public class TrustAgreeActionViewModel : QUARATOR.ViewModel.Core.RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Typed copy of the activity given to the constructor, kept so that _loadOperdocTrustAgree
        /// can call Terminate when loading fails.
        /// </summary>
        private QUARATOR.Documents.DALDAVEL.TrustAgree.Activities.TrustAgreeActionActivity _activity;
        private QUARATOR.Business.TrustAgree.RTrustAgree _trustAgree;
        /// <summary>
        /// Filled once by ObjCollection and shared by all four category queries and all four menus.
        /// </summary>
        private RTrustAgreeObjCollection _objCollection;

        /// <summary>
        /// Selected rows for tabs 1 to 4 in order; each one is set through its SelectedObjCat
        /// property, which also refreshes the matching context menu.
        /// </summary>
        private ViewObj _selObj;
        private ViewObj _selObj2;
        private ViewObj _selObj3;
        private ViewObj _selObj4;

        /// <summary>
        /// Row shown in a category list. Its identity is ID plus TypeID only, so one object that
        /// has several authorities appears as a single row, and the context menu for that row then
        /// lists all of its authorities.
        /// </summary>
        public class ViewObj
        {
            public string Desc { get; set; }
            public string Name { get; set; }

            public decimal ID { get; set; }
            public decimal TypeID { get; set; }
            public decimal CategoryID { get; set; }

            /// <summary>
            /// Distinct uses the default comparer, and ViewObj does not declare
            /// IEquatable&lt;ViewObj&gt;, so Distinct calls this override rather than the typed
            /// overload. Reference equality is tried first, then ID and TypeID are compared; Name,
            /// Desc and CategoryID are ignored.
            /// </summary>
            public override bool Equals(object obj)
            {
                ViewObj other = obj as ViewObj;
                if (other == null) return false;

                bool ret = base.Equals(obj);
                if (!ret)
                { ret = (this.ID == other.ID && this.TypeID == other.TypeID); }
                return ret;
            }

            /// <summary>
            /// Typed overload with the same rule as Equals(object); only calls whose argument is
            /// typed as ViewObj bind here.
            /// </summary>
            public bool Equals(ViewObj other)
            {
                if (Object.ReferenceEquals(other, null)) return false;
                if (Object.ReferenceEquals(this, other)) return true;
                return this.ID.Equals(other.ID) && this.TypeID.Equals(other.TypeID);
            }

            /// <summary>
            /// Consistent with Equals: rows with equal ID and TypeID get equal hashes. Example: ID
            /// 15 and TypeID 7 give 22. ID 7 and TypeID 15 also give 22 but compare unequal, which
            /// a hash code allows.
            /// </summary>
            public override int GetHashCode()
            {
                return (int)(this.ID + this.TypeID);
            }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public TrustAgreeActionViewModel(QUARATOR.Activity.Core.IActivity activity)
            : base(activity)
        {
            this._activity = activity as QUARATOR.Documents.DALDAVEL.TrustAgree.Activities.TrustAgreeActionActivity;
            this.Activity = activity as QUARATOR.Documents.DALDAVEL.TrustAgree.Activities.TrustAgreeActionActivity;
        }

        public string Caption
        {
            get { return "Выполнение операций по СДУ"; }
        }

        /// <summary>
        /// Loaded on first read. If loading returns null, the field stays null and the next read
        /// tries again.
        /// </summary>
        public QUARATOR.Business.TrustAgree.RTrustAgree TrustAgree
        {
            get
            {
                if (_trustAgree == null)
                {
                    _trustAgree = _loadOperdocTrustAgree();
                }
                return this._trustAgree;
            }
        }

        private QUARATOR.Business.TrustAgree.RTrustAgree _loadOperdocTrustAgree()
        {
            QUARATOR.Business.TrustAgree.RTrustAgree trustAgree = null;
            // The agreement ID is the primary object of the first operation document in the script
            // state.
            var trustAgreeID = ScriptState.OperationDocuments[0].PrimaryObjectID;
            try
            {
                trustAgree = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject<QUARATOR.Business.TrustAgree.RTrustAgree>(trustAgreeID);
                trustAgree.Load();
            }
            catch (Exception)
            {
                // On any failure the method records a TEXT error naming the agreement ID and ends
                // the activity, then still returns normally to the caller.
                ScriptState.AddError("TEXT", string.Format("Ошибка загрузки Соглашения о доверительном управлении. ИД = {0}!", trustAgreeID));
                _activity.Terminate();
            }
            return trustAgree;
        }

        /// <summary>
        /// Emptiness test: the loop stops after the first row, so cnt is 0 for an empty category
        /// and 1 otherwise. Each read rebuilds and re-runs the ObjCollectionCat1 query.
        /// </summary>
        public bool IsVisible1
        {
            get
            {
                int cnt = 0;
                foreach (var i in ObjCollectionCat1)
                {
                    cnt++;
                    if (cnt > 0) break;
                }
                return cnt > 0;
            }
        }

        /// <summary>
        /// Same emptiness test as IsVisible1, for category 2.
        /// </summary>
        public bool IsVisible2
        {
            get
            {
                int cnt = 0;
                foreach (var i in ObjCollectionCat2)
                {
                    cnt++;
                    if (cnt > 0) break;
                }
                return cnt > 0;
            }
        }

        /// <summary>
        /// Same emptiness test as IsVisible1, for category 3.
        /// </summary>
        public bool IsVisible3
        {
            get
            {
                int cnt = 0;
                foreach (var i in ObjCollectionCat3)
                {
                    cnt++;
                    if (cnt > 0) break;
                }
                return cnt > 0;
            }
        }

        /// <summary>
        /// Same emptiness test as IsVisible1, for category 4.
        /// </summary>
        public bool IsVisible4
        {
            get
            {
                int cnt = 0;
                foreach (var i in ObjCollectionCat4)
                {
                    cnt++;
                    if (cnt > 0) break;
                }
                return cnt > 0;
            }
        }

        /// <summary>
        /// A value of -1 means no tab has been chosen yet.
        /// </summary>
        private int _selectedTabIndex = -1;
        public int SelectedTabIndex
        {
            get
            {
                // Picks the first of tabs 0 to 2 whose category has rows. Example: category 1
                // empty and category 2 non-empty gives 1. If none of the first three has rows, the
                // value stays -1 and the check repeats on the next read. A value set by the view
                // is returned unchanged.
                if (_selectedTabIndex < 0)
                {
                    if (IsVisible1)
                        _selectedTabIndex = 0;
                    else if (IsVisible2)
                        _selectedTabIndex = 1;
                    else if (IsVisible3)
                        _selectedTabIndex = 2;
                }
                return _selectedTabIndex;
            }
            set
            {
                this._selectedTabIndex = value;
            }
        }

        /// <summary>
        /// Built once from TrustAgree and cached, so every category list and menu works on this
        /// same instance.
        /// </summary>
        public RTrustAgreeObjCollection ObjCollection
        {
            get
            {
                if (_objCollection == null)
                    _objCollection = new RTrustAgreeObjCollection(TrustAgree);

                return _objCollection;
            }
        }

        /// <summary>
        /// Keeps objects whose typical authority is in category 1 and sorts them by name. It then
        /// reduces them to one ViewObj per ID and TypeID; Distinct keeps the first row of each, so
        /// the name order survives. Objects without a typical authority are left out. Every read
        /// yields new ViewObj instances, which is why ViewObj equality rests on ID and TypeID
        /// rather than on reference.
        /// </summary>
        public System.Collections.IEnumerable ObjCollectionCat1
        {
            get
            {
                var ochi =
                    ObjCollection
                    .Where(obj => (obj.TypicAuthority != null && obj.TypicAuthority.CategoryId == 1))
                    .OrderBy(obj => obj.Name)
                    .Select(obj => new ViewObj
                    {
                        ID = obj.ID,
                        TypeID = obj.TypeId,
                        Desc = "Банковский продукт",
                        Name = obj.Name,
                        CategoryID = obj.TypicAuthority.CategoryId
                    });
                return ochi.Distinct();
            }
        }

        /// <summary>
        /// Setting the selection also notifies TrustAgreeObjCоntextMenu1, because that menu is
        /// computed from this value. Without that notification, the bound menu would keep showing
        /// the previous object's authorities.
        /// </summary>
        public ViewObj SelectedObjCat1
        {
            get { return _selObj; }
            set
            {
                _selObj = value;
                NotifyPropertyChanged(() => this.SelectedObjCat1);
                NotifyPropertyChanged(() => this.TrustAgreeObjCоntextMenu1);
            }
        }

        /// <summary>
        /// Same query as ObjCollectionCat1, for category 2. Categories 2, 3 and 4 share one Desc
        /// text.
        /// </summary>
        public System.Collections.IEnumerable ObjCollectionCat2
        {
            get
            {
                var ochi =
                    ObjCollection
                    .Where(obj => (obj.TypicAuthority != null && obj.TypicAuthority.CategoryId == 2))
                    .OrderBy(obj => obj.Name)
                    .Select(obj => new ViewObj
                    {
                        ID = obj.ID,
                        TypeID = obj.TypeId,
                        Desc = "Договор физического лица",
                        Name = obj.Name,
                        CategoryID = obj.TypicAuthority.CategoryId
                    });
                return ochi.Distinct();
            }
        }

        /// <summary>
        /// Same pairing as SelectedObjCat1, for the category 2 menu.
        /// </summary>
        public ViewObj SelectedObjCat2
        {
            get { return _selObj2; }
            set
            {
                _selObj2 = value;
                NotifyPropertyChanged(() => this.SelectedObjCat2);
                NotifyPropertyChanged(() => this.TrustAgreeObjCоntextMenu2);
            }
        }

        /// <summary>
        /// Same query as ObjCollectionCat1, for category 3.
        /// </summary>
        public System.Collections.IEnumerable ObjCollectionCat3
        {
            get
            {
                var ochi =
                    ObjCollection
                    .Where(obj => (obj.TypicAuthority != null && obj.TypicAuthority.CategoryId == 3))
                    .OrderBy(obj => obj.Name)
                    .Select(obj => new ViewObj
                    {
                        ID = obj.ID,
                        TypeID = obj.TypeId,
                        Desc = "Договор физического лица",
                        Name = obj.Name,
                        CategoryID = obj.TypicAuthority.CategoryId
                    });
                return ochi.Distinct();
            }
        }

        /// <summary>
        /// Same pairing as SelectedObjCat1, for the category 3 menu.
        /// </summary>
        public ViewObj SelectedObjCat3
        {
            get { return _selObj3; }
            set
            {
                _selObj3 = value;
                NotifyPropertyChanged(() => this.SelectedObjCat3);
                NotifyPropertyChanged(() => this.TrustAgreeObjCоntextMenu3);
            }
        }

        /// <summary>
        /// Same query as ObjCollectionCat1, for category 4.
        /// </summary>
        public System.Collections.IEnumerable ObjCollectionCat4
        {
            get
            {
                var ochi =
                    ObjCollection
                    .Where(obj => (obj.TypicAuthority != null && obj.TypicAuthority.CategoryId == 4))
                    .OrderBy(obj => obj.Name)
                    .Select(obj => new ViewObj
                    {
                        ID = obj.ID,
                        TypeID = obj.TypeId,
                        Desc = "Договор физического лица",
                        Name = obj.Name,
                        CategoryID = obj.TypicAuthority.CategoryId
                    });
                return ochi.Distinct();
            }
        }

        /// <summary>
        /// Same pairing as SelectedObjCat1, for the category 4 menu.
        /// </summary>
        public ViewObj SelectedObjCat4
        {
            get { return _selObj4; }
            set
            {
                _selObj4 = value;
                NotifyPropertyChanged(() => this.SelectedObjCat4);
                NotifyPropertyChanged(() => this.TrustAgreeObjCоntextMenu4);
            }
        }

        /// <summary>
        /// Built anew on every read, so each selection change yields a fresh menu.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<object> TrustAgreeObjCоntextMenu1
        {
            get { return GetContextMenu1(); }
        }

        /// <summary>
        /// Finds every collection entry with the selected row's ID, TypeID and category, one entry
        /// per authority, and makes a menu item for each. Returns null rather than an empty
        /// collection when nothing is selected or no entry matches.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<object> GetContextMenu1()
        {
            if (SelectedObjCat1 == null) return null;
            var ret = new System.Collections.ObjectModel.ObservableCollection<object>();

            var objs = ObjCollection.Where(itm => itm.ID == SelectedObjCat1.ID && itm.TypeId == SelectedObjCat1.TypeID && itm.TypicAuthority != null && itm.TypicAuthority.CategoryId == SelectedObjCat1.CategoryID);
            foreach (var o in objs)
            {
                // The header is the authority name, and the tooltip adds the category name as
                // "authority - category". The command parameter is the RAuthorityObject itself,
                // which the command handler casts back. Categories 1 and 2 use ExecAuthCommand.
                var _menuItem = new QUARATOR.ViewModel.Core.RViewModelMenuItem
                {
                    Header = o.Authority.Name,
                    ToolTip = string.Format("{0} - {1}", o.Authority.Name, o.TypicAuthority.Category.Name),
                    ItemCommand = this.ExecAuthCommand,
                    ItemCommandParameter = o
                };

                ret.Add(_menuItem);
            }
            if (ret.Count > 0)
                return ret;
            return null;
        }

        /// <summary>
        /// Built anew on every read, like TrustAgreeObjCоntextMenu1.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<object> TrustAgreeObjCоntextMenu2
        {
            get { return GetContextMenu2(); }
        }

        /// <summary>
        /// Same as GetContextMenu1, for category 2; its items also run ExecAuthCommand.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<object> GetContextMenu2()
        {
            if (SelectedObjCat2 == null) return null;
            var ret = new System.Collections.ObjectModel.ObservableCollection<object>();

            var objs = ObjCollection.Where(itm => itm.ID == SelectedObjCat2.ID && itm.TypeId == SelectedObjCat2.TypeID && itm.TypicAuthority != null && itm.TypicAuthority.CategoryId == SelectedObjCat2.CategoryID);
            foreach (var o in objs)
            {
                var _menuItem = new QUARATOR.ViewModel.Core.RViewModelMenuItem
                {
                    Header = o.Authority.Name,
                    ToolTip = String.Format("{0} - {1}", o.Authority.Name, o.TypicAuthority.Category.Name),
                    ItemCommand = this.ExecAuthCommand,
                    ItemCommandParameter = o
                };

                ret.Add(_menuItem);
            }
            if (ret.Count > 0)
                return ret;
            return null;
        }

        /// <summary>
        /// Built anew on every read, like TrustAgreeObjCоntextMenu1.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<object> TrustAgreeObjCоntextMenu3
        {
            get { return GetContextMenu3(); }
        }

        /// <summary>
        /// Same as GetContextMenu1, for category 3, except that its items run
        /// ExecAuthCategory3Command.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<object> GetContextMenu3()
        {
            if (SelectedObjCat3 == null) return null;
            var ret = new System.Collections.ObjectModel.ObservableCollection<object>();

            var objs = ObjCollection.Where(itm => itm.ID == SelectedObjCat3.ID && itm.TypeId == SelectedObjCat3.TypeID && itm.TypicAuthority != null && itm.TypicAuthority.CategoryId == SelectedObjCat3.CategoryID);
            foreach (var o in objs)
            {
                var _menuItem = new QUARATOR.ViewModel.Core.RViewModelMenuItem
                {
                    Header = o.Authority.Name,
                    ToolTip = String.Format("{0} - {1}", o.Authority.Name, o.TypicAuthority.Category.Name),
                    ItemCommand = this.ExecAuthCategory3Command,
                    ItemCommandParameter = o
                };

                ret.Add(_menuItem);
            }
            if (ret.Count > 0)
                return ret;
            return null;
        }

        /// <summary>
        /// Built anew on every read, like TrustAgreeObjCоntextMenu1.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<object> TrustAgreeObjCоntextMenu4
        {
            get { return GetContextMenu4(); }
        }

        /// <summary>
        /// Same as GetContextMenu1, for category 4, except that its items run
        /// ExecAuthCategory4Command.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<object> GetContextMenu4()
        {
            if (SelectedObjCat4 == null) return null;
            var ret = new System.Collections.ObjectModel.ObservableCollection<object>();

            var objs = ObjCollection.Where(itm => itm.ID == SelectedObjCat4.ID && itm.TypeId == SelectedObjCat4.TypeID && itm.TypicAuthority != null && itm.TypicAuthority.CategoryId == SelectedObjCat4.CategoryID);
            foreach (var o in objs)
            {
                var _menuItem = new QUARATOR.ViewModel.Core.RViewModelMenuItem
                {
                    Header = o.Authority.Name,
                    ToolTip = String.Format("{0} - {1}", o.Authority.Name, o.TypicAuthority.Category.Name),
                    ItemCommand = this.ExecAuthCategory4Command,
                    ItemCommandParameter = o
                };

                ret.Add(_menuItem);
            }
            if (ret.Count > 0)
                return ret;
            return null;
        }

        ICommand _ViewClientCommand;

        public ICommand ViewClientCommand
        {
            get
            {
                // Created on first read and reused afterwards.
                return _ViewClientCommand ?? (_ViewClientCommand = new QUARATOR.Core.RDelegateCommand((obj) => ViewClientCommandExecute(obj),
                        (obj) => ViewClientCommandCanExecute(obj)));
            }

        }

        /// <summary>
        /// Opens the client card. It starts the ПоказатьКарточкуКлиента typical operation as a
        /// service operation, passing one draft document that points at the client and an empty
        /// parameter list. Any argument that is not an IClient is ignored.
        /// </summary>
        protected void ViewClientCommandExecute(object obj)
        {
            IClient client = obj as IClient;
            if (client == null) return;

            ITypicalOperation eo = RTypicalOperation.GetOperation(TypicalOperationSystemName.ПоказатьКарточкуКлиента);
            ICollection<IDraftOperationDocument> docs = new List<IDraftOperationDocument>();
            IDraftOperationDocument doc = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<IDraftOperationDocument>();
            doc.PrimaryObjectID = client.ID;
            doc.PrimaryObjectBaseTypeID = client.TypeID;
            docs.Add(doc);

            base.OperationEngineHelper.StartServiceBankOperation(this, eo, new QUARATOR.Core.RNamedNullableValueList(), docs);
        }

        /// <summary>
        /// Always enabled; the can-execute checks for the authority commands below are likewise
        /// always true.
        /// </summary>
        protected bool ViewClientCommandCanExecute(object obj)
        {
            return true;
        }

        ICommand _execAuth;

        public ICommand ExecAuthCommand
        {
            get
            {
                // Created on first read and reused, so every menu item of categories 1 and 2
                // shares one command instance.
                return _execAuth ?? (_execAuth = new QUARATOR.Core.RDelegateCommand((obj) => ExecAuthCommandExecute(obj),
                        (obj) => ExecAuthCommandCanExecute(obj)));
            }
        }

        private bool ExecAuthCommandCanExecute(object obj)
        {
            return true;
        }

        /// <summary>
        /// Runs an authority of category 1 or 2 by passing one draft document for the authority
        /// object, together with the parameters, to StartBankOperation for the authority's OPTP.
        /// Only the start call is inside the try, so only errors raised by it are shown here.
        /// Returns the authority, or null when the argument is not an RAuthorityObject.
        /// </summary>
        private object ExecAuthCommandExecute(object obj)
        {
            var auth = obj as QUARATOR.Business.TrustAgree.RTrustAgree.RAuthorityObject;
            if (auth == null) return auth;

            ICollection<IDraftOperationDocument> opDocs = new List<IDraftOperationDocument>();
            IDraftOperationDocument od = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<IDraftOperationDocument>();
            od.PrimaryObjectID = auth.ID;
            od.PrimaryObjectBaseTypeID = auth.TypeId;
            opDocs.Add(od);


            INamedNullableValueList parameters = this._getExecAuthOperationParameters(this.TrustAgree, auth);

            try
            {
                base.OperationEngineHelper.StartBankOperation(auth.TypicAuthority.OPTP, opDocs, parameters);
            }
            catch (Exception ex)
            {
                ShowErrors(ex);
            }

            return auth;
        }

        /// <summary>
        /// Values are read from the TrustAgree property. The owner ID is added twice, under GL_CLID
        /// and GL_N01CLID. Example: a category 2 authority yields five values, and a category 1
        /// authority yields six, the last being GL_AGTP holding the object ID.
        /// </summary>
        private INamedNullableValueList _getExecAuthOperationParameters(QUARATOR.Business.TrustAgree.RTrustAgree trustAgree, QUARATOR.Business.TrustAgree.RTrustAgree.RAuthorityObject obj)
        {
            INamedNullableValueList parameters = new QUARATOR.Core.RNamedNullableValueList();

            INamedNullableValue value = new QUARATOR.Core.RNamedNullableValue("TrustAgree_ID", this.TrustAgree.ID);
            parameters.Add(value);

            value = new QUARATOR.Core.RNamedNullableValue("TrustAgree_AgentID", this.TrustAgree.Agent.ID);
            parameters.Add(value);

            value = new QUARATOR.Core.RNamedNullableValue("TrustAgree_Auth", obj.TypicAuthority.Name);
            parameters.Add(value);

            value = new QUARATOR.Core.RNamedNullableValue("GL_CLID", this.TrustAgree.OwnerID);
            parameters.Add(value);

            value = new QUARATOR.Core.RNamedNullableValue("GL_N01CLID", this.TrustAgree.OwnerID);
            parameters.Add(value);

            if (obj.TypicAuthority.CategoryId == 1) // Категория банковский продукт
            {
                value = new QUARATOR.Core.RNamedNullableValue("GL_AGTP", obj.ID);
                parameters.Add(value);
            }

            return parameters;
        }

        ICommand _execAuthCat3;

        public ICommand ExecAuthCategory3Command
        {
            get
            {
                // Created on first read and reused.
                return _execAuthCat3 ?? (_execAuthCat3 = new QUARATOR.Core.RDelegateCommand((obj) => ExecAuthCategory3CommandExecute(obj),
                        (obj) => ExecAuthCategory3CommandCanExecute(obj)));
            }
        }

        private bool ExecAuthCategory3CommandCanExecute(object obj)
        {
            return true;
        }

        /// <summary>
        /// Category 3 action. It creates the bank operation, its operation document and a client
        /// source document for the agent, all inside one transaction, and executes the operation
        /// only after commit. Any failure before commit rolls the whole transaction back, so no
        /// partial records remain. Any failure shows the error.
        /// </summary>
        private object ExecAuthCategory3CommandExecute(object obj)
        {
            var auth = obj as QUARATOR.Business.TrustAgree.RTrustAgree.RAuthorityObject;
            if (auth == null) return auth;

            // Unlike ExecAuthCommandExecute, the draft document also carries OWID as
            // PrimaryObjectDivisionID.
            QUARATOR.Business.BankOperation.IDraftOperationDocument od = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<IDraftOperationDocument>();
            od.PrimaryObjectID = auth.ID;
            od.PrimaryObjectBaseTypeID = auth.TypeId;
            od.PrimaryObjectDivisionID = auth.OWID;

            // The agent's historical client is looked up here, along with its active ident
            // document of the same type as the agreement's agent ident document. Both lookups run
            // before the transaction and outside the try.
            RHistoricalClient hclient = QUARATOR.Business.Client.RHistoricalClient.GetHistoricalClient(this.TrustAgree.Agent.ID);
            RHistoricalClientIdentDoc hident = hclient.ActiveIdentDocs.FindByDocumentType(this.TrustAgree.AgentIdentDoc.Type.ID);

            INamedNullableValueList parameters = this._getExecAuthCategory3OperationParameters(this.TrustAgree, auth);

            QUARATOR.Common.IRSaveProvider saveProvider = QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider();
            // The transaction is opened against this.ScriptState and covers every save below.
            saveProvider.BeginTransaction(this.ScriptState);
            bool committed = false;
            try
            {

                // The operation is created with an empty draft list. Its operation document is
                // then made separately from od by CreateOperationDocument, so that it can be saved
                // through the same provider.
                QUARATOR.BankOperation.RBankOperation operation = base.OperationEngineHelper.CreateBankOperation(saveProvider,
                    auth.TypicAuthority.TypicalOperation, new List<IDraftOperationDocument>(), parameters, QUARATOR.Core.OperationEngine.StartBankOperationOptions.None) as QUARATOR.BankOperation.RBankOperation;

                QUARATOR.BankOperation.ROperationDocument odoc = operation.CreateOperationDocument(od);
                odoc.Save(saveProvider);

                RClientSourceDoc byDoc = new RClientSourceDoc(true);
                // The client source document reuses the operation document's ID, which is read
                // after odoc was saved, so odoc has to be saved first.
                byDoc.ID = odoc.ID;
                byDoc.TypicalOperationDocument = auth.TypicAuthority.TypicalOperDoc;
                // DocumentID links the source document to the agreement, while Client and
                // SelectedClientIdentDoc carry the agent's data.
                byDoc.DocumentID = this.TrustAgree.ID;
                byDoc.Client = hclient;
                byDoc.SelectedClientIdentDoc = hident;
                byDoc.Sum = new QUARATOR.Business.Money.RSum(QUARATOR.Business.Money.RCurrency.ResidentCurrency, 12300);

                // byDoc and then the operation are saved after odoc and before Commit, so all
                // three records belong to the same transaction.
                byDoc.Save(saveProvider);
                operation.Save(saveProvider);
                saveProvider.Commit();
                // The flag records that Commit succeeded. If ExecuteBankOperation throws
                // afterwards, the catch skips Rollback and the committed records stay.
                committed = true;

                base.OperationEngineHelper.ExecuteBankOperation(operation as QUARATOR.Business.BankOperation.IBankOperation);
            }
            catch (Exception ex)
            {
                if (!committed)
                    saveProvider.Rollback();
                ShowErrors(ex);
            }
            // The provider is returned to the pool after both a normal run and a handled
            // exception.
            QUARATOR.Common.REnvironment.Current.SaveProviderPool.ReleaseProvider(saveProvider);

            return auth;
        }

        /// <summary>
        /// Three values: the agreement ID, the agent ID, and the authority's ID under
        /// TrustAgree_Auth. The parameter list for categories 1 and 2 puts the typical authority's
        /// name under that key instead.
        /// </summary>
        private INamedNullableValueList _getExecAuthCategory3OperationParameters(QUARATOR.Business.TrustAgree.RTrustAgree trustAgree, QUARATOR.Business.TrustAgree.RTrustAgree.RAuthorityObject obj)
        {
            INamedNullableValueList parameters = new QUARATOR.Core.RNamedNullableValueList();

            INamedNullableValue value = new QUARATOR.Core.RNamedNullableValue("TrustAgree_ID", this.TrustAgree.ID);
            parameters.Add(value);

            value = new QUARATOR.Core.RNamedNullableValue("TrustAgree_AgentID", this.TrustAgree.Agent.ID);
            parameters.Add(value);

            value = new QUARATOR.Core.RNamedNullableValue("TrustAgree_Auth", obj.Authority.ID);
            parameters.Add(value);

            return parameters;
        }

        ICommand _execAuthCat4;

        public ICommand ExecAuthCategory4Command
        {
            get
            {
                // Created on first read and reused.
                return _execAuthCat4 ?? (_execAuthCat4 = new QUARATOR.Core.RDelegateCommand((obj) => ExecAuthCategory4CommandExecute(obj),
                        (obj) => ExecAuthCategory4CommandCanExecute(obj)));
            }
        }

        private bool ExecAuthCategory4CommandCanExecute(object obj)
        {
            return true;
        }

        /// <summary>
        /// Follows ExecAuthCategory3CommandExecute step for step, with the same transaction, commit
        /// flag and provider release. It sets no Sum on the client source document, and it also
        /// creates a payment template.
        /// </summary>
        private object ExecAuthCategory4CommandExecute(object obj)
        {
            var auth = obj as QUARATOR.Business.TrustAgree.RTrustAgree.RAuthorityObject;
            if (auth == null) return auth;

            IDraftOperationDocument od = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<IDraftOperationDocument>();
            od.PrimaryObjectID = auth.ID;
            od.PrimaryObjectBaseTypeID = auth.TypeId;
            od.PrimaryObjectDivisionID = auth.OWID;

            RHistoricalClient hclient = QUARATOR.Business.Client.RHistoricalClient.GetHistoricalClient(this.TrustAgree.Agent.ID);
            RHistoricalClientIdentDoc hident = hclient.ActiveIdentDocs.FindByDocumentType(this.TrustAgree.AgentIdentDoc.Type.ID);

            INamedNullableValueList parameters = this._getExecAuthCategory4OperationParameters(this.TrustAgree, auth);

            QUARATOR.Common.IRSaveProvider saveProvider = QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider();
            saveProvider.BeginTransaction(this.ScriptState);
            bool committed = false;
            try
            {

                QUARATOR.BankOperation.RBankOperation operation = base.OperationEngineHelper.CreateBankOperation(saveProvider,
                    auth.TypicAuthority.TypicalOperation, new List<IDraftOperationDocument>(), parameters, QUARATOR.Core.OperationEngine.StartBankOperationOptions.None) as QUARATOR.BankOperation.RBankOperation;

                QUARATOR.BankOperation.ROperationDocument odoc = operation.CreateOperationDocument(od);
                odoc.Save(saveProvider);

                RClientSourceDoc byDoc = new RClientSourceDoc(true);
                byDoc.ID = odoc.ID;
                byDoc.TypicalOperationDocument = auth.TypicAuthority.TypicalOperDoc;
                byDoc.DocumentID = this.TrustAgree.ID;
                byDoc.Client = hclient;
                byDoc.SelectedClientIdentDoc = hident;

                // The template is saved through the same provider, so a rollback covers it as
                // well. When a template results, its ID is added as the ИДШаблонаПлатежа parameter
                // in text form before operation.Save, so it is stored with the operation.
                RRetailPaymentTemplate pt = this._createPaymentTemplate(auth, saveProvider);
                if (pt != null)
                {
                    RBankOperationParameter parameter = new RBankOperationParameter(operation, "ИДШаблонаПлатежа");
                    parameter.Value = pt.ID.ToString();
                    operation.Parameters.Add(parameter);
                }

                byDoc.Save(saveProvider);
                operation.Save(saveProvider);
                saveProvider.Commit();
                committed = true;

                base.OperationEngineHelper.ExecuteBankOperation(operation as QUARATOR.Business.BankOperation.IBankOperation);
            }
            catch (Exception ex)
            {
                // As in category 3, Rollback runs only when the failure came before Commit.
                if (!committed)
                    saveProvider.Rollback();
                ShowErrors(ex);
            }
            QUARATOR.Common.REnvironment.Current.SaveProviderPool.ReleaseProvider(saveProvider);

            return auth;
        }

        /// <summary>
        /// Builds a retail payment template from the authority's ExtParams. It returns null when
        /// the object, its authority or its ExtParams is null, when the agreement object is not an
        /// RBaseAgree, or when no rule below filled a field. Later blocks overwrite fields set by
        /// earlier ones, so their order decides the result.
        /// </summary>
        private RRetailPaymentTemplate _createPaymentTemplate(QUARATOR.Business.TrustAgree.RTrustAgree.RAuthorityObject o, QUARATOR.Common.IRSaveProvider provider)
        {
            if ((o != null) && (o.Authority != null) && (o.Authority.ExtParams != null))
            {
                QUARATOR.Business.TrustAgree.RTrustAgree.RAuthExtParams exp = o.Authority.ExtParams;
                RRetailPaymentTemplate pt = new RRetailPaymentTemplate(true);
                pt.Owner = o.Authority.TrustAgree;
                // The agreement object is created from the authority object's ID and type ID, and
                // its AgreeCurrency becomes the template currency.
                var operDocument = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.CreateObject(o.ID, o.TypeId) as QUARATOR.Business.Agree.RBaseAgree;
                if (operDocument == null) return null;
                pt.Currency = operDocument.AgreeCurrency;
                // save records whether any block below filled a field. The placeholder texts at
                // the end do not set it, so they alone never cause a save.
                bool save = false;

                if (exp.PaymentType == 1)
                {
                    // PaymentType 1 picks the direction whose ID is 1; FirstOrDefault leaves
                    // Direction null if the collection has no such entry.
                    pt.Direction = exp.PaymentTypeCollection.FirstOrDefault(itm => itm.ID == 1);
                    save = true;
                }

                // Any non-zero RecipType selects the recipient type with that same ID.
                if (exp.RecipType != 0)
                {
                    pt.RecipientType = exp.RecipTypeCollection.FirstOrDefault(itm => itm.ID == exp.RecipType);
                    save = true;
                }

                // When RecipType is 0 or 1 and a Client is set, the recipient type becomes the
                // ClientType entry matching the client's TypeID, along with the client's ID, full
                // name and RecipAcc. First throws when no entry matches; in
                // ExecAuthCategory4CommandExecute that exception reaches its catch, which rolls
                // back.
                if (exp.Client != null && (exp.RecipType == 0 || exp.RecipType == 1))
                {
                    pt.RecipientType = QUARATOR.Collection.RStandardCollectionPull.GetStandardCollection(QUARATOR.Collection.RStandardCollectionTypes.ClientType)
                        .First(itm => itm.ID == exp.Client.TypeID);
                    pt.RecipientID = exp.Client.ID;
                    pt.RecipientName = exp.Client.FullName;
                    pt.RecipientAccount = exp.RecipAcc;
                    save = true;
                }

                // Runs after the client block, so with RecipType 0 and both Client and Legal set,
                // the legal entity's type, ID and name win. The account is RecipAcc in either
                // case.
                if (exp.Legal != null && (exp.RecipType == 0 || exp.RecipType == 2))
                {
                    pt.RecipientType = QUARATOR.Collection.RStandardCollectionPull.GetStandardCollection(QUARATOR.Collection.RStandardCollectionTypes.ClientType)
                        .First(itm => itm.ID == exp.Legal.TypeID);
                    pt.RecipientID = exp.Legal.ID;
                    pt.RecipientName = exp.Legal.Name;
                    pt.RecipientAccount = exp.RecipAcc;
                    save = true;
                }

                // RecipVid 2 then overrides the recipient name, INN, KPP and account, each only
                // when its text is non-empty.
                if (exp.RecipVid == 2)
                {
                    if (!string.IsNullOrEmpty(exp.RecipName))
                    {
                        pt.RecipientName = exp.RecipName;
                        save = true;
                    }
                    if (!string.IsNullOrEmpty(exp.RecipINN))
                    {
                        pt.RecipientINN = exp.RecipINN;
                        save = true;
                    }
                    if (!string.IsNullOrEmpty(exp.RecipKPP))
                    {
                        pt.RecipientKPP = exp.RecipKPP;
                        save = true;
                    }
                    if (!string.IsNullOrEmpty(exp.RecipAcc))
                    {
                        pt.RecipientAccount = exp.RecipAcc;
                        save = true;
                    }
                }

                // PaymentType 0 or 2 with a Bank set fills the recipient bank; PaymentType 1 never
                // sets one.
                if (exp.PaymentType == 0 || exp.PaymentType == 2)
                {
                    if (exp.Bank != null)
                    {
                        pt.RecipientBank = exp.Bank;
                        save = true;
                    }
                }
                // An empty account or name gets a placeholder text before saving.
                if (string.IsNullOrEmpty(pt.RecipientAccount))
                {
                    pt.RecipientAccount = "<не задан>";
                }
                if (string.IsNullOrEmpty(pt.RecipientName))
                {
                    pt.RecipientName = "<не задано>";
                }
                // Example: PaymentType 1, RecipType 0, a Client, no Legal and RecipVid 0 set the
                // direction and the client fields but no bank, so the template is saved and
                // returned. Example: PaymentType 0, RecipType 0, RecipVid 0 and no Client, Legal
                // or Bank leave save false, so null is returned.
                if (save)
                {
                    pt.Save(provider);
                    return pt;
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Same three values as the category 3 list, with the authority's ID under TrustAgree_Auth.
        /// </summary>
        private INamedNullableValueList _getExecAuthCategory4OperationParameters(QUARATOR.Business.TrustAgree.RTrustAgree trustAgree, QUARATOR.Business.TrustAgree.RTrustAgree.RAuthorityObject obj)
        {
            INamedNullableValueList parameters = new QUARATOR.Core.RNamedNullableValueList();

            INamedNullableValue value = new QUARATOR.Core.RNamedNullableValue("TrustAgree_ID", this.TrustAgree.ID);
            parameters.Add(value);

            value = new QUARATOR.Core.RNamedNullableValue("TrustAgree_AgentID", this.TrustAgree.Agent.ID);
            parameters.Add(value);

            value = new QUARATOR.Core.RNamedNullableValue("TrustAgree_Auth", obj.Authority.ID);
            parameters.Add(value);

            return parameters;
        }
    }
}
