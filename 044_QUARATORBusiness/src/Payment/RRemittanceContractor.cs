/*
 * Adds a bank to the remittance contractor. A new RBank with auto-loading turned off is created on
 * construction. CreateBankAddress keeps a single address of type 1 on that bank, updating the same
 * entry on repeated calls instead of adding another.
 */
namespace QUARATOR.Business.Payment
{
    using System;
    using QUARATOR.Business.Address;
    using QUARATOR.Business.BankTopology;
    using QUARATOR.BusinessFactory;
    using QUARATOR.Common;

    public class RRemittanceContractor : RBaseRemittanceContractor
    {
        private RBank objBank;

        public RRemittanceContractor()
        {
            // The base constructor runs first. Its Initialize is private and separate from this
            // one, so both run.
            Initialize();
        }

        private void Initialize()
        {
            objBank = new RBank(true);
            objBank.DisableAutoLoad = true;
        }

        public RBank Bank
        {
            get
            {
                return this.objBank;
            }
            set
            {
                objBank = value;
                RaisePropertyChanged<RBank>(() => this.Bank);
            }
        }

        public void CreateBankAddress(ICountry country, string address)
        {
            RAddress item = Bank.Addresses.FindByAddressType(1M);
            if (item == null)
            {
                item = new RAddress(true);
                item.AddressType = new RAddressType(true);
                item.AddressType.Type = 1M;
                Bank.Addresses.Add(item);
            }
            // The as cast stores null when the country passed in is not an RCountry.
            item.Country = country as RCountry;
            item.Name = address;
        }
    }
}
