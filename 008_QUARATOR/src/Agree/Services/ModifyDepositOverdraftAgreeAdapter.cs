using System;
using QUARATOR.Common;
using System.Data;
using QUARATOR.Common.Reflection;
using QUARATOR.Business.Agree;

namespace QUARATOR.Agree.Services
{
	/// <summary>
	/// Адаптер для сервиса модификации договора овердрафтного вклада
	/// </summary>
	[RServiceName("Agreend.Modify_DepositOverdraft_Agree", AutoAddErrorParam = true)]
	internal class ModifyDepositOverdraftAgreeAdapter : ModifyDepositAgreeAdapter
	{
		/// <summary>
		/// This property hides the base XMLOptionString with the same parameter name, so both the
		/// base and this member are set from the agreement.
		/// </summary>
		[RServiceProperty("XMLOptionString", Direction = ParameterDirection.Input, Size = 32000)]
		public String XMLOptionString { get; set; }

		[RServiceProperty("DelayOfOutstanding")]
		public decimal DelayOfOutstanding { get; private set; }

		/// <summary>
		/// Процент резервирования
		/// </summary>
		[RServiceProperty("RezProcent")]
		public decimal? RezProcent { get; private set; }

		/// <summary>
		/// Показатель экономического состояния клиента POCampaign
		/// </summary>
		[RServiceProperty("ClientFinancingRating")]
		public decimal ClientFinancingRating { get; private set; }

		/// <summary>
		/// Обслуживание счетов
		/// </summary>
		[RServiceProperty("DebitService")]
		public decimal DebitService { get; private set; }

		/// <summary>
		/// Качество обеспечения
		/// </summary>
		[RServiceProperty("Quality")]
		public decimal Quality { get; private set; }

		/// <summary>
		/// Группа риска
		/// </summary>
		[RServiceProperty("RiskGroupCode")]
		public decimal RiskGroupCode { get; private set; }

		/// <summary>
		/// Код портфеля для размещения в ЦПК
		/// </summary>
		[RServiceProperty("PortfolioID")]
		private decimal? PortfolioID { get; set; }

		/// <summary>
		/// id  юриск. договора на обсл. РС
		/// </summary>
		[RServiceProperty("JuridicalAgreementID")]
		public decimal? JuridicalAgreementID { get; private set; }

		/// <summary>
		/// Направление кредита
		/// </summary>
		[RServiceProperty("DestinationCredit")]
		public decimal? DestinationCredit { get; private set; }

		/// <summary>
		/// признак баланса
		/// </summary>
		[RServiceProperty("PriznakBalance")]
		public decimal PriznakBalance { get; private set; }

		/// <summary>
		/// Ссылка на обязательные платежи
		/// </summary>
		[RServiceProperty("CompulsorySchemeID")]
		public decimal CompulsorySchemeID { get; private set; }

		/// <summary>
		/// Льготный период
		/// </summary>
		[RServiceProperty("GracePeriodSchemeID")]
		public decimal GracePeriodSchemeID { get; private set; }

	
		/// <summary>
		/// Признак срочной/досрочной задолженности
		/// </summary>
		[RServiceProperty("FLAG")]
		public string FLAG { get; private set; }

		/// <summary>
		/// Очередность гашения (Последовательность репликаций)
		/// </summary>
		[RServiceProperty("RepaymentOrder")]
		public string RepaymentOrder { get; private set; }

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="agree">Договор овердрафтного вклада</param>
		public ModifyDepositOverdraftAgreeAdapter(RDepositOverdraftAgree agree, IRSaveProvider pConnection)
			: base(agree, pConnection)
		{
			///////////////////////////////////////////////////////////////////////
			// Овердрафтные свойства 

			DelayOfOutstanding = agree.DelayOfOutstanding;
			// Overdraft-specific risk and repayment fields are copied one to one from the
			// overdraft agreement.
			RezProcent = agree.RezProcent;
			ClientFinancingRating = agree.ClientFinancingRating;
			DebitService = agree.DebitService;
			Quality = agree.CollateralQuality;
			RiskGroupCode = agree.RiskGroupCode;
			PortfolioID = agree.PortfolioID;
			DestinationCredit = agree.DestinationCredit;
			PriznakBalance = agree.PriznakBalance;
			CompulsorySchemeID = agree.CompulsoryPaymentSchemeID;
			GracePeriodSchemeID = agree.GracePeriodSchemeID;
			FLAG = agree.FLAG;
			RepaymentOrder = agree.RepaymentOrder;

			// Overdraft from the base constructor is replaced only when the overdraft amount
			// exists and has a value; otherwise the base value stays.
			if (agree.Ovverdraft != null)
				if (agree.Ovverdraft.AmountInMinimalUnit != null)
					Overdraft = agree.Ovverdraft.AmountInMinimalUnit.Value;

			// Reassigned from the overdraft agreement after the base constructor has already set
			// them from the same object.
			OverdraftDateEffective = agree.OverdraftDateEffective;
			OverdraftDateExpiration = agree.OverdraftDateExpiration;

			// Overrides the base N30CSUM whenever a credit line sum exists, regardless of the
			// product category checked in the base constructor.
			if (agree.CreditLineSUM != null)
				N30CSUM = agree.CreditLineSUM.AmountInMinimalUnit;

			// Also hides the base property of the same parameter name; both copies receive the
			// same value.
			JuridicalAgreementID = agree.JuridicalAgreementID;
			XMLOptionString = agree.XMLOptionString;
		}
	}
}
