/*
 * Progress-bar activity whose view model asks for OperDocXML files and imports the typical
 * operation documents they contain.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.CoreActivities.ProgressBar;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Activity.TypeManager
{
  internal class LoadOperDocFromXmlActivity : RProgressBarActivity
  {
    public LoadOperDocFromXmlActivity(IScriptState ScriptState) : base(ScriptState)
      {
    }

    protected override IViewModel OnGetViewModel()
    {
      return (IViewModel) new LoadOperDocFromXmlModel((IActivity) this);
    }
  }
}
