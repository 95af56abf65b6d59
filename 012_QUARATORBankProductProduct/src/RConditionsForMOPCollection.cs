/*
 * Lists the early-repayment conditions of one product, read through the collection attribute with
 * the product's ID as the p_nAGRC parameter. After loading, every item is given the collection's
 * product, which subscribes it to that product's events.
 */
using QUARATOR.BankProduct.Product;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Collection;

namespace QUARATOR.BankProduct.Product
{
	[RReadCollection("PRODUCT.CredDebtPrdRepayAmnt_GetLstCRS", ThisOnly = true)]
	public class RConditionsForMOPCollection : RBaseObjectCollection<RConditionsForMOP>
	{
		#region Declaring variables
		private	RProductBase objProduct;
		#endregion

		#region pablic construktors
		public RConditionsForMOPCollection() : base()
		{
		}

		public RConditionsForMOPCollection(RProductBase p_objProduct) : base()
		{
			Product = p_objProduct;
		}
		#endregion

		#region Public properties
		[RServiceProperty("p_nAGRC")]
		private decimal? ProductID
		{
			get
			{
				// Read live from Product, so a product that receives its ID after construction is
				// queried with that ID.
				if (Product == null)
					return null;
				else
					return Product.ID;
			}
		}

		private RProductBase Product
		{
			get
			{
				return objProduct;
			}
			set
			{
				objProduct = value;
			}
		}
		#endregion

		#region Public methods
		public override void Load(IRSaveProvider provider)
		{
			base.Load (provider);
			// Product must be set before rows are loaded, because the item's setter throws on
			// null.
			foreach (RConditionsForMOP objItem in this)
			{
				objItem.Product = Product;
			}
		}
		#endregion


		/// <summary>
		/// Loads the list only if it is not yet loaded, then has each condition load itself fully.
		/// </summary>
		public void FullLoad()
		{
			if (!IsLoad)
			{
				base.Load();
			}

			foreach (RConditionsForMOP objCond in this)
			{
				objCond.FullLoad();
			}
		}

    }
}
