/*
 * A collection of tax profit codes, tied to the TaxProfitCode reference through the id passed to
 * its base constructor.
 */
using QUARATOR.TypeManager.Business;
using QUARATOR.Core;

namespace QUARATOR.Financial.TaxAccounting
{
    using global::System.ComponentModel;
    using global::System.Collections.Generic;
    public class RTaxProfitCodeCollection : RTuneObjectCollection<RTaxProfitCode>
    {
        public RTaxProfitCodeCollection()
            : base((decimal)RTaxReferences.TaxProfitCode)
        {

        }
    }
}
