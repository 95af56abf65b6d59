/*
 * Firm business object that is loaded through DIVISION.GetFirm and saved through
 * DIVISION.SaveFirm. The class attributes map ID, Name, New and context values to the procedure
 * parameters. Scalar properties call CheckLoad before returning their field, and they raise
 * notifications only when the new value differs. Acquirer and Legal are built from their IDs
 * through RObject.CallFactory and cached until the ID changes. The address, contact and schedule
 * collections load on first access and track their items, so NeedToSave turns true while any of
 * them holds a pending change. VirtSave then writes the firm, its limits and each flagged
 * collection.
 */
namespace QUARATOR.Business.BankTopology {
  using System;
  using System.Data;
  using System.Diagnostics.CodeAnalysis;
  using System.Linq;
  using Core;
  using Address;
  using Common;
  using ExternalSystem;
  using Legal;
  using QUARATOR.Core;
  using QUARATOR.Core.Metadata.Reflection;
  using Schedule;
  using TypeManager;


  /// <summary>
  /// ID is bound as InputOutput on p_nMRBR for both load and save, so the value the procedure
  /// returns is written back into ID.
  /// </summary>
  [RSavedClassProperty("p_nMRBR", "p_nMRBR", "ID",
    LoadOraType = DbParameterType.Number, LoadDirection = ParameterDirection.InputOutput,
    SavedOraType = DbParameterType.Number, SavedDirection = ParameterDirection.InputOutput
    )]
  [RContextParameter(RContextParameter.SEID, "p_nSEID", "p_nSEID")]
  [RContextParameter(RContextParameter.PHID, "p_nPHID", "p_nPHID")]
  [RSavedClassProperty("", "p_bNew", "New",
    SavedOraType = DbParameterType.Number, SavedDirection = ParameterDirection.Input
    )]
  [RLoadProcedure("DIVISION.GetFirm", ThisOnly = true)]
  [RSavedProcedure("DIVISION.SaveFirm", ThisOnly = true)]
  [RContextParameter(RContextParameter.OPID, "p_nOPID", "p_nOPID")]
  [RSavedClassProperty("B55CDNM", "p_sCDNM", "Name")]
  [RContextParameter(RContextParameter.EMID, "p_nEMID", "p_nEMID")]
  public class RFirm : RBusinessObject<FirmState>, IFirm {

    #region fields

    private decimal? _acquirerId;
    private decimal? _legalID;
    /// <summary>
    /// Cached resolved object for AcquirerID. The Acquirer getter rebuilds it whenever its ID stops
    /// matching.
    /// </summary>
    private IExternalSystem _acquirer;
    private ILegal _legal;
    private decimal _statusID;
    private string _engName = string.Empty;
    private DateTime? _regDate;
    private DateTime? _chaDate;
    /// <summary>
    /// Cached limit collection. LimitCollection rebuilds it when its FirmCode no longer equals ID.
    /// </summary>
    private RSpecLimitCollection _limitColl;
    private bool _isAutoID;
    /// <summary>
    /// Keeps the manually entered ID while IsAutoID is on, so that turning it off can restore that
    /// ID.
    /// </summary>
    private decimal _prevID;

    public RAddressCollection _AddressCollections;
    private bool _needToSaveAddressCollection;
    public RContactInfoCollection _ContactInfoCollection;
    private bool _needToSaveContactCollection;
    public RObjectScheduleCollection _ScheduleCollection;
    private bool _needToSaveScheduleCollection;

    #endregion fields

    public RFirm() { }

    public RFirm(
       decimal id
      ): base(id) { 
    }

    protected override void Initialize() {
      base.Initialize();
      // Every firm sets its type ID to RObjectStandardTypes.Branch, after base initialisation has
      // run.
      this.SetTypeID((long)RObjectStandardTypes.Branch);
    }

    [RSavedProperty("B55MBID", "p_nMBID")]
    [RValidateProperty]
    public decimal? AcquirerID {
      get { CheckLoad(); return _acquirerId; }
      set {
        // Also raises Acquirer, because the resolved object depends on this ID. Assigning the same
        // value raises nothing.
        if(_acquirerId != value) {
          _acquirerId = value;
          NotifyPropertyChanged(() => AcquirerID);
          NotifyPropertyChanged(() => Acquirer);
        }
      }
    }

