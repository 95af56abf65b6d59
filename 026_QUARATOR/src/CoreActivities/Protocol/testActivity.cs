/*
 * Defines a phase activity that builds its view as a new testWindow and its view model as a
 * testModel bound back to the activity; the model adds nothing beyond its base.
 */
using System.Windows.Controls;
using QUARATOR.Core;
using QUARATOR.Core.ActionManagers.Actions;
using QUARATOR.Core.ActionManagers.Actions.PhaseActions;
using QUARATOR.Core.CommonObjectModel;
using QUARATOR.Core.Errors;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Utils;
using QUARATOR.View.Core;
using QUARATOR.Interfaces;
using QUARATOR.Business;
using QUARATOR.Reports;

namespace QUARATOR.CoreActivities.Protocol
{
  public class testActivity : RBasePhaseActivity
  {
    #region Components
    internal System.Windows.Controls.TextBox _portokolTextBox;
    #endregion
    public testActivity(IScriptState ss)
      : base(ss)
    {
    }

    /// <summary>
    /// Builds a new window on each call; nothing here caches it.
    /// </summary>
    protected override IView OnGetView()
    {
        return new testWindow();
    }

    protected override IViewModel OnGetViewModel()
    {
      // Passes this activity so the model is tied to its creator.
      return new testModel(this);
    }
  }

  public class testModel : RBasePhaseViewModel
  {
    public testModel(IActivity a)
      : base(a)
    {
    }
    
  }
}
