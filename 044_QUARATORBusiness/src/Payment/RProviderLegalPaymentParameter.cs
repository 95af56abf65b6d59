/*
 * Holds one named value of a legal payment, saved and deleted through attribute-mapped procedures
 * and linked to its payment by ID. The payment object is resolved lazily from that ID. Through the
 * payment's template, the matching typical parameter and template parameter are found by this
 * parameter's Name, and each is cached once found. For list-type parameters, the value can also be
 * read and set as an item of the accepted values, stored as the item's string ID.
 */
using System;
using System.Xml.XPath;

using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Business.PaymentTemplate;

namespace QUARATOR.Business.Payment
{
    [RLoadProcedure("PROVIDER_PAYMENT.DUMMY", AutoAddErrorParam = false)]
    [RSavedProcedure("LEGAL_PAYMENT.ParameterValue_Save", CallLoad = false)]
    [RDeleteProcedure("LEGAL_PAYMENT.ParameterValue_Delete")]
    [RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.Decimal, SavedDirection = System.Data.ParameterDirection.Input)]
    [RSavedClassProperty("p_nOBID", "p_nOBID", "ID", LoadOraType = DbParameterType.Decimal, LoadDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.Decimal, SavedDirection = System.Data.ParameterDirection.InputOutput)]
    [RSavedClassProperty("j19parn", "p_sPARN", "Name")]
    public class RProviderLegalPaymentParameter : RObject
    {
        #region Конструкторы
        public RProviderLegalPaymentParameter() : base(false) { Initialization(); }
        public RProviderLegalPaymentParameter(Boolean bNew) : base(bNew) { Initialization(); }
        public RProviderLegalPaymentParameter(Decimal id) : base(id) { Initialization(); }
        private void Initialization()
        {
        }
        #endregion

        #region Свойства

        #region Поля
        String sValue;
        /// <summary>
        /// Has no save mapping, so it stays in memory only.
        /// </summary>
        Boolean isHidden = false;
        Decimal nLegalPaymentID;
        RBaseProviderLegalPayment objLegalPayment;
        RTypicalLegalPaymentParameter objTypicalLegalPaymentParameter;
        RTypicalLegalPaymentTemplateParameter objTypicalLegalPaymentTemplateParameter;
        #endregion

        /// <summary>
        /// Значение параметра.
        /// </summary>
        [RSavedProperty("j19parv", "p_sPARV")]
        public String Value
        {
            get
            {
                CheckLoad();
                if (sValue == null)
                    sValue = String.Empty;
                return sValue;
            }
            set
            {
                sValue = value;
                NotifyPropertyChanged("Value");
            }
        }

        public IStandardCollectionItem SelectedValueInAcceptedValues
        {
            get
            {
                // Looks up the item by the stored string value; a non-list or unresolved parameter
                // gives null.
                if (TypicalLegalPaymentParameter != null && TypicalLegalPaymentParameter.IsListParameter)
                    return TypicalLegalPaymentParameter.AcceptedValues.FindByID(Value);
                else
                    return null;
            }
            set
            {
                if (TypicalLegalPaymentParameter != null && TypicalLegalPaymentParameter.IsListParameter)
                {
                    // Ignored unless the parameter is a list; a null item clears the value to an
                    // empty string.
                    if (value == null)
                        Value = String.Empty;
                    else
                        Value = value.StringID;
                    // Both names are raised so that bindings on either the item or the raw value
                    // refresh.
                    NotifyPropertyChanged("SelectedValueInAcceptedValues");
                    NotifyPropertyChanged("Value");
                }
            }
        }

        public Boolean IsHidden
        {
            get { return isHidden; }
            set
            {
                isHidden = value;
                NotifyPropertyChanged("IsHidden");
            }
        }

        /// <summary>
        /// ИД платежа.
        /// </summary>
        [RSavedProperty("j19pidt", "p_nPIDT")]
        private Decimal LegalPaymentID
        {
            get
            {
                CheckLoad();
                return nLegalPaymentID;
            }
            // Drops the cached payment so that LegalPayment fetches it again by the new ID.
            set
            {
                nLegalPaymentID = value;
                objLegalPayment = null;
                NotifyPropertyChanged("LegalPayment");
            }
        }

        /// <summary>
        /// платеж.
        /// </summary>
        public RBaseProviderLegalPayment LegalPayment
        {
            get
            {
                // An ID of 0 or less means no payment, so an unsaved payment is reachable only
                // after being assigned through the setter.
                if (objLegalPayment == null && LegalPaymentID > 0)
                    objLegalPayment = RBusinessObjectFactory.Current.GetObject(LegalPaymentID, typeof(RBaseProviderLegalPayment)) as RBaseProviderLegalPayment;
                return objLegalPayment;
            }
            set
            {
                objLegalPayment = value;
                // The ID is copied once, at assignment. If the payment's ID changes afterwards
                // this copy does not follow, which is why a new payment reassigns itself to its
                // parameters before saving them.
                if (objLegalPayment != null)
                    nLegalPaymentID = objLegalPayment.ID;
                else
                    nLegalPaymentID = decimal.Zero;
                NotifyPropertyChanged("LegalPayment");
            }
        }

        public RTypicalLegalPaymentParameter TypicalLegalPaymentParameter
        {
            get
            {
                CheckLoad();
                // Cached only once found; while it is null, each read retries the lookup. A later
                // change of the payment's template does not reset a cached value.
                if (objTypicalLegalPaymentParameter == null && LegalPayment != null && LegalPayment.Template != null)
                    objTypicalLegalPaymentParameter = LegalPayment.Template.Parameters.FindByCode(Name);
                return objTypicalLegalPaymentParameter;
            }
            private set
            {
                objTypicalLegalPaymentParameter = value;
                NotifyPropertyChanged("TypicalLegalPaymentParameter");
            }
        }

        public RTypicalLegalPaymentTemplateParameter TypicalLegalPaymentTemplateParameter
        {
            get
            {
                CheckLoad();
                // Same lookup as above, but it returns the template-level parameter that
                // ParseFromBarCode uses to extract values.
                if (objTypicalLegalPaymentTemplateParameter == null && LegalPayment != null && LegalPayment.Template != null)
                    objTypicalLegalPaymentTemplateParameter = LegalPayment.Template.Parameters.FindTemplateParameterByCode(Name);
                return objTypicalLegalPaymentTemplateParameter;
            }
        }

        #endregion
    }
}
