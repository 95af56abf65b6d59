using System;
using System.Data;

using QUARATOR.Business.Core;
using QUARATOR.Common;
using System.Linq.Expressions;

namespace QUARATOR.FinancialMonitoring
{
  /// <summary>
  /// Признаки причастности участника операции к деятельности общественного деструктивного формирования, к террористической деятельности
  /// </summary>
  [RSavedProcedure("TERROR_PCKG.StoplistEntrySanction_Save", CallLoad = false, AutoAddErrorParam = false)]
  [RSavedClassProperty("", "p_nNew", "New")]
  public class RStoplistEntrySanction : RBaseObject, IStoplistEntrySanction
  {
    /// <summary>
    /// Конструктор
    /// </summary>
    public RStoplistEntrySanction() : base() { }

    /// <summary>
    /// Конструктор
    /// </summary>
    public RStoplistEntrySanction(bool bNew) : base(bNew) { }

    /// <summary>
    /// Идентификатор фиксации списка
    /// </summary>
    [RSavedProperty("p_nSLID", "", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.Input)]
    [RSavedProperty("h16slid", "p_nSLID", DeleteName = "p_nSLID")]
    public decimal StoplistID
    {
      get { CheckLoad(); return m_nStoplistID; }
      set { m_nStoplistID = value; NotifyPropertyChanged(() => StoplistID); }
    }
    private decimal m_nStoplistID;

    /// <summary>
    /// Идентификатор записи о признаке причастности участника операции к деятельности общественного деструктивного формирования, к террористической деятельности в фиксации списка
    /// </summary>
    [RSavedProperty("p_nSLEN", "", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.Input)]
    [RSavedProperty("h16slen", "p_nSLEN", DeleteName = "p_nSLEN")]
    public decimal StoplistEntryID
    {
      get { CheckLoad(); return m_nStoplistEntryID; }
      set { m_nStoplistEntryID = value; NotifyPropertyChanged(() => StoplistEntryID); }
    }
    private decimal m_nStoplistEntryID;

    /// <summary>
    /// Ссылка на реквизиты документа об отнесении лица к Списку
    /// </summary>
    [RSavedProperty("h16slir", "p_sSLIR")]
    public string ListReference
    {
      get
      {
        CheckLoad();

        // A null value reads as an empty string, and the stored field is normalised as well.
        if (m_sListReference == null)
          m_sListReference = String.Empty;

        return m_sListReference;
      }
      set { m_sListReference = value; NotifyPropertyChanged(() => ListReference); }
    }
    private string m_sListReference;

    /// <summary>
    /// Описание
    /// </summary>
    [RSavedProperty("h16comm", "p_sCOMM")]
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
    [RSavedProperty("h16sida", "p_nSIDA")]
    public int? FromDay
    {
      get { CheckLoad(); return m_nFromDay; }
      set { m_nFromDay = value; NotifyPropertyChanged(() => FromDay); }
    }
    private int? m_nFromDay;

    /// <summary>
    /// Действует с - месяц
    /// </summary>
    [RSavedProperty("h16simo", "p_nSIMO")]
    public int? FromMonth
    {
      get { CheckLoad(); return m_nFromMonth; }
      set { m_nFromMonth = value; NotifyPropertyChanged(() => FromMonth); }
    }
    private int? m_nFromMonth;

    /// <summary>
    /// Действует с - год
    /// </summary>
    [RSavedProperty("h16siye", "p_nSIYE")]
    public int? FromYear
    {
      get { CheckLoad(); return m_nFromYear; }
      set { m_nFromYear = value; NotifyPropertyChanged(() => FromYear); }
    }
    private int? m_nFromYear;

    /// <summary>
    /// Действует по - день
    /// </summary>
    [RSavedProperty("h16toda", "p_nTODA")]
    public int? ToDay
    {
      get { CheckLoad(); return m_nToDay; }
      set { m_nToDay = value; NotifyPropertyChanged(() => ToDay); }
    }
    private int? m_nToDay;

    /// <summary>
    /// Действует по - месяц
    /// </summary>
    [RSavedProperty("h16tomo", "p_nTOMO")]
    public int? ToMonth
    {
      get { CheckLoad(); return m_nToMonth; }
      set { m_nToMonth = value; NotifyPropertyChanged(() => ToMonth); }
    }
    private int? m_nToMonth;

    /// <summary>
    /// Действует по - год
    /// </summary>
    [RSavedProperty("h16toye", "p_nTOYE")]
    public int? ToYear
    {
      get { CheckLoad(); return m_nToYear; }
      set { m_nToYear = value; NotifyPropertyChanged(() => ToYear); }
    }
    private int? m_nToYear;
  }
}
