/*
 * A phase view model for the client parameter verification stage; it adds nothing to
 * RBasePhaseViewModel beyond taking the activity.
 */
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using System.Windows;
using QUARATOR.Client.DALDAVEL.Resources;
using QUARATOR.Client.DALDAVEL.Applications.Activities;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.Client.DALDAVEL.Applications.Report;
using QUARATOR.Client.DALDAVEL.Presentation;

namespace QUARATOR.Client.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Модель для просмотра статуса клиентской базы.
    /// </summary>
    public class VerifyClientParametersViewModel : RBasePhaseViewModel
    {
        public VerifyClientParametersViewModel(IActivity activity) : base(activity) { 
        }
    }
}
