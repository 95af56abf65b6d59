/*
 * Starts the export of operation documents to XML with a progress bar, passing the export model
 * the list of document IDs to write.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.TypeManager;
using QUARATOR.Core.OperationEngine;
using QUARATOR.CoreActivities.ProgressBar;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.Activity.TypeManager
{
  internal class OperDocToXMLActivity : RProgressBarActivity
  {
    private List<Decimal> _selection;

    public List<Decimal> Selection
    {
      get
      {
        if (_selection == null)
          _selection = new List<decimal>();
        return _selection;
      }
    }

    public OperDocToXMLActivity(IScriptState scriptState)
      : base(scriptState)
    {
    }

    protected override IViewModel OnGetViewModel()
    {
      // A null field means Selection was never read, so the IDs of all documents in the script
      // state are used; once Selection has been read, that list is passed unchanged, even if it is
      // empty.
      if (_selection == null)
      {
        foreach (IOperationDocument operationDocument in this.ScriptState.OperationDocuments)
          this.Selection.Add(operationDocument.PrimaryObjectID);
      }
      return (IViewModel) new OperDocToXmlModel((IActivity) this,this.Selection);
    }
  }
}
