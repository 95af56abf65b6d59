/*
 * Models one value of one option attribute in one currency within an options set, with its
 * per-term correction items. On construction it searches the set's stored items for rows matching
 * the set ID, attribute short name, currency and value text. Only if such rows exist does it build
 * its item list, so a null ItemCollection marks an option with nothing stored. The list holds one
 * item per possible agreement term. Save, Delete and the Deleted setter pass the call to every
 * item, and NeedToSave is true when any item reports changes. GetOptionData turns the option into
 * one report row of descriptive cells followed by one correction cell per term.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Core;
using QUARATOR.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Business.Money;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.BankProduct.ProductOptions
{
    public class RProductOption : ObservableObject
    {
        #region Member
        private String _name;
        private IAttribute _baseAttr;
        private RProductOptionsSet _optionsSet;
        private ICurrency _currency;
        /// <summary>
        /// Stays null until InitOption runs; RProductOptionsSet relies on null here to place the
        /// option among the available ones rather than the used ones.
        /// </summary>
        private List<RProductOptionsItem> _itemCollection = null;
        /// <summary>
        /// Built on first read of DinObject and kept afterwards.
        /// </summary>
        private RDynamicObject _dinDynamicObject = null;
        private INamedValue _valName = null;
        #endregion

        public string Name
        {
            get
            {
                return BaseAttr.Name;
            }
        }

        public IAttribute BaseAttr
        {
            get { return _baseAttr; }
        }

        public RProductOptionsSet OptionsSet
        {
            get { return _optionsSet; }
        }

        public ICurrency Currency
        {
            get { return _currency; }
        }

        public string OptionValue
        {
            get
            {
                return this._valName.Name;
            }
        }
        public object OptionCode
        {
            get
            {
                return this._valName.Value;
            }
        }

        public List<RProductOptionsItem> ItemCollection
        {
            get
            {
                return _itemCollection;
            }
        }

        public RDynamicObject DinObject
        {
            get
            {
                // The wrapper is created once from the list that ItemCollection holds at that
                // moment.
                if (_dinDynamicObject == null)
                    _dinDynamicObject = new RDynamicObject(ItemCollection);
                return _dinDynamicObject;
            }
        }

        public RProductOption(RProductOptionsSet optionsSet, IAttribute baseAttr, int curr, INamedValue valName)
        {
            _optionsSet = optionsSet;
            _baseAttr = baseAttr;
            // The integer currency code is widened to decimal for the currency lookup.
            _currency = RCurrency.GetCurrency((decimal)curr);
            _valName = valName;
            // The value is matched by its ToString text. With no match, InitOption is not called
            // and ItemCollection stays null.
            List<RProductOptionsItem> intCollection = _optionsSet.ItemCollection.FindItems(optionsSet.ID, baseAttr.ShortName, curr, _valName.Value.ToString());
            if (intCollection.Count>0)
            {
                InitOption(intCollection);
            }
        }

        /// <summary>
        /// Builds a new list with one item per possible value of the set's AgreeTermAttr, in that
        /// order. A passed item is reused for a term when its AgreementMinDuration equals the term,
        /// and otherwise a fresh item is created. Passing null creates fresh items for every term.
        /// Example: terms 30, 90, 180 with stored items only for 90 give [new 30, stored 90, new
        /// 180].
        /// </summary>
        public void InitOption(List<RProductOptionsItem> intCollection)
        {
            _itemCollection = new List<RProductOptionsItem>();
            foreach (INamedValue tval in OptionsSet.AgreeTermAttr.PossibleValues)
            {
                // Term values are converted to decimal so they can be compared with
                // AgreementMinDuration.
                decimal tval_dec = Convert.ToDecimal(tval.Value);
                RProductOptionsItem temp = null;
                if (intCollection != null)
                    foreach (RProductOptionsItem enumer in intCollection)
                    {
                        // The first stored item with this duration is taken; later items with the
                        // same duration are ignored.
                        if (enumer.AgreementMinDuration == tval_dec)
                        {
                            temp = enumer;
                            break;
                        }
                    }
                if (temp == null)
                {
                    // A new item gets the same four keys that FindItems matches on: attribute
                    // short name, duration, currency ID and value text.
                    temp = new RProductOptionsItem(this.OptionsSet);
                    temp.AttrNam = this.BaseAttr.ShortName;
                    temp.AgreementMinDuration = (decimal)tval_dec;
                    temp.AgreeCurrencyCode = (decimal)this._currency.ID;
                    temp.AttributeValue = this._valName.Value.ToString();
                }
                _itemCollection.Add(temp);
            }
        }

        /// <summary>
        /// Свойство показывает, изменялись ли данные, с момента последнего сохранения
        /// </summary>
        public bool NeedToSave
        {
            get
            {
                bool ret = false;
                // An option without an item list reports nothing to save.
                if (this._itemCollection != null)
                    foreach (RProductOptionsItem iten in this._itemCollection)
                        if (iten.NeedToSave)
                        {
                            ret = true;
                            break;
                        }
                return ret;

            }
        }




        /// <summary>
        /// Each item saves itself through the caller's provider; the option must already have an
        /// item list.
        /// </summary>
        public void Save(IRSaveProvider pConnection)
        {
            foreach (RProductOptionsItem item in this.ItemCollection)
                item.Save(pConnection);
        }

        private bool _deleted = false;
        public bool Deleted
        {
            // The flag is pushed to every item before the change notification is raised, so the
            // option needs an item list before it is set.
            set
            {
                _deleted = value;
                foreach (RProductOptionsItem item in this.ItemCollection)
                    item.Deleted = value;
                RaisePropertyChanged(() => Deleted );

            }
            get
            {
                return _deleted;
            }
        }
        /// <summary>
        /// Marks and deletes each item through the provider; this option's own Deleted flag and
        /// notification are left untouched.
        /// </summary>
        public void Delete(IRSaveProvider pConnection)
        {
            foreach (RProductOptionsItem item in this.ItemCollection)
            {
                item.Deleted = true;
                item.Delete(pConnection);
            }
        }

        /// <summary>
        /// Получить данные об опции
        /// </summary>
        internal List<List<RCellValue>> GetOptionData()
        {
            List<List<RCellValue>> rowList = new List<List<RCellValue>>();
            List<RCellValue> faxesList = new List<RCellValue>();
            faxesList.Add(new RCellValue("Валюта", this.Currency.ID.ToString(), 100, null) { Type = typeof(string) });
            faxesList.Add(new RCellValue("Код", this.BaseAttr.ShortName, 100, null) { Type = typeof(string) });
            faxesList.Add(new RCellValue("Имя", this.Name, 100, null) { Type = typeof(string) });
            faxesList.Add(new RCellValue("OptionValueName", this.OptionValue, 100, null) { Type = typeof(string) });
            faxesList.Add(new RCellValue("OptionValue", this._valName.Value.ToString(), 100, null) { Type = typeof(string) });
            #region строка
            // Terms are walked in possible-value order. Every item whose duration equals a term
            // adds a cell headed by the term's text, holding that item's InterestRateCorrection.
            // Items built by InitOption give one cell per term.
            foreach (INamedValue tval in this.OptionsSet.AgreeTermAttr.PossibleValues)
            {
                foreach (RProductOptionsItem item in this.ItemCollection)
                {
                    if (item.AgreementMinDuration == Convert.ToDecimal(tval.Value))
                        faxesList.Add(new RCellValue(tval.Value.ToString(), item.InterestRateCorrection.ToString(), 100, null) { Type = typeof(decimal) });
                }
            }
            // The option always yields exactly one row.
            rowList.Add(faxesList);
            return rowList;
            #endregion
        }
    }

}
