/*
 * Pairs one cash symbol code with a money sum under an owning object and persists the pair through
 * the CASH_SYMBOL_SUM_PAIR stored procedures named in its attributes. The owner supplies the
 * stored owner ID and the section. The section in turn selects which entries of a shared, lazily
 * loaded reference list are offered as cash symbols. Picking a current cash item copies its code
 * into Symbol, and value checks require a symbol and a non-zero amount.
 */
using System;
using System.Linq;
using QUARATOR.Business.Core;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Business.Money;
using QUARATOR.Business.Financial;

namespace QUARATOR.Business.Payment
{
    /// <summary>
    /// ID travels as p_nOBID, input on load and input-output on save so the procedure can return
    /// the assigned ID; New is sent only on save.
    /// </summary>
    [RSavedProcedureAttribute("CASH_SYMBOL_SUM_PAIR.PairSymbolSum_Save")]
    [RDeleteProcedureAttribute("CASH_SYMBOL_SUM_PAIR.PairSymbolSum_Delete")]
    [RSavedClassPropertyAttribute("p_nOBID", "p_nOBID", "ID", LoadOraType = DbParameterType.Number,
       LoadDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.InputOutput)]
    [RLoadProcedureAttribute("CASH_SYMBOL_SUM_PAIR.PairSymbolSum_Get", AutoAddErrorParam = false)]
    [RSavedClassPropertyAttribute("", "p_New", "New", SavedOraType = DbParameterType.Number,
        SavedDirection = System.Data.ParameterDirection.Input)]
    public class RPairCashSymbolSum : RObject
    {
        #region Атрибуты
        private Decimal _seid;
        private RSum _sum;
        private String _symbol;
        /// <summary>
        /// The section of this instance. An instance without a matching owner returns the section
        /// it set last, or 0 before any.
        /// </summary>
        private int _part;
        /// <summary>
        /// Static, so the full cash symbol list is fetched once and shared by every instance;
        /// nothing in this class resets it.
        /// </summary>
        private static RStandardCollection colAllCashSymbols;
        private RCashSymbolCollection colPartialCashSymbols, actualCashSymbols;
        private RCashSymbol _objCurItem;

        #endregion

        #region Конструкторы

        public RPairCashSymbolSum()
        {
            Initialization();
        }
        public RPairCashSymbolSum(Decimal ID)
            : base(ID)
        {
            Initialization();
        }
        /// <summary>
        /// Owner, Sum and Symbol are assigned before Initialization runs, so an override of the
        /// hook can read them. Because the hook is virtual and called from the constructor, a
        /// derived override runs before the derived constructor's own body.
        /// </summary>
        public RPairCashSymbolSum(RObject Owner, RSum Sum, String Symbol)
        {
            this.Owner = Owner;
            this.Sum = Sum;
            this.Symbol = Symbol;
            Initialization();
        }

        #endregion

        #region Свойства

        protected virtual void Initialization() { }

        public RObject Owner
        {
            get;
            set;
        }

        [RSavedPropertyAttribute("N65SEID", "p_nSEID")]
        public Decimal SEID
        {
            get
            {
                // With an owner, every read overwrites _seid with the owner's ID, so a value from
                // the setter only holds while Owner is null.
                if (Owner != null) _seid = Owner.ID;
                return _seid;
            }
            set
            {
                _seid = value;
                NotifyPropertyChanged(() => SEID);
            }
        }

        /// <summary>
        /// The sum is stored as two columns: the amount in minimal units and the currency's ID.
        /// </summary>
        [RSavedPropertyAttribute("N65SUMM", "p_nSUMM", "AmountInMinimalUnit")]
        [RSavedPropertyAttribute("N65CURC", "p_nCURC", "Currency.ID")]
        public RSum Sum
        {
            get
            {
                if (_sum == null)
                    _sum = new RSum();
                return _sum;
            }
            set
            {
                _sum = value;
                NotifyPropertyChanged(() => Sum);
            }
        }

        
        [RValidateProperty]
        public Decimal? Amount
        {
            get
            {
                // Creates the sum without a notification. The setter goes through Sum and raises
                // only an Amount change, not a Sum change.
                if (_sum == null)
                    _sum = new RSum();
                return _sum.Amount;
            }
            set
            {
                Sum.Amount = value;
                NotifyPropertyChanged(() => Amount);
            }
        }

