/*
 * Asks REGSUBJ.CheckNameExists whether a name and a login are already taken. It sends both, plus
 * an optional current user ID, and receives two Int16 outputs that IsNameExists and IsLoginExists
 * turn into booleans. Constructors without a login pass an empty string, and those without a
 * current user ID leave it null.
 */
using System;

namespace QUARATOR.Business.BankTopology.Services
{
    using QUARATOR.Business.Core;
    using QUARATOR.Common;

    [RServiceName("REGSUBJ.CheckNameExists", AutoAddErrorParam=false)]
    public class UserNameExistanceCheckerService : RExecServiceAdapter
    {
        public UserNameExistanceCheckerService(string sNameToCheck, string sLoginToCheck, decimal nCurrentUserID)
            : base()
        {
            this.NameToCheck = sNameToCheck;
            this.LoginToCheck = sLoginToCheck;
            this.CurrentUserID = nCurrentUserID;
        }

        /// <summary>
        /// Chains to the three-argument constructor with string.Empty as the login.
        /// </summary>
        public UserNameExistanceCheckerService(string sNameToCheck, decimal nCurrentUserID)
            : this(sNameToCheck, string.Empty, nCurrentUserID)
        { }

        public UserNameExistanceCheckerService(string sNameToCheck, string sLoginToCheck)
            : base()
        {
            this.NameToCheck = sNameToCheck;
            this.LoginToCheck = sLoginToCheck;            
        }

        public UserNameExistanceCheckerService(string sNameToCheck)
            : this(sNameToCheck, string.Empty)
        { }

        [RServiceProperty("p_sName")]
        private string NameToCheck
        {
            get;
            set;
        }
        [RServiceProperty("p_sLogin")]
        private string LoginToCheck
        {
            get;
            set;
        }

        /// <summary>
        /// Stays null under the name-and-login constructor, since only the three-argument
        /// constructor sets it.
        /// </summary>
        [RServiceProperty("p_nCurrentUserID")]
        private decimal? CurrentUserID
        {
            get;
            set;
        }

        [RServiceProperty("p_nNameExists", Direction = System.Data.ParameterDirection.Output, OutDbType=DbParameterType.Int16)]
        private decimal NameExists
        {
            get;
            set;
        }
        [RServiceProperty("p_nLoginExists", Direction = System.Data.ParameterDirection.Output, OutDbType=DbParameterType.Int16)]
        private decimal LoginExists
        {
            get;
            set;
        }

        [RNonServiceProperty]
        public bool IsNameExists
        {
            get
            {
                // Counts as taken only when the output equals exactly 1, so 0 or any other number
                // reads as false.
                return this.NameExists == 1;
            }
        }

        [RNonServiceProperty]
        public bool IsLoginExists
        {
            get
            {
                // Same rule as IsNameExists: only an output of exactly 1 gives true.
                return this.LoginExists == 1;
            }
        }

    }
}
