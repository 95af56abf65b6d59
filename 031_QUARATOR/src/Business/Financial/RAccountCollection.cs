/*
 * Two account collections read by stored procedure, both keyed by the n67acnc column.
 * RAccountCollection calls AC.Account_GetCRS and reads its p_nMBID and p_nMBST parameters from the
 * Owner object each time, adding an optional date and status. RAllAccountsCollection calls
 * AC.AllAccounts_GetCRS with an owner ID and type stored by its constructors, and its date and
 * status are not parameters. In both, setting Owner writes the new owner onto every account
 * already held, and NowLoad runs Load and returns the same instance.
 */
using QUARATOR.Business.Core;
using QUARATOR.Common;

namespace QUARATOR.Business.Financial
{
	/// <summary>
	/// Класс для представления коллекции счетов
	/// </summary>
  [RReadCollection("AC.Account_GetCRS", ColID="n67acnc", AutoAddErrorParam=false)]
	public class RAccountCollection : RObjectCollection<IAccount>, IAccountCollection
	{
    #region Private Data
    private IObject m_Owner;
    #endregion


    #region Конструкторы
    /// <summary>
    /// Конструктор пустой
    /// </summary>
    public RAccountCollection()
    {

    }
    #endregion

    #region Конструкторы
    /// <summary>
    /// Конструктор по уже имеющейся коллекции
    /// </summary>
    /// <param name="coll">Коллекция счетов</param>
    public RAccountCollection(System.Collections.Generic.IEnumerable<IAccount> coll) : base(coll)
    { 

    }
    /// <summary>
    /// Конструктор по владельцу
    /// </summary>
    /// <param name="p_objOwner">Владелец счетов</param>
    public RAccountCollection(IObject p_objOwner)
    {
      // Goes through the Owner setter; the list is still empty here, so only the field changes.
      this.Owner = p_objOwner;
    }
    #endregion

    #region IRAccountCollection

    #region RServiceProperty
    /// <summary>
    /// Владелец (используется при сохранении)
    /// </summary>
    [RNonServiceProperty()]
    public IObject Owner
    {
      get { return this.m_Owner; }
      set 
      {
        // Interfaces compare by reference here, so reassigning the same owner does nothing. A
        // different owner, null included, is written to each contained account.
        if (this.m_Owner != value)
        {
          this.m_Owner = value;
          // установка подчиненым объектам его владельцем
          foreach (IAccount account in this)
            account.Owner = this.m_Owner;
        }
      }
    }
    #endregion
    #endregion

    #region Private 

    #region RServiceProperty
    [RServiceProperty("p_nMBID")]
    private decimal MBID
    {
      // Owner must be set before the parameters are read, since MBID and MBST take its ID and
      // TypeID on every read.
      get { return Owner.ID; }
    }
    [RServiceProperty("p_nMBST")]
    private decimal MBST
    {
      get { return Owner.TypeID; }
    }
    [RServiceProperty("p_dDATE")]
    public System.DateTime? ActualDate { get; set; }

    /// <summary>
    /// Loads the list now and returns it.
    /// </summary>
    public RAccountCollection NowLoad()
    {
      // Returning this allows a one-line call such as new RAccountCollection(owner).NowLoad().
      Load();
      return this;
    }

    [RServiceProperty("p_nACST")]
    private decimal? AccountStatusId { get; set; }

    public AccountState? AccountStatus
    {
        get
        {
            // Converts between the enum and the nullable decimal that is passed as p_nACST. Null
            // maps to null in both directions, and a set value is stored as its numeric enum
            // value.
            return this.AccountStatusId.HasValue ? (AccountState?)AccountStatusId.GetValueOrDefault() : new AccountState?();
        }
        set
        {
            this.AccountStatusId = value.HasValue ? (decimal?)value.GetValueOrDefault() : new decimal?();
        }
    }

    #endregion

    #endregion


    #region Члены ICollection<IAccount>

