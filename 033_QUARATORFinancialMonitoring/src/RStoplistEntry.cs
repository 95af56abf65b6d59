/*
 * Holds one subject record of a stoplist as a business object that is read from and written to
 * table H02 through the stored procedures named in the class attributes. Each persisted scalar
 * property calls CheckLoad before reading its field and raises a change notification when written.
 * Child collections are built and loaded on first read under SyncObject. Saving writes the entry
 * row, then seven child collections, then (for permanent KFM lists only) a CRC, and finally an add
 * or modify event. An entry can also be filled from a bank client, and any change to Name is
 * copied into the main name of the Names collection by the PropertyChanged handler.
 */
namespace QUARATOR.FinancialMonitoring
{
  using System;
  using System.Data;
  using System.Linq;

  using QUARATOR.Address;
  using QUARATOR.Business.Address;
  using QUARATOR.Business.Client;
  using QUARATOR.Business.Core;
  using QUARATOR.Business.Core.AdditionalInfo;
  using QUARATOR.Business.UserInterface;
  using QUARATOR.Common;
  using QUARATOR.Core;
  using QUARATOR.FinancialMonitoring.Services;

  /// <summary>
  /// Субъект -- член террористической организации 
  /// </summary>
  [RLoadProcedure( "TERROR_PCKG.StoplistEntry_Get" )]
  [RSavedProcedure( "TERROR_PCKG.StoplistEntry_Save", AutoAddErrorParam = false )]
  [RDeleteProcedure( "TERROR_PCKG.H02_DELETE", AutoAddErrorParam = false )]
  [RSavedClassProperty( "p_nOBID", "p_nOBID", "ID", LoadDirection = ParameterDirection.Input, LoadOraType = DbParameterType.Number, SavedOraType = DbParameterType.Number, SavedDirection = ParameterDirection.InputOutput )]
  [RSavedClassProperty( "h02stat", "p_nSTAT", "ApplicationStateID" )]
  [RSavedClassProperty( "", "p_nNew", "New" )]
  public class RStoplistEntry : RBusinessObject<StoplistSubjectState>, IStoplistEntry
  {
    /// <summary>
    /// Client given to the INatural constructor, kept so ReReadIdentDocs can rebuild the documents
    /// from it later; it stays null for entries created any other way.
    /// </summary>
    private INatural m_client;

    /// <summary>
    /// Raw stoplist key stored in column h02slid; the Stoplist getter resolves the object from this
    /// value.
    /// </summary>
    private decimal m_nStoplistID;

    /// <summary>
    /// Cached stoplist object, filled either by the first successful read of Stoplist or by its
    /// setter.
    /// </summary>
    private IStoplist m_Stoplist;

    private decimal m_nNumber;

    /// <summary>
    /// Stored numeric form of MemberType; the public property casts it to and from
    /// StoplistSubjectType.
    /// </summary>
    private Int16 m_nMemberTypeInner;

    private string m_sDescription;

    private string m_sInn;

    private string m_sOKPO;

    private string m_sOGRN;

    private string m_sDirectorsInfo;

    private string m_sFoundersInfo;

    private string m_sCitizenship;

    private string m_sNationality;

    private string m_sSanctionsProgramm;

    private string m_sResolution;

    /// <summary>
    /// Only the value 1 makes IsTerror true; any other stored number reads as false.
    /// </summary>
    private Int16 m_nIsTerror;

    /// <summary>
    /// Дата включения в перечень
    /// </summary>
    private DateTime? m_dtInclusionDate;

    /// <summary>
    /// Дата исключения из перечня
    /// </summary>
    private DateTime? m_dtExclusionDate;

    private string m_sRemark;

    private string m_sExtermnalID;

    private decimal? m_nFileRecieveID;

    private decimal? m_nSourceSystemID;

    /// <summary>
    /// A null value here stands for StoplistSubjectGender.Undefined; any other value is the enum's
    /// number.
    /// </summary>
    private decimal? m_nGenderID;

    private DateTime m_dtChangeDate;

    #region Дочерние коллекции

    /// <summary>
    /// Имена
    /// </summary>
    private IStoplistEntryNames m_Names;

    /// <summary>
    /// Документы
    /// </summary>
    private IStoplistEntryIdentDocs m_IdentDocs;

    /// <summary>
    /// Серии и диапазоны номеров документов 
    /// </summary>
    private IStoplistEntryIdentDocRanges m_IdentDocRanges;

