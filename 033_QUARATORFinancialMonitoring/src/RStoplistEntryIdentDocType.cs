/*
 * Represents a kind of identity document used in a list entry, holding only an ID and a name.
 * Those can be filled from the standard collection of list identity document types, from an item
 * passed in directly, or from an external-system document type. GetTypeByClientDocumentType first
 * runs a getter service to translate a client document type into a list document type ID, then
 * resolves that ID through the document type collection for the given list. Equality is decided by
 * TypeID alone, so two instances built from different sources match when their IDs agree.
 */
using System.Linq;
using System.Linq.Expressions;

using QUARATOR.Business.ExternalSystem;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.FinancialMonitoring.Services;

namespace QUARATOR.FinancialMonitoring
{
  /// <summary>
  /// Вид документа в фиксации списка 
  /// </summary>
  public class RStoplistEntryIdentDocType : RBaseObject, IStoplistEntryIdentDocType
  {
    internal RStoplistEntryIdentDocType()
    { }

    /// <summary>
    /// Finds the collection item whose ID equals nDocumentType and copies its ID and name; if
    /// several items share that ID, FirstOrDefault takes the first one in collection order.
    /// </summary>
    public RStoplistEntryIdentDocType(int nDocumentType)
    {
      IStandardCollectionItem item = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.StoplistIdentDocTypes).Where(docType => docType.ID == nDocumentType).FirstOrDefault();
      LoadByCollectionItem(item);
    }

    /// <summary>
    /// Конструктор для загрузки вида ДУЛ из справочника
    /// </summary>
    /// <param name="item"></param>
    public RStoplistEntryIdentDocType(IStandardCollectionItem item)
    {
      LoadByCollectionItem(item);
    }

    /// <summary>
    /// Конструктор для загрузки вида ДУЛ из внешней системы
    /// </summary>
    /// <param name="externalClientIdentDocType"></param>
    public RStoplistEntryIdentDocType(IExternalClientIdentDocType externalClientIdentDocType)
    {
      LoadByExternalClientIdentDocType(externalClientIdentDocType);
    }

    private void LoadByCollectionItem(IStandardCollectionItem item)
    {
      TypeID = item.ID;
      TypeName = item.Name;
    }

    private void LoadByExternalClientIdentDocType(IExternalClientIdentDocType externalClientIdentDocType)
    {
      TypeID = externalClientIdentDocType.ID;
      TypeName = externalClientIdentDocType.Name;
    }

    /// <summary>
    /// Both inputs must be set on the getter before Execute. Its Result is the translated ID, which
    /// together with nStoplistID (which may be null) selects the instance from the document type
    /// collection.
    /// </summary>
    public static RStoplistEntryIdentDocType GetTypeByClientDocumentType(int nClientDocumentTypeID, decimal? nStoplistID)
    {
      StoplistIdentDocTypeGetter getter = new StoplistIdentDocTypeGetter();
      getter.ClientDocumentTypeID = nClientDocumentTypeID;
      getter.StoplistID = nStoplistID;
      getter.Execute();

      return RStoplistEntryIdentDocTypeCollection.GetDocumentTypeByID(getter.Result, nStoplistID);
    }

    /// <summary>
    /// Compares by TypeID only, so a collection item with ID 5 equals an external type with ID 5
    /// even if their names differ; null or any object that is not this class gives false.
    /// </summary>
    public override bool Equals(object obj)
    {
      bool result = false;
      RStoplistEntryIdentDocType taxpayerIDObj = obj as RStoplistEntryIdentDocType;

      if (taxpayerIDObj != null && taxpayerIDObj.TypeID == TypeID)
      {
        result = true;
      }

      return result;
    }

    public override int GetHashCode()
    {
     return base.GetHashCode();
    }

    #region Свойства

    /// <summary>
    /// Идентификатор вида
    /// </summary>
    public int TypeID
    {
      get { return m_nTypeID; }
      set
      {
        m_nTypeID = value;
        NotifyPropertyChanged(() => TypeID);
      }
    }
    private int m_nTypeID;

    /// <summary>
    /// Наименование вида
    /// </summary>
    public string TypeName
    {
      get { return m_nTypeName; }
      set
      {
        m_nTypeName = value;
        NotifyPropertyChanged(() => TypeName);
      }
    }
    private string m_nTypeName;

    /// <summary>
    /// Значение вида для "не задано" (0)
    /// </summary>
    public static IStoplistEntryIdentDocType TypeNotSet
    {
      get
      {
        // Built on first access and then reused, so every caller of TypeNotSet gets the same
        // instance with TypeID 0.
        if (m_TypeNotSet == null)
        {
          m_TypeNotSet = new RStoplistEntryIdentDocType()
          {
            TypeID = 0,
            TypeName = "<Не задан>"
          };
        }

        return m_TypeNotSet;
      }
    }
    private static IStoplistEntryIdentDocType m_TypeNotSet;

    #endregion Свойства
  }
}
