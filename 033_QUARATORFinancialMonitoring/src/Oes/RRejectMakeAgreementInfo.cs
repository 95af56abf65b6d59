/*
 * Adds a reason for refusing to conclude an agreement to the reject-event record, kept as integer
 * text in PART. The date and extra text come from RRejectEventInfo, which sets today's date for a
 * new state object.
 */
using System.Linq.Expressions;
using QUARATOR.Common;
using QUARATOR.Business.Money;
using QUARATOR.BusinessFactory;

namespace QUARATOR.FinancialMonitoring.Oes
{
	public class RRejectMakeAgreementInfo : RRejectEventInfo, IRejectMakeAgreementInfo
	{
		#region Constructor

		/// <summary>Конструктор по умолчанию.</summary>
		public RRejectMakeAgreementInfo()
			: base()
		{
		}

		/// <summary>Конструктор с инициализацией у объекта состояния новости.</summary>
		public RRejectMakeAgreementInfo(ROesBase oes)
			: base(oes)
		{
		}
		#endregion

		#region Implementation of IRejectMakeAgreementInfo

		/// <summary>Причина отказа от заключения ДБО.</summary>
		public RejectMakeAgreementReason Reason
		{
			get { return (RejectMakeAgreementReason)int.Parse(this.PART); }
			set { this.PART = ((int)value).ToString(); }
		}

		#endregion

	}
}
