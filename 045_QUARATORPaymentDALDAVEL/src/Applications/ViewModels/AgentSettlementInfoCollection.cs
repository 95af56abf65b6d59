/*
 * Reads the agent settlement list by calling the Settlement_GetAgentList procedure named in the
 * class attribute. Each RServiceProperty supplies one parameter. The public filter properties
 * (currency, agents, rules, banks, status) are object-typed and marked RNonServiceProperty.
 * Private or read-only companion properties turn them into the decimal IDs or comma-joined strings
 * the procedure receives, sending null or an empty string when a filter is unset.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Common;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.ProviderServices;
using QUARATOR.Business.Money;
using QUARATOR.Business.Payment.Script;
using QUARATOR.Business.ProviderServices.Script;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.BankTopology.Script;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    [RReadCollection("PROVIDER_SERVICES.Settlement_GetAgentList", AutoAddErrorParam = false)]
    internal class AgentSettlementInfoCollection : RBaseObjectCollection<AgentSettlementInfo>
    {
        /// <summary>
        /// Kept as the settlement view model's enum but sent to the procedure as a decimal through
        /// WorkMode.
        /// </summary>
        private MigomSettlementViewModel.WorkModeType workMode;
        private DateTime? settlementDate;
        private ICurrency settlementCurrency;
        private RObject agentSettlementMode;
        private RBusinessEventCollection settlementRules;
        private RDepartment settlementBank;
        private string exportFHTPList;

        private RPointOfServiceCollection agents;
        private bool exceptAgentsFlag;
        

        private RBank agentBank;

        public AgentSettlementInfoCollection(IEnumerable<AgentSettlementInfo> coll) : base(coll) { }
        public AgentSettlementInfoCollection() { }

        [RServiceProperty("p_Mode")]
        public decimal WorkMode
        {
            get { return (decimal)workMode; }
            set { workMode = (MigomSettlementViewModel.WorkModeType)value; }
        }

        [RServiceProperty("p_Curc")]
        decimal? SettlementCurrencyID
        {
            get
            {
                // Sends null when no currency is chosen or when RCurrency.Empty is chosen, so the
                // procedure gets no currency filter in either case.
                if (SettlementCurrency != null && SettlementCurrency != RCurrency.Empty)
                    return SettlementCurrency.ID;
                else return null;
            }
        }



        [RNonServiceProperty]
        public ICurrency SettlementCurrency
        {
            get { return settlementCurrency; }
            set { settlementCurrency = value; }
        }

        [RNonServiceProperty]
        public RPointOfServiceCollection Agents
        {
            get
            {
                // Created on first read, so callers can add agents without null checks.
                if (agents == null) agents = new RPointOfServiceCollection(); return agents;
            }
            set { agents = value; }
        }

        [RServiceProperty("p_ObidList")]
        string AgentsString
        {
            get
            {
                // Builds a comma-joined list of agent IDs; with agents 5 and 7 and
                // ExceptSelectedAgentsFlag set the result is "!5,7", and without the flag it is
                // "5,7".
                string retVal = string.Empty;
                // Reads the field, not Agents, so building the parameter never creates an empty
                // collection; with no agents the result is an empty string and the "!" marker is
                // not sent.
                if (agents != null && agents.Count > 0)
                {
                    foreach (RPointOfService a in agents)
                    {
                        if (retVal == string.Empty)
                        {
                            retVal = (ExceptSelectedAgentsFlag ? "!" : "") + a.ID;
                        }
                        else
                        {
                            retVal = retVal + "," + a.ID;
                        }
                    }
                }
                return retVal;
            }
        }

        [RNonServiceProperty]
        public bool ExceptSelectedAgentsFlag
        {
            get { return exceptAgentsFlag; }
            set { exceptAgentsFlag = value; }
        }

        [RServiceProperty("p_FinishDate")]
        public DateTime? SettlementDate
        {
            get { return settlementDate; }
            set { settlementDate = value; }
        }

        [RNonServiceProperty]
        public RObject AgentSettlementMode
        {
            get { return agentSettlementMode; }
            set { agentSettlementMode = value; }
        }

        [RServiceProperty("p_AgentSettlementMode")]
        decimal? AgentSettlementModeID
        {
            get
            {
                // Sends the ID of the chosen status object, or null when none is chosen.
                if (AgentSettlementMode != null) return AgentSettlementMode.ID;
                else return null;
            }
        }

        [RNonServiceProperty]
        public RBusinessEventCollection SettlementRules
        {
            // Created on first read, like Agents.
            get { if (settlementRules == null) settlementRules = new RBusinessEventCollection(); return settlementRules; }
            set { settlementRules = value; }
        }

        [RServiceProperty("p_SettlementRuleList")]
        string SettlementRulesString
        {
            get
            {
                // Joins rule IDs the same way as AgentsString but with no exclusion prefix: rules
                // 3 and 8 give "3,8", and none gives an empty string.
                string retVal = string.Empty;
                if (settlementRules != null && settlementRules.Count > 0)
                {
                    foreach (RBusinessEvent evt in settlementRules)
                    {
                        if (retVal == string.Empty)
                        {
                            retVal = evt.ID.ToString();
                        }
                        else
                        {
                            retVal = retVal + "," + evt.ID.ToString();
                        }
                    }
                }
                return retVal;
            }
        }

        [RNonServiceProperty]
        public RDepartment SettlementBank
        {
            get { return settlementBank; }
            set { settlementBank = value; }
        }

        [RServiceProperty("p_SettlementBank")]
        private decimal? SettlementBankID
        {
            get
            {
                decimal? retVal = null;
                // Null when no bank is set or when RDepartment.Empty is set, so both cases send no
                // bank filter.
                if (SettlementBank != null && SettlementBank != RDepartment.Empty)
                {
                    retVal = SettlementBank.ID;
                }
                return retVal;
            }
        }

        [RServiceProperty("p_ExportFHTPList")]
        public string ExportFHTPList
        {
            get
            {
                // A null value is stored back as an empty string, so the procedure parameter is
                // never null.
                if (exportFHTPList == null)
                    exportFHTPList = string.Empty;
                return exportFHTPList;
            }
            set
            {
                exportFHTPList = value;
            }
        }

        [RServiceProperty("p_AgentBank")]
        private decimal? AgentBankID
        {
            get 
            {
                decimal? retVal = null;
                // Same rule as SettlementBankID: an unset bank or RBank.Empty sends null.
                if (AgentBank != null && AgentBank != RBank.Empty)
                {
                    retVal = AgentBank.ID;
                }
                return retVal; 
            }
        }

        [RNonServiceProperty]
        public RBank AgentBank
        {
            get { return agentBank; }
            set { agentBank = value; }
        }
    }
}
