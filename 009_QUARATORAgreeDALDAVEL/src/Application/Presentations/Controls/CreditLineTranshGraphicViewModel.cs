/*
 * Edits the tranche schedule of a credit line agreement in a dialog. On first access the
 * agreement's tranches are cloned into wrappers, and edits happen on those clones. Only
 * SaveGraphics, run by the OK command, writes them back into the agreement by replacing its list.
 * Derived sums and counts are recomputed on each read from the wrapper list and the agreement's
 * limit and product settings, and a tranche's "TranshSum" change or a removal raises change
 * notices for them. The add and remove commands, exposed as menu items, renumber tranches and mark
 * persisted ones Deleted instead of dropping them, while a filter on the default collection view
 * hides Deleted rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core;
using System.Linq.Expressions;
using System.Windows.Data;
using System.Windows.Input;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Common;
using System.Collections.ObjectModel;
using QUARATOR.BankProduct.Product;
using QUARATOR.Controls;
using QUARATOR.Activity.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.Controls
{
    public class CreditLineTranshGraphicViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Agree must be set before TranshGraphics is read, because the lazy list is built from it;
        /// when a tranche is passed in, the loop below is that first read.
        /// </summary>
        public CreditLineTranshGraphicViewModel(IActivity activity, int modeOfWork, RCreditAgreeBase creditLineAgree, RTranshGraphForCreditLineAgree selectedTransh)
            : base(activity)
        {
            this.ModeOfWork = modeOfWork;
            this.Agree = creditLineAgree;
            if (selectedTransh != null)
            {
                foreach (_rTranshGraphWrapper checkTransh in this.TranshGraphics)
                {
                    // Only the first wrapper whose clone Equals the passed tranche takes its
                    // TranshSumm and DateEffective and becomes the selection; with no match the
                    // selection stays null.
                    if (checkTransh.TranshGraphic.Equals(selectedTransh))
                    {
                        checkTransh.TranshGraphic.TranshSumm = selectedTransh.TranshSumm;
                        checkTransh.TranshGraphic.DateEffective = selectedTransh.DateEffective;
                        this.SelectedTranshGraphic = checkTransh;
                        break;
                    }
                }
            }        
        }       

        #region Свойства
        public int ModeOfWork { get; set; }

        protected bool _isLegalAgree
        {
            get
            {
                return this.Agree as RLegalCreditLineAgree != null;
            }
        }

        public RCreditAgreeBase Agree { get; private set; }

        /// <summary>
        /// Null unless Agree is an RCreditLineAgree, in which case TranshGraphics also stays null
        /// and its null-checking readers report 0.
        /// </summary>
        protected RTranshGraphForCreditLineAgreeCollection _graphics
        {
            get
            {
                RCreditLineAgree credLine = this.Agree as RCreditLineAgree;
                return credLine != null ? credLine.TranshGraphics : null; 
            }
        }

        private ObservableCollection<_rTranshGraphWrapper> col_transhGraphics;
        public ObservableCollection<_rTranshGraphWrapper> TranshGraphics
        {
            get
            {
                // Built once, and only when the agreement has a list; while _graphics is null the
                // getter keeps returning null and tries again on the next read.
                if (this.col_transhGraphics == null && this._graphics != null)
                {
                    this.col_transhGraphics = new ObservableCollection<_rTranshGraphWrapper>();
                    RTranshGraphForCreditLineAgree curTrancheGraph;
                    foreach (RTranshGraphForCreditLineAgree tranche in this._graphics)
                    {
                        // Each tranche is cloned so edits stay off the agreement until
                        // SaveGraphics copies the clones back; the handler keeps the totals in
                        // step with each clone's sum.
                        curTrancheGraph = (tranche.Clone() as RTranshGraphForCreditLineAgree);
                        curTrancheGraph.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.TranshGraphic_PropertyChanged);

                        this.col_transhGraphics.Add(new _rTranshGraphWrapper(curTrancheGraph, false, this.SubProductTrancheCollection));
                    }

                    // The nested TranshGraphics read returns the field set above because it is no
                    // longer null. The filter hides Deleted rows only in views bound through the
                    // default view; code that iterates the collection still sees them.
                    CollectionViewSource.GetDefaultView(this.TranshGraphics).Filter = obj =>
                    {
                        _rTranshGraphWrapper grp = obj as _rTranshGraphWrapper;
                        return grp != null && !grp.TranshGraphic.Deleted;
                    };
                }
                return this.col_transhGraphics;
            }
        }
        /// <summary>
        ///     Выбранный элемент графика траншей
        /// </summary>
        private _rTranshGraphWrapper u_selectedTranshGraphic;
        public _rTranshGraphWrapper SelectedTranshGraphic
        {
            get
            {
                return this.u_selectedTranshGraphic;
            }
            set
            {
                this.u_selectedTranshGraphic = value;
                RaisePropertyChanged(() => this.SelectedTranshGraphic);
            }
        }
        #endregion

        #region Обработчики событий внутренних объектов


        /// <summary>
        /// Only a "TranshSum" change triggers the notices; changes to other tranche properties,
        /// such as dates, raise nothing here.
        /// </summary>
        public void TranshGraphic_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "TranshSum")
            {                
                RaisePropertyChanged(() => this.PlanedTranshTotalSumm);
                RaisePropertyChanged(() => this.CurrentNotPlanedTRanshCount);
                RaisePropertyChanged(() => this.CurentNotGivenTranshCount);                
                RaisePropertyChanged(() => this.PlanedTranshCount);
                RaisePropertyChanged(() => this.CurentNotPlanedTranshSumm);
                RaisePropertyChanged(() => this.RemainedNotGivenSumm);
                RaisePropertyChanged(() => this.PlanedTranshTotalSumm);
                RaisePropertyChanged(() => this.GiventTranshCount);
            }
        }
        #endregion Обработчики событий

        #region Сумма
        public decimal GivenSumm
        {
            get
            {
                return this.Agree.GivenSumm;
            }
        }
        public decimal CurentNotPaidSumm
        {
            get
            {
                return this.Agree.CurentNotPaidSumm;
            }
        }
        #endregion Сумма        

        /// <summary>
        /// Counts wrappers not flagged CreateFromInterface whose tranche is marked given; Deleted
        /// rows are not excluded because the raw collection is read.
        /// </summary>
        public int GiventTranshCount
        {
            get
            {
                int count = 0;
                if (this.TranshGraphics == null)
                {
                    return 0;
                }
                for (int i = 0; i < this.TranshGraphics.Count; i++)
                {
                    if (!this.TranshGraphics[i].CreateFromInterface
                        && this.TranshGraphics[i].TranshGraphic.TrunshIsGiven)
                    {
                        ++count;
                    }
                }
                return count;
            }
        }


        #region Планируемые транши

        /// <summary>
        ///     Общая сумма траншей по лимиту
        /// </summary>
        [RValidatePropertyAttribute]
        public decimal PlanedTranshTotalSumm
        {
            get
            {
                if (this.TranshGraphics != null)
                {
                    // Rows marked Deleted are still in the collection, because Sum runs over the
                    // raw list and not the filtered view, so they are skipped here. A missing sum
                    // or amount counts as 0.
                    return this.TranshGraphics.Sum(i => i.TranshGraphic != null && !i.TranshGraphic.Deleted && i.TranshGraphic.TranshSum != null ? i.TranshGraphic.TranshSum.Amount ?? 0 : 0);
                }
                return 0;
            }
        }
        /// <summary>
        /// ожидается выдача для выдачи по КД
        /// </summary>
        public decimal RemainedNotGivenSumm
        {
            // Limit minus the amount already given: a limit of 1000 with 300 given yields 700, and
            // a null limit amount counts as 0.
            get
            {
                return (this.Agree.CreditLineSUM.Amount ?? 0) - this.GivenSumm;
            }
        }

        /// <summary>
        ///     Внеплановая сумма траншей
        /// </summary>
        [RValidatePropertyAttribute]
        public decimal CurentNotPlanedTranshSumm
        {
            // For example, a limit of 1000 with planned tranches of 400 and 200 leaves 400
            // unplanned.
            get
            {
                // Like RemainedNotGivenSumm, a null limit amount counts as 0.
                return (this.Agree.CreditLineSUM.Amount ?? 0) - this.PlanedTranshTotalSumm;
            }
        }

        /// <summary>
        ///     Общее количество траншей
        /// </summary>
        public decimal PlanedTranshCount
        {
            // Counts every wrapper, Deleted ones included, because it reads the raw collection
            // rather than the filtered view.
            get
            {
                if (this.TranshGraphics != null)
                {
                    return this.TranshGraphics.Count;
                }
                return 0;
            }
        }

        /// <summary>
        /// максимальное кол-во траншей выданных по КД
        /// </summary>
        public string MaxTranshCount
        {
            // ScheduleMaxRepayPeriods is nullable; a null or non-positive value fails the
            // comparison and yields the fixed text instead of a number.
            get { return this.Agree.BankProduct.CreditProductPart.ScheduleMaxRepayPeriods > 0 ? this.Agree.BankProduct.CreditProductPart.ScheduleMaxRepayPeriods.ToString() : "нет"; }
        }

        /// <summary>
        /// кол-во оставшихся траншей 
        /// </summary>
        public decimal? CurentNotGivenTranshCount
        {
            // Maximum minus tranches given: with a maximum of 5 and 2 given it returns 3, and it
            // returns null when there is no positive maximum.
            get { return this.Agree.BankProduct.CreditProductPart.ScheduleMaxRepayPeriods > 0 ? this.Agree.BankProduct.CreditProductPart.ScheduleMaxRepayPeriods - this.GiventTranshCount : null as decimal?; }
        }

        /// <summary>
        /// Оставшееся кол-во траншей
        /// </summary>
        public decimal CurrentNotPlanedTRanshCount
        {
            get
            {
                // Maximum minus rows in the list: a maximum of 5 with 3 rows gives 2, while a null
                // or zero maximum gives 0.
                return (this.Agree.BankProduct.CreditProductPart.ScheduleMaxRepayPeriods ?? 0) == 0 ? 0 : this.Agree.BankProduct.CreditProductPart.ScheduleMaxRepayPeriods.Value - this.PlanedTranshCount;
            }
        }

        #endregion

        #region Список возможных заглушек для траншей
        private ObservableCollection<RProductBase> col_subProductTrancheCollection;
        /// <summary>
        /// Кц=ри формировании траншей используем в качестве заглушки либо погашение процентов, либо репозитарий процентов.
        /// </summary>
        public ObservableCollection<RProductBase> SubProductTrancheCollection
        {
            get
            {
                // Built once on first read, keeping the subordinated products whose
                // TypicalAgreeCategoryID is 15 or 26, in link order; pr_addTranshGraphic picks its
                // default product with the same filter.
                if (this.col_subProductTrancheCollection == null)
                {
                    this.col_subProductTrancheCollection = new ObservableCollection<RProductBase>();
                    RProductBase curProduct;
                    List<RProductLink> listProducts = this.Agree.BankProduct.SubordinatedProductLinks.Where(i => i.SubordinatedProduct.TypicalAgreeCategoryID == 15 || i.SubordinatedProduct.TypicalAgreeCategoryID == 26).ToList();
                    foreach (RProductLink item in listProducts)
                    {
                        curProduct = item.SubordinatedProduct;
                        // Each product is loaded before it is added, so the list only hands out
                        // loaded products.
                        if (!curProduct.IsLoaded)
                        {
                            curProduct.Load();
                        }
                        this.col_subProductTrancheCollection.Add(curProduct);
                    }
                }

                return this.col_subProductTrancheCollection;
            }
        }
        #endregion

        #region КЛЗ

        /// <summary>
        /// Сумма лимита выдачи.
        /// </summary>
        public decimal CreditLineSum
        {
            get
            {
                return this.Agree.CreditLineSUM.Amount != null ? this.Agree.CreditLineSUM.Amount.Value : 0;
            }
            set
            {
                // The entered value is divided by the currency's CRCF before it is stored, so with
                // a CRCF of 100, entering 5000 stores 50. The getter reads CreditLineSUM, and only
                // this property is announced as changed.
                this.Agree.CreditLineSum = value / this.Agree.AgreeCurrency.CRCF;
                RaisePropertyChanged(() => this.CreditLineSum);
            }
        }

        public decimal Overdraft
        {
            get
            {
                return this.Agree.Ovverdraft.Amount != null ? this.Agree.Ovverdraft.Amount.Value : 0;
            }
            set
            {
                // Same scaling as CreditLineSum: the value is divided by CRCF when stored, while
                // the getter reads Ovverdraft.Amount.
                this.Agree.Overdraft = value / this.Agree.AgreeCurrency.CRCF;
                RaisePropertyChanged(() => this.Overdraft);
            }
        }

        #endregion        

        private ObservableCollection<object> col_externalObjects;
        public ObservableCollection<object> ExternalObjects
        {
            get
            {
                // Built once: an Add item and a Remove item bound to the AddTranshGraphic and
                // RemoveTranshGraphic commands below.
                if (this.col_externalObjects == null)
                {
                    this.col_externalObjects = new ObservableCollection<object>();
                    this.col_externalObjects.Add(new RViewModelMenuItem() 
                    { 
                        Icon = Images.Plus32X32BitmapImage,
                        ToolTip = "Добавить",
                        ItemCommand = AddTranshGraphic
                    });
                    this.col_externalObjects.Add(new RViewModelMenuItem() 
                    { 
                        Icon = Images.Delete32X32BitmapImage,
                        ToolTip = "Удалить",
                        ItemCommand = RemoveTranshGraphic
                    });
                }

                return this.col_externalObjects;
            }
        }
        
        #region Валидаторы
        /// <summary>
        /// Base errors are kept and extended for two computed properties; any other property name
        /// passes through unchanged.
        /// </summary>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection tempErrorCol = base.VirtCheckValue(propName, propValue);
            switch (propName)
            {
                case "PlanedTranshTotalSumm":
                    // Fails when planned tranches exceed the limit, for example 1200 planned
                    // against a limit of 1000, or when the planned total is negative.
                    if (this.PlanedTranshTotalSumm > (this.CreditLineSum) ||
                        this.PlanedTranshTotalSumm < 0)
                    {
                        tempErrorCol.Add(new RError("TEXT", "Планируемая сумма выдачи превышает лимит выдачи"));
                    }
                    break;
                case "CurentNotPlanedTranshSumm":
                    // Because this value is the limit minus the planned total, it exceeds the
                    // limit only when the planned total is negative: a limit of 1000 and a planned
                    // total of -50 give 1050.
                    if (this.CurentNotPlanedTranshSumm > (this.CreditLineSum))
                    {
                        tempErrorCol.Add(new RError("TEXT", "Сумма незапланированных траншей превышает лимит выдачи"));
                    }
                    break;
                default:
                    break;
            }
            return tempErrorCol;
        }

        /// <summary>
        ///     Проверка не превышен ли овердрафт с учетом НОВЫХ траншей
        /// </summary>
        public bool OvedraftIsNotExceeded()
        {
            // With no overdraft amount the check passes; otherwise the unpaid sum may reach but
            // not pass it, so 500 unpaid against an overdraft of 500 passes.
            if (this.Agree.Ovverdraft.Amount != null)
            {
                return this.CurentNotPaidSumm <= this.Agree.Ovverdraft.Amount;
            }

            return true;
        }

        /// <summary>
        ///     Сохранить графики траншей в договоре
        /// </summary>
        public void SaveGraphics()
        {
            // Clears the agreement's list and refills it with the edited clones in collection
            // order, Deleted ones included, so the agreement receives their Deleted flags; other
            // agreement types are left untouched.
            RCreditLineAgree credLine = this.Agree as RCreditLineAgree;
            if (credLine != null)
            {
                credLine.TranshGraphics.Clear();
                foreach (_rTranshGraphWrapper transh in this.TranshGraphics)
                {
                    credLine.TranshGraphics.Add(transh.TranshGraphic);
                }
            }
        }

        protected override void OnValidate()
        {
            base.OnValidate();

            // Each non-deleted tranche's own Validate errors are collected first.
            foreach (var transh in this.TranshGraphics.Where(z => !z.TranshGraphic.Deleted))
            {
                this.ErrorCollection.AddRange(transh.TranshGraphic.Validate());
            }

            // Every ordered pair of non-deleted tranches is compared, so a clash can be found from
            // both sides of the pair.
            foreach (var checkGraph in this.TranshGraphics.Where(z => !z.TranshGraphic.Deleted))
            {
                foreach (var otherGraph in this.TranshGraphics.Where(z => z != checkGraph && !z.TranshGraphic.Deleted))
                {
                    // Overlap test with inclusive bounds: this tranche's end or start lies inside
                    // the other's range, or this tranche strictly encloses the other. A tranche
                    // ending on day 10 and another starting on day 10 count as overlapping.
                    if ((checkGraph.EndDate >= otherGraph.EffectiveDate && checkGraph.EndDate <= otherGraph.EndDate)
                        || (checkGraph.EffectiveDate >= otherGraph.EffectiveDate && checkGraph.EffectiveDate <= otherGraph.EndDate)
                        || (checkGraph.EffectiveDate < otherGraph.EffectiveDate && checkGraph.EndDate > otherGraph.EndDate))
                    {
                        this.SetError("TEXT", $"Сроки действия графиков траншей не могут перекрываться (транши №{checkGraph.TranshGraphic.TranshCount} и №{otherGraph.TranshGraphic.TranshCount})");
                    }

                    // Tranche numbers must follow issue dates: tranche n+1 has to be issued
                    // strictly after tranche n, so equal issue dates fail.
                    if (checkGraph.TranshGraphic.TranshCount == otherGraph.TranshGraphic.TranshCount + 1)
                    {
                        if (checkGraph.EffectiveDate <= otherGraph.EffectiveDate)
                        {
                            this.SetError("TEXT", $"Дата выдачи транша №{checkGraph.TranshGraphic.TranshCount} не может быть меньше даты выдачи предыдущего транша" );
                        }   
                    }
                }

                // The scan stops after the first outer tranche that leaves ErrorCollection
                // non-empty; since the count also holds base and per-tranche errors, any such
                // earlier error ends the scan after the first tranche.
                if (this.ErrorCollection.Count > 0)
                {
                    break;
                }
            }
        }

        protected override void OnCloseCommand()
        {
            // Mode 0 closes without asking, while any other mode asks first and stays open on No.
            // Closing never calls SaveGraphics, so edits on the clones are dropped.
            if (this.ModeOfWork == 0 
                || this.ShowMessageWindow("Внесенные изменения не будут применены, продолжить?", "Отмена", View.Core.MessageBoxServiceButton.YesNo, View.Core.MessageBoxServiceImage.Exclamation) == View.Core.MessageBoxServiceResult.Yes)
            {
                this.ErrorCollection.Clear();
                base.OnCloseCommand();
            }       
        }

        protected override void OnOkCommand()
        {
            // Closes through the base close handler, skipping this class's confirmation, and then
            // copies the clones into the agreement.
            base.OnCloseCommand();
            this.SaveGraphics();
        }
        #endregion

        #region Добавление / Удаление графиков траншей

        private ICommand com_AddTranshGraphic;
        public ICommand AddTranshGraphic
        {
            get
            {
                // Created once and cached, with pr_canAddTranshGraphic deciding whether it can
                // run.
                return this.com_AddTranshGraphic ?? (this.com_AddTranshGraphic = new RDelegateCommand(p => this.pr_addTranshGraphic(p), p => this.pr_canAddTranshGraphic(p)));
            }
        }

        bool pr_canAddTranshGraphic(object ob)
        {
            // A maximum of 0 or null means adding is always allowed.
            if ((this.Agree.BankProduct.CreditProductPart.ScheduleMaxRepayPeriods ?? 0) == 0)
            {
                return true;
            }

            // The count includes Deleted rows: with a maximum of 3 and three rows, one of them
            // Deleted, adding is refused.
            return this.TranshGraphics.Count < this.Agree.BankProduct.CreditProductPart.ScheduleMaxRepayPeriods ? true : false;
        }

        public void pr_addTranshGraphic(object ob)
        {
            if (this.TranshGraphics == null)
            {
                return;
            }

            // The next number is one above the highest existing number across all rows, Deleted
            // ones included, skipping null numbers: numbers 1, 2 and 4 give 5, and an empty list
            // gives 1.
            decimal maxTranshCount = 0;
            foreach (_rTranshGraphWrapper _value in this.TranshGraphics)
            {
                if (_value.TranshGraphic.TranshCount != null && _value.TranshGraphic.TranshCount.Value > maxTranshCount)
                {
                    maxTranshCount = _value.TranshGraphic.TranshCount.Value;
                }
            }

            maxTranshCount++;
            _rTranshGraphWrapper newtransh = new _rTranshGraphWrapper(new RTranshGraphForCreditLineAgree(this.Agree, maxTranshCount, 15, true), true, this.SubProductTrancheCollection);
            // The new tranche gets the same handler as the cloned ones, so its sum changes also
            // update the totals.
            newtransh.TranshGraphic.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.TranshGraphic_PropertyChanged);
            // The product code is left unset if no default subordinated product of category 15 or 26 exists.
            RProductLink defaultLink = this.Agree.BankProduct.SubordinatedProductLinks.FirstOrDefault(i => (i.SubordinatedProduct.TypicalAgreeCategoryID == 15 || i.SubordinatedProduct.TypicalAgreeCategoryID == 26) && i.IsDefault);
            if (defaultLink != null)
            {
                newtransh.TranshGraphic.ProductCode = defaultLink.SubordinatedProduct.ID;
            }
            // New tranches default to zero additional days and an action period of one day.
            newtransh.TranshGraphic.AdditionalDaysCount = 0;
            newtransh.TranshGraphic.PeriodsNumberOfActionDaterange = 1;
            newtransh.TranshGraphic.PeriodsTypeOfActionDaterange = RUnitToDays.Number2Symbol(RPeriodCode.Day);
            this.TranshGraphics.Add(newtransh);
        }

        private ICommand com_RemoveTranshGraphic;
        public ICommand RemoveTranshGraphic
        {
            get
            {
                return this.com_RemoveTranshGraphic ?? (this.com_RemoveTranshGraphic = new RDelegateCommand(p => this.pr_removeTranshGraphic(p), p => this.pr_canRemoveTranshGraphic(p)));
            }
        }

        bool pr_canRemoveTranshGraphic(object ob)
        {
            // Removal needs a selection whose tranche has not yet been given.
            return this.SelectedTranshGraphic != null && !this.SelectedTranshGraphic.TranshGraphic.TrunshIsGiven;
        }

        private void pr_removeTranshGraphic(object ob)
        {
            if (this.ShowMessageWindow("Вы действительно хотите УДАЛИТЬ эту запись?", "Вопрос", View.Core.MessageBoxServiceButton.YesNo, View.Core.MessageBoxServiceImage.Question) == View.Core.MessageBoxServiceResult.Yes)
            {
                // The removed tranche stops feeding the totals handler.
                this.SelectedTranshGraphic.TranshGraphic.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.TranshGraphic_PropertyChanged);
                // currentNumber and isNew travel along the rows numbered above the selection. Each
                // such row drops by one, takes the New flag carried so far and hands its own on,
                // and currentNumber ends as the last shifted row's old number. Rows are visited in
                // collection order, Deleted ones included.
                decimal? currentNumber = this.SelectedTranshGraphic.TranshGraphic.TranshCount;
                bool isNew = this.SelectedTranshGraphic.TranshGraphic.New;
                foreach (_rTranshGraphWrapper transh in this.TranshGraphics.Where(i => i.TranshGraphic.TranshCount > this.SelectedTranshGraphic.TranshGraphic.TranshCount))
                {
                    currentNumber = transh.TranshGraphic.TranshCount;
                    transh.TranshGraphic.TranshCount--;
                    bool mem = transh.TranshGraphic.New;
                    transh.TranshGraphic.New = isNew;
                    isNew = mem;
                }

                // isNew now holds the last shifted row's New flag, or the selection's own flag if
                // nothing shifted. Example: with rows 1, 2 and 3 all persisted, removing 2 turns
                // row 3 into 2, and the removed record takes number 3, stays not New and is
                // flagged Deleted for SaveGraphics. Had row 3 been New, it would become persisted
                // number 2 and the selection would be dropped outright.
                if (isNew)
                {
                    this.TranshGraphics.Remove(this.SelectedTranshGraphic);
                }
                else
                {
                    this.SelectedTranshGraphic.TranshGraphic.TranshCount = currentNumber;
                    this.SelectedTranshGraphic.TranshGraphic.New = isNew;
                    this.SelectedTranshGraphic.TranshGraphic.Deleted = true;
                }

                // Removal changes counts and sums, so every derived value is announced here,
                // outside the tranche handler.
                RaisePropertyChanged(() => this.CurrentNotPlanedTRanshCount);
                RaisePropertyChanged(() => this.CurentNotGivenTranshCount);
                RaisePropertyChanged(() => this.PlanedTranshCount);
                RaisePropertyChanged(() => this.CurentNotPlanedTranshSumm);   
                RaisePropertyChanged(() => this.RemainedNotGivenSumm);
                RaisePropertyChanged(() => this.PlanedTranshTotalSumm);
                RaisePropertyChanged(() => this.GiventTranshCount);
                // The same Deleted filter is assigned again, which makes the view re-evaluate its
                // rows and hide the newly Deleted one.
                CollectionViewSource.GetDefaultView(this.TranshGraphics).Filter = obj =>
                {
                    _rTranshGraphWrapper grp = obj as _rTranshGraphWrapper;
                    return grp != null && !grp.TranshGraphic.Deleted;
                };

            }
        }
        #endregion
    }
}
