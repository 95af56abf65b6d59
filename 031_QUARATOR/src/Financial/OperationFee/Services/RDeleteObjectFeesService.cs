/*
 * Parameter carrier for "RFEE.arh_delete_c42", which identifies the owner whose fee links are
 * removed by its ID and TypeID. Both values are read from the held owner each time a getter runs,
 * so the owner must be non-null then.
 */
namespace QUARATOR.Financial.OperationFee.Services
{
    using QUARATOR.Common;
    
    [QUARATOR.Common.RServiceNameAttribute("RFEE.arh_delete_c42", AutoAddErrorParam=false)]
    internal class RDeleteObjectFeesService : QUARATOR.Common.RExecServiceAdapter
    {
        
        private QUARATOR.Common.RObject owner;
        
        public RDeleteObjectFeesService(QUARATOR.Common.RObject owner)
        {
            this.owner = owner;
        }
        
        /// <summary>
        /// p_AGID
        /// </summary>
        [QUARATOR.Common.RServicePropertyAttribute("p_AGID")]
        private decimal AGID
        {
            get
            {
                return this.owner.ID;
            }
        }
        
        /// <summary>
        /// p_MBST
        /// </summary>
        [QUARATOR.Common.RServicePropertyAttribute("P_MBST")]
        private decimal MBST
        {
            get
            {
                // TypeID is cast to decimal for the P_MBST parameter.
                return ((decimal)(this.owner.TypeID));
            }
        }
    }
}
