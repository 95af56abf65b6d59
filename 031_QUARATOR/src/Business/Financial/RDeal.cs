/*
 * Models a deal to buy or sell valuables on top of the register record. It adds lazily resolved
 * objects (value kind, funding contract, power of attorney), a VAT amount in the deal currency and
 * a separate value amount with its own currency. Each override of an inherited identifier calls
 * the base setter and then clears the matching cache. The wrappers write back through base members
 * so they do not clear themselves. The storage method is packed into the flag string. Saving runs
 * the inherited save, which calls this class's Validate, then saves the lazily loaded collection
 * of valuables and merges warnings from both steps.
 */
using QUARATOR.Collection;
using QUARATOR.Business.Document;
using System;
using System.Data;
using QUARATOR.Business.Money;
using System.ComponentModel;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Core;
using QUARATOR.Business.Legal;
using QUARATOR.Common;
using QUARATOR.Core;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
namespace QUARATOR.Business.Financial
{
    /// <summary>
    /// Сделка по покупке\продаже ценностей
    /// </summary>
    [RSavedClassProperty("n12obtp", "p_nOBTP", "TypeID")]
    [RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.Input)]
    [RSavedClassProperty("p_nREID", "p_nREID", "ID", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.InputOutput)]
    [RDeleteProcedure("REESTR_DOC.Deal_Delete", AutoAddErrorParam = false, ThisOnly = true)]
    [RSavedProcedure("REESTR_DOC.Deal_Save", CallLoad = false, ThisOnly = true)]
    [RSavedClassProperty("n12rdes", "p_sRDES", "Name")]
    [RSavedClassProperty("n12stat", "p_nSTAT", "ApplicationStateID")]
    public class RDeal : RBaseRegisterOfSourceDocument
    {

        public RDeal()
            : base()
        {
        }

        /// <summary>
        /// Runs the base handler first so the stored currency is updated, then gives the VAT sum
        /// the same currency, because both sums share CurrencyID; reading ValueAddedTaxSum here may
        /// build it.
        /// </summary>
        protected override void objSum_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.objSum_PropertyChanged(sender, e);
            // Уведомить сумму НДС о смене валюты
            if (e.PropertyName == "Currency")
            {
                ValueAddedTaxSum.Currency = Sum.Currency;
            }
            NotifyPropertyChanged(() => ValueAddedTaxSum);
        }

        #region Вид ценности
        /// <summary>
        /// Внутрисистемный идентификатор вида ценности
        /// </summary>
        protected override decimal? CMPC
        {
            get
            {
                return base.CMPC;
            }
            set
            {
                // The base setter only stores the value; dropping the cached value kind afterwards
                // makes TypicalTreasure reload it.
                base.CMPC = value;
                objTypicalTreasure = null;
                NotifyPropertyChanged("TypicalTreasure");
            }
        }


        RTypicalTreasure objTypicalTreasure;

        /// <summary>
        /// Вид ценности
        /// </summary>
        public RTypicalTreasure TypicalTreasure
        {
            get
            {
                if (objTypicalTreasure == null)
                {
                    // Loads through the factory only for a positive CMPC. With null or 0 the
                    // getter returns null, and Validate then rejects the deal.
                    if (CMPC.HasValue)
                    {
                        if (CMPC > 0)
                        {
                            objTypicalTreasure = RBusinessObjectFactory.Current.GetObject(CMPC, typeof(RTypicalTreasure)) as RTypicalTreasure;
                        }
                    }
                }
                return objTypicalTreasure;
            }
            set
            {
                if (value != null)
                {
                    objTypicalTreasure = value;
                    // Writes base.CMPC and skips this class's override, so the cache reset there
                    // does not discard the object just assigned.
                    base.CMPC = objTypicalTreasure.ID;
                }
                else
                {
                    throw new ArgumentNullException("Не допустимое значение для свойства TypicalTreasure объекта класса 'Сделка по покупке/продаже ценностей'");
                }
                NotifyPropertyChanged(() => TypicalTreasure);
            }
        }
        #endregion

        #region Сумма НДС
        /// <summary>
        /// The setter stores the VAT identifier and clears the cached VAT wrapper. The wrapper's
        /// own handler writes through base.ValueAddedTaxID instead, so it does not clear itself.
        /// </summary>
        protected override decimal? ValueAddedTaxID
        {
            get
            {
                return base.ValueAddedTaxID;
            }
            set
            {
                base.ValueAddedTaxID = value;
                objValueAddedTaxSum = null;
                NotifyPropertyChanged(() => ValueAddedTaxSum);
            }
        }

        /// <summary>
        /// Overridden so a currency change resets both the main sum, in the base setter, and the
        /// VAT sum, which is built in the same currency.
        /// </summary>
        protected override decimal CurrencyID
        {
            get { return base.CurrencyID; }
            set
            {
                base.CurrencyID = value;
                objValueAddedTaxSum = null;
                NotifyPropertyChanged(() => ValueAddedTaxSum);
            }
        }


        ISum objValueAddedTaxSum;
        /// <summary>
        /// Сумма НДС  
        /// </summary>
        public ISum ValueAddedTaxSum
        {
            get
            {
                // Built only when a currency is set. The VAT amount may be null, and the wrapper's
                // currency comes from the deal's CurrencyID, not from a separate VAT currency.
                if (objValueAddedTaxSum == null && CurrencyID > 0)
                {
                    objValueAddedTaxSum = new RSum();
                    objValueAddedTaxSum.PropertyChanged += new PropertyChangedEventHandler(objValueAddedTaxSum_PropertyChanged);

                    //Заполнить сумму
                    objValueAddedTaxSum.AmountInMinimalUnit = ValueAddedTaxID;
                    // Заполнить валюту
                    objValueAddedTaxSum.Currency = RBusinessObjectFactory.Current.GetObject(CurrencyID, typeof(ICurrency)) as ICurrency;
                }
                return objValueAddedTaxSum;
            }
            set
            {
                if (value != null)
                {
                    if (objValueAddedTaxSum != null)
                    {
                        // отписаться от обрабочика события для старого объекта
                        objValueAddedTaxSum.PropertyChanged -= new PropertyChangedEventHandler(objValueAddedTaxSum_PropertyChanged);
                    }
                    objValueAddedTaxSum = value;
                    // пописаться на обработчик события
                    objValueAddedTaxSum.PropertyChanged += new PropertyChangedEventHandler(objValueAddedTaxSum_PropertyChanged);

                    // Инициилизировать внутренности
                    base.ValueAddedTaxID = objValueAddedTaxSum.AmountInMinimalUnit.Value;
                    // base.CurrencyID is the inherited setter, so assigning a VAT sum in another
                    // currency also changes the deal currency and clears the cached main Sum. For
                    // example, setting a VAT sum in currency 2 while Sum is in currency 1 makes
                    // the next Sum read use currency 2. The VAT wrapper just assigned stays cached
                    // because the override is skipped.
                    base.CurrencyID = objValueAddedTaxSum.Currency.ID;
                }
                else
                {
                    throw new ArgumentNullException("Не допустимое значение для свойства ValueAddedTaxSum объекта класса 'Реестр исходных документов'");
                }
                NotifyPropertyChanged(() => ValueAddedTaxSum);
            }
        }

        /// <summary>
        /// Only an amount change is copied back, through base.ValueAddedTaxID so the cached wrapper
        /// survives; this handler does not store a currency change on the VAT object.
        /// </summary>
        protected virtual void objValueAddedTaxSum_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "AmountInMinimalUnit")
            {
                base.ValueAddedTaxID = objValueAddedTaxSum.AmountInMinimalUnit;
            }
            NotifyPropertyChanged(() => ValueAddedTaxSum);
        }
        #endregion

        #region Валюта ценностей
        protected override decimal? TreasureCurrencyID
        {
            get
            {
                return base.TreasureCurrencyID;
            }
            set
            {
                // Clears the cached value amount so it is rebuilt with the new currency; the
                // notification uses the name TreasureSum as a string.
                base.TreasureCurrencyID = value;
                objTreasureSum = null;
                NotifyPropertyChanged("TreasureSum");
            }
        }
        #endregion

        #region Сумма ценностей
        /// <summary>
        /// Внутрисистемный идентификатор суммы ценностей
        /// </summary>
        protected override decimal? TreasureSummID
        {
            get
            {
                return base.TreasureSummID;
            }
            set
            {
                base.TreasureSummID = value;
                objTreasureSum = null;
                NotifyPropertyChanged("TreasureSum");
            }
        }


        ISum objTreasureSum;
        public ISum TreasureSum
        {
            get
            {
                if (objTreasureSum == null)
                {
                    if (TreasureCurrencyID.HasValue)
                    {
                        // A wrapper is built only for a positive value currency; otherwise the
                        // getter returns null and caches nothing.
                        if (TreasureCurrencyID > 0)
                        {
                            // Edits on the returned object are copied back to TreasureSummID
                            // and TreasureCurrencyID by the handler.
                            objTreasureSum = new RSum();

                            objTreasureSum.AmountInMinimalUnit = TreasureSummID;
                            objTreasureSum.Currency = RBusinessObjectFactory.Current.GetObject(TreasureCurrencyID, typeof(ICurrency)) as ICurrency;
                            // The handler is attached after amount and currency are filled, so
                            // filling does not write back into the identifiers.
                            objTreasureSum.PropertyChanged += new PropertyChangedEventHandler(objTreasureSum_PropertyChanged);
                        }
                    }
                }
                return objTreasureSum;
            }
            set
            {
                // Null is rejected, and the new sum needs a non-null amount and currency, because
                // .Value and .ID are read without checks.
                if (value != null)
                {
                    if (objTreasureSum != null)
                    {
                        objTreasureSum.PropertyChanged -= new PropertyChangedEventHandler(objTreasureSum_PropertyChanged);
                    }
                    objTreasureSum = value;
                    objTreasureSum.PropertyChanged += new PropertyChangedEventHandler(objTreasureSum_PropertyChanged);

                    // Uses base members so this class's overrides do not clear objTreasureSum
                    // right after it is set.
                    base.TreasureSummID = objTreasureSum.AmountInMinimalUnit.Value;
                    base.TreasureCurrencyID = objTreasureSum.Currency.ID;
                }
                else
                {
                    throw new ArgumentNullException("Не допустимое значение для свойства TreasureSum объекта класса 'Реестр исходных документов'");
                }
                NotifyPropertyChanged("TreasureSum");
            }
        }

        private void objTreasureSum_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Unlike the other handlers, this one reads the sender rather than the cached field.
            // It copies the nullable amount as it is, so an emptied amount stores null.
            ISum l_Sum = (ISum)sender;
            if (e.PropertyName == "AmountInMinimalUnit")
            {
                base.TreasureSummID = l_Sum.AmountInMinimalUnit;
            }
            else if (e.PropertyName == "Currency")
            {
                base.TreasureCurrencyID = l_Sum.Currency.ID;
            }
            NotifyPropertyChanged("TreasureSum");
        }
        #endregion

        #region Внутренний номер счета
        protected override decimal? FundingSourceAgreeID
        {
            get
            {
                return base.FundingSourceAgreeID;
            }
            set
            {
                // Resets the cached funding contract; the change notification here uses the name
                // Account.
                base.FundingSourceAgreeID = value;
                objFundingSourceAgree = null;
                NotifyPropertyChanged("Account");
            }
        }

        IBaseAgree objFundingSourceAgree;
        /// <summary>
        ///Внутренний номер счета (реквизиты типовые для данного документа)
        /// </summary>
        public IBaseAgree FundingSourceAgree
        {
            get
            {
                // Same lazy rule as Agree: the factory is called only for an identifier above 0,
                // and nothing is cached otherwise.
                if (objFundingSourceAgree == null)
                {
                    if (FundingSourceAgreeID.HasValue)
                    {
                        if (FundingSourceAgreeID > 0)
                        {
                            objFundingSourceAgree = RBusinessObjectFactory.Current.GetObject(FundingSourceAgreeID, typeof(IBaseAgree)) as IBaseAgree;
                        }
                    }
                }
                return objFundingSourceAgree;
            }
            set
            {
                objFundingSourceAgree = value;
                if (objFundingSourceAgree != null)
                {
                    // The cast requires IBDObjectReference, and writing base.FundingSourceAgreeID
                    // keeps the assigned object cached.
                    base.FundingSourceAgreeID = ((IBDObjectReference)objFundingSourceAgree).ID;
                }
                else
                {
                    base.FundingSourceAgreeID = null;
                }
                NotifyPropertyChanged("FundingSourceAgree");
            }
        }
        #endregion

        #region Идентификатор доверенности
        protected override decimal? TrustID
        {
            get
            {
                return base.TrustID;
            }
            set
            {
                base.TrustID = value;
                objTrust = null;
                NotifyPropertyChanged("Trust");
            }
        }

        ITrust objTrust;
        public ITrust Trust
        {
            get
            {
                // Resolved the same way as FundingSourceAgree, through the factory, only for a
                // positive TrustID.
                if (objTrust == null)
                {
                    if (TrustID.HasValue)
                    {
                        if (TrustID > 0)
                        {
                            objTrust = RBusinessObjectFactory.Current.GetObject(TrustID, typeof(ITrust)) as ITrust;
                        }
                    }
                }
                return objTrust;
            }
            set
            {
                objTrust = value;
                if (objTrust != null)
                {
                    // Writes through base so the cache reset in the override does not discard the
                    // assigned trust.
                    base.TrustID = ((IBDObjectReference)objTrust).ID;
                }
                else
                {
                    base.TrustID = null;
                }
                NotifyPropertyChanged("Trust");
            }
        }
        #endregion

        #region Способ хранения ценности

        /// <summary>
        /// Расширенные признаки
        /// </summary>
        protected override string Flags
        {
            get
            {
                return base.Flags;
            }
            set
            {
                // Any direct change to the flag string may change TreasureResidence, so that name
                // is notified.
                base.Flags = value;
                NotifyPropertyChanged("TreasureResidence");
            }
        }

        /// <summary>
        /// Способ хранения ценности
        /// </summary>
        public TreasureResidenceFlag TreasureResidence
        {
            get
            {
                int res;
                // Parses the result of ByteGet(1) on the flags as an integer, and anything that
                // does not parse reads as Unsigned. A parsed number is cast to the enum without
                // checking that it is a defined member.
                if (int.TryParse(Flags.ByteGet(1), out res))
                {
                    return (TreasureResidenceFlag)res;
                }
                return TreasureResidenceFlag.Unsigned;
            }
            set
            {
                // Unsigned is stored as a blank rather than as its number, so the getter's parse
                // fails and falls back to Unsigned. This setter writes base.Flags and skips the
                // override, so it raises no TreasureResidence notification.
                if (value != TreasureResidenceFlag.Unsigned)
                {
                    base.Flags = base.Flags.ByteSet(1, ((int)value).ToString());
                }
                else
                {
                    base.Flags = base.Flags.ByteSet(1, " ");
                }
            }
        }
        #endregion

        #region Ценность в сделки
        RTreasureInDealCollection objTreasureInDealCollection;
        /// <summary>
        /// Коллекция ценнностей в сделке
        /// </summary>
        public RTreasureInDealCollection TreasureInDealCollection
        {
            get
            {
                // CheckLoad runs first so the deal is loaded before the collection is created with
                // this deal as owner and loaded once; later reads reuse the same instance.
                CheckLoad();
                if (objTreasureInDealCollection == null)
                {
                    objTreasureInDealCollection = new RTreasureInDealCollection(this);
                    objTreasureInDealCollection.Load();
                }
                return objTreasureInDealCollection;
            }
        }
        #endregion

        #region Virtual Save

        /// <summary>
        /// Utility methods for checking the object state from the derived objects
        /// </summary>
        protected override void Validate()
        {
            // Replaces the base check rather than adding to it, so the base empty-number rule does
            // not apply to deals. The checks run in order, and the first missing item stops the
            // rest.
            if (TypicalTreasure == null)
            {
                throw new RGeneralException("Не выбран вид ценности");
            }
            // Unsigned covers both a blank flag and a flag that does not parse, as
            // TreasureResidence reads them.
            if (TreasureResidence == TreasureResidenceFlag.Unsigned)
            {
                throw new RGeneralException("Не определен способ хранения ценности");
            }
            if (Agree == null)
            {
                throw new RGeneralException("Не выбран договор, в рамках которого заключается сделка");
            }
        }

        /// <summary>
        /// Перегенерировать регистрационный номер
        /// </summary>
        public void GenerateNumber(DateTime p_dtOperDate)
        {
            // Passes the deal type, storage method, planned date and contract currency as named
            // values to EvaluateDefaultValue for the RegisterNumber rule, and stores the result as
            // Number. Agree and its currency must be set, or the chain throws
            // NullReferenceException. An unset planned date is passed as an empty string, because
            // a Nullable<DateTime> without a value prints as empty.
            Dictionary<string, string> dicValues = new Dictionary<string, string>();
            dicValues.Add("TYPE", TypeID.ToString());
            dicValues.Add("DEPT", ((int)TreasureResidence).ToString());
            dicValues.Add("PDAT", PlannedDateOfExecution.ToString());
            dicValues.Add("OCUR", this.Agree.AgreeCurrency.ID.ToString());
            this.Number = EvaluateDefaultValue("RegisterNumber", p_dtOperDate, dicValues);
        }

        /// <summary>
        /// Сохранить объект
        /// </summary>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            RErrorCollection errors = new RErrorCollection();
            // Uses Changed or New instead of NeedToSave. The base VirtSave then checks NeedToSave
            // itself and runs this class's Validate, because Validate is virtual.
            if (Changed || New)
            {
                try
                {
                    // A warnings-only exception from the base, which has already merged its own
                    // warnings, is unpacked here so those warnings join this list.
                    base.VirtSave(pConnection);
                }
                catch (RGeneralException e)
                {
                    if (e.ErrorCollection.ContainsOnlyWarnings)
                    {
                        errors.AddRange(e.ErrorCollection);
                    }
                    else
                    {
                        throw e;
                    }
                }
            }

            // The valuables are saved only if TreasureInDealCollection was read, since reading it
            // creates the collection. They are saved even when the deal itself has no changes.
            if (objTreasureInDealCollection != null)
            {
                try
                {
                    objTreasureInDealCollection.Save(pConnection);
                }
                catch (RGeneralException e)
                {
                    if (e.ErrorCollection.ContainsOnlyWarnings)
                    {
                        errors.AddRange(e.ErrorCollection);
                    }
                    else
                    {
                        throw e;
                    }
                }
            }

            // As in the base class, warnings from either step end the save with one combined
            // exception.
            if (errors.Count > 0)
            {
                throw new RGeneralException(errors);
            }
        }
        #endregion

        /// <summary>
        /// Load All
        /// </summary>
        public virtual void LoadAll()
        {
            // Loads the deal, then reads the collection so its lazy getter creates and loads it;
            // the count is used only to force that load.
            Load();
            Int32 l_Count = TreasureInDealCollection.Count();
        }
    }

}