    /// <summary>
    /// Адреса субъекта
    /// </summary>
    private IStoplistEntryAddresses m_Addresses;

    /// <summary>
    /// Даты и места рождений
    /// </summary>
    private IStoplistEntryBirthdates m_Birthdates;

    /// <summary>
    /// Роли 
    /// </summary>
    private IStoplistEntryRoles m_Roles;

    /// <summary>
    /// Санкции 
    /// </summary>
    private IStoplistEntrySanctions m_Sanctions;

    /// <summary>
    /// Операции которые были представлены субъектом в предыдущие периоды
    /// </summary>
    private IStopListEntryOperations m_Operations;

    /// <summary>
    /// Решения по внесению в перечень
    /// </summary>
    private IStopListEntryDecisions m_Decisions;
    #endregion

    /// <summary>
    /// The handler must be subscribed in every constructor so that later assignments to Name keep
    /// the main name in Names in step.
    /// </summary>
    public RStoplistEntry()
      : base()
    {
      PropertyChanged += RStoplistEntry_PropertyChanged;
    }

    /// <summary>
    /// Same as the parameterless constructor, but passes the new-object flag to the base.
    /// </summary>
    public RStoplistEntry( bool bNew )
      : base( bNew )
    {
      PropertyChanged += RStoplistEntry_PropertyChanged;
    }

    /// <summary>
    /// Chains to this(true), so the entry counts as new and the Name handler is already attached
    /// when LoadByNaturalClient assigns Name. The client is stored first so ReReadIdentDocs can use
    /// it afterwards.
    /// </summary>
    public RStoplistEntry( INatural client )
      : this( true )
    {
      m_client = client;

      LoadByNaturalClient( client );
    }

    /// <summary>
    /// Перечень в котором используеться субъект
    /// </summary>
    [RSavedProperty( "h02slid", "p_nSLID" )]
    private decimal StoplistID
    {
      get
      {
        // Every persisted getter in this class runs CheckLoad before returning its field.
        CheckLoad();

        return m_nStoplistID;
      }
      set
      {
        m_nStoplistID = value;

        // Notification is raised under the name StoplistID, not Stoplist, so listeners bound to
        // Stoplist are told only by the Stoplist setter.
        NotifyPropertyChanged( () => StoplistID );
      }
    }

    /// <summary>
    /// Перечень в котором используеться субъект
    /// </summary>
    public IStoplist Stoplist
    {
      get
      {
        if ( m_Stoplist == null )
        {
          // Linear search of the global stoplist collection by ID. If nothing matches, the result
          // is null and is not cached, so the search runs again on every read.
          m_Stoplist = RStoplistCollection.StoplistCollection.Where( stoplist => stoplist.ID == StoplistID ).FirstOrDefault();
        }

        return m_Stoplist;
      }
      set
      {
        m_Stoplist = value;

        // value must not be null, because its ID is read here; the raw key is updated together
        // with the cached object.
        StoplistID = value.ID;

        // Reading IdentDocs loads that collection if needed; each document's own StoplistID is
        // rewritten so documents follow the entry when it moves to another list.
        foreach ( RStoplistEntryIdentDoc identDoc in IdentDocs )
        {
          identDoc.StoplistID = StoplistID;
        }

        RaisePropertyChanged( () => Stoplist );
      }
    }

    /// <summary>
    /// Идентификатор записи о субъекте стоп-листа
    /// </summary>
    [RSavedProperty( "h02trid", "p_nTRID", SavedOraType = DbParameterType.Number, SavedDirection = ParameterDirection.InputOutput )]
    public decimal Number
    {
      get
      {
        CheckLoad();

        return m_nNumber;
      }
      set
      {
        m_nNumber = value;

        NotifyPropertyChanged( () => Number );
      }
    }

    /// <summary>
    /// Вид субъекта
    /// </summary>
    [RSavedProperty( "h02stts", "p_nSTTS" )]
    private Int16 MemberTypeInner
    {
      get
      {
        CheckLoad();

        return m_nMemberTypeInner;
      }
      set
      {
        m_nMemberTypeInner = value;

        // Notifies under the public name MemberType, so setting MemberType raises that
        // notification twice: once here and once in its own setter.
        NotifyPropertyChanged( () => MemberType );
      }
    }

