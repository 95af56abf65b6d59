using System;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Business.Agree;
using QUARATOR.Common.Reflection;

namespace QUARATOR.Agree.Services
{
	/// <summary>
	/// Адаптер для сервиса модификации договора срочного вклада
	/// </summary>
	[RServiceName("Agreend.Modify_Deposit_Agree", AutoAddErrorParam = true)]
	internal class ModifyDepositAgreeAdapter : RExecServiceAdapter
	{
		#region  Свойства

		[RServiceProperty("ID")]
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
		[RServiceProperty("Overdraft")]
		public decimal? Overdraft { get; protected set; }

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

		/// <summary>
		/// Passed input-only with a 32000-character limit; a longer XML option string will not fit
		/// the parameter.
		/// </summary>
		[RServiceProperty("XMLOptionString", Direction = ParameterDirection.Input, Size = 32000)]
		public String XMLOptionString { get; set; }

		/// <summary>
		/// Пролонгация НСО
		/// </summary>
		[RServiceProperty("N30CSUM")]
		public decimal? N30CSUM { get; set; }

		//////////////////////////////////////////////////////////////////////
		// Для вкладов

		[RServiceProperty("MinimumBalance")]
		public decimal? MinimumBalance { get; private set; }

		//////////////////////////////////////////////////////////////////////////////////////////////
		// Для овердрафтных вкладов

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

		/// <summary>
		/// Следующий номер продукта по договору
		/// </summary>
		[RServiceProperty("AgrProductNextCode")]
		public decimal? AgrProductNextCode { get; private set; }

		/// <summary>
		/// Код договора КИР
		/// Field NonTradeOperationCode
		/// </summary>
		[RServiceProperty("NonTradeOperationCode")]
		public String NonTradeOperationCode { get; private set; }

		/// <summary>
		/// Требования к поддерживающей марже 
		/// </summary>
		[RServiceProperty("MinRequirementPerc")]
		public decimal? MinRequirementPercentage { get; private set; }

		#endregion Свойства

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

		/// <summary>
		/// Запускать ли проверку события
		/// </summary>
		[RServiceProperty("PVALIDATE")]
		public bool Validate { get; set; }


		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="agree">Договор вклада</param>
		public ModifyDepositAgreeAdapter(RBaseAgree agree, IRSaveProvider pConnection)
		{
			// ID is input-only here, unlike the credit adapter, so the stored procedure cannot
			// hand back a new identifier.
			ID = agree.ID;
			TypeID = agree.TypeID;
			ServiceDepartmentID = agree.ServiceDepartmentID;
			CreateDepartmentID = agree.CreateDepartmentID;
			AgreeActivateDate = agree.AgreeActivateDate;
			AgreeDeActivateDate = agree.AgreeDeActivateDate;
			ObjectTag = agree.ObjectTag;
			Overdraft = agree.Overdraft;
			// Summ is passed in minimal currency units, not in the display amount; Summ on the
			// agreement must be non-null.
			Summ = agree.Summ.AmountInMinimalUnit;
			DateEnd = agree.DateEnd;
			Comment = agree.Comment;
			OverdraftDateEffective = agree.OverdraftDateEffective;
			OverdraftDateExpiration = agree.OverdraftDateExpiration;
			AgrProductNextCode = agree.AgreementProductNextCode;
			BaseProcent = agree.BaseProcent;
			NonTradeOperationCode = agree.NonTradeOperationCode;
			MinRequirementPercentage = agree.МaintenanceМarginRequirementPercentage;
			// Validation of the event is off by default; callers set Validate after construction
			// to turn it on.
			Validate = false;

			// DocumentType is sent as the referenced object's ID, or null when no document type is
			// set.
			DocumentType = agree.DocumentType != null ? (decimal?)((IBDObjectReference)agree.DocumentType).ID : null;
			XMLOptionString = agree.XMLOptionString;
			JuridicalAgreementID = agree.JuridicalAgreementID;
			CompanyCode = agree.LegalUnitCode;
			Name = agree.Name;
			FileReceiveID = agree.FileReceiveID;
			SourceId = agree.SourceId;
			Status = agree.StateID;
			// The null check comes after the comparison, so it has no effect here; a null category
			// simply fails the equality and takes the else branch.
			if (agree.BankProduct.TypicalAgreeCategoryID == 14 && agree.BankProduct.TypicalAgreeCategoryID != null)
			{
				// For category 14 the minimum-balance parameter carries the provision category
				// instead of a money amount, and N30CSUM is sent only when a credit line sum is
				// present.
				MinimumBalance = agree.ProvisionCategory;
				if (agree.CreditLineSUM != null)
					N30CSUM = agree.CreditLineSUM.AmountInMinimalUnit;
			}
			else
				MinimumBalance = agree.MinimumBalance.AmountInMinimalUnit;

			// Operation, session and phase identifiers come from the provider's current script
			// state, so the adapter must be built inside an active script.
			OPID = pConnection.ScriptState.OPID;
			SEID = pConnection.ScriptState.SEID;
			PHID = pConnection.ScriptState.PHID;
		}
	}
}
