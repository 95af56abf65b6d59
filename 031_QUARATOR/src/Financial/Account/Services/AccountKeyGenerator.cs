/*
 * Carries the inputs and the result of the service registered as "AC.AccountKey". A source account
 * number, a BIK and an account location go in, and the decimal Result is tagged as the return
 * value with a 64-bit integer output type. The constructor fills all three inputs, and the
 * location is kept as a number behind the enum-typed AccountLocation property.
 */
namespace QUARATOR.Financial.Account.Services
{
    using System;
    using System.Data;
    using QUARATOR.Business.Financial;
    using QUARATOR.Common;
    
    [QUARATOR.Common.RServiceNameAttribute("AC.AccountKey", AutoAddErrorParam=false)]
    public class AccountKeyGenerator : QUARATOR.Common.RExecServiceAdapter
    {
        
        /// <summary>
        /// Конструктор AccountKeyGenerator
        /// </summary>
        public AccountKeyGenerator(string sSourceAccountNumber, string sBIK, QUARATOR.Business.Financial.AccountLocationType accountLocation)
        {
            this.SourceAccountNumber = sSourceAccountNumber;
            this.BIK = sBIK;
            // Goes through the AccountLocation setter, which stores the enum as the decimal
            // AccountLocationInner, so the tagged "nTypeAccount" parameter is filled by this
            // assignment.
            this.AccountLocation = accountLocation;
        }
        
        /// <summary>
        /// Результат
        /// </summary>
        [QUARATOR.Common.RServicePropertyAttribute(Direction=ParameterDirection.ReturnValue, OutDbType=QUARATOR.Common.DbParameterType.Int64)]
        public decimal Result
        {
            get;
            set;
        }
        
        /// <summary>
        /// Исходный номер счета
        /// </summary>
        [QUARATOR.Common.RServicePropertyAttribute("strAccount_p")]
        public string SourceAccountNumber
        {
            get;
            set;
        }
        
        /// <summary>
        /// БИК
        /// </summary>
        [QUARATOR.Common.RServicePropertyAttribute("strBIK_p")]
        public string BIK
        {
            get;
            set;
        }
        
        /// <summary>
        /// Numeric form of AccountLocation and the value actually tagged as a service parameter. It
        /// is private, so callers read and write it only through the enum property.
        /// </summary>
        [QUARATOR.Common.RServicePropertyAttribute("nTypeAccount")]
        private decimal AccountLocationInner
        {
            get;
            set;
        }
        
        [QUARATOR.Common.RNonServicePropertyAttribute()]
        public QUARATOR.Business.Financial.AccountLocationType AccountLocation
        {
            get
            {
                // Converts through int both ways. A stored 2m gives the enum member with value 2,
                // and setting that member stores 2m again. A fractional decimal would be truncated
                // by the int cast before it becomes the enum.
                return ((QUARATOR.Business.Financial.AccountLocationType)(((int)(this.AccountLocationInner))));
            }
            set
            {
                this.AccountLocationInner = ((decimal)(((int)(value))));
            }
        }
    }
}
