/*
 * Edits the rows of one treasure turnover inside a cash operation phase. As rows change, it keeps
 * the turnover's unit count and amount in step with them, along with the differences against
 * InSumma and RequiredUnitCount. Rows are added by hand, from the current difference, by picking
 * register entries in a modal RegisterTreasuresListView bound to this same view model, or by the
 * nominal calculation, which saves the complex turnover in a transaction, runs RDefSumNominal,
 * reloads the list and rolls back. Each added row is subscribed to TreasureChanged, so later edits
 * recompute the totals and refresh the dependent bindings. Removed rows wait in
 * deletedTreasureList until VirtOnSave deletes them; OnOkCommand validates the rows before the
 * base save, and OnCloseCommand reloads the list when edits are pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.AddInfo;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Financial.DALDAVEL.Presentation;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Expects TreasureTurnover and InSumma to be assigned before the view reads its properties,
    /// because Amount, DifferenceAmounts, TypeActionList, the visibility flags and the commands
    /// dereference them directly.
    /// </summary>
    internal class CashOperationTreasuresViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// The register picker window is created again whenever it has been closed; its DataContext is this view
        /// model, so its selection lands in SelectedItemsRegisterTreasureList.
        /// </summary>
        private RegisterTreasuresListView RTLForm;
        /// <summary>
        /// Built on the first read of TypeActionList and reused after that, so it reflects the
        /// IsDebit value the turnover had at that moment.
        /// </summary>
        private IDictionary<int, string> typeActionList;
        private RTreasure objCurrentTreasure;
        private RTreasureTurnover objTreasureTurnover;
        /// <summary>
        /// Collects rows removed by DeleteNewTreasure so VirtOnSave can delete them; a non-empty
        /// list also makes OnCloseCommand treat the editor as modified.
        /// </summary>
        private RTreasureList deletedTreasureList = new RTreasureList();
        /// <summary>
        /// Kept unscaled; the RequiredUnitCount getter applies the CRCF factor when reading.
        /// </summary>
        private decimal? requiredUnitCount;
        /// <summary>
        /// Cache for CurrentRegisterTreasureList, filled on its first read and never refreshed.
        /// </summary>
        private List<RRegisterTreasure> objCurrentRegisterTreasureList;
        /// <summary>
        /// OkRTLForm walks this list and treats every item as an RRegisterTreasure.
        /// </summary>
        private IList objSelectedItemsRegisterTreasureList;
        /// <summary>
        /// Must be set before CurrentRegisterTreasureList is first read, because the register query
        /// uses it only once.
        /// </summary>
        private decimal memberId;

        public CashOperationTreasuresViewModel(IActivity activity)
          : base(activity)
        {
            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = false;
        }

        public IDictionary<int, string> TypeActionList
        {
            get
            {
                if (this.typeActionList == null)
                {
                    this.typeActionList = (IDictionary<int, string>)new Dictionary<int, string>();
                    // Keys -1 and 1 get the two labels in opposite order depending on IsDebit: for
                    // a debit turnover -1 carries the first label, for a credit turnover 1 does,
                    // so the same key means the opposite action.
                    if (this.TreasureTurnover.IsDebit)
                    {
                        this.typeActionList.Add(-1, "Приход");
                        this.typeActionList.Add(1, "Расход");
                    }
                    else
                    {
                        this.typeActionList.Add(1, "Приход");
                        this.typeActionList.Add(-1, "Расход");
                    }
                }
                return this.typeActionList;
            }
        }

        public int Mode { get; set; }

        /// <summary>
        /// The row that DeleteNewTreasure removes; each adding path sets it to the last row marked
        /// New so the grid selects the fresh row.
        /// </summary>
        public RTreasure CurrentTreasure
        {
            get
            {
                return this.objCurrentTreasure;
            }
            set
            {
                this.objCurrentTreasure = value;
                this.RaisePropertyChanged<RTreasure>((System.Linq.Expressions.Expression<Func<RTreasure>>)(() => this.CurrentTreasure));
            }
        }

        /// <summary>
        /// Passes through to the turnover's own list; the getter returns null when there is no
        /// turnover, but the setter needs one.
        /// </summary>
        public RTreasureList TreasureList
        {
            get
            {
                if (this.TreasureTurnover != null)
                    return this.TreasureTurnover.TreasureList;
                else
                    return null;
            }
            set
            {
                TreasureTurnover.TreasureList = value;
                this.RaisePropertyChanged<RTreasureList>((System.Linq.Expressions.Expression<Func<RTreasureList>>)(() => this.TreasureList));
            }
        }

        public RTreasureTurnover TreasureTurnover
        {
            get
            {
                return this.objTreasureTurnover;
            }
            set
            {
                this.objTreasureTurnover = value;
                this.RaisePropertyChanged<RTreasureTurnover>((System.Linq.Expressions.Expression<Func<RTreasureTurnover>>)(() => this.TreasureTurnover));
            }
        }

        /// <summary>
        /// When the turnover has no nominal register and is category 1 in state 1, the stored count
        /// is multiplied by the currency's CRCF, e.g. a stored 5 with CRCF 100 reads as 500; in
        /// every other case the stored value is returned as is.
        /// </summary>
        public decimal? TreasureUnitCount
        {
            get
            {
                if (this.TreasureTurnover != null && !this.TreasureTurnover.NominalRegister
                  && (this.TreasureTurnover.TypicalTreasure.Category.ID == 1 && this.TreasureTurnover.TypicalTreasureState.TreasureCategoryStateID == new decimal(1)))
                    return this.TreasureTurnover.TreasureUnitCount * this.TreasureTurnover.TypicalTreasureState.TypicalTreasure.Currency.CRCF;
                else
                    return this.TreasureTurnover.TreasureUnitCount;
            }
            // Writes the value into the turnover unchanged, without applying CRCF.
            set
            {
                this.TreasureTurnover.TreasureUnitCount = value;
                this.RaisePropertyChanged<decimal?>((System.Linq.Expressions.Expression<Func<decimal?>>)(() => this.TreasureUnitCount));
            }
        }

        /// <summary>
        /// Passes through to the turnover; TreasureChanged recalculates it from the rows for
        /// category 2.
        /// </summary>
        public RSum Amount
        {
            get
            {
                return this.TreasureTurnover.Amount;
            }
            set
            {
                this.TreasureTurnover.Amount = value;
                this.RaisePropertyChanged<RSum>((System.Linq.Expressions.Expression<Func<RSum>>)(() => this.Amount));
            }
        }

        /// <summary>
        /// Target sum the rows are checked against; CalcNominals, AddDifference and OnCloseCommand
        /// copy it into the turnover's Amount.
        /// </summary>
        public RSum InSumma { set; get; }

        /// <summary>
        /// InSumma minus the turnover Amount, both in minimal units, in InSumma's currency; e.g.
        /// 150000 minus 120000 gives 30000. When Amount is null, null is returned. The empty setter
        /// drops any value a binding writes.
        /// </summary>
        public RSum DifferenceAmounts
        {
            get
            {
                if (this.TreasureTurnover.Amount != null)
                {
                    // The ?? covers the whole subtraction, so a null on either side yields a zero
                    // difference rather than null.
                    return new RSum(this.InSumma.Currency, this.InSumma.AmountInMinimalUnit - this.TreasureTurnover.Amount.AmountInMinimalUnit ?? new decimal(0));
                }
                return this.TreasureTurnover.Amount;
            }
            set
            {
            }
        }

        /// <summary>
        /// RequiredUnitCount minus TreasureUnitCount, both as the getters present them, e.g. 10
        /// required and 7 entered gives 3. It is 0 when nothing is required, and a null count
        /// counts as 0.
        /// </summary>
        public decimal? DifferenceUnitCount
        {
            get
            {
                decimal? differenceUnitCount = new decimal?(0);
                if (this.RequiredUnitCount != null)
                {
                    differenceUnitCount = this.RequiredUnitCount - (this.TreasureUnitCount != null ? this.TreasureUnitCount : new decimal(0));
                }

                return differenceUnitCount;
            }
        }

        /// <summary>
        /// Uses the same category, state and nominal-register test and CRCF factor as
        /// TreasureUnitCount, e.g. a stored 4 with CRCF 10 reads as 40; the setter stores the raw
        /// value.
        /// </summary>
        public decimal? RequiredUnitCount
        {
            get
            {
                if (this.TreasureTurnover != null && !this.TreasureTurnover.NominalRegister
               && (this.TreasureTurnover.TypicalTreasure.Category.ID == 1 && this.TreasureTurnover.TypicalTreasureState.TreasureCategoryStateID == new decimal(1)))
                    return requiredUnitCount * this.TreasureTurnover.TypicalTreasureState.TypicalTreasure.Currency.CRCF;
                else
                    return requiredUnitCount;
            }
            set
            {
                this.requiredUnitCount = value;
                this.RaisePropertyChanged<decimal?>((System.Linq.Expressions.Expression<Func<decimal?>>)(() => this.RequiredUnitCount));
            }
        }

        /// <summary>
        /// Loads the register entries for MemberId, keeps those for the turnover's TypicalTreasure
        /// and state, and orders them by nominal descending using TreasureNominalNull as the
        /// comparer. The result is cached, so later changes to MemberId or the turnover are not
        /// picked up.
        /// </summary>
        public List<RRegisterTreasure> CurrentRegisterTreasureList
        {
            get
            {
                if (objCurrentRegisterTreasureList == null)
                {
                    RRegisterTreasureList registerTreasureList = new RRegisterTreasureList(MemberId, new decimal(110));
                    ((ObservableCollectionWithViewFactory<RRegisterTreasure>)registerTreasureList).Load();
                    this.objCurrentRegisterTreasureList = ((IEnumerable<RRegisterTreasure>)registerTreasureList).Where<RRegisterTreasure>((Func<RRegisterTreasure, bool>)(i =>
                    {
                        // Entries whose TypicalTreasure differs are rejected before the state id
                        // is compared.
                        if (i.TypicalTreasure == this.TreasureTurnover.TypicalTreasure)
                            return i.TypicalState.StateID == this.TreasureTurnover.TypicalTreasureState.TreasureCategoryStateID;
                        else
                            return false;
                    })).OrderByDescending<RRegisterTreasure, RTypicalTreasureNominal>((Func<RRegisterTreasure, RTypicalTreasureNominal>)(i => i.TypicalNominal), (IComparer<RTypicalTreasureNominal>)new TreasureNominalNull()).ToList<RRegisterTreasure>();
                }
                return objCurrentRegisterTreasureList;
            }
        }

        public IList SelectedItemsRegisterTreasureList
        {
            get
            {
                return this.objSelectedItemsRegisterTreasureList;
            }
            set
            {
                this.objSelectedItemsRegisterTreasureList = value;
            }
        }

        /// <summary>
        /// Plain property with no change notification; bindings are not told when it changes.
        /// </summary>
        public decimal MemberId
        {
            get
            {
                return this.memberId;
            }
            set
            {
                this.memberId = value;
            }
        }

        /// <summary>
        /// Shown under the same condition that switches counts to CRCF scaling, which is also the
        /// condition under which AddDifference works in minimal units.
        /// </summary>
        public Visibility VisAddDifference
        {
            get
            {
                if (TreasureTurnover.NominalRegister == false && this.TreasureTurnover.TypicalTreasure.Category.ID == 1 && this.TreasureTurnover.TypicalTreasureState.TreasureCategoryStateID == 1)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The nominal calculation is offered only for debit turnovers with a nominal register.
        /// </summary>
        public Visibility VisCalcNominals
        {
            get
            {
                if (this.TreasureTurnover.NominalRegister && this.TreasureTurnover.IsDebit)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Enabled when the sum difference is positive, or when Amount is exactly zero; e.g.
        /// InSumma 500 and Amount 300 enables it through the difference.
        /// </summary>
        public bool IsEnabledCalcNominals
        {
            get
            {
                // Lifted comparisons on a null Amount give false, so a missing value never enables
                // the command.
                if (this.DifferenceAmounts != null && this.DifferenceAmounts.Amount > 0 && this.DifferenceAmounts.Amount != null || (this.Amount != null && this.Amount.Amount == 0 && this.Amount.Amount != null))
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Picking from the register is offered only for debit turnovers with a pieces register.
        /// </summary>
        public Visibility VisAddFromRegister
        {
            get
            {
                if (TreasureTurnover.PiecesRegister && this.TreasureTurnover.IsDebit)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Each command property returns a new RDelegateCommand on every read, wrapping one private
        /// handler of this class.
        /// </summary>
        public ICommand OkRTLFormCommand
        {
            get
            {
                return (ICommand)new RDelegateCommand((Action)(() => this.OkRTLForm()));
            }
        }

        public ICommand GetFromRegisterCommand
        {
            get
            {
                return (ICommand)new RDelegateCommand((Action)(() => this.GetTreasureFromRegister()));
            }
        }

        public ICommand CalcNominalsCommand
        {
            get
            {
                return (ICommand)new RDelegateCommand((Action)(()=> this.CalcNominals()));
            }
        }

        public ICommand AddTreasureCommand
        {
            get
            {
                return (ICommand)new RDelegateCommand((Action)(() => this.addNewTreasure()));
            }
        }

        public ICommand DeleteTreasureCommand
        {
            get
            {
                return (ICommand)new RDelegateCommand((Action)(() => this.DeleteNewTreasure()));
            }
        }

        public ICommand AddDifferenceCommand
        {
            get
            {
                return (ICommand)new RDelegateCommand((Action)(() => this.AddDifference()));
            }
        }

        private void GetTreasureFromRegister()
        {
            // A WPF window cannot be shown again once closed, so a new picker is built when the
            // old one is gone or no longer loaded.
            if (this.RTLForm == null || !this.RTLForm.IsLoaded)
            {
                this.RTLForm = new RegisterTreasuresListView();
            }

            this.RTLForm.DataContext = (object)this;
            // ShowDialog blocks until the picker closes, which OkRTLForm does after adding the
            // chosen rows.
            this.RTLForm.ShowDialog();
        }

        /// <summary>
        /// Runs only after the user answers Yes; the default button is No.
        /// </summary>
        private void CalcNominals()
        {
            MessageBoxResult messageBoxResult = MessageBox.Show("Будет произведен подбор возможных номиналов для требуемой суммы. Выполнить?", "Подтверждение операции", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                // Saves the complex turnover with Amount set to InSumma so RDefSumNominal can work
                // on its ID. Then TreasureList is reloaded and the transaction rolled back; the
                // load must come before Rollback, while the rows RDefSumNominal produced still
                // exist inside the transaction.
                IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
                provider.BeginTransaction(this.ScriptState);
                this.TreasureTurnover.Amount = this.InSumma;
                this.TreasureTurnover.TreasureComplexTurnover.Save(provider);
                RDefSumNominal rdefsumnominal = new RDefSumNominal(this.TreasureTurnover.TreasureComplexTurnover.ID);
                rdefsumnominal.Execute();
                this.TreasureList.Load();
                provider.Rollback();
                // Each loaded row is tied back to this turnover's complex turnover and state. Its
                // nominal is swapped for the matching instance from AvailableNominalsList by
                // NominalID (null when none matches). The row is also subscribed to
                // TreasureChanged and marked New, like rows added by hand.
                foreach (RTreasure rTreasure in this.TreasureList)
                {
                    rTreasure.ComplexTurnover = this.TreasureTurnover.TreasureComplexTurnover;
                    rTreasure.State = this.TreasureTurnover.TypicalTreasureState;
                    RTreasure objTreasure = rTreasure;
                    List<RTypicalTreasureNominal> availableNominalsList = rTreasure.AvailableNominalsList;
                    Func<RTypicalTreasureNominal, bool> predicate = i => i.NominalID == objTreasure.TypicalNominal.NominalID;
                    objTreasure.TypicalNominal = availableNominalsList.FirstOrDefault<RTypicalTreasureNominal>(predicate);
                    rTreasure.PropertyChanged += new PropertyChangedEventHandler(this.TreasureChanged);
                    rTreasure.New = true;
                }
                // Totals are refreshed once after the loop rather than per row.
                this.RaisePropertyChanged<RTreasureList>((System.Linq.Expressions.Expression<Func<RTreasureList>>)(() => this.TreasureList));
                this.RaisePropertyChanged<RSum>((System.Linq.Expressions.Expression<Func<RSum>>)(() => this.DifferenceAmounts));
                this.RaisePropertyChanged<decimal?>((System.Linq.Expressions.Expression<Func<decimal?>>)(() => this.DifferenceUnitCount));
                MessageBox.Show("Aвтоматическое формирование списков завершено!");
            }
        }

        /// <summary>
        /// Adds one balancing row for the gap between InSumma and the turnover Amount, and does
        /// nothing when the gap is zero.
        /// </summary>
        private void AddDifference()
        {
            decimal differenceCount = new decimal(0);
            // Under the same condition as VisAddDifference the gap is taken in minimal units,
            // otherwise in Amount units; a null on either side makes it zero.
            if (this.TreasureTurnover != null && (!this.TreasureTurnover.NominalRegister
                && (this.TreasureTurnover.TypicalTreasure.Category.ID == 1 && this.TreasureTurnover.TypicalTreasureState.TreasureCategoryStateID == new decimal(1))))
                differenceCount = this.InSumma.AmountInMinimalUnit - this.TreasureTurnover.Amount.AmountInMinimalUnit ?? new decimal(0);
            else
                differenceCount = this.InSumma.Amount - this.TreasureTurnover.Amount.Amount ?? new decimal(0);
            if (differenceCount != new decimal(0))
            {
                RTreasure newTreasure = new RTreasure(true);
                newTreasure.New = true;
                newTreasure.PhaseID = (decimal)this.ScriptState.PHID;
                newTreasure.OperationID = this.ScriptState.OPID;
                newTreasure.TypeID = 17L;
                newTreasure.ComplexTurnover = this.TreasureTurnover.TreasureComplexTurnover;
                newTreasure.TypicalTreasure = this.TreasureTurnover.TypicalTreasure;
                newTreasure.State = this.TreasureTurnover.TypicalTreasureState;
                // The sign follows the gap: InSumma 1000 against Amount 800 gives 200 with sign 1,
                // while 800 against 1000 gives -200 with sign -1.
                newTreasure.SignUnitCount = differenceCount > 0 ? 1 : -1;
                newTreasure.DebitCredit = this.TreasureTurnover.IsDebit ? TreasureDebitCreditFlag.Debit : TreasureDebitCreditFlag.Credit;
                newTreasure.PropertyChanged += new PropertyChangedEventHandler(this.TreasureChanged);
                this.TreasureTurnover.TreasureList.Add(newTreasure);
                // Assigned only after the handler is attached and the row is in the list, so a
                // Changed notification from this assignment can update the turnover totals through
                // TreasureChanged.
                newTreasure.UnsignedCount = differenceCount;
                this.RaisePropertyChanged<RTreasureList>((System.Linq.Expressions.Expression<Func<RTreasureList>>)(() => this.TreasureList));
                this.RaisePropertyChanged<RSum>((System.Linq.Expressions.Expression<Func<RSum>>)(() => this.DifferenceAmounts));
                this.RaisePropertyChanged<decimal?>((System.Linq.Expressions.Expression<Func<decimal?>>)(() => this.DifferenceUnitCount));
                this.RaisePropertyChanged<bool>((System.Linq.Expressions.Expression<Func<bool>>)(() => this.IsEnabledCalcNominals));
                // The row just appended is the last one marked New, so it becomes the current row;
                // the list holds at least that row, so Last cannot fail here.
                this.CurrentTreasure = Enumerable.Last<RTreasure>(Enumerable.Where<RTreasure>(
                    (IEnumerable<RTreasure>)this.TreasureTurnover.TreasureList,
                    (Func<RTreasure, bool>)(p => p.New)));
            }
        }

        private void Operation_Terminated(IActivity sender)
        {
        }

        /// <summary>
        /// Adds an empty row with sign 1 and no count, copying phase and operation from ScriptState
        /// and treasure, state and direction from the turnover.
        /// </summary>
        private void addNewTreasure()
        {
            RTreasure newTreasure = new RTreasure(true);
            newTreasure.New = true;
            newTreasure.PhaseID = (decimal)this.ScriptState.PHID;
            newTreasure.OperationID = this.ScriptState.OPID;
            newTreasure.TypeID = 17L;
            newTreasure.ComplexTurnover = this.TreasureTurnover.TreasureComplexTurnover;
            newTreasure.TypicalTreasure = this.TreasureTurnover.TypicalTreasure;
            newTreasure.State = this.TreasureTurnover.TypicalTreasureState;
            newTreasure.SignUnitCount = 1;
            newTreasure.DebitCredit = this.TreasureTurnover.IsDebit ? TreasureDebitCreditFlag.Debit : TreasureDebitCreditFlag.Credit;
            newTreasure.PropertyChanged += new PropertyChangedEventHandler(this.TreasureChanged);
            this.TreasureTurnover.TreasureList.Add(newTreasure);
            this.RaisePropertyChanged<RTreasureList>((System.Linq.Expressions.Expression<Func<RTreasureList>>)(() => this.TreasureList));
            this.CurrentTreasure = Enumerable.Last<RTreasure>(Enumerable.Where<RTreasure>((IEnumerable<RTreasure>)this.TreasureList, (Func<RTreasure, bool>)(p => p.New)));
        }

        private void DeleteNewTreasure()
        {
            // Nothing is removed unless the user confirms; No is the default answer.
            if (MessageBox.Show("Удалить строку?", "Подтверждение операции", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                if (this.TreasureList != null && this.CurrentTreasure != null)
                {
                    // The removed row is also recorded for deletion at save, whether it came from
                    // storage or was just added.
                    this.deletedTreasureList.Add(this.CurrentTreasure);
                    this.TreasureList.Remove(this.CurrentTreasure);
                    this.RaisePropertyChanged<RTreasureList>((System.Linq.Expressions.Expression<Func<RTreasureList>>)(() => this.TreasureList));
                    this.RaisePropertyChanged<RTreasureTurnover>((System.Linq.Expressions.Expression<Func<RTreasureTurnover>>)(() => this.TreasureTurnover));
                    this.RaisePropertyChanged<RSum>((System.Linq.Expressions.Expression<Func<RSum>>)(() => this.DifferenceAmounts));
                    this.RaisePropertyChanged<decimal?>((System.Linq.Expressions.Expression<Func<decimal?>>)(() => this.TreasureUnitCount));
                    this.RaisePropertyChanged<decimal?>((System.Linq.Expressions.Expression<Func<decimal?>>)(() => this.DifferenceUnitCount));
                    this.RaisePropertyChanged<bool>((System.Linq.Expressions.Expression<Func<bool>>)(() => this.IsEnabledCalcNominals));
                }
                else
                {
                    // The hint appears only when rows exist but none is selected; an empty list
                    // gives no message.
                    if (this.TreasureList != null && CurrentTreasure == null && TreasureList.Count != 0)
                    {
                        MessageBox.Show("Для удаления выберите запись которую необходимо удалить", "Операция удаления", MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.No);
                    }
                }
            }
        }

        /// <summary>
        /// Reacts only to a row's Changed notification and ignores every other property name.
        /// </summary>
        public void TreasureChanged(object sender, PropertyChangedEventArgs Args)
        {
            if (!(Args.PropertyName == "Changed"))
                return;
            // Recounts units when the turnover has no nominal register, or when it is category 1
            // in state 1; the count goes through the TreasureUnitCount setter unscaled.
            if (!this.TreasureTurnover.NominalRegister || (this.TreasureTurnover.TypicalTreasure.Category.ID == 1 && this.TreasureTurnover.TypicalTreasureState.TreasureCategoryStateID == new decimal(1)))
                this.TreasureUnitCount = new decimal?(this.TreasureTurnover.CalculateTreasureListCount());
            // Only category 2 turnovers take their Amount from the sum of the rows.
            if (this.TreasureTurnover.TypicalTreasure.Category.ID == 2)
                this.Amount = this.TreasureTurnover.CalculateTreasureListSum();
            this.RaisePropertyChanged<RSum>((System.Linq.Expressions.Expression<Func<RSum>>)(() => this.DifferenceAmounts));
            this.RaisePropertyChanged<decimal?>((System.Linq.Expressions.Expression<Func<decimal?>>)(() => this.DifferenceUnitCount));
            this.RaisePropertyChanged<bool>((System.Linq.Expressions.Expression<Func<bool>>)(() => this.IsEnabledCalcNominals));
        }

        /// <summary>
        /// Turns each register entry chosen in the picker into a new row, or warns when nothing was
        /// chosen; the picker is closed either way.
        /// </summary>
        private void OkRTLForm()
        {
            if (this.SelectedItemsRegisterTreasureList != null && this.SelectedItemsRegisterTreasureList.Count > 0)
            {
                foreach (RRegisterTreasure sTreasure in this.SelectedItemsRegisterTreasureList)
                {
                    RTreasure newTreasure = new RTreasure(true);
                    newTreasure.New = true;
                    newTreasure.PhaseID = (decimal)this.ScriptState.PHID;
                    newTreasure.OperationID = this.ScriptState.OPID;
                    newTreasure.TypeID = 17L;
                    // Unlike the other adding paths, the row enters the list before its fields are
                    // filled.
                    this.TreasureList.Add(newTreasure);
                    newTreasure.ComplexTurnover = this.TreasureTurnover.TreasureComplexTurnover;
                    newTreasure.TypicalTreasure = this.TreasureTurnover.TypicalTreasure;
                    newTreasure.State = this.TreasureTurnover.TypicalTreasureState;
                    newTreasure.SignUnitCount = 1;
                    newTreasure.DebitCredit = this.TreasureTurnover.IsDebit ? TreasureDebitCreditFlag.Debit : TreasureDebitCreditFlag.Credit;
                    newTreasure.SeriesRange = sTreasure.SeriesRange;
                    newTreasure.RightRange = sTreasure.RightRange;
                    newTreasure.LeftRange = sTreasure.LeftRange;
                    RTreasure treasure = newTreasure;
                    // AvailableNominalsList is read only after TypicalTreasure and State are
                    // assigned; the nominal is matched by NominalID and is null when no entry
                    // matches.
                    List<RTypicalTreasureNominal> availableNominalsList = newTreasure.AvailableNominalsList;
                    Func<RTypicalTreasureNominal, bool> predicate = i => i.NominalID == sTreasure.TypicalNominal.NominalID;
                    treasure.TypicalNominal = availableNominalsList.FirstOrDefault<RTypicalTreasureNominal>(predicate);
                    newTreasure.PropertyChanged += new PropertyChangedEventHandler(this.TreasureChanged);
                    // Set after the handler is attached, so the row's change notifications can
                    // reach TreasureChanged.
                    newTreasure.UnitCount = sTreasure.TreasureCount;
                    // Copies every additional-info value of the register entry to the new row,
                    // category by category.
                    foreach (AddInfoValueRecord addInfoValueRecord in (Collection<AddInfoValueRecord>)AddInfoFactory.GetValuesList((RObject)sTreasure))
                        ((RObject)newTreasure).AddInfo.SetValue(addInfoValueRecord.CategoryID, addInfoValueRecord.Value);
                }
                this.CurrentTreasure = Enumerable.Last<RTreasure>(Enumerable.Where<RTreasure>((IEnumerable<RTreasure>)this.TreasureList, (Func<RTreasure, bool>)(p => p.New)));
                this.RaisePropertyChanged<RSum>((System.Linq.Expressions.Expression<Func<RSum>>)(() => this.DifferenceAmounts));
                this.RaisePropertyChanged<decimal?>((System.Linq.Expressions.Expression<Func<decimal?>>)(() => this.DifferenceUnitCount));
                this.RaisePropertyChanged<bool>((System.Linq.Expressions.Expression<Func<bool>>)(() => this.IsEnabledCalcNominals));
            }
            else
            {
                MessageBox.Show("Нет выбранных ценностей!", "Добавление состава ценности");
            }
            // Closing the picker ends the ShowDialog call in GetTreasureFromRegister.
            this.RTLForm.Close();
        }

        protected override void OnCloseCommand()
        {
            // While the picker is open, a close request only closes the picker and leaves the
            // editor open.
            if (this.RTLForm != null && this.RTLForm.IsVisible)
            {
                this.RTLForm.Close();
                return;
            }
            // With pending edits or deletions, the list is reloaded, which drops in-memory rows.
            // Rows are reattached to the complex turnover, Amount is reset to InSumma and, under
            // TreasureChanged's condition, the unit count is recounted.
            if (this.TreasureList.Changed || this.deletedTreasureList.Count > 0)
            {
                this.TreasureList.Load();
                foreach (RTreasure rTreasure in (Collection<RTreasure>)this.TreasureList)
                    rTreasure.ComplexTurnover = this.TreasureTurnover.TreasureComplexTurnover;
                this.TreasureTurnover.Amount = new RSum(this.InSumma.Currency, this.InSumma.AmountInMinimalUnit ?? new decimal(0));
                if (!this.TreasureTurnover.NominalRegister || (this.TreasureTurnover.TypicalTreasure.Category.ID == 1 && this.TreasureTurnover.TypicalTreasureState.TreasureCategoryStateID == new decimal(1)))
                    this.TreasureUnitCount = new decimal?(this.TreasureTurnover.CalculateTreasureListCount());
                this.RaisePropertyChanged<RTreasureList>((System.Linq.Expressions.Expression<Func<RTreasureList>>)(() => this.TreasureList));
                this.RaisePropertyChanged<RSum>((System.Linq.Expressions.Expression<Func<RSum>>)(() => this.DifferenceAmounts));
                this.RaisePropertyChanged<decimal?>((System.Linq.Expressions.Expression<Func<decimal?>>)(() => this.DifferenceUnitCount));
                this.RaisePropertyChanged<bool>((System.Linq.Expressions.Expression<Func<bool>>)(() => this.IsEnabledCalcNominals));
            }
            // Base closing runs on every path that did not return early for the picker.
            base.OnCloseCommand();
        }

        protected override void OnOkCommand()
        {
            bool isValid = true;
            // Errors are cleared first so messages from an earlier attempt do not carry over.
            this.ErrorCollection.Clear();
            // Each row is checked on its own, so several bad rows add the same message several
            // times. Every register type needs a non-zero count, nominal registers need a nominal,
            // and pieces registers need series and both range bounds.
            foreach (RTreasure rTreasure in (Collection<RTreasure>)this.TreasureList)
            {
                decimal? unitCount = rTreasure.UnitCount;
                if ((unitCount ?? new decimal(0)) == new decimal(0))
                    this.SetError("", "Введено неверное количество ценности");
                if (this.TreasureTurnover.NominalRegister && rTreasure.TypicalNominal == null)
                    this.SetError("", "Не задан номинал ценности");
                if (this.TreasureTurnover.PiecesRegister && rTreasure.SeriesRange == null)
                    this.SetError("", "Не заданы серии ценности");
                if (this.TreasureTurnover.PiecesRegister && (!rTreasure.LeftRange.HasValue || !rTreasure.RightRange.HasValue))
                    this.SetError("", "Не задан диапазон");
            }
            // A null difference counts as zero, and both difference warnings appear only when
            // InSumma itself is non-zero.
            decimal? amount = this.DifferenceAmounts != null ? this.DifferenceAmounts.Amount : null;
            if ((amount ?? new decimal(0)) != new decimal(0) && (this.InSumma.Amount ?? new decimal(0)) != new decimal(0))
                this.SetWarning("", "Введены ценности на неверную сумму");
            amount = this.DifferenceUnitCount;
            if ((amount ?? new decimal(0)) != new decimal(0) && (this.InSumma.Amount ?? new decimal(0)) != new decimal(0))
                this.SetWarning("", "Введено неверное количество ценности");
            // When anything was collected, the result of ShowErrors decides whether
            // base.OnOkCommand runs; with nothing collected it always runs.
            if (this.ErrorCollection.Count > 0)
                isValid = this.ShowErrors(this.ErrorCollection);
            if (!isValid)
                return;
            base.OnOkCommand();
        }

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            // Deletions run before the list is saved, then the base save follows; an unchanged
            // list is not saved.
            if (this.deletedTreasureList.Count > 0)
                ((ObservableCollectionWithViewFactory<RTreasure>)this.deletedTreasureList).Delete(provider);
            if (this.TreasureList.Changed)
                ((ObservableCollectionWithViewFactory<RTreasure>)this.TreasureList).Save(provider);
            base.VirtOnSave(provider, okCommandParam);
        }

        protected override void OnValidate()
        {
            base.OnValidate();
        }
    }
}