    /// <summary>
    /// Вид субъекта
    /// </summary>
    public StoplistSubjectType MemberType
    {
      get
      {
        // Plain cast with no range check; a stored number outside the enum still comes back as
        // that number typed as StoplistSubjectType.
        return (StoplistSubjectType) MemberTypeInner;
      }
      set
      {
        MemberTypeInner = (Int16) value;

        NotifyPropertyChanged( () => MemberType );
      }
    }

    /// <summary>
    /// Сообщаемое лицо
    /// </summary>
    [RSavedProperty( "H02DSCR", "p_sDSCR" )]
    public string Description
    {
      get
      {
        CheckLoad();

        // A null field reads as an empty string and is cached, so getters never return null even
        // though the setter accepts null. Every other string property here follows the same
        // pattern.
        if ( m_sDescription == null )
        {
          m_sDescription = string.Empty;
        }

        return m_sDescription;
      }
      set
      {
        m_sDescription = value;

        NotifyPropertyChanged( () => Description );
      }
    }

    /// <summary>
    /// ИНН
    /// </summary>
    [RSavedProperty( "H02CINN", "p_sCINN" )]
    public string INN
    {
      get
      {
        CheckLoad();

        if ( m_sInn == null )
        {
          m_sInn = string.Empty;
        }

        return m_sInn;
      }
      set
      {
        m_sInn = value;

        NotifyPropertyChanged( () => INN );
      }
    }

    /// <summary>
    /// ОКПО (Только для организаций)
    /// </summary>
    [RSavedProperty( "H02OKPO", "p_sOKPO" )]
    public string OKPO
    {
      get
      {
        CheckLoad();

        if ( m_sOKPO == null )
        {
          m_sOKPO = string.Empty;
        }

        return m_sOKPO;
      }
      set
      {
        m_sOKPO = value;

        NotifyPropertyChanged( () => OKPO );
      }
    }

    /// <summary>
    /// ОГРН (Только для организаций)
    /// </summary>
    [RSavedProperty( "H02OGRN", "p_sOGRN" )]
    public string OGRN
    {
      get
      {
        CheckLoad();

        if ( m_sOGRN == null )
        {
          m_sOGRN = string.Empty;
        }

        return m_sOGRN;
      }
      set
      {
        m_sOGRN = value;

        NotifyPropertyChanged( () => OGRN );
      }
    }

    /// <summary>
    /// Наименование/ФИО руководителей/должников
    /// </summary>
    [RSavedProperty( "H02DRCT", "p_sDRCT" )]
    public string DirectorsInfo
    {
      get
      {
        CheckLoad();

        if ( m_sDirectorsInfo == null )
        {
          m_sDirectorsInfo = string.Empty;
        }

        return m_sDirectorsInfo;
      }
      set
      {
        m_sDirectorsInfo = value;

        NotifyPropertyChanged( () => DirectorsInfo );
      }
    }

    /// <summary>
    /// Наименование и ОГР соучредителей/должников (Только для организаций)
    /// </summary>
    [RSavedProperty( "H02FNDR", "p_sFNDR" )]
    public string FoundersInfo
    {
      get
      {
        CheckLoad();

        if ( m_sFoundersInfo == null )
        {
          m_sFoundersInfo = string.Empty;
        }

        return m_sFoundersInfo;
      }
      set
      {
        m_sFoundersInfo = value;

        NotifyPropertyChanged( () => FoundersInfo );
      }
    }

    /// <summary>
    /// Страна, гражданином которой является лицо
    /// </summary>
    [RSavedProperty( "H02CTZN", "p_sCTZN" )]
    public string Citizenship
    {
      get
      {
        CheckLoad();

        if ( m_sCitizenship == null )
        {
          m_sCitizenship = string.Empty;
        }

        return m_sCitizenship;
      }
      set
      {
        m_sCitizenship = value;

        NotifyPropertyChanged( () => Citizenship );
      }
    }

    /// <summary>
    /// Национальность
    /// </summary>
    [RSavedProperty( "H02NTNL", "p_sNTNL" )]
    public string Nationality
    {
      get
      {
        CheckLoad();

        if ( m_sNationality == null )
        {
          m_sNationality = string.Empty;
        }

        return m_sNationality;
      }
      set
      {
        m_sNationality = value;

        NotifyPropertyChanged( () => Nationality );
      }
    }

