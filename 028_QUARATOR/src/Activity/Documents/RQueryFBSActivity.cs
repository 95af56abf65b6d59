/*
 * Validates the operation documents and the "РежимРаботы" stage parameter when the stage starts,
 * then sets the view model's edit mode before calling the base start. The WorkMode property turns
 * a missing or empty value into 0, so OnStarting always compares against an actual number. The
 * view and the view model are built fresh on each request.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.Documents;
using QUARATOR.View.Core;
using QUARATOR.View.Documents;
using QUARATOR.Core;
using QUARATOR.Common;

namespace QUARATOR.Activity.Documents
{
  internal class RQueryFBSActivity : RBasePhaseActivity
  {
    /// <summary>
    /// Backing field for WorkMode; the getter replaces it when it is null or holds no value.
    /// </summary>
    private NumberWrapper objWorkMode;
    /// <summary>
    /// Конструктор класса RQueryFBSActivity
    /// </summary>
    /// <param name="scriptState">Состояние сценария</param>
    public RQueryFBSActivity(IScriptState scriptState)
      : base(scriptState)
    {
    }

    /// <summary>
    ///  Получить представление.
    /// </summary>
    protected override IView OnGetView()
    {
      return new RQueryFBSView();
    }

    /// <summary>
    /// Получить модель представления.
    /// </summary>
    protected override IViewModel OnGetViewModel()
    {
        return new RQueryFBSViewModel(this);
    }

    protected override void OnStarting(IActivityParameters activityParameters)
    {
      // With no operation documents, only work mode 2 is accepted. For example, a missing
      // parameter reads as 0, so an empty document list then records VBS04 with the operation id.
      if (this.ScriptState.OperationDocuments.Count == 0 && (WorkMode.Value != new decimal(2) || !WorkMode.Value.HasValue))
      {
        this.ScriptState.AddError("VBS04", this.ScriptState.OPID.ToString());
        this.Terminate();
      }
      // More than one operation document is reported as OPERDOC004, whatever the mode.
      if (this.ScriptState.OperationDocuments.Count > 1)
      {
        this.ScriptState.AddError("OPERDOC004", this.ScriptState.OPID.ToString());
        this.Terminate();
      }
      // Values 0, 1 and 2 map to read-only, editing and new. The getter guarantees that a value is
      // present here.
      if (WorkMode.Value == new decimal(0) && WorkMode.Value.HasValue)
        this.ViewModel.EditMode = ViewModelEditMode.emForReadOnly;
      else if (WorkMode.Value == new decimal(1) && WorkMode.Value.HasValue)
        this.ViewModel.EditMode = ViewModelEditMode.emForEditing;
      else if (WorkMode.Value == new decimal(2) && WorkMode.Value.HasValue)
        this.ViewModel.EditMode = ViewModelEditMode.emForNew;
      else
      {
        // Any other number, for example a stored 3, is reported as SM047 with the text
        // "3^РежимРаботы^1445".
        this.ScriptState.AddError("SM047", WorkMode.Value.ToString() + "^РежимРаботы^1445");
        this.Terminate();
      }
      base.OnStarting(activityParameters);
    }

    [ActivityParameter(AlternativeName = "РежимРаботы")]
    private NumberWrapper WorkMode
    {
      get
      {
        // A null wrapper, or one holding no value, is replaced by a stored wrapper holding 0, so
        // later reads return that same object.
        if (this.objWorkMode == null || !this.objWorkMode.Value.HasValue)
          this.objWorkMode = new NumberWrapper(new Decimal?(new Decimal(0)));
        return this.objWorkMode;
      }
      set
      {
        this.objWorkMode = value;
      }
    }
  }
}
