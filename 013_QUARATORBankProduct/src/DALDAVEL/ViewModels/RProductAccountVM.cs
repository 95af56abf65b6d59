/*
 * Presents one account of a bank product to data binding. It wraps an RProductAccount and its
 * owning RProductBase and builds option lists on first read, caching each one: accounts it can
 * reference, currencies, account types, interest schemes, named lists, tariffs and enum
 * dictionaries. Selected* properties convert between list items and the account's fields.
 * Placeholder items marked New and Deleted, found by ID 0 or -1, stand for "not set" or "any".
 * PropertyChanged handlers on the account, the product and sibling accounts set cached lists to
 * null so the next read rebuilds them, and raise notifications for dependent properties. The
 * validation overrides add checks for duplicate accounts and missing selections, and validate the
 * tariffs before saving.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using QUARATOR.BankProduct.Product;
using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.TypeManager.Common;
using QUARATOR.CoreActivities.Unify.Common;
using System.Linq;
using QUARATOR.BankProduct.DALDAVEL.ViewServices;
using QUARATOR.Core.Metadata;
using QUARATOR.Business.Financial;
using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.Business.Tariff;
using QUARATOR.Tariff;
using QUARATOR.TariffManager;
using QUARATOR.Business.ProductAccountTariffLink;
using QUARATOR.Business.Money;
using QUARATOR.Money;
using QUARATOR.Business.Agree;
using QUARATOR.Common.Service;
using QUARATOR.Collection.Unify.RichServices;

using QUARATOR.Common.XAML.Windows.Service;

namespace QUARATOR.BankProduct.DALDAVEL.ViewModels
{
    /// <summary>
    /// NotifyPropertyChanged, SyncObject and the two validation hooks overridden at the end come
    /// from the RBaseObject base class.
    /// </summary>
    public class RProductAccountVM : RBaseObject
    {
        
        /// <summary>
        /// Set only through the ProductAccount property, so the PropertyChanged subscription always
        /// follows the account that is current.
        /// </summary>
        private RProductAccount objProductAccount;
        private RProductBase objProduct;
        /// <summary>
        /// Stays null until first read. Once built, the handlers on sibling accounts and on the
        /// product's AccountCollection keep it up to date in place.
        /// </summary>
        private ObservableCollection<RProductAccount> objAvailableForRefProductAccountsList;
        private bool bIsEditOrNewObject;
        private bool bIsLegalPersonBankProduct;
        private List<RProductGroupVM> objBankProductGroupWithoutNoGroupList;
        private List<ICurrency> objAvailableCurrencyCollection;
        private List<IAccountType> objAccountTypeList;
        /// <summary>
        /// These five fields record the product, account type, currency, category and named list
        /// that objAvailableInterestSchemaList was last built for.
        /// IsNeedAvailableInterestSchemaListReload compares them with the current values to decide
        /// whether the cached list is stale.
        /// </summary>
        private decimal nAvailableInterestSchemaList_ProductID = 0;
        private decimal nAvailableInterestSchemaList_AccountTypeID = 0;
        private decimal nAvailableInterestSchemaList_CurrencyID = 0;
        private decimal nAvailableInterestSchemaList_TypicalAgreeCategoryID = 0;
        /// <summary>
        /// Null means no named list was chosen when the scheme list was built. It is compared with
        /// a nullable ID, so null matches null.
        /// </summary>
        private System.Nullable<decimal> nAvailableInterestSchemaList_ListOfValuesID = null;
        //1-й список - ассоциированный список, 2-й список - список типов доступных схем
        private List<RAvailableInterestSchemaProxy> objAllAvailSchemas;
        /// <summary>
        /// Keys in the form type^category^listID for every combination that AllAvailableSchemas has
        /// already loaded. The objAllAvailSchemas field above holds the loaded proxies themselves.
        /// Product_PropertyChanged sets both to null when the category changes.
        /// </summary>
        private List<string> objAvailableInterestSchemaListAlreadyLoad; 
        private List<RAvailableInterestSchemaProxy> objAvailableInterestSchemaList;
        private List<RNamedListOfChoice> objAvailableNamedListOfValuesForInterestSchemaList;
        /// <summary>
        /// Never replaced once built, so bound views keep the same instance. The handlers add and
        /// remove scheme items in it directly.
        /// </summary>
        private ObservableCollection<RAvailableInterestSchemaProxy> objInterestSchemaDefaultList;
        private IDictionary<RCalcInterestStartType, string> objCalcInterestStartTypeList;
        private List<IStandardCollectionItem> objAccrualInterestPeriodEventTypeList;
        private IDictionary<RAccrualAccountInterestPeriodStartType, string> objAccrualAccountInterestPeriodStartTypeList;
        private IDictionary<RAccrualStartTypes, string> objAccrualInterestStartTypeList;
        private IDictionary<RDateCorrectionMethods, string> objInterestDateCorrectionMethodList;
        private List<IStandardCollectionItem> objInterestAccountCalcVariantList;
        private IDictionary<RAccountInterestMethodsBeyondPeriod, string> objAccountInterestMethodAfterContractEndDateList;
        /// <summary>
        /// Shared by the two after-end-date selectors. Index 0 is always a "no interest"
        /// placeholder.
        /// </summary>
        private List<RAvailableInterestSchema> objAvailableByT40InterestSchemaList;
        private List<RAvailableInterestSchema> objAvailableReducedInterestSchemaList;
        private List<RAvailableInterestSchema> objReducedInterestSchemaDefaultList;
        /// <summary>
        /// Cleared through its setter when the account's TariffCollection changes, and rebuilt from
        /// storage on the next read.
        /// </summary>
        private List<RProductAccountTariffVM> objProductAccountTariffVMList;
        private RProductAccountTariffVM objSelectedAccountTariff;

        /// <summary>
        /// Nothing is loaded here; every list is built when first read, so both Product and
        /// ProductAccount are in place before any list can use them. ProductAccount is assigned
        /// first, which subscribes this object to the account's changes.
        /// </summary>
        internal RProductAccountVM(RProductAccount p_objProductAccount, RProductBase p_objProduct, bool p_bIsEditOrNewObject, bool p_bIsLegalBankProduct)
        {
            this.ProductAccount = p_objProductAccount;
            this.IsEditOrNewObject = p_bIsEditOrNewObject;
            this.IsLegalPersonBankProduct = p_bIsLegalBankProduct;
            this.Product = p_objProduct;
        }

        //======================================================================
        //
        //   ProductAccount
        //
        //======================================================================
        public RProductAccount ProductAccount
        {
            get
            {
                return objProductAccount;
            }
            private set
            {
                // Unsubscribes from the previous account before replacing it, so an old account no
                // longer drives this view model. Removing with a new delegate instance works
                // because delegates compare equal by target and method.
                if (objProductAccount != null)
                {
                    objProductAccount.PropertyChanged -= new PropertyChangedEventHandler(ProductAccount_PropertyChanged);
                }
                objProductAccount = value;
                if (objProductAccount != null)
                {
                    objProductAccount.PropertyChanged += new PropertyChangedEventHandler(ProductAccount_PropertyChanged);
                }
            }         
        }

        /// <summary>
        /// Translates property changes on the wrapped account into notifications for the Selected*
        /// properties bound to them, and resets caches whose contents depend on the changed value.
        /// The chain of ifs picks one branch. The separate if at the end can run in addition, for
        /// the reference-list properties.
        /// </summary>
        private void ProductAccount_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "InterestSchemaSelectTree")
            {
                this.NotifyPropertyChanged("SelectedInterestSchemaSelectTree");
            }
            else if (e.PropertyName == "ReducedInterestSchemaSelectTree")
            {
                // Resetting the reduced scheme list cascades through its setter and also clears
                // the chosen reduced scheme on the account.
                this.AvailableReducedInterestSchemaList = null;
                this.NotifyPropertyChanged("SelectedReducedInterestSchemaSelectTree");
            }
            else if(e.PropertyName == "ReferenceAccountType" 
                || e.PropertyName == "IsReferenceToAnotherContractAccount"
                || e.PropertyName == "Currency"
                || e.PropertyName == "AccountType")
            {
                // The list is dropped only when one was built and its stored key no longer
                // matches. Its setter then clears the default scheme selection, which also sets
                // AccountInterestSchema to null. A later read rebuilds the list for the new
                // account type or currency.
                if (IsNeedAvailableInterestSchemaListReload && objAvailableInterestSchemaList != null)
                {
                    this.AvailableInterestSchemaList = null;
                }
                
                this.NotifyPropertyChanged(() => this.SelectedCurrency);

            }
            else if (e.PropertyName == "AccountInterestSchema")
            {
                this.NotifyPropertyChanged("SelectedDefaultAccountInterestSchema");
            }
            else if (e.PropertyName == "ReducedAccountInterestSchema")
            {
                this.NotifyPropertyChanged("SelectedDefaultAccountReducedInterestSchema");
            }
            else if (e.PropertyName == "AccrualInterestPeriodTimeUnit")
            {
                this.NotifyPropertyChanged("IsAccrualInterestPeriodSet");
            }
            else if (e.PropertyName == "AccountInterestSchemaAfterContractEndDate")
            {
                this.NotifyPropertyChanged("SelectedAccountInterestSchemaAfterContractEndDate");
            }
            else if (e.PropertyName == "AccountInterestMethodAfterContractEndDateBeforeProlong")
            {
                this.NotifyPropertyChanged("SelectedAccountInterestSchemaIDAfterContractEndDateBeforeProlong");
            }
            else if (e.PropertyName == "IsReferenceParentTypeAccount"
                || e.PropertyName == "IsReferenceParentBalanceAccount")
            {
                this.NotifyPropertyChanged(() => this.IsRefererenceToBaseAgreeAccountType);
                this.NotifyPropertyChanged(() => this.IsRefererenceToBaseAgreeAccountII);
            }
            else if (e.PropertyName == "TariffCollection")
            {
                // Goes through the setter, which clears the cached tariff view models and
                // notifies, so the next read reloads them.
                ProductAccountTariffVMList = null;
            }

            // A change to this account's currency, type, deletion or reference flag changes which
            // siblings are eligible for reference. The list is therefore rebuilt wholesale:
            // entries with an account type ID above zero are removed, leaving the placeholder, and
            // the freshly filtered siblings are appended.
            if (e.PropertyName == "Deleted"
                || e.PropertyName == "Currency"
                || e.PropertyName == "IsReferenceToAnotherContractAccount"
                || e.PropertyName == "AccountType")
            {
                var entryListWrap = from entry in AvailableForRefProductAccountsList where entry.AccountType.ID > 0 select entry;
                // The query is copied with ToList because the loop removes from the same
                // ObservableCollection it queries. Enumerating the live query while removing would
                // throw InvalidOperationException.
                var lstItem = entryListWrap.ToList();
                foreach (var item in lstItem)
                {
                    // If the entry being removed is the current reference, the selection first
                    // moves to index 0, the placeholder, so the account does not keep pointing at
                    // a type that may no longer be eligible.
                    if (this.SelectedAccountReference != null && item.AccountType.ID == this.SelectedAccountReference.AccountType.ID)
                    {
                        this.SelectedAccountReference = this.AvailableForRefProductAccountsList[0];
                    }

                    AvailableForRefProductAccountsList.Remove(item);
                }

                // The new entries come sorted by account type name and go after the placeholder.
                AvailableForRefProductAccountsList.AddRange(GetNewAvailableForRefProductAccountsCollection());
            }
        }
        #region BankPoduct
        //======================================================================
        //
        //  Product 
        //
        //======================================================================
        public RProductBase Product
        {
            get
            {
                return objProduct;
            }
            private set
            {
                if (objProduct != null)
                {
                    objProduct.PropertyChanged -= new PropertyChangedEventHandler(Product_PropertyChanged);
                }
                objProduct = value;
                if (objProduct != null)
                {
                    objProduct.PropertyChanged += new PropertyChangedEventHandler(Product_PropertyChanged);
                }
            }
        }

        /// <summary>
        /// Only a change of the product's typical agreement category matters here. The scheme cache
        /// in AllAvailableSchemas filters only by type and named list, so it must be emptied first.
        /// Then every scheme list and scheme selection on the account is cleared, because schemes
        /// chosen under the old category may not apply.
        /// </summary>
        private void Product_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "TypicalAgreeCategory")
            {
                this.objAllAvailSchemas = null;
                this.objAvailableInterestSchemaListAlreadyLoad = null;
                // The category is part of the stored key, so after a category change this is true
                // and the main scheme list is rebuilt from storage on its next read.
                if (IsNeedAvailableInterestSchemaListReload)
                {
                    this.AvailableInterestSchemaList = null;
                }
                ProductAccount.AccountInterestSchema = null;
                this.AvailableByT40InterestSchemaList = null;
                ProductAccount.AccountInterestSchemaAfterContractEndDate = null;
                ProductAccount.AccountInterestSchemaIDAfterContractEndDateBeforeProlongID = null;

                this.AvailableReducedInterestSchemaList = null;
                ProductAccount.ReducedAccountInterestSchema = null;
            }  
        }
        #endregion

        /// <summary>
        /// Returns a new list of the product's accounts that pass
        /// IsAccountGoodForInternalReference, ordered by account type name. Callers own the result;
        /// it is not the cached collection.
        /// </summary>
        private List<RProductAccount> GetNewAvailableForRefProductAccountsCollection()
        {
            List<RProductAccount> lstEntry;
            //первый продукт
            var varEntryEnumWrap = from entry in this.Product.AccountCollection 
                                   where IsAccountGoodForInternalReference(entry)
                                   orderby entry.AccountType.Name 
                                   select entry;
            var varEntryEnum = varEntryEnumWrap.ToList();
            lstEntry = new List<RProductAccount>(varEntryEnum);
            return lstEntry;
        }
        //Список доступных групповых имен счетов для ссылки
        public ObservableCollection<RProductAccount> AvailableForRefProductAccountsList
        {
            get
            {
                // Returns null while no account is set. On the first read it builds the list, with
                // the placeholder at index 0, and subscribes to every other account of the product
                // and to the collection itself. The subscriptions are made only inside this block,
                // so they are attached once per build.
                if (objAvailableForRefProductAccountsList == null && ProductAccount != null)
                {
                    lock (this.SyncObject)
                    {
                        // The placeholder is an account marked New and Deleted, whose account type
                        // is a factory-made object labelled "<не задано>".
                        // SelectedAccountReference finds it by account type ID 0 and treats it as
                        // "no reference".
                        RProductAccount objWrapper = new RProductAccount();
                        RAccountType objAccountTypeNone = RBusinessObjectFactory.Current.CreateObject<RAccountType>();
                        objAvailableForRefProductAccountsList = new ObservableCollection<RProductAccount>(GetNewAvailableForRefProductAccountsCollection());
                        objAccountTypeNone.Name = "<не задано>";
                        objAccountTypeNone.New = true;
                        objAccountTypeNone.Deleted = true;
                        objWrapper.New = true;
                        objWrapper.Deleted = true;
                        objWrapper.AccountType = objAccountTypeNone;
                        objAvailableForRefProductAccountsList.Insert(0, objWrapper);
                        foreach (RProductAccount objProductAccount in this.Product.AccountCollection)
                        {
                            // The edited account is skipped because ProductAccount_PropertyChanged
                            // already handles its changes.
                            if (objProductAccount != this.ProductAccount)
                            {
                                objProductAccount.PropertyChanged += new PropertyChangedEventHandler(ProductAccountCollectionItem_CollectionChanged);
                            }
                        }
                        this.Product.AccountCollection.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(ProductAccountCollection_CollectionChanged);
                    }
                }
                return objAvailableForRefProductAccountsList;
            }
        }

        #region CollectionChanged for AccountsCollection
        /// <summary>
        /// Newly added accounts are listed only if eligible, but all of them are subscribed. An
        /// account that later becomes eligible, for example by getting the same currency, can then
        /// be added by the item handler. Removed accounts leave the list and are unsubscribed.
        /// </summary>
        private void ProductAccountCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (RProductAccount item in e.NewItems)
                {
                    if (IsAccountGoodForInternalReference(item))
                    {
                        AvailableForRefProductAccountsList.Add(item);
                    }
                    item.PropertyChanged += new PropertyChangedEventHandler(ProductAccountCollectionItem_CollectionChanged);
                }
            }
            if (e.OldItems != null)
            {
                foreach (RProductAccount item in e.OldItems)
                {
                    AvailableForRefProductAccountsList.Remove(item);
                    item.PropertyChanged -= new PropertyChangedEventHandler(ProductAccountCollectionItem_CollectionChanged);
                }
            }
        }

        //Элемент коллекции счетов был удален...надо его убрать и из коллекции AvailableForRefProductAccountsList при условии, что был привязан к первой
        private void ProductAccountCollectionItem_CollectionChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "Deleted"
                || e.PropertyName == "Currency"
                || e.PropertyName == "ReferenceAccountType"
                || e.PropertyName == "IsReferenceToAnotherContractAccount"
                || e.PropertyName == "AccountType")
            {
                RProductAccount objAccountWrap = sender as RProductAccount;
                if (objAccountWrap != null)
                {
                    // Deleted accounts are also rejected inside IsAccountGoodForInternalReference;
                    // the extra test removes them regardless of the other conditions.
                    if (objAccountWrap.Deleted
                        || !IsAccountGoodForInternalReference(objAccountWrap)
                        )
                    {
                        if (AvailableForRefProductAccountsList.Exist(objAccountWrap))
                        {
                            AvailableForRefProductAccountsList.Remove(objAccountWrap);
                        }
                    }
                    else if (IsAccountGoodForInternalReference(objAccountWrap))
                    {
                        if (!AvailableForRefProductAccountsList.Exist(objAccountWrap))
                        {
                            AvailableForRefProductAccountsList.Add(objAccountWrap);
                        }
                    }
                }
            }
        }
        #endregion

        //Выбранный внутренний.
        public RProductAccount SelectedAccountReference
        {
            get
            {
                // The account stores only a reference account type, not an account, so the
                // matching list entry is found by type ID. With no reference, the placeholder
                // (type ID 0) is returned. If the referenced type has no eligible entry any more,
                // the result is null.
                if (ProductAccount.ReferenceAccountType == null)
                {
                    var entryListWrap = from entry in AvailableForRefProductAccountsList where entry.AccountType.ID == 0 select entry;
                    var lstItem = entryListWrap.ToList();
                    if (lstItem.Count() > 0)
                    {
                        return lstItem[0];
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    var entryListWrap = from entry in AvailableForRefProductAccountsList where entry.AccountType.ID == ProductAccount.ReferenceAccountType.ID select entry;
                    var lstItem = entryListWrap.ToList();
                    if (lstItem.Count() > 0)
                    {
                        return lstItem[0];
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            set
            {
                // The placeholder (type ID 0) and null both clear the reference. Any other entry
                // stores its account type, not the account object.
                if (value != null)
                    if (value.AccountType.ID == 0)
                        ProductAccount.ReferenceAccountType = null;
                    else
                        ProductAccount.ReferenceAccountType = value.AccountType;
                else
                    ProductAccount.ReferenceAccountType = null;

                NotifyPropertyChanged("SelectedAccountReference");
                // IsReferenceToOtherAccount is computed from ReferenceAccountType, so it changes
                // whenever this setter runs.
                NotifyPropertyChanged("IsReferenceToOtherAccount");
            }
        }

        //True, если счет годится для ссылки
        private bool IsAccountGoodForInternalReference(RProductAccount p_objProductAccount)
        {
            // An account is eligible when it has a non-null currency equal to this account's, a
            // different account type, is not deleted, and is not itself a reference, either
            // internal or to another contract. So references never chain. Example: this account is
            // type X in currency A; a sibling of type Y in A with no reference qualifies, a
            // sibling of type X does not.
            if (p_objProductAccount.Currency != null && p_objProductAccount.Currency.Equals(ProductAccount.Currency) && p_objProductAccount.AccountType != ProductAccount.AccountType && !p_objProductAccount.Deleted
                && p_objProductAccount.ReferenceAccountType == null && !p_objProductAccount.IsReferenceToAnotherContractAccount)
            {  //пропуск ссылочных
                return true;
            }
            return false;
        }
        //Имя группы счетов
        public string AccountTypeName
        {
            get
            {
                if (ProductAccount.AccountType != null)
                {
                    return ProductAccount.AccountType.Name;
                }
                // Empty string, not null, so bound labels and message texts never get null.
                return String.Empty;
            }
        }

        //Флаг IsEditOrNewObject
        public bool IsEditOrNewObject
        {
            get
            {
                return bIsEditOrNewObject;
            }
            private set
            {
                bIsEditOrNewObject = value;
            }
        }

        //Флаг IsLegalPersonBankProduct
        public bool IsLegalPersonBankProduct
        {
            get
            {
                return bIsLegalPersonBankProduct;
            }
            private set
            {
                bIsLegalPersonBankProduct = value;
            }
        }

        //Флаг IsReferenceToOtherAccount
        public bool IsReferenceToOtherAccount
        {
            get
            {
                if (ProductAccount.ReferenceAccountType != null)
                {
                    return true;
                }
                return false;
            }
        }

        //Флаг IsNamedValueListNotSelected
        public bool IsNamedValueListNotSelected
        {
            get
            {
                // True while no named list of values is chosen for the main interest scheme.
                if (ProductAccount.InterestSchemaSelectTree != null)
                {
                    return false;
                }
                return true;
            }
        }

        //Флаг IsMainAgreeAccount
        public bool IsMainAgreeAccount
        {
            get
            {
                if (ProductAccount.AccountType != null)
                {
                    // && binds tighter than ||, so the rule reads: type ID 1 on a product for
                    // non-legal persons, or type ID 21 on a product for legal persons. It decides
                    // whether an "any currency" option is offered and whether a second account of
                    // the same type is reported.
                    if (ProductAccount.AccountType.ID == 1 && !IsLegalPersonBankProduct
                        || ProductAccount.AccountType.ID == 21 && IsLegalPersonBankProduct
                        ) return true;
                }
                return false;
            }
        }

        //Список доступных групп = принадлежащих конкретному продукту
        public List<RProductGroupVM> BankProductGroupWithoutNoGroupList
        {
            get
            {
                // Built once from the natural-person or legal-person group list, depending on the
                // flag set in the constructor. Each group is wrapped together with this account;
                // groups already selected come first, then groups in name order.
                if (objBankProductGroupWithoutNoGroupList == null)
                {    //физик
                    if (!IsLegalPersonBankProduct)
                    {
                        objBankProductGroupWithoutNoGroupList = RBankProductCollectionPull.NaturalPersonBankProductGroupList.Select<RProductGroup, RProductGroupVM>(entry => new RProductGroupVM(entry, ProductAccount)).OrderByDescending(entry => entry.IsGroupSelected).ThenBy(entry => entry.ProductGroup.Name).ToList();
                    }
                    else
                    {
                        objBankProductGroupWithoutNoGroupList = RBankProductCollectionPull.LegalPersonBankProductGroupList.Select<RProductGroup, RProductGroupVM>(entry => new RProductGroupVM(entry, ProductAccount)).OrderByDescending(entry => entry.IsGroupSelected).ThenBy(entry => entry.ProductGroup.Name).ToList();
                    }
                }
                return objBankProductGroupWithoutNoGroupList;
            }
        }

        //Список доступных валют планами счетов
        public List<ICurrency> AvailableCurrencyCollection
        {
            get
            {
                if (objAvailableCurrencyCollection == null)
                {
                    // All servicing currencies, plus a "<Любая валюта>" placeholder (New and
                    // Deleted) unless this is the main agreement account. IsMainAgreeAccount is
                    // checked only when the list is first built. SelectedCurrency finds the
                    // placeholder by ID 0.
                    objAvailableCurrencyCollection = RCurrencyCollection.CurrencyServicingCollection.ToList();
                    if (!IsMainAgreeAccount)
                    {
                        RCurrency objCurrency = new RCurrency();
                        objCurrency.Name = "<Любая валюта>";
                        objCurrency.New = true;
                        objCurrency.Deleted = true;
                        objAvailableCurrencyCollection.Add(objCurrency); 
                    }
                    objAvailableCurrencyCollection = objAvailableCurrencyCollection.OrderBy(entry => entry.Name).ToList();
                }
                return objAvailableCurrencyCollection;
            }
            private set
            {
                objAvailableCurrencyCollection = value;
                NotifyPropertyChanged("AvailableCurrencyCollection");
            }          
        }

        //Выбранная валюта
        [RValidateProperty]
        public ICurrency SelectedCurrency
        {
            get
            {
                // Three cases. CurrencyID equal to 0 selects the "any currency" placeholder. A
                // null CurrencyID means nothing is chosen, so null is returned and VirtCheckValue
                // reports the missing currency. Any other ID selects the matching currency, or
                // null if that currency is not in the list.
                if (ProductAccount.CurrencyID == 0 && ProductAccount.CurrencyID != null)
                {
                    var entryListWrap = from entry in AvailableCurrencyCollection where entry.ID == 0 select entry;
                    var lstItem = entryListWrap.ToList();
                    if (lstItem.Count() > 0)
                    {
                        return lstItem[0];
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    if (ProductAccount.CurrencyID == null)
                    {
                        return null;
                    }
                    var entryListWrap = from entry in AvailableCurrencyCollection where entry.ID == ProductAccount.CurrencyID select entry;
                    var lstItem = entryListWrap.ToList();
                    if (lstItem.Count() > 0)
                    {
                        return lstItem[0];
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            set
            {
                // The placeholder (ID 0) and null both store a null Currency on the account. A
                // real currency is stored as given.
                if (value != null)
                {
                    if (value.ID == 0)
                    {
                        ProductAccount.Currency = null;
                    }
                    else
                    {
                        ProductAccount.Currency = value;
                    }
                }
                else
                {
                    ProductAccount.Currency = null;
                }
                // Currency is part of the scheme list key and filters the schemes offered, so the
                // default scheme list and selection are re-announced along with the currency.
                NotifyPropertyChanged(() => this.SelectedCurrency);
                NotifyPropertyChanged(() => this.SelectedAccountType);
                NotifyPropertyChanged(() => this.InterestSchemaDefaultList);
                NotifyPropertyChanged(() => this.SelectedDefaultAccountInterestSchema);
                NotifyPropertyChanged(() => this.AvailableInterestSchemaList);
            }
        }

        //Список доступных имен планов счетов
        public List<IAccountType> AccountTypeList
        {
            get
            {
                if (objAccountTypeList == null)
                {
                    // Only account types whose MemberType equals the product's OwnerTypeID, read
                    // once and cached.
                    objAccountTypeList = RAccountTypeCollection.AccountTypeCollection
                                                               .Where(entry => entry.MemberType == this.Product.OwnerTypeID)
                                                               .ToList();
                }
                return objAccountTypeList;
            }
            private set
            {
                objAccountTypeList = value;
                NotifyPropertyChanged("AccountTypeList");
            }
        }

        //Выбранный тип лицевого счета
        [RValidateProperty]
        public IAccountType SelectedAccountType
        {
            get
            {
                return ProductAccount.AccountType;
            }
            set
            {
                // Account type decides IsMainAgreeAccount and is part of the scheme list key, so
                // those dependants are re-announced after the value is stored.
                ProductAccount.AccountType = value;
                NotifyPropertyChanged(() => this.IsMainAgreeAccount);
                NotifyPropertyChanged(() => this.SelectedAccountType);
                NotifyPropertyChanged(() => this.SelectedCurrency);
                NotifyPropertyChanged(() => this.InterestSchemaDefaultList);
                NotifyPropertyChanged(() => this.SelectedDefaultAccountInterestSchema);
                NotifyPropertyChanged(() => this.AvailableInterestSchemaList);
            }
        }

        /// <summary>
        /// True unless all five parts of the stored key match the current state. Example: the list
        /// was built for product 7, type 3, currency 2, category 5, no named list; switching the
        /// currency to 4 fails the currency comparison, so a reload is needed. It is also true
        /// whenever the account type or currency is null.
        /// </summary>
        private bool IsNeedAvailableInterestSchemaListReload
        {
            get
            {
                decimal? nNamedValueListID;
                nNamedValueListID = null;
                if(ProductAccount.InterestSchemaSelectTree != null)
                {
                    nNamedValueListID = ProductAccount.InterestSchemaSelectTree.ID;
                }
                if (this.nAvailableInterestSchemaList_ProductID == this.Product.ID
                    && this.SelectedAccountType != null && this.nAvailableInterestSchemaList_AccountTypeID == this.SelectedAccountType.ID
                    && this.SelectedCurrency != null && this.nAvailableInterestSchemaList_CurrencyID == ((this.SelectedCurrency == null) ? 0 : this.SelectedCurrency.ID) //Нет валюты либо валюта совпадает
                    && this.nAvailableInterestSchemaList_TypicalAgreeCategoryID == ((this.Product.TypicalAgreeCategory == null) ? 0 : Convert.ToDecimal(this.Product.TypicalAgreeCategory.Value))
                    && this.nAvailableInterestSchemaList_ListOfValuesID == nNamedValueListID
                    )
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Returns the available schemes of type p_nType for the product's typical category and the
        /// named list p_nCTID. Each combination is loaded from storage only once per category;
        /// after that the cached copy is filtered in memory. The key for type 1, category 5 and no
        /// list is "1^5^".
        /// </summary>
        public List<RAvailableInterestSchemaProxy> AllAvailableSchemas(decimal p_nType, decimal? p_nCTID)//p_nCTID - ID ассоциированного списка
        {
            // ключ 1-го списка: тип + категория + ID привязанного списка
            string sKey = p_nType + "^" + this.Product.TypicalAgreeCategoryID + "^" + p_nCTID;
            // Becomes true only when the key for this type, category and list has not been loaded
            // before.
            bool bNeedLoadList = false;//признак необходимости загрузить из БД того списка доступных схем
            var lstSchema = new List<RAvailableInterestSchemaProxy>();
            if (this.objAllAvailSchemas == null) { this.objAllAvailSchemas = new List<RAvailableInterestSchemaProxy>(); }
            if (this.objAvailableInterestSchemaListAlreadyLoad == null) { this.objAvailableInterestSchemaListAlreadyLoad = new List<string>(); }
            // With no category bound (ID 0 or less) nothing is loaded or cached and an empty list
            // is returned.
            if (this.Product.TypicalAgreeCategoryID > 0)//Доступные схемы загружаем из БД только если привязка определена 
            {
                // Either branch records a key it has not seen and marks it for loading, so a key
                // is loaded from storage at most once while the cache lives.
                if (this.objAvailableInterestSchemaListAlreadyLoad.Count() == 0)
                {
                    objAvailableInterestSchemaListAlreadyLoad.Add(sKey);
                    bNeedLoadList = true;
                }
                else
                {
                    var lstSkaneSchema = from entry in objAvailableInterestSchemaListAlreadyLoad where (entry == sKey) select entry;
                    var listSchema = lstSkaneSchema.ToList();//Ключ 1-го списка ищем в ранее считанных схемах 
                    if (listSchema.Count() == 0)
                    {
                        objAvailableInterestSchemaListAlreadyLoad.Add(sKey);
                        bNeedLoadList = true;
                    }
                }
                // если схемы еще никогда не загружались в Client
                if (bNeedLoadList)
                {
                    //грузим ассоцированный список доступных схем = грузим конкретный набор списков доступных схем  
                    var objAvailableInterestSchemaListWrap = new RAvailableInterestSchemaProxyCollection(p_nType, this.Product.TypicalAgreeCategoryID, p_nCTID);
                    // The same proxy objects go into both the shared cache and the returned list.
                    // Flags that callers later set on them, such as New and Deleted in
                    // AvailableInterestSchemaList, are therefore still set when the cached copy is
                    // returned for that key again.
                    objAvailableInterestSchemaListWrap.Load();
                    objAllAvailSchemas.AddRange(objAvailableInterestSchemaListWrap);
                    lstSchema.AddRange(objAvailableInterestSchemaListWrap);
                }
                // если схема уже грузилась в Client
                else
                {
                    // The cache filter checks only type and named list, not category. The cache
                    // is emptied when the category changes, so it holds only the current
                    // category's schemes.
                    var lstSkaneSchema = from entry in objAllAvailSchemas
                                         where ((entry.InterestSchemaTypeId == p_nType)
                                                && (entry.LOVId == p_nCTID)
                                                )
                                         select entry;
                    //грузим схему из Client
                    lstSchema = lstSkaneSchema.ToList();
                }
            }
            // Never null; empty when no category is bound or nothing matched.
            return lstSchema;
        }

        //Список доступных схем, не привязанных к группам счетов(ведут себя как ассоциированный ок)
        public List<RAvailableInterestSchemaProxy> AvailableInterestSchemaList
        {
            get
            {

                // Builds only when both an account type and a currency are selected; otherwise the
                // cached value, possibly null, is returned. The key fields are stored before
                // loading, so the staleness check afterwards compares against exactly the state
                // this list was built for.
                if (objAvailableInterestSchemaList == null && this.SelectedAccountType != null && this.SelectedCurrency != null)
                {
                    lock (this.SyncObject)
                    {
                        decimal? nNamedValueListID = null;
                        objAvailableInterestSchemaList = new List<RAvailableInterestSchemaProxy>();
                        if (ProductAccount.InterestSchemaSelectTree != null)
                        {
                            nNamedValueListID = ProductAccount.InterestSchemaSelectTree.ID;                        
                        }
                        nAvailableInterestSchemaList_ProductID = this.Product.ID;
                        nAvailableInterestSchemaList_AccountTypeID = this.SelectedAccountType.ID;
                        nAvailableInterestSchemaList_CurrencyID = (this.SelectedCurrency == null) ? 0 : this.SelectedCurrency.ID;
                        nAvailableInterestSchemaList_TypicalAgreeCategoryID = (this.Product.TypicalAgreeCategory == null) ? 0 : Convert.ToDecimal(this.Product.TypicalAgreeCategory.Value);
                        nAvailableInterestSchemaList_ListOfValuesID = nNamedValueListID;
                        // Asks for type 1 schemes of the current category and named list, then
                        // keeps only those whose currency equals the account's currency.
                        var lstSkaneSchema = this.AllAvailableSchemas(1, (ProductAccount.InterestSchemaSelectTree == null) ? null : (decimal?)ProductAccount.InterestSchemaSelectTree.ID)
                                                 .Where(entry => entry.Currency.Equals(ProductAccount.Currency));

                        var entrySchemaEnum = from entry in lstSkaneSchema
                                              select entry;
                        var lstSchema = entrySchemaEnum.ToList();
                        foreach (RAvailableInterestSchemaProxy objItem in lstSchema)
                        {
                            // Checks whether the account's existing collection already contains
                            // this scheme in this currency; a match needs both the scheme ID and
                            // the currency to be equal.
                            var lstTypeSchema = ProductAccount.AvailableInterestSchemaCollection.Where(entry => entry.InterestSchemaID == objItem.InterestSchemaID
                                                                                                                 && entry.Currency.Equals(objItem.Currency)).ToList();
                            objItem.New = true;
                            if (lstTypeSchema.Count() == 0)
                            {
                                // Deleted marks a scheme as not offered. Example: scheme S is not
                                // in the account's collection; with no named list it is marked
                                // deleted and left out of InterestSchemaDefaultList, while with a
                                // named list it is offered. A scheme already in the collection
                                // keeps its current Deleted flag.
                                objItem.Deleted = nNamedValueListID == null;
                            }
                            // Subscribed so that switching Deleted later moves the scheme into or
                            // out of InterestSchemaDefaultList.
                            objItem.PropertyChanged += new PropertyChangedEventHandler(AvailableInterestSchemaItem_CollectionChanged);
                            objAvailableInterestSchemaList.Add(objItem);
                        }
                        // The account's collection is replaced by one holding every loaded scheme,
                        // the not-offered ones included. The sort below creates a new list, so
                        // this collection keeps the unsorted order.
                        ProductAccount.AvailableInterestSchemaCollection = new RInterestSchemaCollection(objAvailableInterestSchemaList);

                        objAvailableInterestSchemaList = objAvailableInterestSchemaList.OrderBy(entry => entry.InterestSchemaName).ToList();
                    }
                }
                return objAvailableInterestSchemaList;
            }
            private set
            {
                // Unsubscribes the old items first, so schemes dropped from the list no longer
                // change the default list. Clearing SelectedDefaultAccountInterestSchema also sets
                // the account's AccountInterestSchema to null.
                List<RAvailableInterestSchemaProxy> arrInterestSchemaDefaultList = new List<RAvailableInterestSchemaProxy>();
                //Отписаться
                if(objAvailableInterestSchemaList != null)
                {
                    foreach (RAvailableInterestSchema item in objAvailableInterestSchemaList)
                    {
                        item.PropertyChanged -= new PropertyChangedEventHandler(AvailableInterestSchemaItem_CollectionChanged); 
                    }
                }
                //Присваиваем
                objAvailableInterestSchemaList = value;
                this.SelectedDefaultAccountInterestSchema = null;
                // Only real schemes (ID above zero) are pruned from the default list. The "<Не
                // задано>" (0) and "<Индивидуальная схема>" (-1) placeholders always stay. With a
                // null value every real scheme is removed; otherwise only those missing from the
                // new list are removed.
                if (objAvailableInterestSchemaList == null)
                {
                    //Просто удаляем все ссылочные из коллекции вариантов в свойстве
                    arrInterestSchemaDefaultList = InterestSchemaDefaultList.Where(entry => entry.InterestSchemaID > 0).ToList();
                    foreach (RAvailableInterestSchemaProxy item in arrInterestSchemaDefaultList)
                    {
                        this.InterestSchemaDefaultList.Remove(item);
                    }
                }
                else
                {
                    //Удаляем все ранее добавленные ссылочные из коллекции вариантов в свойстве
                    arrInterestSchemaDefaultList = this.InterestSchemaDefaultList.Where(entry => entry.InterestSchemaID > 0
                            && !objAvailableInterestSchemaList.Exist(entry)).ToList();
                    foreach (RAvailableInterestSchemaProxy item in arrInterestSchemaDefaultList)
                    {
                        this.InterestSchemaDefaultList.Remove(item);
                    }
                    foreach (RAvailableInterestSchema item in objAvailableInterestSchemaList)
                    {
                        item.PropertyChanged += new PropertyChangedEventHandler(AvailableInterestSchemaItem_CollectionChanged);
                    }
                }
                // A binding that reads the property again after this notification gets the getter,
                // which rebuilds a null list for the current key.
                NotifyPropertyChanged(() => this.AvailableInterestSchemaList);
            }           
        }

        /// <summary>
        /// Keeps InterestSchemaDefaultList in step with each scheme's Deleted flag. A scheme that
        /// becomes deleted is removed, and if it was the account's chosen scheme that choice is
        /// cleared. A scheme that is restored is appended at the end, not in name order.
        /// </summary>
        private void AvailableInterestSchemaItem_CollectionChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "Deleted")
            {
                RAvailableInterestSchemaProxy objItem = sender as RAvailableInterestSchemaProxy;
                if (objItem != null)
                {
                    if (objItem.Deleted)
                    {
                        if (ProductAccount.AccountInterestSchema != null
                            && ProductAccount.AccountInterestSchema.ID == objItem.InterestSchemaID
                            )
                        {
                            ProductAccount.AccountInterestSchema = null;
                        }
                        this.InterestSchemaDefaultList.Remove(objItem);

                    }
                    else
                    {
                        this.InterestSchemaDefaultList.Add(objItem);
                    }
                }
            }
        }

        //Выбранный на форме список возможных вариантов для схем
        public RNamedListOfChoice SelectedInterestSchemaSelectTree
        {
            get 
            {
                // With no named list on the account, the "<Не задано>" placeholder, found by ID 0,
                // is returned so the selector shows a value.
                RNamedListOfChoice objItem = ProductAccount.InterestSchemaSelectTree;
                if (objItem == null)
                {
                    var arrList = AvailableNamedListOfValuesForInterestSchemaList.Where(entry => entry.ID == 0).ToList();
                    if (arrList.Count() > 0)
                    {
                        objItem = arrList[0];
                    }
                }
                return objItem; 
            }
            set 
            {
                // Expects a non-null value, since it reads value.ID. The placeholder, or any ID of
                // 0 or less, clears the account's named list.
                if (value.ID > 0)
                {
                    ProductAccount.InterestSchemaSelectTree = value;
                }
                else
                {
                    ProductAccount.InterestSchemaSelectTree = null;
                }
                this.NotifyPropertyChanged("SelectedInterestSchemaSelectTree");
            }
        }

        //Список доступных вариантов для схем
        public List<RNamedListOfChoice> AvailableNamedListOfValuesForInterestSchemaList
        {
            get
            {
                // Built once from RNamedListOfChoiceCollection(13) and
                // RNamedListOfChoiceCollection(41), plus a "<Не задано>" placeholder (New and
                // Deleted), sorted by name. Both the main and the reduced named-list selectors
                // read this same list.
                if (objAvailableNamedListOfValuesForInterestSchemaList == null)
                {
                    //глобальный + по товарной группе
                    var objAvailableTypicalCategoryList = new RNamedListOfChoiceCollection(13);
                    objAvailableTypicalCategoryList.Load();
                    objAvailableNamedListOfValuesForInterestSchemaList = new List<RNamedListOfChoice>(objAvailableTypicalCategoryList);
                    objAvailableTypicalCategoryList = new RNamedListOfChoiceCollection(41);
                    objAvailableTypicalCategoryList.Load();
                    objAvailableNamedListOfValuesForInterestSchemaList.AddRange(objAvailableTypicalCategoryList);

                    RNamedListOfChoice objItem = new RNamedListOfChoice();
                    objItem.New = true;
                    objItem.Deleted = true;
                    objItem.Name = "<Не задано>";
                    objAvailableNamedListOfValuesForInterestSchemaList.Add(objItem);
                    objAvailableNamedListOfValuesForInterestSchemaList = objAvailableNamedListOfValuesForInterestSchemaList.OrderBy(entry => entry.Name).ToList();
                }
                return objAvailableNamedListOfValuesForInterestSchemaList;
            }          
        }

        //Коллекция значений по умолчанию для схем
        public ObservableCollection<RAvailableInterestSchemaProxy> InterestSchemaDefaultList
        {
            get
            {
                // The first two entries are placeholders: index 0 "<Не задано>" with ID 0 and
                // index 1 "<Индивидуальная схема>" with ID -1. Then come the offered (non-deleted)
                // schemes in name order. Reading AvailableInterestSchemaList here can trigger its
                // build and the storage load behind it.
                if (objInterestSchemaDefaultList == null)
                {
                    RAvailableInterestSchemaProxy objItem = new RAvailableInterestSchemaProxy();

                    objInterestSchemaDefaultList = new ObservableCollection<RAvailableInterestSchemaProxy>();
                    objItem.New = true;
                    objItem.Deleted = true;
                    objItem.Product = this.Product;
                    objItem.InterestSchemaName = "<Не задано>";
                    objItem.InterestSchemaID = 0;
                    objInterestSchemaDefaultList.Insert(0, objItem);

                    objItem = new RAvailableInterestSchemaProxy();
                    objItem.New = true;
                    objItem.Deleted = true;
                    objItem.Product = this.Product;
                    objItem.InterestSchemaName = "<Индивидуальная схема>";
                    objItem.InterestSchemaID = -1;
                    objInterestSchemaDefaultList.Insert(1, objItem);

                    if (AvailableInterestSchemaList != null)
                    {
                        objInterestSchemaDefaultList.AddRange(AvailableInterestSchemaList.Where(entry => !entry.Deleted).OrderBy(entry => entry.InterestSchemaName).ToList());
                    }
                }
                return objInterestSchemaDefaultList;
            }
        }

        //Схема по умолчанию на счет
        public RAvailableInterestSchemaProxy SelectedDefaultAccountInterestSchema
        {
            get
            {
                List<RAvailableInterestSchemaProxy> lstReturn = null;
                //По умолчанию
                lstReturn = null;
                // A null scheme ID on the account maps to the ID 0 placeholder. ID -1 maps to the
                // individual-scheme placeholder, and any other ID to the matching offered scheme.
                // The result is null if that scheme is no longer in the list.
                if (ProductAccount.AccountInterestSchemaID == null)
                {
                    lstReturn = InterestSchemaDefaultList.Where(entry => entry.InterestSchemaID == 0).ToList();
                }
                else
                {
                    lstReturn = InterestSchemaDefaultList.Where(entry => entry.InterestSchemaID == ProductAccount.AccountInterestSchemaID).ToList();
                }
            
                if (lstReturn.Count() > 0)
                {
                    return lstReturn[0];
                }
                return null;
            }
            set
            {
                //Если схема шаблонная - указываем ее для банковского продукта
                if (value != null && value.InterestSchemaID > 0)
                {
                    ProductAccount.AccountInterestSchema = value.InterestSchema;                   
                }
                //Если схема индивидуальная - указываем ее для банковского продукта
                else if (value != null && value.InterestSchemaID == -1)
                {
                    // For the individual placeholder there is no scheme object, so only the ID -1
                    // is stored on the account.
                    ProductAccount.AccountInterestSchemaID = value.InterestSchemaID; 
                }
                else
                {
                    ProductAccount.AccountInterestSchema = null;
                }
                this.NotifyPropertyChanged("SelectedDefaultAccountInterestSchema");
            }
        }

        //Список доступных источников правил расчета процентов
        public IDictionary<RCalcInterestStartType, string> CalcInterestStartTypeList
        {
            get
            {
                if (objCalcInterestStartTypeList == null)
                {
                    // Every value of the enum with its display text, read once and cached; the
                    // other enum lists below follow the same pattern.
                    objCalcInterestStartTypeList = EnumUtility.GetDictionary<RCalcInterestStartType>();
                }
                return objCalcInterestStartTypeList;
            }
        }

        //Выбранный источник правил расчета процентов
        public RCalcInterestStartType SelectedCalcInterestStartType
        {
            get
            {
                // The account keeps only a boolean, so the two enum values map onto true and
                // false. Any value other than FromLastInterestPayment stores false.
                if (ProductAccount.IsAccountInterestSchemaStartFromLastPayment)
                {
                    return RCalcInterestStartType.FromLastInterestPayment;
                }
                return RCalcInterestStartType.FromAgreeEffectiveDate;
            }
            set
            {
                if (value == RCalcInterestStartType.FromLastInterestPayment)
                {
                    ProductAccount.IsAccountInterestSchemaStartFromLastPayment = true;
                }
                else
                {
                    ProductAccount.IsAccountInterestSchemaStartFromLastPayment = false;
                }
                this.NotifyPropertyChanged("SelectedCalcInterestStartType");
            }
        }

        //Период начисления
        public bool IsAccrualInterestPeriodSet
        {
            get
            {
                // A null time unit compares as false, so this is true only for a positive unit.
                if (ProductAccount.AccrualInterestPeriodTimeUnit > 0)
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value)
                {
                    // Turning the period on sets a default unit of 1 and a new start method only
                    // when no positive unit exists. Its description names the account type and
                    // currency, with "<null>" for a missing one. Example: with a unit of 3 already
                    // set, setting true changes nothing.
                    if (ProductAccount.AccrualInterestPeriodTimeUnit == null
                        || ProductAccount.AccrualInterestPeriodTimeUnit <= 0)
                    {
                        ProductAccount.AccrualInterestPeriodTimeUnit = 1;
                        ProductAccount.AccrualInterestPeriodStartMethod = new RAlgoritmBeginDayWork(String.Empty, "Период начисления процентов по счету " + ((SelectedAccountType == null) ? "<null>" : SelectedAccountType.Name) + " в валюте " + ((SelectedCurrency == null) ? "<null>" : SelectedCurrency.Name));
                    }
                }
                else
                {
                    // Turning the period off clears both the unit and the start method when the
                    // unit is zero or more. A null unit compares as false and stays null.
                    if (ProductAccount.AccrualInterestPeriodTimeUnit >= 0)
                    {
                        ProductAccount.AccrualInterestPeriodTimeUnit = null;
                        ProductAccount.AccrualInterestPeriodStartMethod = null;
                    }
                }
                this.NotifyPropertyChanged("IsAccrualInterestPeriodSet");
            }
        }

        //Список доступных типов событий периода
        public List<IStandardCollectionItem> AccrualInterestPeriodEventTypeList
        {
            get
            {
                if (objAccrualInterestPeriodEventTypeList == null)
                {
                    // Only start-period methods whose flags, parsed from ShortName, include AccrualInterest
                    // are offered. ShortName must hold an integer value of
                    // RPeriodStartingEventType, or int.Parse throws.
                    objAccrualInterestPeriodEventTypeList = RBankProductCollectionPull.StartPeriodMethodList.Where(entry => BitUtility.BitGet((RPeriodStartingEventType)int.Parse(entry.ShortName), RPeriodStartingEventType.AccrualInterest)).OrderBy(entry => entry.Name).ToList();
                }
                // Only start-period methods whose parsed ShortName flags include AccrualInterest
                // are kept, in name order.
                return objAccrualInterestPeriodEventTypeList;
            }
        }

        //Список доступных источников для даты старта периода начисления процентов по заданному счету
        public IDictionary<RAccrualAccountInterestPeriodStartType, string> AccrualAccountInterestPeriodStartTypeList
        {
            get
            {
                if (objAccrualAccountInterestPeriodStartTypeList == null)
                {
                    objAccrualAccountInterestPeriodStartTypeList = EnumUtility.GetDictionary<RAccrualAccountInterestPeriodStartType>();
                    // Every value of the enum except None, cached once.
                    objAccrualAccountInterestPeriodStartTypeList.Remove(RAccrualAccountInterestPeriodStartType.None);
                }
                return objAccrualAccountInterestPeriodStartTypeList;
            }
        }

        //Список доступных источников даты начала начисления процентов для заданного счета
        public IDictionary<RAccrualStartTypes, string> AccrualInterestStartTypeList
        {
            get
            {
                if (objAccrualInterestStartTypeList == null)
                {
                    objAccrualInterestStartTypeList = EnumUtility.GetDictionary<RAccrualStartTypes>();
                    // Every value of the enum except None, cached once.
                    objAccrualInterestStartTypeList.Remove(RAccrualStartTypes.None);
                }
                return objAccrualInterestStartTypeList;
            }
        }

        //Список доступных источников даты для коррекции даты начисления процентов
        public IDictionary<RDateCorrectionMethods, string> InterestDateCorrectionMethodList
        {
            get
            {
                if (objInterestDateCorrectionMethodList == null)
                {
                    objInterestDateCorrectionMethodList = EnumUtility.GetDictionary<RDateCorrectionMethods>();
                    // Every value of the enum except NextInNotIBDBDay, cached once.
                    objInterestDateCorrectionMethodList.Remove(RDateCorrectionMethods.NextInNotIBDBDay);
                }
                return objInterestDateCorrectionMethodList;
            }
        }

        //Список доступных вариантов расчета
        public List<IStandardCollectionItem> InterestAccountCalcVariantList
        {
            get
            {
                if (objInterestAccountCalcVariantList == null)
                {
                    // Items of the account calculation method standard collection, in name order,
                    // cached once.
                    objInterestAccountCalcVariantList = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.QUARATORAgreeAccountCalcMethodCollection).OrderBy(entry => entry.Name).ToList();
                }
                return objInterestAccountCalcVariantList;
            }
        }

        //Список доступных вариантов расчета
        public IDictionary<RAccountInterestMethodsBeyondPeriod, string> AccountInterestMethodAfterContractEndDateList
        {
            get
            {
                if (objAccountInterestMethodAfterContractEndDateList == null)
                {
                    objAccountInterestMethodAfterContractEndDateList = EnumUtility.GetDictionary<RAccountInterestMethodsBeyondPeriod>();
                }
                return objAccountInterestMethodAfterContractEndDateList;
            }
        }

        //Выбранная схема после окончания по T40
        public RAvailableInterestSchema SelectedAccountInterestSchemaAfterContractEndDate
        {
            get
            {
                List<RAvailableInterestSchema> lstReturn = null;
                //По умолчанию
                lstReturn = null;
                // Finds the entry whose scheme ID equals the account's after-end-date scheme ID;
                // null when there is no match. Reading the list here can trigger its build.
                lstReturn = AvailableByT40InterestSchemaList.Where(entry => (entry.InterestSchema.ID == ProductAccount.AccountInterestSchemaIDAfterContractEndDate)).ToList();
                if (lstReturn.Count() > 0)
                {
                    return lstReturn[0];
                }
                return null;
            }
            set
            {
                // Expects a non-null value. The entry's scheme object is stored on the account,
                // the placeholder's new schema object included.
                ProductAccount.AccountInterestSchemaAfterContractEndDate = value.InterestSchema;
                this.NotifyPropertyChanged("SelectedAccountInterestSchemaAfterContractEndDate");
            }
        }

        //Список доступных схем после окончания
        public List<RAvailableInterestSchema> AvailableByT40InterestSchemaList
        {
            get
            {
                if (objAvailableByT40InterestSchemaList == null)
                {
                    // The placeholder carries the account's type and currency and a new schema
                    // labelled "<Начисление процентов по счёту не производится>", marked New and
                    // Deleted. It is inserted at index 0, ahead of the Main schemes, which are in
                    // name order.
                    RAvailableInterestSchema objItem = new RAvailableInterestSchema();
                    IShema objSchema = RBusinessObjectFactory.Current.CreateObject<IShema>();
                    objItem.New = true;
                    objItem.Deleted = true;
                    objItem.Product = this.Product;
                    objItem.AccountType = ProductAccount.AccountType;
                    objItem.Currency = ProductAccount.Currency;
                    objSchema.New = true;
                    objSchema.Deleted = true;
                    objSchema.Name = "<Начисление процентов по счёту не производится>";
                    objItem.InterestSchema = objSchema;

                    // Main schemes come from the account itself, with false as the second
                    // argument. The list is kept until Product_PropertyChanged clears it on a
                    // category change.
                    RInterestSchemaCollection arrCollection = ProductAccount.GetAvailableSchemas(RAvailableInterestSchemaTypes.Main, false);
                    objAvailableByT40InterestSchemaList = new List<RAvailableInterestSchema>(arrCollection.OrderBy(entry => entry.InterestSchema.Name));
                    objAvailableByT40InterestSchemaList.Insert(0, objItem);

                }
                return objAvailableByT40InterestSchemaList;
            }
            private set
            {
                objAvailableByT40InterestSchemaList = value;
                this.NotifyPropertyChanged("AvailableByT40InterestSchemaList");
            }
        }

        //Выбранная схема после окончания по T40 если нужно продлевать
        public RAvailableInterestSchema SelectedAccountInterestSchemaIDAfterContractEndDateBeforeProlong
        {
            get
            {
                List<RAvailableInterestSchema> lstReturn = null;
                //По умолчанию
                lstReturn = null;
                // Same lookup as for the after-end scheme, but against the scheme ID used before
                // prolongation; both selectors share AvailableByT40InterestSchemaList.
                lstReturn = AvailableByT40InterestSchemaList.Where(entry => (entry.InterestSchema.ID == ProductAccount.AccountInterestSchemaIDAfterContractEndDateBeforeProlongID)).ToList();
                if (lstReturn.Count() > 0)
                {
                    return lstReturn[0];
                }
                return null;
            }
            set
            {
                // Expects a non-null value; the entry's scheme object is stored as the
                // before-prolong scheme.
                ProductAccount.AccountInterestSchemaIDAfterContractEndDateBeforeProlong = value.InterestSchema;
                this.NotifyPropertyChanged("SelectedAccountInterestSchemaIDAfterContractEndDateBeforeProlong");
            }
        }

        //Выбранный на форме список возможных вариантов для схем
        public RNamedListOfChoice SelectedReducedInterestSchemaSelectTree
        {
            get
            {
                // Same pattern as SelectedInterestSchemaSelectTree, but for the reduced scheme's
                // named list. A change reaches ProductAccount_PropertyChanged, which resets the
                // reduced scheme lists.
                RNamedListOfChoice objItem = ProductAccount.ReducedInterestSchemaSelectTree;
                if (objItem == null)
                {
                    var arrList = AvailableNamedListOfValuesForInterestSchemaList.Where(entry => entry.ID == 0).ToList();
                    if (arrList.Count() > 0)
                    {
                        objItem = arrList[0];
                    }
                }
                return objItem;
            }
            set
            {
                if (value.ID > 0)
                {
                    ProductAccount.ReducedInterestSchemaSelectTree = value;
                }
                else
                {
                    ProductAccount.ReducedInterestSchemaSelectTree = null;
                }
                this.NotifyPropertyChanged("SelectedReducedInterestSchemaSelectTree");
            }
        }

        //Список доступных схем
        public List<RAvailableInterestSchema> AvailableReducedInterestSchemaList
        {
            get
            {
                if (objAvailableReducedInterestSchemaList == null)
                {
                    // Reduced schemes from the account itself, with true as the second argument,
                    // in name order.
                    RInterestSchemaCollection arrCollection = ProductAccount.GetAvailableSchemas(RAvailableInterestSchemaTypes.Reduced, true);
                    objAvailableReducedInterestSchemaList = new List<RAvailableInterestSchema>(arrCollection.OrderBy(entry => entry.InterestSchema.Name));
                }
                return objAvailableReducedInterestSchemaList;
            }
            private set
            {
                // Setting null cascades. ReducedInterestSchemaDefaultList is cleared, its setter
                // clears SelectedDefaultAccountReducedInterestSchema, and that setter sets the
                // account's reduced scheme to null.
                objAvailableReducedInterestSchemaList = value;
                this.ReducedInterestSchemaDefaultList = null;
                NotifyPropertyChanged(() => this.AvailableReducedInterestSchemaList);
            }               
        }

        //Коллекция значений по умолчанию для схем
        public List<RAvailableInterestSchema> ReducedInterestSchemaDefaultList
        {
            get
            {
                if (objReducedInterestSchemaDefaultList == null)
                {
                    RAvailableInterestSchema objItem = new RAvailableInterestSchema();
                    IShema objSchema = RBusinessObjectFactory.Current.CreateObject<IShema>();
                    // The reduced schemes are copied in name order, and a "<Не задано>"
                    // placeholder carrying the account's type and currency is inserted at index 0.
                    // Reading AvailableReducedInterestSchemaList here can trigger its build.
                    objReducedInterestSchemaDefaultList = new List<RAvailableInterestSchema>(AvailableReducedInterestSchemaList.OrderBy(entry => entry.InterestSchema.Name));
                    objItem.New = true;
                    objItem.Deleted = true;
                    objItem.Product = this.Product;
                    objItem.AccountType = ProductAccount.AccountType;
                    objItem.Currency = ProductAccount.Currency;
                    objSchema.New = true;
                    objSchema.Deleted = true;
                    objSchema.Name = "<Не задано>";
                    objItem.InterestSchema = objSchema;

                    objReducedInterestSchemaDefaultList.Insert(0, objItem);

                }

                return objReducedInterestSchemaDefaultList;

            }
            private set
            {
                objReducedInterestSchemaDefaultList = value;
                // Replacing the list drops the selected reduced scheme, since it may not appear in
                // the new list.
                this.SelectedDefaultAccountReducedInterestSchema = null;
                NotifyPropertyChanged(() => this.ReducedInterestSchemaDefaultList);
            }
        }

        //Схема по умолчанию на счет
        [RValidateProperty]
        public RAvailableInterestSchema SelectedDefaultAccountReducedInterestSchema
        {
            get
            {
                List<RAvailableInterestSchema> lstReturn = null;
                //По умолчанию
                lstReturn = null;
                // A null reduced scheme ID maps to the entry whose scheme ID is 0, otherwise to
                // the matching scheme; null when there is no match.
                if (ProductAccount.ReducedAccountInterestSchemaID == null)
                {
                    lstReturn = ReducedInterestSchemaDefaultList.Where(entry => (entry.InterestSchema.ID == 0)).ToList();
                }
                else
                {
                    lstReturn = ReducedInterestSchemaDefaultList.Where(entry => (entry.InterestSchema.ID == ProductAccount.ReducedAccountInterestSchemaID)).ToList();
                }

                if (lstReturn.Count() > 0)
                {
                    return lstReturn[0];
                }
                return null;
            }
            set
            {
                //Если схема определена - указываем ее для банковского продукта
                if (value != null && value.InterestSchema.ID > 0)
                {
                    // Only a real scheme (ID above zero) is stored. The placeholder and null both
                    // clear the reduced scheme, which VirtCheckValue then checks against the
                    // after-end-date methods.
                    ProductAccount.ReducedAccountInterestSchema = value.InterestSchema;
                }
                else
                {
                    ProductAccount.ReducedAccountInterestSchema = null;
                }
                this.NotifyPropertyChanged(() => this.SelectedDefaultAccountReducedInterestSchema);
            }
        }

        public RCalcInterestStartType SelectedCalcReducedInterestStartType
        {
            get
            {
                // Same boolean mapping as SelectedCalcInterestStartType, but for the reduced
                // scheme's start flag.
                if (ProductAccount.IsReducedAccountInterestSchemaStartFromLastPayment)
                {
                    return RCalcInterestStartType.FromLastInterestPayment;
                }
                return RCalcInterestStartType.FromAgreeEffectiveDate;
            }
            set
            {
                if (value == RCalcInterestStartType.FromLastInterestPayment)
                {
                    ProductAccount.IsReducedAccountInterestSchemaStartFromLastPayment = true;
                }
                else
                {
                    ProductAccount.IsReducedAccountInterestSchemaStartFromLastPayment = false;
                }
                this.NotifyPropertyChanged("SelectedCalcReducedInterestStartType");
            }
        }
        public List<RProductAccountTariffVM> ProductAccountTariffVMList
        {
            get
            {
                if (objProductAccountTariffVMList == null)
                {
                    // Loads the account's tariff links and wraps each in a view model that gets
                    // the edit and legal-person flags, the product and this object. The wrappers
                    // are sorted by tariff type name.
                    var objAllProductAccountTariffs = new RProductAccountTariffLinkCollection(ProductAccount, true);
                    objAllProductAccountTariffs.Load();



                    objProductAccountTariffVMList = new List<RProductAccountTariffVM>(objAllProductAccountTariffs.Select(entry => new RProductAccountTariffVM(entry, this.IsEditOrNewObject, 
                                                                                                                                                               this.IsLegalPersonBankProduct, 
                                                                                                                                                               this.Product, 
                                                                                                                                                               this))
                                                                                                                 .OrderBy(entry => entry.TariffTypeName));
                    // Reconciles the loaded tariffs with the account's TariffCollection, matching
                    // by Equals. A matched wrapper switches to the account's own instance, so
                    // edits land on the object the account holds. An unmatched tariff is marked
                    // New and Deleted, given the product if the product is new, and added to the
                    // collection.
                    foreach (RProductAccountTariffVM objItem in objProductAccountTariffVMList)
                    {
                        var objMemberTariffListWrap = ProductAccount.TariffCollection.Where(entry => entry.Equals(objItem.AccountTariff)).ToList();

                        if (objMemberTariffListWrap.Count() == 0)
                        {
                            objItem.AccountTariff.New = true;
                            objItem.AccountTariff.Deleted = true;
                            if (this.Product.New)
                            {
                                objItem.AccountTariff.Product = this.Product;
                            }
                            ProductAccount.TariffCollection.Add(objItem.AccountTariff);
                        }
                        else
                        {
                            objItem.AccountTariff = objMemberTariffListWrap[0];
                        }
                    }
                }
                return objProductAccountTariffVMList;
            }
            private set
            {
                // Any assignment just empties the cache and notifies, so the next read reloads the
                // tariffs.
                objProductAccountTariffVMList = null;
                NotifyPropertyChanged(() => this.ProductAccountTariffVMList);
            }
        }

        public RProductAccountTariffVM SelectedAccountTariff
        {
            get
            {
                // On first read the first tariff becomes selected, provided there is one. Reading
                // this property can load the tariff list.
                if (objSelectedAccountTariff == null && ProductAccountTariffVMList.Count() > 0)
                {
                    objSelectedAccountTariff = ProductAccountTariffVMList[0];
                }
                return objSelectedAccountTariff;
            }
            set
            {
                objSelectedAccountTariff = value;
                NotifyPropertyChanged("SelectedAccountTariff");
            }
        }

        /// <summary>
        /// This property and IsRefererenceToBaseAgreeAccountII act as two exclusive options over
        /// the account's two parent-reference flags. Both flags true means this option, balance
        /// only means the other, and balance false means neither.
        /// </summary>
        [RValidateProperty]
        public bool IsRefererenceToBaseAgreeAccountType
        {
            get
            {
                if (ProductAccount.IsReferenceParentBalanceAccount && ProductAccount.IsReferenceParentTypeAccount)
                {
                    return true;
                }
                return false;
            }
            set
            {
                // True sets both flags. False keeps the balance flag set and clears only the type
                // flag, so IsRefererenceToBaseAgreeAccountII then reads true.
                if (value)
                {
                    ProductAccount.IsReferenceParentTypeAccount = true;
                    ProductAccount.IsReferenceParentBalanceAccount = true;
                }
                else
                {
                    ProductAccount.IsReferenceParentTypeAccount = false;
                    ProductAccount.IsReferenceParentBalanceAccount = true;
                }
                this.NotifyPropertyChanged(() => this.IsRefererenceToBaseAgreeAccountType);
            }
        }

        [RValidateProperty]
        public bool IsRefererenceToBaseAgreeAccountII
        {
            get
            {
                if (ProductAccount.IsReferenceParentBalanceAccount && !ProductAccount.IsReferenceParentTypeAccount)
                {
                    return true;
                }
                return false;
            }
            set
            {
                // True selects balance-only. False clears both flags, so neither option reads
                // true.
                if (value)
                {
                    ProductAccount.IsReferenceParentBalanceAccount = true;
                    ProductAccount.IsReferenceParentTypeAccount = false;

                }
                else
                {
                    ProductAccount.IsReferenceParentTypeAccount = false;
                    ProductAccount.IsReferenceParentBalanceAccount = false;
                }
                this.NotifyPropertyChanged(() => this.IsRefererenceToBaseAgreeAccountII);
            }
        }

        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            // Base errors come first, then the account's own validation, then each tariff wrapper
            // that is not deleted and whose tariff needs saving. Reading
            // ProductAccountTariffVMList here loads the tariffs if they have not been read yet.
            IErrorCollection objErrorCollection = base.VirtValidateBeforeSaving(provider);

            objErrorCollection.AddRange(ProductAccount.Validate());
            foreach (RProductAccountTariffVM objItem in ProductAccountTariffVMList)
            {
                if (!objItem.Deleted && objItem.AccountTariff.NeedToSave)
                {
                    objErrorCollection.AddRange(objItem.Validate(provider));
                }
            }
            return objErrorCollection;
        }

        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            // Checks one property at a time; property names are compared case-insensitively.
            IErrorCollection objError = base.VirtCheckValue(propName, propValue);
            if (String.Compare(propName, "SelectedCurrency", true) == 0)
            {
                if (SelectedCurrency == null)
                {
                    objError.Add(new RError("TEXT", "Для счета с групповым именем " + (SelectedAccountType == null ? "<null>" : SelectedAccountType.Name) + " не выбрана валюта счета"));
                }
                else
                {    //Проверяем наличие дублируемых счетов
                    //Это счет,отличный от основного счета
                    if (SelectedAccountType != null)
                    {
                        // The count includes this account, so more than one means a duplicate.
                        // Example: the product holds this type X / currency A account and another
                        // type X account with "any currency" (CurrencyID 0). Two entries match, so
                        // an error is added.
                        if (SelectedCurrency.ID != 0)
                        {
                            var objItemWrap = this.Product.AccountCollection.Where(entry => !entry.Deleted
                                                                                            && SelectedAccountType.Equals(entry.AccountType)
                                                                                            && (entry.Currency == SelectedCurrency || (entry.CurrencyID == 0 && entry.CurrencyID != null))).ToList();
                            if (objItemWrap.Count() > 1)
                            {
                                objError.Add(new RError("TEXT", "Счет с групповым именем " + SelectedAccountType.Name + " и валютой " + SelectedCurrency.Name + " уже зарегистрирован"));
                            }
                        }
                        else
                        {
                            // With "any currency" selected, any other non-deleted account of the
                            // same type is a conflict, whatever its currency.
                            var objItemWrap = this.Product.AccountCollection.Where(entry => !entry.Deleted && SelectedAccountType.Equals(entry.AccountType)).ToList();
                            if (objItemWrap.Count() > 1)
                            {
                                objError.Add(new RError("TEXT", "Счет с групповым именем " + SelectedAccountType.Name + " и валютой " + SelectedCurrency.Name + " зарегистрировать нельзя, т.к. есть другие счета с заданными валютами"));
                            }
                        }
                    }
                }
            }
            else if (String.Compare(propName, "SelectedAccountType", true) == 0)
            {
                //Проверяем наличие дублируемых счетов
                //Если счет - отличен от основного:
                if (SelectedAccountType == null)
                {
                    objError.Add(new RError("TEXT", "Не выбрано групповое имя счета"));
                }
                else
                {
                    //Если валюта указана
                    if (SelectedCurrency != null)
                    {
                        // The same duplicate rules as in the SelectedCurrency branch, so changing
                        // either the type or the currency reports the clash.
                        if (SelectedCurrency.ID != 0)
                        {
                            var objItemWrap = this.Product.AccountCollection.Where(entry => !entry.Deleted
                                                                                        && SelectedAccountType.Equals(entry.AccountType)
                                                                                        && (entry.Currency == SelectedCurrency || (entry.CurrencyID == 0 && entry.CurrencyID != null))).ToList();
                            if (objItemWrap.Count() > 1)
                            {
                                objError.Add(new RError("TEXT", "Счет с групповым именем " + SelectedAccountType.Name + " и валютой " + SelectedCurrency.Name + " уже зарегистрирован"));
                            }                            
                        }
                        else 
                        {
                            var objItemWrap = this.Product.AccountCollection.Where(entry => !entry.Deleted && SelectedAccountType.Equals(entry.AccountType)).ToList();
                            if (objItemWrap.Count() > 1)
                            {
                                objError.Add(new RError("TEXT", "Счет с групповым именем " + SelectedAccountType.Name + " и валютой " + SelectedCurrency.Name + " зарегистрировать нельзя, т.к. есть другие счета с заданными валютами"));
                            }
                        }
                    }
                    //Если валюта не указана - может быть только 1 счет с заданной группой
                    else
                    {
                        // With no currency chosen, only the main agreement account is checked: a
                        // second non-deleted account of its type is reported.
                        if (IsMainAgreeAccount)
                        {
                            var objItemWrap = this.Product.AccountCollection.Where(entry => !entry.Deleted && SelectedAccountType.Equals(entry.AccountType)).ToList();
                            if (objItemWrap.Count() > 1)
                            {
                                objError.Add(new RError("TEXT", "У договора уже зарегистрирован основной счет договора!"));
                            }
                        }
                    }
                }
            }
            else if (String.Compare(propName, "SelectedDefaultAccountReducedInterestSchema", true) == 0)
            {
                // A reduced scheme is required whenever either post-end-date method, with or
                // without prolongation, is ReducedInterestSchema.
                if (ProductAccount.ReducedAccountInterestSchema == null
                    && (ProductAccount.AccountInterestMethodAfterContractEndDate == RAccountInterestMethodsBeyondPeriod.ReducedInterestSchema
                        || ProductAccount.AccountInterestMethodAfterContractEndDateBeforeProlong == RAccountInterestMethodsBeyondPeriod.ReducedInterestSchema))
                {
                    objError.Add(new RError("TEXT", "Не выбрана пониженная схема. В то же время в параметрах расчета указан расчет по пониженной схеме после даты окончания договора"));
                }
            }
            else if (String.Compare(propName, "IsRefererenceToBaseAgreeAccountType", true) == 0
                || String.Compare(propName, "IsRefererenceToBaseAgreeAccountII", true) == 0)
            {
                // Both option names run the same check. The type option needs
                // ReferenceAnotherAgreeAccountType on the account, and the balance-only option
                // needs AccountII.
                if (IsRefererenceToBaseAgreeAccountType && ProductAccount.ReferenceAnotherAgreeAccountType == null)
                {
                    objError.Add(new RError("TEXT", "Для счета " + AccountTypeName + " в валюте " + (SelectedCurrency == null ? "<null>" : SelectedCurrency.Name) + " не указана ссылка на груповое имя счёта базового договора"));
                }
                else
                {
                    if (IsRefererenceToBaseAgreeAccountII && ProductAccount.AccountII == null)
                    {
                        objError.Add(new RError("TEXT", "Для счета " + AccountTypeName + " в валюте " + (SelectedCurrency == null ? "<null>" : SelectedCurrency.Name) + " не указана ссылка на балансовый номер счёта базового договора"));
                    }
                }
            }
            return objError;
        }   
       
    }
}
