/*
 * Loads the pledge records of one agreement as RAgreeProvision items and gives each the
 * agreement's currency, so their GaranteeSumm can be converted from the stored minimal units.
 */
using System.Linq;
using System.Data.Common;
using System.Data;
using System.Linq.Expressions;
using QUARATOR.Core;
using QUARATOR.Collection;
using QUARATOR.Common;

namespace QUARATOR.Business.Agree
{
    /// <summary>
    ///  Список залогов BI_CREDIT_PROVISION
    /// </summary>
    [RReadCollection("agreend.GET_AGREE_CREDITPROVISIONS", "N45AGID", RReadMethod.InnerJoin)]
    public class RAgreeCreditProvisionCollection : RObjectCollection<RAgreeProvision>
    {
        public RAgreeCreditProvisionCollection(RBaseAgree agree)
            : base()
        {
            AGID = agree.ID;
            Load();
            // Select is deferred, so ToList is what makes the lambda run; it comes after Load so
            // every loaded item receives the currency, and the list it builds is discarded.
            this.Select(c =>
            {
                c.GaranteeSummCurrency = agree.AgreeCurrency;
                return c;
            }).ToList();
        }

        public RAgreeCreditProvisionCollection()
            : base()
        { }

        [RServiceProperty("AGID")]
        public decimal AGID
        {
            get;
            private set;
        }
    }
}
