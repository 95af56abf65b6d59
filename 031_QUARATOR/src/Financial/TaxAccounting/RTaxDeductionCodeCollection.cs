/*
 * A collection of tax deduction codes, tied to the TaxDeductionCode reference through the id
 * passed to its base constructor.
 */
using QUARATOR.TypeManager.Business;
using QUARATOR.Core;

namespace QUARATOR.Financial.TaxAccounting
{
    using global::System;
    using global::System.ComponentModel;
    using global::System.Collections.Generic;

    public class RTaxDeductionCodeCollection : RTuneObjectCollection<RTaxDeductionCode>
    {
        public RTaxDeductionCodeCollection()
            : base((decimal)RTaxReferences.TaxDeductionCode)
        {

        }
    }
}
