using System;
using System.Collections.Generic;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;

namespace QUARATOR.BankProduct.Product
{
    /// <summary>
    /// Коллекция доступных схем начисления процентов
    /// </summary>
    /// <remarks>См. заметки к классу RAvailableInterestSchema</remarks>
    [RReadCollection("PRODUCT.InterestSchema_GetListCRS", AutoAddErrorParam = false, Method = RReadMethod.Cursor)]
    public class RInterestSchemaCollection : RBaseObjectCollection<RAvailableInterestSchema>
    {
        /// <summary>
        /// Конструктор согласно требуемым параметрам для ремоутинга
        /// </summary>
        public RInterestSchemaCollection() { }
        /// <summary>
        /// Конструктор согласно требуемым параметрам для ремоутинга
        /// Конструктор коллекции для грида - без загрузки, т.к. срабатывает событие CollectionChanged
        /// и при передаче ссылки на грид элементов для договора, идет его загрузка, и сбрасывается состояние загруженности данных в грид.
        /// А при загрузке элементамми грида через конструктор без загрузки, такого бага нет.
        /// Коллекция инициализируется данными конкретного договора.
        /// </summary>
        /// <param name="p_objProduct">Продукт БС</param>
        public RInterestSchemaCollection(RProductBase p_objProduct) { Product=p_objProduct; }

        /// <summary>
        /// Конструктор коллекции схем начисления процентов по вкладу для тестера, с заполнением полей для инициализации коллекции - это для грида, для первоначального заполнения.
        /// </summary>
        /// <param name="p_objProduct"></param>
        /// <param name="p_nCurrencyID"></param>
        /// <param name="p_objAccountType"></param>
        public RInterestSchemaCollection(RProductBase p_objProduct, decimal p_nCurrencyID, IAccountType p_objAccountType)
        {
            // The product is required here, since the setter throws on null; the currency and
            // account type only filter the read.
            Product = p_objProduct; //сам продукт
            CurrencyID = p_nCurrencyID; //ВАЛЮТА
            AccountType = p_objAccountType; //типовой сщчет
        }

        /// <summary>
        /// A collection built from a source list has no product, so ProductID gives 0 when it is
        /// read.
        /// </summary>
        public RInterestSchemaCollection(IEnumerable<RAvailableInterestSchema> p_objSource) : base(p_objSource) { }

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
                // Null is refused, but a collection built with the parameterless or source
                // constructor still has a null product.
                if (value != null)
                    objProduct = value;
                else
                    throw new ArgumentNullException("Не допустимое значение для свойства Product объекта класса 'Коллекция доступных схем начисления по счету'");
            }
        }

        /// <summary>
        /// ID текущего ПРОДУКТа
        /// </summary>
        [RServiceProperty("p_nAGRC")]
        private decimal ProductID
        {
            // This value becomes the p_nAGRC parameter of the read procedure; 0 is sent when there
            // is no product.
            get { return Product == null ? 0 : Product.ID; }
        }

        #endregion Текущий ПРОДУКТ

        #region Текущий ТИПОВОЙ СЧЕТ

        /// <summary>
        /// Кэш для текущего ТИПОВОГО СЧЕТа
        /// </summary>
        private IAccountType objAccountType = null;
        /// <summary>
        /// ТИПОВОЙ СЧЕТ
        /// </summary>
        private IAccountType AccountType
        {
            get
            {
                return objAccountType;
            }
            set
            {
                objAccountType = value;
            }
        }

        /// <summary>
        /// ID текущего ТИПОВОГО СЧЕТа
        /// </summary>
        [RServicePropertyAttribute("p_nACGN")]
        private decimal AccountTypeID
        {
            // This value becomes p_nACGN; 0 is sent when no account type is set.
            get { return AccountType == null ? 0 : AccountType.ID; }
        }

        #endregion Текущий ТИПОВОЙ СЧЕТ

        #region ID ВАЛЮТЫ

        /// <summary>
        /// ID ВАЛЮТЫ
        /// </summary>
        private decimal nCurrencyID = 0;

        /// <summary>
        /// ID ВАЛЮТЫ
        /// </summary>
        [RServiceProperty("p_nACRC")]
        private decimal CurrencyID
        {
            get
            {
                return nCurrencyID;
            }
            set
            {
                nCurrencyID = value;
            }
        }

        #endregion ID ВАЛЮТЫ

        #endregion Коллекция свойств

        public override void Load(IRSaveProvider provider)
        {
            // The product is set on each loaded row after the base load, so rows share the
            // collection's product instead of fetching it by ID.
            base.Load(provider);

            //в коллаборации с клиентом данные продукта установим после загрузки
            foreach (RAvailableInterestSchema p_obj in this)
                p_obj.Product = Product;
        }

        /// <summary>
        /// Полная загрузка данных коллекции с данными по связанным объектам
        /// </summary>
        public void FullLoad()
        {
            // A collection that is already loaded is not read again; only its rows are fully
            // loaded.
            if (!IsLoad)
                Load();

            foreach (RAvailableInterestSchema obj in this)
                obj.FullLoad();
        }
    }
}
