/*
 * Describes one metadata type and the parts hung off it: states, methods, transitions, validation
 * rules, audit rules, context menus and child types. Each collection is read from the database on
 * first access through a load service, under a lock with a re-check. The result is kept in the
 * base object's field storage until a Reset call or OnRefresh clears it. XML load, merge, save and
 * the change-event handlers all work on those cached collections and skip any collection that is
 * not yet loaded. XML loading must fill the five collections before restoring references; saving
 * deletes flagged items before it writes the rest. Further methods build attributes from table
 * columns, from DopInfo rows and from an external XML list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using QUARATOR;
using QUARATOR.Business;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata;
using QUARATOR.Core.Metadata.Audit;
using QUARATOR.Core.Metadata.Internal.Service;
using QUARATOR.Core.Metadata.ValidationRule;
using QUARATOR.Core.Metadata.ValueRestriction;
using QUARATOR.Core.Utility;
using QUARATOR.Core.Event;
using QUARATOR.Core.Event.Internal.Service;
using QUARATOR.Core.Metadata.Internal;
using QUARATOR.Unity.Core;

namespace QUARATOR.TypeManager
{
    /// <summary>
    /// A metadata type whose parts load lazily and stay cached until reset. XML load, merge, save
    /// and the event handlers all go through the same cached collections, so a reset drops any
    /// unsaved edits held in them.
    /// </summary>
    [RBusinessFactoryCacheable]
    internal class RType : RMetadataType, IType
    {
        /// <summary>
        /// Each key is a distinct object used only for its identity. The m_ properties below pass
        /// it to GetField and SetField, so the collections live in the base object's field storage
        /// rather than in ordinary fields.
        /// </summary>
        private static readonly Object KEY_METHODS = new Object();
        private static readonly Object KEY_APPLICATIONSTATES = new Object();
        private static readonly Object KEY_TRANSITIONS = new Object();
        private static readonly Object KEY_VALIDATIONRULES = new Object();
        private static readonly Object KEY_AUDITRULES = new Object();

        /// <summary>
        /// The keys for the typical-link and context-menu slots follow the same identity-key scheme
        /// as the ones above.
        /// </summary>
        private static readonly Object KEY_TYPICALLINKCOLLECTION = new Object();
        private static readonly Object KEY_CONTEXTMENUES = new Object();

        /// <summary>
        /// Static and shared by every instance. It is built on the first read of Empty.
        /// </summary>
        private static IMetadataType m_EmptyType;
        /// <summary>
        /// A static cache keyed by the TypeID of the object passed to GetLinkDataTemplate, not by
        /// this type's ID. It is shared across all RType instances, and nothing in this class
        /// clears it.
        /// </summary>
        private static Dictionary<long, DataTemplate> m_LinkDataTemplates;
        /// <summary>
        /// Loaded on the first cache miss in GetLinkDataTemplate and kept for every later lookup.
        /// </summary>
        private static ResourceDictionary m_LinkDataTemplatesResources;

        /// <summary>
        /// A null slot means the methods are not loaded. MethodsIsLoaded reports exactly that, and
        /// GetMethods uses it to decide whether to query the database.
        /// </summary>
        private RMethodCollection m_Methods
        {
            get { return this.GetField<RMethodCollection>(KEY_METHODS); }
            set { this.SetField(KEY_METHODS, value); }
        }

        /// <summary>
        /// Holds only this type's own states. The fixed start and finish states are prepended by
        /// GetStates and are never stored here.
        /// </summary>
        private RStateCollection m_ApplicationStates
        {
            get { return this.GetField<RStateCollection>(KEY_APPLICATIONSTATES); }
            set { this.SetField(KEY_APPLICATIONSTATES, value); }
        }

        /// <summary>
        /// Null until GetTransitions fills it; Initialize and ResetTransitions set it back to null
        /// so the next read reloads.
        /// </summary>
        private RTransitionCollection m_Transitions
        {
            get { return this.GetField<RTransitionCollection>(KEY_TRANSITIONS); }
            set { this.SetField(KEY_TRANSITIONS, value); }
        }
        
        /// <summary>
        /// Stays null until XML loading or a merge assigns it. VirtSave deletes and rewrites stored
        /// menus only when this slot is non-null.
        /// </summary>
        private IObjectContextMenues m_ContextMenues
        {
            get { return this.GetField<IObjectContextMenues>(KEY_CONTEXTMENUES); }
            set { this.SetField(KEY_CONTEXTMENUES, value); }
        }

        /// <summary>
        /// Null means the rules load again on the next ValidationRules read.
        /// ValidationRulesIsLoaded tests this slot directly.
        /// </summary>
        private ValidationRuleCollection m_ValidationRules
        {
            get { return this.GetField<ValidationRuleCollection>(KEY_VALIDATIONRULES); }
            set { this.SetField(KEY_VALIDATIONRULES, value); }
        }

        /// <summary>
        /// Same convention as the validation-rule slot: null means the next AuditRules read goes to
        /// the database.
        /// </summary>
        private AuditRuleCollection m_AuditRules
        {
            get { return this.GetField<AuditRuleCollection>(KEY_AUDITRULES); }
            set { this.SetField(KEY_AUDITRULES, value); }
        }

        /// <summary>
        /// Filled on demand by TypicalLinkCollection, and only for a type with a positive ID.
        /// </summary>
        private RTypicalLinkCollection m_TypicalLinkCollection
        {
            get { return this.GetField<RTypicalLinkCollection>(KEY_TYPICALLINKCOLLECTION); }
            set { this.SetField(KEY_TYPICALLINKCOLLECTION, value); }
        }


        /// <summary>
        /// Resolves the type through RTypePull.GetTypeDeclaration. GetMetadataType below makes the
        /// same call and differs only in visibility.
        /// </summary>
        public static IType GetType(decimal typeID)
        {
            return RTypePull.GetTypeDeclaration(typeID);
        }

        internal static IType GetMetadataType(decimal typeID)
        {
            return RTypePull.GetTypeDeclaration(typeID);
        }

        /// <summary>
        /// All four constructors forward their arguments to RMetadataType unchanged and add no
        /// state of their own.
        /// </summary>
        public RType()
            : base()
        {
        }

        public RType(bool loaded)
            : base(loaded)
        {
        }

        public RType(decimal id, bool editMode)
            : base(id, editMode)
        {
        }

        internal RType(IMetadataType parentObject, bool editMode)
            : base(parentObject, editMode)
        {
        }

        /// <summary>
        /// Returns one REmptyType instance, created on the first read and handed back on every
        /// later read.
        /// </summary>
        public static IMetadataType Empty
        {
            get
            {
                IMetadataType emptyType = m_EmptyType;
                if (emptyType == null)
                {
                    emptyType = new REmptyType();
                    m_EmptyType = emptyType;
                }
                return emptyType;
            }
        }

        /// <summary>
        /// Looks up the standard business type root by converting its RObjectStandardTypes value to
        /// decimal and going through GetType.
        /// </summary>
        public static IType BusinessTypeRoot
        {
            get
            {
                return RType.GetType((decimal)RObjectStandardTypes.BusinessTypeRoot);
            }
        }

        /// <summary>
        /// Unlike BusinessTypeRoot, this returns an IMetadataType and goes through
        /// RTypePull.GetMetadataType.
        /// </summary>
        public static IMetadataType DBTableTypeRoot
        {
            get
            {
                return RTypePull.GetMetadataType((decimal)RObjectStandardTypes.DBTableTypeRoot);
            }
        }

        /// <summary>
        /// Runs the base initialization first, then stamps the object's TypeID as the standard Type
        /// kind. It clears the transitions slot so the next Transitions read builds it again.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            SetTypeID(RObjectStandardTypes.Type);
            m_Transitions = null;
        }

        /// <summary>
        /// Clearing the slot makes the next ValidationRules read query the database again. The
        /// property-changed notification tells bound views to re-read.
        /// </summary>
        internal void ResetValidationRules()
        {
            m_ValidationRules = null;
            this.NotifyPropertyChanged(() => ValidationRules);
        }

        /// <summary>
        /// Works like ResetValidationRules, for audit rules: the slot is emptied and the AuditRules
        /// property is announced as changed.
        /// </summary>
        internal void ResetAuditRules()
        {
            m_AuditRules = null;
            this.NotifyPropertyChanged(() => AuditRules);
        }

        /// <summary>
        /// Reads the sections the XML writer emits; any section that is absent is skipped. The
        /// collection getters create their slot on first use, and for a type that is not New that
        /// first use also queries the database. Items from the XML are therefore appended after
        /// whatever the database already returned.
        /// </summary>
        protected override void VirtLoadFromXML(XmlNode node)
        {
            base.VirtLoadFromXML(node);

            XmlNode rootNode = node.SelectSingleNode("States");
            {
                if (null != rootNode)
                {
                    RState objectState = null;
                    foreach (XmlNode childNode in rootNode.ChildNodes)
                    {
                        // Each child element becomes a state created for that element, owned by
                        // this type and in the current edit mode. The state loads itself from the
                        // element before it is added.
                        objectState = CreateMetadataObject<RState>(childNode, this, this.IsEditMode);
                        objectState.LoadFromXML(childNode);
                        ApplicationStates.Add(objectState);
                    }
                }
            }

            rootNode = node.SelectSingleNode("Methods");
            {
                if (null != rootNode)
                {
                    RMethod methodObject = null;
                    foreach (XmlNode childNode in rootNode.ChildNodes)
                    {
                        // Methods are built the same way as states: created for the element,
                        // loaded from it, then appended to Methods.
                        methodObject = CreateMetadataObject<RMethod>(childNode, this, this.IsEditMode);
                        methodObject.LoadFromXML(childNode);
                        this.Methods.Add(methodObject);
                    }
                }
            }

            rootNode = node.SelectSingleNode("Transitions");
            {
                if (null != rootNode)
                {
                    RTransition objectTransition = null;
                    foreach (XmlNode childNode in rootNode.ChildNodes)
                    {
                        // Transitions come after states and methods, so any state they point to is
                        // already in ApplicationStates when references are restored.
                        objectTransition = CreateMetadataObject<RTransition>(childNode, this, this.IsEditMode);
                        objectTransition.LoadFromXML(childNode);
                        Transitions.Add(objectTransition);
                    }
                }
            }

            rootNode = node.SelectSingleNode("ValidationRules");
            {
                if (null != rootNode)
                {
                    ValidationRule objectValidationRule = null;
                    foreach (XmlNode childNode in rootNode.ChildNodes)
                    {
                        // CreateMetadataObject receives the element itself, so the element decides
                        // which concrete ValidationRule object is built.
                        objectValidationRule = CreateMetadataObject<ValidationRule>(childNode, this, this.IsEditMode);
                        objectValidationRule.LoadFromXML(childNode);
                        ValidationRules.Add(objectValidationRule);
                    }
                }
            }

            rootNode = node.SelectSingleNode("AuditRules");
            {
                if (null != rootNode)
                {
                    AuditRule objectValidationRule = null;
                    foreach (XmlNode childNode in rootNode.ChildNodes)
                    {
                        // Audit rules use the same create, load and add steps as validation rules.
                        objectValidationRule = CreateMetadataObject<AuditRule>(childNode, this, this.IsEditMode);
                        objectValidationRule.LoadFromXML(childNode);
                        AuditRules.Add(objectValidationRule);
                    }
                }
            }

            // References are restored only after all five collections are filled, because
            // transitions point at start states that may come from an earlier section. Context
            // menus and child types are read afterwards and take no part in this pass.
            RestoreReferencesAfterXMLLoading();

            rootNode = node.SelectSingleNode("ContextMenues");
            {
                if (null != rootNode)
                {
                    // Any menus from an earlier load are replaced: a fresh collection is resolved
                    // from the service locator, and each element is loaded into a newly resolved
                    // menu object.
                    m_ContextMenues = ServiceLocator.Instance.Resolve<IObjectContextMenues>();
                    IRObjectContextMenu objectContextMenu = null;
                    foreach (XmlNode childNode in rootNode.ChildNodes)
                    {
                        objectContextMenu = ServiceLocator.Instance.Resolve<IRObjectContextMenu>();
                        objectContextMenu.LoadFromXML(childNode);
                        m_ContextMenues.Add(objectContextMenu);
                    }
                }
            }


            rootNode = node.SelectSingleNode("Children");
            {
                if (null != rootNode)
                {
                    RMetadataType child = null;
                    foreach (XmlNode childNode in rootNode.ChildNodes)
                    {
                        // Children are created as RMetadataType, so a child element may yield any
                        // metadata type. Each child reads its own element through LoadFromXML
                        // before it is added to ChildrenTypes.
                        child = CreateMetadataObject<RMetadataType>(childNode, this, this.IsEditMode);
                        child.LoadFromXML(childNode);
                        ChildrenTypes.Add(child);
                    }
                }
            }
        }

        /// <summary>
        /// Adds one error when the type has at least one live table realization but none of them is
        /// mandatory. Example: two non-deleted, non-mandatory table realizations leave hasTable
        /// true and hasMandatory false, so the error is added. A type with no table realization at
        /// all passes.
        /// </summary>
        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            var result = base.VirtValidateBeforeSaving(provider);
            bool hasMandatory = false;
            bool hasTable = false;
            foreach (ITypeRealization realization in Realizations)
            {
                // Deleted realizations are ignored, so deleting the only mandatory table makes the
                // check fail.
                if (!realization.Deleted)
                {
                    ITypeTableRealization tableRealization = realization as ITypeTableRealization;
                    if (tableRealization != null)
                    {
                        hasTable = true;
                        if (tableRealization.IsMandatory)
                        {
                            hasMandatory = true;
                            // The first mandatory table settles the check, so the loop stops
                            // there.
                            break;
                        }
                    }
                }
            }
            if (hasTable && !hasMandatory)
            {
                // The message names the type by Name. It is added to the base result, which keeps
                // any errors the base class already found.
                result.Add(new RError("TEXT", string.Format("Тип '{0}': Должна быть указана хотя бы одна обязательная таблица", this.Name)));
            }
            return result;
        }

        /// <summary>
        /// Iterates States rather than ApplicationStates, so the shared start and finish states
        /// also get RestoreReferencesAfterXMLLoading. Methods, transitions, validation rules and
        /// audit rules follow in that order, and reading each one loads it if needed.
        /// </summary>
        protected override void VirtRestoreReferencesAfterXMLLoading()
        {
            base.VirtRestoreReferencesAfterXMLLoading();

            foreach (RState node in States)
            {
                node.RestoreReferencesAfterXMLLoading();
            }
            foreach (RMethod node in Methods)
            {
                node.RestoreReferencesAfterXMLLoading();
            }
            foreach (RTransition node in Transitions)
            {
                node.RestoreReferencesAfterXMLLoading();
            }

            foreach (ValidationRule node in ValidationRules)
            {
                node.RestoreReferencesAfterXMLLoading();
            }

            foreach (AuditRule node in AuditRules)
            {
                node.RestoreReferencesAfterXMLLoading();
            }
        }


        /// <summary>
        /// Each collection is merged in two passes. The first pass walks the local items the mode
        /// covers and finds each source counterpart, first by ID and then by a secondary key. It
        /// merges into the counterpart, or flags the local item Deleted when none exists. The
        /// second pass clones source items that have no local match. Complete covers every item;
        /// StandardChanges covers only items with IsStandard set.
        /// </summary>
        protected override void VirtMerge(IBaseObject source, MergeMode mode)
        {
            base.VirtMerge(source, mode);

            // srcType is null when the source is not an IType. Then no lookups happen, and under
            // StandardChanges the non-standard local states, methods and transitions are flagged
            // Deleted.
            IType srcType = source as IType;
            //--------------------------------------------
            foreach (RState state in ApplicationStates)
            {
                if (!state.IsAutoGenerated)
                {
                    if (srcType != null)
                    {
                        // Example under StandardChanges: local states are standard A and custom B,
                        // and the source holds A and standard C. A is merged with its source copy,
                        // and B is left alone because it is not standard. The second pass then
                        // clones C into this type.
                        if (mode == MergeMode.Complete || (state.IsStandard && mode == MergeMode.StandardChanges))
                        {
                            IState sourceState = srcType.ApplicationStates.FindByID(state.ID);
                            // When the IDs do not match, states are paired by ApplicationStateID
                            // instead.
                            if (sourceState == null) { sourceState = srcType.ApplicationStates.FindByApplicationStateID(state.ApplicationStateID); }
                            if (sourceState != null)
                            {
                                state.Merge(sourceState, mode);
                            }
                            else
                            {
                                // A covered state with no source counterpart is only flagged
                                // Deleted and stays in the collection. The database row is deleted
                                // later, in VirtSave.
                                state.Deleted = true;
                            }
                        }
                    }
                    else if (!state.IsStandard && mode == MergeMode.StandardChanges)
                    {
                        state.Deleted = true;
                    }
                }
            }
            if (srcType != null)
            {
                foreach (RState sourceState in srcType.ApplicationStates)
                {
                    if (!sourceState.IsAutoGenerated)
                    {
                        if (mode == MergeMode.Complete || (sourceState.IsStandard && mode == MergeMode.StandardChanges))
                        {
                            // The same two lookups run in reverse. A source state is cloned only
                            // when neither its ID nor its ApplicationStateID exists locally, so a
                            // repeated merge adds no duplicates.
                            RState state = (RState)ApplicationStates.FindByID(sourceState.ID);
                            if (state == null) { state = (RState)ApplicationStates.FindByApplicationStateID(sourceState.ApplicationStateID); }
                            if (state == null)
                            {
                                // The clone is flagged New and re-owned by this type, so it
                                // belongs here rather than to the source. It is then merged with
                                // its source so that nested data are filled in before it is added.
                                state = (RState)sourceState.Clone();
                                state.New = true;
                                state.OwnedObject = this;
                                state.Merge(sourceState, mode);
                                ApplicationStates.Add(state);
                            }
                        }
                    }
                }
            }

            //--------------------------------------------
            foreach (RMethod method in Methods)
            {
                // Methods follow the same two-pass scheme, with the method Name as the fallback
                // key.
                if (!method.IsAutoGenerated)
                {
                    if (srcType != null)
                    {
                        if (mode == MergeMode.Complete || (method.IsStandard && mode == MergeMode.StandardChanges))
                        {
                            IMethod sourceMethod = srcType.Methods.FindByID(method.ID);
                            if (sourceMethod == null) { sourceMethod = srcType.Methods.FindByName(method.Name); }
                            if (sourceMethod != null)
                            {
                                //Добавление всех вложенных методов будет выполняться рекурсивно
                                method.Merge(sourceMethod, mode);
                            }
                            else
                            {
                                // A covered method missing from the source is flagged Deleted and
                                // is removed from the database only when VirtSave runs.
                                method.Deleted = true;
                            }
                        }
                    }
                    else if (!method.IsStandard && mode == MergeMode.StandardChanges)
                    {
                        method.Deleted = true;
                    }
                }
            }
            if (srcType != null)
            {
                foreach (RMethod sourceMethod in srcType.Methods)
                {
                    if (!sourceMethod.IsAutoGenerated)
                    {
                        if (mode == MergeMode.Complete || (sourceMethod.IsStandard && mode == MergeMode.StandardChanges))
                        {
                            // A source method already present by ID or by Name is skipped here,
                            // since the first pass merged it.
                            RMethod method = (RMethod)Methods.FindByID(sourceMethod.ID);
                            if (method == null) { method = (RMethod)Methods.FindByName(sourceMethod.Name); }
                            if (method == null)
                            {
                                method = (RMethod)sourceMethod.Clone();
                                method.New = true;
                                method.OwnedObject = this;
                                method.Merge(sourceMethod, mode);
                                Methods.Add(method);
                            }
                        }
                    }
                }
            }

            //--------------------------------------------
            foreach (RTransition transition in Transitions)
            {
                // Transitions fall back to the start state's ApplicationStateID together with the
                // transition Name, so same-named transitions leaving different states stay
                // distinct. That fallback reads StartState, which must be set.
                if (!transition.IsAutoGenerated)
                {
                    if (srcType != null)
                    {
                        if (mode == MergeMode.Complete || (transition.IsStandard && mode == MergeMode.StandardChanges))
                        {
                            ITransition sourceTransition = srcType.Transitions.FindByID(transition.ID);
                            if (sourceTransition == null) { sourceTransition = srcType.Transitions.FindByName(transition.StartState.ApplicationStateID, transition.Name); }
                            if (sourceTransition != null)
                            {
                                //Добавление всех вложенных переходов будет выполняться рекурсивно
                                transition.Merge(sourceTransition, mode);
                            }
                            else
                            {
                                // As with states and methods, an unmatched transition is only
                                // flagged Deleted at this stage.
                                transition.Deleted = true;
                            }
                        }
                    }
                    else if (!transition.IsStandard && mode == MergeMode.StandardChanges)
                    {
                        transition.Deleted = true;
                    }
                }
            }
            if (srcType != null)
            {
                foreach (RTransition sourceTransition in srcType.Transitions)
                {
                    if (!sourceTransition.IsAutoGenerated)
                    {
                        if (mode == MergeMode.Complete || (sourceTransition.IsStandard && mode == MergeMode.StandardChanges))
                        {
                            RTransition transition = (RTransition)Transitions.FindByID(sourceTransition.ID);
                            if (transition == null) { transition = (RTransition)Transitions.FindByName(sourceTransition.StartState.ApplicationStateID, sourceTransition.Name); }
                            if (transition == null)
                            {
                                // New transitions are cloned, re-owned and merged exactly like new
                                // states and methods.
                                transition = (RTransition)sourceTransition.Clone();
                                transition.New = true;
                                transition.OwnedObject = this;
                                transition.Merge(sourceTransition, mode);
                                Transitions.Add(transition);
                            }
                        }
                    }
                }
            }

            //--------------------------------------------
            foreach (ValidationRule rule in ValidationRules)
            {
                // Validation rules use the same scheme with Name as the fallback key, but the
                // IsAutoGenerated filter is not applied to them.
                if (mode == MergeMode.Complete || (rule.IsStandard && mode == MergeMode.StandardChanges))
                {
                    if (srcType != null)
                    {
                        IValidationRule sourceRule = srcType.ValidationRules.FindByID(rule.ID);
                        if (sourceRule == null) { sourceRule = srcType.ValidationRules.FindByName(rule.Name); }
                        if (sourceRule != null)
                        {
                            rule.Merge(sourceRule, mode);
                        }
                        else
                        {
                            rule.Deleted = true;
                        }
                    }
                    else if (!rule.IsStandard && mode == MergeMode.StandardChanges)
                    {
                        rule.Deleted = true;
                    }
                }
            }
            if (srcType != null)
            {
                foreach (ValidationRule sourceRule in srcType.ValidationRules)
                {
                    if (mode == MergeMode.Complete || (sourceRule.IsStandard && mode == MergeMode.StandardChanges))
                    {
                        // A source rule found locally by ID or Name is not cloned again, so
                        // rerunning the merge keeps one copy.
                        ValidationRule rule = (ValidationRule)ValidationRules.FindByID(sourceRule.ID);
                        if (rule == null) { rule = (ValidationRule)ValidationRules.FindByName(sourceRule.Name); }
                        if (rule == null)
                        {
                            rule = (ValidationRule)sourceRule.Clone();
                            rule.New = true;
                            rule.OwnedObject = this;
                            rule.Merge(sourceRule, mode);
                            ValidationRules.Add(rule);
                        }
                    }
                }
            }

            //--------------------------------------------
            foreach (AuditRule rule in AuditRules)
            {
                if (mode == MergeMode.Complete || (rule.IsStandard && mode == MergeMode.StandardChanges))
                {
                    if (srcType != null)
                    {
                        IAuditRule sourceRule = srcType.AuditRules.FindByID(rule.ID);
                        if (sourceRule == null) { sourceRule = srcType.AuditRules.FindByName(rule.Name); }
                        if (sourceRule != null)
                        {
                            rule.Merge(sourceRule, mode);
                        }
                        else
                        {
                            rule.Deleted = true;
                        }
                    }
                    else if (!rule.IsStandard && mode == MergeMode.StandardChanges)
                    {
                        rule.Deleted = true;
                    }
                }
            }
            if (srcType != null)
            {
                foreach (AuditRule sourceRule in srcType.AuditRules)
                {
                    if (mode == MergeMode.Complete || (sourceRule.IsStandard && mode == MergeMode.StandardChanges))
                    {
                        // Unmatched source audit rules are cloned, flagged New, re-owned by this
                        // type and merged before being added.
                        AuditRule rule = (AuditRule)AuditRules.FindByID(sourceRule.ID);
                        if (rule == null) { rule = (AuditRule)AuditRules.FindByName(sourceRule.Name); }
                        if (rule == null)
                        {
                            rule = (AuditRule)sourceRule.Clone();
                            rule.New = true;
                            rule.OwnedObject = this;
                            rule.Merge(sourceRule, mode);
                            AuditRules.Add(rule);
                        }
                    }
                }
            }

            //--------------------------------------------
            {
                // Context menus are not matched item by item. The local slot is always replaced by
                // a fresh collection holding every menu of the source type. It is left empty when
                // there is no source or the source has no menus. Because the slot is now non-null,
                // the next VirtSave deletes the stored menus and writes these instead.
                IObjectContextMenues srcContextMenues = null;
                if (srcType != null)
                {
                    srcContextMenues = (srcType as RType).m_ContextMenues;
                }
                m_ContextMenues = ServiceLocator.Instance.Resolve<IObjectContextMenues>();
                if (srcContextMenues != null)
                {
                    foreach (IRObjectContextMenu srcMenu in srcContextMenues)
                    {
                        m_ContextMenues.Add(srcMenu);
                    }
                }
            }
            //--------------------------------------------
            foreach (RType child in ChildrenTypes)
            {
                // Child types are merged with a mode chosen per child rather than the caller's
                // mode. A standard child gets StandardChanges and a custom child gets Complete, so
                // even a Complete merge of this type only brings over the standard parts of a
                // standard child.
                if (mode == MergeMode.Complete || (child.IsStandard && mode == MergeMode.StandardChanges))
                {
                    if (srcType != null)
                    {
                        IMetadataType sourceChild = srcType.ChildrenTypes.FindByID(child.ID);
                        if (sourceChild == null) { sourceChild = srcType.ChildrenTypes.FindByName(child.Name); }
                        if (sourceChild != null)
                        {
                            if (child.IsStandard)
                            {
                                //подгружаем дочерние типы перед слиянием
                                var childrenTypes = child.ChildrenTypes;
                                child.Merge(sourceChild, MergeMode.StandardChanges);
                            }
                            else
                            {
                                child.Merge(sourceChild, MergeMode.Complete);
                            }
                        }
                        else
                        {
                            // A covered child type missing from the source is flagged Deleted;
                            // VirtSave later saves each loaded child, and that save is what acts
                            // on the flag.
                            child.Deleted = true;
                        }
                    }
                    else if (!child.IsStandard && mode == MergeMode.StandardChanges)
                    {
                        child.Deleted = true;
                    }
                }
            }
            if (srcType != null)
            {
                foreach (RMetadataType sourceChild in srcType.ChildrenTypes)
                {
                    if (mode == MergeMode.Complete || (sourceChild.IsStandard && mode == MergeMode.StandardChanges))
                    {
                        RMetadataType child = (RMetadataType)ChildrenTypes.FindByID(sourceChild.ID);
                        if (child == null) { child = (RMetadataType)ChildrenTypes.FindByName(sourceChild.Name); }
                        // A source child with no local match is cloned and then merged with a null
                        // source before it is added. The mode is StandardChanges when the clone is
                        // standard and Complete otherwise.
                        if (child == null)
                        {
                            child = (RMetadataType)sourceChild.Clone();
                            child.New = true;
                            child.OwnedObject = this;
                            if (child.IsStandard)
                            {
                                child.Merge(null, MergeMode.StandardChanges);
                            }
                            else
                            {
                                child.Merge(null, MergeMode.Complete);
                            }
                            ChildrenTypes.Add(child);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// The type's XML is built from the database, not from the loaded collections. The
        /// TYPE_MANAGER.GetXML_Class table function returns XML text rows for this ID, and each row
        /// is parsed into a fragment and appended. In-memory edits that have not been saved do not
        /// appear in that part.
        /// </summary>
        protected override XmlNode VirtAppendToXML(XmlNode parent)
        {
            XmlNode result = base.VirtAppendToXML(parent);
            // When parent is itself the XmlDocument, its OwnerDocument is null, so the document is
            // taken from parent directly. Fragments must come from that document to be appended
            // under it.
            XmlDocument ownerDocument = (parent.OwnerDocument != null) ? parent.OwnerDocument : parent as XmlDocument;

            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                string sSQL = "select * from table(TYPE_MANAGER.GetXML_Class(:nTYPE))";
                RBaseCommand command = new RBaseCommand(sSQL);
                command.Parameters.Add("nTYPE", this.ID);

                using (System.Data.IDataReader reader = provider.ExecuteReader(command.SQL, command.Parameters))
                {
                    XmlDocumentFragment fragment;
                    while (reader.Read() == true)
                    {
                        fragment = ownerDocument.CreateDocumentFragment();
                        // Setting InnerXml parses the text, so a row holding malformed XML raises
                        // an XmlException here and stops the export.
                        fragment.InnerXml = reader.GetString(0);
                        result.AppendChild(fragment);
                    }
                }

                //Добавляем делоны предопределенные расширенного меню для состояний
                {
                    // The element is attached only when at least one state returned non-blank menu
                    // XML. For a type without menus, VirtLoadFromXML then finds no ContextMenues
                    // section and leaves m_ContextMenues null.
                    XmlElement contextMenuesNode = ownerDocument.CreateElement("ContextMenues");
                    string menu;
                    XmlDocumentFragment fragment;
                    foreach (RState state in this.ApplicationStates)
                    {
                        menu = state.GetContextMenuXML();
                        if (!string.IsNullOrWhiteSpace(menu))
                        {
                            fragment = ownerDocument.CreateDocumentFragment();
                            fragment.InnerXml = menu;
                            contextMenuesNode.AppendChild(fragment);
                        }
                    }
                    if (contextMenuesNode.ChildNodes.Count > 0)
                    {
                        result.AppendChild(contextMenuesNode);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Picks a link template by the object's TypeID, not by this type. On a cache miss it
        /// chooses NaturalClientLinkDataTemplate when the object's metadata inherits from the
        /// standard client type and the object is INatural; otherwise it uses
        /// DefaultLinkDataTemplate. Example: the first object with TypeID 42 decides the template
        /// cached for 42, and later objects with that TypeID skip the inheritance check.
        /// </summary>
        public DataTemplate GetLinkDataTemplate(IObject obj)
        {
            DataTemplate result = null;

            if (m_LinkDataTemplates == null)
            {
                m_LinkDataTemplates = new Dictionary<long,DataTemplate>();
            }
            // The TypeID is converted to Int64 both for the lookup and for the later Add, so the
            // cache key is the same in both places.
            if (!m_LinkDataTemplates.TryGetValue(Convert.ToInt64(obj.TypeID), out result))
            {
                string templateName = "DefaultLinkDataTemplate";
                IType clientType = RTypePull.GetMetadataType(RObjectStandardTypes.ClientType);
                if (obj.MetadataObject.IsInheritsFrom(clientType) && obj is INatural)
                {
                    templateName = "NaturalClientLinkDataTemplate";
                }
                if (m_LinkDataTemplatesResources == null)
                {
                    // The resource dictionary is loaded once from the QUARATOR.Core assembly and reused
                    // for every template lookup.
                    Uri fileUri = new Uri("/QUARATOR.Core;component/Resources/DefaultLinkDataTemplate.xaml", UriKind.Relative);
                    m_LinkDataTemplatesResources = (ResourceDictionary)System.Windows.Application.LoadComponent(fileUri);
                }
                result = (DataTemplate)m_LinkDataTemplatesResources[templateName];
                m_LinkDataTemplates.Add(Convert.ToInt64(obj.TypeID), result);
            }
            return result;
        }

        /// <summary>
        /// The slot is read without the lock; only when it is null is the lock taken and the slot
        /// read again. A caller that waited on the lock therefore uses the collection another
        /// caller just stored rather than loading twice. New types, and types in
        /// IsWithoutMandatoryAndValidationRulesMode, get an empty collection that is cached like a
        /// loaded one until ResetValidationRules.
        /// </summary>
        private ValidationRuleCollection GetValidationRules()
        {
            ValidationRuleCollection localResult = this.m_ValidationRules;
            if (localResult == null)
            {
                using (this.Lock())
                {
                    localResult = this.m_ValidationRules;
                    if (localResult == null)
                    {
                        localResult = new ValidationRuleCollection();
                        if (!this.New && !this.IsWithoutMandatoryAndValidationRulesMode)
                        {
                            // A pooled provider is taken just for this load and disposed when the
                            // rules have been read.
                            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                            {
                                RClassValidationRulesLoadService loadService = new RClassValidationRulesLoadService(this.ID);

                                using (System.Data.IDataReader reader = loadService.GetDataReader(provider))
                                {
                                    ValidationRule validationRule;
                                    while (reader.Read() == true)
                                    {
                                        // P02TYPE holds the rule's standard type. It is passed to
                                        // CreateMetadataObject to build the rule object before the
                                        // row is loaded into it.
                                        RObjectStandardTypes type = (RObjectStandardTypes)Convert.ToInt32(reader["P02TYPE"]);
                                        validationRule = CreateMetadataObject<ValidationRule>(type, this, this.IsEditMode);
                                        validationRule.Load(reader);
                                        localResult.Add(validationRule);
                                    }
                                }
                            }
                        }
                        // The slot is set only after every row is read, so readers outside the
                        // lock never see a half-filled collection.
                        m_ValidationRules = localResult;
                    }
                }
            }
            return localResult;
        }
        /// <summary>
        /// The public property and the IType implementation both call GetValidationRules, so both
        /// return the same cached collection.
        /// </summary>
        public ValidationRuleCollection ValidationRules
        {
            get { return this.GetValidationRules(); }
        }
        IValidationRuleCollection IType.ValidationRules
        {
            get { return this.GetValidationRules(); }
        }

        /// <summary>
        /// Follows the same lazy, lock-and-recheck pattern as GetValidationRules. The database is
        /// skipped for New types and in IsWithoutMandatoryAndValidationRulesMode, and the empty
        /// result is cached as well.
        /// </summary>
        private AuditRuleCollection GetAuditRules()
        {
            AuditRuleCollection localResult = this.m_AuditRules;
            if (localResult == null)
            {
                using (this.Lock())
                {
                    localResult = this.m_AuditRules;
                    if (localResult == null)
                    {
                        localResult = new AuditRuleCollection();
                        if (!this.New && !this.IsWithoutMandatoryAndValidationRulesMode)
                        {
                            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                            {
                                RClassAuditRulesLoadService loadService = new RClassAuditRulesLoadService(this.ID);

                                using (System.Data.IDataReader reader = loadService.GetDataReader(provider))
                                {
                                    AuditRule auditRule;
                                    while (reader.Read() == true)
                                    {
                                        // As with validation rules, P02TYPE decides which audit
                                        // rule object CreateMetadataObject builds for the row.
                                        RObjectStandardTypes type = (RObjectStandardTypes)Convert.ToInt32(reader["P02TYPE"]);
                                        auditRule = CreateMetadataObject<AuditRule>(type, this, this.IsEditMode);
                                        auditRule.Load(reader);
                                        localResult.Add(auditRule);
                                    }
                                }
                            }
                        }
                        m_AuditRules = localResult;
                    }
                }
            }
            return localResult;
        }
        /// <summary>
        /// Every read goes through GetAuditRules, so the first read of a saved type runs the
        /// audit-rule query.
        /// </summary>
        public AuditRuleCollection AuditRules
        {
            get { return this.GetAuditRules(); }
        }

        /// <summary>
        /// Collects errors only from rules that are enabled and have IsCheckBeforeSavingDynamic
        /// set; a rule that returns null contributes nothing. An empty result means no rule
        /// objected. Reading each type's ValidationRules may load them from the database first.
        /// </summary>
        public IErrorCollection CheckObject(IObjectReference obj, IRSaveProvider provider)
        {
            IErrorCollection result = new RErrorCollection();
            foreach (IType item in this.AllParentTypes)//По всей иерархии объектов (AllParentTypes) проходим все правила данного класса и всех родителей
            {
                foreach (IValidationRule abstractRule in item.ValidationRules)//Отдельно не согласно иерархии родителей перебираем Правила проверки разных классов
                {
                    if (abstractRule.IsEnabled && abstractRule.IsCheckBeforeSavingDynamic)
                    {
                        IErrorCollection tmp = abstractRule.CheckObject(obj, provider);
                        if (tmp != null)
                        {
                            result.AddRange(tmp);
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Returns the same cached collection as the public AuditRules property.
        /// </summary>
        IAuditRuleCollection IType.AuditRules
        {
            get { return this.AuditRules; }
        }

        /// <summary>
        /// Clears the slot, so MethodsIsLoaded turns false and the next Methods read queries the
        /// database again. Unsaved edits in the dropped collection are discarded with it.
        /// </summary>
        public void ResetMethods()
        {
            m_Methods = null;
            this.NotifyPropertyChanged(() => Methods);
        }

        /// <summary>
        /// States is rebuilt from ApplicationStates on every read, so both properties are announced
        /// as changed.
        /// </summary>
        public void ResetStates()
        {
            m_ApplicationStates = null;
            this.NotifyPropertyChanged(() => ApplicationStates);
            this.NotifyPropertyChanged(() => States);
        }

        /// <summary>
        /// After this, TransitionsIsLoaded is false and the transition event handlers ignore events
        /// until Transitions is read again.
        /// </summary>
        public void ResetTransitions()
        {
            m_Transitions = null;
            this.NotifyPropertyChanged(() => Transitions);
        }
        /// <summary>
        /// Items are applied only when their parent is this type and the methods are already
        /// loaded; with nothing loaded, the next Methods read fetches current data anyway. An
        /// unknown ID is loaded from the database through a pooled provider and added. An ID
        /// already present is left alone, so a repeated event adds nothing.
        /// </summary>
        internal void OnMethodAdded(IEvent e)
        {
            foreach (IEventObject item in e.Objects)
            {
                IMethod method = null;
                if (item.ParentObjectID == ID && MethodsIsLoaded)
                {
                    method = Methods.FindByID(item.ObjectID);
                    if (method == null)
                    {
                        using (IRSaveProvider pConnect = REnvironment.Current.SaveProviderPool.GetProvider())
                        {
                            method = new RMethod(this, IsEditMode);
                            ((IBDObjectReference)method).ID = item.ObjectID;
                            (method as RMethod).Load(pConnect);
                            Methods.Add(method);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reloads a known method in place from the database. IDs that are not in the collection
        /// are ignored rather than added.
        /// </summary>
        internal void OnMethodModified(IEvent e)
        {
            foreach (IEventObject item in e.Objects)
            {
                IMethod method = null;
                if (item.ParentObjectID == ID && MethodsIsLoaded)
                {
                    method = Methods.FindByID(item.ObjectID);
                    if (method != null)
                    {
                        using (IRSaveProvider pConnect = REnvironment.Current.SaveProviderPool.GetProvider())
                        {
                            (method as RMethod).Load(pConnect);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the method from the cached collection only; nothing is deleted in the database
        /// here.
        /// </summary>
        internal void OnMethodDeleted(IEvent e)
        {
            foreach (IEventObject item in e.Objects)
            {
                IMethod method = null;
                if (item.ParentObjectID == ID && MethodsIsLoaded)
                {
                    method = Methods.FindByID(item.ObjectID);
                    if (method != null)
                    {
                        Methods.Remove(method);
                    }
                }
            }
        }

        /// <summary>
        /// Same scheme as OnMethodAdded: a state not yet known is loaded by ID and added to States
        /// and ApplicationStates.
        /// </summary>
        internal void OnStateAdded(IEvent e)
        {
            foreach (IEventObject item in e.Objects)
            {
                IState state = null;
                if (item.ParentObjectID == ID && StatesIsLoaded)
                {
                    state = this.ApplicationStates.FindByID(item.ObjectID);
                    if (state == null)
                    {
                        using (IRSaveProvider pConnect = REnvironment.Current.SaveProviderPool.GetProvider())
                        {
                            state = new RState(this, IsEditMode);
                            ((IBDObjectReference)state).ID = item.ObjectID;
                            (state as RState).Load(pConnect);
                            States.Add(state);
                            ApplicationStates.Add(state);
                        }
                    }
                    // Once this type's states are touched, the state-role field's possible values
                    // are reset so its list is built again. This runs even when the state was
                    // already present, and it needs the state-role field to be an RField.
                    IAttribute stateAttr = StateRoleField;
                    if (stateAttr != null)
                    {
                        ((RField)stateAttr).ResetPossibleValues();
                    }
                }
            }
        }

        /// <summary>
        /// Reloads a state already in ApplicationStates from the database, then resets the
        /// state-role field's values as the add handler does.
        /// </summary>
        internal void OnStateModified(IEvent e)
        {
            foreach (IEventObject item in e.Objects)
            {
                IState state = null;
                if (item.ParentObjectID == ID && StatesIsLoaded)
                {
                    state = this.ApplicationStates.FindByID(item.ObjectID);
                    if (state != null)
                    {
                        using (IRSaveProvider pConnect = REnvironment.Current.SaveProviderPool.GetProvider())
                        {
                            (state as RState).Load(pConnect);
                        }
                    }
                    IAttribute stateAttr = StateRoleField;
                    if (stateAttr != null)
                    {
                        ((RField)stateAttr).ResetPossibleValues();
                    }
                }
            }
        }

        /// <summary>
        /// Removes the state from the cached collections and resets the state-role field's values;
        /// the database is not touched.
        /// </summary>
        internal void OnStateDeleted(IEvent e)
        {
            foreach (IEventObject item in e.Objects)
            {
                IState state = null;
                if (item.ParentObjectID == ID && StatesIsLoaded)
                {
                    state = this.ApplicationStates.FindByID(item.ObjectID);
                    if (state != null)
                    {
                        this.States.Remove(state);
                        this.ApplicationStates.Remove(state);
                    }
                    IAttribute stateAttr = StateRoleField;
                    if (stateAttr != null)
                    {
                        ((RField)stateAttr).ResetPossibleValues();
                    }
                }
            }
        }

        /// <summary>
        /// Transitions follow the method handlers: only for this parent with transitions loaded,
        /// and only for IDs not already present.
        /// </summary>
        internal void OnTransitionAdded(IEvent e)
        {
            foreach (IEventObject item in e.Objects)
            {
                ITransition transition = null;
                if (item.ParentObjectID == ID && TransitionsIsLoaded)
                {
                    transition = this.Transitions.FindByID(item.ObjectID);
                    if (transition == null)
                    {
                        using (IRSaveProvider pConnect = REnvironment.Current.SaveProviderPool.GetProvider())
                        {
                            transition = new RTransition(this, IsEditMode);
                            ((IBDObjectReference)transition).ID = item.ObjectID;
                            (transition as RTransition).Load(pConnect);
                            Transitions.Add(transition);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Refreshes a transition already in the cache from the database; unknown IDs are skipped.
        /// </summary>
        internal void OnTransitionModified(IEvent e)
        {
            foreach (IEventObject item in e.Objects)
            {
                ITransition transition = null;
                if (item.ParentObjectID == ID && TransitionsIsLoaded)
                {
                    transition = this.Transitions.FindByID(item.ObjectID);
                    if (transition != null)
                    {
                        using (IRSaveProvider pConnect = REnvironment.Current.SaveProviderPool.GetProvider())
                        {
                            (transition as RTransition).Load(pConnect);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Drops the transition from the cached collection only.
        /// </summary>
        internal void OnTransitionDeleted(IEvent e)
        {
            foreach (IEventObject item in e.Objects)
            {
                ITransition transition = null;
                if (item.ParentObjectID == ID && TransitionsIsLoaded)
                {
                    transition = this.Transitions.FindByID(item.ObjectID);
                    if (transition != null)
                    {
                        Transitions.Remove(transition);
                    }
                }
            }
        }
        /// <summary>
        /// Items not taken by the first branch, because their parent differs or the rules are not
        /// loaded, go to the field found among all attributes by ParentObjectID. That happens only
        /// when the attributes are loaded, and it lets field-level rule events reach the owning
        /// field.
        /// </summary>
        internal void OnValidationRuleAdded(IEvent e)
        {
            foreach (IEventObject item in e.Objects)
            {
                IValidationRule validationRule = null;
                if (item.ParentObjectID == ID && ValidationRulesIsLoaded)
                {
                    validationRule = ValidationRules.FindByID(item.ObjectID);
                    if (validationRule == null)
                    {
                        using (IRSaveProvider pConnect = REnvironment.Current.SaveProviderPool.GetProvider())
                        {
                            // The event's ObjectTypeID picks the rule object to create, as P02TYPE
                            // does when rules are loaded from the database.
                            RObjectStandardTypes type = (RObjectStandardTypes)e.ObjectTypeID;
                            validationRule = CreateMetadataObject<ValidationRule>(type, this, this.IsEditMode);
                            ((IBDObjectReference)validationRule).ID = item.ObjectID;
                            (validationRule as ValidationRule).Load(pConnect);
                            ValidationRules.Add(validationRule);
                        }
                    }
                }
                //Реагируем на поля
                else if (AttributesIsLoaded)
                {
                    RField field = FindFieldInAllAttributes(item.ParentObjectID) as RField;
                    if (field != null)
                    {
                        field.OnValidationRuleAdded(e);
                    }
                }
            }
        }

        /// <summary>
        /// A known rule of this type is reloaded in place; other items are forwarded to the
        /// matching field's OnValidationRuleModified.
        /// </summary>
        internal void OnValidationRuleModified(IEvent e)
        {
            foreach (IEventObject item in e.Objects)
            {
                IValidationRule validationRule = null;
                if (item.ParentObjectID == ID && ValidationRulesIsLoaded)
                {
                    validationRule = ValidationRules.FindByID(item.ObjectID);
                    if (validationRule != null)
                    {
                        using (IRSaveProvider pConnect = REnvironment.Current.SaveProviderPool.GetProvider())
                        {
                            (validationRule as ValidationRule).Load(pConnect);
                        }
                    }
                }
                //Реагируем на поля
                else if (AttributesIsLoaded)
                {
                    RField field = FindFieldInAllAttributes(item.ParentObjectID) as RField;
                    if (field != null)
                    {
                        field.OnValidationRuleModified(e);
                    }
                }
            }
        }

        /// <summary>
        /// Removes a rule of this type from the cache, or forwards the event to the field that owns
        /// the rule.
        /// </summary>
        internal void OnValidationRuleDeleted(IEvent e)
        {
            foreach (IEventObject item in e.Objects)
            {
                IValidationRule validationRule = null;
                if (item.ParentObjectID == ID && ValidationRulesIsLoaded)
                {
                    validationRule = ValidationRules.FindByID(item.ObjectID);
                    if (validationRule != null)
                    {
                        ValidationRules.Remove(validationRule);
                    }
                }
                //Реагируем на поля
                else if (AttributesIsLoaded)
                {
                    RField field = FindFieldInAllAttributes(item.ParentObjectID) as RField;
                    if (field != null)
                    {
                        field.OnValidationRuleDeleted(e);
                    }
                }
            }
        }

        /// <summary>
        /// Every attribute of the type and of its ancestors, each followed by its child attributes.
        /// With onlyLoaded set, children that were never loaded are not read.
        /// </summary>
        internal IAttributeCollection GetAllAttributes(bool onlyLoaded)
        {
            RFieldCollection result = new RFieldCollection();
            foreach (IAttribute attribute in AllAttributes)
            {
                RField field = attribute as RField;
                // RField entries expand into result through their own GetAllAttributes; any other
                // attribute is added without children.
                if (field != null) { field.GetAllAttributes(onlyLoaded, result); }
                else { result.Add(attribute); }
            }
            return result;
        }

        /// <summary>
        /// Follows the same pattern as the validation-rule handler but has no field forwarding. The
        /// event's object type selects the class to create, and AuditRule is the case handled here.
        /// </summary>
        internal void OnAuditRuleAdded(IEvent e)
        {
            foreach (IEventObject item in e.Objects)
            {
                IAuditRule auditRule = null;
                if (item.ParentObjectID == ID && AuditRulesIsLoaded)
                {
                    auditRule = AuditRules.FindByID(item.ObjectID);
                    if (auditRule == null)
                    {
                        using (IRSaveProvider pConnect = REnvironment.Current.SaveProviderPool.GetProvider())
                        {
                            RObjectStandardTypes type = (RObjectStandardTypes)e.ObjectTypeID;
                            switch (type)
                            {
                                case RObjectStandardTypes.AuditRule: auditRule = new AuditRule(this, IsEditMode); break;
                            }
                            ((IBDObjectReference)auditRule).ID = item.ObjectID;
                            (auditRule as AuditRule).Load(pConnect);
                            AuditRules.Add(auditRule);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reloads an audit rule already in the cache; unknown IDs are ignored.
        /// </summary>
        internal void OnAuditRuleModified(IEvent e)
        {
            foreach (IEventObject item in e.Objects)
            {
                IAuditRule auditRule = null;
                if (item.ParentObjectID == ID && AuditRulesIsLoaded)
                {
                    auditRule = AuditRules.FindByID(item.ObjectID);
                    if (auditRule != null)
                    {
                        using (IRSaveProvider pConnect = REnvironment.Current.SaveProviderPool.GetProvider())
                        {
                            (auditRule as AuditRule).Load(pConnect);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Removes the audit rule from the cached collection without touching the database.
        /// </summary>
        internal void OnAuditRuleDeleted(IEvent e)
        {
            foreach (IEventObject item in e.Objects)
            {
                IAuditRule auditRule = null;
                if (item.ParentObjectID == ID && AuditRulesIsLoaded)
                {
                    auditRule = AuditRules.FindByID(item.ObjectID);
                    if (auditRule != null)
                    {
                        AuditRules.Remove(auditRule);
                    }
                }
            }
        }


        #region IType Members
        /// <summary>
        /// Tests the slot directly instead of going through the getter, so the check never triggers
        /// a database load.
        /// </summary>
        [XmlIgnore]
        public bool StatesIsLoaded
        {
            get
            {
                return (m_ApplicationStates != null);
            }
        }

        /// <summary>
        /// States returns a new collection on every read, while ApplicationStates returns the
        /// cached one.
        /// </summary>
        public IStateCollection States
        {
            get { return this.GetStates(); }
        }
        public IStateCollection ApplicationStates
        {
            get { return this.GetApplicationStates(); }
        }

        /// <summary>
        /// Uses the same lock-and-recheck lazy load as the rule collections. Only New types skip
        /// the query; no other mode does.
        /// </summary>
        private RStateCollection GetApplicationStates()
        {
            RStateCollection localResult = this.m_ApplicationStates;
            if (localResult == null)
            {
                using (this.Lock())
                {
                    localResult = this.m_ApplicationStates;
                    if (localResult == null)
                    {
                        localResult = new RStateCollection();
                        if (!this.New)
                        {
                            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                            {
                                RClassStatesLoadService loadService = new RClassStatesLoadService(this.ID);

                                using (System.Data.IDataReader reader = loadService.GetDataReader(provider))
                                {
                                    RState state;
                                    while (reader.Read() == true)
                                    {
                                        state = new RState(this, this.IsEditMode);
                                        state.Load(reader);
                                        localResult.Add(state);
                                    }
                                }
                            }
                        }
                        m_ApplicationStates = localResult;
                    }
                }
            }
            return localResult;
        }

        /// <summary>
        /// The collection is rebuilt on every call with StartState and FinishState first. Adding to
        /// or removing from it does not change the type's stored states. Example: a type with
        /// states Draft and Closed yields Start, Finish, Draft, Closed.
        /// </summary>
        private RStateCollection GetStates()
        {
            RStateCollection result = new RStateCollection();
            result.Add(RState.StartState);
            result.Add(RState.FinishState);
            result.AddRange(this.ApplicationStates);
            return result;
        }
        [XmlIgnore]
        public bool TransitionsIsLoaded
        {
            get
            {
                return (m_Transitions != null);
            }
        }

        /// <summary>
        /// Lets callers such as NeedToSave and the event handlers test for loaded rules without
        /// causing a load.
        /// </summary>
        [XmlIgnore]
        public bool ValidationRulesIsLoaded
        {
            get
            {
                return (m_ValidationRules != null);
            }
        }

        [XmlIgnore]
        internal bool AuditRulesIsLoaded
        {
            get
            {
                return (m_AuditRules != null);
            }
        }

        public ITransitionCollection Transitions
        {
            get { return this.GetTransitions(); }
        }

        /// <summary>
        /// Same lazy pattern again, reading rows through an IRDataReader from
        /// RTransitionsLoadService; New types get an empty collection.
        /// </summary>
        private RTransitionCollection GetTransitions()
        {
            RTransitionCollection localResult = this.m_Transitions;
            if (localResult == null)
            {
                using (this.Lock())
                {
                    localResult = this.m_Transitions;
                    if (localResult == null)
                    {
                        localResult = new RTransitionCollection();
                        if (!this.New)
                        {
                            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                            {
                                RTransitionsLoadService loadService = new RTransitionsLoadService(this.ID);

                                using (IRDataReader reader = loadService.GetDataReader(provider))
                                {
                                    RTransition state;
                                    while (reader.Read() == true)
                                    {
                                        state = new RTransition(this, this.IsEditMode);
                                        state.Load(reader);
                                        localResult.Add(state);
                                    }
                                }
                            }
                        }
                        m_Transitions = localResult;
                    }
                }
            }
            return localResult;
        }

        /// <summary>
        /// Always false in this class, which makes GetNearestChildTypesNoContainsVirtualFields
        /// include this type.
        /// </summary>
        [XmlIgnore]
        public bool IsContainsAbstractFields
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// True when the base object, or any item of a loaded child collection, needs saving.
        /// Collections not yet loaded are skipped, because reading them would trigger a database
        /// load. Each loop stops at the first item that needs saving.
        /// </summary>
        [XmlIgnore]
        public override bool NeedToSave
        {
            get
            {
                bool result = base.NeedToSave;
                if (!result && this.RealizationsIsLoaded)
                {
                    foreach (ITypeRealization item in this.Realizations)
                    {
                        result |= item.NeedToSave;
                        if (result) { break; }
                    }
                }
                if (!result && this.ValidationRulesIsLoaded)
                {
                    foreach (IValidationRule item in this.ValidationRules)
                    {
                        result |= item.NeedToSave;
                        if (result) { break; }
                    }
                }
                if (!result && this.MethodsIsLoaded)
                {
                    foreach (IMethod item in this.Methods)
                    {
                        result |= item.NeedToSave;
                        if (result) { break; }
                    }
                }
                if (!result && this.StatesIsLoaded)
                {
                    foreach (IState item in this.ApplicationStates)
                    {
                        result |= item.NeedToSave;
                        if (result) { break; }
                    }
                }
                if (!result && this.TransitionsIsLoaded)
                {
                    foreach (ITransition item in this.Transitions)
                    {
                        result |= item.NeedToSave;
                        if (result) { break; }
                    }
                }
                if (!result && this.AuditRulesIsLoaded)
                {
                    foreach (AuditRule item in this.AuditRules)
                    {
                        result |= item.NeedToSave;
                        if (result) { break; }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Built only when the type has a positive ID; a type whose ID is 0 or below gets null.
        /// </summary>
        public ITypicalLinkCollection TypicalLinkCollection
        {
            get
            {
                if (m_TypicalLinkCollection == null && this.ID > 0)
                {
                    m_TypicalLinkCollection = new RTypicalLinkCollection(this.ID);
                }
                return m_TypicalLinkCollection;
            }
        }

        /// <summary>
        /// Adds a field owned by this type, in the current edit mode, to the own Attributes
        /// collection and returns it for the caller to fill in.
        /// </summary>
        public IAttribute AddField()
        {
            RField field = new RField(this, this.IsEditMode);
            Attributes.Add(field);
            return field;
        }

        /// <summary>
        /// Reading ApplicationStates first means a saved type loads its existing states before the
        /// new one is appended.
        /// </summary>
        public IState AddState()
        {
            RState result = new RState(this, IsEditMode);
            ApplicationStates.Add(result);
            return result;
        }

        /// <summary>
        /// Searches only this type's own Attributes and returns the first field with the identifier
        /// role, or null.
        /// </summary>
        public IAttribute IdentifierRoleField
        {
            get
            {
                RField result = null;
                foreach (RField field in Attributes)
                {
                    if (field.IsIdentifierRole)
                    {
                        result = field;
                        break;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Returns the first own field with the type role, or null when there is none.
        /// </summary>
        public IAttribute TypeRoleField
        {
            get
            {
                RField result = null;
                foreach (RField field in Attributes)
                {
                    if (field.IsTypeRole)
                    {
                        result = field;
                        break;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// The state event handlers use this to find the field whose possible values must be reset.
        /// </summary>
        public IAttribute StateRoleField
        {
            get
            {
                RField result = null;
                foreach (RField field in Attributes)
                {
                    if (field.IsStateRole)
                    {
                        result = field;
                        break;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// After the base refresh, drops the cached methods, states, transitions, realizations and
        /// validation rules so each is reloaded on next access.
        /// </summary>
        protected override void OnRefresh()
        {
            base.OnRefresh();

            ResetMethods();
            ResetStates();
            ResetTransitions();
            ResetRealizations();
            ResetValidationRules();
        }

        /// <summary>
        /// The save runs in a fixed order after the base save. First, stored context menus are
        /// removed. Then flagged items are deleted, then the remaining items are saved, then
        /// context menus and child types are written. The event and verification services run last.
        /// </summary>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            base.VirtSave(pConnection);
            // Stored menus are removed before the current ones are written. That covers the menus
            // each loaded state reads from the database and those in m_ContextMenues, which are
            // inserted again near the end.
            if (m_ContextMenues != null)
            {
                if (StatesIsLoaded)
                {
                    foreach (RState state in ApplicationStates)
                    {
                        IObjectContextMenues srcMenues = state.GetContextMenues(pConnection);
                        foreach (IRObjectContextMenu menu in srcMenues)
                        {
                            menu.DeleteByObject(pConnection);
                        }
                    }
                }
                foreach (IRObjectContextMenu menu in m_ContextMenues)
                {
                    menu.DeleteByObject(pConnection);
                }
            }


            // Transitions refer to a StartState. This order deletes them before any state is
            // deleted and saves them after the states are saved.
            if (TransitionsIsLoaded)
            {
                foreach (RTransition transition in Transitions)
                {
                    if (transition.Deleted) { transition.Delete(pConnection); }
                }
            }
            if (MethodsIsLoaded)
            {
                foreach (RMethod method in Methods)
                {
                    if (method.Deleted) { method.Delete(pConnection); }
                }
            }
            if (StatesIsLoaded)
            {
                foreach (RState state in ApplicationStates)
                {
                    if (state.Deleted) { state.Delete(pConnection); }
                }
            }
            if (ValidationRulesIsLoaded)
            {
                foreach (ValidationRule validationRule in ValidationRules)
                {
                    if (validationRule.Deleted) { validationRule.Delete(pConnection); }
                }
            }
            if (AuditRulesIsLoaded)
            {
                foreach (AuditRule auditRule in AuditRules)
                {
                    if (auditRule.Deleted) { auditRule.Delete(pConnection); }
                }
            }
            if (AttributesIsLoaded)
            {
                foreach (RField field in Attributes)
                {
                    if (field.Deleted) { field.Delete(pConnection); }
                }
            }
            // Every loaded field is saved. The later loops save only methods, states, transitions
            // and rules that are not flagged Deleted.
            if (AttributesIsLoaded)
            {
                foreach (RField field in Attributes)
                {
                    field.Save(pConnection);
                }
            }
            if (MethodsIsLoaded)
            {
                foreach (RMethod method in Methods)
                {
                    if (!method.Deleted) { method.Save(pConnection); }
                }
            }
            if (StatesIsLoaded)
            {
                foreach (RState state in ApplicationStates)
                {
                    if (!state.Deleted) { state.Save(pConnection); }
                }
            }
            if (TransitionsIsLoaded)
            {
                foreach (RTransition transition in Transitions)
                {
                    if (!transition.Deleted) { transition.Save(pConnection); }
                }
            }
            if (ValidationRulesIsLoaded)
            {
                foreach (ValidationRule rule in ValidationRules)
                {
                    if (!rule.Deleted) { rule.Save(pConnection); }
                }
            }
            if (AuditRulesIsLoaded)
            {
                foreach (AuditRule rule in AuditRules)
                {
                    if (!rule.Deleted) { rule.Save(pConnection); }
                }
            }
            if (m_ContextMenues != null)
            {
                foreach (IRObjectContextMenu menu in m_ContextMenues)
                {
                    // Each menu is marked New before SaveByObject, matching the earlier deletion
                    // of every stored menu for this type.
                    menu.New = true;
                    menu.SaveByObject(pConnection, this);
                }
            }
            // Child types are saved only if they were loaded, so an untouched hierarchy is not
            // read just to be saved.
            if (ChildClassesIsLoaded)
            {
                foreach (RMetadataType child in ChildrenTypes)
                {
                    child.Save(pConnection);
                }
            }
            {
                // After the data is written, RClearUDPMessagesService runs, and an add or modify
                // event is recorded depending on New. RVerifyD06Service runs last.
                RClearUDPMessagesService service = new RClearUDPMessagesService();
                service.Execute(pConnection);
                if (New)
                {
                    SetEvent_AddObject(pConnection, ID, (decimal)TypeID, (decimal)ParentTypeID);
                }
                else
                {
                    SetEvent_ModifyObject(pConnection, ID, (decimal)TypeID, (decimal)ParentTypeID);
                }
                {
                    RVerifyD06Service Service = new RVerifyD06Service();
                    Service.Execute(pConnection);//Повторная проверка, что типы формул изменились корректно
                }
            }
        }

        /// <summary>
        /// Returns an empty collection for a New type or one without children. Otherwise there are
        /// three paths: edit mode, a fully loaded pull, or a per-row query.
        /// </summary>
        protected override ITypeCollection GetChildren()
        {
            ITypeCollection result = new RTypeCollection();
            if (!this.New && this.HasChildren)
            {
                // Edit mode creates a new child object for each row through
                // RTypePull.CreateMetadataType, loads the row into it and sets this type as its
                // owner.
                if (this.IsEditMode)
                {
                    using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        RTypeChildTypesLoadService loadService = new RTypeChildTypesLoadService(this.ID);

                        using (System.Data.IDataReader reader = loadService.GetDataReader(provider))
                        {
                            while (reader.Read() == true)
                            {
                                long typeID = reader.GetInt64(0);
                                IMetadataType child = RTypePull.CreateMetadataType(typeID, this.IsEditMode);
                                child.Load(reader);
                                ((ROwnedObject)(child)).OwnedObject = this;
                                result.Add(child);
                            }
                        }
                    }
                }
                else if (RTypePull.IsFullLoaded)
                {
                    // When the pull reports full loading, the children come straight from it and
                    // no query runs.
                    result = RTypePull.GetChildren((long)this.ID);
                }
                else
                {
                    using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        RTypeChildTypesLoadService loadService = new RTypeChildTypesLoadService(this.ID);

                        using (System.Data.IDataReader reader = loadService.GetDataReader(provider))
                        {
                            while (reader.Read() == true)
                            {
                                long typeID = reader.GetInt64(0);
                                // Otherwise each row's ID is resolved through the pull with this
                                // provider. The row is loaded into the declaration only if the
                                // declaration is not loaded yet.
                                IMetadataType child = RTypePull.GetTypeDeclaration(typeID, false, provider);
                                if (!child.IsLoaded)
                                {
                                    child.Load(reader);
                                }
                                result.Add(child);
                            }
                        }
                    }
                }
            }
            return result;
        }

        #endregion


        #region IType Members


        /// <summary>
        /// The capability flags are virtual; in this class every one of them returns true.
        /// </summary>
        [XmlIgnore]
        internal virtual bool IsCanAddState
        {
            get { return true; }
        }

        [XmlIgnore]
        internal virtual bool IsCanEditState
        {
            get { return true; }
        }

        [XmlIgnore]
        internal virtual bool IsCanDeleteState
        {
            get { return true; }
        }

        /// <summary>
        /// Like the other IsLoaded checks, this only tests the slot and never calls GetMethods.
        /// </summary>
        [XmlIgnore]
        public bool MethodsIsLoaded
        {
            get
            {
                return (m_Methods != null);
            }
        }
        [XmlIgnore]
        internal virtual bool IsCanAddMethod
        {
            get { return true; }
        }

        [XmlIgnore]
        internal virtual bool IsCanEditMethod
        {
            get { return true; }
        }

        [XmlIgnore]
        internal virtual bool IsCanDeleteMethod
        {
            get { return true; }
        }

        /// <summary>
        /// Unlike the role-field properties above, these search AllAttributes rather than
        /// Attributes and return the first match or null.
        /// </summary>
        public IAttribute ObjectNameAttribute
        {
            get
            {
                IAttribute result = null;
                foreach (IAttribute field in this.AllAttributes)
                {
                    if (field.IsNameRole)
                    {
                        result = field;
                        break;
                    }
                }
                return result;
            }
        }

        public IAttribute ObjectStateAttribute
        {
            get
            {
                IAttribute result = null;
                foreach (IAttribute field in this.AllAttributes)
                {
                    if (field.IsStateRole)
                    {
                        result = field;
                        break;
                    }
                }
                return result;
            }
        }

        public ICollection<string> AttributeGroupNames
        {
            get { return this.GetAttributeGroupNames(); }
        }

        /// <summary>
        /// Collects distinct non-blank group names across AllAttributes. The default string
        /// comparer is case-sensitive, so Main and main are both kept, and the set has no defined
        /// order.
        /// </summary>
        private HashSet<string> GetAttributeGroupNames()
        {
            HashSet<string> result = new HashSet<string>();
            foreach (IAttribute attribute in this.AllAttributes)
            {
                if (!string.IsNullOrWhiteSpace(attribute.GroupName))
                {
                    result.Add(attribute.GroupName);
                }
            }
            return result;
        }
        /// <summary>
        /// Заполнение автоматизированных атрибутов
        /// </summary>
        public void FillAutoAttributes(IRSaveProvider pConnection, string baseCreator)
        {
            // For each root realization with a name, reads the table's columns from Oracle's
            // all_tab_columns in schema baseCreator. Every column that no existing attribute
            // matches by expression gets a new field and a table-field realization.
            // FillAutoDopInfoAttributes then runs with no category filter.
            const string enumAttSQL = "select COLUMN_NAME, DATA_TYPE from all_tab_columns where table_name = :tabl and owner = :schem";

            RField field;
            RAttributeTableFieldRealization aRealization;

            //Проверяем, что атрибут отсустствует, формируем его и его реализацию
            IAttributeCollection attrs = this.Attributes;
            foreach (ITypeRealization objRealization in this.Realizations)
            {
                if ((objRealization.IsRoot) && (!string.IsNullOrWhiteSpace(objRealization.Name)))
                {
                    RBaseCommand command = new RBaseCommand(enumAttSQL);
                    command.Parameters.Add("tabl", objRealization.Name);
                    command.Parameters.Add("schem", baseCreator);

                    using (System.Data.IDataReader reader = pConnection.ExecuteReader(command.SQL, command.Parameters))
                    {
                        while (reader.Read() == true)
                        {
                            string colName = reader["COLUMN_NAME"].ToString();
                            string lDataType = reader["DATA_TYPE"].ToString().ToUpper();

                            // Existing attributes found by expression are left as they are, so
                            // running this again only adds columns that appeared since.
                            field = attrs.FindByExpression(colName) as RField;

                            //поле не найдено, значит формируем поле автоматически
                            if (field == null)
                            {
                                field = new RField(this, true);
                                field.Name = colName;
                                field.ShortName = colName;
                                field.IsStandard = this.IsStandard;
                                field.New = true;

                                // The domain switch and the OracleDataType switch list the same
                                // data types. An unlisted type such as RAW throws
                                // RGeneralException and stops the whole run; fields already added
                                // to attrs stay there.
                                switch (lDataType)
                                {
                                    case "NUMBER": field.Domain = RDomainPull.GetDomain(1); break;
                                    case "FLOAT": field.Domain = RDomainPull.GetDomain(1); break;
                                    case "BLOB": field.Domain = RDomainPull.GetDomain(2); break;
                                    case "CHAR": field.Domain = RDomainPull.GetDomain(2); break;
                                    case "VARCHAR2": field.Domain = RDomainPull.GetDomain(2); break;
                                    case "LONG": field.Domain = RDomainPull.GetDomain(2); break;
                                    case "XMLTYPE": field.Domain = RDomainPull.GetDomain(2); break;
                                    case "NVARCHAR2": field.Domain = RDomainPull.GetDomain(2); break;
                                    case "DATE": field.Domain = RDomainPull.GetDomain(3); break;
                                    default: throw new RGeneralException(string.Format("Тип данных '{0}' для поля '{1}' не поддерживается при автоматическом формировании атрибутов класса", lDataType, colName));
                                }

                                //сформируем реализацию аттрибута
                                aRealization = new RAttributeTableFieldRealization(field, true);
                                aRealization.Name = colName;
                                aRealization.New = true;
                                aRealization.TypeRealization = objRealization;
                                aRealization.IsStandard = field.IsStandard;

                                switch (lDataType)
                                {
                                    // Example: a VARCHAR2 column gets domain 2 above and Varchar2
                                    // here, and CHAR, LONG and NVARCHAR2 map the same way. FLOAT
                                    // gets domain 1 and is stored as Number.
                                    case "NUMBER": aRealization.OracleDataType = OracleDataType.Number; break;
                                    case "FLOAT": aRealization.OracleDataType = OracleDataType.Number; break;
                                    case "BLOB": aRealization.OracleDataType = OracleDataType.Blob; break;
                                    case "CHAR": aRealization.OracleDataType = OracleDataType.Varchar2; break;
                                    case "VARCHAR2": aRealization.OracleDataType = OracleDataType.Varchar2; break;
                                    case "LONG": aRealization.OracleDataType = OracleDataType.Varchar2; break;
                                    case "XMLTYPE": aRealization.OracleDataType = OracleDataType.XmlType; break;
                                    case "NVARCHAR2": aRealization.OracleDataType = OracleDataType.Varchar2; break;
                                    case "DATE": aRealization.OracleDataType = OracleDataType.Date; break;
                                    default: throw new RGeneralException(string.Format("Тип данных '{0}' для поля '{1}' не поддерживается при автоматическом формировании атрибутов класса", lDataType, colName));
                                }

                                // The realization is attached to the field before the field joins
                                // attrs, so the field is complete when it is added.
                                field.Realizations.Add(aRealization);
                                attrs.Add(field);
                            }
                        }
                    }
                }
            }

            FillAutoDopInfoAttributes(pConnection, null);
        }

        /// <summary>
        /// Creates fields for the rows RFillAutoDopInfoAttributesLoadService returns for this type.
        /// Existing DopInfo realizations are first indexed by CRNT, and the system name codes in
        /// use are collected. Each row is then skipped, attached to a same-named attribute, or
        /// turned into a new field with domain, restriction, flags and values. A final pass
        /// replaces numeric list values with their names.
        /// </summary>
        public void FillAutoDopInfoAttributes(IRSaveProvider pConnection, ICollection<int> categoryFilter)
        {
            RField field;
            RField result;
            RAttributeDopInfoRealization aDopInfoRealization = null;
            IDictionary<int, RAttributeDopInfoRealization> existsAttributes = new Dictionary<int, RAttributeDopInfoRealization>();

            IAttributeCollection attrs = this.Attributes;

            HashSet<string> existsNameCodes = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
            foreach (IAttribute attrItem in this.AllAttributes)
            {
                aDopInfoRealization = attrItem.DopInfoRealization as RAttributeDopInfoRealization;
                //Спец случай, если есть атрибут, но у него нет Доп.инфо реализации. Генерализация атрибутов, когда одному Атрибуту и Таблице коррехпонмдиртует несколько полей с разынми Доп.инфо.Атрибутами.
                if (aDopInfoRealization != null)
                {
                    try
                    {
                        // CRNT must be unique among existing attributes. Dictionary.Add throws
                        // ArgumentException on a duplicate, and the catch rethrows it.
                        existsAttributes.Add(aDopInfoRealization.CRNT, aDopInfoRealization);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
                if (!string.IsNullOrWhiteSpace(attrItem.SystemNameCode))//Спец-порядок, для внешних полей, тогда существующие не меняем, не переименовываем
                {
                    // Codes are trimmed and compared case-insensitively, so ABC and abc count as
                    // the same code when rows are checked later.
                    existsNameCodes.Add(attrItem.SystemNameCode.Trim());
                }
            }

            var service = new QUARATOR.ViewModel.TypeManager.Internal.Services.RFillAutoDopInfoAttributesLoadService(this.ID);
            using (System.Data.IDataReader reader = service.GetDataReader(pConnection))
            {
                while (reader.Read() == true)
                {
                    // The row is processed only while skipItem is true. With a non-empty
                    // categoryFilter the row goes on only if its category is listed; then a row
                    // whose CRNT already has a realization is dropped. Example: with filter {5}, a
                    // category 7 row is dropped, and a category 5 row with an unknown CRNT is
                    // processed. A null or empty filter processes every unknown CRNT.
                    var skipItem = true;
                    object val;
                    result = null;

                    //Параметры из запроса
                    int crnt = Convert.ToInt32(reader["B87CRNT"]);
                    int prnt = Convert.ToInt32(reader["B87PRNT"]);
                    int categoryID = Convert.ToInt32(reader["B87INCD"]);

                    //Проверка по категории
                    if (categoryFilter != null && categoryFilter.Count > 0)
                    {
                        skipItem = categoryFilter.Contains(categoryID);
                    }
                    //Проверка наличия существующего поля в обсуждаемой группе полей
                    if (skipItem && existsAttributes.TryGetValue(crnt, out aDopInfoRealization))
                    {
                        skipItem = false;
                    }

                    if (skipItem)
                    {
                        if (prnt != 0)
                        {
                            // A non-zero PRNT must already be a key in existsAttributes, either
                            // from an existing attribute or from an earlier row; otherwise the
                            // indexer throws KeyNotFoundException. The new field then becomes a
                            // child of that parent's field.
                            var parentDopInfoRealization = existsAttributes[prnt];
                            result = parentDopInfoRealization.Attribute as RField;
                        }
                        //Этот код здесь нужен, обновить список если было расширено в этой сессии ранее и по общим полям.
                        this.ResetAllAttributes();

                        #region Определение имени поля и проверка наличия аналогичного в списке существующих
                        // A same-named attribute takes the row over: it gets a DopInfo realization
                        // if it lacks one. That realization takes this row's category, CRNT, PRNT,
                        // B87PROC and B87SUSE, and no new field is created for the row.
                        var tmpName = Convert.ToString(reader["B87INDS"]);
                        var tmpNameResult = this.AllAttributes.FindByName(tmpName);
                        if (tmpNameResult != null)
                        {
                            aDopInfoRealization = tmpNameResult.DopInfoRealization as RAttributeDopInfoRealization;
                            if (aDopInfoRealization == null)
                            {
                                result = tmpNameResult as RField;
                                aDopInfoRealization = new RAttributeDopInfoRealization(result, false);
                                aDopInfoRealization.New = true;

                                result.Realizations.Add(aDopInfoRealization);
                            }
                            aDopInfoRealization.CategoryID = categoryID;
                            aDopInfoRealization.CRNT = crnt;
                            aDopInfoRealization.PRNT = prnt;
                            aDopInfoRealization.B87PROC = Convert.ToString(reader["B87PROC"]);
                            aDopInfoRealization.B87SUSE = Convert.ToString(reader["B87SUSE"]);
                            if (aDopInfoRealization.New == true)
                            {
                                // Only a realization created just now gets IsStandard from the
                                // category. IDs below 100 count as standard, so 42 gives true and
                                // 150 false; an existing realization keeps its flag.
                                aDopInfoRealization.IsStandard = categoryID < 100;
                            }
                            existsAttributes.Add(crnt, aDopInfoRealization);
                            continue; //переходим к следующему, т.к. поле найдено
                        }
                        #endregion

                        #region Определяем тип данных и формируем атрибут
                        var aviType = Convert.ToString(reader["B87INTP"]);
                        var vFlags = RAttributeDopInfoRealization.RDopInfoFlags.None;
                        val = reader["B87IMIC"];
                        // B87IMIC holds RDopInfoFlags bits. DBNull leaves None, so every flag test
                        // below comes out false and the field allows one value.
                        if (val != System.DBNull.Value) vFlags = (RAttributeDopInfoRealization.RDopInfoFlags)(uint)Convert.ToInt32(val);

                        //Спец обработка для случая когда Доп.Инфо. Атрибут, когда два Доп.Инфо. Атрибута одного типа связаны с одним Атрибутом, аля Вес и Тара связаны с контейнером и чтобы их различать проставляется чек бокс (вместо выпадающего списка) Multiselection
                        var bAttributeIsOnlyOneValue = !BitUtility.BitGet(vFlags, RAttributeDopInfoRealization.RDopInfoFlags.MultipleValues);

                        //Создаем атрибут: в группе, если она определена, иначе в типе
                        if (result != null)
                        {
                            // With a parent resolved from PRNT, the field becomes that parent's
                            // child and the parent is marked as a structure. Otherwise the field
                            // joins this type's own attributes.
                            field = new RField(result, true);
                            field.New = true;

                            result.ChildrenAttributes.Add(field);
                            result.IsStructure = true;
                        }
                        else
                        {
                            field = new RField(this, true);
                            field.New = true;

                            attrs.Add(field);
                        }
                        if (tmpNameResult != null) //поле existing - добавляем к ним суффикс _Доп.Инфо
                            field.Name = tmpName + "_Доп.инфо";
                        else
                            field.Name = tmpName;

                        // The short name is the category ID as text. It is set only when no
                        // attribute already uses it, so of two rows with category 7 only the first
                        // field gets it.
                        tmpName = Convert.ToString(categoryID);
                        var aSNAM = this.AllAttributes.FindByShortName(tmpName);
                        if (aSNAM == null) field.ShortName = tmpName;
                        if (field.New) field.IsStandard = categoryID < 100;
                        field.IsVisible = true;
                        #endregion

                        #region Формируем и устанавливаем тип данных / ограничение
                        // B87INTP selects the kind. M gets domain 14 and an
                        // EditorValueRestriction. Any other code starts as String and, for S with
                        // a format, becomes Date or gets an input mask.
                        var aviFormat = Convert.ToString(reader["B87INTM"]);

                        //Контроль типов данных
                        if (aviType == "M")             //в виде метода
                        {
                            field.Domain = RDomainPull.GetDomain(14);

                            var ser = new EditorValueRestriction(field);
                            field.Restriction = ser;
                            // The format @INTERNAL@, compared after upper-casing, marks an
                            // internal editor. Any other text is kept as the external command
                            // line, and the UseSameEditorWindow flag sets IsOnlyOneInstance.
                            if (aviFormat.ToUpper() == @"@INTERNAL@")
                                ser.IsExternal = false; //встрроенный PLSQL метод.
                            else
                            {
                                ser.IsExternal = true;
                                ser.CommandLine = aviFormat;    //внешний метод
                                ser.IsOnlyOneInstance = BitUtility.BitGet(vFlags, RAttributeDopInfoRealization.RDopInfoFlags.UseSameEditorWindow);
                            }
                        }
                        else                          //формат переменной
                        {
                            field.Domain = RDomainPull.GetDomain(RWellKnownDomains.String);

                            if (aviType == "S" && !string.IsNullOrWhiteSpace(aviFormat))
                            {
                                var isNotDateTime = false;
                                try
                                {
                                    // Tests the format by formatting the current time with it and
                                    // parsing the text back under the current culture. If that
                                    // succeeds the field becomes Date. If parsing fails, or the
                                    // format throws FormatException, the trimmed format becomes an
                                    // input mask. isNotDateTime is true exactly when Date was
                                    // chosen.
                                    var dt = DateTime.Now.ToString(aviFormat.Trim());
                                    DateTime v;
                                    if (DateTime.TryParse(dt, out v))
                                    {
                                        field.Domain = RDomainPull.GetDomain(RWellKnownDomains.Date);
                                        isNotDateTime = true;
                                    }
                                }
                                catch (Exception)
                                {
                                    //не формат даты - пропускаем
                                }
                                if (!isNotDateTime)
                                {
                                    var maskRestriction = new MaskedValueRestriction(field);
                                    field.Restriction = maskRestriction;
                                    maskRestriction.InputMask = aviFormat.Trim();
                                }
                            }
                        }
                        #endregion

                        // B87CSTN becomes the field's SystemNameCode unless that trimmed code is
                        // already used by an attribute or by an earlier row. A code that is taken
                        // leaves the field without one.
                        val = reader["B87CSTN"];  //var для спец-порядка
                        var snam = Convert.ToString(val);
                        if (!string.IsNullOrWhiteSpace(snam))
                        {
                            snam = snam.Trim();
                            if (!existsNameCodes.Contains(snam))
                            {
                                existsNameCodes.Add(snam);
                                field.SystemNameCode = snam;
                            }
                        }

                        // Default value, access tag and edit tag are copied only when the column
                        // is not DBNull; otherwise the field keeps its own defaults.
                        val = reader["B87DEVL"];
                        if (val != System.DBNull.Value) field.DefaultValueExpression = Convert.ToString(val);

                        val = reader["B87TAGO"];
                        if (val != System.DBNull.Value) field.AccessTag = Convert.ToInt32(val);

                        val = reader["B87TAGE"];
                        if (val != System.DBNull.Value) field.EditTag = Convert.ToInt32(val);

                        // The flag bits map straight onto the field. IsOnlyOneValue is the inverse
                        // of MultipleValues, computed earlier.
                        field.IsReadOnly = BitUtility.BitGet(vFlags, RAttributeDopInfoRealization.RDopInfoFlags.ReadOnly);
                        field.IsMandatory = BitUtility.BitGet(vFlags, RAttributeDopInfoRealization.RDopInfoFlags.Mandatory);
                        field.IsUniqueValue = BitUtility.BitGet(vFlags, RAttributeDopInfoRealization.RDopInfoFlags.UniqueValue);
                        field.IsOnlyOneValue = bAttributeIsOnlyOneValue;
                        field.IsSetEvent = BitUtility.BitGet(vFlags, RAttributeDopInfoRealization.RDopInfoFlags.ChangeMonitoring);
                        field.IsVisible = true;

                        //Определяем список значений для атрибута
                        if (aviType == "L" || aviType == "B" || aviType == "C" || aviType == "R")
                        {
                            // Rows with type code L, B, C or R read their values from b94 for this
                            // category and this type's ID, ordered by B94MCOD. A value row with
                            // MCOD -1 holds query text, stripped of CALCULATE:, which becomes an
                            // SQLRestriction. Other rows become list entries, and R turns on
                            // multi-selection. Whichever restriction is assigned last stays on the
                            // field.
                            const string mcodSQL = @"select B94MCOD, B94INFO from b94 where B94INCD = :nINCD and B94MBST = :nMBST order by B94MCOD";

                            RBaseCommand command2 = new RBaseCommand(mcodSQL);
                            command2.Parameters.Add("nINCD", categoryID);
                            command2.Parameters.Add("nMBST", this.ID);

                            using (System.Data.IDataReader reader2 = pConnection.ExecuteReader(command2.SQL, command2.Parameters))
                            {
                                ListRestriction lit = null;
                                SQLRestriction lit2 = null;

                                while (reader2.Read() == true)
                                {
                                    string st2 = Convert.ToString(reader2["B94INFO"]);
                                    long mcod = Convert.ToInt64(reader2["B94MCOD"]);

                                    //Для того, чтобы использовать MCOD = -1, необходимо было создать хранимую процедуру в схеме QUARATOR,
                                    //которая бы возвращала курсор с таблицей пар ""-"" - <Строка с запросом, выполняемая клиентом>"".
                                   
                                    if (mcod == -1)
                                    {
                                        st2 = st2.Replace("CALCULATE:", string.Empty);

                                        lit2 = new SQLRestriction(field);
                                        lit2.SQL = st2;
                                        lit2.IsMultiSelection = aviType == "R";
                                        field.Restriction = lit2;
                                    }
                                    else
                                    {
                                        // The list restriction is created on the first ordinary
                                        // value and reused for the rest, so all non-query rows
                                        // share one list.
                                        if (lit == null)
                                        {
                                            lit = new ListRestriction(field);
                                            lit.IsMultiSelection = aviType == "R";
                                            field.Restriction = lit;
                                        }

                                        var item = new MCODNamedValue(field, st2, st2, mcod);
                                        lit.List.Add(item);
                                    }
                                }
                            }
                        }

                        // Every field created from a row gets a new DopInfo realization carrying
                        // the row's identifiers. Recording its CRNT lets later rows whose PRNT
                        // names it attach as children.
                        aDopInfoRealization = new RAttributeDopInfoRealization(field, false);
                        aDopInfoRealization.New = true;
                        aDopInfoRealization.CategoryID = categoryID;
                        aDopInfoRealization.CRNT = crnt;
                        aDopInfoRealization.PRNT = prnt;
                        aDopInfoRealization.B87PROC = Convert.ToString(reader["B87PROC"]);
                        aDopInfoRealization.B87SUSE = Convert.ToString(reader["B87SUSE"]);
                        aDopInfoRealization.IsStandard = categoryID < 100;
                        field.Realizations.Add(aDopInfoRealization);
                        existsAttributes.Add(crnt, aDopInfoRealization);
                    }
                }
            }
            
            //Синхронизация внутренних фиксированных констант, т.к. в одном случае применялись Имена перечислений, в друг Коды.
            foreach (var attItem in this.AllAttributes)
            {
                // Only string attributes with a DopInfo realization and a list restriction are
                // touched; each value is checked on its own.
                if (attItem.IsString && (attItem.DopInfoRealization != null))
                {
                    var loc = attItem.Restriction as ListRestriction;
                    if ((loc != null) && (loc.List != null))
                    {
                        var items = loc.List;
                        foreach (INamedValue valueItem in items)
                        {
                            if (valueItem.Value != null)
                            {
                                var valueStr = Convert.ToString(valueItem.Value);

                                decimal tmpValue;
                                // A value that is longer than two characters, parses as a decimal
                                // and has a non-empty name is replaced by that name. Example:
                                // value 101 named Red becomes Red, while value 12 stays because it
                                // is only two characters long.
                                if ((valueStr.Length > 2) && decimal.TryParse(valueStr, out tmpValue) && !string.IsNullOrEmpty(valueItem.Name))
                                {
                                    valueItem.Value = valueItem.Name;
                                }
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Заполнение атрибутов
        /// </summary>
        public void FillAttributes3CardF(string xml)
        {
            // Rebuilds the children of one header attribute from an XML list of
            // AnaliticIndicatorMetaData elements. Existing children are matched by Name, new ones
            // are created with a DopInfo realization, and any child the XML does not name stays
            // flagged Deleted.
            XmlDocument doc = new XmlDocument();
            // With no resolver, XmlDocument does not fetch external DTDs or entities while loading
            // the text.
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            XmlNamespaceManager manager = new XmlNamespaceManager(doc.NameTable);
            XmlElement root = doc.DocumentElement;
            XmlNode node = root;

            // The // path finds AnaliticIndicatorMetaData elements at any depth, not only under
            // the root.
            XmlNodeList nodeList = node.SelectNodes("//AnaliticIndicatorMetaData", manager);

            //Ищем родительский аттрибут
            RField parentField = (RField)AllAttributes.FindBySystemName(AttributeSystemName.ArbitraryAttributes3CardFHeader);
            // The header is looked up by system name among all attributes. When it is missing, it
            // is created in this type as a visible, non-standard structure field with system code
            // EXTERNAL_AI_3CARDF.
            if (parentField == null)
            {
                //Создаем рутовый атрибут
                parentField = new RField(this, true);
                parentField.New = true;
                parentField.Name = @"Внешние аналитические признаки для системы 3CardF";
                parentField.IsStandard = false;
                parentField.IsStructure = true;
                parentField.SystemNameCode = @"EXTERNAL_AI_3CARDF";

                parentField.IsVisible = true;
                Attributes.Add(parentField);
            }

            //Если есть, чистим старое
            foreach (IAttribute item in parentField.ChildrenAttributes)
            {
                // Every existing child is first flagged Deleted, and each one named in the XML is
                // revived below. Example: children A, B and C with XML naming B and D leave A and
                // C deleted, B revived and updated, and D created.
                item.Deleted = true;
            }

            //Пробегаем по списку дочерних элементов и добавляем их
            foreach (XmlNode nodeItem in nodeList)
            {
                MCODNamedValue mcodItem;

                bool isOnlyOne = true;
                // Each element needs a Name child, because it is the match key. Renaming an item
                // in the XML therefore creates a new field and leaves the old one deleted.
                XmlNode nodeChild = nodeItem.SelectSingleNode("Name");
                RField field = (RField)parentField.ChildrenAttributes.FindByName(nodeChild.InnerText);
                if (field == null)
                {
                    //добавлям атрибут в список существующих
                    field = new RField(parentField, true);
                    field.New = true;
                    // A new child gets a DopInfo realization marked IsUserCreated and New, with
                    // IsStandard copied from the field.
                    RAttributeDopInfoRealization aDopInfoRealization = new RAttributeDopInfoRealization(field, true);
                    aDopInfoRealization.New = true;
                    aDopInfoRealization.IsStandard = field.IsStandard;
                    aDopInfoRealization.IsUserCreated = true;


                    field.Realizations.Add(aDopInfoRealization);
                    parentField.ChildrenAttributes.Add(field);
                }
                else
                {
                    field.Deleted = false;
                    // A revived field reloads its realizations before its properties are
                    // overwritten from the XML.
                    field.LoadRealizations();
                }


                field.Name = nodeChild.InnerText;
                // IsOnlyOneValue is always set to true. The OnlyOneValue element only drives the
                // list's IsMultiSelection, which defaults to single selection when the element is
                // absent.
                field.IsOnlyOneValue = true;


                nodeChild = nodeItem.SelectSingleNode("Description");
                if (nodeChild != null) field.Description = nodeChild.InnerText;


                nodeChild = nodeItem.SelectSingleNode("Type");
                if (nodeChild != null)
                {
                    // Types other than NUMBER, STRING and DATE, or an empty Type element, leave
                    // the domain unchanged.
                    string sType = (nodeChild.InnerText ?? string.Empty).ToUpper();
                    if (sType == "NUMBER") field.Domain = RDomainPull.NumberDomain;
                    else if (sType == "STRING") field.Domain = RDomainPull.StringDomain;
                    else if (sType == "DATE") field.Domain = RDomainPull.DateDomain;
                }

                nodeChild = nodeItem.SelectSingleNode("OnlyOneValue");
                // Convert.ToBoolean accepts only True or False text, ignoring case and surrounding
                // white space, and throws FormatException for anything else.
                if (nodeChild != null) isOnlyOne = Convert.ToBoolean(nodeChild.InnerText);

                nodeChild = nodeItem.SelectSingleNode("IsMandatory");
                if (nodeChild != null) field.IsMandatory = Convert.ToBoolean(nodeChild.InnerText);

                nodeChild = nodeItem.SelectSingleNode("Hidden");
                if (nodeChild != null) field.IsVisible = !Convert.ToBoolean(nodeChild.InnerText);


                nodeChild = nodeItem.SelectSingleNode("PossibleValues");
                if (nodeChild != null)
                {
                    // A PossibleValues element replaces any earlier restriction with a new list
                    // built from the id and name attributes of each Value child.
                    var loc = new ListRestriction(field);

                    XmlNodeList temp = nodeChild.SelectNodes("Value", manager);
                    foreach (XmlNode tempNode in temp)
                    {
                        mcodItem = new MCODNamedValue(field);

                        XmlNode idNode = tempNode.SelectSingleNode("@id");
                        mcodItem.Value = idNode.Value;
                        XmlNode nameNode = tempNode.SelectSingleNode("@name");
                        mcodItem.Name = nameNode.Value;
                        loc.List.Add(mcodItem);
                    }
                    loc.IsMultiSelection = !isOnlyOne;
                    field.Restriction = loc;
                }
            }

            ResetAllAttributes();
        }

        /// <summary>
        /// Every read goes through GetMethods, so the first read of a saved type queries the
        /// database.
        /// </summary>
        public IMethodCollection Methods { get { return this.GetMethods(); } }

        internal IList<AttributeSelectRealization> GetTableFieldSQLAttributeValue(IAttribute attribute, bool historyMode)
        {
            // Finds the select SQL for an attribute stored in a table column, together with the
            // attributes that share that table realization.
            IList<AttributeSelectRealization> result = new List<AttributeSelectRealization>();
            AttributeSelectRealization loclAttribItem = null;

            foreach (IAttributeRealization item in attribute.Realizations)
            {
                var aRealization = item as RAttributeTableFieldRealization;
                if (aRealization != null)
                {
                    loclAttribItem = new AttributeSelectRealization();
                    if (historyMode)
                    {
                        // historyMode chooses the history select. The type realization must be an
                        // ITypeTableRealization, or the cast throws InvalidCastException.
                        loclAttribItem.SQL = ((ITypeTableRealization) aRealization.TypeRealization).SQLSelectFromHistory;
                    }
                    else
                    {
                        loclAttribItem.SQL = ((ITypeTableRealization) aRealization.TypeRealization).SQLSelect;
                    }
                    loclAttribItem.Attributes = AllAttributes.SelectByTypeRealization(aRealization.TypeRealization);

                    // Only a realization whose select text is not blank is kept, and the loop
                    // stops there, so the list holds at most one entry. Example: a first
                    // realization with empty SQL is passed over, and the second, which has SQL, is
                    // returned alone.
                    if (!string.IsNullOrWhiteSpace(loclAttribItem.SQL))
                    {
                        result.Add(loclAttribItem);
                        break;
                    }

                    
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the lock-and-recheck lazy load shared by the other collections. New types get an
        /// empty collection without a query.
        /// </summary>
        private RMethodCollection GetMethods()
        {
            RMethodCollection localResult = this.m_Methods;
            if (localResult == null)
            {
                using (this.Lock())
                {
                    localResult = this.m_Methods;
                    if (localResult == null)
                    {
                        localResult = new RMethodCollection();
                        if (!this.New)
                        {
                            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                            {
                                RMethodsLoadService loadService = new RMethodsLoadService(this.ID);

                                using (IRDataReader reader = loadService.GetDataReader(provider))
                                {
                                    RMethod method;
                                    while (reader.Read() == true)
                                    {
                                        method = new RMethod(this, this.IsEditMode);
                                        method.Load(reader);
                                        localResult.Add(method);
                                    }
                                }
                            }
                        }
                        m_Methods = localResult;
                    }
                }
            }
            return localResult;
        }

        /// <summary>
        /// IsContainsAbstractFields is always false here, so the returned collection holds this
        /// type alone.
        /// </summary>
        public ITypeCollection GetNearestChildTypesNoContainsVirtualFields()
        {
            RTypeCollection result = new RTypeCollection();
            this.GetChildren();
            if (!this.IsContainsAbstractFields)
            {
                result.Add(this);
            }
            return result;
        }

        /// <summary>
        /// Delegates to the parameterless overload.
        /// </summary>
        public RType CreateNewInheritedType(IRSaveProvider pConnection)
        {
            return this.CreateNewInheritedType();
        }

        /// <summary>
        /// Builds a new, unsaved type that inherits from this one. TypeID, class name, assembly,
        /// description and flags are copied, and ParentTypeID points at this type's ID.
        /// </summary>
        protected override RMetadataObject VirtCreateInheritedCopyFor(RMetadataObject dest)
        {
            RType result = new RType();
            result.New = true;
            result.SetTypeID(this.TypeID);
            result.ParentTypeID = (long)this.ID;
            result.ClassName = this.ClassName;
            result.Assembly = this.Assembly;
            // The name gets a _1 suffix, so a type named Invoice yields Invoice_1.
            result.Name = this.Name + "_1";
            result.Description = this.Description;
            result.Flags = this.Flags;

            // The standard flag carries over only when the environment is in debug mode; otherwise
            // the copy is always non-standard.
            if (REnvironment.Current.IsDebug)
            {
                result.IsStandard = this.IsStandard;
            }
            else
            {
                result.IsStandard = false;
            }

            // Each part copies itself into result. Reading ApplicationStates, Methods, Transitions
            // and the rule collections here loads them from the database for a saved type.
            foreach (RTypeRealization item in this.Realizations)
            {
                item.CreateInheritedCopyFor(result);
            }
            foreach (RField item in this.Attributes)
            {
                item.CreateInheritedCopyFor(result);
            }
            foreach (RState item in this.ApplicationStates)
            {
                item.CreateInheritedCopyFor(result);
            }
            foreach (RMethod item in this.Methods)
            {
                item.CreateInheritedCopyFor(result);
            }
            foreach (RTransition item in this.Transitions)
            {
                item.CreateInheritedCopyFor(result);
            }
            foreach (ValidationRule item in this.ValidationRules)
            {
                item.CreateInheritedCopyFor(result);
            }
            foreach (AuditRule item in this.AuditRules)
            {
                item.CreateInheritedCopyFor(result);
            }
            return result;
        }

        /// <summary>
        /// Passes this type as the destination; the copy comes back through
        /// VirtCreateInheritedCopyFor and is cast to RType.
        /// </summary>
        public RType CreateNewInheritedType()
        {
            RType result = (RType)this.CreateInheritedCopyFor(this);
            return result;
        }

        /// <summary>
        /// No conflicts are reported for a type; the list is always empty.
        /// </summary>
        public override System.Collections.Generic.List<ConflictStruct> GetConflicts()
        {
            List<ConflictStruct> result = new List<ConflictStruct>();
            return result;
        }
        #endregion
    }
}
