/*
 * Implements a validation rule whose check is a condition tree, stored as a separate object and
 * linked through ExternalObjectID. A tree provider and the tree are each built lazily under
 * SyncObject. The provider is fed this rule's attribute variables and its ValidationRuleResults,
 * and the rule passes on or filters the provider's data through IConditionBuilderDataProvider. On
 * save the tree is saved first and its id is copied into ExternalObjectID before the base save
 * runs. CheckObject collects the values of the tree's variables from the checked object and
 * executes the tree. Each returned result becomes an error, warning or info message, with
 * [attribute] placeholders filled in.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Localization;
using QUARATOR.Unity;
using QUARATOR.Unity.Core;
using QUARATOR.TypeManager;

namespace QUARATOR.Core.Metadata.ValidationRule
{
    internal class TreeConditionValidationRule : ValidationRule, ITreeConditionValidationRule, IConditionBuilderDataProvider
    {
        /// <summary>
        /// Created on first use by GetTreeProvider and cleared only when an inherited copy is made,
        /// so refreshes and XML loads keep the provider and the ExternalObjectID it was initialized
        /// with.
        /// </summary>
        private IConditionBuilderDataProvider m_TreeProvider;
        /// <summary>
        /// Cached tree; null means not built yet. GetConditionTree fills it; the setter, XML load
        /// and merge replace it; OnRefresh and inherited copies clear it.
        /// </summary>
        private IConditionTree m_ConditionTree;
        /// <summary>
        /// Cached result of Virt_GetAvailableVariables; ResetAvailableVariables clears it so the
        /// next read rebuilds it.
        /// </summary>
        private System.Collections.Generic.ICollection<IVariableDescription> m_AvailableVariables;


        /// <summary>
        /// Инициализирует новый экземпляр класса.
        /// </summary>
        /// <remarks>
        /// Метод должен вызываться только там где смотрим правило проверки для типа метаданных.
        /// </remarks>
        internal TreeConditionValidationRule(IType typeDecl, bool editMode)
            : base(typeDecl, editMode)
        {
            // Every constructor subscribes this handler, so IsStandard changes reach an unsaved
            // tree whichever way the rule was created.
            PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(TreeConditionValidationRule_PropertyChanged);
        }

        internal TreeConditionValidationRule(IAttribute attribute, bool editMode)
            : base(attribute, editMode)
        {
            PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(TreeConditionValidationRule_PropertyChanged);
        }

        internal TreeConditionValidationRule(decimal id, bool editMode)
            : base(id, editMode)
        {
            PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(TreeConditionValidationRule_PropertyChanged);
        }

        private void TreeConditionValidationRule_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The property name is compared case-insensitively. Only a tree that is still New
            // follows the rule's IsStandard; a persisted tree keeps its own flag.
            if (string.Compare(e.PropertyName, "IsStandard", true) == 0
                && m_ConditionTree != null && ((IBaseObject)m_ConditionTree).New)
            {
                m_ConditionTree.IsStandard = IsStandard;
            }
        }

        protected override void Initialize()
        {
            base.Initialize();
            SetTypeID(RObjectStandardTypes.ValidationRuleConditionTree);
        }

        private IConditionBuilderDataProvider GetTreeProvider()
        {
            // Double-checked locking: the first read is lock-free, and the re-read under
            // SyncObject ensures only one thread resolves and initializes the provider.
            IConditionBuilderDataProvider result = m_TreeProvider;
            if (result == null)
            {
                lock (SyncObject)
                {
                    result = m_TreeProvider;
                    if (result == null)
                    {
                        // The stored tree id is passed only for rules not loaded from XML; for
                        // those, 0 is passed and VirtLoadFromXML fills the provider's tree from
                        // the XML node instead.
                        long extobjID = 0;
                        if (!IsLoadedFromXml)
                        {
                            extobjID = ExternalObjectID;
                        }
                        ITreeProvider treeProvider = ServiceLocator.Instance.Resolve<ITreeProvider>();
                        // The provider receives the private AvailableVariables (domain
                        // attributes), AvailableObjects (ValidationRuleResults) and
                        // AvailableFunctions (null here), read at this moment.
                        treeProvider.Init(string.Empty, extobjID, AvailableVariables, AvailableObjects, AvailableFunctions, RDomainPull.ObjectDomain, false, 0);
                        // With 'as', a resolved service that does not implement
                        // IConditionBuilderDataProvider yields null; the field then stays null,
                        // the next call resolves again, and callers skip their work on a null
                        // provider.
                        m_TreeProvider = treeProvider as IConditionBuilderDataProvider;
                        result = m_TreeProvider;
                    }
                }
            }

            return result;
        }

        private IConditionBuilderDataProvider ConditionTreeProvider
        {
            get
            {
                return GetTreeProvider();
            }
        }

        /// <summary>
        /// Reading builds the tree lazily through GetConditionTree, so the result can still be null
        /// when there is no stored id and the rule is not in edit mode.
        /// </summary>
        public IConditionTree ConditionTree
        {
            get
            {
                return GetConditionTree();
            }
            set
            {
                m_ConditionTree = value;
                // The link id follows the assigned tree. For example, assigning a tree with ID 42
                // sets ExternalObjectID to 42, and assigning null sets it to 0.
                ExternalObjectID = m_ConditionTree != null ? (long)m_ConditionTree.ID : 0;

                this.NotifyPropertyChanged(() => ConditionTree);
            }
        }

        #region IConditionBuilderDataProvider Members

        IConditionTree IConditionBuilderDataProvider.ConditionTree
        {
            get { return ConditionTree; }
        }

        /// <summary>
        /// Only passed to the provider's Init, which therefore gets no functions from this rule.
        /// </summary>
        private System.Collections.Generic.ICollection<IFunctionDescription> AvailableFunctions
        {
            get
            {
                return null;
            }
        }
        /// <summary>
        /// Returns a new list holding only the provider's functions whose Tags have the
        /// ExpressionBuilder bit. The list is empty rather than null when there is no provider.
        /// </summary>
        System.Collections.Generic.ICollection<IFunctionDescription> IConditionBuilderDataProvider.AvailableFunctions
        {
            get
            {
                System.Collections.Generic.ICollection<IFunctionDescription> result = new System.Collections.Generic.List<IFunctionDescription>();

                IConditionBuilderDataProvider provider = ConditionTreeProvider;
                if (provider != null)
                {
                    foreach (IFunctionDescription function in provider.AvailableFunctions)
                    {
                        if (function.Tags.BitGet(FunctionTags.ExpressionBuilder))
                        {
                            result.Add(function);
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Коллекция переменных, используемых при построении условий
        /// </summary>
        private System.Collections.Generic.ICollection<IVariableDescription> AvailableVariables
        {
            get
            {
                // Computed once and then reused until ResetAvailableVariables clears the cache.
                if (m_AvailableVariables == null)
                {
                    m_AvailableVariables = Virt_GetAvailableVariables();
                }

                return m_AvailableVariables;
            }
        }
        /// <summary>
        /// Unlike functions, the provider's variables are passed through unfiltered, and the result
        /// is null when there is no provider.
        /// </summary>
        System.Collections.Generic.ICollection<IVariableDescription> IConditionBuilderDataProvider.AvailableVariables
        {
            get
            {
                System.Collections.Generic.ICollection<IVariableDescription> result = null;

                IConditionBuilderDataProvider provider = ConditionTreeProvider;
                if (provider != null)
                {
                    result = provider.AvailableVariables;
                }

                return result;
            }
        }

        protected override QUARATOR.TypeManager.RMetadataObject VirtCreateInheritedCopyFor(QUARATOR.TypeManager.RMetadataObject dest)
        {
            // The copy made by the base for dest has its caches cleared so it does not reuse this
            // rule's provider, tree or variables.
            TreeConditionValidationRule result = (TreeConditionValidationRule)base.VirtCreateInheritedCopyFor(dest);
            result.m_TreeProvider = null;
            result.m_ConditionTree = null;
            result.m_AvailableVariables = null;
            // The copy's tree is built eagerly, from the copy's own ExternalObjectID and edit
            // mode.
            result.GetConditionTree();
            return result;
        }

        protected override void VirtCreateNewAsCopy()
        {
            // The rule is loaded first so ConditionTree reflects the stored rule before it is
            // copied.
            if (!IsLoaded)
            {
                Load();
            }

            QUARATOR.Common.RObject tree = ConditionTree as QUARATOR.Common.RObject;
            if (tree != null)
            {
                // The tree becomes a new object as well, so saving the copy writes a separate tree
                // and VirtSave stores the new tree's id.
                tree.CreateNewAsCopy();
            }

            New = true;
            // The copy is renamed, for example "Positive" becomes "Positive_1".
            Name += "_1";
        }

        /// <summary>
        /// Получает коллекцию переменных для построения дерева проверки
        /// </summary>
        /// <returns></returns>
        protected virtual System.Collections.Generic.ICollection<IVariableDescription> Virt_GetAvailableVariables()
        {
            // Takes every attribute of the type, sorted by name, and keeps those with IsHasDomain;
            // the attributes themselves serve as the variable descriptions. Subclasses override
            // this method to offer other variables.
            ObservableCollection<IVariableDescription> variables = new System.Collections.ObjectModel.ObservableCollection<IVariableDescription>();
            var allAttribute = TypeDeclaration.AllAttributes;
            foreach (var attribute in allAttribute.OrderBy(p => p.Name))
            {
                if (attribute.IsHasDomain)
                {
                    variables.Add(attribute);
                }
            }

            return variables;
        }


        private System.Collections.Generic.ICollection<IBDObjectReference> AvailableObjects
        {
            get
            {
                // Conditions select from this rule's ValidationRuleResults. Execute returns
                // references whose IDs FillErrorCollection matches back to these results.
                return ValidationRuleResults;
            }
        }
        System.Collections.Generic.ICollection<IBDObjectReference> IConditionBuilderDataProvider.AvailableObjects
        {
            get
            {
                System.Collections.Generic.ICollection<IBDObjectReference> result = null;

                IConditionBuilderDataProvider provider = ConditionTreeProvider;
                if (provider != null)
                {
                    result = provider.AvailableObjects;
                }

                return result;
            }
        }

        /// <summary>
        /// No lower bound on selected objects, and null means no upper bound either.
        /// </summary>
        int IConditionBuilderDataProvider.MinObjectCount
        {
            get { return 0; }
        }

        int? IConditionBuilderDataProvider.MaxObjectCount
        {
            get { return null; }
        }
        #endregion

        private IConditionTree GetConditionTree()
        {
            // Same double-checked locking as GetTreeProvider.
            IConditionTree result = m_ConditionTree;
            if (result == null)
            {
                lock (SyncObject)
                {
                    result = m_ConditionTree;
                    if (result == null)
                    {
                        IConditionBuilderDataProvider provider = ConditionTreeProvider;
                        if (provider != null)
                        {
                            // With a stored id, the provider's tree is used. If the rule is new,
                            // the tree is marked New too.
                            if (ExternalObjectID != 0L)//если есть идентификатор условия, то формируем его
                            {
                                result = provider.ConditionTree;
                                if (New)
                                {
                                    ((IBaseObject)result).New = this.New;
                                }
                            }
                            else if (IsEditMode)
                            {
                                // Without a stored id, a tree is created only in edit mode. It is
                                // marked New and takes the rule's IsStandard; outside edit mode
                                // the result stays null.
                                result = provider.ConditionTree;
                                ((IBaseObject)result).New = true;
                                result.IsStandard = this.IsStandard;//В случае если редактируем список проверок, то формируем условие как стандартное принудительно
                            }
                            // A null result is stored as null, so the next read tries again.
                            m_ConditionTree = result;
                        }
                    }
                }
            }

            return result;
        }

        protected override void OnRefresh()
        {
            base.OnRefresh();
            // The tree is rebuilt on next access from the refreshed ExternalObjectID; the provider
            // itself is kept.
            m_ConditionTree = null;
            ResetAvailableVariables();
        }

        [XmlIgnore]
        public virtual bool IsReportRule
        {
            // False for this rule; subclasses may override it.
            get { return false; }
        }

        protected void ResetAvailableVariables()
        {
            // Raises a change notification so that bound views read the variable list again.
            m_AvailableVariables = null;
            this.NotifyPropertyChanged(() => AvailableVariables);
        }

        protected override void VirtLoadFromXML(XmlNode node)
        {
            base.VirtLoadFromXML(node);

            // Only a non-empty ConditionTree child element is read. Its first child is the
            // serialized tree, which is the same shape that VirtAppendToXML writes.
            XmlNode conditionNode = node.SelectSingleNode("ConditionTree");
            if (conditionNode != null && !string.IsNullOrWhiteSpace(conditionNode.InnerText))
            {
                // The provider's tree object is filled from XML, then given this rule's objects
                // and variables before it becomes the cached tree.
                IConditionTree tree = ConditionTreeProvider.ConditionTree;
                (tree as QUARATOR.Common.RBaseObject).LoadFromXML(conditionNode.FirstChild);
                tree.AvailableObjects = AvailableObjects;
                tree.AvailableVariables = AvailableVariables;
                m_ConditionTree = tree;
            }
        }

        protected override void VirtMerge(IBaseObject source, MergeMode mode)
        {
            base.VirtMerge(source, mode);

            // The source must be a TreeConditionValidationRule; any other type makes the cast
            // throw InvalidCastException.
            TreeConditionValidationRule src = (TreeConditionValidationRule)source;
            IConditionTree tree = GetConditionTree();
            // If this rule has no tree or only an unsaved one, the source tree object is taken
            // over by reference, and its id with it.
            if (tree == null || ((IBaseObject)tree).New)
            {
                this.ConditionTree = src.ConditionTree;
            }
            else
            {
                // A persisted tree is dropped when the source has none, which also sets
                // ExternalObjectID to 0 through the setter. Otherwise the source tree is merged
                // into this tree in place, keeping this tree's id.
                if (src.ConditionTree == null)
                {
                    this.ConditionTree = null;
                }
                else
                {
                    (m_ConditionTree as QUARATOR.Common.RObject).Merge(src.ConditionTree, mode);
                }
            }
        }

        protected override XmlNode VirtAppendToXML(XmlNode parent)
        {
            XmlDocument doc = parent.OwnerDocument;
            XmlNode result = base.VirtAppendToXML(parent);
            // Reading ConditionTree may create the tree through the provider; the ConditionTree
            // element is written only when a tree results.
            IConditionTree tree = this.ConditionTree;
            if (tree != null)
            {
                XmlElement conditionNode = doc.CreateElement("ConditionTree");
                result.AppendChild(conditionNode);
                (tree as QUARATOR.Common.RBaseObject).AppendToXML(conditionNode);
            }

            return result;
        }

        /// <summary>
        /// Генерит XML содержащий для интерфейса
        /// </summary>
        /// <returns></returns>
        protected override System.Xml.XmlDocument GetXMLDocument()
        {
            System.Xml.XmlDocument result = null;
            // Returns null when the rule has no results; otherwise it returns a ValidationRuleInfo
            // root holding each result's XML.
            if (ValidationRuleResults.Count > 0)
            {
                result = new System.Xml.XmlDocument();
                System.Xml.XmlElement root = result.CreateElement("ValidationRuleInfo");
                result.AppendChild(root);
                foreach (ValidationRuleResult res in ValidationRuleResults)
                {
                    res.AppendToXML(root);
                }
            }
            return result;
        }

        [XmlIgnore]
        public override bool NeedToSave
        {
            get
            {
                // The rule needs saving if the base says so or an already built tree does. The
                // field is read rather than the property, so an unbuilt tree is not created here.
                bool result = base.NeedToSave;
                if (!result)
                {
                    if (m_ConditionTree != null)
                    {
                        result = ((IBaseObject)m_ConditionTree).NeedToSave;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// True only if every attribute the tree uses is realized as a C# property or as additional
        /// info. The first attribute with neither realization stops the loop, and an empty list
        /// yields true.
        /// </summary>
        private bool IsCanValidateBeforeSaving()
        {
            bool result = true;
            var attributes = GetDependsFromAttributes();
            foreach (var attr in attributes)
            {
                if (!attr.IsHasCSharpPropertyRealization
                    && !attr.IsHasDopInfoRealization)
                {
                    result = false;
                    break;
                }
            }

            return result;
        }

        public override bool IsCheckBeforeSavingDynamic
        {
            get
            {
                // A pre-save check requested by the base is kept only when every dependent
                // attribute can be read before saving.
                bool result = base.IsCheckBeforeSavingDynamic;
                if (result)
                {
                    result = IsCanValidateBeforeSaving();
                }


                return result;
            }
        }

        public override bool IsCheckAfterSavingDynamic
        {
            get
            {
                // A pre-save check that cannot run is moved to after saving. For example, base
                // before=true and after=false, with one dependent attribute lacking both
                // realizations, gives before=false and after=true.
                bool result = base.IsCheckAfterSavingDynamic;
                if (!result)
                {
                    result = base.IsCheckBeforeSavingDynamic;
                    if (result)
                    {
                        result = !IsCanValidateBeforeSaving();
                    }
                }

                return result;
            }
        }

        private System.Collections.Generic.ICollection<IAttribute> GetDependsFromAttributes()
        {
            System.Collections.Generic.List<IAttribute> result = new System.Collections.Generic.List<IAttribute>();

            // Without a stored tree id, no dependent attributes are reported.
            if (ExternalObjectID != 0)
            {
                IConditionTree condition = null;
                condition = ConditionTree;
                if (!condition.IsLoaded)
                {
                    condition.Load();
                }
                if (condition != null)
                {
                    // Variable names used in the Mandatory script language are resolved against
                    // the type's attributes by any name. Names that match nothing are skipped.
                    System.Collections.Generic.ICollection<string> variables = condition.GetUsingVariableNames(LanguagesOfScript.Mandatory);
                    if (variables != null)
                    {
                        IAttribute attr = null;
                        foreach (string attributeName in variables)
                        {
                            attr = TypeDeclaration.AllAttributes.FindByAnyName(attributeName);
                            if (attr != null)
                            {
                                result.Add(attr);
                            }
                        }
                    }
                }
            }

            return result;
        }

        #region Check Methods

        public override QUARATOR.Core.IErrorCollection CheckObject(QUARATOR.Business.Core.IObjectReference obj, QUARATOR.Common.IRSaveProvider provider)
        {
            // A disabled rule throws instead of returning an empty result.
            if (!IsEnabled)
            {
                throw new System.InvalidOperationException(string.Format("Правило проверки {0}, '{1}' отключено", (long)ID, Name));
            }

            // Errors from the base check start the collection, and tree results are appended to
            // it.
            IErrorCollection result = base.CheckObject(obj, provider);

            if (ExternalObjectID != 0)
            {
                IConditionTree condition = null;
                try
                {
                    condition = ConditionTree;
                    if (!condition.IsLoaded)
                    {
                        // The tree is loaded through the caller's save provider.
                        condition.Load(provider);
                    }
                }
                catch (QUARATOR.Common.RGeneralException)
                {
                    // Only RGeneralException is turned into a "tree not found" error, after which
                    // execution is skipped; other exceptions propagate.
                    result.Add(new RError("TEXT", string.Format("Не найдено дерево проверки с идентификатором {0} для правила проверки '{1}' в типе метаданных '{2}'", System.Convert.ToInt64(ExternalObjectID), Name, TypeDeclaration.Name)));
                    condition = null;
                }

                if (condition != null)
                {
                    System.Collections.Generic.ICollection<string> variables = condition.GetUsingVariableNames(LanguagesOfScript.Mandatory);
                    // This flag limits the reload to at most once per call. The first table-field
                    // attribute (without a C# property) that gets refreshed or loaded turns it
                    // off.
                    bool loadProperties = true;
                    System.Collections.Generic.IList<INamedValue> namedValues = new System.Collections.Generic.List<INamedValue>();
                    IAttributeValue attributeValue = null;                    
                    AttributeUserValue userValue;
                    foreach (string attributeName in variables)
                    {
                        attributeValue = null;
                        if (obj.TryGetValue(attributeName, out attributeValue))
                        {
                            if (!attributeValue.Attribute.IsHasCSharpPropertyRealization && attributeValue.Attribute.IsHasTableFieldRealization)
                            {
                                if (loadProperties)
                                {
                                    // Such values are cast to AttributeUserValue. An unchanged
                                    // value is refreshed. A changed value is reloaded from the
                                    // provider only when the rule runs after saving; otherwise the
                                    // unsaved value is used and the flag stays on.
                                    userValue = (AttributeUserValue)attributeValue;
                                    if (!userValue.NeedToSave)
                                    {
                                        attributeValue.Refresh();
                                        loadProperties = false;
                                    }
                                    else if (IsCheckAfterSavingDynamic)
                                    {
                                        userValue.Load(provider);
                                        loadProperties = false;
                                    }
                                }
                            }

                            // The value is passed under the name as the tree uses it, not under
                            // the attribute's own name.
                            QUARATOR.Core.NamedValue namedValue = new QUARATOR.Core.AttributeNamedValue(attributeValue.Attribute, attributeValue.Value, attributeName);
                            namedValues.Add(namedValue);
                        }
                        else
                        {
                            // A variable missing from the object is reported, but the tree still
                            // executes with the values that were found.
                            result.Add(new RError(null, string.Format("В правиле проверок '{0}' используется атрибут '{1}', который не найден среди атрибутов типа '{2}'", Name, attributeName, TypeDeclaration.Name)));
                        }
                    }
                    {
                        // Execute returns references to the ValidationRuleResults entries that the
                        // condition selected, and each one becomes a message.
                        System.Collections.Generic.ICollection<IBDObjectReference> selectedObjects = condition.Execute(provider, namedValues);
                        result.AddRange(FillErrorCollection(obj, selectedObjects));
                    }
                }
            }

            return result;
        }

        #endregion

        /// <summary>
        /// For each selected reference, finds the ValidationRuleResult with the same ID; unknown
        /// IDs add nothing. Its SerializedParameters serve as the message template. Placeholders
        /// built from each attribute's ShortName and Name in square brackets are replaced by the
        /// object's value, or by an empty string when the object has no value.
        /// </summary>
        protected QUARATOR.Core.IErrorCollection FillErrorCollection(IObjectReference businessObject, ICollection<IBDObjectReference> selectedObjects)
        {
            RErrorCollection errorCollection = new RErrorCollection();
            IAttributeCollection attributes = (businessObject.MetadataObject as IMetadataType).AllAttributes;
            ValidationRuleResult validationResult;
            string errorText, format;
            object value;
            IAttributeValue attributeValue;
            foreach (var item in selectedObjects)
            {
                decimal resultID = item.ID;
                validationResult = (ValidationRuleResult)ValidationRuleResults.FirstOrDefault(p => p.ID == resultID);
                if (validationResult != null)
                {
                    errorText = validationResult.SerializedParameters;
                    foreach (var attribute in attributes)
                    {
                        format = null;
                        if (!string.IsNullOrWhiteSpace(attribute.ShortName))
                        {
                            format = "[" + attribute.ShortName + "]";
                            if (errorText.IndexOf(format, System.StringComparison.InvariantCultureIgnoreCase) >= 0)
                            {
                                value = null;

                                attributeValue = null;
                                if (businessObject.TryGetValue(attribute, out attributeValue) && attributeValue != null)
                                {
                                    value = attributeValue.Value;
                                }

                                if (value != null)
                                {
                                    errorText = errorText.Replace(format, value.ToString());
                                }
                                else
                                {
                                    errorText = errorText.Replace(format, string.Empty);
                                }
                            }
                        }

                        // For example, the template "Amount [Amount] too big" with Amount = 500
                        // becomes "Amount 500 too big".
                        format = "[" + attribute.Name + "]";
                        if (errorText.IndexOf(format, System.StringComparison.InvariantCultureIgnoreCase) >= 0)
                        {
                            value = null;
                            attributeValue = null;
                            if (businessObject.TryGetValue(attribute, out attributeValue) && attributeValue != null)
                            {
                                value = attributeValue.Value;
                            }

                            if (value != null)
                            {
                                errorText = errorText.Replace(format, value.ToString());
                            }
                            else
                            {
                                errorText = errorText.Replace(format, string.Empty);
                            }
                        }
                    }
                    // Error, Warning and Info map to RError, RWarning and RInfoMessage; any other
                    // level adds nothing.
                    switch ((ErrorLevel)validationResult.ErrorLevel)
                    {
                        case ErrorLevel.Error:
                            errorCollection.Add(new RError(validationResult.ErrorCode, errorText));
                            break;
                        case ErrorLevel.Warning:
                            errorCollection.Add(new RWarning(validationResult.ErrorCode, errorText));
                            break;
                        case ErrorLevel.Info:
                            errorCollection.Add(new RInfoMessage(validationResult.ErrorCode, errorText));
                            break;
                    }
                }
            }
            return errorCollection;
        }

        protected override void VirtOnRollback()
        {
            base.VirtOnRollback();

            object oldVlue = null;
            // On rollback, ExternalObjectID is restored from the value kept in DynamicProperties
            // under that key, which reverses an id written by VirtSave or the setter. Nothing
            // happens if the entry is absent or null.
            if (DynamicProperties.TryGetValue("ExternalObjectID", out oldVlue) && oldVlue != null)
            {
                ExternalObjectID = System.Convert.ToInt64(oldVlue);
            }
        }

        protected override void VirtSave(QUARATOR.Common.IRSaveProvider pConnection)
        {
            // Only a tree that has been built is saved. It is saved before the rule, so its id is
            // copied into ExternalObjectID before base.VirtSave runs.
            if (m_ConditionTree != null)
            {
                QUARATOR.Common.RObject tree = (QUARATOR.Common.RObject)m_ConditionTree;
                // A persisted tree that is not loaded is loaded through the same connection before
                // it is renamed and saved.
                if (!tree.IsLoaded && !tree.New)
                {
                    tree.Load(pConnection);
                }
                // A new rule always saves its tree as a new object, for example after
                // VirtCreateNewAsCopy.
                if (New)
                {
                    tree.New = true;
                }
                if (tree.New)
                {
                    m_ConditionTree.IsStandard = IsStandard;
                }
                if (Attribute != null)
                {
                    // The tree is named after its owner. For example, type "Order", attribute
                    // "Amount" and rule "Positive" give "Order.Amount.Positive"; without an
                    // attribute the name is "Order.Positive".
                    tree.Name = TypeDeclaration.Name + "." + Attribute.Name + "." + this.Name;
                }
                else
                {
                    tree.Name = TypeDeclaration.Name + "." + this.Name;
                }
                // When only the tree changed on an existing, unchanged rule, a modify event is set
                // for the type declaration, so a change confined to the tree is still reported
                // against the type.
                if (!New && !Changed && tree.NeedToSave)
                {
                    SetEvent_ModifyObject(pConnection, TypeDeclaration);
                }
                tree.Save(pConnection);

                ExternalObjectID = (long)m_ConditionTree.ID;
            }

            base.VirtSave(pConnection);
        }

        protected override void VirtDelete(QUARATOR.Common.IRSaveProvider pConnection)
        {
            // The tree is deleted before the rule. Reading it through the getter may build it
            // first.
            if (ConditionTree != null)
            {
                ConditionTree.Delete(pConnection);
            }
            base.VirtDelete(pConnection);
        }
    }

}
