/*
 * Phase realization whose public methods either open phase windows for registration, editing and
 * service selection, or delete remittance records in save-provider transactions. Each form-opening
 * method clears bResizable before building its form and creates the host RForm with that flag. It
 * then registers the form through SetPhaseWindow, so IsResizeable reports how the current window
 * was built. The deleting methods take the record ID from SEID and roll back on RGeneralException.
 * They copy errors to the script state unless all of them are warnings.
 */
using System;

using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.OperationEngine;
using QUARATOR.Business;
using QUARATOR.Business.Accounting;
using QUARATOR.Business.Payment;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Money;
using QUARATOR.Business.ProviderServices;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Controls;
using QUARATOR.Activity.Core;

namespace QUARATOR.Payment.DALDAVEL
{
    public class PaymentViewerPhase : TypicalPhaseRealization
    {
        private bool bResizable;

        public override bool IsResizeable
        {
            get { return bResizable; }
        }

        public void OpenVisaRemittanceForm(IScriptState p_SS, StringWrapper p_sSYSN)
        {
            // With no operation documents, the method adds VBS04 with the operation ID and returns
            // before any form is built, so no phase window is set.
            if (p_SS.OperationDocuments.Count == 0)
            {
                p_SS.ErrorCollection.Add(new RError("VBS04", Convert.ToString(p_SS.OPID)));

                return;
            }

            bResizable = false;

            VisaRemittanceForm oVisaRemittanceForm = new VisaRemittanceForm();
            RForm oRForm = RElementHost.CreateSuitableForm(oVisaRemittanceForm, bResizable);

            // The form receives the script state, its host form, the system name, a registration
            // window name and the registration phase type. SetPhaseWindow is called only after the
            // form holds these parameters.
            oVisaRemittanceForm.SaveParams(p_SS, oRForm, p_sSYSN, "RegisterVisaMoneyTransfer", (int)PhaseTypes.REGISTRATION);
            SetPhaseWindow(oRForm);
        }

        public void _VisaRemittanceRollback(IScriptState p_SS, StringWrapper p_sSYSN)
        {
            RVisaRemittance oVisaRemittance = new RVisaRemittance();
            // With no operation documents nothing happens. Otherwise the remittance is identified
            // by SEID and loaded before the transaction starts; a load failure is outside the try
            // block and is not caught here.
            if (p_SS.OperationDocuments.Count > 0)
            {
                oVisaRemittance.ID = p_SS.SEID.Value;
                using (IRSaveProvider oSaveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    oVisaRemittance.Load(oSaveProvider);

                    try
                    {
                        // Accounting transactions for the first operation document and the current
                        // phase ID are removed, then the remittance is deleted. Both steps run in
                        // one transaction, so a failure in either rolls back both.
                        oSaveProvider.BeginTransaction(null);

                        RAccountingProcess.RemoveAccountingTransactions(oSaveProvider, p_SS.OperationDocuments[0], p_SS.PHID);
                        
                        oVisaRemittance.Delete(oSaveProvider);

                        oSaveProvider.Commit();
                    }
                    catch (RGeneralException oRGeneralException)
                    {
                        // Rollback is attempted only while the transaction is still active. Errors
                        // reach the script state unless all of them are warnings.
                        if (oSaveProvider.IsTransactionActive)
                        {
                            oSaveProvider.Rollback();
                        }

                        if (!oRGeneralException.ErrorCollection.ContainsOnlyWarnings)
                        {
                            p_SS.ErrorCollection.AddRange(oRGeneralException.ErrorCollection);
                        }
                }
            }
        }
        }

