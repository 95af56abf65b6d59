/*
 * Holds a list-valued attribute of structure type whose items are AttributeSingleValueStructure
 * values with nested attribute values of their own. Lookups descend into those items:
 * FindByAttribute falls back to AttributeValues, FindValuesByAttribute merges nested non-deleted
 * matches, and the three-argument FindByAttribute finds or creates the item for a record key and
 * continues the search inside it. Validation around saving collects each SaveValue item's errors
 * when both this value and its owner request user validation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Core.AdditionalInfo {
	/// <summary>
	/// Значение списочного атрибута объекта, имеющего структурный тип
	/// </summary>
	internal class AttributeListValueStructure : AttributeListValue, IAttributeListValueStructure {

		internal AttributeListValueStructure(IObjectReference owner, IAttribute attribute, AttributeValue parentAttributeValue) : base(owner, attribute, parentAttributeValue) { }
		internal override AttributeValue FindByAttribute(IAttribute attribute) {
			AttributeValue r = base.FindByAttribute(attribute);
			if (r == null && AttributeValues != null) {
				r = AttributeValues.FindByAttribute(attribute);
			}
			return r;
		}

		public override IList<IAttributeValue> FindValuesByAttribute(IAttribute attribute, bool ifLoaded) {
			IList<IAttributeValue> ls = base.FindValuesByAttribute(attribute, ifLoaded);
			if(ls != null) {
				// Removes this list itself from the base result, if present, before nested matches
				// are appended.
				ls.Remove(this);
			}
			AttributeValueCollection allValues = this.AttributeValues;
			if (allValues != null) {
				var res = allValues.FindValuesByAttribute(attribute, ifLoaded);
				if (res != null && res.Count > 0) {
					if (ls == null)
						ls = new List<IAttributeValue>();
					foreach (var item in res) {
						// Items marked deleted are left out of the result.
						if (!item.Deleted) {
							ls.Add(item);
						}
					}
				}
			}
			return ls;
		}

		protected override AttributeValue CreateItem() {
			return new AttributeSingleValueStructure(this.Owner, this.Attribute, ParentAttributeValue);
		}

		internal override AttributeValue FindByAttribute(IAttribute attribute, int? recn, int? prcn) {
			AttributeValue res = null;
			bool cmpAttr = this.Attribute.Equals(attribute);
			bool cmpParAttr = false;
			bool cmpIsColl = false;
			// Walks up the parent chain of attribute; cmpParAttr becomes true if this list's
			// attribute is an ancestor, and cmpIsColl records whether attribute or any ancestor
			// below it is a collection.
			if (!cmpAttr) {
				IAttribute pAttr = attribute;
				while (pAttr != null) {
					if (pAttr.IsCollection) cmpIsColl = true;
					pAttr = pAttr.ParentAttribute;
					if (pAttr != null) {
						if (this.Attribute.Equals(pAttr)) {
							cmpParAttr = true;
							pAttr = null;
						}
					}
				}
			}
			if (cmpAttr || cmpParAttr) {
				// Without a record number the list itself is the match.
				if (!recn.HasValue) {
					res = this;
				} else {
					int key = -1;
					AttributeValue buf = null;
					// With a collection in between, prcn is the key, else recn; e.g. recn 7, prcn
					// 3 and a nested collection select item 3. Both must have values, since
					// creation reads both.
					if (cmpIsColl) {
						key = prcn.Value;
					} else {
						key = recn.Value;
					}
					// A missing item is created, stamped with recn and prcn, and registered in
					// SaveValue and the list, so later calls with the same key reuse it.
					if (!this.SaveValue.TryGetValue(key, out buf)) {
						buf = CreateItem();
						buf.RECN = recn.Value;
						buf.PRCN = prcn.Value;
						this.SaveValue.Add(key, buf);
						this.GetListValue().Add(buf);
					}
					res = buf.FindByAttribute(attribute, recn, prcn);
				}
			}
			return res;
		}



		protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider) {
			IErrorCollection res = new RErrorCollection();
			// Both flags must be true; otherwise the empty collection is returned.
			if (this.NeedUserValidate && (this.Owner as RValidateableObject).NeedUserValidate) {
				foreach (var item in this.SaveValue) {
					AttributeValue sav = item.Value;
					IErrorCollection r = sav.ValidateBeforeSaving_Internal(provider);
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
		/// The parent argument is ignored; children are always AttributeValues.
		/// </summary>
		IEnumerable ITreeModel.GetChildren(object parent) {
			return this.AttributeValues;
		}

		bool ITreeModel.HasChildren(object parent) {
			return this.AttributeValues.Count > 0;
		}
	}
}
