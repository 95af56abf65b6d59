/*
 * Defines the indicator kind of metadata field, which extends the base field with a numeric
 * weight, an Accrual text and a range restriction. The weight travels through the mask-field token
 * string: FillMaskFieldValue appends it after the base tokens, and FillMaskFieldProperties reads
 * it back from token 4. Accrual travels through the additional-info XML: AppendToXMLInfoElement
 * writes it as an Accrual child element, and ParseAdditionalInfo reads that element back.
 * MinValue, MaxValue and MaskValue all go through MakeValidTypeRestriction, so reading any of them
 * can create or replace restriction objects.
 */
namespace QUARATOR.Core.Metadata {
	using System;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Text;
	using System.Xml;
	using System.Xml.Serialization;

	using Microsoft.SqlServer.Server;

	using QUARATOR.Business;
	using QUARATOR.Business.Core;
	using QUARATOR.Business.Core.AdditionalInfo;
	using QUARATOR.Business.TypeManager;
	using QUARATOR.Common;
	using QUARATOR.Core;
	using QUARATOR.Core.Metadata.ValueRestriction;
	using QUARATOR.Extend;

	using QUARATOR.TypeManager;

	using QUARATOR.Utils;

	internal class Indikator : RField {
		
		public Indikator(IAttribute parentAttribute, bool editMode) : base(parentAttribute, editMode) { }
		
		public Indikator(IMetadataType typeDecl, bool editMode) : base(typeDecl, editMode) { }
		
		public Indikator(decimal id, bool editMode) : base(id, null, editMode) { }

		protected override void Initialize()
		{
			base.Initialize();
			SetTypeID(RObjectStandardTypes.Indikator);		
		}

		/// <summary>
		/// Relies on the base copy being an Indikator, then carries Accrual over to it.
		/// </summary>
		protected override RMetadataObject VirtCreateInheritedCopyFor(RMetadataObject dest)
		{
			Indikator indicator = (Indikator)base.VirtCreateInheritedCopyFor(dest);
			
			indicator.Accrual = Accrual;

			return indicator;
		}

		/// <summary>
		/// Casts source to Indikator, so merging from another field type throws
		/// InvalidCastException.
		/// </summary>
		protected override void VirtMerge(IBaseObject source, MergeMode mode) {
			base.VirtMerge(source, mode);

			Indikator indicator = (Indikator)source;
			
			Accrual = indicator.Accrual;
		}

		protected override void AppendToXMLInfoElement(XmlNode parent)
		{
			base.AppendToXMLInfoElement(parent);
			
			XmlDocument doc = parent.OwnerDocument;

			XmlElement accrual = null;			
			// A null or whitespace Accrual writes no element, so the parsed value is left
			// untouched on the next ParseAdditionalInfo.
			if (string.IsNullOrWhiteSpace(Accrual) == false)
			{
				accrual = doc.CreateElement("Accrual");
				XmlText v = doc.CreateTextNode(Accrual);
				accrual.AppendChild(v);
				parent.AppendChild(accrual);
			}
		}



		/// <summary>
		/// Ensures Restriction is a RangeRestriction whose MinValue and MaxValue are
		/// ConstantValueRestrictions. Any restriction of another type is replaced, and existing
		/// constant bounds are kept.
		/// </summary>
		private void MakeValidTypeRestriction() {
			RangeRestriction r = Restriction as RangeRestriction;
			if (r == null) {
				r = new RangeRestriction(this);
				Restriction = r;
			}
			ConstantValueRestriction min = r.MinValue as ConstantValueRestriction;
			if (min == null) {
				min = new ConstantValueRestriction(this);
				r.MinValue = min;
			}
			
			ConstantValueRestriction max = r.MaxValue as ConstantValueRestriction;
			if (max == null) {
				max = new ConstantValueRestriction(this);
				r.MaxValue = max;
			}
		}
				
		#region ОБРАБОТКА СВОЙСТВ