        public void _OpenMigomRemmitancePaymentForm(IScriptState p_SS, NumberWrapper p_pointOfServiceId)
        {
            // Fetches the record for SEID from the business object factory with type 626. An
            // object that is not an RMigomRemittance becomes null through `as`. The member access
            // later in the try block then throws and lands in the general catch.
            RMigomRemittance oMigomSourceDoc = RBusinessObjectFactory.Current.GetObject(p_SS.SEID.Value, 626L) as RMigomRemittance;
                        
            // With operation documents present, the linked client document is loaded and the
            // record deleted within one transaction. With none, the method does nothing.
            if(p_SS.OperationDocuments.Count > 0)
            {
                using (IRSaveProvider oSaveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    try
                    {
                        oSaveProvider.BeginTransaction(null);

                        oMigomSourceDoc.ClientSourceDoc.Load();

                        oMigomSourceDoc.Delete(oSaveProvider);

                        oSaveProvider.Commit();
                    }
                    catch (RGeneralException oException)
                    {
                        if (oSaveProvider.IsTransactionActive)
                        {
                            oSaveProvider.Rollback();
                        }

                        // RGeneralException rolls back only an active transaction and forwards
                        // non-warning errors. Any other exception adds its message to the script
                        // state and calls Rollback without that check.
                        if (!oException.ErrorCollection.ContainsOnlyWarnings)
                        {
                            p_SS.ErrorCollection.AddRange(oException.ErrorCollection);
                        }
                    }
                    catch (Exception oException)
                    {
                        p_SS.AddError(oException.Message, null);
                        oSaveProvider.Rollback();
                    }
                }
            }
        }
        
        /// <summary>
        /// Открытие окна этапа для редактирования переводов Visa.
        /// </summary>
        public void OpenEditVisaRemittanceForm(IScriptState p_SS)
        {
            
            // Unlike OpenVisaRemittanceForm, this method does not check the operation documents.
            // It passes an empty system name, an editing window name and the editing phase type.
            VisaRemittanceForm oVisaRemittanceForm = new VisaRemittanceForm();
            bResizable = false;
            RForm oRForm = RElementHost.CreateSuitableForm(oVisaRemittanceForm, bResizable);

            oVisaRemittanceForm.SaveParams(p_SS, oRForm, new StringWrapper(String.Empty), "EditVisaMoneyTransfer", (int)PhaseTypes.EDITING);
            SetPhaseWindow(oRForm);
        }

        /// <summary>
        /// Открытие формы выбора услуги Migom для перевода с переменным номиналом
        /// </summary>
        /// <param name="p_nCountryCode">код страны в которую осуществляется перевод</param>
        /// <param name="p_nCurrencyCode">код валюты в которой будет производиться получение средств получателем перевода</param>
        public void OpenMigomServiceSelectForm(IScriptState p_SS, StringWrapper p_nCountryCode, StringWrapper p_sPopulationAggregateName, StringWrapper p_nCurrencyCode)
        {
            // The country code, population aggregate name and currency code are passed to the form
            // unchanged, with no validation here.
            MigomServiceSelectForm oMigomServiceSelectForm = new MigomServiceSelectForm();
            bResizable = false;
            RForm oRForm = RElementHost.CreateSuitableForm(oMigomServiceSelectForm, bResizable);

            oMigomServiceSelectForm.SaveParams(p_SS, oRForm, p_nCountryCode, p_sPopulationAggregateName, p_nCurrencyCode);
            SetPhaseWindow(oRForm);
        }

        public void _OpenMigomServiceSelectForm(IScriptState p_SS, StringWrapper p_nCountryCode, StringWrapper p_sPopulationAggregateName, StringWrapper p_nCurrencyCode)
        {
            // Deletes the record identified by SEID without loading it first and without checking
            // the operation documents.
            RMigomRemittance oMigomSourceDoc = new RMigomRemittance();

            oMigomSourceDoc.ID = p_SS.SEID.Value;

            using (IRSaveProvider oSaveProvider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    oSaveProvider.BeginTransaction(null);

                    oMigomSourceDoc.Delete(oSaveProvider);

                    oSaveProvider.Commit();
                }
                catch (RGeneralException oException)
                {
                    oSaveProvider.Rollback();

                    if (!oException.ErrorCollection.ContainsOnlyWarnings)
                    {
                        p_SS.ErrorCollection.AddRange(oException.ErrorCollection);
                    }
                }
            }
        }
    }
}
