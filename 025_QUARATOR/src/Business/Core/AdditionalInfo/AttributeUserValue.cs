/*
 * Holds one loaded value of a user attribute on an owning object and ties its new and deleted
 * state to the owner and to the parent value. Loading goes through VirtLoad in one of two ways:
 * the owner's dynamic-properties provider fills it, or a data record is read. In both cases the
 * raw value goes to LoadFromSerializedValue, which sets the serialized-load flag and then calls
 * the overridable VirtLoadFromSerializedValue. GetValue and SetValue both call CheckLoad first, so
 * the first access triggers a load, and GetValue does this while holding a lock on the owner.
 */
using System;
using System.Threading;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.TypeManager;
using QUARATOR.Core.Metadata;
using QUARATOR.Business.TypeManager;


namespace QUARATOR.Business.Core.AdditionalInfo
{
	internal abstract partial class AttributeUserValue : AttributeValue
	{
		/// <summary>
		/// Value code kept in the B88MCOD column; it is null when that column held DBNull.
		/// </summary>
		protected long? m_Code;
		private object m_Value;
		private AttributeValue m_ParentAttributeValue;

		private bool m_bLoadedFromSerializedValue = false;

		internal AttributeUserValue(IObjectReference owner, IAttribute attribute, AttributeValue parentAttributeValue)
			: base(owner, attribute)
		{
			m_ParentAttributeValue = parentAttributeValue;
		}

		protected bool IsLoadedFromSerializedValue
		{
			get { return m_bLoadedFromSerializedValue; }
			set { m_bLoadedFromSerializedValue = value; }
		}

		protected override bool IsNew()
		{
			// The value counts as new if it, its owner or its parent value is new, but a read-only
			// attribute is never reported as new.
			bool result = base.IsNew() || Owner.New || (ParentAttributeValue != null && ParentAttributeValue.New);

			if (Attribute != null && Attribute.IsReadOnly)
				result = false;

			return result;
		}

		protected internal override Object CurrentValue { get { return m_Value; } }

		protected override bool IsChanged()
		{
			// While the owner is in history mode, no change is ever reported.
			return !Owner.IsHistoryMode && base.IsChanged();
		}

		protected override bool IsDeleted()
		{
			bool result = base.IsDeleted();
			// Deletion of the owner or of the parent value also marks this value as deleted.
			result = result || Owner.Deleted || (ParentAttributeValue != null && ParentAttributeValue.Deleted);
			return result;
		}

		internal override AttributeValue ParentAttributeValue { get { return m_ParentAttributeValue; } }

		/// <summary>
		/// The getter runs CheckLoad before returning, so reading ValueID can trigger a load; the
		/// setter writes m_Code without loading.
		/// </summary>
		[RSavedProperty("B88MCOD")]
		internal long? ValueID { get { CheckLoad(); return m_Code; } set { m_Code = value; } }

		protected void FillAttributeValueAndHisFriends()
		{
            // The provider call is skipped when the owner's ID is 0.
            if (Owner.ID != 0)
            {
                // Если объекта не существует, то система обмана будет расстроена
                // - взбунтуются new-процедуры атрибутов
                (Owner as RObjectReference).DynamicPropertiesProvider.FillAttributeValueAndHisFriends2(this.Attribute);
            }
		}

		protected void FillAttributeValueAndHisFriends(IRSaveProvider provider)
		{
			(Owner as RObjectReference).DynamicPropertiesProvider.FillAttributeValueAndHisFriends2(this.Attribute, provider);
		}

		protected override object GetValue()
		{
			bool lockTaken = false;
			try
			{
				// The lock on the owner makes concurrent first reads of this owner's values load
				// one at a time; m_Value itself is read after the lock is released.
				Monitor.Enter(Owner, ref lockTaken);
				CheckLoad();
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(Owner);
				}
			}
			return m_Value;
		}

		internal override void ResetDefaultValue()
		{
			m_Value = null;
			this.RaisePropertyChanged(() => Value);
			this.NotifyPropertyChanged(() => IsEmpty);
			base.ResetDefaultValue();
		}

