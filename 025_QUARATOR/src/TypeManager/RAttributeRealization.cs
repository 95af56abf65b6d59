using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata;
using QUARATOR.Core.Metadata.Internal.Service;

namespace QUARATOR.TypeManager
{
	[RSavedProcedure("DUMMY")]
    [RSavedClassProperty("P14EXPR", "Name")]
    internal abstract class RAttributeRealization : RMetadataObject, IAttributeRealization
    {
        #region Column position

        /// <summary>
        /// Ordinal positions run consecutively from P14TYPE = 0 up to B87SUSE = 22, so inserting or
        /// reordering a member shifts every position after it.
        /// </summary>
        internal enum ColumnPosition
        {
            #region Shared

            P14TYPE = 0,
            P14FLID,
            P14APID,
            P14TPID,
            P14PRID,
            P14TBID,
            P14EXPR,
            P14FLAG,
            P14ORTP,
            B87INCD,
            B87INDS,
            B87CSTN,
            B87INTM,
            B87INTP,
            B87DEVL,
            B87IMIC,
            B87TAGO,
            B87INGR,
            B87TAGE,
	        B87PRNT,
			B87CRNT,
			B87PROC,
			B87SUSE

            #endregion Shared
        }

        #endregion Column position

        #region Properties

        /// <summary>
        /// Opaque per-instance keys into the base class field storage; the two properties below
        /// read and write their values through these keys rather than through plain fields.
        /// </summary>
        private static readonly object KEY_PARENTREALIZATIONID = new object();
        private static readonly object KEY_BASEREALIZATION = new object();

        private long m_nParentRealizationID
        {
            get { return GetFieldLong(KEY_PARENTREALIZATIONID); }
            set { SetFieldLong(KEY_PARENTREALIZATIONID, value); }
        }

        private IAttributeRealization m_BaseRealization
        {
            get { return GetField<IAttributeRealization>(KEY_BASEREALIZATION); }
            set { SetField(KEY_BASEREALIZATION, value);}
        }

        /// <summary>
        /// Holds every boolean switch of the realization as bits; the Is* properties below each
        /// read or set one bit, and the whole word is saved as P14FLAG.
        /// </summary>
        private RAttributeRealizationFlags m_nFlags;

        /// <summary>
        /// One list per thread, used as a stack of realizations whose expansion is in progress, so
        /// separate threads expanding the same metadata do not see each other's entries.
        /// </summary>
        [ThreadStatic]
        private static List<RAttributeRealization> t_ExpandingRealizations;

        #endregion Properties

		#region Create & Destroy

        public RAttributeRealization(IAttribute attribute, bool editMode)
            : base(attribute, editMode)
        {
        }

		/// <summary>
		/// A fresh realization starts as loaded, with only the visibility-restrictions bit set and
		/// parent ID 0, so IsRoot is true and IsInherited is false until a parent is assigned.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
            _IsLoad = true;
	        m_nFlags = RAttributeRealizationFlags.VisibilityRestrictionsSupported;
            m_nParentRealizationID = 0;
		}

		#endregion Create & Destroy

        #region Properties

        [RSavedProperty("P14FLAG")]
        protected RAttributeRealizationFlags Flags
        {
            get { return m_nFlags; }
            set { m_nFlags = value; }
        }

        /// <summary>
        /// When the parent realization object has been resolved, its live ID wins over the stored
        /// number, so a parent that gets a new ID on save is still reported correctly.
        /// </summary>
        [RSavedProperty("P14PRID")]
        public long ParentRealizationID
        {
            get
            {
                if (m_BaseRealization != null)
                    return (long) m_BaseRealization.ID;
                return m_nParentRealizationID;
            }
            protected set { m_nParentRealizationID = value; }
        }

        #endregion Properties

        #region Misc

		/// <summary>
		/// A realization that was never saved has nothing in the store, so the delete service only
		/// runs for persisted ones, keyed by this realization's ID.
		/// </summary>
		protected override void VirtDelete(IRSaveProvider pConnection)
		{
			if (!New)
			{
				var service = new RAttributeRealizationDeleteService {AttributeRealizationID = (long) ID};
				service.Execute(pConnection);
			}
		}

	    public QUARATOR.Business.TypeManager.IType TypeDeclaration
		{
			get { return Attribute.TypeDeclaration; }
		}

