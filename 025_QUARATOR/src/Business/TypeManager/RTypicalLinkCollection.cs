/*
 * Holds the typical links as a collection that is loaded through the read procedure named in the
 * class attribute, and finds links by ID. The static factory takes a save provider from the pool,
 * attaches a service as the load adapter, loads, and then detaches it. The MBST constructor stores
 * MBST and loads at once.
 */
using System.Linq;
using QUARATOR.Business.TypeManager.Internal.Service;
using QUARATOR.Common;



namespace QUARATOR.Business.TypeManager
{	
	[RReadCollection("OBJECT_LINK.GetTypicalLinkCollection", AutoAddErrorParam = false, 
		Method = RReadMethod.Procedure, ColID = "C01LTYP"
	)]
	public class RTypicalLinkCollection : RObjectCollection<ITypicalLink>, ITypicalLinkCollection
	{
		public RTypicalLinkCollection()
			: base()
		{
		}

		// Подготовка сериализуемого типа для загрузки
		internal static RTypicalLinkCollection GetTypicalLinkCollection()
		{
			RTypicalLinkCollection result = null;

			// The provider is disposed when the using block ends, so loading must finish inside
			// it.
			using (IRSaveProvider nSaveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
			{
				RGetTypicalLinkCollectionService service = new RGetTypicalLinkCollectionService();
				result = new RTypicalLinkCollection();
				result.Adapter = service;
				result.Load(nSaveProvider);
				// The adapter is reset after loading, so the returned collection does not keep
				// referring to the service.
				result.Adapter = null;
			}

			return result;
		}


		#region MBST

		#region Constructors
		public RTypicalLinkCollection(decimal MBST)
		{
			// MBST is assigned before Load, so the value is already set when loading runs.
			this.MBST = MBST;
			this.Load();
		}
		#endregion

		#region Implementation

		#region Methods

		public ITypicalLink FindByID(decimal typicalLinkID)
		{
			// This is a linear scan. It returns null when no link matches, and the first match
			// when IDs repeat.
			return this.FirstOrDefault(p => p.ID.Equals(typicalLinkID));
		}

		public ITypicalLink FindByID(StandardTypicalLink typicalLinkID)
		{
			// The enum's numeric value is compared directly with the link ID.
			ITypicalLink result = this.FindByID((decimal)typicalLinkID);
			return result;
		}
		#endregion

		#region Properties
		[RServicePropertyAttribute("MBST")]
		public decimal MBST { get; set; }
		#endregion

		#endregion

		#endregion
	}
}