    /// <summary>
    /// Проект санкций
    /// </summary>
    [RSavedProperty( "H02PROG", "p_sPROG" )]
    public string SanctionsProgramm
    {
      get
      {
        CheckLoad();

        if ( m_sSanctionsProgramm == null )
        {
          m_sSanctionsProgramm = string.Empty;
        }

        return m_sSanctionsProgramm;
      }
      set
      {
        m_sSanctionsProgramm = value;

        NotifyPropertyChanged( () => SanctionsProgramm );
      }
    }

    /// <summary>
    /// Основание для применения международных санкций 
    /// </summary>
    [RSavedProperty( "H02RESL", "p_sRESL" )]
    public string Resolution
    {
      get
      {
        CheckLoad();

        if ( m_sResolution == null )
        {
          m_sResolution = string.Empty;
        }

        return m_sResolution;
      }
      set
      {
        m_sResolution = value;

        NotifyPropertyChanged( () => Resolution );
      }
    }

    /// <summary>
    /// Признак непостоянного участника
    /// </summary>
    [RSavedProperty( "H02TERR", "p_nTERR" )]
    private Int16 IsTerrorInner
    {
      get
      {
        CheckLoad();

        return m_nIsTerror;
      }
      set
      {
        m_nIsTerror = value;

        NotifyPropertyChanged( () => IsTerror );
      }
    }

    /// <summary>
    /// Признак непостоянного участника
    /// </summary>
    public bool IsTerror
    {
      get
      {
        // Example: a stored 1 reads true, while 0 or 2 both read false.
        return IsTerrorInner == 1;
      }
      set
      {
        // The setter only ever writes 0 or 1.
        if ( value )
        {
          IsTerrorInner = 1;
        }
        else
        {
          IsTerrorInner = 0;
        }

        NotifyPropertyChanged( () => IsTerror );
      }
    }

    /// <summary>
    /// Дата включения в перечень
    /// </summary>
    [RSavedProperty( "H02TBEG", "p_dtTBEG" )]
    public DateTime? InclusionDate
    {
      get
      {
        CheckLoad();

        return m_dtInclusionDate;
      }
      set
      {
        m_dtInclusionDate = value;

        NotifyPropertyChanged( () => InclusionDate );
      }
    }

    /// <summary>
    /// Дата исключения из перечня
    /// </summary>
    [RSavedProperty( "H02TEND", "p_dtTEND" )]
    public DateTime? ExclusionDate
    {
      get
      {
        CheckLoad();

        return m_dtExclusionDate;
      }
      set
      {
        m_dtExclusionDate = value;

        NotifyPropertyChanged( () => ExclusionDate );
      }
    }

    /// <summary>
    /// Примечание
    /// </summary>
    [RSavedProperty( "H02RMRK", "p_sRMRK" )]
    public string Remark
    {
      get
      {
        CheckLoad();

        if ( m_sRemark == null )
        {
          m_sRemark = string.Empty;
        }

        return m_sRemark;
      }
      set
      {
        m_sRemark = value;

        NotifyPropertyChanged( () => Remark );
      }
    }

    /// <summary>
    /// Уникальный идентификатор карточки в СВПОДД
    /// </summary>
    [RSavedProperty( "H02EXID", "p_sEXID" )]
    public string ExternalID
    {
      get
      {
        CheckLoad();

        if ( m_sExtermnalID == null )
        {
          m_sExtermnalID = string.Empty;
        }

        return m_sExtermnalID;
      }
      set
      {
        m_sExtermnalID = value;

        NotifyPropertyChanged( () => ExternalID );
      }
    }

    /// <summary>
    /// Идентификатор файла транзита
    /// </summary>
    [RSavedProperty( "H02FRID", "p_nFRID" )]
    public decimal? FileRecieveID
    {
      get
      {
        CheckLoad();

        return m_nFileRecieveID;
      }
      set
      {
        m_nFileRecieveID = value;

        NotifyPropertyChanged( () => FileRecieveID );
      }
    }

    /// <summary>
    /// Код созаявшей системы
    /// </summary>
    [RSavedProperty( "H02SOID", "p_nSOID" )]
    public decimal? SourceSystemID
    {
      get
      {
        CheckLoad();

        return m_nSourceSystemID;
      }
      set
      {
        m_nSourceSystemID = value;

        NotifyPropertyChanged( () => SourceSystemID );
      }
    }

