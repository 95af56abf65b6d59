/*
 * Handles Western Union remittances, which carry extra parameters. Registration runs in two steps
 * chosen by the flag: a validate-and-save call that returns the CNR, payer fee and both amounts,
 * and a confirmation call that only reports errors. Payout through this class is not supported.
 * Several properties read or write named entries in ExtendParameters, which is why each of them
 * calls CheckLoad first: the recipient name order, the payer's non-resident document type, and the
 * control question and answer. The name order values come from RecipientFIOTypes, and
 * GetRecipientFIODescription maps each one to field labels.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Payment.Service;
using QUARATOR.Business.Money;
using QUARATOR.Business.Client;
using QUARATOR.Collection;
using QUARATOR.Localization;

namespace QUARATOR.Business.Payment
{
    public class RWesternUnionRemittance : RBaseOnlineExtendParametersRemittance,
        IUnconditionalForwardingOnlineRemittance, IDualCurrencyRemittanceUse,
        IDualCurrencyRemittance, ISpecialOnlineRemittanceParameters, IRemittanceWithControlAsk
    {
        /// <summary>
        /// Parameter codes looked up with Parameters.FindByCode and written with SetParameterValue.
        /// </summary>
        private string FIOTypeParameterName = "@RecipientNameType";
        private string PayerNonResidentDCTPParameterName = "@PayerNonResidentDCTP";
        private string ControlAskParameterName = "@Ask";
        private string ControlAnswerParameterName = "@Answer";
        /// <summary>
        /// Filled on first read and reused afterwards.
        /// </summary>
        private List<string> recipientFIOTypes;

        public void RegisterInProvider(IRSaveProvider p_objConnection, IScriptState p_objScriptState, decimal? p_nActAtOnce)
        {
            decimal? nActAtOnce = p_nActAtOnce;
            // Only an exact 0 validates; null compares unequal to 0, so null and every other value
            // go to confirmation.
            if (nActAtOnce == 0)
            {
                RWesternUnionValidateAndSaveRemittanceInProviderService objService
                        = new RWesternUnionValidateAndSaveRemittanceInProviderService(this, p_objScriptState);
                // Cleared before the call, so a failed validation leaves both fields empty.
                this.ExternalNumber = string.Empty;
                this.ExternalId = string.Empty;
                objService.Execute(p_objConnection);
                if (!string.IsNullOrEmpty(objService.Error))
                {
                    RegisterError = objService.Error;
                    RegisterErrorParameters = objService.ErrorParams;
                    throw new RGeneralException(objService.Error, objService.ErrorParams);
                }

                PayerFeeSum = objService.FeePayer;
                this.ExternalNumber = objService.CNR;
                // After validation, ExternalId is left empty and only the CNR is kept.
                this.ExternalId = string.Empty;
                // Both amounts are overwritten from the service in minimal units, whichever of
                // them was entered.
                Sum.AmountInMinimalUnit = objService.DualCurrencyRemittanceMinAmount;
                ClientSum.AmountInMinimalUnit = objService.DualCurrencyRemittancePaidInMinAmount;
            }
            else
            {
                // Confirmation changes no fields on success; it only records and throws errors.
                RWesternUnionConfirmationRemittanceInProviderService objService
                        = new RWesternUnionConfirmationRemittanceInProviderService(this, p_objScriptState);
                objService.Execute(p_objConnection);
                if (!string.IsNullOrEmpty(objService.Error))
                {
                    RegisterError = objService.Error;
                    RegisterErrorParameters = objService.ErrorParams;
                    throw new RGeneralException(objService.Error, objService.ErrorParams);
                }
            }
        }

        public void RegisterDischargeInProvider(IRSaveProvider p_objConnection, IScriptState p_objScriptState, decimal p_nPointOfServiceID)
        {
            // Every call throws, so payout cannot go through this class.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Используется ли выплата в валюте
        /// </summary>
        public Boolean IsUse
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Фиксированная сумма
        /// </summary>
        public Boolean IsFixSumm
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Типы получателей перевода (фамилия/имя или имя/фамилия)
        /// </summary>
        public List<string> RecipientFIOTypes
        {
            get
            {
                if (recipientFIOTypes == null)
                {
                    // Two entries; these strings are exactly the ones GetRecipientFIODescription
                    // checks.
                    recipientFIOTypes = new List<string>();
                    recipientFIOTypes.Add("Имя/Фамилия");
                    recipientFIOTypes.Add("Paternal/Maternal");
                }
                return recipientFIOTypes;
            }
        }

        /// <summary>
        /// Выбранный тип получателя
        /// </summary>
        public string RecipientFIOType
        {
            get
            {
                CheckLoad();
                RProviderLegalPaymentParameter objParameter = ExtendParameters.Parameters.FindByCode(FIOTypeParameterName);
                // A missing parameter reads as an empty string rather than null.
                if (objParameter == null)
                    return string.Empty;
                return objParameter.Value;
            }
            set
            {
                // The value is stored as a parameter, so it is saved together with
                // ExtendParameters.
                ExtendParameters.SetParameterValue(FIOTypeParameterName, value);
                this.RaisePropertyChanged<string>(() => this.RecipientFIOType);
            }
        }

        /// <summary>
        /// Получить описание ФИО для например для "Имя/Фамилия"
        /// </summary>
        /// <param name="descriptionType">Тип описания</param>
        /// <returns>описание ФИО</returns>
        public RClientFIOFieldDescription GetRecipientFIODescription(string descriptionType)
        {
            // Any type other than the two listed returns three empty labels.
            RClientFIOFieldDescription objClientFIOFieldDescription 
                = new RClientFIOFieldDescription(String.Empty, string.Empty, string.Empty);
            if (descriptionType.Equals("Имя/Фамилия"))
            {
                // The labels are passed in this order; for "Имя/Фамилия" the first label is
                // "Фамилия".
                objClientFIOFieldDescription = new RClientFIOFieldDescription("Фамилия", "Имя", "Отчество");
            }
            else if (descriptionType.Equals("Paternal/Maternal"))
            {
                objClientFIOFieldDescription = new RClientFIOFieldDescription("Имя", "Paternal", "Maternal");
            }
            return objClientFIOFieldDescription;
        }

        /// <summary>
        /// Используется ли тип иностранной идентификации плательщика
        /// </summary>
        public bool UsePayerNonResidentDocumentType
        {
            get { return true; }
        }

        /// <summary>
        /// Тип иностранной идентификации плательщика
        /// </summary>
        public decimal? PayerNonResidentDocumentTypeID
        {
            get
            {
                CheckLoad();
                RProviderLegalPaymentParameter objParameter = ExtendParameters.Parameters.FindByCode(PayerNonResidentDCTPParameterName);
                if (objParameter == null)
                    return null;
                // A missing or empty parameter reads as null; any other text goes through
                // decimal.Parse, which throws FormatException for non-numeric text.
                if (string.IsNullOrEmpty(objParameter.Value))
                    return null;
                return decimal.Parse(objParameter.Value);
            }
            set
            {
                // The value is stored as whole-number text: Convert.ToInt64 rounds to the nearest
                // integer, with halves going to the even one, so 21 gives "21" and 12.5 gives
                // "12". Null is stored as an empty string, which the getter reads back as null.
                ExtendParameters.SetParameterValue(PayerNonResidentDCTPParameterName, value.HasValue ? Convert.ToInt64(value).ToString() : string.Empty);
                this.RaisePropertyChanged<decimal?>(() => this.PayerNonResidentDocumentTypeID);
            }
        }


        /// <summary>
        /// Параметр для контрольного вопроса
        /// </summary>
        public string Ask
        {
            get
            {
                CheckLoad();
                // Read-only: the question is only read from the stored parameters and reads as
                // empty when absent.
                RProviderLegalPaymentParameter objParameter = ExtendParameters.Parameters.FindByCode(ControlAskParameterName);
                if (objParameter == null)
                    return string.Empty;
                return objParameter.Value;
            }
        }

        /// <summary>
        /// Параметр для ответа на контрольный вопрос
        /// </summary>
        public string Answer
        {
            get
            {
                CheckLoad();
                // Read the same way as Ask; empty when the parameter is absent.
                RProviderLegalPaymentParameter objParameter = ExtendParameters.Parameters.FindByCode(ControlAnswerParameterName);
                if (objParameter == null)
                    return string.Empty;
                return objParameter.Value;
            }
        }
    }
}