    [RValidateProperty]
    public IExternalSystem Acquirer {
      get {
        if(AcquirerID != null) {
          // Calls the factory again only when the cache is empty or holds a different ID. For
          // example, after AcquirerID changes from 5 to 7, the next read builds the object for 7.
          if(_acquirer == null
            || _acquirer.ID != AcquirerID) {
            _acquirer = (IExternalSystem)RObject.CallFactory(
              AcquirerID.Value, 0L, typeof(IExternalSystem)
              );
          }
        } else {
          _acquirer = null;
        }
        return _acquirer;
      }
      set {
        if(value != null) {
          // Only the ID is stored, not the instance passed in. The next get builds its own object
          // through the factory.
          if(AcquirerID != value.ID) {
            AcquirerID = value.ID;
          }
        } else {
          AcquirerID = null;
        }
      }
    }

    /// <summary>
    /// Protected, so outside code changes the legal entity through Legal, which keeps LegalID and
    /// the cached object in step.
    /// </summary>
    [RSavedProperty("B55JPID", "p_nJPID")]
    [RValidateProperty]
    protected decimal? LegalID {
      get { CheckLoad(); return _legalID; }
      set {
        if(_legalID != value) {
          _legalID = value;
          NotifyPropertyChanged(() => LegalID);
          NotifyPropertyChanged(() => Legal);
        }
      }
    }
    
    [RValidateProperty]
    public ILegal Legal {
      get {
        if(LegalID != null) {
          // Same rule as Acquirer: the cached entity is kept only while its ID equals LegalID.
          if(_legal == null
            || _legal.ID != LegalID) {
            _legal = (ILegal)RObject.CallFactory(
              LegalID.Value, 0L, typeof(ILegal)
              );
          }
        } else {
          _legal = null;
        }
        return _legal;
      }
      set {
        if(value != null) {
          if(LegalID != value.ID) {
            LegalID = value.ID;
          }
        } else {
          LegalID = null;
        }
      }
    }

    [RSavedProperty("B55MRST", "p_nMRST")]
    public decimal StatusID {
      get { CheckLoad(); return _statusID; }
      set {
        if(_statusID != value) {
          _statusID = value;
          NotifyPropertyChanged(() => StatusID);
          // State is computed from StatusID, so its binding is told to refresh as well.
          NotifyPropertyChanged(() => State);
        }
      }
    }

    public IState State {
      get {
        // Returns the state whose ApplicationStateID equals StatusID, or null when none matches.
        // For example, StatusID 0 gives null unless some state has ID 0.
        return StateList.Any(itm => itm.ApplicationStateID == StatusID) ? StateList.FirstOrDefault(itm => itm.ApplicationStateID == StatusID) : null;
      }
      set {
        if(value == null) { 
          // Clearing State resets StatusID to 0.
          StatusID = 0;
        } else {
          StatusID = value.ApplicationStateID;
        }
      }
    }

    [RSavedProperty("B55CENM", "p_sCENM")]
    [RValidateProperty]
    public string EngName {
      get { CheckLoad(); return _engName; }
      set {
        if(_engName != value) {
          _engName = value;
          NotifyPropertyChanged(() => EngName);
        }
      }
    }

    [RSavedProperty("B55REGD", "p_dREGD")]
    public DateTime? RegDate {
      get { CheckLoad(); return _regDate; }
      set {
        if(_regDate != value) {
          _regDate = value;
          NotifyPropertyChanged(() => RegDate);
        }
      }
    }

    [RSavedProperty("B55CHAD", "p_dCHAD")]
    public DateTime? ChaDate {
      get { CheckLoad(); return _chaDate; }
      set {
        if(_chaDate != value) {
          _chaDate = value;
          NotifyPropertyChanged(() => ChaDate);
        }
      }
    }

    public RSpecLimitCollection LimitCollection {
      get {
        // Reading this after ID changes builds and loads a new collection for the new ID. This
        // happens, for example, when IsAutoID sets ID to 0. The earlier instance and any edits it
        // held are replaced.
        if(_limitColl == null ||
           _limitColl.FirmCode != ID) {
          _limitColl = new RSpecLimitCollection(ID);
          _limitColl.Load();
        }
        return _limitColl;
      }
    }

    public IStateCollection StateList {
      get {
        return MetadataObject.ApplicationStates;
      }
    }

    /// <summary>
    /// Unlike the other scalar properties, this getter does not call CheckLoad.
    /// </summary>
    [RSavedProperty("", "p_nAUID")]
    [RValidateProperty]
    public bool IsAutoID {
      get { return _isAutoID; }
      set {
        _isAutoID = value;
        // ID changes only while the object is New. Turning the flag on stores the current ID and
        // sets 0; turning it off restores the stored ID. Each branch writes -1 first. For example,
        // with ID 1234: on leaves _prevID 1234 and ID 0, and off sets ID back to 1234. Setting
        // true twice in a row overwrites _prevID with 0.
        if(New) {
          if(_isAutoID) {
            _prevID = ID;
            ID = -1;
            ID = 0;
          } else {
            ID = -1;
            ID = _prevID;
          }
        }
        // Raised on every assignment, even when the flag did not change.
        NotifyPropertyChanged(() => IsAutoID);
      }
    }

