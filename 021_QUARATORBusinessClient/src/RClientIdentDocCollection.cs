using System.Collections.Generic;
using System.Linq;
using QUARATOR.Business.Client.Services;
using QUARATOR.Common;

namespace QUARATOR.Business.Client
{
	/// <summary>
	/// Удостоверения личности клиента.
	/// </summary>
	[RReadCollection("IDENTDOC.GetDocumentsCRS", Method = RReadMethod.InputOutputCursorByNumber)]
	public class RClientIdentDocCollection : RObjectCollection<RClientIdentDoc>
	{
		public RClientIdentDocCollection(RClient p_objOwner)
		{
			Owner = p_objOwner;
		}

		public RClientIdentDocCollection(IEnumerable<RClientIdentDoc> coll, RClient p_objOwner)
			: base(coll)
		{
			Owner = p_objOwner;
		}

		/// <summary>
		/// Клиент, которому принадлежат документы.
		/// </summary>
		[RNonServiceProperty]
		public RClient Owner { get; private set; }

		[RServiceProperty("p_nCLID")]
		private decimal CLID
		{
			get { return Owner.ID; }
		}

		/// <summary>
		/// Читаются все документы, и недействительные тоже.
		/// </summary>
		[RServiceProperty("p_nActiveOnly")]
		private decimal ActiveOnly
		{
			get { return 0; }
		}

		/// <summary>
		/// Основной документ: действительный документ с наименьшим порядком типа.
		/// </summary>
		public RClientIdentDoc MainDocument
		{
			get
			{
				return this.Where(doc => doc.IsActive && !doc.Deleted && !doc.Type.IsInternalServiceDocument)
					.OrderBy(doc => doc.Type.SortOrder)
					.FirstOrDefault();
			}
		}

		/// <summary>
		/// Неудалённый документ заданного типа; null, если такого нет.
		/// </summary>
		public RClientIdentDoc FindByDocumentType(decimal p_nDocumentTypeID)
		{
			return this.FirstOrDefault(doc => !doc.Deleted && doc.Type.ID == p_nDocumentTypeID);
		}

		/// <summary>
		/// Документ, равный заданному; null, если такого нет.
		/// </summary>
		public RClientIdentDoc Find(RBaseClientIdentDoc p_objDoc)
		{
			return this.FirstOrDefault(doc => doc.Equals(p_objDoc));
		}

		/// <summary>
		/// Есть ли в коллекции документ, равный заданному.
		/// </summary>
		public bool Exist(RBaseClientIdentDoc p_objDoc)
		{
			return Find(p_objDoc) != null;
		}

		/// <summary>
		/// Документы клиента в срезе истории <paramref name="htid"/>.
		/// </summary>
		public static RClientIdentDocCollection GetObjectHistoricalCollection(decimal htid)
		{
			var collection = new RClientIdentDocCollection(null);
			collection.Adapter = new RReadClientCutOfHistoryDocumentCollectionService(htid);
			((QUARATOR.Collection.ObservableCollectionWithViewFactory<RClientIdentDoc>)collection).Load();
			return collection;
		}
	}

	/// <summary>
	/// Удостоверения личности исторического клиента.
	/// </summary>
	[RReadCollection("H_IDENTDOC.GetDocumentsCRS", Method = RReadMethod.InputOutputCursorByNumber)]
	public class RHistoricalClientIdentDocCollection : RObjectCollection<RHistoricalClientIdentDoc>
	{
		public RHistoricalClientIdentDocCollection(RHistoricalClient p_objOwner)
		{
			Owner = p_objOwner;
		}

		public RHistoricalClientIdentDocCollection(IEnumerable<RHistoricalClientIdentDoc> coll)
			: base(coll)
		{
		}

		/// <summary>
		/// Исторический клиент, которому принадлежат документы.
		/// </summary>
		[RNonServiceProperty]
		public RHistoricalClient Owner { get; private set; }

		[RServiceProperty("p_nHTID")]
		private decimal HTID
		{
			get { return Owner.ID; }
		}

		[RServiceProperty("p_nActiveOnly")]
		private decimal ActiveOnly
		{
			get { return 0; }
		}

		/// <summary>
		/// Неудалённый документ заданного типа; null, если такого нет.
		/// </summary>
		public RHistoricalClientIdentDoc FindByDocumentType(decimal p_nDocumentTypeID)
		{
			return this.FirstOrDefault(doc => !doc.Deleted && doc.Type.ID == p_nDocumentTypeID);
		}

		/// <summary>
		/// Документ, равный заданному; null, если такого нет.
		/// </summary>
		public RHistoricalClientIdentDoc Find(RBaseClientIdentDoc p_objDoc)
		{
			return this.FirstOrDefault(doc => doc.Equals(p_objDoc));
		}
	}
}
