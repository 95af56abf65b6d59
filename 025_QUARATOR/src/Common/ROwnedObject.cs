/*
 * Base object owned by a parent object. The parent reference, its ID and its type ID live in the
 * base class field store under three static keys. Assigning OwnedObject copies the parent's ID and
 * type ID and subscribes to its PropertyChanged, so later ID or TypeID changes on the parent are
 * mirrored here. Reading OwnedObject when only the two IDs are known loads the parent lazily from
 * RBusinessObjectFactory.Current. Clone detaches the copy from any parent.
 */
using System;
using QUARATOR.Business;
using QUARATOR.Core;
using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;
using System.Xml.Serialization;
using System.Linq.Expressions;
using System.ComponentModel;

namespace QUARATOR.Common
{
	/// <summary>
	/// Класс объекта , владеющегося другим объектом.
	/// </summary>
	[Serializable()]
    public abstract class ROwnedObject : RObject
	{
		/// <summary>
		/// Key objects for GetField/SetField. The three properties below are views over those
		/// stored values, not ordinary backing fields.
		/// </summary>
		static object KEY_OWNEDOBJECT = new object();
		static object KEY_OWNEDID = new object();
		static object KEY_OWNEDTYPEID = new object();

		private IObject m_OwnedObject
		{
			get
			{ 
				return GetField<IObject>(KEY_OWNEDOBJECT); 
			}
			set
			{
				SetField(KEY_OWNEDOBJECT, value);
			}
		}


		private long m_nOwnedObjectID
		{
			get { return GetFieldLong(KEY_OWNEDID); }
			set { SetFieldLong(KEY_OWNEDID, value); }
		}


		private long m_nOwnedObjectTypeID
		{
			get { return GetFieldLong(KEY_OWNEDTYPEID); }
			set { SetFieldLong(KEY_OWNEDTYPEID, value); }
		}


		/// <summary>
		/// Конструктор по умолчанию для ObjectData и т.п.
		/// </summary>
		/// <param name="parentObject">Родительский объект</param>
		protected ROwnedObject(IObject parentObject)
		{
			// Goes through the public setter so the IDs are copied and the handler attached. A
			// null parent leaves both IDs at zero.
			OwnedObject = parentObject;
		}


		/// <summary>
		/// Maps the flag to a usage mode: true gives Edit, false gives View.
		/// </summary>
		protected ROwnedObject(IObject parentObject, bool editMode):base(editMode ? ObjectUsingMode.Edit : ObjectUsingMode.View)
		{
			OwnedObject = parentObject;
		}


		/// <summary>
		/// Конструктор по умолчанию
		/// </summary>
		protected ROwnedObject() : this(null)
		{
		}

		/// <summary>
		/// Идентификатор родительского объекта
		/// </summary>
		[XmlIgnore()]
		public decimal OwnedObjectID
		{
			get { return (decimal)m_nOwnedObjectID; }
			set 
			{ 
				// Stored as long. Convert.ToInt64 rounds a fractional decimal to the nearest even
				// value (12.5 becomes 12) and throws OverflowException outside the long range.
				m_nOwnedObjectID = Convert.ToInt64(value);
				NotifyPropertyChanged(() => OwnedObjectID);
			}
		}

		/// <summary>
		/// Идентификатор типа родительского объекта
		/// </summary>
		[XmlIgnore()]
		public long OwnedObjectTypeID
		{
			get 
			{ 
				return m_nOwnedObjectTypeID; 
			}
			set
			{
				m_nOwnedObjectTypeID = value;
				NotifyPropertyChanged(() => OwnedObjectTypeID);
			}
		}

		/// <summary>
		/// Возвращает родительский объект данного объекта данных
		/// </summary>
		public IObject OwnedObject
		{
			get
			{
				// Lazy load happens only when both IDs are non-zero. For example, ID 42 with type
				// 0 returns null. Once loaded, the parent is cached in the field store.
				if (m_OwnedObject == null && OwnedObjectID != 0m && OwnedObjectTypeID != 0L)
				{
					m_OwnedObject = RBusinessObjectFactory.Current.GetObject(OwnedObjectID, OwnedObjectTypeID);
					m_OwnedObject.PropertyChanged += OnOwnedObject_PropertyChanged;
				}

				return m_OwnedObject;
			}
			set
			{
				// Unsubscribes from the previous parent first, so its later changes stop updating
				// this object.
				if (m_OwnedObject != null)
				{
					m_OwnedObject.PropertyChanged -= OnOwnedObject_PropertyChanged;
				}

				m_OwnedObject = value;

				if (m_OwnedObject != null)
				{
					OwnedObjectID = m_OwnedObject.ID;
					OwnedObjectTypeID = m_OwnedObject.TypeID;
					m_OwnedObject.PropertyChanged += OnOwnedObject_PropertyChanged;
				}
				else
				{
					OwnedObjectID = 0;
					OwnedObjectTypeID = 0;
				}

				NotifyPropertyChanged(() => OwnedObject);
			}
		}

		protected virtual void OnOwnedObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Matches the event's property name case-insensitively against the names of the ID and
			// TypeID properties, then copies the new value from the parent.
			if (String.Compare(e.PropertyName, GetPropertyName(()=>ID), true) == 0)
				OwnedObjectID = OwnedObject.ID;
			else if (String.Compare(e.PropertyName, GetPropertyName(()=>TypeID), true) == 0)
				OwnedObjectTypeID = OwnedObject.TypeID;
		}

		public override object Clone()
		{
			var o=(ROwnedObject)base.Clone();

			// Sets the copy's parent to null through the setter, which also sets its OwnedObjectID
			// and OwnedObjectTypeID to zero.
			o.OwnedObject = null;

			return o;
		}
	}
}
