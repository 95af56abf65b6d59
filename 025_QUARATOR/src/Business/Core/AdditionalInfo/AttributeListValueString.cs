/*
 * Holds a list-valued string attribute whose serialized form is split on
 * AttributeValue.ValuesSeparator, each part becoming an AttributeSingleValueString item without
 * conversion.
 */
using System;
using System.Linq;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;

namespace QUARATOR.Business.Core.AdditionalInfo {
	/// <summary>
	/// Значение списочного атрибута объекта, имеющего хранимый строковый тип
	/// </summary>
	internal class AttributeListValueString : AttributeListValue {
		internal AttributeListValueString(IObjectReference owner, IAttribute attribute, AttributeValue parentAttributeValue) : base(owner, attribute, parentAttributeValue) { }

		protected override AttributeValue CreateItem() {
			return new AttributeSingleValueString(this.Owner, this.Attribute, this);
		}

		protected override void VirtLoadFromSerializedValue(object val) {
			AttributeValueCollection values = new AttributeValueCollection(Owner);
			var sValue = Convert.ToString(val);
			// Whitespace-only input yields no items; otherwise parts are kept untrimmed, and two
			// adjacent separators produce an empty-string item.
			if (!string.IsNullOrWhiteSpace(sValue)) {
				var parts = (from p in sValue.Split(AttributeValue.ValuesSeparator) select p);
				foreach (string o in parts) {
					AttributeSingleValueString asv = new AttributeSingleValueString(this.Owner, this.Attribute, this);
					asv.ValueInternal = o;
					values.Add(asv);
				}
			}
			InternalSetValue(values);
		}

	}
}
