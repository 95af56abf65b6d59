/*
 * Validates every accounting transaction viewer in the collection and gathers all problems into
 * one error collection. For each item, the item's own validation errors are added first. Then two
 * settlement-bank checks run, comparing accounts by the ID of their settlement bank. The first
 * requires the debit and credit accounts to share a settlement bank. The second applies when an
 * exchange difference is present and requires the exchange-difference account to share the debit
 * account's settlement bank. If no item has a problem, the returned collection is empty.
 */
using System.Collections.Generic;
using QUARATOR.Business.Financial;
using QUARATOR.Business.BankTopology;
using QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels;
using QUARATOR.CoreActivities.Applications.Services;
using QUARATOR.Financial.DALDAVEL.Applications.Activities;
using IBANCheck;
using QUARATOR.Business.Money;
using QUARATOR.Common;
using QUARATOR.Core.Data;
using QUARATOR.Business.Payment;
using QUARATOR.Core;
using QUARATOR.Business.BankTopology.TransferSystem;
using QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels.Surrogate;
using QUARATOR.Business.Core;
using QUARATOR.HostInteraction.Core;
using QUARATOR.Interfaces.RWS.Applications.BusinessTransactionState;
using QUARATOR.HostInteraction.MetaDataPull;
using QUARATOR.Workflow.BankTransaction;
using QUARATOR.Interfaces.RWS.Applications.Interfaces.Converters;
using QUARATOR.WindowsServices;
using QUARATOR.WindowsServices.View;
using QUARATOR.Business.Payment.SearchEngine;
using QUARATOR.Business.Address;
using QUARATOR.ViewModel.Core;
using QUARATOR.Financial.DALDAVEL.Applications.RoleDescriptors;
using QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels;
using QUARATOR.Collection;
using QUARATOR.Core.Unity;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    public class AccountingTransactionViewerCollection : RBaseObjectCollection<AccountingTransactionViewer>
    {
        public IErrorCollection Validate()
        {
            IErrorCollection objErrorCollection = new RErrorCollection();
            foreach (AccountingTransactionViewer item in this)
            {
                // The item's own errors come first, so each item's cross-account errors follow its
                // own in the result.
                objErrorCollection.AddRange(item.Validate());

                // This runs only when both accounts are set; a missing side is left to the item's
                // own validation.
                if (item.Debit != null && item.Credit != null && item.Debit.SettlementBank.ID != item.Credit.SettlementBank.ID)
                {
                    IError objError = new RError("TEXT", "Счета по дебету и кредиту в разных расчетных агентах");
                    objErrorCollection.Add(objError);
                }

                // A zero exchange difference amount skips this check, even when an
                // exchange-difference account is set.
                if (item.ExchangeDifferenceSumAmount != 0 && item.ExchangeDifference != null && item.Debit != null && item.ExchangeDifference.SettlementBank.ID != item.Debit.SettlementBank.ID)
                {
                    IError objError = new RError("TEXT", "Счета по дебету и курсовой разнице в разных расчетных агентах");
                    objErrorCollection.Add(objError);
                }
            }

            return objErrorCollection;
        }
    }
}
