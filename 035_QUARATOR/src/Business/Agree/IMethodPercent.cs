/*
 * A named object whose settings can all be read and written: a description, Decimal terms and
 * threshold values, Boolean switches and two String fields.
 */
using System;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Agree
{
    public interface IMethodPercent : IObject, IName
    {
        /// <summary>
        /// A text field separate from the name that IName supplies.
        /// </summary>
        String Descr { get; set; }

        Decimal Terms { get; set; }
        Boolean PlanTermsAgreement { get; set; }
        Boolean AgreementAmount { get; set; }
        Boolean CurrentAccountBalance { get; set; }
        Boolean PeriodBalanceAccount { get; set; }

        Boolean SeparateRateInitPayment { get; set; }
        Boolean ThresholdInterestPeriod { get; set; }
        Boolean FoldInterestPeriod { get; set; }
        Boolean CurrentTermAgreement { get; set; }
        
        Decimal TreshSum { get; set; }
        Decimal TreshPeriod { get; set; }

        /// <summary>
        /// These two are Strings, unlike the Decimal TreshSum and TreshPeriod.
        /// </summary>
        String CompSum { get; set; }
        String InterestSum { get; set; }

        Decimal InterestPeriod { get; set; }
    }
}