		protected override void OnRefresh()
		{
			base.OnRefresh();
			m_Value = null;
			this.RaisePropertyChanged(() => Value);
			this.NotifyPropertyChanged(() => IsEmpty);
		}

		protected override void SetValue(object val)
		{
			// Loads first, so the assigned value goes into an instance that is already loaded.
			CheckLoad();
			m_Value = val;
		}

		protected void InternalSetValue(object value)
		{
			// DBNull, as returned by data readers, is stored as null.
			SetValue((value == System.DBNull.Value) ? null : value);
		}

		internal void SetLoadedFromSerializedValue(bool val)
		{
			m_bLoadedFromSerializedValue = val;
		}

		internal void LoadFromSerializedValue(object val)
		{
			// The flag is set before the virtual load, so overrides already see
			// IsLoadedFromSerializedValue as true.
			SetLoadedFromSerializedValue(true);
			VirtLoadFromSerializedValue(val);
		}

		protected virtual void VirtLoadFromSerializedValue(object val)
		{
			InternalSetValue(val);
		}


		protected override void VirtLoad(IRSaveProvider provider)
		{
			FillAttributeValueAndHisFriends(provider);
		}

		protected override void VirtLoad(System.Data.IDataRecord reader)
		{
			object val = null;
			bool isNeedDefaultValue = false;
			int colIndex = -1;

			//?? По идее, не зависимо ни от чего вычитка одинакова - существует ли такое свойство в объекте или нет.
			bool isSimpleObject = Attribute.IsHasDopInfoRealization;
			if (isSimpleObject)
			{
				// Only attributes with a dop-info realization look up B88INFO; for all others
				// colIndex stays -1 and the column-per-attribute branch below runs.
				colIndex = reader.GetOrdinal("B88INFO");
			}

			if (colIndex >= 0)
			{
				// Для свойств объекта, у которых есть настоящий класс атрибута.
				val = reader.GetString(colIndex);

				// DBNull in these columns falls back to 0 for RECN and to null for ValueID.
				colIndex = reader.GetOrdinal("B88RECN");
				RECN = reader.IsDBNull(colIndex) ? 0 : reader.GetInt32(colIndex);

				colIndex = reader.GetOrdinal("B88MCOD");
				ValueID = reader.IsDBNull(colIndex) ? (long?)null : reader.GetInt64(colIndex);

				// A null B88MBID marks a row that still needs its default value applied further
				// down.
				colIndex = reader.GetOrdinal("B88MBID");
				isNeedDefaultValue = reader.IsDBNull(colIndex); // для обратной совместимости
			}
			else
			{
				// Атрибуты, которые пишутся в колонки таблиц.
				string attr = "A" + Convert.ToInt64(Attribute.ID).ToString();
				// The column name is "A" plus the attribute ID, so ID 42 reads column A42; the
				// first table-field realization that finds the column wins, and val stays null if
				// none does.
				foreach (IAttributeRealization v in Attribute.Realizations)
				{
					IAttributeRealizationTableField realization = v as IAttributeRealizationTableField;
					if (realization != null)
					{
						colIndex = reader.GetOrdinal(attr);
						if (colIndex >= 0)
						{
							val = reader[colIndex];
							break;
						}
					}
				}
			}

			// The value from the record is loaded even when it is null; dynamic properties are
			// registered only when the owner is in edit mode.
			LoadFromSerializedValue(val);
			if (Owner.IsEditMode)
			{
				SetDinProp(); // бизнес объект только
			}

			// For a non-collection value under user validation, the default from RField replaces
			// the loaded value through a second LoadFromSerializedValue.
			if (isNeedDefaultValue && !IsCollection && NeedUserValidate)
			{
				// старые объекты, которые будут открыты на редактирование и потом сохранены, получат значения по умолчанию. 
				// Но только не для коллекций:
				// Измененная коллекция (когда открыли объект на редактирование) 
				// c первым элементом без значения няподелаешь,
				// если с первым элементом пытаться сделать умную штуку по умолчанию.
				val = (Attribute as RField).GetDefaultValue(Owner, this);
				LoadFromSerializedValue(val);
			}
		}
	}
}
