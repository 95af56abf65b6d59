/*
 * Holds the parameter values of one legal payment, loaded by the payment's ID. It can be filled
 * from a 'code|value|code|value' string, from a bar code or QR code, or with empty values for
 * every template parameter. It can also be turned back into the string form. These paths all read
 * ProviderLegalPayment and its template. DeleteEmptyParametres links two behaviours: IsChanged
 * marks empty parameters as deleted, and FindByCode still returns them.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Collection;

namespace QUARATOR.Business.Payment
{
    [RReadCollection("PROVIDER_PAYMENT.LegalPaymentParameters_GetCRS", AutoAddErrorParam = false, Method = RReadMethod.Package, ColID = "j19obid")]
    public class RProviderLegalPaymentParameterCollection : RObjectCollection<RProviderLegalPaymentParameter>
    {
        #region Конструкторы.
        /// <summary>
        /// The bound payment's ID becomes the p_nPIDT key used when loading.
        /// </summary>
        public RProviderLegalPaymentParameterCollection(RBaseProviderLegalPayment p_objProviderLegalPayment)
        {
            objProviderLegalPayment = p_objProviderLegalPayment;
        }

        public RProviderLegalPaymentParameterCollection(IEnumerable<RProviderLegalPaymentParameter> coll) : base(coll) { }
        public RProviderLegalPaymentParameterCollection() { }

        /// <summary>
        /// Builds a detached collection for a fresh payment, using the template that applies to the
        /// given date. With a null kind, the payment gets no template and the collection stays
        /// empty.
        /// </summary>
        public RProviderLegalPaymentParameterCollection(RKindOfLegalPayment kindOfPayment, String parameters, DateTime? date) 
        {
            ProviderLegalPayment = new RBaseProviderLegalPayment(true);

            if (kindOfPayment != null)
            {
                ProviderLegalPayment.Template = kindOfPayment.Templates.GetTemplateForDate(date);
                ProviderLegalPayment.KindOfPayment = kindOfPayment.TypicalKindOfPayment;
                PopulateFromString(parameters);
            }
        }
        #endregion

        #region Ссылка на штраф
        RBaseProviderLegalPayment objProviderLegalPayment;
        /// <summary>
        /// Штраф
        /// </summary>
        [RNonServiceProperty()]
        public RBaseProviderLegalPayment ProviderLegalPayment
        {
            get { return objProviderLegalPayment; }
            set { objProviderLegalPayment = value; }
        }
        #endregion

        /// <summary>
        /// Внутренний идентификатор платежа.
        /// </summary>
        [RServiceProperty("p_nPIDT")]
        private Decimal LegalPaymentID
        {
            // Needs a bound payment; the parameterless constructor and the enumerable constructor
            // leave it null.
            get { return objProviderLegalPayment.ID; }
        }

        public Boolean DeleteEmptyParametres { get; set; }

        /// <summary>
        /// One validator is reused, and its rule is reassigned on each call to GetHiddenParameters.
        /// </summary>
        private XQueryPaymentFactorsValidator visibilityParametresValidator = new XQueryPaymentFactorsValidator();

        public RProviderLegalPaymentParameter FindByCode(String p_sCode)
        {
            RProviderLegalPaymentParameter result = null;
            foreach (var o in this)
            {
                // The first match by Name wins. With DeleteEmptyParametres set, a parameter marked
                // deleted is still returned so that it can be refilled.
                if (o.Name == p_sCode && (DeleteEmptyParametres || !o.Deleted))
                {
                    result = o;
                    break;
                }
            }
            return result;
        }

        public List<RProviderLegalPaymentParameter> GetHiddenParameters() {
            List<RProviderLegalPaymentParameter> hiddenParameters = new List<RProviderLegalPaymentParameter>();
            // The rule is taken from the current template on each call; no template or an empty
            // rule gives an empty list.
            this.visibilityParametresValidator.XQueryValidationRule = ProviderLegalPayment.Template != null ? ProviderLegalPayment.Template.Rule : String.Empty;

            if (!String.IsNullOrEmpty(this.visibilityParametresValidator.XQueryValidationRule)) {
                hiddenParameters = this.visibilityParametresValidator.GetHiddenParameters(this);
            };

            return hiddenParameters;

        }

        /// <summary>
        /// Clears the collection, then reads even positions as codes and odd positions as their
        /// values, keeping only codes the template knows. For example, 'A|1|B|2' adds A=1 and B=2.
        /// A template must be set.
        /// </summary>
        public void PopulateFromString(String parameters)
        {
            this.Clear();
            var strParams = parameters.Split(new Char[] { '|' });
            var paryametrString = String.Empty;
            var paryametrValueString = String.Empty;
            for (Int32 i = 0; i < strParams.Length; i++)
            {
                if (i % 2 == 0)
                {
                    paryametrString = strParams[i];
                }
                else
                {
                    paryametrValueString = strParams[i];
                    if (ProviderLegalPayment.Template.Parameters.FindByCode(paryametrString) != null)
                    {
                        var parameter = new RProviderLegalPaymentParameter(true);
                        parameter.LegalPayment = ProviderLegalPayment;
                        parameter.Name = paryametrString;
                        parameter.Value = paryametrValueString;
                        this.Add(parameter);
                    }
                }
            }

            // An odd count leaves a trailing code with no value. For example, 'A|1|B' ends with B,
            // which is added with an empty value if the template knows it.
            if (strParams.Length % 2 != 0)
            {
                var parameter = new RProviderLegalPaymentParameter(true);
                parameter.Name = paryametrString;
                parameter.Value = String.Empty;
                parameter.LegalPayment = ProviderLegalPayment;
                if (ProviderLegalPayment.Template.Parameters.FindByCode(paryametrString) != null)
                    this.Add(parameter);
            }
        }

        /// <summary>
        /// Inverse of PopulateFromString, except that parameters with empty values are left out.
        /// For example, A=1 and B empty give 'A|1'.
        /// </summary>
        public String GetString()
        {
            String result = String.Empty;
            foreach (var p in this)
            {
                if (!String.IsNullOrEmpty(p.Value))
                {
                    if (String.IsNullOrEmpty(result))
                        result = p.Name + "|" + p.Value;
                    else
                        result = result + "|" + p.Name + "|" + p.Value;
                }
            }
            return result;
        }

        /// <summary>
        /// Uses QR parsing only when the template has QR parameters and the code yields at least
        /// one node; otherwise it uses the preprocessed bar code. A value that is not found is
        /// kept, unless clearOthers empties it.
        /// </summary>
        public void ParseFromBarCode(String barCode, Boolean clearOthers)
        {
            String value;
            Boolean parsed;

            Dictionary<String, String> qrCodeNodeValues = null;
            Boolean hasQRParameters = false;
            String barCodeToProcess = String.Empty;

            if (ProviderLegalPayment.Template.HasQRParameters)
            {
                qrCodeNodeValues = RTypicalLegalPaymentTemplate.ParseQRCodeString(barCode, ProviderLegalPayment.Template.PreprocessBarCodeProcedure);
                hasQRParameters = qrCodeNodeValues.Count > 0;
            }

            if (!hasQRParameters)
            {
                barCodeToProcess = PreProcessBarCode(barCode);
            }
            
            foreach (var p in this)
            {
                if (!hasQRParameters)
                {
                    // Every parameter needs a template parameter matching its Name.
                    parsed = p.TypicalLegalPaymentTemplateParameter.ParameterValueFromBarCode(barCodeToProcess, out value);
                }
                else
                {
                    parsed = p.TypicalLegalPaymentTemplateParameter.ParameterValueFromQRBarCode(qrCodeNodeValues, out value);
                }

                if (parsed)
                    p.Value = value;
                else if (clearOthers)
                    p.Value = String.Empty;
            }
        }

        private String PreProcessBarCode(String barCode)
        {
            String barcodeToPreProcess = barCode;
            // The bar code passes through unchanged when there is no preprocessing procedure or
            // the code is empty.
            if (!String.IsNullOrEmpty(ProviderLegalPayment.Template.PreprocessBarCodeProcedure) && !String.IsNullOrEmpty(barCode))
            {
                PreProcessBarCodeService preProcessService = new PreProcessBarCodeService(ProviderLegalPayment.Template.PreprocessBarCodeProcedure, barCode);
                preProcessService.Execute();
                barcodeToPreProcess = preProcessService.BarCode;
            }
            return barcodeToPreProcess;
        }

        /// <summary>
        /// Adds an empty-valued parameter for each template parameter code that has none yet, so
        /// the collection covers the whole template while existing values are kept.
        /// </summary>
        public void AddEmptyValue()
        {
            if (ProviderLegalPayment.Template != null)
                foreach (QUARATOR.Business.PaymentTemplate.ITypicalLegalPaymentTemplateParameter p1 in ProviderLegalPayment.Template.Parameters)
                {
                    RTypicalLegalPaymentTemplateParameter p = (RTypicalLegalPaymentTemplateParameter)p1;
                    // Matching uses FindByCode, so a parameter marked deleted counts as absent
                    // unless DeleteEmptyParametres is set.
                    var par = FindByCode(p.TypicalLegalPaymentParameter.Code);
                    if (par == null)
                    {
                        par = new RProviderLegalPaymentParameter(true);
                        par.LegalPayment = ProviderLegalPayment;
                        par.Value = String.Empty;
                        par.Name = p.TypicalLegalPaymentParameter.Code;
                        this.Add(par);
                    }
                }
        }
        protected override Boolean IsChanged
        {
            get
            {
                // Reading IsChanged sets the Deleted flags itself: empty values become deleted and
                // non-empty ones are restored, so a refilled parameter is saved again.
                if (DeleteEmptyParametres)
                    foreach (var o in this)
                        o.Deleted = String.IsNullOrEmpty(o.Value);
                return base.IsChanged;
            }
        }
    }
}
