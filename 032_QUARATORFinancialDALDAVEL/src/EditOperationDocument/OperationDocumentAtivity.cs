/*
 * Opens the operation document editor: a full document view paired with a view model that edits an
 * existing document when the ID parameter carries a value, and creates a new document otherwise.
 * The ID comes from the activity parameter and is read only when the view model is built.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Financial.DALDAVEL.OperationDocument;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.EditOperationDocument
{
  internal class OperationDocumentAtivity : RBasePhaseActivity
  {
    /// <summary>
    /// Backing field for the document ID; the getter fills it with a wrapper of 0 on first read, so
    /// reads of OperdocID never return null.
    /// </summary>
    private QUARATOR.Core.NumberWrapper _operdocID;
    [ActivityParameter(AlternativeName = "ИдентификаторДокумента")]
    private QUARATOR.Core.NumberWrapper OperdocID
    {
      get
      {
        if (this._operdocID == null)
          this._operdocID = new QUARATOR.Core.NumberWrapper(0M);
        return this._operdocID;
      }
      set
      {
        this._operdocID = value;
      }
    }

    public OperationDocumentAtivity(QUARATOR.Core.OperationEngine.IScriptState ScriptState) : base(ScriptState)
      {
    }

    protected override QUARATOR.View.Core.IView OnGetView()
    {
      return (QUARATOR.View.Core.IView) new OperationDocumentFullView();
    }

    protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
    {
      IViewModel viewModel;
      // The title is set after construction because it reads the name of the document the view
      // model loaded for that ID.
      if (this.OperdocID != null && this.OperdocID.Value.HasValue)
      {
        EditOperDocumentViewModel documentViewModel = new EditOperDocumentViewModel((IActivity) this, Convert.ToDecimal(this.OperdocID.Value));
        ((QUARATOR.ViewModel.Core.RBaseViewModel) documentViewModel).Title = string.Format("Редактирование операционного документа '{0}'", (object) documentViewModel.OperationDocument.Name);
        viewModel = (IViewModel) documentViewModel;
      }
      else
      {
        EditOperDocumentViewModel documentViewModel = new EditOperDocumentViewModel((IActivity) this);
        ((QUARATOR.ViewModel.Core.RBaseViewModel) documentViewModel).Title = "Создание нового операционного документа";
        viewModel = (IViewModel) documentViewModel;
      }
      return viewModel;
    }
  }
}
