/*
 * Gives the client editing phase a view model built on ClientViewModel, using the Internal
 * card-change document strategy with both flags false. It exposes its activity typed as
 * ClientEditActivity and adds no state of its own, so everything else comes from the base class.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using PM.Business.PopUps;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Base;
using QUARATOR.Business.Client;
using QUARATOR.BankOperation.Proxy;
using QUARATOR.BankOperation.ViewModels;
using QUARATOR.BankOperation.ValidationRules;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankOperation.View;
using QUARATOR.Business.CorBanking;
using QUARATOR.Business.CRM;
using QUARATOR.Common;
using QUARATOR.Controls;
using QUARATOR.Controls.Dialogs;
using QUARATOR.Controls.ValidationRules;
using QUARATOR.Core;
using QUARATOR.Client.Workflow.Services;
using QUARATOR.Client.Workflow.Services.Client;
using QUARATOR.Client.DALDAVEL.Applications.Activities;
using QUARATOR.Client.DALDAVEL.Applications.Dialogs;
using QUARATOR.Client.DALDAVEL.Base.Expressions;
using QUARATOR.Commands;
using QUARATOR.TypeManager;
using QUARATOR.ViewModel;
using QUARATOR.ViewModel.Commands;
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.WizardViewModels;
using QUARATOR.PhaseViewModel;
using QUARATOR.TypeManager.Parameters.Base;
using QUARATOR.TypeManager.Parameters.Editors;
using QUARATOR.ViewModel.ValidationRules;

namespace QUARATOR.Client.DALDAVEL.Applications.ViewModels
{
    public class ClientEditViewModel : ClientViewModel
    {
        public ClientEditViewModel(IActivity activity)
            : base(activity, CardChangeDocumentStrategy.Internal, false, false)
        {
        }
        /// <summary>
        /// Uses an as cast, so it is null whenever Activity is not a ClientEditActivity; code that
        /// needs the edit activity's members reads them through this property.
        /// </summary>
        protected ClientEditActivity PhaseActivity
        {
            get
            {
                return Activity as ClientEditActivity;
            }
        }
    }

}
