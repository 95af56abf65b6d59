/*
 * Defines the workflow step for editing a legal entity's signature-sample card. It supplies a
 * LegalPersonInfoViewModel bound to itself and a LegalPersonInfoView. Its number properties carry
 * the step's inputs, which the view model reads once in its constructor, and they receive the
 * saved card's ID and type as outputs.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Controls;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.LegalPersonCheckSign.RWS.Applications.ViewModels;
using QUARATOR.LegalPersonCheckSign.RWS.Applications.Views;
using QUARATOR.Security.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;

namespace QUARATOR.LegalPersonCheckSign.RWS.Applications.Activities
{
  public class LegalPersonInfoActivity : RBasePhaseActivity
	{
    public LegalPersonInfoActivity(IScriptState scriptState)
        : base(scriptState)
    {
    }
    
    protected override IViewModel OnGetViewModel()
    {
        return new LegalPersonInfoViewModel(this);
    }

    protected override IView OnGetView()
    {
        return new LegalPersonInfoView();
    }

    /// <summary>
    /// Starts as an empty wrapper rather than null; the view model still checks its value for
    /// presence before using it.
    /// </summary>
    NumberWrapper cardID = new NumberWrapper();
    public NumberWrapper CardID
    {
      get { return cardID; }
      set { cardID = value; }
    }
    
    public NumberWrapper NewMode { get; set; }

    public NumberWrapper OwnerID { get; set; }

    public NumberWrapper TypeID{ get; set; }

    [ActivityParameter(AlternativeName = "ObjectID")]
    public NumberWrapper ObjectID { get; set; }

    [ActivityParameter(AlternativeName = "ObjectTypeID")]
    public NumberWrapper ObjectTypeID { get; set; }
  }
}
