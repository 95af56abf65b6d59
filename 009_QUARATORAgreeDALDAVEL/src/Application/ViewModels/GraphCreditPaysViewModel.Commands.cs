/*
 * Command handlers for editing the percent and commission repayment schedules of a credit
 * agreement, plus the ICommand properties the view binds to. The add handlers append a new row
 * tied to the agreement and loan-debt account, select it and flag the model as changed. The delete
 * handlers ask for confirmation, then remove only selected rows that are not Deleted and have a
 * negative Scde; the can-execute predicates apply the same test. The recalc handlers set ModeCalc
 * before calling OnCalcGrafCommand(2), and closing runs ClearMinusAgreeId in a save-provider
 * transaction before recording a user cancel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Agree.Agree;
using QUARATOR.Business;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Collection;
using QUARATOR.Client.DALDAVEL.Views;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.CoreActivities.Criteria;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
  internal partial class GraphCreditPaysViewModel : RBaseEditablePhaseViewModel
  {
    protected void OnPercentAddCommand()
    {
      // Type 1 marks a percent row; commission rows built in OnCommissionAddCommand use Type 2
      // with the same agreement and account.
      PercentTableRow newRow = new PercentTableRow()
      {
        New = true,
        Agid = this.CreditAgree.ID,
        AccountNumber = new decimal?(this.LoanDebtAccount.ID),
        Type = new int?(1)
      };
      this.RepayPercTableData.Add(newRow);
      // The notification uses the same collection instance, so bindings re-read RepayPercTableData
      // after the row is added.
      this.NotifyPropertyChanged<ObservableCollection<PercentTableRow>>(() => this.RepayPercTableData);
      this.IsEnabledPercDelBut = true;
      this.IsChanges(true);
      // The selection is replaced with only the new row, which Last finds because Add appends to
      // the end.
      this.SelectedPercRows.Clear();
      this.SelectedPercRows.Add(this.RepayPercTableData.Last<PercentTableRow>());
      this.NotifyPropertyChanged<ObservableCollectionAdv<object>>(() => this.SelectedPercRows);
    }

    protected void OnPercentDelCommand()
    {
      // No is the default button, and any answer other than Yes leaves the table untouched.
      if (MessageBox.Show("Удалить выделенные строки?", "Редактирование графика процентов", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes)
        return;
      // The matching rows are copied into a List first, so the removals don't run while the lazy
      // query over SelectedPercRows is still being enumerated.
      foreach (PercentTableRow percentTableRow in new List<PercentTableRow>(this.SelectedPercRows.Cast<PercentTableRow>().Where<PercentTableRow>(r =>
      {
        if (!r.Deleted)
        {
          int? scde = r.Scde;
          // Only a set, negative Scde qualifies: for example -1 passes, while 0 or null fail
          // because of the HasValue check.
          return scde.GetValueOrDefault() < 0 && scde.HasValue;
        }
        return false;
      })))
        this.RepayPercTableData.Remove(percentTableRow);
      decimal? fcnStatus = this.FcnStatus;
      // After removal the change flag is set only when FcnStatus equals 0; a null or non-zero
      // status leaves it as it was.
      if ((fcnStatus.GetValueOrDefault() == new decimal(0) ? 1 : 0) != 0 && fcnStatus.HasValue)
        this.IsChanges(true);
    }

    protected bool OnCanPercentDelCommand()
    {
      // Uses the same filter as OnPercentDelCommand, so the delete command is enabled only when a
      // removable row is selected; an empty selection gives false.
      return this.SelectedPercRows.Cast<PercentTableRow>().Any<PercentTableRow>(r =>
      {
        if (!r.Deleted)
        {
          int? scde = r.Scde;
          return scde.GetValueOrDefault() < 0 && scde.HasValue;
        }
        return false;
      });
    }

    protected void OnRecalcSumPercentCommand()
    {
      // ModeCalc 2 selects the percent recalculation; OnRecalcSumCommissionCommand sets 3, and
      // both pass 2 to OnCalcGrafCommand.
      this.ModeCalc = new int?(2);
      this.OnCalcGrafCommand(2);
    }

    protected void OnCommissionAddCommand()
    {
      PercentTableRow newRow = new PercentTableRow()
      {
        New = true,
        Agid = this.CreditAgree.ID,
        AccountNumber = new decimal?(this.LoanDebtAccount.ID),
        Type = new int?(2)
      };
      this.RepayCommTableData.Add(newRow);
      this.NotifyPropertyChanged<ObservableCollection<PercentTableRow>>(() => this.RepayCommTableData);
      this.IsEnabledCommDelBut = true;
      this.IsChanges(true);
      this.SelectedCommRows.Clear();
      this.SelectedCommRows.Add(this.RepayCommTableData.Last<PercentTableRow>());
      this.NotifyPropertyChanged<ObservableCollectionAdv<object>>(() => this.SelectedCommRows);
    }

    /// <summary>
    /// Mirrors OnPercentDelCommand for RepayCommTableData and SelectedCommRows, with its own dialog
    /// caption.
    /// </summary>
    protected void OnCommissionDelCommand()
    {
      if (MessageBox.Show("Удалить выделенные строки?", "Редактирование графика комиссии", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes)
        return;
      foreach (PercentTableRow percentTableRow in new List<PercentTableRow>(this.SelectedCommRows.Cast<PercentTableRow>().Where<PercentTableRow>(r =>
      {
        if (!r.Deleted)
        {
          int? scde = r.Scde;
          return scde.GetValueOrDefault() < 0 && scde.HasValue;
        }
        return false;
      })))
        this.RepayCommTableData.Remove(percentTableRow);
      decimal? fcnStatus = this.FcnStatus;
      // The change flag follows the same FcnStatus rule as the percent delete.
      if ((fcnStatus.GetValueOrDefault() == new decimal(0) ? 1 : 0) != 0 && fcnStatus.HasValue)
        this.IsChanges(true);
    }

    protected bool OnCanCommissionDelCommand()
    {
      return this.SelectedCommRows.Cast<PercentTableRow>().Any<PercentTableRow>(r =>
      {
        if (!r.Deleted)
        {
          int? scde = r.Scde;
          return scde.GetValueOrDefault() < 0 && scde.HasValue;
        }
        return false;
      });
    }

    protected void OnRecalcSumCommissionCommand()
    {
      this.ModeCalc = new int?(3);
      this.OnCalcGrafCommand(2);
    }

    protected override void OnCloseCommand()
    {
      // The provider comes from the shared pool and is disposed by the using block; the lock keeps
      // other code locked on it from using it during the transaction.
      using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
      {
        lock (provider)
        {
          try
          {
            provider.BeginTransaction(this.ScriptState);
            this.ClearMinusAgreeId(provider);
            provider.Commit();
          }
          catch
          {
            // Errors are shown before rollback, and the exception is swallowed, so closing still
            // goes ahead after a failed commit.
            this.ShowErrors(provider.ErrorCollection);
            provider.Rollback();
          }
        }
      }
      // Whatever the transaction outcome, the error collection ends up holding only USER_CANCEL
      // when the base close runs.
      this.ErrorCollection.Clear();
      this.ErrorCollection.Add(RError.USER_CANCEL);
      base.OnCloseCommand();
    }

    /// <summary>
    /// Each property getter builds a new RDelegateCommand, so every read returns a fresh command
    /// instance.
    /// </summary>
    public ICommand ShowSchemaPercentCommand => new RDelegateCommand(() => this.OnShowSchemaCommand(0));

    public ICommand ShowSchemaCommissionCommand => new RDelegateCommand(() => this.OnShowSchemaCommand(1));

    public ICommand GetAnnuityPaymentCommand => new RDelegateCommand(() => this.OnGetAnnuityPaymentCommand(0));

    public ICommand CalcGrafCommand => new RDelegateCommand(() => this.OnCalcGrafCommand(0));

    public ICommand ShowHistoryPostponeCommand => new RDelegateCommand(() => this.OnShowHistoryPostponeCommand());

    public ICommand SsudAddCommand => new RDelegateCommand(() => this.OnSsudAddCommand());

    public ICommand SsudDelCommand => new RDelegateCommand(() => this.OnSsudDelCommand());

    public ICommand SsudDelAllCommand => new RDelegateCommand(() => this.OnSsudDelAllCommand());

    public ICommand SsudDistributeCommand => new RDelegateCommand(() => this.OnSsudDistributeCommand());

    public ICommand RecalcPercCommGrafsCommand => new RDelegateCommand(() => this.OnRecalcPercCommGrafsCommand());

    public ICommand RecalcSumPercCommCommand => new RDelegateCommand(() => this.OnRecalcSumPercCommCommand());

    public ICommand PercentAddCommand => new RDelegateCommand(() => this.OnPercentAddCommand());

    /// <summary>
    /// The second delegate is the can-execute check, so the bound control follows
    /// OnCanPercentDelCommand.
    /// </summary>
    public ICommand PercentDelCommand => new RDelegateCommand(() => this.OnPercentDelCommand(), () => this.OnCanPercentDelCommand());

    public ICommand RecalcSumPercentCommand => new RDelegateCommand(() => this.OnRecalcSumPercentCommand());

    public ICommand CommissionAddCommand => new RDelegateCommand(() => this.OnCommissionAddCommand());

    /// <summary>
    /// Commission deletion is gated by OnCanCommissionDelCommand in the same way.
    /// </summary>
    public ICommand CommissionDelCommand => new RDelegateCommand(() => this.OnCommissionDelCommand(), () => this.OnCanCommissionDelCommand());

    public ICommand RecalcSumCommissionCommand => new RDelegateCommand(() => this.OnRecalcSumCommissionCommand());
  }
}
