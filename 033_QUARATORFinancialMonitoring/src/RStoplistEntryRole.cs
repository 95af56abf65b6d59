/*
 * Describes the role of an operation member within a list entry. It holds two decimal IDs linking
 * it to the list and to the member record, type, category, title and comment text, and a validity
 * period kept as separate nullable day, month and year parts. The class attributes name the
 * package procedure used to save it and pass the New state as p_nNew, and each property attribute
 * pairs a column name with a procedure parameter. Every getter calls CheckLoad before returning,
 * and every setter raises NotifyPropertyChanged.
 */
using System;
using System.Data;

using QUARATOR.Common;
using QUARATOR.Business.Core;
using System.Linq.Expressions;

namespace QUARATOR.FinancialMonitoring
{
  /// <summary>
  /// Роль участника операции в фиксации списка
  /// </summary>
  [RSavedProcedure("TERROR_PCKG.StoplistEntryRole_Save", CallLoad = false, AutoAddErrorParam = false)]
  [RSavedClassProperty("", "p_nNew", "New")]
  public class RStoplistEntryRole : RBaseObject, IStoplistEntryRole
  {
    /// <summary>
    /// Конструктор
    /// </summary>
    public RStoplistEntryRole() : base() { }

    /// <summary>
    /// Конструктор
    /// </summary>
    public RStoplistEntryRole(bool bNew) : base(bNew) { }

    /// <summary>
    /// Идентификатор фиксации списка
    /// </summary>
    [RSavedProperty("h15slid", "p_nSLID", DeleteName = "p_nSLID")]
    [RSavedProperty("p_nSLID", "", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.Input)]
    public decimal StoplistID
    {
      // The two attributes on this property give the ID a column mapping with p_nSLID as the save
      // and delete parameter, and also an input decimal parameter for loading; StoplistEntryID
      // below is mapped the same way with p_nSLEN.
      get { CheckLoad(); return m_nStoplistID; }
      set { m_nStoplistID = value; NotifyPropertyChanged(() => StoplistID); }
    }
    private decimal m_nStoplistID;

    /// <summary>
    /// Идентификатор записи об участнике операции в фиксации списка
    /// </summary>
    [RSavedProperty("p_nSLEN", "", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.Input)]
    [RSavedProperty("h15slen", "p_nSLEN", DeleteName = "p_nSLEN")]
    public decimal StoplistEntryID
    {
      get { CheckLoad(); return m_nStoplistEntryID; }
      set { m_nStoplistEntryID = value; NotifyPropertyChanged(() => StoplistEntryID); }
    }
    private decimal m_nStoplistEntryID;

    /// <summary>
    /// Тип участника
    /// </summary>
    [RSavedProperty("h15roty", "p_sROTY")]
    public string Type
    {
      get
      {
        // Null is replaced by an empty string and stored, so callers never get null from this
        // getter; the replacement raises no change notification.
        CheckLoad();

        if (m_sType == null)
          m_sType = String.Empty;

        return m_sType;
      }
      set { m_sType = value; NotifyPropertyChanged(() => Type); }
    }
    private string m_sType;

    /// <summary>
    /// Классификация участника
    /// </summary>
    [RSavedProperty("h15roca", "p_sROCA")]
    public string Category
    {
      get
      {
        CheckLoad();

        if (m_sCategory == null)
          m_sCategory = String.Empty;

        return m_sCategory;
      }
      set { m_sCategory = value; NotifyPropertyChanged(() => Category); }
    }
    private string m_sCategory;

    /// <summary>
    /// Заголовок участника операции в фиксации списка
    /// </summary>
    [RSavedProperty("h15titl", "p_sTITL")]
    public string Title
    {
      get
      {
        // Title, like Type, Category and Comment, follows the same null-to-empty rule, so a role
        // with no stored title returns "".
        CheckLoad();

        if (m_sTitle == null)
          m_sTitle = String.Empty;

        return m_sTitle;
      }
      set { m_sTitle = value; NotifyPropertyChanged(() => Title); }
    }
    private string m_sTitle;

    /// <summary>
    /// Описание
    /// </summary>
    [RSavedProperty("h15comm", "p_sCOMM")]
    public string Comment
    {
      get
      {
        CheckLoad();

        if (m_sComment == null)
          m_sComment = String.Empty;

        return m_sComment;
      }
      set { m_sComment = value; NotifyPropertyChanged(() => Comment); }
    }
    private string m_sComment;

    /// <summary>
    /// Действует с - день
    /// </summary>
    [RSavedProperty("h15sida", "p_nSIDA")]
    public int? FromDay
    {
      // Each date part is stored and saved on its own and may be null independently of the others.
      // Nothing here checks that a day fits its month, so day 31 with month 2 is accepted.
      get { CheckLoad(); return m_nFromDay; }
      set { m_nFromDay = value; NotifyPropertyChanged(() => FromDay); }
    }
    private int? m_nFromDay;

    /// <summary>
    /// Действует с - месяц
    /// </summary>
    [RSavedProperty("h15simo", "p_nSIMO")]
    public int? FromMonth
    {
      get { CheckLoad(); return m_nFromMonth; }
      set { m_nFromMonth = value; NotifyPropertyChanged(() => FromMonth); }
    }
    private int? m_nFromMonth;

    /// <summary>
    /// Действует с - год
    /// </summary>
    [RSavedProperty("h15siye", "p_nSIYE")]
    public int? FromYear
    {
      get { CheckLoad(); return m_nFromYear; }
      set { m_nFromYear = value; NotifyPropertyChanged(() => FromYear); }
    }
    private int? m_nFromYear;

    /// <summary>
    /// Действует по - день
    /// </summary>
    [RSavedProperty("h15toda", "p_nTODA")]
    public int? ToDay
    {
      // The end of the period uses the same separate parts, and no code here requires it to fall
      // after the start.
      get { CheckLoad(); return m_nToDay; }
      set { m_nToDay = value; NotifyPropertyChanged(() => ToDay); }
    }
    private int? m_nToDay;

    /// <summary>
    /// Действует по - месяц
    /// </summary>
    [RSavedProperty("h15tomo", "p_nTOMO")]
    public int? ToMonth
    {
      get { CheckLoad(); return m_nToMonth; }
      set { m_nToMonth = value; NotifyPropertyChanged(() => ToMonth); }
    }
    private int? m_nToMonth;

    /// <summary>
    /// Действует по - год
    /// </summary>
    [RSavedProperty("h15toye", "p_nTOYE")]
    public int? ToYear
    {
      get { CheckLoad(); return m_nToYear; }
      set { m_nToYear = value; NotifyPropertyChanged(() => ToYear); }
    }
    private int? m_nToYear;
  }
}
