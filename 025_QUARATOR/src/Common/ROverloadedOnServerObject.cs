/*
 * Gives an object two save paths. If an XML node was loaded into it, saving hands that node to the
 * subclass's SaveFromXML, takes the returned id and clears the node. Otherwise the save runs
 * VirtBeforeSaveBase, the base save, then VirtSaveBase. Subclasses supply GetXML for
 * serialization. While a node is pending, NeedToSave stays true and the subclass's property checks
 * are skipped.
 */
using System;
using System.Xml;
using QUARATOR.Core;
namespace QUARATOR.Common
{
	[Serializable]
	public abstract class ROverloadedOnServerObject : RObject, QUARATOR.Business.Core.IOverloadedObject
	{
		public ROverloadedOnServerObject() : base() { }

		public ROverloadedOnServerObject(System.Decimal id) : base(id) { }

		public ROverloadedOnServerObject(bool isNew) : base(isNew) { }

		public ROverloadedOnServerObject(System.Decimal id, System.Int64 type) : base(id, type) { }

		public ROverloadedOnServerObject(System.Decimal id, System.Int64 type, System.String name) : base(id, type, name) { }

		public ROverloadedOnServerObject(System.Decimal id, System.String name) : base(id, name) { }

		#region StaticMembers & Internal
		/// <summary>
		/// The node is held from load or merge until a save consumes it.
		/// </summary>
		private XmlNode loadedFromXMLDocument = null;

		protected abstract String GetXML();

		protected abstract System.Decimal SaveFromXML(IRSaveProvider pConnection, XmlNode loadedFromXMLDocument);

		/// <summary>
		/// Загружен из XML документа - для внутреннего применения
		/// </summary>
		public bool IsSavedFromXML
		{
			get
			{
				return (loadedFromXMLDocument != null);
			}
		}

		#endregion

		#region ВсегоНужноСохранить

		/// <summary>
		/// Нужно ли сохранять
		/// </summary>
		public override bool NeedToSave
		{
			get
			{
				// Saving is needed while an XML node is pending, when the subclass reports it, or
				// when the base does.
				return loadedFromXMLDocument != null || NeedToSaveBase || base.NeedToSave;
			}
		}

		#endregion

		#region Save

		protected virtual void VirtSaveBase(IRSaveProvider pConnection)
		{
		}

		/// <summary>
		/// Перегружаемый метод. Вызывается перед сохранением.
		/// Действия, выполняемые в перегруженном методе выполняются в транзакции всего объекта. 
		/// </summary>
		/// <param name="pConnection"></param>
		protected virtual void VirtBeforeSaveBase(IRSaveProvider pConnection)
		{
		}

		#endregion
		#region NeedToSave

		protected virtual bool NeedToSaveBase
		{
			get
			{
				return false;
			}
		}
		#endregion

		#region CheckValue

		protected virtual void VirtCheckValueBase(String propName, Object propValue, IErrorCollection result)
		{
		}
		#endregion

		#region XML сериализация

		protected override XmlNode VirtAppendToXML(XmlNode parent)
		{
			// Replaces the parent's content with the subclass's XML and returns its first child as
			// the appended node.
			parent.InnerXml = GetXML();
			return parent.FirstChild;
		}

		protected override void VirtLoadFromXML(XmlNode node)
		{
			loadedFromXMLDocument = node;
			// Name is read from the XPath result only when a subclass supplies a non-empty path.
			if (!string.IsNullOrEmpty(XPathToName))
			{
				this.Name = loadedFromXMLDocument.SelectSingleNode(XPathToName).Value;
			}
		}

		protected override void VirtMerge(QUARATOR.Business.Core.IBaseObject source, QUARATOR.Business.Core.MergeMode mode)
		{

			ROverloadedOnServerObject o = source as ROverloadedOnServerObject;

			// Only the node reference is copied, so the merged object then saves from the same
			// XML.
			this.loadedFromXMLDocument = o.loadedFromXMLDocument;

		}
		#endregion

		protected override void VirtSave(IRSaveProvider pConnection)
		{
			if (this.IsSavedFromXML)
			{
				System.Decimal value = SaveFromXML(pConnection, loadedFromXMLDocument);

				// The node is cleared after saving, so the next save takes the normal path and
				// NeedToSave is no longer forced.
				this.SetID(value);

				this.loadedFromXMLDocument = null;
			}
			else
			{
				VirtBeforeSaveBase(pConnection);
				base.VirtSave(pConnection);
				VirtSaveBase(pConnection);
			}
		}

		protected virtual String XPathToName
		{
			get { return string.Empty; }
		}

		#region IvalidateableObject Members
		protected override IErrorCollection VirtCheckValue(String propName, Object propValue)
		{
			IErrorCollection result = base.VirtCheckValue(propName, propValue);

			// The subclass's property checks are skipped while XML is pending.
			if (!this.IsSavedFromXML)
				VirtCheckValueBase(propName, propValue, result);

			return result;
		}
		#endregion
	}
}
