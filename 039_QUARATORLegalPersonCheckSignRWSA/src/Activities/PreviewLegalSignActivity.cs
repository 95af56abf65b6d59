/*
 * Defines the read-only preview step for a signature-sample card. It supplies
 * PreviewLegalSignViewModel and PreviewLegalSignView, and CardID is its only input; the view model
 * shows the card as absent when the ID is missing or negative.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.LegalPersonCheckSign.RWS.Applications.ViewModels;
using QUARATOR.LegalPersonCheckSign.RWS.Applications.Views;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;

namespace QUARATOR.LegalPersonCheckSign.RWS.Applications.Activities
{
  public class PreviewLegalSignActivity : RBasePhaseActivity
	{
    public PreviewLegalSignActivity(IScriptState scriptState)
      : base(scriptState)
    {
    }

    protected override IViewModel OnGetViewModel()
    {
      return new PreviewLegalSignViewModel(this);
    }

    protected override IView OnGetView()
    {
      return new PreviewLegalSignView();
    }

    public NumberWrapper CardID { get; set; }
    
      }
}
