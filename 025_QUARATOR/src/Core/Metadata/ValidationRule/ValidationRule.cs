/*
 * Base for validation rules attached either to a type or to an attribute, stored as a row of
 * P02-prefixed columns, with its result entries kept in an XML text column. Loading fills the
 * fields from a data record, saving picks an insert or update service depending on New, and
 * deletion calls a delete service keyed by ID. Owner data is resolved on demand: the live owned
 * object wins, and otherwise the stored IDs are looked up. Result entries are parsed lazily from
 * the stored text and cached until OnRefresh clears them. An inherited copy points to its base
 * rule by ID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Internal.Service;
using QUARATOR.TypeManager;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using RTypeObject = QUARATOR.TypeManager.RType;

namespace QUARATOR.Core.Metadata.ValidationRule
{
	/// <summary>
	/// The class-level mapping ties the inherited Name to P02NAME, which VirtLoad reads back and
	/// splits on the dot.
	/// </summary>
	[RSavedClassProperty("P02NAME", "Name")]
	abstract internal class ValidationRule : RMetadataObject, IValidationRule
	{
		/// <summary>
		/// Fallback owner ID that the getters use only when no owned object supplies a live value.
		/// </summary>
		private decimal m_nTypeDeclarationID;

		private decimal m_nAttributeID;

		/// <summary>
		/// Bit set holding the Standard, CheckBeforeSaving and CheckAfterSaving bits.
		/// </summary>
		private RValidationRuleFlags m_nFlags;

		private ValidationRuleState m_State;

		/// <summary>
		/// Raised only during the edit-mode step in VirtLoad, so AdditionalInfo returns the raw
		/// stored text there instead of rebuilding it from GetXMLDocument.
		/// </summary>
		private bool m_bUseOriginalAdditionalInfo;

		private string m_sAdditionalInfo;

		/// <summary>
		/// Parent-rule ID as loaded; once m_BaseValidationRule is resolved, that object's ID is
		/// reported instead.
		/// </summary>
		private long m_nBaseValidationRuleID;

		private IValidationRule m_BaseValidationRule;

		private long m_nExternalObjectID;

		private string m_DummyExpression;

		/// <summary>
		/// Results parsed from m_sAdditionalInfo; null means not yet parsed, and OnRefresh resets
		/// it to null.
		/// </summary>
		private ObservableCollection<IBDObjectReference> m_ValidationRuleResults;

		/// <summary>
		/// Stores the type's ID so TypeDeclarationID has a value even before an owner is consulted.
		/// </summary>
		internal ValidationRule(IType typeDecl, bool editMode)
			: base(typeDecl, editMode)
		{
			if (typeDecl != null)
			{
				m_nTypeDeclarationID = typeDecl.ID;
			}
		}

		/// <summary>
		/// Stores both the attribute ID and its declaring type's ID; attribute.TypeDeclaration must
		/// be non-null.
		/// </summary>
		internal ValidationRule(IAttribute attribute, bool editMode)
			: base(attribute, editMode)
		{
			if (attribute != null)
			{
				m_nAttributeID = attribute.ID;
				m_nTypeDeclarationID = attribute.TypeDeclaration.ID;
			}
		}

		/// <summary>
		/// Unlike Initialize, this leaves _IsLoad false, so the rule's data still has to be loaded
		/// for this ID.
		/// </summary>
		internal ValidationRule(decimal id, bool editMode)
			: base(editMode)
		{
			ID = id;
			_IsLoad = false;
		}

		/// <summary>
		/// Returns an empty collection; it is virtual, so derived rules can supply real checks.
		/// </summary>
		public virtual IErrorCollection CheckObject(IObjectReference obj, IRSaveProvider provider)
		{
			return new RErrorCollection();
		}

		[RSavedProperty("P02TPID")]
		private decimal TypeDeclarationID
		{
			get
			{
				CheckLoad();
				decimal typeDeclarationID = m_nTypeDeclarationID;
				// The live owner overrides the stored value. An attribute owner gives its
				// declaring type's ID, and a type owner gives its own ID. For example, attribute
				// 42 of type 7 yields 7 whatever m_nTypeDeclarationID holds.
				if (OwnedObject is IAttribute)
				{
					IAttribute attribute = Attribute;
					typeDeclarationID = attribute.TypeDeclaration.ID;
				}
				else if (OwnedObject is IType)
				{
					typeDeclarationID = OwnedObject.ID;
				}
				return typeDeclarationID;
			}
			set
			{
				m_nTypeDeclarationID = value;
			}
		}

		[RSavedProperty("P02GRID")]
		private decimal AttributeID
		{
			get
			{
				CheckLoad();
				// Only an attribute owner supplies the ID itself; a type owner, or no owner, falls
				// back to the stored field.
				if (OwnedObject != null)
				{
					if (!(OwnedObject is IAttribute))
					{
						return m_nAttributeID;
					}
					return OwnedObject.ID;
				}
				return m_nAttributeID;
			}
			set
			{
				m_nAttributeID = value;
			}
		}

		public IType TypeDeclaration
		{
			get
			{
				IType type = OwnedObject as IType;
				if (type == null && OwnedObject is IAttribute)
				{
					type = (OwnedObject as IAttribute).TypeDeclaration;
				}
				// As a last resort the type is fetched from the type pool by stored ID; an ID of 0
				// leaves the result null.
				if (type == null && TypeDeclarationID != 0)
				{
					type = RTypePull.GetTypeDeclaration(TypeDeclarationID);
				}
				return type;
			}
		}

		public IAttribute Attribute
		{
			get
			{
				IAttribute attribute = OwnedObject as IAttribute;
				// Without an attribute owner, the stored ID is searched in the resolved type's
				// AllAttributes; the result is null if the type or the attribute is not found.
				if (attribute == null && AttributeID != 0)
				{
					IType type = TypeDeclaration;
					if (type != null)
					{
						attribute = type.AllAttributes.FindByID((long)AttributeID);
					}
				}
				return attribute;
			}
		}

		protected override void Initialize()
		{
			base.Initialize();
			_IsLoad = true;
			// A new rule starts with no flag bits and no base rule ID, which makes IsRoot true.
			m_nFlags = RValidationRuleFlags.NoBits;
			m_nBaseValidationRuleID = 0L;
		}

		public IValidationRule BaseValidationRule
		{
			get
			{
				ForceSetBaseValidationRule();
				return m_BaseValidationRule;
			}
			protected set
			{
				m_BaseValidationRule = value;
				RaisePropertyChanged(() => BaseValidationRule);
			}
		}

		private void ForceSetBaseValidationRule()
		{
			// For an inherited rule the base is found by ID among the parent type's validation
			// rules; a root rule leaves it null.
			if (m_BaseValidationRule == null && !IsRoot)
			{
				IType type = TypeDeclaration.ParentType as IType;
				m_BaseValidationRule = type.ValidationRules.FindByID(BaseValidationRuleID);
			}
		}

		private string GetAdditionalInfo()
		{
			string result = string.Empty;
			// During the edit-mode load the stored text is returned unchanged. Otherwise the text
			// is regenerated from GetXMLDocument, and a null document yields an empty string
			// rather than the stored text.
			if (m_bUseOriginalAdditionalInfo)
			{
				result = m_sAdditionalInfo;
			}
			else
			{
				XmlDocument xMLDocument = GetXMLDocument();
				if (xMLDocument != null)
				{
					using (StringWriter writer = new StringWriter())
					{
						xMLDocument.Save(writer);
						result = writer.ToString();
					}
				}
			}
			return result;
		}

		[RSavedProperty("P02INFO")]
		protected string AdditionalInfo
		{
			get
			{
				CheckLoad();
				return GetAdditionalInfo();
			}
			set
			{
				m_sAdditionalInfo = value;
			}
		}

		/// <summary>
		/// Returns null in the base class, so a rule that does not override this has an empty
		/// AdditionalInfo outside the load step.
		/// </summary>
		protected virtual XmlDocument GetXMLDocument()
		{
			return null;
		}

		internal ObservableCollection<IBDObjectReference> ValidationRuleResults
		{
			get
			{
				CheckLoad();
				return GetValidationRuleResults();
			}
		}

		protected override void OnRefresh()
		{
			base.OnRefresh();
			// Drops the cached results so the next read parses m_sAdditionalInfo again.
			m_ValidationRuleResults = null;
		}

		private ObservableCollection<IBDObjectReference> GetValidationRuleResults()
		{
			if (m_ValidationRuleResults == null)
			{
				m_ValidationRuleResults = new ObservableCollection<IBDObjectReference>();
				// Results come from the stored text, not from GetXMLDocument. Each
				// ValidationRuleResult child of the root element becomes one entry, and empty or
				// whitespace text gives an empty list. LoadXml throws an XmlException on malformed
				// text.
				if (!string.IsNullOrWhiteSpace(m_sAdditionalInfo))
				{
					XmlDocument xmlDocument = new XmlDocument();
					xmlDocument.LoadXml(m_sAdditionalInfo);
					XmlElement documentElement = xmlDocument.DocumentElement;
					XmlNodeList xmlNodeList = documentElement.SelectNodes("ValidationRuleResult");
					foreach (XmlNode item in xmlNodeList)
					{
						ValidationRuleResult validationRuleResult = new ValidationRuleResult(this);
						validationRuleResult.LoadFromXML(item);
						m_ValidationRuleResults.Add(validationRuleResult);
					}
				}
			}
			return m_ValidationRuleResults;
		}

		internal ValidationRuleResult CreateValidationRuleResult()
		{
			// The new ID is one more than the current maximum: existing IDs 1, 4 and 2 give 5, and
			// an empty list gives 1. The returned result is not added to the collection here.
			decimal iD = 0m;
			if (ValidationRuleResults.Count > 0)
			{
				iD = ValidationRuleResults.Max((IBDObjectReference res) => res.ID);
			}
			return new ValidationRuleResult(this)
			{
				ID = ++iD
			};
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
		public long BaseValidationRuleID
		{
			get
			{
				CheckLoad();
				// Reads the field rather than BaseValidationRule, because that getter resolves
				// through IsRoot, and IsRoot calls back into this getter.
				if (m_BaseValidationRule != null)
				{
					return (long)m_BaseValidationRule.ID;
				}
				return m_nBaseValidationRuleID;
			}
			private set
			{
				m_nBaseValidationRuleID = value;
			}
		}

		[RSavedProperty("P02STAT")]
		public ValidationRuleState State
		{
			get
			{
				CheckLoad();
				return m_State;
			}
			set
			{
				// IsEnabled is derived from State, so it is notified as well.
				m_State = value;
				NotifyPropertyChanged(() => State);
				NotifyPropertyChanged(() => IsEnabled);
			}
		}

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

		[RSavedProperty("P02EXPR")]
		[XmlIgnore]
		public string DummyExpression
		{
			get
			{
				CheckLoad();
				return m_DummyExpression;
			}
			protected set
			{
				m_DummyExpression = value;
			}
		}

		protected override void VirtRestoreReferencesAfterXMLLoading()
		{
			// Resolves the base rule object from its ID once XML loading has finished.
			ForceSetBaseValidationRule();
		}

		protected override RMetadataObject VirtCreateInheritedCopyFor(RMetadataObject dest)
		{
			RTypeObject rTypeObject = dest as RTypeObject;
			RField field = dest as RField;
			// The clone becomes a new rule with ID 0 that is linked to this rule as its base, so
			// it counts as inherited and is saved through the insert service.
			ValidationRule validationRule = (ValidationRule)Clone();
			validationRule.New = true;
			validationRule.SetID(0m);
			validationRule.BaseValidationRule = this;
			validationRule.Name = Name;
			// AdditionalInfo is read through its getter, so the copy receives the regenerated
			// text.
			validationRule.AdditionalInfo = AdditionalInfo;
			validationRule.DummyExpression = DummyExpression;
			validationRule.Flags = Flags;
			validationRule.State = State;
			// The copy is attached to whichever owner dest is, a type or a field; any other dest
			// leaves it without an owner.
			if (rTypeObject != null)
			{
				validationRule.OwnedObject = rTypeObject;
				rTypeObject.ValidationRules.Add(validationRule);
			}
			else if (field != null)
			{
				validationRule.OwnedObject = field;
				((ICollection<IValidationRule>)field.ValidationRules).Add(validationRule);
			}
			return validationRule;
		}

		protected override void VirtMerge(IBaseObject source, MergeMode mode)
		{
			base.VirtMerge(source, mode);
			// source must be a ValidationRule, otherwise the cast throws InvalidCastException.
			// This override merges only the name, flags, expression, state and additional info.
			ValidationRule validationRule = (ValidationRule)source;
			Name = validationRule.Name;
			Flags = validationRule.Flags;
			DummyExpression = validationRule.DummyExpression;
			State = validationRule.State;
			AdditionalInfo = validationRule.AdditionalInfo;
		}

		protected override XmlNode VirtAppendToXML(XmlNode parent)
		{
			XmlNode xmlNode = base.VirtAppendToXML(parent);
			// Each cached result is written as a child of the node produced by the base class.
			foreach (ValidationRuleResult validationRuleResult in ValidationRuleResults)
			{
				validationRuleResult.AppendToXML(xmlNode);
			}
			return xmlNode;
		}

		protected override void VirtLoadFromXML(XmlNode node)
		{
			base.VirtLoadFromXML(node);
			// ExternalObjectID is set only when the element has text; long.Parse throws on
			// non-numeric text.
			XmlNode xmlNode = node.SelectSingleNode("ExternalObjectID");
			if (xmlNode != null && !string.IsNullOrWhiteSpace(xmlNode.InnerText))
			{
				ExternalObjectID = long.Parse(xmlNode.InnerText);
			}
			xmlNode = node.SelectSingleNode("DummyExpression");
			if (xmlNode != null)
			{
				DummyExpression = xmlNode.InnerText;
			}
			// The './/' search finds ValidationRuleResult elements at any depth. They are appended
			// to the cached list, which the getter may first have filled from m_sAdditionalInfo.
			XmlNodeList xmlNodeList = node.SelectNodes(".//ValidationRuleResult");
			foreach (XmlNode item in xmlNodeList)
			{
				ValidationRuleResult validationRuleResult = new ValidationRuleResult(this);
				validationRuleResult.LoadFromXML(item);
				ValidationRuleResults.Add(validationRuleResult);
			}
		}

		protected override void VirtSave(IRSaveProvider pConnection)
		{
			// An unchanged rule skips the service call but still reaches base.VirtSave.
			if (base.New || Changed)
			{
				RValidationRule_InsertService rValidationRule_SaveService = null;
				// The update service can be stored in an insert-service variable only because it
				// derives from that type, so both expose the setters used below.
				rValidationRule_SaveService = ((!base.New) ? new RValidationRule_UpdateService() : new RValidationRule_InsertService());
				rValidationRule_SaveService.ValidationRuleID = ID;
				if (Attribute != null)
				{
					// The stored name is qualified with the owner's name: attribute Amount with
					// rule Positive gives "Amount.Positive". VirtLoad later keeps only the segment
					// after the dot.
					rValidationRule_SaveService.Name = Attribute.Name + "." + Name;
				}
				else
				{
					rValidationRule_SaveService.Name = TypeDeclaration.Name + "." + Name;
				}
				rValidationRule_SaveService.BaseValidationRuleID = BaseValidationRuleID;
				rValidationRule_SaveService.ExternalObjectID = ExternalObjectID;
				rValidationRule_SaveService.AttributeID = AttributeID;
				rValidationRule_SaveService.TypeDeclarationID = TypeDeclarationID;
				rValidationRule_SaveService.AdditionalInfo = AdditionalInfo;
				// The Standard bit is recomputed from IsStandard at save time, so it is cleared
				// whenever the owner is not standard.
				RValidationRuleFlags rValidationRuleFlags = BitUtility.SetFlag(Flags, RValidationRuleFlags.Standard, IsStandard);
				rValidationRule_SaveService.Flags = (int)rValidationRuleFlags;
				rValidationRule_SaveService.TypeID = TypeID;
				rValidationRule_SaveService.StateID = (int)State;
				rValidationRule_SaveService.Expression = DummyExpression;
				// ForwardToChildren is 1 unless the rule is merged.
				rValidationRule_SaveService.ForwardToChildren = Convert.ToInt32(!IsMerged);
				rValidationRule_SaveService.Execute(pConnection);
				if (base.New)
				{
					// The ID returned by the insert service becomes the rule's ID.
					SetID(rValidationRule_SaveService.ValidationRuleID);
				}
			}
			base.VirtSave(pConnection);
		}

		protected override void VirtDelete(IRSaveProvider pConnection)
		{
			RValidationRule_DeleteService rValidationRule_DeleteService = new RValidationRule_DeleteService
			{
				ValidationRuleID = ID
			};
			rValidationRule_DeleteService.Execute(pConnection);
		}

		[XmlIgnore]
		public bool IsInherited => !IsRoot;

		/// <summary>
		/// A rule is root when BaseValidationRuleID is 0, whether that value comes from the field
		/// or from a resolved base rule.
		/// </summary>
		[XmlIgnore]
		public override bool IsRoot => BaseValidationRuleID == 0;

		protected override void VirtLoad(IRSaveProvider provider)
		{
			// Reads the single row for this ID through a database table function; if no row is
			// returned, ValidationRuleNotFoundException is thrown.
			string sql = "select * from table(cast(TYPE_MANAGER.GetValidationRule(:nValidationRuleID) as P02_REC_T))";
			RBaseCommand rBaseCommand = new RBaseCommand(sql);
			rBaseCommand.Parameters.Add("nValidationRuleID", ID);
			using (IDataReader reader = provider.ExecuteReader(rBaseCommand.SQL, rBaseCommand.Parameters))
			{
				if (reader.Read())
				{
					Load(reader);
				}
				else
				{
					throw new ValidationRuleNotFoundException((long)ID);
				}
			}
		}

		protected override void VirtLoad(IDataRecord reader)
		{
			// Clears cached results first, so they are parsed again from the new P02INFO text.
			OnRefresh();
			SetID(Convert.ToInt64(reader["P02APID"]));
			TypeDeclarationID = Convert.ToInt64(reader["P02TPID"]);
			AttributeID = Convert.ToInt64(reader["P02GRID"]);
			string fullName = Convert.ToString(reader["P02NAME"]);
			string[] nameParts = fullName.Split('.');
			// A name without a dot is used whole. Otherwise only the second segment is kept, so
			// "A.B" yields "B" and "A.B.C" also yields "B".
			if (nameParts.Length == 1)
			{
				Name = nameParts[0];
			}
			else
			{
				Name = nameParts[1];
			}
			Flags = (RValidationRuleFlags)Convert.ToInt32(reader["P02FLAG"]);
			BaseValidationRuleID = Convert.ToInt64(reader["P02PRID"]);
			ExternalObjectID = Convert.ToInt64(reader["P02DMID"]);
			SetTypeID(Convert.ToInt64(reader["P02TYPE"]));
			State = (ValidationRuleState)Convert.ToInt32(reader["P02STAT"]);
			DummyExpression = Convert.ToString(reader["P02EXPR"]);
			// A database null leaves the additional info empty.
			m_sAdditionalInfo = string.Empty;
			object additionalInfo = reader["P02INFO"];
			if (additionalInfo != DBNull.Value)
			{
				m_sAdditionalInfo = Convert.ToString(additionalInfo);
			}
			// SetDinProp is called with the flag raised, so any AdditionalInfo read during that
			// call returns the raw stored text. The finally block lowers the flag even if the call
			// throws.
			if (IsEditMode)
			{
				m_bUseOriginalAdditionalInfo = true;
				try
				{
					SavedPropColl.SetDinProp(this);
				}
				finally
				{
					m_bUseOriginalAdditionalInfo = false;
				}
			}
		}

		[XmlIgnore]
		public bool IsEnabled => State == ValidationRuleState.Enabled;

		[XmlIgnore]
		public override bool IsStandardEnabled
		{
			get
			{
				// Only a root rule can be standard-enabled; an inherited rule reports false.
				bool isStandardEnabled = base.IsStandardEnabled;
				if (isStandardEnabled)
				{
					isStandardEnabled = IsRoot;
				}
				return isStandardEnabled;
			}
		}

		protected override bool IsStandardOwners
		{
			get
			{
				// The owner's standard status comes from the attribute if there is one, and
				// otherwise from the type.
				IAttribute attribute = Attribute;
				if (attribute == null)
				{
					return TypeDeclaration.IsStandard;
				}
				return attribute.IsStandard;
			}
		}

		public override bool IsStandard
		{
			get
			{
				// A rule is standard only when its owner is standard and the Standard bit is set.
				bool isStandard = IsStandardOwners;
				if (isStandard)
				{
					isStandard = BitUtility.BitGet(Flags, RValidationRuleFlags.Standard);
				}
				return isStandard;
			}
			set
			{
				// Setting true on a rule whose owner is not standard throws, except while loading
				// from XML.
				if (!base.IsLoadedFromXML && value && !IsStandardOwners)
				{
					throw new InvalidOperationException("Правило проверки не может быть стандартным, если тип нестандартный");
				}
				Flags = BitUtility.SetFlag(Flags, RValidationRuleFlags.Standard, value);
				NotifyPropertyChanged(() => IsStandard);
			}
		}

		public bool IsCheckBeforeSaving
		{
			get
			{
				return BitUtility.BitGet(Flags, RValidationRuleFlags.CheckBeforeSaving);
			}
			set
			{
				Flags = BitUtility.SetFlag(Flags, RValidationRuleFlags.CheckBeforeSaving, value);
				NotifyPropertyChanged(() => IsCheckBeforeSaving);
				NotifyPropertyChanged(() => IsCheckBeforeSavingDynamic);
			}
		}

		/// <summary>
		/// Virtual so that derived rules can compute the effective value; the base class returns
		/// the stored bit.
		/// </summary>
		public virtual bool IsCheckBeforeSavingDynamic => IsCheckBeforeSaving;

		public bool IsAuditRule => false;

		/// <summary>
		/// True for any non-zero attribute ID, whether it comes from an attribute owner or from the
		/// stored field.
		/// </summary>
		public bool IsAttributeRule => AttributeID != 0;

		public bool IsCheckAfterSaving
		{
			get
			{
				return BitUtility.BitGet(Flags, RValidationRuleFlags.CheckAfterSaving);
			}
			set
			{
				Flags = BitUtility.SetFlag(Flags, RValidationRuleFlags.CheckAfterSaving, value);
				NotifyPropertyChanged(() => IsCheckAfterSaving);
				NotifyPropertyChanged(() => IsCheckAfterSavingDynamic);
			}
		}

		public virtual bool IsCheckAfterSavingDynamic => IsCheckAfterSaving;

		/// <summary>
		/// Runs the next-ID service, passing bStandard to it, and returns the ID it produces.
		/// </summary>
		internal static decimal GetNextID(IRSaveProvider pConnection, bool bStandard)
		{
			decimal fieldID = 0m;
			RValidationRule_GetNextIDService rValidationRule_GetNextIDService = new RValidationRule_GetNextIDService(bStandard);
			rValidationRule_GetNextIDService.Execute(pConnection);
			fieldID = rValidationRule_GetNextIDService.FieldID;
			return fieldID;
		}
	}
}
