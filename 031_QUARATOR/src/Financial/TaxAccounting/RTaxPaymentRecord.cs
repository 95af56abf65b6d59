/*
 * Represents a tax payment record. TaxCode is another name for the base Code. PaymentSum is a
 * money object over the base Pftx amount, which is in minimal units. Initialize tags the record
 * with the TaxPayment type.
 */
using System;
using System.Xml.Serialization;
using QUARATOR.Business.Money;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;


namespace QUARATOR.Financial.TaxAccounting
{
    public class RTaxPaymentRecord : RTaxBaseRecordBase
    {
        private ISum _paymentSum;
        
        public RTaxPaymentRecord()
        {
        }
        
        public RTaxPaymentRecord(decimal ClientId, decimal OpidId, DateTime OperDate, decimal OperOwid, decimal Jpid)
            : base(true, ClientId, OpidId, OperDate, OperOwid, Jpid) { }

        public string TaxCode
        {
            get
            {
                return Code;
            }
            set 
            { 
                Code = value; 
            }
        }

        public ISum PaymentSum
        {
            get
            {
                // Built once from Pftx in the resident currency and then cached. A later change to
                // Pftx does not show in the cached sum.
                if (_paymentSum == null)
                {
                    _paymentSum = RBusinessObjectFactory.Current.CreateObject(typeof(ISum)) as ISum;
                    _paymentSum.AmountInMinimalUnit = Pftx;
                    _paymentSum.Currency = MCurrencyManager.ResidentCurrency;
                }

                return _paymentSum;
            }
            set
            {
                _paymentSum = value;
                // A null sum clears the cache but leaves Pftx as it was, so the next read rebuilds
                // the sum from the old amount. A sum with a null amount stores 0.
                if (value != null)
                    Pftx = value.AmountInMinimalUnit ?? 0;

                RaisePropertyChanged<ISum>(() => PaymentSum);
            }
        }

        protected override void Initialize()
        {
            base.Initialize();
            SetTypeID(RObjectStandardTypes.TaxPayment);
        }
    }
}