        [RSavedPropertyAttribute("N65DESC", "p_sDESC")]
        [RValidateProperty]
        public String Symbol
        {
            get
            {
                return _symbol;
            }
            set
            {
                _symbol = value;
                NotifyPropertyChanged(() => Symbol);
            }
        }

        public int Part
        {
            get
            {
                if (Owner != null)
                {
                    // Owner types 948 and 745 map to section 1, and 951 and 949 to section 2.
                    // Other types leave the value unchanged.
                    if (Owner.TypeID == 948 || Owner.TypeID == 745)
                        _part = 1;
                    if (Owner.TypeID == 951 || Owner.TypeID == 949)
                        _part = 2;
                }
                return _part;
            }
        }

        private static RStandardCollection AllCashSymbols
        {
            get
            {
                if (colAllCashSymbols == null)
                    colAllCashSymbols = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.CashSymbols);
                return colAllCashSymbols;
            }
        }

        public RCashSymbolCollection PartialCashSymbols
        {
            get
            {
                if (colPartialCashSymbols == null)
                {
                    // Keeps the reference items whose ID equals the section number, orders them by
                    // string code, and wraps each as an existing RCashSymbol whose Code comes from
                    // StringID. With Part 2, only items with ID 2 remain. The list is built once,
                    // so a later change of Owner does not refresh it.
                    var query = from IStandardCollectionItem cashItem in AllCashSymbols
                                where (cashItem.ID == Part)
                                orderby cashItem.StringID
                                select new RCashSymbol { New = false, Name = cashItem.Name, Code = cashItem.StringID };
                    colPartialCashSymbols = new RCashSymbolCollection(query);
                }
                return colPartialCashSymbols;
            }
        }

        public RCashSymbolCollection ActualCashSymbols
        {
            get
            {
                // A null assignment is not kept: the next read falls back to the section's list.
                if (actualCashSymbols == null)
                    actualCashSymbols = PartialCashSymbols;
                return actualCashSymbols;
            }
            set
            {
                actualCashSymbols = value;
                NotifyPropertyChanged(() => ActualCashSymbols);
            }
        }

        public RCashSymbol CurrentCashItem
        {
            get
            {
                return _objCurItem;
            }
            set
            {
                // A null value leaves the current item and Symbol unchanged, yet the notification
                // is still raised. A non-null item sets Symbol through its setter, which raises a
                // Symbol notification too.
                if (value != null)
                {
                    _objCurItem = value;
                    Symbol = value.Code;
                }
                NotifyPropertyChanged(() => CurrentCashItem);
            }
        }

        #endregion

        #region Методы

        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection result = base.VirtCheckValue(propName, propValue);

            // Each case tests the current property value, not propValue. Sum and Amount share one
            // rule, so an amount of null or 0 fails under either name, while negative amounts
            // pass.
            switch (propName)
            {
                case "Symbol":
                    if (String.IsNullOrEmpty(Symbol))
                    {
                        IError error = new RError("Не заполнено поле: Кассовый символ");
                        result.Add(error);
                    }
                    break;
                case "Sum":
                    if (Sum.Amount == null || Sum.Amount == 0)
                    {
                        IError error = new RError("Не заполнено поле: Сумма");
                        result.Add(error);
                    }
                    break;
                case "Amount":
                    if (Sum.Amount == null || Sum.Amount == 0)
                    {
                        IError error = new RError("Не заполнено поле: Сумма");
                        result.Add(error);
                    }
                    break;
            }
            return result;
        }

        #endregion
    }
}
