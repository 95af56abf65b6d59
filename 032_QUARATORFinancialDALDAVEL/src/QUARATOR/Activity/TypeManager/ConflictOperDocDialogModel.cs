/*
 * Holds the state of the conflict dialog: an editable name and ID checked for uniqueness through
 * CutOperDoctList, per-property error messages exposed through IDataErrorInfo, and commands that
 * record a result before closing the window. The constructor makes itself the window's DataContext
 * and keeps the incoming name and ID as the originals. The caller reads Result, ID, Name,
 * SetIDManual and Repeat after ShowDialog returns. Validation runs inside the property setters, so
 * errors appear as soon as a value is bound.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Core;
using QUARATOR.TypeManager;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Activity.TypeManager
{
  /// <summary>
  /// Dialog model shown when an imported typical document clashes with an existing one; Result
  /// tells the importer whether to cancel, save under a new ID and name (MadeNew) or replace the
  /// existing record (ChangeExisting).
  /// </summary>
  public class ConflictOperDocDialogModel : RBaseEditableViewModel, IDataErrorInfo
  {
    private Window parentWindow;
    private Decimal oldId;
    /// <summary>
    /// Starts as Cancel, so a window closed without any command reports Cancel.
    /// </summary>
    private ConflictResult result = ConflictResult.Cancel;
    private Decimal id;
    private bool _setIdManual = false;
    private string name = string.Empty;
    private string oldName;
    /// <summary>
    /// Error messages keyed by property name; the indexer and Error read from it, and an empty
    /// dictionary is what enables OK.
    /// </summary>
    protected Dictionary<string, string> errors = new Dictionary<string, string>();
    private ICommand changeCommand;

    public bool Repeat { get; set; }

    public Window ParentWindow
    {
      get
      {
        return this.parentWindow;
      }
    }

    public ConflictResult Result
    {
      get
      {
        return this.result;
      }
    }

    public Decimal ID
    {
      get
      {
        return this.id;
      }
      set
      {
        this.id = value;
        this.testId();
        this.RaisePropertyChanged("ID");
      }
    }

    /// <summary>
    /// ID uniqueness is checked only while manual ID is on; with it off, any ID error is cleared.
    /// </summary>
    private void testId()
    {
      if (this.SetIDManual && CutOperDoctList.ExistId(this.id))
        this.AddError("ID", "Типовой операционный документ с таким ID  существует");
      else
        this.RemoveError("ID");
    }

    public bool SetIDManual
    {
      get
      {
        return this._setIdManual;
      }
      set
      {
        this._setIdManual = value;
        // Switching manual ID off puts the original ID back before revalidating.
        if (!this._setIdManual)
          this.ID = this.OldId;
        this.testId();
        this.RaisePropertyChanged("SetIDManual");
      }
    }

    public string Name
    {
      get
      {
        return this.name;
      }
      set
      {
        this.name = value;
        // The constructor passes the imported name through this setter, so a name that is already
        // taken is flagged at once and OK stays disabled until it is changed.
        if (CutOperDoctList.ExistName(this.name, new Decimal(-1)))
          this.AddError("Name", "Типовой операционный документ с таким именем  существует");
        else
          this.RemoveError("Name");
        this.RaisePropertyChanged("Name");
      }
    }

    internal Decimal OldId
    {
      get
      {
        return this.oldId;
      }
    }

    public ConflictOperDocDialogModel(Window View, string Name, Decimal Id) : base((IActivity) null)
      {
      this.parentWindow = View;
      // Name and ID go through their setters so the initial values are validated; ID is set before
      // oldId, which is harmless because manual ID is still off and testId only clears.
      this.Name = Name;
      this.oldName = Name;
      this.ID = Id;
      this.oldId = Id;
      View.DataContext = (object) this;
    }

    public ICommand ChangeCommand
    {
      get
      {
        if (this.changeCommand == null)
          this.changeCommand = (ICommand) new RDelegateCommand((Action) (() => this.ReloadExe()), new Func<bool>(this.CanReload));
        return this.changeCommand;
      }
    }

    private void ReloadExe()
    {
      this.result = ConflictResult.ChangeExisting;
      this.parentWindow.Close();
    }

    private bool CanReload()
    {
      // Replacing the existing record is allowed only while name and ID are unchanged, manual ID
      // is off, and the indexer has no messages under the two constant-name keys.
      if (this.oldName == this.Name && this.OldId == this.ID && (!this.SetIDManual && string.IsNullOrEmpty(this["SetConstantName"])) && string.IsNullOrEmpty(this["SetFileConstantName"]))
        return true;
      return false;
    }

    protected override void OnCloseCommand()
    {
      this.result = ConflictResult.Cancel;
      this.ParentWindow.Close();
    }

    protected override void OnOkCommand()
    {
      this.result = ConflictResult.MadeNew;
      this.ParentWindow.Close();
    }

    protected override bool OnCanOkCommand()
    {
      return string.IsNullOrEmpty(this.Error);
    }

    public void AddError(string PropertyName, string Error)
    {
      // Replacing the message of an existing key raises no change notification; only a newly added
      // key notifies Error and the property.
      if (this.errors.ContainsKey(PropertyName))
      {
        this.errors[PropertyName] = Error;
      }
      else
      {
        this.errors.Add(PropertyName, Error);
        this.RaisePropertyChanged("Error");
        this.RaisePropertyChanged(PropertyName);
      }
    }

    public void RemoveError(string PropertyName)
    {
      if (!this.errors.ContainsKey(PropertyName))
        return;
      this.errors.Remove(PropertyName);
      this.RaisePropertyChanged(PropertyName);
      this.RaisePropertyChanged("Error");
    }

    public string Error
    {
      get
      {
        string allErrors = string.Empty;
        foreach (string propertyName in this.errors.Keys)
          allErrors = allErrors + this.errors[propertyName] + Environment.NewLine;
        return allErrors;
      }
    }

    public string this[string propertyName]
    {
      get
      {
        if (this.errors.ContainsKey(propertyName))
          return this.errors[propertyName];
        return string.Empty;
      }
    }
  }
}
