/*
 * Shows the confirmation code type input screen. It hands the Token string set by the caller to
 * SetTokenViewModel when that view model is created.
 */
#region Usings

using QUARATOR.Activity.Core;
using QUARATOR.Client.DALDAVEL.Applications.Activities;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Payment.DALDAVEL.Presentation;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

#endregion

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Предоставляет интерфейс ввода типов кодов подтверждения.
    /// </summary>
    public class SetTokenActivity : RBaseEditableVisualActivity
    {

        protected override IView OnGetView()
        {
            return new SetTokenView();
        }

        protected override IViewModel OnGetViewModel()
        {
            // Token is read at this point, so it must be assigned before the view model is
            // requested.
            return new SetTokenViewModel(this, Token);
        }

        public string Token { get; set; }
    }

}
