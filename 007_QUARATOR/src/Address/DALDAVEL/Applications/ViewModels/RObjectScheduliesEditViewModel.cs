/*
 * Edits the reception schedules of one object (an address or a house) taken from the phase
 * activity. OnInitialize loads the owner and its type name and then loads the schedule collection
 * for it. If loading the owner fails, it uses a bare RObject carrying the same ID and type
 * instead. Validation copies the collection's errors onto the view model, and saving writes the
 * collection through the provider before the base save. OK asks the user for confirmation first.
 */
using System;
using QUARATOR.ViewModel.Core;
using QUARATOR.Controls.WPF.HeaderContentPresenter;
using QUARATOR.Common;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Default.Edit;
using QUARATOR.Business.Schedule;
using QUARATOR.Collection;
using QUARATOR.Address.DALDAVEL.Presentation;
using QUARATOR.Business.Core;
using QUARATOR.Core;

namespace QUARATOR.Address.DALDAVEL.Applications.ViewModels
{
  /// <summary>
  /// Режим редактирования графика приёма объекта (адреса/дома).
  /// </summary>
  public class RObjectScheduliesEditViewModel : RBaseEditableViewModel
  {
    public RObjectScheduliesEditViewModel(IActivity activity)
      : base(activity)
    {
      // If the activity is of another type, this is null and OnInitialize throws.
      this.phaseActivity = activity as RObjectScheduliesEditActivity;
      this.UseStandardUserConfirmFramework = true;
      this.ConfirmQuestionOnOk = true;
    }

    #region Объекта, графики приёма которого редактируются

    private IObject owner;
    /// <summary>
    /// Возвращает или задает объект, графики приёма которого редактируются.
    /// </summary>
    public IObject Owner
    {
      get { return this.owner; }
      set
      {
        this.owner = value;
        this.RaisePropertyChanged(() => this.Owner);
      }
    }
    #endregion

    #region  Графики приёма объекта

    private RObjectScheduleCollection schedulies;
    /// <summary>
    /// Возвращает или задает коллекцию графиков приёма объекта
    /// </summary>
    public RObjectScheduleCollection Schedulies
    {
      get { return this.schedulies; }
      set
      {
        this.schedulies = value;
        this.RaisePropertyChanged(() => this.Schedulies);
      }
    }
    #endregion

    #region Наименование типа объекта

    private string typeName;

    /// <summary>
    /// Возвращает или задает наименование типа объекта.
    /// </summary>
    public string TypeName
    {
      get { return this.typeName; }
      set
      {
        this.typeName = value;
        this.RaisePropertyChanged(() => this.TypeName);
      }
    } 
    #endregion

    #region IsReadOnly

    private bool isReadOnly;
    /// <summary>
    /// Возвращает или устанавливает признак формы только для чтения.
    /// </summary>
    public bool IsReadOnly
    {
      get { return this.isReadOnly; }
      set
      {
        this.isReadOnly = value;
        this.RaisePropertyChanged(() => this.IsReadOnly);
      }
    }
    #endregion

    #region Инициализация

    RObjectScheduliesEditActivity phaseActivity;

    protected override void OnInitialize()
    {
      base.OnInitialize();

      // Read before the try block, so the read-only flag is set even when the owner fails to load.
      this.IsReadOnly = phaseActivity.IsReadOnly;
      try
      {
        // If Owner is not an IObject, the cast yields null and Load throws NullReferenceException.
        // That lands in the fallback below like any load failure.
        this.Owner = phaseActivity.Owner as IObject;
        this.Owner.Load();
        this.TypeName = this.Owner.MetadataObject.Name;
      }
      catch (Exception)
      {
        // The fallback object carries only the ID and type. Its type name comes from the standard
        // object-type list, looked up by the type ID truncated to int.
        this.Owner = new RObject(true);
        this.Owner.ID = phaseActivity.Owner.ID;
        this.Owner.TypeID = phaseActivity.Owner.TypeID;
        this.TypeName = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.StandardObjectTypes).FindByID((int)phaseActivity.Owner.TypeID).Name;
      }
      // Schedules load for whichever owner was set, loaded or fallback.
      this.Schedulies = new RObjectScheduleCollection(Owner);
      this.Schedulies.Load();
    }
    #endregion

    #region Сохранение

    protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
     {
       // Schedules are saved through the same provider as the base save, ahead of it.
       this.Schedulies.Save(provider);
     base.VirtOnSave(provider, okCommandParam);
     }
    #endregion

    #region Валидация данных перед сохранением

    protected override void OnValidate()
    {
      base.OnValidate();
      // Each collected error is passed to SetError with its code and parameters. An empty
      // collection adds nothing beyond the base validation.
      RErrorCollection errors = this.Schedulies.ValidateSchedulies() ;
      if (!errors.IsEmpty)
        foreach (RError error in errors)
        {
          this.SetError(error.Code, error.Parameters);
        }
    } 
    #endregion Валидация данных перед сохранением
  }
}
