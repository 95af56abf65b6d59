/*
 * Holds an external system's answer to a request: its date, body, body reference, archive ID and a
 * response class code, all loaded through the RRAM_HANDLER.Response_GetCRS procedure. Every
 * persisted getter calls CheckLoad before reading its field. ResponseClass turns the stored code
 * into an item of the ExternalSystemResponseClass standard collection on first read.
 * RExternalSystemRequest.Response fetches this object by the request's ID, and LoadAll only calls
 * Load.
 */
using System;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.ExternalSystem
{
  /// <summary>
  /// Ответ внешней системы
  /// </summary>
  [RSavedClassPropertyAttribute("i25stat", "p_nSTAT", "ApplicationStateID")]
  [RSavedClassPropertyAttribute("i25rqnm", "p_sRQNM", "Name")]
  [RSavedClassPropertyAttribute("p_nSTRF", "p_nSTRF", "ID", LoadDirection = System.Data.ParameterDirection.Input, LoadOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.InputOutput, SavedOraType = DbParameterType.Number)]
  [RSavedClassPropertyAttribute("", "p_bNew", "New", SavedDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.Number)]
  [RSavedProcedureAttribute("DUMMY")]
  [RDeleteProcedureAttribute("DUMMY", AutoAddErrorParam = false)]
  [RLoadProcedureAttribute("RRAM_HANDLER.Response_GetCRS", AutoAddErrorParam = false)]
  public class RExternalSystemResponse : RBusinessObject
  {
    #region Поля

    /// <summary>
    /// Системное время формирования ответного сообщения
    /// </summary>
    private DateTime? dtResponse = null;

    /// <summary>
    /// Stored i25cptr value, exposed through the private ResponseBodyID, whose setter raises no
    /// change notification.
    /// </summary>
    private decimal? nResponseBodyID = null;

    /// <summary>
    /// Тело ответа
    /// </summary>
    private string sResponseBody;

    /// <summary>
    /// Объект, в котором хранится ответ, если он слишком длинный
    /// </summary>
    private decimal? nArchiveID = null;

    /// <summary>
    /// Класс ответа
    /// </summary>
    /// <remarks>Определяется при анализе тела ответа</remarks>
    private string sResponseClass = null;

    private RStandardCollectionItem objResponseClass = null;
    #endregion

    #region Конструкторы

    /// <summary>
    /// Создание ответа
    /// </summary>
    public RExternalSystemResponse() : base(false)
    {
      // Initialization runs after base(false), so it sees TypeID as the base constructor left it.
      Initialization();
    }
    #endregion

    #region Инициализация

    /// <summary>
    /// Assigns TypeID 1034 only while TypeID is still 0, leaving any nonzero value in place.
    /// </summary>
    private void Initialization()
    {
      if (TypeID == 0)
      {
        TypeID = 1034;
      }
    }
    #endregion

    #region Методы

    #region Свойства

    [RSavedProperty("i25rsdt", "p_dtRSDT")]
    public DateTime? ResponseDate
    {
      get
      {
        CheckLoad();

        return dtResponse;
      }
      protected set
      {
        dtResponse = value;
        NotifyPropertyChanged(() => ResponseDate);
      }
    }

    [RSavedProperty("i25cptr", "p_nCPTR")]
    private decimal? ResponseBodyID
    {
      get
      {
        CheckLoad();

        return nResponseBodyID;
      }
      set { nResponseBodyID = value; }
    }

    [RSavedProperty("i25body", "p_sBODY")]
    public string Body
    {
      get
      {
        CheckLoad();

        return sResponseBody;
      }
      protected set
      {
        sResponseBody = value;
        NotifyPropertyChanged(() => Body);
      }
    }

    [RSavedProperty("i25_arh", "p_nARH")]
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
    /// Класс ответа
    /// </summary>
    [RSavedProperty("i25atyp", "p_sATYP")]
    private string ResponseClassID
    {
      get
      {
        CheckLoad();

        return sResponseClass;
      }
      // Both ResponseClassID and ResponseClass are announced, so listeners of either property are
      // told of the change.
      set
      {
        sResponseClass = value;
        NotifyPropertyChanged(() => ResponseClassID);
        NotifyPropertyChanged(() => ResponseClass);
      }
    }

    /// <summary>
    /// Класс ответа
    /// </summary>
    public RStandardCollectionItem ResponseClass
    {
      get
      {
        // Looked up only when a class code exists, and the item found is cached; a null or empty
        // code returns null without a lookup.
        if (objResponseClass == null && !string.IsNullOrEmpty(ResponseClassID))
        {
          objResponseClass = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ExternalSystemResponseClass).FindByID(ResponseClassID);
        }

        return objResponseClass;
      }
      protected set
      {
        objResponseClass = value;
        // The setter writes the item's StringID into sResponseClass, or an empty string for null,
        // and the getter then treats that empty string as having no class.
        if (objResponseClass != null)
          sResponseClass = objResponseClass.StringID;
        else
          sResponseClass = string.Empty;
        
        NotifyPropertyChanged(() => ResponseClassID);
        NotifyPropertyChanged(() => ResponseClass);
      }
    }
    #endregion

    #region Другие методы
    /// <summary>
    /// Загрузка ответа
    /// </summary>
    public void LoadAll()
    {
      // Only this response is loaded; there are no related objects to fetch here.
      Load();
    }

    #endregion
    #endregion
  }
}
