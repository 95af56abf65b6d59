using System;
using QUARATOR.Common;

namespace QUARATOR.Business.Financial
{
  /// <summary>
  /// Класс служебного адаптера для получения счета по имени до определенной даты действия имени
  /// </summary>
  [RServiceName("AC.GetAcncByAccn", AutoAddErrorParam = false)]
  public class RGetAccountByNameAdapter : RExecServiceAdapter
  {
    /// <summary>
    /// The output id starts at 0 instead of null, so a procedure that never writes it leaves 0.
    /// </summary>
    private string m_AccountName;
    private AccountState m_AccountState;  
    private decimal? m_Id;


    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="accName">Имя счёта</param>
    public RGetAccountByNameAdapter(string accName) : this(accName, AccountState.Valid) { }

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="accName">Имя счёта</param>
    /// <param name="accState">Состояние счёта</param>
    public RGetAccountByNameAdapter(string accName, AccountState accState)
    {
      // The one-argument constructor searches only accounts in the Valid state.
      this.m_AccountName = accName;
      this.m_Id = 0;
      this.m_AccountState = accState;
    }

    /// <summary>
    /// Both adapters call AC.GetAcncByAccn; this one filters by state and reads the id from an
    /// output parameter.
    /// </summary>
    [RServiceProperty("p_sACCN")]
    public string Name
    {
      get { return m_AccountName; }
    }
    /// <summary>
    /// Состояние счёта
    /// </summary>
    [RServiceProperty("p_nACST")]
    public decimal State
    {
      get { return (decimal)m_AccountState; }
    }

    /// <summary>
    /// The output parameter is declared as Int64 and is read back into a nullable decimal.
    /// </summary>
    [RServiceProperty("p_nACNC", OutDbType = DbParameterType.Int64, Direction = System.Data.ParameterDirection.Output)]
    public decimal? Id //| Выходной параметр
    { 
      get { return m_Id; }
      set { m_Id = value; }
    }
  }

  /// <summary>
  /// Класс служебного адаптера для получения счета по имени до определенной даты действия имени
  /// </summary>
  [RServiceName("AC.GetAcncByAccn", AutoAddErrorParam = false)]
  public class RGetAccountByNameAdapter2 : RExecServiceAdapter
  {
    /// <summary>
    /// This variant filters by an activity date and reads the id from the return value.
    /// </summary>
    private string m_AccountName;
    private DateTime m_ActiveDate;
    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="accName">Имя счёта</param>
    public RGetAccountByNameAdapter2(string accName)
      : this(accName, QUARATOR.Common.REnvironment.Current.OperDate)
    {}

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="accName">Имя счёта</param>
    /// <param name="accActiveDate">Активность на дату</param>
    public RGetAccountByNameAdapter2(string accName, DateTime accActiveDate)
    {
      // When no date is given, the current operational date is used.
      this.m_AccountName = accName;
      this.m_ActiveDate = accActiveDate;
    }

    [RServiceProperty("p_sACCN")]
    public string Name
    {
        get { return m_AccountName; }
    }
    /// <summary>
    /// Дата которой должен быть активен счёт
    /// </summary>
    [RServiceProperty("p_dtDATE")]
    public DateTime State
    {
        get { return m_ActiveDate; }
    }

    /// <summary>
    /// The id arrives as the function's return value, not as a named parameter.
    /// </summary>
    [RServiceProperty(Direction = System.Data.ParameterDirection.ReturnValue, OutDbType = DbParameterType.Int64)]
    public decimal Id //| Выходной параметр
    { get; set; }
  }
}