        /// <summary>
        /// Subclasses must override this, along with GetExpression and VirtGetSQLCheckUnique; the
        /// public Language, Expression and SQLCheckUnique properties just forward to them and throw
        /// otherwise.
        /// </summary>
        protected virtual LanguagesOfScript GetLanguage()
        {
            throw new NotImplementedException("Должно быть реализовано в дочернем типе");
        }

        [System.Xml.Serialization.XmlIgnore]
        public LanguagesOfScript Language
        {
            get { return GetLanguage(); }
        }

        public IAttribute Attribute
        {
            get { return OwnedObject as IAttribute; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool IsInherited
        {
            // True as soon as a parent ID is known, whether stored or taken from the resolved
            // parent; IsRoot below is its exact negation.
            get { return (ParentRealizationID != 0); }
        }

        public string Expression
        {
            get { return GetExpression(); }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string SQLCheckUnique
        {
            get { return VirtGetSQLCheckUnique(); }
        }

        protected virtual string VirtGetSQLCheckUnique()
        {
            throw new NotImplementedException();
        }

        protected virtual string GetExpression()
        {
            throw new NotImplementedException();
        }

        public IAttributeCollection DependsOnAttributes
        {
            get { return GetDependsOnAttributes(); }
        }

        /// <summary>
        /// The realization also counts as deleted when its attribute has no domain, so removing the
        /// domain hides it without any explicit delete.
        /// </summary>
        protected override bool IsDeleted()
        {
            return base.IsDeleted()
                || !Attribute.IsHasDomain;
        }

        protected override void OnOwnedObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnOwnedObject_PropertyChanged(sender, e);
            // The property name is compared case-insensitively; a Domain change on the owning
            // attribute can flip IsDeleted, so listeners are told that Deleted may have changed.
            if (string.Compare(e.PropertyName, "Domain", true) == 0)
            {
                RaisePropertyChanged(() => Deleted);
            }
        }

        #endregion Misc

        #region Misc Implementation

        /// <summary>
        /// A realization whose expression has no '[' at all gets an empty collection without
        /// scanning the type's attributes.
        /// </summary>
        private IAttributeCollection GetDependsOnAttributes()
        {
            RFieldCollection result = null;
            if (Expression.IndexOf('[') > -1)
            {
                // A set is used so that an attribute matched both by its short name and by its
                // full name is listed only once.
                var deps = new HashSet<IAttribute>();

                foreach (IAttribute attr in TypeDeclaration.AllAttributes)
                {
                    if (!string.IsNullOrWhiteSpace(attr.ShortName))
                    {
                        // Matching is a case-insensitive substring search: for an attribute with
                        // ShortName "Qty", both "[Qty]" and "[QTY]" make it a dependency.
                        string strAttrName = "[" + attr.ShortName + "]";
                        if (Expression.IndexOf(strAttrName, StringComparison.InvariantCultureIgnoreCase) > -1)
                            deps.Add(attr);
                    }

                    string attrName = "[" + attr.Name + "]";
                    if (Expression.IndexOf(attrName, StringComparison.InvariantCultureIgnoreCase) > -1)
                        deps.Add(attr);
                }

                result = new RFieldCollection(deps);
            }
            else
            {
                result = new RFieldCollection();
            }

            return result;
        }

        /// <summary>
        /// Returns the expression with every dependency token replaced by that dependency's own
        /// fully expanded expression. Example: A = "[B]+1", B = "[C]*2", C = "X" expands to
        /// "X*2+1"; no parentheses are added around the substituted text.
        /// </summary>
        internal string GetExpandedExpression(HashSet<ITypeTableRealization> tables)
        {
            // Realizations being expanded on this thread; metadata is shared between threads.
            if (t_ExpandingRealizations == null)
                t_ExpandingRealizations = new List<RAttributeRealization>();
            // Reference identity detects a cycle: if A depends on B and B depends on A, the second
            // visit to A finds it still on the stack and throws.
            if (t_ExpandingRealizations.Exists(r => ReferenceEquals(r, this)))
                throw new InvalidOperationException("Циклическая зависимость атрибута '" + Attribute.ShortestName + "' в типе '" + Attribute.TypeDeclaration.Name + "'");
            t_ExpandingRealizations.Add(this);
            try
            {
            string expression = Expression;
            foreach (IAttribute depAttr in DependsOnAttributes)
            {
                // The caller's table set selects which realization of the dependency to use, and
                // it may grow below so that later lookups and the caller see the added table.
                RAttributeRealization depAttrReal = depAttr.Realizations.FindByTypeRealization(tables) as RAttributeRealization;
                if (depAttrReal == null /*инициализация некоторых реализаций*/
                    && depAttr.Realizations.Count > 0)
                {
                    // Fallback when no realization matches the given tables: the first realization
                    // that is a table field is taken, and its table realization is added to the
                    // shared set.
                    foreach (RAttributeRealization iterRealization in depAttr.Realizations)
                    {
                        IAttributeRealizationTableField tableReal = iterRealization as IAttributeRealizationTableField;
                        if (tableReal != null)
                        {
                            tables.Add((ITypeTableRealization)tableReal.TypeRealization);
                            depAttrReal = iterRealization;
                            break;
                        }
                    }
                }

                if (depAttrReal == null)
                    throw new InvalidOperationException("Не найдено реализации атрибута '" + depAttr.ShortestName + "' в типе '" + depAttr.TypeDeclaration.Name + "'");

                // Recursion happens before substitution, so every nested token is already resolved
                // when it is inserted here.
                string depAttrExpr = depAttrReal.GetExpandedExpression(tables);

                if (string.IsNullOrWhiteSpace(depAttrExpr))
                    throw new InvalidOperationException("Пустая реализация атрибута '" + depAttr.ShortestName + "' в типе '" + depAttr.TypeDeclaration.Name + "'");

                if (!string.IsNullOrWhiteSpace(depAttr.ShortName))
                    expression = Regex.Replace(expression, Regex.Escape("[" + depAttr.ShortName + "]"), m => depAttrExpr, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

                expression = Regex.Replace(expression, Regex.Escape("[" + depAttr.Name + "]"), m => depAttrExpr, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            }

            return expression;
            }
            finally
            {
                // Removing the last entry pops this realization; nested calls have already popped
                // theirs, and this runs even when an exception is thrown.
                t_ExpandingRealizations.RemoveAt(t_ExpandingRealizations.Count - 1);
            }
        }

		#endregion Misc Implementation

        #region Metadata object Misc

        [System.Xml.Serialization.XmlIgnore]
        public bool IsOwnRealization
        {
            get { return !IsInheritParent; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public override bool IsRoot
        {
            get { return (ParentRealizationID == 0); }
        }

        /// <summary>
        /// Builds the copy that a derived attribute inherits: a clone marked new with ID 0, owned
        /// by the destination attribute and pointing to this realization as its parent. Name and
        /// Flags are copied explicitly, and the copy is added to the destination's realizations.
        /// </summary>
        protected override RMetadataObject VirtCreateInheritedCopyFor(RMetadataObject dest)
        {
            var destAttr = (RField)dest;

            RAttributeRealization result = (RAttributeRealization)Clone();

            result.New = true;
            result.SetID(0);
            result.OwnedObject = destAttr;
            result.ParentRealization = this;
            result.Name = Name;
            result.Flags = Flags;

            destAttr.Realizations.Add(result);

            return result;
        }

        protected override void VirtMerge(IBaseObject source, MergeMode mode)
        {
            base.VirtMerge(source, mode);

            var sourceAssoc = (RAttributeRealization)source;

            Name = sourceAssoc.Name;
            Flags = sourceAssoc.Flags;
        }

        protected override void VirtRestoreReferencesAfterXMLLoading()
        {
            ForceSetParentRealization();
        }

        /// <summary>
        /// Resolves the parent lazily for non-root realizations. During a merge the parent
        /// attribute's realizations are searched by name first, then by the stored parent ID. The
        /// result stays null if the attribute has no base attribute or nothing matches.
        /// </summary>
        private void ForceSetParentRealization()
        {
            if (m_BaseRealization == null && !IsRoot)
            {
                var attr = Attribute;
                IAttribute parentAttr = (IAttribute)attr.BaseAttribute;
                if (parentAttr != null)
                {
                    if (IsMerging)
                        m_BaseRealization = parentAttr.Realizations.FindByName(Name);

                    if (m_BaseRealization == null)
                        m_BaseRealization = parentAttr.Realizations.FindByID(ParentRealizationID);
                }
            }
        }

        public IAttributeRealization ParentRealization
        {
            get 
            {
                // Resolving on every read lets the parent be found after XML loading or merging,
                // once the base attribute exists.
                ForceSetParentRealization();
                return m_BaseRealization;
            }
            private set
            {
                m_BaseRealization = value;

                RaisePropertyChanged(() => ParentRealization);
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public override bool IsStandardEnabled
        {
            get
            {
                var result = base.IsStandardEnabled;
                // Only a root realization can be made standard; inherited copies follow their
                // parent.
                if (result)
                    result = IsRoot;
                return result;
            }
        }

        protected override bool IsStandardOwners
        {
            get { return Attribute.IsStandard; }
        }

        [RSavedProperty("IsStandard")]
        public override bool IsStandard
        {
            get
            {
                // Reported as standard only when the owning attribute is standard and the Standard
                // bit is set; a stored bit on a non-standard attribute reads as false.
                bool result = IsStandardOwners;
                if (result)
                    result = BitUtility.BitGet(Flags, RAttributeRealizationFlags.Standard);
                return result;
            }
            set
            {
                // Objects loaded from XML skip this check because their properties are applied
                // before the owning attribute's state is reliable; otherwise marking a realization
                // standard under a non-standard attribute throws.
                if (!this.IsLoadedFromXML)
                {
                    if (value && !IsStandardOwners)
                        throw new InvalidOperationException("Реализация атрибута не может быть стандартной, если атрибут нестандартный");
                }

                Flags = BitUtility.SetFlag(Flags, RAttributeRealizationFlags.Standard, value);
                
                NotifyPropertyChanged(() => IsStandard);
            }
        }

        public bool IsAutoGenerated
        {
            get { return BitUtility.BitGet(Flags, RAttributeRealizationFlags.AutoGenerated); }
            protected set 
            { 
                Flags = BitUtility.SetFlag(Flags, RAttributeRealizationFlags.AutoGenerated, value);
                
                NotifyPropertyChanged(() => IsAutoGenerated);
            }
        }

        public bool IsVisibilityRestrictionsSupported
        {
            get { return BitUtility.BitGet(Flags, RAttributeRealizationFlags.VisibilityRestrictionsSupported); }
            set
            {
                Flags = BitUtility.SetFlag(Flags, RAttributeRealizationFlags.VisibilityRestrictionsSupported, value);

                RaisePropertyChanged(() => IsVisibilityRestrictionsSupported);
            }
        }

	    public bool IsUserCreated
	    {
	        get { return BitUtility.BitGet(Flags, RAttributeRealizationFlags.UserCreated); }
	        protected internal set
	        {
	            Flags = BitUtility.SetFlag(Flags, RAttributeRealizationFlags.UserCreated, value);
                NotifyPropertyChanged(() => IsUserCreated);
            }
	    }

        public bool IsInheritParent
        {
            set
            {
                Flags = BitUtility.SetFlag(Flags, RAttributeRealizationFlags.InheritParent, value);
                
                NotifyPropertyChanged(() => IsInheritParent);
                NotifyPropertyChanged(() => IsOwnRealization);

                // Switching on inheritance for an inherited realization copies the parent's name
                // over this one's; this goes through ParentRealization, so the parent is resolved
                // first.
                if (IsInheritParent && IsInherited)
                {
                    Name = ParentRealization.Name;
                }
            }
            get { return BitUtility.BitGet(Flags, RAttributeRealizationFlags.InheritParent); }
        }

        public bool IsTypeIDRole
	    {
	        get { return BitUtility.BitGet(this.Flags, RAttributeRealizationFlags.TypeIDRole); }
	        internal set
	        {
                Flags = BitUtility.SetFlag(Flags, RAttributeRealizationFlags.TypeIDRole, value);
				NotifyPropertyChanged(() => IsTypeIDRole); 
            }
	    }

        /// <summary>
        /// Asks the ID service for the next realization ID, with a separate sequence chosen by
        /// whether the realization is standard.
        /// </summary>
        internal static decimal GetNextID(IRSaveProvider pConnection, bool bStandard)
        {
            decimal result = 0;

            var service = new RGetNextAttributeRealizationIDService(bStandard);
            service.Execute(pConnection);
            result = service.AttributeRealizationID;
            
            return result;
        }
        #endregion Metadata object Misc

        
    }
}
