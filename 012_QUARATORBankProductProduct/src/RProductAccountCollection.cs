/*
 * Holds the accounts of one product, read by the procedure PRODUCT.Account_GetListCRS with the
 * product's ID passed as p_nAGRC and ColID t36obid. After a load every account is pointed back at
 * the owning product, and FullLoad goes on to call FullLoad on each account. Before saving, the
 * collection requires exactly one live main account, one whose account type ID is 1 or 21, and
 * forbids two live accounts sharing both an account type and a currency. Both rules throw
 * RGeneralException rather than adding to the error collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.Data.SQL;
using QUARATOR.Business.Demand;
using QUARATOR.Business.Core;
using QUARATOR.Core;
using QUARATOR.Money;
using QUARATOR.AccountPlan;
using QUARATOR.BankProduct.Product.Service;

namespace QUARATOR.BankProduct.Product
{
    /// <summary>
    /// Коллекция счетов продукта
    /// </summary>
    [RReadCollectionAttribute("PRODUCT.Account_GetListCRS", AutoAddErrorParam = false, Method = RReadMethod.Procedure, ColID = "t36obid")]
    public class RProductAccountCollection : RObjectCollection<RProductAccount>
    {
        #region Private fields
        /// <summary>
        /// Продукт, являющийся контейнером для данной коллекции
        /// </summary>
        private RProductBase objProduct;

        /// <summary>
        /// Конструктор класса RProductAccountCollection
        /// </summary>
        /// <param name="p_objProduct">Продукт, являющийся контейнером для данной коллекции</param>
        public RProductAccountCollection(RProductBase p_objProduct)
        {
            // Goes through the private setter; the parameterless constructor leaves Product null.
            this.Product = p_objProduct;
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Конструктор класса RProductAccountCollection
        /// </summary>
        public RProductAccountCollection()
            : base()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Продукт, являющийся контейнером для данной коллекции
        /// </summary>
        public RProductBase Product
        {
            get { return this.objProduct; }
            private set { this.objProduct = value; }
        }

        /// <summary>
        /// Идентификатор продукта, для которого загружена или долна быть загружена данная коллекция
        /// </summary>
        [RServicePropertyAttribute("p_nAGRC")]
        private decimal ProductID
        {
            // Gives 0 when the collection has no product, so a load without a product sends 0 as
            // p_nAGRC.
            get
            {
                if (this.Product == null)
                    return 0;
                return this.Product.ID;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Загрузить коллекцию из базы данных
        /// </summary>
        /// <param name="provider">Подключение к базе данных</param>
        public override void Load(IRSaveProvider provider)
        {
            // The base load runs first; then each loaded account gets the same Product reference,
            // which is null when the collection has no product.
            base.Load(provider);
            foreach (RProductAccount objItem in this)
            {
                objItem.Product = this.Product;
            }
        }

        /// <summary>
        /// Загрузить объект сразу с подчинёнными объектами всех уровней
        /// </summary>        
        public void FullLoad()
        {
            // The base parameterless Load runs only when the collection is not yet loaded, so a
            // repeated FullLoad only repeats FullLoad on each account. It calls base.Load() rather
            // than the Load(provider) override, so the Product assignment loop is not reached from
            // here directly.
            if (!IsLoad)
                base.Load();
            foreach (RProductAccount objItem in this)
            {
                objItem.FullLoad();
            }
        }
        #endregion

        #region Protected Methods

        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider pConnection)
        {
            IErrorCollection objErrorCollection = base.VirtValidateBeforeSaving(pConnection);
            // Deleted accounts and accounts without a type are ignored; type IDs 1 and 21 both
            // count as a main account.
            List<RProductAccount> _FindCollCUST = this.Where(entry => !entry.Deleted && entry.AccountType != null && (entry.AccountType.ID == 1 || entry.AccountType.ID == 21)).ToList();
            // Zero main accounts or more than one stops the save with an exception; e.g. one live
            // type-1 account plus one deleted type-21 account passes.
            if (_FindCollCUST.Count() == 0)
                throw new RGeneralException("TEXT", "За продуктом не зарегистрирован основной счёт договора");

            if (_FindCollCUST.Count() > 1)
                throw new RGeneralException("TEXT", "За продуктом может быть зарегистрирован только один основной счёт");

            foreach (RProductAccount objItem in this)
            {
                // For each account, counts live accounts with an equal type and an equal currency;
                // accounts missing either are never counted. Two live accounts of one type in the
                // same currency throw, while the same type in two currencies passes.
                _FindCollCUST = this.Where(entry => !entry.Deleted && entry.AccountType != null && entry.AccountType.Equals(objItem.AccountType) && entry.Currency != null && entry.Currency.Equals(objItem.Currency)).ToList();
                if (_FindCollCUST.Count() > 1)
                    throw new RGeneralException("TEXT", "Групповое имя счёта "+_FindCollCUST[0].AccountType.Name+" использовано в продукте с валютой "+_FindCollCUST[0].Currency.Name+" более одного раза");
            }

            // Only errors from the base check are returned; the rules above throw instead.
            return objErrorCollection;
        }
        #endregion
    }
}
