using System;
using System.Linq;
using System.Linq.Expressions;

using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.FinancialMonitoring.Services;

namespace QUARATOR.FinancialMonitoring
{
  /// <summary>
  /// Вид адреса в фиксации списка 
  /// </summary>
  public class RStoplistEntryAddressType : RBaseObject, IStoplistEntryAddressType
  {
    internal RStoplistEntryAddressType()
    { }

    /// <summary>
    /// Конструктор для вида адреса из справочника
    /// </summary>
    /// <param name="item"></param>
    public RStoplistEntryAddressType(IStandardCollectionItem item)
    {
      LoadByCollectionItem(item);
    }
    
    private void LoadByCollectionItem(IStandardCollectionItem item)
    {
      // Items whose StringID contains "FIS" keep their ID, and all others are shifted down by 2
      // (for example, collection ID 5 becomes TypeID 3), so that organization IDs match the
      // numbering used for watch-list addresses.
      TypeID = (item.StringID.Contains("FIS")) ? item.ID : (item.ID - 2);
      TypeName = item.Name;
      // The member type uses the same "FIS" test as TypeID, so the two always agree; the StringID
      // check is case-sensitive and fails on a null StringID.
      MemberType = (item.StringID.Contains("FIS")) ? StoplistEntryAddressMemberType.PhysicalPerson : StoplistEntryAddressMemberType.JuridicalPerson;
    }

    /// <summary>
    /// Получение вида адреса по виду адреса клиента
    /// </summary>
    public static RStoplistEntryAddressType GetTypeByClientAddressType(StoplistEntryAddressMemberType memberType, int nClientAddressTypeID)
    {
      StoplistAddressTypeGetter getter = new StoplistAddressTypeGetter();
      getter.ClientAddressTypeID = nClientAddressTypeID;
      getter.Execute();

      return RStoplistEntryAddressTypeCollection.GetAddressTypeByID(memberType, getter.Result);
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
    /// Вид адреса (для организации, для ФЛ, для которых НЕ организации, для ФЛ)
    /// </summary>
    public StoplistEntryAddressMemberType MemberType
    {
      get { return m_MemberType; }
      set
      {
        m_MemberType = value;
        NotifyPropertyChanged(() => MemberType);
      }
    }
    private StoplistEntryAddressMemberType m_MemberType;

    /// <summary>
    /// Значение вида для "не задано" (0)
    /// </summary>
    public static IStoplistEntryAddressType TypeNotSet
    {
      // Built lazily and not under a lock; MemberType keeps its default enum value.
      get
      {
        if (m_TypeNotSet == null)
        {
          m_TypeNotSet = new RStoplistEntryAddressType()
          {
            TypeID = 0,
            TypeName = "<Не задан>"
          };
        }

        return m_TypeNotSet;
      }
    }
    private static IStoplistEntryAddressType m_TypeNotSet;

    #endregion Свойства
  }
}
