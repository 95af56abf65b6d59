/*
 * Base for metadata objects (types, attributes, realizations, rules and restrictions) owned by
 * another object, adding creation by type code or XML element name, name validation, XML load and
 * save, and the standard-object rules. CreateMetadataObject reads an XML node's TypeID or element
 * name, picks a CLR type and invokes a matching constructor through reflection.
 * LoadMetadataObjectsFromFile builds objects from a Types document and merges each into an
 * existing type or saves it as new. All of them are then saved in one transaction. Loading marks
 * an object as XML-loaded, which makes it report as new and lets subclass setters relax their
 * checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core.Metadata;
using Audit = QUARATOR.Core.Metadata.Audit;
using AccessRestriction = QUARATOR.Core.Metadata.AccessRestriction;
using ValidationRule = QUARATOR.Core.Metadata.ValidationRule;
using ValueRestriction = QUARATOR.Core.Metadata.ValueRestriction;

namespace QUARATOR.TypeManager
{
    public abstract class RMetadataObject : ROwnedObject, IMetadataObject
    {
        /// <summary>
        /// Keys into the per-instance field storage of the base object; the XML-loaded flag and the
        /// GUID live there rather than in plain fields.
        /// </summary>
        private static readonly object KEY_ISLOADEDFROMXML = new object();
        private static readonly object KEY_GUID = new object();

        private bool m_IsLoadedFromXML
        {
            get { return GetFieldBool(KEY_ISLOADEDFROMXML); }
            set { SetFieldBool(KEY_ISLOADEDFROMXML, value); }
        }

        private string m_Guid
        {
            get { return GetField<string>(KEY_GUID); }
            set { SetFieldString(KEY_GUID, value); }
        }

        protected RMetadataObject(IObject parentObject) : base(parentObject)
        {
        }

        protected RMetadataObject(IObject parentObject, bool editMode) : base(parentObject, editMode)
        {
        }

        protected RMetadataObject(bool editMode) : base(null, editMode)
        {
        }

        /// <summary>
        /// Passing null binds to the params array itself, so no constructor arguments are given and
        /// the parameterless constructor, public or not, is used.
        /// </summary>
        internal static RMetadataObject CreateMetadataObject(XmlNode node)
        {
            return CreateMetadataObject<RMetadataObject>(node, null);
        }

        internal static T CreateMetadataObject<T>(XmlNode node, params object[] parameters) where T : RBaseObject
        {
            T result = default(T);

            if (node == null)
                throw new ArgumentNullException("node");

            // A missing or blank TypeID falls back to the element name; a non-numeric TypeID makes
            // int.Parse throw.
            XmlNode typeIDNode = node.SelectSingleNode("TypeID");
            RObjectStandardTypes typeID = 0;
            if (typeIDNode != null && !string.IsNullOrWhiteSpace(typeIDNode.InnerText))
            {
                int iTypeID = int.Parse(typeIDNode.InnerText);
                typeID = (RObjectStandardTypes) iTypeID;
            }

            if (typeID != 0)
            {
                result = CreateMetadataObject<T>(typeID, parameters);
            }
            else
            {
                Type type = null;
                // Only these upper-cased element names are recognized without a TypeID; any other
                // name yields null, and the caller then skips the node.
                string nodeName = node.Name.ToUpper();

                if (nodeName == "LISTRESTRICTION")
                    type = typeof (ValueRestriction.ListRestriction);
                if (nodeName == "REPORTRESTRICTION")
                    type = typeof (ValueRestriction.ReportRestriction);
                if (nodeName == "SQLRESTRICTION")
                    type = typeof (ValueRestriction.SQLRestriction);
                if (nodeName == "RANGERESTRICTION")
                    type = typeof (ValueRestriction.RangeRestriction);
                if (nodeName == "MASKEDVALUERESTRICTION")
                    type = typeof (ValueRestriction.MaskedValueRestriction);
                if (nodeName == "REGEXVALUERESTRICTION")
                    type = typeof (ValueRestriction.RegexValueRestriction);
                if (nodeName == "EDITORVALUERESTRICTION")
                    type = typeof (ValueRestriction.EditorValueRestriction);
                if (nodeName == "TREECONDITIONATTRIBUTEPROPERTYMODIFIER")
                    type = typeof (AccessRestriction.TreeConditionAttributePropertyModifier);
                
                if (type != null)
                    result = CreateMetadataObject<T>(type, parameters);
            }

            return result;
        }

        internal static T CreateMetadataObject<T>(RObjectStandardTypes metadataObjectTypeID, params object[] parameters)
            where T : RBaseObject
        {
            T result = default(T);

            var typeID = metadataObjectTypeID;
            Type type = null;
            // Unlisted type codes leave type null, so null is returned; two different codes both
            // map to RType.
            switch ((long) typeID)
            {
                case (long) RObjectStandardTypes.AgreementMetadataType:
                    type = typeof (RAgreeType);
                    break;
                case (long) RObjectStandardTypes.BaseMetaDataObject:
                case (long) RObjectStandardTypes.MetadataType:
                    type = typeof (RType);
                    break;
                case (long) RObjectStandardTypes.BaseDBTableMetaDataType:
                    type = typeof (RBaseDBTableType);
                    break;
                case (long) RObjectStandardTypes.TypeTableReal:
                    type = typeof (RTypeTableRealization);
                    break;
                case (long) RObjectStandardTypes.TypeHistoryReal:
                    type = typeof (RTypeHistoryRealization);
                    break;
                case (long) RObjectStandardTypes.MetaDataTypes_States:
                    type = typeof (RState);
                    break;
                case (long) RObjectStandardTypes.MetaDataTypes_Methods:
                    type = typeof (RMethod);
                    break;
                case (long) RObjectStandardTypes.MetaDataTypes_Transitions:
                    type = typeof (RTransition);
                    break;
                case (long) RObjectStandardTypes.MetaDataTypes_ConditionValidationRule:
                    type = typeof (ValidationRule.TreeConditionValidationRule);
                    break;
                case (long) RObjectStandardTypes.MetaDataTypes_ReportConditionValidationRule:
                    type = typeof (ValidationRule.TreeCondtionReportBasedValidationRule);
                    break;
                case (long) RObjectStandardTypes.MetaDataTypes_Attributes:
                    type = typeof (RField);
                    break;
                case (long) RObjectStandardTypes.MetaDataTypes_Indikator:
                    type = typeof (Indikator);
                    break;
                case (long) RObjectStandardTypes.AttributeTypicalLinkMetadata:
                    type = typeof (RAttributeTypicalLink);
                    break;
                case (long) RObjectStandardTypes.Type_TableColumnsMetadataType:
                    type = typeof (RAttributeTableFieldRealization);
                    break;
                case (long) RObjectStandardTypes.Type_DopInfoMetadataType:
                    type = typeof (RAttributeDopInfoRealization);
                    break;
                case (long) RObjectStandardTypes.MetaDataTypes_Audit:
                    type = typeof (Audit.AuditRule);
                    break;
                case (long) RObjectStandardTypes.Type_PropertyMetadataType:
                    type = typeof (RAttributeCSharpTypePropertyRealization);
                    break;
            }
            if (type != null)
                    result = CreateMetadataObject<T>(type, parameters);

            return result;
        }

        internal static T CreateMetadataObject<T>(Type metadataObjectType, object[] parameters) where T : RBaseObject
		{
            T result = default(T);

            if (metadataObjectType != null)
            {
                // Constructor lookup uses the runtime types of the arguments, so each argument's
                // actual class, not a declared base, must fit the constructor; a null argument is
                // looked up as object.
                Type[] paramTypes = Type.EmptyTypes;
                if (parameters != null && parameters.Length > 0)
                {
                    paramTypes = new Type[parameters.Length];
                    for (int i = 0; i < parameters.Length; i++)
                    {
                        paramTypes[i] = typeof(object);
                        if (parameters[i] != null)
                            paramTypes[i] = parameters[i].GetType();
                    }
                }
                System.Reflection.ConstructorInfo ci = metadataObjectType.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, paramTypes, null);
                if (ci != null)
                {
                    object instance = ci.Invoke(parameters);
                    // The as-cast returns null when the created object is not a T, just like a
                    // missing constructor.
                    result = instance as T;
                }
            }

            return result;
        }

        internal RMetadataObject CreateInheritedCopyFor(RMetadataObject dest)
        {
            return VirtCreateInheritedCopyFor(dest);
        }

        protected virtual RMetadataObject VirtCreateInheritedCopyFor(RMetadataObject dest)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Gives the display word for the object kind in the form used inside the missing-name
        /// error message; checks run in order, so for an object matching several, the last matching
        /// check wins, and other kinds fall back to the CLR type name.
        /// </summary>
        protected string GetTypeName()
        {
            string result = GetType().Name;
            if (this is RMetadataType)
                result = "Типа метаданных";
            if (this is RField)
                result = "Атрибута";
            if (this is RMethod)
                result = "Метода";
            if (this is RState)
                result = "Состояния";
            if (this is RTransition)
                result = "Перехода";
            if (this is ValidationRule.ValidationRule)
                result = "Правила проверки";
            if (this is RAttributeCSharpTypePropertyRealization)
                result = "Свойства класса";
            return result;
        }

        /// <summary>
        /// Name is validated through the same path as an interactive property check, so a missing
        /// name blocks saving.
        /// </summary>
        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider pConnection)
        {
            IErrorCollection errors = base.VirtValidateBeforeSaving(pConnection);
            
            errors.AddRange(CheckValue("Name", Name));

            return errors;
        }

        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection errors = base.VirtCheckValue(propName, propValue);

            // Deleted objects are exempt, and the property name is compared case-insensitively;
            // both null and empty text count as missing.
            if (!Deleted && string.Compare(propName, "Name", true) == 0)
            {
                if (propValue == null || string.IsNullOrEmpty(Convert.ToString(propValue)))
                {
                    errors.Add(new RError("TEXT", "Не задано наименование " + this.GetTypeName().ToLower()));
                }
            }

            return errors;
        }

        internal static void LoadMetadataObjectsFromFile(string fileName, LoadMetadataFromXMLMode loadMode)
		{
			List<RMetadataObject> saveList = new List<RMetadataObject>();
			
			XmlDocument doc = new XmlDocument();
			// With no resolver set, external entities and DTDs referenced by the file are not
			// fetched.
			doc.XmlResolver = null;
			doc.Load(fileName);

			// The absolute path matches only a document element named Types; each of its children
			// is treated as one metadata type.
			XmlNodeList typedefsNodes = doc.DocumentElement.SelectNodes("/Types");
			foreach (XmlNode typedefsNode in typedefsNodes)
			{
				foreach (XmlNode typeNode in typedefsNode.ChildNodes)
				{
                    LoadTypeFromXml(loadMode, typeNode, saveList);
				}
			}
			
			// сохраняем типы метаданных
			if (saveList.Count > 0)
			{
                // All collected objects are saved in one transaction; an exception made only of
                // warnings is still committed, anything else rolls everything back and is
                // rethrown.
                using (IRSaveProvider pConnection = REnvironment.Current.SaveProviderPool.GetProvider())
				{
					pConnection.BeginTransaction(null);
					try
					{
						foreach (var mdo in saveList)
						{
							mdo.Save(pConnection);
						}
						pConnection.Commit();
					}
					catch (Exception exc)
					{
						RErrorCollection errors = new RErrorCollection(exc);
						if (errors.ContainsOnlyWarnings)
						{
							pConnection.Commit();
						}
						else
						{
							pConnection.Rollback();
							throw;
						}
					}
				}
			}
		}

        /// <summary>
        /// загружает тип метаданных из XML
        /// </summary>
        internal static void LoadTypeFromXml(LoadMetadataFromXMLMode loadMode, XmlNode typeNode, List<RMetadataObject> saveList)
	    {
	        // Merge mode stays Normal unless standard metadata is being loaded into a standard
	        // type, in which case Restore is used.
	        MergeMode mergeMode = MergeMode.Normal;

	        RMetadataObject mdo = CreateMetadataObject(typeNode);
            if (mdo == null)
                return;
            mdo.LoadFromXML(typeNode);

	        // Looks up the stored type with the same ID; a missing type raises
	        // RTypeDeclarationNotFoundException, handled below by saving the loaded object as new.
	        RMetadataType existingType = (RMetadataType) RTypePull.CreateMetadataType((long) mdo.ID, true);

	        try
	        {
	            // Standard types are merged in either load mode, while user types are merged only
	            // when loading user metadata; in all other cases nothing is added to the save
	            // list.
	            if (existingType.IsStandard)
	            {
	                if (loadMode == LoadMetadataFromXMLMode.LoadStandardMetadata)
	                    mergeMode = MergeMode.Restore;
	                existingType.Merge(mdo, mergeMode);
                    saveList.Add(existingType);
	            }
	            else
	            {
	                if (loadMode == LoadMetadataFromXMLMode.LoadUserMetadata)
	                {
	                    existingType.Merge(mdo, mergeMode);
	                    saveList.Add(existingType);
	                }
	            }
	        }
            catch (RTypeDeclarationNotFoundException)
	        {
	            if (mdo.IsStandard && loadMode == LoadMetadataFromXMLMode.LoadStandardMetadata)
	                mergeMode = MergeMode.Restore;
                // The loaded object itself is saved as a new type; merging with a null source
                // still applies the chosen mode.
                mdo.New = true;
	            mdo.Merge(null, mergeMode);
                saveList.Add(mdo);
	        }
	    }

        protected override XmlNode VirtAppendToXML(XmlNode parent)
		{
			// OwnerDocument is null when the parent is the XmlDocument itself, so the document is
			// used directly in that case.
			XmlDocument xmlOwner = parent.OwnerDocument ?? parent as XmlDocument;

			System.Diagnostics.Debug.Assert(xmlOwner != null);

			// The element is named after the runtime class, which CreateMetadataObject can map
			// back only for the listed restriction names or through a TypeID child.
			XmlElement node = xmlOwner.CreateElement(GetType().Name);
			parent.AppendChild(node);

			AppendToXMLCLRProperties(node);

			return node;
		}

        public override string Guid
        {
            get
            {
                // CheckLoad is run first, so reading the GUID of a not-yet-loaded object loads it.
                CheckLoad();
                return m_Guid;
            }
            set { m_Guid = value; }
        }

        protected override bool IsNew()
        {
            // Objects loaded from XML, or owned by a new object, always count as new.
            return base.IsNew() || (OwnedObject != null && OwnedObject.New) || IsLoadedFromXML;
        }

        protected bool IsLoadedFromXML
        {
            get { return m_IsLoadedFromXML; }
            private set { m_IsLoadedFromXML = value; }
        }

        protected override void VirtLoadFromXML(XmlNode node)
        {
            // The flag is set before properties are applied, so subclass setters such as
            // RAttributeRealization.IsStandard already see the object as XML-loaded while loading.
            IsLoadedFromXML = true;
            LoadPropertiesFromXml(node, false);
        }

		[System.Xml.Serialization.XmlIgnore]
		public virtual bool IsRoot
		{
			get { return false; }
		}

        [System.Xml.Serialization.XmlIgnore]
        public virtual bool IsStandard
        {
            // Subclasses that have a standard state must override both accessors; the base throws
            // on any use.
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        [System.Xml.Serialization.XmlIgnore]
        protected abstract bool IsStandardOwners
        {
            get;
        }

        /// <summary>
        /// Merging copies only the source's type ID here; subclasses add their own fields after
        /// calling this.
        /// </summary>
        protected override void VirtMerge(IBaseObject source, MergeMode mode)
        {
            IObject src = source as IObject;
            if (src != null)
            {
                SetTypeID(src.TypeID);
            }
        }
            
        [System.Xml.Serialization.XmlIgnore]
        public virtual bool IsStandardEnabled
        {
            // The standard switch can be changed only on new objects, in a debug environment, and
            // when the owner is standard.
            get { return New && REnvironment.Current.IsDebug && IsStandardOwners; }
        }

        protected override void OnOwnedObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnOwnedObject_PropertyChanged(sender, e);

            // IsStandard and IsStandardEnabled are derived from the owner's standard state, so an
            // owner change is passed on to this object's listeners.
            if (string.Compare(e.PropertyName, "IsStandard", true) == 0)
            {
                NotifyPropertyChanged("IsStandard");
                NotifyPropertyChanged("IsStandardEnabled");
            }
        }
    }
}
