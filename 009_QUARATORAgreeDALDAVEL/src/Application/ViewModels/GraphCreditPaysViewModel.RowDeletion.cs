/*
 * Schedule-editing helpers for the debt repayment view model. DeleteGrafRows asks the user whether
 * early-repaid periods after FirstExpd should be removed. If so, it folds their amounts into the
 * period ending on FirstExpd, keeping a backup of the affected rows in BackUpN46, and then removes
 * the rows from RepayDebtTableData before CalcSumSsud recalculates. IsChanges keeps the bChanges
 * flag and the OK button in opposite states.
 */
namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
  using System;
  using System.Linq;
  using System.Data;
  using System.Windows;
  using System.Windows.Media;
  using System.Windows.Controls;
  using System.Collections.Generic;
  using Collection;
  using Common;
  using Common.Events.EventDispatcher;
  using Constants;
  using Core;
  using Core.Controls;
  using Core.Enums;
  using Core.Services;
  using Business;
  using Interfaces.Events;
  using Helpers;
  using Dialogs;
  using Business.Agree;
  using Common.Attributes;
  using ViewModel.Core;
  using Utils;
  using EF.Enums;
  using Client.DALDAVEL;
  using ReportGeneration;
  using Business.BankOperation;
  using Business.BankTopology;
  using Business.ClientIdentifier;
  using Business.ClientRole;
  using Business.Controls.C1;
  using Business.Base;
  using Business.Legal;
  using Business.Money;
  using Business.Payment;
  using client;

  /// <summary>
  /// Модель представления "График погашения долга"
  /// </summary>
  internal partial class GraphCreditPaysViewModel : RBaseEditablePhaseViewModel
  {
    /// <summary>
    /// Получение даты предыдущего периода из строки по тегу &lt;PREVEXPD&gt; (формат ДДММГГГГ),
    /// если дата вне интервала Ovef..Dtex, то возвращается null
    /// </summary>
    private DateTime? GetPrevExpd(string str) {
      DateTime? out_var = null;
      if (str.Contains("<PREVEXPD>"))
      {
        var index = str.LastIndexOf("<PREVEXPD>");
        // The eight characters after the last tag are read as DDMMYYYY, so "15032020" gives day
        // 15, month 3, year 2020; fewer than eight characters, non-digits or an impossible date
        // make this method throw.
        var D = str.Substring(index + "<PREVEXPD>".Length, 8);
        var year = D.Substring(4);
        var month = D.Substring(2, 2);
        var day = D.Substring(0, 2);
        out_var = new DateTime(Convert.ToInt32(year), Convert.ToInt32(month), Convert.ToInt32(day));
        // && binds tighter than ||, so each bound is checked only when it is set, and a date
        // outside either set bound gives null.
        if (Ovef != null && out_var < Ovef || Dtex != null && out_var > Dtex)
        {
          out_var = null;
        }
      }
      return out_var;
    }

    private void ClearMinusAgreeId(IRSaveProvider provider) 
    {
      // The adapter receives the negated agreement id and is run against the caller's save
      // provider.
      var obj = new DeleteSchedRepaymentsAdapter(-CreditAgree.ID, -1, null);
      obj.Execute(provider);
    }

    /// <summary>
    /// Меняем признак изменения на форме и видимость кнопки OK
    /// </summary>
    /// <param name="param"></param>
    private void IsChanges(bool param)
    {
      // The OK button is enabled exactly when no change is pending.
      if (param)
      {
        bChanges = true;
        IsEnabledOkButton = false;
      }
      else
      {
        bChanges = false;
        IsEnabledOkButton = true;
      }
    }

    /// <summary>
    /// Удаление досрочных погашений (строк в графике) или всех строк в графике
    /// </summary>
    /// <param name="IsAllDel"> Удалить все?</param>
    private void DeleteGrafRows(bool IsAllDel)
    {
      bool IsDelRepayments = false;
      decimal sumNros = 0;
      decimal sumSum = 0;

      //Проверяем есть ли в выборочных строках - досрочное погашение
      var IsDebtRowExistInDeleted = RepayDebtTableData.Any(r => r.Deleted == false && (IsAllDel || SelectedDebtRows.Contains(r)) && FirstExpd != null && FirstExpd < r.DateEnd && (r.Scde == 1 || r.Scde == 0 && r.Nros < r.Sum));
      if(FirstExpd != null && (IsAllDel || IsDebtRowExistInDeleted))
      {
        string str = string.Concat("Вы хотите удалить досрочно погашеные периоды т.е. периоды дата завершения которых больше ", FirstExpd.Value.ToShortDateString(), ", их суммы будут прибавлены к периоду с датой завершения ", FirstExpd.Value.ToShortDateString(), "! Для сохранения дат в графике рекомендуется установить в поле <Дата начала расчёта графиков> вышеуказанную дату! Выполнить?");
        MessageBoxResult messageBoxResult = MessageBox.Show(str, "", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
        if (messageBoxResult == MessageBoxResult.Yes)
        {
          IsDelRepayments = true;
          // On confirmation, schedule calculation restarts from FirstExpd so the dates before it
          // are kept.
          DateStartCalcSchd = FirstExpd;
        }
      }

      if (IsDebtRowExistInDeleted)
      {
        // The confirmation flag is part of the filter, so if the user answers No both sums stay
        // zero and nothing is moved.
        foreach (var r in RepayDebtTableData.Where(r => r.Deleted == false && (IsAllDel || SelectedDebtRows.Contains(r)) &&
                                                        (IsDelRepayments == true && FirstExpd != null && FirstExpd < r.DateEnd &&
                                                         (r.Scde == 1 || r.Scde == 0 && r.Nros < r.Sum))))
        {

          sumNros = sumNros + (r.Sum ?? 0);
          sumSum = sumSum + (r.Nros ?? 0);
        }
      }

      if (FcnStatus == 0)
      {
        IsChanges(true);
      }

      // Amounts can only be moved if a live row ends exactly on FirstExpd; with nothing to move
      // the deletion goes ahead directly.
      if (sumNros > 0 && RepayDebtTableData.Any(r => r.Deleted == false && FirstExpd == r.DateEnd) || sumNros == 0)
      {
        if (sumNros > 0)
        {
          var rowDebt = RepayDebtTableData.First(r => r.Deleted == false &&  r.DateEnd == FirstExpd);

          BackUpN46.Clear();
          // Type 0 rows with the target's Begd (the target row itself and the early-repaid rows
          // after FirstExpd) are recorded before the amounts change.
          foreach (var item in RepayDebtTableData.Where(r => r.Deleted == false && r.Type == 0 && r.Begd == rowDebt.Begd && (r.DateEnd == rowDebt.DateEnd || r.DateEnd > FirstExpd && (r.Scde == 1 || r.Scde == 0 && r.Nros < r.Sum))))
          {
            BackUpN46.Add(item);
          }

          // For example, a target with Sum 100 and Nros 100 that absorbs rows totalling Sum 50 and
          // Nros 20 becomes Sum 150 and Nros 120; a null Sum or Nros on the target stays null.
          rowDebt.Sum = rowDebt.Sum + sumNros;
          rowDebt.Nros = rowDebt.Nros + sumSum;
          // A target that was Scde 1 and now carries Nros is switched to Scde 0, with its old
          // value kept in OldScde.
          if (rowDebt.Scde == 1 && rowDebt.Nros > 0)
          {
            rowDebt.OldScde = 1;
            rowDebt.Scde = 0;
            rowDebt.Color = Brushes.Black;
          }
        }

        // Работает на удаление сразу
        foreach (var r in new List<DebtTableRow>(RepayDebtTableData.Where(r => r.Deleted == false && (IsAllDel || SelectedDebtRows.Contains(r)) &&
                                                                                ((r.Scde < 1 && (r.Nros == r.Sum) ||
                                                                                  (IsDelRepayments == true && FirstExpd != null && FirstExpd < r.DateEnd && (r.Scde == 1 || r.Scde == 0 && r.Nros < r.Sum)) ||
                                                                                  r.New == true && (r.DateEnd == null || r.Begd == null || r.Type == null || r.Agid == 0))))))
        {
          // удаляет сразу в массиве, чтобы на при сохранении не удалялись
            RepayDebtTableData.Remove(r);
        }

        // Sums are recalculated only after every removal is done.
        CalcSumSsud();

      }
      else
      {
        // Nothing has been removed at this point, but the change flag set above remains.
        MessageBox.Show("Невозможно распределить сумму досрочного погашения в графике." +
                        " Удаление досрочно погашенных или частично погашенных периодов невозможно.", "Ошибка",
                                    MessageBoxButton.OK, MessageBoxImage.Hand,
                                    MessageBoxResult.OK);

        return;
      }

    }

  }
}
