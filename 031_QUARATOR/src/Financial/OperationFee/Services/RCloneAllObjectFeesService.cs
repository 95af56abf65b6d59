/*
 * Parameter carrier for the "RFEE.Fee_CloneObjectC42" service, which takes a source object and a
 * destination object. Source and destination are stored as references. Each parameter getter reads
 * ID or TypeID only when it is read, so both objects must be non-null and hold their final ids by
 * then. Its attribute sets AutoAddErrorParam to true, unlike the delete and XML services beside
 * it.
 */
namespace QUARATOR.Financial.OperationFee.Services
{
    using QUARATOR.Common;
    
    [QUARATOR.Common.RServiceNameAttribute("RFEE.Fee_CloneObjectC42", AutoAddErrorParam=true)]
    internal class RCloneAllObjectFeesService : QUARATOR.Common.RExecServiceAdapter
    {
        
        private QUARATOR.Common.RObject source;
        
        private QUARATOR.Common.RObject destination;
        
        public RCloneAllObjectFeesService(QUARATOR.Common.RObject source, QUARATOR.Common.RObject destination)
        {
            this.source = source;
            this.destination = destination;
        }
        
        /// <summary>
        /// p_nSourceAGID
        /// </summary>
        [QUARATOR.Common.RServicePropertyAttribute("p_nSourceAGID")]
        private decimal SourceAGID
        {
            get
            {
                return this.source.ID;
            }
        }
        
        /// <summary>
        /// p_nSourceMBST
        /// </summary>
        [QUARATOR.Common.RServicePropertyAttribute("p_nSourceMBST")]
        private decimal SourceMBST
        {
            get
            {
                // TypeID is cast to decimal, as it is for the destination type parameter.
                return ((decimal)(this.source.TypeID));
            }
        }
        
        /// <summary>
        /// p_nDestinationAGID
        /// </summary>
        [QUARATOR.Common.RServicePropertyAttribute("p_nDestinationAGID")]
        private decimal DestinationAGID
        {
            get
            {
                return this.destination.ID;
            }
        }
        
        /// <summary>
        /// p_nDestinationMBST
        /// </summary>
        [QUARATOR.Common.RServicePropertyAttribute("p_nDestinationMBST")]
        private decimal DestinationMBST
        {
            get
            {
                return ((decimal)(this.destination.TypeID));
            }
        }
    }
}
