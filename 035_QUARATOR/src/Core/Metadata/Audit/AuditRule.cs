using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core.Metadata.Internal.Service;
using QUARATOR.Core.Metadata.ValidationRule;
using QUARATOR.TypeManager;
using QUARATOR.Unity;
using QUARATOR.Unity.Core;
using RTypeObject = QUARATOR.TypeManager.RType;

namespace QUARATOR.Core.Metadata.Audit
{
    /// <summary>
    /// Audit rule of a type. Its condition tree, run on an object being saved, ends each branch
    /// in TrueResult (the change is audited) or FalseResult (it is not). The tree is a separate
    /// object referenced through ExternalObjectID and is saved, loaded, merged, copied and
    /// deleted together with the rule.
    /// Audit rules are rows of the validation rules' table (P02, told apart by their type), so
    /// they are read and written through the same procedures.
    /// </summary>
    [RSavedClassProperty("P02NAME", "Name")]
    internal class AuditRule : RMetadataObject, IAuditRule
    {
        /// <summary>
        /// Outcome that marks the saved object for audit.
        /// </summary>
        public static readonly IBDObjectReference TrueResult = new RLightWeightObjectRefernce(1m, (long)RObjectStandardTypes.AuditRule);

        /// <summary>
        /// Outcome that leaves the saved object without audit.
        /// </summary>
        public static readonly IBDObjectReference FalseResult = new RLightWeightObjectRefernce(2m, (long)RObjectStandardTypes.AuditRule);

        private decimal m_nTypeDeclarationID;

        private RValidationRuleFlags m_nFlags;

        private AuditRuleState m_State;

        private long m_nBaseAuditRuleID;

        private IAuditRule m_BaseAuditRule;

        private long m_nExternalObjectID;

        private IConditionBuilderDataProvider m_TreeProvider;

        private IConditionTree m_ConditionTree;

        private ICollection<IVariableDescription> m_AvailableVariables;

        /// <summary>
        /// Rule of the given type.
        /// </summary>
        internal AuditRule(IType typeDecl, bool editMode)
            : base(typeDecl, editMode)
        {
            if (typeDecl != null)
            {
                m_nTypeDeclarationID = typeDecl.ID;
            }
        }

        /// <summary>
        /// Rule known only by ID; _IsLoad is cleared so the first CheckLoad reads the row from
        /// the database.
        /// </summary>
        internal AuditRule(decimal id, bool editMode)
            : base(editMode)
        {
            ID = id;
            _IsLoad = false;
        }

        protected override void Initialize()
        {
            base.Initialize();
            _IsLoad = true;
            m_nFlags = RValidationRuleFlags.NoBits;
            m_nBaseAuditRuleID = 0L;
            SetTypeID(RObjectStandardTypes.AuditRule);
        }

        [RSavedProperty("P02TPID")]
        private decimal TypeDeclarationID
        {
            // A live owner takes precedence over the stored ID.
            get
            {
                CheckLoad();
                if (OwnedObject is IType)
                {
                    return OwnedObject.ID;
                }
                return m_nTypeDeclarationID;
            }
            set
            {
                m_nTypeDeclarationID = value;
            }
        }

        public IType TypeDeclaration
        {
            get
            {
                IType type = OwnedObject as IType;
                // Without a live owner the type is looked up by stored ID; an ID of 0 yields null.
                if (type == null && TypeDeclarationID != 0)
                {
                    type = RTypePull.GetTypeDeclaration(TypeDeclarationID);
                }
                return type;
            }
        }

        [RSavedProperty("P02FLAG")]
        private RValidationRuleFlags Flags
        {
            get
            {
                CheckLoad();
                return m_nFlags;
            }
            set
            {
                m_nFlags = value;
            }
        }

        [RSavedProperty("P02PRID")]
        public long BaseAuditRuleID
        {
            // An attached base rule wins over the stored ID.
            get
            {
                CheckLoad();
                if (m_BaseAuditRule != null)
                {
                    return (long)m_BaseAuditRule.ID;
                }
                return m_nBaseAuditRuleID;
            }
            private set
            {
                m_nBaseAuditRuleID = value;
            }
        }

