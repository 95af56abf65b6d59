/*
 * Specialises the credit-line tranche agreement for a legal-entity interbank line: each instance
 * is tagged with its own object type, and BaseAgree is narrowed to RLegalCreditLineMBKAgree. It
 * also owns one payment template. A stored agreement loads its first saved template, and otherwise
 * an empty template is built from the owner's details. Saving the agreement brings the stored
 * templates into line with that one.
 */
using QUARATOR.BankProduct.Product;
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.Business.Legal;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Unity.Core;
using RPaymentTemplateInvestment_Legal = QUARATOR.Business.Agree.LegalAgree.RPaymentTemplateInvestmentMBKCollection;
namespace QUARATOR.Business.Agree
{
    public class RLegalCreditMBKTranshAgree : RCreditTranshLineAgreeBase
    {
        private IRetailPaymentTemplate _paymentTemplate;

        public RLegalCreditMBKTranshAgree(RBaseAgree baseAgree,RProductBase product=null) : base(baseAgree,product)
        {
            SetTypeID(RObjectStandardTypes.RLegalCreditMBKTranshAgree);
        }

        public RLegalCreditMBKTranshAgree(RBaseAgree baseAgree) : base(baseAgree)
        {
            SetTypeID(RObjectStandardTypes.RLegalCreditMBKTranshAgree);
        }

        public RLegalCreditMBKTranshAgree(decimal id) : base(id)
        {
            SetTypeID(RObjectStandardTypes.RLegalCreditMBKTranshAgree);
        }

        public override RBaseAgree BaseAgree
        {
            get
            {
                // Returns null when the graph entry is missing or its base is not an
                // RLegalCreditLineMBKAgree.
                if (TrushForCreditLine != null)
                {
                    return TrushForCreditLine.BaseAgree as RLegalCreditLineMBKAgree;
                }
                return null;
            }
        }
        #region IRetailPaymentTemplate

        /// <summary>
        ///Шалбон платежа
        /// </summary>
        public IRetailPaymentTemplate PaymentTemplate
        {
            get
            {
                if (_paymentTemplate == null)
                {
                    // A new agreement has nothing stored, so the lookup is skipped and the empty
                    // template is used; a stored agreement without a template also gets one.
                    if (!New) { _paymentTemplate = _getPaymentTemplate(); }
                    if (_paymentTemplate == null) { _paymentTemplate = _getEmptyPaymentTemplate(); }
                }
                return _paymentTemplate;
            }
            set
            {
                if (_paymentTemplate != value)
                {
                    _paymentTemplate = value;
                    NotifyPropertyChanged(() => PaymentTemplate);
                }
            }
        }

        private IRetailPaymentTemplate _getEmptyPaymentTemplate()
        {
            IRetailPaymentTemplate result = ServiceLocator.Instance.Resolve<IRetailPaymentTemplate>();
            // ID -1 together with New marks the template as not yet stored.
            result.ID = -1;
            result.New = true;
            result.Owner = this;
            result.Currency = AgreeCurrency;
            result.Direction = new RStandardCollectionItem(4);
            result.RecipientType = new RStandardCollectionItem(2);
            // Recipient name, INN, KPP and bank are filled only when the owner is an ILegal;
            // otherwise they keep whatever the resolved instance holds.
            ILegal legal = Owner as ILegal;
            if (legal != null)
            {
                result.RecipientName = legal.ShortName;
                result.RecipientINN = legal.INN;
                result.RecipientKPP = legal.CodeOfRegistration;
                result.RecipientBank = legal.Bank;
            }
            return result;
        }

        private IRetailPaymentTemplate _getPaymentTemplate()
        {
            IRetailPaymentTemplate paymentTemplate = null;
            RPaymentTemplateInvestment_Legal collection = new RPaymentTemplateInvestment_Legal(ID, OwnerID, false);
            collection.Load();
            // When several templates are stored, only the first is used.
            if (collection.Count > 0) { paymentTemplate = collection[0]; }
            return paymentTemplate;
        }
        #endregion IRetailPaymentTemplate

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            base.VirtSave(pConnection);
            bool result = false;
            RPaymentTemplateInvestment_Legal _paymentTemplateCollection = new RPaymentTemplateInvestment_Legal(ID, OwnerID, false);
            _paymentTemplateCollection.Load();
            // Every stored template is reassigned to this agreement. The one whose ID equals the
            // current template's ID is kept, and the rest are marked deleted: with stored IDs 10
            // and 11 and a current ID of 11, template 10 is deleted and nothing is added.
            foreach (IRetailPaymentTemplate item in _paymentTemplateCollection)
            {
                item.Owner = this;
                if (item.ID == PaymentTemplate.ID)
                {
                    result = true;
                }
                else
                {
                    item.Deleted = true;
                }
            }
            // Before being added, a new template with a nonzero ID, such as the -1 from the empty
            // template, gets ID 0.
            if (PaymentTemplate.New && PaymentTemplate.ID != 0) { PaymentTemplate.ID = 0; }
            // The current template is added only when no stored template matched its ID; the whole
            // collection is then saved on the same connection.
            if (!result)
            {
                PaymentTemplate.Owner = this;
                _paymentTemplateCollection.Add(PaymentTemplate);
            }
            _paymentTemplateCollection.Save(pConnection);
        }

    }
}
