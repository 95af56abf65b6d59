/*
 * Three service adapters, each naming one PRODUCT database procedure and carrying a single
 * decimal, passed to the constructor and exposed through the AGRC property that the attribute maps
 * to p_nAGRC. The constructor writes through the property rather than the field, so the mapped
 * property holds the value from the start.
 */
using System.Xml.XPath;
using System.Linq.Expressions;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.AccountPlan;
using QUARATOR.Money;

namespace QUARATOR.BankProduct.Product
{
    /// <summary>
    /// The procedure name comes from the class attribute, and AutoAddErrorParam is turned off for
    /// it.
    /// </summary>
    [RServiceName("PRODUCT.DeletePeriodOfRepayCredits_T47", AutoAddErrorParam = false)]
    //Удаление периодов погашения по кредиту
    internal class DeletePeriodOfRepaymentCreditsAdapter : RExecServiceAdapter
    {

        private decimal _AGRC;

        public DeletePeriodOfRepaymentCreditsAdapter(decimal agrc)
        {
            AGRC = agrc;
        }
        [RServiceProperty("p_nAGRC")]
        public decimal AGRC
        {
            get { return _AGRC; }
            set { _AGRC = value; }
        }
    }

    [RServiceName("PRODUCT.DeleteConditionsForMOP_T38", AutoAddErrorParam = false)]
    //Удаление условий для кредита
    internal class DeleteConditionsForMOPAdapter : RExecServiceAdapter
    {

        private decimal _AGRC;

        public DeleteConditionsForMOPAdapter(decimal agrc)
        {
            AGRC = agrc;
        }
        [RServiceProperty("p_nAGRC")]
        public decimal AGRC
        {
            get { return _AGRC; }
            set { _AGRC = value; }
        }
    }

    [RServiceName("PRODUCT.DeleteSettignUpRepayment_T48", AutoAddErrorParam = false)]
    //Удаление настроек процесса погашения
    public class DeleteSettignUpRepaymentOnCreditAdapter : RExecServiceAdapter
    {

        /// <summary>
        /// Unlike the two adapters above, this field is protected, so subclasses of this public
        /// adapter can read and set it directly.
        /// </summary>
        protected decimal _AGRC;

        public DeleteSettignUpRepaymentOnCreditAdapter(decimal agrc)
        {
            AGRC = agrc;
        }
        [RServiceProperty("p_nAGRC")]
        public decimal AGRC
        {
            get { return _AGRC; }
            set { _AGRC = value; }
        }
    }
}
