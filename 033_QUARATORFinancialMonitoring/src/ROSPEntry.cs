/*
 * Wraps a stop-list entry record as a business object, and most properties read and write that
 * record through the private Entry property, which loads or creates it on first use. Contact
 * details and codes are kept as roles on the record, each found by a fixed code in its Comment.
 * CheckTypeID picks the object type ID from the list type string. Saving first copies Description
 * into the main name and then logs an add or modify event. Deleting first asks the database
 * service through ROSPEntryCanDeleteAdapter and throws if it answers zero.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using QUARATOR.Common;
using QUARATOR.FinancialMonitoring.BR;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Core;
using QUARATOR.Business.Core;

namespace QUARATOR.FinancialMonitoring
{
  /// <summary>
  /// Запись ОСП
  /// </summary>
  public class ROSPEntry : RBusinessObject<StoplistSubjectState>, IOSPEntry
  {

    /// <summary>
    /// The wrapped record stays null until a constructor or the Entry getter fills it; CheckTypeID
    /// reads this field directly, so it must be set before that call.
    /// </summary>
    private RStoplistEntry entry;
    /// <summary>
    /// Lazily filled by RoleDescriptions; maps role codes to the category text given to newly
    /// created roles.
    /// </summary>
    private Dictionary<string, string> roleDescriptions;

    #region Конструкторы

    public ROSPEntry()
      : base()
    { }

    public ROSPEntry(decimal id)
      : base(id)
    { }

    /// <summary>
    /// Creates a new entry in a given list. If no list has that ID, Stoplist stays null. The state
    /// is set to Actual, and the type ID is then taken from the list type.
    /// </summary>
    public ROSPEntry(bool isNew, decimal stopListID)
      : base(isNew)
    {
      IStoplist stopList = RStoplistCollection.StoplistCollection.Where(p => p.ID == stopListID).FirstOrDefault();
      this.entry = new RStoplistEntry(isNew);

      this.entry.Stoplist = stopList;
      this.entry.ApplicationState = StoplistSubjectState.Actual;

      // The entry is already assigned here, as CheckTypeID needs; with no matching list no type ID
      // is set, but ApplicationStateID is still copied.
      this.CheckTypeID();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Поле ссылки на запись
    /// </summary>
    public decimal? StopListID
    {
      get
      {
        return this.Entry.Stoplist == null ? null : (decimal?)this.Entry.Stoplist.ID;
      }

      set
      {
        decimal? slid = value;
        // A null value clears the list; an ID that matches no list also leaves Stoplist null, so
        // the getter then returns null.
        if (slid.HasValue)
        {
          IStoplist stopList = RStoplistCollection.StoplistCollection.Where(p => p.ID == slid).FirstOrDefault();
          this.Entry.Stoplist = stopList;
        }
        else
          this.Entry.Stoplist = null;

        this.RaisePropertyChanged(() => this.StopListID);
      }
    }

    /// <summary>
    /// Тип ОСП, которому принадлежит запись ОСП
    /// </summary>
    public OSPDictionaryTypes? DictionaryType
    {
      get
      {
        OSPDictionaryTypes? ret = null;
        if (this.Entry.Stoplist != null)
          ret = this.getDirectoryType(this.Entry.Stoplist.StoplistType);
        return ret;
      }
    }

    public string DictionaryName
    {
      get { return this.Entry.Stoplist == null ? String.Empty : this.Entry.Stoplist.Name; }
    }

    /// <summary>
    /// Запись ОСП из базы данных
    /// </summary>
    private RStoplistEntry Entry
    {
      get
      {
        this.CheckLoad();
        // The field can still be null after the parameterless or ID constructor; a nonzero ID
        // means an existing record, which is loaded by that ID.
        if (this.entry == null)
        {
          //Дополнительно обрабатываем ситуацию, бывают случаи, что в данном свойстве не определена Запись ОСП.
          if (this.ID != 0)
          {
            this.entry = new RStoplistEntry();
            this.entry.ID = this.ID;
            this.entry.Load();
          }
          else
          {
            //Т.е. нет ID и нет записи ОСП, значит это новая запись.
            this.entry = new RStoplistEntry(this.New);
            this.entry.Stoplist = RStoplistCollection.StoplistCollection.Where(stoplist => stoplist.ID == this.StopListID).FirstOrDefault();
            this.ApplicationState = StoplistSubjectState.Actual;
          }
          // Derives the type ID from the list type just found, as the list constructor does.
          this.CheckTypeID();
        }
        return this.entry;
      }
    }

    /// <summary>
    /// Наименование ОСП
    /// </summary>
    [RValidateProperty]
    public string Name
    {
      get { return this.Entry.Description; }
      set
      {
        this.Entry.Description = value;
        this.RaisePropertyChanged(() => this.Name);
        
        //Обновляем Роль "Наименование"
        base.Name = value;
      }
    }

    /// <summary>
    /// Код субъекта
    /// </summary>
    public decimal? RegionCode
    {
      // Stored as role text and parsed with Decimal.Parse: a role title "77" gives 77, a missing
      // or empty role gives null, and non-numeric text makes Decimal.Parse throw.
      get { return this.GetRoleTitleByCommentNumber("RGN"); }
      set
      {
        // Null is stored as an empty title, which reads back as null.
        this.SetRoleTitleByCommentNumber("RGN", value);
        this.RaisePropertyChanged(() => this.RegionCode);
      }
    }

    /// <summary>
    /// Код подразделения
    /// </summary>
    public decimal? RegionDepartmentCode
    {
      get { return this.GetRoleTitleByCommentNumber("RGNC"); }
      set
      {
        this.SetRoleTitleByCommentNumber("RGNC", value);
        this.RaisePropertyChanged(() => this.RegionDepartmentCode);
      }
    }


    /// <summary>
    /// Почтовый адрес
    /// </summary>
    public string PostAddress
    {
      // A missing role reads as an empty string; setting the value creates the role if it does not
      // exist.
      get { return this.GetRoleTitleByComment("ADDR"); }
      set
      {
        this.SetRoleTitleByComment("ADDR", value);
        this.RaisePropertyChanged(() => this.PostAddress);
      }
    }

    /// <summary>
    /// ФИО руководителя
    /// </summary>
    public string BossFIO
    {
      get { return this.GetRoleTitleByComment("BFIO"); }
      set
      {
        this.SetRoleTitleByComment("BFIO", value);
        this.RaisePropertyChanged(() => this.BossFIO);
      }
    }

    /// <summary>
    /// Телефон
    /// </summary>
    public string Phone
    {
      get { return this.GetRoleTitleByComment("PHONE"); }
      set
      {
        this.SetRoleTitleByComment("PHONE", value);
        this.RaisePropertyChanged(() => this.Phone);
      }
    }

    /// <summary>
    /// Факс
    /// </summary>
    public string Fax
    {
      get { return this.GetRoleTitleByComment("FAX"); }
      set
      {
        this.SetRoleTitleByComment("FAX", value);
        this.RaisePropertyChanged(() => this.Fax);
      }
    }

    /// <summary>
    /// Телефон службы поддержки
    /// </summary>
    public string ServicePhone
    {
      get { return this.GetRoleTitleByComment("TPHONE"); }
      set
      {
        this.SetRoleTitleByComment("TPHONE", value);
        this.RaisePropertyChanged(() => this.ServicePhone);
      }
    }

    /// <summary>
    /// Телефон службы поддержки 2
    /// </summary>
    public string ServicePhone2
    {
      get { return this.GetRoleTitleByComment("TPHONE2"); }
      set
      {
        this.SetRoleTitleByComment("TPHONE2", value);
        this.RaisePropertyChanged(() => this.ServicePhone2);
      }
    }

    /// <summary>
    /// Рабочее время
    /// </summary>
    public string WorkTime
    {
      get { return this.GetRoleTitleByComment("WORKTIME"); }
      set
      {
        this.SetRoleTitleByComment("WORKTIME", value);
        this.RaisePropertyChanged(() => this.WorkTime);
      }
    }

    /// <summary>
    /// Поддерживаемая территория
    /// </summary>
    public string Territory
    {
      // The key must match the stored role Comment and the RoleDescriptions key character for
      // character.
      get { return this.GetRoleTitleByComment("TERRITOTY"); }
      set
      {
        this.SetRoleTitleByComment("TERRITOTY", value);
        this.RaisePropertyChanged(() => this.Territory);
      }
    }

    /// <summary>
    /// Codes that are not in this table give new roles an empty category.
    /// </summary>
    private Dictionary<string, string> RoleDescriptions
    {
      get
      {
        if (this.roleDescriptions == null)
        {
          this.roleDescriptions = new Dictionary<string, string>();
          this.roleDescriptions.Add("ADDR", "Почтовый адрес");
          this.roleDescriptions.Add("BFIO", "ФИО руководителя");
          this.roleDescriptions.Add("PHONE", "Телефон");
          this.roleDescriptions.Add("FAX", "Факс");
          this.roleDescriptions.Add("TPHONE", "Телефон службы поддержки");
          this.roleDescriptions.Add("TPHONE2", "Телефон службы поддержки 2");
          this.roleDescriptions.Add("WORKTIME", "Рабочее время");
          this.roleDescriptions.Add("TERRITOTY", "Поддерживаемая территория");
          this.roleDescriptions.Add("RGN", "Код субъекта РФ");
          this.roleDescriptions.Add("RGNC", "Региональный код подразделения");
        }
        return this.roleDescriptions;
      }
    }

    public StoplistSubjectState ApplicationState
    {
      get { return this.Entry.ApplicationState; }
      set
      {
        this.Entry.ApplicationState = value;
        this.RaisePropertyChanged(() => this.ApplicationState);
      }
    }

    #endregion

    /// <summary>
    /// Loaded lists get type ID 1204 and Input lists 1205; with no list or an unknown type the type
    /// ID is left unchanged, and VirtSave and VirtDelete log events only while it is nonzero.
    /// </summary>
    private void CheckTypeID()
    {
      OSPDictionaryTypes? stoplistType = this.entry.Stoplist == null ? null : this.getDirectoryType(this.entry.Stoplist.StoplistType);
      if (stoplistType == OSPDictionaryTypes.Loaded)
        this.SetTypeID(1204L);
      else if (stoplistType == OSPDictionaryTypes.Input)
        this.SetTypeID(1205L);

      // Mirrors the record state into ApplicationStateID as its integer value.
      this.ApplicationStateID = (Int32)this.ApplicationState;
    }

    private OSPDictionaryTypes? getDirectoryType(string stoplistType)
    {
      OSPDictionaryTypes? stoplistValue = null;
      // The comparison is exact and case-sensitive; any other string gives null.
      if (stoplistType.Equals("OSP_LOADED_LIST"))
        stoplistValue = OSPDictionaryTypes.Loaded;
      else if (stoplistType.Equals("OSP_INPUT_LIST"))
        stoplistValue = OSPDictionaryTypes.Input;
      return stoplistValue;
    }

    #region Роли -  доп.информация

    private IStoplistEntryRole GetRoleByComment(string comment)
    {
      return Entry.Roles.Where(p => p.Comment.Equals(comment)).FirstOrDefault();
    }

    private string GetRoleTitleByComment(string comment)
    {
      // Only the first role with a matching Comment is read when duplicates exist.
      IStoplistEntryRole role = this.Entry.Roles.Where(p => p.Comment.Equals(comment)).FirstOrDefault();
      if (role == null)
        return String.Empty;

      return role.Title;
    }

    private decimal? GetRoleTitleByCommentNumber(string comment)
    {
      decimal? ret = null;
      string sortStr = this.GetRoleTitleByComment(comment);
      if (!String.IsNullOrEmpty(sortStr))
        ret = Decimal.Parse(sortStr);
      return ret;
    }

    private void SetRoleTitleByComment(string comment, string title)
    {
      RStoplistEntryRole role = Entry.Roles.Where(p => p.Comment.Equals(comment)).FirstOrDefault() as RStoplistEntryRole;
      //Если не нашли - создаём новую запись.
      if (role == null)
      {
        // The new role is added to Entry.Roles, so it is written when the record itself is saved.
        role = new RStoplistEntryRole(true);
        string roleDescr = String.Empty;
        if (!RoleDescriptions.TryGetValue(comment, out roleDescr))
          roleDescr = String.Empty;

        role.Category = roleDescr;
        role.Comment = comment;
        Entry.Roles.Add(role);
      }

      // Overwrites the title of an existing role or sets the title of the new one.
      role.Title = title;
    }

    private void SetRoleTitleByCommentNumber(string comment, decimal? title)
    {
      string sortStr = String.Empty;
      // Convert.ToString and Decimal.Parse both use the current culture, so 12.5 written as "12,5"
      // under a comma culture parses back to 12.5 under that same culture.
      if (title != null)
        sortStr = Convert.ToString(title);
      this.SetRoleTitleByComment(comment, sortStr);
    }
    #endregion

    #region Проверки сохранения записи ОСП

    protected override IErrorCollection VirtCheckValue(string propName, object propValue)
    {
      IErrorCollection result = base.VirtCheckValue(propName, propValue);

      if (propName == "Name")
      {
        // A null, empty or whitespace-only name adds an error; other properties get only the base
        // checks.
        if ( propValue == null || String.IsNullOrWhiteSpace(propValue.ToString()) )
          result.Add(new RError("TEXT", "Не задано наименование"));
      }

      return result;
    }

    protected override Boolean IsNew()
    {
      return this.Entry.New;
    }

    protected override void VirtLoad(IRSaveProvider pConnection)
    {
      this.Entry.Load(pConnection);
      base.Name = this.Name;
    }

    protected override void VirtSave(IRSaveProvider pConnection)
    {
      //Ищем роль, если её нет - создаём и пишем название субъекта
      RStoplistEntryName name = Entry.Names.Where(p => p.NameType == StoplistEntryNameType.Main).FirstOrDefault() as RStoplistEntryName;
      if (name == null)
      {
        name = new RStoplistEntryName(true, StoplistEntryNameType.Main);
        Entry.Names.Add(name);
      }
      name.Name = this.Entry.Description;

      // The record is saved first; the event is logged only for a nonzero TypeID, as an add when
      // the object is new and as a modify otherwise.
      this.Entry.Save(pConnection);
      if (this.TypeID != 0)
      {
        if (this.New)
          this.SetEvent_AddObject(pConnection, this.ID, this.TypeID);
        else
          this.SetEvent_ModifyObject(pConnection, this.ID, this.TypeID);
      }
    }

    public override Boolean NeedToSave
    {
      get
      {
        // Delegates to the wrapped record, so role and name edits count as changes only as far as
        // the record tracks them.
        return this.Entry.NeedToSave;
      }
    }
    #endregion

    protected override void VirtDelete(IRSaveProvider provider)
    {
      // The usage check runs before anything is deleted; a zero result throws and leaves the
      // record untouched.
      ROSPEntryCanDeleteAdapter canDelete = new ROSPEntryCanDeleteAdapter(this);
      canDelete.Execute(provider);
      if (!canDelete.CanDelete)
        throw new RGeneralException("TEXT", "Запись не может быть удалена, т.к. используется в документах по аресту/взысканию");

      this.Entry.Delete(provider);

      if (this.TypeID != 0)
      {
        // The delete event is logged after the record is deleted, and only when a type ID was set.
        this.SetEvent_DeleteObject(provider, this.ID, this.TypeID);
      }
    }

  }

  #region Просчет, можно ли удалять запись ОСП

  /// <summary>
  /// Sends the entry ID to the database service and reads back its decimal return value.
  /// </summary>
  [RServiceName("ARREST.CanDeleteOSP", AutoAddErrorParam = false)]
  internal class ROSPEntryCanDeleteAdapter : RExecServiceAdapter
  {
    public ROSPEntryCanDeleteAdapter(ROSPEntry entry)
    {
      this.Entry = entry;
    }
    [RNonServiceProperty]
    public ROSPEntry Entry { get; set; }

    [RServiceProperty("p_nOSPEntryID ")]
    private Decimal EntryID
    {
      get { return this.Entry.ID; }
    }

    [RServiceProperty(Direction = System.Data.ParameterDirection.ReturnValue, OutDbType = DbParameterType.Decimal)]
    private Decimal Result { get; set; }

    [RNonServiceProperty]
    public Boolean CanDelete
    {
      // Zero means the entry is in use; any other value, for example 1, allows deletion.
      get { return this.Result != 0; }
    }
  }

  #endregion
}
