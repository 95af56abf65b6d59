/*
 * Holds one available interest-accrual schema entry for a bank product: a product, a typical
 * account, a currency and an interest schema, each stored as a decimal ID plus an archive ID. Each
 * ID field sits behind a getter that calls CheckLoad, and each is paired with an object property
 * that fetches the object on first read and caches it. Setting an ID clears the cached object;
 * setting an object writes its ID back. The product object is subscribed to, so this entry's
 * product ID and its New and Deleted flags follow the product. Equals compares the four IDs, so
 * collections can find an entry by value.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;

namespace QUARATOR.BankProduct.Product
{
    /// <summary>
    /// Класс, представляющий доступную схему начисления процентов по вкладу
    /// </summary>
    [RLoadProcedure("PRODUCT.DUMMY", AutoAddErrorParam = false)]
    [RContextParameter(RContextParameter.OPID, "p_nOPID", "p_nOPID")]
    [RContextParameter(RContextParameter.EMID, "p_nEMID", "p_nEMID")]
    [RContextParameter(RContextParameter.PHID, "p_nPHID", "p_nPHID")]
    [RContextParameter(RContextParameter.SEID, "p_nSEID", "p_nSEID")]
    [RSavedProcedure("PRODUCT.AvailableAcSchema_Save", AutoAddErrorParam = true)]
    [RSavedClassProperty("", "p_bNew", "New")]
    public class RAvailableInterestSchema : RBaseObject
    {
        /// <summary>
        /// Конструктор согласно требуемым параметрам для ремоутинга
        /// </summary>
        public RAvailableInterestSchema() { }

        /// <summary>
        /// Конструктор продукта БЕЗ загрузки/который уже загрузил свои данные
        /// </summary>
        /// <param name="_new">Параметр загрузки уже завершенного загрузкой продукта</param>
        public RAvailableInterestSchema(bool _new) { New = _new; }

        #region Присвоенные поля

        #region ID продукта

        /// <summary>
        /// ID продукта
        /// </summary>
        private decimal nAGRC = 0;

        /// <summary>
        /// ID продукта
        /// </summary>
        [RSavedProperty("t37agrc", "p_nAGRC")]
        private decimal ProductID
        {
            // Calls CheckLoad before returning nAGRC; the Product getter reads through here, so a
            // lazy product lookup goes through the same check.
            get
            {
                CheckLoad();
                return nAGRC;
            }
            set
            {
                // Drops the cached product so the next Product read fetches the object for the new
                // ID; the notification names Product because ProductID itself is private.
                nAGRC = value;
                objProduct = null;
                NotifyPropertyChanged(() => Product);//WS
            }
        }

        #endregion ID продукта

        #region Продукт банка

        /// <summary>
        /// Продукт банка
        /// </summary>
        private RProductBase objProduct = null;
        /// <summary>
        /// Продукт банка
        /// </summary>
        public RProductBase Product
        {
            get
            {
                // Fetches only when nothing is cached and the ID is positive, so with ID 0 the
                // getter returns null and makes no lookup. For example, with ID 15 and no cache it
                // calls GetObject<RProductBase>(15), subscribes and caches, and later reads return
                // the cached object.
                if (objProduct == null && ProductID > 0)
                {
                    objProduct = RBusinessObjectFactory.Current.GetObject<RProductBase>(ProductID);
                    // This subscription lets Product_PropertyChanged keep nAGRC, New and Deleted
                    // in step with the product.
                    objProduct.PropertyChanged += Product_PropertyChanged;
                }
                return objProduct;
            }
            set
            {
                // A null value throws ArgumentNullException, so the product can be replaced
                // through this setter but never cleared.
                if (value != null)
                {
                    // Unsubscribing here stops change events from the previous product from
                    // overwriting this entry's ID and flags.
                    if (objProduct != null) objProduct.PropertyChanged -= Product_PropertyChanged; //Удаляем подписку на старый объект
                    objProduct = value; //Присваиваем новый объект
                    if (objProduct != null) objProduct.PropertyChanged += Product_PropertyChanged; //Подписываемся на новый объект новый

                    // Writes the field directly rather than through ProductID, whose setter would
                    // clear the object just cached.
                    nAGRC = objProduct.ID; //Обновляем cтарое поле объекта
                }
                else
                    throw new ArgumentNullException("Не допустимое значение для свойства Product объекта класса 'Доступные схемы начисления по счету'");
                NotifyPropertyChanged(() => Product);//WS
            }
        }

        #endregion Продукт банка

        /// <summary>
        /// Обработчик события изменения св-в Продукта
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Product_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reads the values back through Product, meaning the cached object, not the sender.
            // When the product's ID changes, nAGRC follows it, and the product's New and Deleted
            // flags are copied onto this entry. Any other property name is ignored.
            switch (e.PropertyName)
            {
                case "ID":
                    nAGRC = Product.ID;
                    break;
                case "New":
                    New = Product.New;
                    break;
                case "Deleted":
                    Deleted = Product.Deleted;
                    break;
            }
        }  

        /// <summary>
        /// ID типового счета для договора
        /// </summary>
        private decimal nTypicalAccountID = 0;

        /// <summary>
        /// ID типового счета для договора
        /// </summary>
        [RSavedProperty("t37acgn", "p_nACGN")]
        private decimal TypicalAccountID
        {
            get
            {
                CheckLoad();
                return nTypicalAccountID;
            }
            set
            {
                // Clears the cached account type so the next AccountType read looks it up again by
                // the new ID.
                nTypicalAccountID = value;
                objAccountType = null;
                NotifyPropertyChanged(() => AccountType);//WS
            }
        }

        /// <summary>
        /// Кэш для типового счета для договора
        /// </summary>
        private IAccountType objAccountType = null;
        /// <summary>
        /// Типовой счет для договора
        /// </summary>
        public IAccountType AccountType
        {
            get
            {
                // Uses the same lazy lookup as Product, but no event subscription is made for the
                // account type.
                if (objAccountType == null && TypicalAccountID > 0)
                {
                    objAccountType = RBusinessObjectFactory.Current.GetObject<IAccountType>(TypicalAccountID);
                }

                return objAccountType;
            }
            set
            {
                objAccountType = value;

                // Unlike Product, null is accepted here and resets the ID to 0, after which the
                // getter returns null without a lookup.
                if (objAccountType == null)
                    nTypicalAccountID = 0;
                else
                    nTypicalAccountID = objAccountType.ID;

                NotifyPropertyChanged(() => AccountType);//WS
            }
        }  

        /// <summary>
        /// ID ВАЛЮТЫ
        /// </summary>
        private decimal nCurrencyID = 0;

        /// <summary>
        /// ID ВАЛЮТЫ
        /// </summary>
        [RSavedProperty("t37acrc", "p_nACRC")]
        private decimal CurrencyID
        {
            get
            {
                CheckLoad();
                return nCurrencyID;
            }
            set
            {
                // Clears the cached currency so the next Currency read fetches the object for the
                // new ID.
                nCurrencyID = value;
                objCurrency = null;
                NotifyPropertyChanged(() => Currency);//WS
            }
        }

        /// <summary>
        /// Кэш для ВАЛЮТЫ
        /// </summary>
        private ICurrency objCurrency = null;
        /// <summary>
        /// ВАЛЮТА
        /// </summary>
        public ICurrency Currency
        {
            get
            {
                if (objCurrency == null && CurrencyID > 0)
                {
                    objCurrency = RBusinessObjectFactory.Current.GetObject<ICurrency>(CurrencyID);
                }

                return objCurrency;
            }
            set
            {
                objCurrency = value;

                // Null is accepted and sets the ID to 0, the same rule as AccountType.
                if (objCurrency == null)
                    nCurrencyID = 0;
                else
                    nCurrencyID = objCurrency.ID;

                NotifyPropertyChanged(() => Currency);//WS
            }
        }  

        /// <summary>
        /// ID СХЕМЫ НАЧИСЛЕНИЯ
        /// </summary>
        private decimal nInterestSchemaID = 0;

        /// <summary>
        /// ID СХЕМЫ НАЧИСЛЕНИЯ
        /// </summary>
        [RSavedProperty("t37insc", "p_nINSC")]
        public decimal InterestSchemaID
        {
            get
            {
                CheckLoad();
                return nInterestSchemaID;
            }
            set
            {
                nInterestSchemaID = value;
                objInterestSchema = null;
                NotifyPropertyChanged(() => InterestSchema);//WS
            }
        }

        /// <summary>
        /// Кэш для СХЕМЫ НАЧИСЛЕНИЯ
        /// </summary>
        private IShema objInterestSchema = null;
        /// <summary>
        /// СХЕМА НАЧИСЛЕНИЯ
        /// </summary>
        public IShema InterestSchema
        {
            get
            {
                // Looks in the shared RBankProductCollectionPull.Schemas pool by ID before asking
                // the factory, so entries that point to the same schema share one instance.
                if (objInterestSchema == null && InterestSchemaID > 0)
                {
                    objInterestSchema = RBankProductCollectionPull.Schemas.FindByID(InterestSchemaID);
                    if (objInterestSchema == null)
                    {
                        // A schema fetched from the factory has IsEditMode set to false and is
                        // added to the pool, so the next lookup for this ID is served from the
                        // pool. The cast requires the returned object to derive from RObject.
                        objInterestSchema = RBusinessObjectFactory.Current.GetObject<IShema>(InterestSchemaID);
                        ((RObject)objInterestSchema).IsEditMode = false;
                        RBankProductCollectionPull.Schemas.Add(objInterestSchema);
                    }
                }

                return objInterestSchema;
            }
            set
            {
                // Unlike AccountType and Currency, null is rejected for the interest schema.
                if (value == null)
                    throw new ArgumentNullException("Не допустимое значение для свойства InterestSchema объекта класса 'Доступные схемы начисления по счету'");

                objInterestSchema = value;
                // Writes the field directly so the cache set on the line above is not cleared
                // again by the InterestSchemaID setter.
                nInterestSchemaID = objInterestSchema.ID;
                NotifyPropertyChanged(() => InterestSchema);//WS
            }
        }  

        /// <summary>
        /// ID архива
        /// </summary>
        private decimal nARH = 0;

        /// <summary>
        /// ID архива
        /// </summary>
        [RSavedProperty("t37_arh", "p_nARH")]
        private decimal ArchiveID
        {
            get
            {
                CheckLoad();
                return nARH;
            }
            // Stores the value only. No object counterpart exists and no change notification is
            // raised.
            set
            {
                nARH = value;
            }
        }  

        #endregion Присвоенные поля

        #region Переопределенные методы

        /// <summary>
        /// Метод необхотим для правильной работы метода Contains() для коллекции по нескольким критериям
        /// </summary>
        /// <param name="p_objAvailableInterestSchema">Объект, с которым сравнивают</param>
        /// <returns></returns>
        public override bool Equals(object p_objAvailableInterestSchema)
        {
            // Checks run in this order: null, then wrong type, then the same reference. Each of
            // these returns before any auto-load state is touched.
            if (p_objAvailableInterestSchema == null) return false;
            RAvailableInterestSchema l_objAvailableInterestSchema = p_objAvailableInterestSchema as RAvailableInterestSchema;
            if (l_objAvailableInterestSchema == null) return false;
            if (object.ReferenceEquals(this, l_objAvailableInterestSchema)) return true;//Если ссылки равны

            // Saves both objects' DisableAutoLoad values in s and t and sets both to true before
            // the ID getters, which call CheckLoad, are read.
            bool s = this.DisableAutoLoad;
            bool t = l_objAvailableInterestSchema.DisableAutoLoad;
            this.DisableAutoLoad = true;
            l_objAvailableInterestSchema.DisableAutoLoad = true;

            // Compares by value on the product, typical account, currency and interest schema IDs
            // only; ArchiveID and the New and Deleted flags are ignored. For example, two separate
            // instances with product 15, account 3, currency 2 and schema 7 are equal.
            if ((InterestSchemaID == l_objAvailableInterestSchema.InterestSchemaID) &&
                (TypicalAccountID == l_objAvailableInterestSchema.TypicalAccountID) &&
                (ProductID == l_objAvailableInterestSchema.ProductID) &&
                (CurrencyID == l_objAvailableInterestSchema.CurrencyID))
            {
                // Both return paths restore the saved DisableAutoLoad values before returning.
                this.DisableAutoLoad = s;
                l_objAvailableInterestSchema.DisableAutoLoad = t;
                return true;
            }

            this.DisableAutoLoad = s;
            l_objAvailableInterestSchema.DisableAutoLoad = t;

            return false;
        }

        #endregion Переопределенные методы
    }
}
