/*
 * Calls the State_GetNextID service, passing the standard flag and receiving the next state ID in
 * a numeric output parameter. The flag is sent as an integer: true becomes 1 and false becomes 0.
 */
using System.Data;
using QUARATOR.Common;
namespace QUARATOR.Core.Metadata.Internal.Service
{
    [RServiceName("TYPE_MANAGER.State_GetNextID", AutoAddErrorParam = false)]
	class RGetNextStateIDService : RExecServiceAdapter
    {
        private int      m_nStandard;

        public RGetNextStateIDService(bool standard)
        {
            m_nStandard = standard? 1: 0;
        }

        [RServiceProperty("p_nStandard")]
        public int Standard
        {
            get{return m_nStandard;}
        }

        [RServiceProperty("p_nP04STID", Direction = ParameterDirection.Output
                          , OutDbType=DbParameterType.Numeric
                          )
        ]
        public decimal StateID
        { 
            get; 
            set;
        }
    }
}