    /// <summary>
    /// This hides the base Add with new instead of overriding it. The owner is therefore assigned
    /// only when the call is made through an RAccountCollection reference, and item must not be
    /// null.
    /// </summary>
    public new void Add(IAccount item)
    {
      item.Owner = this.Owner;
      base.Add(item);
    }

    #endregion
  }

  /// <summary>
  /// Same owner handling as RAccountCollection, but the owner ID and type are stored values rather
  /// than read from Owner.
  /// </summary>
  [RReadCollection("AC.AllAccounts_GetCRS", ColID="n67acnc", AutoAddErrorParam=false)]
  public class RAllAccountsCollection : RObjectCollection<RAccount>
  {
    #region Private Data
    private IObject m_Owner;
    #endregion


    #region Конструкторы
    /// <summary>
    /// Конструктор пустой
    /// </summary>
    public RAllAccountsCollection()
    {

    }
    #endregion

    #region Конструкторы
    /// <summary>
    /// Конструктор по уже имеющейся коллекции
    /// </summary>
    /// <param name="coll">Коллекция счетов</param>
    public RAllAccountsCollection(System.Collections.Generic.IEnumerable<RAccount> coll)
        : base(coll)
    {

    }
    /// <summary>
    /// Конструктор по владельцу
    /// </summary>
    /// <param name="p_objOwner">Владелец счетов</param>
    public RAllAccountsCollection(IObject p_objOwner)
    {
        // Owner is read back right away to fill MBST and MBID, so p_objOwner must not be null.
        // These copies do not follow later Owner changes.
        this.Owner = p_objOwner;
        this.MBST = Owner.TypeID;
        this.MBID = Owner.ID;
    }
    /// <summary>
    /// Builds the filter from plain values and leaves Owner null.
    /// </summary>
    public RAllAccountsCollection(decimal ID, long TypeID)
    {
        this.MBST = TypeID;
        this.MBID = ID;
    }
    #endregion

    #region IRAccountCollection

    #region RServiceProperty
    /// <summary>
    /// Владелец (используется при сохранении)
    /// </summary>
    [RNonServiceProperty()]
    public IObject Owner
    {
        get { return this.m_Owner; }
        set
        {
            if (this.m_Owner != value)
            {
                this.m_Owner = value;
                // установка подчиненым объектам его владельцем
                foreach (IAccount account in this)
                    account.Owner = this.m_Owner;
            }
        }
    }
    #endregion
    #endregion

    #region Private

    #region RServiceProperty
    /// <summary>
    /// Set only by the constructors; with the parameterless or collection constructor, both stay 0.
    /// </summary>
    [RServiceProperty("p_nMBID")]
    private decimal MBID
    {
        get;
        set;
    }
    [RServiceProperty("p_nMBST")]
    private long MBST
    {
        get;
        set;
    }
    /// <summary>
    /// Marked as not a service property, unlike ActualDate in RAccountCollection, so setting it
    /// adds nothing to the AC.AllAccounts_GetCRS parameters.
    /// </summary>
    [RNonServiceProperty()]
    public System.DateTime? ActualDate { get; set; }

    /// <summary>
    /// Loads the list now and returns it.
    /// </summary>
    public RAllAccountsCollection NowLoad()
    {
      Load();
      return this;
    }

    /// <summary>
    /// Also kept out of the service parameters, so it only holds a value for callers.
    /// </summary>
    [RNonServiceProperty()]
    public AccountState? AccountStatus { get; set; }

    #endregion

    #endregion
    /// <summary>
    /// Scans the loaded accounts in order and returns a new list of those with a matching ACGN
    /// whose ApplicationState is not ToDelete. The list is empty when nothing matches. For example,
    /// three accounts with ACGN 5, one of them ToDelete, give two results for FindByAcgn(5).
    /// </summary>
    public System.Collections.Generic.List<RAccount> FindByAcgn(decimal acgn)
    {
        System.Collections.Generic.List<RAccount> res = new System.Collections.Generic.List<RAccount>();
        foreach (RAccount acc in this)
            if (acc.ACGN == acgn && acc.ApplicationState != AccountState.ToDelete)
                res.Add(acc);
        return res;
    }
  }
}
