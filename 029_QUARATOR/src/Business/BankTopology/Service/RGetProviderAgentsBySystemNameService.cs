using QUARATOR.Common;
using QUARATOR.External_System;

namespace QUARATOR.Business.BankTopology.Service
{
    /// <summary>
    /// Reads the agents of one provider, identified by its system name.
    /// </summary>
    [RReadCollection("PROVIDER_SERVICES.Topology_GetAgentsProviderSC", Method = RReadMethod.Bank)]
    internal class RGetProviderAgentsBySystemNameService : RCollectionServiceAdapter
    {
        private string providerSystemName;

        /// <summary>
        /// Not bound by name; it only reaches the procedure through KindOfAgentFlag.
        /// </summary>
        private KindOfLoadAgentType kindOfAgent;

        /// <summary>
        /// Sets the provider system name and the kind of load that will be realized on constructor 
        /// </summary>
        /// <param name="providerSystemName">the provider system name</param>
        /// <param name="agentFlag">the kind of agent load</param>
        public RGetProviderAgentsBySystemNameService(string providerSystemName, KindOfLoadAgentType agentFlag)
        {
            this.providerSystemName = providerSystemName; 
            this.kindOfAgent = agentFlag;
        }

        [RServiceProperty("p_SysName")]
        public string ProviderSystemName
        {
            get { return providerSystemName; }
        }


        [RNonServiceProperty]
        public KindOfLoadAgentType KindOfAgent
        {
            get { return kindOfAgent; }
            set { this.kindOfAgent = value; }
        }


        /// <summary>
        /// The enum goes through int and then decimal, so the procedure receives the numeric value
        /// of the member, not its name.
        /// </summary>
        [RServiceProperty("p_AgentMustHaveAgrees")]
        private decimal KindOfAgentFlag
        {
            get { return (decimal)(int)this.KindOfAgent; }
        }
    }
}
