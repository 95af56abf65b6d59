/*
 * Represents a pledge as an object link between a holding (RHavings) and an agreement, exposing
 * typed properties over values kept in the link's attribute structure. Each property finds its
 * attribute by a backslash-separated path through _getAttrValByName, which caches hits by full
 * path. Reads parse the stored value and fall back to 0 or an empty string; writes are dropped
 * when the attribute is absent. PledgeSum and CoveredSum wrap the stored amounts and the shared
 * currency in RSum objects. Their PropertyChanged events are relayed back into the attributes, so
 * an edit made either way reaches the same storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Money;
using QUARATOR.Business.Agree;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Business.Core.Common;
using QUARATOR.Core;
using QUARATOR.Common;
using System.Linq.Expressions;
using QUARATOR.BankProduct.Product;

namespace QUARATOR.Business.Document
{
    /// <summary>
    /// Залог.
    /// </summary>
    public class RPledge : RObjectLink, IPledge
    {
        /// <summary>
        /// Attribute paths inside StructObj. A backslash separates nested nodes, so Cost\Currency
        /// is the Currency node under Cost.
        /// </summary>
        private const string PRIORITY_NAME = "Priority";
        private const string CURRENCY_NAME = @"Cost\Currency";
        private const string PLEDGE_AMOUNT_NAME = @"Cost\PledgeAmount";
        private const string COVERED_AMOUNT_NAME = @"Cost\CoveredAmount";
        private const string COMMENT_NAME = "Comment";
        /// <summary>
        /// Lookup cache keyed by the full path. Only successful top-level lookups are stored, so a
        /// missing attribute is searched for again on every access.
        /// </summary>
        private Dictionary<string, IAttributeValue> _attributeValueDictionary = new Dictionary<string, IAttributeValue>();

        /// <summary>
        /// Caches the resolved currency object. The Currency getter replaces it whenever CurrencyID
        /// no longer matches its ID.
        /// </summary>
        private ICurrency _currency;
        private RSum _pledgeSum;
        private RSum _coveredSum;

        /// <summary>
        /// Инициализация.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }



       

        /// <summary>
        /// Очередность.
        /// </summary>
        public  Int32 Priority
        {
            get
            {
                // A missing attribute, a null value or text that does not parse all read as 0.
                int priority = 0;
                IAttributeValue value = this._getAttrValByName(PRIORITY_NAME);
                if (value != null && value.Value != null)
                {
                    int.TryParse(value.Value.ToString(), out priority);
                }
                return priority;
            }
            set
            {
                IAttributeValue attrValue = this._getAttrValByName(PRIORITY_NAME);

                // When the structure lacks the attribute, the assignment is silently dropped and
                // no change notification is raised; the other setters follow the same rule.
                if (attrValue != null)
                {
                    attrValue.Value = value;

                    NotifyPropertyChanged(() => this.Priority);
                }
            }
        }
        
        /// <summary>
        /// Валюта.
        /// </summary>
        public decimal CurrencyID
        {
            get
            {
                decimal currencyID = 0;
                IAttributeValue value = this._getAttrValByName(CURRENCY_NAME);
                if (value != null && value.Value != null)
                {
                    decimal.TryParse(value.Value.ToString(), out currencyID);
                }
                return currencyID;
            }
            set
            {
                IAttributeValue attrValue = this._getAttrValByName(CURRENCY_NAME);

                if (attrValue != null)
                {
                    // Currency and both sums are notified as well, because their getters rebuild
                    // from CurrencyID.
                    attrValue.Value = value;

                    NotifyPropertyChanged(() => this.CurrencyID);
                    NotifyPropertyChanged(() => this.Currency);
                    NotifyPropertyChanged(() => this.PledgeSum);
                    NotifyPropertyChanged(() => this.CoveredSum);
                }
            }        
        }
       

        /// <summary>
        /// Валюта.
        /// </summary>    
        public ICurrency Currency
        {
            get
            {
                // CurrencyID 0 maps to RCurrency.Empty rather than to null.
                if (CurrencyID == 0)
                {
                    _currency = RCurrency.Empty;
                }
                else if (_currency == null || _currency.ID != CurrencyID)
                {
                    // The ID is looked up among the servicing currencies. An ID missing from that
                    // list also gives RCurrency.Empty, while CurrencyID keeps the unknown value.
                    _currency = RCurrencyCollection.CurrencyServicingCollection.FirstOrDefault(cur => cur.ID == CurrencyID);

                    if (_currency == null)
                    {
                        _currency = RCurrency.Empty;
                    }
                }

                return _currency;
            }
            set
            {
                // Null and RCurrency.Empty both clear the currency to ID 0. Assigning a currency
                // with the current ID changes nothing and raises no notifications.
                if (value == null || value == RCurrency.Empty)
                {
                    this._currency = RCurrency.Empty;
                    this.CurrencyID = 0;
                }
                else if (value.ID != this.CurrencyID)
                {
                    this._currency = value;
                    this.CurrencyID = this._currency.ID;
                }
            }
        }

        /// <summary>
        /// Сумма обеспечения.
        /// </summary>
        public decimal PledgeAmount
        {
            get
            {
                decimal pledgeAmount = 0;
                IAttributeValue value = this._getAttrValByName(PLEDGE_AMOUNT_NAME);
                if (value != null && value.Value != null)
                {
                    decimal.TryParse(value.Value.ToString(), out pledgeAmount);
                }
                return pledgeAmount;
            }
            set
            {
                IAttributeValue attrValue = this._getAttrValByName(PLEDGE_AMOUNT_NAME);

                if (attrValue != null)
                {
                    // PledgeSum is notified too so that bound views re-read the wrapper, which its
                    // getter rebuilds for the new amount.
                    attrValue.Value = value;

                    NotifyPropertyChanged(() => this.PledgeAmount);
                    NotifyPropertyChanged(() => this.PledgeSum);
                }
            }       
        }

        /// <summary>
        /// Сумма обеспечения.
        /// </summary>
        public RSum PledgeSum
        {
            get
            {
                // The wrapper is rebuilt whenever the stored amount or currency differs from it, so
                // a direct change to PledgeAmount is picked up on the next read; the old handler is
                // detached first so a stale RSum stops writing back.
                if (_pledgeSum == null || _pledgeSum.AmountInMinimalUnit != this.PledgeAmount
                    || (_pledgeSum.Currency ?? RCurrency.Empty).ID != this.Currency.ID)
                {
                    if (_pledgeSum != null)
                    {
                        _pledgeSum.PropertyChanged -= _pledgeSum_PropertyChanged;
                    }

                    _pledgeSum = new RSum(this.Currency, this.PledgeAmount);
                    _pledgeSum.PropertyChanged += _pledgeSum_PropertyChanged;
                }

                return _pledgeSum;
            }
            set
            {
                // Assigning a new RSum copies its currency and amount into the attributes; a null
                // amount is stored as 0. The handler moves from the old RSum to the new one.
                if (_pledgeSum != value)
                {
                    if (_pledgeSum != null)
                    {
                        _pledgeSum.PropertyChanged -= _pledgeSum_PropertyChanged;
                    }
                    _pledgeSum = value;
                    _pledgeSum.PropertyChanged += _pledgeSum_PropertyChanged;
                    this.Currency = _pledgeSum.Currency;
                    this.PledgeAmount = (_pledgeSum.AmountInMinimalUnit == null) ? 0 : _pledgeSum.AmountInMinimalUnit.Value;
                }
            }
        }

        private void _pledgeSum_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Relays edits made on the wrapper back into the attributes. Amount and
            // AmountInMinimalUnit both store the absolute value of AmountInMinimalUnit, so a
            // wrapper amount of -500 is stored as 500, and a null amount is stored as 0.
            switch (e.PropertyName)
            {
                // A currency change on the pledge wrapper sets the pledge's single Currency, which
                // CoveredSum also follows on its next read.
                case "Currency":
                    this.Currency = _pledgeSum.Currency;
                    break;
                case "AmountInMinimalUnit":
                case "Amount":
                    this.PledgeAmount = (_pledgeSum.AmountInMinimalUnit == null) ? 0 : Math.Abs(_pledgeSum.AmountInMinimalUnit.Value);
                    break;
            }
        }

        /// <summary>
        /// Покрытая сумма.
        /// </summary>
        public decimal CoveredAmount
        {
            get
            {
                decimal coveredAmount = 0;
                IAttributeValue value = this._getAttrValByName(COVERED_AMOUNT_NAME);
                if (value != null && value.Value != null)
                {
                    decimal.TryParse(value.Value.ToString(), out coveredAmount);
                }
                return coveredAmount;
            }
            set
            {
                IAttributeValue attrValue = this._getAttrValByName(COVERED_AMOUNT_NAME);
                if (attrValue != null)
                {
                    attrValue.Value = value;

                    NotifyPropertyChanged(() => this.CoveredAmount);
                }
            }    
        }

        /// <summary>
        /// Покрытая сумма.
        /// </summary>
        public RSum CoveredSum
        {
            get
            {
                // Same rebuild rule as PledgeSum: the wrapper is replaced when its amount or
                // currency no longer matches the attributes, and the handler moves to the new
                // wrapper.
                if (_coveredSum == null || _coveredSum.AmountInMinimalUnit != this.CoveredAmount
                    || (_coveredSum.Currency ?? RCurrency.Empty).ID != this.Currency.ID)
                {
                    if (_coveredSum != null)
                    {
                        _coveredSum.PropertyChanged -= _coveredSum_PropertyChanged;
                    }

                    _coveredSum = new RSum(this.Currency, this.CoveredAmount);
                    _coveredSum.PropertyChanged += _coveredSum_PropertyChanged;
                }

                return _coveredSum;
            }
            set
            {
                // Unlike PledgeSum, assigning a covered sum stores only its amount and not its
                // currency. If that currency differs from the pledge currency, the next read
                // rebuilds the wrapper in the pledge currency.
                if (_coveredSum != value)
                {
                    if (_coveredSum != null)
                    {
                        _coveredSum.PropertyChanged -= _coveredSum_PropertyChanged;
                    }
                    _coveredSum = value;
                    _coveredSum.PropertyChanged += _coveredSum_PropertyChanged;
                    this.CoveredAmount = (_coveredSum.AmountInMinimalUnit == null) ? 0 : _coveredSum.AmountInMinimalUnit.Value;
                }
            }
        }

        private void _coveredSum_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only amount changes are relayed, and the sign is kept. A currency change made on
            // this wrapper is not written anywhere.
            switch (e.PropertyName)
            {
                case "AmountInMinimalUnit":
                case "Amount":
                    CoveredAmount = (_coveredSum.AmountInMinimalUnit == null) ? 0 : _coveredSum.AmountInMinimalUnit.Value;
                    break;
            }
        }
       

        /// <summary>
        /// Комментарии.
        /// </summary>
        public string Comment
        {
            get
            {
                string comment = string.Empty;
                IAttributeValue value = this._getAttrValByName(COMMENT_NAME);

               

                if (value != null && value.Value != null)
                {
                    comment = value.Value.ToString();
                }

                // For a pledge that is not external, an empty stored comment is replaced by text
                // built from the agreement. The generated text is returned only and never written
                // to the attribute.
                if(string.IsNullOrEmpty(comment) && !this.IsExternal)
                {
                    RBaseAgree agree;
                    // The agreement sits on the side of the link the holding does not occupy:
                    // Member when Owner is a holding, Owner otherwise. If that side is not an
                    // RBaseAgree, the comment stays empty.
                    if(this.Owner is RHavings)
                    {
                        agree = this.Member as RBaseAgree;
                    }
                    else
                    {
                        agree = this.Owner as RBaseAgree;
                    }
                    if (agree != null)
                    {
                        // With a signing date, the text holds the agreement name and the date
                        // formatted as dd.MM.yyyy. Without one, it holds only the name followed by
                        // a trailing space.
                        if (agree.AgreeSubscriptionDate != null)
                        {
                            comment = String.Format("Договор № {0} от {1:dd.MM.yyyy}", agree.Name, agree.AgreeSubscriptionDate);
                        }
                        else
                        {
                            comment = String.Format("Договор № {0} ", agree.Name);
                        }
                    }
                }
                return comment;
            }
            set
            {
                IAttributeValue attrValue = _getAttrValByName(COMMENT_NAME);
                if (attrValue != null)
                {
                    attrValue.Value = value;
                    NotifyPropertyChanged(() => this.Comment);
                }
            }
        }

        /// <summary>
        /// Является ли залог внешним.
        /// </summary>
        public bool IsExternal
        {
            get
            {
                // A pledge is external when its link member has ID 441. With no link member, it is
                // not external.
                return TypicalLinkMember != null && TypicalLinkMember.ID == 441;
            }
        }


        /// <summary>
        /// Пассив(источник обеспечения).
        /// </summary>
        [RValidateProperty]
        public RHavings Havings
        {
            get
            {
                // Member role ID 328 puts the holding on the Member side, and any other role puts
                // it on Owner. The setter applies the same test, so reads and writes address the
                // same side.
                if (MemberTypicalRole.ID == 328)
                {
                    return Member as RHavings;
                }
                else
                {
                    return Owner as RHavings;
                }
            }
            set
            {
                var me = !(MemberTypicalRole.ID == 328) ? Owner as RHavings : Member as RHavings;

                // Nothing is assigned and no notification is raised when the holding is unchanged.
                if (me != value)
                {
                    if (MemberTypicalRole.ID == 328)
                    {
                        Member = value;
                    }
                    else
                    {
                        Owner = value;
                    }
                  
                    NotifyPropertyChanged(() => this.Havings);
                }
            }
        }


        /// <summary>
        /// Получает AttributeValue по имени. Имя может быть составным (например, "Общая сумма\Валюта").
        /// </summary>
        private IAttributeValue _getAttrValByName(string nodeName, IDynamicTypeDescriptor typeDesc = null, bool isAddDict = true)
        {
            IAttributeValue result = null;
            // A cached path returns at once. Otherwise the path is resolved from StructObj, or
            // from the typeDesc passed in during recursion.
            if (!_attributeValueDictionary.ContainsKey(nodeName))
            {

                if (typeDesc == null && this != null && StructObj != null)
                {
                    typeDesc = this.StructObj;
                }

                if (typeDesc != null)
                {
                    // Empty segments are dropped, so a leading, trailing or doubled backslash is
                    // ignored. For Cost\Currency, the first step finds Cost in StructObj, and the
                    // loop then looks up Currency inside that result, which serves as the
                    // descriptor for the next step.
                    string[] splitedAttrName = nodeName.Split(new string[] { @"\" }, StringSplitOptions.RemoveEmptyEntries);
                    if (splitedAttrName.Length == 1)
                    {
                        result = typeDesc[splitedAttrName[0]];
                    }
                    else if (splitedAttrName.Length > 1)
                    {
                        // Recursive steps pass isAddDict as false, so only the full path is
                        // cached, never its individual segments.
                        result = this._getAttrValByName(splitedAttrName[0], typeDesc, false);
                        for (int i = 1; i < splitedAttrName.Length; i++)
                        {
                            result = this._getAttrValByName(splitedAttrName[i], result, false);
                        }
                    }
                }
                // A path that resolves to null is not cached, so later reads try to resolve it
                // again.
                if (result!=null)
                {
                    if (isAddDict)
                    {
                        _attributeValueDictionary.Add(nodeName, result);
                    }
                }

            }
            else
            {
                result = _attributeValueDictionary[nodeName];
            }

            return result;
        }

        /// <summary>
        /// Проверка значения.
        /// </summary>
        /// <param name="propName">Имя свойства.</param>
        /// <param name="propValue">Значение свойства.</param>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection errors = base.VirtCheckValue(propName, propValue);

            switch (propName)
            {
                case "Agree":
                    // The Agree value must be a non-null IObject with a non-zero ID. Otherwise a
                    // text error is added to those returned by the base check.
                    if (propValue == null || !(propValue is IObject) || (propValue as IObject).ID == 0)
                    {
                        errors.Add(new RError("TEXT", "ИД договора должен быть заполнен."));
                    }
                    break;
            }
            
          

            return errors;
        }
    }
}
