/*
 * Opens viewers for the interest or commission accrual schemes and fills the periodic payment sum
 * from the agreement's annuity attributes. The schema command builds a
 * SchemaAccrualsPercentActivity from the stored schema id and starts it under the current visual
 * activity. The annuity command first reads two annuity attributes from CreditAgree into
 * AnnuityPayment and AnnuityPaymentDefInt. In mode 0 it then multiplies the first positive one by
 * CRCF into SumPeriodPaying.
 */
using System;
using QUARATOR.Utils;
using QUARATOR.TypeManager;
using QUARATOR.Data.Sql;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Business;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Agree;
using QUARATOR.Business.TypeManager;
using QUARATOR.Activity;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Agree.Activities;
using QUARATOR.Agree.DALDAVEL.Activities;
using QUARATOR.Agree.BusinessObjects;
using QUARATOR.Agree.BusinessLogic;
using QUARATOR.Money.BusinessObjects;
using QUARATOR.Money.BusinessLogic;
using QUARATOR.Interfaces;
using QUARATOR.BankTopology.BusinessObjects;
using QUARATOR.BankTopology.BusinessLogic;
using QUARATOR.Interfaces.Agree.BusinessObjects;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
  internal partial class GraphCreditPaysViewModel : RBaseEditablePhaseViewModel
  {
    #region Объявления свойств

    /// <summary>
    /// Действие на форме представления для вывода схемы начисления комиссии
    /// </summary>
    public SchemaAccrualsPercentActivity SchemaCommissionActivity { get; set; }


    /// <summary>
    /// Аннуитет
    /// </summary>
    protected decimal? AnnuityPayment { get; set; }


    /// <summary>
    /// Аннутет по умолчанию
    /// </summary>
    protected decimal? AnnuityPaymentDefInt { get; set; }



    #endregion

    #region Команда вывода схем начисления % и комиссии

    /// <summary>
    /// Вывести схему начисления процентов или комиссии
    /// </summary>
    /// <param name="mode">0 - Проценты, 1 - Комиссия</param>
    protected void OnShowSchemaCommand(int mode)
    {
      // Mode 0 uses _idSchemaPercent and keeps the activity in SchemaPercentActivity, mode 1 uses
      // _idSchemaCommission; any other mode does nothing.
      if (mode == 0)
      {
        // The first wrapper is always 0 here; only the second carries the schema id.
        SchemaPercentActivity = new SchemaAccrualsPercentActivity(this.ScriptState, new NumberWrapper(0m), new NumberWrapper(_idSchemaPercent));
        QUARATOR.Activity.Core.ActivityParameters parm = new ActivityParameters();
        SchemaPercentActivity.Start(parm, this.Activity as IVisualActivity, "Просмотр схемы начисления процентов");
      }
      else if (mode == 1)
      {
        SchemaCommissionActivity = new SchemaAccrualsPercentActivity(this.ScriptState, new NumberWrapper(0m), new NumberWrapper(_idSchemaCommission));
        QUARATOR.Activity.Core.ActivityParameters parm = new ActivityParameters();
        SchemaCommissionActivity.Start(parm, Activity as IVisualActivity, "Просмотр схемы начисления комиссии");
      }
    }


    /// <summary>
    /// Получить аннуитет по договору
    /// </summary>
    /// <param name="mode">0 - Аннуитет, 1 - Аннуитет по умолчанию</param>
    protected void OnGetAnnuityPaymentCommand(int mode)
    {
      decimal pay = 0m;
      IAttributeValue rAnnuityPayment = null;
      try
      {
        // Any exception from the lookup is swallowed, leaving AnnuityPayment as it was.
        rAnnuityPayment = CreditAgree[AttributeSystemName.AMOUNT_OF_ANNUITY_PAYMENT];
        if (rAnnuityPayment != null && !rAnnuityPayment.IsEmpty)
        {
          // The value is parsed through its string form; an unparsable, zero or negative value
          // leaves the property unchanged rather than cleared, so a value from an earlier call
          // stays.
          if (Decimal.TryParse(rAnnuityPayment.Value.ToString(), out pay))
            if (pay > 0) AnnuityPayment = pay;
        }
      }
      catch { rAnnuityPayment = null; }
      IAttributeValue rAnnuityPaymentDefInt;
      try
      {
        // Same handling for the deferred-interest annuity; pay is reused from the previous parse.
        rAnnuityPaymentDefInt = CreditAgree[AttributeSystemName.AMOUNT_OF_ANNUITY_PAYMENT_WITH_DEFERRED_INTEREST];
        if (rAnnuityPaymentDefInt != null && !rAnnuityPaymentDefInt.IsEmpty)
        {
          if (Decimal.TryParse(rAnnuityPaymentDefInt.Value.ToString(), out pay))
            if (pay > 0) AnnuityPaymentDefInt = pay;
        }
      }
      catch { rAnnuityPaymentDefInt = null; }

      // Both properties are refreshed on every call; a mode other than 0 only refreshes them.
      if (mode == 0)
      {
        // A null property compares false and falls through; the regular annuity wins, e.g.
        // AnnuityPayment 1000 with CRCF 2 gives SumPeriodPaying 2000.
        if (AnnuityPayment > 0 && AnnuityPayment != null)
        {
          SumPeriodPaying = AnnuityPayment * CRCF;
        }
        else if (AnnuityPaymentDefInt > 0 && AnnuityPaymentDefInt != null)
        {
          // Fallback when only the deferred-interest annuity is positive; if neither is, a message
          // box reports the missing value.
          SumPeriodPaying = AnnuityPaymentDefInt * CRCF;
        }
        else System.Windows.MessageBox.Show("В дополнительной информации по договору не задано значение аннуитета!", "Значение отсутствует", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
      }
    }
    #endregion
  }
}
