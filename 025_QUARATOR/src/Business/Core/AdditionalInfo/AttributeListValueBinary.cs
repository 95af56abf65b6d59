/*
 * Represents a list-valued attribute whose items are AttributeSingleValueBinary values, each
 * created with this list's ParentAttributeValue as its parent. Validation before and after saving
 * walks the SaveValue entries and gathers every item's errors into one collection, but only when
 * both this value and its owner ask for user validation. The ITreeModel members expose
 * AttributeValues as the children of any node.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core;
using QUARATOR.Common;

namespace QUARATOR.Business.Core.AdditionalInfo {
	/// <summary>
	/// Значение списочного атрибута объекта, имеющего хранимый бинарный тип "объект в XML"
	/// </summary>
	internal class AttributeListValueBinary : AttributeListValue, ITreeModel, IAttributeListValueBinary {

		internal AttributeListValueBinary(IObjectReference owner, IAttribute attribute, AttributeValue parentAttributeValue) : base(owner, attribute, parentAttributeValue) { }
		protected override AttributeValue CreateItem() {
			// Items get this list's ParentAttributeValue as their parent, not the list itself.
			return new AttributeSingleValueBinary(this.Owner, this.Attribute, ParentAttributeValue);
		}

		protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider) {
			IErrorCollection res = new RErrorCollection();
			// Both flags must be true; otherwise the empty collection is returned.
			if (this.NeedUserValidate && (this.Owner as RValidateableObject).NeedUserValidate) {
				foreach (var item in this.SaveValue) {
					AttributeValue sav = item.Value;
					IErrorCollection r = sav.ValidateBeforeSaving_Internal(provider);
					// Null or empty item results are skipped, so res only gains actual errors.
					if (r != null && r.Count > 0) {
						res.AddRange(r);
					}
				}
			}
			return res;
		}

		protected override IErrorCollection VirtValidateAfterSaving(IRSaveProvider provider) {
			IErrorCollection res = new RErrorCollection();
			if (this.NeedUserValidate && (this.Owner as RValidateableObject).NeedUserValidate) {
				foreach (var item in this.SaveValue) {
					AttributeValue sav = item.Value;
					IErrorCollection r = sav.ValidateAfterSaving_Internal(provider);
					if (r != null && r.Count > 0) {
						res.AddRange(r);
					}
				}
			}
			return res;
		}

		/// <summary>
		/// The parent argument is ignored; every call returns the same AttributeValues collection.
		/// </summary>
		IEnumerable ITreeModel.GetChildren(object parent) {
			return this.AttributeValues;
		}

		bool ITreeModel.HasChildren(object parent) {
			return this.AttributeValues.Count > 0;
		}
	}
}
