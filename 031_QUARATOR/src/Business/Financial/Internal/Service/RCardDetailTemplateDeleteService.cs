/*
 * Parameter sets for the card-statement template services, stacked by inheritance so each one adds
 * to the one before. The delete set carries the typical document ID and the template number. The
 * insert set adds the statement source, the P003 code or expression, four sum names and the packed
 * content expression. The update set reuses the insert set unchanged under its own service name.
 * RCardDetailTemplate.VirtSave chooses between insert and update, and VirtDelete uses the delete
 * set.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Core.Metadata.Reflection;

namespace QUARATOR.Business.Financial.Internal.Service
{
	/// <summary>
	/// Сервис удаления шаблонов формирования реквизитов карточки выписки по карте
	/// </summary>
	[RServiceName("FINANCIALSHEMA.CardDetail_Delete")]
	internal class RCardDetailTemplateDeleteService : RExecServiceAdapter
	{
		#region Свойства

		[RServiceProperty("p_nTypicalDocumentID")]
		public decimal TypicalDocumentID
		{
			get;
			set;
		}

		[RServiceProperty("p_nTemplateNumber")]
		public Int32 TemplateNumber
		{
			get;
			set;
		}

		#endregion //Свойства
	}

	/// <summary>
	/// Сервис сохранения шаблонов формирования реквизитов карточки выписки по карте
	/// </summary>
	[RServiceName("FINANCIALSHEMA.CardDetail_Insert")]
	internal class RCardDetailTemplateInsertService : RCardDetailTemplateDeleteService
	{
		#region Свойства

		[RServiceProperty("p_nCardDetailSource")]
		public Int32 CardDetailSource
		{
			get;
			set;
		}

		/// <summary>
		/// Nullable, because the template's VirtSave fills either this or P003Expression, depending
		/// on the P003 evaluation method, and leaves the other at null.
		/// </summary>
		[RServiceProperty("p_nP003Code")]
		public Decimal? P003Code
		{
			get;
			set;
		}

		[RServiceProperty("p_sTransactionSummaName")]
		public String TransactionSummaName
		{
			get;
			set;
		}

		[RServiceProperty("p_sCardSummaName")]
		public String CardSummaName
		{
			get;
			set;
		}

		[RServiceProperty("p_sTransactionTaxSummaName")]
		public String TransactionTaxSummaName
		{
			get;
			set;
		}

		[RServiceProperty("p_sConvertationTaxSummaName")]
		public String ConvertationTaxSummaName
		{
			get;
			set;
		}

		[RServiceProperty("p_sCardDetailContentExpr")]
		public String CardDetailContentExpr
		{
			get;
			set;
		}
		#endregion //Свойства

		[RServiceProperty("p_sP003Expression")]
        public String P003Expression
        {
            get;
            set;
        }
	}

	/// <summary>
	/// Сервис обновления шаблонов формирования реквизитов карточки выписки по карте
	/// </summary>
	[RServiceName("FINANCIALSHEMA.CardDetail_Update")]
	internal class RCardDetailTemplateUpdateService : RCardDetailTemplateInsertService
	{
	}
}