		protected override void FillMaskFieldValue(StringBuilder strBuilder) {
			base.FillMaskFieldValue(strBuilder);
			// Character code 164 separates the weight from the tokens the base method wrote.
			char del = Convert.ToChar(164);
			strBuilder.Append(del);
			strBuilder.Append(Weight.OracleToChar());
		}

		private decimal m_Weight = 0m;
		[RSavedProperty("P02WEGH")]
		public decimal Weight {
			get {
				return m_Weight;
			}
			set {
				m_Weight = value;
				NotifyPropertyChanged(() => Weight);
			}
		}

		protected override void FillMaskFieldProperties(string[] tokens) {
		
			// Only index 4 is handled. For example, tokens with five entries whose last is "2.5"
			// set Weight to 2.5, using decimal.Parse with the current culture. A blank token
			// leaves Weight unchanged, and non-numeric text throws.
			for (int i = 4; i < tokens.Length; i++) {
				if (!string.IsNullOrWhiteSpace(tokens[i])) {
					switch (i) {
						case 4: {
							Weight = decimal.Parse(tokens[i]);
							break;
						}
					}
				}
			}		

			// The weight is set before the base class reads its own tokens.
			base.FillMaskFieldProperties(tokens);
		}		
		#endregion
		
		#region ОБРАБОТКА ДОПОЛНИТЕЛЬНЫХ СВОЙСТВ

		protected override void ParseAdditionalInfo(string additionalInfo, bool reset) {
			// On reset, Accrual is cleared before the base parses, so input without an Accrual
			// element leaves it empty.
			if (reset)
				m_Accrual = string.Empty;

			base.ParseAdditionalInfo(additionalInfo, reset);
			if (!string.IsNullOrWhiteSpace(additionalInfo)) {
				XmlDocument doc = new XmlDocument();
				// With the resolver set to null, no external resources are resolved while loading
				// the XML.
				doc.XmlResolver = null;
				doc.LoadXml(additionalInfo);
				XmlNamespaceManager manager = new XmlNamespaceManager(doc.NameTable);
				XmlElement root = doc.DocumentElement;
				// Only a direct child named Accrual of the root element is matched.
				XmlNode accrualNode = root.SelectSingleNode("Accrual", manager);
				if (accrualNode != null) {
					XmlText accrualValue = accrualNode.FirstChild as XmlText;
					m_Accrual = accrualValue.Value;
				}
			}
		}
				
		private string m_Accrual;
		[RSavedProperty("P02ACCR")]
		public string Accrual {
			get {
				// Unlike Weight, reading Accrual goes through CheckLoad first.
				CheckLoad();

				return m_Accrual;
			}
			set {
				m_Accrual = value;

				NotifyPropertyChanged(()=> Accrual);
			}
		}
		#endregion
		
		#region СВОЙСТВА ОГРАНИЧЕНИЙ

		public string MinValue {
			get {
				// Even a read can install a new range restriction, replacing whatever Restriction
				// held.
				MakeValidTypeRestriction();

				return ((Restriction as RangeRestriction).MinValue as ConstantValueRestriction).Value;
			}
			set {
				MakeValidTypeRestriction();

				((Restriction as RangeRestriction).MinValue as ConstantValueRestriction).Value = value;

				RaisePropertyChanged(() => MinValue);
			}
		}

		public string MaxValue {
			get {
				MakeValidTypeRestriction();

				return ((Restriction as RangeRestriction).MaxValue as ConstantValueRestriction).Value;
			}
			set {
				MakeValidTypeRestriction();

				((Restriction as RangeRestriction).MaxValue as ConstantValueRestriction).Value = value;

				RaisePropertyChanged(() => MaxValue);
			}
		}

		public string MaskValue {
			get {
				MakeValidTypeRestriction();

				return (Restriction as RangeRestriction).InputMask;
			}
			set {
				MakeValidTypeRestriction();

				(Restriction as RangeRestriction).InputMask = value;

				RaisePropertyChanged(() => MaskValue);
			}
		}

		/// <summary>
		/// Empty override, so no check from this class or its base runs and any value is accepted.
		/// </summary>
		public override void CheckValue(object value, IAttributeValue attributeValue)
		{ }
		#endregion
	}
}
