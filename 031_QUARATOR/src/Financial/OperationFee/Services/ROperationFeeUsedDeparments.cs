/*
 * Reads one tariff's department rows through "RFEE.Fee_C39OWID_GetCRS", passing the owner tariff's
 * ID as p_nMFGR. ROperationFee.UsedDeparment creates it with itself as owner, and only when its ID
 * is above 0.
 */
namespace QUARATOR.Financial.OperationFee.Services
{
    using QUARATOR.Common;
    
    [QUARATOR.Common.RReadCollectionAttribute("RFEE.Fee_C39OWID_GetCRS", Method=QUARATOR.Common.RReadMethod.Default, AutoAddErrorParam=false)]
    internal class ROperationFeeUsedDeparments : QUARATOR.Common.RBaseObjectCollection<QUARATOR.Financial.OperationFee.Services.ROperationFeeUsedDeparment>
    {
        
        public ROperationFeeUsedDeparments(QUARATOR.Financial.OperationFee.ROperationFee owner)
        {
            this.Owner = owner;
        }
        
        public QUARATOR.Financial.OperationFee.ROperationFee Owner
        {
            get;
            set;
        }
        
        /// <summary>
        /// p_nMFGR
        /// </summary>
        [QUARATOR.Common.RServicePropertyAttribute("p_nMFGR")]
        private decimal MFGR
        {
            get
            {
                // Read each time the parameter is taken, so Owner must be set and non-null by
                // then.
                return this.Owner.ID;
            }
        }
    }
}