    /// <summary>
    /// Пол
    /// </summary>
    [RSavedProperty( "H02GEND", "p_nGEND" )]
    private decimal? GenderID
    {
      get
      {
        CheckLoad();

        return m_nGenderID;
      }
      set
      {
        m_nGenderID = value;

        NotifyPropertyChanged( () => Gender );
      }
    }

    /// <summary>
    /// Пол
    /// </summary>
    public StoplistSubjectGender Gender
    {
      get
      {
        // No stored value maps to Undefined; otherwise the decimal is cast straight to the enum.
        if ( !GenderID.HasValue )
        {
          return StoplistSubjectGender.Undefined;
        }

        return (StoplistSubjectGender) GenderID.Value;
      }
      set
      {
        // Undefined is stored as a database null rather than a number. The getter maps null back
        // to Undefined.
        if ( value == StoplistSubjectGender.Undefined )
        {
          GenderID = null;
        }
        else
        {
          // Cast to Int16 and then widened to decimal? when stored in GenderID.
          GenderID = (Int16) value;
        }

        NotifyPropertyChanged( () => Gender );
      }
    }

    /// <summary>
    /// Дата последнего изменения
    /// </summary>
    [RSavedProperty( "H02CHDT", "p_dtCHDT" )]
    public DateTime ChangeDate
    {
      get
      {
        CheckLoad();

        return m_dtChangeDate;
      }
      set
      {
        m_dtChangeDate = value;

        NotifyPropertyChanged( () => ChangeDate );
      }
    }

    /// <summary>
    /// Имена субъекта 
    /// </summary>
    public IStoplistEntryNames Names
    {
      get
      {
        // The lock ensures only one thread creates and loads the collection. The field is assigned
        // only after Load returns, so a failing Load leaves it null and the next read tries again.
        // All collection getters below use this pattern.
        lock ( SyncObject )
        {
          if ( m_Names == null )
          {
            RStoplistEntryNames names = new RStoplistEntryNames( this );

            names.Load();

            m_Names = names;
          }
        }

        return m_Names;
      }
    }

    /// <summary>
    /// Документы субъекта
    /// </summary>
    public IStoplistEntryIdentDocs IdentDocs
    {
      get
      {
        // Also read by the Stoplist setter and by ReadClientDocs, so either one can trigger this
        // first load.
        lock ( SyncObject )
        {
          if ( m_IdentDocs == null )
          {
            RStoplistEntryIdentDocs identDocs = new RStoplistEntryIdentDocs( this );

            identDocs.Load();

            m_IdentDocs = identDocs;
          }
        }

        return m_IdentDocs;
      }
    }

    /// <summary>
    /// Серии и диапазоны номеров документов 
    /// </summary>
    public IStoplistEntryIdentDocRanges IdentDocRanges
    {
      get
      {
        lock ( SyncObject )
        {
          if ( m_IdentDocRanges == null )
          {
            RStoplistEntryIdentDocRanges identDocRanges = new RStoplistEntryIdentDocRanges( this );

            identDocRanges.Load();

            m_IdentDocRanges = identDocRanges;
          }
        }

        return m_IdentDocRanges;
      }
    }

    /// <summary>
    /// Адреса субъекта
    /// </summary>
    public IStoplistEntryAddresses Addresses
    {
      get
      {
        lock ( SyncObject )
        {
          if ( m_Addresses == null )
          {
            RStoplistEntryAddresses addresses = new RStoplistEntryAddresses( this );

            addresses.Load();

            m_Addresses = addresses;
          }
        }

        return m_Addresses;
      }
    }

    /// <summary>
    /// Даты и места рождений
    /// </summary>
    public IStoplistEntryBirthdates Birthdates
    {
      get
      {
        lock ( SyncObject )
        {
          if ( m_Birthdates == null )
          {
            RStoplistEntryBirthdates birthdates = new RStoplistEntryBirthdates( this );

            birthdates.Load();

            m_Birthdates = birthdates;
          }
        }

        return m_Birthdates;
      }
    }

    /// <summary>
    /// Роли 
    /// </summary>
    public IStoplistEntryRoles Roles
    {
      get
      {
        lock ( SyncObject )
        {
          if ( m_Roles == null )
          {
            RStoplistEntryRoles roles = new RStoplistEntryRoles( this );

            roles.Load();

            m_Roles = roles;
          }
        }

        return m_Roles;
      }
    }

