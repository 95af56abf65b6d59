using System;
using System.Xml;
using QUARATOR.Business;
using QUARATOR.Business.Core;
using QUARATOR.Core;

namespace QUARATOR.Common
{
	/// <summary>
	/// Перегруженный объект. Клиент может сохранять перезагруженный объект путем просто выгрузки хмл данных объекта без загрузки самого объекта. 
	/// При желании можно полностью загружать объект и сохранять аналогично загруженному объекту.
	/// Загрузка XML обеспечивается силами разработчика.
	/// Загружамая XML храниться внутри.
	/// </summary>
	/// <typeparam name="T">Тип ID объекта.</typeparam>
	[Serializable()]
	public abstract class ROverloadedOnServerBussinessObject<T> : RBusinessObject<T>
        where T : IConvertible
	{
		/// <summary>
		/// Документ загруженной XML
		/// </summary>
		[NonSerialized]
		private XmlNode loadedFromXMLDocument = null;

		/// <summary>
		/// Returns the markup that VirtAppendToXML places inside the parent node; it should hold a
		/// single root element, because only the first child is returned.
		/// </summary>
		protected abstract string GetXML();

		/// <summary>
		/// Persists the object straight from the stored XML node and returns the new ID, which
		/// VirtSave then assigns through SetID.
		/// </summary>
		protected abstract decimal SaveFromXML(IRSaveProvider pConnection, XmlNode loadedFromXMLDocument);

		public ROverloadedOnServerBussinessObject(bool bNew) : base(bNew)
		{
		}

		public ROverloadedOnServerBussinessObject() : base()
		{
		}

		public ROverloadedOnServerBussinessObject(decimal id) : base(id)
		{
		}

		public ROverloadedOnServerBussinessObject(decimal id, string name) : base(id, name)
		{
		}

		public ROverloadedOnServerBussinessObject(decimal id, long type, string name)
            : base(id, type, name)
		{
		}

		public ROverloadedOnServerBussinessObject(ObjectUsingMode usingMode)
            : base(usingMode)
		{
		}

		public ROverloadedOnServerBussinessObject(decimal id, ObjectUsingMode usingMode)
            : base(id, usingMode)
		{
		}

		public ROverloadedOnServerBussinessObject(decimal id, long typeID, ObjectUsingMode usingMode)
            : base(id, typeID, usingMode)
		{
		}

		/// <summary>
		/// Признак того, что объект сохраняется из XML
		/// </summary>
		public bool IsSavedFromXML
		{
			get
			{
				// True from the moment VirtLoadFromXML stores a node until a successful VirtSave
				// clears it.
				return loadedFromXMLDocument != null;
			}
		}

		/// <summary>
		/// Определяет, необходимо ли сохранение объекта
		/// </summary>
		public override bool NeedToSave
		{
			get
			{
				// A pending XML node forces a save even when no property has changed.
				return (loadedFromXMLDocument != null) || base.NeedToSave || NeedToSaveBase;
			}
		}

		protected virtual void VirtSaveBase(IRSaveProvider pConnection)
		{
		}

		protected virtual void VirtBeforeSaveBase(IRSaveProvider pConnection)
		{
		}

		/// <summary>
		/// Lets a subclass request a save through the normal path when the base class sees no
		/// changes.
		/// </summary>
		protected virtual bool NeedToSaveBase
		{
			get
			{
				return false;
			}
		}

		protected virtual void VirtCheckValueBase(string propName, object propValue, IErrorCollection result)
		{
		}

		protected override XmlNode VirtAppendToXML(XmlNode parent)
		{
			parent.InnerXml = GetXML();
			// Returns the first child of the parent, so any further top-level nodes produced by
			// GetXML are not returned.
			return parent.FirstChild;
		}

		protected override void VirtLoadFromXML(XmlNode node)
		{
			// The node is only held here, not parsed into properties; it is written out on the
			// next save.
			loadedFromXMLDocument = node;
		}

		protected override void VirtMerge(IBaseObject source, MergeMode mode)
		{
			var so = source as ROverloadedOnServerBussinessObject<T>;

			// Merging copies only the pending XML node, and a source of another type makes so
			// null, so this line throws.
			loadedFromXMLDocument = so.loadedFromXMLDocument;
		}

		protected override void VirtSave(IRSaveProvider pConnection)
		{
			if (IsSavedFromXML)
			{
				// The XML path bypasses base.VirtSave and the Before/After hooks entirely.
				decimal id = SaveFromXML(pConnection, loadedFromXMLDocument);
				SetID(id);
				// Clearing the node makes the next save take the normal path and resets
				// NeedToSave.
				loadedFromXMLDocument = null;
			}
			else
			{
				// The order is fixed: the before-hook, then the base save, then the after-hook,
				// which sees the saved state.
				VirtBeforeSaveBase(pConnection);
				base.VirtSave(pConnection);
				VirtSaveBase(pConnection);
			}
		}

		protected override IErrorCollection VirtCheckValue(string propName, object propValue)
		{
			IErrorCollection errors = base.VirtCheckValue(propName, propValue);

			// Subclass value checks are skipped while an XML save is pending, since the properties
			// were not loaded from it.
			if (!IsSavedFromXML)
				VirtCheckValueBase(propName, propValue, errors);

			return errors;
		}
	}

