/*
 * Reads the EXTERNAL_SYSTEM.ExternalSystem_GetCRS collection for one system, passing the
 * identifier given to the constructor as the p_nMBID parameter; it cannot change after
 * construction.
 */
using QUARATOR.Collection;
using QUARATOR.Common;

namespace QUARATOR.Business.ExternalSystem.Internal.Service
{
    [RReadCollection("EXTERNAL_SYSTEM.ExternalSystem_GetCRS", AutoAddErrorParam = false)]
    class RGetExternalSystemService : RCollectionServiceAdapter
    {
        private decimal m_ExternalSystemID; 

        public RGetExternalSystemService(decimal externalSystemID)
        {
            m_ExternalSystemID = externalSystemID;
        }

        [QUARATOR.Common.RServiceProperty("p_nMBID")]
        public decimal ExternalSystemID
        {
            get
            {
                return m_ExternalSystemID;
            }
        }

    }
}
