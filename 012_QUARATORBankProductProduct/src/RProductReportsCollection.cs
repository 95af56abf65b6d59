/*
 * Lists the printing forms of one product, read with the product's ID as p_nAGRC and with ColID
 * set to t34pkey. After loading, each item is given the collection's product. FullLoad loads the
 * list once and then has each form load itself fully.
 */
using System;
using QUARATOR.BankProduct.Product;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;


namespace QUARATOR.BankProduct.Product
{
	[RReadCollection ("PRODUCT.ProductReports_GetListCRS", ColID = "t34pkey", AutoAddErrorParam = false)]
	public class RProductReportsCollection : RObjectCollection<RProductReports>
	{
		#region	Declaring variables
		private	Nullable<decimal>	nAGRC;
		private	RProductBase		objProduct;
		#endregion

		#region Construktots		
		public RProductReportsCollection(RProductBase p_objProduct) : base()
		{
			Product = p_objProduct;
		}
		#endregion

		#region Public Properties
		public RProductBase Product
		{
			get
			{
				return objProduct;
			}
			private set
			{
				objProduct = value;
				// AGRC is copied once, here, so it keeps the ID the product had when the
				// collection was built.
				if (objProduct != null)
					AGRC = objProduct.ID;
				else
					AGRC = null;
			}
		}

		[RServiceProperty("p_nAGRC")]
		private Nullable<decimal> AGRC
		{
			get
			{
				return nAGRC;
			}
			set
			{
				nAGRC = value;
			}
		}	 		
		#endregion

		#region Public methods
		public override void Load(IRSaveProvider provider)
		{
			base.Load (provider);
			// Product must be non-null before rows are loaded, because the item's Product setter
			// throws on null.
			foreach (RProductReports objItem in this)
			{
				objItem.Product = Product;
			}
		}

		#endregion


		public void FullLoad()
		{
			if (!IsLoad)
			{
				base.Load();
			}

			foreach (RProductReports objItem in this)
			{
				objItem.FullLoad();
			}
		}
	}
}