    /// <summary>
    /// Санкции 
    /// </summary>
    public IStoplistEntrySanctions Sanctions
    {
      get
      {
        lock ( SyncObject )
        {
          if ( m_Sanctions == null )
          {
            RStoplistEntrySanctions sanctions = new RStoplistEntrySanctions( this );

            sanctions.Load();

            m_Sanctions = sanctions;
          }
        }

        return m_Sanctions;
      }
    }

    /// <summary>
    /// Операции которые были представлены субъектом в предыдущие периоды
    /// </summary>
    public IStopListEntryOperations Operations
    {
      get
      {
        lock ( SyncObject )
        {
          // Operations is loaded on demand like the others, but it is not saved in VirtSave,
          // checked in NeedToSave or reset in RollbackSetNew.
          if ( m_Operations == null )
          {
            RStopListEntryOperations operations = new RStopListEntryOperations( this );

            operations.Load();

            m_Operations = operations;
          }
        }

        return m_Operations;
      }
    }

    /// <summary>
    /// Решения по внесению в перечень
    /// </summary>
    public IStopListEntryDecisions Decisions
    {
      get
      {
        lock ( SyncObject )
        {
          // Decisions, like Operations, is only ever loaded here and never saved or checked for
          // changes by this class.
          if ( m_Decisions == null )
          {
            RStopListEntryDecisions decisions = new RStopListEntryDecisions( this );

            decisions.Load();

            m_Decisions = decisions;
          }
        }

        return m_Decisions;
      }
    }

    /// <summary>
    /// Есть ли право на этот объект
    /// </summary>
    public bool HasRight
    {
      get
      {
        // Delegates entirely to the resolved stoplist, so this needs Stoplist to resolve to an
        // object.
        return Stoplist.HasRight;
      }
    }

    /// <summary>
    /// Нужно ли сохранить
    /// </summary>
    public override bool NeedToSave
    {
      get
      {
        // When the base reports nothing to save, each of the seven saved collections is asked in
        // turn. Reading them loads any that are not loaded yet, and the || stops at the first
        // changed one.
        if ( !base.NeedToSave )
        {
          return Names.Changed || IdentDocs.Changed || IdentDocRanges.Changed || Birthdates.Changed || Addresses.Changed || Roles.Changed || Sanctions.Changed;
        }
        else
        {
          return true;
        }
      }
    }

    /// <inheritdoc/>
    protected override void Initialize()
    {
      base.Initialize();
      // Sets this object's type ID after the base initialisation; VirtSave and VirtDelete pass
      // TypeID on to the event calls.
      SetTypeID( 221 );
    }

    /// <inheritdoc/>
    protected override void VirtLoad( IDataRecord rec )
    {
      // The ID comes from H02OBID and is set before the base load and before Names is read below.
      SetID( Convert.ToDecimal( rec["H02OBID"] ) );

      base.VirtLoad( rec );

      // Requires a main name to exist. Assigning Name raises PropertyChanged, and the handler
      // writes the same value back to that main name.
      Name = Names.MainName.Name;
    }

    /// <summary>
    /// Загрузить/обновить данные
    /// </summary>
    /// <param name="stoplist">стоп-лист к которому относиться субъект</param>
    /// <param name="stoplistSubjectNumber">ID субъекта в стоп-листе</param>
    public void Load( IStoplist stoplist, decimal stoplistSubjectNumber )
    {
      decimal nID = ID;

      // Looks up the row by stoplist key and the subject's number within that list, not by object
      // ID.
      string sCommand = "select * from H02 where H02SLID = :nSLID and H02TRID = :nTRID";

      RBaseCommand cmd = new RBaseCommand( sCommand );

      cmd.Parameters.Add( "nSLID", stoplist.ID );

      cmd.Parameters.Add( "nTRID", stoplistSubjectNumber );

      using ( IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider() )
      {
        using ( IRDataReader reader = provider.ExecuteReader( cmd.SQL, cmd.Parameters ) )
        {
          // Достаем пришедшие данные за раз и отпускаем соединение к БД
          DataTable data = reader.FetchInDataTable( int.MaxValue );

          using ( DataTableReader dataReader = new DataTableReader( data ) )
          {
            // Only the first row is used; if there is none, the exception reports both the
            // stoplist ID and the subject number that were searched for.
            if ( dataReader.Read() )
            {
              Load( dataReader );
            }
            else
            {
              throw new RStoplistEntryNotFoundException( stoplist.ID, stoplistSubjectNumber );
            }
          }
        }
      }
    }

