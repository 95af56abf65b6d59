/*
 * Three service adapters that pass values to stored routines: each property marked
 * RServicePropertyAttribute becomes a parameter, and the wrapped object is marked
 * RNonServiceProperty so it is not sent itself. The first sends a retail communal payment's full
 * data to a virtual-table routine, the second sends only its ID, penalty, fees, sum and
 * currencies, and the third sends a history ID and reads a numeric return value.
 */
using QUARATOR.Common;
using QUARATOR.Business.Core;
using System.Data;
using System;
using QUARATOR.Core;
using QUARATOR.Business.Budget;
using QUARATOR.Business.Client;
using QUARATOR.Business.Payment;

namespace QUARATOR.Business.Payment.Service
{
	/// <summary>Сервис сохраняет коммунальный платеж</summary>
	[RServiceName("VIRTUAL_TABLES.ADD_VIRTUAL_N59", AutoAddErrorParam = false)]
	internal class RCommunalPaymentSaveVirtualService : RExecServiceAdapter
	{
		public RCommunalPaymentSaveVirtualService(RRetailCommunalPayment communalPayment)
		{
			// Only a reference is kept, so each parameter is read from the payment at the moment
			// the adapter reads its property.
			CommunalPayment = communalPayment;
		}

		/// <summary>Коммунальный платеж</summary>
		[RNonServiceProperty]
		public RRetailCommunalPayment CommunalPayment { get; set; }

		[RServicePropertyAttribute("STRF")]
		private decimal? STRF { get { return CommunalPayment.STRF; } }

		[RServicePropertyAttribute("TPRF")]
		private decimal? TPRF { get { return CommunalPayment.TPRF; } }

		[RServicePropertyAttribute("RTRF")]
		private decimal? RTRF { get { return CommunalPayment.RTRF; } }

		[RServicePropertyAttribute("AGID")]
		private decimal? AGID { get { return CommunalPayment.RecipientAgree == null ? (decimal?)null : CommunalPayment.RecipientAgree.ID; } }

		[RServicePropertyAttribute("SEID")]
		private decimal? SEID { get { return CommunalPayment.SEID; } }

		/// <summary>
		/// Money values are sent in minimal units; PayerFee, RecipientFee, PaymentSumm and PeniSumm
		/// must be non-null, and so must the currencies read below.
		/// </summary>
		[RServicePropertyAttribute("SFEE")]
		private decimal? SFEE { get { return CommunalPayment.PayerFee.AmountInMinimalUnit; } }

		[RServicePropertyAttribute("DFEE")]
		private decimal? DFEE { get { return CommunalPayment.RecipientFee.AmountInMinimalUnit; } }

		[RServicePropertyAttribute("SUMM")]
		private decimal? SUMM { get { return CommunalPayment.PaymentSumm.AmountInMinimalUnit; } }

		[RServicePropertyAttribute("CURC")]
		private decimal? CURC { get { return CommunalPayment.PaymentSumm.Currency.ID; } }

		[RServicePropertyAttribute("SCUR")]
		private decimal? SCUR { get { return CommunalPayment.PayerFee.Currency.ID; } }

		[RServicePropertyAttribute("PTYP")]
		private string PTYP { get { return CommunalPayment.PTYP; } }

		[RServicePropertyAttribute("SORT")]
		private string SORT { get { return CommunalPayment.SORT; } }

		[RServicePropertyAttribute("DTCR")]
		private DateTime? DTCR { get { return CommunalPayment.CreationDate; } }

		[RServicePropertyAttribute("FSID")]
		private decimal? FSID { get { return CommunalPayment.FSID; } }

		[RServicePropertyAttribute("PENI")]
		private decimal? PENI { get { return CommunalPayment.PeniSumm.AmountInMinimalUnit; } }

		[RServicePropertyAttribute("OBID")]
		private decimal? OBID { get { return CommunalPayment.ID; } }

		/// <summary>
		/// The application state ID is cast to decimal; State must be set.
		/// </summary>
		[RServicePropertyAttribute("STAT")]
		private decimal? STAT { get { return (decimal)CommunalPayment.State.ApplicationStateID; } }

		[RServicePropertyAttribute("BOPI")]
		private decimal? BOPI { get { return CommunalPayment.BOPI; } }

		[RServicePropertyAttribute("FRID")]
		private decimal? FRID { get { return CommunalPayment.FRID; } }

		/// <summary>
		/// The source type enum is sent as its numeric value.
		/// </summary>
		[RServicePropertyAttribute("SOID")]
		private decimal? SOID { get { return (decimal)CommunalPayment.SourceType; } }

		[RServicePropertyAttribute("ADPR")]
		private string ADPR { get { return CommunalPayment.PaymentParameters == null ? string.Empty : CommunalPayment.PaymentParameters.GetString(); } }

		[RServicePropertyAttribute("CCOD")]
		private decimal? CCOD { get { return CommunalPayment.CCOD; } }
		
		[RServicePropertyAttribute("PrevClear")]
		private decimal PrevClear { get { return 1; } }
	}

	/// <summmary>Сервис сохранения сумм коммунального платежа</summmary>
	[RServiceName("LEGAL_PAYMENT.Save_N59SummService", AutoAddErrorParam = true)]
	internal class RCommunalPaymentSaveCalculatedSummService : RExecServiceAdapter
	{
		/// <summary>
		/// Unlike the other two services, this one has AutoAddErrorParam set to true in its
		/// attribute; it sends the same money fields as the virtual-table service, but under
		/// p_-prefixed names.
		/// </summary>
		public RCommunalPaymentSaveCalculatedSummService(RRetailCommunalPayment communalPayment)
		{
			CommunalPayment = communalPayment;
		}

		/// <summary>Коммунальный платеж</summary>
		[RNonServiceProperty]
		public RRetailCommunalPayment CommunalPayment { get; set; }

		[RServicePropertyAttribute("p_nOBID")]
		private decimal? OBID { get { return CommunalPayment.ID; } }

		[RServicePropertyAttribute("p_nPENI")]
		private decimal? PENI { get { return CommunalPayment.PeniSumm.AmountInMinimalUnit; } }

		[RServicePropertyAttribute("p_nSFEE")]
		private decimal? SFEE { get { return CommunalPayment.PayerFee.AmountInMinimalUnit; } }

		[RServicePropertyAttribute("p_nDFEE")]
		private decimal? DFEE { get { return CommunalPayment.RecipientFee.AmountInMinimalUnit; } }

		[RServicePropertyAttribute("p_nSUMM")]
		private decimal? SUMM { get { return CommunalPayment.PaymentSumm.AmountInMinimalUnit; } }

		[RServicePropertyAttribute("p_nCURC")]
		private decimal? CURC { get { return CommunalPayment.PaymentSumm.Currency.ID; } }

		[RServicePropertyAttribute("p_nSCUR")]
		private decimal? SCUR { get { return CommunalPayment.PayerFee.Currency.ID; } }
	}

	/// <summary>Сервис на определение типа клиента для третьего плательщика ОБТП</summary>
	[RServiceName("SOURCEDOC.SourceDoc_GetThirdPersonOBTP", AutoAddErrorParam = false)]
	internal class RGetThirdPartyClientTypeService : RExecServiceAdapter
	{
		public RGetThirdPartyClientTypeService(decimal cutOfHistoryID)
		{
			// The ID is sent as p_nHTID and is the only input.
			CutOfHistoryID = cutOfHistoryID;
		}

		[RServicePropertyAttribute("p_nHTID")]
		private decimal CutOfHistoryID { get; set; }

		[RServicePropertyAttribute(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Number)]
		public decimal? Result { get; set; }
	}
}
