using System;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Business.Agree;
using QUARATOR.Common.Reflection;

namespace QUARATOR.Agree.Services
{
	/// <summary>
	/// Адаптер для сервиса модификации договора кредита/кредитной линии
	/// </summary>
	[RServiceName("Agreend.Modify_Credit_Agree", AutoAddErrorParam = true)]
	internal class ModifyCreditAgreeAdapter : RExecServiceAdapter
	{
		#region  Свойства

		/// <summary>
		/// ID is input-output, so the stored procedure may return an identifier that is written
		/// back into this property.
		/// </summary>
		[RServiceProperty("ID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Decimal)]
		public decimal ID { get; private set; }

		/// <summary>
		/// Тип продукта; FK
		/// </summary>
		[RServiceProperty("TypeID")]
		public decimal TypeID { get; private set; }

		/// <summary>
		/// Код подразделения обслуживания
		/// </summary>
		[RServiceProperty("ServiceDepartmentID")]
		public decimal ServiceDepartmentID { get; private set; }

		/// <summary>
		/// Код подразделения, создавшего договор
		/// </summary>
		[RServiceProperty("CreateDepartmentID")]
		public decimal CreateDepartmentID { get; private set; }

		/// <summary>
		/// Дата активизации договора
		/// </summary>
		[RServiceProperty("AgreeActivateDate", OutDbType = DbParameterType.Date)]
		public DateTime? AgreeActivateDate { get; private set; }

		/// <summary>
		/// Дата деактивации договора
		/// </summary>
		[RServiceProperty("AgreeDeActivateDate", OutDbType = DbParameterType.Date)]
		public DateTime? AgreeDeActivateDate { get; private set; }

		/// <summary>
		/// Сумма овердрафта
		/// </summary>
		[RServiceProperty("N30OVDR")]
		public decimal? Overdraft { get; set; }

		/// <summary>
		/// Тега договора
		/// </summary>
		[RServiceProperty("ObjectTag")]
		public int? ObjectTag { get; private set; }

		/// <summary>
		/// id  юриск. договора на обсл. РС
		/// </summary>
		[RServiceProperty("JuridicalAgreementID")]
		public decimal? JuridicalAgreementID { get; private set; }

		/// <summary>
		/// Name and the other fields below are copied unchanged from the agreement in the
		/// constructor.
		/// </summary>
		[RServiceProperty("Name")]
		public string Name { get; private set; }

		/// <summary>
		/// Код юридического лица
		/// </summary>
		[RServiceProperty("CompanyCode")]
		public decimal? CompanyCode { get; private set; }

		/// <summary>
		/// Статус
		/// </summary>
		[RServiceProperty("Status")]
		public int Status { get; private set; }

		/// <summary>
		/// Код источника
		/// </summary>
		[RServiceProperty("SourceId")]
		public decimal? SourceId { get; private set; }

		/// <summary>
		/// Способ получения; FK
		/// </summary>
		[RServiceProperty("FileReceiveID")]
		public decimal? FileReceiveID { get; private set; }

		/// <summary>
		/// Документ основания
		/// </summary>
		[RServiceProperty("DocumentType")]
		public decimal? DocumentType { get; private set; }

		/// <summary>
		/// Сумма договора
		/// </summary>
		[RServiceProperty("Summ")]
		public decimal? Summ { get; private set; }

		/// <summary>
		/// Срок
		/// </summary>
		[RServiceProperty("DateEnd")]
		public DateTime DateEnd { get; private set; }

		/// <summary>
		/// Примечание
		/// </summary>
		[RServiceProperty("CommentS")]
		public string Comment { get; private set; }

		[RServiceProperty("BaseProcent")]
		public decimal? BaseProcent { get; private set; }

		[RServiceProperty("XMLOptionString", Direction = ParameterDirection.Input, Size = 32000)]
		public String XMLOptionString { get; set; }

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

		//////////////////////////////////////////////////////////////////////////////////////////////
		// Для кредитной линии

		/// <summary>
		/// для POC.CL_Percents_Overdraft
		/// </summary>
		[RServiceProperty("N30CSUM")]
		public decimal? N30CSUM { get; set; }

		/// <summary>
		/// Passed for both credits and credit lines, although it sits in the credit line section.
		/// </summary>
		[RServiceProperty("DelayOfOutstanding")]
		public decimal DelayOfOutstanding { get; private set; }

		/// <summary>
		/// Промежуток на разрыв
		/// </summary>
		[RServiceProperty("PeriodOfFixDayDiff")]
		public decimal PeriodOfFixDayDiff { get; private set; }

		/// <summary>
		///  Период действия овердрафта С
		/// </summary>
		[RServiceProperty("OverdraftDateEffective")]
		public DateTime? OverdraftDateEffective { get; protected set; }

		/// <summary>
		///  Период действия овердрафта ПО
		/// </summary>
		[RServiceProperty("OverdraftDateExpiration")]
		public DateTime? OverdraftDateExpiration { get; protected set; }

		#endregion Свойства

		/// <summary>
		/// Builds the parameter set for the credit or credit line modify procedure from the
		/// agreement and the provider's script state.
		/// </summary>
		public ModifyCreditAgreeAdapter(RCreditAgreeBase agree, IRSaveProvider pConnection)
		{
			ID = agree.ID;

			ServiceDepartmentID = agree.ServiceDepartmentID;
			CreateDepartmentID = agree.CreateDepartmentID;
			TypeID = agree.TypeID;
			AgreeActivateDate = agree.AgreeActivateDate;
			AgreeDeActivateDate = agree.AgreeDeActivateDate;
			ObjectTag = agree.ObjectTag;
			// Summ is passed in minimal currency units; Summ on the agreement must be non-null.
			Summ = agree.Summ.AmountInMinimalUnit;
			DateEnd = agree.DateEnd;
			Comment = agree.Comment;
			DelayOfOutstanding = agree.DelayOfOutstanding;
			BaseProcent = agree.BaseProcent;
			PeriodOfFixDayDiff = agree.PeriodOfFixDayDiff;

			// DocumentType is sent as the referenced object's ID, or null when none is set.
			DocumentType = agree.DocumentType != null ? (decimal?)((IBDObjectReference)agree.DocumentType).ID : null;
			CompanyCode = agree.LegalUnitCode;
			Name = agree.Name;
			FileReceiveID = agree.FileReceiveID;
			SourceId = agree.SourceId;
			Status = agree.StateID;

			// Risk, portfolio and repayment fields are copied one to one from the agreement.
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

			// N30CSUM stays null unless the agreement has a credit line sum.
			if (agree.CreditLineSUM != null)
				N30CSUM = agree.CreditLineSUM.AmountInMinimalUnit;

			// Unlike the overdraft deposit adapter, a present overdraft with no amount still sends
			// null.
			if (agree.Ovverdraft != null)
				Overdraft = agree.Ovverdraft.AmountInMinimalUnit;

			OverdraftDateEffective = agree.OverdraftDateEffective;
			OverdraftDateExpiration = agree.OverdraftDateExpiration;
			JuridicalAgreementID = agree.JuridicalAgreementID;
			XMLOptionString = agree.XMLOptionString;

			// Operation, session and phase identifiers come from the provider's current script
			// state.
			OPID = pConnection.ScriptState.OPID;
			SEID = pConnection.ScriptState.SEID;
			PHID = pConnection.ScriptState.PHID;
		}

		#region IRServiceAdapter Members

		/// <summary>
		/// Запускать ли проверку события
		/// </summary>
		[RServiceProperty("PVALIDATE")]
		public bool Validate { get; set; }

		/// <summary>
		/// Идентификатор операции
		/// </summary>
		[RServiceProperty("POPID")]
		public decimal OPID { get; private set; }

		/// <summary>
		/// Идентификатор сеанса
		/// </summary>
		[RServiceProperty("PSEID")]
		public decimal? SEID { get; private set; }

		/// <summary>
		/// Идентификатор фазы операции
		/// </summary>
		[RServiceProperty("PPHID")]
		public int PHID { get; private set; }
		#endregion
	}
}