    /// <inheritdoc/>
    protected override void VirtSave( IRSaveProvider pConnection )
    {
      // The entry row is written first. p_nOBID is bound InputOutput to ID, so the base save can
      // return the ID that the child saves and the later steps use.
      base.VirtSave( pConnection );

      // Children are saved on the same connection as the entry. Operations and Decisions are not
      // included.
      Names.Save( pConnection );

      IdentDocs.Save( pConnection );

      IdentDocRanges.Save( pConnection );

      Birthdates.Save( pConnection );

      Addresses.Save( pConnection );

      Roles.Save( pConnection );

      Sanctions.Save( pConnection );

      // Пересчитываем CRC только для постоянных субъектов
      if ( Stoplist.StoplistType == RStoplist.PERMANENT_KFM )
      {
        // Runs only when the list type equals RStoplist.PERMANENT_KFM. It uses the entry's ID and
        // current ApplicationState on the same connection, after all children are written.
        new StoplistEntryKfmCrcGenerator { StoplistEntryID = ID, StoplistEntryState = ApplicationState }.Execute( pConnection );
      }

      // New is still set at this point, so it picks an add event for a first save and a modify
      // event otherwise.
      if ( New )
      {
        SetEvent_AddObject( pConnection, ID, TypeID );
      }
      else
      {
        SetEvent_ModifyObject( pConnection, ID, TypeID );
      }
    }

    /// <inheritdoc/>
    protected override void VirtDelete( IRSaveProvider provider )
    {
      // Before the row itself is deleted, matches for this list and subject number are removed
      // with status Excluded on the same provider.
      new StoplistMatchDeleter { StoplistID = Stoplist.ID, StoplistSubjectNumber = Number, MatchStatus = StoplistMatchStatus.Excluded }.Execute( provider );

      base.VirtDelete( provider );

      // The delete event is recorded only after the base delete has run.
      SetEvent_DeleteObject( provider, ID, TypeID );
    }

    /// <summary>
    /// Установка признака новый для дочерних коллекций 
    /// </summary>
    public void RollbackSetNew()
    {
      ( (RStoplistEntryNames) Names ).RollbackSetNew();

      ( (RStoplistEntryIdentDocs) IdentDocs ).RollbackSetNew();

      ( (RStoplistEntryIdentDocRanges) IdentDocRanges ).RollbackSetNew();

      ( (RStoplistEntryBirthdates) Birthdates ).RollbackSetNew();

      ( (RStoplistEntryAddresses) Addresses ).RollbackSetNew();

      ( (RStoplistEntryRoles) Roles ).RollbackSetNew();

      ( (RStoplistEntrySanctions) Sanctions ).RollbackSetNew();
    }

    private void ReadClientDocs( INatural client )
    {
      // Existing documents are cleared first, so calling this again replaces the list rather than
      // appending duplicates.
      IdentDocs.Clear();

      foreach ( INaturalIdentDoc cd in client.IdentDocs )
      {
        RStoplistEntryIdentDoc doc = new RStoplistEntryIdentDoc( true );
        // Uses the entry's current StoplistID; if Stoplist is set later, its setter rewrites this
        // value on every document.
        doc.StoplistID = StoplistID;
        
        // The client's document type ID is mapped to a stoplist document type, and the mapping
        // also depends on the list.
        doc.DocumentType = RStoplistEntryIdentDocType.GetTypeByClientDocumentType( (int) cd.Type.ID, StoplistID );
        doc.Series = cd.Series;
        doc.Number = cd.Number;

        if ( cd.EmissionDate != null )
        {
          // Produces "{Organization}, код подразделения: {OrganizationCode}, {date}". The date is
          // formatted with ToShortDateString, so its format follows the current culture.
          doc.PlaceAndDateOfIssue = string.Format( "{0}, код подразделения: {1}, {2}", cd.Organization, cd.OrganizationCode, cd.EmissionDate.Value.ToShortDateString() );
        }
        else
        {
          // Same text without the trailing date when the client document has no emission date.
          doc.PlaceAndDateOfIssue = string.Format( "{0}, код подразделения: {1}", cd.Organization, cd.OrganizationCode );
        }

        IdentDocs.Add( doc );
      }
    }

