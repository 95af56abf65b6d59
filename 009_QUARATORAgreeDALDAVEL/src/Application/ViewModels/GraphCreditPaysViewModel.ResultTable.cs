/*
 * Builds the result table of a repayment schedule and computes its totals. The table joins
 * principal, interest and commission amounts into rows keyed by end date. ReadAll rebuilds the
 * table from a stored schedule (current or a history snapshot), and CreateAll rebuilds it from the
 * three editable repayment tables. Both finish by calling CalcSumForResultSchd, which adds amounts
 * into each row's Nros and refreshes the summary properties. The remaining methods only switch
 * view-model enabled/visible flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using QUARATOR.Accounting;
using QUARATOR.Agree.Agree;
using QUARATOR.Agree.DALDAVEL.Application;
using QUARATOR.AppConfig;
using QUARATOR.Client;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Currency.Converter;
using QUARATOR.Globalization;
using QUARATOR.Interfaces.Config;
using QUARATOR.Interfaces.EnumTypes;
using QUARATOR.Reporting;
using QUARATOR.SignProvider;
using QUARATOR.Agree.Agree.AgreeParams;
using QUARATOR.Agree.Agree.Stream;
using QUARATOR.Start;
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.EditableList;

using QUARATOR.Client.DALDAVEL;
using Microsoft.Win32;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
	partial class GraphCreditPaysViewModel : RBaseEditablePhaseViewModel
	{
        #region Методы

        /// <summary>
        /// Процедура чтения данных из графика в таблицу расчетного графика
        /// </summary>
        private void ReadAll()
        {
            // A history view loads the schedule stored under _historyId, and otherwise the current
            // schedule of the agreement is loaded. In both branches MainScheduleCollection is
            // replaced with a fresh list and change notification is raised.
            if (IsHistory)
            {
                StrmRepColl collection = new StrmRepColl(CreditAgree.ID, _historyId);
                collection.Load();
                MainScheduleCollection = new List<StreamRepayment>(collection);
                NotifyPropertyChanged(() => MainScheduleCollection);
            }
            else
            {
                StrmRepColl collection = new StrmRepColl(CreditAgree.ID);
                collection.Load();
                MainScheduleCollection = new List<StreamRepayment>(collection);
                NotifyPropertyChanged(() => MainScheduleCollection);
            }

            // With an empty schedule nothing below runs, so ResultTableData keeps its previous
            // rows and the totals are not recalculated.
            if (MainScheduleCollection.Any())
            {
                ResultTableData.Clear();

                // Only entries flagged IsMainDistr decide which rows exist. A missing expiration
                // date is mapped to DateTime.MinValue, so all such entries share one group and
                // sort ahead of every real date.
                IEnumerable<DateTime> expDates = new List<DateTime>(
                                                MainScheduleCollection
                                                .Where(s => s.IsMainDistr.HasValue && s.IsMainDistr.Value)
                                                .Select(s => s.ExpirationDate ?? DateTime.MinValue)
                                                .Distinct()
                                                .OrderBy(d => d));

                foreach (var expd in expDates)
                {
                    // For each end date, the distinct start dates of its main entries give one row
                    // each. For example, two main entries ending on the same date with different
                    // start dates produce two rows with that DateEnd.
                    IEnumerable<DateTime> begDates = new List<DateTime>(
                                                MainScheduleCollection
                                                .Where(s => s.IsMainDistr.HasValue && s.IsMainDistr.Value && (s.ExpirationDate ?? DateTime.MinValue) == expd)
                                                .Select(s => s.StartingDate ?? DateTime.MinValue)
                                                .Distinct()
                                                .OrderBy(d => d));

                    // expd was taken from the same set of main entries, so at least one start date
                    // matches it whenever this is reached.
                    if (begDates.Any())
                    {
                        bool first = true;
                        foreach (var begd in begDates)
                        {
                            var row = new ResultTableRow
                            {
                                DateEnd = expd
                            };

                            // First cannot fail here, because the (expd, begd) pair was read from
                            // this same filtered set. If several main entries share both dates,
                            // only the first one in collection order feeds the row.
                            StreamRepayment graphRow = MainScheduleCollection
                                                        .First(s => s.IsMainDistr.HasValue && s.IsMainDistr.Value && (s.ExpirationDate ?? DateTime.MinValue) == expd && (s.StartingDate ?? DateTime.MinValue) == begd);

                            row.Begd = graphRow.StartingDate;
                            row.PerdS = graphRow.PermissionDate;
                            row.Fixd = graphRow.FixationDate;
                            // Each amount copied into the table is multiplied by CRCF, the same
                            // factor applied to every sum read from the schedule in this method.
                            row.SummS = graphRow.SumDebt * CRCF;
                            row.Nros = graphRow.UnpaidSumDebt * CRCF;
                            row.Status = graphRow.NameStatus;
                            row.ScdeS = graphRow.StatusCode;

                            // Entries that are not main and share this end date are attached only
                            // to the first row of the date group. Their amounts are therefore
                            // counted once, even when the date has several start-date rows.
                            if (first)
                            {
                                foreach (StreamRepayment pStreamRep in MainScheduleCollection
                                                                    .Where(s => s.IsMainDistr.HasValue && s.IsMainDistr.Value == false && (s.ExpirationDate ?? DateTime.MinValue) == expd))
                                {
                                    row.PerdP = pStreamRep.PermissionDate;
                                    // The first entry replaces a zero sum, and later entries are
                                    // added onto the running value.
                                    row.SummP = row.SummP == 0 && row.SummP.HasValue ? pStreamRep.SumDebt * CRCF
                                                                                     : row.SummP + pStreamRep.SumDebt * CRCF;
                                    // Each matching entry appends "/" plus the status name of the
                                    // last matching entry. With main status "A" and two such
                                    // entries whose last one has status "B", this loop leaves
                                    // "A/B/B".
                                    row.Status = row.Status + "/" + MainScheduleCollection
                                                        .Where(s => s.IsMainDistr.HasValue && s.IsMainDistr.Value == false && (s.ExpirationDate ?? DateTime.MinValue) == expd)
                                                        .Last().NameStatus;
                                    row.ScdeP = pStreamRep.StatusCode;
                                }
                                foreach (StreamRepayment pStreamRep in MainScheduleCollection
                                                                    .Where(s => s.IsMainDistr.HasValue && s.IsMainDistr.Value == false && (s.ExpirationDate ?? DateTime.MinValue) == expd))
                                {
                                    row.PerdC = pStreamRep.PermissionDate;
                                    row.SummC = row.SummC == 0 && row.SummC.HasValue ? pStreamRep.SumDebt * CRCF
                                                                                     : row.SummC + pStreamRep.SumDebt * CRCF;
                                    row.Status = row.Status + "/" + MainScheduleCollection
                                                        .Where(s => s.IsMainDistr.HasValue && s.IsMainDistr.Value == false && (s.ExpirationDate ?? DateTime.MinValue) == expd)
                                                        .Last().NameStatus;
                                    row.ScdeC = pStreamRep.StatusCode;
                                }

                                first = false;
                            }

                            // Rows are added in ascending end date, then ascending start date,
                            // because both date lists were ordered before looping.
                            ResultTableData.Add(row);
                        }
                    }
                    else
                    {
                        var row = new ResultTableRow
                        {
                            DateEnd = expd
                        };

                        foreach (StreamRepayment pStreamRep in MainScheduleCollection
                                                            .Where(s => s.IsMainDistr.HasValue && s.IsMainDistr.Value == false && (s.ExpirationDate ?? DateTime.MinValue) == expd))
                        {
                            row.PerdP = pStreamRep.PermissionDate;
                            row.SummP = row.SummP == 0 && row.SummP.HasValue ? pStreamRep.SumDebt * CRCF
                                                                             : row.SummP + pStreamRep.SumDebt * CRCF;
                            row.Status = row.Status + "/" + MainScheduleCollection
                                                .Where(s => s.IsMainDistr.HasValue && s.IsMainDistr.Value == false && (s.ExpirationDate ?? DateTime.MinValue) == expd)
                                                .Last().NameStatus;
                            row.ScdeP = pStreamRep.StatusCode;
                        }
                        foreach (StreamRepayment pStreamRep in MainScheduleCollection
                                                            .Where(s => s.IsMainDistr.HasValue && s.IsMainDistr.Value == false && (s.ExpirationDate ?? DateTime.MinValue) == expd))
                        {
                            row.PerdC = pStreamRep.PermissionDate;
                            row.SummC = row.SummC == 0 && row.SummC.HasValue ? pStreamRep.SumDebt * CRCF
                                                                             : row.SummC + pStreamRep.SumDebt * CRCF;
                            row.Status = row.Status + "/" + MainScheduleCollection
                                                .Where(s => s.IsMainDistr.HasValue && s.IsMainDistr.Value == false && (s.ExpirationDate ?? DateTime.MinValue) == expd)
                                                .Last().NameStatus;
                            row.ScdeC = pStreamRep.StatusCode;
                        }

                        ResultTableData.Add(row);
                    }
                }

                // Totals are computed after every row is built, because CalcSumForResultSchd also
                // adjusts each row's Nros.
                CalcSumForResultSchd();

                NotifyPropertyChanged(() => ResultTableData);
            }
        }

        /// <summary>
        /// Процедура заполнения таблицы расчетного графика полностью (при расчете/пересчете графика)
        /// </summary>
        private void CreateAll()
        {
            // The table is fully rebuilt, so rows left from an earlier ReadAll or CreateAll are
            // discarded.
            ResultTableData.Clear();
            // Every principal row that is not marked deleted becomes its own result row, even when
            // several share a DateEnd.
            foreach (var item in RepayDebtTableData.Where(r => r.Deleted == false))
            {
                ResultTableData.Add(new ResultTableRow
                {
                    DateEnd = item.DateEnd,
                    Begd = item.Begd,
                    PerdS = item.Perd,
                    SummS = item.Sum,
                    ScdeS = item.Scde,
                    Status = item.Status,
                    Nros = item.Nros,
                    Fixd = item.Fixd
                });
            }
            foreach (var row in RepayPercTableData.Where(r => r.Deleted == false))
            {
                // Interest is merged into the first existing row with the same DateEnd. When none
                // exists, a new row marked New is created that carries only the interest fields.
                ResultTableRow tableRow = ResultTableData.FirstOrDefault(r => r.DateEnd == row.DateEnd);
                bool isNewRow = tableRow == null;
                if (tableRow == null)
                {
                    tableRow = new ResultTableRow
                    {
                        New = true,
                        DateEnd = row.DateEnd,
                        ScdeP = row.Scde,
                        Status = row.Status
                    };
                }
                else
                {
                    // Code and status from the interest row are taken only when the existing row
                    // already has a status. In that case the status becomes, for example, "A/B".
                    // Otherwise ScdeP stays as it was.
                    if (!string.IsNullOrEmpty(tableRow.Status))
                    {
                        tableRow.ScdeP = row.Scde;
                        tableRow.Status = tableRow.Status + "/" + row.Status;
                    }
                }
                tableRow.PerdP = row.Perd;
                // Missing sums count as zero, so interest rows with the same date accumulate. For
                // example, 100 and 25 on one date give SummP 125.
                tableRow.SummP = (tableRow.SummP ?? 0) + (row.Sum ?? 0);
                if (isNewRow)
                    ResultTableData.Add(tableRow);
            }
            if (RepayCommTableData.Any())
            {
                foreach (var row in RepayCommTableData)
                {
                    // Commission rows follow the same merge rule as interest. A matching row may
                    // be an interest-only row created above, since those were added to
                    // ResultTableData.
                    ResultTableRow tableRow = ResultTableData.FirstOrDefault(r => r.DateEnd == row.DateEnd);
                    bool isNewRow = tableRow == null;
                    if (tableRow == null)
                    {
                        tableRow = new ResultTableRow
                        {
                            New = true,
                            DateEnd = row.DateEnd,
                            ScdeC = row.Scde,
                            Status = row.Status
                        };
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(tableRow.Status))
                        {
                            tableRow.ScdeC = row.Scde;
                            tableRow.Status = tableRow.Status + "/" + row.Status;
                        }
                    }
                    // Each merged commission row overwrites PerdC, so the last row for a date sets
                    // the period value, while SummC keeps accumulating.
                    tableRow.PerdC = row.Perd;
                    tableRow.SummC = (tableRow.SummC ?? 0) + (row.Sum ?? 0);
                    if (isNewRow)
                        ResultTableData.Add(tableRow);
                }
            }

            // Rows appended for interest or commission are placed among the principal rows by
            // date. The result is a new list, and OrderBy is stable, so rows with equal keys keep
            // their insertion order. Null dates sort first.
            ResultTableData = ResultTableData.OrderBy(r => r.DateEnd).ThenBy(r => r.Begd).ToList();
            NotifyPropertyChanged(() => ResultTableData);

            // Totals are recalculated after sorting. Row order has no effect on the sums.
            CalcSumForResultSchd();
        }

        /// <summary>
        /// Процедура заполнения переменных сумм для таблицы расчетного графика ResultTableData
        /// </summary>
        private void CalcSumForResultSchd()
        {
            // Four accumulators are filled in one pass over the table. Each row's Nros is also
            // increased in place, so the result depends on Nros having just been set by ReadAll or
            // CreateAll.
            decimal sumPD = 0;
            decimal sumPP = 0;
            decimal sumComm = 0;
            decimal totalSumToPay = 0;

            foreach (var item in ResultTableData)
            {
                // Commission counts toward the commission total unconditionally. It is added to
                // Nros under conditions that depend on whether the row also has a principal sum.
                if (item.SummC != null)
                {
                    sumComm = sumComm + item.SummC.Value;
                    if (item.SummS != null)
                    {
                        // For a row with principal, a null ScdeS is treated as 1 and so fails the
                        // "< 1" test. The amount is then added only when DateEnd is on or after
                        // ScriptState.ODDT. A null DateEnd becomes DateTime.MinValue and never
                        // passes the date test. Example: ScdeS 0, Nros 500, SummC 10 gives Nros
                        // 510 regardless of date.
                        if ((item.ScdeS ?? 1) < 1 || (item.DateEnd ?? DateTime.MinValue) >= ScriptState.ODDT)
                            item.Nros = (item.Nros ?? 0) + item.SummC.Value;
                    }
                    else if ((item.ScdeC ?? 0) < 0 || (item.DateEnd ?? DateTime.MinValue) >= ScriptState.ODDT)
                        item.Nros = (item.Nros ?? 0) + item.SummC.Value;
                }
                // Interest applies the same rule as commission, using ScdeP in place of ScdeC for
                // rows without principal. A row with both interest and commission can have both
                // added to Nros.
                if (item.SummP != null)
                {
                    sumPP = sumPP + item.SummP.Value;
                    if (item.SummS != null)
                    {
                        if ((item.ScdeS ?? 1) < 1 || (item.DateEnd ?? DateTime.MinValue) >= ScriptState.ODDT)
                            item.Nros = (item.Nros ?? 0) + item.SummP.Value;
                    }
                    else if ((item.ScdeP ?? 0) < 0 || (item.DateEnd ?? DateTime.MinValue) >= ScriptState.ODDT)
                        item.Nros = (item.Nros ?? 0) + item.SummP.Value;
                }
                if (item.SummS != null)
                    sumPD = sumPD + item.SummS.Value;
                // TotalSumToPay sums Nros after the adjustments above, so it includes the interest
                // and commission added to each row.
                if (item.Nros != null)
                    totalSumToPay = totalSumToPay + item.Nros.Value;
            }

            ResultSumDebt = sumPD; //сумма основного долга
            ResultSumPerc = sumPP; //сумма процентов
            ResultSumComm = sumComm; //сумма комиссии
            TotalSumToPay = totalSumToPay; //сумма к выплате в границах аналитики
            // TotalSum is the sum of the three category totals and does not depend on Nros.
            TotalSum = sumPD + sumPP + sumComm; //Итого по аналитике
        }

        /// <summary>
        /// Является ли бизнес операцией - ПРОЛОНГАЦИЯ, ПРОДЛЕНИЕ, ОТСРОЧКА
        /// </summary>
        /// <param name="bacp">Код бизнес операции</param>
        /// <returns>Является/не является бизнес операцией - ПРОЛОНГАЦИЯ, ПРОДЛЕНИЕ, ОТСРОЧКА</returns>
        private bool IsCreditOnlyAgree(decimal bacp)
        {
            // The comparison is an exact decimal equality, so only the codes 12, 18 and 19 return
            // true. A value such as 12.0m also matches.
            return (bacp == 12)
                || (bacp == 18)
                || (bacp == 19);
        }

        /// <summary>
        /// Процедура установки доступности полей при началию
        /// </summary>
        private void NoAutoRecount()
        {
            // The five calculation and recalculation buttons always end up in the same state,
            // which is the opposite of IsNoAutoRecount.
            if (IsNoAutoRecount)
            {
                IsEnabledCalcBut = false;
                IsEnabledRecalcProcCommBut = false;
                IsEnabledRecalcSumProcCommBut = false;
                IsEnabledRecalcProcBut = false;
                IsEnabledRecalcCommBut = false;
            }
            else
            {
                IsEnabledCalcBut = true;
                IsEnabledRecalcProcCommBut = true;
                IsEnabledRecalcSumProcCommBut = true;
                IsEnabledRecalcProcBut = true;
                IsEnabledRecalcCommBut = true;
            }
        }

        /// <summary>
        /// Отвечает за доступность контролов при отсрочке
        /// </summary>
        /// <param name="pPostpone">Госконтракт/обычный</param>
        private void PermissionPostpone(NumberWrapper pPostpone)
        {
            // A null wrapper or a value of 0 hides every postpone-related control and changes
            // nothing else.
            if (pPostpone.IsNull
                || (pPostpone.Value != null && pPostpone.Value.Value == 0))
            {
                IsVisiblePostponeGroupBox = false;
                IsVisibleMethodDistrPerc = false;
                IsVisiblePaymentDayCheckBox = false;
                IsVisiblePaymentDayTextBox = false;
                IsVisiblePaymentDayTextBlock = false;
            }
            else
            {
                // This guard returns when the wrapper is not null but holds no value, leaving all
                // flags unchanged. Its zero test cannot succeed here, because zero was handled
                // above.
                if ((pPostpone.Value == null) || (pPostpone.Value.Value == 0))
                    return;
                // Only value 2 locks the credit parameters, grid editing and principal grid
                // buttons. Any other nonzero value, such as 1, leaves every flag as it was.
                if (pPostpone.Value.Value == 2)
                {
                    IsEnabledSumCredit = false;
                    IsEnabledDateStartCredit = false;
                    IsEnabledSumFirstPerCheckBox = false;
                    IsEnabledExpirationDate = false;
                    IsEnabledNumPeriodsRepay = false;
                    IsEnabledSumPeriodPaying = false;
                    IsEnabledMaxIter = false;

                    IsCanEditSsudGraf = false;
                    IsCanEditPercGraf = false;
                    IsCanEditCommGraf = false;

                    IsEnabledSsudAddBut = false;
                    IsEnabledSsudDelBut = false;
                    IsEnabledSsudDelAllBut = false;
                    IsEnabledSsudDistrBut = false;
                }
            }
        }
        #endregion
    }
}
