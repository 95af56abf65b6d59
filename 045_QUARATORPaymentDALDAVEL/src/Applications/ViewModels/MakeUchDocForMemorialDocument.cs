using QUARATOR.Common;
using QUARATOR.Core.BaseObject;
using System.Data;


namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
	#region Добавление выходого документа на основе входного документа
	/// <summary>
	/// добавление выходного документа на основе входного документа
	/// </summary>
	[QUARATOR.Common.RServiceName("SUMMARY_ORDER.MakeUchDocForMemorialDocument", AutoAddErrorParam = true)]
	public class MakeUchDocForMemorialDocument : QUARATOR.Common.RExecServiceAdapter
	{
		/// <summary>
		/// Values are bound to parameters of the SUMMARY_ORDER.MakeUchDocForMemorialDocument
		/// database routine through the RServiceProperty attributes, so each property maps to
		/// exactly one named parameter.
		/// </summary>
		private decimal m_SEID = 0m;
		private decimal m_FDID = 0m;
		private string m_DFLG = null;
		private string m_DCFC = null;
		private decimal m_DCID = 0m;
		private decimal m_DNUM = 0m;
		private decimal m_FHTP = 0m;

		public MakeUchDocForMemorialDocument()
		{
			// A new adapter starts with document number 1 and type 3, so a caller that sets only
			// the session and source document still passes both values to the routine.
			this.m_DNUM = 1;
			this.m_FHTP = 3; //3 - Исходящий документ межбанковской системы платежей
		}
		/// <summary>
		/// сессия
		/// </summary>
		[QUARATOR.Common.RServiceProperty("p_nSEID")]
		public decimal SEID { get { return this.m_SEID; } set { this.m_SEID = value; } }
		/// <summary>
		/// добавление выходного документа на основе входного документа
		/// </summary>
		[QUARATOR.Common.RServiceProperty("p_nFDID", OutDbType = QUARATOR.Common.DbParameterType.NUMBER, Direction = ParameterDirection.InputOutput)]
		public decimal FDID { get { return this.m_FDID; } set { this.m_FDID = value; } }
		/// <summary>
		/// входной документ
		/// </summary>
		[QUARATOR.Common.RServiceProperty("p_nDCID")]
		public decimal DCID { get { return this.m_DCID; } set { this.m_DCID = value; } }
		/// <summary>
		/// номер документа
		/// </summary>
		[QUARATOR.Common.RServiceProperty("p_nDNUM")]
		public decimal DNUM { get { return this.m_DNUM; } set { this.m_DNUM = value; } }
		/// <summary>
		/// тип документа из справочника типов выходных документов
		/// </summary>
		[QUARATOR.Common.RServiceProperty("p_nFHTP")]
		public decimal FHTP { get { return this.m_FHTP; } set { this.m_FHTP = value; } }
		/// <summary>
		/// Sent as p_sDFLG with no default, so it stays null unless the caller sets it.
		/// </summary>
		[QUARATOR.Common.RServiceProperty("p_sDFLG")]
		public string DFLG { get { return this.m_DFLG; } set { this.m_DFLG = value; } }
		/// <summary>
		/// символ кассы (для документов с наличными)
		/// </summary>
		[QUARATOR.Common.RServiceProperty("p_sDCFC")]
		public string DCFC { get { if (this.m_DCFC == null) this.m_DCFC = string.Empty; return this.m_DCFC; } set { this.m_DCFC = value; } }
	}
	#endregion
}
