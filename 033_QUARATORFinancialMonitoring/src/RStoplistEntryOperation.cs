/*
 * Holds the saved details of a list entry operation record: number, version, processing type,
 * several flag and code fields and the member's public-position data. Each of these is loaded on
 * first read through CheckLoad and announced through RaisePropertyChanged when set. Several
 * read-only properties turn the stored codes into display text or booleans. Three child
 * collections (primary documents, unusual operation codes and cancel reasons) are created and
 * loaded lazily under a lock on first access and then cached. The Is...Exists checks read those
 * collections, so calling one of them triggers that load.
 */
using System;
using System.Linq.Expressions;

using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Interfaces;

namespace QUARATOR.FinancialMonitoring
{
  /// <summary>
  /// Основание фиксации списка (сведения об участнике операции, попавшем в список)
  /// </summary>
  [RSavedClassProperty("H17OBID", "", "ID")]
  public class RStoplistEntryOperation : RObject, IStoplistEntryOperation
  {
    /// <summary>
    /// Конструктор
    /// </summary>
    public RStoplistEntryOperation() : base() { }

    /// <summary>
    /// Конструктор
    /// </summary>
    public RStoplistEntryOperation(bool bNew) : base(bNew) { }

    #region Свойства    
    /// <summary>
    /// Номер записи
    /// </summary>		
    [RSavedProperty("H17NUMB")]
    public string Number
    { get { CheckLoad(); return m_Number; } set { m_Number = value; RaisePropertyChanged(() => Number); } }
    private string m_Number;

    /// <summary>
    /// Версия записи
    /// </summary>		
    [RSavedProperty("H17VRSN")]
    public string Version
    { get { CheckLoad(); return m_Version; } set { m_Version = value; RaisePropertyChanged(() => Version); } }
    private string m_Version;

    /// <summary>
    /// Тип обработки
    /// </summary>		
    [RSavedProperty("H17TYPE")]
    public int? Type
    { get { CheckLoad(); return m_Type; } set { m_Type = value; RaisePropertyChanged(() => Type); } }
    private int? m_Type;

    /// <summary>
    /// Maps the processing type code to a label. Codes 1 and 2 share the same label, 3 to 6 each
    /// have their own, and any other value, including null, gives an empty string; for example Type
    /// = 3 returns the correction label and Type = 7 returns "".
    /// </summary>
    public string TypeName
    {
      get
      {
        string result = string.Empty;
                
        switch(Type)
        {
          case 1:
          case 2:
            result = "первичное";
            break;
          case 3:
            result = "корректировка";
            break;
          case 4:
            result = "отмена";
            break;
          case 5:
            result = "устранение основания отказа";
            break;
          case 6:
            result = "решение МВК об отсутствии основания отказа";
            break;
        }

        return result;
      }
    }

    /// <summary>
    /// Признак того, что организация запрашивала информацию о блокировке операции в ФУ Банка России с использованием СПОД
    /// </summary>		
    [RSavedProperty("H17PRZN")]
    public int? CBInfoUsageSignInt
    { get { CheckLoad(); return m_CBInfoUsageSignInt; } set { m_CBInfoUsageSignInt = value; RaisePropertyChanged(() => CBInfoUsageSignInt); } }
    private int? m_CBInfoUsageSignInt;

    /// <summary>
    /// Treats a stored null as false and any non-zero value as true, so a stored 2 reads as true.
    /// The setter writes back only 1 or 0, so a null cannot be restored through this property.
    /// </summary>
    public bool CBInfoUsageSign
    {
      get
      {
        if (CBInfoUsageSignInt.HasValue)
        {
          return m_CBInfoUsageSignInt != 0;
        }

        return false;
      }
      set { CBInfoUsageSignInt = value ? 1 : 0; }
    }

    /// <summary>
    /// Display form of CBInfoUsageSign; a null stored flag shows the same text as a stored 0.
    /// </summary>
    public string CBInfoUsageSignText
    {
      get
      {
        if (!CBInfoUsageSign)
          return "нет";
        else
          return "да";
      }
    }

    /// <summary>
    /// Код основания для отмены фиксации списка
    /// </summary>		
    [RSavedProperty("H17CNCD")]
    public string CancelReasonCode
    { get { CheckLoad(); return m_CancelReasonCode; } set { m_CancelReasonCode = value; RaisePropertyChanged(() => CancelReasonCode); } }
    private string m_CancelReasonCode;

    /// <summary>
    /// Дата признания недействительной фиксации списка
    /// </summary>		
    [RSavedProperty("H17CNLD")]
    public DateTime CancelDate
    { get { CheckLoad(); return m_CancelDate; } set { m_CancelDate = value; RaisePropertyChanged(() => CancelDate); } }
    private DateTime m_CancelDate;

    /// <summary>
    /// Признак проведения банковской операции, за которую осуществлялась предварительная оплата организации, указанной в п.1.1.1 ст.7 212-ФЗ
    /// </summary>		
    [RSavedProperty("H17PRSD")]
    public int? MoneySign
    { get { CheckLoad(); return m_MoneySign; } set { m_MoneySign = value; RaisePropertyChanged(() => MoneySign); } }
    private int? m_MoneySign;

    /// <summary>
    /// Признак проведения операции с денежными средствами или иным имуществом, при совершении которой требования о применении мер могут быть сняты (отменены) в полном объеме (при принятии решения МВК о снятии требований в общем административном порядке, в случаях, установленных ст. 7.3 212-ФЗ)
    /// </summary>		
    [RSavedProperty("H17CSHE")]
    public int? CashSign
    { get { CheckLoad(); return m_CashSign; } set { m_CashSign = value; RaisePropertyChanged(() => CashSign); } }
    private int? m_CashSign;