        public IAuditRule BaseAuditRule
        {
            get
            {
                ForceSetBaseAuditRule();
                return m_BaseAuditRule;
            }
            protected set
            {
                m_BaseAuditRule = value;
                RaisePropertyChanged(() => BaseAuditRule);
            }
        }

        /// <summary>
        /// Resolves the base rule lazily from the parent type's audit rules.
        /// </summary>
        private void ForceSetBaseAuditRule()
        {
            if (m_BaseAuditRule == null && !IsRoot)
            {
                IType type = TypeDeclaration.ParentType as IType;
                m_BaseAuditRule = type.AuditRules.FindByID(BaseAuditRuleID);
            }
        }

        [RSavedProperty("P02STAT")]
        public AuditRuleState State
        {
            get
            {
                CheckLoad();
                return m_State;
            }
            // IsEnabled depends on State, so both changes are raised.
            set
            {
                m_State = value;
                NotifyPropertyChanged(() => State);
                NotifyPropertyChanged(() => IsEnabled);
            }
        }

        [XmlIgnore]
        public bool IsEnabled => State == AuditRuleState.Enabled;

        /// <summary>
        /// ID of the condition tree.
        /// </summary>
        [RSavedProperty("P02DMID")]
        protected long ExternalObjectID
        {
            get
            {
                CheckLoad();
                return m_nExternalObjectID;
            }
            set
            {
                m_nExternalObjectID = value;
                NotifyPropertyChanged(() => ExternalObjectID);
            }
        }

        /// <summary>
        /// A rule with no base rule ID is a root; any other is inherited.
        /// </summary>
        [XmlIgnore]
        public override bool IsRoot => BaseAuditRuleID == 0;

        [XmlIgnore]
        public override bool IsStandardEnabled
        {
            // Only root rules can be standard-enabled; inherited copies follow their base rule.
            get { return base.IsStandardEnabled && IsRoot; }
        }

        protected override bool IsStandardOwners
        {
            get { return TypeDeclaration.IsStandard; }
        }

        public override bool IsStandard
        {
            get
            {
                return IsStandardOwners && BitUtility.BitGet(Flags, RValidationRuleFlags.Standard);
            }
            set
            {
                // XML import skips this check because the owner may not be resolved yet.
                if (!IsLoadedFromXML && value && !IsStandardOwners)
                {
                    throw new InvalidOperationException("Правило аудирования не может быть стандартным, если тип нестандартный");
                }
                Flags = BitUtility.SetFlag(Flags, RValidationRuleFlags.Standard, value);
                NotifyPropertyChanged(() => IsStandard);
                // A tree not stored yet follows the rule; a stored tree keeps its own value.
                if (m_ConditionTree != null && ((IBaseObject)m_ConditionTree).New)
                {
                    m_ConditionTree.IsStandard = IsStandard;
                }
            }
        }

        #region Condition tree

        /// <summary>
        /// The two outcomes a branch of the tree can end in.
        /// </summary>
        private ICollection<IBDObjectReference> AvailableObjects
        {
            get { return new List<IBDObjectReference> { TrueResult, FalseResult }; }
        }

        /// <summary>
        /// Attributes of the type that have a domain, sorted by name; cached until refresh.
        /// </summary>
        private ICollection<IVariableDescription> AvailableVariables
        {
            get
            {
                if (m_AvailableVariables == null)
                {
                    ObservableCollection<IVariableDescription> variables = new ObservableCollection<IVariableDescription>();
                    foreach (var attribute in TypeDeclaration.AllAttributes.OrderBy(p => p.Name))
                    {
                        if (attribute.IsHasDomain)
                        {
                            variables.Add(attribute);
                        }
                    }
                    m_AvailableVariables = variables;
                }
                return m_AvailableVariables;
            }
        }

