/*
 * Calls the Settlement_CreateN02 procedure for one settlement target: a whole agent, one
 * settlement position or an agent settlement row. It passes the operation, phase, work mode, date
 * range and optional child operation. The three target properties exclude each other: assigning
 * any of them a non-null value clears the other two. The private ID properties then decide which
 * position and agreement IDs are sent.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Business.ProviderServices;
using QUARATOR.Business.Payment.Script;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.ProviderServices.Script;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.BankTopology.Script;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    [RServiceName("PROVIDER_SERVICES.Settlement_CreateN02")]
    internal class RAgentSettlementPrepareService : RExecServiceAdapter
    {
        /// <summary>
        /// At most one of these three fields is non-null at a time; their setters keep that rule.
        /// </summary>
        private AgentSettlementInfo agentSettlement;

        private RSettlementPosition oneSettlement;

        private RPointOfService agent;

        private MigomSettlementViewModel.WorkModeType workModeType;

        private decimal operationID;
        private decimal operationPhaseID;

        private DateTime? settlementDateFrom;
        private DateTime? settlementDateTo;

        private ITypicalOperation daughterTypicalOperation;

        /// <summary>
        /// Each targeted constructor first runs the base constructor, which clears everything, and
        /// then sets its single target.
        /// </summary>
        public RAgentSettlementPrepareService(decimal operationID, decimal operationPhaseID, MigomSettlementViewModel.WorkModeType workModeType, RSettlementPosition settlement)
            : this(operationID, operationPhaseID, workModeType)
        {
            OneSettlement = settlement;
        }

        public RAgentSettlementPrepareService(decimal operationID, decimal operationPhaseID, MigomSettlementViewModel.WorkModeType workModeType, RPointOfService agent)
            : this(operationID, operationPhaseID, workModeType)
        {
            Agent = agent;
        }

        public RAgentSettlementPrepareService(decimal operationID, decimal operationPhaseID, MigomSettlementViewModel.WorkModeType workModeType)
        {
            OperationID = operationID;
            OperationPhaseID = operationPhaseID;
            WorkModeType = workModeType;

            // Assigned through the properties; assigning null clears only that field, so after
            // these lines all three targets are null.
            this.AgentSettlement = null;
            this.OneSettlement = null;
            this.Agent = null;

            SettlementDateFrom = null;
            SettlementDateTo = null;

            DaughterTypicalOperation = null;
        }

        [RNonServiceProperty]
        public AgentSettlementInfo AgentSettlement
        {
            get
            {
                return agentSettlement;
            }
            set
            {
                agentSettlement = value;
                // A non-null row drops any previous position or agent, so later IDs are taken from
                // this row alone.
                if (agentSettlement != null)
                {
                    oneSettlement = null;
                    agent = null;
                }
            }
        }

        [RNonServiceProperty]
        public RSettlementPosition OneSettlement
        {
            get
            {
                return oneSettlement;
            }
            set
            {
                oneSettlement = value;
                if (oneSettlement != null)
                {
                    agentSettlement = null;
                    agent = null;
                }
            }
        }

        [RNonServiceProperty]
        public RPointOfService Agent
        {
            get
            {
                return agent;
            }
            set
            {
                agent = value;
                if (agent != null)
                {
                    agentSettlement = null;
                    oneSettlement = null;
                }
            }
        }

        [RNonServiceProperty]
        public MigomSettlementViewModel.WorkModeType WorkModeType
        {
            get
            {
                return workModeType;
            }
            set
            {
                workModeType = value;
            }
        }

        [RServiceProperty("p_Mode")]
        decimal WorkModeTypeID
        {
            // Sends the work mode enum as its numeric value.
            get { return (decimal)WorkModeType; }
        }

        [RServiceProperty("p_OBID")]
        decimal? PossitionID
        {
            get
            {
                // The agent's ID comes first, then the settlement position's ID. An
                // AgentSettlement target or no target sends null.
                decimal? retVal = null;
                if (Agent != null)
                    retVal = Agent.ID;
                else if (OneSettlement != null)
                    retVal = OneSettlement.ID;
                return retVal;
            }
        }

        [RServiceProperty("p_AgreeID")]
        decimal AgreeID
        {
            get
            {
                // The agreement comes from the position's mutual-settlement agreement, or
                // otherwise from the AgentSettlement row. An Agent target or no target sends 0,
                // not null.
                decimal retVal = 0;
                if (OneSettlement != null)
                {
                    retVal = OneSettlement.MutualSettlementAgree.ID;
                }
                else if (AgentSettlement != null)
                {
                    retVal = AgentSettlement.AgreeID;
                }
                return retVal;
            }
        }

        [RServiceProperty("p_OPID")]
        public decimal OperationID
        {
            get { return operationID; }
            set { operationID = value; }
        }

        [RServiceProperty("p_PHID")]
        public decimal OperationPhaseID
        {
            get { return operationPhaseID; }
            set { operationPhaseID = value; }
        }

        /// <summary>
        /// Both date bounds stay null unless a caller sets them after construction.
        /// </summary>
        [RServiceProperty("p_SettlementDateFrom")]
        public DateTime? SettlementDateFrom
        {
            get { return settlementDateFrom; }
            set { settlementDateFrom = value; }
        }

        [RServiceProperty("p_SettlementDateTo")]
        public DateTime? SettlementDateTo
        {
            get { return settlementDateTo; }
            set { settlementDateTo = value; }
        }

        [RNonServiceProperty]
        public ITypicalOperation DaughterTypicalOperation
        {
            get { return daughterTypicalOperation; }
            set { daughterTypicalOperation = value; }
        }

        [RServiceProperty("p_DaughterOperation")]
        decimal? DaughterTypicalOperationID
        {
            get
            {
                // Sends the child operation's ID, or null when none is set.
                decimal? retVal = null;
                if (DaughterTypicalOperation != null)
                {
                    retVal = DaughterTypicalOperation.ID;
                }
                return retVal;
            }
        }
    }
}
