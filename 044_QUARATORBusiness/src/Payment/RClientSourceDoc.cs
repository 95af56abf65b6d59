/*
 * Client source document that wraps the inherited CSymbolCode, Desc and Account fields in
 * change-notifying properties and resolves its account on first use. It also keeps a lazily loaded
 * collection of cash-symbol/sum pairs, and pair edits drive the document's Sum. When pairs are
 * added, the document subscribes to their change events, and an Amount change or a Deleted flag
 * resets Sum.Amount from the collection. Saving runs the base save, then the pairs, then records
 * history and an add or modify event. Virtual-table rows and calculated sums are written by
 * separate service calls.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq.Expressions;
using JetBrains.Annotations;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.Business.Payment.Service;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.ExternalSystem;

#endregion

namespace QUARATOR.Business.Payment
{
    /// <summary>
    /// Описывает сущность "Клиентский первичный документ"
    /// </summary>
    public class RClientSourceDoc : RBaseClientSourceDoc
    {
        #region construcrors

        public RClientSourceDoc(decimal id, string name) : base(id, name) { }
        public RClientSourceDoc(decimal id, Int64 type) : base(id, type) { }
        public RClientSourceDoc(decimal id) : base(id) { }
        public RClientSourceDoc() : base(false) { }
        public RClientSourceDoc(bool bNew) : base(bNew) { }

        #endregion

        #region Property

        public String CashSymbolCode
        {
            get
            {
                return this.CSymbolCode;
            }
            set
            {

                this.CSymbolCode = value;
                NotifyPropertyChanged("CashSymbolCode");

            }
        }

        public string Description
        {
            get
            {
                return Desc;
            }
            set
            {
                this.Desc = value;
                NotifyPropertyChanged("Description");
            }
        }

        private RAccount objAccount;

        public RAccount Acc
        {
            get
            {
                // On first read, looks up an opened account by the Account name. A null or
                // non-positive id gives a newly created account marked New instead. The result
                // stays cached in objAccount, so changing Account directly does not refresh it;
                // only the setter replaces it.
                if (objAccount == null)
                {
                    decimal? id = RAccount.GetAccountIDByName(Account, AccountState.Opened);
                    if (id != null && id > 0)
                    {
                        objAccount = RBusinessObjectFactory.Current.GetObject(id, typeof(RAccount)) as RAccount;
                    }
                    else
                    {
                        objAccount = RBusinessObjectFactory.Current.CreateObject(typeof(RAccount)) as RAccount;
                        ((RBaseObject)objAccount).New = true;
                    }

                }
                return objAccount;
            }

            // A null value is ignored; otherwise the cached objAccount is replaced, so the
            // getter returns the account assigned here.
            set
            {
                if (value != null)
                {
                    objAccount = value;
                    Account = value.Name;
                    // Sum and the pair collection's total both take the account's currency, and
                    // reading CashSymbolSumPairs here may first create and load the collection.
                    Sum.Currency = value.Currency;
                    CashSymbolSumPairs.Sum.Currency = value.Currency;
                }
            }
        }

        private RPairCashSymbolSumCollection _cashSymbolSumCollection;

        /// <summary>
        /// Список пар символ-сумма
        /// </summary>
        public RPairCashSymbolSumCollection CashSymbolSumPairs
        {
            get
            {
                if (_cashSymbolSumCollection == null)
                {
                    // The handler is subscribed before Load, so any CollectionChanged raised while
                    // loading already reaches it.
                    _cashSymbolSumCollection = new RPairCashSymbolSumCollection(this);
                    _cashSymbolSumCollection.CollectionChanged += CashSymbolSumCollectionOnCollectionChanged;
                    _cashSymbolSumCollection.Load();
                }
                return _cashSymbolSumCollection;
            }
            set
            {
                // An assigned collection is stored as given, because the CollectionChanged handler
                // is attached only in the getter's lazy creation.
                _cashSymbolSumCollection = value;
                RaisePropertyChanged(()=>CashSymbolSumPairs);
            }
        }

        /// <summary>
        /// Added pairs get the handler on both the pair and its Sum, so amount edits inside Sum
        /// also arrive in PairOnPropertyChanged. Removed pairs are detached only from their Sum's
        /// event and stay subscribed through the pair itself. Each added or removed pair calls
        /// RaiseNeedToSavePropertyChanged.
        /// </summary>
        void CashSymbolSumCollectionOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            if (eventArgs.NewItems != null)
            {
                foreach (RPairCashSymbolSum pair in eventArgs.NewItems)
                {
                    pair.PropertyChanged += PairOnPropertyChanged;
                    pair.Sum.PropertyChanged += PairOnPropertyChanged;
                    pair.RaiseNeedToSavePropertyChanged();
                }
            }
            if (eventArgs.OldItems != null)
            {
                foreach (RPairCashSymbolSum pair in eventArgs.OldItems)
                {
                    pair.RaiseNeedToSavePropertyChanged();
                    pair.Sum.PropertyChanged -= PairOnPropertyChanged;
                }
            }
        }

        /// <summary>
        /// The sender may be a pair or a pair's Sum. "Deleted" and "Amount" both set Sum.Amount to
        /// the collection's Amount and announce Sum. Every event, whatever its name, announces
        /// CashSymbolSumPairs.
        /// </summary>
        void PairOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "Deleted")
            {
                Sum.Amount = CashSymbolSumPairs.Amount;
                RaisePropertyChanged(()=>Sum);
            }
            if (args.PropertyName == "Amount")
            {
                Sum.Amount = CashSymbolSumPairs.Amount;
                RaisePropertyChanged(()=>Sum);
            }
           
            RaisePropertyChanged(()=>CashSymbolSumPairs);

        }

        #endregion

        #region Save methods

        /// <summary>
        /// сохранение в виртуальные таблицы
        /// </summary>
        public void SaveInVirtualTables(IRSaveProvider pConnection)
        {
            // The service's parameters are getters over this document, so they reflect its state
            // at the moment they are read.
            RClientSourceDocSaveVirtualService service = new RClientSourceDocSaveVirtualService(this);
            service.Execute(pConnection);
        }

        public override bool NeedToSave
        {
            get
            {
                // Saving is needed if the base reports changes or the pair collection is Changed,
                // and the first read here loads the pair collection.
                if (base.NeedToSave == false && CashSymbolSumPairs.Changed == false)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Сохраняет данные деловой сущности
        /// </summary>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // Holds warnings from a failed save so they can be rethrown after the try block.
            RErrorCollection warnings = new RErrorCollection();
            try
            {
                // Steps run in this order: document, pairs, history entry, event. A failure in any
                // step skips the steps after it.
                base.VirtSave(pConnection);
                CashSymbolSumPairs.Save(pConnection);
                pConnection.HistoryObjects.Add(this);
                if (this.New)
                {
                    this.SetEvent_AddObject(pConnection, this.ID, TypeID);
                }
                else
                {
                    this.SetEvent_ModifyObject(pConnection, this.ID, TypeID);
                }
            }
            catch (RGeneralException e)
            {
                // An exception holding only warnings is rethrown below as a new RGeneralException
                // with the same entries. Any exception with an error-level entry is rethrown here.
                if (e.ErrorCollection.ContainsOnlyWarnings)
                {
                    warnings.AddRange(e.ErrorCollection);
                }
                else
                {
                    throw e;
                }
            }

            if (warnings.Count > 0)
            {
                throw new RGeneralException(warnings);
            }
        }

        public void SaveCalculatedSumm(IRSaveProvider pConnection)
        {
            // Sends the sum, fee and small-currency amounts with their currencies to the
            // calculated-sum service. VirtSave does not call it.
            RClientSourceDocSaveCalculatedSummService service = new RClientSourceDocSaveCalculatedSummService(this);
            service.Execute(pConnection);
        }
        #endregion

    }
}
