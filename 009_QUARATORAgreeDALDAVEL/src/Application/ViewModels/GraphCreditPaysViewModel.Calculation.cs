/*
 * Builds, recalculates and saves the repayment schedules of a credit agreement, and edits the rows
 * of its debt schedule table. OnCalcGrafCommand takes a save provider from the pool, opens a
 * transaction, runs CalcGraf, shows any non-warning errors and then calls Rollback in its finally
 * block. CalcGraf validates the input and asks the user to confirm through
 * UsersAgreementStartCalc. Mode 0 creates a schedule, mode 2 recalculates interest and commission
 * schedules, and any other mode writes the schedules and updates the agreement. The steps share
 * the Berror, PromiseInfo and ModeCalc state, and the recalculation commands set ModeCalc before
 * they call OnCalcGrafCommand. The debt row commands add, delete or redistribute rows and then
 * recompute the totals with CalcSumSsud.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xaml;
using QUARATOR.Activity.Core;
using QUARATOR.Agree.Agree;
using QUARATOR.Agree.Credit;
using QUARATOR.AddInfo;
using QUARATOR.Business.Core;
using QUARATOR.Client.DALDAVEL;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.rWindow;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    internal partial class GraphCreditPaysViewModel : RBaseEditablePhaseViewModel
    { 
        private void CalcGraf(int mode, IRSaveProvider provider)
        {
            // Validation messages go into the provider's error collection first. Because of
            // short-circuit evaluation, the confirmation dialog is shown only when every collected
            // entry is a warning.
            provider.ErrorCollection.AddRange(ValidateGraf(mode));

            if (provider.ErrorCollection.ContainsOnlyWarnings && UsersAgreementStartCalc(mode))
            {
                // The current status text is kept here so that the finally block can restore it
                // after the progress messages below, even if a procedure throws.
                string holdInfo = this.PromiseInfo;
                // The stored procedures receive the logging flag as the string "1" or "0". The
                // same string is also written to the debug protocol after each procedure runs.
                string logging = this.ScriptState.Logging ? "1" : "0";

                // Berror is reset so that a failure from an earlier run cannot block reading the
                // new results.
                Berror = false;
                try
                {
                    // Создание графиков

                    if (mode == 0)
                    {
                        // When IsMaxIter is set, the procedure receives 0 for this argument.
                        // Otherwise it receives null.
                        decimal? pDtsubu = (IsMaxIter) ? new decimal(0): (decimal?) null;
                        decimal pDealsection = this.CreditAgree.ID;
                        decimal pDealsub = this.LoanDebtAccount.ID;
                        // Ovef and Mind are read through .Value, so either one being null throws
                        // InvalidOperationException before the procedure is built.
                        DateTime pDtendshedul = Ovef.Value;
                        decimal pSumshedul = Mind.Value;
                        DateTime? pDtendgrafin = Dtex;
                        decimal pRday = this.PerCount;
                        // A null Part is passed as 0.
                        decimal? pPart = this.Part ?? 0;
                        ProcedureCreateGraf procedureCreateGraf = new ProcedureCreateGraf(pDealsection, pDealsub, pDtendshedul, pSumshedul, pDtendgrafin, pRday, pPart, logging, 0m, pDtsubu, this.Osum1, this.ScriptState.OPID, Prpp, Rrpp, Day, Incdpp);
                        this.PromiseInfo = "Производится расчёт графика...";
                        procedureCreateGraf.Execute(provider);

                        this.PromiseInfo = "Расчёт графика завершён, производится чтение данных...";
                        if (this.ScriptState.Logging)
                            REnvironment.Current.Protocol.PutDebugMessage(logging);

                        // The error collection is cumulative, so any non-warning entry, from
                        // validation or from the procedure, marks the run as failed.
                        if (!provider.ErrorCollection.ContainsOnlyWarnings)
                            Berror = true;

                        if (!Berror)
                        {
                            // On success the previous expiry value is fetched, schedule kind 1 is
                            // read back into the view model, and the debt totals are recomputed
                            // from the rows that were read.
                            PrevExpd = GetPrevExpd(logging);
                            ReadGraf(1);
                            CalcSumSsud();
                        }
                    }
                    else
                    // Перерасчет графиков
                    if (mode == 2)
                    {
                        // Recalculation passes 0 as the amount when IsCreditRealize is set.
                        // Otherwise it passes Mind, or 0 when Mind is null.
                        decimal pSum = (IsCreditRealize) ? 0 : this.Mind ?? 0;

                        // The recalculation branch saves under the negated agreement ID, while the
                        // final save branch further down passes the positive ID.
                        SaveMain(-this.CreditAgree.ID, provider);

                        // ModeCalc 1 and 4 save the interest rows (kind 1) and, when a commission
                        // schedule exists, the commission rows (kind 2). They then run the
                        // interest procedure and the commission procedure in that order.
                        if (this.ModeCalc == 1 || this.ModeCalc == 4)
                        {
                            SavePercComm(-this.CreditAgree.ID, 1, provider);

                            if (this.IsExistScheduleCommission)
                            {
                                SavePercComm(-this.CreditAgree.ID, 2, provider);
                            }

                            if (this.ModeCalc == 4)
                            {
                                // ModeCalc 4 is lowered to 2 before the procedures read it. For
                                // example, OnRecalcSumPercCommCommand sets 4, both procedures
                                // receive mode 2, and ModeCalc stays 2 after the call. ModeCalc 1
                                // is passed unchanged.
                                this.ModeCalc -= 2;
                            }

                            decimal pAgreenum = this.CreditAgree.ID;
                            decimal pAccnum = this.LoanDebtAccount.ID;
                            DateTime pDtendprshd = Ovef.Value;
                            string pLogging = logging;
                            int pMode = this.ModeCalc.Value;
                            decimal? pSumtype = pSum;
                            DateTime? pDtsubgrpch = null;
                            int? pIter = 0;
                            decimal? pSummon = null;
                            long? pOperid = this.ScriptState.OperationID;
                            decimal? Pcomp = this.Prpp;
                            decimal? pRday = this.Part ?? 0;
                            // The distribution method is passed as its text when it is set, and as
                            // an empty string when it is not.
                            string pType = (MethodDistributePerc != null && MethodDistributePerc.Value != null) ? MethodDistributePerc.Value.ToString() : string.Empty;
                            ProcedurePercentGraf procedurePercentGraf = new ProcedurePercentGraf(pAgreenum, pAccnum, pDtendprshd, pLogging, pMode, pSumtype, pDtsubgrpch, pIter, pSummon, pOperid, Pcomp, pRday,pType);

                            this.PromiseInfo = "Производится расчёт графика погашения процентов...";
                            procedurePercentGraf.Execute(provider);

                            this.PromiseInfo = "Расчёт графика завершён, производится чтение данных...";
                            if (this.ScriptState.Logging)
                                REnvironment.Current.Protocol.PutDebugMessage(logging);

                            // An empty collection counts as no failure. Any non-warning entry,
                            // including one from an earlier step, sets Berror.
                            if (provider.ErrorCollection.Any() && !provider.ErrorCollection.ContainsOnlyWarnings)
                                Berror = true;

                            if (!Berror)
                                ReadGraf(2);

                            // The commission procedure runs even if the interest step set Berror.
                            // Only the read-back with ReadGraf(3) depends on Berror.
                            if (IsExistScheduleCommission)
                            {
                                decimal pAgreenum1 = this.CreditAgree.ID;
                                decimal pAccnum1 = this.LoanDebtAccount.ID;
                                DateTime pDtendprshd1 = Ovef.Value;
                                string pLogging1 = logging;
                                // ModeCalc is read again here, so when it started at 4 this
                                // receives the lowered value 2.
                                int pMode1 = this.ModeCalc.Value;
                                decimal? pSumtype1 = pSum;
                                DateTime? pDtsubgrpch1 = null;
                                int? pIter1 = 0;
                                decimal? pSummon1 = null;
                                decimal? pSumsubgrpch1 = null;
                                decimal? pSumback1 = null;
                                long? pOperid1 = this.ScriptState.OperationID;
                                ProcedureTariffGraf procedureTariffGraf = new ProcedureTariffGraf(pAgreenum1, pAccnum1, pDtendprshd1, pLogging1, pMode1, pSumtype1, pDtsubgrpch1, pIter1, pSummon1, pSumsubgrpch1, pSumback1, pOperid1);
                                this.PromiseInfo = "Производится расчёт графика погашения комиссии...";
                                procedureTariffGraf.Execute(provider);

                                this.PromiseInfo = "Расчёт графика завершён, производится чтение данных...";
                                if (this.ScriptState.Logging)
                                    REnvironment.Current.Protocol.PutDebugMessage(logging);

                                if (provider.ErrorCollection.Any() && !provider.ErrorCollection.ContainsOnlyWarnings)
                                    Berror = true;

                                if (!Berror)
                                    ReadGraf(3);
                            }
                        }
                        else if (this.ModeCalc == 2)
                        {
                            // ModeCalc 2 saves and recalculates only the interest schedule, and
                            // passes mode 2 to the procedure.
                            SavePercComm(-this.CreditAgree.ID, 1, provider);

                            decimal pAgreenum2 = this.CreditAgree.ID;
                            decimal pAccnum2 = this.LoanDebtAccount.ID;
                            DateTime pDtendprshd2 = Ovef.Value;
                            string pLogging2 = logging;
                            int pMode2 = this.ModeCalc.Value;
                            decimal? pSumtype2 = pSum;
                            DateTime? pDtsubgrpch2 = null;
                            int? pIter2 = 0;
                            decimal? pSummon2 = null;
                            long? pOperid2 = this.ScriptState.OperationID;
                            decimal? Pcomp1 = this.Prpp;
                            decimal? pRday1 = this.Part ?? 0;
                            string pType1 = (MethodDistributePerc != null && MethodDistributePerc.Value != null) ? MethodDistributePerc.Value.ToString() : string.Empty;
                            ProcedurePercentGraf procedurePercentGraf = new ProcedurePercentGraf(pAgreenum2, pAccnum2, pDtendprshd2, pLogging2, pMode2, pSumtype2, pDtsubgrpch2, pIter2, pSummon2, pOperid2, Pcomp1, pRday1, pType1);

                            this.PromiseInfo = "Производится расчёт графика погашения процентов...";
                            procedurePercentGraf.Execute(provider);

                            this.PromiseInfo = "Расчёт графика завершён, производится чтение данных...";
                            if (this.ScriptState.Logging)
                                REnvironment.Current.Protocol.PutDebugMessage(logging);

                            if (provider.ErrorCollection.Any() && !provider.ErrorCollection.ContainsOnlyWarnings)
                                Berror = true;

                            if (!Berror)
                                ReadGraf(2);
                        }
                        else if (this.ModeCalc == 3)
                        {
                            SavePercComm(-this.CreditAgree.ID, 2, provider);
                            // ModeCalc 3 is lowered to 2 after the commission rows are saved. The
                            // commission procedure then receives mode 2, and ModeCalc stays 2
                            // afterwards.
                            this.ModeCalc -= 1;

                            decimal pAgreenum3 = this.CreditAgree.ID;
                            decimal pAccnum3 = this.LoanDebtAccount.ID;
                            DateTime pDtendprshd3 = Ovef.Value;
                            string pLogging3 = logging;
                            int pMode3 = this.ModeCalc.Value;
                            decimal? pSumtype3 = pSum;
                            DateTime? pDtsubgrpch3 = null;
                            int? pIter3 = 0;
                            decimal? pSummon3 = null;
                            decimal? pSumsubgrpch3 = null;
                            decimal? pSumback3 = null;
                            long? pOperid3 = this.ScriptState.OperationID;
                            ProcedureTariffGraf procedureTariffGraf = new ProcedureTariffGraf(pAgreenum3, pAccnum3, pDtendprshd3, pLogging3, pMode3, pSumtype3, pDtsubgrpch3, pIter3, pSummon3, pSumsubgrpch3, pSumback3, pOperid3);

                            this.PromiseInfo = "Производится расчёт графика погашения комиссии...";
                            procedureTariffGraf.Execute(provider);

                            this.PromiseInfo = "Расчёт графика завершён, производится чтение данных...";
                            if (this.ScriptState.Logging)
                                REnvironment.Current.Protocol.PutDebugMessage(logging);

                            if (provider.ErrorCollection.Any() && !provider.ErrorCollection.ContainsOnlyWarnings)
                                Berror = true;

                            if (!Berror)
                                ReadGraf(3);
                        }
                    }
                    else
                    {
                        // Any mode other than 0 and 2 lands here and writes the schedules under
                        // the positive agreement ID.
                        SaveMain(CreditAgree.ID, provider);

                        // For overdraft products only the main save, SaveIncdPp, SaveAnnuitetInfo
                        // and the history entry below take place. Completing the schedules,
                        // updating the agreement and saving the payment day are skipped.
                        if (!CreditProduct.IsOverdraft)
                        {
                            SavePercComm(this.CreditAgree.ID, 1, provider);
                            SavePercComm(this.CreditAgree.ID, 2, provider);

                            CompleteSchedulesAdapter adapter = new CompleteSchedulesAdapter(this.CreditAgree.ID, this.LoanDebtAccount.ID, this.ScriptState.OPID, 3);
                            adapter.Execute(provider);

                            if (this.ScriptState.Logging)
                                REnvironment.Current.Protocol.PutDebugMessage(logging);

                            // This branch tests for non-empty error text, where the other branches
                            // use Any().
                            if (!String.IsNullOrEmpty(provider.ErrorCollection.Errors) && !provider.ErrorCollection.ContainsOnlyWarnings)
                                Berror = true;

                            // The agreement itself is updated only when no error was recorded and
                            // IsCreditRealize is not set.
                            if (!Berror && !IsCreditRealize)
                            {
                                // The deactivation date is overwritten only when a new expiration
                                // date differs from the old one.
                                if (ExpirationDate != null && (ExpirationDate != OldExpirationDate))
                                    CreditAgree.AgreeDeActivateDate = ExpirationDate;

                                if (Mind != null)
                                {
                                    CreditAgree.Summ.AmountInMinimalUnit = Mind;
                                }
                                CreditAgree.Save(provider);

                                // When the end date changes, a warning reports the new date to the
                                // user, and ChangeAgreeAccNumberAdapter then applies the date to
                                // the agreement's accounts.
                                if (ExpirationDate != null && (ExpirationDate != OldExpirationDate))
                                {
                                    provider.ErrorCollection.Add(new RWarning("Text",
                                        String.Format("В договоре установлена новая дата окончания {0:d}", ExpirationDate)));
                                    //Изменение даты для балансовых и внебалансовых счетов договора
                                    ChangeAgreeAccNumberAdapter changeAgreeAcc = new ChangeAgreeAccNumberAdapter(CreditAgree.ID,
                                        CreditAgree.TypeID, (DateTime)ExpirationDate, 1);
                                    changeAgreeAcc.Execute(provider);
                                }
                            }

                            // The payment day is stored only when all entries are still warnings,
                            // Day is non-null and non-zero, and Day differs from a stored Ppn3.
                            // For example, Day 15 with Ppn3 10 is saved, while Day 0 or Day null
                            // is skipped.
                            if (provider.ErrorCollection.ContainsOnlyWarnings && (this.Day ?? new decimal(0)) != new decimal(0) &&
                                (this.PostponeData.Ppn3 == null || this.Day != this.PostponeData.Ppn3))
                            {
                                // Save DetailDay property
                                RAddInfo r = CreditAgree.AddInfo.Find(24);
                                r.Value = this.Day;
                                r.Save(provider);
                                // The agreement is registered as a history object after its
                                // additional property has been saved.
                                provider.HistoryObjects.Add(CreditAgree);
                            }
                        }
                        SaveIncdPp(provider);
                        SaveAnnuitetInfo(provider); //Annuit property
                        var rsdAgree = new RBaseScheduleRepayment(CreditAgree.ID, true);

                        // The repayment schedule object is registered with the provider's history
                        // list.
                        provider.HistoryObjects.Add(rsdAgree);
                    }

                    //Обновляем состояния полей формы.
                    IsChanges(Berror);

                    // The result date is refreshed in every mode. UsersAgreementStartCalc compares
                    // it with OldExpirationDate on the next run.
                    ResultExpirationDate = Dtex;
                    // When the expiration date passes DtexMax, the configured level of the
                    // MAXDTEX_EXCEED rule decides the outcome. An Error level adds an RError,
                    // which makes OnCalcGrafCommand show the errors. A Warning level adds a
                    // warning. A missing rule or any other level adds nothing.
                    if (ExpirationDate != null && DtexMax != null && ExpirationDate > DtexMax)
                    {
                        var er = RFunctionalityErrorLevelCollectionPull.Get(RFunctionalityTypes.BK_AGREE_BALAN, "MAXDTEX_EXCEED");

                        if (er != null)
                        {
                            if (er.ErrorLevel == RFunctionalityErrorLevels.Error)
                                provider.ErrorCollection.Add(new RError("Text", er.GetErrorMessage(this.BankProduct.ID.ToString())));
                            else if (er.ErrorLevel == RFunctionalityErrorLevels.Warning)
                                provider.ErrorCollection.Add(new RWarning("Text", er.GetErrorMessage(this.BankProduct.ID.ToString())));
                        }

                    }
                    // The payment sum is Part times CRCF. For example, Part 1000 and CRCF 12 give
                    // 12000, and a null Part gives null.
                    ResultSumPaying = (Part == null) ? (decimal?)null : Part * CRCF;
                    ResNumPeriodRepay = PerCount;
                    CalcSumSsud();
                    // The annuity payment is recomputed last, after the totals have been
                    // refreshed.
                    OnGetAnnuityPaymentCommand(1); //Расчет аннуитета
                }
                finally
                {
                    // The saved status text is put back whether the calculation finished or threw.
                    this.PromiseInfo = holdInfo;
                }
            }
        }
        
        /// <summary>
        /// Получить подтверждение пользователя на начало выполнения действия по расчету графиков
        /// </summary>
        /// <param name="mode">Режим обработки</param>
        /// <returns></returns>
        private bool UsersAgreementStartCalc(int mode)
        {
            // The result stays false unless a dialog returns Yes or a mode 2 case with no dialog
            // applies.
            bool result = false;

            // Each dialog has No as its default button, so pressing Enter cancels the calculation.
            if (mode == 0)
                result = MessageBox.Show("Будет сформирован новый график погашения задолженности!" + "\n" + "Выполнить ?",
                         String.Format("Формирование графика погашения для договора {0}", CreditAgree.ID), MessageBoxButton.YesNo,
                         MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes;
            else
            {
                // In mode 2, ModeCalc values 1, 2 and 3 ask for confirmation. Any other value,
                // such as the 4 set by OnRecalcSumPercCommCommand, proceeds without asking.
                if (mode == 2)
                {
                    if (ModeCalc == 1)
                        result = MessageBox.Show("На основании графика погашения задолженности будет пересчитан график погашения процентов и комиссии!" +
                            "\n" + "Выполнить?", "",
                            MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes;
                    else if (ModeCalc == 2)
                        result = MessageBox.Show("На основании графика погашения задолженности, процентов и комиссии будут пересчитаны суммы погашения процентов!" +
                        "\n" + "Выполнить?", "",
                        MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes;
                    else if (ModeCalc == 3)
                        result = MessageBox.Show("На основании графиков погашения задолженности, процентов и комиссии будут пересчитаны суммы погашения комиссии!" +
                        "\n" + "Выполнить?", "",
                        MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes;
                    else
                        result = true;
                }
                else
                {
                    string dopInfo = "Будет записан новый график погашения задолженности! ";
                    // The longer warning about accounts is shown only when IsCreditRealize is not
                    // set and ResultExpirationDate is non-null and differs from OldExpirationDate.
                    // ResultExpirationDate holds the value from the previous calculation.
                    string dopInfoEnd = (IsCreditRealize || ResultExpirationDate == null || ResultExpirationDate == OldExpirationDate) ? 
                        "Выполнить?" : 
                        "Будет изменена дата окончания договора и возможно балансовые номера и привязка к сводным счетам у уже открытых счетов не имеющих оборотов, для которых в банковском продукте указана группа срочных балансовых счетов! Выполнить? Для счетов договора имеющих обороты изменить балансовый номер можно только открыв новый и закрыв существующий счёт!";

                    result = MessageBox.Show(dopInfo + dopInfoEnd, "",
                        MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes;
                }
            }
            return result;
        }
        
        /// <summary>
        /// Создание графиков
        /// </summary>
        protected void OnCalcGrafCommand(int mode)
        {
            // Disposing the pooled provider at the end of the using block hands it back, even when
            // CalcGraf throws.
            using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                // The lock stops another thread from using the same pooled provider while this
                // transaction is open.
                lock (provider)
                {
                    provider.BeginTransaction(ScriptState);
                    try
                    {
                        CalcGraf(mode, provider);
                    }
                    finally
                    {
                        // Errors are shown before the rollback, and only when at least one entry
                        // is not a warning. Warnings alone are not displayed here.
                        if (!provider.ErrorCollection.ContainsOnlyWarnings)
                            ShowErrors(provider.ErrorCollection);

                        // Rollback is called in the finally block after every calculation,
                        // whatever the outcome.
                        provider.Rollback();
                    }
                }
            }
        }
        
        /// <summary>
        /// Просмотр истории отсрочек и переносов
        /// </summary>
        protected void OnShowHistoryPostponeCommand()
        {
            var act = HistPostponeAcitivity;
            var parameters = new ActivityParameters();
            // The history activity starts with empty parameters. Its owner is this.Activity only
            // when that object implements IVisualActivity, and null otherwise.
            act.Start(parameters, this.Activity as IVisualActivity, "Просмотр истории отсрочек платежей и переносов дня платежа");
        }

        /// <summary>
        /// Добавление строки долга
        /// </summary>
        protected void OnSsudAddCommand()
        {
            // The new row is flagged New and has Type 0, and it is tied to the current agreement
            // and loan debt account.
            var debtRow = new DebtTableRow() {
                New = true,
                AgreementId = this.CreditAgree.ID,
                AccountNumber = this.LoanDebtAccount.ID,
                Type = 0
            };
            RepayDebtTableData.Add(debtRow);
            NotifyPropertyChanged(() => RepayDebtTableData);
            // At least one row now exists, so the delete button is enabled and the form is marked
            // as changed.
            IsEnabledSsudDelBut = true;
            IsChanges(true);

            CalcSumSsud();

            // The selection is replaced with only the new row. It is the last item because Add
            // appends to the collection.
            SelectedDebtRows.Clear();
            SelectedDebtRows.Add(RepayDebtTableData.Last());
            NotifyPropertyChanged(() => SelectedDebtRows);
        }

        /// <summary>
        /// After confirmation, only the selected rows are deleted, which is why DeleteGrafRows
        /// receives false.
        /// </summary>
        protected void OnSsudDelCommand()
        {
            if (MessageBox.Show("Будут удалены выделенные строки. Выполнить?", "",
                MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) ==
                MessageBoxResult.Yes)
                DeleteGrafRows(false);
        }

        /// <summary>
        /// After confirmation, DeleteGrafRows receives true so that every row is deleted.
        /// </summary>
        protected void OnSsudDelAllCommand()
        {
            if (MessageBox.Show("Будут удалены все строки. Выполнить?", "",
                MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) ==
                MessageBoxResult.Yes)
                DeleteGrafRows(true);
        }

        /// <summary>
        /// Unlike the other dialogs, this one has Yes as its default button.
        /// </summary>
        protected void OnSsudDistributeCommand()
        {
            if (MessageBox.Show(string.Format(@"Нераспределенная задолженность будет добавлена в выбранные строки." +
                "\nВыполнить?"), "",
             MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) ==
             MessageBoxResult.Yes)
            {
                // Получение выбранных строк у грида
                var selectedRows = SelectedDebtRows.Cast<DebtTableRow>()
                                                   .Where(r => !r.Deleted && (r.Scde < 1 || r.Scde == 1) && (FirstExpd != null && (FirstExpd <= r.DateEnd)))
                                                   .ToList();
                int rowcount = selectedRows.Count;

                if (rowcount > 0)
                {
                    // Each row receives an equal share, and the last row receives the remainder.
                    // For example, 100 spread over 3 rows gives the first two 33.333… each and the
                    // last 100 minus their sum, so the total matches exactly.
                    decimal distrDebtFirst = SumUndistrDebt / rowcount;
                    decimal distrDebt = 0;

                    decimal sumDistributeDebt = 0;
                    int i = 0;

                    foreach (var row in selectedRows)
                    {
                        distrDebt = distrDebtFirst;
                        
                        if (i == rowcount - 1)
                            distrDebt = SumUndistrDebt - sumDistributeDebt;

                        
                        // A negative share that is larger than the row's Sum or Nros is limited to
                        // minus that value, and Nros wins when both are set. For example, a share
                        // of -50 on a row with Sum 30 and Nros 30 becomes -30. The amount not
                        // applied moves into the last row's remainder.
                        if (
                            (distrDebt < 0) &&
                            (
                                ((row.Sum != null) && (row.Sum < Math.Abs(distrDebt))) ||
                                ((row.Nros != null) && (row.Nros < Math.Abs(distrDebt)))
                            )
                        )
                        {
                            if (row.Sum != null) distrDebt = -1 * (decimal)row.Sum;
                            if (row.Nros != null) distrDebt = -1 * (decimal)row.Nros;
                        }

                        // Null Sum or Nros values stay null, because lifted decimal arithmetic
                        // gives null. _Nros keeps the difference between the two.
                        row.Sum = row.Sum + distrDebt;
                        row.Nros = row.Nros + distrDebt;
                        row._Nros = row.Sum - row.Nros;

                        sumDistributeDebt = sumDistributeDebt + distrDebt;

                        //Проверка и исправление строк графиков со срочной просроченной задолженностью (для удаления ошибки ав сохранении)
                        if (row.Scde == 1)
                        {
                            // Rows with Scde 1 are switched to 0, and the former value is kept in
                            // OldScde.
                            row.OldScde = 1;
                            row.Scde = 0;
                        }
                        i++;
                    }
                    // The form is marked as changed only when FcnStatus is 0 and the product is
                    // not an overdraft.
                    IsChanges((FcnStatus == 0 && !CreditProduct.IsOverdraft));

                    CalcSumSsud();

                    NotifyPropertyChanged(() => RepayDebtTableData); //для обновления в таблице долгов графика
                }
                else
                    MessageBox.Show("Нет выделенных строк для распределения задолженности либо выделены погашенные или просроченные прериоды", "Ошибка",
                    MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
            }
        }

        protected bool OnCanSsudDistributeCommand()
        {
            // Distribution is enabled only while some debt is still undistributed, whether that
            // amount is positive or negative.
            return (SumUndistrDebt != 0);
        }

        protected void OnRecalcPercCommGrafsCommand()
        {
            // ModeCalc 1 sends mode 2 through the interest and commission branch, after the user
            // confirms.
            ModeCalc = 1;
            OnCalcGrafCommand(2);
        }

        protected void OnRecalcSumPercCommCommand()
        {
            // ModeCalc 4 runs the same procedures as ModeCalc 1 but passes them mode 2. No
            // confirmation is asked, because UsersAgreementStartCalc returns true for 4.
            ModeCalc = 4;
            OnCalcGrafCommand(2);
        }
    }
}
