/*
 * Carries the values of one RInterestMethod to the InterestMethod.Save_InterestMethod service.
 * RInterestMethod.VirtSave builds one of these for each save and calls Execute on the connection.
 */
using QUARATOR.Common;

namespace QUARATOR.Financial.Account
{
    /// <summary>
    /// AutoAddErrorParam is on here, unlike in the position services.
    /// </summary>
    [RServiceNameAttribute("InterestMethod.Save_InterestMethod", AutoAddErrorParam = true)]
    internal class SaveInterestMethodAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// Each property is bound by name to a service parameter and can be set only inside this
        /// class.
        /// </summary>
        [RServicePropertyAttribute("ID")]
        public decimal ID { get; private set; }

        [RServicePropertyAttribute("Name")]
        public string Name { get; private set; }

        [RServicePropertyAttribute("Descr")]
        public string Descr { get; private set; }

        [RServicePropertyAttribute("Terms")]
        public decimal Terms { get; private set; }

        [RServicePropertyAttribute("TreshSum")]
        public decimal TreshSum { get; private set; }

        [RServicePropertyAttribute("TreshPeriod")]
        public decimal TreshPeriod { get; private set; }

        [RServicePropertyAttribute("CompSum")]
        public string CompSum { get; private set; }

        [RServicePropertyAttribute("InterestSum")]
        public string InterestSum { get; private set; }

        [RServicePropertyAttribute("InterestPeriod")]
        public decimal InterestPeriod { get; private set; }

        /// <summary>
        /// The constructor does not copy New or Deleted, so both keep their default of false.
        /// </summary>
        [RServicePropertyAttribute("New")]
        public bool New { get; private set; }

        [RServicePropertyAttribute("Deleted")]
        public bool Deleted { get; private set; }

        /// <summary>
        /// Each value is read through an RInterestMethod getter, which calls CheckLoad first. The
        /// values are captured here, so later edits to the object reach the service only through a
        /// new adapter.
        /// </summary>
        public SaveInterestMethodAdapter(RInterestMethod interestMethod)
        {
            this.ID = interestMethod.ID;
            this.Name = interestMethod.Name;
            this.Descr = interestMethod.Descr;
            this.Terms = interestMethod.Terms;
            this.TreshSum = interestMethod.TreshSum;
            this.TreshPeriod = interestMethod.TreshPeriod;
            this.CompSum = interestMethod.CompSum;
            this.InterestSum = interestMethod.InterestSum;
            this.InterestPeriod = interestMethod.InterestPeriod;
        }
    }
}
