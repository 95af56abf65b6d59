/*
 * Rebuilds the payment schedule tables of the credit graph view model from stored repayment
 * streams for the current agreement. ReadGraf loads the debt, interest and commission collections
 * that the mode selects, copies each into a Schedule list and turns every entry into a table row
 * scaled by CRCF, with status codes and colours adjusted along the way. While reading debts it
 * also derives summary fields: ExpdMax, FirstExpd, LastExpd, MaxNros, MaxLrpd, FullSumCredit and
 * the credit start date. Fields such as PrevExpd, FirstExpd and LastExpd keep their values between
 * calls, and of the derived fields only ExpdMax is reset here, in mode 0.
 */
namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Media;

    using QUARATOR.Core;
    using QUARATOR.Common;
    using QUARATOR.ViewModel.Core;
    using QUARATOR.ViewModel.Services;
    using QUARATOR.Agree.Agree;
    using QUARATOR.BankProduct.Product;
    using QUARATOR.Money;
    using QUARATOR.Business.Agree;

    internal partial class GraphCreditPaysViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Mode 0 and 1 reload all three schedules, 2 only interest, 3 only commission; mode 0 also
        /// derives the start date and the earliest-expiry candidate, and mode 1 merges and splits
        /// debt rows.
        /// </summary>
        private void ReadGraf(int mode)
        {
            // Negated agreement ID; entries whose agreement id equals it are the ones merged into
            // an existing row rather than added.
            Decimal lAgid = -CreditAgree.ID;
            // Progress flag for the mode 0 scan: 0 before any status, 1 after a positive status
            // first, 2 once a zero or negative status has been seen.
            int       lLrnd  = 0;
            DateTime? lStrt  = null;
            DateTime? lPerd  = null;

            // Only a full read clears ExpdMax, so mode 1 keeps the value the last mode 0 read
            // found.
            if (mode == 0)
                ExpdMax = null;

            if (mode == 1 || mode == 0)
            {
                var debtSchedule = new StrmRepaymentDebtColl(CreditAgree.ID,
                    ScriptState.ODDT, mode, 1);
                debtSchedule.Load();
                ScheduleDebts = new List<StreamRepaymentDebt>(debtSchedule);
                NotifyPropertyChanged(() => ScheduleDebts);
                RepayDebtTableData.Clear();
                if (ScheduleDebts.Any())
                {
                    // TranshCount counts rows inserted into the debt table, not merged entries.
                    TranshCount = 0;
                    foreach (var sched in ScheduleDebts)
                    {
                        #region Расписание задолжности
                        // Status codes may be changed below, so the clone is edited rather than
                        // the item held in ScheduleDebts.
                        StreamRepaymentDebt srd = (StreamRepaymentDebt)sched.Clone();
                        DebtTableRow lDebt;
                        // Merging happens only in mode 1 for negated-ID entries that share an
                        // expiration date with an existing row, and for overdrafts also the same
                        // starting date.
                        var icol = mode == 1 && srd.AgreementId == lAgid &&
                            RepayDebtTableData.Any(i =>
                            i.ExpirationDate == srd.ExpirationDate &&
                            (!CreditProduct.IsOverdraft || i.StartingDate == srd.StartingDate));
                        if (icol)
                        {
                            lDebt = RepayDebtTableData.First(i => i.DateEnd == srd.ExpirationDate &&
                                (!CreditProduct.IsOverdraft || (i.Begd.HasValue && i.Begd == srd.StartingDate)));

                            if (lDebt != null)
                            {
                                // Merged sums add to the existing row; _Nros is recomputed as Sum
                                // minus Nros, so for Sum 1500 and Nros 500 it becomes 1000.
                                lDebt.Sum = lDebt.Sum + (srd.SumDebt * CRCF);
                                lDebt.Nros = lDebt.Nros + (srd.UnpaidSumDebt * CRCF);
                                lDebt._Nros = lDebt.Sum - lDebt.Nros;
                                // A null status fails this test and falls to the else branch, so
                                // the row's Scde becomes null. A negative status only resets a row
                                // marked 1 back to 0 and shows it dark green.
                                if (srd.StatusCode < 0 && srd.StatusCode != null)
                                {
                                    if (lDebt.Scde != null)
                                    {
                                        if (lDebt.Scde == 1)
                                        {
                                            srd.StatusCode = 0;
                                            lDebt.StatusCode = 0;
                                            lDebt.Scde = srd.StatusCode;
                                            lDebt.Color = Brushes.DarkGreen;
                                        }
                                    }
                                }
                                else
                                    lDebt.Scde = srd.StatusCode;
                            }
                        }
                        else
                        {
                            this.TranshCount++;
                            lDebt = new DebtTableRow(srd);
                            if (mode == 1)
                            {
                                // A partly paid zero-status entry is shown as its paid part only
                                // and marked 1. With SumDebt 1000, UnpaidSumDebt 400 and CRCF 1,
                                // Sum is 600, Nros 0, _Nros 600, OldScde keeps 0 and the row turns
                                // blue.
                                if (srd.StatusCode == 0 && srd.UnpaidSumDebt > 0 &&
                                    srd.SumDebt > srd.UnpaidSumDebt)
                                {
                                    lDebt.Sum = (srd.SumDebt - srd.UnpaidSumDebt) * CRCF;
                                    lDebt.Nros = 0;
                                    lDebt._Nros = lDebt.Sum;
                                    lDebt.OldScde = srd.StatusCode;
                                    srd.StatusCode = 1;
                                }
                                else
                                {
                                    lDebt.Sum = srd.SumDebt * CRCF;
                                    lDebt.Nros = srd.UnpaidSumDebt * CRCF;
                                    lDebt._Nros = lDebt.Sum - lDebt.Nros;
                                }
                            }
                            else
                            {
                                lDebt.Sum = srd.SumDebt * CRCF;
                                lDebt.Nros = srd.UnpaidSumDebt * CRCF;
                                lDebt._Nros = lDebt.Sum - lDebt.Nros;
                            }
                            // Uses the unscaled SumDebt of inserted rows only, with null counting
                            // as zero; merged entries are not added.
                            FullSumCredit += srd.SumDebt ?? 0;
                            lDebt.Scde = srd.StatusCode;
                            lDebt.Overdue = srd.Overdue * CRCF;
                            lDebt.OverdueNeedToPay = srd.OverdueNeedToPay * CRCF;
                            // Colour priority: Scde 1 is blue, status 2 red, and status 0 dark
                            // green only when part of it is paid. Any other row keeps the colour
                            // DebtTableRow gives it.
                            if (lDebt.Scde == 1)
                            {
                                lDebt.Color = Brushes.Blue;
                            }
                            else if (srd.StatusCode == 2)
                            {
                                lDebt.Color = Brushes.Red;
                            }
                            else if (srd.StatusCode == 0)
                            {
                                if (srd.SumDebt != srd.UnpaidSumDebt)
                                {
                                    lDebt.Color = Brushes.DarkGreen;
                                }
                            }

                            RepayDebtTableData.Add(lDebt);
                        }

                        // In mode 0 no merging occurs, so lDebt is always the freshly inserted row
                        // here.
                        if (mode == 0)
                        {

                            // Every non-negative entry with a positive sum marks the credit as
                            // issued. The last such entry sets the start date, and its unpaid
                            // amount adds to MaxNros.
                            if (srd.StatusCode >= 0 && srd.StatusCode != null)
                            {
                                if (srd.SumDebt > 0)
                                {
                                    IsCreditRealize = true;
                                    lStrt = srd.StartingDate;
                                    MaxNros = MaxNros == null ? lDebt.Nros : MaxNros + lDebt.Nros;
                                }
                            }


                            if (srd.StatusCode > 0 && srd.StatusCode != null && lLrnd < 1)
                                lLrnd = 1;
                            else if (srd.StatusCode <= 0 && srd.StatusCode != null && lLrnd < 2)
                                lLrnd = 2;

                            // ExpdMax becomes the earliest expiration among positive-status
                            // entries that follow a non-positive one, and only when debt is repaid
                            // first. With statuses 1, 0, 1 (March), 1 (February), ExpdMax ends at
                            // February.
                            if (srd.StatusCode > 0 && srd.StatusCode != null && lLrnd == 2)
                            {
                                if (ExpdMax == null || (ExpdMax != null && ExpdMax > srd.ExpirationDate))
                                {

                                    if (CreditProduct.AdvancedRepaymentOrderType == RAdvancedRepaymentOrderTypes.DebtFirst)
                                    {
                                        ExpdMax = srd.ExpirationDate;
                                    }
                                }
                            }
                        }


                        // FirstExpd is set once, to the first row ending after OPDT whose status
                        // is not 2. It stays set in later calls, so it is never moved.
                        if (FirstExpd == null)
                        {
                            if (lDebt.DateEnd > ScriptState.OPDT)
                            {
                                if (srd.StatusCode != 2)
                                {
                                    FirstExpd = lDebt.DateEnd;
                                }
                            }
                        }
                        // LastExpd tracks the latest end date among zero-status rows when debt is
                        // repaid first; the status tested is the clone's, after any changes above.
                        if (LastExpd == null || (LastExpd != null && LastExpd < lDebt.DateEnd))
                        {
                            if (srd.StatusCode == 0 && CreditProduct.AdvancedRepaymentOrderType == RAdvancedRepaymentOrderTypes.DebtFirst)
                            {
                                LastExpd = lDebt.DateEnd;
                            }
                        }
                        #endregion
                    }
                    // Taken over the loaded entries, not the merged table rows.
                    MaxLrpd = ScheduleDebts.Max(i => i.LastRepaymentDate);
                }

                NotifyPropertyChanged(() => RepayDebtTableData);
            }

            if (mode == 0 || mode == 1 || mode == 2)
            {
                var percentSchedule = new StrmRepaymentPercColl(CreditAgree.ID,
                    ScriptState.ODDT, mode, PercOperationTypes.Percent);
                percentSchedule.Load();
                SchedulePerc = new List<StreamRepayment>(percentSchedule);
                NotifyPropertyChanged(() => SchedulePerc);
                RepayPercTableData.Clear();
                if (SchedulePerc.Any())
                {
                    foreach (var sched in SchedulePerc)
                    {
                        #region Расписание процентный

                        // lIns stays true unless the entry is folded into the previous row.
                        StreamRepayment lSchedP = (StreamRepayment)sched.Clone();
                        var lIns = true;

                        PercentTableRow lDebtP = new PercentTableRow(lSchedP);
                        lDebtP.Sum = lSchedP.SumDebt * CRCF;

                        // lPerd holds the latest PermissionDate of zero-status entries seen so
                        // far. A later entry with another status whose PermissionDate is not after
                        // it is forced to 0, e.g. lPerd 1 March turns a status-1 entry permitted
                        // on 15 February into 0.
                        if (lSchedP.StatusCode == 0)
                        {
                            if (lPerd != null)
                            {
                                if (lPerd < lSchedP.PermissionDate)
                                    lPerd = lSchedP.PermissionDate;
                            }
                            else
                                lPerd = lSchedP.PermissionDate;
                        }
                        else if (lSchedP.StatusCode != 0 && lPerd != null)
                        {
                            if (lPerd >= lSchedP.PermissionDate)
                                lSchedP.StatusCode = 0;
                        }

                        lDebtP.Scde = lSchedP.StatusCode;


                        // Обработка последний записи расписания
                        if (PrevExpd != null)
                        {
                            // PrevExpd is not set in this method. The first entry expiring on or
                            // after it is considered for folding into the last row, and PrevExpd
                            // is then cleared, so at most one fold happens per pending value.
                            if (PrevExpd <= lSchedP.ExpirationDate)
                            {
                                PercentTableRow lTmpDebtPr = RepayPercTableData.Last();

                                // A negated-ID entry only extends the last row's end date when
                                // that row is unpaid and PrevExpd lies after its Perd.
                                if (lDebtP.Agid == lAgid)
                                {
                                    if (lTmpDebtPr.Scde == 0 && PrevExpd > lTmpDebtPr.Perd)
                                    {
                                        lTmpDebtPr.DateEnd = lSchedP.ExpirationDate;
                                        lIns = false;
                                    }
                                }

                                // For the agreement's own zero-status entry permitted before
                                // PrevExpd, the amount joins the last row if that row's Perd is
                                // later; otherwise the row takes status 0. OldDateEnd records the
                                // entry's expiration either way.
                                if (lIns && lDebtP.Agid == CreditAgree.ID)
                                {
                                    if (lSchedP.StatusCode == 0 && PrevExpd > lSchedP.PermissionDate)
                                    {
                                        if (lTmpDebtPr.Perd > lSchedP.PermissionDate)
                                        {
                                            lTmpDebtPr.Sum = lTmpDebtPr.Sum + lSchedP.SumDebt * CRCF;
                                        }
                                        else
                                            lTmpDebtPr.Scde = lSchedP.StatusCode;

                                        lTmpDebtPr.OldDateEnd = lSchedP.ExpirationDate;
                                        lIns = false;
                                    }
                                }
                                PrevExpd = null;
                            }
                        }

                        if (lIns)
                            RepayPercTableData.Add(lDebtP);

                        #endregion
                    }

                    // If no entry reached PrevExpd, an unpaid last row whose Perd precedes it is
                    // stretched to PrevExpd, but only for a negated-ID row. PrevExpd is cleared
                    // only when that unpaid, before-PrevExpd condition holds.
                    if (PrevExpd != null)
                    {
                        if (RepayPercTableData.Last().Scde == 0 && PrevExpd > RepayPercTableData.Last().Perd)
                        {
                            if (RepayPercTableData.Last().Agid == lAgid)
                                RepayPercTableData.Last().DateEnd = PrevExpd.Value;

                            PrevExpd = null;
                        }
                    }
                }

                NotifyPropertyChanged(() => RepayPercTableData);
            }

            if (mode == 0 || mode == 1 || mode == 3)
            {
                var commissionSchedule = new StrmRepaymentPercColl(CreditAgree.ID,
                    ScriptState.ODDT, mode, PercOperationTypes.Comission);
                commissionSchedule.Load();
                ScheduleComm = new List<StreamRepayment>(commissionSchedule);
                NotifyPropertyChanged(() => ScheduleComm);
                RepayCommTableData.Clear();
                if (ScheduleComm.Any())
                {
                    foreach (var sched in ScheduleComm)
                    {
                        #region Расписание коммисионный

                        // Commission entries are shown one row each, with no cloning, merging or
                        // status changes.
                        PercentTableRow lDebtP = new PercentTableRow(sched);
                        lDebtP.Sum = sched.SumDebt * CRCF;

                        RepayCommTableData.Add(lDebtP);

                        #endregion
                    }
                }

                NotifyPropertyChanged(() => RepayCommTableData);
            }

            // Only mode 0 can set lStrt, so other modes leave the start date as it was.
            if (lStrt.HasValue)
                DateStartingCredit = lStrt;

            // The result date is shortened to ExpdMax only when it is earlier than the contract
            // expiration date.
            if (ExpdMax != null && ExpdMax < ExpirationDate)
                ResultExpirationDate = ExpdMax;
        }
    }
}
