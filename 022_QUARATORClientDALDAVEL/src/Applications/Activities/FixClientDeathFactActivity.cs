/*
 * Builds the view and view model for a phase activity whose only input is the client identifier
 * parameter; the activity hands itself to the view model.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Client.DALDAVEL.Applications.ViewModels;
using QUARATOR.Client.DALDAVEL.Presentation;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.Core;

namespace QUARATOR.Client.DALDAVEL.Applications.Activities
{
  public class FixClientDeathFactActivity : RBasePhaseActivity
  {
    public FixClientDeathFactActivity(IScriptState scriptState) : base(scriptState) { }

    protected override QUARATOR.View.Core.IView OnGetView()
    {
      return new QUARATOR.Client.DALDAVEL.Presentation.FixClientDeathFactView();
    }

    protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
    {
      // Passing this gives the view model access to the public ClientID parameter.
      return new QUARATOR.Client.DALDAVEL.Applications.ViewModels.FixClientDeathFactViewModel(this);
    }

    /// <summary>
    /// Backing field for ClientID; nothing assigns it here, so it stays null until the property
    /// setter runs.
    /// </summary>
    private NumberWrapper clientID;
    /// <summary>
    /// Идентификатор клиента
    /// </summary>
    [ActivityParameter(AlternativeName = "ИДКлиента")]
    public NumberWrapper ClientID
    {
      get
      {
        return clientID;
      }
      set
      {
        clientID = value;
      }
    }
  }
}
