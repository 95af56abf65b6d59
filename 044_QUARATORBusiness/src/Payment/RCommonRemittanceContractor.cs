/*
 * A remittance contractor that also carries an agent object and takes its name from that agent
 * instead of from its name parts.
 */
namespace QUARATOR.Business.Payment
{
    using QUARATOR.Business.Core;
    using QUARATOR.Common;

    public class RCommonRemittanceContractor : RRemittanceContractor
    {
        private IObject objAgent;

        public IObject Agent
        {
            get
            {
                return this.objAgent;
            }
            set
            {
                objAgent = value;
                RaisePropertyChanged<IObject>(() => this.Agent);
            }
        }

        /// <summary>
        /// Hides rather than overrides the base method, so a call through a base-typed reference
        /// still returns the '^'-joined name. A null Agent throws here.
        /// </summary>
        public string GetDenomination()
        {
            return this.objAgent.Name;
        }
    }
}