    #region AddressCollection

    public RAddressCollection AddressCollection {
      get {
        if(null == _AddressCollections) {
          //Загружаем адреса по мере необходимости
          _AddressCollections = new RAddressCollection(this, true);
          // Subscribes before Load, so any CollectionChanged raised while loading reaches the
          // handler.
          _AddressCollections.CollectionChanged += AddressCollectionsOnCollectionChanged;
          _AddressCollections.Load();
        }
        return _AddressCollections;
      }
      // Assigning a collection here does not attach the change handlers that the getter attaches.
      set {
        _AddressCollections = value;
      }
    }

    /// <summary>
    /// Added addresses get the property handler and are asked to raise their NeedToSave change.
    /// Removed ones raise it while still hooked, so the rescan below runs over the remaining items
    /// before the handler is detached.
    /// </summary>
    private void AddressCollectionsOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs Args) {
      if(Args.NewItems != null) {
        foreach(RAddress Adr in Args.NewItems) {
          Adr.PropertyChanged += AdrOnPropertyChanged;
          Adr.RaiseNeedToSavePropertyChanged();
        }
      }

      if(Args.OldItems != null) {
        foreach(RAddress Adr in Args.OldItems) {
          Adr.RaiseNeedToSavePropertyChanged();
          Adr.PropertyChanged -= AdrOnPropertyChanged;
        }
      }

      NotifyPropertyChanged(() => NeedToSaveAddressCollection);
    }

