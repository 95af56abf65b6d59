/*
 * Declares an internal two-member enumeration, visible only within this assembly, that chooses
 * between no rule and the ShortCurrencyName rule.
 */
using System.Windows;
using System.Windows.Threading;

using QUARATOR.Core;
using QUARATOR.Core.AppSystem;
using QUARATOR.Core.Queue.BusinessCommon;
using QUARATOR.Core.Data.Common;
using QUARATOR.Core.Data.Common.Selection;
using QUARATOR.Business;
using QUARATOR.Business.Payment;
using QUARATOR.Business.Money;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Business.ExternalSystem.Common;
using QUARATOR.Business.ExternalSystem.Selection;
using QUARATOR.Business.Client;
using QUARATOR.Business.CardFile;
using QUARATOR.Business.PaymentTimeLine;
using QUARATOR.Business.ReportUnits;
using QUARATOR.Interfaces.CardFile;

using QUARATOR.CardFile.Applications.Presenters;

using QUARATOR.Controls.Presentation;
using PelmeTec.QUARATOR.Base.Applications.ViewModels;
using QUARATOR.XamlControls;
using QUARATOR.FinancialAPI;
using QUARATOR.ExternalSystem.Common;

using QUARATOR.ExternalSystem.AS.Factories;
using QUARATOR.Cydalix.BankTopologyAPI;
using QUARATOR.ExternalSystem.AS.Services;
using QUARATOR.Agree.DALDAVEL;
using QUARATOR.BankOperation.Core;
using QUARATOR.Data.Common;

namespace QUARATOR.CardFile.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Members take implicit values in declaration order, so None is 0 and ShortCurrencyName is 1;
    /// reordering them changes any stored or compared numbers.
    /// </summary>
    internal enum ClientOrganizationEmbossingNameRules
    {
        /// <summary>
        /// As the zero member, None is what an unassigned field of this type reads as.
        /// </summary>
        None,
        ShortCurrencyName
    }
}