        /// <summary>
        /// Created once under SyncObject. A rule loaded from XML passes 0 instead of its
        /// ExternalObjectID, so the provider does not look up a stored tree.
        /// </summary>
        private IConditionBuilderDataProvider GetTreeProvider()
        {
            IConditionBuilderDataProvider result = m_TreeProvider;
            if (result == null)
            {
                lock (SyncObject)
                {
                    result = m_TreeProvider;
                    if (result == null)
                    {
                        long extobjID = 0;
                        if (!IsLoadedFromXML)
                        {
                            extobjID = ExternalObjectID;
                        }
                        ITreeProvider treeProvider = ServiceLocator.Instance.Resolve<ITreeProvider>();
                        // Each branch ends in at most one outcome; a branch with none is not audited.
                        treeProvider.Init(string.Empty, extobjID, AvailableVariables, AvailableObjects, null, RDomainPull.ObjectDomain, false, 0, 1);
                        m_TreeProvider = treeProvider as IConditionBuilderDataProvider;
                        result = m_TreeProvider;
                    }
                }
            }
            return result;
        }

        public IConditionTree ConditionTree
        {
            get
            {
                return GetConditionTree();
            }
            set
            {
                m_ConditionTree = value;
                // Assigning null resets the stored id to 0.
                ExternalObjectID = m_ConditionTree != null ? (long)m_ConditionTree.ID : 0;
                NotifyPropertyChanged(() => ConditionTree);
            }
        }

        /// <summary>
        /// With a stored id the tree comes from the provider; in edit mode a new tree is created
        /// with the rule's IsStandard. Otherwise the result stays null and nothing is cached.
        /// </summary>
        private IConditionTree GetConditionTree()
        {
            IConditionTree result = m_ConditionTree;
            if (result == null)
            {
                lock (SyncObject)
                {
                    result = m_ConditionTree;
                    if (result == null)
                    {
                        IConditionBuilderDataProvider provider = GetTreeProvider();
                        if (provider != null)
                        {
                            if (ExternalObjectID != 0L)
                            {
                                result = provider.ConditionTree;
                                // A new rule inserts its tree rather than updating the stored one.
                                if (New)
                                {
                                    ((IBaseObject)result).New = true;
                                }
                            }
                            else if (IsEditMode)
                            {
                                result = provider.ConditionTree;
                                ((IBaseObject)result).New = true;
                                result.IsStandard = IsStandard;
                            }
                            m_ConditionTree = result;
                        }
                    }
                }
            }
            return result;
        }

        #endregion

        /// <summary>
        /// Runs the condition tree on the values of the attributes it uses and tells whether it
        /// selected TrueResult. A rule without a tree audits nothing.
        /// </summary>
        public bool CheckObject(IObjectReference obj, IRSaveProvider provider)
        {
            bool result = false;
            if (ExternalObjectID != 0)
            {
                IConditionTree condition = ConditionTree;
                if (condition != null)
                {
                    if (!condition.IsLoaded)
                    {
                        condition.Load(provider);
                    }
                    IList<INamedValue> namedValues = new List<INamedValue>();
                    IAttributeValue attributeValue;
                    foreach (string attributeName in condition.GetUsingVariableNames(LanguagesOfScript.Mandatory))
                    {
                        // An attribute the object does not have is left out of the values.
                        if (obj.TryGetValue(attributeName, out attributeValue))
                        {
                            namedValues.Add(new AttributeNamedValue(attributeValue.Attribute, attributeValue.Value, attributeName));
                        }
                    }
                    IList<IBDObjectReference> selectedObjects = condition.Execute(provider, namedValues);
                    if (selectedObjects != null)
                    {
                        result = selectedObjects.Any(p => p != null && p.ID == TrueResult.ID && p.TypeID == TrueResult.TypeID);
                    }
                }
            }
            return result;
        }

        protected override void OnRefresh()
        {
            base.OnRefresh();
            // The next read fetches the tree again through a provider built for the stored id.
            m_TreeProvider = null;
            m_ConditionTree = null;
            m_AvailableVariables = null;
        }

        protected override void VirtRestoreReferencesAfterXMLLoading()
        {
            ForceSetBaseAuditRule();
        }

