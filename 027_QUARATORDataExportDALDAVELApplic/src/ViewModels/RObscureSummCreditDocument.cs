/*
 * Wraps an external payment document with a saved reason code and a lazily loaded collection of
 * outgoing ESID records keyed by the document's ID. ReasonCode reads go through CheckLoad, so the
 * stored value is loaded before it is returned, and both setters raise change notification for
 * bound views. Two static properties return fixed day limits of 5 and 2.
 */
namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    using QUARATOR.Business.Financial;
    using QUARATOR.Business.Payment;
    using QUARATOR.Common;
    using QUARATOR.Core;

    public class RObscureSummCreditDocument : QUARATOR.Business.Payment.RBaseExternalPayment
    {
        /// <summary>
        /// Backing value for ReasonCode; persisted under the saved-property name
        /// ReasonCodeObscureSummAcc rather than the property's own name.
        /// </summary>
        private decimal m_ReasonCode;

        private IncomingPaymentDocumentESIDCollection m_DocumentOutputESIDs;

        /// <summary>
        ///  Инициализирует новый экземпляр класса.
        /// </summary>

        public RObscureSummCreditDocument(decimal id) : base(id) { }

        /// <summary>
        /// Конструктор.
        /// </summary>
        public RObscureSummCreditDocument() : base() { }

        public static decimal MaxDaysOfStayOnObscureSumsAccount
        {
            get { return 5; }
        }

        public static decimal MaxDaysOfToSendMessageFromObscureSumsAccount
        {
            get { return 2; }
        }

        /// <summary>
        /// Код причины.
        /// </summary>
        [RSavedPropertyAttribute("ReasonCodeObscureSummAcc", "")]
        public decimal ReasonCode
        {
            get
            {
                // Loads the object's saved state first, so a read on an object built only from an
                // ID returns the stored code, not the default 0.
                this.CheckLoad();
                return this.m_ReasonCode;
            }
            set
            {
                this.m_ReasonCode = value;
                this.NotifyPropertyChanged("ReasonCode");
            }
        }

        public IncomingPaymentDocumentESIDCollection DocumentOutputESIDs
        {
            get
            {
                // Built from this.ID and loaded on the first read only; later reads return that
                // same instance until the setter replaces it. Assigning through the property
                // raises the change notification.
                if (m_DocumentOutputESIDs == null)
                {
                    DocumentOutputESIDs = new IncomingPaymentDocumentESIDCollection(this.ID);
                    DocumentOutputESIDs.Load();
                }
                return m_DocumentOutputESIDs;
            }
            set
            {
                m_DocumentOutputESIDs = value;
                RaisePropertyChanged(() => DocumentOutputESIDs);
            }
        }
    }
}
