/*
 * Passes one IKindOfLegalPayment to VIRTUAL_TABLES.ADD_VIRTUAL_N62 as tagged parameters. Each
 * getter reads from the payment object when it is called, and the object itself is excluded from
 * the parameters.
 */
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Business.PaymentTemplate;

namespace QUARATOR.Agree.Services
{
    [RServiceName("VIRTUAL_TABLES.ADD_VIRTUAL_N62", AutoAddErrorParam = false)]
    internal class N62SaveVirtualService : RExecServiceAdapter
    {
        public N62SaveVirtualService(IKindOfLegalPayment kindOfLegalPayment)
        {
            KindOfLegalPayment = kindOfLegalPayment;
            
        }

        [RNonServiceProperty]
        public IKindOfLegalPayment KindOfLegalPayment { get; set; }

        /// <summary>
        /// Reached through Owner, so both the payment object and its Owner must be non-null when
        /// the parameters are read.
        /// </summary>
        [RServiceProperty("AGID")]
        private decimal AGID
        {
            get { return KindOfLegalPayment.Owner.ID; }
        }

        [RServiceProperty("PTYP")]
        private string PTYP
        { 
            get { return KindOfLegalPayment.PTYP;}
        }

        /// <summary>
        /// MRBR carries ExternalAgreeID and EXPR carries SortOrder.
        /// </summary>
        [RServiceProperty("MRBR")]
        private decimal? MRBR
        {
            get { return KindOfLegalPayment.ExternalAgreeID; }
        }
        [RServiceProperty("TEMP")]
        private decimal? TEMP
        {
            get { return KindOfLegalPayment.TemplateID; }
        }

        [RServiceProperty("EXPR")]
        private decimal? EXPR
        {
            get { return KindOfLegalPayment.SortOrder; }
        }
    }
}