    /// <summary>
    /// Обновить данные о документах на основании данных клиента, к которому была привязана сущность.
    /// </summary>
    public void ReReadIdentDocs()
    {
      // Does nothing for entries not created from a client, because m_client is set only by the
      // INatural constructor.
      if ( m_client != null )
      {
        ReadClientDocs( m_client );
      }
    }

    /// <summary>
    /// Fills a new entry from a bank client. ChangeDate is set to now, and Gender is only ever Male
    /// or Female here, never Undefined. Citizenship, Addresses, City and Country on the client are
    /// dereferenced without a null check.
    /// </summary>
    protected void LoadByNaturalClient( INatural client )
    {
      ChangeDate = DateTime.Now;
      // Assigning Name fires the PropertyChanged handler, which loads Names and adds a Main name
      // holding the client's full name.
      Name = client.FullName;
      Citizenship = client.Citizenship.Name;
      INN = client.INN;
      Gender = client.isMan ? StoplistSubjectGender.Male : StoplistSubjectGender.Female;

      RStoplistEntryBirthdate birthdate;

      // At most one birthdate is added, and only when the client has one.
      if ( client.BITH != null )
      {
        birthdate = new RStoplistEntryBirthdate( true );
        birthdate.BirthDate = client.BITH;
        Birthdates.Add( birthdate );
      }

      ReadClientDocs( client );

      RStoplistEntryAddress tmp;

      foreach ( IAddress clientAddress in client.Addresses )
      {
        // Every client address is treated as a physical-person address.
        tmp = new RStoplistEntryAddress( true, StoplistEntryAddressMemberType.PhysicalPerson );
        // The stoplist address type is looked up from the member type and the client's numeric
        // address type.
        tmp.AddressType = RStoplistEntryAddressType.GetTypeByClientAddressType( StoplistEntryAddressMemberType.PhysicalPerson, (int) clientAddress.AddressType.Type );
        tmp.Address = clientAddress.ToString;
        // City joins type and name with a space, e.g. type "г." and name "Москва" give "г.
        // Москва".
        tmp.City = string.Format( "{0} {1}", clientAddress.City.Type, clientAddress.City.Name );
        tmp.Country = clientAddress.Country.Name;
        // The country's numeric ID is stored as text in CountryCode.
        tmp.CountryCode = clientAddress.Country.ID.ToString();

        Addresses.Add( tmp );
      }
    }

    /// <summary>
    /// Adds two checks to the base validation, using one query object run twice with different
    /// match states.
    /// </summary>
    protected override IErrorCollection VirtValidateBeforeDeleting( IRSaveProvider pConnection )
    {
      IErrorCollection errors = base.VirtValidateBeforeDeleting( pConnection );

      StoplistSearchResultsGetter cmd = new StoplistSearchResultsGetter();

      // Both queries look up matches for this entry's ID.
      cmd.StoplistEntryID = ID;

      cmd.StoplistMatchState = StoplistMatchStatus.Excluded;

      ( cmd ).Execute();

      // An error is added only when Result is exactly 1; this run looks for client links with
      // status Excluded.
      if ( cmd.Result == 1 )
      {
        errors.Add( new RError( "TEXT", "Существуют клиенты, имеющие признак принудительной отвязки от данного субъекта стоп-листа. Сначала удалите эти признаки (связи)" ) );
      }

      // Only the state changes before the second run; the entry ID stays the same.
      cmd.StoplistMatchState = StoplistMatchStatus.UnApproved;

      ( cmd ).Execute();

      // This second check can add an error in addition to the first, so the collection may hold
      // both messages.
      if ( cmd.Result == 1 )
      {
        errors.Add( new RError( "TEXT", "Данный субъект имеет связи с клиентами банка и не может быть удален. Сначала удалите эту связь" ) );
      }

      return errors;
    }

    private void RStoplistEntry_PropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
    {
      // Only Name is handled; all other property names are ignored.
      if ( e.PropertyName == "Name" )
      {
        // Creates a Main name when none exists, otherwise updates the existing one; the cast
        // requires the main name to be an RStoplistEntryName.
        if ( Names.MainName == null )
        {
          RStoplistEntryName mainName = new RStoplistEntryName( true, StoplistEntryNameType.Main );

          mainName.Name = Name;

          Names.Add( mainName );
        }
        else
        {
          ( (RStoplistEntryName) Names.MainName ).Name = Name;
        }
      }
    }
  }
}
