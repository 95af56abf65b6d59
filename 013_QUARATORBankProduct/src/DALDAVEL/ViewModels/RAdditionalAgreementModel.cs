/*
 * Lists the choices for additional agreement settings: the annuity payment formula, the starting
 * point of interest calculation and the period a repayment tariff covers. Each member carries a
 * DisplayString attribute with the Russian text shown for it.
 */
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.BankProduct.DALDAVEL.Base;
using QUARATOR.Common;
using QUARATOR.ViewModel.Core;
using QUARATOR.TypeManager.Extended;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Core.StringFilter;
using QUARATOR.Organizations;
using QUARATOR.BankProductServices.ProductOptions;
using QUARATOR.Core.TypeManager;
using QUARATOR.BankProduct.DocImport.DAC;
using QUARATOR.BankProduct.ProductOptions;
using QUARATOR.AccountPlan;
using QUARATOR.Financial.TurnOver;

namespace QUARATOR.BankProduct.DALDAVEL.ViewModels
{
    /// <summary>
    /// The first three formulas differ in which of the first and last payments are not annuity
    /// payments. None is a separate entry whose text says it is not chosen.
    /// </summary>
    public enum RAnnuityFormulaTypes
    {
        [QUARATOR.ViewModel.Core.DisplayString("Стандартная, все платежи аннуитетные")]
        Standard,
        [QUARATOR.ViewModel.Core.DisplayString("Первый платеж не аннуитетные, остальные аннуитетные")]
        FirstPaymentNotAnnuity,
        [QUARATOR.ViewModel.Core.DisplayString("Первый и последний платежи не аннуитетные, остальные аннуитетные")]
        FirstAndLastPaymentNotAnnuity,
        [QUARATOR.ViewModel.Core.DisplayString("<Не выбирается>")]
        None,
    }

    /// <summary>
    /// Interest is counted either from the agreement's effective date or from the last interest
    /// payment.
    /// </summary>
    public enum RCalcInterestStartType
    {
        [QUARATOR.ViewModel.Core.DisplayString("Расчёт от начала действия договора")]
        FromAgreeEffectiveDate,
        [QUARATOR.ViewModel.Core.DisplayString("Расчёт от последней уплаты")]
        FromLastInterestPayment
    }

    /// <summary>
    /// The tariff covers either the whole agreement term or a separately defined period.
    /// </summary>
    public enum RPeriodOfRepaymentTariffTypes
    {
        [QUARATOR.ViewModel.Core.DisplayString("Весь срок договора")]
        AgreeDuration,
        [QUARATOR.ViewModel.Core.DisplayString("Определен периодом")]
        Period
    }
}
