/*
 * Adds a termination reason to the reject-event record. The reason is kept in PART as integer
 * text, so "4" reads back as (TerminateAgreementReason)4, and the date and notes come from
 * RRejectEventInfo.
 */
namespace QUARATOR.FinancialMonitoring.Oes
{
	public class RTerminateAgreementInfo : RRejectEventInfo, ITerminateAgreementInfo
	{
		#region Constructor
		/// <summary>Конструктор по умолчанию.</summary>
		public RTerminateAgreementInfo()
			: base()
		{
		}

		/// <summary>Конструктор с инициализацией у объекта состояния новости.</summary>
		public RTerminateAgreementInfo(ROesBase oes)
			: base(oes)
		{
		}
		#endregion

		#region Implementation of ITerminateAgreementInfo

		/// <summary>Причина отказа.</summary>
		public TerminateAgreementReason Reason
		{
			get { return (TerminateAgreementReason)int.Parse(this.PART); }
			set { this.PART = ((int)value).ToString(); }
		}

		#endregion
	}
}
