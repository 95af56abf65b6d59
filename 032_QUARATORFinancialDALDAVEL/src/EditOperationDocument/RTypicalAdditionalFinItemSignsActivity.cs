/*
 * Opens the typical additional financial item signs screen for one operation document, pairing its
 * view with a model built from the document ID parameter.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Financial.DALDAVEL.EditOperationDocument.TypicalAdditionalFinItemSigns;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.EditOperationDocument
{
  public class RTypicalAdditionalFinItemSignsActivity : RBasePhaseActivity
  {
    private NumberWrapper _operdocID;
    [ActivityParameter(AlternativeName = "ИдентификаторДокумента")]
    private NumberWrapper OperdocID
    {
      get
      {
        if (_operdocID == null)
          _operdocID = new NumberWrapper(0);
        return _operdocID;
      }
      set
      {
        _operdocID = value;
      }
    }

    public RTypicalAdditionalFinItemSignsActivity(IScriptState ss) : base(ss)
      {
    }

    protected override IView OnGetView()
    {
      return (IView) new RTypicalAdditionalFinItemSignsView();
    }

    /// <summary>
    /// There is no new-document branch here: the wrapper's value is always converted and passed as
    /// the ID, and the getter supplies a wrapper of 0 when none was set.
    /// </summary>
    protected override IViewModel OnGetViewModel()
    {
      return (IViewModel) new RTypicalAdditionalFinItemSignsModel((IActivity) this, Convert.ToDecimal(OperdocID.Value));
    }
  }
}