    /// <summary>
	/// Перегруженный объект. Клиент может сохранять перезагруженный объект путем просто выгрузки хмл данных объекта без загрузки самого объекта. 
	/// При желании можно полностью загружать объект и сохранять аналогично загруженному объекту.
	/// Загрузка XML обеспечивается силами разработчика.
	/// Загружамая XML храниться внутри.
	/// </summary>
	[Serializable()]
	public abstract class ROverloadedOnServerBussinessObject : RBusinessObject
	{
		/// <summary>
		/// Документ загруженной XML
		/// </summary>
		[NonSerialized]
		private XmlNode loadedFromXMLDocument = null;

		protected abstract string GetXML();

		protected abstract decimal SaveFromXML(IRSaveProvider pConnection, XmlNode loadedFromXMLDocument);

		public ROverloadedOnServerBussinessObject()
			: base()
		{
		}

		public ROverloadedOnServerBussinessObject(decimal id)
			: base(id)
		{
		}

		public ROverloadedOnServerBussinessObject(decimal id, long type, string name)
			: base(id, type, name)
		{
		}

		public ROverloadedOnServerBussinessObject(bool isNew)
			: base(isNew)
		{
		}

		/// <summary>
		/// Признак того, что объект сохраняется из XML
		/// </summary>
		public bool IsSavedFromXML
		{
			get
			{
				return loadedFromXMLDocument != null;
			}
		}

		/// <summary>
		/// Определяет, необходимо ли сохранение объекта
		/// </summary>
		public override bool NeedToSave
		{
			get
			{
				// Same rule as the generic version; only the order of the OR operands differs.
				return (loadedFromXMLDocument != null) || NeedToSaveBase || base.NeedToSave;
			}
		}

		protected virtual void VirtSaveBase(IRSaveProvider pConnection)
		{
		}

		protected virtual void VirtBeforeSaveBase(IRSaveProvider pConnection)
		{
		}

		protected virtual bool NeedToSaveBase
		{
			get
			{
				return false;
			}
		}

		protected virtual void VirtCheckValueBase(string propName, object propValue, IErrorCollection result)
		{
		}

		protected override XmlNode VirtAppendToXML(XmlNode parent)
		{
			parent.InnerXml = GetXML();
			return parent.FirstChild;
		}

		protected override void VirtLoadFromXML(XmlNode node)
		{
			loadedFromXMLDocument = node;
		}

		protected override void VirtMerge(IBaseObject source, MergeMode mode)
		{
			var so = source as ROverloadedOnServerBussinessObject;

			// As in the generic class, a source of another type makes so null and this line
			// throws.
			loadedFromXMLDocument = so.loadedFromXMLDocument;
		}

		protected override void VirtSave(IRSaveProvider pConnection)
		{
			if (IsSavedFromXML)
			{
				decimal id = SaveFromXML(pConnection, loadedFromXMLDocument);
				SetID(id);
				// Resets the object to the normal save path after the XML has been written.
				loadedFromXMLDocument = null;
			}
			else
			{
				VirtBeforeSaveBase(pConnection);
				base.VirtSave(pConnection);
				VirtSaveBase(pConnection);
			}
		}

		protected override IErrorCollection VirtCheckValue(string propName, object propValue)
		{
			IErrorCollection errors = base.VirtCheckValue(propName, propValue);

			if (!IsSavedFromXML)
				VirtCheckValueBase(propName, propValue, errors);

			return errors;
		}
	}
}
