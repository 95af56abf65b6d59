/*
 * Validates the repayment-schedule parameters and schedule tables of a credit agreement and
 * collects every problem into one error collection instead of throwing. Along the way it sets
 * view-model fields (Ovef, Dtex, PerCount, Mind, Part, Osum1, Prpp, Rrpp, Day) and may call
 * ValidatePostpone. It also fills missing Begd, Fixd and Perd values on debt rows. The mode
 * argument decides which checks run: mode 0 skips the schedule-sum and duplicate-period checks,
 * mode 2 requires the table selected by ModeCalc, and mode 1 adds a warning when the credit sum
 * has changed. Some checks add warnings (RWarning), and for two of them the severity comes from
 * configuration.
 */
using System;
using System.Linq;
using QUARATOR.Business.Financial;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Agree;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Financial.Accounts;
using QUARATOR.Adapters.UMiddleLayer.Functionality;
using QUARATOR.Business.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    /// <summary>
    /// Вью модель кредитного договора
    /// </summary>
    internal partial class GraphCreditPaysViewModel : RBaseEditablePhaseViewModel
    {

        #region Методы

        #region Проверка графика

        /// <summary>
        /// Returns a collection that can hold both RError and RWarning entries, so the caller must
        /// tell them apart. The fields assigned here keep their new values even when errors are
        /// found.
        /// </summary>
        private IErrorCollection ValidateGraf(int mode)
        {
            IErrorCollection listErr = new RErrorCollection();

            string ErrorText = null; // строка для вывода ошибок по const

            // Ovef takes DateStartCalcSchd when it is set and otherwise falls back to
            // DateStartingCredit; the checks further down read Ovef, so this assignment must come
            // first.
            Ovef = DateStartCalcSchd != null ? DateStartCalcSchd.Value : DateStartingCredit;
            Dtex = ExpirationDate;

            // Dtex is capped by ExpdMax: a missing ExpirationDate or one later than ExpdMax is
            // replaced. Example: ExpirationDate 31 Dec and ExpdMax 30 Jun give Dtex 30 Jun. When
            // both are null, Dtex stays null.
            if (Dtex == null || (ExpdMax != null && ExpdMax < Dtex))
                Dtex = ExpdMax;

            // When NumberPeriodsRepay is not set, PerCount becomes 0.
            PerCount = NumberPeriodsRepay != null ? NumberPeriodsRepay.Value : 0;

            #region Валидация графика

            // If the currency is missing or its CRCF is 0, only this error is added. The
            // amount-derived fields in the else branch are then not recomputed and keep whatever
            // values they held before.
            if (Currency == null || Currency.CRCF == 0)
            {
                ErrorText = "Не определены параметры валюты у договора " + CreditAgree.ID;
                
                QUARATOR.Core.IError err = new QUARATOR.Common.RError("Text", ErrorText);                                
                listErr.Add(err);
            }
            else
            {
                if (IsCreditRealize)
                {
                    // For a realised credit, Mind is taken from the unpaid debt. Otherwise it
                    // comes from the full credit sum. Both are in minimal units. A null or
                    // negative value is an error, while zero passes.
                    Mind = SumUnpaidDebt.AmountInMinimalUnit;
                    if ((null == Mind) || (Mind < 0))
                    {
                        QUARATOR.Core.IError err = new QUARATOR.Common.RError("Text", "Неверная сумма непогашенной ссуды");
                        listErr.Add(err);
                    }
                }
                else
                {
                    Mind = SumCredit.AmountInMinimalUnit;
                    if ((null == Mind) || (Mind < 0))
                    {
                        QUARATOR.Core.IError err = new QUARATOR.Common.RError("Text", "Неверная сумма сумма кредита");
                        listErr.Add(err);
                    }
                }

                // Part is SumPeriodPaying divided by CRCF. A null result skips the check. A
                // quotient of exactly -1 is accepted, but any other value of 0 or below is an
                // error.
                Part = SumPeriodPaying / CRCF;
                if (Part.HasValue)
                    if ((Part.Value <= 0) && (Part.Value != -1))
                    {
                        QUARATOR.Core.IError err = new QUARATOR.Common.RError("Text", "Неверно задана сумма доли погашения");
                        listErr.Add(err);
                    }

                // Osum1 is set only when IsSumFirstPer is true. Otherwise it is cleared to null.
                Osum1 = IsSumFirstPer ? SumFirstPer / CRCF : (decimal?)null;

                // A specific postponement flag takes precedence over the general one. Example:
                // IsPercPostpone false and IsGeneralPostpone true give Prpp = GeneralPostpone, and
                // with both flags false Prpp is null.
                Prpp = IsPercPostpone ? PercPostpone : (IsGeneralPostpone ? GeneralPostpone : (decimal?)null);
                Rrpp = IsSsudPostpone ? SsudPostpone : (IsGeneralPostpone ? GeneralPostpone : (decimal?)null);
                Day = IsNewPaymentDay ? NewPaymentDay : (decimal?)null;


                // ValidatePostpone runs only when Rrpp or Day is positive. Null or zero values
                // skip it.
                if (((null != Rrpp) && (0 < Rrpp)) || ((null != Day) && (0 < Day)))
                    ValidatePostpone();
            }

            // Date and parameter checks apply only to non-overdraft products. Overdraft products
            // go straight to the schedule-table checks.
            if (!CreditProduct.IsOverdraft)
            {
                if (DateStartingCredit == null)
                {
                    IError err = new RError("Text", "Не задана дата выдачи кредита");
                    listErr.Add(err);
                }

                // The issue date must fall inside the window from OverdraftDateEffective to
                // OverdraftDateExpiration. Each bound is checked only when it is set.
                if (CreditAgree.OverdraftDateExpiration != null && DateStartingCredit != null && CreditAgree.OverdraftDateExpiration < DateStartingCredit)
                {
                    IError err = new RError("Text", $"Дата выдачи кредита больше допустимой по договору: {CreditAgree.OverdraftDateExpiration.Value.ToShortDateString()}");
                    listErr.Add(err);
                }
                if (CreditAgree.OverdraftDateEffective != null && DateStartingCredit != null && CreditAgree.OverdraftDateEffective > DateStartingCredit)
                {
                    IError err = new RError("Text", $"Дата выдачи кредита меньше допустимой по договору: {CreditAgree.OverdraftDateEffective.Value.ToShortDateString()}");
                    listErr.Add(err);
                }
                
                if (Ovef == null)
                {
                    IError err = new RError("Text", "Не задана дата начала расчёта графиков");
                    listErr.Add(err);
                }
                else
                {
                    // Starting the calculation before the last repayment date is only a warning,
                    // and only for a realised credit.
                    if (MaxLrpd != null && IsCreditRealize && (Ovef < MaxLrpd))
                    {
                        IError err = new RWarning("Text", "Дата начала расчёта графиков меньше даты последнего погашения!");
                        listErr.Add(err);
                    }
                }

                // Setting all three of ExpirationDate, NumberPeriodsRepay and SumPeriodPaying is
                // rejected, but any two of them pass this check.
                if ((ExpirationDate != null) && (NumberPeriodsRepay != null) && (SumPeriodPaying != null))
                {
                    IError err = new RError("Text", "Задано избыточное число параметров расчёта графика");
                    listErr.Add(err);
                }

                // When DateStartingCredit is null the lifted comparison is false, so only the
                // earlier "not set" error appears.
                if (ExpirationDate != null && ExpirationDate < DateStartingCredit)
                {
                    IError err = new RError("Text", "Дата окончания действия кредита меньше даты выдачи");
                    listErr.Add(err);
                }

                // The else-if chain matches ModeCalc to a single table, so at most one of the
                // three "missing schedule" messages is added.
                if (mode == 2)
                {
                    if ((ModeCalc == 1) && ((RepayDebtTableData == null) || (!RepayDebtTableData.Any())))
                    {
                        IError err = new RError("Text", "Отсутствует график погашения задолженности");
                        listErr.Add(err);
                    }
                    else
                    if ((ModeCalc == 2) && ((RepayPercTableData == null) || (!RepayPercTableData.Any())))
                    {
                        IError err = new RError("Text", "Отсутствует график погашения процентов");
                        listErr.Add(err);
                    }
                    else
                    if ((ModeCalc == 3) && ((RepayCommTableData == null) || (!RepayCommTableData.Any())))
                    {
                        IError err = new RError("Text", "Отсутствует график погашения комиссии");
                        listErr.Add(err);
                    }
                }
                else if (mode == 1)
                {
                    // Compares the Amount values. A difference is only a warning.
                    if (SumCredit.Amount != CreditAgree.Summ.Amount)
                    {
                        listErr.Add(new RWarning("Text", "Была изменена сумма выдаваемого кредита"));
                    }

                    if (ExpirationDate != null && DtexMax != null && ExpirationDate > DtexMax)
                    {
                        // The severity for exceeding DtexMax is looked up under "MAXDTEX_EXCEED".
                        // A missing entry, or a level that is neither Error nor Warning, adds
                        // nothing. The bank product ID is passed to the message.
                        RFunctionalityErrorLevel onExceedDtexErrorLevel = RFunctionalityErrorLevelCollectionPull.Get(RFunctionalityTypes.ModeConcession, "MAXDTEX_EXCEED");
                        if (onExceedDtexErrorLevel != null)
                        {
                            if (onExceedDtexErrorLevel.ErrorLevel == RFunctionalityErrorLevels.Error)
                                listErr.Add(new RError("Text", onExceedDtexErrorLevel.GetErrorMessage(BankProduct.ID.ToString())));
                            else if (onExceedDtexErrorLevel.ErrorLevel == RFunctionalityErrorLevels.Warning)
                                listErr.Add(new RWarning("Text", onExceedDtexErrorLevel.GetErrorMessage(BankProduct.ID.ToString())));
                        }
                    }
                }
                else
                {
                    // The same DtexMax check as in mode 1 runs for any mode other than 1 or 2,
                    // including mode 0.
                    if (ExpirationDate != null && DtexMax != null && ExpirationDate > DtexMax)
                    {
                        RFunctionalityErrorLevel onExceedDtexErrorLevel = RFunctionalityErrorLevelCollectionPull.Get(RFunctionalityTypes.ModeConcession, "MAXDTEX_EXCEED");
                        if (onExceedDtexErrorLevel != null)
                        {
                            if (onExceedDtexErrorLevel.ErrorLevel == RFunctionalityErrorLevels.Error)
                                listErr.Add(new RError("Text", onExceedDtexErrorLevel.GetErrorMessage(BankProduct.ID.ToString())));
                            else if (onExceedDtexErrorLevel.ErrorLevel == RFunctionalityErrorLevels.Warning)
                                listErr.Add(new RWarning("Text", onExceedDtexErrorLevel.GetErrorMessage(BankProduct.ID.ToString())));
                        }
                    }
                }
            }
            #endregion
            #region Валидация входных графиков
            // Mode 0 skips the schedule-sum and repeated-period checks.
            if (mode != 0)
            {
                // The total from CalcSumSsud is compared with the unpaid debt for overdrafts and
                // with the credit sum otherwise. The two comparisons below mean that any
                // inequality adds exactly one of the two errors.
                decimal sumGraf = CalcSumSsud();

                if (CreditProduct.IsOverdraft)
                {
                    if (SumUnpaidDebt.Amount > sumGraf)
                        listErr.Add(new RError("Text", "Сумма графика погашения задолженности меньше суммы кредита на " + SumUndistrDebt));
                }
                else
                    if (SumCredit.Amount > sumGraf)
                    listErr.Add(new RError("Text", "Сумма графика погашения задолженности меньше суммы кредита на " + SumUndistrDebt));

                if (CreditProduct.IsOverdraft)
                {
                    if (SumUnpaidDebt.Amount < sumGraf)
                        listErr.Add(new RError("Text", "Сумма графика погашения задолженности больше суммы кредита на " + SumUnpaidDebt));
                }
                else
                    if (SumCredit.Amount < sumGraf)
                    listErr.Add(new RError("Text", "Сумма графика погашения задолженности больше суммы кредита на " + SumUnpaidDebt));

                // A row with Scde below 1 counts as repeated when the Count, which includes the
                // row itself, finds more than one such row with equal Begd and DateEnd. Example:
                // two undeleted rows with Scde 0, both running 1 Mar to 1 Jun, give a count of 2.
                // Only one error is added however many duplicates exist.
                bool RepaedSchde = false;
                foreach (DebtTableRow row in from r in RepayDebtTableData where (!r.Deleted) select r)
                {
                    if ((row.Scde != null) && (row.Scde < 1))
                    {
                        var rowlist = from r in RepayDebtTableData where (!r.Deleted) select r;
                        if (rowlist.Count(rr => ((rr.Scde != null) && (rr.Scde < 1) && rr.Begd.Equals(row.Begd) && rr.DateEnd.Equals(row.DateEnd))) > 1)
                            RepaedSchde = true;
                    }
                }

                if (RepaedSchde)
                    listErr.Add(new RError("Text", "Заданы повторяющиеся периоды погашения ссуды"));

            }
            #endregion

            // summRow collects Nros from the qualifying rows below and is later compared with the
            // loan debt account rest.
            decimal summRow = 0;
            // Only undeleted rows with a set Scde are checked, and of those only rows with Scde
            // below 1, unless FcnStatus equals 1, in which case all of them are checked.
            foreach (DebtTableRow row in from r in RepayDebtTableData where (!r.Deleted) && (r.Scde != null) && ((r.Scde < 1) || (FcnStatus == 1)) select r)
            {
                if (row.DateEnd == null)
                    listErr.Add(new RError("Text", "Не задана дата завершения погашения задолженности"));
                if ((row.Scde != null) && (row.Scde < 1))
                {
                    // The MaxLrpd warning applies only to rows with Scde below 1, not to the extra
                    // rows admitted by FcnStatus 1.
                    if ((MaxLrpd != null) && (row.DateEnd < MaxLrpd))
                        listErr.Add(new RWarning("Text", "Дата завершения  погашения задолженности меньше даты последнего погашения"));
                }
                if ((row.Sum != null) && (row.Nros != null) && (row.Sum < row.Nros))
                    listErr.Add(new RError("Text", "Сумма части ссуды для планового погашения в периоде меньше оставшейся части суммы периода требующей погашения!"));
                // For overdrafts each row needs its own Begd, and that date must not be later than
                // Dtex. When Dtex is null the comparison is false and no error is added.
                if (CreditProduct.IsOverdraft)
                {
                    if (row.Begd == null)
                        listErr.Add(new RError("Text", "Не задана дата выдачи транша"));
                    else if (row.Begd > Dtex)
                        listErr.Add(new RError("Text", "Дата выдачи транша превышает срок действия лимита задолженности"));
                    if (row.Begd != null && row.Fixd == null)
                    {
                        // A missing Fixd is requested from the adapter using the agreement ID and
                        // Begd. An exception leaves Fixd null, and the fixation-date check below
                        // then reports the row.
                        GetDebtFixDateAdapter adapterget = new GetDebtFixDateAdapter(CreditAgree.ID, (DateTime)row.Begd);
                        try
                        {
                            adapterget.Execute();
                            row.Fixd = adapterget.RetValue;
                        }
                        catch { }
                    }
                }
                else
                {
                    // For non-overdraft products Begd is overwritten with DateStartingCredit on
                    // every checked row before the fixation date is fetched, so the adapter call
                    // and the later checks all use the issue date.
                    row.Begd = DateStartingCredit;
                    if (row.Begd != null && row.Fixd == null)
                    {
                        GetDebtFixDateAdapter adapterget = new GetDebtFixDateAdapter(CreditAgree.ID, (DateTime)row.Begd, 0, 0);
                        try
                        {
                            adapterget.Execute();
                            row.Fixd = adapterget.RetValue;
                        }
                        catch { }
                    }
                }
                // Perd defaults to Begd, so the Perd check below fails for such a row only when
                // Begd is null or later than DateEnd.
                if (row.Perd == null)
                {
                    row.Perd = row.Begd;
                }
                if (row.Begd != null && row.DateEnd != null && row.Begd > row.DateEnd)
                    listErr.Add(new RError("Text", "Дата завершения погашения задолженности меньше даты её возникновения"));
                // Fixd must lie between Begd and DateEnd inclusive, and a null Fixd is always an
                // error. Example: Begd 1 Mar and Fixd 15 Feb fail the check.
                if ((row.Fixd == null) || ((row.Begd != null) && (row.Begd > row.Fixd)) ||
                   ((row.DateEnd != null) && (row.Fixd > row.DateEnd)))
                    listErr.Add(new RError("Text", "Неверно определена дата фиксации ссудной задолженности"));
                if ((row.Perd == null) || ((row.Begd != null) && (row.Begd > row.Perd)) ||
                    ((row.DateEnd != null) && (row.Perd > row.DateEnd)))
                    listErr.Add(new RError("Text", "Неверно определена дата разрешения погашения ссудной задолженности"));
                // Because && binds tighter than ||, a row is summed when Scde is 0, or when the
                // credit is realised and either Scde is below 1 or OldScde is 0. Example: a row
                // with Scde -1 on a credit that is not realised adds nothing. A null Nros counts
                // as 0.
                if (((row.Scde != null) && (row.Scde == 0)) || IsCreditRealize &&
                    (((row.Scde != null) && (row.Scde < 1)) || ((row.OldScde != null) && (row.OldScde == 0))))
                    summRow += row.Nros ?? 0;
                // Under FcnStatus 1, rows with a positive Scde need Lrpd on or after Begd. Scde 1
                // selects the full-repayment wording, and any other positive value selects the
                // overdue wording.
                if ((FcnStatus != null) && (FcnStatus == 1) && (row.Scde != null) && (row.Scde > 0))
                {
                    if (row.Lrpd == null)
                        listErr.Add(new RError("Text", "Не указана дата " + ((row.Scde == 1) ? "полного погашения" : "выноса на просрочку")));
                    else if (row.Begd != null && row.Begd > row.Lrpd)
                        listErr.Add(new RError("Text", "Дата " + ((row.Scde == 1) ? "полного погашения" : "выноса на просрочку") + " задолженности меньше даты её возникновения"));
                }
            }
            #region Проверка суммы выходного графика
            // For a realised credit, summRow must equal the active rest of LoanDebtAccount. The
            // severity is configured under "GRAFSUM_NOTEQ_DEBTREST", and the message receives both
            // values joined by '^', for example "1000^1200".
            if (IsCreditRealize)
                if (summRow != ((IBaseAccount)LoanDebtAccount).AccountRest(AccountRestTypes.Active).Amount)
                {
                    RFunctionalityErrorLevel CreditAgreeNotRepaySumLevel = RFunctionalityErrorLevelCollectionPull.Get(RFunctionalityTypes.ModeConcession, "GRAFSUM_NOTEQ_DEBTREST");
                    if (CreditAgreeNotRepaySumLevel != null)
                    {
                        if (CreditAgreeNotRepaySumLevel.ErrorLevel == RFunctionalityErrorLevels.Error)
                            listErr.Add(new RError("Text", CreditAgreeNotRepaySumLevel.GetErrorMessage($"{summRow}^{((IBaseAccount)LoanDebtAccount).AccountRest(AccountRestTypes.Active).Amount}")));
                        else if (CreditAgreeNotRepaySumLevel.ErrorLevel == RFunctionalityErrorLevels.Warning)
                            listErr.Add(new RWarning("Text", CreditAgreeNotRepaySumLevel.GetErrorMessage($"{summRow}^{((IBaseAccount)LoanDebtAccount).AccountRest(AccountRestTypes.Active).Amount}")));
                    }
                }
            #endregion
            // The interest and commission tables are checked only for non-overdraft products. Rows
            // with a negative Scde need DateEnd, and each table adds at most one error however
            // many rows lack it.
            if (!CreditProduct.IsOverdraft)
            {
                bool RepaedSchdp = false;
                foreach (PercentTableRow row in from r in RepayPercTableData where ((!r.Deleted) && ((r.Scde != null) && (r.Scde < 0))) select r)
                {
                    if (row.DateEnd == null && !RepaedSchdp)
                        RepaedSchdp = true;
                }
                if (RepaedSchdp)
                    listErr.Add(new RError("Text", "Не задана дата завершения погашения процентов"));
                bool RepaedSchdk = false;
                foreach (PercentTableRow row in from r in RepayCommTableData where ((!r.Deleted) && ((r.Scde != null) && (r.Scde < 0))) select r)
                {
                    if (row.DateEnd == null && !RepaedSchdk)
                        RepaedSchdk = true;
                }
                if (RepaedSchdk)
                    listErr.Add(new RError("Text", "Не задана дата завершения погашения комиссии"));
            }
            // The caller receives errors and warnings together. Nothing here stops on the first
            // problem, so one call can report many entries.
            return listErr;
        }
        #endregion
        #endregion
    }
}
