/*
 * Collection of short address system names for one owner type. The constructor stores the owner
 * type in the property bound to the p_nMBST input parameter and only then loads, so the read runs
 * with that owner type.
 */
using System;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Business.Address
{
    [RReadCollection("ADRESS.GetANamesByOwner", ColID="CODE")]
    public class AddressSystemNamesUseByOwnerType : RObjectCollection<ShortAddressSystemName>
    {
        private Decimal nOwnerType;

        [RServiceProperty("p_nMBST", Direction = ParameterDirection.Input, OutDbType = DbParameterType.VDECIMAL)]
        public Decimal OwnerType
        {
            get { return nOwnerType; }
            set { nOwnerType = value; }

        }
        
        public AddressSystemNamesUseByOwnerType(Decimal OwnerType)
        {
            // Set before Load so the owner type is already in place for the p_nMBST parameter when
            // the read runs.
            this.OwnerType = OwnerType;            
            base.Load();
        }
    }
}
