/*
 * Holds a list-valued numeric attribute and rebuilds its AttributeSingleValueNumber items from a
 * serialized string split on AttributeValue.ValuesSeparator. Each part is parsed as decimal,
 * retrying with the separator characters swapped, so values written with either a comma or a dot
 * can load.
 */
using System;
using System.Linq;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Protocol.Core;

namespace QUARATOR.Business.Core.AdditionalInfo {
	/// <summary>
	/// Значение списочного атрибута объекта, имеющего хранимый числовой тип
	/// </summary>
	internal class AttributeListValueNumber : AttributeListValue {
		internal AttributeListValueNumber(IObjectReference owner, IAttribute attribute, AttributeValue parentAttributeValue) : base(owner, attribute, parentAttributeValue) { }

		protected override AttributeValue CreateItem() {
			return new AttributeSingleValueNumber(this.Owner, this.Attribute, this);
		}

		protected override void VirtLoadFromSerializedValue(object val) {
			AttributeValueCollection values = new AttributeValueCollection(Owner);
			var sValue = Convert.ToString(val);
			if (!string.IsNullOrWhiteSpace(sValue)) {
				var parts = (from p in sValue.Split(AttributeValue.ValuesSeparator) select p);
				foreach (string s in parts) {
					decimal dv;
					var sv = s;
					// Up to three attempts: as is, with commas turned into dots, then with dots
					// turned into commas. For example, if the current culture uses a comma, "1.5"
					// fails first, is unchanged by the second step, and parses as 1.5 on the
					// third.
					bool conv = Decimal.TryParse(sv, out dv);
					if (!conv) {
						sv = sv.Replace(',', '.');
						conv = Decimal.TryParse(sv, out dv);
					}
					if (!conv) {
						sv = sv.Replace('.', ',');
						conv = Decimal.TryParse(sv, out dv);
					}
					if (conv) {
						AttributeSingleValueNumber asv = new AttributeSingleValueNumber(this.Owner,this.Attribute, this);
						asv.ValueInternal = dv;
						values.Add(asv);
					} else {
						// The message shows sv after the replacements, not the original part.
						string em = string.Format("Метаданные: Для атрибута '{0}' типа '{1}' невозможно преобразовать значение '{2}' к числовому типу", Attribute.ShortestName, Attribute.TypeDeclaration.Name, sv);
						REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.mtError, em);
					}
				}
			}
			InternalSetValue(values);
		}

	}
}
