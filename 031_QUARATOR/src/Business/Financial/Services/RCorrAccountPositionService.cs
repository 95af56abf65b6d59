/*
 * Runs the ACC_CLEARING.CorrAccountPosition service for one account and exposes its money outputs
 * as RSum objects. The constructor stores the account key and calls Execute at once, so a
 * constructed instance has already made the call, and each new instance makes it again. Each
 * private p_ property is bound by its attribute to an output parameter of the same name. Each
 * public property wraps one of them in an RSum that is built on first read and cached after that.
 */
using QUARATOR.Common;
using QUARATOR.Business.Money;
using System.Data;

namespace QUARATOR.Business.Financial.Services
{
    /// <summary>
    /// Names the service this adapter calls. AutoAddErrorParam is off here, while
    /// SaveInterestMethodAdapter turns it on.
    /// </summary>
    [RServiceNameAttribute("ACC_CLEARING.CorrAccountPosition", AutoAddErrorParam = false)]
    public class RCorrAccountPositionService : RExecServiceAdapter
    {
        /// <summary>
        /// Sets the only input before Execute runs, so the caller needs no further call before
        /// reading the results.
        /// </summary>
        public RCorrAccountPositionService(decimal accountID)
        {
            AccountID = accountID;
            base.Execute();
        }

        /// <summary>
        /// Private and bound to the input parameter p_ACNC; outside code can set it only through
        /// the constructor.
        /// </summary>
        [RServicePropertyAttribute("p_ACNC")]
        private decimal AccountID { get; set; }

        /// <summary>
        /// Output money parameter; callers read it only through InRest.
        /// </summary>
        [RServicePropertyAttribute("p_IN_REST", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Money)]
        private decimal p_IN_REST { get; set; }

        /// <summary>
        /// Stays null until InRest is first read, then holds that wrapper for the life of the
        /// object.
        /// </summary>
        private RSum inRest;

        [RNonServicePropertyAttribute]
        public RSum InRest
        {
            get
            {
                // Example: if p_IN_REST holds 1500 when InRest is first read, an RSum with
                // AmountInMinimalUnit 1500 is built. Every later read returns that same object,
                // including any change a caller made to it.
                if (inRest == null)
                {
                    inRest = new RSum()
                    {
                        AmountInMinimalUnit = p_IN_REST
                    };
                }
                return inRest;
            }
        }

        /// <summary>
        /// Same pairing as p_IN_REST, here for p_CREDIT_REST, which CreditRest wraps.
        /// </summary>
        [RServicePropertyAttribute("p_CREDIT_REST", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Money)]
        private decimal p_CREDIT_REST { get; set; }

        private RSum creditRest;

        [RNonServicePropertyAttribute]
        public RSum CreditRest
        {
            get
            {
                // CreditRest takes its value from p_CREDIT_REST at the first read, not at
                // construction.
                if (creditRest == null)
                {
                    creditRest = new RSum()
                    {
                        AmountInMinimalUnit = p_CREDIT_REST
                    };
                }
                return creditRest;
            }
        }

        /// <summary>
        /// Output for p_DEBIT_REST, wrapped by DebitRest in the same way.
        /// </summary>
        [RServicePropertyAttribute("p_DEBIT_REST", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Money)]
        private decimal p_DEBIT_REST { get; set; }

        private RSum debitRest;

        [RNonServicePropertyAttribute]
        public RSum DebitRest
        {
            get
            {
                if (debitRest == null)
                {
                    debitRest = new RSum()
                    {
                        AmountInMinimalUnit = p_DEBIT_REST
                    };
                }
                return debitRest;
            }
        }

        /// <summary>
        /// Output for p_REAL_REST, wrapped by RealRest.
        /// </summary>
        [RServicePropertyAttribute("p_REAL_REST", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Money)]
        private decimal p_REAL_REST { get; set; }

        private RSum realRest;

        [RNonServicePropertyAttribute]
        public RSum RealRest
        {
            get
            {
                if (realRest == null)
                {
                    realRest = new RSum()
                    {
                        AmountInMinimalUnit = p_REAL_REST
                    };
                }
                return realRest;
            }
        }

        /// <summary>
        /// Output for p_PRESUMED, wrapped by Presumed.
        /// </summary>
        [RServicePropertyAttribute("p_PRESUMED", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Money)]
        private decimal p_PRESUMED { get; set; }

        private RSum presumed;

        [RNonServicePropertyAttribute]
        public RSum Presumed
        {
            get
            {
                if (presumed == null)
                {
                    presumed = new RSum()
                    {
                        AmountInMinimalUnit = p_PRESUMED
                    };
                }
                return presumed;
            }
        }

        /// <summary>
        /// Output for p_PLANNED, wrapped by Planned.
        /// </summary>
        [RServicePropertyAttribute("p_PLANNED", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Money)]
        private decimal p_PLANNED { get; set; }

        private RSum planned;

        [RNonServicePropertyAttribute]
        public RSum Planned
        {
            get
            {
                if (planned == null)
                {
                    planned = new RSum()
                    {
                        AmountInMinimalUnit = p_PLANNED
                    };
                }
                return planned;
            }
        }

        /// <summary>
        /// Output for p_DEFERRED, wrapped by Deferred.
        /// </summary>
        [RServicePropertyAttribute("p_DEFERRED", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Money)]
        private decimal p_DEFERRED { get; set; }

        private RSum deferred;

        [RNonServicePropertyAttribute]
        public RSum Deferred
        {
            get
            {
                if (deferred == null)
                {
                    deferred = new RSum()
                    {
                        AmountInMinimalUnit = p_DEFERRED
                    };
                }
                return deferred;
            }
        }

        /// <summary>
        /// Output for p_COMMON, wrapped by Common.
        /// </summary>
        [RServicePropertyAttribute("p_COMMON", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Money)]
        private decimal p_COMMON { get; set; }

        private RSum common;

        [RNonServicePropertyAttribute]
        public RSum Common
        {
            get
            {
                if (common == null)
                {
                    common = new RSum()
                    {
                        AmountInMinimalUnit = p_COMMON
                    };
                }
                return common;
            }
        }

        /// <summary>
        /// p_POSITION is the last output parameter; Position caches it like the others.
        /// </summary>
        [RServicePropertyAttribute("p_POSITION", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Money)]
        private decimal p_POSITION { get; set; }

        private RSum position;

        [RNonServicePropertyAttribute]
        public RSum Position
        {
            get
            {
                // As with every wrapper here, the RSum is built once, and later reads return the
                // cached instance.
                if (position == null)
                {
                    position = new RSum()
                    {
                        AmountInMinimalUnit = p_POSITION
                    };
                }
                return position;
            }
        }
    }
}
