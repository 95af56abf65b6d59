/*
 * Collection of RAccount objects read through AC.Account_GetByBalance and keyed by the n67acnc
 * column. Three filter values go out as p_sBACC, p_nOWID and p_nCURC. The parameterless
 * constructor leaves the balance account null and both IDs at 0, and the public setters can change
 * all three after construction.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Financial
{
  /// <summary>
  /// Класс для представления коллекции счетов по ключам
  /// </summary>
  [RReadCollection("AC.Account_GetByBalance", ColID="n67acnc", AutoAddErrorParam=false)]
	public class RAccountBalanceCollection : RObjectCollection<RAccount>
	{
    #region private data
    private string m_BalanceAccount;
    private decimal m_nOwid;
    private decimal m_nCURC;
    #endregion


    #region Constructors
    /// <summary>
    /// Конструктор пустой
    /// </summary>
    public RAccountBalanceCollection() : base()
    { 

    }
    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="p_sAccount">Балансовый счет</param>
    /// <param name="p_nOWID">Ключ</param>
    /// <param name="p_nCURC">Валюта</param>
    public RAccountBalanceCollection(string p_sAccount, decimal p_nOWID, decimal p_nCURC)
        : this()
    { 
      // The one-string constructor arrives here with the current department ID and the resident
      // currency ID. Both are read from REnvironment.Current and RCurrency.ResidentCurrency at
      // construction time, so later changes to them do not reach this collection.
      this.m_BalanceAccount = p_sAccount;
      this.m_nOwid = p_nOWID;
      this.m_nCURC = p_nCURC;
    }
    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="p_sAccount">Балансовый счет</param>
    public RAccountBalanceCollection(string p_sAccount)
        : this(p_sAccount, REnvironment.Current.Department.ID, Money.RCurrency.ResidentCurrency.ID)
    {
    }
    #endregion

    #region RServiceProperty
    [RServiceProperty("p_sBACC")]
    public string BalanceAccount
    {
      get { return this.m_BalanceAccount; }
      set { this.m_BalanceAccount = value; }
    }
    [RServiceProperty("p_nOWID")]
    public decimal OWID
    {
      get { return this.m_nOwid; }
      set { this.m_nOwid = value; }
    }
    [RServiceProperty("p_nCURC")]
    public decimal CURC
    {
      get { return this.m_nCURC; }
      set { this.m_nCURC = value; }
    }
    #endregion
  }
}
