/*
 * Partial view-model code for a credit payment schedule screen. It checks postponement and
 * date-shift entries against product limits, shows or hides screen controls, and saves schedule
 * and attribute data. ValidatePostpone gets the limits from ValidatePostponeAdapter, counts
 * schedule periods with GetPeriodsCount, and adds an RError or RWarning to ErrorCollection
 * depending on each configured error level. VirtOnSave clears data, recalculates the schedule
 * through CalcGraf and then calls the base save. SaveMain and SavePercComm delete the stored
 * schedule with DeleteSchedRepaymentsAdapter and then write StreamRepayment rows; a negative
 * agreement ID marks a new agreement.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.ViewModel.Core;
using QUARATOR.Common;
using QUARATOR.XamlControls;
using QUARATOR.Controls;
using QUARATOR.Core;
using QUARATOR.AddInfo;
using QUARATOR.Business.Core;
using QUARATOR.Operation;
using QUARATOR.Agree.Agree;
using QUARATOR.Actor;
using QUARATOR.Business.TypeManager;
using QUARATOR.SecurityCode;
using QUARATOR.Queue;
using QUARATOR.Financial;
using QUARATOR.Accounting;
using QUARATOR.Agree;
using QUARATOR.BankProduct;
using QUARATOR.Controls.DisplayFilters;
using QUARATOR.Client.DALDAVEL.Manager;
using QUARATOR.Business.SecurityManager;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    internal partial class GraphCreditPaysViewModel : RBaseEditablePhaseViewModel
    {
        #region Services Methods

        /// <summary>
        /// Метод возвр кол-во переносов, даты которых больше указанной либо до даты опертдня
        /// </summary>
        /// <param name="date">Указанная дата</param>
        private decimal GetPeriodsCount(DateTime? date)
        {
            // The count is decimal so it can be compared directly with the limits Ppl2 to Ppl5. It
            // stays 0 when date is null or not before OPDT.
            var count = 0m;
            // Example: date is Jan 10, OPDT is Apr 10, and live rows end on Jan 10, Feb 10, Mar
            // 10, Apr 10 and May 10. The result is 3 (Feb, Mar, Apr), because Jan 10 fails the
            // strict test and May 10 is after OPDT.
            if (date != null && ScriptState.OPDT > (DateTime)date)
            {
                foreach (var r in RepayDebtTableData.Where(r => !r.Deleted))
                {
                    // The lower bound is exclusive and the upper bound (OPDT) is inclusive. Rows
                    // marked Deleted were already filtered out.
                    if (r.DateEnd > date && r.DateEnd <= ScriptState.OPDT) count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Метод проверяет введенные пользователем значения на выполнение требований НФ
        /// </summary>
        private void ValidatePostpone()
        {
            //значение Способа распределения процентов по переносу
            Incdpp = (MethodDistributePerc != null && MethodDistributePerc.Value != null) ? MethodDistributePerc.Value.ToString() : String.Empty;
            // Agreement type 109 selects product ID 180 and every other type selects 170. The
            // adapter uses this ID together with BankProduct.ID to find the limits.
            decimal productId = CreditAgree.TypeID == 109 ? 180 : 170;

            //получение НФ
            var instance = new ValidatePostponeAdapter(productId, BankProduct.ID);
            // Execute must run before Ppl0 to Ppl5 are read. A null limit skips its check, and for
            // Ppl2 to Ppl5 so does a zero or negative limit.
            instance.Execute();

            //проверка переносов на наличие общей суммы
            if (Rrpp > 0)
            {
                // Ppl0 is compared against both Prpp and Rrpp, and either one exceeding it
                // triggers the check. The four respite checks in this block run only when Rrpp is
                // positive.
                if (instance.Ppl0 != null &&
                    (Prpp > instance.Ppl0 || Rrpp > instance.Ppl0))
                {
                    // The error level is looked up by code. If no level is configured nothing is
                    // added. Strong adds an RError, Weak adds an RWarning, and any other level
                    // adds nothing. The message is built from BankProduct.ID.
                    var errLevel = RFunctionalityErrorLevelCollectionPull.Get(RFunctionalityTypes.CreditAgree, "RESPITE_MAX_PERIODS_QNTY");
                    if (errLevel != null)
                    {
                        if (errLevel.ErrorLevel == RFunctionalityErrorLevels.Strong)
                            ErrorCollection.Add(
                                new RError("Text",
                                           errLevel.GetErrorMessage(
                                               BankProduct.ID.
                                                   ToString())));
                        else if (errLevel.ErrorLevel == RFunctionalityErrorLevels.Weak)
                            ErrorCollection.Add(
                                new RWarning("Text",
                                             errLevel.GetErrorMessage(
                                                 BankProduct.ID.
                                                     ToString())));
                    }
                }

                //проверка переносов на наличие хотя бы 1 переноса
                if (instance.Ppl1 != null && (Prpp > instance.Ppl1 || Rrpp > instance.Ppl1))
                {
                    // Same pattern as the Ppl0 check, but against Ppl1 and with its own error
                    // code.
                    var errLevel = RFunctionalityErrorLevelCollectionPull.Get(RFunctionalityTypes.CreditAgree, "RESPITE_MAX_PERIODS_QNTY_ARR");
                    if (errLevel != null)
                    {
                        if (errLevel.ErrorLevel == RFunctionalityErrorLevels.Strong)
                            ErrorCollection.Add(
                                new RError("Text",
                                           errLevel.GetErrorMessage(
                                               BankProduct.ID.
                                                   ToString())));
                        else if (errLevel.ErrorLevel == RFunctionalityErrorLevels.Weak)
                            ErrorCollection.Add(
                                new RWarning("Text",
                                             errLevel.GetErrorMessage(
                                                 BankProduct.ID.
                                                     ToString())));
                    }
                }

                //проверка интервала времени между окончанием предыдущего переноса и началом следующего
                if (instance.Ppl2 != null && instance.Ppl2 > 0 && instance.Ppl2 < GetPeriodsCount(PostponeData.Ppd0))
                {
                    // The check fires when more periods have ended since PostponeData.Ppd0 than
                    // Ppl2 allows. Example: Ppl2 = 3 and 4 counted periods gives 3 < 4, so it is
                    // reported.
                    var errLevel = RFunctionalityErrorLevelCollectionPull.Get(RFunctionalityTypes.CreditAgree, "RESPITE_MIN_INTERVAL");
                    if (errLevel != null)
                    {
                        if (errLevel.ErrorLevel == RFunctionalityErrorLevels.Strong)
                            ErrorCollection.Add(
                                new RError("Text",
                                           errLevel.GetErrorMessage(
                                               BankProduct.ID.
                                                   ToString())));
                        else if (errLevel.ErrorLevel == RFunctionalityErrorLevels.Weak)
                            ErrorCollection.Add(
                                new RWarning("Text",
                                             errLevel.GetErrorMessage(
                                                 BankProduct.ID.
                                                     ToString())));
                    }
                }

                //проверка интервала начала первого переноса после выдачи основного долга
                if (instance.Ppl3 != null && instance.Ppl3 > 0 && instance.Ppl3 < GetPeriodsCount(CreditAgree.AgreeActivateDate))
                {
                    // Counts periods from the agreement activation date instead of Ppd0, against
                    // Ppl3.
                    var errLevel = RFunctionalityErrorLevelCollectionPull.Get(RFunctionalityTypes.CreditAgree, "RESPITE_INITIAL_INTERVAL");
                    if (errLevel != null)
                    {
                        if (errLevel.ErrorLevel == RFunctionalityErrorLevels.Strong)
                            ErrorCollection.Add(
                                new RError("Text",
                                           errLevel.GetErrorMessage(
                                               BankProduct.ID.
                                                   ToString())));
                        else if (errLevel.ErrorLevel == RFunctionalityErrorLevels.Weak)
                            ErrorCollection.Add(
                                new RWarning("Text",
                                             errLevel.GetErrorMessage(
                                                 BankProduct.ID.
                                                     ToString())));
                    }
                }
            }

            //для графика гашения долга по кредиту
            if (Day > 0)
            {
                //интервал времени с прошлого переноса даты гашения долга по кредиту
                if (instance.Ppl4 != null && instance.Ppl4 > 0 && instance.Ppl4 < GetPeriodsCount(PostponeData.Ppd3))
                {
                    // The date-shift checks run only when Day is positive and do not depend on
                    // Rrpp. Here periods are counted from PostponeData.Ppd3 and compared with
                    // Ppl4.
                    var errLevel = RFunctionalityErrorLevelCollectionPull.Get(RFunctionalityTypes.CreditAgree, "DATESHIFT_MIN_INTERVAL");
                    if (errLevel != null)
                    {
                        if (errLevel.ErrorLevel == RFunctionalityErrorLevels.Strong)
                            ErrorCollection.Add(
                                new RError("Text",
                                           errLevel.GetErrorMessage(
                                               BankProduct.ID.
                                                   ToString())));
                        else if (errLevel.ErrorLevel == RFunctionalityErrorLevels.Weak)
                            ErrorCollection.Add(
                                new RWarning("Text",
                                             errLevel.GetErrorMessage(
                                                 BankProduct.ID.
                                                     ToString())));
                    }
                }

                //проверка первого переноса даты гашения долга по кредиту после выдачи основного долга
                if (instance.Ppl5 != null && instance.Ppl5 > 0 && instance.Ppl5 < GetPeriodsCount(CreditAgree.AgreeActivateDate))
                {
                    // Counts from AgreeActivateDate as the Ppl3 check does, but against the Ppl5
                    // limit.
                    var errLevel = RFunctionalityErrorLevelCollectionPull.Get(RFunctionalityTypes.CreditAgree, "DATESHIFT_INITIAL_INTERVAL");
                    if (errLevel != null)
                    {
                        if (errLevel.ErrorLevel == RFunctionalityErrorLevels.Strong)
                        {
                            ErrorCollection.Add(
                                new RError("Text",
                                           errLevel.GetErrorMessage(
                                               BankProduct.ID.
                                                   ToString())));
                            // A strong error ends the method here. This is the final check, so
                            // results added earlier stay in ErrorCollection.
                            return;
                        }

                        // Reached only when the level is not Strong, because of the return above,
                        // so it acts as an else-if.
                        if (errLevel.ErrorLevel == RFunctionalityErrorLevels.Weak)
                            ErrorCollection.Add(
                                new RWarning("Text",
                                             errLevel.GetErrorMessage(
                                                 BankProduct.ID.
                                                     ToString())));
                    }
                }
            }
        }

        /// <summary>
        /// Метод устанавливает отображение кнопок редактирования статуса, исполнения
        /// </summary>
        private void PermissionStatus(NumberWrapper pStatus)
        {
            // The first operand already requires a non-null status, so the test amounts to a
            // non-null, non-zero value. A null status hides the button, 0 hides it, and 3 shows
            // it.
            if (!pStatus.IsNull && (pStatus.IsNull || pStatus.Value != 0))
            {
                IsVisibleEditStatusSsud = true;
                return;
            }

            IsVisibleEditStatusSsud = false;
        }

        /// <summary>
        /// Метод скрывает контролы, которые не нужны при расчете графиков платежей по овердрафту
        /// </summary>
        private void HideSomeContentForOverdraft()
        {
            // Only turns flags off. Nothing in this method turns them back on.
            IsVisibleCalcBut = false;
            IsVisibleRecalcProcCommBut = false;
            IsVisibleRecalcSumProcCommBut = false;
            IsVisibleForFirstPerGroupBox = false;
            IsVisiblePostponeGroupBox = false;
            IsVisiblePostponementInfo = false;
            IsVisibleHistoryPostpone = false;
            IsVisibleAnnuityPaymentBut = false;
            IsVisibleMethodDistrPerc = false;
            IsVisibleResultsInfoGroupBox = false;

            //убираем возможность указывать день гашения
            IsVisiblePaymentDayCheckBox = false;
            // The payment-day checkbox, textbox and caption are hidden together, so no part of the
            // day input stays visible.
            IsVisiblePaymentDayTextBox = false;
            IsVisiblePaymentDayTextBlock = false;
        }
        #endregion

        #region Save
        /// <summary>
        /// Cleanup and recalculation both get the same provider, and both run before
        /// base.VirtOnSave.
        /// </summary>
        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            //произвести очистку перед сохранением
            ClearMinusAgreeId(provider);

            //выполняется перерасчет графика
            CalcGraf(1,provider);
            // The base save runs last, after the recalculated schedule has been produced.
            base.VirtOnSave(provider, okCommandParam);
        }

        /// <summary>
        /// Сохраняет основной долг для виртуального/фактического договора
        /// </summary>
        private void SaveMain(decimal pAgid, IRSaveProvider provider)
        {
            // Type 0 marks main-debt rows. SavePercComm writes type 1 from the interest table and
            // type 2 from the commission table.
            const int valueType = 0;
            // A negative ID flags a new agreement, and Math.Abs recovers the real ID. Example:
            // -1234 gives isNew = true and agId = 1234.
            bool isNew = pAgid < 0;
            decimal agId = Math.Abs(pAgid);

            //для виртуальных договоров график удаляется на статусе 0 либо 1
            //для фактических договоров график удаляется только на статусе 0
            if (isNew || (FcnStatus != null && FcnStatus == 1))
            {
                // New agreements, and agreements with FcnStatus 1, use deletion mode 0. Other
                // agreements use mode 1.
                var adapterDel = new DeleteSchedRepaymentsAdapter(agId, 0, valueType);
                adapterDel.Execute(provider);
            }
            else
            {
                //удаление действующего графика
                var adapterDel = new DeleteSchedRepaymentsAdapter(agId, 1, valueType);
                adapterDel.Execute(provider);
            }

            // Writes non-deleted rows that belong to a new agreement, have status below 1, or had
            // OldScde 0. When FcnStatus is 1, every non-deleted row is written. For non-overdraft
            // rows without a positive OldScde, StartingDate takes DateStartingCredit instead of
            // the row's Begd.
            foreach (var item in RepayDebtTableData.Where(r => !r.Deleted && (r.Agid < 0 || r.Scde < 1 || r.OldScde == 0 || (FcnStatus == 1))))
            {
                //создаем новую запись в истории графика и копируем в нее значения
                var row = new StreamRepayment
                {
                    New = true,
                    AgreementId = agId,
                    AccountNumber = LoanDebtAccount.ID,
                    //для изменения даты перед наступлением просрочки
                    StartingDate = !CreditProduct.IsOverdraft && !(item.OldScde > 0) ? DateStartingCredit : item.Begd,
                    SumDebt = (item.Sum ?? 0) / CRCF,
                    PermissionDate = item.Perd,
                    ExpirationDate = item.DateEnd,
                    Type = valueType,
                    FixationDate = item.Fixd,
                    SourceId = 0,
                    FileId = ScriptState.OPID,
                    IdOperationDocument = item.Seid
                };

                // When Nros is null, the unpaid amount copies SumDebt, which is already divided by
                // CRCF. Example: Sum 1000 and CRCF 100 give SumDebt 10 and UnpaidSumDebt 10.
                row.UnpaidSumDebt = item.Nros != null ? item.Nros / CRCF : row.SumDebt;
                row.LastRepaymentDate = null;
                // The status depends on whether the agreement is new and whether IsCreditRealize
                // is set. If the credit is not realized, the status is -1.
                if (!isNew && IsCreditRealize)
                {
                    // On an existing realized agreement, a fully paid row (Nros 0) with status
                    // below 1 that ended before ODDT gets status 1, with ODDT as its last
                    // repayment date.
                    if (item.Scde < 1 && item.Nros == 0 && item.DateEnd < ScriptState.ODDT)
                    {
                        row.StatusCode = 1;
                        row.LastRepaymentDate = ScriptState.ODDT;
                    }
                    else
                    {
                        // With FcnStatus 1, a positive stored status and its Lrpd are kept.
                        // Otherwise the status resets to 0 and no repayment date is set.
                        if (FcnStatus == 1)
                        {
                            row.StatusCode = item.Scde > 0 ? item.Scde : 0;
                            row.LastRepaymentDate = item.Lrpd;
                        }
                        else
                            row.StatusCode = 0;
                    }
                }
                else if (isNew && IsCreditRealize)
                {
                    // On a new realized agreement, the row's status is kept only when it is at
                    // least 1 and OldScde is not 0. Otherwise it becomes 0.
                    if (item.Scde < 1 || item.OldScde == 0)
                        row.StatusCode = 0;
                    else
                        row.StatusCode = item.Scde;
                }
                else
                    row.StatusCode = -1;

                // A status-2 row with nothing unpaid but a positive Overdue takes its unpaid
                // amount from Overdue divided by CRCF. Example: Overdue 500 and CRCF 1 give 500.
                if (row.StatusCode == 2 && row.UnpaidSumDebt == 0 && item.Overdue > 0)
                    row.UnpaidSumDebt = (item.Overdue ?? 0) / CRCF;

                // If a save fails, the user sees the row's type, period and agreement. The
                // exception is then rethrown, so the loop and the surrounding save stop at that
                // row.
                try
                {
                    row.Save(provider);
                }
                catch
                {
                    MessageBox.Show($"Ошибка при попытке сохранить запись графика с типом {row.Type} для периода {row.StartingDate:d}-{row.ExpirationDate:d} для договора {row.AgreementId}", "", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                    throw;
                }
            }
        }

        /// <summary>
        /// Сохраняет график процентов либо комиссий для виртуального/фактического договора
        /// </summary>
        private void SavePercComm(decimal pAgid, int pType, IRSaveProvider provider)
        {
            // pType 1 writes interest rows and pType 2 writes commission rows. Any other value
            // still runs the deletion but writes nothing.
            var valueType = pType;
            bool isNew = pAgid < 0;
            var agId = Math.Abs(pAgid);

            //для виртуальных договоров график удаляется на статусе 0 либо 1
            //для фактических договоров график удаляется только на статусе 0
            if (isNew || (FcnStatus != null && FcnStatus == 1))
            {
                // Same deletion choice as SaveMain, except existing agreements use mode 2 instead
                // of mode 1.
                var adapterDel = new DeleteSchedRepaymentsAdapter(agId, 0, valueType);
                adapterDel.Execute(provider);
            }
            else
            {
                //удаление действующего графика
                var adapterDel = new DeleteSchedRepaymentsAdapter(agId, 2, valueType);
                adapterDel.Execute(provider);
            }

            if (pType == 1)
            {
                // Interest rows are rewritten when the agreement is new, the status is negative,
                // FcnStatus is 1, or the end date moved from OldDateEnd. The unpaid amount is the
                // full sum, and the start and fixation dates both take Perd.
                foreach (var item in RepayPercTableData.Where(r => !r.Deleted && (r.Agid < 0 || r.Scde < 0 || FcnStatus == 1 || r.DateEnd != r.OldDateEnd)))
                {
                    //создаем новую запись в истории графика и копируем в нее значения
                    var row = new StreamRepayment
                    {
                        New = true,
                        AgreementId = agId,
                        AccountNumber = LoanDebtAccount.ID,
                        StartingDate = item.Perd,
                        SumDebt = (item.Sum ?? 0) / CRCF,
                        PermissionDate = item.Perd,
                        ExpirationDate = item.DateEnd,
                        StatusCode = item.Scde,
                        Type = valueType,
                        UnpaidSumDebt = (item.Sum ?? 0) / CRCF,
                        FixationDate = item.Perd,
                        SourceId = 0,
                        FileId = ScriptState.OPID
                    };

                    // When a status-0 row's end date changed, a mode-3 deletion receives
                    // OldDateEnd before the new row is saved.
                    if (item.DateEnd != item.OldDateEnd && item.Scde == 0)
                    {
                        var adapterDel = new DeleteSchedRepaymentsAdapter(agId, 3, valueType, item.OldDateEnd);
                        adapterDel.Execute(provider);
                    }

                    // Same handling as in SaveMain: show the failing row, then rethrow.
                    try
                    {
                        row.Save(provider);
                    }
                    catch
                    {
                        MessageBox.Show($"Ошибка при попытке сохранить запись графика с типом {row.Type} для периода {row.StartingDate:d}-{row.ExpirationDate:d} для договора {row.AgreementId}", "", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                        throw;
                    }
                }
            }
            else if (pType == 2)
            {
                // Unlike interest rows, commission rows are not rewritten just because their end
                // date changed.
                foreach (var item in RepayCommTableData.Where(r => !r.Deleted && (r.Agid < 0 || r.Scde < 0 || FcnStatus == 1)))
                {
                    //создаем новую запись в истории графика и копируем в нее значения
                    var row = new StreamRepayment
                    {
                        New = true,
                        AgreementId = agId,
                        AccountNumber = LoanDebtAccount.ID,
                        StartingDate = item.Perd,
                        SumDebt = (item.Sum ?? 0) / CRCF,
                        PermissionDate = item.Perd,
                        ExpirationDate = item.DateEnd,
                        StatusCode = item.Scde,
                        Type = valueType,
                        UnpaidSumDebt = (item.Sum ?? 0) / CRCF,
                        FixationDate = item.Perd,
                        SourceId = 0,
                        FileId = ScriptState.OPID
                    };

                    // Same handling as the other schedule saves: show the failing row, then
                    // rethrow.
                    try
                    {
                        row.Save(provider);
                    }
                    catch
                    {
                        MessageBox.Show($"Ошибка при попытке сохранить запись графика с типом {row.Type} для периода {row.StartingDate:d}-{row.ExpirationDate:d} для договора {row.AgreementId}", "", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                        throw;
                    }
                }
            }

        }

        /// <summary>
        /// Сохраняет значение атрибута К12-"Способ распределения процентов, начисленных за сроки переносов исполнения обязательств по договору"
        /// (кодовое обозначение атрибута – INCDPP)
        /// </summary>
        /// <param name="provider">Объект, контролирующий saveобъект</param>
        private void SaveIncdPp(IRSaveProvider provider)
        {
            //если способ распределения процентов не пустой и был изменен, то обновляем его значение
            if (MethodDistributePerc != null &&
                MethodDistributePerc != OrigMethodDistributePerc)
            {
                // Saved only when a value is chosen and it differs from OrigMethodDistributePerc.
                // Attribute 11 is used for agreement type 109, and attribute 25 otherwise.
                var attr = CreditAgree.AddInfo.Find(_typeIdAgree == 109 ? 11 : 25);
                attr.Value = MethodDistributePerc.Value;
                attr.Save(provider);
                // CreditAgree is registered in the provider's history objects after its attribute
                // is saved.
                provider.HistoryObjects.Add(CreditAgree);
            }
        }

        /// <summary>
        /// Сохраняет значение аннуитетного платежа
        /// </summary>
        private void SaveAnnuitetInfo(IRSaveProvider provider)
        {
            // Written only when the payment is positive and differs from PostponeData.Ppn4. If the
            // attribute is not found, nothing is saved.
            if (AnnuityPayment > 0 && PostponeData.Ppn4 != AnnuityPayment)
            {
                var attr = CreditAgree.AddInfo.FindByConstantName(AttributeSystemName.AnnuityPayment.ToString());
                if (attr != null)
                {
                    attr.Value = AnnuityPayment;
                    attr.Save(provider);
                    provider.HistoryObjects.Add(CreditAgree);
                }
            }

            // Same rule for the deferred-interest annuity, compared with Ppn5.
            if (AnnuityPaymentDefInt > 0 && PostponeData.Ppn5 != AnnuityPaymentDefInt)
            {
                var attr = CreditAgree.AddInfo.FindByConstantName(AttributeSystemName.AnnuityPaymentDefInt.ToString());
                if (attr != null)
                {
                    attr.Value = AnnuityPaymentDefInt;
                    attr.Save(provider);
                    // If both annuity values change, CreditAgree is added to HistoryObjects twice.
                    provider.HistoryObjects.Add(CreditAgree);
                }
            }
        }

        #endregion
    }
}