        /// <summary>
        /// Inherited copy: a new rule with ID 0 based on this one, added to the destination
        /// type's audit rules. It builds its own tree against its new owner.
        /// </summary>
        protected override RMetadataObject VirtCreateInheritedCopyFor(RMetadataObject dest)
        {
            RTypeObject type = dest as RTypeObject;
            AuditRule auditRule = (AuditRule)Clone();
            auditRule.New = true;
            auditRule.SetID(0m);
            auditRule.BaseAuditRule = this;
            auditRule.Name = Name;
            auditRule.Flags = Flags;
            auditRule.State = State;
            auditRule.m_TreeProvider = null;
            auditRule.m_ConditionTree = null;
            auditRule.m_AvailableVariables = null;
            if (type != null)
            {
                auditRule.OwnedObject = type;
                type.AuditRules.Add(auditRule);
            }
            auditRule.GetConditionTree();
            return auditRule;
        }

        protected override void VirtCreateNewAsCopy()
        {
            // Loaded first, so the tree copied below is the stored rule's tree.
            if (!IsLoaded)
            {
                Load();
            }
            RObject tree = ConditionTree as RObject;
            if (tree != null)
            {
                // The tree is copied too, so the new rule never points at the original's tree.
                tree.CreateNewAsCopy();
            }
            New = true;
            Name += "_1";
        }

        protected override void VirtMerge(IBaseObject source, MergeMode mode)
        {
            base.VirtMerge(source, mode);
            AuditRule src = (AuditRule)source;
            Name = src.Name;
            Flags = src.Flags;
            State = src.State;

            IConditionTree tree = GetConditionTree();
            // A rule with no tree, or only an unsaved one, takes over the source tree.
            if (tree == null || ((IBaseObject)tree).New)
            {
                m_ConditionTree = src.ConditionTree;
            }
            else if (src.ConditionTree == null)
            {
                ConditionTree = null;
            }
            else
            {
                ((RObject)m_ConditionTree).Merge(src.ConditionTree, mode);
            }
        }

        protected override XmlNode VirtAppendToXML(XmlNode parent)
        {
            XmlNode result = base.VirtAppendToXML(parent);
            IConditionTree tree = ConditionTree;
            if (tree != null)
            {
                XmlElement conditionNode = result.OwnerDocument.CreateElement("ConditionTree");
                result.AppendChild(conditionNode);
                ((RBaseObject)tree).AppendToXML(conditionNode);
            }
            return result;
        }

        protected override void VirtLoadFromXML(XmlNode node)
        {
            base.VirtLoadFromXML(node);
            XmlNode conditionNode = node.SelectSingleNode("ConditionTree");
            // An empty ConditionTree element leaves the tree as it was.
            if (conditionNode != null && !string.IsNullOrWhiteSpace(conditionNode.InnerText))
            {
                IConditionTree tree = GetTreeProvider().ConditionTree;
                ((RBaseObject)tree).LoadFromXML(conditionNode.FirstChild);
                // The provider was built without a stored id, so the outcomes and variables are
                // handed to the tree directly.
                tree.AvailableObjects = AvailableObjects;
                tree.AvailableVariables = AvailableVariables;
                m_ConditionTree = tree;
            }
        }

        [XmlIgnore]
        public override bool NeedToSave
        {
            get
            {
                // The cached field is read, so NeedToSave never builds a tree.
                bool result = base.NeedToSave;
                if (!result && m_ConditionTree != null)
                {
                    result = ((IBaseObject)m_ConditionTree).NeedToSave;
                }
                return result;
            }
        }

        protected override void VirtOnRollback()
        {
            base.VirtOnRollback();
            // Saving may have replaced the id with a new tree's id; the stored original is put back.
            object oldValue = null;
            if (DynamicProperties.TryGetValue("ExternalObjectID", out oldValue) && oldValue != null)
            {
                ExternalObjectID = Convert.ToInt64(oldValue);
            }
        }

