/*
 * Backs the bindings of a cash-operation editor: treasure state selections, the calculated sums
 * and postings, the operations looked up by ID, and the button commands and captions. Choosing an
 * incoming or outgoing treasure state copies its typed state and its pieces and nominal register
 * flags onto the credit turnover of InTreasure or the debit turnover of OutTreasure. The
 * calculated sum collection feeds several derived members: a print list of untyped sums, and
 * button captions that look up sums by typical name (SummCR, SummDR, SummFee, SummMel, SummMelV).
 * The matching Set methods copy those amounts into the client document fields and switch the
 * selected amount type, so they need those sums to be in the collection first. Setters also raise
 * notifications for the computed properties that depend on them, so bound controls re-read those
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using QUARATOR.Core;
using QUARATOR.Print.Files.XPS;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Documents;
using System.Resources;
using QUARATOR.Reporting;
using QUARATOR.BankingProcess;
using QUARATOR.Commission;
using QUARATOR.Business.Money;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.Accounting;
using QUARATOR.Business.Financial;
using QUARATOR.Collection;
using QUARATOR.Core.Script;
using QUARATOR.Processing;
using QUARATOR.Reporting.Management;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Address;
using QUARATOR.TypeManager.UI.Controls;
using QUARATOR.TypeManager.UI.Fields;
using QUARATOR.Core.Script.Entries;
using QUARATOR.Business.BankingProcess;
using QUARATOR.Reporting.Services;
using QUARATOR.Core.Script.Entries.Output;
using QUARATOR.Business.Payment;
using QUARATOR.Money;
using QUARATOR.UI;
using QUARATOR.UI.PowerWizard.Applications.ViewModels;
using QUARATOR.UI.PowerWizard.Applications.ViewModels.ScriptBuilderViewModels;
using QUARATOR.Business.Payment.PaymentClasses;
using QUARATOR.BankProduct.SetProductsDialog;
using QUARATOR.Aspects;
using QUARATOR.BankProduct.Products.ClientProduct;
using QUARATOR.Business.CRM;
using QUARATOR.Common;
using QUARATOR.Commission.UI;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    public partial class CashOperationViewModel : RBaseEditablePhaseViewModel
    {
        #region Новые параметры
        /// <summary>
        /// Selecting an incoming state rebuilds the credit turnover's typed treasure state from the
        /// state's treasure ID and typical state. Each register flag is then resolved in order: the
        /// selected state's own value, then the matching state definition on its typical treasure
        /// found by StateID, then false. For example, IsNumberedEnumeration null with a definition
        /// value of true gives PiecesRegister true. Clearing the selection resets the typed state
        /// to null and both flags to false.
        /// </summary>
        public RRegistersTreasureState SelectedInTreasureState
        {
            get { return selectedInTreasureState; }
            set
            {
                selectedInTreasureState = value;
                if (value != null)
                {
                    InTreasure.CreditTreasureTurnover.TypicalTreasureState = new RTypicalTreasureState(value.TypicalTreasure.ID, value.TypicalState);
                    InTreasure.CreditTreasureTurnover.PiecesRegister = selectedInTreasureState.IsNumberedEnumeration ?? selectedInTreasureState.TypicalTreasure.States.Find(value.TypicalState.StateID).IsNumberedEnumeration ?? false;
                    InTreasure.CreditTreasureTurnover.NominalRegister = selectedInTreasureState.IsNominalEnumeration ?? selectedInTreasureState.TypicalTreasure.States.Find(value.TypicalState.StateID).IsNominalEnumeration ?? false;
                }
                else
                {
                    InTreasure.CreditTreasureTurnover.TypicalTreasureState = null;
                    InTreasure.CreditTreasureTurnover.PiecesRegister = false;
                    InTreasure.CreditTreasureTurnover.NominalRegister = false;
                }
                // Both notifications are raised only after the turnover has been updated, so
                // bindings to VisInTreasureBtn are re-read against the new turnover values.
                RaisePropertyChanged(() => SelectedInTreasureState);
                RaisePropertyChanged(() => VisInTreasureBtn);
            }
        }

        /// <summary>
        /// Works like SelectedInTreasureState for the outgoing side. It writes to OutTreasure's
        /// debit turnover instead of the credit turnover, uses the same fallback order for the
        /// pieces and nominal flags, and does the same reset on null.
        /// </summary>
        public RRegistersTreasureState SelectedOutTreasureState
        {
            get { return selectedOutTreasureState; }
            set
            {
                selectedOutTreasureState = value;
                if (value != null)
                {
                    OutTreasure.DebitTreasureTurnover.TypicalTreasureState = new RTypicalTreasureState(value.TypicalTreasure.ID, value.TypicalState);
                    OutTreasure.DebitTreasureTurnover.PiecesRegister = selectedOutTreasureState.IsNumberedEnumeration ?? selectedOutTreasureState.TypicalTreasure.States.Find(value.TypicalState.StateID).IsNumberedEnumeration ?? false;
                    OutTreasure.DebitTreasureTurnover.NominalRegister = selectedOutTreasureState.IsNominalEnumeration ?? selectedOutTreasureState.TypicalTreasure.States.Find(value.TypicalState.StateID).IsNominalEnumeration ?? false;
                }
                else
                {
                    OutTreasure.DebitTreasureTurnover.TypicalTreasureState = null;
                    OutTreasure.DebitTreasureTurnover.PiecesRegister = false;
                    OutTreasure.DebitTreasureTurnover.NominalRegister = false;
                }
                RaisePropertyChanged(() => SelectedOutTreasureState);
                RaisePropertyChanged(() => VisOutTreasureBtn);
            }
        }

        /// <summary>
        /// Changing the selected posting also raises IsEnabledTreasureBtn, so bindings to that
        /// property are re-evaluated for the new selection.
        /// </summary>
        public TreasureTransaction SelectedTreasureTransaction
        {
            get { return selectedTreasureTransaction; }
            set
            {                
                selectedTreasureTransaction = value;
                RaisePropertyChanged(() => SelectedTreasureTransaction);
                RaisePropertyChanged(() => IsEnabledTreasureBtn);
            }
        }

        /// <summary>
        /// Plain notifying flag: the getter computes nothing and returns whatever was last
        /// assigned.
        /// </summary>
        public bool CalculateIsOk
        {
            get
            {
                return bCalculateIsOk;
            }

            set
            {
                bCalculateIsOk = value;
                RaisePropertyChanged(() => CalculateIsOk);
            }
        }

        /// <summary>
        /// Коллекция сумм, которые были получены при просчете бавила набора операций.
        /// </summary>
        public RAccountingSumOrFactorCollection AccountingSumOrFactorCollection
        {
            // Creates an empty collection on first read, so the getter never returns null and the
            // captions can query it before any sums are assigned. After null is assigned, the next
            // read creates a fresh empty collection.
            get
            {
                if (accountingSumOrFactorCollection == null)
                {
                    accountingSumOrFactorCollection = new RAccountingSumOrFactorCollection();
                }
                return accountingSumOrFactorCollection;
            }
            set
            {
                // Replacing the collection also raises AccountingSumsNoneType because that list is
                // derived from this one. Adding or removing items inside the existing collection
                // raises neither notification from here.
                accountingSumOrFactorCollection = value;
                RaisePropertyChanged(() => AccountingSumOrFactorCollection);
                RaisePropertyChanged(() => AccountingSumsNoneType);
            }
        }

        /// <summary>
        /// Коллекция сумм типовых операций, для которых тип суммы не указан - т.е. для печати.
        /// </summary>
        public RAccountingSumOrFactorCollection AccountingSumsNoneType
        {
            get
            {
                // Builds a new collection on every read. It keeps sums whose standard type is
                // None, drops the one named SummMelV (which btCaptionSummMelV shows with its sign
                // flipped), and sorts the rest by Name.
                return new RAccountingSumOrFactorCollection
                   (AccountingSumOrFactorCollection
                   .Where(i => i.StandardSumType == RAccountingSumOrFactorStandardTypes.None && i.TypicalSummName != "SummMelV")
                   .OrderBy(o => o.Name));
            }
        }

        /// <summary>
        /// Коллекция проводок операции, которые были получены при просчете бавила набора операций.
        /// </summary>
        public RAccountingTransactionCollection AccountingTransactionCollection
        {
            get
            {
                // Created on first read in the same way as the sums collection, so bindings never
                // see null.
                if (accountingTransactionCollection == null)
                {
                    accountingTransactionCollection = new RAccountingTransactionCollection();
                }
                return accountingTransactionCollection;
            }
            set
            {
                accountingTransactionCollection = value;
                RaisePropertyChanged(() => AccountingTransactionCollection);
            }
        }

        /// <summary>
        /// Получает или задает коллекцию проводок по кассовой операции.
        /// </summary>
        public List<TreasureTransaction> TreasureTransactionCollection
        {
            get
            {
                // Created on first read, so callers can add postings without checking for null.
                if (treasureTransactionCollection == null)
                {
                    treasureTransactionCollection = new List<TreasureTransaction>();
                }
                return treasureTransactionCollection;
            }
            set
            {
                // Raises CashTreasureTransactionCollection too, since that filtered list is
                // recomputed from this one on every read. A List raises no change events, so Add
                // or Remove on the existing instance refreshes neither binding.
                treasureTransactionCollection = value;
                RaisePropertyChanged(() => TreasureTransactionCollection);
                RaisePropertyChanged(() => CashTreasureTransactionCollection);
            }
        }

        /// <summary>
        /// Возвращает коллекцию проводок по кассовой операции с наличными ценностями.
        /// </summary>
        public List<TreasureTransaction> CashTreasureTransactionCollection
        {
            get
            {
                // The side that is tested depends on TypeAction. For the literal "Приход" the
                // credit turnover's typical treasure must have category ID 1; for any other value
                // the debit turnover's must. Each read returns a new list.
                return TreasureTransactionCollection
                    .Where(i => i.TypeAction == "Приход" ? i.Treasure.CreditTreasureTurnover.TypicalTreasure.Category.ID == 1 : i.Treasure.DebitTreasureTurnover.TypicalTreasure.Category.ID == 1)
                    .ToList();
            }
        }
        #endregion

        #region Выбор операций
        /// <summary>
        /// Операция "Получить у клиента наличными".[1]
        /// </summary>
        public COperation Oper01 { get { return ListOfOperation.FirstOrDefault(i => i.ID == 1); } }

        /// <summary>
        /// Операция "Получить у клиента по платежному поручению".[2]
        /// </summary>
        public COperation Oper02 { get { return ListOfOperation.FirstOrDefault(i => i.ID == 2); } }

        /// <summary>
        /// Операция "Получить у необслуживаемого клиента по платежному поручению" [3].
        /// </summary>
        public COperation Oper03 { get { return ListOfOperation.FirstOrDefault(i => i.ID == 3); } }

        /// <summary>
        /// Операция "Выдать клиенту наличными".[4].
        /// </summary>
        public COperation Oper04 { get { return ListOfOperation.FirstOrDefault(i => i.ID == 4); } }

        /// <summary>
        /// Операция "Перечислить по поручению клиента на счет другого банка". [5]
        /// </summary>
        public COperation Oper05 { get { return ListOfOperation.FirstOrDefault(i => i.ID == 5); } }

        /// <summary>
        /// Операция "Перечислить по поручению клиента на валютный счет другого банка для зачисления на транзитный счет текущего банка" [6]
        /// </summary>
        public COperation Oper06 { get { return ListOfOperation.FirstOrDefault(i => i.ID == 6); } }

        /// <summary>
        /// Операция "Списать по собственному документу"[7]
        /// </summary>
        public COperation Oper07 { get { return ListOfOperation.FirstOrDefault(i => i.ID == 7); } }

        /// <summary>
        /// Операция "Внести от имени подразделения"[8]
        /// </summary>
        public COperation Oper08 { get { return ListOfOperation.FirstOrDefault(i => i.ID == 8); } }

        /// <summary>
        /// Операция "Выдать по мемориальному ордеру"[9]
        /// </summary>
        public COperation Oper09 { get { return ListOfOperation.FirstOrDefault(i => i.ID == 9); } }

        /// <summary>
        /// Операция "Внести от имени клиента по мемориальному ордеру" [10]
        /// </summary>
        public COperation Oper10 { get { return ListOfOperation.FirstOrDefault(i => i.ID == 10); } }

        /// <summary>
        ///  Операция "Принять застрахованное имущество клиента" [11]
        /// </summary>
        public COperation Oper11 { get { return ListOfOperation.FirstOrDefault(i => i.ID == 11); } }

        /// <summary>
        /// Операция "Полная выдача ячейки сейфа"[12]
        /// </summary>
        public COperation Oper12 { get { return ListOfOperation.FirstOrDefault(i => i.ID == 12); } }

        /// <summary>
        /// Операция "Выдача части содержимого ячейки сейфа"[13]
        /// </summary>
        public COperation Oper13 { get { return ListOfOperation.FirstOrDefault(i => i.ID == 13); } }

        /// <summary>
        /// Операция "Возврат клиенту части имущества ячейки сейфа"[14]
        /// </summary>
        public COperation Oper14 { get { return ListOfOperation.FirstOrDefault(i => i.ID == 14); } }

        /// <summary>
        /// Операция "Приём ценностей в ячейку сейфа"[15]
        /// </summary>
        public COperation Oper15 { get { return ListOfOperation.FirstOrDefault(i => i.ID == 15); } }

        /// <summary>
        /// Операция "Оприходование ценностей в ячейку сейфа"[16]
        /// </summary>
        public COperation Oper16 { get { return ListOfOperation.FirstOrDefault(i => i.ID == 16); } }

        /// <summary>
        /// Операция "Возврат ценностей клиенту"[17]
        /// </summary>
        public COperation Oper17 { get { return ListOfOperation.FirstOrDefault(i => i.ID == 17); } }

        /// <summary>
        /// Операция "Приём ценностей в зарезервированную ячейку" [18]
        /// </summary>
        public COperation Oper18 { get { return ListOfOperation.FirstOrDefault(i => i.ID == 18); } }

        /// <summary>
        /// Операция "Приём ценностей в неименную ячейку"[19]
        /// </summary>
        public COperation Oper19 { get { return ListOfOperation.FirstOrDefault(i => i.ID == 19); } }

        /// <summary>
        /// Операция "Приём ценностей на хранение и обработку"[20]
        /// </summary>
        public COperation Oper20 { get { return ListOfOperation.FirstOrDefault(i => i.ID == 20); } }

        /// <summary>
        /// Операция "Выдача наличных"[21]
        /// </summary>
        public COperation Oper21 { get { return ListOfOperation.FirstOrDefault(i => i.ID == 21); } }
        #endregion
        #region Команды
        /// <summary>
        /// Each read of a command property constructs a new RDelegateCommand. This is the only
        /// command in the region given a can-execute check, CanShowExchangeRateCourse.
        /// </summary>
        public ICommand ExchangeRateCommand
        {
            get
            {
                return new RDelegateCommand(new Action(() => ShowExchangeRateCourse()), CanShowExchangeRateCourse);
            }
        }


        /// <summary>
        /// Runs SetSummDR, which copies the calculated SummDR amount into the client document.
        /// </summary>
        public ICommand SetSummDRCommand
        {
            get
            {
                return new RDelegateCommand(new Action(() => SetSummDR()));
            }
        }

        public ICommand SetSummMelVCommand
        {
            get
            {
                return new RDelegateCommand(new Action(() => SetSummMelV()));
            }
        }

        public ICommand SetSummCRCommand
        {
            get
            {
                return new RDelegateCommand(new Action(() => SetSummCR()));
            }
        }

        public ICommand SetSummMelCommand
        {
            get
            {
                return new RDelegateCommand(new Action(() => SetSummMel()));
            }
        }

        /// <summary>
        /// Runs SetComission, which copies the calculated SummFee amount into ClientDocFeeSum.
        /// </summary>
        public ICommand SetComissionCommand
        {
            get
            {
                return new RDelegateCommand(new Action(() => SetComission()));
            }
        }

        /// <summary>
        /// Формирует список запасов, необходимых для обработки указанной проводки.
        /// </summary>
        public ICommand TreasureEditCommand
        {
            get
            {
                // All three treasure edit commands call the same TreasureEdit method and differ
                // only in the argument: 0x3 here, 0x1 for the incoming command and 0x2 for the
                // outgoing one.
                return new RDelegateCommand(new Action(() => TreasureEdit(0x3)));
            }
        }

        /// <summary>
        /// Формирует список запасов, необходимых для обработки догебетной проводки.
        /// </summary>
        public ICommand InTreasureEditCommand
        {
            get
            {
                return new RDelegateCommand(new Action(() => TreasureEdit(0x1)));
            }
        }

        /// <summary>
        /// Формирует список запасов, необходимых для обработки дебетной проводки.
        /// </summary>
        public ICommand OutTreasureEditCommand
        {
            get
            {
                return new RDelegateCommand(new Action(() => TreasureEdit(0x2)));
            }
        }

        /// <summary>
        /// Просчитывает операции из выбранного аспекта.
        /// </summary>
        public ICommand СalculateCommand
        {
            get
            {
                return new RDelegateCommand(new Action(() => RunCalculate()));
            }
        }

        /// <summary>
        /// Очищает по кнопке данные по получателю
        /// </summary>
        public ICommand ClearPayerClientCommand
        {
            get
            {
                return new RDelegateCommand(new Action(() => ClearClient()));
            }
        }

        /// <summary>
        /// Заполняет по кнопке данные по получателю
        /// </summary>
        public ICommand GetPayerClientCommand
        {
            get
            {
                return new RDelegateCommand(new Action(() => GetClient()));
            }
        }


        #endregion
        #region Видимость для кнопок в статье Получить у клиента наличными.
        public Visibility VisBtCaptionSummCR
        {
            get
            {
                // Visible only when the script state's IDTP, cast to decimal, equals 42. Otherwise
                // the element is collapsed and takes no layout space.
                if ((decimal)this.ScriptState.IDTP == 42)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        public Visibility VisBtCaptionSummMel
        {
            get
            {
                // Visible only when more than one output amount type is offered. Count()
                // enumerates ListOutAmountType on every read.
                if (ListOutAmountType.Count() > 1)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }
        #endregion
        #region кнопки в статье Получить у клиента наличными.

        public string btCaptionSummCR
        {
            get
            {
                // If no SummCR sum exists, only the bare label is returned with nothing after it;
                // otherwise the sum's own ToString text is appended. The other captions below
                // follow the same pattern with their own sum names.
                var tmp = AccountingSumOrFactorCollection.FirstOrDefault(cur => cur.TypicalSummName == "SummCR");
                return "Сумма внесения: " + (tmp != null ? tmp.Sum.ToString() : String.Empty);
            }
        }

        public string btCaptionSummDR
        {
            get
            {
                var tmp = AccountingSumOrFactorCollection.FirstOrDefault(cur => cur.TypicalSummName == "SummDR");
                return "Сумма выдачи: " + (tmp != null ? tmp.Sum.ToString() : String.Empty);
            }
        }

        public string btCaptionComission
        {
            get
            {
                var tmp = AccountingSumOrFactorCollection.FirstOrDefault(cur => cur.TypicalSummName == "SummFee");
                return "Комиссия: " + (tmp != null ? tmp.Sum.ToString() : String.Empty);
            }

        }

        public string btCaptionSummMelV
        {
            get
            {
                // Unlike the other captions, this one appends nothing at all when SummMelV is
                // absent, rather than an empty string.
                string s = "Вносимая мелочь: ";
                var tmp = AccountingSumOrFactorCollection.FirstOrDefault(cur => cur.TypicalSummName == "SummMelV");
                if (tmp != null)
                {
                    // Shows the amount sign-flipped as a new RSum in the same currency. For
                    // example, a stored -50 is displayed as 50 in that currency.
                    s += new RSum(tmp.Sum.Currency) { Amount = -tmp.Sum.Amount }.ToString();
                }
                return s;
            }
        }

        public string btCaptionSummMel
        {
            get
            {
                var tmp = AccountingSumOrFactorCollection.FirstOrDefault(cur => cur.TypicalSummName == "SummMel");
                return "Выдаваемая мелочь: " + (tmp != null ? tmp.Sum.ToString() : String.Empty);
            }
        }

        /// <summary>
        /// Copies the calculated SummCR amount into ClientDocSum. When SelectedOutAmountType is 0
        /// it first sets SelectedAmType to 1. Both branches dereference the lookup result, so a
        /// SummCR entry must already be in the collection.
        /// </summary>
        private void SetSummCR()
        {
            if (SelectedOutAmountType == 0)
            {
                SelectedAmType = 1;
                ClientDocSum = AccountingSumOrFactorCollection.FirstOrDefault(cur => cur.TypicalSummName == "SummCR").Sum.Amount;
            }
            else
                 ClientDocSum = AccountingSumOrFactorCollection.FirstOrDefault(cur => cur.TypicalSummName == "SummCR").Sum.Amount;            
        }

        /// <summary>
        /// Requires a SummFee entry, because the lookup result is dereferenced directly.
        /// </summary>
        private void SetComission()
        {
            ClientDocFeeSum = AccountingSumOrFactorCollection.FirstOrDefault(cur => cur.TypicalSummName == "SummFee").Sum.Amount;
        }

        /// <summary>
        /// Copies SummDR into ClientDocExchangeSum and needs that entry to be present. With
        /// SelectedOutAmountType 0 it sets SelectedAmType to 2. With any other value it sets
        /// SelectedOutAmountType to 1 instead.
        /// </summary>
        private void SetSummDR()
        {
            if (SelectedOutAmountType == 0)
            {
                SelectedAmType = 2;
                ClientDocExchangeSum = AccountingSumOrFactorCollection.FirstOrDefault(cur => cur.TypicalSummName == "SummDR").Sum.Amount;
            }
            else
            {
                SelectedOutAmountType = 1;
                ClientDocExchangeSum = AccountingSumOrFactorCollection.FirstOrDefault(cur => cur.TypicalSummName == "SummDR").Sum.Amount;
                
            }
            // Cleared in both branches, so after this call only the exchange amount remains
            // filled.
            SmallCurrencySum = null;
        }

        /// <summary>
        /// Sets the output amount type to 2, fills SmallCurrencySum from SummMel and clears
        /// ClientDocExchangeSum. This mirrors SetSummDR, so after either call only one of the two
        /// amount fields is set. It needs a SummMel entry to be present.
        /// </summary>
        private void SetSummMel()
        {
            SelectedOutAmountType = 2;
            SmallCurrencySum = AccountingSumOrFactorCollection.FirstOrDefault(cur => cur.TypicalSummName == "SummMel").Sum.Amount;
            ClientDocExchangeSum = null;
        }

        private void SetSummMelV()
        {
            // Type 3 takes the SummMelV amount, which must be present in the collection.
            SelectedOutAmountType = 3;
            var s = AccountingSumOrFactorCollection.FirstOrDefault(cur => cur.TypicalSummName == "SummMelV").Sum.Amount;
            // Flips the sign to match btCaptionSummMelV, so a calculated -20 becomes 20. A null
            // amount is passed through as null.
            SmallCurrencySum = s != null ? -s : null;
            // Cleared so that, as with SetSummMel, only the small-change amount stays filled.
            ClientDocExchangeSum = null;
        }
        #endregion
    }
}
