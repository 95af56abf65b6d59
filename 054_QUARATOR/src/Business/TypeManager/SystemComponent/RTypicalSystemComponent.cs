/*
 * Holds a typical system component as a business object stored in rows with P18 columns. Its
 * fields, sub-components and dependency links are loaded lazily on first access. Description and
 * Flags call CheckLoad, while SubComponents, the owned links and DependsOnLinks are cached in
 * fields that Reset, commit and collection events clear, so the next access rebuilds them. Saving
 * writes the component row through an insert or update service and then saves any loaded
 * sub-components and links; deletion removes those first and the row last. Subclasses change
 * behaviour by overriding the Virt methods and the Is... properties.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Collections.ObjectModel;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.SystemComponent.Internal.Service;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager.SystemComponent.Internal;
using QUARATOR.Core;
using QUARATOR.Core.ResourceManagement;
using QUARATOR.BusinessFactory;
using System.Collections.Specialized;
using QUARATOR.Business.Core.Files;
using QUARATOR.Core.Validation;
using System.Data;
using QUARATOR.Core.Commit;
using QUARATOR.BusinessFactory.CommitBehaviours;
using QUARATOR.Collection.Internal;
using QUARATOR.Common.Cache;
using System.Collections;


namespace QUARATOR.Business.TypeManager.SystemComponent
{
    /// <summary>
    /// Типовые компоненты системы
    /// </summary>
    [RSavedClassProperty("P18NAME", "Name")]
    [RSavedClassProperty("P18STAT", "ApplicationStateID")]
    internal abstract partial class RTypicalSystemComponent<T> : 
        RBusinessObject<T>,
        ITypicalSystemComponent
        where T : System.IConvertible
    {       
        #region constructors
        /// <summary>
        /// Passes false straight to the base constructor, unlike the editMode overload, which maps
        /// its flag to ObjectUsingMode.Editing or View.
        /// </summary>
        protected RTypicalSystemComponent() : base(false) 
        {
        }

        protected RTypicalSystemComponent(bool editMode) : 
            base((editMode) ? ObjectUsingMode.Editing : ObjectUsingMode.View) { }

        /// <summary>
        /// Creates a component for a known ID without reading it; clearing _IsLoad marks it as not
        /// loaded.
        /// </summary>
        internal RTypicalSystemComponent(decimal id, bool editMode) : 
            base(editMode)
        {   
            this.ID = id;
            _IsLoad = false;                        
        }
        #endregion

        #region Clone
        /// <summary>
        /// The clone's sub-component and link caches are emptied, so the copy rebuilds its own
        /// collections on first access.
        /// </summary>
        public override object Clone()
        {
            RTypicalSystemComponent clone = (RTypicalSystemComponent) base.Clone();
            clone.Reset();
            return clone;
        }
        #endregion

        /// <summary>
        /// After a refresh the cached collections are cleared as well, so they are read again
        /// alongside the refreshed fields.
        /// </summary>
        protected override void OnRefresh()
        {
            base.OnRefresh();
            Reset();
        }

        /// <summary>
        /// Nulls the sub-component and owned-link caches and notifies listeners of SubComponents,
        /// ComponentLinks and DependsOnComponents; the dependency-link cache is cleared by
        /// VirtOnCommit instead.
        /// </summary>
        private void Reset()
        {
            m_SubComponents = null;
            m_ComponentLinks = null;          
            
            NotifyPropertyChanged(() => SubComponents);
            NotifyPropertyChanged(() => ComponentLinks);
            NotifyPropertyChanged(() => DependsOnComponents);
        }
      

        /// <summary>
        /// Both child-related flags are false by default, and CreateNewComponent refuses to add a
        /// child unless IsCanAddChild is overridden to return true.
        /// </summary>
        public virtual bool IsCanAddChild
        {
            get { return false; }
        }

        public virtual bool IsCanHaveChildren
        {
            get { return false; }
        }

        /// <summary>
        /// Throws InvalidOperationException unless IsCanAddChild allows children, then delegates to
        /// VirtCreateNewComponent, which also throws unless a subclass overrides it.
        /// </summary>
        internal ITypicalSystemComponent CreateNewComponent()
        {
            if (!IsCanAddChild)
            {
                throw new InvalidOperationException("Компонент " + Name + " не может добавлять дочерние компоненты");
            }
            return VirtCreateNewComponent();
        }

        protected virtual ITypicalSystemComponent VirtCreateNewComponent()
        {
            throw new InvalidOperationException("Метод VirtCreateNewComponent должен быть переопределен в дочернем классе");            
        }

        public virtual bool IsDatabaseTable
        {
            get { return false; }            
        }

        /// <summary>
        /// Reports, report templates and typical operations are recognised by comparing TypeID with
        /// the standard type, not by overriding.
        /// </summary>
        public bool IsReport
        {
            get { return TypeID == (long)RObjectStandardTypes.Report; }
        }

        public bool IsReportTemplate
        {
            get { return TypeID == (long)RObjectStandardTypes.ReportTemplate; }
        }

        public virtual bool IsDatabaseType
        {
            get { return false; }
        }

        public virtual bool IsPLSQLPackage
        {
            get { return false; }
        }

        public virtual bool IsDLL
        {
            get { return false; }
        }

        public virtual bool IsTypicalPhase
        {
            get { return false; }
        }
        
        public bool IsTypicalOperation
        {
            get { return TypeID == (long)RObjectStandardTypes.TypicalOperation; }
        }
        
        public virtual bool IsGroup
        {
            get { return false; }
        }


        public virtual bool IsDeploymentProduct
        {
            get { return false; }
        }
                
        public virtual bool IsSubsystem
        {
            get { return false; }
        }

        public virtual bool IsReadOnly
        {
            get { return false; }
        }

        private string m_sDescription;
        /// <summary>
        /// The getter calls CheckLoad first, so a component created with only an ID loads its row
        /// before the value is returned; the setter just stores the value and notifies.
        /// </summary>
        [RSavedProperty("P18DESC")]
        public string Description 
        {
            get 
            {
                CheckLoad();
                return m_sDescription; 
            }
            set 
            {
                m_sDescription = value;
                NotifyPropertyChanged(() => Description);
            }
        }

        /// <summary>
        /// In the base class there is no parent: the value reads as 0 and writes are ignored, so a
        /// loaded P18PRID is discarded unless a subclass overrides the property.
        /// </summary>
        [RSavedProperty("P18PRID")]
        protected virtual decimal CompoundComponentID
        {
            get { return 0; }
            set {}
        }

        [RSavedProperty("P18PRTP")]
        protected virtual long CompoundComponentTypeID
        {
            get { return 0; }
            set { }
        }


        /// <summary>
        /// Bit set shared by IsStandard, IsMandatory and subclass flags such as IsTemporary; it is
        /// read from P18FLAG as a 16-bit value and saved as an int.
        /// </summary>
        RComponentFlags m_nFlags;
        [RSavedProperty("P18FLAG")]
        protected RComponentFlags Flags
        {
            get
            {
                CheckLoad();
                return m_nFlags;
            }
            set
            {
                m_nFlags = value;
                NotifyPropertyChanged(() => Flags);
            }
        }

        /// <summary>
        /// Sets or clears only the Standard bit; the setter raises notifications for both Flags and
        /// IsStandard.
        /// </summary>
        public bool IsStandard
        {
            get
            {
                return BitUtility.BitGet(Flags, RComponentFlags.Standard);                
            }
            set
            {
                Flags = BitUtility.SetFlag(Flags, RComponentFlags.Standard, value);
                NotifyPropertyChanged(() => IsStandard);
            }
        }

        public bool IsMandatory
        {
            get
            {
                return BitUtility.BitGet(Flags, RComponentFlags.Mandatory);                                
            }
            internal set
            {
                Flags = BitUtility.SetFlag(Flags, RComponentFlags.Mandatory, value);
                NotifyPropertyChanged(() => IsMandatory);
            }
        }

        public virtual ITypicalSystemComponent CompoundComponent
        {
            get { return null; }                    
        }
              
        /// <summary>
        /// Null means not loaded yet, which is what SubComponentsIsLoaded and the save, delete and
        /// change checks test.
        /// </summary>
        RTypicalSystemComponentCollection m_SubComponents;
        RTypicalSystemComponentLinkCollection m_DependsOnLinks;
        ICollection<ITypicalSystemComponent> m_UsedByComponents;

        public bool SubComponentsIsLoaded
        {
            get { return m_SubComponents != null; }
        }

        /// <summary>
        /// Propagates a change of the deleted state to the sub-components and links already in
        /// memory; collections that are not loaded are not created just for this.
        /// </summary>
        protected override void OnDeletedChanged()
        {
            base.OnDeletedChanged();
            if (SubComponentsIsLoaded)
            {
                foreach (RBaseObject obj in m_SubComponents)
                {
                    obj.NotifyDeletedChanged();
                }
            }
            if (DependsOnLinks != null)
            {
                foreach (RBaseObject obj in DependsOnLinks)
                {
                    obj.NotifyDeletedChanged();
                }
            }
        }

        /// <summary>
        /// True when the component itself needs saving, or when a loaded sub-component collection
        /// or the cached dependency links report changes. Collections not yet loaded are not
        /// consulted, so they cannot trigger a save.
        /// </summary>
        public override bool NeedToSave
        {
            get
            {
                bool b = base.NeedToSave;                
                if (!b && SubComponentsIsLoaded)
                {
                    b = m_SubComponents.Changed;
                }               
                if (!b && DependsOnLinks != null)
                {
                    b = DependsOnLinks.Changed;
                }
                return b;
            }
        }



        /// <summary>
        /// Owned links read through RComponentLinksLoadService; GetComponentLinks fills this cache
        /// once and Reset clears it.
        /// </summary>
        ObservableCollection<RTypicalSystemComponentLink> m_ComponentLinks;        

        private ObservableCollection<RTypicalSystemComponentLink> ComponentLinks
        {
            get
            {
                return GetComponentLinks();
            }
        }

        private bool ComponentLinksIsLoaded
        {
            get { return m_ComponentLinks != null; }
        }

        /// <summary>
        /// The standard types of components this one may depend on. The base returns a new empty
        /// list on every call, which makes VirtGetDependsOnLinks return an empty collection without
        /// querying.
        /// </summary>
        protected virtual ICollection<RObjectStandardTypes> DependsOnTypesCollection
        {
            get { return new List<RObjectStandardTypes>(); }
        }

        
        /// <summary>
        /// Dropping the cached links after a commit makes GetDependsOnLinks rebuild them from the
        /// database on next use.
        /// </summary>
        protected override void VirtOnCommit()
        {
            DependsOnLinks = null;
            base.VirtOnCommit();
        }

        /// <summary>
        /// Replacing the collection clears the old one first, so anything still holding it sees it
        /// empty; assigning the same instance again does nothing.
        /// </summary>
        protected RTypicalSystemComponentLinkCollection DependsOnLinks
        {
            get { return m_DependsOnLinks; }
            set
            {
                if (m_DependsOnLinks != value)
                {
                    if (m_DependsOnLinks != null)
                    {
                        m_DependsOnLinks.Clear();
                    }
                    m_DependsOnLinks = value;
                }
            }
        }
        
        /// <summary>
        /// Returns the cached dependency links, or builds them from componentsPool when none are
        /// cached. The pool is only consulted on a cache miss, so passing a different pool has no
        /// effect until a commit, a Reset collection event or an assignment to DependsOnLinks
        /// clears the cache.
        /// </summary>
        public ITypicalSystemComponentLinkCollection GetDependsOnLinks(ICollection<ITypicalSystemComponent> componentsPool)
        {
            RTypicalSystemComponentLinkCollection links = DependsOnLinks;

            if (links == null)
            {          
                links = VirtGetDependsOnLinks(componentsPool);
                DependsOnLinks = links;
            }
            return links;
        }

        /// <summary>
        /// Builds every possible dependency link and marks which ones are stored. For each type in
        /// DependsOnTypesCollection, each pool component of that type contributes one placeholder
        /// link, marked New and Deleted, per sub-component; groups are expanded into their own
        /// sub-components and this component is skipped. Stored rows then revive the matching
        /// placeholders. Example: pool component X of a listed type has group G (members m1, m2)
        /// and c3. Placeholders are made for m1, m2 and c3, and a stored row for m2 turns its link
        /// into a loaded, non-deleted one.
        /// </summary>
        protected virtual RTypicalSystemComponentLinkCollection VirtGetDependsOnLinks(ICollection<ITypicalSystemComponent> componentsPool)
        {
            RTypicalSystemComponentLinkCollection links = new RTypicalSystemComponentLinkCollection();
            var dts = new Dictionary<RObjectStandardTypes, ObservableCollection<RTypicalSystemComponentLink>>();
            
            foreach (RObjectStandardTypes type in DependsOnTypesCollection)
            {
                ObservableCollection<RTypicalSystemComponentLink> list;
                foreach (ITypicalSystemComponent component in componentsPool)
                {
                    if (component.TypeID == (long)type)
                    {
                        list = new ObservableCollection<RTypicalSystemComponentLink>();
                        dts.Add(type, list);
                        // Listening to the source sub-component collection keeps the cached links
                        // current when items are added or the list is reset; the handler is
                        // removed first so a rebuild does not subscribe it twice.
                        INotifyCollectionChanged incc = component.SubComponents as INotifyCollectionChanged;
                        if (incc != null)
                        {
                            incc.CollectionChanged -= NotifyCollectionChanged_CollectionChanged;
                            incc.CollectionChanged += NotifyCollectionChanged_CollectionChanged;
                        }                        
                        foreach (ITypicalSystemComponent childComponent in component.SubComponents)
                        {
                            ITypicalSystemComponentGroup g = childComponent as ITypicalSystemComponentGroup;
                            if (g != null)
                            {
                                foreach (ITypicalSystemComponent subComponent in ((ITypicalSystemComponent)g).SubComponents)
                                {
                                    if (this != subComponent)
                                    {
                                        RTypicalSystemComponentLink l = new RTypicalSystemComponentLink(this, subComponent, IsEditMode);
                                        l.New = true;
                                        l.Deleted = true;
                                        l.IsStandard = IsStandard;
                                        list.Add(l);
                                    }
                                }
                            }
                            else
                            {
                                if (this != childComponent)
                                {
                                    RTypicalSystemComponentLink l = new RTypicalSystemComponentLink(this, childComponent, IsEditMode);
                                    l.New = true;
                                    l.Deleted = true;
                                    l.IsStandard = IsStandard;
                                    list.Add(l);
                                }
                            }                            
                        }
                    }
                }                
            }
            
            // A new component has no stored links, and with no dependency types there are no
            // placeholders to match, so the database is read only for saved components that
            // declare types.
            if (!New && DependsOnTypesCollection.Count > 0)
            {
                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    RComponentLinksLoadService service = new RComponentLinksLoadService(ID, TypeID);
                    using (IRDataReader reader = service.GetDataReader(provider))
                    {
                        while (reader.Read())
                        {
                            decimal id = Convert.ToDecimal(reader["P19MBID"]);
                            RObjectStandardTypes t = (RObjectStandardTypes)Convert.ToInt32(reader["P19MBST"]);
                            RTypicalSystemComponentLink link = null;
                            ObservableCollection<RTypicalSystemComponentLink> list = null;
                            bool isnew = true;
                            // The row's member type selects the placeholder list, and a row
                            // matches when both the member ID and the type equal those of the
                            // linked component; rows of types without placeholders never match.
                            if (dts.TryGetValue(t, out list))
                            {
                                foreach (RTypicalSystemComponentLink item in list)
                                {
                                    if (item.LinkedComponent.ID == id && item.LinkedComponent.TypeID == (long)t )
                                    {
                                        link = item;
                                        isnew = false;
                                        break;
                                    }
                                }
                            }
                            // A stored row with no placeholder gets a link owned by this component
                            // that is marked Deleted and is not loaded from the row.
                            if (isnew)
                            {
                                link = new RTypicalSystemComponentLink(this, IsEditMode);
                                link.Deleted = true;
                                links.Add(link);
                            }
                            else
                            {
                                // A matched placeholder becomes an existing, active link and takes
                                // its remaining fields from the row.
                                link.New = false;
                                link.Deleted = false;
                                link.Load(reader);
                            }
                        }
                    }
                }
            }            
            // All placeholders, matched or not, are appended after the links created for unmatched
            // rows.
            foreach (ObservableCollection<RTypicalSystemComponentLink> z in dts.Values)
            {
                links.AddRange(z);
            }                
            return links;
        }

        /// <summary>
        /// Reset drops the cached links, which clears the old collection through the DependsOnLinks
        /// setter. Add appends a placeholder for the first new item only, and only while links are
        /// cached. Other actions, such as Remove, leave the links unchanged.
        /// </summary>
        void NotifyCollectionChanged_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Reset:
                    DependsOnLinks = null;
                    break;
                case NotifyCollectionChangedAction.Add:
                    if (DependsOnLinks != null)
                    {
                        ITypicalSystemComponent component = e.NewItems[0] as ITypicalSystemComponent;
                        RTypicalSystemComponentLink link = new RTypicalSystemComponentLink(this, component, IsEditMode);
                        link.New = true;
                        link.Deleted = true;
                        DependsOnLinks.Add(link);
                    }
                    break;
                
            }
        }

        /// <summary>
        /// Loads the owned links once per cache lifetime: a new component gets an empty collection
        /// without a query, and otherwise each row from RComponentLinksLoadService becomes a loaded
        /// link.
        /// </summary>
        private ObservableCollection<RTypicalSystemComponentLink> GetComponentLinks()
        {
            ObservableCollection<RTypicalSystemComponentLink> links = m_ComponentLinks;
            if (links == null)
            {
                links = new ObservableCollection<RTypicalSystemComponentLink>();
                if (!New)
                {
                    using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        RComponentLinksLoadService service = new RComponentLinksLoadService(ID, TypeID);
                        using (IRDataReader reader = service.GetDataReader(provider))
                        {
                            while (reader.Read())
                            {
                                RTypicalSystemComponentLink link = new RTypicalSystemComponentLink(this, IsEditMode);
                                link.Load(reader);
                                links.Add(link);
                            }
                        }
                    }
                }
                m_ComponentLinks = links;
            }
            return links;

        }


        /// <summary>
        /// The components this one depends on: the members of its stored links (P19).
        /// </summary>
        public ITypicalSystemComponentCollection DependsOnComponents
        {
            get { return GetLinkedComponents("select P19MBID, P19MBST from P19 where P19OWNR = :nID and P19OWST = :nTP"); }
        }

        /// <summary>
        /// The components that depend on this one: the owners of the stored links (P19) whose
        /// member it is.
        /// </summary>
        public ITypicalSystemComponentCollection UsedByComponents
        {
            get { return GetLinkedComponents("select P19OWNR, P19OWST from P19 where P19MBID = :nID and P19MBST = :nTP"); }
        }

        /// <summary>
        /// Runs the given query with the ID as nID and TypeID as nTP, reads the first two columns
        /// as an object ID and type, and resolves each pair through the object factory. Rows that
        /// do not resolve to a component are skipped. Nothing is cached, so every call of
        /// DependsOnComponents or UsedByComponents queries again; a new component gets an empty
        /// collection.
        /// </summary>
        private RTypicalSystemComponentCollection GetLinkedComponents(string sql)
        {
            RTypicalSystemComponentCollection result = new RTypicalSystemComponentCollection();
            if (New)
                return result;
            RBaseCommand command = new RBaseCommand(sql);
            command.Parameters.Add("nID", ID);
            command.Parameters.Add("nTP", TypeID);
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            using (IRDataReader reader = provider.ExecuteReader(command.SQL, command.Parameters))
            {
                while (reader.Read())
                {
                    ITypicalSystemComponent component = RBusinessObjectFactory.Current.GetObject(
                        Convert.ToDecimal(reader[0]), Convert.ToInt64(reader[1])) as ITypicalSystemComponent;
                    if (component != null)
                        result.Add(component);
                }
            }
            return result;
        }

        /// <summary>
        /// Lazy and cached: a new component starts with an empty collection and a saved one loads
        /// through VirtGetSubComponents. The result is kept until Reset clears it.
        /// </summary>
        public ITypicalSystemComponentCollection SubComponents
        {
            get
            {
                RTypicalSystemComponentCollection subComponents = m_SubComponents;
                if (subComponents == null)
                {

                    if (New)
                    {
                        subComponents = new RTypicalSystemComponentCollection();
                    }
                    else
                    {
                        subComponents = VirtGetSubComponents();
                    }
                    m_SubComponents = subComponents;
                }
                return subComponents;
            }
        }

        /// <summary>
        /// Supplies the reader for child rows; an override that returns null makes
        /// VirtGetSubComponents produce an empty collection.
        /// </summary>
        protected virtual RCollectionServiceAdapter VirtGetChildrenLoadServiceAdapter()
        {
            return new RSubComponentsLoadService(this);
        }

        /// <summary>
        /// Reads child rows by P18OBID and P18OBTP. In edit mode each child is a fresh object from
        /// CreateObject, owned by this component and placed in edit mode; in view mode the
        /// factory's object for that ID and type is used. A child is filled from the current row
        /// only if it is not loaded yet and belongs to this component hierarchy.
        /// </summary>
        protected virtual RTypicalSystemComponentCollection VirtGetSubComponents()
        {            
            RTypicalSystemComponentCollection subComponents = new RTypicalSystemComponentCollection();   
                    using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        RCollectionServiceAdapter adapter = VirtGetChildrenLoadServiceAdapter();
                        if (adapter != null)
                        {
                            using (IRDataReader reader = adapter.GetDataReader(provider))
                            {
                                while (reader.Read())
                                {
                                    decimal id = Convert.ToDecimal(reader["P18OBID"]);
                                    long type = Convert.ToInt64(reader["P18OBTP"]);
                                    ITypicalSystemComponent subComponent = null;
                                    if (IsEditMode)
                                    {
                                        subComponent = (ITypicalSystemComponent)RBusinessObjectFactory.Current.CreateObject(type);
                                        ROwnedObject owned = subComponent as ROwnedObject;
                                        if (owned != null)
                                        {
                                            owned.OwnedObject = this;
                                            owned.IsEditMode = IsEditMode;
                                        }
                                    }
                                    else
                                    {
                                        subComponent = (ITypicalSystemComponent)RBusinessObjectFactory.Current.GetObject(id, type);
                                    }
                                    if (!subComponent.IsLoaded && subComponent is RTypicalSystemComponent)
                                    {
                                        subComponent.Load(reader);
                                    }
                                    subComponents.Add(subComponent);
                                }
                            }
                        }
                    }
            return subComponents;
        }


        /// <summary>
        /// Loads exactly one row by ID; an empty result raises
        /// RTypicalSystemComponentNotFoundException instead of leaving default values.
        /// </summary>
        protected override void  VirtLoad(IRSaveProvider provider)
 	    {
            RComponentLoadService service = new RComponentLoadService(ID);

            using (IRDataReader reader = service.GetDataReader(provider))
            {
                if (reader.Read())
                {
                    Load(reader);                    
                }
                else
                {
                    throw new RTypicalSystemComponentNotFoundException(ID);
                }
            }
        }

        /// <summary>
        /// Maps every P18 column through the property setters, so a change notification fires for
        /// each. The parent fields go through the overridable properties, which the base class
        /// discards. Edit mode also calls SavedPropColl.SetDinProp.
        /// </summary>
        protected override void VirtLoad(IDataRecord reader)
        {
            SetID(Convert.ToDecimal(reader["P18OBID"]));          
            SetTypeID(Convert.ToInt64(reader["P18OBTP"]));
            Name = Convert.ToString(reader["P18NAME"]);          
            Description = Convert.ToString(reader["P18DESC"]);
            Flags = (RComponentFlags)Convert.ToInt16(reader["P18FLAG"]);
            ApplicationStateID = Convert.ToInt32(reader["P18STAT"]);          
            CompoundComponentID = Convert.ToDecimal(reader["P18PRID"]);
            CompoundComponentTypeID = Convert.ToInt64(reader["P18PRTP"]);
            if (IsEditMode)
            {
                SavedPropColl.SetDinProp(this);
            }
        }

        /// <summary>
        /// Writes the row only when the component is new or changed, choosing the insert or the
        /// update service; a new component takes the ID returned by the insert. Loaded
        /// sub-components and cached links are saved afterwards even when the row was unchanged,
        /// and by then a new component already has its ID.
        /// </summary>
        protected override void VirtSave(IRSaveProvider provider)
        {
            if (New || Changed)
            {
                
                RComponentInsertService service = null;
                if (New)
                {
                    service = new RComponentInsertService();
                }
                else
                {
                    service = new RComponentUpdateService();
                }
                service.ComponentID = ID;
                service.CompoundComponentID = CompoundComponentID;
                service.CompoundComponentTypeID = CompoundComponentTypeID;
                service.StateID = ApplicationStateID;
                service.Name = Name;
                service.Description = Description;                
                service.Flags = (int)Flags;
                service.TypeID = TypeID;
                service.Execute(provider);

                if (New)
                {
                    SetID(service.ComponentID);
                }
                SavedPropColl.CallLoad = false;
            }
            if (SubComponentsIsLoaded)
            {
                m_SubComponents.Save(provider);
            }
            if (DependsOnLinks != null)
            {
                DependsOnLinks.Save(provider);
            }
        }

        /// <summary>
        /// Children and cached links are deleted before the component row; collections that were
        /// never loaded are not deleted here.
        /// </summary>
        protected override void VirtDelete(IRSaveProvider provider)
        {
            if (SubComponentsIsLoaded)
            {
                m_SubComponents.Delete(provider);
            }
            if (DependsOnLinks != null)
            {
                DependsOnLinks.Delete(provider);
            }
            RComponentDeleteService service = new RComponentDeleteService();
            service.ComponentID = ID;
            service.Execute(provider);            
        }               
    }
}