        /// <summary>
        /// Saves the tree first, so a new tree has its ID when the rule row is written. Only new
        /// or changed rules are written; the stored name is prefixed with the type's name, e.g.
        /// "Order.Audit", and VirtLoad strips the prefix.
        /// </summary>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            if (m_ConditionTree != null)
            {
                RObject tree = (RObject)m_ConditionTree;
                // A stored tree that was never loaded is loaded, so saving does not empty it.
                if (!tree.IsLoaded && !tree.New)
                {
                    tree.Load(pConnection);
                }
                if (New)
                {
                    tree.New = true;
                }
                if (tree.New)
                {
                    m_ConditionTree.IsStandard = IsStandard;
                }
                tree.Name = TypeDeclaration.Name + "." + Name;
                // When only the tree changed, the owning type is still marked as modified.
                if (!New && !Changed && tree.NeedToSave)
                {
                    SetEvent_ModifyObject(pConnection, TypeDeclaration);
                }
                tree.Save(pConnection);
                ExternalObjectID = (long)m_ConditionTree.ID;
            }

            if (New || Changed)
            {
                RValidationRule_InsertService saveService = New ? new RValidationRule_InsertService() : new RValidationRule_UpdateService();
                saveService.ValidationRuleID = ID;
                saveService.Name = TypeDeclaration.Name + "." + Name;
                saveService.BaseValidationRuleID = BaseAuditRuleID;
                saveService.ExternalObjectID = ExternalObjectID;
                saveService.AttributeID = 0m;
                saveService.TypeDeclarationID = TypeDeclarationID;
                saveService.AdditionalInfo = string.Empty;
                // The Standard bit is recomputed from IsStandard.
                saveService.Flags = (int)BitUtility.SetFlag(Flags, RValidationRuleFlags.Standard, IsStandard);
                saveService.TypeID = TypeID;
                saveService.StateID = (int)State;
                saveService.Expression = string.Empty;
                // 1 when the rule is not merged, 0 when it is.
                saveService.ForwardToChildren = Convert.ToInt32(!IsMerged);
                saveService.Execute(pConnection);
                if (New)
                {
                    // The insert service provides the real ID.
                    SetID(saveService.ValidationRuleID);
                }
            }
            base.VirtSave(pConnection);
        }

        /// <summary>
        /// The tree is deleted before the rule.
        /// </summary>
        protected override void VirtDelete(IRSaveProvider pConnection)
        {
            if (ConditionTree != null)
            {
                ConditionTree.Delete(pConnection);
            }
            RValidationRule_DeleteService deleteService = new RValidationRule_DeleteService
            {
                ValidationRuleID = ID
            };
            deleteService.Execute(pConnection);
        }

        protected override void VirtLoad(IRSaveProvider provider)
        {
            RBaseCommand command = new RBaseCommand("select * from table(cast(TYPE_MANAGER.GetValidationRule(:nValidationRuleID) as P02_REC_T))");
            command.Parameters.Add("nValidationRuleID", ID);
            using (IDataReader reader = provider.ExecuteReader(command.SQL, command.Parameters))
            {
                if (reader.Read())
                {
                    Load(reader);
                }
                else
                {
                    throw new RObjectNotFoundException(ID);
                }
            }
        }

        protected override void VirtLoad(IDataRecord reader)
        {
            // The cached tree is dropped so it is read again for the newly loaded id.
            OnRefresh();
            SetID(Convert.ToInt64(reader["P02APID"]));
            TypeDeclarationID = Convert.ToInt64(reader["P02TPID"]);
            // "Type.Rule" becomes "Rule".
            string[] names = Convert.ToString(reader["P02NAME"]).Split('.');
            Name = names.Length == 1 ? names[0] : names[1];
            Flags = (RValidationRuleFlags)Convert.ToInt32(reader["P02FLAG"]);
            BaseAuditRuleID = Convert.ToInt64(reader["P02PRID"]);
            ExternalObjectID = Convert.ToInt64(reader["P02DMID"]);
            SetTypeID(Convert.ToInt64(reader["P02TYPE"]));
            State = (AuditRuleState)Convert.ToInt32(reader["P02STAT"]);
            if (IsEditMode)
            {
                SavedPropColl.SetDinProp(this);
            }
        }
    }
}
