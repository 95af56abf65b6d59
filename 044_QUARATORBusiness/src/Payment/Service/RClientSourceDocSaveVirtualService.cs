/*
 * Maps a client source document onto the parameters of VIRTUAL_TABLES.ADD_VIRTUAL_N03, with one
 * private getter per parameter, so each value is taken from the document when the property is
 * read. Client name parts, identity-document details, amounts in minimal units with currency ids,
 * reject data and linked-object ids are flattened into scalars. A missing identity document gives
 * empty strings or a null date. Missing linked objects give null ids, while DCTP and FHTP fall
 * back to 0. PrevClear is always 1.
 */
#region Using Directives

using System;
using QUARATOR.Business.Client;
using QUARATOR.Common;

#endregion

namespace QUARATOR.Business.Payment.Service
{
	[RServiceName("VIRTUAL_TABLES.ADD_VIRTUAL_N03", AutoAddErrorParam = false)]
	class RClientSourceDocSaveVirtualService : RExecServiceAdapter
	{
        /// <summary>
        /// Only a reference is stored, so later edits to the document show up in the parameters.
        /// </summary>
        public RClientSourceDocSaveVirtualService(RClientSourceDoc clientSouceDoc)
		{
			ClientSouceDoc = clientSouceDoc;
		}

		[RNonServiceProperty] 
		public RClientSourceDoc ClientSouceDoc { get; set; }
		// SEID
		[RServiceProperty("SEID")]
		private decimal? SEID
		{
			get { return ClientSouceDoc.ID; }
		}
		// NAMF
		[RServiceProperty("NAMF")]
		private string NAMF
		{
            // Client is read without a null check here and in the other client parameters, so the
            // document needs a Client before the parameters are read.
            get { return ClientSouceDoc.Client.NAMF; }
		}
		// NAMI
		[RServiceProperty("NAMI")]
		private string NAMI
		{
            get { return ClientSouceDoc.Client.NAMI; }
		}
		// NAMO
		[RServiceProperty("NAMO")]
		private string NAMO
		{
            get { return ClientSouceDoc.Client.NAMO; }
		}
		// DCTP
		[RServiceProperty("DCTP")]
		private decimal? DCTP
		{
            get
            {
                // Gives 0 rather than null when no identity document is selected or it has no
                // Type.
                return ClientSouceDoc.SelectedClientIdentDoc != null && ClientSouceDoc.SelectedClientIdentDoc.Type != null ? ClientSouceDoc.SelectedClientIdentDoc.Type.ID : 0;
            }
		}
		// PSER
		[RServiceProperty("PSER")]
		private string PSER
		{
            get
            {
                if (ClientSouceDoc.SelectedClientIdentDoc == null)
                {
                    return string.Empty;
                }

                return ClientSouceDoc.SelectedClientIdentDoc.Series;
            }
		}
		// PDAT
		[RServiceProperty("PDAT")]
		private DateTime? PDAT
		{
            get
            {
                if (ClientSouceDoc.SelectedClientIdentDoc == null)
                {
                    // A missing identity document gives a null date, while its text fields give
                    // empty strings.
                    return default(DateTime?);
                }
                return ClientSouceDoc.SelectedClientIdentDoc.EmissionDate;
            }
		}
		// PORG
		[RServiceProperty("PORG")]
		private string PORG
		{
            get
            {
                if (ClientSouceDoc.SelectedClientIdentDoc == null)
                {
                    return string.Empty;
                }
                return ClientSouceDoc.SelectedClientIdentDoc.Organization;
            }
		}
		// PHID
		[RServiceProperty("PHID")]
		private decimal? PHID
		{
			get { return ClientSouceDoc.PhaseID; }
		}
		// DESK
		[RServiceProperty("DESK")]
		private string DESK
		{
			get { return ClientSouceDoc.Description; }
		}
		// FHTP
		[RServiceProperty("FHTP")]
		private decimal? FHTP
		{
            // 0 when no typical operation document is set.
            get { return ClientSouceDoc.TypicalOperationDocument != null ? ClientSouceDoc.TypicalOperationDocument.ID : 0; }
		}
		// AMNC
		[RServiceProperty("AMNC")]
		private decimal? AMNC
		{
			// Fee, sum, small-currency and exchange amounts are all sent in minimal units through
			// AmountInMinimalUnit.
			get { return ClientSouceDoc.OperationFeeSum.AmountInMinimalUnit; }
		}
		// SUMM
		[RServiceProperty("SUMM")]
		private decimal? SUMM
		{
			get { return ClientSouceDoc.Sum.AmountInMinimalUnit; }
		}
		// SMTP
		[RServiceProperty("SMTP")]
		private decimal? SMTP
		{
			get { return ClientSouceDoc.SumType; }
		}
		// CURC
		[RServiceProperty("CURC")]
		private decimal? CURC
		{
			get { return ClientSouceDoc.Sum.Currency.ID; }
		}
		// SCDE
		[RServiceProperty("SCDE")]
		private decimal? SCDE
		{
            get { return ClientSouceDoc.State; }
		}
		// VALD
		[RServiceProperty("VALD")]
		private DateTime? VALD
		{
			get { return ClientSouceDoc.AccountingTransactionDate; }
		}
		// KNFC
		[RServiceProperty("KNFC")]
		private decimal? KNFC
		{
			get { return ClientSouceDoc.KNFC; }
		}
		// FRID
		[RServiceProperty("FRID")]
		private decimal? FRID
		{
			get { return ClientSouceDoc.FRID; }
		}
		// DNUM
		[RServiceProperty("DNUM")]
		private string DNUM
		{
			get { return ClientSouceDoc.Name; }
		}
		// ISRS
		[RServiceProperty("ISRS")]
		private decimal? ISRS
		{
			// Resident is sent as a number through Convert.ToDecimal.
			get { return Convert.ToDecimal(ClientSouceDoc.Client.Resident); }
		}
		// SFFC
		[RServiceProperty("SFFC")]
		private decimal? SFFC
		{
            get { return ClientSouceDoc.SFFC; }
		}
		// AMCV
		[RServiceProperty("AMCV")]
		private decimal? AMCV
		{
			get { return ClientSouceDoc.SmallCurrency.AmountInMinimalUnit; }
		}
		// DOID
		[RServiceProperty("DOID")]
		private decimal? DOID
		{
            get { return ClientSouceDoc.DocumentID; }
		}
		// ADAP
		[RServiceProperty("ADAP")]
		private decimal? ADAP
		{
            get { return ClientSouceDoc.ADAP; }
		}
		// PNUM
		[RServiceProperty("PNUM")]
		private string PNUM
		{
            get
            {
                if (ClientSouceDoc.SelectedClientIdentDoc == null)
                {
                    return string.Empty;
                }
                return ClientSouceDoc.SelectedClientIdentDoc.Number;
            }
		}
		// PC39
		[RServiceProperty("PC39")]
		private string PC39
		{
            get { return ClientSouceDoc.PC39; }
		}
		// CLID
		[RServiceProperty("CLID")]
		private decimal? CLID
		{
            get { return ClientSouceDoc.Client.ClientId; }
		}
		// ACCN
		[RServiceProperty("ACCN")]
		private string ACCN
		{
            get 
            {
				if (ClientSouceDoc.Acc == null)
				{
					return string.Empty;
				}
				// Reading Acc may run the lookup by account name in RClientSourceDoc, or create a
				// new account when none is found. The Name of that account is sent.
				return ClientSouceDoc.Acc.Name; 
			}

		}
		// DADR
		[RServiceProperty("DADR")]
		private string DADR
		{
            get { return ClientSouceDoc.PayerAddress; }
		}
		// CTYP
		[RServiceProperty("CTYP")]
		private decimal? CTYP
		{
            get { return ClientSouceDoc.RecipientType; }
		}
		// SOID
		[RServiceProperty("SOID")]
		private decimal? SOID
		{
            get { return ClientSouceDoc.SourceID; }
		}
		// FCUR
		[RServiceProperty("FCUR")]
		private decimal? FCUR
		{
			get { return ClientSouceDoc.OperationFeeSum.Currency.ID; }
		}
		// SCUR
		[RServiceProperty("SCUR")]
		private decimal? SCUR
		{
			// Unlike CLCN or VOPC, SmallCurrency and its Currency are read without a null guard.
			get { return ClientSouceDoc.SmallCurrency.Currency.ID; }
		}
		// CLCN
		[RServiceProperty("CLCN")]
		private decimal? CLCN
		{
            // Null when the client has no citizenship.
            get { return ClientSouceDoc.Client.Citizenship == null ? default(decimal?) : ClientSouceDoc.Client.Citizenship.ID; }
		}
		// PSPO
		[RServiceProperty("PSPO")]
		private string PSPO
		{
            get { return ClientSouceDoc.PSPO; }
		}
		// VOPC
		[RServiceProperty("VOPC")]
		private decimal? VOPC
		{
            get { return ClientSouceDoc.VOPCCode == null ? default(decimal?) : ClientSouceDoc.VOPCCode.ID; }
		}
		// ACOD
		[RServiceProperty("ACOD")]
		private string ACOD
		{
            get
            {
                if (ClientSouceDoc.OperationCode1481 == null)
                {
                    return string.Empty;
                }
                // The operation code is sent as its StringID and is empty when none is set.
                return ClientSouceDoc.OperationCode1481.StringID;
            }
		}
		// SADD
		[RServiceProperty("SADD")]
		private decimal? SADD
		{
			get { return ClientSouceDoc.ExchangeSum.AmountInMinimalUnit; }
		}
		// CINN
		[RServiceProperty("CINN")]
		private string CINN
		{
			get { return ClientSouceDoc.Client.INN; }
		}
		// DEPC
		[RServiceProperty("DEPC")]
		private string DEPC
		{
            get
            {
                if (ClientSouceDoc.SelectedClientIdentDoc == null)
                {
                    return string.Empty;
                }
                return ClientSouceDoc.SelectedClientIdentDoc.OrganizationCode;
            }
		}
		// NTOC
		[RServiceProperty("NTOC")]
		private string NTOC
		{
            get
            {
                if (ClientSouceDoc.NonTradeOperation == null)
                {
                    return string.Empty;
                }
                // The non-trade operation is sent as its StringID and is empty when absent.
                return ClientSouceDoc.NonTradeOperation.StringID;
            }
		}
		// PDCO
		[RServiceProperty("PDCO")]
		private string PDCO
		{
            get { return ClientSouceDoc.TokenNumber; }
		}
		// REJC
		[RServiceProperty("REJC")]
		private decimal? REJC
		{
            // RejectReason.ID passes through Convert.ToDecimal, and the result is null when there
            // is no reject reason.
            get { return ClientSouceDoc.RejectReason == null ? default(decimal?) : Convert.ToDecimal(ClientSouceDoc.RejectReason.ID); }
		}
		// RECO
		[RServiceProperty("RECO")]
		private string RECO
		{
            get { return ClientSouceDoc.RejectComment; }
		}
		// KSSV
		[RServiceProperty("KSSV")]
		private string KSSV
		{
            // KSSV carries the cash symbol code through the CashSymbolCode wrapper, which reads
            // CSymbolCode.
            get { return ClientSouceDoc.CashSymbolCode; }
		}
		// KMOD
		[RServiceProperty("KMOD")]
		private decimal? KMOD
		{
            get { return ClientSouceDoc.CashWorkingRegime; }
		}
		// TPID
		[RServiceProperty("TPID")]
		private decimal? TPID
		{
			get { return ClientSouceDoc.TypeID; }
		}
		// ENUM
		[RServiceProperty("ENUM")]
		private string ENUM
		{
            get { return ClientSouceDoc.ExternalNumber; }
		}
		// FLAG
		[RServiceProperty("FLAG")]
		private string FLAG
		{
            get { return ClientSouceDoc.FLAGS; }
		}
		// REID
		[RServiceProperty("REID")]
		private decimal? REID
		{
            get { return ClientSouceDoc.REID; }
		}
		// DCID
		[RServiceProperty("DCID")]
		private decimal? DCID
		{
            // The primary and secondary linked objects each give an id and a type id, both null
            // when the object is missing.
            get { return ClientSouceDoc.PrimaryObject == null ? default(decimal?) : ClientSouceDoc.PrimaryObject.ID; }
		}
		// DTYP
		[RServiceProperty("DTYP")]
		private decimal? DTYP
		{
            get { return ClientSouceDoc.PrimaryObject == null ? default(decimal?) : ClientSouceDoc.PrimaryObject.TypeID; }
		}
		// SDID
		[RServiceProperty("SDID")]
		private decimal? SDID
		{
            get { return ClientSouceDoc.SecondaryObject == null ? default(decimal?) : ClientSouceDoc.SecondaryObject.ID; }
		}
		// STYP
		[RServiceProperty("STYP")]
		private decimal? STYP
		{
            get { return ClientSouceDoc.SecondaryObject == null ? default(decimal?) : ClientSouceDoc.SecondaryObject.TypeID; }
		}
		// CLHD
		[RServiceProperty("CLHD")]
		private decimal? CLHD
		{
            // CalculateHistoricalClientID runs each time this parameter is read.
            get { return ClientSouceDoc.CalculateHistoricalClientID(); }
		}
		// MBST
		[RServiceProperty("MBST")]
		private decimal? MBST
		{
			// Type id of the client's inner Client object, null when absent. COPD below sends the
			// outer client's own ID.
			get { return ClientSouceDoc.Client.Client == null ? default(decimal?) : ClientSouceDoc.Client.Client.TypeID; }
		}
		// COPD
		[RServiceProperty("COPD")]
		private decimal? COPD
		{
			get { return ClientSouceDoc.Client.ID; }
		}
		// PrevClear
		[RServiceProperty("PrevClear")]
		private decimal PrevClear
		{
			// Constant 1 on every read.
			get { return 1; }
		}
	}
}
