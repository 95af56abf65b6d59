/*
 * Holds a list-valued date attribute and rebuilds its items from a serialized string in
 * VirtLoadFromSerializedValue. The string is split on AttributeValue.ValuesSeparator, and each
 * part that DateTime.TryParse accepts becomes an AttributeSingleValueDate item parented to this
 * list.
 */
using System;
using System.Linq;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Protocol.Core;

namespace QUARATOR.Business.Core.AdditionalInfo {
	/// <summary>
	/// Значение списочного атрибута объекта, имеющего хранимый тип дата
	/// </summary>
	internal class AttributeListValueDate : AttributeListValue {
		internal AttributeListValueDate(IObjectReference owner, IAttribute attribute, AttributeValue parentAttributeValue) : base(owner, attribute, parentAttributeValue) { }

		protected override AttributeValue CreateItem() {
			return new AttributeSingleValueDate(this.Owner, this.Attribute, this);
		}

		protected override void VirtLoadFromSerializedValue(object val) {
			AttributeValueCollection values = new AttributeValueCollection(Owner);
			var sValue = Convert.ToString(val);
			// Null, empty or whitespace-only input yields no items, but an empty collection is
			// still passed to InternalSetValue.
			if (!string.IsNullOrWhiteSpace(sValue)) {
				var parts = (from p in sValue.Split(AttributeValue.ValuesSeparator) select p);
				foreach (string s in parts) {
					DateTime dv;
					// Parsing uses the current culture; a failing part is reported to the protocol
					// as an error and skipped, so the remaining dates still load.
					bool conv = DateTime.TryParse(s, out dv);
					if (conv) {
						AttributeSingleValueDate asv = new AttributeSingleValueDate(this.Owner, this.Attribute, this);
						asv.ValueInternal = dv;
						values.Add(asv);
					} else {
						string em = string.Format("Метаданные: Для атрибута '{0}' типа '{1}' невозможно преобразовать значение '{2}' к типу дата", Attribute.ShortestName, Attribute.TypeDeclaration.Name, s);
						REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.mtError, em);
					}
				}
			}
			InternalSetValue(values);
		}

	}
}
