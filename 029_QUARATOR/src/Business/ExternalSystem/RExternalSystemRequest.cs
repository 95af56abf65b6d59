/*
 * Represents one request message exchanged with an external system, whose persisted fields are
 * read through the RRAM_HANDLER.Request_GetCRS load procedure; every persisted getter calls
 * CheckLoad before it returns its backing field. Related objects (request type, user, protocol,
 * external system and response) are resolved lazily from stored IDs through the standard
 * collections or RBusinessObjectFactory and then cached. Their setters write the ID fields
 * directly and announce both sides as changed. Handling runs through two database services:
 * StartHandling executes RHandlingMessageStart and Process executes RRequestProcess, and each
 * turns a returned error code into an RGeneralException. VirtSave re-raises warning-only save
 * errors as a single exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.Business.LegalPayment;
using QUARATOR.Business.Payment;
using QUARATOR.Business.RelatedObjects;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Protocol.Core;

namespace QUARATOR.Business.ExternalSystem
{
  /// <summary>
  /// Запрос к внешней системе 
  /// </summary>
  [RSavedProcedureAttribute("DUMMY")]
  [RDeleteProcedureAttribute("DUMMY", AutoAddErrorParam = false)]
  [RLoadProcedureAttribute("RRAM_HANDLER.Request_GetCRS", AutoAddErrorParam = false)]
  [RSavedClassPropertyAttribute("i24stat", "p_nSTAT", "ApplicationStateID")]
  [RSavedClassPropertyAttribute("i24rqtp", "p_sRQTP", "Name")]
  [RSavedClassPropertyAttribute("p_nSTRF", "p_nSTRF", "ID", LoadDirection = ParameterDirection.Input, LoadOraType = DbParameterType.Number, SavedDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.Number)]
  [RSavedClassPropertyAttribute("", "p_bNew", "New", SavedDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Number)]
  public class RExternalSystemRequest : RBusinessObject
  {
    #region Поля
    /// <summary>
    /// Класс сообщения
    /// </summary>
    private RStandardCollectionItem objRequestType = null;

    /// <summary>
    /// Внешний идентификатор сообщения
    /// </summary>
    private string sRequestID = null;

    /// <summary>
    /// Дата и время формирования сообщения
    /// </summary>
    private DateTime? dtRequest = null;

    /// <summary>
    /// Номер резервного набора, с которым было получено сообщение
    /// </summary>
    /// <remarks>Используется для возможности повторного вызова операций которые ранее вызывались с этим набором</remarks>
    private decimal? nOperationID = null;

    /// <summary>
    /// Объект, в котором хранится запрос, если он слишком длинный
    /// </summary>
    private decimal? nRequestBodyID = null;

    /// <summary>
    /// Тело запроса
    /// </summary>
    private string sRequestBody = null;

    private string sSessionID = null;

    /// <summary>
    /// ИД не прошедшего аутентификацию Представительства
    /// </summary>
    /// <remarks>Только для корпоративного клиента</remarks>
    private string sCustLoginID = null;

    /// <summary>
    /// Идентификатор объекта в ЕФЛ
    /// </summary>
    private string sObjectID = null;

    /// <summary>
    /// Employee ID behind User; the EMID setter clears the cached objUser, while the User setter
    /// writes this field directly so that its own cache survives.
    /// </summary>
    private decimal? nEMID = null;

    /// <summary>
    /// Сотрудник, для которого выполняется запрос
    /// </summary>
    private IUser objUser = null;
    
    /// <summary>
    /// Stored ID behind Protocol; objProtocol is fetched from it on first read and then cached.
    /// </summary>
    private decimal? nProtocolID = null;

    private RTypicalExternalSystemProtocol objProtocol = null;

    private string sDirection = null;

    private decimal? nProccessModeID = null;

    private string sCertificateID = null;

    private string sLanguage = null;

    private decimal? nArchiveID = null;

    /// <summary>
    /// Внешний идентификатор антиподной системы
    /// </summary>
    private string sSystemSynonim = null;

    private decimal? nVersion = null;

    /// <summary>
    /// Stored ID behind ExternalSystem; the SystemID setter drops objExternalSystem so the next
    /// read fetches the system for the new ID.
    /// </summary>
    private decimal? nSystemID = null;

    /// <summary>
    /// Stored system name; the ExternalSystem setter fills it from the system's
    /// ConstantName.StringID.
    /// </summary>
    private string sSystemName = null;

    private RExternalSystem objExternalSystem = null;

    /// <summary>
    /// Cached response, fetched on the first read of Response using this request's own ID.
    /// </summary>
    private RExternalSystemResponse objResponse = null;
    #endregion

    #region Конструкторы
    /// <summary>
    /// Создание запроса
    /// </summary>
    public RExternalSystemRequest() 
      : base(false)
    {
      // Initialization runs after base(false) has finished, so it sees TypeID as the base
      // constructor left it.
      Initialization();
    }
    #endregion

    #region Инициализация

    /// <summary>
    /// Assigns TypeID 39 only while TypeID is still 0, leaving any nonzero value in place.
    /// </summary>
    private void Initialization()
    {
      if (TypeID == 0)
      {
        TypeID = 39;
      }
    }
    #endregion

    #region Методы

    #region Свойства
    /// <summary>
    /// Turns Name into an item of the ExternalSystemMessages standard collection on first read and
    /// caches it, so later reads do not consult Name again; a null or empty Name gives null without
    /// a lookup. The setter goes the other way and writes the item's StringID into Name, or an
    /// empty string for null.
    /// </summary>
    public RStandardCollectionItem RequestType
    {
      get
      {
        if (objRequestType == null && !string.IsNullOrEmpty(Name))
        {
          
          objRequestType = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ExternalSystemMessages).FindByID(Name);
        }

        return objRequestType;
      }
      protected set
      {
        objRequestType = value;

        if (objRequestType != null)
          Name = objRequestType.StringID;
        else
          Name = string.Empty;
        NotifyPropertyChanged(() => RequestType);
      }
    }

    [RSavedProperty("i24rqid", "p_sRQID")]
    public string RequestID
    {
      get
      {
        // CheckLoad precedes the field read here and in every other persisted getter; User,
        // Protocol and ExternalSystem reach it only through EMID, ProtocolID and SystemID.
        CheckLoad();

        return sRequestID;
      }
      protected set
      {
        sRequestID = value; NotifyPropertyChanged(() => RequestID);
      }
    }

    [RSavedProperty("i24rqdt", "p_dtRQDT")]
    public DateTime? RequestDate
    {
      get
      {
        CheckLoad();

        return dtRequest;
      }
      protected set
      {
        dtRequest = value;
        NotifyPropertyChanged(() => RequestDate);
      }
    }

    
    /// <summary>
    /// Внутренний идентификатор резервного набора сообщений
    /// </summary>
    [RSavedProperty("i24opid", "p_nOPID")]
    public decimal? OperationID
    {
      get
      {
        CheckLoad();

        return nOperationID;
      }
      protected set
      {
        nOperationID = value;
        NotifyPropertyChanged(() => OperationID);
      }
    }
    
    /// <summary>
    /// Private property that carries the i24cptr value to and from the procedures; its setter
    /// raises no change notification.
    /// </summary>
    [RSavedProperty("i24cptr", "p_nCPTR")]
    private decimal? RequestBodyID
    {
      get
      {
        CheckLoad();

        return nRequestBodyID;
      }
      set { nRequestBodyID = value; }
    }

    [RSavedProperty("i24body", "p_sBODY")]
    public string Body
    {
      get
      {
        CheckLoad();

        return sRequestBody;
      }
      protected set
      {
        sRequestBody = value; 
        NotifyPropertyChanged(() => Body);
      }
    }
    
    [RSavedProperty("i24ssid", "p_sSSID")]
    public string SessionID
    {
      get
      {
        CheckLoad();

        return sSessionID;
      }
      protected set
      {
        sSessionID = value;
        NotifyPropertyChanged(() => SessionID);
      }
    }
    
    /// <summary>
    /// ИД не прошедшего аутентификацию Представительства
    /// </summary>
    /// <remarks>Только для корпоративного клиента</remarks>
    [RSavedProperty("i24cuid", "p_sCUID")]
    public string CustLoginID
    {
      get
      {
        CheckLoad();

        return sCustLoginID;
      }
      protected set
      {
        sCustLoginID = value;
        NotifyPropertyChanged(() => CustLoginID);
      }
    }
    
    /// <summary>
    /// Идентификатор объекта в ЕФЛ
    /// </summary>
    [RSavedProperty("i24obid", "p_sOBID")]
    private string ObjectID
    {
      get
      {
        CheckLoad();

        return sObjectID;
      }
      set
      {
        sObjectID = value;
        NotifyPropertyChanged(() => ObjectID);
      }
    }
    
    [RSavedProperty("i24emid", "p_nEMID")]
    private decimal? EMID
    {
      get
      {
        CheckLoad();

        return nEMID;
      }
      // Setting the ID clears objUser, so the next User read fetches the employee for the new ID;
      // both EMID and User are announced as changed.
      set
      {
        nEMID = value;
        objUser = null;
        NotifyPropertyChanged(() => EMID);
        NotifyPropertyChanged(() => User);
      }
    }

    /// <summary>
    /// On first read with EMID set, fetches the user through RBusinessObjectFactory and caches it;
    /// the as-cast yields null if the result is not an IUser, and with no EMID the value stays
    /// null.
    /// </summary>
    public IUser User
    {
      get
      {
        if (objUser == null)
        {
          if (EMID.HasValue)
            objUser = RBusinessObjectFactory.Current.GetObject(EMID, typeof(IUser)) as IUser;
        }

        return objUser;
      }
      protected set
      {
        // Assigning the same reference does nothing; otherwise nEMID is written directly rather
        // than through EMID, because the EMID setter would clear the objUser just stored.
        if (objUser != value)
        {
          objUser = value;

          if (objUser != null)
            nEMID = objUser.ID;
          else
            nEMID = null;

          NotifyPropertyChanged(() => User);
          NotifyPropertyChanged(() => EMID);
        }
      }
    }

    [RSavedProperty("i24prot", "p_nPROT")]
    private decimal? ProtocolID
    {
      get
      {
        CheckLoad();

        return nProtocolID;
      }
      set
      {
        nProtocolID = value;

        NotifyPropertyChanged(() => ProtocolID);
      }
    }

    /// <summary>
    /// Fetched from ProtocolID through the factory on first read and cached; null when ProtocolID
    /// has no value or the object is not an RTypicalExternalSystemProtocol.
    /// </summary>
    public RTypicalExternalSystemProtocol Protocol
    {
      get
      {
        if (objProtocol == null)
        {
          if (ProtocolID.HasValue)
            objProtocol = RBusinessObjectFactory.Current.GetObject(ProtocolID, typeof(RTypicalExternalSystemProtocol)) as RTypicalExternalSystemProtocol;
        }

        return objProtocol;
      }
      protected set
      {
        // Only a different reference changes anything; nProtocolID then follows the new protocol's
        // ID, or becomes null when the protocol is null.
        if (objProtocol != value)
        {
          objProtocol = value;

          if (objProtocol != null)
            nProtocolID = objProtocol.ID;
          else
            nProtocolID = null;

          NotifyPropertyChanged(() => Protocol);
          NotifyPropertyChanged(() => ProtocolID);
        }
      }
    }
    
    [RSavedProperty("i24dirt", "p_sDIRT")]
    public string Direction
    {
      get
      {
        CheckLoad();
        
        return sDirection;
      }
      protected set
      {
        sDirection = value;
        NotifyPropertyChanged(() => Direction);
      }
    }

    [RSavedProperty("i24pmod", "p_nPMOD")]
    private decimal? ProccessModeID
    {
      get
      {
        CheckLoad();

        return nProccessModeID;
      }
      set
      {
        nProccessModeID = value;
        NotifyPropertyChanged(() => ProccessModeID);
      }
    }
    
    [RSavedProperty("i24cert", "p_sCERT")]
    public string CertificateID
    {
      get
      {
        CheckLoad();

        return sCertificateID;
      }
      protected set
      {
        sCertificateID = value;
        NotifyPropertyChanged(() => CertificateID);
      }
    }
    
    [RSavedProperty("i24lang", "p_sLANG")]
    private string Language
    {
      get
      {
        CheckLoad();

        return sLanguage;
      }
      set
      {
        sLanguage = value;
        NotifyPropertyChanged(() => Language);
      }
    }
    
    [RSavedProperty("i24_arh", "p_nARH")]
    private decimal? ArchiveID
    {
      get
      {
        CheckLoad();

        return nArchiveID;
      }
      set
      {
        nArchiveID = value;
        NotifyPropertyChanged(() => ArchiveID);
      }
    }
    
    /// <summary>
    /// Внешний идентификатор антиподной системы
    /// </summary>
    [RSavedProperty("i24spnm", "p_sSPNM")]
    public string SystemSynonim
    {
      get
      {
        CheckLoad();

        return sSystemSynonim;
      }
      protected set
      {
        sSystemSynonim = value;
        NotifyPropertyChanged(() => SystemSynonim);
      }
    }
    
    [RSavedProperty("i24vers", "p_nVERS")]
    public decimal? Version
    {
      get
      {
        CheckLoad();

        return nVersion;
      }
      protected set
      {
        nVersion = value;
        NotifyPropertyChanged(() => Version);
      }
    }
    
    [RSavedProperty("i24syid", "p_nSYID")]
    public decimal? SystemID
    {
      get
      {
        CheckLoad();

        return nSystemID;
      }
      protected set
      {
        nSystemID = value; 
        // Dropping the cached system makes ExternalSystem fetch again for the new ID on its next
        // read.
        objExternalSystem = null;
        NotifyPropertyChanged(() => SystemID);
        NotifyPropertyChanged(() => ExternalSystem);
      }
    }
    
    [RSavedProperty("i24sysn", "p_sSYSN")]
    public string SystemName
    {
      get
      {
        CheckLoad();

        // A null name is turned into an empty string and stored back, so GetHandler never passes
        // null; for example, after ExternalSystem is set to null, SystemName reads as an empty
        // string.
        if (sSystemName == null)
          sSystemName = string.Empty;

        return sSystemName;
      }
      protected set
      { 
        sSystemName = value;

        NotifyPropertyChanged(() => SystemName);
        NotifyPropertyChanged(() => ExternalSystem);
      }
    }
    
    public RExternalSystem ExternalSystem
    {
      get
      {
        if (objExternalSystem == null)
        {
          // This is a lifted comparison on decimal?: a null SystemID gives false, as do 0 and
          // negative values, so only a positive ID is fetched. For example, SystemID 0 returns
          // null without calling the factory.
          if (SystemID > 0)
            objExternalSystem = RBusinessObjectFactory.Current.GetObject(SystemID, typeof(RExternalSystem)) as RExternalSystem;
        }

        return objExternalSystem;
      }
      set
      {
        if (objExternalSystem != value)
        {
          objExternalSystem = value;

          if (objExternalSystem != null)
          {
            nSystemID = objExternalSystem.ID;

            // The name is taken from ConstantName only when ConstantName is present; otherwise
            // sSystemName keeps the value it already had.
            if (objExternalSystem.ConstantName != null)
              sSystemName = objExternalSystem.ConstantName.StringID;
          }
          else
          {
            // Clearing the system also clears both stored fields, and SystemName will then read as
            // an empty string.
            nSystemID = null;
            sSystemName = null;
          }

          NotifyPropertyChanged(() => ExternalSystem);
          NotifyPropertyChanged(() => SystemName);
          NotifyPropertyChanged(() => SystemID);
        }
      }
    }

    /// <summary>
    /// Ответ на запрос
    /// </summary>
    public RExternalSystemResponse Response
    {
      get
      {
        // Looked up only for a saved request with a positive ID that is not New; the response is
        // requested from the factory under this request's own ID.
        if (objResponse == null && ID > 0 && !New)
          objResponse = RBusinessObjectFactory.Current.GetObject(ID, typeof(RExternalSystemResponse)) as RExternalSystemResponse;

        return objResponse;
      }
      protected set
      {
        objResponse = value;
        NotifyPropertyChanged(() => Response);
      }
    }
    #endregion

    #region Другие методы
    /// <summary>
    /// Получить обработчик данного сообщения
    /// </summary>
    /// <returns>Найденый обработчик</returns>
    /// <remarks>Если обработчик не найден, возможна генерация исключения.</remarks>
    public RMessageHandler GetHandler()
    {
      // Searches the system's handlers by SystemName, which is never null, and by the request-type
      // code held in Name; ExternalSystem must resolve to a system before the search can be
      // reached.
      return ExternalSystem.Handlers.FindBySystemAndRequestType(SystemName, Name);
    }

    #region Обработка сообщений

    /// <summary>
    /// Перевод запроса в обрабатываемый, полученный или ошибочный
    /// </summary>
    /// <param name="p_objConnection">Подключение к БД</param>
    /// <param name="p_bIgnoreBadState">Игнорировать признак запроса в обработке/в ошибочном состоянии</param>
    public bool StartHandling(bool p_bIgnoreBadState, IRSaveProvider p_objConnection)
    {
      // The service takes this request's ID as p_nSTRF and reports its outcome through Error and
      // ErrorParams.
      var objcmdType = new Service.RHandlingMessageStart(this);
      var bOk = false;

      objcmdType.Execute(p_objConnection);

      if (!string.IsNullOrEmpty(objcmdType.Error))
      {
        // запрос уже в обработке или неверное состояние запроса - не допускается 
        if (!p_bIgnoreBadState || (p_bIgnoreBadState && objcmdType.Error != "RH010" && objcmdType.Error != "RH011"))
          throw new RGeneralException(objcmdType.Error, objcmdType.ErrorParams);
      }
      else
      {
        // True only when the service returned no error text.
        bOk = true;
      }
      
      return bOk;
    }

    /// <summary>
    /// Обработка запроса
    /// </summary>
    /// <param name="p_objConnection">Подключение к БД</param>
    public void Process(IRSaveProvider p_objConnection)
    {
      var objcmdType = new Service.RRequestProcess(this);

      objcmdType.Execute(p_objConnection);

      // Unlike StartHandling, every non-empty error code throws, and there is no result to return.
      if (!string.IsNullOrEmpty(objcmdType.Error))
      {
        throw new RGeneralException(objcmdType.Error, objcmdType.ErrorParams);
      }
    }

    /// <summary>
    /// Сохранение, при котором ошибки, состоящие только из предупреждений, собираются и выдаются единым исключением
    /// </summary>
    protected override void VirtSave(IRSaveProvider pConnection)
    {
      // Gathers warning-only errors from the base save so they can be raised together after the
      // save attempt.
      RErrorCollection objAllErrorCollection = new RErrorCollection();
      
      // An object that is neither New nor Changed is not saved at all, and the method returns
      // without error.
      if (New || Changed)
      {
        try
        {
          base.VirtSave(pConnection);
        }
        catch (RGeneralException rEx)
        {
          // An error set that holds only warnings is kept; any other RGeneralException is rethrown
          // at once, and exceptions of other types pass through untouched.
          if (rEx.ErrorCollection.ContainsOnlyWarnings)
          {
            objAllErrorCollection.AddRange(rEx.ErrorCollection);
          }
          else
          {
            throw rEx;
          }
        }
      }
      // Raised only when warnings were caught, so a save that yielded only warnings still ends in
      // an RGeneralException that carries them, and callers must tell this case apart from a
      // failure.
      if (objAllErrorCollection.Count > 0)
      {
        throw new RGeneralException(objAllErrorCollection);
      }
    }
    #endregion

    /// <summary>
    /// Загрузка запроса с ответом
    /// </summary>
    public void LoadAll()
    {
      // The request loads first and the response after it; any exception while loading the
      // response is written to the protocol as a warning with the request ID and is not rethrown,
      // so LoadAll completes even when the response cannot be loaded.
      Load();

      try
      {
        Response.LoadAll();
      }
      catch (Exception ex)
      {
        REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.WARNING, "Ответ на запрос " + ID + " не загружен: " + ex.ToString());
      }
    }
    #endregion
    #endregion
  }
}
