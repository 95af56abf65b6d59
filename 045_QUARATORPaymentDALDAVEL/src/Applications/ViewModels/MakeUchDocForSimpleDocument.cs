using QUARATOR.Business.Financial;
using QUARATOR.Common;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
/// <summary>
/// Вспомогательный класс для формирования вызова сервиса SOURCEDOC.MakeUchDocForSimpleDocument
/// </summary>
[RServiceNameAttribute("SOURCEDOC.MakeUchDocForSimpleDocument", AutoAddErrorParam = true)]
public class MakeUchDocForSimpleDocument: RExecServiceAdapter
{
    #region Constructors
    /// <summary>
    /// Конструктор
    /// </summary>
	public MakeUchDocForSimpleDocument()
	{
		// Both balance states start as COMMON so a caller that sets neither still sends a defined
		// state for p_nDEBS and p_nCRDS.
		m_DebitState = AccountState.COMMON;
		m_CreditState = AccountState.COMMON;
		// DNUM defaults to 1 so the sequence number is sent as 1 unless the caller sets another.
		m_DNUM = 1;
	}
	#endregion
	#region Properties
	/// <summary>
	/// Идентификатор сессии
	/// </summary>
	[RServicePropertyAttribute("p_nSEID")]
	public decimal SEID
	{
		get { return m_SEID; }
		set { m_SEID = value; }
	}
	
	/// <summary>
	/// Идентификатор документа
	/// </summary>
	[RServicePropertyAttribute("p_nFDID", OutDbType = DbParameterType.Number, Direction = System.Data.ParameterDirection.InputOutput)]
	public decimal FDID
	{
		// FDID is InputOutput, so after the call it can hold the identifier returned by the
		// routine in place of the one sent.
		get { return m_FDID; }
		set { m_FDID = value; }
	}
	
	/// <summary>
	/// Идентификатор валютного контракта
	/// </summary>
	[RServicePropertyAttribute("p_nDCID")]
	public decimal DCID
	{
		get { return m_DCID; }
		set { m_DCID = value; }
	}
	
	/// <summary>
	/// Флаг дат документа
	/// </summary>
	[RServicePropertyAttribute("p_sDFLG")]
	public string DFLG
	{
		get { return m_DFLG; }
		set { m_DFLG = value; }
	}
	
	/// <summary>
	/// Флаг действия по валютному контракту
	/// </summary>
	[RServicePropertyAttribute("p_sDCFC")]
	public string DCFC
	{
		get { return m_DCFC; }
		set { m_DCFC = value; }
	}
	
	/// <summary>
	/// Состояние отрицательного остатка
	/// </summary>
	[RServicePropertyAttribute("p_nDEBS")]
	public int DebitState
	{
		// The backing field is an AccountState enum, but the service parameter is exchanged as an
		// int; the setter casts without range checks, so any int is stored as-is.
		get { return (int)m_DebitState; }
		set { m_DebitState = (AccountState)value; }
	}
	
	/// <summary>
	/// Состояние положительного остатка
	/// </summary>
	[RServicePropertyAttribute("p_nCRDS")]
	public int CreditState
	{
		get { return (int)m_CreditState; }
		set { m_CreditState = (AccountState)value; }
	}
	
	/// <summary>
	/// Порядковый номер документа (по умолчанию 1)
	/// </summary>
	[RServicePropertyAttribute("p_nDNUM")]
	public decimal DNUM
	{
		get { return m_DNUM; }
		set { m_DNUM = value; }
	}
	
	#endregion
	#region Data members
	private decimal m_SEID;
	private decimal m_FDID;
	/// <summary>
	/// DFLG and DCFC stay null until set.
	/// </summary>
	private string m_DFLG;
	private string m_DCFC;
	private decimal m_DCID;
	private AccountState m_DebitState;
	private AccountState m_CreditState;
	private decimal m_DNUM;
	#endregion
}
}
