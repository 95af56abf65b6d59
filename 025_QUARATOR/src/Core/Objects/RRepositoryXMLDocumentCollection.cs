using System;
using System.Linq;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Core.Objects
{
	/// <summary>
	/// Коллекция, описывающая полнотекстовые документы в соответствие с их метаданными
	/// </summary>
	[RReadCollectionAttribute("XMLREPOSIT.GET_STANDARD_CRS", AutoAddErrorParam = false, Method = RReadMethod.Procedure, ColID = "x10obid")]
	public class RRepositoryXMLDocumentCollection : RObjectCollection<RRepositoryXMLDocument>
	{
		public RRepositoryXMLDocumentCollection()
			: base()
		{
		}

		/// <summary>
		/// Выполняет поиск в коллекции по имени документа
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public RRepositoryXMLDocument FindByName(String name)
		{
			// Exact, case-sensitive match that returns the first hit; an item whose Name is null
			// throws.
			return this.Where(p => p.Name.Equals(name)).FirstOrDefault();
		}

		public RRepositoryXMLDocument FindByID(decimal iD)
		{
			// Returns null when no item has that ID.
			return this.Where(p => p.ID == iD).FirstOrDefault();
		}
	}
}
