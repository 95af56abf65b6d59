/*
 * Holds the allowed operations of one bank product, read through the
 * PRODUCT.AvailableOperation_GetListCRS function. The product's ID is exposed as the p_nAGRC
 * service property, which is null when no product is set. After loading, each item is pointed at
 * the collection's product object. FullLoad loads the list if needed and then fully loads every
 * item.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.Interfaces.TypeManager;

namespace QUARATOR.BankProduct.Product
{
    [RReadCollection("PRODUCT.AvailableOperation_GetListCRS", AutoAddErrorParam = false, Method = RReadMethod.Function)]
    public class RAllowedOperationsCollection : RBaseObjectCollection<RAllowedOperation>
    {
        private RProductBase objProduct;

        public RAllowedOperationsCollection() { }

        /// <summary>
        /// Создание объекта с установкой продукта
        /// </summary>
        public RAllowedOperationsCollection(RProductBase p_objProduct)
        {
            this.Product = p_objProduct;
        }
        /// <summary>
        /// Создание объекта с загрузкой объектов
        /// </summary>
        public RAllowedOperationsCollection(IEnumerable<RAllowedOperation> p_objSource) : base(p_objSource) { }

        private RProductBase Product
        {
            get { return objProduct; }
            set { objProduct = value; }
        }

        [RServiceProperty("p_nAGRC")]
        private decimal? ProductID
        {
            get 
            {
                if(this.Product != null)
                    return this.Product.ID;
                return null;
            }
        }

        public override void Load(QUARATOR.Common.IRSaveProvider provider)
        {
            // Each loaded item gets this collection's Product. RAllowedOperation.Product rejects
            // null, so a product must be set whenever rows come back.
            base.Load(provider);
            foreach (var Item in this)
            {
                Item.Product = this.Product;
            }
            
        }

        public void FullLoad()
        {
            // The list loads only once, but FullLoad is still called on every item on each call.
            if (!this.IsLoad)
                this.Load();

            foreach (var Item in this)
            {
                Item.FullLoad();
            }

        }
    }
}