    /// <summary>
    /// Тип организации
    /// </summary>		
    [RSavedProperty("H17ORGT")]
    public int? OrganizationType
    { get { CheckLoad(); return m_OrganizationType; } set { m_OrganizationType = value; RaisePropertyChanged(() => OrganizationType); } }
    private int? m_OrganizationType;

    /// <summary>
    /// Основание корректировки
    /// </summary>		
    [RSavedProperty("H17RSUN")]
    public string ReasonOfCorrection
    { get { CheckLoad(); return m_ReasonOfCorrection; } set { m_ReasonOfCorrection = value; RaisePropertyChanged(() => ReasonOfCorrection); } }
    private string m_ReasonOfCorrection;

    /// <summary>
    /// Reading this loads PrimaryDocuments if it has not been loaded yet; a loaded but empty
    /// collection gives false.
    /// </summary>
    public bool IsDocsExists { get { return PrimaryDocuments != null && PrimaryDocuments.Count > 0; } }

    /// <summary>
    /// Like IsDocsExists, this forces the lazy load of the unusual operation codes before counting
    /// them.
    /// </summary>
    public bool IsStrangeCodesExists { get { return StrangeOperationCodes != null && StrangeOperationCodes.Count > 0; } }

    public bool IsReasonsExists { get { return Reasons != null && Reasons.Count > 0; } }

    public IStopListEntryOperationPrimaryDocuments PrimaryDocuments
    {
      get
      {
        // Double-checked lazy load: the field is read once without the lock, and only if it is
        // null is the lock taken and the field read again. Because of this second read, two
        // threads racing here build at most one collection.
        IStopListEntryOperationPrimaryDocuments primaryDocuments = m_PrimaryDocuments;
        if (primaryDocuments == null)
        {
          lock (SyncObject)
          {
            primaryDocuments = m_PrimaryDocuments;
            if (primaryDocuments == null)
            {
              RStopListEntryOperationPrimaryDocuments newDocuments = new RStopListEntryOperationPrimaryDocuments(this);
              newDocuments.Load();
              primaryDocuments = newDocuments;
              // The field is assigned only after Load returns, so a caller of this getter never
              // receives a collection that was created but not yet loaded. If Load throws, the
              // field stays null and the next read tries again.
              m_PrimaryDocuments = primaryDocuments;
            }
            
          }
        }
        return primaryDocuments;
      }
    }
    private IStopListEntryOperationPrimaryDocuments m_PrimaryDocuments;

    public IStopListEntryOperationStrangeCodes StrangeOperationCodes
    {
      get
      {
        IStopListEntryOperationStrangeCodes strangeOperationCodes = m_StrangeOperationCodes;
        if (strangeOperationCodes == null)
        {
          lock (SyncObject)
          {
            strangeOperationCodes = m_StrangeOperationCodes;
            if (strangeOperationCodes == null)
            {
              // Same pattern as PrimaryDocuments; the new collection receives this operation
              // before it loads.
              RStopListEntryOperationStrangeCodes newCodes = new RStopListEntryOperationStrangeCodes(this);
              newCodes.Load();
              strangeOperationCodes = newCodes;
              m_StrangeOperationCodes = strangeOperationCodes;
            }
          }
        }
        return strangeOperationCodes;
      }
    }
    private IStopListEntryOperationStrangeCodes m_StrangeOperationCodes;

    public IStopListEntryOperationCancelReasons Reasons
    {
      get
      {
        IStopListEntryOperationCancelReasons reasons = m_Reasons;
        if (reasons == null)
        {
          lock (SyncObject)
          {
            reasons = m_Reasons;
            if (reasons == null)
            {
              // Same pattern again; all three collections lock on the same SyncObject, so a first
              // load of one blocks a concurrent first load of the others until it finishes.
              RStopListEntryOperationCancelReasons newReasons = new RStopListEntryOperationCancelReasons(this);
              newReasons.Load();
              reasons = newReasons;
              m_Reasons = reasons;
            }
          }
        }
        return reasons;
      }
    }
    private IStopListEntryOperationCancelReasons m_Reasons;

    /// <summary>
    /// Признак публичной должности
    /// </summary>
    [RSavedProperty("H19PUBL")]
    public int? MemberPublicSign
    { get { CheckLoad(); return m_MemberPublicSign; } set { m_MemberPublicSign = value; RaisePropertyChanged(() => MemberPublicSign); } }
    private int? m_MemberPublicSign;

    /// <summary>
    /// Описание сведений о публичной должности
    /// </summary>
    [RSavedProperty("H19PUBD")]
    public string MemberPublicSignDescription
    { get { CheckLoad(); return m_MemberPublicSignDescription; } set { m_MemberPublicSignDescription = value; RaisePropertyChanged(() => MemberPublicSignDescription); } }
    private string m_MemberPublicSignDescription;

    /// <summary>
    /// Категория участника в операции
    /// </summary>
    [RSavedProperty("H19MBRS")]
    public int? MemberTypeInOperation
    { get { CheckLoad(); return m_MemberTypeInOperation; } set { m_MemberTypeInOperation = value; RaisePropertyChanged(() => MemberTypeInOperation); } }
    private int? m_MemberTypeInOperation; 
    #endregion Свойства
  }
}
