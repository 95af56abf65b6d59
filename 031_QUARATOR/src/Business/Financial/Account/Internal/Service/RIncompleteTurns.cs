/*
 * Holds the incomplete credit and debit turnover of one account, read through the
 * FIN.IncompleteTurns_GetCRS procedure. The account ID and the date each carry two saved-property
 * attributes: one with load direction Input, which makes it a procedure parameter, and one naming
 * a result column. The two turnover values carry only a column name. Every getter calls CheckLoad
 * before returning its field, while the setters skip it and raise a change notification only when
 * the value differs. A static empty instance reports zero values and no date.
 */
namespace QUARATOR.Business.Financial.Account.Internal.Service
{
  /// <summary>
  /// Бизнес-объект незавершённых оборотов
  /// </summary>
  [QUARATOR.Common.RLoadProcedure("FIN.IncompleteTurns_GetCRS", ThisOnly = true)]
  public class RIncompleteTurns : QUARATOR.Common.RBaseObject, IIncompleteTurns
  {
    #region Закрытые данные
    private decimal _acountId;
    private System.Nullable<System.DateTime> _occurrenceDate;
    private decimal _incompleteCreditTurn;
    private decimal _incompleteDebitTurn;
    #endregion

    #region Конструкторы
    /// <summary>
    /// Конструктор по умолчанию
    /// </summary>
    public RIncompleteTurns() : base(false) { }

    /// <summary>
    /// Конструктор по параметрам
    /// </summary>
    /// <param name="pAccountId">Идентификатор счета</param>
    public RIncompleteTurns(decimal pAccountId) : this()
    {
      // Goes through the property setter, so a notification fires unless pAccountId equals the
      // default 0.
      this.ID = pAccountId;
    }

    /// <summary>
    /// Конструктор по параметрам
    /// </summary>
    /// <param name="pAccountId">Идентификатор счета</param>
    /// <param name="pDate">Дата</param>
    public RIncompleteTurns(decimal pAccountId, System.Nullable<System.DateTime> pDate) : this(pAccountId)
    {
      // The chained constructor sets the ID first and then the date here. A null date equals the
      // field's default and raises no notification.
      this.OccurrenceDate = pDate;
    }
    #endregion

    #region Свойства IIncompleteTurns
    /// <summary>
    /// Идентификатор счета
    /// </summary>
    [QUARATOR.Common.RSavedPropertyAttribute("p_nACNC", LoadOraType = QUARATOR.Common.DbParameterType.Int64, LoadDirection = System.Data.ParameterDirection.Input)]
    [QUARATOR.Common.RSavedPropertyAttribute("N56ACNC")]
    public decimal ID
    {
      get
      {
        // CheckLoad is called on every read but not in the setter, so constructors can assign the
        // ID and date without calling it.
        CheckLoad();
        return _acountId;
      }
      set
      {
        // An equal value returns without notifying, so assigning the same ID again raises nothing.
        if (_acountId != value)
        {
          _acountId = value;
          NotifyPropertyChanged(() => ID);
        }
      }
    }

    /// <summary>
    /// Дата
    /// </summary>
    [QUARATOR.Common.RSavedPropertyAttribute("p_dDATE", LoadOraType = QUARATOR.Common.DbParameterType.DateTime, LoadDirection = System.Data.ParameterDirection.Input)]
    [QUARATOR.Common.RSavedPropertyAttribute("N56DATE")]
    public System.Nullable<System.DateTime> OccurrenceDate
    {
      get
      {
        this.CheckLoad();
        return this._occurrenceDate;
      }
      set
      {
        // Uses nullable comparison: null against null counts as equal and is skipped, while null
        // against a date, in either direction, counts as a change.
        if (_occurrenceDate != value)
        {
          _occurrenceDate = value;
          NotifyPropertyChanged(() => OccurrenceDate);
        }
      }
    }

    /// <summary>
    /// Кредитовый незавершённый оборот
    /// </summary>
    [QUARATOR.Common.RSavedPropertyAttribute("N56CTTR")]
    public decimal IncompleteCreditTurn
    {
      get
      {
        this.CheckLoad();
        return this._incompleteCreditTurn;
      }
      set
      {
        if (_incompleteCreditTurn != value)
        {
          _incompleteCreditTurn = value;
          NotifyPropertyChanged(() => IncompleteCreditTurn);
        }
      }
    }

    /// <summary>
    /// Дебетовый незавершённый оборот
    /// </summary>
    [QUARATOR.Common.RSavedPropertyAttribute("N56DTTR")]
    public decimal IncompleteDebitTurn
    {
      get
      {
        this.CheckLoad();
        return this._incompleteDebitTurn;
      }
      set
      {
        if (_incompleteDebitTurn != value)
        {
          _incompleteDebitTurn = value;
          NotifyPropertyChanged(() => IncompleteDebitTurn);
        }
      }
    }
    #endregion

    /// <summary>
    /// Пустой незавершённый оборот
    /// </summary>
    private static RIncompleteTurns _emptyIncompleteTurns;
    public static RIncompleteTurns EmptyIncompleteTurns
    {
      get
      {
        // Built once on the first read and kept in a static field; every later caller gets that
        // same shared instance.
        if (_emptyIncompleteTurns == null)
        {
          _emptyIncompleteTurns = new RIncompleteTurns();
          // The New and _IsLoad flags are set before any property values are assigned.
          _emptyIncompleteTurns.New = false;
          _emptyIncompleteTurns._IsLoad = true;
          /* Заполнение основных полей пустого объекта */
          _emptyIncompleteTurns.ID = 0.0m;
          // Each of these assignments, from ID through the debit turn, equals its field's default
          // (0 or null). The setters' inequality checks therefore skip all of them, and no change
          // notification is raised.
          _emptyIncompleteTurns.OccurrenceDate = null;
          _emptyIncompleteTurns.IncompleteCreditTurn = 0.0m;
          _emptyIncompleteTurns.IncompleteDebitTurn = 0.0m;
        }
        return _emptyIncompleteTurns;
      }
    }
  }
}
