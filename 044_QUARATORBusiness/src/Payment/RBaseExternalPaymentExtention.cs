/*
 * RBaseExternalPaymentExtention is a special payment with TypeID 930 that exposes
 * ApplicationStateID as a GISPaymentState. It counts as deleted when it has no SupplierBillID.
 * GetBySEID returns the stored payment for a source document. If there is none, or it is of
 * another class, GetBySEID returns a new one in the Formed state with the Registration action.
 */
using QUARATOR.Business;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.Business.Legal;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Legal;
using QUARATOR.Common;

namespace QUARATOR.Business.Payment
{
    public class RBaseExternalPaymentExtention : RSpecialPayment
    {
        #region //Конструкторы, инициализация
        public RBaseExternalPaymentExtention(decimal id) : base(id)
        {
            Initialization();
        }

        public RBaseExternalPaymentExtention() : base()
        {
            Initialization();
        }
        #endregion //Конструкторы, инициализация
        #region //Свойства

        /// <summary>
        /// Both directions are plain casts, so any stored state number passes through even if no
        /// named GISPaymentState matches it.
        /// </summary>
        public GISPaymentState Status
        {
            get
            {
                return (GISPaymentState)ApplicationStateID;
            }
            set
            {
                ApplicationStateID = (int)value;
            }
        }

        private void Initialization()
        {
            this.TypeID = 930;
        }
        #endregion //Свойства
        #region //Переопределенные методы RBaseObject
        /// <summary>
        /// The base deletion flag wins. Otherwise a null or empty SupplierBillID also makes the
        /// object report itself as deleted.
        /// </summary>
        protected override bool IsDeleted()
        {
            if (base.IsDeleted())
            {
                return true;
            }

            if (string.IsNullOrEmpty(SupplierBillID))
            {
                return true;
            }

            return false;
        }
        #endregion

        #region //Специфические методы
        /// <summary>
        /// Hides the base GetBySEID. If the stored payment is not an RBaseExternalPaymentExtention,
        /// the as cast yields null and a new object is built, so the caller gets a new object
        /// instead of null. p_Type defaults to Remittance.
        /// </summary>
        public new static RBaseExternalPaymentExtention GetBySEID(decimal p_nSEID, RSpecialSourceDocPaymentTypes p_Type = RSpecialSourceDocPaymentTypes.Remittance)
        {
            RBaseExternalPaymentExtention result = RSpecialPayment.GetBySEID(p_nSEID, p_Type) as RBaseExternalPaymentExtention;
            if (result == null)
            {
                // Создаем новый, в зависимости от типа
                result = RBusinessObjectFactory.Current.CreateObject(typeof(RBaseExternalPaymentExtention)) as RBaseExternalPaymentExtention;
                result.New = true;
                result.RefferenceType = p_Type;
                result.Status = GISPaymentState.Formed;
                result.LastActionType = RSpecialPaymentLastAction.Registration;
            }
            return result;
        }
        #endregion

    }
}
