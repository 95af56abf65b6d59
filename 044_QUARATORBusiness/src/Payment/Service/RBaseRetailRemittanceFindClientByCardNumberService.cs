/*
 * Describes a card-number lookup call: the user ID, department ID, system name and card number go
 * in, and an HTID comes back as an output. Properties marked RServiceProperty carry their
 * parameter name in the attribute. The RNonServiceProperty ones hold the source objects that the
 * private ID getters read at call time. A caller builds the object, runs the call, then reads
 * HTID. Both string getters turn null into empty, so those inputs are never passed as null.
 */
using QUARATOR.Common;

using QUARATOR.Business.BankTopology;


namespace QUARATOR.Business.Payment.Service
{
    [RServiceNameAttribute("WU_ONLINE.Send_LookupCard", AutoAddErrorParam = true)]
    public class RBaseRetailRemittanceFindClientByCardNumberService : RExecServiceAdapter
    {
        private string systemName;
        private string cardNumber;

        public RBaseRetailRemittanceFindClientByCardNumberService(IUser user, IDepartment department, string systemName, string cardNumber)
        {
            User = user;
            Department = department;
            SystemName = systemName;
            CardNumber = cardNumber;
        }

        /// <summary>
        /// Chains to the four-argument constructor with an empty card number, so CardNumber reads
        /// as empty until it is set.
        /// </summary>
        public RBaseRetailRemittanceFindClientByCardNumberService(IUser user, IDepartment department, string systemName): this(user, department, systemName, string.Empty)
        {
            User = user;
            Department = department;
            SystemName = systemName;
            CardNumber = cardNumber;
        }


        [RNonServiceProperty]
        public IUser User { get; set; }

        [RServiceProperty("p_nEMID")]
        private decimal? EMID
        {
            // Null when no user is set, so a missing user is passed as a null ID instead of
            // throwing.
            get { return (User == null) ? null : (decimal?)User.ID; }
        }

        [RNonServiceProperty]
        public IDepartment Department { get; set; }

        [RServiceProperty("p_nOWID")]
        private decimal? OWID
        {
            get { return (Department == null) ? null : (decimal?)Department.ID; }
        }

        [RServiceProperty("p_sSystemName")]
        public string SystemName 
        { 
            get
            {
                // A null value is stored back as empty, so later reads, and the parameter, always
                // see the same empty string.
                if (string.IsNullOrEmpty(systemName))
                {
                    systemName = string.Empty;
                }
                return systemName;
            }
            set { systemName = value; }
        }

        [RServiceProperty("p_sCardNumber")]
        public string CardNumber 
        {
            get
            {
                if (string.IsNullOrEmpty(cardNumber))
                {
                    cardNumber = string.Empty;
                }
                return cardNumber;
            }
            set { cardNumber = value; }
        }

        [RServiceProperty("p_nHTID", OutDbType = DbParameterType.Number, Direction = System.Data.ParameterDirection.Output)]
        public decimal? HTID { get; set; }
    }
}
