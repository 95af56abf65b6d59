using System.Collections.Generic;
using System.Linq;
using QUARATOR.Business.Client.Services;
using QUARATOR.Common;

namespace QUARATOR.Business.Client
{
	/// <summary>
	/// Identity documents of a client.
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
		/// The client that owns the documents.
		/// </summary>
		[RNonServiceProperty]
		public RClient Owner { get; private set; }

		[RServiceProperty("p_nCLID")]
		private decimal CLID
		{
			get { return Owner.ID; }
		}

		/// <summary>
		/// All documents are read, inactive ones included.
		/// </summary>
		[RServiceProperty("p_nActiveOnly")]
		private decimal ActiveOnly
		{
			get { return 0; }
		}

		/// <summary>
		/// The main document: the active document whose type sorts first.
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
		/// A document of the given type that is not deleted; null when there is none.
		/// </summary>
		public RClientIdentDoc FindByDocumentType(decimal p_nDocumentTypeID)
		{
			return this.FirstOrDefault(doc => !doc.Deleted && doc.Type.ID == p_nDocumentTypeID);
		}

		/// <summary>
		/// The document equal to the given one; null when there is none.
		/// </summary>
		public RClientIdentDoc Find(RBaseClientIdentDoc p_objDoc)
		{
			return this.FirstOrDefault(doc => doc.Equals(p_objDoc));
		}

		/// <summary>
		/// Whether the collection holds a document equal to the given one.
		/// </summary>
		public bool Exist(RBaseClientIdentDoc p_objDoc)
		{
			return Find(p_objDoc) != null;
		}

		/// <summary>
		/// The client's documents in history snapshot <paramref name="htid"/>.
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
	/// Identity documents of a historical client.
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
		/// The historical client that owns the documents.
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
		/// A document of the given type that is not deleted; null when there is none.
		/// </summary>
		public RHistoricalClientIdentDoc FindByDocumentType(decimal p_nDocumentTypeID)
		{
			return this.FirstOrDefault(doc => !doc.Deleted && doc.Type.ID == p_nDocumentTypeID);
		}

		/// <summary>
		/// The document equal to the given one; null when there is none.
		/// </summary>
		public RHistoricalClientIdentDoc Find(RBaseClientIdentDoc p_objDoc)
		{
			return this.FirstOrDefault(doc => doc.Equals(p_objDoc));
		}
	}
}
