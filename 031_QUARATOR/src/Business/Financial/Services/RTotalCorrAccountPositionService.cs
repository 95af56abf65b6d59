/*
 * Runs ACC_CLEARING.CorrAccountPosition_Total for a department and exposes its money outputs as
 * cached RSum objects. It follows the same pattern as RCorrAccountPositionService: the constructor
 * sets the single input and calls Execute, and each public property wraps one output parameter in
 * an RSum created on first read. It returns six of that service's outputs, leaving out the in,
 * credit and debit rests. It is keyed by department rather than by account.
 */
using QUARATOR.Common;
using System.Data;
using QUARATOR.Business.Money;

namespace QUARATOR.Business.Financial.Services
{
    /// <summary>
    /// Service name for the total call; AutoAddErrorParam is off, as it is for the per-account
    /// service.
    /// </summary>
    [RServiceNameAttribute("ACC_CLEARING.CorrAccountPosition_Total", AutoAddErrorParam = false)]
    public class RTotalCorrAccountPositionService : RExecServiceAdapter
    {
        /// <summary>
        /// DepartmentID is set before Execute because it is the only input the call is given. The
        /// instance is fully executed when the constructor returns.
        /// </summary>
        public RTotalCorrAccountPositionService(decimal departmentID)
        {
            DepartmentID = departmentID;
            base.Execute();
        }

        /// <summary>
        /// Bound to the input parameter p_OWID, not p_ACNC as in the per-account service.
        /// </summary>
        [RServicePropertyAttribute("p_OWID")]
        private decimal DepartmentID { get; set; }

        [RServicePropertyAttribute("p_REAL_REST", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Money)]
        private decimal p_REAL_REST { get; set; }

        /// <summary>
        /// Null until RealRest is first read.
        /// </summary>
        private RSum realRest;

        [RNonServicePropertyAttribute]
        public RSum RealRest
        {
            get
            {
                if (realRest == null)
                {
                    // Built once from p_REAL_REST; later reads return the cached RSum.
                    realRest = new RSum()
                    {
                        AmountInMinimalUnit = p_REAL_REST
                    };
                }
                return realRest;
            }
        }

        /// <summary>
        /// The outputs below follow the same pairing of a private parameter property and a public
        /// caching wrapper.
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
                    // Planned reads p_PLANNED only at its first access.
                    planned = new RSum()
                    {
                        AmountInMinimalUnit = p_PLANNED
                    };
                }
                return planned;
            }
        }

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
        /// p_POSITION is the last output; Position caches it the same way.
        /// </summary>
        [RServicePropertyAttribute("p_POSITION", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Money)]
        private decimal p_POSITION { get; set; }

        private RSum position;

        [RNonServicePropertyAttribute]
        public RSum Position
        {
            get
            {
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