    private void AdrOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs Args) {
      // Scans for any address with NeedToSave set and stops at the first one. For example, with
      // three addresses where only the second is dirty, the loop stops at the second and the flag
      // becomes true. An empty collection gives false.
      if(Args.PropertyName == "NeedToSave") {
        bool IsAdrNeedToSave = false;
        foreach(RAddress Adr in AddressCollection) {
          IsAdrNeedToSave = Adr.NeedToSave;
          if(IsAdrNeedToSave) { break; }
        }
        NeedToSaveAddressCollection = IsAdrNeedToSave;
      }
    }

    public bool NeedToSaveAddressCollection {
      get { return _needToSaveAddressCollection; }
      // Private setter. The firm-level NeedToSave notification fires only when the flag actually
      // flips.
      private set {
        if(_needToSaveAddressCollection != value) {
          _needToSaveAddressCollection = value;
          RaiseNeedToSavePropertyChanged();
        }
      }
    }

    #endregion AddressCollection

    #region ContactInfoCollection

    public RContactInfoCollection ContactInfoCollection {
      get {
        if(null == _ContactInfoCollection) {
          _ContactInfoCollection = new RContactInfoCollection(this, true);
          _ContactInfoCollection.CollectionChanged += ContactInfoCollectionOnCollectionChanged;
          _ContactInfoCollection.Load();
        }
        return _ContactInfoCollection;
      }
      set {
        _ContactInfoCollection = value;
      }
    }

    /// <summary>
    /// Same hookup as for addresses: new contacts are hooked and raise their NeedToSave change, and
    /// removed ones raise it before being unhooked.
    /// </summary>
    private void ContactInfoCollectionOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs Args) {
      if(Args.NewItems != null) {
        foreach(RContactInfo Adr in Args.NewItems) {
          Adr.PropertyChanged += ContOnPropertyChanged;
          Adr.RaiseNeedToSavePropertyChanged();
        }
      }

      if(Args.OldItems != null) {
        foreach(RContactInfo Adr in Args.OldItems) {
          Adr.RaiseNeedToSavePropertyChanged();
          Adr.PropertyChanged -= ContOnPropertyChanged;
        }
      }

      NotifyPropertyChanged(() => NeedToSaveContactCollection);
    }

    private void ContOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs Args) {
      // True when at least one contact reports NeedToSave. An empty collection gives false.
      if(Args.PropertyName == "NeedToSave") {
        bool IsAdrNeedToSave = false;
        foreach(RContactInfo Adr in ContactInfoCollection) {
          IsAdrNeedToSave = Adr.NeedToSave;
          if(IsAdrNeedToSave) { break; }
        }
        NeedToSaveContactCollection = IsAdrNeedToSave;
      }
    }

    public bool NeedToSaveContactCollection {
      get { return _needToSaveContactCollection; }
      // Unlike the address flag, this setter is public, so outside code can set or clear it
      // directly.
      set {
        if(_needToSaveContactCollection != value) {
          _needToSaveContactCollection = value;
          RaiseNeedToSavePropertyChanged();
        }
      }
    }

    #endregion ContactInfoCollection

    #region ScheduleCollection

    /// <summary>
    /// Коллекция режимов работы и обслуживания.
    /// </summary>
    public RObjectScheduleCollection ScheduleCollection {
      get {
        if(null == _ScheduleCollection) {
          _ScheduleCollection = new RObjectScheduleCollection(this);
          _ScheduleCollection.CollectionChanged += ScheduleCollectionOnCollectionChanged;
          _ScheduleCollection.Load();
        }
        return _ScheduleCollection;
      }
      set {
        _ScheduleCollection = value;
      }
    }

    /// <summary>
    /// Same hookup as for addresses, applied to schedule items.
    /// </summary>
    private void ScheduleCollectionOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs Args) {
      if(Args.NewItems != null) {
        foreach(RObjectSchedule Schedule in Args.NewItems) {
          Schedule.PropertyChanged += ScheduleOnPropertyChanged;
          Schedule.RaiseNeedToSavePropertyChanged();
        }
      }

      if(Args.OldItems != null) {
        foreach(RObjectSchedule Schedule in Args.OldItems) {
          Schedule.RaiseNeedToSavePropertyChanged();
          Schedule.PropertyChanged -= ScheduleOnPropertyChanged;
        }
      }

      NotifyPropertyChanged(() => NeedToSaveScheduleCollection);
    }

    private void ScheduleOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs Args) {
      // True when at least one schedule reports NeedToSave. An empty collection gives false.
      if(Args.PropertyName == "NeedToSave") {
        bool IsAdrNeedToSave = false;
        foreach(RObjectSchedule Schedule in ScheduleCollection) {
          IsAdrNeedToSave = Schedule.NeedToSave;
          if(IsAdrNeedToSave) { break; }
        }
        NeedToSaveScheduleCollection = IsAdrNeedToSave;
      }
    }

    public bool NeedToSaveScheduleCollection {
      get { return _needToSaveScheduleCollection; }
      set {
        if(_needToSaveScheduleCollection != value) {
          _needToSaveScheduleCollection = value;
          RaiseNeedToSavePropertyChanged();
        }
      }
    }

    #endregion ScheduleCollection

    public override bool NeedToSave {
      get {
        // Reading this goes through the LimitCollection getter, which loads the limits on first
        // use or after an ID change. The three collection flags are stored booleans, and reading
        // them loads nothing.
        bool result = base.NeedToSave || LimitCollection.NeedToSave ||
                      NeedToSaveAddressCollection ||
                      NeedToSaveContactCollection ||
                      NeedToSaveScheduleCollection;
        return result;
      }
    }

    protected override void VirtSave(IRSaveProvider pConnection) {
      // The firm record is written first, then the limits on every save, then only the collections
      // whose flag is set.
      base.VirtSave(pConnection);
      if(null != LimitCollection) {
        LimitCollection.Save(pConnection);
      }
      if (NeedToSaveAddressCollection) { AddressCollection.Save(pConnection); }
      if (NeedToSaveContactCollection) { ContactInfoCollection.Save(pConnection); }
      if(NeedToSaveScheduleCollection) { ScheduleCollection.Save(pConnection); }
      // The firm is added to the provider's HistoryObjects only after all writes have finished.
      pConnection.HistoryObjects.Add(this);
    }

    protected override IErrorCollection VirtCheckValue(string propName, object propValue) {
      IErrorCollection result = base.VirtCheckValue(propName, propValue);
      switch(propName) {
        // ID and IsAutoID share one rule: ID 0 is an error unless IsAutoID is set. For example, ID
        // 0 with IsAutoID false adds the required-field error.
        case "ID":
        case "IsAutoID":
          if(this.ID == 0 &&
             !IsAutoID) {
            RError rError = new RError("TEXT", "Поле 'Код' обязательно к заполнению!");
            result.Add(rError);
          }
          break;
        case "Legal":
          // Reading Legal resolves it through the factory whenever LegalID is set.
          if(Legal == null) {
            RError rError = new RError("TEXT", "Поле 'Юридическое лицо' обязательно к заполнению!");
            result.Add(rError);
          }
          break;
        case "Acquirer":
          if(Acquirer == null) {
            RError rError = new RError("TEXT", "Поле 'Эквайер' обязательно к заполнению!");
            result.Add(rError);
          }
          break;
        case "EngName":
          // A null or empty English name adds only a warning, not an error.
          if(string.IsNullOrEmpty(EngName)) {
            RWarning rWarning = new RWarning("TEXT", "Поле 'English name' рекомендуется заполнить!");
            result.Add(rWarning);
          }
          break;
      }
      return result;
    }
  }
}
