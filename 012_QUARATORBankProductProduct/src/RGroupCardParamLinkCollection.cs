using System;
using System.Collections.Generic;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Card;

namespace QUARATOR.BankProduct.Product
{
    /// <summary>
    /// Коллекция связей с группами типовых параметров карт
    /// </summary>
    [RReadCollection("PRODUCT.GroupCardParamLink_GetListCRS", AutoAddErrorParam = false, Method = RReadMethod.Cursor)]
    public class RGroupCardParamLinkCollection : RBaseObjectCollection<RGroupCardParamLink>
    {
        /// <summary>
        /// Конструктор согласно требуемым параметрам для ремоутинга
        /// </summary>
        public RGroupCardParamLinkCollection() { }
        /// <summary>
        /// Конструктор согласно требуемым параметрам для ремоутинга
        /// Конструктор коллекции для грида - без загрузки, т.к. срабатывает событие CollectionChanged
        /// и при передаче ссылки на грид элементов для договора, идет его загрузка, и сбрасывается состояние загруженности данных в грид.
        /// А при загрузке элементамми грида через конструктор без загрузки, такого бага нет.
        /// Коллекция инициализируется данными конкретного договора.
        /// </summary>
        /// <param name="p_objProduct">Продукт БС</param>
        public RGroupCardParamLinkCollection(RProductBase p_objProduct) { Product=p_objProduct; }

        public RGroupCardParamLinkCollection(IEnumerable<RGroupCardParamLink> p_objSource) : base(p_objSource) { }

        #region Коллекция свойств

        #region Текущий ПРОДУКТ

        /// <summary>
        /// Продукт БС
        /// </summary>
        private RProductBase objProduct = null;

        /// <summary>
        /// Продукт БС
        /// </summary>
        public RProductBase Product
        {
            get
            {
                return objProduct;
            }
            private set
            {
                if (value != null)
                    objProduct = value;
                else
                    throw new ArgumentNullException("Не допустимое значение для свойства Product объекта класса 'Коллекция связей продукта с группами типовых параметров карт'");
            }
        }

        /// <summary>
        /// ID текущего ПРОДУКТа
        /// </summary>
        [RServiceProperty("p_nAGRC")]
        private decimal ProductID
        {
            // This value becomes p_nAGRC for the read procedure; 0 is sent when there is no
            // product.
            get { return Product == null ? 0 : Product.ID; }
        }

        #endregion Текущий ПРОДУКТ

        #endregion Коллекция свойств

        public override void Load(IRSaveProvider provider)
        {
            // Each loaded link gets the collection's product after the base load, which also
            // subscribes it to product changes.
            base.Load(provider);

            //в коллаборации с клиентом данные продукта установим после загрузки
            foreach (RGroupCardParamLink p_obj in this)
                p_obj.Product = Product;
        }

        /// <summary>
        /// Полная загрузка данных коллекции с данными по связанным объектам
        /// </summary>
        public void FullLoad()
        {
            // A collection that is already loaded is not read again before its rows are fully
            // loaded.
            if (!IsLoad)
                Load();

            foreach (RGroupCardParamLink obj in this)
                obj.FullLoad();
        }
    }
}
