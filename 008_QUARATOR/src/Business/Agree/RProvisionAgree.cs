/*
 * Defines a dependent deposit agreement that carries a pledge certificate and saves it together
 * with the agreement. For an agreement that is not new, the first read of PledgeCertificate with
 * nothing cached looks the certificate up by the agreement's ID. Setting it raises a change
 * notification. VirtSave saves the base data, then links the certificate to this agreement and
 * saves it through the same provider.
 */
using QUARATOR.BankProduct.Product;
using QUARATOR.Common;
using QUARATOR.Legal;
using QUARATOR.Money;

namespace QUARATOR.Business.Agree
{
    /// <summary>
    /// Договор предоставления обеспечения
    /// </summary>
    public class RProvisionAgree:RDependentDepositAgree
    {
        /// <summary>
        /// Поручительство
        /// </summary>
        private RPledgeCertificate _certificate=null;

        /// <param name="baseAgree">основной договор</param>
        /// <param name="product">тип договора</param>
        public RProvisionAgree(RBaseAgree baseAgree, RProductBase product)
            : base(baseAgree, product)
        {
        }

        /// <param name="baseAgree">основной договор</param>
        public RProvisionAgree(RBaseAgree baseAgree)
            : base(baseAgree)
        {
        }

        public RProvisionAgree(decimal id)
            : base(id,false)
        {
            SetID(id);
        }

        public RPledgeCertificate PledgeCertificate
        {
            get
            {
                // If the lookup returns null, the field stays null and the lookup runs again on
                // each later read.
                if (_certificate == null && !New)
                {
                    _certificate = RPledgeCertificate.GetCertificateByAGID(ID);
                    if (_certificate != null)
                        NotifyPropertyChanged(() => PledgeCertificate);
                }
                return _certificate;
            }
            set
            {
                // Assigning a value equal to the current one raises no notification.
                if (_certificate != value)
                {
                    _certificate = value;
                    NotifyPropertyChanged(() => PledgeCertificate);
                }
            }
        }


        protected override void VirtSave(IRSaveProvider pConnection)
        {
            base.VirtSave(pConnection);
            // Reading the property here can trigger the lazy lookup, so a stored certificate is
            // saved again with the agreement.
            if (PledgeCertificate != null)
            {
                PledgeCertificate.Agree = this;
                ((RBaseObject)PledgeCertificate).Save(pConnection);
            }
        }
    }
}
