/*
 * Phase activity that supplies a fresh RCalendarDateView and an RCalendarDateViewModel bound to
 * itself, and reports the ID of the object being worked on.
 */
namespace QUARATOR.Address.DALDAVEL.Presentation
{
  using System;
  using QUARATOR.Activity.Core;
  using QUARATOR.Collection.Data;
  using QUARATOR.Core;
  using QUARATOR.Core.Data;
  using QUARATOR.Core.OperationEngine;
  using QUARATOR.ViewModel.Core;

  internal class RCalendarDateActivity : RBasePhaseActivity
  {
    public RCalendarDateActivity(IScriptState scriptState) : base(scriptState)
    {
    }

    protected override QUARATOR.View.Core.IView OnGetView()
    {
      return new RCalendarDateView();
    }
    protected override IViewModel OnGetViewModel()
    {
      return new RCalendarDateViewModel(this);
    }
    public decimal? PrimaryObjectID
    {
      get
      {
        // With no operation documents the value falls back to CalendarId, and is null when that is
        // null; otherwise the first document's PrimaryObjectID is returned, even if CalendarId is
        // set.
        if (ScriptState.BankOperation.OperationDocuments.Count < 1)
        {
          if (this.CalendarId.IsNull)
            return null;
          else
            return this.CalendarId.Value;
        }
        return ScriptState.BankOperation.OperationDocuments[0].PrimaryObjectID;

      }
    }
    public NumberWrapper CalendarId { get; set; }
    public NumberWrapper NewMode { get; set; }
  }
}
