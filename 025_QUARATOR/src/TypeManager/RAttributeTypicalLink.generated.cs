/*
 * Defines a field kind that sets its own type ID and otherwise opts out of realizations and file
 * output. It reports no realizations, writes nothing to XML and never asks to be saved. The
 * constructors only pass their arguments to the base field.
 */
namespace QUARATOR.TypeManager {
	using System.Xml;
	using System.Xml.Serialization;
	using Microsoft.SqlServer.Server;
	
	using QUARATOR.Business;
	using QUARATOR.Business.TypeManager;
	using QUARATOR.Core;
	using QUARATOR.Core.Metadata;
	using QUARATOR.Common;
	using QUARATOR.Extend;
	using QUARATOR.Utils;

	internal class RAttributeTypicalLink : RField {
		
		internal RAttributeTypicalLink(IMetadataType typeDecl, bool editMode) : base(typeDecl, editMode) { }
		
		internal RAttributeTypicalLink(IAttribute parentAttribute, bool editMode) : base(parentAttribute, editMode) { }
		
		internal RAttributeTypicalLink(decimal id, IMetadataType coerceTypeDecl, bool editMode) : base(id, coerceTypeDecl, editMode) { }
		
		protected override void Initialize()
		{
			base.Initialize();
			SetTypeID(RObjectStandardTypes.AttributeTypicalLink);		
		}

		#region рЕАЛИЗАЦИИ АТРИБУТА

		/// <summary>
		/// Always returns an empty collection and sets the flag to false, so this attribute has no
		/// realizations.
		/// </summary>
		protected override RAttributeRealizationCollection VirtGetRealizations(out bool loadAllAttributesRealizations) {
		    loadAllAttributesRealizations = false;
		
		    return new RAttributeRealizationCollection();
		}
		#endregion

		#region СОХРАНЕНИЕ В ФАЙЛ

		/// <summary>
		/// Returning null means no XML node is added under parent.
		/// </summary>
		protected override System.Xml.XmlNode VirtAppendToXML(System.Xml.XmlNode parent) {
		    return null;
		}

		/// <summary>
		/// Excluded from XML serialization, and always false, so the save logic skips this field.
		/// </summary>
		[XmlIgnore]
		public override bool NeedToSave {
			get { return false; }
		}
		#endregion
	}
}
