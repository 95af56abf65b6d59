/*
 * Holds the RProductLink items of one main product and reads them through the cursor procedure
 * named in RReadCollection. The main product's ID is supplied as the p_nAGRC service value. After
 * loading, every item is given this collection's main product object.
 */
using System.Collections.Generic;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;

namespace QUARATOR.BankProduct.Product
{
    /// <summary>
    /// Коллекция связей банковских продуктов
    /// </summary>
    /// <remarks>См. заметки к классу RProductLink</remarks>
    [RReadCollection("PRODUCT.ProductLink_GetListCRS", AutoAddErrorParam = false, Method = RReadMethod.Cursor)]
    public class RProductLinkCollection : RBaseObjectCollection<RProductLink>
    {
        public RProductLinkCollection(RProductBase p_objMainProduct) { MainProduct = p_objMainProduct; }
        public RProductLinkCollection(IEnumerable<RProductLink> p_objSource) : base(p_objSource) { }

        #region Коллекция свойств

        #region ГЛАВНЫЙ ПРОДУКТ

        /// <summary>
        /// Кэш для ГЛАВНОГО ПРОДУКТа
        /// </summary>
        private RProductBase objMainProduct = null;
        /// <summary>
        /// ГЛАВНЫЙ ПРОДУКТ
        /// </summary>
        private RProductBase MainProduct
        {
            get
            {
                return objMainProduct;
            }
            set
            {
                objMainProduct = value;
            }
        }

        /// <summary>
        /// ID ГЛАВНОГО ПРОДУКТа
        /// </summary>
        [RServiceProperty("p_nAGRC")]
        private decimal? MainProductID
        {
            // Gives null rather than 0 when no main product is set.
            get { return MainProduct == null ? (decimal?)null : MainProduct.ID; }
        }

        #endregion ГЛАВНЫЙ ПРОДУКТ

        #endregion Коллекция свойств

        public override void Load(IRSaveProvider provider)
        {
            base.Load(provider);

            // Assigns the collection's own product instance to each item, so all items share and
            // subscribe to one object. The item setter throws on null, so loading items requires a
            // main product.
            foreach (RProductLink p_obj in this)
                p_obj.MainProduct = MainProduct;
        }

        /// <summary>
        /// Полная загрузка данных коллекции с данными по связанным объектам
        /// </summary>
        public void FullLoad()
        {
            // Loads only if not yet loaded, then calls FullLoad on each item.
            if (!IsLoad)
                Load();

            foreach (RProductLink obj in this)
                obj.FullLoad();
        }
    }
}
