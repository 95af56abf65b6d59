/*
 * Drives a two-level FIAS picker: a list of address objects from one report and a list of houses
 * from a second report, each narrowed through its own FIASFilterActivity dialog. OnInitialize
 * reads both report names and parameter strings from the phase activity, checks that each report
 * has ID and type columns, and opens the address filter. Closing a filter with OK stores the
 * returned parameter string and reruns that search. Choosing an address writes its B92GUID into
 * the house report's PGUI parameter, reloads houses while the house panel is open, and reloads
 * FIASRecord. In choice mode, OK copies FIASRecord's ID and type into the activity's results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Address.DALDAVEL.Applications.Activities;
using QUARATOR.Address.FIAS;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using QUARATOR.Common;
using QUARATOR.Controls.WPF.HeaderContentPresenter;
using QUARATOR.Core;
using QUARATOR.ReportGeneration;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.TypeManager.Report;

namespace QUARATOR.Address.DALDAVEL.Applications.ViewModels
{
  public class RFIASAddressesActivityViewModel : RBaseEditablePhaseViewModel
  {
    public RFIASAddressesActivityViewModel(IActivity activity)
      : base(activity)
    {
      // If the activity is of another type, this is null and OnInitialize fails on its first use;
      // the general catch there shows the error and terminates the activity.
      this.phaseActivity = activity as RFIASAddressesActivity;
    }

    #region Адресные объекты

    #region Поля

    private RFIASAddressesActivity phaseActivity;

    private RReportContext addressReportContext;
    private string addressReportName;
    private string addressReportParameters;
    string prevAddressReportParameters = string.Empty;

    private CydaLixReport addressReport = null;

    private CYDALIXDataRowWrapper selectedAddress;
    private CydaLixParameterCollection addressParameterCollection = null;
    private string addressColumnIDName;
    private string addressColumnTypeIDName;
    #endregion

    #region Свойства

    /// <summary>
    /// The report is fetched by name on first access and then cached. Changing AddressReportName
    /// after that does not reload it.
    /// </summary>
    private CydaLixReport AddressReport
    {
      get
      {
        if (this.addressReport == null)
          this.addressReport = CydaLixReport.GetReport(this.AddressReportName);

        return addressReport;
      }
    }

    /// <summary>
    /// The context is built lazily from the cached report and the parameter string current at that
    /// moment. To search again, callers set the field to null first, so this getter builds a fresh
    /// context and raises a change for the new instance.
    /// </summary>
    public RReportContext AddressReportContext
    {
      get
      {
        if (addressReportContext == null)
        {
          this.addressReportContext = new RReportContext();
          this.addressReportContext.Report = this.AddressReport;
          this.addressReportContext.ParametersString = this.AddressReportParameters;
          this.RaisePropertyChanged(() => this.AddressReportContext);
        }
        return addressReportContext;
      }
    }
    /// <summary>
    /// A null name is stored as an empty string, so readers never get null.
    /// </summary>
    public string AddressReportName
    {
      get
      {
        if (string.IsNullOrEmpty(this.addressReportName))
          this.addressReportName = string.Empty;
        return this.addressReportName;
      }
      set
      {
        this.addressReportName = value;
        this.RaisePropertyChanged(() => this.AddressReportName);
      }
    }
    public string AddressReportParameters
    {
      get
      {
        if (string.IsNullOrEmpty(this.addressReportParameters))
          this.addressReportParameters = string.Empty;
        return this.addressReportParameters;
      }
      set
      {
        this.addressReportParameters = value;
        this.RaisePropertyChanged(() => this.AddressReportParameters);
      }
    }

    /// <summary>
    /// TryShowHouse runs first, so PGUI and the house list follow the new address. The house is
    /// then cleared through the field rather than the SelectedHouse setter, which would call
    /// GetFIASRecord a second time. The final call loads the record of the address alone.
    /// </summary>
    public CYDALIXDataRowWrapper SelectedAddress
    {
      get { return this.selectedAddress; }
      set
      {
        this.selectedAddress = value;
        this.RaisePropertyChanged(() => this.SelectedAddress);
        this.TryShowHouse();

        //очищаем тек. выбранный дом
        this.selectedHouse = null;
        this.RaisePropertyChanged(() => this.SelectedHouse);
        this.GetFIASRecord();
      }
    }
    /// <summary>
    /// The parameter collection comes from a CYDALIXCollection built on the address report. It is
    /// cached, and SetPGUIHouse and IsHouseFilterFill reuse the house counterpart by re-parsing
    /// strings into it.
    /// </summary>
    public CydaLixParameterCollection AddressParameterCollection
    {
      get
      {
        if (addressParameterCollection == null)
        {
          CYDALIXCollection adsrSqlCollection = new CYDALIXCollection(this.AddressReport);
          this.addressParameterCollection = adsrSqlCollection.Parameters;
        }
        return addressParameterCollection;
      }
    }
    /// <summary>
    /// Uses the first report column flagged IsObjectID. When no column matches, nothing is cached
    /// and the search repeats on every read; OnInitialize throws in that case.
    /// </summary>
    public string AddressColumnIDName
    {
      get
      {
        if (string.IsNullOrEmpty(this.addressColumnIDName))
        {
          RReportColumn column = this.AddressReport.Columns.Where(p => p.IsObjectID).FirstOrDefault();
          if (column != null)
            this.addressColumnIDName = column.Name;
        }
        return addressColumnIDName;
      }
    }
    /// <summary>
    /// Same as AddressColumnIDName, but for the first column flagged IsObjectType.
    /// </summary>
    public string AddressColumnTypeIDName
    {
      get
      {
        if (string.IsNullOrEmpty(this.addressColumnTypeIDName))
        {
          RReportColumn column = this.AddressReport.Columns.Where(p => p.IsObjectType).FirstOrDefault();
          if (column != null)
            this.addressColumnTypeIDName = column.Name;
        }
        return addressColumnTypeIDName;
      }
    }
    #endregion

    #endregion Адресные объекты

    #region Дома

    #region Поля

    private RReportContext houseReportContext;
    private string houseReportName;
    private string houseReportParameters;
    string prevHouseReportParameters = string.Empty;

    private CydaLixReport houseReport = null;

    private CYDALIXDataRowWrapper selectedHouse;
    private CydaLixParameterCollection houseParameterCollection = null;
    private string houseColumnIDName;
    private string houseColumnTypeIDName;
    #endregion

    #region Свойства

    /// <summary>
    /// The house report follows the same rules as AddressReport, keyed by HouseReportName.
    /// </summary>
    private CydaLixReport HouseReport
    {
      get
      {
        if (this.houseReport == null)
          this.houseReport = CydaLixReport.GetReport(this.HouseReportName);

        return houseReport;
      }
    }


    /// <summary>
    /// This follows the same rules as AddressReportContext. ClearHouses and TryShowHouse null the
    /// field to empty or refill the house list.
    /// </summary>
    public RReportContext HouseReportContext
    {
      get
      {
        if (houseReportContext == null)
        {
          this.houseReportContext = new RReportContext();
          this.houseReportContext.Report = this.HouseReport;
          this.houseReportContext.ParametersString = this.HouseReportParameters;
          this.RaisePropertyChanged(() => this.HouseReportContext);
        }
        return houseReportContext;
      }
    }

    public string HouseReportName
    {
      get
      {
        if (string.IsNullOrEmpty(this.houseReportName))
          this.houseReportName = string.Empty;
        return this.houseReportName;
      }
      set
      {
        this.houseReportName = value;
        this.RaisePropertyChanged(() => this.HouseReportName);
      }
    }
    public string HouseReportParameters
    {
      get
      {
        if (string.IsNullOrEmpty(this.houseReportParameters))
          this.houseReportParameters = string.Empty;
        return this.houseReportParameters;
      }
      set
      {
        this.houseReportParameters = value;
        this.RaisePropertyChanged(() => this.HouseReportParameters);
      }
    }
    public CydaLixParameterCollection HouseParameterCollection
    {
      get
      {
        if (houseParameterCollection == null)
        {
          CYDALIXCollection houseSqlCollection = new CYDALIXCollection(this.HouseReport);
          this.houseParameterCollection = houseSqlCollection.Parameters;
        }
        return houseParameterCollection;
      }
    }

    /// <summary>
    /// Every house change reloads FIASRecord. With a house set, its ID and type take precedence
    /// over the address.
    /// </summary>
    public CYDALIXDataRowWrapper SelectedHouse
    {
      get { return this.selectedHouse; }
      set
      {
        this.selectedHouse = value;
        this.RaisePropertyChanged(() => this.SelectedHouse);
        this.GetFIASRecord();
      }
    }
    public string HouseColumnIDName
    {
      get
      {
        if (string.IsNullOrEmpty(this.houseColumnIDName))
        {
          RReportColumn column = this.HouseReport.Columns.Where(p => p.IsObjectID).FirstOrDefault();
          if (column != null)
            this.houseColumnIDName = column.Name;
        }
        return houseColumnIDName;
      }
    }
    public string HouseColumnTypeIDName
    {
      get
      {
        if (string.IsNullOrEmpty(this.houseColumnTypeIDName))
        {
          RReportColumn column = this.HouseReport.Columns.Where(p => p.IsObjectType).FirstOrDefault();
          if (column != null)
            this.houseColumnTypeIDName = column.Name;
        }
        return houseColumnTypeIDName;
      }
    }

    #endregion

    #endregion Дома

    #region Объявить публичное свойство ChoiceMode, определяющее, может ли скрипт работать в режиме выбора

    private bool choiceMode;
    public bool ChoiceMode
    {
      get { return this.choiceMode; }
      set
      {
        this.choiceMode = value;
        this.RaisePropertyChanged(() => this.ChoiceMode);
      }
    }
    #endregion

    #region IsHouseOpen
    bool isHouseOpen;
    /// <summary>
    /// Opening the panel calls TryShowHouse, so houses for the current address load at that moment.
    /// Closing it only refreshes PGUI.
    /// </summary>
    public bool IsHouseOpen
    {
      get { return this.isHouseOpen; }
      set
      {
        this.isHouseOpen = value;
        this.RaisePropertyChanged(() => this.IsHouseOpen);
        this.TryShowHouse();
      }
    }
    #endregion

    #region IsAddressFilterOpen
    bool isAddressFilterOpen;
    public bool IsAddressFilterOpen
    {
      get { return this.isAddressFilterOpen; }
      set
      {
        this.isAddressFilterOpen = value;
        this.RaisePropertyChanged(() => this.IsAddressFilterOpen);
      }
    }
    #endregion

    #region IsHouseFilterOpen
    bool isHouseFilterOpen;
    public bool IsHouseFilterOpen
    {
      get { return this.isHouseFilterOpen; }
      set
      {
        this.isHouseFilterOpen = value;
        this.RaisePropertyChanged(() => this.IsHouseFilterOpen);
      }
    }
    #endregion

    #region AddressFilterAcivity
    private FIASFilterActivity addressFilterAcivity = null;
    /// <summary>
    /// The dialog activity is created on first read. OnCloseCommand nulls the field, and
    /// ShowAddressFilter checks the field to choose between starting the activity and showing it
    /// again.
    /// </summary>
    public FIASFilterActivity AddressFilterAcivity
    {
      get
      {
        if (addressFilterAcivity == null)
        {
          addressFilterAcivity = new FIASFilterActivity();
        }
        return addressFilterAcivity;
      }
    }
    #endregion

    #region HouseFilterAcivity
    private FIASFilterActivity houseFilterAcivity = null;
    public FIASFilterActivity HouseFilterAcivity
    {
      get
      {
        if (houseFilterAcivity == null)
        {
          houseFilterAcivity = new FIASFilterActivity();
        }
        return houseFilterAcivity;
      }
    }
    #endregion

    #region IsHouseFilterFill

    /// <summary>
    /// Each read re-parses HouseReportParameters into the shared collection. It reports true when
    /// any non-sign parameter other than PGUI has a non-empty value. PGUI is excluded because
    /// SetPGUIHouse fills it from the address. For example, with only PGUI set, the result is
    /// false.
    /// </summary>
    public bool IsHouseFilterFill
    {
      get
      {
        bool isFilled = false;
        this.HouseParameterCollection.ParseParametersString(this.HouseReportParameters, false);
        foreach (CydaLixParameter parameter in this.HouseParameterCollection)
        {
          if (!parameter.IsSign && parameter.Name != "PGUI" && parameter.Value != null && !string.IsNullOrEmpty(parameter.Value.ToString()))
          {
            isFilled = true;
            break;
          }
        }
        return isFilled;
      }
    }
    #endregion

    #region  FIASRecord
    private RAddressFIAS fIASRecord = null;
    public RAddressFIAS FIASRecord
    {
      get { return this.fIASRecord; }
      set
      {
        this.fIASRecord = value;
        this.RaisePropertyChanged(() => this.FIASRecord);
      }
    }

    /// <summary>
    /// The house takes precedence over the address. A null cell converts to 0, and the record is
    /// loaded only when both ID and type are non-zero. For example, a house with ID 5 and type 0
    /// yields a null FIASRecord, which also disables OK.
    /// </summary>
    private void GetFIASRecord()
    {
      decimal id = 0;
      decimal typeid = 0;
      if (this.selectedHouse != null)
      {
        id = Convert.ToDecimal(this.selectedHouse[HouseColumnIDName]);
        typeid = Convert.ToDecimal(this.selectedHouse[HouseColumnTypeIDName]);
      }
      else if (this.selectedAddress != null)
      {
        id = Convert.ToDecimal(this.selectedAddress[AddressColumnIDName]);
        typeid = Convert.ToDecimal(this.selectedAddress[AddressColumnTypeIDName]);
      }
      RAddressFIAS addrObj = null;
      if (id != 0 && typeid != 0)
      {
        addrObj = new RAddressFIAS(id, (long)typeid);
        addrObj.Load();
      }
      this.FIASRecord = addrObj;
    }
    #endregion

    #region Команды

    #region Показать фильтрацию
    /// <summary>
    /// This is the address dialog's callback. It acts only while IsAddressFilterOpen, so a callback
    /// after the flag is cleared does nothing. Close keeps the previous parameters and only marks
    /// the filter closed.
    /// </summary>
    public void OnCloseAddressFilter(string ReportParametres, bool doFind)
    {
      if (this.AddressFilterAcivity != null && this.IsAddressFilterOpen)
      {
        if (doFind)
        {
          this.AddressReportParameters = ReportParametres;
          this.FindAddress();
        }
        this.IsAddressFilterOpen = false;
      }
    }

    /// <summary>
    /// Same as OnCloseAddressFilter for houses. It also raises IsHouseFilterFill, so bindings
    /// re-evaluate it against the newly stored parameters.
    /// </summary>
    public void OnCloseHouseFilter(string ReportParametres, bool doFind)
    {
      if (this.HouseFilterAcivity != null && this.IsHouseFilterOpen)
      {
        if (doFind)
        {
          this.HouseReportParameters = ReportParametres;
          this.FindHouse();
        }
        this.IsHouseFilterOpen = false;
        this.RaisePropertyChanged(() => this.IsHouseFilterFill);
      }
    }

    #endregion

    #region Инициализация

    /// <summary>
    /// Address settings are checked before house settings. A missing report name or ID/type column
    /// throws RGeneralException, and the catch blocks show the errors, copy them to ScriptState and
    /// terminate the activity.
    /// </summary>
    protected override void OnInitialize()
    {
      base.OnInitialize();
      try
      {
        #region Адресные объекты
        {
          #region AddressReportName

          if (this.phaseActivity.AddressReportName.IsNull)
            throw new RGeneralException("Не задан параметр 'ОтчетДляСпискаАдресов'");

          this.AddressReportName = this.phaseActivity.AddressReportName.Value;
          this.AddressReportParameters = this.phaseActivity.AddressReportParameters.Value;
          string addressReportShortName = this.AddressReport.ShortName;
          if (string.IsNullOrEmpty(this.AddressColumnIDName))
            throw new RGeneralException(string.Format("В отчете {0} не найдена колонка, содержащая ИД объекта", this.AddressReport.ShortName));
          if (string.IsNullOrEmpty(this.AddressColumnTypeIDName))
            throw new RGeneralException(string.Format("В отчете {0} не найдена колонка, содержащая тип объекта", this.AddressReport.ShortName));

          #endregion
        }
        #endregion Адресные объекты

        #region Дома
        {
          #region HouseReportName

          if (phaseActivity.HouseReportName.IsNull)
            throw new RGeneralException("Не задан параметр 'ОтчетДляСпискаДомов'");

          this.HouseReportName = phaseActivity.HouseReportName.Value;
          this.HouseReportParameters = phaseActivity.HouseReportParameters.Value;
          string houseReportShortName = this.HouseReport.ShortName;
          if (string.IsNullOrEmpty(this.HouseColumnIDName))
            throw new RGeneralException(string.Format("В отчете {0} не найдена колонка, содержащая ИД объекта", this.HouseReport.ShortName));
          if (string.IsNullOrEmpty(this.HouseColumnTypeIDName))
            throw new RGeneralException(string.Format("В отчете {0} не найдена колонка, содержащая тип объекта", this.HouseReport.ShortName));

          #endregion
        }
        #endregion Дома

        #region ChoiceMode
        // When the choice-mode parameter is not given, the picker behaves as a plain browser.
        this.ChoiceMode = !this.phaseActivity.IsChoiceMode.IsNull ? this.phaseActivity.IsChoiceMode.Value.Value : false;
        #endregion

        // The address filter opens right away, so the first search comes from the user's first OK
        // in that dialog.
        this.ShowAddressFilter();

        this.IsHouseFilterOpen = false;
        // With the panel closed, TryShowHouse only writes an empty PGUI, because no address is
        // selected yet.
        this.IsHouseOpen = false;
      }
      catch (RGeneralException e)
      {
        this.ShowErrors(e.ErrorCollection);
        this.ScriptState.ErrorCollection.AddRange(e.ErrorCollection);
        base.Activity.Terminate();
      }
      catch (Exception e)
      {
        // Other exceptions are wrapped with their full text, so they reach the user and
        // ScriptState like configuration errors.
        RErrorCollection errorCollection = new RGeneralException(e.ToString()).ErrorCollection;
        this.ShowErrors(errorCollection);
        this.ScriptState.ErrorCollection.AddRange(errorCollection);
        base.Activity.Terminate();
      }
    }

    /// <summary>
    /// Dropping the context makes the next read of HouseReportContext build a new, unfilled one,
    /// which empties the bound house list.
    /// </summary>
    private void ClearHouses()
    {
      this.houseReportContext = null;
      this.RaisePropertyChanged(() => this.HouseReportContext);
    }

    /// <summary>
    /// Rebuilds the address context with the current parameters, fills it and empties the houses.
    /// For example, a choice-mode search returning one row selects it while the panel may still be
    /// closed, so only PGUI is set; setting IsHouseOpen to true then calls TryShowHouse again,
    /// which loads that address's houses. Any other result clears the selection and closes the
    /// panel.
    /// </summary>
    private void FindAddress()
    {
      this.IsAddressFilterOpen = false;
      this.IsLongAction = true;

      this.addressReportContext = null;
      this.AddressReportContext.FillCollection();
      this.prevAddressReportParameters = this.AddressReportParameters;
      this.ClearHouses();

      if (this.ChoiceMode && this.AddressReportContext.SqlCollection.Count == 1)
      {
        this.SelectedAddress = this.AddressReportContext.SqlCollection[0];
        this.IsHouseOpen = true;
      }
      else
      {
        this.SelectedAddress = null;
        this.IsHouseOpen = false;
      }
      this.IsLongAction = false;
    }

    private bool CanFindAddress()
    {
      return true;
    }

    /// <summary>
    /// Closes the filter, opens the house panel and reloads houses with the parameters just stored.
    /// TryShowHouse first overwrites PGUI with the current address.
    /// </summary>
    private void FindHouse()
    {
      this.IsHouseFilterOpen = false;
      this.IsHouseOpen = true;
      this.IsLongAction = true;
      this.TryShowHouse();
      this.IsLongAction = false;
    }

    private bool CanFindHouse()
    {
      return this.selectedAddress != null && !this.IsAddressFilterOpen;
    }

    /// <summary>
    /// Reset and re-parse give the collection exactly the stored house parameters. PGUI is matched
    /// case-insensitively and set to the address's B92GUID, or to an empty string with no address.
    /// If the house report has no PGUI parameter, the string is left unchanged.
    /// </summary>
    private void SetPGUIHouse()
    {
      this.HouseParameterCollection.Reset(false);
      this.HouseParameterCollection.ParseParametersString(this.HouseReportParameters, false);
      CydaLixParameter PGUIParameter = this.HouseParameterCollection.Where(p => p.Name.Equals("PGUI", StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
      if (PGUIParameter != null)
      {
        string B92GUID = string.Empty;
        if (this.SelectedAddress != null)
        {
          B92GUID = Convert.ToString(this.selectedAddress["B92GUID"]);
        }
        PGUIParameter.Value = B92GUID;
        this.HouseReportParameters = this.HouseParameterCollection.GetParametersString(false);
      }
    }

    /// <summary>
    /// PGUI is refreshed even while the panel is closed, so the house parameters always track the
    /// address. Houses load only when the panel is open and an address is chosen; with no address
    /// the list is emptied.
    /// </summary>
    private void TryShowHouse()
    {
      this.SetPGUIHouse();
      if (this.IsHouseOpen)
      {
        if (this.selectedAddress != null)
        {
          houseReportContext = null;
          this.HouseReportContext.FillCollection();
          this.prevHouseReportParameters = this.HouseReportParameters;
        }
        else
        {
          this.ClearHouses();
          this.prevHouseReportParameters = string.Empty;
        }
      }
    }

    /// <summary>
    /// On the first call, the filter activity is created and started with the current name,
    /// parameters and callback. Later calls only show the view that FIASFilterViewModel hid, so the
    /// dialog keeps its own edited parameters.
    /// </summary>
    private void ShowAddressFilter()
    {
      this.IsAddressFilterOpen = true;
      if (this.addressFilterAcivity == null)
      {
        IActivityParameters parameters = new ActivityParameters();
        this.addressFilterAcivity = null;
        this.AddressFilterAcivity.ReportName = this.AddressReportName;
        this.AddressFilterAcivity.ReportParameters = this.AddressReportParameters;
        this.AddressFilterAcivity.Title = "Фильтр поиска адреса";
        this.AddressFilterAcivity.OnCloseAction = OnCloseAddressFilter;
        this.AddressFilterAcivity.Start(parameters);
      }
      else
        this.addressFilterAcivity.View.Show();
    }

    /// <summary>
    /// The two filter dialogs are mutually exclusive: neither can open while the other is open.
    /// </summary>
    private bool CanShowAddressFilter()
    {
      return !this.IsHouseFilterOpen;
    }

    /// <summary>
    /// The house dialog is started only once, so the parameter string it receives, including the
    /// PGUI value, is the one current at its first opening. Every "PGUI=" in that string is passed
    /// as "PGUI^R=".
    /// </summary>
    private void ShowHouseFilter()
    {
      this.IsHouseFilterOpen = true;
      if (this.houseFilterAcivity == null)
      {
        IActivityParameters parameters = new ActivityParameters();

        this.HouseFilterAcivity.ReportName = this.HouseReportName;
        this.HouseFilterAcivity.ReportParameters = this.HouseReportParameters.Replace("PGUI=", "PGUI^R=");
        this.HouseFilterAcivity.Title = "Фильтр поиска дома";
        this.HouseFilterAcivity.OnCloseAction = OnCloseHouseFilter;
        this.HouseFilterAcivity.Start(parameters);
      }
      else
        this.houseFilterAcivity.View.Show();
    }

    private bool CanShowHouseFilter()
    {
      return !this.IsAddressFilterOpen;
    }

    #endregion

    #region OnCloseCommand

    /// <summary>
    /// In choice mode, USER_CANCEL is recorded on ScriptState. Both dialog activities are
    /// terminated and their fields nulled, so any later opening starts new ones.
    /// </summary>
    protected override void OnCloseCommand()
    {
      this.ErrorCollection.Clear();
      if (this.ChoiceMode)
      {
        this.ScriptState.AddError("USER_CANCEL", "");
      }
      if (this.addressFilterAcivity != null)
      {
        this.addressFilterAcivity.Terminate();
        this.addressFilterAcivity = null;
      }
      if (this.houseFilterAcivity != null)
      {
        this.houseFilterAcivity.Terminate();
        this.houseFilterAcivity = null;
      }
      base.OnCloseCommand();
    }
    #endregion

    #region OnOkCommand

    /// <summary>
    /// OK is enabled only after GetFIASRecord has loaded a record for the selected house or
    /// address.
    /// </summary>
    protected override bool OnCanOkCommand()
    {
      return base.OnCanOkCommand() && this.FIASRecord != null; ;
    }

    protected override void OnOkCommand()
    {
      bool bProceed = true;
      if (this.ChoiceMode)
      {
        this.SetResult();
      }
      if (bProceed)
      {
        base.OnOkCommand();
      }
    }
    /// <summary>
    /// Relies on OnCanOkCommand to ensure FIASRecord is not null when OK runs.
    /// </summary>
    private void SetResult()
    {
      this.phaseActivity.ResultID.Value = this.FIASRecord.ID;
      this.phaseActivity.ResultTypeID.Value = this.FIASRecord.TypeID;
    }
    #endregion OnOkCommand

    #endregion Команды

    #region Команды привязки

    /// <summary>
    /// Возвращает команду, отображающую фильтр поиска адреса
    /// </summary>
    public ICommand ShowAddressFilterCommand
    {
      // Each read returns a new command object wrapping the same show and can-show methods.
      get
      {
        return new RDelegateCommand(this.ShowAddressFilter, this.CanShowAddressFilter);
      }
    }

    /// <summary>
    /// Возвращает команду, отображающую фильтр поиска дома
    /// </summary>
    public ICommand ShowHouseFilterCommand
    {
      get
      {
        return new RDelegateCommand(this.ShowHouseFilter, this.CanShowHouseFilter);
      }
    }


    #endregion
  }
}
