/*
 * Holds one metadata type, the part shared by object classes and tables: its own row with flags,
 * parent link, table name and description. It also keeps caches of its declared attributes, typed
 * realizations, C# realization, child types and external systems, each left null until first use
 * and read through a provider taken from the environment's pool. Hierarchy queries walk ParentType
 * through RTypePull, so inherited attribute lists are rebuilt on every call from each ancestor's
 * cache. Metadata events and refresh clear the attribute and child caches. The same object answers
 * as a domain, as a report whose parameters are its attributes, and as a collection item, and it
 * evaluates calculated SQL expressions and legacy restrictions against its attributes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Event;
using QUARATOR.Core.Metadata.AccessRestriction;
using QUARATOR.Core.Metadata.Internal.Service;
using QUARATOR.Protocol.Core;

namespace QUARATOR.TypeManager
{
    /// <summary>
    /// Тип метаданных: общая часть классов объектов и таблиц. Its row (P01) is read by
    /// TYPE_MANAGER.LoadClass and written by TYPE_MANAGER.Class_Insert/Class_Update; attributes,
    /// realizations and child types are read on first use.
    /// </summary>
    internal abstract class RMetadataType : RMetadataObject, IMetadataType, QUARATOR.Collection.IStandardCollectionItem, IReport
    {
        /// <summary>
        /// This is the raw bit set from P01FLAG. Read it through Flags, which first makes sure the
        /// row is loaded.
        /// </summary>
        private RTypeFlags m_Flags;
        /// <summary>
        /// Zero, the type's own ID or long.MaxValue all mean that the type has no parent (see
        /// ParentType).
        /// </summary>
        private long m_ParentTypeID;
        private string m_Description;
        private string m_TableName;
        private string m_AdditionalInfo;
        /// <summary>
        /// This field and the ones below it are caches that stay null until their property first
        /// reads them. Null means not loaded, not empty.
        /// </summary>
        private RFieldCollection m_Attributes;
        private ITypeCollection m_ChildrenTypes;
        private RTypeRealizationCollection m_Realizations;
        private RTypeCSharpRealization m_CSharpRealization;
        private ICollection<IExternalSystem> m_AvailableExternalSystems;

        protected RMetadataType()
            : base((IObject)null)
        {
        }

        protected RMetadataType(bool loaded)
            : base((IObject)null)
        {
            _IsLoad = loaded;
        }

        protected RMetadataType(decimal id, bool editMode)
            : base(editMode)
        {
            // The ID is set before anything reads, because VirtLoad(IRSaveProvider) queries the
            // row by it.
            SetID(id);
        }

        protected RMetadataType(IMetadataType parentObject, bool editMode)
            : base(parentObject, editMode)
        {
        }

        #region IStandardCollectionItem

        // A type stands as an item of a list of types (the member types of a typical link): its ID
        // as the key, its name as both short and full name.
        int QUARATOR.Collection.IStandardCollectionItem.ID
        {
            // The explicit decimal-to-int conversion throws OverflowException for an ID outside
            // the int range.
            get { return (int)ID; }
        }

        string QUARATOR.Collection.IStandardCollectionItem.ShortName
        {
            get { return Name; }
        }

        string QUARATOR.Collection.IStandardCollectionItem.FullName
        {
            get { return Name; }
        }

        #endregion

        #region Загрузка и сохранение

        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            // Only the first row is read. When the query returns no row, the fields keep their
            // defaults and no error is raised.
            RClassLoadService service = new RClassLoadService((long)ID);
            using (IDataReader reader = service.GetDataReader(pConnection))
            {
                if (reader.Read())
                {
                    Load(reader);
                }
            }
        }

        protected override void VirtLoad(IDataRecord reader)
        {
            // Nullable number columns fall back to defaults: a missing parent becomes 0 (a root),
            // missing flags become NoBits, and a missing type becomes 0.
            SetID(Convert.ToDecimal(reader["P01TPID"]));
            m_ParentTypeID = reader["P01PRID"] == DBNull.Value ? 0 : Convert.ToInt64(reader["P01PRID"]);
            Name = Convert.ToString(reader["P01NAME"]);
            m_Flags = reader["P01FLAG"] == DBNull.Value ? RTypeFlags.NoBits : (RTypeFlags)Convert.ToUInt32(reader["P01FLAG"]);
            SetTypeID(reader["P01TYPE"] == DBNull.Value ? 0 : Convert.ToInt64(reader["P01TYPE"]));
            m_TableName = Convert.ToString(reader["P01TABL"]);
            m_Description = Convert.ToString(reader["P01DESC"]);
            m_AdditionalInfo = Convert.ToString(reader["P01INFO"]);
        }

        /// <summary>
        /// Writes the type's own row; a new type gets its ID from the insert.
        /// </summary>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            if (New || Changed)
            {
                // The update service derives from the insert service, so one variable and one set
                // of assignments serve both. For a new type, the ID passed in is replaced by the
                // one the insert returns.
                RClassInsertService service = New ? new RClassInsertService() : new RClassUpdateService();
                service.ClassID = (long)ID;
                service.ParentClassID = m_ParentTypeID;
                service.Name = Name;
                service.Flags = (int)m_Flags;
                service.TypeID = TypeID;
                service.TableName = m_TableName;
                service.Description = m_Description;
                service.AdditionalInfo = m_AdditionalInfo;
                // These two fields are written only when the C# realization object was already
                // created through CSharpRealization; otherwise they stay unset on the service.
                if (m_CSharpRealization != null)
                {
                    service.Assembly = m_CSharpRealization.Assembly;
                    service.NETClassName = m_CSharpRealization.ClassName;
                }
                service.Execute(pConnection);
                if (New)
                {
                    SetID(service.ClassID);
                }
            }
            // Realizations are saved whether or not the row changed, but only if their cache was
            // read. They come after the row, so a new type already has its ID.
            if (m_Realizations != null)
            {
                foreach (RTypeRealization realization in m_Realizations)
                {
                    realization.Save(pConnection);
                }
            }
        }

        protected override void VirtDelete(IRSaveProvider pConnection)
        {
            // The delete goes by ID alone, and the cached attributes and realizations are left as
            // they are.
            RClassDeleteService service = new RClassDeleteService();
            service.ClassID = (long)ID;
            service.Execute(pConnection);
        }

        protected override void OnRefresh()
        {
            // Only the attribute and child caches are dropped here. Realizations, the C#
            // realization and the external systems stay cached.
            base.OnRefresh();
            ResetAttributes();
            ResetChildren();
        }

        #endregion

        #region Флаги

        internal RTypeFlags Flags
        {
            get { CheckLoad(); return m_Flags; }
            set { m_Flags = value; }
        }

        private void SetFlag(RTypeFlags flag, bool value)
        {
            // Reading through Flags loads the row first, so setting one bit never wipes bits that
            // were not yet read. Example: with Abstract|Sealed loaded, SetFlag(Sealed, false)
            // leaves Abstract.
            Flags = value ? (Flags | flag) : (Flags & ~flag);
        }

        public bool IsAbstract
        {
            get { return (Flags & RTypeFlags.Abstract) != 0; }
            set { SetFlag(RTypeFlags.Abstract, value); NotifyPropertyChanged(() => IsAbstract); }
        }

        public bool IsSealed
        {
            get { return (Flags & RTypeFlags.Sealed) != 0; }
            set { SetFlag(RTypeFlags.Sealed, value); NotifyPropertyChanged(() => IsSealed); }
        }

        public bool IsAuditable
        {
            get { return (Flags & RTypeFlags.Auditable) != 0; }
            set { SetFlag(RTypeFlags.Auditable, value); NotifyPropertyChanged(() => IsAuditable); }
        }

        internal bool IsExistsCustomAttributes
        {
            get { return (Flags & RTypeFlags.ExistsCustomAttributes) != 0; }
        }

        internal bool IsLoadingAllAttributesRealizations
        {
            get { return (Flags & RTypeFlags.LoadingAllAttributesRealizations) != 0; }
        }

        internal bool IsWithoutMandatoryAndValidationRulesMode
        {
            get { return (Flags & RTypeFlags.WithoutMandatoryAndValidationRules) != 0; }
            // This setter sends no change notification, unlike the public flag setters.
            set { SetFlag(RTypeFlags.WithoutMandatoryAndValidationRules, value); }
        }

        public override bool IsStandard
        {
            // IsStandardOwners recurses through ParentType.IsStandard. A type is therefore
            // standard only when its own Standard bit and the bit of every ancestor are set.
            get { return IsStandardOwners && (Flags & RTypeFlags.Standard) != 0; }
            set { SetFlag(RTypeFlags.Standard, value); NotifyPropertyChanged(() => IsStandard); }
        }

        protected override bool IsStandardOwners
        {
            get { return ParentType == null || ParentType.IsStandard; }
        }

        public virtual bool IsAutoGenerated
        {
            get { return false; }
        }

        /// <summary>
        /// The type is a structure class.
        /// </summary>
        public bool IsStructureType
        {
            get { return TypeID == (long)RObjectStandardTypes.StructClass; }
        }

        #endregion

        #region Иерархия

        internal long ParentTypeID
        {
            get { CheckLoad(); return m_ParentTypeID; }
            // Setting the ID raises the change for ParentType, not for ParentTypeID.
            set { m_ParentTypeID = value; NotifyPropertyChanged(() => ParentType); }
        }

        public IMetadataType ParentType
        {
            get
            {
                long parentID = ParentTypeID;
                // A parent ID equal to the type's own ID is treated as no parent, so a
                // self-reference cannot make the ancestor walks below loop.
                return (parentID == 0 || parentID == (long)ID || parentID == long.MaxValue) ? null : RTypePull.GetMetadataType(parentID);
            }
        }

        public override bool IsRoot
        {
            get { return ParentType == null; }
        }

        public virtual bool HasChildren
        {
            get { return ChildrenTypes.Count > 0; }
        }

        internal bool ChildClassesIsLoaded
        {
            get { return m_ChildrenTypes != null; }
        }

        /// <summary>
        /// Прямые потомки типа
        /// </summary>
        protected abstract ITypeCollection GetChildren();

        public ITypeCollection ChildrenTypes
        {
            get
            {
                // GetChildren runs once, until ResetChildren, OnRefresh or a class event clears
                // the cache.
                if (m_ChildrenTypes == null)
                    m_ChildrenTypes = GetChildren();
                return m_ChildrenTypes;
            }
        }

        internal void ResetChildren()
        {
            m_ChildrenTypes = null;
        }

        public ITypeCollection AllChildrenTypes
        {
            get
            {
                RTypeCollection result = new RTypeCollection();
                // The walk is depth-first: each child is followed by all of its descendants before
                // the next child. Example: children B and C, where B has child D, give B, D, C.
                foreach (IMetadataType child in ChildrenTypes)
                {
                    result.Add(child);
                    foreach (IMetadataType grandChild in child.AllChildrenTypes)
                        result.Add(grandChild);
                }
                return result;
            }
        }

        public ITypeCollection AllRealChildrenTypes
        {
            get
            {
                RTypeCollection result = new RTypeCollection();
                foreach (IMetadataType child in AllChildrenTypes)
                {
                    // Abstract types are skipped at every level, but their non-abstract
                    // descendants are still included.
                    if (!child.IsAbstract)
                        result.Add(child);
                }
                return result;
            }
        }

        /// <summary>
        /// Предки типа, начиная с непосредственного родителя
        /// </summary>
        public ITypeCollection AllParentTypes
        {
            get
            {
                RTypeCollection result = new RTypeCollection();
                for (IMetadataType parent = ParentType; parent != null; parent = parent.ParentType)
                    result.Add(parent);
                return result;
            }
        }

        public bool IsInheritsFrom(IMetadataType type)
        {
            if (type == null)
                return false;
            // The walk starts at this type, so a type counts as inheriting from itself. Types are
            // compared by ID, not by reference.
            for (IMetadataType current = this; current != null; current = current.ParentType)
            {
                if (current.ID == type.ID)
                    return true;
            }
            return false;
        }

        #endregion

        #region Атрибуты

        /// <summary>
        /// Адаптер чтения атрибутов типа
        /// </summary>
        protected virtual RCollectionServiceAdapter GetFieldsCollectionServiceAdapter()
        {
            return new RClassAttributesLoadService(ID, true);
        }

        internal bool AttributesIsLoaded
        {
            get { return m_Attributes != null; }
        }

        internal void ResetAttributes()
        {
            m_Attributes = null;
        }

        /// <summary>
        /// Drops the cached attributes of this type and of its loaded child types.
        /// </summary>
        internal void ResetAllAttributes()
        {
            ResetAttributes();
            if (m_ChildrenTypes != null)
            {
                // Only children whose list is already cached are visited, so this never triggers a
                // read. Items that are not RMetadataType are skipped.
                foreach (RMetadataType child in m_ChildrenTypes.OfType<RMetadataType>())
                    child.ResetAllAttributes();
            }
        }

        /// <summary>
        /// Attributes declared by this type; a new type has none until they are added.
        /// </summary>
        public IAttributeCollection Attributes
        {
            get
            {
                if (m_Attributes == null)
                {
                    RFieldCollection attributes = new RFieldCollection();
                    // The empty collection of a new type is cached too, so no database read
                    // happens for it until ResetAttributes clears the cache.
                    if (!New)
                    {
                        // This read opens its own provider from the pool. Each field is created
                        // with this type as owner and with the current edit mode.
                        using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                        using (IDataReader reader = GetFieldsCollectionServiceAdapter().GetDataReader(provider))
                        {
                            while (reader.Read())
                            {
                                RField attribute = new RField(this, IsEditMode);
                                attribute.Load(reader);
                                attributes.Add(attribute);
                            }
                        }
                    }
                    m_Attributes = attributes;
                }
                return m_Attributes;
            }
        }

        /// <summary>
        /// Own attributes together with those of every ancestor
        /// </summary>
        public IAttributeCollection AllAttributes
        {
            get
            {
                // The list is built anew on each call: ancestors come first, root-most first, then
                // this type's own attributes. Example: with A parent of B and B parent of C, C
                // gets A's, B's and then C's attributes.
                RFieldCollection result = new RFieldCollection();
                IMetadataType parent = ParentType;
                if (parent != null)
                {
                    foreach (IAttribute attribute in parent.AllAttributes)
                        result.Add(attribute);
                }
                foreach (IAttribute attribute in Attributes)
                    result.Add(attribute);
                return result;
            }
        }

        public IAttributeCollection UserAttributes
        {
            // These filtered views all rebuild AllAttributes, and so walk the whole parent chain,
            // on every call.
            get { return new RFieldCollection(AllAttributes.Where(a => !a.IsHasCSharpPropertyRealization)); }
        }

        public IAttributeCollection PropertyAttributes
        {
            get { return new RFieldCollection(AllAttributes.Where(a => a.IsHasCSharpPropertyRealization)); }
        }

        public IAttributeCollection AttributesWithDopInfoRealization
        {
            get { return new RFieldCollection(AllAttributes.Where(a => a.IsHasDopInfoRealization)); }
        }

        public IAttribute ObjectIDAttribute
        {
            // This takes the first match in AllAttributes order, so an ancestor's attribute wins
            // over one declared lower down. It is null when no attribute has the role.
            get { return AllAttributes.FirstOrDefault(a => a.IsIdentifierRole); }
        }

        public IAttribute ObjectTypeIDAttribute
        {
            get { return AllAttributes.FirstOrDefault(a => a.IsTypeRole); }
        }

        public bool IsHasAnyDependencedAttribute
        {
            get { return AllAttributes.Any(a => a.IsAnyDependenceFrom); }
        }

        internal IAttribute FindFieldInAllAttributes(decimal attributeID)
        {
            return AllAttributes.FirstOrDefault(a => a.ID == attributeID);
        }

        /// <summary>
        /// Loads the realizations of all attributes at once, with the flag set while it runs.
        /// </summary>
        internal void LoadAllAttributesRealizations()
        {
            // The flag is cleared in finally, so it does not stay set if resetting a field throws.
            SetFlag(RTypeFlags.LoadingAllAttributesRealizations, true);
            try
            {
                foreach (RField field in AllAttributes)
                {
                    field.ResetRealizations();
                }
            }
            finally
            {
                SetFlag(RTypeFlags.LoadingAllAttributesRealizations, false);
            }
        }

        #endregion

        #region Реализации

        public ITypeRealizationCollection Realizations
        {
            get
            {
                if (m_Realizations == null)
                {
                    RTypeRealizationCollection realizations = new RTypeRealizationCollection();
                    if (!New)
                    {
                        using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                        using (IDataReader reader = new RTypeRealizationsLoadService(ID).GetDataReader(provider))
                        {
                            while (reader.Read())
                            {
                                // Only table and history realizations are built. Rows with any
                                // other TYPEID are skipped.
                                RTypeRealization realization = CreateRealization(Convert.ToInt64(reader["TYPEID"]));
                                if (realization != null)
                                {
                                    realization.Load(reader);
                                    realizations.Add(realization);
                                }
                            }
                        }
                    }
                    m_Realizations = realizations;
                }
                return m_Realizations;
            }
        }

        private RTypeRealization CreateRealization(long typeID)
        {
            switch ((RObjectStandardTypes)typeID)
            {
                case RObjectStandardTypes.TypeTableRealization:
                    return new RTypeTableRealization(this, IsEditMode);
                case RObjectStandardTypes.TypeHistoryRealization:
                    return new RTypeHistoryRealization(this, IsEditMode);
                default:
                    return null;
            }
        }

        internal bool RealizationsIsLoaded
        {
            get { return m_Realizations != null; }
        }

        internal void ResetRealizations()
        {
            m_Realizations = null;
        }

        public ITypeHistoryRealization HistoryRealization
        {
            // This is null when no history realization was read.
            get { return Realizations.OfType<ITypeHistoryRealization>().FirstOrDefault(); }
        }

        public ITypeCSharpRealization CSharpRealization
        {
            get
            {
                // The realization is created on first access and is never null afterwards. That
                // lets the Assembly and ClassName setters below cast it to the concrete type.
                if (m_CSharpRealization == null)
                    m_CSharpRealization = new RTypeCSharpRealization(this, IsEditMode);
                return m_CSharpRealization;
            }
        }

        public string Assembly
        {
            get { return CSharpRealization.Assembly; }
            set { ((RTypeCSharpRealization)CSharpRealization).Assembly = value; }
        }

        public string ClassName
        {
            get { return CSharpRealization.ClassName; }
            set { ((RTypeCSharpRealization)CSharpRealization).ClassName = value; }
        }

        /// <summary>
        /// Внешние системы, в которые выгружаются объекты типа
        /// </summary>
        public ICollection<IExternalSystem> AvailableExternalSystems
        {
            get
            {
                if (m_AvailableExternalSystems == null)
                {
                    List<IExternalSystem> systems = new List<IExternalSystem>();
                    // The list is read even for a new type, with one system per row, built by the
                    // business object factory from the ID in the first column. Nothing in this
                    // class clears this cache.
                    using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                    using (IDataReader reader = new RTypeExternalSystemsLoadService(ID).GetDataReader(provider))
                    {
                        while (reader.Read())
                        {
                            systems.Add((IExternalSystem)RBusinessObjectFactory.Current.GetObject(Convert.ToDecimal(reader[0]), typeof(IExternalSystem)));
                        }
                    }
                    m_AvailableExternalSystems = systems;
                }
                return m_AvailableExternalSystems;
            }
        }

        public string GetSQL_SelectObjectsQuery(ICollection<IAttribute> attributeCollection)
        {
            GetSQL_SelectFromTablesService service = new GetSQL_SelectFromTablesService(this, attributeCollection, false);
            service.Execute();
            return service.SQL;
        }

        #endregion

        #region События метаданных

        /// <summary>
        /// Each virtual hook funnels into one handler, which only compares the event objects'
        /// parent IDs with this type's ID.
        /// </summary>
        internal virtual void OnClassAdded(IEvent e) { OnClassChanged(e); }

        internal virtual void OnClassModified(IEvent e) { OnClassChanged(e); }

        internal virtual void OnClassDeleted(IEvent e) { OnClassChanged(e); }

        /// <summary>
        /// A change of a child type drops the cached child list.
        /// </summary>
        private void OnClassChanged(IEvent e)
        {
            foreach (IEventObject eo in e.Objects)
            {
                // The loop goes on after a reset. A second match just clears the already empty
                // cache again.
                if (eo.ParentObjectID == (long)ID)
                    ResetChildren();
            }
        }

        internal virtual void OnAttributeAdded(IEvent e) { OnAttributeChanged(e); }

        internal virtual void OnAttributeModified(IEvent e) { OnAttributeChanged(e); }

        internal virtual void OnAttributeDeleted(IEvent e) { OnAttributeChanged(e); }

        /// <summary>
        /// A change of an attribute of this type drops the cached attributes.
        /// </summary>
        private void OnAttributeChanged(IEvent e)
        {
            foreach (IEventObject eo in e.Objects)
            {
                // Only the attributes declared here are cleared. Child types pick up the change on
                // their next AllAttributes call, since that list is rebuilt from this cache.
                if (eo.ParentObjectID == (long)ID)
                    ResetAttributes();
            }
        }

        #endregion

        #region IDomain

        public string Description
        {
            get { CheckLoad(); return m_Description; }
            set { m_Description = value; NotifyPropertyChanged(() => Description); }
        }

        public IDomain Parent
        {
            get { return ParentType; }
        }

        public IDomainCollection Children
        {
            get
            {
                // A new collection is built on each call from the cached child list.
                RDomainCollection result = new RDomainCollection();
                foreach (IMetadataType child in ChildrenTypes)
                    result.Add(child);
                return result;
            }
        }

        public IDomainCollection AllChildren
        {
            get
            {
                RDomainCollection result = new RDomainCollection();
                foreach (IMetadataType child in AllChildrenTypes)
                    result.Add(child);
                return result;
            }
        }

        public ICollection<INamedValueDescription> StructureElements
        {
            // Only attributes that implement INamedValueDescription are included.
            get { return AllAttributes.OfType<INamedValueDescription>().ToList(); }
        }

        public RPrimitiveTypes PrimitiveType
        {
            get { return RPrimitiveTypes.None; }
        }

        /// <summary>
        /// These answers are fixed: as a domain, a type is always an object and never any primitive
        /// kind.
        /// </summary>
        public bool IsObject { get { return true; } }
        public bool IsStructure { get { return false; } }
        public bool IsNumber { get { return false; } }
        public bool IsSumma { get { return false; } }
        public bool IsString { get { return false; } }
        public bool IsDate { get { return false; } }
        public bool IsBinary { get { return false; } }
        public bool IsImage { get { return false; } }
        public bool IsBoolean { get { return false; } }
        public bool IsComparableRoot { get { return IsRoot; } }

        /// <summary>
        /// A type is comparable with a type it inherits from or that inherits from it.
        /// </summary>
        public bool IsComparableWith(IDomain domain)
        {
            IMetadataType other = domain as IMetadataType;
            // This is true in either direction of inheritance, and also for the type itself, since
            // IsInheritsFrom includes the starting type.
            return other != null && (IsInheritsFrom(other) || other.IsInheritsFrom(this));
        }

        public bool HasPossibleValues
        {
            get { return false; }
        }

        public INamedValueCollection PossibleValues
        {
            get { return GetPossibleValues(null); }
        }

        public INamedValueCollection GetPossibleValues(ICollection<INamedValue> parameters)
        {
            return new NamedValueCollection();
        }

        #endregion

        #region IReport

        // A type stands as a report whose parameters are its attributes (a parameter's values
        // picked from a type's list). It has no query, form, transitions or columns of its own.

        IList<IReportParameter> IReport.Parameters
        {
            // Only attributes that also implement IReportParameter become parameters, in
            // AllAttributes order.
            get { return AllAttributes.OfType<IReportParameter>().ToList(); }
        }

        ICollection<IReportTransition> IReport.Transitions
        {
            // Each call returns a new empty collection.
            get { return new List<IReportTransition>(); }
        }

        ICollection<IReportColumn> IReport.Columns
        {
            get { return new List<IReportColumn>(); }
        }

        string IReport.AnyFilterXAML
        {
            get { return string.Empty; }
        }

        string IReport.AnyFormXAML
        {
            get { return string.Empty; }
        }

        string IReport.AnyTableFormXAML
        {
            get { return string.Empty; }
        }

        string IReport.Author
        {
            get { return string.Empty; }
        }

        string IReport.GroupName
        {
            get { return string.Empty; }
        }

        string IReport.FileDivisionColumnName
        {
            get { return string.Empty; }
        }

        string IReport.Version
        {
            get { return string.Empty; }
        }

        RReportType IReport.ReportType
        {
            get { return RReportType.NoType; }
        }

        ICollection<IReportReportMapping> IReport.ReportParamMappingCollection
        {
            get { return new List<IReportReportMapping>(); }
        }

        int? IReport.FetchCount
        {
            get { return null; }
        }

        IObjectContextMenues IReport.ReportContextMenues
        {
            get { return null; }
        }

        Dictionary<string, string> IReport.PairsNamesColumnsCollection
        {
            get { return new Dictionary<string, string>(); }
        }

        string IReportReference.ShortName
        {
            get { return Name; }
        }

        bool QUARATOR.Core.Security.IRightSubject.HasRight
        {
            get { return QUARATOR.Core.Security.RightsHelper.HasRight(this); }
        }

        QUARATOR.Collection.Builder.ISqlQueryExpression QUARATOR.Collection.Builder.ISQLMetadataProvider.SqlExpression
        {
            get { return null; }
        }

        #endregion

        #region Вычисляемые выражения

        /// <summary>
        /// Value of a calculated expression (the text after "CALCULATE:") for an object. The
        /// expression is SQL: [ShortName] or [Name] of an attribute of this type (case ignored, the
        /// short name tried first) stands for the object's value of that attribute, MBID_ for the
        /// object's ID. The values are bound as parameters; the first column of the one row is the
        /// result, null when the database gives none.
        /// </summary>
        public object EvaluateExpressionValueForObject(IObjectReference obj, string expression, IAttributeValue contextValue)
        {
            if (string.IsNullOrWhiteSpace(expression))
            {
                // A null, empty or blank expression is returned unchanged, without a database
                // call.
                return expression;
            }

            // MBID_ becomes the token [ObjectID] before the attribute loop. It is then bound only
            // through an attribute whose short name or name is ObjectID.
            string sql = expression.Replace("MBID_", "[ObjectID]");
            RBaseCommand command = new RBaseCommand();
            int parameterIndex = 0;
            foreach (IAttribute attribute in AllAttributes)
            {
                string token = null;
                // The short name is checked first, and the full name only if the short one is
                // blank or absent from the text. One attribute therefore binds at most one token.
                if (!string.IsNullOrWhiteSpace(attribute.ShortName) && ContainsToken(sql, attribute.ShortName))
                {
                    token = attribute.ShortName;
                }
                else if (!string.IsNullOrWhiteSpace(attribute.Name) && ContainsToken(sql, attribute.Name))
                {
                    token = attribute.Name;
                }

                if (token != null)
                {
                    // Parameter numbers grow only for attributes that were found: pExpr0, pExpr1
                    // and so on.
                    string parameterName = "pExpr" + parameterIndex++;
                    // Every occurrence of the bracketed token is replaced, in any case, so an
                    // attribute used twice still gets a single parameter. Example: '[Sum] + [sum]'
                    // with short name Sum becomes ':pExpr0 + :pExpr0'.
                    sql = System.Text.RegularExpressions.Regex.Replace(sql, System.Text.RegularExpressions.Regex.Escape("[" + token + "]"),
                        ":" + parameterName, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    IAttributeValue value = RField.GetNearestAttributeValueFor(obj, contextValue, attribute);
                    // A missing value, or one whose Value is null, is bound as DBNull.
                    command.Parameters.Add(parameterName, value != null && value.Value != null ? value.Value : DBNull.Value);
                }
            }

            // Example: '[Sum] * 2' becomes 'select :pExpr0 * 2 from dual'.
            command.SQL = "select " + sql + " from dual";
            object result = null;
            // One pooled provider is opened for each call and disposed together with the reader.
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                using (IDataReader reader = provider.ExecuteReader(command.SQL, command.Parameters))
                {
                    // Only the first column of the first row is read, and a DBNull there gives
                    // null.
                    if (reader.Read() && reader[0] != DBNull.Value)
                    {
                        result = reader[0];
                    }
                }
            }
            return result;
        }

        private static bool ContainsToken(string sql, string name)
        {
            // The check ignores case, matching the IgnoreCase replace above.
            return sql.IndexOf("[" + name + "]", StringComparison.InvariantCultureIgnoreCase) >= 0;
        }

        #endregion

        #region Ограничения по доп. сведениям

        /// <summary>
        /// Reads the legacy restrictions of the attributes this type declares (saved per type and
        /// additional-info category, with the value's visible and mandatory flags as bits 1 and 2)
        /// and hands each attribute its modifiers, one per restriction category; an attribute
        /// without restrictions gets an empty list, so it is not read again.
        /// </summary>
        internal void LoadOldStyleRestrictions()
        {
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                // Categories come as rows with CODE "=", their id in ATTR and their name in TEXT.
                Dictionary<int, string> categoryNames = new Dictionary<int, string>();
                // The first pass maps each category id to its name. Rows with any other code are
                // ignored here.
                SpecialRestrictionStartList categories = new SpecialRestrictionStartList(ID);
                using (IDataReader reader = categories.GetDataReader(provider))
                {
                    while (reader.Read())
                    {
                        if (Convert.ToString(reader["CODE"]) == "=")
                        {
                            categoryNames[Convert.ToInt32(reader["ATTR"])] = Convert.ToString(reader["TEXT"]);
                        }
                    }
                }

                // Only attributes declared by this type, and only RField instances, are handled.
                // Inherited attributes are left to their own types.
                foreach (IAttribute attribute in Attributes)
                {
                    RField field = attribute as RField;
                    if (field == null)
                    {
                        continue;
                    }

                    Dictionary<int, ROldStyleDopInfoRestrictionAttributePropertyModifier> modifiers = new Dictionary<int, ROldStyleDopInfoRestrictionAttributePropertyModifier>();
                    // An attribute without an additional-info realization still gets an empty
                    // modifier list below.
                    if (attribute.DopInfoRealization != null)
                    {
                        // Rows: CODE the category, TEXT the value, ATTR the flags.
                        LoadStartColl restrictions = new LoadStartColl(ID, attribute.DopInfoRealization.CategoryID);
                        using (IDataReader reader = restrictions.GetDataReader(provider))
                        {
                            while (reader.Read())
                            {
                                int category = Convert.ToInt32(reader["CODE"]);
                                long value = Convert.ToInt64(reader["TEXT"]);
                                int flags = Convert.ToInt32(reader["ATTR"]);

                                ROldStyleDopInfoRestrictionAttributePropertyModifier modifier;
                                if (!modifiers.TryGetValue(category, out modifier))
                                {
                                    string categoryName;
                                    categoryNames.TryGetValue(category, out categoryName);
                                    // A category with no name row passes null, which
                                    // CreateOldStyleModifier maps to no modifier.
                                    modifier = CreateOldStyleModifier(categoryName, field);
                                    if (modifier == null)
                                    {
                                        REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Error, string.Format(
                                            "Метаданные: для ограничения '{0}' атрибута '{1}' типа '{2}' нет модификатора видимости",
                                            categoryName ?? category.ToString(), field.Name, Name));
                                    }
                                    // A null modifier is still stored, so the error is logged once
                                    // per category and attribute, and that category's later rows
                                    // are skipped.
                                    modifiers.Add(category, modifier);
                                }

                                if (modifier != null)
                                {
                                    // Example: flags 3 set both bits, while flags 2 set only the
                                    // second. One modifier collects every value row of its
                                    // category.
                                    modifier.Add(value, (flags & 1) != 0, (flags & 2) != 0);
                                }
                            }
                        }
                    }

                    // Null modifiers are dropped here, and the list is handed over even when it is
                    // empty.
                    field.SetOldStyleRestrictions(modifiers.Values.Where(m => m != null).ToList());
                }
            }
        }

        /// <summary>
        /// The modifier of a restriction category, by the key its modifier is written for; null for
        /// a category no modifier handles.
        /// </summary>
        private static ROldStyleDopInfoRestrictionAttributePropertyModifier CreateOldStyleModifier(string categoryName, IAttribute attribute)
        {
            // The name is trimmed and upper-cased, so ' stoplist ' matches. A null name becomes
            // empty and falls to default.
            switch ((categoryName ?? string.Empty).Trim().ToUpperInvariant())
            {
                case "PRODUCTCATEGORY":
                    return new ProductCategoryAttributePropertyModifier(attribute);
                case "PRODUCTGROUP":
                    return new ProductGroupAttributePropertyModifier(attribute);
                case "STOPLIST":
                    return new StopListAttributePropertyModifier(attribute);
                case "TYPLINK":
                    return new TypicalLinkAttributePropertyModifier(attribute);
                case "TREASURE":
                    return new TreasureAttributePropertyModifier(attribute);
                default:
                    return null;
            }
        }

        #endregion
    }
}
